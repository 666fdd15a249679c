/*
 * Fills a quest detail panel for one quest from cached master tables and the player's progress,
 * and wires the drop icons and the reward button to open popups. Init picks a layout by quest type
 * and, for event multi quests, by event type: regular multi quests, guild raids, raids, small
 * raids and all remaining event types each read their own master tables. Most layouts first ask
 * CheckReleaseQuest whether the player may enter and, when not, fill the requirement panel; guild
 * raids read the same requirement string directly. Init adds gimmick icons and click subscriptions
 * on each call and leaves alone whatever its branch does not set, so the panel's starting state
 * comes from its prefab.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Init reads CacheManager tables and the GameDataManager, UserDataController, GameUIManager and
/// GameManager singletons, so those must be loaded before a panel is initialised; the serialized
/// fields below are dereferenced without null checks.
/// </summary>
public class QuestInvateQuestDetail : MonoBehaviour {

	/// <summary>
	/// Layout roots: each Init branch turns on one of Multi, Event or Raid and turns the other two
	/// off, while GuildRaid is set only in the guild raid branch, so it must start hidden for the
	/// other layouts.
	/// </summary>
	public GameObject Multi;
	public GameObject Event;
	public GameObject Raid;
	public GameObject GuildRaid;

	/// <summary>
	/// NeedMRText holds a required level for multi and event quests but a rank or rank range for
	/// raids; the guild raid branch never writes GetMRExpText or NeedMRText, and it hides NeedMRObj
	/// instead.
	/// </summary>
	public Text QuestNameText;
	public Text NeedMRText;
	public Text GetMRExpText;
	public Text WaveText;
	public Text StaminaText;
	public Text QuestTimeText;

	public GameObject MissionObj;
	/// <summary>
	/// Slot i is switched on when the mission list for this quest holds 1 at index i; the list
	/// comes from the mission data matching the layout, keyed by qId, or by nId for guild raids.
	/// </summary>
	public GameObject[] MissionObjs = new GameObject[3];

	/// <summary>
	/// One parent per gimmick entry, filled in enumeration order, so a quest with three gimmicks
	/// uses slots 0, 1 and 2.
	/// </summary>
	public GameObject[] GimmickObj;
	/// <summary>
	/// Shows continue_limit as a count; it is hidden when the limit is 0 or -1, where
	/// TimeImpossibleObj or TimeLimitLessObj is shown in its place.
	/// </summary>
	public Text LimitContinueText;

	public GameObject GimmickIconPre;

	/// <summary>
	/// Three recommended drop slots; the array index is the slot number passed to
	/// GetRecommendDropItemID and CheckRareDrop, and the Button on each image either opens a popup
	/// or is disabled.
	/// </summary>
	public RawImage[] DropItems = new RawImage[3];
	public GameObject[] DropRareIcons = new GameObject[3];

	public GameObject RaidObj;
	public Slider RaidHpValue;
	public Text RaidGCCount;
	/// <summary>
	/// Health held by one gauge bar: the raid boss's remaining health is split into full bars,
	/// counted in RaidGCCount, and a remainder shown on RaidHpValue; with 250000 health that is 2
	/// bars and a half-filled slider.
	/// </summary>
	private long RaidBossHealthPer1Gauge = 100000;

	/// <summary>
	/// The requirement panel is shown only for a locked quest, or for a guild raid with a non-empty
	/// requirement; QuestLimitMRText gets the rank or level condition and QuestLimitNameText the
	/// prerequisite quest, or empty text.
	/// </summary>
	public GameObject QuestLimit;
	public Text QuestLimitMRText;
	public Text QuestLimitNameText;
	public RawImage Target01Icon;
	public Text Target01NameText;
	/// <summary>
	/// Element 0 is the single-boss layout and element 1 the two-boss layout; they are switched
	/// only when boss02_id is nonzero, so element 0 on and element 1 off must be the prefab's
	/// defaults.
	/// </summary>
	public GameObject[] TargetObjs = new GameObject[2];
	public RawImage[] Target02Icons = new RawImage[2];
	public Text[] Target02NameTexts = new Text[2];

	public GameObject TimeLimitLessObj;
	public GameObject TimeImpossibleObj;

	/// <summary>
	/// Popup prefabs handed to the opener helpers when a drop icon is tapped; the rune and
	/// accessory openers also get the item id, the event item opener does not.
	/// </summary>
	public GameObject RunePopup;
	public GameObject AccePopup;
	public GameObject EventItemPopup;

	public GameObject EmptyDropObj;

	public Text LightLvText;

	/// <summary>
	/// In the guild raid layout the drop row under DropItemBase is hidden, and this button
	/// instantiates DimensionRewardPopup instead.
	/// </summary>
	public Button DimensionRewardBtn;
	public GameObject DropItemBase;
	public GameObject DimensionRewardPopup;

	public GameObject MRExpObj;
	public GameObject NeedMRObj;
	/// <summary>
	/// Guild raids hide NeedMRObj and show this level object, whose text comes from required_lv in
	/// DimensionQuestMasterData.
	/// </summary>
	public GameObject DimensionNeedLvObj;
	public Text DimensionNeedLvText;

	/// <summary>
	/// Mission flags from the latest Init; it is replaced by whatever GetData returns, and a null
	/// result leaves all mission slots as they were.
	/// </summary>
	List<int> list = new List<int>();
	/// <summary>
	/// Most master tables are indexed with nId as outer key and qId as inner key, as strings;
	/// DimensionQuestMasterData is indexed qId first. A questType other than MULTIQUEST or
	/// EVENTMULTIQUEST matches no case, and the panel is left untouched.
	/// </summary>
	public void Init(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int nId, int qId) {
		switch (questType) {
		case GameDataManager.QuestType.MULTIQUEST:
			Multi.SetActive(true);
			Event.SetActive(false);
			Raid.SetActive(false);

			// The requirement text depends on unlock_quest: 0 shows only the MR level, -1 shows
			// the level with a blank name, and any other value also names the prerequisite quest.
			if (!CheckReleaseQuest(questType, eventType, nId, qId)) {
				if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == 0) {
					QuestLimit.SetActive(true);
					// Builds the level condition, e.g. required_lv 25 gives "MR25以上".
					QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
				}
				else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == -1) {
					QuestLimit.SetActive(true);
					QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
					QuestLimitNameText.text = string.Empty;
				}
				else {
					QuestLimit.SetActive(true);
					QuestLimitMRText.text = "MR" + CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
					// The prerequisite is looked up in category mrcate_id first and then in
					// mrcate_id - 1, e.g. mrcate_id 3 and unlock_quest 120 try "3"/"120", then
					// "2"/"120", and otherwise leave the name blank.
					if (CacheManager.MultiQuestMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString())) {
						QuestLimitNameText.text = CacheManager.MultiQuestMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()][CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].name.ToString() + "をクリア";
					}
					else if (CacheManager.MultiQuestMasterData.ContainsKey((CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()) && CacheManager.MultiQuestMasterData[(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()].ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString())) {
						QuestLimitNameText.text = CacheManager.MultiQuestMasterData[(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id - 1).ToString()][CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].name.ToString() + "をクリア";
					}
					else {
						QuestLimitNameText.text = string.Empty;
					}
				}
			}

			// These fields come from the same master entry; the wave count is the number of
			// entries MultiQuestWaveMasterData holds under qId.
			QuestNameText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].name;
			NeedMRText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString();
			GetMRExpText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].multi_exp.ToString();
			WaveText.text = CacheManager.MultiQuestWaveMasterData[qId.ToString()].Count.ToString();
			StaminaText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].stamina.ToString();
			// timelimit is formatted by GetDigitalTime before display; QuestTimeText shows that
			// string.
			QuestTimeText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].timelimit.GetDigitalTime().ToString();

			// A required_light below 1, such as 0 or a negative value, is shown as "-" instead of
			// a number.
			if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_light < 1) {
				LightLvText.text = "-";
			} else {
				LightLvText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_light.ToString();
			}

			// Quests without a gimmick entry under qId skip this block, and no icons are created.
			if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(qId.ToString())) {
				int i = 0;

				foreach (KeyValuePair<string, MultiQuestGimmickDataModel> gimmick in CacheManager.MultiQuestGimmickMasterData[qId.ToString()]) {
					// Each gimmick gets its own GimmickIconPre instance under slot i, and
					// InitRectTransform resets it with scale one after reparenting.
					GameObject prefab = Instantiate(GimmickIconPre);
					prefab.transform.SetParent(GimmickObj[i].transform);
					GameUIManager.Instance.InitRectTransform(prefab, Vector3.one);
					GimmickIconController controller = prefab.GetComponent<GimmickIconController>();

					// Level and id are assigned before ActiveGimmickIcon and Init run, so both
					// calls see this gimmick's values.
					controller.GimmickLv = gimmick.Value.gimmick_lv;
					controller.GimmickId = gimmick.Value.gimmick_id;

					controller.ActiveGimmickIcon();
					controller.Init();

					i++;
				}
			}

			// A boss02_id of 0 selects the single-target layout. A name resolves through boss id,
			// MonsterMasterData base_id and MonsterBaseMasterData, and the icon path is built from
			// that base entry's id passed through Complete(4).
			if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id == 0) {
				Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon, true);
			}
			else {
				// Two bosses: the single-target object is hidden and both names and icons go into
				// the two-target arrays, boss01 in slot 0 and boss02 in slot 1.
				TargetObjs[0].SetActive(false);
				TargetObjs[1].SetActive(true);
				Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0], true);

				Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
				Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1], true);
			}

			// Any continue_limit other than 0 or -1 is printed as it is, e.g. 3 shows "3" and
			// keeps the count text visible.
			switch (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit) {
			case 0:
				//Timelimit×
				LimitContinueText.gameObject.SetActive(false);
				TimeImpossibleObj.SetActive(true);
				break;
			case -1:
				//TimeLimitなし
				LimitContinueText.gameObject.SetActive(false);
				TimeLimitLessObj.SetActive(true);
				break;
			default:
				LimitContinueText.text = CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit.ToString();
				break;
			}

			// Mission flags for a multi quest come from userMultiQuestMissionData under qId; an
			// entry other than 1 leaves its slot unchanged.
			list.Clear();
			list = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.GetData(qId);
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					if (list[i] == 1) {
						MissionObjs[i].SetActive(true);
					}
				}
			}

			// The returned array holds an asset type in element 0 and an item id in element 1;
			// both go to DownLoadRawImage for the icon. Only runes, accessories and event items
			// get a tap handler, and any other type has its Button disabled so taps do nothing.
			int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, qId, GameDataManager.QuestType.MULTIQUEST);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], dropArray1[0], dropArray1[1], false);
			if (dropArray1[0] == (int)ASSET_TYPE.RUNE || dropArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropArray1[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				// Taps are ignored while two or more fingers touch or Escape is held; AddTo(this)
				// ties the subscription to this component, so it ends when the panel is destroyed.
				// The lambda captures dropArray1, so a tap uses the values read during Init.
				DropItems[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropArray1[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						// The event item popup is opened without an item id, so all event item
						// drops open the same popup.
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[0].GetComponent<Button>().enabled = false;
			}

			// Slot 1 follows the same rules as slot 0, with its own array captured by its handler.
			int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, qId, GameDataManager.QuestType.MULTIQUEST);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], dropArray2[0], dropArray2[1], false);
			if (dropArray2[0] == (int)ASSET_TYPE.RUNE || dropArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropArray2[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropArray2[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[1].GetComponent<Button>().enabled = false;
			}

			// Slot 2 follows the same rules, completing the three drop slots.
			int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, qId, GameDataManager.QuestType.MULTIQUEST);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], dropArray3[0], dropArray3[1], false);
			if (dropArray3[0] == (int)ASSET_TYPE.RUNE || dropArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropArray3[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropArray3[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[2].GetComponent<Button>().enabled = false;
			}

			// Rare markers are switched on for slots that CheckRareDrop reports and are never
			// switched off here.
			if (QuestRecommendDropController.CheckRareDrop(0, qId, GameDataManager.QuestType.MULTIQUEST)) {
				DropRareIcons[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, qId, GameDataManager.QuestType.MULTIQUEST)) {
				DropRareIcons[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, qId, GameDataManager.QuestType.MULTIQUEST)) {
				DropRareIcons[2].SetActive(true);
			}

			break;
			
		case GameDataManager.QuestType.EVENTMULTIQUEST:

            switch (eventType)
            {
                // Guild raids read DimensionQuestMasterData and their own wave, gimmick and
                // mission tables, and skip CheckReleaseQuest.
                case GameDataManager.EventType.GuildRaid:

                    Multi.SetActive(false);
                    Event.SetActive(false);
                    Raid.SetActive(false);
                    GuildRaid.SetActive(true);

                    // The raid HP gauge does not apply here, and the drop row gives way to the
                    // reward button.
                    RaidObj.SetActive(false);

                    DimensionRewardBtn.gameObject.SetActive(true);

                    DropItemBase.SetActive(false);

                    // A non-empty requirement string is shown as it is, with a blank quest name;
                    // the GuildRaid case of CheckReleaseQuest tests the same string, so both agree
                    // on what locks the quest.
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(qId, nId) != string.Empty)
                    {
                        QuestLimit.SetActive(true);
                        QuestLimitMRText.text = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(qId, nId);
                        QuestLimitNameText.text = string.Empty;
                    }

                    NeedMRObj.SetActive(false);
                    DimensionNeedLvObj.SetActive(true);

                    // The dimension quest entry is indexed by qId, then nId, while the wave,
                    // gimmick and mission lookups below use nId alone.
                    var dModel = CacheManager.DimensionQuestMasterData[qId.ToString()][nId.ToString()];

                    QuestNameText.text = dModel.name;
                    DimensionNeedLvText.text = dModel.required_lv.ToString();

                    // The wave count is the number of entries DimensionWaveMasterData holds under
                    // nId.
                    WaveText.text = CacheManager.DimensionWaveMasterData[nId.ToString()].Count.ToString();
                    StaminaText.text = dModel.stamina.ToString();
                    QuestTimeText.text = dModel.time_limit.GetDigitalTime().ToString();

                    // As with the other layouts, a required_light below 1 is shown as "-".
                    if (dModel.required_light < 1)
                    {
                        LightLvText.text = "-";
                    }
                    else {
                        LightLvText.text = dModel.required_light.ToString();
                    }

                    // Each accepted tap creates a new reward popup under the canvas, resets its
                    // transform and initialises it with dModel, the entry captured when Init ran.
                    DimensionRewardBtn.OnClickAsObservable().
                                Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
                                Subscribe(_ =>
                    {
                        var pop = Instantiate(DimensionRewardPopup);
                        pop.transform.SetParent(GameUIManager.Instance.Canvas.transform);
                        GameUIManager.Instance.InitRectTransform(pop, Vector3.one);
                        pop.GetComponent<GuildRaidRewardAwakeItemListController>().Init(dModel);
                    }).AddTo(this);

                    // Guild raid gimmicks come from DimensionGimmickMasterData under nId and fill
                    // slots in the same order as the other layouts.
                    if (CacheManager.DimensionGimmickMasterData.ContainsKey(nId.ToString()))
                    {
                        int i = 0;

                        foreach (KeyValuePair<string, DimensionGimmickDataModel> gimmick in CacheManager.DimensionGimmickMasterData[nId.ToString()])
                        {
                            GameObject prefab = Instantiate(GimmickIconPre);
                            prefab.transform.SetParent(GimmickObj[i].transform);
                            GameUIManager.Instance.InitRectTransform(prefab, Vector3.one);
                            GimmickIconController controller = prefab.GetComponent<GimmickIconController>();

                            controller.GimmickLv = gimmick.Value.gimmick_lv;
                            controller.GimmickId = gimmick.Value.gimmick_id;

                            controller.ActiveGimmickIcon();
                            controller.Init();

                            i++;
                        }
                    }


                    // Boss names and icons come from boss01_id and boss02_id on dModel, with the
                    // same single or two-target choice.
                    if (dModel.boss02_id == 0)
                    {
                        Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss01_id.ToString()].base_id.ToString()].name;
                        Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon, true);
                    }
                    else {
                        TargetObjs[0].SetActive(false);
                        TargetObjs[1].SetActive(true);
                        Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss01_id.ToString()].base_id.ToString()].name;
                        Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0], true);

                        Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss02_id.ToString()].base_id.ToString()].name;
                        Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[dModel.boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1], true);
                    }

                    // continue_limit on the dimension entry follows the same 0, -1 and count rules
                    // as the other layouts.
                    switch (dModel.continue_limit)
                    {
                        case 0:
                            //Timelimit×
                            LimitContinueText.gameObject.SetActive(false);
                            TimeImpossibleObj.SetActive(true);
                            break;
                        case -1:
                            //TimeLimitなし
                            LimitContinueText.gameObject.SetActive(false);
                            TimeLimitLessObj.SetActive(true);
                            break;
                        default:
                            LimitContinueText.text = dModel.continue_limit.ToString();
                            break;
                    }

                    // Guild raid mission flags are read by nId from userGuildRaidMissionData
                    // rather than by qId.
                    list.Clear();
                    list = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(nId);
                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i] == 1)
                            {
                                MissionObjs[i].SetActive(true);
                            }
                        }
                    }

                    // Guild raids set no drop icons and no rare markers, because the drop row is
                    // hidden above.
                    break;
                case GameDataManager.EventType.Raid:
			
			// Raids show the Raid root, hide the mission row and show the HP gauge; they load no
			// gimmicks and no second boss.
			Multi.SetActive(false);
			Event.SetActive(false);
			Raid.SetActive(true);
			
			MissionObj.SetActive(false);
			RaidObj.SetActive(true);
			
			// A rank bound of 0 means that side is open, e.g. min 10 and max 0 give "MR10以上", min
			// 0 and max 20 give "MR20以下", min 5 and max 15 give "MR5～15", and both 0 give "MR0".
			if (!CheckReleaseQuest(questType, eventType, nId, qId)) {
				QuestLimit.SetActive(true);
				string str = string.Empty;
				if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank == 0) {
					str = "0";
				} else if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank == 0) {
					str = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank.ToString() + "以下";
				} else if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank == 0) {
					str = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank.ToString() + "以上";
				} else {
					str = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank.ToString();
				}
				
				QuestLimitMRText.text = "MR" + str.ToString();
				QuestLimitNameText.text = string.Empty;
			}
			
			QuestNameText.text = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].name;
			// Repeats the rank cases without the suffixes, so min 10 and max 0 show "10" and min 5
			// and max 15 show "5～15".
			string mrStr = string.Empty;
			if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank == 0) {
				mrStr = "0";
			} else if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank == 0) {
				mrStr = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank.ToString();
			} else if (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank == 0) {
				mrStr = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank.ToString();
			} else {
				mrStr = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].required_maxrank.ToString();
			}
			NeedMRText.text = mrStr;
			GetMRExpText.text = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].multi_exp.ToString();
			// Raids show one wave and no light level, without reading a wave or light table.
			WaveText.text = "1";
			StaminaText.text = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].stamina.ToString();
			LightLvText.text = "-";
			
			// The time limit comes from the live raid event entry under the master's event_id;
			// without that entry the panel shows "0:00".
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].event_id)) {
				QuestTimeText.text = Singleton<GameDataManager>.Instance.eventData.raidEventData[CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].event_id].time_limit.GetDigitalTime();
			} else {
				QuestTimeText.text = "0:00";
			}
			
			// The single target is the raid boss, resolved through MonsterMasterData and
			// MonsterBaseMasterData like the other bosses.
			Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].raidboss_id.ToString()].base_id.ToString()].name;
			Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].raidboss_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon, true);
			
			// Raid continue limits follow the same 0, -1 and count rules, read from
			// RaidQuestMasterData.
			switch (CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].continue_limit) {
			case 0:
				//Timelimit×
				LimitContinueText.gameObject.SetActive(false);
				TimeImpossibleObj.SetActive(true);
				break;
			case -1:
				//TimeLimitなし
				LimitContinueText.gameObject.SetActive(false);
				TimeLimitLessObj.SetActive(true);
				break;
			default:
				LimitContinueText.text = CacheManager.RaidQuestMasterData[nId.ToString()][qId.ToString()].continue_limit.ToString();
				break;
			}
			
			// Raid drop lookups also pass nId and eventType, so the drop and rare checks can tell
			// event quests apart.
			int[] dropRaidArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], dropRaidArray1[0], dropRaidArray1[1], false);
			if (dropRaidArray1[0] == (int)ASSET_TYPE.RUNE || dropRaidArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropRaidArray1[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropRaidArray1[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray1[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray1[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[0].GetComponent<Button>().enabled = false;
			}
			
			int[] dropRaidArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], dropRaidArray2[0], dropRaidArray2[1], false);
			if (dropRaidArray2[0] == (int)ASSET_TYPE.RUNE || dropRaidArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropRaidArray2[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropRaidArray2[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray2[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray2[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[1].GetComponent<Button>().enabled = false;
			}
			
			int[] dropRaidArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], dropRaidArray3[0], dropRaidArray3[1], false);
			if (dropRaidArray3[0] == (int)ASSET_TYPE.RUNE || dropRaidArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropRaidArray3[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropRaidArray3[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray3[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropRaidArray3[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[2].GetComponent<Button>().enabled = false;
			}
			
			// Rare markers for raids use the same event-aware arguments as the drop lookups.
			if (QuestRecommendDropController.CheckRareDrop(0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[2].SetActive(true);
			}
			
			// Remaining health is part "1" hp minus damage from the live raid instance. It is 0
			// when the event entry, its instance or the instance's parts are missing. This lookup
			// is keyed by nId, while the time lookup above uses event_id.
			long raidBossHealth = 0;
			if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(nId)) {
				if (Singleton<GameDataManager>.Instance.eventData.raidEventData[nId].raid_instance.KeyExists("parts")) {
					raidBossHealth = Singleton<GameDataManager>.Instance.eventData.raidEventData[nId].raid_instance["parts"]["1"]["hp"].ToInt64() 
						- Singleton<GameDataManager>.Instance.eventData.raidEventData[nId].raid_instance["parts"]["1"]["damage"].ToInt64();
				} else {
					raidBossHealth = 0;
				}
			} else {
				raidBossHealth = 0;
			}
			
			// Integer division gives the number of full bars and the remainder is what is left,
			// e.g. 250000 gives 2 bars and 50000, which sets the slider to 0.5.
			long raidBossHealthGaugeCount = raidBossHealth / RaidBossHealthPer1Gauge;
			raidBossHealth %= RaidBossHealthPer1Gauge;
			
			//ボスのHPが0の時ゲージを1本に
			if (raidBossHealth == 0 && raidBossHealthGaugeCount != 0) {
				// An exact multiple would leave an empty slider beside a bar count, so one bar
				// moves onto the slider: 300000 gives 3 and 0, which becomes 2 and a full slider.
				// At 0 health the count is 0 too, so the slider stays empty.
				raidBossHealth = RaidBossHealthPer1Gauge;
				raidBossHealthGaugeCount--;
			}
			
			RaidHpValue.value = (float)raidBossHealth / (float)RaidBossHealthPer1Gauge;
			// The #,0 pattern groups thousands, so 1234 bars show "1,234", and zero shows "0".
			RaidGCCount.text = string.Format("{0:#,0}", raidBossHealthGaugeCount);
			
			break;
			
		case GameDataManager.EventType.SmallRaid:
			
			// Small raids show the Raid root but read EventMultiQuestMasterData like ordinary
			// events; RaidObj and MissionObj are not changed here, so they keep the prefab's
			// state.
			Multi.SetActive(false);
			Event.SetActive(false);
			Raid.SetActive(true);

			// When locked, unlock_quest_id 0 shows only the level, -1 shows no requirement panel
			// at all, and any other id also names the prerequisite, looked up with event_id as the
			// outer key.
			if (!CheckReleaseQuest(questType, eventType, nId, qId)) {
			if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id == 0) {
				QuestLimit.SetActive(true);
				QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
			} else if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id != -1) {
				QuestLimit.SetActive(true);
				QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
				QuestLimitNameText.text = CacheManager.EventMultiQuestMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].event_id.ToString()][CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id.ToString()].name.ToString() + "をクリア";
			}
			}
			
			QuestNameText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].name;
			NeedMRText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString();
			GetMRExpText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].multi_exp.ToString();
			// Small raid waves and gimmicks come from the event tables under qId.
			WaveText.text = CacheManager.EventQuestWaveMasterData[qId.ToString()].Count.ToString();
			StaminaText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].stamina.ToString();
			QuestTimeText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].time_limit.GetDigitalTime().ToString();
			
			if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_light < 1) {
				LightLvText.text = "-";
			} else {
				LightLvText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_light.ToString();
			}
			
			if (CacheManager.EventQuestGimmickMasterData.ContainsKey(qId.ToString())) {
				int i = 0;
				
				foreach (KeyValuePair<string, EventQuestGimmickDataModel> gimmick in CacheManager.EventQuestGimmickMasterData[qId.ToString()]) {
					GameObject prefab = Instantiate(GimmickIconPre);
					prefab.transform.SetParent(GimmickObj[i].transform);
					GameUIManager.Instance.InitRectTransform(prefab, Vector3.one);
					GimmickIconController controller = prefab.GetComponent<GimmickIconController>();
					
					controller.GimmickLv = gimmick.Value.gimmick_lv;
					controller.GimmickId = gimmick.Value.gimmick_id;
					
					controller.ActiveGimmickIcon();
					controller.Init();
					
					i++;
				}
			}
			
			// Boss display follows the same single or two-target rule, using event master boss
			// ids.
			if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id == 0) {
				Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon, true);
			}
			else {
				TargetObjs[0].SetActive(false);
				TargetObjs[1].SetActive(true);
				Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0], true);
				
				Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
				Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1], true);
			}
			
			// Small raid continue limits are read from EventMultiQuestMasterData with the same 0,
			// -1 and count rules.
			switch (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit) {
			case 0:
				//Timelimit×
				LimitContinueText.gameObject.SetActive(false);
				TimeImpossibleObj.SetActive(true);
				break;
			case -1:
				//TimeLimitなし
				LimitContinueText.gameObject.SetActive(false);
				TimeLimitLessObj.SetActive(true);
				break;
			default:
				LimitContinueText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit.ToString();
				break;
			}
			
			// Mission flags come from userEventMultiQuestMissionData under qId, shared with
			// ordinary event quests.
			list.Clear();
			list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(qId);
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					if (list[i] == 1) {
						MissionObjs[i].SetActive(true);
					}
				}
			}
			
			// Drop slots use the event-aware lookup with nId and eventType, wired the same way as
			// the raid slots.
			int[] dropSmallRaidArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], dropSmallRaidArray1[0], dropSmallRaidArray1[1], false);
			if (dropSmallRaidArray1[0] == (int)ASSET_TYPE.RUNE || dropSmallRaidArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropSmallRaidArray1[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropSmallRaidArray1[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray1[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray1[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[0].GetComponent<Button>().enabled = false;
			}
			
			int[] dropSmallRaidArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], dropSmallRaidArray2[0], dropSmallRaidArray2[1], false);
			if (dropSmallRaidArray2[0] == (int)ASSET_TYPE.RUNE || dropSmallRaidArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropSmallRaidArray2[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropSmallRaidArray2[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray2[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray2[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[1].GetComponent<Button>().enabled = false;
			}
			
			int[] dropSmallRaidArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], dropSmallRaidArray3[0], dropSmallRaidArray3[1], false);
			if (dropSmallRaidArray3[0] == (int)ASSET_TYPE.RUNE || dropSmallRaidArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropSmallRaidArray3[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropSmallRaidArray3[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray3[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropSmallRaidArray3[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[2].GetComponent<Button>().enabled = false;
			}
			
			// Rare markers for small raids use the same arguments as their drop lookups.
			if (QuestRecommendDropController.CheckRareDrop(0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[2].SetActive(true);
			}
			
			break;
		
		case GameDataManager.EventType.Normal:
		case GameDataManager.EventType.CollectionChange:
		case GameDataManager.EventType.CollectionAchievement:
		case GameDataManager.EventType.Challenge:
		default:
			// The listed event types and any event type not matched above share this Event layout,
			// read from EventMultiQuestMasterData.
			Multi.SetActive(false);
			Event.SetActive(true);
			Raid.SetActive(false);

			// Same lock rules as small raids: unlock_quest_id 0 shows the level, -1 shows nothing,
			// and other ids also name the prerequisite found under event_id.
			if (!CheckReleaseQuest(questType, eventType, nId, qId)) {
				if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id == 0) {
					QuestLimit.SetActive(true);
					QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
				} else if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id != -1) {
					QuestLimit.SetActive(true);
					QuestLimitMRText.text = "MR" + CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString() + "以上";
					QuestLimitNameText.text = CacheManager.EventMultiQuestMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].event_id.ToString()][CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id.ToString()].name.ToString() + "をクリア";
				}
			}

			QuestNameText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].name;
			NeedMRText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv.ToString();
			GetMRExpText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].multi_exp.ToString();
			// Waves are counted in EventQuestWaveMasterData under qId, and gimmicks below come
			// from EventQuestGimmickMasterData under qId.
			WaveText.text = CacheManager.EventQuestWaveMasterData[qId.ToString()].Count.ToString();
			StaminaText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].stamina.ToString();
			QuestTimeText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].time_limit.GetDigitalTime().ToString();

			if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_light < 1) {
				LightLvText.text = "-";
			} else {
				LightLvText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_light.ToString();
			}

			if (CacheManager.EventQuestGimmickMasterData.ContainsKey(qId.ToString())) {
				int i = 0;
				
				foreach (KeyValuePair<string, EventQuestGimmickDataModel> gimmick in CacheManager.EventQuestGimmickMasterData[qId.ToString()]) {
					GameObject prefab = Instantiate(GimmickIconPre);
					prefab.transform.SetParent(GimmickObj[i].transform);
					GameUIManager.Instance.InitRectTransform(prefab, Vector3.one);
					GimmickIconController controller = prefab.GetComponent<GimmickIconController>();

					controller.GimmickLv = gimmick.Value.gimmick_lv;
					controller.GimmickId = gimmick.Value.gimmick_id;

					controller.ActiveGimmickIcon();
					controller.Init();

					i++;
				}
			}
			
			// Boss display for event quests, one or two targets depending on boss02_id.
			if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id == 0) {
				Target01NameText.text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target01Icon.GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target01Icon, true);
			}
			else {
				TargetObjs[0].SetActive(false);
				TargetObjs[1].SetActive(true);
				Target02NameTexts[0].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].name;
				Target02Icons[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[0], true);

				Target02NameTexts[1].text = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].name;
				Target02Icons[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", Target02Icons[1], true);
			}
			
			// Event continue limits use the same 0, -1 and count rules as the other layouts.
			switch (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit) {
			case 0:
				//Timelimit× 
				LimitContinueText.gameObject.SetActive(false);
				TimeImpossibleObj.SetActive(true);
				break;
			case -1:
				//TimeLimitなし 
				LimitContinueText.gameObject.SetActive(false);
				TimeLimitLessObj.SetActive(true);
				break;
			default:
				LimitContinueText.text = CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].continue_limit.ToString();
				break;
			}

			// Event mission flags are read by qId; slots for entries other than 1 stay as they
			// were.
			list.Clear();
			list = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(qId);
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					if (list[i] == 1) {
						MissionObjs[i].SetActive(true);
					}
				}
			}

			// Event drop slots use the event-aware arguments; non-popup asset types get their
			// Button disabled.
			int[] dropEventArray1 = QuestRecommendDropController.GetRecommendDropItemID (0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[0], dropEventArray1[0], dropEventArray1 [1], false);
			if (dropEventArray1[0] == (int)ASSET_TYPE.RUNE || dropEventArray1[0] == (int)ASSET_TYPE.ACCESSORY || dropEventArray1[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropEventArray1[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropEventArray1[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropEventArray1[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[0].GetComponent<Button>().enabled = false;
			}

			int[] dropEventArray2 = QuestRecommendDropController.GetRecommendDropItemID (1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[1], dropEventArray2[0], dropEventArray2 [1], false);
			if (dropEventArray2[0] == (int)ASSET_TYPE.RUNE || dropEventArray2[0] == (int)ASSET_TYPE.ACCESSORY || dropEventArray2[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropEventArray2[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropEventArray2[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropEventArray2[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[1].GetComponent<Button>().enabled = false;
			}

			int[] dropEventArray3 = QuestRecommendDropController.GetRecommendDropItemID (2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(DropItems[2], dropEventArray3[0], dropEventArray3 [1], false);
			if (dropEventArray3[0] == (int)ASSET_TYPE.RUNE || dropEventArray3[0] == (int)ASSET_TYPE.ACCESSORY || dropEventArray3[0] == (int)ASSET_TYPE.EVENT_ITEM) {
				DropItems[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					switch (dropEventArray3[0]) {
					case (int)ASSET_TYPE.RUNE:
						RuneExtension.OpenRunePopup(RunePopup, GameUIManager.Instance.Canvas.transform, dropEventArray3[1]);
						break;
					case (int)ASSET_TYPE.ACCESSORY:
						AccessoryExtension.OpenAccePop(AccePopup, GameUIManager.Instance.Canvas.transform, dropEventArray3[1]);
						break;
					case (int)ASSET_TYPE.EVENT_ITEM:
						GameUIManager.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, GameUIManager.Instance.Canvas.transform);
                            break;
					}
				}).AddTo(this);
			} else {
				DropItems[2].GetComponent<Button>().enabled = false;
			}

			// Rare markers for event quests, turned on per slot that CheckRareDrop reports.
			if (QuestRecommendDropController.CheckRareDrop(0, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[0].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(1, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[1].SetActive(true);
			}
			if (QuestRecommendDropController.CheckRareDrop(2, qId, GameDataManager.QuestType.EVENTMULTIQUEST, nId, eventType)) {
				DropRareIcons[2].SetActive(true);
			}

			break;
		}
			// Ends the EVENTMULTIQUEST case after the inner event type switch has filled its
			// layout.
			break;
		}
	}

	/// <summary>
	/// Returns whether the player may enter the quest, from the MultiRankId and Multi_rank_point
	/// values and the player's quest records. Any questType other than EVENTMULTIQUEST is checked
	/// against the multi quest rules.
	/// </summary>
	public bool CheckReleaseQuest(GameDataManager.QuestType questType, GameDataManager.EventType eventType, int nId, int qId) {
		if (questType == GameDataManager.QuestType.EVENTMULTIQUEST) {
			switch (eventType) {
                case GameDataManager.EventType.GuildRaid:
                    // A guild raid is open exactly when its requirement string is empty.
                    if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(qId,nId) != string.Empty)
                    {
                            return false;
                    }
                    return true;
                case GameDataManager.EventType.Raid:

				// Rank bounds are inclusive and 0 leaves a side open, e.g. min 10 and max 0 reject
				// rank 9 but accept 10, and min 5 and max 15 reject rank 16.
				if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_minrank == 0 && CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_maxrank == 0) {
					return true;
				} else if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_minrank == 0) {
					if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) {
						return false;
					} else {
						return true;
					}
				} else if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_maxrank == 0) {
					if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId) {
						return false;
					} else {
						return true;
					}
				} else if (CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_minrank > Singleton<UserDataController>.Instance.MultiRankId || CacheManager.RaidQuestMasterData [nId.ToString ()] [qId.ToString ()].required_maxrank < Singleton<UserDataController>.Instance.MultiRankId) {
					return false;
				} else {
					return true;
				}

			case GameDataManager.EventType.SmallRaid:
			default:
				// The level check runs first, so every later comparison of required_lv in this
				// case already holds.
				if (CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv > Singleton<UserDataController>.Instance.MultiRankId) {
					return false;
				}
				// After the level check passed, this reduces to unlock_quest_id being 0.
				if (CacheManager.EventMultiQuestMasterData [nId.ToString ()] [qId.ToString ()].unlock_quest_id == 0 && CacheManager.EventMultiQuestMasterData [nId.ToString ()] [qId.ToString ()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId) {
					return true;
				}
				// A record for the quest's own id opens it whatever its prerequisite is.
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey (CacheManager.EventMultiQuestMasterData [nId.ToString ()] [qId.ToString ()].id.ToString ())) {
					return true;
				}

				// Otherwise the prerequisite's record must exist with status at least 1; with no
				// record for either quest the result is false.
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey (CacheManager.EventMultiQuestMasterData [nId.ToString ()] [qId.ToString ()].unlock_quest_id.ToString ())) {
					if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest_id.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.EventMultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv) {
						return true;
					} else {
						return false;
					}
				}
				return false;
			}
		} else {
			// If unlock_quest is 0 but the level is too low, control reaches the last else branch,
			// where only a record for the quest's own id can open it, because the prerequisite
			// check there also needs the level.
			if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == 0 && CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv <= Singleton<UserDataController>.Instance.MultiRankId) {
				//解除条件：開放クエストがない&&必要MRを満たす
				return true;
			} else if (CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest == -1) {
				// With unlock_quest -1, a record for the quest's own id opens it.
				if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString())) {
					return true;
				}

				// Also open when the rank equals the category's limit_lv and the rank points equal
				// the point value of that rank, e.g. a limit_lv of 30 whose rank point is 5000
				// needs rank 30 with exactly 5000 points.
				if (Singleton<UserDataController>.Instance.MultiRankId == CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv
					&& Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[CacheManager.MultiRankCateoryMasterData[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].mrcate_id.ToString()].limit_lv.ToString()].point) {
					//解除条件：前のランクの最終クエストを踏破
					return true;
				}

				return false;
			} else {
				// A quest with a specific prerequisite opens with its own record, or with a
				// prerequisite record of status at least 1 plus the required level.
				if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].id.ToString())) {
					return true;
				}
				// A record for the prerequisite that is below status 1, or a level under
				// required_lv, keeps the quest locked.
				if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString())) {
					if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data[CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].unlock_quest.ToString()].status >= 1 && Singleton<UserDataController>.Instance.MultiRankId >= CacheManager.MultiQuestMasterData[nId.ToString()][qId.ToString()].required_lv) {
						return true;
					} else {
						return false;
					}
				}
				return false;
			}
		}
	}
}
