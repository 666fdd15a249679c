/*
 * Holds the state the battle result screens read after a quest. Small parser classes each copy one
 * part of a JSON response into read-only properties through Set. The BattleResultDataManager
 * singleton keeps the current QuestData, snapshots of multi rank and job values, loaded unit
 * assets, and lookup helpers over QuestData's four numbered slots. Awake takes QuestData from
 * BattleManager, and most helpers read that one object. Snapshots such as SetBeforeMultiData and
 * BeforeJobDataDictionary must be filled before the gain calculators run, because those
 * calculators compare the stored values with current user data and the level tables in
 * CacheManager.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Battle
{
    /// <summary>
    /// api.matching_assetsの値をまとめて管理できる
    /// </summary>
    public class MatchingAssetsData
    {
        /// <summary>
        /// asset_typeのマスターID
        /// </summary>
        public int asset_type_id { get; private set; }
        /// <summary>
        /// 獲得アイテムのアセットID
        /// </summary>
        public int asset_id { get; private set; }
        /// <summary>
        /// 獲得アイテムの数
        /// </summary>
        public int asset_count { get; private set; }

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.matching_assetsをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // All three keys are read unconditionally, so the object must carry each of them, and
            // each is converted with ToInt32.
            asset_type_id = json["asset_type_id"].ToInt32();
            asset_id = json["asset_id"].ToInt32();
            asset_count = json["asset_count"].ToInt32();
        }
    }

    /// <summary>
    /// api.multi_releaseの値をまとめて管理できる
    /// </summary>
    public class MultiRelease 
    {
        /// <summary>
        /// Entries are kept in the order they arrive. Set never clears the list, so calling Set
        /// twice on one instance appends the second array after the first.
        /// </summary>
        public List<string> nameList = new List<string>();

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.multi_releaseをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // The json must be an array. Each element is turned into text with ToString and
            // appended.
            for (var i = 0; i < json.Count; i++)
            {
                nameList.Add(json[i].ToString());
            }
        }
    }

    /// <summary>
    /// api.event_releaseの値をまとめて管理できる
    /// </summary>
    public class EventRelease
    {
        /// <summary>
        /// Works like MultiRelease: Set appends entries and never clears them between calls.
        /// </summary>
        public List<string> nameList = new List<string>();

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.event_releaseをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // Each array element is converted with ToString, so the list order matches the JSON
            // array.
            for (var i = 0; i < json.Count; i++)
            {
                nameList.Add(json[i].ToString());
            }
        }
    }

    /// <summary>
    /// api.promotion_releaseの値をまとめて管理できる
    /// </summary>
    public class PromotionRelease
    {
        /// <summary>
        /// プロモーションクエスト名
        /// </summary>
        public string name { get; private set; }

        /// <summary>
        /// JsonからPromotionクエストを再生するための文字列を取得し保存しておく
        /// </summary>
        /// <param name="json">api.promotion_releaseのデータ</param>
        public void Set(JsonData json)
        {
            // Only the name key is read, and any other keys in the object are ignored.
            name = json["name"].ToString();
        }
    }

    /// <summary>
    /// api.over_messageの値をまとめて管理できる
    /// </summary>
    public class OverMessage
    {
        /// <summary>
        /// お知らせのタイトル
        /// </summary>
        public string title { get; private set; }

        /// <summary>
        /// 詳細内容
        /// </summary>
        public string detail { get; private set; }

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.over_messageをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // Both title and detail must be present, because neither read is guarded by a key
            // check.
            title = json["title"].ToString();
            detail = json["detail"].ToString();
        }
    }

	/// <summary>
    /// api.dimension_treasureの値をまとめて管理できる
    /// </summary>
    public class DimensionTreasureData
    {

        /// <summary>
        /// お宝ID
        /// </summary>
        public int id { get; private set; }

        /// <summary>
        /// お宝グループ
        /// </summary>
        public int group { get; private set; }

        /// <summary>
        /// アンロック時間　秒
        /// </summary>
        public int unlock_time { get; private set; }

        /// <summary>
        /// アンロック完了までの時間　秒
        /// </summary>
        public int end_time { get; private set; }

        /// <summary>
        /// その他の付随データ
        /// </summary>
        public List<DimensionTreasureDetailData> details { get; private set; }

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.dimension_treasureの値をまとめて管理できる</param>
        public void Set(JsonData json)
        {
            // The four scalar fields are required, and only details is optional.
            id = json["id"].ToInt32();
            group = json["group"].ToInt32();
            unlock_time = json["unlock_time"].ToInt32();
            end_time = json["end_time"].ToInt32();

            //デフォルト空のリストを挿入
            details = new List<DimensionTreasureDetailData>();
            // If details is missing or is not an array, details stays as the empty list rather
            // than null, so callers can iterate it without a null check.
            if (json.KeyExists("details") && json["details"].IsArray)
            {
                //商品の数だけ データを挿入
                for(int i = 0; i < json["details"].Count; i++)
                {
                    // Each element is parsed by a new DimensionTreasureDetailData, which keeps the
                    // list in the same order as the JSON array.
                    DimensionTreasureDetailData s_data = new DimensionTreasureDetailData();
                    s_data.Set(json["details"][i]);
                    details.Add(s_data);
                }
            }
        }
    }

    /// <summary>
    /// api.details用の値をまとめて管理できる
    /// </summary>
    public class DimensionTreasureDetailData
    {
        /// <summary>
        /// アイテムタイプ
        /// </summary>
        public int item_type { get; private set; }

        /// <summary>
        /// 商品アイテムID
        /// </summary>
        public int item_id { get; private set; }

        /// <summary>
        /// アイテムの数
        /// </summary>
        public int item_value { get; private set; }


        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">商品アイテムの値をまとめて管理できる</param>
        public void Set(JsonData json)
        {
            // Each detail keeps one item, read from the keys ending in _1. Keys with any other
            // suffix are not read.
            item_type = json["item_type_1"].ToInt32();
            item_id = json["item_id_1"].ToInt32();
            item_value = json["item_value_1"].ToInt32();
        }
    }

    /// <summary>
    /// api.dimension_missionの値をまとめて管理できる
    /// </summary>
    public class DimensionGetItemData
    {
        /// <summary>
        /// asset_typeのマスターID
        /// </summary>
        public int asset_type_id { get; private set; }

        /// <summary>
        /// アセットID
        /// </summary>
        public int asset_id { get; private set; }

        /// <summary>
        /// アイテム数
        /// </summary>
        public int asset_count { get; private set; }

        /// <summary>
        /// 入手形態
        /// </summary>
        public int get_type { get; private set; }


        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.dimension_missionをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // All four keys are required, including get_type.
            asset_type_id = json["asset_type_id"].ToInt32();
            asset_id = json["asset_id"].ToInt32();
            asset_count = json["asset_count"].ToInt32();
            get_type = json["get_type"].ToInt32();
        }
    }

    /// <summary>
    /// api.dimension_missionの値をまとめて管理できる
    /// </summary>
    public class DimensionMissionTreasureData
    {
        /// <summary>
        /// お宝ポイント
        /// </summary>
        public int treasure_value { get; private set; }

        /// <summary>
        /// お宝リスト
        /// </summary>
        public List<DimensionTreasureData> treasures { get; private set; }

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.dimension_missionをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // treasure_list is read without the key check that DimensionTreasureData uses for
            // details, so the key must be present and indexable.
            treasure_value = json["treasure_value"].ToInt32();

            // A new list is created on each Set, so parsing again replaces the earlier treasures
            // instead of appending to them.
            treasures = new List<DimensionTreasureData>();
            for(int i = 0; i < json["treasure_list"].Count; i++)
            {
                DimensionTreasureData s_data = new DimensionTreasureData();
                // Each entry goes through DimensionTreasureData.Set, so every treasure also gets
                // its optional details list.
                s_data.Set(json["treasure_list"][i]);
                treasures.Add(s_data);
            }
        }
    }

    /// <summary>
    /// api.dimension_missionの値をまとめて管理できる
    /// </summary>
    public class DimensionClearTreasureData
    {
        /// <summary>
        /// お宝ポイント
        /// </summary>
        public int treasure_value { get; private set; }

        /// <summary>
        /// ボーナスお宝ポイント
        /// </summary>
        public int treasure_bonus_value { get; private set; }

        /// <summary>
        /// お宝リスト
        /// </summary>
        public List<DimensionTreasureData> treasures { get; private set; }

        /// <summary>
        /// 各値を登録する
        /// </summary>
        /// <param name="json">api.dimension_missionをjsonで渡す</param>
        public void Set(JsonData json)
        {
            // Parses the same data as DimensionMissionTreasureData plus the bonus value, and
            // treasure_list must be present here as well.
            treasure_value = json["treasure_value"].ToInt32();
            treasure_bonus_value = json["treasure_bonus_value"].ToInt32();

            // Rebuilt on every Set, with entries in the same order as treasure_list.
            treasures = new List<DimensionTreasureData>();
            for(int i = 0; i < json["treasure_list"].Count; i++)
            {
                DimensionTreasureData s_data = new DimensionTreasureData();
                s_data.Set(json["treasure_list"][i]);
                treasures.Add(s_data);
            }
        }
    }

    /// <summary>
    /// Singleton that the result screens query about the finished quest. It holds the QuestData
    /// copied in Awake, snapshots taken before the battle, and loaded unit models, icons and effect
    /// objects. It also turns QuestData's slots 1 to 4 into lookups by 0-based index.
    /// </summary>
    public class BattleResultDataManager : Singleton<BattleResultDataManager> 
    {
        /// <summary>
        /// Result step selector. This class only stores and returns it through SetResultStatus and
        /// GetResultStatus, and it starts at None.
        /// </summary>
        public enum ResultStatus
        {
            None,
            Mission,
            Drop,
            Unit,
            Job,
            Multi
        }

        /// <summary>
        /// Snapshot of the multi rank id and its point, filled by SetBeforeMultiData.
        /// </summary>
        public class BeforeMultiData
        {
            public int rank;
            public int exp;
        }

        /// <summary>
        /// Per-job snapshot of level, exp and point. GetAddJobExp and CheckJobPoint compare it
        /// against the current job data.
        /// </summary>
        public class BeforeJobData
        {
            public int level;
            public int exp;
            public int point;
        }

        private ResultStatus resultStatus = ResultStatus.None;

        /// <summary>
        /// Assigned in Awake. Most getters below dereference it, so it must be set before they are
        /// called.
        /// </summary>
        public GameDataManager.QuestData QuestData;
        /// <summary>
        /// Null until SetBeforeMultiData runs, and both CheckRankUpQuestOpen and
        /// GetAddMultiRankPoint read it without a null check.
        /// </summary>
        public BeforeMultiData bMultiData;
        /// <summary>
        /// Returned by CheckAdventurePart. Nothing in this class assigns it.
        /// </summary>
        public bool IsAdventure;
        public long GiveDamage;
        public long HaveRaidPoint;
        public long RaidKillBonus;
        public long BeforeSoulCrystal;
        /// <summary>
        /// Keyed by mission index. CheckMissionAchievement indexes it directly, so every index it
        /// checks needs an entry beforehand.
        /// </summary>
        public Dictionary<int, bool> MissionAchievementDictionary = new Dictionary<int, bool>();
        /// <summary>
        /// Keyed by job id. GetAddJobExp treats a job with no entry as level 1 with 0 exp.
        /// </summary>
        public Dictionary<long, BeforeJobData> BeforeJobDataDictionary = new Dictionary<long, BeforeJobData>();
        public bool TrialRomAllMisionClear;

        
        public List<UnitBundle> unitModelList = new List<UnitBundle>();
        public List<GameObject> unitModelObjectList = new List<GameObject>();
        public Dictionary<long, GameObject> unitModelDictionary = new Dictionary<long, GameObject>();
        public List<Texture> unitIconList = new List<Texture>();
        public List<Texture> jobIconList = new List<Texture>();
        /// <summary>
        /// Filled by SetPlayerList and SetUnitList. Both append without clearing, so calling either
        /// one twice duplicates entries.
        /// </summary>
        public List<long> soloPlayerUserIdList = new List<long>();
        public List<int> soloUnitIdList = new List<int>();
        /// <summary>
        /// Created in Awake and used only to read a user id from the Photon master client's custom
        /// properties.
        /// </summary>
        private LobbyString lobbyStr;

        /// <summary>
        /// Keyed by unique id, holding one level-up effect object per key.
        /// </summary>
        public Dictionary<long, GameObject> LvUpEffectDictionary = new Dictionary<long, GameObject>();
        public Dictionary<long, GameObject> unitWeaponDictionary = new Dictionary<long, GameObject>();
        public long HaveCollectEventPoint = 0;

        public GameObject DimensionTreasurePre, DimensionTreasureOpenPre;
        public GameObject FeverTimePre;

        public GameObject MultiRankPre, MultiRankUpPre;
        /// <summary>
        /// Awake処理
        /// </summary>
        void Awake()
        {
            lobbyStr = new LobbyString();

            // Copies the quest BattleManager holds at Awake time. Later changes to BattleManager's
            // current quest are not picked up.
            QuestData = PhotonSingleton<BattleManager>.Instance.CurrentQuestData;
        }


        /// <summary>
        /// Adds a new entry or overwrites an existing one. When the key exists, the new object
        /// replaces the stored one and the old object is not destroyed here.
        /// </summary>
        public void SetLvUpEffDictionary(long uniqueID, GameObject obj)
        {
            if (!LvUpEffectDictionary.ContainsKey(uniqueID))
            {
                LvUpEffectDictionary.Add(uniqueID, obj);
            }
            else
            {
                LvUpEffectDictionary[uniqueID] = obj;
            }
        }

        /// <summary>
        /// Removes only the dictionary entry, so the GameObject itself stays alive. A missing key
        /// is ignored.
        /// </summary>
        public void RemoveLvUpEffDictionary(long uniqueID)
        {
            if (LvUpEffectDictionary.ContainsKey(uniqueID))
            {
                LvUpEffectDictionary.Remove(uniqueID);
            }
        }

        /// <summary>
        /// Destroys each stored effect whose object still exists, skipping null entries, and then
        /// empties the dictionary.
        /// </summary>
        public void ClearLvUpEffDictionary()
        {
            foreach (KeyValuePair<long, GameObject> kv in LvUpEffectDictionary)
            {
                if (kv.Value != null)
                    MonoBehaviour.Destroy(kv.Value);
            }
            LvUpEffectDictionary.Clear();
        }

        /// <summary>
        /// Appends the player id of each slot whose unit id is non-zero, in slot order 1 to 4. This
        /// keeps indices aligned with soloUnitIdList as filled by SetUnitList.
        /// </summary>
        public void SetPlayerList()
        {
            if (QuestData.unitId1 != 0)
                soloPlayerUserIdList.Add(QuestData.player1);
            if (QuestData.unitId2 != 0)
                soloPlayerUserIdList.Add(QuestData.player2);
            if (QuestData.unitId3 != 0)
                soloPlayerUserIdList.Add(QuestData.player3);
            if (QuestData.unitId4 != 0)
                soloPlayerUserIdList.Add(QuestData.player4);
        }

        /// <summary>
        /// Uses the same non-zero unit id test and slot order as SetPlayerList.
        /// </summary>
        public void SetUnitList()
        {
            if (QuestData.unitId1 != 0)
                soloUnitIdList.Add(QuestData.unitId1);
            if (QuestData.unitId2 != 0)
                soloUnitIdList.Add(QuestData.unitId2);
            if (QuestData.unitId3 != 0)
                soloUnitIdList.Add(QuestData.unitId3);
            if (QuestData.unitId4 != 0)
                soloUnitIdList.Add(QuestData.unitId4);
        }

        /// <summary>
        /// Result用エンブレムの種類Indexを返す
        /// </summary>
        public int GetEngramSpriteIndex(int type)
        {
            // Types 1, 2 and 3 map to indices 0, 1 and 2. Any other type falls back to 0, the same
            // index as type 1.
            switch (type)
            {
                case 1: return 0;
                case 2: return 1;
                case 3: return 2;
                default: return 0;
            }
        }

        /// <summary>
        /// Copies the current multi rank id and point as the before-values. It must run before
        /// userData receives the new values, or the comparisons later see no change.
        /// </summary>
        public void SetBeforeMultiData()
        {
            bMultiData = new BeforeMultiData();
            bMultiData.rank = Singleton<GameDataManager>.Instance.userData.MultiRankId;
            bMultiData.exp = Singleton<GameDataManager>.Instance.userData.Multi_rank_point;
        }

        /// <summary>
        /// Walks the category master in the order its enumerator yields entries. It keeps the id of
        /// each entry whose limit_lv is at most the user's rank and stops at the first entry that
        /// exceeds it. Example: limit_lv 10, 20, 30 with ids 1, 2, 3 and rank 25 returns 2. If the
        /// first entry already exceeds the rank, the default 1 is returned.
        /// </summary>
        public int GetReleaseRankUpQuestDifficultID()
        {
            int current_diff = 1;
            foreach (KeyValuePair<string, MultiRankCategoryDataModel> kvp in CacheManager.MultiRankCateoryMasterData)
            {
                if (kvp.Value.limit_lv <= Singleton<GameDataManager>.Instance.userData.MultiRankId)
                {
                    current_diff = kvp.Value.id;
                    continue;
                }
                else
                {
                    break;
                }
            }
            return current_diff;
        }

        /// <summary>
        /// Returns true only when the user reached the category's limit point during this battle:
        /// the before-point was below it and the current point equals it exactly.
        /// </summary>
        public bool CheckRankUpQuestOpen()
        {
            // Event multi quests never report a rank-up quest.
            if (GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST)
                return false;

            int   difficulty = 0;
            // Picks the first category whose limit_lv is at or above the current rank. If none
            // matches, difficulty stays 0 and the ContainsKey check below decides the result.
            foreach (KeyValuePair<string, MultiRankCategoryDataModel> kvp in CacheManager.MultiRankCateoryMasterData)
            {
                if (kvp.Value.limit_lv >= Singleton<GameDataManager>.Instance.userData.MultiRankId)
                {
                    difficulty = kvp.Value.id;
                    break;
                }
            }

            if (!CacheManager.MultiQuestMasterData.ContainsKey(difficulty.ToString()))
            {
                return false;
            }

            bool isOpen = false;
            // isOpen becomes true if any quest of that difficulty has unlock_quest -1. The loop
            // does not stop early.
            foreach (KeyValuePair<string, MultiQuestDataModel> kvp in CacheManager.MultiQuestMasterData[difficulty.ToString()])
            {
                if (kvp.Value.unlock_quest == -1)
                {
                    isOpen = true;
                }
            }

            if (!isOpen)
            {
                return false;
            }


            // The threshold is the point of the rank whose id equals the category's limit_lv.
            // Example: with a limit point of 1000, a before exp of 900 and a current point of
            // 1000, it returns true. With both values at 1000 it returns false, so it is true only
            // in the battle that reaches the limit.
            if (bMultiData.exp < CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point
                && Singleton<GameDataManager>.Instance.userData.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[difficulty.ToString()].limit_lv.ToString()].point)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when ReleasePromotionQuest is exactly 1.
        /// </summary>
        public bool CheckReleasePromotionQuest()
        {
            if (Singleton<BattleResultDataController>.Instance.ReleasePromotionQuest == 1)
                return true;

            return false;
        }

        /// <summary>
        /// True when either the multi or the event release flag is exactly 1.
        /// </summary>
        public bool CheckReleaseMultiEventQuest()
        {
            if (Singleton<BattleResultDataController>.Instance.ReleaseMultiQuest == 1 || Singleton<BattleResultDataController>.Instance.ReleaseEventQuest == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Applies only to difficulty 1 of a quest that has adventure master data and is not yet
        /// cleared (no user record, or status 0). For the first scenario with bef_aft 1, it stores
        /// that scenario id and type 1 in PlayerPrefs under keys prefixed with the user id, then
        /// returns true.
        /// </summary>
        public bool GetAdventure()
        {
            if (CacheManager.AdventureMasterData.ContainsKey(QuestData.questId.ToString()) && QuestData.difficulty == 1)
            {
                // GetData is called twice. The null test on the first call keeps the status read
                // on the second call from running on null.
                if (Singleton<GameDataManager>.Instance.userQuestData.GetData(QuestData.questId.ToString(), QuestData.difficulty.ToString()) == null || Singleton<GameDataManager>.Instance.userQuestData.GetData(QuestData.questId.ToString(), QuestData.difficulty.ToString()).status == 0)
                {
                    foreach (KeyValuePair<string, AdventureDataModel> kvp in CacheManager.AdventureMasterData[QuestData.questId.ToString()])
                    {
                        if (kvp.Value.bef_aft == 1)
                        {
                            long id = Singleton<UserDataController>.Instance.Id;
                            PlayerPrefs.SetInt(id + "ScenarioId", kvp.Value.id);
                            long id2 = Singleton<UserDataController>.Instance.Id;
                            PlayerPrefs.SetInt(id2 + "ScenarioType", 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool CheckAdventurePart()
        {
            if (IsAdventure == true)
                return true;

            return false;
        }

        /// <summary>
        /// All three conditions must hold: the user's multi-opening flag, the server unlock flag,
        /// and FooderController's isProductFlg being false.
        /// </summary>
        public bool CheckReleaseMulti()
        {
            if (Singleton<GameDataManager>.Instance.userData.isMultiOpening &&
                Singleton<Config>.Instance.serverConfig.unlockMultiFlg &&
                !SingletonMonoBehaviour<FooderController>.Instance.isProductFlg)
                return true;

            return false;
        }

        /// <summary>
        /// Runs InitUserJobGiftDatasForCheck once before the loop. It returns true at the first
        /// snapshot job whose current point exceeds the snapshot point and for which
        /// CheckCanRelease holds. Jobs missing from the snapshot are never checked.
        /// </summary>
        public bool CheckJobPoint()
        {
            Singleton<GameDataManager>.Instance.jobCategoryData.InitUserJobGiftDatasForCheck();
            foreach (KeyValuePair<long, BeforeJobData> kvp in BeforeJobDataDictionary)
            {
                if (Singleton<GameDataManager>.Instance.jobCategoryData.GetData(kvp.Key).point > kvp.Value.point
                    && Singleton<GameDataManager>.Instance.jobCategoryData.CheckCanRelease((int)kvp.Key))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the total multi rank point gained. If the rank is unchanged, the result is after
        /// minus before. If the rank changed, the result is the rest of the old rank (its master
        /// point minus before exp), plus the full point of each rank in between, plus the current
        /// point in the new rank. Example: rank 3 at 80 of 100 rising to rank 5 at 30, with rank 4
        /// needing 150, gives 20 + 150 + 30 = 200. If the rank went down, the loop never runs and
        /// only the old-rank remainder is returned.
        /// </summary>
        public float GetAddMultiRankPoint()
        {
            int before_rank = bMultiData.rank;
            int after_rank = Singleton<GameDataManager>.Instance.userData.MultiRankId;
            float before_exp = bMultiData.exp;
            float after_exp = Singleton<GameDataManager>.Instance.userData.Multi_rank_point;

            float exp = 0;
            if (before_rank != after_rank)
            {
                float before_point = CacheManager.MultiRankMasterData[before_rank.ToString()].point;
                exp = before_point - before_exp;
                for (int i = 0; i < after_rank - before_rank; i++)
                {
                    if (before_rank + (i + 1) == before_rank)
                    {
                        continue;
                    }

                    if (before_rank + (i + 1) == after_rank)
                    {
                        exp += after_exp;
                        continue;
                    }
                    exp += CacheManager.MultiRankMasterData[(before_rank + (i + 1)).ToString()].point;
                }
            }
            else
            {
                exp = after_exp - before_exp;
            }
            return exp;
        }

        /// <summary>
        /// Uses the same level walk as GetAddMultiRankPoint, but with JobLvMasterData. A job
        /// missing from the snapshot starts at level 1 with 0 exp. A job missing from the current
        /// data keeps the before-values, which yields 0. Example: level 1 rising to 3, with table
        /// exp 50 for level 1 and 80 for level 2 and a current exp of 10, gives 50 + 80 + 10 = 140.
        /// </summary>
        public float GetAddJobExp(long i)
        {
            int before_lv = 1;
            if (BeforeJobDataDictionary.ContainsKey(i))
                before_lv = BeforeJobDataDictionary[i].level;

            int after_lv = before_lv;
            if (Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i) != null)
                after_lv = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).level;

            float before_exp = 0;
            if (BeforeJobDataDictionary.ContainsKey(i))
                before_exp = BeforeJobDataDictionary[i].exp;

            float after_exp = before_exp;
            if (Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i) != null)
                after_exp = Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i).exp;

            float exp = 0;
            if (before_lv != after_lv)
            {
                float total_exp_before = CacheManager.JobLvMasterData[before_lv.ToString()].exp;
                exp = total_exp_before - before_exp;
                for (int j = 0; j < after_lv - before_lv; j++)
                {
                    if (before_lv + (j + 1) == before_lv)
                    {
                        continue;
                    }

                    if (before_lv + (j + 1) == after_lv)
                    {
                        if (Singleton<GameDataManager>.Instance.jobCategoryData.GetData(i) != null)
                            exp += after_exp;
                        continue;
                    }
                    exp += CacheManager.JobLvMasterData[(before_lv + (j + 1)).ToString()].exp;
                }
            }
            else
            {
                exp = after_exp - before_exp;
            }
            return exp;
        }

        /// <summary>
        /// Uses the same level walk with UnitExpMasterData. Before-values come from ubDataList and
        /// after-values from uaDataList at index i, so both lists must hold that index.
        /// </summary>
        public float GetAddUnitExp(int i)
        {
            int before_lv = Singleton<BattleResultDataController>.Instance.ubDataList[i].level;
            int after_lv = Singleton<BattleResultDataController>.Instance.uaDataList[i].level;
            float before_exp = Singleton<BattleResultDataController>.Instance.ubDataList[i].exp;
            float after_exp = Singleton<BattleResultDataController>.Instance.uaDataList[i].exp;

            float exp = 0;
            if (before_lv != after_lv)
            {
                float total_exp_before = CacheManager.UnitExpMasterData[before_lv.ToString()].exp;
                exp = total_exp_before - before_exp;
                for (int j = 0; j < after_lv - before_lv; j++)
                {
                    if (before_lv + (j + 1) == before_lv)
                    {
                        continue;
                    }

                    if (before_lv + (j + 1) == after_lv)
                    {
                        exp += Singleton<BattleResultDataController>.Instance.uaDataList[i].exp;
                        continue;
                    }
                    exp += CacheManager.UnitExpMasterData[(before_lv + (j + 1)).ToString()].exp;
                }
            }
            else
            {
                exp = after_exp - before_exp;
            }
            return exp;
        }

        /// <summary>
        /// For another player's slot, it returns that entry's getExp. For the local user, it picks
        /// from expDataList by reward effect: index 2 when rare_monster and exp are both at least
        /// 1, index 1 when exactly one of them is at least 1 and the other is 0, and index 0
        /// otherwise.
        /// </summary>
        public float GetAddUnitExp_v2(int i)
        {
            if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id != Singleton<UserDataController>.Instance.Id)
            {
                return Singleton<BattleResultDataController>.Instance.uaDataList[i].getExp;
            }
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster >= 1 && Singleton<BattleResultDataController>.Instance.rewardEffectData.exp >= 1)
            {
                return Singleton<BattleResultDataController>.Instance.expDataList[2];
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster == 0 && Singleton<BattleResultDataController>.Instance.rewardEffectData.exp >= 1)
            {
                return Singleton<BattleResultDataController>.Instance.expDataList[1];
            }
            else if (Singleton<BattleResultDataController>.Instance.rewardEffectData.rare_monster >= 1 && Singleton<BattleResultDataController>.Instance.rewardEffectData.exp == 0)
            {
                return Singleton<BattleResultDataController>.Instance.expDataList[1];
            }
            else
            {
                return Singleton<BattleResultDataController>.Instance.expDataList[0];
            }
        }


        /// <summary>
        /// Maps leaderIndex 1 to 4 to the unit01 to unit04 id of the current party, then returns
        /// that user unit's unit_id. Any other index returns -1.
        /// </summary>
        public int GetSoloLeaderUnitID()
        {
            PartyData current_party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<GameDataManager>.Instance.userData.CurrentPartyId);
            switch (current_party.leaderIndex)
            {
                case 1: return (int)Singleton<GameDataManager>.Instance.userUnitData.Data[current_party.unit01_id].unit_id;
                case 2: return (int)Singleton<GameDataManager>.Instance.userUnitData.Data[current_party.unit02_id].unit_id;
                case 3: return (int)Singleton<GameDataManager>.Instance.userUnitData.Data[current_party.unit03_id].unit_id;
                case 4: return (int)Singleton<GameDataManager>.Instance.userUnitData.Data[current_party.unit04_id].unit_id;
                default: return -1;
            }
        }

        /// <summary>
        /// Indices here are 0-based (0 to 3) and compared against userId1 to userId4. An
        /// out-of-range index returns false.
        /// </summary>
        public bool CheckMyUnit(int i)
        {
            switch (i)
            {
                case 0:
                    if (QuestData.userId1 == Singleton<UserDataController>.Instance.Id)
                        return true;
                    return false;
                case 1:
                    if (QuestData.userId2 == Singleton<UserDataController>.Instance.Id)
                        return true;
                    return false;
                case 2:
                    if (QuestData.userId3 == Singleton<UserDataController>.Instance.Id)
                        return true;
                    return false;
                case 3:
                    if (QuestData.userId4 == Singleton<UserDataController>.Instance.Id)
                        return true;
                    return false;
                default: return false;
            }
        }

        /// <summary>
        /// Indices outside 0 to 3 return the literal NPC.
        /// </summary>
        public string GetMultiUserName(int i)
        {
            switch (i)
            {
                case 0: return QuestData.userName1;
                case 1: return QuestData.userName2;
                case 2: return QuestData.userName3;
                case 3: return QuestData.userName4;
                default: return "NPC";
            }
        }

        /// <summary>
        /// GetUserID returns -1 for an out-of-range index, and that counts as true here because
        /// only 0 is treated as empty.
        /// </summary>
        public bool CheckUser(int i)
        {
            if (GetUserID(i) != 0)
                return true;

            return false;
        }

        /// <summary>
        /// True when the slot has a non-zero unit unique id. An out-of-range index returns true for
        /// the same -1 reason as CheckUser.
        /// </summary>
        public bool CheckNPC(int i)
        {
            if (GetUnitUniqueID(i) != 0)
                return true;

            return false;
        }

        public long GetUserID(int i)
        {
            switch (i)
            {
                case 0: return QuestData.player1;
                case 1: return QuestData.player2;
                case 2: return QuestData.player3;
                case 3: return QuestData.player4;
                default: return -1;
            }
        }

        public long GetUnitUniqueID(int i)
        {
            switch (i)
            {
                case 0: return QuestData.unitUniqueID1;
                case 1: return QuestData.unitUniqueID2;
                case 2: return QuestData.unitUniqueID3;
                case 3: return QuestData.unitUniqueID4;
                default: return -1;
            }
        }

        public int GetUnitID(int i)
        {
            switch (i)
            {
                case 0: return QuestData.unitId1;
                case 1: return QuestData.unitId2;
                case 2: return QuestData.unitId3;
                case 3: return QuestData.unitId4;
                default: return -1;
            }
        }

        /// <summary>
        /// Reads the user id from the current Photon master client's custom properties through the
        /// LobbyString created in Awake, not from QuestData.
        /// </summary>
        public long GetMultiMasterCliantUserID()
        {
            return lobbyStr.GetPlayerUserID(PhotonNetwork.masterClient.customProperties);
        }

        /// <summary>
        /// Chooses a player id by QuestData.hostIndex (0 to 3). Other values return 0, unlike
        /// GetUserID, which returns -1.
        /// </summary>
        public long GetQuestDataUserID()
        {
            switch (QuestData.hostIndex)
            {
                case 0: return QuestData.player1;
                case 1: return QuestData.player2;
                case 2: return QuestData.player3;
                case 3: return QuestData.player4;
                default: return 0;
            }
        }

        /// <summary>
        /// Counts the slots with a non-zero unit id, so the result ranges from 0 to 4.
        /// </summary>
        public int GetPlayerNum()
        {
            int playerNum = 0;

            if (QuestData.unitId1 != 0)
                playerNum++;
            if (QuestData.unitId2 != 0)
                playerNum++;
            if (QuestData.unitId3 != 0)
                playerNum++;
            if (QuestData.unitId4 != 0)
                playerNum++;

            return playerNum;
        }

        public ResultStatus GetResultStatus()
        {
            return resultStatus;
        }

        public void SetResultStatus(ResultStatus status)
        {
            resultStatus = status;
        }

        /// <summary>
        /// A mission counts as newly achieved when its flag in MissionAchievementDictionary is
        /// false and the current user mission list has 1 at index i. The list comes from the user
        /// data matching the quest type. BATTLESTEP and unlisted types return false. Both the
        /// dictionary and the list must hold index i.
        /// </summary>
        public bool CheckMissionAchievement(int i)
        {
            switch (Singleton<BattleResultDataManager>.Instance.GetQuestType())
            {
                case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
                    List<int> expMission = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.GetData(GetExperienceZoneMasterData().id.ToString());
                    if (MissionAchievementDictionary[i] == false &&
                        expMission != null &&
                        expMission[i] == 1)
                        return true;
                    return false;
                case GameDataManager.QuestType.QUEST:
                    List<int> mission = Singleton<GameDataManager>.Instance.userZoneMissionData.GetData(GetZoneMasterData().id.ToString());
                    if (MissionAchievementDictionary[i] == false &&
                        mission != null &&
                        mission[i] == 1)
                        return true;
                    return false;
                case GameDataManager.QuestType.BATTLESTEP:
                    return false;
                case GameDataManager.QuestType.MULTIQUEST:
                    List<int> multiMission = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(GetMultiQuestMasterData().id);
                    if (MissionAchievementDictionary[i] == false &&
                        multiMission != null &&
                        multiMission[i] == 1)
                        return true;
                    return false;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // Event multi quests branch on the event type. GuildRaid reads guild raid
                    // mission data keyed by the dimension quest id, and every other event type
                    // reads event multi quest mission data.
                    switch ((GameDataManager.EventType)Singleton<BattleResultDataManager>.Instance.QuestData.eventType)
                    {
                        case GameDataManager.EventType.GuildRaid:
                            List<int> eventGuildMission = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(GetDimensionQuestMasterData().id);
                            if (MissionAchievementDictionary[i] == false &&
                                eventGuildMission != null &&
                                eventGuildMission[i] == 1)
                                return true;
                            break;
                        default:
                            List<int> eventMission = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(GetEventMultiQuestMasterData().id);
                            if (MissionAchievementDictionary[i] == false &&
                                eventMission != null &&
                                eventMission[i] == 1)
                                return true;
                            break;
                    }
                    return false;
                default:
                    return false;

            }
        }

        /// <summary>
        /// True when mrDataList holds any entries.
        /// </summary>
        public bool CheckGetMissionReward()
        {
            if (Singleton<BattleResultDataController>.Instance.mrDataList.Count != 0)
                return true;

            return false;
        }
        /// <summary>
        /// Returns the first entry of raidPointDataList, so the list must not be empty.
        /// </summary>
        public long RaidPointCalculation()
        {
            return Singleton<BattleResultDataController>.Instance.raidPointDataList[0];
        }

        /// <summary>
        /// This master table is keyed by quest id alone.
        /// </summary>
        public ExperienceZoneDataModel GetExperienceZoneMasterData()
        {
            return CacheManager.ExperienceZoneMasterData[QuestData.questId.ToString()];
        }

        /// <summary>
        /// Returns false as soon as the user already has a record for this event quest. Otherwise
        /// it returns true if any event adventure entry for the quest has bef_aft 1.
        /// </summary>
        public bool CheckEventScenario(int event_quest_id)
        {
            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString())) { return false; }
            if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
            {
                foreach (KeyValuePair<string, EventAdventureDataModel> kvp in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
                {
                    if (kvp.Value.bef_aft == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the id of the first entry with bef_aft 1, or 0 when there is none. Unlike
        /// CheckEventScenario, it indexes the master data without a ContainsKey check, so the quest
        /// id must exist there.
        /// </summary>
        public int GetEventScenarioID(int event_quest_id)
        {
            foreach (KeyValuePair<string, EventAdventureDataModel> kvp in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
            {
                if (kvp.Value.bef_aft == 1)
                {
                    return kvp.Value.id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Casts the stored int directly to QuestType.
        /// </summary>
        public GameDataManager.QuestType GetQuestType()
        {
            return (GameDataManager.QuestType)QuestData.questType;
        }

        /// <summary>
        /// The table is keyed by difficulty first, then by quest id.
        /// </summary>
        public BattleStepDifficultyDataModel GetBattleStepMasterData()
        {
            return CacheManager.BattleStepDifficultyMasterData[QuestData.difficulty.ToString()][QuestData.questId.ToString()];
        }

        /// <summary>
        /// The table is keyed by difficulty first, then by quest id.
        /// </summary>
        public ZoneDataModel GetZoneMasterData()
        {
            return CacheManager.ZoneMasterData[QuestData.difficulty.ToString()][QuestData.questId.ToString()];
        }

        public QuestDataModel GetQuestMasterData()
        {
            return null;
        }

        /// <summary>
        /// The table is keyed by difficulty first, then by quest id.
        /// </summary>
        public MultiQuestDataModel GetMultiQuestMasterData()
        {
            return CacheManager.MultiQuestMasterData[QuestData.difficulty.ToString()][QuestData.questId.ToString()];
        }
        /// <summary>
        /// The table is keyed by quest id first, then by difficulty, the reverse of the zone and
        /// multi quest tables.
        /// </summary>
        public EventMultiQuestDataModel GetEventMultiQuestMasterData()
        {
            return CacheManager.EventMultiQuestMasterData[QuestData.questId.ToString()][QuestData.difficulty.ToString()];
        }
        /// <summary>
        /// The table is keyed by quest id first, then by difficulty, like the event multi quest
        /// table.
        /// </summary>
        public RaidQuestDataModel GetRaidMultiQuestMasterData()
        {
            return CacheManager.RaidQuestMasterData[QuestData.questId.ToString()][QuestData.difficulty.ToString()];
        }
        /// <summary>
        /// The table is keyed by difficulty first, then by quest id.
        /// </summary>
        public DimensionQuestDataModel GetDimensionQuestMasterData()
        {
            return CacheManager.DimensionQuestMasterData[QuestData.difficulty.ToString()][QuestData.questId.ToString()];
        }
    }
}
