/*
 * Holds one hint's comment text and image string, copied from the "comment" and "image" JSON keys.
 */
using LitJson;

public class UserHintData : BaseGameData
{
    public string commnet { get; private set; }
    public string image { get; private set; }

    public void Set(JsonData json)
    {
        commnet = json["comment"].ToString();
        image = json["image"].ToString();
    }
}
