/*
 * Fills the battle lobby's quest detail panel for an event multi quest. Most values come from the
 * event multi quest data model held by BattleLobbyDataManager, and names, waves, missions and
 * gimmicks are looked up in CacheManager master tables keyed by id strings. The room's Photon
 * custom properties supply the event type, quest type and difficulty id through lobbyStr, so
 * PhotonNetwork.room must be set. Steps run top to bottom: type icons and texts, boss panels,
 * three drop slots with click handlers, rare markers, missions, element bonuses, then gimmick
 * icons handed to BattleLobbyManager.CheckGimmickBreak. Many widgets are only switched on, so the
 * prefab's starting state matters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UniRx;


namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {

        /// <summary>
        /// Fills the detail panel from the current event multi quest data model and the room's
        /// custom properties. The hash argument is only used to read the difficulty id for the wave
        /// count.
        /// </summary>
        private void SetDefaultEvent(ExitGames.Client.Photon.Hashtable hash)
        {
            // クエスト種別アイコン表示対応
            if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.SmallRaid)
            {
                // Icon slot 2 marks a SmallRaid quest and slot 1 any other event quest. Slot 0 is
                // always hidden on this path.
                QuestTypeIcon[0].SetActive(false);
                // Slot 1 is turned off here as well, so exactly one of the three type icons ends
                // up active whichever branch runs.
                QuestTypeIcon[1].SetActive(false);
                QuestTypeIcon[2].SetActive(true);
                GetMiniRaidPointObj.SetActive(true);
                // The raid point row is only turned on for SmallRaid quests. The other branch
                // leaves it as it was.
                GetMiniRaidPointValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().raid_point.ToString();
            }
            else
            {
                QuestTypeIcon[0].SetActive(false);
                QuestTypeIcon[1].SetActive(true);
                QuestTypeIcon[2].SetActive(false);
            }

            // On event quests the multi rank exp rows are shown and the required level row is
            // hidden.
            GetMRExpObj.SetActive(true);
            multiRankObj.SetActive(true);
            RequiredLevelObj.SetActive(false);

            // Each value from here on fetches the model again through GetEventMultiQuestDataModel,
            // so every field shown assumes that call returns the same quest for the whole run of
            // this method.
            QuestNameText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name;
            StaminaText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().stamina.ToString();

            // ウェーブ
            WaveText.text = CacheManager.EventQuestWaveMasterData[lobbyStr.GetRoomDifficultID(hash).ToString()].Count.ToString();

            // RequiredLvText is still filled from required_lv, although RequiredLevelObj was
            // hidden just above, so on event quests the text holds a value that is not visible.
            RequiredLvText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_lv.ToString();

            // The location name uses bg_id as a string key into BgLocationMasterData, just as the
            // wave count above uses the room's difficulty id as a key into
            // EventQuestWaveMasterData and shows how many entries that key holds.
            LocationNameText.text = CacheManager.BgLocationMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bg_id.ToString()].name;

            // time_limit is turned into display text by its GetDigitalTime extension, and the raw
            // value is not shown.
            LimitTimeText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().time_limit.GetDigitalTime();

            // MR
            MRText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().multi_exp.ToString();

            // 合成上限
            int max = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light;
            // A value of zero or below means no fusion limit and is shown as "-".
            if (max <= 0)
            {
                SynthesisValueText.text = "-";
            }
            else
            {
                // For example, a required_light of 30 shows "30", while 0 or -5 both fall to the
                // "-" branch above.
                SynthesisValueText.text = max.ToString();
            }

            // 合成上限バフ
            float[] buffArray = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.GetBuff(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel());
            // Index 0 of the buff array is the plus value and index 1 the minus value, each passed
            // through ToRoundDownF(1) before display.
            float plusValue = buffArray[0].ToRoundDownF(1);
            // Both values are rounded before the sign checks below, so those checks compare the
            // rounded numbers, not the raw buff values.
            float minusValue = buffArray[1].ToRoundDownF(1);

            // A positive value gets an explicit "+", for example 12.5 shows "+12.5%". A negative
            // value already carries its sign from ToString, for example -3 shows "-3%". Zero shows
            // "-%".
            if (plusValue > 0)
            {
                // Concatenating a float calls its ToString with the current culture, so 12.5 may
                // appear as "12,5" on a device whose culture uses a decimal comma.
                SynthesisAddDmgText.text = "+" + plusValue + "%";
            }
            else if (plusValue < 0)
            {
                SynthesisAddDmgText.text = plusValue + "%";
            }
            else
            {
                SynthesisAddDmgText.text = "-%";
            }

            // Same three-way formatting as the plus value, applied to the minus value.
            if (minusValue > 0)
            {
                SynthesisMinusDmgText.text = "+" + minusValue + "%";
            }
            else if (minusValue < 0)
            {
                SynthesisMinusDmgText.text = minusValue + "%";
            }
            else
            {
                SynthesisMinusDmgText.text = "-%";
            }

            // コンティニュー回数
            switch (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().continue_limit)
            {
                // 0 means continues are not allowed and -1 means unlimited. Any other number is
                // shown as is.
                case 0:
                    ContinueLimitValueText.text = "不可";
                    break;
                case -1:
                    ContinueLimitValueText.text = "無制限";
                    break;
                default:
                    // Values below -1 have no case of their own and fall here, so -2 shows "-2",
                    // and 3 shows "3".
                    ContinueLimitValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().continue_limit.ToString();
                    break;
            }

            // オート設定
            if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().auto_disable == 1)
            {
                // Only an auto_disable of exactly 1 shows the not-possible marker. A value of 0, 2
                // or anything else shows the possible marker. Both objects are set on each branch,
                // so exactly one of them is visible.
                PossibleAutoObj.SetActive(false);
                ImPossibleAutoObj.SetActive(true);
            }
            else
            {
                PossibleAutoObj.SetActive(true);
                ImPossibleAutoObj.SetActive(false);
            }

            // A boss01_id of 0 means there is no target boss, and boss02_id is only looked at when
            // boss01_id is set. Layout [1] is the two-boss panel and layout [0] the single-boss
            // panel.
            if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id != 0)
            {
                // Both id checks are != 0, so a negative id also counts as set and is looked up in
                // MonsterMasterData like any other id.
                if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id != 0)
                {
                    TargetBossObj[0].SetActive(false);
                    // Each boss name comes from two lookups. MonsterMasterData, keyed by the boss
                    // id string, gives base_id. MonsterBaseMasterData, keyed by base_id as a
                    // string, then gives the record whose name fills the text and whose id builds
                    // the icon path.
                    TargetBossObj[1].SetActive(true);

                    // ボス表示1
                    Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].name;
                    // The icon path is "/Image/icon/Monster/mm" + ConvertID(base id) + "_tex". It
                    // loads in a coroutine owned by this MonoBehaviour, so the load stops if this
                    // object is disabled or destroyed before it finishes.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_1));

                    // The first element icon is always set, even when use_element1 is not above
                    // zero. The second one is only shown when both elements are above zero.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element1);

                    // The second element slot needs both use_element1 and use_element2 above zero.
                    // With use_element1 at 0 and use_element2 at 2, the slot stays as the prefab
                    // left it.
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element1 > 0 &&
                        CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element2 > 0)
                    {
                        Target02BossElementIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element2);
                    }

                    // The debuff and weakness icons in this block are only switched on, never off.
                    // They depend on starting inactive in the prefab for an empty slot to stay
                    // hidden.
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff1 > 0)
                    {
                        // Element ids go to IconLoader.SetElementIcon and debuff ids go to
                        // IconLoader.LoadDebuffIcon. Each slot is tested and filled on its own, so
                        // debuff slot 1 can show while slot 0 stays hidden.
                        Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff2 > 0)
                    {
                        Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff2);
                    }

                    // Weakness slots apply the same > 0 test to weak_element1 and weak_element2,
                    // filling slot 0 and slot 1 respectively.
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element1 > 0)
                    {
                        Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element2 > 0)
                    {
                        Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element2);
                    }

                    // Weak debuff slots are the last per-boss step. After them, boss 2 goes
                    // through the identical sequence of checks.
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff2);
                    }

                    // ボス表示2
                    Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].base_id.ToString()].name;
                    // Boss 2 follows the same steps as boss 1, using boss02_id and the _2 widgets.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_2));

                    // As for boss 1, slot 0 of the boss 2 element icons is filled without a > 0
                    // check, so a use_element1 of 0 is still passed to SetElementIcon.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_element1);

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_element1 > 0 &&
                        CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_element2 > 0)
                    {
                        Target02BossElementIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_element2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_debuff1 > 0)
                    {
                        Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_debuff2 > 0)
                    {
                        Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].use_debuff2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_element1 > 0)
                    {
                        Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_element2 > 0)
                    {
                        Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_element2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_debuff1 > 0)
                    {
                        Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_debuff2 > 0)
                    {
                        Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss02_id.ToString()].weak_debuff2);
                    }
                }
                else
                {
                    // Single-boss layout. It uses the same per-boss steps as the two-boss panel,
                    // but with the Target01 widgets.
                    TargetBossObj[0].SetActive(true);
                    TargetBossObj[1].SetActive(false);

                    // Same two-step name lookup and icon path as the two-boss panel, written into
                    // Target01BossNameText and Target01BossIcon instead.
                    Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].name;
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target01BossIcon));

                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element1);

                    // The single-boss element, debuff and weakness slots follow the same > 0 rules
                    // as boss 1 in the two-boss panel, using the Target01 widgets.
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element1 > 0 &&
                        CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element2 > 0)
                    {
                        Target01BossElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_element2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff1 > 0)
                    {
                        Target01BossDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff2 > 0)
                    {
                        Target01BossDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].use_debuff2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element1 > 0)
                    {
                        Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element2 > 0)
                    {
                        Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_element2);
                    }

                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().boss01_id.ToString()].weak_debuff2);
                    }
                }
            }
            else
            {
                // With no boss the single-boss layout stays visible and only its empty-target text
                // is shown.
                TargetBossObj[0].SetActive(true);
                // EmptyTargetTextObj is only switched on. The boss branches never turn it off, so
                // it relies on starting hidden.
                TargetBossObj[1].SetActive(false);
                EmptyTargetTextObj.SetActive(true);
            }

            // ドロップ

            int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(
                                                          0,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));

            // Each drop array holds the item type at index 0 and the item id at index 1. Slots 0
            // to 2 are requested by the first argument.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[0], dropArray1[0], dropArray1[1]);
            // Only item types 3, 4 and 9 open a popup. For every other type the button component
            // is disabled, so the icon is not clickable.
            if (dropArray1[0] == 3 ||
                dropArray1[0] == 4 ||
                dropArray1[0] == 9)
            {
                // Clicks are ignored while two or more touches are down or while Escape is held.
                // AddTo(this) disposes the subscription when this component's GameObject is
                // destroyed. Each call to this method adds another subscription to the same
                // button.
                DropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    // The closure reads the array captured at setup time, so the popup shows the
                    // drop as it was when the panel was filled.
                    switch (dropArray1[0])
                    {
                        // Type 3 opens RunePopup under the UI canvas with the item id from index
                        // 1, so a drop of {3, 120} opens it for id 120.
                        case 3:
                            Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                            break;
                        // Type 4 opens AccePopup the same way, passing the item id from index 1.
                        case 4:
                            Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
                            break;
                        case 9:
                            // Type 9 opens the shared event item popup and does not pass the item
                            // id.
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
            }
            else
            {
                // Disabling the Button component stops clicks but keeps the icon visible. Nothing
                // in this method sets enabled back to true, so a slot disabled once stays
                // unclickable if the panel is later filled with a clickable type.
                DropIcon[0].GetComponent<Button>().enabled = false;
            }

            // Slot 1 passes the same quest id, quest type, event id and room event type as slot 0.
            // Only the first argument changes.
            int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(
                                                          1,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));

            // The icon is downloaded before the type check, so non-clickable drops still show
            // their image.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[1], dropArray2[0], dropArray2[1]);
            if (dropArray2[0] == 3 ||
                dropArray2[0] == 4 ||
                dropArray2[0] == 9)
            {
                // Same click handling as drop slot 0, for slot 1.
                DropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    switch (dropArray2[0])
                    {
                        case 3:
                            Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                            break;
                        case 4:
                            Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
                            break;
                        case 9:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
            }
            else
            {
                DropIcon[1].GetComponent<Button>().enabled = false;
            }


            // Slot 2 repeats the slot 0 steps with index 2 and DropIcon[2].
            int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(
                                                          2,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropIcon[2], dropArray3[0], dropArray3[1]);
            if (dropArray3[0] == 3 ||
                dropArray3[0] == 4 ||
                dropArray3[0] == 9)
            {
                // Same click handling as drop slot 0, for slot 2.
                DropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    switch (dropArray3[0])
                    {
                        case 3:
                            Singleton<BattleLobbyObject>.Instance.RunePopup.OpenRunePopup(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                            break;
                        case 4:
                            Singleton<BattleLobbyObject>.Instance.AccePopup.OpenAccePop(Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
                            break;
                        case 9:
                            Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                            break;
                    }
                }).AddTo(this);
            }
            else
            {
                DropIcon[2].GetComponent<Button>().enabled = false;
            }


            // Rare markers are only switched on here and rely on starting hidden. Each call uses
            // the same slot index as the matching drop icon.
            if (QuestRecommendDropController.CheckRareDrop(
                                                          0,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)))
            {
                DropRareIcon[0].SetActive(true);
            }


            if (QuestRecommendDropController.CheckRareDrop(
                                                          1,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)))
            {
                DropRareIcon[1].SetActive(true);
            }


            if (QuestRecommendDropController.CheckRareDrop(
                                                          2,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id,
                                                          GameDataManager.QuestType.EVENTMULTIQUEST,
                                                          Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,
                                                          lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)))
            {
                DropRareIcon[2].SetActive(true);
            }

            // The count is used only to decide whether MissionAchievementObj is shown below.
            int missionClearCount = 0;

            // Each entry is one mission's state, and 1 means cleared. Entry i drives
            // MissionCheck[i]. A null result leaves every check hidden and the clear count at 0.
            List<int> questMissionData = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id);

            if (questMissionData != null)
            {
                // Each index is used directly on MissionCheck, so MissionCheck must have at least
                // questMissionData.Count entries. Entries that are not 1, such as 0 or 2, show no
                // check and are not counted.
                for (int i = 0; i < questMissionData.Count; i++)
                {
                    if (questMissionData[i] == 1)
                    {
                        // Checks are only switched on. A check left active from the prefab or from
                        // an earlier fill is not cleared for a mission whose entry is no longer 1.
                        MissionCheck[i].SetActive(true);
                        missionClearCount += 1;
                    }
                }
            }

            // Three or more cleared missions, for example entries 1,1,1, show the full achievement
            // mark.
            if (missionClearCount >= 3)
            {
                // Fewer than three, for example entries 1,0,1 giving a count of 2, leaves the
                // object as it was rather than hiding it.
                MissionAchievementObj.SetActive(true);
            }

            // A bonus value of 0 leaves the text empty. Any other value shows as "x" plus the
            // number, for example 2 gives "x2".
            if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().mission_bonus_value != 0)
            {
                // A negative bonus keeps its sign, so -1 shows "x-1".
                MissionItemValueText.text = "x" + Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().mission_bonus_value.ToString();
            }
            else
            {
                // Writing string.Empty replaces any text left from a previously shown quest.
                MissionItemValueText.text = string.Empty;
            }

            // ミッション
            if (CacheManager.EventQuestMissionMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id.ToString()))
            {
                // The reward icon uses the quest's mission_bonus_type and mission_bonus_id in the
                // same type-then-id order as the drop icons.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(MissionRewardIcon,
                                                                              Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().mission_bonus_type,
                                                                              Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().mission_bonus_id);

                // Mission names fill MissionNameText slots in the dictionary's enumeration order.
                // There must be at least as many text slots as mission entries for this quest.
                int index = 0;
                // The mission entries are looked up by the quest id string, the same key
                // ContainsKey tested above. The text shown for each entry is data.Value.summery.
                foreach (var data in CacheManager.EventQuestMissionMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id.ToString()])
                {
                    MissionNameText[index].text = data.Value.summery;
                    // index advances once per entry, so three missions fill slots 0, 1 and 2. Any
                    // further MissionNameText slots keep whatever text they already had.
                    index++;
                }
            }
            else
            {
                // 無ければ空オブジェクト表示
                MissionInObj.SetActive(false);
                // When missions exist, neither MissionInObj nor EmptyMissionObj is touched, so
                // their state on that path comes from the prefab.
                EmptyMissionObj.SetActive(true);
            }

            // 属性ボーナスアイコン表示
            if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bonus_element_id1 != -1)
            {
                // Only -1 hides a bonus slot. Any other value, including 0, turns the slot on and
                // goes to SetElementIcon, unlike the boss icons, which require a value above 0.
                ElementBonusIcon[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bonus_element_id1);
            }
            else
            {
                ElementBonusIcon[0].gameObject.SetActive(false);
            }
            // The second bonus slot is tested on its own, so slot 1 can show while slot 0 is
            // hidden.
            if (Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bonus_element_id2 != -1)
            {
                ElementBonusIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().bonus_element_id2);
            }
            else
            {
                ElementBonusIcon[1].gameObject.SetActive(false);
            }

            // ギミック
            List<GimmickIconController> gimmickIcons = new List<GimmickIconController>();
            // One gimmick icon is created per entry for this quest and parented to the GimmickObj
            // slot with the same running index. If the quest has no entry, the list stays empty.
            if (CacheManager.EventQuestGimmickMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id.ToString()))
            {
                // gimmickCount is the GimmickObj slot index, so GimmickObj needs at least as many
                // slots as there are gimmick entries for this quest.
                int gimmickCount = 0;
                foreach (var data in CacheManager.EventQuestGimmickMasterData[Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().id.ToString()])
                {
                    // Each icon is a new instance of BattleLobbyObject's GimmickIconPre. This
                    // method does not remove icons created by earlier fills.
                    GameObject icon = Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
                    // SetParent is called without a worldPositionStays argument, so the default of
                    // true applies before InitRectTransform adjusts the icon.
                    icon.transform.SetParent(GimmickObj[gimmickCount].transform);
                    // The icon is set up with InitRectTransform and Vector3.one right after being
                    // parented to its slot.
                    Singleton<GameUIManager>.Instance.InitRectTransform(icon, Vector3.one);
                    // The prefab must carry a GimmickIconController, since its fields are written
                    // straight away.
                    GimmickIconController ginfo = icon.GetComponent<GimmickIconController>();
                    ginfo.GimmickLv = data.Value.gimmick_lv;
                    ginfo.GimmickId = data.Value.gimmick_id;
                    // GimmickLv and GimmickId are assigned before Init is called.
                    ginfo.Init();
                    // The collected icons are exactly what CheckGimmickBreak receives at the end,
                    // in the order the master data entries were enumerated.
                    gimmickIcons.Add(ginfo);
                    gimmickCount++;
                }
            }

            // The status is set to DETAIL before CheckGimmickBreak runs. The list passed may be
            // empty when the quest has no gimmicks.
            PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
            // CheckGimmickBreak runs on the shared BattleLobbyManager instance. It takes the quest
            // type and event type from the room's custom properties, not from the data model.
            PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(gimmickIcons, lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties), lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties));
        }
    }
}
