/// <summary>
/// スキル情報
/// </summary>
public class SkillDataModel
{
/// <summary>
/// Skill row; base_id links to SkillBaseDataModel, which holds the damage and cooldown numbers.
/// </summary>
public int			id;				//キーID
public int			base_id;		//DataModel.SkillBase.idとリンク
public string		name;			//名称
public string		skill_tips;		//説明文
public int			button_branch;	//武器カテゴリによるボタン表示変更
}
