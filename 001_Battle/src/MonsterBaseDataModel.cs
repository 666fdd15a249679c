/// <summary>
/// モンスター基本情報
/// </summary>
public class MonsterBaseDataModel
{
/// <summary>
/// Shared monster base row; MonsterDataModel.base_id points here, so several stat rows can share
/// one name and size.
/// </summary>
public int				id;			//ID
public string			name;		//表示名
/// <summary>
/// size is a double scale for the drawn character.
/// </summary>
public double			size;		//キャラサイズ
public int				category;	//カテゴリ
public int				respawn_eff;// 復活エフェクトID
public int				summon_anim;// 召喚アニメID
}
