/*
 * Fills a raid-quest detail panel, sets up the room-setting controls, and creates a Photon room.
 * SetRaidEvent reads the row at RaidQuestMasterData[questID][difficultyID] again and again. From
 * that row it follows bg_id, event_id and raidboss_id into other caches and into live event and
 * user data. ChangeRoomSetting is a coroutine that copies roomSetting and a PlayerPrefs value into
 * the controller's fields, then subscribes button and input handlers that write back into shared
 * state. CreateRoom shows a loading window and calls PhotonNetwork.CreateRoom. The result arrives
 * in OnCreatedRoom or OnPhotonCreateRoomFailed, and both of these return early unless IsInit is
 * true and the battle join did not come from chat.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
    /// <summary>
    /// Only switches views and writes text for the raid case. Icons that are switched on only under
    /// some condition are never switched off here, so they keep whatever state the prefab or an
    /// earlier call left.
    /// </summary>
    private void SetRaidEvent(int questID, int difficultyID)
    {
        // Of the three quest-type icons, only the third (index 2) is shown for a raid.
        QuestTypeIcon[0].SetActive(false);
        QuestTypeIcon[1].SetActive(false);
        QuestTypeIcon[2].SetActive(true);

        MissionObj.SetActive(false);
        RaidObj.SetActive(true);
        EmptyLightLvObj.SetActive(true);
        ElementBonusIcon[0].gameObject.SetActive(false);
        ElementBonusIcon[1].gameObject.SetActive(false);

        // The continue_limit value picks the text. 0 gives "不可", -1 gives "無制限", and any other
        // value is printed as a number, so 3 shows "3".
        switch (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit)
        {
            case 0:
                ContinueLimitValueText.text = "不可";
                break;
            case -1:
                ContinueLimitValueText.text = "無制限";
                break;
            default:
                ContinueLimitValueText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit.ToString();
                break;
        }

        // Only an auto_disable of exactly 1 shows the "impossible" object. Any other value, such
        // as 0 or 2, shows the "possible" one.
        if(CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].auto_disable == 1) {
            PossibleAutoObj.SetActive(false);
            ImPossibleAutoObj.SetActive(true);
        }
        else {
            PossibleAutoObj.SetActive(true);
            ImPossibleAutoObj.SetActive(false);
        }

        // Drop slot 0. The first element of the returned array chooses the popup in the click
        // handler, and the second is passed on as the id. Both are given to DownLoadRawImage to
        // load the icon.
        int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[0], dropArray1[0], dropArray1[1], false);

        // Only kinds 3, 4 and 9 get a click handler. The Where filter drops clicks made during a
        // multi-touch or while Escape is held. AddTo(this) ends the subscription when this
        // component is destroyed.
        if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9) {
            DropItemImage[0].GetComponent<Button>().OnClickAsObservable().
                Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).
                Subscribe(_ => {
                    // Kind 3 opens the rune popup and kind 4 opens the accessory popup, each with
                    // the drop's id. Kind 9 opens the event item popup, which is not given an id.
                    switch (dropArray1[0]) {
                        case 3:
                            RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                            break;
                        case 9:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
        }
        else {
            // For any other kind, the Button component is disabled so the icon cannot be clicked.
            DropItemImage[0].GetComponent<Button>().enabled = false;
        }

        // Drop slot 1, handled the same way as slot 0.
        int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[1], dropArray2[0], dropArray2[1], false);

        if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9) {
            DropItemImage[1].GetComponent<Button>().OnClickAsObservable().
                Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).
                Subscribe(_ => {
                    switch (dropArray2[0]) {
                        case 3:
                            RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                            break;
                        case 9:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
        }
        else {
            DropItemImage[1].GetComponent<Button>().enabled = false;
        }

        // Drop slot 2, handled the same way as slot 0.
        int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid);
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[2], dropArray3[0], dropArray3[1], false);

        if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9) {
            DropItemImage[2].GetComponent<Button>().OnClickAsObservable().
                Where(x => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).
                Subscribe(_ => {
                    switch (dropArray3[0]) {
                        case 3:
                            RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                            break;
                        case 9:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
        }
        else {
            DropItemImage[2].GetComponent<Button>().enabled = false;
        }

        // The rare-drop check uses the same slot index (0, 1 or 2) as the drop icons above. A
        // false result leaves the icon as it was.
        if (QuestRecommendDropController.CheckRareDrop(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
            DropRareIcon[0].SetActive(true);

        if (QuestRecommendDropController.CheckRareDrop(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
            DropRareIcon[1].SetActive(true);

        if (QuestRecommendDropController.CheckRareDrop(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, GameDataManager.EventType.Raid))
            DropRareIcon[2].SetActive(true);

        MRText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].multi_exp.ToString();
        questNameText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].name;
        staminaText.text = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].stamina.ToString();
        // Builds the required-rank text from the min and max fields, where 0 means no bound. Both
        // 0 gives "0". Only a max gives that max. Only a min gives that min. Both set, for example
        // 10 and 50, gives "10～50".
        string requireLevelStr = string.Empty;

        if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank == 0) {
            requireLevelStr = "0";
        }
        else if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank == 0) {
            requireLevelStr = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank.ToString();
        }
        else if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank == 0) {
            requireLevelStr = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank.ToString();
        }
        else {
            requireLevelStr = CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].required_maxrank.ToString();
        }
        RequiredLvText.text = requireLevelStr;

        // The location name is looked up in BgLocationMasterData by the quest row's bg_id, turned
        // into a string key.
        LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].bg_id.ToString()].name;
        // The time limit comes from the live event data at the quest row's event_id, formatted by
        // GetDigitalTime.
        LimitTimeText.text = Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].event_id].time_limit.GetDigitalTime();

        // A raidboss_id of 0 means no target boss. Otherwise the MonsterMasterData row gives the
        // elements, debuffs and base_id. The name and the icon asset path come from the
        // MonsterBaseMasterData row at that base_id.
        if (CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id != 0) {
            TargetBossObj[0].SetActive(true);
            TargetBossObj[1].SetActive(false);
            Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].base_id.ToString()].name;
            // The icon path is built from the base row's id after ConvertID. The sprite loads in a
            // coroutine, so Target01BossIcon fills in later.
            StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", Target01BossIcon));
            // The first element icon is set without any check. The second is shown only when both
            // use_element1 and use_element2 are above 0.
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element1);
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element2 > 0) {
                Target01BossElementIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_element2);
            }
            // Each debuff, weak element and weak debuff icon below is shown and loaded only when
            // its field is above 0.
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff1 > 0) {
                Target01BossDebuffIcon[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff1);
            }
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff2 > 0) {
                Target01BossDebuffIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].use_debuff2);
            }
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element1 > 0) {
                Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element1);
            }
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element2 > 0) {
                Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_element2);
            }
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff1 > 0) {
                Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff1);
            }
            if (CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff2 > 0) {
                Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].raidboss_id.ToString()].weak_debuff2);
            }
        }
        else {
            // With no boss, both target panels are hidden and the empty-target text is shown.
            TargetBossObj[0].SetActive(false);
            TargetBossObj[1].SetActive(false);
            EmptyTargetTextObj.SetActive(true);
        }

        // User points are keyed by questID, while the time limit and HP use event_id. "#,#" groups
        // thousands, so 12345 shows as "12,345" followed by CRLF. A point of 0 formats as an empty
        // number.
        if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(questID.ToString())) {
            HaveValuePointText.text = string.Format("{0:#,#}\r\n", Singleton<GameDataManager>.Instance.userRaidEventData.Data[questID.ToString()].point);
        }
        else {
            HaveValuePointText.text = "0";
        }

        // Remaining HP is the maximum HP minus the damage dealt, both read from part "1" of the
        // raid instance. This lookup is keyed by the event_id of the quest row, like the time
        // limit.
        long HpValueLong = Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].event_id].raid_instance["parts"]["1"]["hp"].ToInt64() -
                                                Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[questID.ToString()][difficultyID.ToString()].event_id].raid_instance["parts"]["1"]["damage"].ToInt64();

        // Splits the remaining HP into full gauges plus a remainder. With RaidBossHealthPer1Gauge
        // = 1000, an HP of 2500 gives a count of 2 and a remainder of 500.
        long HpGCCount = HpValueLong / Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

        HpValueLong = HpValueLong % Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

        // An exact multiple would show an empty bar. For example, 3000 gives a count of 3 and a
        // remainder of 0, so one gauge is moved back into the bar: the bar is full and the count
        // is 2. An HP of 0 keeps both values at 0.
        if (HpValueLong == 0 && HpGCCount != 0) {
            HpValueLong = Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;
            HpGCCount--;
        }

        // The slider shows the fraction of the current gauge, so a remainder of 500 out of 1000
        // gives 0.5.
        HpValue.value = (float)HpValueLong / (float)Singleton<LobbyManager>.Instance.RaidBossHealthPer1Gauge;

        // "#,0" still shows "0" when no extra gauges remain, unlike the "#,#" used for points.
        GCCount.text = string.Format("{0:#,0}", HpGCCount);

        // For a raid, the wave is fixed to 1 and the mission reward, achievement icon and mission
        // names are cleared.
        waveText.text = "1";

        MissionRewardValueText.text = string.Empty;
        AchievementIcon.gameObject.SetActive(false);

        // There are three mission name fields, index 0 to 2.
        for(int i = 0; i < 3; i++) {
            missionNameText[i].text = string.Empty;
        }
    }


    /// <summary>
    /// Waits two frames and then writes roomSetting into roomSettingController, so the controller's
    /// fields are touched only after those frames. It subscribes handlers on each run, and they are
    /// disposed when this component is destroyed.
    /// </summary>
    IEnumerator ChangeRoomSetting(int minLv, int maxLv)
    {
        yield return 0;
        yield return 0;
        // The room name and password fields start from the values stored in roomSetting.
        roomSettingController.roomNameInputField_Fix.text = roomSetting.roomName;
        roomSettingController.passwardInputField_Fix.text = roomSetting.passward;

        roomSettingController.roomNameInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(this).Subscribe(
            _ => {
                // Trims the room name when editing ends and resets the placeholder color to
                // DefColor.
                roomSettingController.roomNameInputField_Fix.text = roomSettingController.roomNameInputField_Fix.text.Trim();
                roomSettingController.roomNameInputField_Fix.placeholder.color = DefColor;
            }
        ).AddTo(this);

        // The toggle starts from roomSetting. The subscription below keeps roomSetting in step
        // with later changes.
        roomSettingController.LimitRankSwitch.isOn = roomSetting.limitRankSwitch;
        //LimitRankLevel、ColNumの値をPlayerPrefsの設定値に合わせる
        string getStr = string.Empty;
        // The key is the login id followed by "LimitRankDef", so each login keeps its own default.
        // With no saved value, minLv is padded to three digits, for example 5 becomes "005".
        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef")) {
            getStr = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef");
        }
        else {
            getStr = string.Format("{0:D3}", minLv);    //nullなら敷居レベルの最低値を入力(デフォ)
        }

        //保持している数値を配列にして、1ケタずつに変換
        roomSetting.limitRank = Convert.ToInt32(getStr);
        // Convert.ToInt32 needs getStr to be numeric. "005" gives a limitRank of 5.
        roomSettingController.limitNum.Value = roomSetting.limitRank;

        // Each character of getStr drives one ColNum digit and its bound text. This expects the
        // string to have no more characters than ColNum has entries, normally three.
        for (int i = 0; i < getStr.ToString().Length; i++) {
            char tempChar = getStr.ToString()[i];
            roomSettingController.ColNum[i].SubscribeToText(roomSettingController.ColNumText[i]).AddTo(this);
            roomSettingController.ColNum[i].Value = tempChar.ToInt32();
        }

        //↑
        roomSettingController.ColNumUpBtn[0].OnClickAsObservable().Subscribe(_ => {
            // Up buttons wrap 9 to 0. If all three digits become 0, the last digit is forced to 1,
            // so 900 stepped up on digit 0 gives 000 and then 001. These handlers change only
            // ColNum, not limitNum or roomSetting.limitRank.
            roomSettingController.ColNum[0].Value++;
            if (roomSettingController.ColNum[0].Value > 9) roomSettingController.ColNum[0].Value = 0;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);
        roomSettingController.ColNumUpBtn[1].OnClickAsObservable().Subscribe(_ => {
            // Same wrap and 000 guard for the middle digit. For example, 090 stepped up gives 000
            // and then 001.
            roomSettingController.ColNum[1].Value++;
            if (roomSettingController.ColNum[1].Value > 9) roomSettingController.ColNum[1].Value = 0;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);
        roomSettingController.ColNumUpBtn[2].OnClickAsObservable().Subscribe(_ => {
            // Same rule for the last digit. For example, 009 stepped up gives 000 and then 001.
            roomSettingController.ColNum[2].Value++;
            if (roomSettingController.ColNum[2].Value > 9) roomSettingController.ColNum[2].Value = 0;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);
        //↓
        roomSettingController.ColNumDownBtn[0].OnClickAsObservable().Subscribe(_ => {
            // Down buttons wrap 0 to 9, with the same guard. For example, 100 stepped down on
            // digit 0 gives 000 and then 001.
            roomSettingController.ColNum[0].Value--;
            if (roomSettingController.ColNum[0].Value < 0) roomSettingController.ColNum[0].Value = 9;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);
        roomSettingController.ColNumDownBtn[1].OnClickAsObservable().Subscribe(_ => {
            // Same for the middle digit. For example, 010 stepped down gives 000 and then 001.
            roomSettingController.ColNum[1].Value--;
            if (roomSettingController.ColNum[1].Value < 0) roomSettingController.ColNum[1].Value = 9;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);
        roomSettingController.ColNumDownBtn[2].OnClickAsObservable().Subscribe(_ => {
            // Same for the last digit. For example, 001 stepped down gives 000, which is forced
            // back to 001, so the last digit cannot go below 1 while the others are 0.
            roomSettingController.ColNum[2].Value--;
            if (roomSettingController.ColNum[2].Value < 0) roomSettingController.ColNum[2].Value = 9;
            if (roomSettingController.ColNum[0].Value == 0 && roomSettingController.ColNum[1].Value == 0 && roomSettingController.ColNum[2].Value == 0) roomSettingController.ColNum[2].Value = 1;
        }).AddTo(this);

        // Stores each toggle change in roomSetting and drives the "SwitchFlag" animator bool to
        // match.
        roomSettingController.LimitRankSwitch.OnValueChangedAsObservable().
            Subscribe(value => {
                roomSetting.limitRankSwitch = value;
                roomSettingController.SwitchAnim.SetBool("SwitchFlag", value);
            }).AddTo(this);

        // A password is kept as typed only if it has at least 4 characters and each one parses on
        // its own as an int. Empty input is cleared. Anything else is converted with
        // ConvertToHankaku and checked again. If it still fails, an error popup is shown and the
        // field is cleared. This subscription ends when roomSettingController is destroyed.
        roomSettingController.passwardInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(roomSettingController).
            Subscribe(pass => {
                //全角が含まれていたら半角に直す
                //↓直す前に4桁か判断する
                int tempNum = 0;
                bool judge = true;
                // Each character is parsed alone, so signs such as "-" and any letter make judge
                // false.
                for (int i = 0; i < pass.Length; i++) {
                    if (int.TryParse(pass[i].ToString(), out tempNum) == false) {
                        judge = false;
                        break;
                    }
                }
                if (pass.Length < 4 || judge == false) {
                    if (pass.Length < 1) {
                        roomSettingController.passwardInputField_Fix.text = string.Empty;
                    }
                    else {
                        // For example, "12" fails both checks: it is too short before and after
                        // conversion, so the popup is shown and the field is cleared.
                        string passHankaku = pass.ConvertToHankaku();
                        judge = true;
                        for (int i = 0; i < passHankaku.Length; i++) {
                            if (int.TryParse(passHankaku[i].ToString(), out tempNum) == false) {
                                judge = false;
                                break;
                            }
                        }
                        if (passHankaku.Length < 4 || judge == false) {
                            Singleton<LobbyManager>.Instance.MakePasswardErrorPopup();
                            roomSettingController.passwardInputField_Fix.text = string.Empty;
                        }
                        else {
                            roomSettingController.passwardInputField_Fix.text = passHankaku.ToString();
                        }
                    }
                }
                else {
                    roomSettingController.passwardInputField_Fix.text = pass.ToString();
                }
            }).AddTo(this);
    }

    /// <summary>
    /// Does nothing before IsInit. Otherwise it shows a small loading window and asks Photon to
    /// create the room in the default lobby. The result comes back through OnCreatedRoom or
    /// OnPhotonCreateRoomFailed.
    /// </summary>
    public void CreateRoom(string roomName, RoomOptions roomOptions) {
        if (IsInit == false){
            return;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        PhotonNetwork.CreateRoom(roomName, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Photon calls this after room creation succeeds. When IsInit is false or the join came from
    /// chat, it returns without touching playback, the scene or the loading window.
    /// </summary>
    void OnCreatedRoom() {
        if (IsInit == false) {
            return;
        }

        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat == true) {
            return;
        }

        Singleton<LobbyObject>.Instance.Playback.Stop();

        // Stops Photon message dispatch before the scene change, so messages are held rather than
        // handled during the switch. Nothing here turns it back on.
        PhotonNetwork.isMessageQueueRunning = false;
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        // Records MultiLoby as the previous scene before switching to BattleLobby.
        Singleton<GameDataManager>.Instance.lobby_prev_scene_name = SCENE_NAME.MultiLoby;
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.BattleLobby);
        // Unity destroys the object at the end of the frame, so the loading window is still closed
        // on the next line. The AddTo(this) subscriptions are disposed with it.
        Destroy(this.gameObject);

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    /// <summary>
    /// Photon calls this when room creation fails. It has the same guards as OnCreatedRoom, and it
    /// unlocks the lobby button state so the player can try again.
    /// </summary>
    void OnPhotonCreateRoomFailed() {
        if (IsInit == false) {
            return;
        }

        if (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat == true) {
            return;
        }

        Singleton<LobbyObject>.Instance.Playback.Stop();
        Singleton<LobbyButtonManager>.Instance.isDown = false;

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // Closes the loading window before MakeFieldCreateRoom runs, then turns the back button
        // back on.
        Singleton<LobbyManager>.Instance.MakeFieldCreateRoom();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
}
