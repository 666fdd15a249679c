/*
 * Fills the battle lobby's quest detail panel for a guild raid quest. Nearly every value comes
 * from the quest model returned by the lobby data manager and from cached master tables keyed by
 * id strings; the room hash supplies only the difficulty id used to count waves. The method runs
 * top to bottom: icon and section visibility, basic stats, synthesis buff texts, continue limit,
 * one or two boss cards, mission progress with a treasure chest, element bonuses, and last the
 * gimmick icons, which go to the lobby manager for a break check. Most cache lookups index their
 * tables without checking for the key first, so those ids are expected to be present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UniRx;

namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        /// <summary>
        /// ギルドレイド
        /// </summary>
        private void SetGuildRaid(Hashtable hash)
        {
            // Only the fourth quest type icon is shown here. The other three are switched off
            // explicitly, so no icon left on by an earlier setup of this panel stays visible.
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(false);
            QuestTypeIcon[2].SetActive(false);
            QuestTypeIcon[3].SetActive(true);

            // A guild raid shows the empty drop placeholder and the reward button in place of the
            // drop list. It hides GetMRExpObj and multiRankObj and shows the required level row.
            EmptyDropObj.SetActive(true);
            DimensionRewardBtn.gameObject.SetActive(true);
            DropItemBase.SetActive(false);
            GetMRExpObj.SetActive(false);
            multiRankObj.SetActive(false);
            RequiredLevelObj.SetActive(true);

            // On each click, the popup is built only when fewer than two fingers are touching and
            // Escape is not held. AddTo(this) ties the subscription to this component, so UniRx
            // disposes it when the component's GameObject is destroyed.
            DimensionRewardBtn
                .OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // The popup is created from a prefab held by BattleLobbyObject and parented to
                    // the UI canvas. Its rect transform is then reset with a scale of one so that
                    // it lays out inside the canvas. Finally it is given the current quest model
                    // to list its rewards.
                    GameObject awakeItemPopup = GameObject.Instantiate(Singleton<BattleLobbyObject>.Instance.DimensionRewardPopup);
                    awakeItemPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(awakeItemPopup, Vector3.one);
                    awakeItemPopup.GetComponent<GuildRaidRewardAwakeItemListController>().Init(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel());
                })
                .AddTo(this);

            // Name and stamina come straight from the quest model, and stamina is printed as a
            // plain integer.
            QuestNameText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().name;
            StaminaText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().stamina.ToString();
            // The wave count is the size of the wave table entry for the room's difficulty id,
            // which is read from the room hash. For example, a difficulty whose entry holds three
            // waves shows "3".
            WaveText.text = CacheManager.DimensionWaveMasterData[lobbyStr.GetRoomDifficultID(hash).ToString()].Count.ToString();
            RequiredLvText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_lv.ToString();

            // The background id selects a location entry, and only that entry's name is displayed.
            LocationNameText.text = CacheManager.BgLocationMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bg_id.ToString()].name;

            // The quest's time limit is turned into display text by GetDigitalTime.
            LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().time_limit);

            // The required level is written a second time here, into the text inside
            // RequiredLevelObj, which was enabled above.
            RequiredLevelText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_lv.ToString();

            // A required_light of zero or below is shown as a dash. For example, 0 or -5 shows
            // "-", while 120 shows "120".
            int value = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_light;
            if (value <= 0)
            {
                SynthesisValueText.text = "-";
            }
            else
            {
                SynthesisValueText.text = value.ToString();
            }
            // GetBuff takes required_light, the quest model and 0. Element 0 of its result is read
            // as the added damage rate and element 1 as the reduced one. Each goes through
            // ToRoundDownF with a precision argument of 1 before display.
            float[] damageRateArray = ComprehensiveExtensions.GetBuff(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_light, Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel(), 0);

            float addBuff = ComprehensiveExtensions.ToRoundDownF(damageRateArray[0], 1);
            float minusBuff = ComprehensiveExtensions.ToRoundDownF(damageRateArray[1], 1);

            // 攻撃と防御をそれぞれ区別して表示
            if (addBuff > 0)
            {
                // ToString prints a minus sign only for negatives, so positives get an explicit
                // "+". For example, 12.5 shows "+12.5%", -3 shows "-3%", and exactly 0 shows "-%".
                SynthesisAddDmgText.text = "+" + addBuff.ToString() + "%";
            }
            else if (addBuff < 0)
            {
                SynthesisAddDmgText.text = addBuff.ToString() + "%";
            }
            else
            {
                SynthesisAddDmgText.text = "-%";
            }
            // The second rate follows the same three-way rule, so a zero rate also shows "-%"
            // rather than "0%".
            if (minusBuff > 0)
            {
                SynthesisMinusDmgText.text = "+" + minusBuff.ToString() + "%";
            }
            else if (minusBuff < 0)
            {
                SynthesisMinusDmgText.text = minusBuff.ToString() + "%";
            }
            else
            {
                SynthesisMinusDmgText.text = "-%";
            }

            // The continue limit has two special values. A limit of 0 shows the "not allowed"
            // label and -1 shows the "unlimited" label. Any other value is printed as its number,
            // so 3 shows "3".
            switch (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().continue_limit)
            {
                case 0:
                    ContinueLimitValueText.text = "不可";
                    break;
                case -1:
                    ContinueLimitValueText.text = "無制限";
                    break;
                default:
                    ContinueLimitValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().continue_limit.ToString();
                    break;
            }

            // For a guild raid, the auto play indicator is always set to its not-possible state,
            // whatever the quest data says.
            PossibleAutoObj.SetActive(false);
            ImPossibleAutoObj.SetActive(true);

            // ボス情報
            if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id != 0)
            {
                // When the quest names both bosses, the two-boss layout is used. boss01 fills the
                // _1 slots and boss02 fills the _2 slots. Otherwise the single-boss layout shows
                // only boss01.
                if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id != 0)
                {
                    TargetBossObj[0].SetActive(false);
                    TargetBossObj[1].SetActive(true);

                    //ボス①（①と②がいる場合はボス②として扱う）
                    Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].base_id).ToString()].name;
                    // The name comes from a two-step lookup: the boss id gives a monster entry,
                    // whose base_id gives a base entry. The icon path is "/Image/icon/Monster/mm"
                    // plus the converted base id plus "_tex". Because the sprite loads in a
                    // coroutine, it may fill in on a later frame, after this method has returned.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].base_id).ToString()].id) + "_tex", Target02BossIcon_1));
                    // The first element icon is set even when use_element1 is 0. The second slot
                    // is switched on only when both elements are positive. For example, elements 2
                    // and 0 leave only the first slot filled.
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element1) > 0 && (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element2) > 0)
                    {
                        Target02BossElementIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element2);
                    }
                    // Each debuff and weakness slot is switched on only when its id is positive.
                    // This method never switches these slots off, so a slot with id 0 keeps
                    // whatever active state it already had.
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff1) > 0)
                    {
                        Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff2) > 0)
                    {
                        Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff2);
                    }
                    // Weakness elements follow the same positive-id rule: weak_element1 fills slot
                    // 0 and weak_element2 fills slot 1.
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element1) > 0)
                    {
                        Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element2) > 0)
                    {
                        Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element2);
                    }
                    // The debuffs the boss is weak to use LoadDebuffIcon instead of
                    // SetElementIcon, but otherwise follow the same slot rule.
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff1) > 0)
                    {
                        Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff2) > 0)
                    {
                        Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff2);
                    }

                    //ボス②
                    Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].base_id).ToString()].name;
                    // The second boss repeats the first boss's chain of lookups, name, icon path
                    // and slot rules, writing into the _2 fields.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].base_id).ToString()].id) + "_tex", Target02BossIcon_2));
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_element1) > 0 && (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_element2) > 0)
                    {
                        Target02BossElementIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_element2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_debuff1) > 0)
                    {
                        Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_debuff2) > 0)
                    {
                        Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].use_debuff2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_element1) > 0)
                    {
                        Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_element1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_element2) > 0)
                    {
                        Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_element2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_debuff1) > 0)
                    {
                        Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_debuff2) > 0)
                    {
                        Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss02_id.ToString()].weak_debuff2);
                    }
                }
                else
                {
                    // With only boss01 set, the single-boss card is shown and the two-boss card is
                    // hidden.
                    TargetBossObj[0].SetActive(true);
                    TargetBossObj[1].SetActive(false);

                    //ボス①
                    Target01BossNameText.text = CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].base_id).ToString()].name;
                    // The single card is filled the same way as the two-boss slots, using the
                    // Target01 fields and boss01's master entry.
                    StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[(CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].base_id).ToString()].id) + "_tex", Target01BossIcon));
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element1);
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element1) > 0 && (CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element2) > 0)
                    {
                        Target01BossElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_element2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff1) > 0)
                    {
                        Target01BossDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff2) > 0)
                    {
                        Target01BossDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].use_debuff2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element1) > 0)
                    {
                        Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element2) > 0)
                    {
                        Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_element2);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff1) > 0)
                    {
                        Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff1);
                    }
                    if ((CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff2) > 0)
                    {
                        Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                        GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().boss01_id.ToString()].weak_debuff2);
                    }
                }
            }
            else
            {
                // A boss01_id of 0 means no target boss. boss02_id is not checked in this case,
                // and the single card shows the empty-target text instead.
                TargetBossObj[0].SetActive(true);
                TargetBossObj[1].SetActive(false);
                EmptyTargetTextObj.SetActive(true);
            }

            // クエスト達成状況
            int missioncount = 0;
            // The stored list holds one entry per mission, and a value of 1 marks that mission as
            // cleared. Each cleared index switches on the check mark at the same position. A null
            // list leaves missioncount at 0, which keeps the chest closed below.
            List<int> data = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id);    // MEMO: userMissionDataの代替
            if (data != null)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i] == 1)
                    {
                        // クリアしたクエスト
                        MissionCheck[i].SetActive(true);
                        missioncount++;
                    }
                }
            }
            // The achievement object is hidden whatever the mission progress is.
            MissionAchievementObj.SetActive(false);

            if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().mission_treasure_value != 0)
            {
                // A nonzero treasure value is shown with an "x" prefix, so 5 shows "x5". A value
                // of 0 leaves the text empty.
                MissionItemValueText.text = "x" + Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().mission_treasure_value.ToString();
            }
            else
            {
                MissionItemValueText.text = string.Empty;
            }

            // ミッションの項目の数と、報酬宝箱IDの有無を調べる
            int count = 0;
            int MaxData = 0;
            MissionRewardIcon.gameObject.SetActive(false);
            // count and MaxData both grow by one per mission entry, so they end up equal. Mission
            // summaries fill MissionNameText in the order the dictionary enumerates them.
            if (CacheManager.DimensionMissionMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id.ToString()))
            {
                foreach (KeyValuePair<string, DimensionMissionDataModel> dic in CacheManager.DimensionMissionMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id.ToString()])
                {
                    MissionNameText[count].text = dic.Value.summery;
                    count++;
                    MaxData++;
                }
            }
            else
            {
                // ミッション情報がないマスターデータの時
                MissionInObj.SetActive(false);
                // With no mission entries, MaxData stays 0, so no treasure chest is created below.
                EmptyMissionObj.SetActive(true);
            }

            GameObject treasure = null;
            // A chest is created only when the quest has at least one mission and a nonzero
            // treasure id. It is placed under MissionItem with its rect transform reset.
            if (MaxData != 0)
            {
                if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().mission_treasure_id != 0)
                {
                    treasure = GameObject.Instantiate(Singleton<BattleLobbyObject>.Instance.MissionReward);
                    treasure.transform.SetParent(MissionItem.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(treasure, Vector3.one);
                }
            }

            if (treasure != null)
            {
                // The chest opens once the cleared count reaches the number of missions. For
                // example, 3 missions with data [1,1,1] set OpenFlag to true, while [1,0,1] gives
                // 2, which is below 3, so it is false.
                if (missioncount >= count)
                {
                    treasure.GetComponent<Animator>().SetBool("OpenFlag", true);
                }
                else
                {
                    treasure.GetComponent<Animator>().SetBool("OpenFlag", false);
                }
            }

            // ギミック

            if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bonus_element_id1 != -1)
            {
                // 増加属性１
                ElementBonusIcon[0].gameObject.SetActive(true);
                // Only -1 hides a bonus element slot. Any other value, including 0, shows the slot
                // and is passed to SetElementIcon.
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bonus_element_id1);
            }
            else
            {
                ElementBonusIcon[0].gameObject.SetActive(false);
            }
            if (Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bonus_element_id2 != -1)
            {
                // 増加属性２
                ElementBonusIcon[1].gameObject.SetActive(true);
                // The second bonus element uses the same -1 test, and it is checked independently
                // of the first.
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().bonus_element_id2);
            }
            else
            {
                ElementBonusIcon[1].gameObject.SetActive(false);
            }

            // Controllers are collected in creation order, which matches the GimmickObj slot
            // order. If the quest has no gimmick entry, an empty list is still passed to the break
            // check.
            List<GimmickIconController> gimmickController = new List<GimmickIconController>();
            if (CacheManager.DimensionGimmickMasterData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id.ToString()))
            {
                int index = 0;
                foreach (KeyValuePair<string, DimensionGimmickDataModel> dic in CacheManager.DimensionGimmickMasterData[Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id.ToString()])
                {
                    // One icon is created per gimmick entry and placed in GimmickObj[index], in
                    // the order the dictionary enumerates them. Its level and id are assigned
                    // before Init is called.
                    GameObject gimmickIconObject = GameObject.Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
                    gimmickIconObject.transform.SetParent(GimmickObj[index].transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIconObject, Vector3.one);
                    GimmickIconController g = gimmickIconObject.GetComponent<GimmickIconController>();
                    g.GimmickLv  = dic.Value.gimmick_lv;
                    g.GimmickId  = dic.Value.gimmick_id;
                    g.Init();
                    gimmickController.Add(g);
                    index++;
                }
            }

            // The check status is set to DETAIL before CheckGimmickBreak runs. The quest type and
            // event type come from the current Photon room's custom properties rather than from
            // the hash parameter, and 0 is passed as the last argument.
            PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.DETAIL;
            PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(gimmickController, lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties), lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties), 0);
        }
    }
}
