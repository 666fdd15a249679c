/*
 * Fills the quest detail panel for an event multi quest from cached master data, reading one row
 * chosen by a difficulty ID and then a quest ID. The work runs top to bottom in one pass: quest
 * type icon, basic stats, the light requirement and its damage buffs, continue and auto settings,
 * a one-boss or two-boss target panel, three recommended drop slots with click popups, mission
 * state, element bonuses and gimmick icons. The gimmick controllers built here are passed to the
 * shared BattleLobbyManager at the end. Many optional icons are only switched on here and never
 * switched off, so their hidden state has to be set before this runs.
 */
using static GameDataManager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        /// <summary>
        /// Both IDs are turned into strings and used as dictionary keys: the difficulty ID picks
        /// the outer table and the quest ID picks the row inside it. The event type only changes
        /// the quest type icon and the raid point line, and it is passed on to the drop lookups.
        /// Every later read of EventMultiQuestMasterData uses the same two keys, so they all refer
        /// to one row.
        /// </summary>
        private void SetDefaltEventDecision(int questID, int difficultyID, EventType eventType)
        {
            // Only SmallRaid shows the third type icon and the raid point line. Every other event
            // type shows the second icon instead. The first icon is hidden in both cases.
            if (eventType == EventType.SmallRaid)
            {
                this.QuestTypeIcon[0].SetActive(false);
                this.QuestTypeIcon[1].SetActive(false);
                this.QuestTypeIcon[2].SetActive(true);

                this.GetMiniRaidPointObj.SetActive(true);
                // The raid point comes from the same quest row and is shown as a plain integer
                // string.
                this.GetMiniRaidPointValueText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].raid_point.ToString();
            }
            else
            {
                // Non-raid quests show only the second type icon. GetMiniRaidPointObj is not
                // touched here, so it keeps whatever state it had.
                this.QuestTypeIcon[0].SetActive(false);
                this.QuestTypeIcon[1].SetActive(true);
                this.QuestTypeIcon[2].SetActive(false);
            }

            // Multi rank and MR exp are always shown for this quest kind and the required-level
            // block is always hidden. RequiredLvText is still filled below, but it stays out of
            // view.
            this.GetMRExpObj.SetActive(true);
            this.multiRankObj.SetActive(true);
            this.RequiredLevelObj.SetActive(false);

            this.QuestNameText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].name;
            this.StaminaText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].stamina.ToString();
            // The wave count is the number of entries in the wave data for this quest ID. That
            // table is keyed by quest ID only, not by difficulty, so every difficulty of a quest
            // shows the same wave count.
            this.WaveText.text = CacheManager.EventQuestWaveMasterData[questID.ToString()].Count.ToString();
            this.RequiredLvText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_lv.ToString();
            // The location name takes two lookups: the quest row's bg_id, as a string, selects the
            // entry in the background location data.
            this.LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bg_id.ToString()].name;
            // time_limit is formatted by its GetDigitalTime extension instead of ToString, so the
            // display format is set by that helper.
            this.LimitTimeText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].time_limit.GetDigitalTime();
            this.MRText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].multi_exp.ToString();

            // required_light drives two things below: the displayed value and the buff
            // calculation.
            int synthesisValue = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light;
            // Zero or a negative value shows "-" instead of a number. For example, 0 gives "-" and
            // 120 gives "120".
            if (synthesisValue <= 0)
            {
                this.SynthesisValueText.text = "-";
            }
            else
            {
                this.SynthesisValueText.text = synthesisValue.ToString();
            }

            // GetBuff gets the light value and the whole quest row and returns an array. Index 0
            // is used as the added damage and index 1 as the reduced damage.
            float[] buffValues = ComprehensiveExtensions.GetBuff(CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].required_light, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()]);
            // Both values pass through ToRoundDownF with 1 before the sign tests. The sign checks
            // below therefore see the reduced value, not the raw buff.
            float addDmg = ComprehensiveExtensions.ToRoundDownF(buffValues[0], 1);
            float minusDmg = ComprehensiveExtensions.ToRoundDownF(buffValues[1], 1);


            // Positive values get an explicit "+" prefix, for example 12.5 becomes "+12.5%".
            // Negative values already carry their minus sign from ToString, so -3 becomes "-3%".
            // Exactly zero shows "-%". float.ToString uses the current culture, so the decimal
            // separator can differ between locales.
            if(addDmg > 0)
            {
                this.SynthesisAddDmgText.text = "+" + addDmg.ToString() + "%";
            }
            else
            {
                if (addDmg < 0)
                    this.SynthesisAddDmgText.text = addDmg.ToString() + "%";
                else
                    this.SynthesisAddDmgText.text = "-%";
            }

            // The same three-way sign formatting as the added damage, applied to the second buff
            // value.
            if (minusDmg > 0)
            {
                this.SynthesisMinusDmgText.text = "+" + minusDmg.ToString() + "%";
            }
            else
            {
                if(minusDmg < 0)
                    this.SynthesisMinusDmgText.text = minusDmg.ToString() + "%";
                else
                    this.SynthesisMinusDmgText.text = "-%";
            }

            // continue_limit has two special values: 0 shows the fixed label 不可 and -1 shows 無制限.
            // Any other value, including other negatives, is printed as the number, so 3 shows
            // "3".
            switch (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit)
            {
                case 0:
                    ContinueLimitValueText.text = "不可";
                    break;
                case -1:
                    ContinueLimitValueText.text = "無制限";
                    break;
                default:
                    ContinueLimitValueText.text = CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].continue_limit.ToString();
                    break;
            }

            // Only auto_disable equal to 1 marks auto play as impossible. Every other value,
            // including 0 and 2, shows auto as possible. Exactly one of the two objects ends up
            // active.
            if (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].auto_disable == 1)
            {
                PossibleAutoObj.SetActive(false);
                ImPossibleAutoObj.SetActive(true);
            }
            else
            {
                PossibleAutoObj.SetActive(true);
                ImPossibleAutoObj.SetActive(false);
            }

            // boss01_id of 0 means no target boss and falls through to the empty-target layout at
            // the end. boss02_id is only checked once a first boss exists.
            if(CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id != 0)
            {
                if (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id != 0)
                {
                    //BossWaveがあった場合
                    TargetBossObj[0].SetActive(false);
                    // Two bosses use the second layout, TargetBossObj[1], and fill two sets of
                    // widgets, with the _1 suffix for boss01 and _2 for boss02.
                    TargetBossObj[1].SetActive(true);

                    //BossInfo
                    Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                    // The icon path is "/Image/icon/Monster/mm" plus ConvertID of the base
                    // monster's id plus "_tex". Loading runs as a coroutine on this component, so
                    // the method continues before the sprite arrives. Unity stops the coroutine if
                    // this object is disabled or destroyed first.
                    StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", this.Target02BossIcon_1));
                    // The first element slot is filled from use_element1 without a > 0 check, and
                    // its active state is not changed here. The second slot below needs both
                    // elements to be positive.
                    GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);

                    // The second element icon appears only when both use_element1 and use_element2
                    // are above zero. A monster with element2 set but element1 at 0 shows no
                    // second icon.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0)
                    {
                        this.Target02BossElementIcon_1[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }

                    // Each debuff and weakness slot follows one rule: a value above zero turns the
                    // slot on and loads its icon, and zero or less leaves the slot untouched.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        this.Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        this.Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }

                    // Weakness elements use SetElementIcon like the boss's own elements. Weakness
                    // debuffs below use LoadDebuffIcon.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        this.Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        this.Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        this.Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        this.Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }

                    // Second boss, with the same lookups and rules as boss01 but writing into the
                    // _2 widgets.
                    Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                    StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", this.Target02BossIcon_2));
                    GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1);

                    // Same both-positive rule for the second boss's second element.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2 > 0)
                    {
                        this.Target02BossElementIcon_2[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_element2);
                    }

                    // Second boss debuff and weakness slots, each shown only when its value is
                    // above zero.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1 > 0)
                    {
                        this.Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2 > 0)
                    {
                        this.Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].use_debuff2);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1 > 0)
                    {
                        this.Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2 > 0)
                    {
                        this.Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_element2);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
                    {
                        this.Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
                    {
                        this.Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss02_id.ToString()].weak_debuff2);
                    }
                }
                else
                {
                    //BossWaveがない場合
                    TargetBossObj[0].SetActive(true);
                    // One boss uses the first layout and the Target01 widgets. The rules for the
                    // name, icon, elements, debuffs and weaknesses match the two-boss branch.
                    TargetBossObj[1].SetActive(false);

                    // The name comes through the same chain as above: boss01_id, then base_id,
                    // then the base monster name.
                    Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                    StartCoroutine(LobbyAssetBundleController.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + LobbyAssetBundleController.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", this.Target01BossIcon));
                    GameManager.Instance.IconLoader.SetElementIcon(this.Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1);

                    // The second element icon needs both elements to be above zero, as in the
                    // other branches.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element1 > 0 && CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2 > 0)
                    {
                        this.Target01BossElementIcon[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_element2);
                    }

                    // Debuff and weakness slots are shown only for values above zero. Slots for
                    // zero values keep their previous active state.
                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                    {
                        this.Target01BossDebuffIcon[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                    {
                        this.Target01BossDebuffIcon[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].use_debuff2);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                    {
                        this.Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                    {
                        this.Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.SetElementIcon(this.Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_element2);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                    {
                        this.Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff1);
                    }

                    if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                    {
                        this.Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                        GameManager.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].boss01_id.ToString()].weak_debuff2);
                    }
                }
            }
            else
            {
                //BossWaveがない場合
                TargetBossObj[0].SetActive(true);
                // With no first boss, the single-boss layout is kept but no boss data is filled.
                // EmptyTargetTextObj is switched on in its place.
                TargetBossObj[1].SetActive(false);

                //EmptyWaveがあった場合
                EmptyTargetTextObj.SetActive(true);
            }

            // Drop slot 0: the lookup gets the slot index, the quest row id, the quest type, the
            // event_id and the event type. It returns an array whose [0] is the item type and [1]
            // the item id, and both go to DownLoadRawImage.
            var dropArray_1 = QuestRecommendDropController.GetRecommendDropItemID(0, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType);
            GameManager.Instance.IconLoader.DownLoadRawImage(DropIcon[0], dropArray_1[0], dropArray_1[1]);

            // Only item types 3, 4 and 9 get a click handler. Type 3 opens the rune popup and type
            // 4 the accessory popup, both with the item id. Type 9 opens the event item popup with
            // no id.
            if (dropArray_1[0] == 3 || dropArray_1[0] == 4 || dropArray_1[0] == 9)
            {
                // Clicks are ignored while two or more touches are down or Escape is held.
                // AddTo(this) ties the subscription to this component, and UniRx disposes it when
                // the component is destroyed.
                DropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => !(Input.touchCount >= 2) && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    // The lambda captures dropArray_1, so the type and id are read at click time
                    // from that same array.
                    switch (dropArray_1[0])
                    {
                        case 3:
                            RuneExtension.OpenRunePopup(BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray_1[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray_1[1]);
                            break;
                        case 9:
                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
                        default:
                            break;
                    }

                }).AddTo(this);
            }
            else
            {
                // For other types only the Button component is disabled. The icon is still
                // downloaded and shown, but it does not respond to clicks.
                DropIcon[0].GetComponent<Button>().enabled = false;
            }



            // Drop slot 1, with the same lookup, type filter and popup handling as slot 0.
            var dropArray_2 = QuestRecommendDropController.GetRecommendDropItemID(1, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType);
            GameManager.Instance.IconLoader.DownLoadRawImage(DropIcon[1], dropArray_2[0], dropArray_2[1]);

            if (dropArray_2[0] == 3 || dropArray_2[0] == 4 || dropArray_2[0] == 9)
            {
                // The same touch and Escape filter and lifetime binding as slot 0. The handler
                // reads dropArray_2.
                DropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => !(Input.touchCount >= 2) && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    switch (dropArray_2[0])
                    {
                        case 3:
                            RuneExtension.OpenRunePopup(BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray_2[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray_2[1]);
                            break;
                        case 9:
                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
                        default:
                            break;
                    }

                }).AddTo(this);
            }
            else
            {
                DropIcon[1].GetComponent<Button>().enabled = false;
            }



            // Drop slot 2, the last of the three fixed slots, handled like the first two.
            var dropArray_3 = QuestRecommendDropController.GetRecommendDropItemID(2, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType);
            GameManager.Instance.IconLoader.DownLoadRawImage(DropIcon[2], dropArray_3[0], dropArray_3[1]);

            if (dropArray_3[0] == 3 || dropArray_3[0] == 4 || dropArray_3[0] == 9)
            {
                // The handler reads dropArray_3. The popup chosen for each type matches the first
                // two slots.
                DropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => !(Input.touchCount >= 2) && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
                {
                    switch (dropArray_3[0])
                    {
                        case 3:
                            RuneExtension.OpenRunePopup(BattleLobbyObject.Instance.RunePopup, GameUIManager.Instance.Canvas.transform, dropArray_3[1]);
                            break;
                        case 4:
                            AccessoryExtension.OpenAccePop(BattleLobbyObject.Instance.AccePopup, GameUIManager.Instance.Canvas.transform, dropArray_3[1]);
                            break;
                        case 9:
                            GameUIManager.Instance.ctrlPopup.OpenEventItemPop(BattleLobbyObject.Instance.EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
                        default:
                            break;
                    }

                }).AddTo(this);
            }
            else
            {
                DropIcon[2].GetComponent<Button>().enabled = false;
            }

            // The rare badge check is separate from the drop lookup and uses the same arguments
            // per slot. Badges are only switched on here, never off.
            if (QuestRecommendDropController.CheckRareDrop(0, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType))
            {
                DropRareIcon[0].SetActive(true);
            }

            if (QuestRecommendDropController.CheckRareDrop(1, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType))
            {
                DropRareIcon[1].SetActive(true);
            }

            if (QuestRecommendDropController.CheckRareDrop(2, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id, QuestType.EVENTMULTIQUEST, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].event_id, eventType))
            {
                DropRareIcon[2].SetActive(true);
            }

            //ミッション
            int MissionCheckObjEnableCount = 0;
            // The mission data for this quest row id is a list where a value of 1 means that
            // mission is cleared. Entry i maps to MissionCheck[i].
            var MissionClearList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id);
            // A null list means no missions are marked and the count stays 0.
            if (MissionClearList != null)
            {
                for (int i = 0; i < MissionClearList.Count; i++)
                {
                    if (MissionClearList[i] == 1)
                    {
                        MissionCheck[i].SetActive(true);
                        MissionCheckObjEnableCount = MissionCheckObjEnableCount + 1;
                    }
                }
            }
            
            // Three or more cleared entries show the achievement object. For example, [1, 0, 1, 1]
            // gives a count of 3, so it is shown, while [1, 1, 0] gives 2 and it stays hidden.
            if(MissionCheckObjEnableCount >= 3)
            {
                MissionAchievementObj.SetActive(true);
            }

            // A zero bonus value clears the text. Any other value is shown with an "x" prefix, so
            // 5 becomes "x5".
            if (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value != 0)
            {
                MissionItemValueText.text = "x" + CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_value.ToString();
            }
            else
            {
                MissionItemValueText.text = string.Empty;
            }

            // The mission master data is keyed by the quest row id as a string. The reward icon
            // comes from the row's mission_bonus_type and mission_bonus_id, in the same
            // type-then-id order as the drop icons.
            if (CacheManager.EventQuestMissionMasterData.ContainsKey(CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()))
            {
                GameManager.Instance.IconLoader.DownLoadRawImage(MissionRewardIcon, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_type,
                                                                                    CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].mission_bonus_id);

                int MissionCounter = 0;
                // Mission summaries fill MissionNameText from index 0 upward, in the dictionary's
                // enumeration order, one label per entry.
                foreach (var dic in CacheManager.EventQuestMissionMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()])
                {
                    MissionNameText[MissionCounter].text = dic.Value.summery;
                    MissionCounter = MissionCounter + 1;
                }
            }
            else
            {
                // Without mission data, the mission contents are hidden and the empty-mission
                // placeholder is shown. The check marks set above are not cleared.
                MissionInObj.SetActive(false);
                EmptyMissionObj.SetActive(true);
            }

            // -1 is the only value that hides a bonus element slot. Any other value, including 0,
            // shows the slot and passes the value to SetElementIcon.
            if (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1 != -1)
            {
                this.ElementBonusIcon[0].gameObject.SetActive(true);
                GameManager.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id1);
            }
            else
            {
                this.ElementBonusIcon[0].gameObject.SetActive(false);
            }

            // The second bonus element slot uses the same -1 rule.
            if (CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2 != -1)
            {
                this.ElementBonusIcon[1].gameObject.SetActive(true);
                GameManager.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].bonus_element_id2);
            }
            else
            {
                this.ElementBonusIcon[1].gameObject.SetActive(false);
            }

            // The list starts empty and stays empty when the quest has no gimmick data. It is
            // still passed to the manager below.
            List<GimmickIconController> gcList = new List<GimmickIconController>();
            if (CacheManager.EventQuestGimmickMasterData.ContainsKey(CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()))
            {
                int gimmickCount = 0;
                // Gimmick entries are placed in enumeration order, one per GimmickObj holder,
                // starting from holder 0.
                foreach(var dic in CacheManager.EventQuestGimmickMasterData[CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id.ToString()])
                {
                    // Each icon is a new instance of the shared prefab. It is parented under its
                    // holder and its RectTransform is reset through InitRectTransform with
                    // Vector3.one.
                    var gimmickIcon = GameObject.Instantiate(BattleLobbyObject.Instance.GimmickIconPre);
                    gimmickIcon.transform.SetParent(GimmickObj[gimmickCount].transform);
                    GameUIManager.Instance.InitRectTransform(gimmickIcon, Vector3.one);
                    var gc = gimmickIcon.GetComponent<GimmickIconController>();
                    // Level and id are assigned before Init() so that they are already set when
                    // Init() runs.
                    gc.GimmickLv = dic.Value.gimmick_lv;
                    gc.GimmickId = dic.Value.gimmick_id;
                    gc.Init();
                    gcList.Add(gc);
                    gimmickCount = gimmickCount + 1;
                }
            }

            // The status is set to DETAIL before CheckGimmickBreak, so the manager's check runs
            // while the detail mode is already in place. The manager is a PhotonSingleton shared
            // with other lobby code, and it receives every controller created above.
            PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
            PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(gcList, QuestType.EVENTMULTIQUEST, eventType, CacheManager.EventMultiQuestMasterData[difficultyID.ToString()][questID.ToString()].id);


        }
    }
}
