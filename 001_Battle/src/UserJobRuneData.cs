/*
 * Holds one rune's id and count from JSON. rune_id has a public setter over a private field, while
 * only Set can change num.
 */
using LitJson;
using System;

public class UserJobRuneData : BaseGameData
{
    private int _rune_id;
    public int rune_id {
        get
        {
            return _rune_id;
        }
        set
        {
            _rune_id = value;
        }
    }
    public int num { get; private set; }

    public void Set(JsonData json)
    {
        rune_id = Convert.ToInt32(json["rune_id"].ToString());
        num = Convert.ToInt32(json["num"].ToString());
    }
}
