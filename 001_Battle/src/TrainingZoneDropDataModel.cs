/// <summary>
/// Record keyed by zone_id rather than id, listing drop item type/id pairs per tier: two zako, two
/// mid and three boss.
/// </summary>
public class TrainingZoneDropDataModel
{
    public int zone_id;
    public int zako_dropitem1_type;
    public int zako_dropitem1_id;
    public int zako_dropitem2_type;
    public int zako_dropitem2_id;
    public int mid_dropitem1_type;
    public int mid_dropitem1_id;
    public int mid_dropitem2_type;
    public int mid_dropitem2_id;
    public int bossdropitem1_type;
    public int bossdropitem1_id;
    public int bossdropitem2_type;
    public int bossdropitem2_id;
    public int bossdropitem3_type;
    public int bossdropitem3_id;
    /// <summary>
    /// One rate per tier, then one value per item slot above, so there are 2, 2 and 3 values for
    /// zako, mid and boss; the layout matches TutorialZoneDropDataModel.
    /// </summary>
    public int zako_drop_rate;
    public int zako_drop1;
    public int zako_drop2;
    public int mid_drop_rate;
    public int mid_drop1;
    public int mid_drop2;
    public int boss_drop_rate;
    public int boss_drop1;
    public int boss_drop2;
    public int boss_drop3;
}
