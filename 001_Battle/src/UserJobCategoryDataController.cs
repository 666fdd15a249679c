/*
 * Stores the user's job category records and answers whether any gift on the current craft board
 * can be released. InitUserJobGiftDatasForCheck resets the working collections, picks a board and
 * marks which divisions are open. It then walks the board's node graph from each start node
 * through released nodes and collects, per start value, the unreleased nodes it reaches in
 * openedGiftIds. CheckCanRelease compares each collected gift's unlock_jp with the matching job
 * category's point. All steps share the private fields and checkingBoraderId, so the init method
 * must run before either CheckCanRelease overload.
 */
using LitJson;
using System;
using System.Collections.Generic;

public class UserJobCategoryDataController : SuperDataController
{
    /// <summary>
    /// 所持解放アイテム情報
    /// </summary>
    private Dictionary<int, List<int>> openedGiftIds;
    /// <summary>
    /// 処理済みノード情報
    /// </summary>
    private Dictionary<int, List<int>> checkedGiftIds;
    /// <summary>
    /// 解放可能区画情報
    /// </summary>
    private List<int> openedDivision;

    /// <summary>
    /// 所持プレゼント情報
    /// </summary>
    private List<int> openedGiftIdsList;
    /// <summary>
    /// プレゼント効果一覧
    /// </summary>
    private Dictionary<int, List<int>> keyGiftDic;
    /// <summary>
    /// ポイント消費有無
    /// </summary>
    public bool showBalloon = false;
    /// <summary>
    /// 解放済アイテム一覧
    /// </summary>
    private List<int> userReleasedGift;

    /// <summary>
    /// 処理中ボードID
    /// </summary>
    private int checkingBoraderId;

    /// <summary>
    /// Holds one entry per JSON array element, in array order.
    /// </summary>
    public List<UserJobCategoryData> Data { get; private set; }

    void Awake()
    {
        Data = new List<UserJobCategoryData>();
    }

    /// <summary>
    /// Null input returns and keeps the old entries. Clear runs before the array check, though, so
    /// non-array input leaves Data empty.
    /// </summary>
    public override void SetData(JsonData json)
    {
        if (json == null)
        {
            return;
        }

        Data.Clear();

        lock (Data)
        {
            if (!json.IsArray)
            {
                return;
            }

            for (int i = 0; i < json.Count; i++)
            {
                var data = new UserJobCategoryData();
                data.Set(json[i]);

                Data.Add(data);
            }
        }
    }

    public UserJobCategoryData GetData(long id)
    {
        // List.Find returns the first record whose id matches, or null when none does.
        return Data.Find(data => { return data.id == id; });
    }

    /// <summary>
    /// Returns false at once when the completed board count equals the craft board master count.
    /// Otherwise it returns true if any job category holds a non-zero point; for example, 5 of 5
    /// boards complete gives false even with points left.
    /// </summary>
    public bool HasPoint()
    {   
        var gameDataManagaer = Singleton<GameDataManager>.Instance;
        var jobcraftData = gameDataManagaer.jobcraftData;
        if (jobcraftData != null && CacheManager.CraftBoardMasterData != null)
        {
            if (jobcraftData.CompBoardData.Count == CacheManager.CraftBoardMasterData.Count)
            {
                return false;
            }
        }

        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].point != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces every working collection with a new empty one, so nothing from a previous check
    /// carries over.
    /// </summary>
    private void ClearLists()
    {
        userReleasedGift = new List<int>();
        openedGiftIdsList = new List<int>();

        openedGiftIds = new Dictionary<int, List<int>>();
        openedGiftIds.Clear();
        checkedGiftIds = new Dictionary<int, List<int>>();
        checkedGiftIds.Clear();
        openedDivision = new List<int>();
        openedDivision.Clear();
        keyGiftDic = new Dictionary<int, List<int>>();
        keyGiftDic.Clear();

    }

    /// <summary>
    /// プレゼント開放可能チェック
    /// </summary>
    public bool CheckCanOpenJobGift()
    {
        // Rebuilds the working data first, so the answer reflects the current job craft data.
        InitUserJobGiftDatasForCheck();

        // ポイント消費有無
        if(CheckCanRelease())
        {
            return true;
        }

        return false;

    }

