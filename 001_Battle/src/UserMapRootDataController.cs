/*
 * Builds a three-level index of map roots from a nested JSON object. First-level keys are stored
 * as the difficulty string, second-level keys as the area, and third-level keys as the root key
 * with every "r" removed. Each leaf JSON value becomes a UserMapRoot whose key keeps the raw
 * third-level key. GetData walks the same three levels and returns null at the first missing one.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class UserMapRootDataController : SuperDataController
{
    public Dictionary<string, Dictionary<string, Dictionary<string, UserMapRoot>>> Data { get; private set; } // <areaId, <difficulty, <rootNo, UserMapRoot>>>

    void Awake()
    {
        Data = new Dictionary<string, Dictionary<string, Dictionary<string, UserMapRoot>>>();
    }

    public override void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        // Null input keeps the old data, but non-object input returns after this Clear, which
        // leaves Data empty.
        Data.Clear();

        lock (Data)
        {
            string dif_str  = string.Empty;
            string area_str = string.Empty;
            string root_str = string.Empty;

            if (!json.IsObject)
            {
                return;
            }

            var dif_dic = json.GetDictionary();
            foreach (var dif_pair in dif_dic)
            {
                dif_str = dif_pair.Key.ToString();
                var area_dic = dif_pair.Value.GetDictionary();
                foreach (var area_pair in area_dic)
                {
                    area_str = area_pair.Key.ToString();
                    var root_dic = area_pair.Value.GetDictionary();
                    foreach (var root_pair in root_dic)
                    {
                        UserMapRoot userRoot = new UserMapRoot();
                        userRoot.key = root_pair.Key;
                        userRoot.Set(root_pair.Value);

                        // Removing "r" turns a key such as "r3" into "3", and GetData's RootId
                        // must use that stripped form.
                        root_str = root_pair.Key.ToString().Replace("r", string.Empty);

                        // New one-entry dictionaries are built for every root but stored only when
                        // their level is new; otherwise the root goes into the existing inner
                        // dictionary.
                        Dictionary<string, UserMapRoot> add_data_root = new Dictionary<string, UserMapRoot>();
                        add_data_root.Add(root_str, userRoot);

                        Dictionary<string, Dictionary<string, UserMapRoot>> add_data_area = new Dictionary<string, Dictionary<string, UserMapRoot>>();
                        add_data_area.Add(area_str, add_data_root);

                        if (!Data.ContainsKey(dif_str))
                        {
                            Data.Add(dif_str, add_data_area);
                        }
                        else
                        {
                            if (!Data[dif_str].ContainsKey(area_str))
                            {
                                Data[dif_str].Add(area_str, add_data_root);
                            }
                            else
                            {
                                // Two raw keys that match after stripping, such as "r3" and "3",
                                // make Add throw here.
                                Data[dif_str][area_str].Add(root_str, userRoot);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 取得
    /// </summary>
    /// <param name="AreaId">エリアID</param>
    /// <param name="Difficulty">難易度</param>
    /// <param name="RootId">ルートNo</param>
    /// <returns>マップルートデータ</returns>
    public UserMapRoot GetData(string AreaId, string Difficulty, string RootId)
    {
        // Looks up difficulty, then area, then root, matching how SetData nested them, although
        // the parameters list the area first.
        if (!Data.ContainsKey(Difficulty))
        {
            return null;
        }
        if (!Data[Difficulty].ContainsKey(AreaId))
        {
            return null;
        }
        if (!Data[Difficulty][AreaId].ContainsKey(RootId))
        {
            return null;
        }

        return Data[Difficulty][AreaId][RootId];
    }
}
