/*
 * Fills the event quest detail screen for one quest and difficulty. Nearly every value comes from
 * the nested CacheManager.EventMultiQuestMasterData table, whose outer key is the quest ID as a
 * string and whose inner key is the difficulty ID as a string. Control runs straight down: quest
 * type and mission icons, element bonuses, gimmick icons, light level, synthesis damage
 * percentages, continue and auto rules, three recommended drops with tap handlers and rare marks,
 * plain text fields, the target boss panel, the wave count, and last the player's mission progress
 * and mission conditions. Boss icons load through coroutines started on this component, and drop
 * taps are UniRx subscriptions bound to it with AddTo, so both keep running after the call returns
 * but end with the component.
 */
using UniRx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// lobbyquestの詳細画面で動作する処理を行うコントローラー
/// </summary>
public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
    /// <summary>
    /// イベントクエストの初期クエスト設定処理
    /// </summary>
    private void SetDefaultEvent(int questID, int difficultyID, GameDataManager.EventType eventType)
    {
        //ミッションアイコンの処理
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(AchievementIcon, CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_type, CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_id, false);

        //クエスト種別アイコンの表示
        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            // Exactly one of the three quest type icons is left on: slot 2 for SmallRaid events,
            // slot 1 for every other event type, and slot 0 is switched off on both paths.
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(false);
            QuestTypeIcon[2].SetActive(true);
        }
        else
        {
            // Any event type other than SmallRaid, including ones added to the enum later, takes
            // this branch and shows slot 1.
            QuestTypeIcon[0].SetActive(false);
            QuestTypeIcon[1].SetActive(true);
            QuestTypeIcon[2].SetActive(false);
        }

        //ミッションの処理
        MissionObj.SetActive(true);
        // The mission panel is shown and the raid panel hidden for every event type, so SmallRaid
        // quests also show missions; raid information only appears through the mini event point
        // block below.
        RaidObj.SetActive(false);

        if (eventType == GameDataManager.EventType.SmallRaid)
        {
            // Only SmallRaid quests turn this point block on; for other types it is left in
            // whatever state it already had, because this method never switches it off.
            GetRaidMiniEventObj.SetActive(true);
            // raid_point is an integer field, so a value of 150 shows as "150" with no unit or
            // sign.
            GetRaidMiniEventPointText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].raid_point.ToString();
        }
        //属性ボーナスの有無
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id1 != -1)
        {
            // -1 is the marker for no bonus element; any other value, including 0, is handed to
            // SetElementIcon for slot 0.
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[0], CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id1);
        }
        else
        {
            // Hiding the image rather than clearing its sprite removes the slot entirely, so a
            // quest with no first bonus element shows no empty frame.
            ElementBonusIcon[0].gameObject.SetActive(false);
        }

        // The second bonus slot is checked on its own, so a quest can show element 2 while element
        // 1 is hidden, for example bonus_element_id1 = -1 and bonus_element_id2 = 3.
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id2 != -1)
        {
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementBonusIcon[1], CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bonus_element_id2);
        }
        else
        {
            ElementBonusIcon[1].gameObject.SetActive(false);
        }

        //ギミックアイコンの表示
        if (CacheManager.EventQuestGimmickMasterData.ContainsKey(difficultyID.ToString()))
        {
            // iconCount is both the number of icons made so far and the index of the GimmickObj
            // slot that receives the next one, so the gimmick entries for one difficulty must not
            // outnumber the GimmickObj slots.
            int iconCount = 0;
            // Gimmicks are keyed by difficulty ID alone, not by quest ID, and are laid out in the
            // dictionary's enumeration order; when the key is missing no icons are made and the
            // slots stay as they are.
            foreach (var gimmick in CacheManager.EventQuestGimmickMasterData[difficultyID.ToString()])
            {
                GameObject iconObj = Instantiate(this.GimmickIconPre);
                // SetParent keeps the world position by default, so the RectTransform is reset on
                // the next line after parenting; doing it in the other order would let the
                // reparenting undo the reset.
                iconObj.transform.SetParent(GimmickObj[iconCount].transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(iconObj, Vector3.one);
                GimmickIconController icon = iconObj.GetComponent<GimmickIconController>();
                // Level and ID are assigned before Init because Init is the step that builds the
                // icon from them; calling Init first would build it from the component's default
                // values.
                icon.GimmickLv = gimmick.Value.gimmick_lv;
                icon.GimmickId = gimmick.Value.gimmick_id;
                icon.Init();
                iconCount++;
            }
        }

        //光レベルの表示
        string LightLvStr;
        // A required light of 0 means no requirement and is shown as a dash instead of the number
        // 0; for example 0 gives "-" and 25 gives "25".
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light == 0)
        {
            LightLvStr = "-";
        }
        else
        {
            LightLvStr = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light.ToString();
        }
        LightLvText.text = LightLvStr;

        //合成ボーナス割合計算
        float[] dmgBuff = ComprehensiveExtensions.GetBuff(CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_light, CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()], 0d);
        // GetBuff takes the required light, the whole quest row and 0d, and returns at least two
        // values: index 0 feeds the added damage text and index 1 the reduced damage text; each is
        // passed through ToRoundDownF with 1 before display.
        float addDmg = ComprehensiveExtensions.ToRoundDownF(dmgBuff[0], 1);
        float minusDmg = ComprehensiveExtensions.ToRoundDownF(dmgBuff[1], 1);
        // The sign picks the format: a positive value gets an explicit plus, so 12.3 shows as
        // "+12.3%".
        if (addDmg > 0)
        {
            SynthesisAddDmgText.text = "+" + addDmg.ToString() + "%";
        }
        else if (addDmg < 0)
        {
            // A negative value needs no extra sign because ToString already writes the minus, so
            // -4.5 shows as "-4.5%".
            SynthesisAddDmgText.text = addDmg.ToString() + "%";
        }
        else
        {
            // Exactly zero, including a value that ToRoundDownF brings to 0, shows the placeholder
            // "-%" instead of "0%".
            SynthesisAddDmgText.text = "-%";
        }

        // Same three-way formatting as the added damage text: 2.5 gives "+2.5%", -2.5 gives
        // "-2.5%", 0 gives "-%".
        if (minusDmg > 0)
        {
            SynthesisMinusDmgText.text = "+" + minusDmg.ToString() + "%";
        }
        else if (minusDmg < 0)
        {
            SynthesisMinusDmgText.text = minusDmg.ToString() + "%";
        }
        else
        {
            SynthesisMinusDmgText.text = "-%";
        }

        //コンティニュー制限回数の取得
        switch (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit)
        {
            // continue_limit uses two reserved values before the plain count: 0 shows the label
            // "不可" (no continues).
            case 0:
                ContinueLimitValueText.text = "不可";
                break;
            // -1 shows "無制限" (unlimited).
            case -1:
                ContinueLimitValueText.text = "無制限";
                break;
            // Any other value is shown as its number, so 3 shows "3"; other negatives such as -2
            // would also fall here and print as written.
            default:
                ContinueLimitValueText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].continue_limit.ToString();
                break;
        }

        //オート可否
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].auto_disable == 1)
        {
            // Only an auto_disable of exactly 1 marks auto play as unavailable; 0 and every other
            // value show the available object, and exactly one of the two objects is active
            // afterwards.
            PossibleAutoObj.SetActive(false);
            ImPossibleAutoObj.SetActive(true);
        }
        else
        {
            PossibleAutoObj.SetActive(true);
            ImPossibleAutoObj.SetActive(false);
        }

        //レアドロップできるアイテム取得1つ目
        int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        // GetRecommendDropItemID returns a pair for the given slot (0, 1 or 2): index 0 is the
        // item type and index 1 the item ID, passed to DownLoadRawImage in the same order as the
        // mission bonus type and ID at the top of the method.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[0], dropArray1[0], dropArray1[1], false);

        //アイテム詳細の追加
        if (dropArray1[0] == 3 || dropArray1[0] == 4 || dropArray1[0] == 9)
        {
            //ドロップアイテムを押した時の処理
            DropItemImage[0].GetComponent<Button>().OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // The lambda reads dropArray1, which is captured by the closure, so a tap uses
                    // the type and ID found when the screen was set up. Type 3 opens the rune
                    // popup for ID dropArray1[1], type 4 the accessory popup for that ID, and type
                    // 9 the event item popup, which receives no ID.
                    switch (dropArray1[0])
                    {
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
        else
        {
            // For types other than 3, 4 or 9 no detail popup exists, so the Button component is
            // disabled: the image still shows but taps do nothing.
            DropItemImage[0].GetComponent<Button>().enabled = false;
        }

        //レアドロップできるアイテム取得2つ目
        int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        // Second recommended drop slot; it repeats the first slot's logic with index 1, its own
        // captured array and DropItemImage[1].
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[1], dropArray2[0], dropArray2[1], false);
        //アイテム詳細の追加
        if (dropArray2[0] == 3 || dropArray2[0] == 4 || dropArray2[0] == 9)
        {
            //ドロップアイテムを押した時の処理
            DropItemImage[1].GetComponent<Button>().OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    switch (dropArray2[0])
                    {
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
        else
        {
            // Disabling only the Button keeps the second drop image visible while making it
            // non-interactive.
            DropItemImage[1].GetComponent<Button>().enabled = false;
        }

        //レアドロップできるアイテム取得3つ目
        int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType);
        // Third recommended drop slot, same logic with index 2 and DropItemImage[2]; the tap
        // filter here also ignores taps made with two or more fingers and taps while Escape is
        // held.
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItemImage[2], dropArray3[0], dropArray3[1], false);
        //アイテム詳細の追加
        if (dropArray3[0] == 3 || dropArray3[0] == 4 || dropArray3[0] == 9)
        {
            //ドロップアイテムを押した時の処理
            DropItemImage[2].GetComponent<Button>().OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    switch (dropArray3[0])
                    {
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
        else
        {
            // Disables the Button component of the third drop image only; the image itself stays
            // visible.
            DropItemImage[2].GetComponent<Button>().enabled = false;
        }

        //レアドロップマーク
        if (QuestRecommendDropController.CheckRareDrop(0, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            // The rare marks are only ever switched on here; when CheckRareDrop returns false the
            // mark keeps whatever state it already had.
            DropRareIcon[0].SetActive(true);
        }
        // Each slot is checked on its own with the same difficulty, quest type, quest and event
        // arguments as GetRecommendDropItemID, so the mark index matches the drop image index.
        if (QuestRecommendDropController.CheckRareDrop(1, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            DropRareIcon[1].SetActive(true);
        }
        if (QuestRecommendDropController.CheckRareDrop(2, difficultyID, GameDataManager.QuestType.EVENTMULTIQUEST, questID, eventType))
        {
            DropRareIcon[2].SetActive(true);
        }
        
        //MR
        MRText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].multi_exp.ToString();

        // These plain fields are copied straight from the quest row with ToString and no
        // formatting, so stamina 20 shows "20".
        questNameText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].name;
        staminaText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].stamina.ToString();
        RequiredLvText.text = CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].required_lv.ToString();
        // The location name is a two-step lookup: the quest row's bg_id, turned into a string, is
        // the key into BgLocationMasterData.
        LocationNameText.text = CacheManager.BgLocationMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].bg_id.ToString()].name;
        // time_limit is turned into display text by GetDigitalTime, which owns the exact format.
        LimitTimeText.text = ZalviNixExtensions.GetDigitalTime(CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].time_limit);

        //ミッション報酬の値
        MissionRewardValueText.text = "×" + (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].mission_bonus_value).ToString();

        //ボス1の設定
        if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id != 0)
        {
            //ボス2の設定
            if (CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id != 0)
            {
                //ターゲットボスの表示
                TargetBossObj[0].SetActive(false);
                // Two target bosses are shown only when both boss01_id and boss02_id are non-zero;
                // a boss02 without a boss01 is never displayed, because boss01_id = 0 goes
                // straight to the empty state.
                TargetBossObj[1].SetActive(true);

                //ボス1の反映
                Target02BossNameText_1.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                // The boss icon path is built from the monster's base entry: boss01_id finds the
                // MonsterMasterData row, its base_id finds the MonsterBaseMasterData row, and that
                // row's id goes through ConvertID between "/Image/icon/Monster/mm" and "_tex". The
                // sprite arrives later through a coroutine on this component.
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_1));
                // The first own-element icon is always set from use_element1, even when it is 0,
                // while every other boss icon below is gated by a check greater than 0.
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1);
                // The second own-element icon is shown only when both elements are set, so a
                // monster with use_element1 = 0 and use_element2 = 4 shows no second icon.
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1 > 0 &&
                    CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2 > 0)
                {
                    Target02BossElementIcon_1[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2);
                }
                // Debuff, weak element and weak debuff slots follow one rule: a value greater than
                // 0 turns the slot on and loads its icon; 0 or a negative value leaves the slot
                // untouched.
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                {
                    Target02BossDebuffIcon_1[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                {
                    Target02BossDebuffIcon_1[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2);
                }
                // Weak elements use SetElementIcon like own elements, and weak debuffs use
                // LoadDebuffIcon like own debuffs, so each icon loader matches the kind of value
                // it receives.
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                {
                    Target02BossWeekElemetIcon_1[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                {
                    Target02BossWeekElemetIcon_1[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                {
                    Target02BossWeekDebuffIcon_1[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                {
                    Target02BossWeekDebuffIcon_1[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_1[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2);
                }

                //ボス2の反映
                Target02BossNameText_2.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].base_id.ToString()].name;
                // The second boss repeats the first boss's steps, looked up from boss02_id and
                // written into the _2 widgets.
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", Target02BossIcon_2));
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element1);
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element1 > 0 &&
                    CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element2 > 0)
                {
                    Target02BossElementIcon_2[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossElementIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_element2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff1 > 0)
                {
                    Target02BossDebuffIcon_2[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff2 > 0)
                {
                    Target02BossDebuffIcon_2[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].use_debuff2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element1 > 0)
                {
                    Target02BossWeekElemetIcon_2[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element2 > 0)
                {
                    Target02BossWeekElemetIcon_2[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target02BossWeekElemetIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_element2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff1 > 0)
                {
                    Target02BossWeekDebuffIcon_2[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff2 > 0)
                {
                    Target02BossWeekDebuffIcon_2[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target02BossWeekDebuffIcon_2[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss02_id.ToString()].weak_debuff2);
                }
            }
            //ボス1のみの場合
            else
            {
                //ターゲットボスの表示
                TargetBossObj[0].SetActive(true);
                // Single boss layout: slot 0 of TargetBossObj is the one-boss panel and slot 1 the
                // two-boss panel, so exactly one is active when boss01_id is non-zero.
                TargetBossObj[1].SetActive(false);

                //ボス1の反映
                Target01BossNameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].name;
                // Same icon path and coroutine load as in the two-boss layout, writing into
                // Target01BossIcon.
                StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", Target01BossIcon));
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1);
                // The same rule applies as in the two-boss layout: the second own element is shown
                // only when both use_element1 and use_element2 are greater than 0.
                if(CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element1 > 0 && 
                    CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2 > 0)
                {
                    Target01BossElementIcon[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossElementIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_element2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1 > 0)
                {
                    Target01BossDebuffIcon[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2 > 0)
                {
                    Target01BossDebuffIcon[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].use_debuff2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1 > 0)
                {
                    Target01BossWeekElementIcon[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2 > 0)
                {
                    Target01BossWeekElementIcon[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(Target01BossWeekElementIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_element2);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1 > 0)
                {
                    Target01BossWeekDebuffIcon[0].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[0], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff1);
                }
                if (CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2 > 0)
                {
                    Target01BossWeekDebuffIcon[1].gameObject.SetActive(true);
                    GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(Target01BossWeekDebuffIcon[1], CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[questID.ToString()][difficultyID.ToString()].boss01_id.ToString()].weak_debuff2);
                }
            }
        }
        //ボス1が存在しない場合
        else
        {
            //ターゲットボスの表示
            TargetBossObj[0].SetActive(false);
            // With boss01_id equal to 0 both boss panels are hidden and the empty target text is
            // shown, whatever boss02_id holds.
            TargetBossObj[1].SetActive(false);
            EmptyTargetTextObj.SetActive(true);
        }

        //総wave数
        waveText.text = CacheManager.EventQuestWaveMasterData[difficultyID.ToString()].Count.ToString();

        //ミッション達成
        int achievementCount = 0;

        // Mission progress is read per difficulty ID from the player's data, not from master data;
        // a null result skips the check marks and the achievement object entirely.
        List<int> missionState = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(difficultyID);
        if (missionState != null)
        {
            // List index i maps straight to MissionCheck[i], so the list must not be longer than
            // MissionCheck.
            for (int i = 0; i < missionState.Count; i++)
            {
                // Only the value 1 counts as cleared; for example [1, 0, 1] lights checks 0 and 2
                // and gives achievementCount = 2.
                if (missionState[i] == 1)
                {
                    MissionCheck[i].SetActive(true);
                    achievementCount += 1;
                }
            }
            // Three or more cleared missions show the achievement object; with [1, 1, 1] the count
            // reaches 3 and it turns on, while two clears leave it as it was.
            if (achievementCount >= 3)
            {
                AchievementObj.SetActive(true);
            }
        }
        //ミッション条件
        int count = 0;
        // Mission condition texts are keyed by difficulty ID; when there is no entry the mission
        // list is swapped for the empty mission object instead.
        if (CacheManager.EventQuestMissionMasterData.ContainsKey(difficultyID.ToString()))
        {
            foreach (var mission in CacheManager.EventQuestMissionMasterData[difficultyID.ToString()])
            {
                // Each mission's summery text goes into the next missionNameText slot in
                // dictionary enumeration order, so the mission entries must not outnumber the text
                // slots.
                this.missionNameText[count].text = mission.Value.summery;
                count++;
            }
        }
        else
        {
            // Hiding the inner mission list and showing the empty mission object keeps the outer
            // MissionObj, turned on earlier, visible with an empty state.
            MissionInObj.SetActive(false);
            EmptyMissionObj.SetActive(true);
        }
    }
}
