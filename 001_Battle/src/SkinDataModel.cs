/// <summary>
/// Holds one skin record as public fields with no behavior: ids tying it to a character and index,
/// name and text strings, paired type and value fields for hp, atk and agi, and integer effect
/// flags.
/// </summary>
public class SkinDataModel
{
	public int id;

	public int chara_id;

	public int skin_index;

	public string skin_name;

	public string skin_txt;

	public int hp_type;

	public int hp;

	public int atk_type;

	public int atk;

	public int agi_type;

	public int agi;

	public int change_fx_flag_com01;

	public int change_fx_flag_com02;

	public int change_fx_flag_com03;

	public int change_fx_flag_com04;

	public int change_fx_flag_com05;

	public int change_fx_flag_com06;

	public int change_fx_flag_com07;

	public int change_fx_flag_ougi;
}
