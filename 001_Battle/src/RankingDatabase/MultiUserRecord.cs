/*
 * Builds a ranking record from LitJson data. Each key that is present is copied, and absent keys
 * leave their field at its default. room_name, user_icon and clear_time are set on the record but
 * not declared here, so they come from MultiRankingUser.
 */
namespace RankingDatabase
{
    using System;

    public class MultiUserRecord : MultiRankingUser
    {
        public long user_id;
        public string user_name;
        public int ranking;

        public MultiUserRecord()
        {
        }

        /// <summary>
        /// Numbers are parsed from each value's string form, so a non-numeric string makes Convert
        /// throw FormatException rather than be skipped.
        /// </summary>
        public static MultiUserRecord DeSerialize(LitJson.JsonData json)
        {
            MultiUserRecord record = new MultiUserRecord();
            if (json.KeyExists("room_name"))
            {
                record.room_name = json["room_name"].ToString();
            }
            if (json.KeyExists("user_icon"))
            {
                record.user_icon = Convert.ToInt32(json["user_icon"].ToString());
            }
            if (json.KeyExists("user_name"))
            {
                record.user_name = json["user_name"].ToString();
            }
            if (json.KeyExists("user_id"))
            {
                record.user_id = Convert.ToInt64(json["user_id"].ToString());
            }
            if (json.KeyExists("user_icon"))
            {
                record.user_icon = Convert.ToInt32(json["user_icon"].ToString());
            }
            if (json.KeyExists("ranking"))
            {
                record.ranking = Convert.ToInt32(json["ranking"].ToString());
            }
            if (json.KeyExists("clear_time"))
            {
                // clear_time is a possibly fractional count of seconds; for example 90.5 becomes a
                // TimeSpan of 1 minute 30.5 seconds.
                double seconds = Convert.ToDouble(json["clear_time"].ToString());
                record.clear_time = TimeSpan.FromSeconds(seconds);
            }
            return record;
        }
    }
}
