/*
 * Builds the scrollable list of quests for one multi-battle event on the my-page screen, and wires
 * up its back and cancel actions. Init registers this object as the current quest-select object,
 * starts the event time display, and registers a back handler and a cancel handler before calling
 * MakeEventMultiQuestList. That method clears Content and then branches on event type. Raid quests
 * are split by rank range, sorted by priority and appended in that order. Other events drop locked
 * quests and insert each row at the top, together with optional pre- and post-battle scenario rows
 * found by the scenario helpers in EventAdventureMasterData. MypageMultiButtonManager.isDown is
 * held true while the list is built and while the back handler runs, and it is cleared afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MypageMultiSelectQuestController : MonoBehaviour
{
    [SerializeField]
    public GameObject EventMultiQuestListObject;
    [SerializeField]
    public Image EventChildBannerImage;
    [SerializeField]
    public Image EventChildLogoImage;
    [SerializeField]
    public GameObject Content;
    [SerializeField]
    public Scrollbar scrollBar;
    [SerializeField]
    public Button CancelButton;
    [SerializeField]
    public Text RemainTimeText;
    [SerializeField]
    public Text DateText;


    /// <summary>
    /// isBackAdv selects whether the saved scroll position is restored after the list is rebuilt.
    /// The back and cancel handlers both capture eventID and type, so later callbacks reopen the
    /// same event.
    /// </summary>
    public void Init(int eventID, GameDataManager.EventType type, bool isBackAdv)
    {
        // Publishes this GameObject through the MypageMultiObject singleton before anything else
        // is set up.
        Singleton<MypageMultiObject>.Instance.SelectQuestObj = gameObject;
        EventTimeManager.SetTimeEventList(eventID, type , EventChildBannerImage.gameObject, RemainTimeText, DateText, null, null, null);

        // 戻るイベントをセットする
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            // 連続タップを制限する
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;
            // UI戻るボタンを無効にする
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

            // The back handler rebuilds the multi top screen for the same event. Only after that
            // does it destroy this list, and then it lowers isDown, which it raised at its start.
            GameObject obj = Singleton<MypageMultiDataManager>.Instance.MakeSceneObjectInCanvas(Singleton<MypageMultiObject>.Instance.MypageMultiTop);
            MypageMultiTopManager com = obj.GetComponent<MypageMultiTopManager>();
            com.Init(eventID, type);

            // 選択クエストのUIは削除しておく
            Destroy(gameObject);

            // 連続タップ制限を解除する
            Singleton<MypageMultiButtonManager>.Instance.isDown = false;
        },
        null);

        // Cancel closes this list without opening another screen. It disables the UI back button,
        // clears the registered back-button list and calls CheckEndApplication before destroying
        // this object.
        CancelButton.gameObject.SetActive(false);
        Singleton<MypageMultiButtonManager>.Instance.SetButton(this, CancelButton, () =>
        {
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();
            Destroy(gameObject);
            Singleton<MypageMultiButtonManager>.Instance.isDown = false;
        });

        // The two branches differ only in the isFitPos argument, which always equals isBackAdv.
        if (isBackAdv == false)
        {
            MakeEventMultiQuestList(eventID, type, false);
        }
        else
        {
            MakeEventMultiQuestList(eventID, type, true);
        }
    }

    /// <summary>
    /// Restores the Content Y position saved under the user Id followed by "EventPosY";
    /// PlayerPrefs.GetFloat yields 0 when no value exists. The one-frame wait lets this frame's
    /// Destroy calls finish and the new rows be in place before the position is set. X is kept
    /// unchanged.
    /// </summary>
    IEnumerator FitContentPos()
    {
        //コンテンツのY軸をPLAYERPREFSから取得して合わせる
        yield return 0;
        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(Content.GetComponent<RectTransform>().anchoredPosition.x, PlayerPrefs.GetFloat(Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY"));
    }


    /// <summary>
    /// Rebuilds the whole list for one event. isFitPos only decides whether FitContentPos runs
    /// after the rows are created.
    /// </summary>
    private void MakeEventMultiQuestList(int eventID, GameDataManager.EventType eventType, bool isFitPos)
    {
        // Resets the scrollbar value to 1.0 before the old rows are removed.
        scrollBar.value = 1.0f;

        // リストを生成する前に表示済みのリストを全削除しておく
        Transform[] trans = Content.transform.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            //Transform Contentは削除から除外する
            if (tran.name == "Content")
                continue;

            Destroy(tran.gameObject);
        }

        //ボタン連打防止
        Singleton<MypageMultiButtonManager>.Instance.isDown = true;

        // Challenge events fall into an empty case, so they load no banner or logo and leave
        // Content empty after clearing. Every type other than Raid and Challenge uses the default
        // path.
        switch (eventType)
        {
            case GameDataManager.EventType.Raid:
                {
                    // Raid assets use the "br" prefix with eventID.Complete(4). Non-raid events
                    // use "be", and their logo name also differs ("_logo2_tex").
                    SetEventChildBanner("/Image/Banner/br" + eventID.Complete(4) + "_mini_tex");
                    SetEventChildLogo("/Image/Banner/br" + eventID.Complete(4) + "_logo_tex");

                        List<KeyValuePair<string, RaidQuestDataModel>> clearList = new List<KeyValuePair<string, RaidQuestDataModel>>();
                        List<KeyValuePair<string, RaidQuestDataModel>> lockLevelList = new List<KeyValuePair<string, RaidQuestDataModel>>();

                        //プレイヤーランクが足りていないマルチクエストを後回しにする
                        foreach (KeyValuePair<string, RaidQuestDataModel> i in CacheManager.RaidQuestMasterData[eventID.ToString()])
                        {
                            // Quests whose rank range excludes the player go to lockLevelList, so
                            // they can be shown after all playable quests.
                            if (CheckRaidRequiredLevel(i.Value.required_minrank, i.Value.required_maxrank) == false)
                                lockLevelList.Add(i);
                            else
                                clearList.Add(i);
                        }

                        //RaidQuestDataModelの場合
                        //priortyのデータを持っているため、priorty値による並び替えを行う
                        lockLevelList.Sort(priorityRaidSort);
                        // Both groups are sorted by ascending priority. List.Sort is not stable,
                        // so quests with equal priority may come out in any order. For example,
                        // playable priorities 3,1,2 and locked priority 1 end up as 1,2,3 followed
                        // by the locked 1.
                        clearList.Sort(priorityRaidSort);

                        List<KeyValuePair<string, RaidQuestDataModel>> makeList = new List<KeyValuePair<string, RaidQuestDataModel>>();

                        foreach (KeyValuePair<string, RaidQuestDataModel> i in clearList)
                        {
                            makeList.Add(i);
                        }

                        foreach (KeyValuePair<string, RaidQuestDataModel> i in lockLevelList)
                        {
                            makeList.Add(i);
                        }

                        // Raid rows are appended without SetSiblingIndex, so the on-screen order
                        // matches makeList from top to bottom.
                        foreach (KeyValuePair<string, RaidQuestDataModel> i in makeList)
                        {
                            GameObject questObj = Instantiate(EventMultiQuestListObject);
                            RectTransform RectItemI = questObj.GetComponent<RectTransform>();
                            RectItemI.SetParent(Content.transform);
                            RectItemI.localPosition = Vector3.zero;
                            RectItemI.localScale = Vector3.one;

                            MypageEventListObjectController com = questObj.GetComponent<MypageEventListObjectController>();
                            com.Init(i.Value.id, eventID, this, eventType);

                            // 制限レベルより低レベルの場合
                            if (CheckRaidRequiredLevel(i.Value.required_minrank, i.Value.required_maxrank) == false)
                            {
                                // A locked raid row stays visible but cannot be clicked, and a
                                // cover shows the rank requirement.
                                com.thisBtn.interactable = false;

                                // The label mirrors CheckRaidRequiredLevel, where 0 means that
                                // side has no bound. For example, min 10 with max 0 gives
                                // "必要MR10", and min 5 with max 20 gives "必要MR5～20".
                                string text = string.Empty;
                                if (i.Value.required_minrank == 0 && i.Value.required_maxrank == 0)
                                {
                                    text = "必要MR0";
                                }
                                else if (i.Value.required_minrank == 0)
                                {
                                    text = "必要MR" + i.Value.required_maxrank.ToString();
                                }
                                else if (i.Value.required_maxrank == 0)
                                {
                                    text = "必要MR" + i.Value.required_minrank.ToString();
                                }
                                else
                                {
                                    text = "必要MR" + i.Value.required_minrank.ToString() + "～" + i.Value.required_maxrank.ToString();
                                }

                                com.CoverText.text = text;
                                com.Cover.SetActive(true);
                            }
                            else
                            {
                                //event_advで追加されたイベントアドベンチャーシナリオデータを参照し
                                //クエスト内にシナリオが登録されている場合にのみ表示するように処理

                                //クエスト前シナリオ
                                if (CheckEvenBeforeScenario(i.Value.id, eventType))
                                {
                                    // For raids the pre-battle scenario row is appended right
                                    // after its quest row, so it appears below that quest. It is
                                    // added only for quests the player can enter.
                                    GameObject advObj = Instantiate(Singleton<MypageMultiObject>.Instance.AdvListObj);
                                    RectTransform RectItemadv = advObj.GetComponent<RectTransform>();
                                    RectItemadv.SetParent(Content.transform);
                                    RectItemadv.localPosition = Vector3.zero;
                                    RectItemadv.localScale = Vector3.one;
                                    RectItemadv.sizeDelta = Vector3.zero;

                                    MypageEventBaseAdvController advCom = advObj.GetComponent<MypageEventBaseAdvController>();
                                    advCom.Init(GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id , eventType, this);
                                }
                            }
                        }
                }
                break;

            // マルチバトルチャレンジイベント
            case GameDataManager.EventType.Challenge:
                {

                }
                break;

            default:
                {
                    SetEventChildBanner("/Image/Banner/be" + eventID.Complete(4) + "_mini_tex");
                    SetEventChildLogo("/Image/Banner/be" + eventID.Complete(4) + "_logo2_tex");

                    // Every row in this branch is inserted at sibling index 0. That reverses the
                    // order of the master data, so the last quest enumerated ends up at the top.
                    foreach (KeyValuePair<string, EventMultiQuestDataModel> i in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
                    {
                        // 未開放の発掘マルチクエストの場合
                        if (CheckQuestActive(i.Value) == false)
                        {
                            // Quests whose unlock conditions are not met get no row at all, unlike
                            // quests locked by rank, which are shown with a cover.
                            continue;
                        }

                        //event_advで追加されたイベントアドベンチャーシナリオデータを参照し
                        //クエスト内にシナリオが登録されている場合にのみ表示するように処理

                        //クエスト前シナリオ
                        if (CheckEvenBeforeScenario(i.Value.id, eventType))
                        {
                            GameObject advObj = Instantiate(Singleton<MypageMultiObject>.Instance.AdvListObj);
                            RectTransform RectItemadv = advObj.GetComponent<RectTransform>();
                            RectItemadv.SetParent(Content.transform);
                            RectItemadv.localPosition = Vector3.zero;
                            RectItemadv.localScale = Vector3.one;
                            RectItemadv.sizeDelta = Vector3.zero;
                            // Tracing one quest: this pre-battle row goes to index 0, then the
                            // quest row goes above it, then any post-battle row goes above that.
                            // The result reads post-scenario, quest, pre-scenario from top to
                            // bottom.
                            RectItemadv.SetSiblingIndex(0);


                            MypageEventBaseAdvController advCom = advObj.GetComponent<MypageEventBaseAdvController>();
                            advCom.Init(GetEventBeforeScenarioID(i.Value.id, eventType), GetEventBeforeScenarioName(i.Value.id, eventType), i.Value.event_id, eventType, this);
                        }


                        GameObject obj = Instantiate(EventMultiQuestListObject);
                        RectTransform RectItem = obj.GetComponent<RectTransform>();
                        RectItem.SetParent(Content.transform);
                        RectItem.localPosition = Vector3.zero;
                        RectItem.localScale = Vector3.one;

                        MypageEventListObjectController com = obj.GetComponent<MypageEventListObjectController>();
                        // Priority is set before Init, so Init can already read it.
                        com.Priority = i.Value.priority - 1;
                        com.Init(i.Value.id, eventID, this,eventType);

                        RectItem.SetSiblingIndex(0);

                        // 新着
                        GameObject questStatusObj =  CheckQuestStatus(com, i);

                        // 制限レベルより低レベルの場合
                        if (CheckRequiredLevel(i.Value.required_lv) == false)
                        {
                            com.thisBtn.interactable = false;

                            if (i.Value.unlock_quest_id != 0)
                            {
                                // The prerequisite name is looked up in this same event's quest
                                // table using unlock_quest_id. An example label is
                                // "必要MR:30\n<name>をクリア".
                                com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString() + "\n" + CacheManager.EventMultiQuestMasterData[eventID.ToString()][i.Value.unlock_quest_id.ToString()].name + "をクリア";
                            }
                            else
                            {
                                com.CoverText.text = "必要MR:" + i.Value.required_lv.ToString();
                            }

                            com.Cover.SetActive(true);
                        }
                        else
                        {
                            if (questStatusObj != null)
                            {
                                questStatusObj.SetActive(true);
                            }

                            //クエスト後シナリオ
                            if (CheckEvenAfterScenario(i.Value.id, eventType))
                            {
                                // A post-battle scenario row appears only if
                                // CheckEvenAfterScenario finds a cleared user record for the
                                // quest.
                                GameObject advObj = Instantiate(Singleton<MypageMultiObject>.Instance.AdvListObj);
                                RectTransform RectItemadv = advObj.GetComponent<RectTransform>();
                                RectItemadv.SetParent(Content.transform);
                                RectItemadv.localPosition = Vector3.zero;
                                RectItemadv.localScale = Vector3.one;
                                RectItemadv.sizeDelta = Vector3.zero;

                                RectItemadv.SetSiblingIndex(0);

                                MypageEventBaseAdvController advCom = advObj.GetComponent<MypageEventBaseAdvController>();
                                advCom.Init(GetEventAfterScenarioID(i.Value.id, eventType), GetEventAfterScenarioName(i.Value.id, eventType), i.Value.event_id, eventType, this);
                            }
                        }
                    }
                }
                break;
        }

        //コンテンツのY軸位置を調整する場合
        if (isFitPos)
        {
            //スクロール位置の修正
            StartCoroutine(FitContentPos());
        }

        // This is cleared synchronously, before FitContentPos runs on the next frame.
        Singleton<MypageMultiButtonManager>.Instance.isDown = false;

    }

    /// <summary>
    /// Orders by the numeric value of the string key, largest first; for example, keys "3" and "10"
    /// return 10-3=7, so "10" sorts ahead.
    /// </summary>
    private int sort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
    {
        if (key1.Key.ToInt32() == key2.Key.ToInt32())
        {
            return 0;
        }
        else
        {
            return key2.Key.ToInt32() - key1.Key.ToInt32();
        }
    }

    /// <summary>
    /// Ascending by priority, so a lower value is listed higher.
    /// </summary>
    private int priorityRaidSort(KeyValuePair<string, RaidQuestDataModel> key1, KeyValuePair<string, RaidQuestDataModel> key2)
    {
        if (key1.Value.priority == key2.Value.priority)
        {
            return 0;
        }
        else
        {
            // 昇順
            return key1.Value.priority - key2.Value.priority;
        }
    }

    /// <summary>
    ///  バトル前のイベントシナリオを持っているかどうかをチェック
    /// </summary>
    /// <returns></returns>
    public bool CheckEvenBeforeScenario(int event_quest_id, GameDataManager.EventType eventType)
    {
        // イベントアドベンチャーシナリオを持っているかどうかのチェック
        if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
        {
            // Keys of EventAdventureMasterData are quest ids. The first entry matching the event
            // type and bef_aft 0 ends the scan with true. Raid types require raid_flag 1, and
            // every other type requires raid_flag 0.
            foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
            {
                switch (eventType)
                {
                    //レイドクエストでレイドフラグがたっていて、bef_aftフラグが0（バトル前）
                    case GameDataManager.EventType.Raid:

                        if (i.Value.raid_flag == 1 && i.Value.bef_aft == 0)
                        {
                            return true;
                        }
                        break;

                    default:

                        if (i.Value.raid_flag == 0 && i.Value.bef_aft == 0)
                        {
                            return true;
                        }
                        break;
                }
            }
        }

        return false;
    }

    /// <summary>
    ///  クエストクリア後のシナリオを持っているかどうかをチェック
    /// </summary>
    /// <returns></returns>
    public bool CheckEvenAfterScenario(int event_quest_id, GameDataManager.EventType eventType)
    {
        //クエストをクリアしていないなら再生しない
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(event_quest_id.ToString()))
        {
            // Status 1 or higher counts as cleared here. A quest with no user record, or with
            // status 0, never gets a post-battle scenario.
            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[event_quest_id.ToString()].status >= 1)
            {
                // イベントアドベンチャーシナリオを持っているかどうかのチェック
                if (CacheManager.EventAdventureMasterData.ContainsKey(event_quest_id.ToString()))
                {
                    // Uses the same raid_flag rule as the pre-battle check, but with bef_aft 1.
                    foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
                    {
                        switch (eventType)
                        {
                            //レイドクエストでレイドフラグがたっていて、bef_aftフラグが1（バトル後）
                            case GameDataManager.EventType.Raid:

                                if (i.Value.raid_flag == 1 && i.Value.bef_aft == 1)
                                {
                                    return true;
                                }
                                break;

                            default:

                                if (i.Value.raid_flag == 0 && i.Value.bef_aft == 1)
                                {
                                    return true;
                                }
                                break;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Indexes the table without a ContainsKey check. Callers only reach this after
    /// CheckEvenBeforeScenario returned true for the same id and type, so the key exists. Returns
    /// the id of the first matching entry, or 0.
    /// </summary>
    public int GetEventBeforeScenarioID(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {
                //レイドクエストでレイドフラグがたっていて、bef_aftフラグが0（バトル前）
                case GameDataManager.EventType.Raid:

                    if (i.Value.raid_flag == 1 && i.Value.bef_aft == 0)
                    {
                        return i.Value.id;
                    }
                    break;

                default:

                    if (i.Value.raid_flag == 0 && i.Value.bef_aft == 0)
                    {
                        return i.Value.id;
                    }
                    break;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same lookup as the pre-battle version with bef_aft 1. It relies on CheckEvenAfterScenario
    /// having confirmed the key.
    /// </summary>
    public int GetEventAfterScenarioID(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch(eventType)
            {
                //レイドクエストでレイドフラグがたっていて、bef_aftフラグが1（バトル後）
                case GameDataManager.EventType.Raid:

                    if (i.Value.raid_flag == 1 && i.Value.bef_aft == 1)
                    {
                        return i.Value.id;
                    }
                    break;

                default:

                    if (i.Value.raid_flag == 0 && i.Value.bef_aft == 1)
                    {
                        return i.Value.id;
                    }
                    break;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the name of the same entry GetEventBeforeScenarioID picks, because both scan in the
    /// same order with the same test. Returns an empty string when nothing matches.
    /// </summary>
    public string GetEventBeforeScenarioName(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {
                //レイドクエストでレイドフラグがたっていて、bef_aftフラグが0（バトル前）
                case GameDataManager.EventType.Raid:

                    if (i.Value.raid_flag == 1 && i.Value.bef_aft == 0)
                    {
                        return i.Value.name;
                    }
                    break;

                default:

                    if (i.Value.raid_flag == 0 && i.Value.bef_aft == 0)
                    {
                        return i.Value.name;
                    }
                    break;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Pairs with GetEventAfterScenarioID in the same way, and also returns an empty string when
    /// nothing matches.
    /// </summary>
    public string GetEventAfterScenarioName(int event_quest_id, GameDataManager.EventType eventType)
    {
        foreach (KeyValuePair<string, EventAdventureDataModel> i in CacheManager.EventAdventureMasterData[event_quest_id.ToString()])
        {
            switch (eventType)
            {
                //レイドクエストでレイドフラグがたっていて、bef_aftフラグが1（バトル後）
                case GameDataManager.EventType.Raid:

                    if (i.Value.raid_flag == 1 && i.Value.bef_aft == 1)
                    {
                        return i.Value.name;
                    }
                    break;

                default:

                    if (i.Value.raid_flag == 0 && i.Value.bef_aft == 1)
                    {
                        return i.Value.name;
                    }
                    break;
            }
        }

        return string.Empty;
    }

    //プレイヤーランクがrequired_lvより低い場合
    private bool CheckRequiredLevel(int lv)
    {
        // The requirement is inclusive. For example, lv 30 fails for rank 25 and passes for rank
        // 30.
        if (lv > Singleton<UserDataController>.Instance.MultiRankId)
        {
            return false;
        }
        return true;
    }

    //プレイヤーランクがminLvより小さい場合、または maxLvより大きい場合
    private bool CheckRaidRequiredLevel(int minLv, int maxLv)
    {
        // A 0 on either side means that side has no limit, and both 0 means any rank may enter.
        // Both bounds are inclusive. For example, min 10 with max 0 fails at rank 8, min 0 with
        // max 20 fails at rank 25, and min 5 with max 20 passes at rank 5.
        if (minLv == 0 && maxLv == 0)
        {
            return true;
        }
        if (minLv == 0)
        {
            if (maxLv < Singleton<UserDataController>.Instance.MultiRankId)
            {
                return false;
            }
            
            return true;
        }
        if (maxLv == 0)
        {
            if (minLv > Singleton<UserDataController>.Instance.MultiRankId)
            {
                return false;
            }
            
            return true;
        }
        if (minLv > Singleton<UserDataController>.Instance.MultiRankId || maxLv < Singleton<UserDataController>.Instance.MultiRankId)
        {
            return false;
        }

        return true;
    }

    //解放条件を満たしている場合はtrue
    private bool CheckQuestActive(EventMultiQuestDataModel data)
    {
        //クエスト解放条件が無しの場合
        if (data.unlock_quest_id == 0)
        {
            // Checks run in this order: no prerequisite, then the player's own record for this
            // quest, then a cleared (status ≥ 1) record for the prerequisite.
            return true;
        }

        // 前提クエストが未クリアでも自身がデータを保持していた場合
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.id.ToString()))
        {
            return true;
        }

        // 前提クエストをクリアしているかどうか
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(data.unlock_quest_id.ToString()))
        {
            if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[data.unlock_quest_id.ToString()].status >= 1)
            {
                return true;
            }
        }

        return false;
    }

    //新着・ミッションクリア済み・通常の判断
    private GameObject CheckQuestStatus(MypageEventListObjectController com, KeyValuePair<string, EventMultiQuestDataModel> i)
    {
        // ユーザーデータがある場合
        if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(i.Value.id.ToString()))
        {
            // A quest with no user record shows the new badge. Status 0 shows no badge, 1 shows
            // the clear badge and 2 shows the mission-complete badge; any other status shows none.
            switch (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[i.Value.id.ToString()].status)
            {
                // 新着ではない場合
                case 0:
                    return null;
                // 完了ミッションなし
                case 1:
                    return com.ClearQuestObj;
                // 完了ミッションあり
                case 2:
                    return com.CompleteMissionObj;
                default:
                    return null;
            }
        }

        return com.NewQuestObj;
    }

    //lv制限がボーダーを超えていたら新着がすべてMRクリアしたかどうかの判定 → trueの場合すべてクリアしている
    private bool CheckMRClass()
    {
        // Skips categories whose limit_lv is below the player's rank. The first remaining category
        // decides the result: false if the player has a record for any of its quests, true
        // otherwise. Returns true when every category was skipped.
        foreach (KeyValuePair<string, MultiRankCategoryDataModel> i in CacheManager.MultiRankCateoryMasterData)
        {
            if (Singleton<UserDataController>.Instance.MultiRankId > i.Value.limit_lv)
            {
                continue;
            }

            foreach (KeyValuePair<string, MultiQuestDataModel> j in CacheManager.MultiQuestMasterData[i.Value.id.ToString()])
            {
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(j.Value.id.ToString()))
                {
                    return false;
                }
            }

            return true;
        }

        return true;
    }

    //解放ステージを探す
    private int CheckReleaseQuest()
    {
        // Starts at 1 and adds one for each category whose limit_lv is below the player's rank.
        // For example, rank 25 with limits 10, 20 and 30 gives 3.
        int releaseStage = 1;

        foreach (KeyValuePair<string, MultiRankCategoryDataModel> i in CacheManager.MultiRankCateoryMasterData)
        {
            if (Singleton<UserDataController>.Instance.MultiRankId > i.Value.limit_lv)
            {
                releaseStage++;
            }
        }

        return releaseStage;
    }

    public void SetEventChildBanner(string path)
    {
        // Assigning a new Material copy means that changes made while loading affect only this
        // Image, not a material shared with other Images.
        EventChildBannerImage.material = new Material(EventChildBannerImage.material);
        UIAssetLoadController Com = EventChildBannerImage.GetComponent<UIAssetLoadController>();
        Com.Load(path, false, true);
    }

    public void SetEventChildLogo(string path)
    {
        // Same per-image material copy as the banner, so the logo's material is separate from any
        // other Image.
        EventChildLogoImage.material = new Material(EventChildLogoImage.material);
        UIAssetLoadController Com = EventChildLogoImage.GetComponent<UIAssetLoadController>();
        Com.Load(path, false, true);
    }
}
