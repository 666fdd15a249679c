/*
 * Drives one row of an event tower quest list in the lobby, showing that quest's details and
 * reacting to taps on it. Init resets the row through AllInit, picks which quest gets the focus
 * marker, and decides whether this quest is unlocked. SetUnlockUI then fills in the texts and
 * gimmick icons, starts icon loads, and sets the reward state on an Animator. Quest_ID, Event_ID
 * and IsOpen, all set by Init, are read by the row tap, the board tap and the reward tap, so Init
 * must run first. A row tap ends in SoloMultiBattle, which starts a solo host battle; a reward tap
 * runs Receive, which claims the first-clear reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using System.Linq;

namespace BattleTower
{
	/// <summary>
	/// One instance per list row. Init can be called again on the same instance to bind it to a
	/// different quest, which is why Init begins with StopAllCoroutines and AllInit.
	/// </summary>
	public class BattleTowerQuestListObjectController : MonoBehaviour {
		/// <summary>
		/// Endpoint posted by Receive to claim a first-clear reward. SoloMultiBattle declares a
		/// local variable also named url, which hides this constant inside that method.
		/// </summary>
		private const string url = "api/event/firstclear/receive";
		/// <summary>
		/// Host-start endpoints chosen by SoloMultiBattle from the quest type and event type.
		/// ThisClickLisner always passes EVENTMULTIQUEST with TrialTower, so from that path the
		/// inner switch's default branch picks startEventHostUrl.
		/// </summary>
		private const string startMultiHostUrl = "api/quest/multi/host/start";
		private const string startRaidEventHostUrl = "api/quest/event/raid/host/start";
		private const string startEventHostUrl = "api/quest/event/multi/host/start";
		#region Trial
		public LimitingDistanceClick thisClick;
		public LimitingDistanceClick BBSClick;
		public GameObject NewIcon;
		public GameObject ClearIcon;
		public Text QuestNameText;
		public Text WaveText;
		public Text RecommendLvText;
		/// <summary>
		/// Slot 0 shows boss01 and slot 1 shows boss02. Each slot object needs a RawImage and a
		/// UIAssetLoadController, because AllInit and the boss icon coroutines fetch both
		/// components from it.
		/// </summary>
		public GameObject[] TargetIcon = new GameObject[2];
		public RawImage EnableCharacteristicsJob;
		public GameObject NonEnableCharacteristicsJob;
		public Image EnableCharacteristicsElement;
		public GameObject NonEnableCharacteristicsElement;
		/// <summary>
		/// Six opaque colours, one per element, in the order of the comments below; index 0 is the
		/// no-element colour (black).
		/// </summary>
		private Color32[] ElementColors = new Color32[6]
		{
		// 無属性
		new Color32(0, 0, 0, 255),
		// 火属性
		new Color32(255, 120, 120, 255),
		// 水属性
		new Color32(120, 194, 255, 255),
		// 木属性
		new Color32(179, 253, 173, 255),
		// 光属性
		new Color32(255, 224, 124, 255),
		// 闇属性
		new Color32(178, 120, 199, 255),
		};
		public RawImage EnableCharacteristicsState;
		public GameObject NonEnableCharacteristicsState;
		/// <summary>
		/// Needs a UIAssetLoadController for the loading placeholder. Its material is swapped in
		/// SetUnlockUI depending on the reward type.
		/// </summary>
		public RawImage FirstClearRewardIcon;
		public Text GetValueText;
		public GameObject FocusIcon;
		public LimitingDistanceClick RewardReceiveBtn;
		public LimitingDistanceClick RewardDetailClick;
		/// <summary>
		/// True when the quest has no unlock requirement or its unlock quest has status 1 or
		/// higher. ThisClickLisner, BBSClickLisner and RewardReceiveBtnLisner do nothing while it
		/// is false.
		/// </summary>
		public bool IsOpen;
		public int Quest_ID;
		public int Event_ID;
		/// <summary>
		/// Set to true for the duration of Receive and back to false when Receive finishes; AllInit
		/// also clears it.
		/// </summary>
		private bool IsProduction;
		public GameObject BlackPanel;
		public GameObject ItemGetIcon;
		/// <summary>
		/// Reads the int parameter TowerRewordFlag (values 1, 2 or 3) and the bool OpenFlag, which
		/// are set by SetUnlockUI and Receive.
		/// </summary>
		public Animator RewardAnimator;

		public GameObject GimmickIconPre;
		/// <summary>
		/// Holder slots for gimmick icons: SetUnlockUI places the nth gimmick entry under
		/// GimmickObj[n]. A quest must have no more gimmick entries than there are slots.
		/// </summary>
		public GameObject[] GimmickObj;

		public Text LightLvText;

		/// <summary>
		/// Returns the row to a neutral state so nothing from the previously bound quest is still
		/// visible. Init calls it before reading any new data.
		/// </summary>
		private void AllInit()
		{
			NewIcon.SetActive(false);
			ClearIcon.SetActive(false);

			BlackPanel.SetActive(false);

			BBSClick.Interactible = true;

			BBSClick.GetComponent<Animator>().SetTrigger("Normal");
			// Turning the animator's object off and back on makes Unity reinitialise the Animator,
			// so the reward animation starts again from its default state instead of keeping the
			// previous quest's state.
			RewardAnimator.gameObject.SetActive(false);
			ItemGetIcon.SetActive(false);
			RewardAnimator.gameObject.SetActive(true);

			IsProduction = false;
			IsOpen = false;
			// Removes loading placeholders that icon coroutines may have left behind. This matters
			// when StopAllCoroutines cut a coroutine off before it reached its own cleanup.
			FirstClearRewardIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
			TargetIcon[0].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
			TargetIcon[1].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
			EnableCharacteristicsJob.GetComponent<UIAssetLoadController> ().DestroyAssetLoadParentObj ();
			EnableCharacteristicsState.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();

			for (int j = 0; j < GimmickObj.Length; j++)
			{
				// GetComponentsInChildren returns a snapshot array, so destroying entries while
				// iterating is fine. The snapshot also includes GimmickObj[j]'s own Transform, so
				// only its name keeps a slot named Gimmick01 to Gimmick04 alive. Everything else,
				// including icons added by SetUnlockUI, is destroyed at the end of the frame.
				Transform[] GimmickObject = GimmickObj[j].transform.GetComponentsInChildren<Transform>();
				foreach (Transform gimmicks in GimmickObject)
				{
					if (gimmicks.name == "Gimmick01" || gimmicks.name == "Gimmick02" || gimmicks.name == "Gimmick03" || gimmicks.name == "Gimmick04")
					{
						continue;
					}
					GameObject.Destroy(gimmicks.gameObject);
				}
			}
		}

		/// <summary>
		/// Binds the row to quest_id of event_id. It computes the focus marker and IsOpen from
		/// master data and the user's progress, fills the UI through SetUnlockUI, and covers the
		/// row with BlackPanel when the quest is locked.
		/// </summary>
		public void Init(int event_id, int quest_id)
		{
			// Stops icon loads or a Receive still running for the previous quest, so they cannot
			// write into the row after it is rebound.
			StopAllCoroutines();

			AllInit();

			Quest_ID = quest_id;
			Event_ID = event_id;

			var tempTowerModelList = new List<EventMultiQuestDataModel>();
			var sortTowerModelList = new List<EventMultiQuestDataModel>();

            // Collects the master model of every tower quest listed for this event. Each id in
            // TowerData must exist in EventMultiQuestMasterData for this event, or the dictionary
            // lookup throws.
            for (int i = 0; i < Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].TowerData.Count; i++)
			{
                    tempTowerModelList.Add(CacheManager.EventMultiQuestMasterData[event_id.ToString()][Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].TowerData[i].ToString()]);
			}

			// sort2 orders the list by id, highest first.
			tempTowerModelList.Sort(sort2); 


			sortTowerModelList.Clear();
			for (int i = 0; i < tempTowerModelList.Count; i++)
			{
				sortTowerModelList.Add(tempTowerModelList[i]);
			}

			int focusQuestId = 0;

			// Walks from the highest id down and takes the first quest that is open, using the
			// same rule as IsOpen below. Example: ids 3, 2, 1, where quest 3 needs quest 2 (status
			// 0) and quest 2 needs quest 1 (status 1). Quest 3 fails and quest 2 passes, so
			// focusQuestId becomes 2. If no quest passes, focusQuestId stays 0.
			for (int i = 0; i < sortTowerModelList.Count; i++)
			{
				if (CacheManager.EventMultiQuestMasterData[sortTowerModelList[i].event_id.ToString()][sortTowerModelList[i].id.ToString()].unlock_quest_id == 0)
				{
					focusQuestId = sortTowerModelList[i].id;
					break;
				}
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[sortTowerModelList[i].event_id.ToString()][sortTowerModelList[i].id.ToString()].unlock_quest_id.ToString()) &&
					Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData[sortTowerModelList[i].event_id.ToString()][sortTowerModelList[i].id.ToString()].unlock_quest_id.ToString()].status >= 1)
				{
					focusQuestId = sortTowerModelList[i].id;
					break;
				}
			}


			// Only the row whose quest matches the computed focus id shows the focus marker.
			if (focusQuestId == Quest_ID)
			{
				FocusIcon.SetActive(true);
			}
			else
			{
				FocusIcon.SetActive(false);
			}


			// A quest is open when unlock_quest_id is 0, or when the user has a record for that
			// unlock quest with status 1 or higher. A missing record leaves IsOpen false, as
			// AllInit set it.
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].unlock_quest_id == 0)
			{
				IsOpen = true;
			}
			else if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].unlock_quest_id.ToString()) &&
				Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].unlock_quest_id.ToString()].status >= 1)
			{
				IsOpen = true;
			}

			// The details are filled in for locked quests too. The locked branch below then hides
			// the NEW and clear icons that SetUnlockUI may have switched on, and overlays
			// BlackPanel.
			SetUnlockUI(event_id, quest_id);

			if (IsOpen)
			{
				BBSClick.Interactible = true;
			}
			else
			{
				NewIcon.SetActive(false);
				ClearIcon.SetActive(false);
				BlackPanel.SetActive(true);
			}
		}

		/// <summary>
		/// Comparison for List.Sort that returns key2.id minus key1.id, which gives descending
		/// order. Example: key1.id 5 and key2.id 8 return 3, so key1 is placed after key2. The
		/// equal case returns 0, the same value the subtraction would give.
		/// </summary>
		int sort2(EventMultiQuestDataModel key1, EventMultiQuestDataModel key2)
		{
			//引数の内容を比較し、key1が大きい(並び順が後である)なら1、key2が大きいなら-1、等しいなら0を返す
			if (key1.id == key2.id)
			{
				return (0);
			}
			else
			{
				return ((key2.id) - (key1.id)); //ソートするパラメータの差を返しています
			}
		}

		/// <summary>
		/// On an open row, hides the tower camera, records the event and quest type in
		/// LobbyManager, and hands MakePreparationQuest a callback that starts the battle.
		/// </summary>
		public void ThisClickLisner()
		{
			if (IsOpen)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

				Singleton<LobbyObject>.Instance.TowerCameraObj.GetComponent<Camera>().enabled = false;

				Singleton<LobbyManager>.Instance.soloMultiQuestId = Event_ID;
				Singleton<LobbyManager>.Instance.soloMultiQuestType = GameDataManager.QuestType.EVENTMULTIQUEST;
				Singleton<LobbyManager>.Instance.soloMultiEventType = GameDataManager.EventType.TrialTower;
				Singleton<LobbyManager>.Instance.LobbyQuestDetail = null;

                Action act = null;
                // Event_ID is passed as both qId and eId, and Quest_ID as dId. In SoloMultiBattle
                // this makes qid the quest id and eid the event id, and the event master lookup
                // there becomes [Event_ID][Quest_ID].
                act = () => { SoloMultiAction(GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.TrialTower, Event_ID, Event_ID, Quest_ID, null, CacheManager.EventMultiQuestMasterData[Event_ID.ToString()][Quest_ID.ToString()], null); };
                Singleton<LobbyManager>.Instance.MakePreparationQuest(Event_ID, Quest_ID, GameDataManager.QuestType.EVENTMULTIQUEST, GameDataManager.EventType.TrialTower, act);
			}
		}

		/// <summary>
		/// Opens the board screen for this quest, but only while the row is open.
		/// </summary>
		public void BBSClickLisner () {
			
			if (IsOpen) {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				Singleton<BBSInstance>.Instance.CreateBBSMain (Event_ID, GameDataManager.QuestType.EVENTMULTIQUEST, Quest_ID, GameDataManager.EventType.TrialTower);
			}
		}

		/// <summary>
		/// Starts the claim in Receive. Whether the button can be pressed at all is controlled by
		/// RewardReceiveBtn.Interactible, which SetUnlockUI sets from the first-clear status.
		/// </summary>
		public void RewardReceiveBtnLisner()
		{
			if (IsOpen)
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				StartCoroutine(Receive(Quest_ID, Event_ID));
			}
		}
		#endregion

		/// <summary>
		/// Fills every detail of the row from the event master data for event_id and quest_id.
		/// Icons that come from asset bundles load in coroutines started by name, and the reward,
		/// NEW, clear and receive states come from the user's data.
		/// </summary>
		private void SetUnlockUI(int event_id, int quest_id)
		{
			QuestNameText.text = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].name;
            // The wave count shown is the number of wave entries stored for this quest.
            WaveText.text = (CacheManager.EventQuestWaveMasterData[quest_id.ToString()].Count).ToString();
			RecommendLvText.text = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].required_lv.ToString();

			// A required_light below 1, including 0, is shown as "-".
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].required_light < 1)
			{
				LightLvText.text = "-";
			}
			else
			{
				LightLvText.text = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].required_light.ToString();
			}

			if (CacheManager.EventQuestGimmickMasterData.ContainsKey(quest_id.ToString()))
			{
				var gimmickCounter = 0;
				foreach (var item in CacheManager.EventQuestGimmickMasterData[quest_id.ToString()])
				{
					// Each icon is parented to the next slot in turn. AllInit destroys these icons
					// on the next Init.
					GameObject trialIconObj = Instantiate( GimmickIconPre ) as GameObject;
					trialIconObj.transform.SetParent( GimmickObj[gimmickCounter].transform );

					Singleton<GameUIManager>.Instance.InitRectTransform( trialIconObj, Vector3.one );
					GimmickIconController gimmickScript = trialIconObj.GetComponent<GimmickIconController>();

					gimmickScript.GimmickLv = item.Value.gimmick_lv;
					gimmickScript.GimmickId = item.Value.gimmick_id;
					gimmickScript.ActiveGimmickIcon();
					gimmickScript.Init();

					gimmickCounter++;
				}
			}

            // ボス1
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].boss01_id != 0)
			{
				TargetIcon[0].SetActive(true);
				// Follows boss01_id through MonsterMasterData to base_id, then to
				// MonsterBaseMasterData, and zero-pads the resulting id to four digits. Example:
				// id 12 gives "/Image/icon/Monster/mm0012_tex". The string form of StartCoroutine
				// passes that path as the coroutine's single argument.
				StartCoroutine("BossIcon01Coroutine", "/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].boss01_id.ToString()].base_id.ToString()].id) + "_tex");
			}
			else
			{
				TargetIcon[0].SetActive(false);
			}

            // ボス2
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].boss02_id != 0)
			{
				TargetIcon[1].SetActive(true);
				StartCoroutine("BossIcon02Coroutine", "/Image/icon/Monster/mm" + string.Format("{0:D4}", CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].boss02_id.ToString()].base_id.ToString()].id) + "_tex");
			}
			else
			{
				TargetIcon[1].SetActive(false);
			}

            // アビリティ
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_job != 0)
			{
				NonEnableCharacteristicsJob.SetActive(false);
				EnableCharacteristicsJob.gameObject.SetActive(true);

				StartCoroutine("JobIconCoroutine", "/Image/icon/job_mini/jo" + CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_job.Complete(4) + "_mini_tex");
			}
			else
			{
				EnableCharacteristicsJob.gameObject.SetActive(false);
				NonEnableCharacteristicsJob.SetActive(true);
			}

            // 属性
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_element != 0)
			{
				NonEnableCharacteristicsElement.SetActive(false);
				EnableCharacteristicsElement.gameObject.SetActive(true);

				// The element icon is set directly through IconLoader rather than through a
				// coroutine of this class, so it has no loading placeholder here.
				GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(EnableCharacteristicsElement, CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_element);
			}
			else
			{
				EnableCharacteristicsElement.gameObject.SetActive(false);
				NonEnableCharacteristicsElement.SetActive(true);
			}

            // 状態異常
			if (CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_debuff != 0)
			{
				NonEnableCharacteristicsState.SetActive(false);
				EnableCharacteristicsState.gameObject.SetActive(true);
				StartCoroutine("DebuffIconCoroutine", "/Image/icon/Status/id" + CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].advantage_debuff.Complete(4) + "_tex");
			}
			else
			{
				EnableCharacteristicsState.gameObject.SetActive(false);
				NonEnableCharacteristicsState.SetActive(true);
			}

            // 限定クリア報酬
			int bonus_type = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].mission_bonus_type;
			int bonus_id = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].mission_bonus_id;
			GetValueText.text = "×" + CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].mission_bonus_value.ToString();

			// Alpha is reset to 1 because RewardIconCoroutine sets it to 0 while loading, and a
			// coroutine stopped by Init would otherwise leave the icon invisible.
			Color color = FirstClearRewardIcon.GetComponent<RawImage>().color;

			color.a = 1;

			FirstClearRewardIcon.GetComponent<RawImage>().color = color;

			switch ((ASSET_TYPE)bonus_type)
			{
				case ASSET_TYPE.UNIT:
					// _MainTex is cleared on the shared UnitIconMaterial before a copy of it is
					// assigned. Later texture writes then go to this icon's own copy, with the
					// shared alpha texture set on the copy again.
					var AlphaTex = Singleton<GameUIManager>.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
					Singleton<GameUIManager>.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
					FirstClearRewardIcon.material = Singleton<GameUIManager>.Instance.UnitIconMaterial;
					FirstClearRewardIcon.material = new Material(FirstClearRewardIcon.material);
					FirstClearRewardIcon.material.SetTexture("_AlphaTex", AlphaTex);
					StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, bonus_type, bonus_id));
					break;
				case ASSET_TYPE.USER_ICON:
				case ASSET_TYPE.GUILD_ICON:
					FirstClearRewardIcon.material = null;
					StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, bonus_type, bonus_id));
					break;
				// These types are drawn by IconLoader.DownLoadRawImage instead of
				// RewardIconCoroutine, so no loading placeholder is created by this class for
				// them.
				case ASSET_TYPE.PURCHASE_ITEM:
				case ASSET_TYPE.EXP_ITEM:
				case ASSET_TYPE.BREAK_LIMIT_ITEM:
				case ASSET_TYPE.JOB_POINT:
				case ASSET_TYPE.RAID_POINT:
				case ASSET_TYPE.DELIVERY_ICON:
				case ASSET_TYPE.CONTRIBUTON_ICON:
				case ASSET_TYPE.AWAKE_ITEM:
					//download
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(FirstClearRewardIcon, bonus_type, bonus_id, false);
					break;
				default:
					StartCoroutine("RewardIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(FirstClearRewardIcon, bonus_type, bonus_id));
					break;
			}

			//  タップ詳細ポップアップ可否
			if (GMSingleton<GameManager>.Instance.IconLoader.IsDetailPop(bonus_type))
			{
				RewardDetailClick.enabled = true;
			}
			else
			{
				RewardDetailClick.enabled = false;
			}

            // NEWアイコン
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest_id.ToString()))
			{
				NewIcon.SetActive(false);
				if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data[quest_id.ToString()].status >= 1)
				{
					ClearIcon.SetActive(true);
				}
				else
				{
					ClearIcon.SetActive(false);
				}
			}
			else
			{
				NewIcon.SetActive(true);
				ClearIcon.SetActive(false);
			}
			// 報酬
			if (Singleton<GameDataManager>.Instance.userEventFirstClearData.Data.ContainsKey(quest_id.ToString()) &&
				Singleton<GameDataManager>.Instance.userEventFirstClearData.Data[quest_id.ToString()].status == 1)
			{
				RewardReceiveBtn.Interactible = true;
				RewardAnimator.SetInteger("TowerRewordFlag", 2);
			}
			else if (Singleton<GameDataManager>.Instance.userEventFirstClearData.Data.ContainsKey(quest_id.ToString()) &&
				Singleton<GameDataManager>.Instance.userEventFirstClearData.Data[quest_id.ToString()].status >= 2)
			{
				RewardReceiveBtn.Interactible = false;
				RewardAnimator.SetInteger("TowerRewordFlag", 3);
			}
			else
			{
				RewardReceiveBtn.Interactible = false;
				RewardAnimator.SetInteger("TowerRewordFlag", 1);
			}
		}

		/// <summary>
		/// Opens a detail popup that depends on the reward type of the bound quest. It does not
		/// check IsOpen, and several reward types open nothing.
		/// </summary>
		public void RewardIconLisner()
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

			var bonus_type = CacheManager.EventMultiQuestMasterData[Event_ID.ToString()][Quest_ID.ToString()].mission_bonus_type;
			var bonus_id = CacheManager.EventMultiQuestMasterData[Event_ID.ToString()][Quest_ID.ToString()].mission_bonus_id;

			switch (bonus_type)
			{
				case (int)ASSET_TYPE.PURCHASE_ITEM: // アイテム
					// The item popup closes either through its OK button or through the back-key
					// handler registered below. Both paths switch the back button off, wait until
					// the close animation sets PopupFlag to false, then switch it back on and
					// destroy the popup.
					var tempItem = GameObject.Instantiate(Singleton<LobbyObject>.Instance.ItemPopup) as GameObject;
					tempItem.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(tempItem, Vector3.one);
					tempItem.GetComponent<IconPopup>().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData[bonus_id].name;
					tempItem.GetComponent<IconPopup>().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[bonus_id].comment;
					tempItem.GetComponent<IconPopup>().iconLoader.Load(string.Format("/Image/icon/Item/ci{0:D4}_tex", bonus_id), false, true);

					tempItem.GetComponent<IconPopup>().positiveBtn.OnClickAsObservable()
						.Subscribe(_ =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							// The OK path removes the back-key handler registered for this popup,
							// so it cannot fire after the popup is gone.
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();

							tempItem.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
							{
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Destroy(tempItem);
							});
						})
						.AddTo(this);

					// Androidバックキー設定
					Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);

						tempItem.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(tempItem);
						});
					}, null);
					break;
				case (int)ASSET_TYPE.RUNE: // ルーン
					RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, bonus_id);
					break;
				case (int)ASSET_TYPE.ACCESSORY: // アクセサリー名
					AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, bonus_id);
					break;
				case (int)ASSET_TYPE.UNIT: // ユニット
					var tempUnit = GameObject.Instantiate(Singleton<LobbyObject>.Instance.UnitDetailPopup) as GameObject;
					// The unit popup is filled through the UnitDetailControllerV2 singleton rather
					// than through a component fetched from tempUnit.
					Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[bonus_id.ToString()]);
					tempUnit.AddComponent<DestroySceneObject>();
					break;
				case (int)ASSET_TYPE.EVENT_ITEM: // イベントアイテム
					Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
					break;
				case (int)ASSET_TYPE.USER_ICON: // アイコン
					var tempIcon = GameObject.Instantiate(Singleton<LobbyObject>.Instance.UserIconPopup) as GameObject;
					tempIcon.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(tempIcon, Vector3.one);
					tempIcon.GetComponent<PlayerIconPopup>().titleText.text = CacheManager.IconsMasterData[bonus_id.ToString()].name;
					tempIcon.GetComponent<PlayerIconPopup>().detailText.text = CacheManager.IconsMasterData[bonus_id.ToString()].comment;
					tempIcon.GetComponent<PlayerIconPopup>().iconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", bonus_id), false, true);

					tempIcon.GetComponent<PlayerIconPopup>().positiveBtn.OnClickAsObservable()
						.Subscribe(_ =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();

							tempIcon.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
							{
								Singleton<BackButtonManager>.Instance.SetEneble(true);
								Destroy(tempIcon);
							});
						})
						.AddTo(this);

					// Androidバックキー設定
					Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);

						tempIcon.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(true);
							Destroy(tempIcon);
						});
					}, SE_NAME.OK_SMALL, null);
					break;
				case (int)ASSET_TYPE.MATERIAL: // マテリアル
					break;
				case (int)ASSET_TYPE.WEAPON: // 武器
					SetWeaponDetail(bonus_id);
					break;
				case (int)ASSET_TYPE.WEAPON_MATERIAL: // 武器素材
					break;
				case (int)ASSET_TYPE.RAID_MEDAL: // レイドメダル
					break;

				case (int)ASSET_TYPE.BREAK_LIMIT_ITEM: // 限界突破素材
					break;
				case (int)ASSET_TYPE.EXP_ITEM: // 経験値アイテム
					break;
				case (int)ASSET_TYPE.JOB_POINT: // ジョブポイント
					break;
				case (int)ASSET_TYPE.QUEST_TICKET: // クエストチケット
					break;
				case (int)ASSET_TYPE.AWAKE_ITEM: // 覚醒素材
					var tempAwakeItem = GameObject.Instantiate(Singleton<LobbyObject>.Instance.AwakeItemPopup) as GameObject;
					tempAwakeItem.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(tempAwakeItem, Vector3.one);
					tempAwakeItem.GetComponent<AwakeItemPopup>().SetData(bonus_id);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Wraps the coroutine in a plain method so it can be called from the Action built in
		/// ThisClickLisner.
		/// </summary>
		private void SoloMultiAction(
			GameDataManager.QuestType quest_Type,
			GameDataManager.EventType event_Type,
			int qId,
			int eId,
			int dId,
			MultiQuestDataModel multi_model,
			EventMultiQuestDataModel event_model,
			RaidQuestDataModel raid_model
			)
		{
			StartCoroutine(SoloMultiBattle(quest_Type, event_Type, qId, eId, dId, multi_model, event_model, raid_model));
		}

		/// <summary>
		/// Sends the current party to a host-start endpoint as a solo run (solo=1). On success it
		/// records the quest in GameDataManager and changes to the battle scene.
		/// </summary>
		private IEnumerator SoloMultiBattle(
			GameDataManager.QuestType quest_Type,
			GameDataManager.EventType event_Type,
			int qId,
			int eId,
			int dId,
			MultiQuestDataModel multi_model,
			EventMultiQuestDataModel event_model,
			RaidQuestDataModel raid_model
			)
		{
			// Four party slots; index i matches slot i+1 in the party data (unit01_id to
			// unit04_id).
			long[] player = new long[4];
			int[] unitID = new int[4];
			long[] unitUniqueID = new long[4];

			// leaderIndex is 1-based, so a leader index of 2 writes the user id into player[1].
			// The other three entries stay 0.
			player[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1] = Singleton<UserDataController>.Instance.Id;

			/*フレイム編成ユニットの未配置値0と配置の差別化*/
			if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id == 0)
				unitID[0] = 0;
			else
				unitID[0] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id].unit_id;

			unitUniqueID[0] = (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit01_id);

			if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id == 0)
				unitID[1] = 0;
			else
				unitID[1] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id].unit_id;

			unitUniqueID[1] = (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit02_id);

			if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id == 0)
				unitID[2] = 0;
			else
				unitID[2] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id].unit_id;

			unitUniqueID[2] = (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit03_id);

			if (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id == 0)
				unitID[3] = 0;
			else
				unitID[3] = (int)Singleton<GameDataManager>.Instance.userUnitData.Data[Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id].unit_id;

			unitUniqueID[3] = (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).unit04_id);

			Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			string url = string.Empty;

			// MULTIQUEST sends only qid. Event quests send qid from dId and eid from eId, to the
			// raid endpoint for Raid and to the event endpoint otherwise. Any other quest type
			// leaves url empty and adds no qid.
			switch (quest_Type)
			{
				case GameDataManager.QuestType.MULTIQUEST:
					url = startMultiHostUrl;//url準備
					QueryParams.Add("qid", qId.ToString());
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					switch (event_Type)
					{
						case GameDataManager.EventType.Raid:
							url = startRaidEventHostUrl;//url準備
							QueryParams.Add("qid", dId.ToString());
							QueryParams.Add("eid", eId.ToString());
							break;
						default:
							url = startEventHostUrl;//url準備
							QueryParams.Add("qid", dId.ToString());
							QueryParams.Add("eid", eId.ToString());
							break;
					}
					break;
			}
			// Every slot is sent with the current user id, including empty slots, which send
			// member id 0.
			QueryParams.Add("members[0][id]", unitUniqueID[0].ToString());
			QueryParams.Add("members[0][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
			QueryParams.Add("members[1][id]", unitUniqueID[1].ToString());
			QueryParams.Add("members[1][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
			QueryParams.Add("members[2][id]", unitUniqueID[2].ToString());
			QueryParams.Add("members[2][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
			QueryParams.Add("members[3][id]", unitUniqueID[3].ToString());
			QueryParams.Add("members[3][user_id]", Singleton<UserDataController>.Instance.Id.ToString());
			// pidx is the 0-based leader slot, the same index used for player above.
			QueryParams.Add("pidx", (Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex - 1).ToString());
			QueryParams.Add("effect1", Singleton<QuestAssistItemController>.Instance.AutoBattleItemId.ToString());
			QueryParams.Add("effect2", Singleton<QuestAssistItemController>.Instance.DropItemItemId.ToString());
			QueryParams.Add("effect3", Singleton<QuestAssistItemController>.Instance.SoulDropItemId.ToString());
			QueryParams.Add("solo", "1");
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(
				url, QueryParams, true,
				(NetworkManager.NetworkResponse res) =>
				{
					// Only the success path is handled here; it closes the loading window opened
					// above.
					if (res.Error == null) // エラーなし
					{
						int bgQid = qId;
						int bgDid = dId;

						int NowQuestType = (int)quest_Type;
						string NowBattleName = string.Empty;
						// Defaults that are kept only if neither branch below assigns a value.
						int NowLimit = 10;
						int NowBackground = 1;
						int NowAutoDisable = 0;

						GameDataManager.EventType eventTemp = event_Type;

						if (NowQuestType == (int)GameDataManager.QuestType.MULTIQUEST)
						{
							NowBattleName = multi_model.name;
							NowLimit = multi_model.timelimit;
							NowBackground = multi_model.bg_id;
							// An auto_disable of 1 becomes 0 and any other value becomes 1; the
							// result is passed as the auto setting to SetQuestData.
							NowAutoDisable = CacheManager.MultiQuestMasterData[dId.ToString()][qId.ToString()].auto_disable == 1 ? 0 : 1;
						}
						else
						{
							switch (event_Type)
							{
								case GameDataManager.EventType.Raid:
									NowBattleName = raid_model.name;
									NowLimit = Singleton<BattleConnectData>.Instance.TimeLimit;
									NowBackground = raid_model.bg_id;
									NowAutoDisable = CacheManager.RaidQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1 ? 0 : 1;
									break;
								default:
									// For tower quests, qId and eId are both the event id and dId
									// is the quest id. That gives bgQid = event id, bgDid = quest
									// id, and a master lookup of [event][quest].
									bgQid = eId;
									NowBattleName = event_model.name;
									NowLimit = event_model.time_limit;
									NowBackground = event_model.bg_id;
									NowAutoDisable = CacheManager.EventMultiQuestMasterData[qId.ToString()][dId.ToString()].auto_disable == 1 ? 0 : 1;
									break;
							}
						}

						// Slots holding a unit get the user's id and empty slots get 0.
						long[] urlPlayerId = new long[4];
						for (int i = 0; i < urlPlayerId.Length; i++)
						{
							if (unitID[i] != 0)
							{
								urlPlayerId[i] = Singleton<GameDataManager>.Instance.userData.Id;
							}
							else
							{
								urlPlayerId[i] = 0;
							}
						}

						//UserEffectCheck 1~3
						int[] userEffect = new int[3];
						// Effects 1 to 3 are flagged 1 when the user has effect data stored under
						// that number, and 0 otherwise.
						for (int i = 0; i < 3; i++)
						{
							if (Singleton<GameDataManager>.Instance.userEffectData.GetData((i + 1).ToString()) != null)
							{
                                userEffect[i] = 1;
							}
							else
							{
								userEffect[i] = 0;
							}
						}

						// Arguments are positional, and the trailing comments name each one, so
						// their order must match SetQuestData.
						Singleton<GameDataManager>.Instance.SetQuestData(0,		// エレメントID
							bgQid,												// クエストID
							bgDid,												// ダンジョンID
							NowQuestType,										// クエストタイプ
							NowBackground,										// 背景画像
							NowBattleName,										// バトル名
							player,												// プレイヤーID
							unitID,												// ユニットID
							unitUniqueID,										// ユニット固有ID
							0,													// 競争戦ならスタミナ1、他は行動回数
							Singleton<BattleConnectData>.Instance.roomId,		// ルームID
							Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId).leaderIndex,	// リーダーマスターID
							urlPlayerId,										// userID
							NowLimit,											// 一ウェーブ毎の時間制限
							eventTemp,											// イベントタイプ
							userEffect,											// ユーザエフェクト
                            string.Empty,                                       // ギミックメッセージ
							0,													// ギルドスカウト 0:通常 1:ギルド
							Singleton<BattleConnectData>.Instance.Shard_Index,	// シャード
							null,												// 自動受注
							NowAutoDisable,										// 自動CTC
							0,													// 自動リミットブレイク
							1,													// 獲得数上昇
							0,													// ドロップ上昇
							1,													// エール効果
							0,													// リトライ
							0													// マスリーフチャンス
							);

						// The loading window is closed and the leader voice played before the solo
						// battle manager starts and the scene changes to Battle.
						Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
						playBattleTransitionVoice();
						Singleton<Battle.ReturnSoloBattleManager>.Instance.StartBattle(true);
						Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Battle);
					}
				},
				false));
		}

		/// <summary>
		/// An empty path means there is nothing to load. Otherwise the image is cleared and hidden
		/// with alpha 0 behind a placeholder while the bundle downloads. The texture is set only if
		/// the download has no error and the asset is a Texture2D. Alpha is then restored and the
		/// placeholder removed, whether or not the load worked.
		/// </summary>
		private IEnumerator RewardIconCoroutine(string path)
		{
			if (path == string.Empty)
				yield break;

			FirstClearRewardIcon.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, FirstClearRewardIcon.transform);
			FirstClearRewardIcon.texture = null;
			Color col = FirstClearRewardIcon.color;
			col.a = 0;
			FirstClearRewardIcon.color = col;
			// The using block disposes the response after the texture has been taken from it.
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
			{
				// Wait for completion
				while (!response.IsDone)
					yield return null;
				if (response.Error == null)
				{
					RawImage tex = FirstClearRewardIcon;
					if (tex != null)
					{
						tex.texture = response.AssetBundle as Texture2D;
					}
				}
			}
			col.a = 1;
			FirstClearRewardIcon.color = col;
			FirstClearRewardIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
		}

		/// <summary>
		/// Same load sequence as RewardIconCoroutine, applied to the RawImage on TargetIcon[0].
		/// </summary>
		private IEnumerator BossIcon01Coroutine(string path)
		{
			if (path == string.Empty)
				yield break;
			TargetIcon[0].GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, TargetIcon[0].transform);
			TargetIcon[0].GetComponent<RawImage>().texture = null;
			Color col = TargetIcon[0].GetComponent<RawImage>().color;
			col.a = 0;
			TargetIcon[0].GetComponent<RawImage>().color = col;
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
			{
				// Wait for completion
				while (!response.IsDone)
					yield return null;
				if (response.Error == null)
				{
					RawImage tex = TargetIcon[0].GetComponent<RawImage>();
					if (tex != null)
					{
						tex.texture = response.AssetBundle as Texture2D;
					}
				}
			}
			col.a = 1;
			TargetIcon[0].GetComponent<RawImage>().color = col;
			TargetIcon[0].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
		}

		/// <summary>
		/// Same load sequence as RewardIconCoroutine, applied to the RawImage on TargetIcon[1].
		/// </summary>
		private IEnumerator BossIcon02Coroutine(string path)
		{
			if (path == string.Empty)
				yield break;
			TargetIcon[1].GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, TargetIcon[1].transform);
			TargetIcon[1].GetComponent<RawImage>().texture = null;
			Color col = TargetIcon[1].GetComponent<RawImage>().color;
			col.a = 0;
			TargetIcon[1].GetComponent<RawImage>().color = col;
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
			{
				// Wait for completion
				while (!response.IsDone)
					yield return null;
				if (response.Error == null)
				{
					RawImage tex = TargetIcon[1].GetComponent<RawImage>();
					if (tex != null)
					{
						tex.texture = response.AssetBundle as Texture2D;
					}
				}
			}
			col.a = 1;
			TargetIcon[1].GetComponent<RawImage>().color = col;

			TargetIcon[1].GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
		}

		/// <summary>
		/// Same load sequence as RewardIconCoroutine, applied to the job icon.
		/// </summary>
		private IEnumerator JobIconCoroutine(string path)
		{
			if (path == string.Empty)
				yield break;

			//  クラスアイコンのローダーを縮小
			EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsJob.transform);
			EnableCharacteristicsJob.texture = null;
			Color col = EnableCharacteristicsJob.color;
			col.a = 0;
			EnableCharacteristicsJob.color = col;
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
			{
				// Wait for completion
				while (!response.IsDone)
					yield return null;
				if (response.Error == null)
				{
					RawImage tex = EnableCharacteristicsJob;
					if (tex != null)
					{
						tex.texture = response.AssetBundle as Texture2D;
					}
				}
			}
			col.a = 1;
			EnableCharacteristicsJob.color = col;
			EnableCharacteristicsJob.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
		}

		/// <summary>
		/// Same load sequence as RewardIconCoroutine, applied to the status-effect icon.
		/// </summary>
		private IEnumerator DebuffIconCoroutine(string path)
		{
			if (path == string.Empty)
				yield break;

			EnableCharacteristicsState.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, EnableCharacteristicsState.transform);
			EnableCharacteristicsState.texture = null;
			Color col = EnableCharacteristicsState.color;
			col.a = 0;
			EnableCharacteristicsState.color = col;

			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
			{
				// Wait for completion
				while (!response.IsDone)
					yield return null;
				if (response.Error == null)
				{
					RawImage tex = EnableCharacteristicsState;
					if (tex != null)
					{
						tex.texture = response.AssetBundle as Texture2D;
					}
				}
			}
			col.a = 1;
			EnableCharacteristicsState.color = col;
			EnableCharacteristicsState.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj ();
		}

		#region バトル開始時ボイス
		/// <summary>
		/// Plays the transition voice of the party leader. The party is read from UnitMainV2Data's
		/// CloneData at CurrentPartyNum, and the leader's user unit is resolved to its master unit
		/// id.
		/// </summary>
		private void playBattleTransitionVoice()
		{
			var party = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];
			var leaderId = party.GetleaderId(party.leaderIndex);
			int unitId = Singleton<GameDataManager>.Instance.userUnitData.Data[leaderId].unitDM.id;

			Singleton<CriSoundInstaller>.Instance.PlayBattleTransitionVoice(unitId);
		}
		#endregion

		#region 武器詳細表示
		/// <summary>
		/// Shows a weapon detail popup under the canvas content layer, built from master data alone
		/// with no user weapon behind it.
		/// </summary>
		private void SetWeaponDetail(int id)
		{
			var weaponDetailInfo = GameObject.Instantiate(Singleton<LobbyObject>.Instance.WeaponDetail) as GameObject;
			weaponDetailInfo.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(weaponDetailInfo, Vector3.one);

			WeaponDetailPopupController weaponDetailInfoController = weaponDetailInfo.GetComponent<WeaponDetailPopupController>();
			weaponDetailInfoController.InitNoUserWeapon(CacheManager.WeaponMasterData[id.ToString()]);
		}
		#endregion

		/// <summary>
		/// Claims the first-clear reward for quest_id. While the request runs, list scrolling, the
		/// header, the footer and the back button state are locked; they are restored after either
		/// result.
		/// </summary>
		private IEnumerator Receive(int quest_id, int event_id)
		{
			// The row's grandparent is expected to hold the ScrollRect of the list.
			transform.parent.parent.GetComponent<ScrollRect>().enabled = false;
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add("qid", quest_id.ToString());

			SingletonMonoBehaviour<FooderController>.Instance.SetButtonEnable(false);
			SingletonMonoBehaviour<HeaderController>.Instance.SetButtonEnable(false);

			// SetCloneDate here and SetPrevData after the request bracket the claim, so
			// back-button handling returns to its earlier state.
			Singleton<BackButtonManager>.Instance.SetCloneDate();
			IsProduction = true;

			using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, QueryParams, true, true))
			{
				while (!nr.IsDone)
				{
					// Yielding 0 waits one frame, the same as yielding null.
					yield return 0;
				}
				if (nr.Error == null)
				{
					var bonus_type = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].mission_bonus_type;
					var bonus_id = CacheManager.EventMultiQuestMasterData[event_id.ToString()][quest_id.ToString()].mission_bonus_id;
					// The reward icon is reloaded through IconLoader without waiting for it. The
					// flags 3 and OpenFlag then play the opened state, and the two-second wait
					// gives that animation time before the controls are unlocked.
					StartCoroutine(GMSingleton<GameManager>.Instance.IconLoader.WaitDownLoadRawImage(FirstClearRewardIcon, bonus_type, bonus_id));

					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
					RewardReceiveBtn.Interactible = false;
					Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MapItemGet);

					RewardAnimator.SetInteger("TowerRewordFlag", 3);
					RewardAnimator.SetBool("OpenFlag", true);

					yield return new WaitForSeconds(2f);
				}
				else
				{
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				}

				SingletonMonoBehaviour<FooderController>.Instance.SetButtonEnable(true);
				SingletonMonoBehaviour<HeaderController>.Instance.SetButtonEnable(true);
				Singleton<BackButtonManager>.Instance.SetPrevData();
				// Scrolling is switched back on only when the event has more than three tower
				// quests; with three or fewer, it stays disabled.
				if (Singleton<GameDataManager>.Instance.eventData.collectEventData[event_id].TowerData.Count > 3)
				{
					transform.parent.parent.GetComponent<ScrollRect>().enabled = true;
				}
				IsProduction = false;
			}

		}

		/// <summary>
		/// Applies the NEW part of SetUnlockUI alone: NEW is shown only when the user has no record
		/// for quest_id. The clear icon is left untouched.
		/// </summary>
		public void SetNewIcon(int quest_id)
		{
			if (Singleton<GameDataManager>.Instance.userEventMultiQuestData.Data.ContainsKey(quest_id.ToString()))
			{
				NewIcon.SetActive(false);
			}
			else
			{
				NewIcon.SetActive(true);
			}
		}

		/// <summary>
		/// Builds a simple OK popup from the Popup01Medium resource on the main canvas. Both the OK
		/// button and the back key wait for the close animation before destroying it.
		/// </summary>
		private void MakePopup(string title, string message)
		{
			var obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			var rectTransform = obj.GetComponent<RectTransform>();
			rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localScale = Vector3.one;
			// A zero sizeDelta together with unit scale makes the popup match its parent's size
			// only if its anchors stretch across the parent.
			rectTransform.sizeDelta = Vector2.zero;
			var com = obj.GetComponent<PopupObjects>();
			com.titleText.text = title.ToString();
			com.detailText.text = message.ToString();
			var posBtn = com.positiveBtn;
			posBtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";

			if (posBtn != null)
			{
				// First() handles only the first click, so repeated taps during the close
				// animation start no second close. The OK path also removes the back-key handler
				// registered below.
				posBtn.OnClickAsObservable().First().Subscribe((_) =>
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();

					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(obj);
						obj = null;
					});
				});
			}

			Singleton<BackButtonManager>.Instance.SetEvent(com, () =>
			{
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
					obj = null;
				});
			}, SE_NAME.OK_SMALL, null);
		}
	}
}
