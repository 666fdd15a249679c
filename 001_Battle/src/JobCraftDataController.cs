/*
 * Tracks job craft progress: the gift indices unlocked on each board, the stat bonuses they give
 * summed per unit type, and which boards are open or completed. SetData rebuilds Data and Gifts,
 * looking up each gift in CacheManager.GiftMasterData. SetBoardData rebuilds the board lists from
 * CacheManager.CraftBoardMasterData. The flag methods each load a JobcraftFlgData under the key
 * "JobcraftFlgData", change it and save it back. GetOpenFlgType reads storage only once and then
 * returns nowProductFlg, which the two setters keep in step.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class JobcraftDataController : SuperDataController
{
    private Action<int> action;
    /// <summary>
    /// Bonus totals keyed by unit type; InitJobCraftCategorized creates entries 1 to 5, and
    /// SetJobUpStatus may add other unit types.
    /// </summary>
    public Dictionary<int, JobCraftCategorized> Gifts = new Dictionary<int, JobCraftCategorized>();

    /// <summary>
    /// Board id mapped to the gift entries unlocked on that board, in input order.
    /// </summary>
    public Dictionary<int, List<JobcraftData>> Data { get; private set; }
    public List<int> OpenBoardData { get; private set; }
    public List<int> CompBoardData { get; private set; }

    /// <summary>
    /// Set by the first GetOpenFlgType call and never cleared, so later reads skip storage.
    /// </summary>
    bool isStorageLoaded;

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        Data = new Dictionary<int, List<JobcraftData>>();
        OpenBoardData = new List<int>();
        CompBoardData = new List<int>();
    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="json">Json.</param>
    public override void SetData(JsonData json)
    {
        #region INIT
        if (json == null)
        {
            return;
        }
        #endregion

        // Both Data and Gifts are reset before parsing, so totals are rebuilt from scratch and
        // never added onto a previous load.
        Data.Clear();
        InitJobCraftCategorized();

        lock (Data)
        {
            if (json.IsArray)
            {

                // Array form: each element is an object carrying craft_board_id and gift_index,
                // and entries for the same board are gathered into one list.
                foreach (JsonData chara in json.GetList())
                {
                    var data = new JobcraftData();
                    data.Set(chara["gift_index"]);
                    int boardID = chara["craft_board_id"].ToInt32();
                    if (!Data.ContainsKey(boardID))
                    {
                        var GiftList = new List<JobcraftData>();
                        GiftList.Add(data);
                        Data.Add(boardID, GiftList);
                    }
                    else
                    {
                        Data[boardID].Add(data);
                    }

                    // Every entry adds its bonus, so a gift listed twice is counted twice.
                    SetJobUpStatus(boardID, data.id);
                }
            }
            else if (json.IsObject)
            {
                // Object form: keys are board ids as strings and values are arrays of gift
                // indices; for example {"3":[1,2]} gives Data[3] with gifts 1 and 2 and adds both
                // bonuses.
                IDictionary<string, JsonData> jobcrafts = json.GetDictionary();
                foreach (KeyValuePair<string, JsonData> pair in jobcrafts)
                {
                    var dataList = new List<JobcraftData>();

                    for (int i = 0; i < json[pair.Key].Count; i++)
                    {
                        var data = new JobcraftData();
                        data.Set(json[pair.Key][i]);
                        dataList.Add(data);

                        SetJobUpStatus(pair.Key.ToInt32(), data.id);
                    }

                    if (!Data.ContainsKey(pair.Key.ToInt32()))
                    {
                        Data.Add(pair.Key.ToInt32(), dataList);
                    }
                    else
                    {
                        Data[pair.Key.ToInt32()] = dataList;
                    }
                }
            }
        }
    }

    void DebugLog()
    {
        foreach (int i in Gifts.Keys)
        {
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void InitJobCraftCategorized()
    {
        Gifts.Clear();
        // Pre-creates zeroed totals for unit types 1 to 5, so these keys are present even when no
        // gift targets them.
        for (int i = 1; i < 6; i++)
        {
            JobCraftCategorized status = new JobCraftCategorized();
            Gifts.Add(i, status);
        }
    }

    /// <summary>
    /// JobCraftによって得たステータス設定
    /// </summary>
    /// <param name="boardId"></param>
    /// <param name="giftIndex"></param>
    void SetJobUpStatus(int boardId, int giftIndex)
    {
        GiftDataModel craftResource = CacheManager.GiftMasterData[boardId.ToString()][giftIndex.ToString()];
        int unitType = craftResource.type1;
        int statusType = craftResource.type2;
        int value = craftResource.value;
        // A zero unit type or status type means the gift carries no stat bonus.
        if (unitType == 0 || statusType == 0)
        {
            return;
        }
        // Unit type 6 spreads the bonus over every unit type 1 to 5; for example type1 6, type2 3
        // and value 10 adds 10 to Atk in all five entries.
        if (unitType != 6)
        {
            // Any other non-zero unit type gets its own entry, created here the first time it
            // appears.
            if (!Gifts.ContainsKey(unitType))
            {
                JobCraftCategorized status = new JobCraftCategorized();
                SetJobCraftCategorized(statusType, value, status);
                Gifts.Add(unitType, status);
            }
            else
            {
                SetJobCraftCategorized(statusType, value, Gifts[unitType]);
            }
        }
        else
        {
            for (int i = 1; i < 6; i++)
            {
                if (!Gifts.ContainsKey(i))
                {
                    JobCraftCategorized status = new JobCraftCategorized();
                    SetJobCraftCategorized(statusType, value, status);
                    Gifts.Add(i, status);
                }
                else
                {
                    SetJobCraftCategorized(statusType, value, Gifts[i]);
                }
            }

        }
    }

    //各ステータスをセット
    void SetJobCraftCategorized(int statusType, int value, JobCraftCategorized data)
    {
        // Status codes: 2 HP, 3 Atk, 4 Agi, 5 Break, 6 Cooldown; any other code adds nothing.
        switch (statusType)
        {
            case 2:
                data.HP += value;
                break;
            case 3:
                data.Atk += value;
                break;
            case 4:
                data.Agi += value;
                break;
            case 5:
                data.Break += value;
                break;
            case 6:
                data.Cooldown += value;
                break;
        }
    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="json">Json.</param>
    public void SetBoardData(JsonData json)
    {
        #region INIT
        if (json == null)
        {
            return;
        }
        #endregion

        // The lists are cleared before the array check, so a non-array input leaves only the
        // initial boards.
        OpenBoardData.Clear();
        CompBoardData.Clear();

        lock (OpenBoardData)
        {
            // ここに初期ボードを無条件だが一番最初に入れておく
            foreach (string boardId in CacheManager.CraftBoardMasterData.Keys)
            {
                if (CacheManager.CraftBoardMasterData[boardId].unlock_board_id == 0)
                {
                    OpenBoardData.Add(boardId.ToInt32());
                }
            }

            if (!json.IsArray)
            {
                return;
            }

            // Each input id is a completed board: it is marked open and completed, and the board
            // it unlocks is opened too. Example: input [2] with board 5 having unlock_board_id 2
            // gives Open including 2 and 5, and Comp [2].
            for (int i = 0; i < json.Count; i++)
            {
                int nowBoard = json[i].ToInt32();
                //解放済みボードを追加する
                if (!OpenBoardData.Contains(nowBoard))
                {
                    OpenBoardData.Add(nowBoard);
                }

                //開封済み
                if (!CompBoardData.Contains(nowBoard))
                {
                    CompBoardData.Add(nowBoard);
                }

                int nextId = 0;
                // If several boards name the same unlock board, only the last one met in
                // enumeration opens.
                foreach (CraftBoardDataModel openedBoard in CacheManager.CraftBoardMasterData.Values)
                {
                    if (openedBoard.unlock_board_id == nowBoard)
                    {
                        nextId = openedBoard.id;
                    }
                }
                // An id of 0 means no board is unlocked by this one.
                if (nextId == 0)
                {
                    continue;
                }
                //解放済みボードを追加する
                if (!OpenBoardData.Contains(nextId))
                {
                    OpenBoardData.Add(nextId);
                }
            }
        }
    }

    /// <summary>
    /// JobcraftDataの取得
    /// </summary>
    /// <param name="boardId">Board id.</param>
    public List<JobcraftData> GetBoardDataList(int boardId)
    {
        // A board with no entries gives null here, while GetReleaseIndexList gives an empty list.
        if (!Data.ContainsKey(boardId))
        {
            //達成したボードがなければnullを返す
            return null;
        }
        //そのボードへのリストを返す
        return Data[boardId];
    }

    /// <summary>
    /// 解放済みインデックスのリストを取得する
    /// </summary>
    /// <param name="boardId">Board id.</param>
    public List<int> GetReleaseIndexList(int boardId)
    {
        var retList = new List<int>();
        if (!Data.ContainsKey(boardId))
        {
            return retList;
        }
        for (int i = 0; i < Data[boardId].Count; i++)
        {
            // Copies only the gift indices, so callers get a fresh list and cannot change Data
            // through it.
            retList.Add(Data[boardId][i].id);
        }
        return retList;
    }

    /// <summary>
    /// ジョブクラフトバルーンフラグのセット
    /// </summary>
    /// <param name="flg">Flag.</param>
    public void SetBalloonFlg(bool flg)
    {
        var data = new JobcraftFlgData();
        // Loading first keeps the stored type while only flg changes.
        Storage.Load(data, "JobcraftFlgData");
        data.flg = flg;
        Storage.Save(data, "JobcraftFlgData");
    }

    /// <summary>
    /// ジョブクラフトバルーンフラグの取得
    /// </summary>
    public bool GetBalloonFlg()
    {
        var data = new JobcraftFlgData();
        Storage.Load(data, "JobcraftFlgData");
        return data.flg;
    }

    /// <summary>
    /// In-memory copy of the stored open state, set by the two setters and by the first
    /// GetOpenFlgType call.
    /// </summary>
    public JobcraftFlgData.OpenFlgType nowProductFlg { get; private set; }

    //Productに固定
    public void SetProductNow(){

        var data = new JobcraftFlgData();
        Storage.Load(data, "JobcraftFlgData");
        data.type = JobcraftFlgData.OpenFlgType.Prodact;
        // The cache is updated together with storage, so GetOpenFlgType stays in step after its
        // first load.
        nowProductFlg = data.type;
        Storage.Save(data, "JobcraftFlgData");
    }

    //Openに現在の状態を進める
    public void SetProductFlg()
    {

        var data = new JobcraftFlgData();
        Storage.Load(data, "JobcraftFlgData");
        data.type = JobcraftFlgData.OpenFlgType.Open;
        nowProductFlg = data.type;
        Storage.Save(data, "JobcraftFlgData");
    }


    /// <summary>
    /// ジョブクラフト演出フラグの取得
    /// </summary>
    /// <returns></returns>
    public JobcraftFlgData.OpenFlgType GetOpenFlgType()
    {
        // Once loaded, storage is not read again; writes made to storage other than through the
        // setters would not be seen.
        if (isStorageLoaded)return nowProductFlg;
        var data = new JobcraftFlgData();
        Storage.Load(data, "JobcraftFlgData");
        nowProductFlg = data.type;
        isStorageLoaded = true;
        return data.type;
    }
}
