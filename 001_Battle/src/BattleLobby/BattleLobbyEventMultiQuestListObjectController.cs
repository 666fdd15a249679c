/*
 * Builds one row of the battle lobby's event multi-quest list and wires what happens when the row
 * is tapped. Init sends Raid events down the raid path and every other event type down the default
 * path. Each path first checks the Photon room's custom properties and, if the room already holds
 * this quest, marks the row as selected and locks its button. It then switches icons and panels,
 * loads three recommended drop icons with optional detail popups, and fills the texts from
 * CacheManager master tables. Last, it registers a tap handler that checks event time and stamina
 * before opening the quest detail. lobbyStr is created in Awake and must exist before Init runs,
 * because both paths read the room properties through it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

namespace BattleLobby
{
	public class BattleLobbyEventMultiQuestListObjectController : MonoBehaviour
	{
		/// <summary>
		/// Made non-interactable when this row is the room's current quest.
		/// LobbyButtonManager.SetButton attaches the tap handler to it.
		/// </summary>
		public Button thisBtn;                                                      //クエストカテゴリ選択UI
		public Text nameText;                                                       //クエスト名
		public Text staminaText;                                                    //必要スタミナ名
		public Text waveText;
		public Text RecommendedText;                                                //推奨情報
		/// <summary>
		/// Index 0 is loaded on both paths. Index 1 is switched on only in the default path, and
		/// only when the quest has a second boss.
		/// </summary>
		public RawImage[] bossIcon;                                                 //ボスアイコン
		/// <summary>
		/// Needs at least three entries, and each needs a Button component. Index n shows
		/// recommended drop slot n.
		/// </summary>
		public RawImage[] dropIcon;                                                 //ドロップアイコン
		/// <summary>
		/// Index i is switched on when the mission score list has 1 at position i. The score list
		/// is therefore expected to be no longer than this array.
		/// </summary>
		public GameObject[] missionCheckObj = new GameObject[3];                    //ミッションチェック
		public GameObject NewQuestObj;
		public GameObject ClearQuestObj;
		public GameObject CompleteMissionObj;
		/// <summary>
		/// Only ever switched on here, never off. Each marker's visible state before Init comes
		/// from the prefab.
		/// </summary>
		public GameObject[] DropRareIcon = new GameObject[3];
		public GameObject Cover;
		public Text CoverText;
		/// <summary>
		/// Reads quest type, event type, quest ID and difficulty ID from the Photon room's custom
		/// properties.
		/// </summary>
		private LobbyString lobbyStr;
		public int Priority;
		public GameObject EventIcon;
		public GameObject RaidIcon;
		public GameObject MissionObj;
		public GameObject RaidObj;
		/// <summary>
		/// Raid only. Shows the fraction of the current HP gauge that is still filled, from 0 to 1.
		/// </summary>
		public Slider HpValue;
		/// <summary>
		/// Raid only. Shows how many full HP gauges remain behind the one drawn by HpValue.
		/// </summary>
		public Text GCCount;
		public GameObject NowSelectObj;
		public Text MRText;									// MR獲得量テキスト
		public GameObject GimmickIconPre;					// ギミックアイコンのプレハブ
		/// <summary>
		/// The n-th gimmick entry of the quest is parented under GimmickObj[n], so the array needs
		/// one slot per gimmick.
		/// </summary>
		public GameObject[] GimmickObj;						// ギミックアイコンをInstantiateするときの親オブジェクト
		public Text LightLvText;

		enum OrbKind
		{
			Large,
			Middle,
			Small,
		}

		/// <summary>
		/// Runs before Init so that lobbyStr is ready when SetDefaultEvent or SetRaidEvent reads
		/// the room properties.
		/// </summary>
		private void Awake()
		{
			lobbyStr = new LobbyString();
		}

		/// <summary>
		/// 情報を初期化
		/// </summary>
		public void Init(int questID, int eventID, BattleLobbySelectQuestController controller, GameDataManager.EventType eventType)
		{
			// Only Raid takes the raid layout. SmallRaid and every other type use SetDefaultEvent,
			// which tells SmallRaid apart itself.
			switch (eventType)
			{
				case GameDataManager.EventType.Raid:
					SetRaidEvent(questID, eventID, controller, eventType);
					break;
				default:
					SetDefaultEvent(questID, eventID, controller, eventType);
					break;
			}
		}

		/// <summary>
		/// Fills a non-Raid row from EventMultiQuestMasterData and shows the mission panel instead
		/// of the HP gauge.
		/// </summary>
		private void SetDefaultEvent(int questID, int eventID, BattleLobbySelectQuestController controller, GameDataManager.EventType eventType)
		{
			// The room's quest ID property is compared with eventID, and its difficulty ID with
			// questID. All four conditions must hold for the row to count as already chosen.
			if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST
				&& lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.Raid
				&& lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties) == eventID
				&& lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties) == questID)
			{
				NowSelectObj.SetActive(true);
				// Keeps each badge's RGB and sets alpha to 0.4, so the already-chosen row looks
				// dimmed.
				NewQuestObj.GetComponent<Image>().color = new Color(NewQuestObj.GetComponent<Image>().color.r, NewQuestObj.GetComponent<Image>().color.g, NewQuestObj.GetComponent<Image>().color.b, 0.4f);
				ClearQuestObj.GetComponent<Image>().color = new Color(ClearQuestObj.GetComponent<Image>().color.r, ClearQuestObj.GetComponent<Image>().color.g, ClearQuestObj.GetComponent<Image>().color.b, 0.4f);
				CompleteMissionObj.GetComponent<Image>().color = new Color(CompleteMissionObj.GetComponent<Image>().color.r, CompleteMissionObj.GetComponent<Image>().color.g, CompleteMissionObj.GetComponent<Image>().color.b, 0.4f);
				thisBtn.interactable = false;
			}

			// SmallRaid shows the raid icon but keeps the mission panel. Only the full Raid path
			// shows the HP gauge.
			if (eventType == GameDataManager.EventType.SmallRaid)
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

			// The returned array holds the asset type at [0] and the item ID at [1]. Both the icon
			// download and the popups use it in that order.
			int[] dropArray = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray[0], dropArray[1]);

			// Only runes, accessories and event items have a detail popup. Any other asset type
			// gets its button disabled.
			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				// The Where filter drops taps while two or more touches are down or Escape is
				// held. AddTo(this) disposes the subscription when this component is destroyed.
				dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				// Turning off the Button component leaves the icon visible but makes taps do
				// nothing.
				dropIcon[0].GetComponent<Button>().enabled = false;
			}

			// Slot 1 follows the same steps as slot 0.
			dropArray = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray[0], dropArray[1]);

			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[1].GetComponent<Button>().enabled = false;
			}

			// Slot 2 follows the same steps as slot 0.
			dropArray = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray[0], dropArray[1]);

			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[2].GetComponent<Button>().enabled = false;
			}

			// The rare marker is decided per slot on its own, separately from the asset-type check
			// that governs the popup.
			if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[0].SetActive(true);
			}

			if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[1].SetActive(true);
			}

			if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[2].SetActive(true);
			}

            // The quest row is looked up by eventID string and then by questID string. Both keys
            // must be present for any of these texts to be filled.
            MRText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();
			nameText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].name;
			staminaText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
			// The wave count is the number of entries in the quest's wave table, which is keyed by
			// questID alone.
			waveText.text = CacheManager.EventQuestWaveMasterData[questID.ToString()].Count.ToString();
			RecommendedText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_lv.ToString();

			// A required light level below 1, such as 0, is shown as "-" instead of a number.
			if(CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light < 1)
			{
				LightLvText.text = "-";
			}
			else
			{
				LightLvText.text = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].required_light.ToString();
			}

			// Gimmick icons are created only when the quest has gimmick entries. The counter i
			// picks the parent slot for each icon in enumeration order.
			if(CacheManager.EventQuestGimmickMasterData.ContainsKey(questID.ToString()))
			{
				int i = 0;
				foreach(var item in CacheManager.EventQuestGimmickMasterData[questID.ToString()])
				{
					GameObject obj = Instantiate(GimmickIconPre);
					obj.transform.SetParent(GimmickObj[i].transform);
					// Called after SetParent, so it acts on the object once it sits under its new
					// parent.
					Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
					GimmickIconController iconCtrl = obj.GetComponent<GimmickIconController>();
					// GimmickLv and GimmickId are set between ActiveGimmickIcon and Init, so Init
					// runs with both values already assigned.
					iconCtrl.ActiveGimmickIcon();
					iconCtrl.GimmickLv = item.Value.gimmick_lv;
					iconCtrl.GimmickId = item.Value.gimmick_id;
					iconCtrl.Init();
					i++;
				}
			}

			// ボス情報を取得
			UIAssetLoadController myUIAssetLoadController = bossIcon[0].GetComponent<UIAssetLoadController>();
			// The icon path is resolved in a chain: boss01_id gives a MonsterMasterData row, its
			// base_id gives a MonsterBaseMasterData row, and that row's id passes through
			// ConvertID. The result is placed between "/Image/icon/Monster/mm" and "_tex".
			myUIAssetLoadController.Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
			// A boss02_id of 0 means there is no second boss, and bossIcon[1] is left as it was.
			if (CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id != 0)
			{
				bossIcon[1].gameObject.SetActive(true);
				myUIAssetLoadController = bossIcon[1].GetComponent<UIAssetLoadController>();
				myUIAssetLoadController.Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex", false, true);
			}

			// チェック
			List<int> myScoreList = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.GetData(questID);
			// A null result leaves every mission check hidden. An entry equal to 1 marks the
			// mission at that index as cleared.
			if (myScoreList != null)
			{
				for (int i = 0; i < myScoreList.Count; i++)
				{
					if (myScoreList[i] == 1)
					{
						missionCheckObj[i].SetActive(true);
					}
				}
			}

			//ボタンアクション
			Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate
			{
				// The event type is captured when Init runs. SmallRaid checks the raid time first
				// and the event time second; other types check only the event time.
				switch (eventType)
				{
					case GameDataManager.EventType.SmallRaid:
						// If the raid window has closed, the generic event-end popup is shown. Its
						// callback rebuilds the quest list and restores the back button.
						if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
						{
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(delegate
							{
								controller.MakeEventQuestList();
								controller.SetBackButton();
							});
						}
						else
						{
							// Inside the raid window, a closed event window shows the
							// raid-specific end popup, with the same list-rebuilding callback.
							if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
							{
								PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup(delegate
								{
									controller.MakeEventQuestList();
									controller.SetBackButton();
								});
							}
							else
							{
								// With enough stamina the quest detail opens at once. Otherwise
								// the stamina popup is given the required stamina, and its
								// callback opens the same detail.
								if (StaminaEmpty(questID, eventID, eventType) == false)
								{
									// The new detail object is stored in the shared
									// BattleLobbyObject field, replacing whatever reference was
									// held there before.
									Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
									BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
									inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
								}
								else
								{
									PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(delegate
									{
										Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
										BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
										inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
									}, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
								}
							}
						}
						break;
					default:
						// For non-SmallRaid types, only the event time is checked before the
						// stamina check.
						if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
						{
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(delegate
							{
								controller.MakeEventQuestList();
								controller.SetBackButton();
							});
						}
						else
						{
							if (StaminaEmpty(questID, eventID, eventType) == false)
							{
								Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
								BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
								inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
							}
							else
							{
								PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(delegate
								{
									Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
									BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
									inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
								}, CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
							}
						}
						break;
				}
				// Resets isDown after whichever branch ran, including the branches that only
				// opened a popup.
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		}

		/// <summary>
		/// Fills a Raid row from RaidQuestMasterData. It shows the HP gauge instead of the mission
		/// panel and registers the same time-then-stamina tap flow as SmallRaid.
		/// </summary>
		private void SetRaidEvent(int questID, int eventID, BattleLobbySelectQuestController controller, GameDataManager.EventType eventType)
		{
			// Mirrors the default path's check, except that the room's event type must be Raid.
			if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST
				&& lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.Raid
				&& lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties) == eventID
				&& lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties) == questID)
			{
				// Unlike the default path, this path does not dim the badges; it only shows the
				// selection marker and locks the button.
				NowSelectObj.SetActive(true);
				thisBtn.interactable = false;
			}

			EventIcon.SetActive(false);
			RaidIcon.SetActive(true);
			RaidObj.SetActive(true);
			MissionObj.SetActive(false);
			// A raid row always shows "-" for the light requirement.
			LightLvText.text = "-";

			int[] dropArray = QuestRecommendDropController.GetRecommendDropItemID(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[0], dropArray[0], dropArray[1]);

			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				dropIcon[0].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[0].GetComponent<Button>().enabled = false;
			}

			dropArray = QuestRecommendDropController.GetRecommendDropItemID(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[1], dropArray[0], dropArray[1]);

			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				dropIcon[1].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[1].GetComponent<Button>().enabled = false;
			}

			dropArray = QuestRecommendDropController.GetRecommendDropItemID(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(dropIcon[2], dropArray[0], dropArray[1]);

			if (dropArray[0] == (int)ASSET_TYPE.RUNE ||
				dropArray[0] == (int)ASSET_TYPE.ACCESSORY ||
				dropArray[0] == (int)ASSET_TYPE.EVENT_ITEM)
			{
				dropIcon[2].GetComponent<Button>().OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
				{
					switch (dropArray[0])
					{
						case (int)ASSET_TYPE.RUNE:
							RuneExtension.OpenRunePopup(Singleton<BattleLobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.ACCESSORY:
							AccessoryExtension.OpenAccePop(Singleton<BattleLobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, dropArray[1]);
							break;
						case (int)ASSET_TYPE.EVENT_ITEM:
							Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<BattleLobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
							break;
					}
				}).AddTo(this);
			}
			else
			{
				dropIcon[2].GetComponent<Button>().enabled = false;
			}

			if (QuestRecommendDropController.CheckRareDrop(0, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[0].SetActive(true);
			}

			if (QuestRecommendDropController.CheckRareDrop(1, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[1].SetActive(true);
			}

			if (QuestRecommendDropController.CheckRareDrop(2, questID, GameDataManager.QuestType.EVENTMULTIQUEST, eventID, eventType))
			{
				DropRareIcon[2].SetActive(true);
			}

            MRText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].multi_exp.ToString();
            nameText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].name;
			staminaText.text = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina.ToString();
            // A raid quest is always shown as having one wave.
            waveText.text = "1";

			// Both ranks 0 gives "0"; only min 0 gives the max; only max 0 gives the min;
			// otherwise both are shown. For example, min 10 and max 30 give "10～30".
			string RecommendedTextData = string.Empty;
			if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0 && CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
            {
				RecommendedTextData = "0";
            }
            else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank == 0)
            {
				RecommendedTextData = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
            }
            else if (CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank == 0)
            {
				RecommendedTextData = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString();
            }
            else
            {
				RecommendedTextData = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_minrank.ToString() + "～" + CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].required_maxrank.ToString();
            }
            RecommendedText.text = RecommendedTextData;

            //HPゲージ
            long leftHpNum = 0;
            // Remaining HP is part "1"'s hp minus its damage. Without a "parts" key, it stays 0.
            if (Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance.KeyExists("parts"))
                leftHpNum = ZalviNixExtensions.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["hp"]) - ZalviNixExtensions.ToInt64(Singleton<GameDataManager>.Instance.eventData.raidEventData[eventID].raid_instance["parts"]["1"]["damage"]);
            // Splits the remaining HP into full gauges and a remainder. With 1000 HP per gauge,
            // 2500 gives 2 gauges with 500 left over, so the slider is at 0.5.
            long gcCount = leftHpNum / PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
            leftHpNum %= PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
            //両方とも均等に割り切れた場合
            if (leftHpNum == 0 && gcCount != 0)
            {
                // An exact multiple moves one gauge into the slider. For example, 3000 becomes 2
                // gauges with a full slider instead of 3 gauges with an empty one. When the HP is
                // 0, the count stays 0 and the slider stays empty.
                leftHpNum = PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
                gcCount = gcCount - 1;
            }
            HpValue.value = (float)leftHpNum / (float)PhotonSingleton<BattleLobbyManager>.Instance.RaidBossHealthPer1Gauge;
            // Formats the count with group separators from the current culture, for example 12345
            // as "12,345".
            GCCount.text = string.Format("{0:#,0}", gcCount);

			// ボス情報を取得
			StartCoroutine(Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].raidboss_id.ToString()].base_id.ToString()].id) + "_tex", bossIcon[0]));

			//ボタンアクション
			Singleton<LobbyButtonManager>.Instance.SetButton(this, thisBtn, delegate
			{
				// Same order as SmallRaid: raid time first, then event time, then stamina.
				if (EventTimeManager.CheckRaidEventTime(eventID, eventType) == false)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(delegate
					{
						controller.MakeEventQuestList();
						controller.SetBackButton();
					});
				}
				else
				{
					if (EventTimeManager.CheckEventTime(eventID, eventType) == false)
					{
						PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup(delegate
						{
							controller.MakeEventQuestList();
							controller.SetBackButton();
						});
					}
					else
					{
						if (StaminaEmpty(questID, eventID, eventType) == false)
						{
							Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
							BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
							inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
						}
						else
						{
							// The stamina cost shown in the popup comes from RaidQuestMasterData,
							// the same table StaminaEmpty uses for Raid.
							PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(delegate
							{
								Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
								BattleLobbyQuestDetailController inst = Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject.GetComponent<BattleLobbyQuestDetailController>();
								inst.InitDecision(questID, eventID, GameDataManager.QuestType.EVENTMULTIQUEST, eventType, controller);
							}, CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina);
						}
					}
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			});
		}

		// スタミナが足りないか
		private bool StaminaEmpty(int questID, int eventID, GameDataManager.EventType eventType)
		{
			int stamina = 0;

			switch (eventType)
			{
				case GameDataManager.EventType.Raid:
					stamina = CacheManager.RaidQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
					break;
				default:
					stamina = CacheManager.EventMultiQuestMasterData[eventID.ToString()][questID.ToString()].stamina;
					break;
			}

			// Returns true only when current stamina is strictly below the cost. For example,
			// stamina 10 with a cost of 10 returns false, so the quest can be entered.
			if (Singleton<UserDataController>.Instance.Stamina < stamina)
			{
				return true;
			}

			return false;
		}
	}
}