    /// <summary>
    /// 渡士の開放ギフト情報を準備
    /// </summary>
    public void InitUserJobGiftDatasForCheck()
    {
        //渡士のレベルに応じて開放できるプレゼント情報　天職情報に応じて開放できるプレゼント情報
        ClearLists();
        var giftMapMasterData = CacheManager.GiftMapMasterData;
        var giftDataMasterData = CacheManager.GiftMasterData;

        // ユーザー渡士のデータ
        var userJobCraftData = Singleton<GameDataManager>.Instance.jobcraftData.Data;
        //ユーサーが解放したボード情報「ID」
        var userOpenBoraderIds = Singleton<GameDataManager>.Instance.jobcraftData.OpenBoardData;
        var userCompletedBorderIds = Singleton<GameDataManager>.Instance.jobcraftData.CompBoardData;

        // 開放ボードID情報を初期化
        checkingBoraderId = 0;
        // Maps each node's non-zero start value to that node's id. CheckCanRelease later matches
        // the start value against job category ids.
        Dictionary<int, int> startJobGiftNodeIds = new Dictionary<int, int>();

        // Skips completed boards. checkingBoraderId ends as the last open, uncompleted board, and
        // later steps examine only that board, although start nodes and key gifts are gathered
        // from every such board.
        foreach (var openBoradId in userOpenBoraderIds)
        {
            if (userCompletedBorderIds.Contains(openBoradId))
            {
                //すでに開放済み
                continue;
            }
            else
            {
                checkingBoraderId = openBoradId;
                // A board's nodes come from GiftMasterData under the board id, and each node's id
                // indexes GiftMapMasterData for start, division, keygift, gift_index and links.
                var borardNodeDatas = giftDataMasterData[openBoradId.ToString()];
                foreach(var node in borardNodeDatas)
                {
                    var nodeData = node.Value;
                    // 開始ギフトを確認
                    if (giftMapMasterData[nodeData.id.ToString()].start != 0)
                    {
                        // Add throws if two nodes share the same start value.
                        startJobGiftNodeIds.Add(giftMapMasterData[nodeData.id.ToString()].start, nodeData.id);
                        // A start node's division counts as open from the beginning.
                        if (!openedDivision.Contains(giftMapMasterData[nodeData.id.ToString()].division))
                        {
                            openedDivision.Add(giftMapMasterData[nodeData.id.ToString()].division);
                        }
                    }

                    // プレゼント放出チェック
                    if (giftMapMasterData[nodeData.id.ToString()].keygift != 0)
                    {
                        // Groups nodes with a non-zero keygift by that value and stores their
                        // gift_index; for example, nodes with gift_index 4 and 9 under keygift 2
                        // give keyGiftDic[2] = [4, 9].
                        if (keyGiftDic.ContainsKey(giftMapMasterData[nodeData.id.ToString()].keygift))
                        {
                            keyGiftDic[giftMapMasterData[nodeData.id.ToString()].keygift].Add(giftMapMasterData[nodeData.id.ToString()].gift_index);
                        }
                        else
                        {
                            keyGiftDic.Add(giftMapMasterData[nodeData.id.ToString()].keygift, new List<int>());
                            keyGiftDic[giftMapMasterData[nodeData.id.ToString()].keygift].Add(giftMapMasterData[nodeData.id.ToString()].gift_index);
                        }
                    }
                }
            }
        }

        // ユーザー解放状態データを変換
        Dictionary<int, List<int>> userReleaseGiftDic = new Dictionary<int, List<int>>();
        // Maps each jobcraft Data key to the ids of its released items. Below, those ids are
        // compared with gift indexes and the keys with board ids.
        foreach(var releaseData in userJobCraftData)
        {
            if(!userReleaseGiftDic.ContainsKey(releaseData.Key))
            {
                userReleaseGiftDic.Add(releaseData.Key, new List<int>());
            }
            foreach(var item in releaseData.Value)
            {
                userReleaseGiftDic[releaseData.Key].Add(item.id);
            }
        }

        // プレゼント解放チェック
        foreach (var releaseDic in keyGiftDic)
        {
            // A key gift group counts as released only if every index in it is in the released
            // list for checkingBoraderId, and then the division of the last index examined is
            // opened. With keyGiftDic[2] = [4, 9] and released [4, 9, 11], the division of index 9
            // is added; with released [4], nothing is.
            int releaseGiftId = releaseDic.Key;
            int divisionId = 0;

            bool isRelease = true;

            foreach (int giftIndex in releaseDic.Value)
            {
                int id = giftDataMasterData[checkingBoraderId.ToString()][giftIndex.ToString()].id;
                divisionId = giftMapMasterData[id.ToString()].division;
                if (!userReleaseGiftDic.ContainsKey(checkingBoraderId))
                {
                    isRelease = false;
                    break;
                }
                else
                {
                    if(!userReleaseGiftDic[checkingBoraderId].Contains(giftIndex))
                    {
                        isRelease = false;
                        break;
                    } 
                }
            }

            if (isRelease)
            {
                openedDivision.Add(divisionId);
            }
        }

        // 主処理
        // ユーザー解放状態
        if (checkingBoraderId > 0)
        {
            // This runs only when a board was selected. If checkingBoraderId stays 0, the walk is
            // skipped, openedGiftIds stays empty, and CheckCanRelease returns false.
            if(userReleaseGiftDic.ContainsKey(checkingBoraderId))
            {
                foreach (var releasedId in userReleaseGiftDic[checkingBoraderId])
                {
                    userReleasedGift.Add(releasedId);
                }
            }

            // 敷居ABから解放
            foreach (var item in startJobGiftNodeIds)
            {
                // The start node itself is not tested. The walk begins at its up to six linked
                // gift indexes, and CheckIsOpened ignores a zero link.
                var id = item.Key;
                var data = giftMapMasterData[item.Value.ToString()];
                CheckIsOpened(id, data.connect_id1);
                CheckIsOpened(id, data.connect_id2);
                CheckIsOpened(id, data.connect_id3);
                CheckIsOpened(id, data.connect_id4);
                CheckIsOpened(id, data.connect_id5);
                CheckIsOpened(id, data.connect_id6);
            }
        }
    }


