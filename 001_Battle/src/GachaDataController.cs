/*
 * Keeps UserGachaData records in a two-level lookup, first by gachaId and then by drawType.
 * SetGachaData rebuilds that lookup from a JSON array and GetGachaData reads it. Awake creates the
 * outer dictionary, so both methods depend on Awake having run before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using ExitGames.Client.Photon;

public class GachaDataController : MonoBehaviourCustom
{
    public Dictionary<int, Dictionary<int, UserGachaData>> gachaData { get; private set; }

    void Awake()
    {
        this.gachaData = new Dictionary<int, Dictionary<int, UserGachaData>>();
    }

    /// <summary>
    /// ガチャ情報
    /// </summary>
    public void SetGachaData(JsonData json)
    {
        // The cast to object makes this a reference comparison, so it does not depend on any
        // equality that JsonData defines.
        if((object)json == null)
        {
            return;
        }

        lock(this.gachaData)
        {
            // Because Clear runs only after this check, input that is not an array leaves the
            // previously loaded entries unchanged.
            if(!json.IsArray)
            {
                return;
            }

            this.gachaData.Clear();

            for(var i = 0; i<json.Count; i++)
            {
                var d = new UserGachaData();
                d.Set(json[i]);
                // Only the first entry for each gachaId and drawType pair is kept. For example,
                // entries (5,1), (5,1), (5,2) give gachaData[5] the first (5,1) record plus the
                // (5,2) record, and the second (5,1) is dropped.
                if (!this.gachaData.ContainsKey(d.gachaId))
                {
                    var nd = new Dictionary<int, UserGachaData>();
                    nd.Add(d.drawType, d);
                    this.gachaData.Add(d.gachaId, nd);
                }
                else
                {
                    if (!this.gachaData[d.gachaId].ContainsKey(d.drawType))
                    {
                        this.gachaData[d.gachaId].Add(d.drawType, d);
                    }
                }
            }
        }
    }

    /// <summary>
    /// ガチャ情報を取得
    /// </summary>
    public UserGachaData GetGachaData(int gachaId, int drawType)
    {
        // Returns null rather than throwing when either key is missing, so callers must check the
        // result.
        if(!this.gachaData.ContainsKey(gachaId))
        {
            return null;
        }

        if (!this.gachaData[gachaId].ContainsKey(drawType))
        {
            return null;
        }

        return this.gachaData[gachaId][drawType];
    }
}
