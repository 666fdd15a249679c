/// <summary>
/// キャラクター
/// </summary>
public class UnitDataModel
{
/// <summary>
/// Playable character row; base_id, job_id, trap_id and ougi_id link to other tables.
/// </summary>
public int				id;					//ID
public int				base_id;			//DataModel.UnitBaseID
public string			nickname;			//キャラ図鑑のボタンに使うキャラの呼び名
public string			name;				//キャラ名
public string			cv;					//キャラを演じている声優さん
public int				partner_id;			//相方キャラのID
public int				rarity;				//レアリティ
/// <summary>
/// Both awakening flags mark whether an intro movie exists.
/// </summary>
public int				awakening_flag;		//紹介動画の有無
public int				super_awakening_flag;//紹介動画の有無
public int				gender;				//性別ステータス
/// <summary>
/// size is a double scale for the character image.
/// </summary>
public double			size;				//キャラ画像のサイズ
public int				job_id;				//DataModel.Data.JobDataのID
public int				trap_id;			//DataModel.Data.SkillのID
public int				ougi_id;			//DataModel.Data.OugiのID
public int				use_element;		//属性ID
public int				use_debuff;			//抗バッドスキルを保持。
/// <summary>
/// hp and atk are the values at the starting rarity; the *_grow fields give each stat's growth
/// rate.
/// </summary>
public int				hp;					//初期レア度のHP
public int				atk;				//初期レア度のATK
public int				agi;				//素早さ
public int				knock_back_regist;  //ＨＫ耐性
public int				hp_grow;			//成長率
public int				atk_grow;			//成長率
public int				knock_back_grow;	//成長率
/// <summary>
/// Four equip ability slots.
/// </summary>
public int				ability01;			//装備アビリティ
public int				ability02;			//装備アビリティ
public int				ability03;			//装備アビリティ
public int				ability04;			//装備アビリティ
/// <summary>
/// Four button names for the character book.
/// </summary>
public string			Characteristic1;	//キャラ図鑑の特長ボタンの名前
public string			Characteristic2;	//キャラ図鑑の特長ボタンの名前
public string			Characteristic3;	//キャラ図鑑の特長ボタンの名前
public string			Characteristic4;	//キャラ図鑑の特長ボタンの名前
/// <summary>
/// weapon_cuesheet and weapon_cue together name the weapon sound.
/// </summary>
public string			weapon_cuesheet;	//武器のCuesheet名
public string			weapon_cue;			//キューファイル名
}
