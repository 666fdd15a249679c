/*
 * Fills in one row of a multiplayer event quest list and decides what a tap on that row does. Init
 * picks a setup path by event type: Raid rows show the remaining boss HP, and every other type
 * shows gimmick icons and mission check marks. Both paths read the quest's master data from
 * CacheManager, keyed by the event id and quest id as strings. Both load the boss icon, fill three
 * recommended-drop slots and mark rare drops. They then register a press handler with
 * MypageMultiButtonManager. On press, the handler checks the event time windows and then stamina
 * through StaminaEmpty, and opens either an event-end popup, a quest detail panel or a low-stamina
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;
using System.Collections.Generic;

public class MypageEventListObjectController : MonoBehaviour
{
	public Button thisBtn;
	public Text nameText;
	public Text staminaText;
	public Text waveText;
	public Text RequiredLvText;
	/// <summary>
	/// Slot 0 is filled for every row. Slot 1 is activated only by SetDefaultEvent, and only when
	/// the quest has a second boss.
	/// </summary>
	public RawImage[] bossIcon;
	/// <summary>
	/// Three drop slots, filled in index order 0, 1, 2. Each one needs a Button component, because
	/// each is either given a click handler or has its Button disabled.
	/// </summary>
	public RawImage[] dropIcon;
	/// <summary>
	/// SetDefaultEvent indexes this by mission position, so the user's mission list for a quest
	/// must not be longer than this array.
	/// </summary>
	public GameObject[] missionCheckObj = new GameObject[3];
	public GameObject NewQuestObj;
	public GameObject ClearQuestObj;
	public GameObject CompleteMissionObj;
	public GameObject Cover;
	public Text CoverText;
	public int Priority;
	public GameObject EventIcon;
	public GameObject RaidIcon;
	public GameObject MissionObj;
	public GameObject RaidObj;
	/// <summary>
	/// Shows only the part of the boss HP inside the current 100000-point gauge, as a value from 0
	/// to 1.
	/// </summary>
	public Slider HpValue;
	/// <summary>
	/// Shows how many full 100000-point gauges remain behind the one on the slider.
	/// </summary>
	public Text GCCount;
	/// <summary>
	/// Set active per drop slot when CheckRareDrop reports a rare drop. Nothing in this class ever
	/// turns it off again.
	/// </summary>
	public GameObject[]	DropRareIcon = new GameObject[3];
	public Text MRText;
	public GameObject GimmickIconPre;
	/// <summary>
	/// Parent slots for gimmick icons, used in the order the quest's gimmick entries are
	/// enumerated. There must be at least as many slots as gimmick entries.
	/// </summary>
	public GameObject[] GimmickObj;
	/// <summary>
	/// Shows "-" for raid rows, and for other rows whose required light level is below 1.
	/// </summary>
	public Text LightLvText;

	/// <summary>
	/// Call once per row. Each call adds click subscriptions to the drop icons and registers the
	/// row button again. Raid goes to SetRaidEvent, and every other type, SmallRaid included, goes
	/// to SetDefaultEvent.
	/// </summary>
	public void Init( int questID, int eventID, MypageMultiSelectQuestController controller, GameDataManager.EventType eventType)
	{
		switch (eventType)
		{
			case GameDataManager.EventType.Raid:
				SetRaidEvent(questID,eventID,controller,eventType);
				break;
			default:
				SetDefaultEvent(questID,eventID,controller,eventType);
				break;
		}
	}

	/// <summary>
	/// Raid setup. It shows the raid icon and the raid HP panel and hides the mission panel. It
	/// also fills the labels and drops from RaidQuestMasterData.
	/// </summary>
	private void SetRaidEvent( int questID, int eventID, MypageMultiSelectQuestController controller, GameDataManager.EventType eventType )
	{
		EventIcon.SetActive(false);
		RaidIcon.SetActive(true);
		RaidObj.SetActive(true);
		MissionObj.SetActive(false);

		// Every lookup in this method indexes RaidQuestMasterData by event id and then quest id,
		// so both entries must exist.
		nameText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].name;
		staminaText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
		// Raid rows always show a single wave and have no light-level requirement.
		waveText.text = "1";
		MRText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();
		LightLvText.text = "-";

		// Formats the rank requirement from min and max, where 0 means no limit. Both 0 gives "0".
		// Min 0 and max 50 gives "50". Min 10 and max 0 gives "10". Min 10 and max 30 gives
		// "10～30".
		string lvStr = string.Empty;
		if(CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
		{
			lvStr = "0";
		}
		else if(CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0)
		{
			lvStr = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
		}
		else if(CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
		{
			lvStr = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString();
		}
		else
		{
			lvStr = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
		}

		RequiredLvText.text = lvStr;

		// The icon path goes through three tables in turn: raidboss_id to MonsterMasterData, then
		// base_id to MonsterBaseMasterData. The id from the last table is formatted with
		// Complete(4).
		bossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);

		//Drop情報表示処理
		int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		// GetRecommendDropItemID returns a pair. Index 0 is the drop type, compared below against
		// RecommendQuestDropType, and index 1 is the item id, which is passed to the rune and
		// accessory popups.
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray1[0], dropArray1[1], false);

		// Only Rune, Accessory and Item drops get a click handler. For any other type the Button
		// is disabled, so tapping that icon does nothing.
		if(dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			// The Where filter drops clicks made with two or more touches or while Escape is held.
			// AddTo(this) ends the subscription when this component is destroyed. The lambda
			// captures dropArray1, so the click uses the values read here.
			dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray1[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						// The item popup is opened without the item id, unlike the rune and
						// accessory popups.
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[0].GetComponent<Button>().enabled = false;
		}

		// Slot 1 repeats the slot 0 handling with the second recommended drop.
		int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray2[0], dropArray2[1], false);

		if(dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray2[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[1].GetComponent<Button>().enabled = false;
		}


		// Slot 2 repeats the same handling with the third recommended drop.
		int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray3[0], dropArray3[1], false);
		if(dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray3[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[2].GetComponent<Button>().enabled = false;
		}

		// Each of the three slots is checked on its own, so any combination of rare marks can
		// appear.
		if(QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[0].SetActive(true);
		}
		if(QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[1].SetActive(true);
		}
		if(QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[2].SetActive(true);
		}

		// Stays 0 unless the event is present in raidEventData and its raid_instance has "parts".
		// In that case it is the hp of part "1" minus its damage.
		long raidBossHp = 0;

		if(Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(eventID) && Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance.KeyExists("parts"))
		{
			raidBossHp = Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["hp"].ToInt64() - Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["damage"].ToInt64();
		}

		// Splits the remaining HP into 100000-point gauges. For example, 250000 gives gcCount 2
		// and a remainder of 50000, so the slider shows 0.5.
		long gcCount = raidBossHp / 100000;
		raidBossHp = raidBossHp % 100000;

		// An exact multiple shows a full gauge instead of an empty one. For example, 200000 gives
		// 2 and 0, which becomes 1 and 100000, so the slider is full. With 0 HP left, the count
		// and the slider both stay 0.
		if(raidBossHp == 0 && gcCount != 0)
		{
			raidBossHp = 100000;
			gcCount--;
		}

		HpValue.value = raidBossHp / 100000.0f;
		// The "#,0" format adds thousands separators, so 1234 is shown as "1,234".
		GCCount.text = string.Format ("{0:#,0}",gcCount);

		// On press, the checks run in order. A failed CheckRaidEventTime opens the general
		// event-end popup. A failed CheckEventTime opens the raid-specific end popup. Stamina is
		// checked only after both time checks pass.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, thisBtn, () =>
		{
			if(!EventTimeManager.CheckRaidEventTime(eventID, eventType))
			{
				Singleton<MypageMultiDataManager>.Instance.MakeEventEndPopup(()=>
				{
					// This runs from the event-end popup's callback. It disables the back button,
					// clears its button list, calls CheckEndApplication, and then destroys the
					// whole list controller, not just this row.
					Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();

					// 遷移に成功したらリストを消す
					GameObject.Destroy(controller.gameObject);
				});
			}
			else if(!EventTimeManager.CheckEventTime(eventID, eventType))
			{
				Singleton<MypageMultiDataManager>.Instance.MakeRaidEventEndPopup(()=>
				{
					Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
					Singleton<BackButtonManager>.Instance.ButtonListClear();
					Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();

					// 遷移に成功したらリストを消す
					GameObject.Destroy(controller.gameObject);
				});
			}
			else if(!StaminaEmpty( questID, eventID, GameDataManager.EventType.Raid ))
			{
				// Creates the quest detail panel under the page's UI root canvas and resets its
				// local position, scale and sizeDelta. It is then initialised with this event,
				// this quest and the flag true.
				GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
				RectTransform rect = questDetail.GetComponent<RectTransform>();
				rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
				rect.localPosition = Vector3.zero;
				rect.localScale = Vector3.one;
				rect.sizeDelta = Vector2.zero;
				MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
				mypageQuestDetail.Init(eventID,
					questID,
					true,
					eventType);
			}
			else
			{
				// When stamina is short, the popup gets the same detail-opening action plus the
				// quest's stamina cost from RaidQuestMasterData.
				Singleton<MypageMultiDataManager>.Instance.MakePoorStaminaPopup(()=>
					{
						GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
						RectTransform rect = questDetail.GetComponent<RectTransform>();
						rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
						rect.localPosition = Vector3.zero;
						rect.localScale = Vector3.one;
						rect.sizeDelta = Vector2.zero;
						MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
						mypageQuestDetail.Init(eventID,
							questID,
							true,
							eventType);
					},CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
			}
			// Runs right after the popup or panel is requested, whichever branch ran. It does not
			// wait for the user to close the popup.
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
	}
		
	/// <summary>
	/// Setup for every non-raid event. SmallRaid shows the raid icon, and other types show the
	/// event icon. Both hide the raid HP panel and show the mission panel. Data comes from
	/// EventMultiQuestMasterData.
	/// </summary>
	private void SetDefaultEvent( int questID, int eventID, MypageMultiSelectQuestController controller, GameDataManager.EventType eventType )
	{
		if(eventType == GameDataManager.EventType.SmallRaid)
		{
			EventIcon.SetActive(false);
			RaidIcon.SetActive(true);
			RaidObj.SetActive(false);
			MissionObj.SetActive(true);
		}
		else
		{
			EventIcon.SetActive(true);
			RaidIcon.SetActive(false);
			RaidObj.SetActive(false);
			MissionObj.SetActive(true);
		}

		nameText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].name;
		staminaText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
		// The wave count is the number of entries that EventQuestWaveMasterData holds for this
		// quest id. It is not keyed by event.
		waveText.text = CacheManager.EventQuestWaveMasterData[questID.ToString()].Count.ToString();
		RequiredLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_lv.ToString();
		MRText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();

		// A required light level below 1 shows "-" instead of the number.
		if(CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light < 1)
		{
			LightLvText.text = "-";
		}
		else
		{
			LightLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light.ToString();
		}

		// Quests with no entry in EventQuestGimmickMasterData get no gimmick icons.
		if(CacheManager.EventQuestGimmickMasterData.ContainsKey(questID.ToString()))
		{
			int count = 0;
			foreach(KeyValuePair<string,EventQuestGimmickDataModel> gimmickData in CacheManager.EventQuestGimmickMasterData[questID.ToString()])
			{
				// Each gimmick entry gets a new icon. The icon is parented to the next GimmickObj
				// slot and has its RectTransform initialised with scale one. It is then given the
				// entry's level and id before its controller's Init runs.
				GameObject gimmickIcon = (GameObject)Instantiate(GimmickIconPre);
				gimmickIcon.transform.SetParent(GimmickObj[count].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gimmickIcon, Vector3.one);

				GimmickIconController gimmickIconController = gimmickIcon.GetComponent<GimmickIconController>();
				gimmickIconController.ActiveGimmickIcon();
				gimmickIconController.GimmickLv = gimmickData.Value.gimmick_lv;
				gimmickIconController.GimmickId = gimmickData.Value.gimmick_id;
				gimmickIconController.Init();
				count++;
			}
		}

		//Drop情報表示処理
		int[] dropArray1 = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray1[0], dropArray1[1], false);

		if(dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray1[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray1[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray1[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[0].GetComponent<Button>().enabled = false;
		}

		int[] dropArray2 = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray2[0], dropArray2[1], false);

		if(dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray2[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray2[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray2[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[1].GetComponent<Button>().enabled = false;
		}


		int[] dropArray3 = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST,eventID,eventType);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray3[0], dropArray3[1], false);

		if(dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Rune ||
			dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Accessory ||
			dropArray3[0] == (int)GameDataManager.RecommendQuestDropType.Item)
		{
			dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
			{
				switch(dropArray3[0])
				{
					case (int)GameDataManager.RecommendQuestDropType.Rune:
						RuneExtension.OpenRunePopup(Singleton<MypageMultiObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Accessory:
						AccessoryExtension.OpenAccePop(Singleton<MypageMultiObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray3[1]);
						break;
					case (int)GameDataManager.RecommendQuestDropType.Item:
						Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<MypageMultiObject>.Instance.EventItemPopup,Singleton<GameUIManager>.Instance.Canvas.transform);
						break;
				}
			}).AddTo(this);
		}
		else
		{
			dropIcon[2].GetComponent<Button>().enabled = false;
		}

		if(QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[0].SetActive(true);
		}
		if(QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[1].SetActive(true);
		}
		if(QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID,eventType))
		{
			DropRareIcon[2].SetActive(true);
		}

		// The first boss icon is always loaded. The second is loaded, and its slot activated, only
		// when boss02_id is non-zero. Otherwise slot 1 keeps whatever active state it already had.
		bossIcon[0].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
		if(CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id != 0)
		{
			bossIcon[1].gameObject.SetActive(true);
			bossIcon[1].GetComponent<UIAssetLoadController>().Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id.Complete(4) + "_tex", false, true);
		}

		// A null list leaves every check mark as it is. A value of 1 at index i activates
		// missionCheckObj[i], and any other value leaves it unchanged.
		List<int> missionList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(questID);

		if(missionList != null)
		{
			for(var i = 0; i < missionList.Count; i++)
			{
				if(missionList[i] == 1)
				{
					missionCheckObj[i].SetActive(true);
				}
			}
		}
		// SmallRaid follows the raid check order, using MakeSmallRaidEventEndPopup for the second
		// time check. Every other type checks only CheckEventTime before checking stamina.
		Singleton<MypageMultiButtonManager>.Instance.SetButton(this, thisBtn, () =>
		{
			switch(eventType)
			{
				case GameDataManager.EventType.SmallRaid:
					if(!EventTimeManager.CheckRaidEventTime(eventID, eventType))
					{
						Singleton<MypageMultiDataManager>.Instance.MakeEventEndPopup(()=>
						{
							Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
							Singleton<BackButtonManager>.Instance.ButtonListClear();
							Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();

							// 遷移に成功したらリストを消す
							GameObject.Destroy(controller.gameObject);
						});
					}
					else if(!EventTimeManager.CheckEventTime(eventID, eventType))
					{
						Singleton<MypageMultiDataManager>.Instance.MakeSmallRaidEventEndPopup(()=>
						{
							Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
							Singleton<BackButtonManager>.Instance.ButtonListClear();
							Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();

							// 遷移に成功したらリストを消す
							GameObject.Destroy(controller.gameObject);
						});
					}
					else if(!StaminaEmpty( questID, eventID, eventType ))
					{
						GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
						RectTransform rect = questDetail.GetComponent<RectTransform>();
						rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
						rect.localPosition = Vector3.zero;
						rect.localScale = Vector3.one;
						rect.sizeDelta = Vector2.zero;
						MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
						mypageQuestDetail.Init(eventID,
							questID,
							true,
							eventType);
					}
					else
					{
						// When stamina is short, the popup gets the detail-opening action and the
						// stamina cost from EventMultiQuestMasterData.
						Singleton<MypageMultiDataManager>.Instance.MakePoorStaminaPopup(()=>
							{
								GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
								RectTransform rect = questDetail.GetComponent<RectTransform>();
								rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
								rect.localPosition = Vector3.zero;
								rect.localScale = Vector3.one;
								rect.sizeDelta = Vector2.zero;
								MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
								mypageQuestDetail.Init(eventID,
									questID,
									true,
									eventType);
							},CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
					}
					break;
				default:
					// Non-raid events have a single time window, so one failed check goes straight
					// to the general event-end popup.
					if(!EventTimeManager.CheckEventTime(eventID, eventType))
					{
						Singleton<MypageMultiDataManager>.Instance.MakeEventEndPopup(()=>
						{
							Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
							Singleton<BackButtonManager>.Instance.ButtonListClear();
							Singleton<MypageMultiDataManager>.Instance.CheckEndApplication();

							// 遷移に成功したらリストを消す
							GameObject.Destroy(controller.gameObject);
						});
					}
					else if(!StaminaEmpty( questID, eventID, eventType ))
					{
						GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
						RectTransform rect = questDetail.GetComponent<RectTransform>();
						rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
						rect.localPosition = Vector3.zero;
						rect.localScale = Vector3.one;
						rect.sizeDelta = Vector2.zero;
						MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
						mypageQuestDetail.Init(eventID,
							questID,
							true,
							eventType);
					}
					else
					{
						Singleton<MypageMultiDataManager>.Instance.MakePoorStaminaPopup(()=>
							{
								GameObject questDetail = (GameObject)Instantiate(Singleton<MypageMultiObject>.Instance.QuestDetail);
								RectTransform rect = questDetail.GetComponent<RectTransform>();
								rect.SetParent(SingletonMonoBehaviour<MypageObject>.Instance.CanvasUIRoot.transform);
								rect.localPosition = Vector3.zero;
								rect.localScale = Vector3.one;
								rect.sizeDelta = Vector2.zero;
								MypageMultiQuestDetailController mypageQuestDetail = questDetail.GetComponent<MypageMultiQuestDetailController>();
								mypageQuestDetail.Init(eventID,
									questID,
									true,
									eventType);
							},CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
					}
					break;
			}
			// Reset after every branch of the switch. As in the raid handler, it runs once the
			// popup or panel has been requested.
			Singleton<MypageMultiButtonManager>.Instance.isDown = false;
		});
	}

	/// <summary>
	/// Returns true when the user's current stamina is below the quest's cost. Equal stamina counts
	/// as enough: a cost of 20 with 20 stamina returns false. Raid quests read the cost from
	/// RaidQuestMasterData and all other types from EventMultiQuestMasterData.
	/// </summary>
	private bool StaminaEmpty(int questID, int eventID, GameDataManager.EventType eventType)
	{
		int stamina = 0;
		switch(eventType)
		{
			case GameDataManager.EventType.Raid:
				stamina = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
				break;
			default:
				stamina = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
				break;
		}

		if(Singleton<UserDataController>.Instance.Stamina < stamina)
		{
			return true;
		}
		return false;
	}
}
