/*
 * Fills the quest detail panel for the current Photon room, starting from the room's custom
 * properties table, which is read once into hash and copied into roomSetting. For a multi quest,
 * most values come from the quest model held by BattleLobbyDataManager, combined with CacheManager
 * master tables and the user's clear and mission records. Drops, bosses, missions, synergy
 * elements and gimmick icons are each built from that model. Any other quest type is handed to a
 * setup routine chosen by the room's event type. Both paths end by calling BtnInit and subscribing
 * the BBS button, so PhotonNetwork.room must already exist when Init runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;
using ExitGames.Client.Photon;

namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            //CustomPropertyのデータを代入する
            ExitGames.Client.Photon.Hashtable hash = PhotonNetwork.room.customProperties;

            // The room's name, rank limit, rank-limit switch and password are copied out of the
            // custom properties through the lobbyStr readers, so roomSetting mirrors the room as
            // it stands now; the same hash later supplies the quest type and quest ID and is
            // captured by the BBS click handler at the end.
            roomSetting.limitRank = lobbyStr.GetRoomLimitRank(hash);
            roomSetting.roomName = lobbyStr.GetRoomName(hash);
            roomSetting.limitRankSwitch = lobbyStr.GetRoomLimitRankSwitch(hash);
            roomSetting.passward = lobbyStr.GetRoomPassward(hash);

            //マルチの場合
            if (lobbyStr.GetRoomQuestType(hash) == GameDataManager.QuestType.MULTIQUEST)
            {
                //ミッション報酬独自の画像をダウンロード
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MissionRewardIcon, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().mission_bonus_type, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().mission_bonus_id);

                //クエストアイコンタイプ
                QuestTypeIcon[0].SetActive(true);
                // Only slot 0 of the quest type icons is shown for a multi quest; slots 1 and 2
                // are switched off explicitly rather than assumed inactive.
                QuestTypeIcon[1].SetActive(false);
                QuestTypeIcon[2].SetActive(false);
                //クリア時MR獲得
                GetMRExpObj.SetActive(true);
                //MR経験値
                multiRankObj.SetActive(true);
                //レベル制限
                RequiredLevelObj.SetActive(false);

                //クエスト名
                QuestNameText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().name;
                //スタミナ
                StaminaText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().stamina.ToString();
                //総ウェーブ数
                WaveText.text = CacheManager.MultiQuestWaveMasterData[lobbyStr.GetRoomQuestID(hash).ToString()].Count.ToString();

                //獲得経験値
                MRText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().multi_exp.ToString();

                // required_light drives both the synthesis value text and the buff calculation
                // below.
                int requiredLightValue = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_light;
                // A value of 0 or below shows a dash instead of a number: 0 or -5 gives "-", while
                // 1200 gives "1200".
                if (requiredLightValue <= 0)
                {
                    SynthesisValueText.text = "-";
                }
                else
                {
                    SynthesisValueText.text = requiredLightValue.ToString();
                }

                // GetBuff receives the required light value and the whole quest model; elements 0
                // and 1 of the returned array are each passed through ToRoundDownF with 1 as its
                // second argument before display. The calculation runs even when required_light is
                // 0 or below.
                float[] buff = ComprehensiveExtensions.GetBuff(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_light, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel());
                float minDmgBuff = ComprehensiveExtensions.ToRoundDownF(buff[0], 1);
                float addDmgBuff = ComprehensiveExtensions.ToRoundDownF(buff[1], 1);
                // The first buff value is written to SynthesisAddDmgText. A positive value gets an
                // explicit plus sign, a negative value is printed as-is because its minus sign
                // comes from the number's own formatting, and exactly zero shows "-%". For
                // example, 12.5 gives "+12.5%", -3 gives "-3%" and 0 gives "-%".
                if (minDmgBuff > 0f)
                {
                    SynthesisAddDmgText.text = "+" + minDmgBuff + "%";
                }
                else if (minDmgBuff < 0f)
                {
                    SynthesisAddDmgText.text = minDmgBuff + "%";
                }
                else
                {
                    SynthesisAddDmgText.text = "-%";
                }
                // The second buff value follows the same three-way rule and is written to
                // SynthesisMinusDmgText.
                if (addDmgBuff > 0f)
                {
                    SynthesisMinusDmgText.text = "+" + addDmgBuff + "%";
                }
                else if (addDmgBuff < 0f)
                {
                    SynthesisMinusDmgText.text = addDmgBuff + "%";
                }
                else
                {
                    SynthesisMinusDmgText.text = "-%";
                }

                // 0 and -1 are fixed values with their own labels: 0 shows 不可 and -1 shows 無制限.
                // Any other value is printed as the number itself, so 3 shows "3".
                switch (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().continue_limit)
                {
                    case 0:
                        ContinueLimitValueText.text = "不可";
                        break;
                    case -1:
                        ContinueLimitValueText.text = "無制限";
                        break;
                    default:
                        // The default branch also covers values below -1, which are printed raw,
                        // so -2 shows "-2".
                        ContinueLimitValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().continue_limit.ToString();
                        break;
                }

                // AUTO不可

                if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().auto_disable == 1)
                {
                    // auto_disable equal to 1 is the only value that shows the impossible-auto
                    // marker; any other value, including 0 or 2, shows the possible marker. Both
                    // objects are set on every call, so exactly one of the pair is visible.
                    PossibleAutoObj.SetActive(false);
                    ImPossibleAutoObj.SetActive(true);
                }
                else
                {
                    PossibleAutoObj.SetActive(true);
                    ImPossibleAutoObj.SetActive(false);
                }

                //初回クリア獲得経験値
                FirstClearBonusMRExpValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().first_clear_bonus.ToString();

                // The first-clear icon turns on only when the user has a record keyed by this
                // quest's ID string and that record's status is 1 or higher. The ContainsKey check
                // keeps the indexer from being used for a quest the user has no record for.
                // Nothing here turns the icon off.
                if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()))
                {
                    if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()].status >= 1)
                        FirstClearIconObj.SetActive(true);
                }

                //ドロップ枠1

                int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST);
                // GetRecommendDropItemID returns a pair for slot 0, read as [0] = drop type code
                // and [1] = item ID. Both go to the icon loader, and the type code alone chooses
                // the click behaviour below.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], dropArray1[0], dropArray1[1]);

                // Type codes 3, 4 and 9 get a click handler, and every other code disables the
                // Button component. The Where filter drops clicks made while two or more touches
                // are down or while Escape is held. AddTo(this) ties each subscription to this
                // component, so it is disposed when the component's GameObject is destroyed.
                switch (dropArray1[0])
                {
                    // Code 3 opens the rune popup under the UI canvas for the item ID in
                    // dropArray1[1]. Code 4 below does the same with the accessory popup.
                    case 3:
                        DropIcon[0].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]))
                                        .AddTo(this);
                        break;
                    case 4:
                        DropIcon[0].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]))
                                        .AddTo(this);
                        break;
                    // Code 9 opens the event item popup, which takes no item ID from the drop
                    // pair.
                    case 9:
                        DropIcon[0].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform))
                                        .AddTo(this);
                        break;
                    default:
                        // Disabling only the Button keeps the downloaded icon visible while making
                        // it unclickable.
                        DropIcon[0].GetComponent<Button>().enabled = false;
                        break;
                }

                //ドロップ枠2

                int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST);
                // Slot index 1 repeats the slot 0 logic on DropIcon[1]. Each lambda captures its
                // own drop array, so a handler always opens the item ID of its own slot.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], dropArray2[0], dropArray2[1]);

                switch (dropArray2[0])
                {
                    case 3:
                        DropIcon[1].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]))
                                        .AddTo(this);
                        break;
                    case 4:
                        DropIcon[1].GetComponent<Button>().OnClickAsObservable()
                                    .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                    .Subscribe(_ => AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]))
                                    .AddTo(this);
                        break;
                    case 9:
                        DropIcon[1].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform))
                                        .AddTo(this);
                        break;
                    default:
                        DropIcon[1].GetComponent<Button>().enabled = false;
                        break;
                }

                //ドロップ枠3

                int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST);
                // Slot index 2 uses DropIcon[2] with the same type-code rules.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], dropArray3[0], dropArray3[1]);

                switch (dropArray3[0])
                {
                    case 3:
                        DropIcon[2].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]))
                                        .AddTo(this);
                        break;
                    case 4:
                        DropIcon[2].GetComponent<Button>().OnClickAsObservable()
                                    .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                    .Subscribe(_ => AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]))
                                    .AddTo(this);
                        break;
                    case 9:
                        DropIcon[2].GetComponent<Button>().OnClickAsObservable()
                                        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                                        .Subscribe(_ => Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform))
                                        .AddTo(this);
                        break;
                    default:
                        DropIcon[2].GetComponent<Button>().enabled = false;
                        break;
                }

                // Rare markers are checked with the same slot indices, 0 to 2, used for the drop
                // lookups. A marker is only ever switched on here, so a slot that is not rare
                // keeps whatever state its marker already had.
                if (QuestRecommendDropController.CheckRareDrop(0, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcon[0].SetActive(true);
                }
                if (QuestRecommendDropController.CheckRareDrop(1, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcon[1].SetActive(true);

                }
                if (QuestRecommendDropController.CheckRareDrop(2, Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id, GameDataManager.QuestType.MULTIQUEST))
                {
                    DropRareIcon[2].SetActive(true);
                }

                //マルチランク

                RequiredLvText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_lv.ToString();

                //マップ名
                LocationNameText.text = CacheManager.BgLocationMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bg_id.ToString()].name;

                //制限時間
                LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().timelimit);

                //対象モンスター
                if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id != 0)
                {
                    // The layout is chosen from the two boss IDs, where 0 means no boss. If boss01
                    // and boss02 are both nonzero, the two-boss layout TargetBossObj[1] is used.
                    // If boss01 is nonzero and boss02 is 0, the single layout TargetBossObj[0] is
                    // used. If boss01 is 0, both layouts are hidden even when boss02 is set.
                    if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id != 0)
                    {
                        //ボスが2体だった場合ボスアイコンの表示千館を変更する
                        TargetBossObj[0].SetActive(false);
                        // Each boss is filled the same way. The name is looked up as boss ID →
                        // MonsterMasterData entry → its base_id → MonsterBaseMasterData entry, all
                        // keyed by ID strings. The icon is loaded by a coroutine from
                        // "/Image/icon/Monster/mm" + ConvertID(base entry id) + "_tex", so it
                        // appears in a later frame. Element, debuff and weakness icons follow.
                        TargetBossObj[1].SetActive(true);

                        //一体目

                        //名前表示
                        Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].name;
                        //アイコン取得&&表示
                        StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_1));
                        //属性、デバフ、弱点を表示
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element1);
                        // Element slot 0 is always set from use_element1, even when that value is
                        // 0. Slot 1 is activated and set only when both use_element1 and
                        // use_element2 are above 0, so a second element without a first is not
                        // shown.
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element2 > 0)
                        {
                            Target02BossElementIcon_1[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element2);
                        }
                        // Each debuff and weakness icon appears only when its value is above 0.
                        // These icons are only ever switched on here, so an icon whose value is 0
                        // keeps the active state it already had.
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff1 > 0)
                        {
                            Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff2 > 0)
                        {
                            Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element1 > 0)
                        {
                            Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element2 > 0)
                        {
                            Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff1 > 0)
                        {
                            Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff2 > 0)
                        {
                            Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff2);
                        }

                        //2体目

                        //名前表示
                        Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].base_id.ToString()].name;
                        //アイコン取得&&表示
                        StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_2));
                        //属性、デバフ、弱点を表示
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_element1);
                        // The second boss uses boss02_id and the _2 arrays under the same rules:
                        // element slot 1 needs both element values above 0.
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_element2 > 0)
                        {
                            Target02BossElementIcon_2[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_element2);
                        }
                        // The second boss's debuff and weakness icons follow the same above-zero,
                        // switch-on-only rule.
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_debuff1 > 0)
                        {
                            Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_debuff2 > 0)
                        {
                            Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].use_debuff2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_element1 > 0)
                        {
                            Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_element1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_element2 > 0)
                        {
                            Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_element2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_debuff1 > 0)
                        {
                            Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_debuff2 > 0)
                        {
                            Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss02_id.ToString()].weak_debuff2);
                        }
                    }
                    else
                    {
                        //一体の場合

                        //ボスが2体だった場合ボスアイコンの表示千館を変更する
                        TargetBossObj[0].SetActive(true);
                        // In the single-boss layout, boss01_id and the Target01 fields get the
                        // same name lookup, coroutine icon and element, debuff and weakness rules
                        // as the two-boss case.
                        TargetBossObj[1].SetActive(false);

                        //名前表示
                        Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].name;
                        //アイコン取得&&表示
                        StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target01BossIcon));
                        //属性、デバフ、弱点を表示
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element1);
                        // For example, use_element1 = 2 with use_element2 = 0 shows only one
                        // element icon, and use_element1 = 0 with use_element2 = 3 also leaves
                        // slot 1 hidden.
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element2 > 0)
                        {
                            Target01BossElementIcon[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_element2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff1 > 0)
                        {
                            Target01BossDebuffIcon[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff2 > 0)
                        {
                            Target01BossDebuffIcon[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].use_debuff2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element1 > 0)
                        {
                            Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element2 > 0)
                        {
                            Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_element2);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff1 > 0)
                        {
                            Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff1);
                        }
                        if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff2 > 0)
                        {
                            Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                            GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().boss01_id.ToString()].weak_debuff2);
                        }
                    }
                }
                else
                {
                    //ボスデータなしの場合
                    TargetBossObj[0].SetActive(false);
                    // With no first boss, both boss layouts are hidden and the empty-target text
                    // is shown instead.
                    TargetBossObj[1].SetActive(false);
                    EmptyTargetTextObj.SetActive(true);
                }

                //昇華

                //ミッション完了数をカウント
                int counter = 0;
                // Mission progress is a per-quest list from the user's mission data. A null result
                // skips the loop and leaves counter at 0. Each entry equal to 1 counts as
                // completed and lights MissionCheck at the same index, so MissionCheck needs at
                // least as many entries as the list has.
                var dataList = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id);
                if (dataList != null)
                {
                    for (var i = 0; i < dataList.Count; i++)
                    {
                        if (dataList[i] == 1)
                        {
                            MissionCheck[i].SetActive(true);
                            counter++;
                        }
                    }
                }

                // The achievement marker needs three or more completed entries. For example, [1,
                // 0, 1, 1] gives counter 3 and shows it, while [1, 1, 0] gives 2 and leaves the
                // marker untouched.
                if (counter >= 3)
                {
                    MissionAchievementObj.SetActive(true);
                }

                // A mission bonus value of 0 clears the amount text. Any other value is prefixed
                // with x, so 5 shows "x5" and -1 shows "x-1".
                if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().mission_bonus_value != 0)
                {
                    MissionItemValueText.text = "x" + Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().mission_bonus_value.ToString();
                }
                else
                {
                    MissionItemValueText.text = string.Empty;
                }

                // counter1 indexes MissionNameText in the order the quest's mission entries
                // enumerate, so MissionNameText must hold at least as many entries as the quest
                // has missions.
                int counter1 = 0;
                if (CacheManager.MultiQuestMissionMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()))
                {
                    foreach (var missionDataModel in CacheManager.MultiQuestMissionMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()])
                    {
                        MissionNameText[counter1].text = missionDataModel.Value.summery;

                        counter1++;
                    }
                }
                else
                {
                    // MissionInObj and EmptyMissionObj are switched only on this missing-master
                    // path; when missions exist, neither object is touched.
                    MissionInObj.SetActive(false);
                    EmptyMissionObj.SetActive(true);
                }

                //シナジー属性
                if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bonus_element_id1 != -1)
                {
                    // -1 marks an unused synergy element slot. Each of the two slots is either
                    // shown and given its element or hidden outright, so its state always follows
                    // the current quest.
                    ElementBonusIcon[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bonus_element_id1);
                }
                else
                {
                    ElementBonusIcon[0].gameObject.SetActive(false);
                }

                // The second synergy slot follows the same -1 rule using bonus_element_id2.
                if (Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bonus_element_id2 != -1)
                {
                    ElementBonusIcon[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().bonus_element_id2);
                }
                else
                {
                    ElementBonusIcon[1].gameObject.SetActive(false);
                }

                //ギミック
                //ギミックマスターがありリストに入っていた場合アイコンを生成
                List<GimmickIconController> gimmickList = new List<GimmickIconController>();
                // For each gimmick listed for the quest, a GimmickIconPre instance is created,
                // parented to the GimmickObj slot at the running index, passed to
                // InitRectTransform with Vector3.one, given its level and ID, and then
                // initialized. GimmickObj needs one slot for every gimmick entry.
                if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()))
                {
                    int counter3 = 0;
                    foreach (var loquestGimmickDataModel in CacheManager.MultiQuestGimmickMasterData[Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().id.ToString()])
                    {
                        GameObject gimmickIconObj = Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
                        gimmickIconObj.transform.SetParent(GimmickObj[counter3].transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObj, Vector3.one);
                        var gimmickIconController = gimmickIconObj.GetComponent<GimmickIconController>();
                        // Level and ID are assigned before Init is called, so they are already in
                        // place when it runs.
                        gimmickIconController.GimmickLv = loquestGimmickDataModel.Value.gimmick_lv;
                        gimmickIconController.GimmickId = loquestGimmickDataModel.Value.gimmick_id;
                        gimmickIconController.Init();
                        // Every created controller is collected for the lobby manager. When the
                        // quest has no gimmick master entry, the list stays empty and is still
                        // passed on below.
                        gimmickList.Add(gimmickIconController);
                        counter3++;
                    }
                }

                // checkGimmickStatus on the shared lobby manager is set to DETAIL just before
                // CheckGimmickBreak is called. That call receives the collected controllers, the
                // room's quest and event types read from the current custom properties, and 0.
                PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
                PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(gimmickList, lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties), lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties), 0);
            }
            else
            {
                //初回クリアボーナスMR経験値
                FirstClearBonusObj.SetActive(false);
                // For any quest type other than MULTIQUEST, the panel is filled by event type:
                // GuildRaid and Raid each get their own setup, and every other event type,
                // including None, falls through to SetDefaultEvent. Only the guild raid and
                // default paths receive hash. The event type is read from the room's current
                // custom properties rather than from hash.
                switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
                {
                    case GameDataManager.EventType.GuildRaid:
                        SetGuildRaid(hash);
                        break;
                    case GameDataManager.EventType.Raid:
                        SetRaidEvent();
                        break;
                    default:
                        SetDefaultEvent(hash);
                        break;
                }
            }

            //BBS作成ボタンをクリックした時にCreateBBS関数を2重登録されないようRepeatをかける
            BtnInit(false, 0, 0, GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType.None);
            // BtnInit runs first with fixed arguments on both branches. After that, each click
            // runs CreateBBS once: First completes the stream after one click and Repeat
            // subscribes to the button again. Quest ID, type and difficulty come from the hash
            // captured when Init ran, while the event type is read from
            // PhotonNetwork.room.customProperties at click time.
            CallBBSBtn
                .OnClickAsObservable()
                .First()
                .Repeat()
                .Subscribe(_ =>
                    CreateBBS(
                        lobbyStr.GetRoomQuestID(hash),
                        lobbyStr.GetRoomQuestType(hash),
                        lobbyStr.GetRoomDifficultID(hash),
                        lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)));
        }
    }
}
