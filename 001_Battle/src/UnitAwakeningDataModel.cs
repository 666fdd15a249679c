/// <summary>
/// Record of one awakening step: requirements, stat values, knock_back_regist, ability and command
/// ids, resistances, stack slots, get_skin_id and light_lv. Every field is an int, so an unset
/// value reads as 0.
/// </summary>
public class UnitAwakeningDataModel
{
    public int id;
    public int awakening;
    public int super_awakening_flag;

    public int required_lv;
    public int required_skill_upgrade;
    /// <summary>
    /// Four required-item slots, each read as the type, id and value fields that share a numeric
    /// suffix.
    /// </summary>
    public int required_item_type_1;
    public int required_item_id_1;
    public int required_item_value_1;
    public int required_item_type_2;
    public int required_item_id_2;
    public int required_item_value_2;
    public int required_item_type_3;
    public int required_item_id_3;
    public int required_item_value_3;
    public int required_item_type_4;
    public int required_item_id_4;
    public int required_item_value_4;

    public int hp;
    public int atk;
    public int agi;

    public int knock_back_regist;

    /// <summary>
    /// Four ability ids and seven command ids, each stored in its own numbered field rather than in
    /// an array.
    /// </summary>
    public int ability01;
    public int ability02;
    public int ability03;
    public int ability04;

    public int command01;
    public int command02;
    public int command03;
    public int command04;
    public int command05;
    public int command06;
    public int command07;

    /// <summary>
    /// Resist fields come in groups: four attack kinds, five elements, then ailment groups of four,
    /// four and three.
    /// </summary>
    public int slash_resist;
    public int smash_resist;
    public int shot_resist;
    public int sorcery_resist;

    public int fire_resist;
    public int water_resist;
    public int earth_resist;
    public int light_resist;
    public int dark_resist;

    public int poison_resist;
    public int paralysis_resist;
    public int freeze_resist;
    public int burn_resist;

    public int feather_resist;
    public int curse_resist;
    public int silence_resist;
    public int darkness_resist;

    public int death_resist;
    public int confusion_resist;
    public int charm_resist;

    /// <summary>
    /// Two stack slots, each an id paired with a number.
    /// </summary>
    public int stack01_id;
    public int stack01_number;
    public int stack02_id;
    public int stack02_number;

    public int get_skin_id;

    public int light_lv;
}
