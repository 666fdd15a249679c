/*
 * Holds one job category's level, exp and point from JSON, with the id taken from
 * "job_category_id". UserJobCategoryDataController compares point against gift unlock costs.
 */
using LitJson;
using System;

public class UserJobCategoryData : BaseGameData
{
    public long id { get; private set; }
    public int level { get; private set; }
    public int exp { get; private set; }
    public int point { get; private set; }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="json">jsonデータ</param>
    public void Set(JsonData json)
    {
        id    = Convert.ToInt64(json["job_category_id"].ToString());
        level = Convert.ToInt32(json["level"].ToString());
        exp   = Convert.ToInt32(json["exp"].ToString());
        point = Convert.ToInt32(json["point"].ToString());
    }
}
