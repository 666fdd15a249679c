/*
 * Fills the guild-raid quest detail panel from cached master data, looked up with the difficulty
 * ID and quest ID converted to strings. SetGuildRaidDecision reads the quest record and writes its
 * labels. It then lays out one or two target bosses, starting coroutines that load their icon
 * sprites. Next it ticks cleared missions, adds a mission reward chest and gimmick icons, and
 * finally passes the gimmick controllers to BattleLobbyManager. Everything it touches is a
 * serialized UI field of the partial controller or a singleton manager, so it assumes those
 * references are already assigned when it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UniRx;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using BestHTTP.SignalR.Hubs;
using PhotonHashTable = ExitGames.Client.Photon.Hashtable;
using UnityEngineOld = UnityEngine;


namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        /// <summary>
        /// Requires the quest to exist under DimensionQuestMasterData[difficultyID][questID],
        /// because every read indexes it directly; only the mission and gimmick tables are checked
        /// with ContainsKey first. Several widgets here are only ever switched on, never off: the
        /// mission ticks, the second element icons, and the debuff and weakness icons. Their
        /// starting state therefore comes from the prefab or from whatever last used this panel.
        /// </summary>
        private void SetGuildRaidDecision(int questID, int difficultyID, GameDataManager.EventType eventType)
        {
            // Of the four quest type markers, only the fourth (index 3) is shown for this quest
            // kind; the other three are hidden explicitly so a marker left from an earlier quest
            // does not stay visible.
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(false);
            QuestTypeIcon[2].SetActive(false);
            QuestTypeIcon[3].SetActive(true);

            // This quest kind has no normal drop list, no MR experience and no multi rank. The
            // panel shows the empty-drop placeholder plus a button that opens the reward popup,
            // and the required-level row is turned on.
            EmptyDropObj.SetActive(true);
            DimensionRewardBtn.gameObject.SetActive(true);
            DropItemBase.SetActive(false);
            GetMRExpObj.SetActive(false);
            multiRankObj.SetActive(false);
            RequiredLevelObj.SetActive(true);

            // Clicks are ignored while two or more fingers touch the screen or Escape is held.
            // AddTo(this) ties the subscription to this component's GameObject, so it is disposed
            // when that object is destroyed rather than when the panel closes.
            DimensionRewardBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // The popup is created from the BattleLobbyObject prefab and placed under the
                    // main UI canvas. The lambda captures difficultyID and questID, so it shows
                    // the rewards of the quest this method was called for.
                    var reward = Instantiate(Singleton<BattleLobbyObject>.Instance.DimensionRewardPopup);
                    reward.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(reward, Vector3.one);
                    // The popup's controller gets the full quest record and builds its own reward
                    // list from it.
                    reward.GetComponent<GuildRaidRewardAwakeItemListController>().Init(
                        CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()]              
                        );
                }).AddTo(this);

            // Name and stamina come straight from the quest record; stamina is an integer shown
            // without formatting.
            QuestNameText.text = CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
            StaminaText.text = CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
            // The wave count is the number of entries under the quest ID in
            // DimensionWaveMasterData. That table is keyed only by quest ID, not by difficulty, so
            // every difficulty of the same quest shows the same count.
            WaveText.text = CacheManager.DimensionWaveMasterData[questID.ToString()].Count.ToString();
            // The same required_lv value is written to RequiredLvText here and again to
            // RequiredLevelText below; both labels must be kept in step if the source changes.
            RequiredLvText.text =
                CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
            // The location name takes two lookups: the quest's bg_id is turned into a string and
            // used as the key into BgLocationMasterData.
            LocationNameText.text =
                CacheManager.BgLocationMasterData[
                    CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;
            // time_limit is passed to GetDigitalTime, which builds the clock-style text for the
            // time limit label.
            LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(
                CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].time_limit);
            RequiredLevelText.text =
                CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();

            // A required_light of zero or less means the quest has no requirement and shows "-";
            // any positive value, for example 300, is shown as "300".
            var synthesisVal = CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light;
            if (synthesisVal <= 0)
            {
                SynthesisValueText.text = "-";
            }
            else
            {
                SynthesisValueText.text = synthesisVal.ToString();
            }
            // GetBuff receives required_light, the whole quest record and 0, and returns an array.
            // Index 0 is read as the damage bonus and index 1 as the damage penalty. Each is
            // passed through ToRoundDownF with a second argument of 1 before display.
            var filterBuff = ComprehensiveExtensions.GetBuff(CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light, CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()], 0);
            float dmgBuff = ComprehensiveExtensions.ToRoundDownF(filterBuff[0], 1);
            float dmgDebuff = ComprehensiveExtensions.ToRoundDownF(filterBuff[1], 1);
            // The sign is formatted by hand. A positive 12.5 becomes "+12.5%", a negative -3
            // becomes "-3%" because ToString already includes the minus, and exactly 0 shows "-%".
            if (dmgBuff > 0.0f)
            {
                SynthesisAddDmgText.text = "+" + dmgBuff.ToString() + "%";
            }
            else if(dmgBuff < 0.0f)
            {
                SynthesisAddDmgText.text = dmgBuff.ToString() + "%";
            }
            else
            {
                SynthesisAddDmgText.text = "-%";
            }
            // Same three-way formatting for the second buff value: explicit plus for gains, the
            // number's own minus for losses, and "-%" for zero.
            if (dmgDebuff > 0.0f)
            {
                SynthesisMinusDmgText.text = "+" + dmgDebuff.ToString() + "%";
            }
            else if (dmgDebuff < 0.0f)
            {
                SynthesisMinusDmgText.text = dmgDebuff.ToString() + "%";
            }
            else
            {
                SynthesisMinusDmgText.text = "-%";
            }
         



            // continue_limit has two sentinel values, each shown as a fixed Japanese label instead
            // of a number. 0 shows "不可" (not allowed) and -1 shows "無制限" (unlimited). Any other
            // value is shown as-is, so 3 appears as "3".
            switch (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit)
            {
                case 0:
                    ContinueLimitValueText.text = "不可";
                    break;                  
                case -1:
                    ContinueLimitValueText.text = "無制限";
                    break;
                default:
                    ContinueLimitValueText.text =
                        CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString();
                    break;
            }

            // Auto play is always shown as unavailable for these quests; nothing in the quest
            // record is checked.
            PossibleAutoObj.SetActive(false);
            ImPossibleAutoObj.SetActive(true);

            // A boss01_id of 0 means the quest has no target boss, which leads to the empty layout
            // in the outer else. Otherwise a nonzero boss02_id selects the two-boss frame
            // (TargetBossObj[1]), and a zero boss02_id selects the single-boss frame
            // (TargetBossObj[0]).
            if (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id != 0)
            {
                if (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0)
                {
                    TargetBossObj[0].SetActive(false);
                    TargetBossObj[1].SetActive(true);

                    // A boss name takes three lookups: boss01_id finds the MonsterMasterData
                    // entry, its base_id finds the MonsterBaseMasterData entry, and that entry
                    // supplies the name.
                    Target02BossNameText_1.text =
                        CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                    // The icon path is "/Image/icon/Monster/mm" plus ConvertID of the base
                    // monster's id plus "_tex". The coroutine runs on this MonoBehaviour, so the
                    // sprite arrives on a later frame, and the load stops if this GameObject is
                    // deactivated or destroyed first.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle(
                        "/Image/icon/Monster/mm" +
                        Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()]
                                .base_id.ToString()].id) + "_tex", Target02BossIcon_1));

                    // The first element icon is set even when use_element1 is 0. The second slot
                    // is enabled and filled only when both use_element1 and use_element2 are
                    // positive, so a monster with a single element keeps the second slot in its
                    // prefab state.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0) && (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0))
                    {
                        Target02BossElementIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }

                    // Each of the two debuff slots is shown and loaded only when its value is
                    // positive; 0 or less leaves the slot untouched.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }

                    // Weak elements follow the same rule per slot: a positive weak_element value
                    // turns the slot on and loads its icon, and 0 skips it.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    // Weak debuffs use LoadDebuffIcon rather than SetElementIcon, with the same
                    // positive-value rule for each of the two slots.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }

                    // The second boss repeats the first boss's steps exactly, using boss02_id and
                    // writing into the _2 fields of the two-boss frame.
                    Target02BossNameText_2.text =
                        CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].name;

                    // Same path pattern as the first boss's icon, built from boss02's base monster
                    // id and loaded into Target02BossIcon_2.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle(
                        "/Image/icon/Monster/mm" +
                        Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[
                                    CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()]
                                .base_id.ToString()].id) + "_tex", Target02BossIcon_2));

                    // As for the first boss, the first element icon is set unconditionally and the
                    // second needs both element values to be positive.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 > 0) && (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 > 0))
                    {
                        Target02BossElementIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2);
                    }

                    // Debuff slots for the second boss are enabled only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 > 0)
                    {
                        Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 > 0)
                    {
                        Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2);
                    }

                    // Weak-element slots for the second boss are enabled only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 > 0)
                    {
                        Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 > 0)
                    {
                        Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2);
                    }

                    // Weak-debuff slots for the second boss are enabled only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
                    {
                        Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
                    {
                        Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2);
                    }
                }
                else
                {
                    // Single-boss layout: the same boss01 fill steps, but they write to the
                    // Target01 fields inside TargetBossObj[0].
                    TargetBossObj[0].SetActive(true);
                    TargetBossObj[1].SetActive(false);

                    Target01BossNameText.text =
                        CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;

                    // Loads the single boss's icon with the same path pattern; the sprite arrives
                    // asynchronously.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle(
                        "/Image/icon/Monster/mm" +
                        Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[
                            CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()]
                                .base_id.ToString()].id) + "_tex", Target01BossIcon));

                    // The first element is always set, and the second is shown only when both
                    // element values are positive.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0) && (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0))
                    {
                        Target01BossElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }
                    // Debuff slots are shown only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        Target01BossDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        Target01BossDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }

                    // Weak-element slots are shown only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    // Weak-debuff slots are shown only for positive values.
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }
                    if (CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }
                }
            }
            else
            {
                // With no boss, the single-boss frame is reused, and its empty-target text is
                // switched on instead of filling the name and icons.
                TargetBossObj[0].SetActive(true);
                TargetBossObj[1].SetActive(false);
                EmptyTargetTextObj.SetActive(true);
            }


            // successCnt counts missions recorded as cleared; it is compared with the number of
            // missions below to decide whether the reward chest opens.
            int successCnt = 0;

            // The user's mission record is fetched by the quest record's id. Each list entry with
            // the value 1 counts as cleared, and its position i turns on MissionCheck[i]. A null
            // result leaves every tick unchanged and successCnt at 0.
            List<int> clearMissionList = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id);
            if(clearMissionList != null)
            {
                for (var i = 0; i < clearMissionList.Count; i++)
                {
                    if (clearMissionList[i] == 1)
                    {
                        MissionCheck[i].SetActive(true);
                        successCnt++;
                    }
                }
            }

            // The achievement marker is hidden on every call; nothing in this method turns it back
            // on.
            MissionAchievementObj.SetActive(false);
            // A mission_treasure_value of 0 clears the amount label. Any other value is shown with
            // an "x" prefix, so 5 becomes "x5".
            if (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_treasure_value != 0)
            {
                MissionItemValueText.text = "x" + CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_treasure_value.ToString();
            }
            else
            {
                MissionItemValueText.text = string.Empty;
            }


            // missionLength counts the mission entries for this quest and also serves as the next
            // MissionNameText index, so names fill the slots in the dictionary's enumeration
            // order.
            var missionLength = 0;
            MissionRewardIcon.gameObject.SetActive(false);

            // Missions are keyed by the quest record's id field, as a string, just like the user
            // mission record above.
            if (CacheManager.DimensionMissionMasterData.ContainsKey(CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()))
            {
                foreach (var subData in CacheManager.DimensionMissionMasterData[
                    CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()])
                {
                    MissionNameText[missionLength].text = subData.Value.summery;
                    missionLength++;
                }
            }
            else
            {
                // With no mission entry, the mission list is hidden and the empty placeholder is
                // shown; missionLength stays 0, so no reward chest is created below.
                MissionInObj.SetActive(false);
                EmptyMissionObj.SetActive(true);
            }

            GameObject missionReward = null;
            // The reward chest is created only when the quest has at least one mission and a
            // nonzero mission_treasure_id. It is parented under MissionItem and its RectTransform
            // is reset there.
            if (missionLength != 0 && CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_treasure_id != 0)
            {
                missionReward = Instantiate(Singleton<BattleLobbyObject>.Instance.MissionReward);
                missionReward.transform.SetParent(MissionItem.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(missionReward, Vector3.one);
            }
          
            if (missionReward != null)    
            {
                // The chest's "OpenFlag" animator bool is set when every mission counts as
                // cleared. For example, 3 missions with 3 entries equal to 1 gives true, while 3
                // missions with 2 cleared gives false.
                if (successCnt >= missionLength)
                {
                    missionReward.GetComponent<Animator>().SetBool("OpenFlag", true);
                }
                else
                {
                    missionReward.GetComponent<Animator>().SetBool("OpenFlag", false);
                }
            }

            // The bonus element fields use -1, not 0, to mean none. Each of the two slots is
            // explicitly shown or hidden, so neither keeps a state from an earlier quest.
            if (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 != -1)
            {
                ElementBonusIcon[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1);                                
            }
            else
            {
                ElementBonusIcon[0].gameObject.SetActive(false);
            }
            // The second bonus element slot follows the same -1 rule as the first.
            if (CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 != -1)
            {
                ElementBonusIcon[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2);
            }
            else
            {
                ElementBonusIcon[1].gameObject.SetActive(false);
            }



            // lstGimmicks collects every gimmick icon controller built here for the
            // CheckGimmickBreak call at the end. When the quest has no gimmick entry, it is passed
            // on empty.
            List<GimmickIconController> lstGimmicks = new List<GimmickIconController>();
            if(CacheManager.DimensionGimmickMasterData.ContainsKey(CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()))
            {
                // cnt picks the GimmickObj slot for each gimmick in enumeration order; it is the
                // only link between a gimmick entry and its parent slot.
                int cnt = 0;
                foreach (var gimmick in CacheManager.DimensionGimmickMasterData[
                                CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()])
                {
                    // Each gimmick icon prefab is created, parented under its slot, and has its
                    // RectTransform reset there.
                    var prefab = Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
                    prefab.transform.SetParent(GimmickObj[cnt].transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(prefab, Vector3.one);

                    GimmickIconController ctrl = prefab.GetComponent<GimmickIconController>();
                    // GimmickLv and GimmickId are assigned from the gimmick entry before Init is
                    // called on the controller.
                    ctrl.GimmickLv = gimmick.Value.gimmick_lv;
                    ctrl.GimmickId = gimmick.Value.gimmick_id;
                    ctrl.Init();
                    lstGimmicks.Add(ctrl);

                    cnt++;
                }
            }
            
            // checkGimmickStatus is set to DETAIL immediately before CheckGimmickBreak. The
            // controller list goes along with the EVENTMULTIQUEST quest type, the caller's
            // eventType and the quest record's id.
            PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
            PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(lstGimmicks, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, CacheManager.DimensionQuestMasterData[difficultyID.ToString()][questID.ToString()].id);
        }
    }
}
