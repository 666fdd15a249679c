/*
 * Keeps a static lookup of group tags keyed by the tag id in string form. SetData empties it and
 * adds one GroupTagModel per array element, each holding an id, a name and an opaque RGB colour.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// GroupTagData
/// </summary>
public class GroupTagModel
{
    public int id;
    public string tagName;
    public Color32 color;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="json"></param>
    public void Set(JsonData json)
    {
        id = json["id"].ToInt32();
        tagName = json["name"].ToString();
        // Each channel is cast to byte, which keeps only the low 8 bits in unchecked code, so 300
        // becomes 44; alpha is fixed at 255.
        color = new Color32((byte)json["r"].ToInt32(), (byte)json["g"].ToInt32(), (byte)json["b"].ToInt32(), (byte)255);
    }
}

/// <summary>
/// GroupTagData
/// </summary>
public static class GroupTagData
{
    public static Dictionary<string, GroupTagModel> data = new Dictionary<string, GroupTagModel>();

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="json"></param>
    public static void SetData(JsonData json)
    {
        data.Clear();
        for (int i = 0; i < json.Count; i++)
        {
            var model = new GroupTagModel();
            model.Set(json[i]);
            // Add throws on a repeated id, and because Clear already ran, the dictionary is left
            // holding only the tags read before it.
            data.Add(model.id.ToString(), model);
        }
    }
}