    /// <summary>
    /// Walks depth-first over gift indexes of checkingBoraderId, tracked per start value, with a
    /// zero index meaning no link. checkedGiftIds lets each index be visited at most once per
    /// start, which stops cycles; the same node can still be visited for another start. A released
    /// node passes the walk on to its links, subject to the division rules below. An unreleased
    /// node ends the path and, unless it is a start node, is recorded in openedGiftIds as
    /// releasable next.
    /// </summary>
    private void CheckIsOpened(int startJob, int nowNodeIndex)
    {
        if (nowNodeIndex == 0)
        {
            return;
        }
        
        var nodeId = CacheManager.GiftMasterData[checkingBoraderId.ToString()][nowNodeIndex.ToString()].id;

        var nodeData = CacheManager.GiftMapMasterData[nodeId.ToString()];
        var userJobCategoryData = Singleton<GameDataManager>.Instance.jobcraftData.Data;

        if(checkedGiftIds.ContainsKey(startJob))
        {
            if (checkedGiftIds[startJob].Contains(nowNodeIndex))
            {
                return;
            }

            checkedGiftIds[startJob].Add(nowNodeIndex);
        }
        else
        {
            checkedGiftIds.Add(startJob, new List<int>());
            checkedGiftIds[startJob].Add(nowNodeIndex);
        }

        //解放済みであれば連結ギフトをチェック
        if (userReleasedGift.Contains(nowNodeIndex))
        {
            // 解放したギフトが関連するプレゼントを持たない
            if (nodeData.keygift == 0)
            {
                // A released node without a key gift follows all its links.
                CheckIsOpened(startJob, nodeData.connect_id1);
                CheckIsOpened(startJob, nodeData.connect_id2);
                CheckIsOpened(startJob, nodeData.connect_id3);
                CheckIsOpened(startJob, nodeData.connect_id4);
                CheckIsOpened(startJob, nodeData.connect_id5);
                CheckIsOpened(startJob, nodeData.connect_id6);
            }
            else
            {
                // 関連するプレゼントの全区画でプレゼント解放がされている場合、解放試行
                if (openedDivision.Contains(CacheManager.GiftMapMasterData[nodeData.id.ToString()].division))
                {
                    // If the node's own division is open, all its links are followed.
                    CheckIsOpened(startJob, nodeData.connect_id1);
                    CheckIsOpened(startJob, nodeData.connect_id2);
                    CheckIsOpened(startJob, nodeData.connect_id3);
                    CheckIsOpened(startJob, nodeData.connect_id4);
                    CheckIsOpened(startJob, nodeData.connect_id5);
                    CheckIsOpened(startJob, nodeData.connect_id6);
                }
                else
                {
                    // Otherwise only links whose target node lies in an open division are
                    // followed. Each check resolves the link index to a gift id and then to that
                    // gift's map division, and the zero test comes first so an absent link is
                    // never looked up.
                    if (nodeData.connect_id1 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id1.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id1);
                    }
                    if (nodeData.connect_id2 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id2.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id2);
                    }
                    if (nodeData.connect_id3 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id3.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id3);
                    }
                    if (nodeData.connect_id4 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id4.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id4);
                    }
                    if (nodeData.connect_id5 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id5.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id5);
                    }
                    if (nodeData.connect_id6 != 0
                           && openedDivision.Contains(CacheManager.GiftMapMasterData[CacheManager.GiftMasterData[checkingBoraderId.ToString()][nodeData.connect_id6.ToString()].id.ToString()].division))
                    {
                        CheckIsOpened(startJob, nodeData.connect_id6);
                    }
                }
            }
        }else{    // 解放未済処理
            // Start nodes are never recorded as releasable, even when another node's link reaches
            // them.
            if (nodeData.start == 0)
            {
                if (openedGiftIds.ContainsKey(startJob))
                {
                    // This records a gift map id, not a gift index; CheckCanRelease converts it
                    // back through gift_index.
                    openedGiftIds[startJob].Add(nodeData.id);
                }
                else
                {
                    openedGiftIds.Add(startJob, new List<int>());
                    openedGiftIds[startJob].Add(nodeData.id);
                }
            }
        }
    }


    /********************** プレゼント解放可否チェック関数 ***********************/
    /// <summary>
    /// プレゼント解放出来るか、解放処理
    /// </summary>
    private bool CheckCanRelease()
    {
        // Returns true as soon as any job category has a recorded gift whose unlock_jp is at most
        // that category's point. For example, point 30 with costs 50 and 20 gives true on the
        // second gift, while costs 50 and 40 give false.
        bool canRelease = false;
        // 渡士データ所持チェック
        var userJobData = Singleton<GameDataManager>.Instance.jobCategoryData.Data;
        foreach (var job in userJobData)
        {
            int nowPoint = job.point;
            int nowJobId = int.Parse(job.id.ToString());

            if (!openedGiftIds.ContainsKey(nowJobId))
            {
                continue;
            }

            var openedGifts = openedGiftIds[nowJobId];

            foreach (var id in openedGifts)
            {
                var giftData = CacheManager.GiftMasterData[checkingBoraderId.ToString()][CacheManager.GiftMapMasterData[id.ToString()].gift_index.ToString()];
                if (giftData.unlock_jp <= nowPoint)
                {
                    canRelease = true;
                    break;
                }
            }
            if (canRelease)
            {
                break;
            }
        }
        return canRelease;
    }

    /// <summary>
    /// Runs the same test for one job. openedGiftIds must already be built by
    /// InitUserJobGiftDatasForCheck, and jobId must exist in jobCategoryData, because its point is
    /// read before the key check.
    /// </summary>
    public bool CheckCanRelease(int jobId)
    {
        bool canRelease = false;
        var job = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(jobId);
            int nowPoint = job.point;

        if(!openedGiftIds.ContainsKey(jobId))
        {
            return false;
        }

        var openedGifts = openedGiftIds[jobId];

            foreach (var id in openedGifts)
            {
                var giftData = CacheManager.GiftMasterData[checkingBoraderId.ToString()][CacheManager.GiftMapMasterData[id.ToString()].gift_index.ToString()];
            if (giftData.unlock_jp <= nowPoint)
            {
                canRelease = true;
                break;
            }
        }
        return canRelease;
    }
}
