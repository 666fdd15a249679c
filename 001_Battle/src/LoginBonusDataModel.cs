/// <summary>
/// ログインボーナス情報
/// </summary>
public class LoginBonusDataModel
{
/// <summary>
/// Login bonus row; beginner 0 is the normal track and any other value the beginner track.
/// </summary>
public int			login_count;		//DataModel.LoginBonusCountのlogin_countとリンク
public int			beginner;			//初心者用種別フラグ：0 ⇒ 通常、それ以外 ⇒　初心者用
/// <summary>
/// asset_type_id, asset_id and asset_count together make one reward.
/// </summary>
public int			asset_type_id;		//DataModel.LoginBonusTypeのtype_idとリンク
public int			asset_id;			//配布するアイテム等のID
public int			asset_count;		//配布する数
}
