/// <summary>
/// ユニット解禁情報
/// </summary>
public class UnitUnlockDataModel
{
/// <summary>
/// Unlock row per rarity and level; the seven command slots hold UnitCommand ids and the four
/// ability slots hold abilities.
/// </summary>
public int				id;			//ID
public int				rarity;		//対象レアリティ
public int				lv;			//対象Lv
public int				command01;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command02;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command03;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command04;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command05;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command06;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				command07;	//解禁スキル Unit.UnitCommand.IdKeyとリンク
public int				ability01;	//解禁アビリティ
public int				ability02;	//解禁アビリティ
public int				ability03;	//解禁アビリティ
public int				ability04;	//解禁アビリティ
}
