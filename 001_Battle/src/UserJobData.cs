/*
 * Holds a job id and its watch_movie value, parsed from JSON through their strings into public
 * fields.
 */
using LitJson;
using System;

public class UserJobData : BaseGameData
{
    public int job_id;
    public int watch_movie;

    public void Set(JsonData json)
    {
        job_id = Convert.ToInt32(json["job_id"].ToString());
        watch_movie = Convert.ToInt32(json["watch_movie"].ToString());
    }
}
