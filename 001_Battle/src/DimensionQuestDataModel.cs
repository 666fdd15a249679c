/// <summary>
/// Wide record for one floor of a dimension_id: unlock and requirement values, light settings,
/// limits, stamina, hp, atk and break values per tier, tier id slots, treasure ids and bgm ids.
/// Every field is an int except name and the two coefficients, and unset ints stay 0.
/// </summary>
public class DimensionQuestDataModel
{
    public int id;
    public int dimension_id;
    public int hard_flag;
    public int floor;

    public int unlock_point;
    public int unlock_member;
    public string name;
    public int unlock_floor;

    public int required_lv;
    public int required_mr;
    public int required_light;
    public int minnimum_light;
    /// <summary>
    /// These two are the only double fields, so they can hold fractional values that the int fields
    /// cannot.
    /// </summary>
    public double light_base_coefficient;
    public double light_curve_coefficient;
    public int light_atk_enchant_value;
    public int light_def_enchant_value;
    public int light_element_bonus;
    public int bonus_element_id1;
    public int bonus_element_id2;

    public int continue_limit;
    public int heart_limit;
    public int bg_id;
    public int time_limit;

    public int stamina;

    public int zako_hp;
    public int zako_atk;
    public int mid_hp;
    public int mid_atk;
    public int mid_break;
    public int boss_hp;
    public int boss_atk;
    public int boss_break;

    /// <summary>
    /// Five zako, four mid and two boss id slots; only mid and boss have a break value above.
    /// </summary>
    public int zako01_id;
    public int zako02_id;
    public int zako03_id;
    public int zako04_id;
    public int zako05_id;
    public int mid01_id;
    public int mid02_id;
    public int mid03_id;
    public int mid04_id;
    public int boss01_id;
    public int boss02_id;

    public int clear_treasure_id;
    public int clear_treasure_value;
    public int mission_treasure_id;
    public int mission_treasure_value;

    public int battle_bgm_id;
    public int boss_bgm_id;
}
