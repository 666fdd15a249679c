/// <summary>
/// 職業
/// </summary>
public class JobDataModel
{
public int				id;								//職業ID
/// <summary>
/// Only the value 1 marks the job as active; any other value, 0 included, disables it.
/// </summary>
public int				active;							//稼働フラグ 1以外は稼働しない
public int				job_category_id;				//DataModel.JobCategory.id
public string			name;							//職業名
/// <summary>
/// mainrole1 and mainrole2 are Skill ids, not role numbers.
/// </summary>
public int				mainrole1;						//DataModel.Skill.idに紐づくメインロール1
public int				mainrole2;						//DataModel.Skill.idに紐づくメインロール2
public string			special_tips;					//特性説明
/// <summary>
/// The four ability slots hold Ability ids.
/// </summary>
public int				ability01;						//DataModel.Ability.idに紐づく特殊職業アビリティ1
public int				ability02;						//DataModel.Ability.idに紐づく特殊職業アビリティ2
public int				ability03;						//DataModel.Ability.idに紐づく特殊職業アビリティ3
public int				ability04;						//DataModel.Ability.idに紐づく特殊職業アビリティ4
public string			tutorial_movie;							//チュートリアルムービー
public string			tutorial_movie2;							//チュートリアルムービー２
}
