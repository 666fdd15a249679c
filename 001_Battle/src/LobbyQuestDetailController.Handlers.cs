/*
 * Handles the buttons of a lobby quest detail screen. These open and commit multiplayer room
 * settings, start solo-multi preparation, create a room once a unit is picked, open popups for
 * drop items and leave for the lobby top. Each nested handler class holds the context its methods
 * need, either the quest id, quest type, event type, difficulty and owning controller, or the drop
 * arrays; its methods are handed to lobby singletons as callbacks. Room creation runs in two
 * stages: CreateRoom validates the room name and event time, writes the quest context to
 * LobbyManager and starts the unit-select coroutine, and the callback it passes later reads the
 * settings UI, saves the rank limit and calls PhotonManager.Connect. The return methods build a
 * new lobby top scene object before destroying the detail screen's game object.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
	private sealed partial class RoomCreateHandlers
	{
		/// <summary>
		/// Controller whose select_unit_id, roomSetting and roomSettingController the methods below
		/// read and write; every method dereferences it, so it must be set before any of them runs.
		/// </summary>
		internal LobbyQuestDetailController owner;

		/// <summary>
		/// Runs after a unit is chosen. It records the unit id, flags LobbyManager as creating a
		/// room, plays the transition sound and keeps its playback handle on LobbyObject, disables
		/// the back button and opens the small loading window. It then copies the settings UI into
		/// roomSetting and calls Connect last, so roomSetting is filled before the connection
		/// starts.
		/// </summary>
		internal void CreateRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			// The rank limit is built by appending the first three ColNum values as text and
			// parsing the result: values 0, 4 and 5 give "045", which Convert.ToInt32 reads as 45.
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			// Saves the rank limit under a key made from the login id plus "LimitRankDef",
			// zero-padded to three digits, so 45 is stored as "045" and login id 123 uses the key
			// "123LimitRankDef".
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			// Room name and password are copied exactly as the input fields hold them at this
			// moment.
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			// Connect is the final step; everything above only prepares local state and UI for it.
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Replaces the detail screen with the lobby top. It makes a LobbyTopV2 scene object and
		/// calls Init with all three flags false, and only then destroys the owner's game object.
		/// </summary>
		internal void ReturnToLobbyTopOnEventEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Same steps as ReturnToLobbyTopOnEventEnd; the body doesn't depend on the event kind.
		/// </summary>
		internal void ReturnToLobbyTopOnRaidEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit; the body does not branch on quest or event type.
		/// </summary>
		internal void CreateRaidRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit, including the three-digit rank save and the final
		/// Connect.
		/// </summary>
		internal void CreateSmallRaidRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Same steps as ReturnToLobbyTopOnEventEnd: the new lobby top is made before the owner is
		/// destroyed.
		/// </summary>
		internal void ReturnToLobbyTopOnSmallRaidEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit for event rooms.
		/// </summary>
		internal void CreateEventRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}
	}

	/// <summary>
	/// Click handlers for three drop slots, each slot described by one array: element 0 is a kind
	/// code that selects the popup, and element 1 is the id shown in it.
	/// </summary>
	private sealed class DropItemClickHandler
	{
		/// <summary>
		/// Read at index 0 on every click; index 1 is read only for kind codes 3 and 4, so a code-9
		/// entry needs just one element.
		/// </summary>
		internal int[] dropArray1;

		internal int[] dropArray2;

		internal int[] dropArray3;

		/// <summary>
		/// Opens the popup for slot 1 by kind code. Code 3 opens the rune popup for id
		/// dropArray1[1], code 4 the accessory popup for that id, and code 9 the event item popup,
		/// which takes no id. Any other code does nothing. For example, {4, 1201} opens the
		/// accessory popup for 1201. The Unit argument is UniRx's empty value and is ignored.
		/// </summary>
		internal void OnDropRuneClick(Unit _)
		{
			switch (this.dropArray1[0])
			{
			case 3:
				RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray1[1]);
				break;
			case 4:
				AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray1[1]);
				break;
			case 9:
				Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
				break;
			}
		}

		/// <summary>
		/// Same dispatch as OnDropRuneClick, applied to dropArray2.
		/// </summary>
		internal void OnDropItemClick(Unit _)
		{
			switch (this.dropArray2[0])
			{
			case 3:
				RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray2[1]);
				break;
			case 4:
				AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray2[1]);
				break;
			case 9:
				Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
				break;
			}
		}

		/// <summary>
		/// Same dispatch as OnDropRuneClick, applied to dropArray3.
		/// </summary>
		internal void OnDropRewardClick(Unit _)
		{
			switch (this.dropArray3[0])
			{
			case 3:
				RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray3[1]);
				break;
			case 4:
				AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, this.dropArray3[1]);
				break;
			case 9:
				Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
				break;
			}
		}
	}

	private sealed partial class DetailButtonHandlers
	{
		/// <summary>
		/// questID and difficultyID are also turned into strings and used as keys into the
		/// CacheManager master data tables.
		/// </summary>
		internal int questID;

		internal GameDataManager.QuestType questType;

		/// <summary>
		/// Selects the master data table and time checks in OpenSoloMultiPreparation and
		/// CreateRoom.
		/// </summary>
		internal GameDataManager.EventType eventType;

		internal int difficultyID;

		/// <summary>
		/// True sends CreateRoom through the per-event time checks and makes OnBulletinBoardClick
		/// use EVENTMULTIQUEST; false goes straight to unit selection and uses MULTIQUEST.
		/// </summary>
		internal bool isEvent;

		internal LobbyQuestDetailController owner;

		/// <summary>
		/// Sets the SkipPageFlag animator bool and registers a back-button event for the owner.
		/// Pressing back then commits the settings UI into roomSetting and clears the flag. Unlike
		/// the create path, this commit neither saves the rank to PlayerPrefs nor connects. The
		/// back button and isDown stay locked during the commit and are released at its end. The
		/// second delegate passed to SetEvent is empty.
		/// </summary>
		internal void OpenRoomSetting()
		{
			this.owner.PageChangeAnim.SetBool("SkipPageFlag", true);
			Singleton<BackButtonManager>.Instance.SetEvent(this.owner, delegate
			{
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// Same three-value concatenation as in room creation: 1, 0, 2 becomes "102", which
				// is parsed as 102.
				string limitRankText = string.Empty;
				for (int i = 0; i < 3; i++)
				{
					limitRankText += this.owner.roomSettingController.ColNum[i].Value.ToString();
				}
				this.owner.roomSetting.limitRank = Convert.ToInt32(limitRankText);
				this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
				this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
				this.owner.PageChangeAnim.SetBool("SkipPageFlag", false);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}, delegate
			{
			});
			// Clears isDown right after registration, releasing the lobby buttons while the
			// settings page stays open.
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}

		/// <summary>
		/// Copies the quest context into LobbyManager's soloMulti fields and stores the owner's
		/// game object as LobbyQuestDetail. It then builds the action that opens the quest board
		/// and passes it with the context to MakePreparationQuest.
		/// </summary>
		internal void OpenSoloMultiPreparation()
		{
			Singleton<LobbyManager>.Instance.soloMultiQuestId = this.questID;
			Singleton<LobbyManager>.Instance.soloMultiQuestType = this.questType;
			Singleton<LobbyManager>.Instance.soloMultiEventType = this.eventType;
			Singleton<LobbyManager>.Instance.LobbyQuestDetail = this.owner.gameObject;
			// Remains null for quest types other than MULTIQUEST and EVENTMULTIQUEST, and for
			// event types the switch doesn't list, such as GuildRaid; MakePreparationQuest then
			// receives null.
			Action action = null;
			if (this.questType == GameDataManager.QuestType.MULTIQUEST)
			{
				// The master data lookup runs inside the delegate, only when the action is
				// invoked. Multi quests are found under "1" and then the quest id string, with
				// event id 0 and only the multi entry non-null.
				action = delegate()
				{
					this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, 0, this.difficultyID, CacheManager.MultiQuestMasterData["1"][this.questID.ToString()], null, null);
				};
			}
			else if (this.questType == GameDataManager.QuestType.EVENTMULTIQUEST)
			{
				switch (this.eventType)
				{
				case GameDataManager.EventType.Raid:
					// Raid quests use RaidQuestMasterData[questID][difficultyID]. Its event_id is
					// passed as the event id and the entry goes in the last argument, with the
					// multi and event entries null.
					action = delegate()
					{
						this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, CacheManager.RaidQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()].event_id, this.difficultyID, null, null, CacheManager.RaidQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()]);
					};
					break;
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				case GameDataManager.EventType.SmallRaid:
				case GameDataManager.EventType.TrialTower:
					// The other listed event types use EventMultiQuestMasterData keyed the same
					// way, with the entry in the second-to-last argument.
					action = delegate()
					{
						this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, CacheManager.EventMultiQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()].event_id, this.difficultyID, null, CacheManager.EventMultiQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()], null);
					};
					break;
				}
			}
			Singleton<LobbyManager>.Instance.MakePreparationQuest(this.questID, this.difficultyID, this.questType, this.eventType, action);
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}

		/// <summary>
		/// Trims the room name and writes it back to the field, so a name made only of spaces
		/// counts as empty. An empty name stops here with a red placeholder. A filled name leads
		/// straight to unit selection for non-event quests; for event quests the event time is
		/// checked first.
		/// </summary>
		internal void CreateRoom()
		{
			this.owner.roomSettingController.roomNameInputField_Fix.text = this.owner.roomSettingController.roomNameInputField_Fix.text.Trim();
			if (this.owner.roomSettingController.roomNameInputField_Fix.text == string.Empty)
			{
				// In this branch the text is always empty, so the placeholder turns red to mark
				// the required field; no room is created.
				this.owner.roomSettingController.roomNameInputField_Fix.placeholder.color = ((!(this.owner.roomSettingController.roomNameInputField_Fix.text == string.Empty)) ? this.owner.DefColor : Color.red);
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}
			else if (!this.isEvent)
			{
				// Deferred creation: runs the same steps as CreateRoomWithUnit once SetUnitSelect
				// supplies the chosen unit id.
				Action<long> createRoom = delegate(long id)
				{
					this.owner.select_unit_id = id;
					Singleton<LobbyManager>.Instance.IsRoomCreate = true;
					Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
					string text = string.Empty;
					for (int i = 0; i < 3; i++)
					{
						text += this.owner.roomSettingController.ColNum[i].Value.ToString();
					}
					this.owner.roomSetting.limitRank = Convert.ToInt32(text);
					PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
					this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
					this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
					PhotonSingleton<PhotonManager>.Instance.Connect();
				};
				// The quest context is written to LobbyManager before the unit-select coroutine
				// starts. That coroutine runs on the owner, so Unity stops it if the owner's game
				// object is destroyed.
				Singleton<LobbyManager>.Instance.nowQestID = this.questID;
				Singleton<LobbyManager>.Instance.nowDifficultyID = this.difficultyID;
				Singleton<LobbyManager>.Instance.nowQuestType = this.questType;
				Singleton<LobbyManager>.Instance.nowEventType = this.eventType;
				this.owner.StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(createRoom));
			}
			else
			{
				switch (this.eventType)
				{
				case GameDataManager.EventType.Raid:
					// Raid runs two checks in order. If CheckRaidEventTime fails, the general
					// event-end popup is shown; if it passes but CheckEventTime fails, the
					// raid-end popup is shown. Both popups return to the lobby top, and unit
					// selection starts only when both checks pass.
					if (!EventTimeManager.CheckRaidEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.MakeEventEndPopup(new Action(this.ReturnToLobbyTopOnEventEnd));
					}
					else if (!EventTimeManager.CheckEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.MakeRaidEventEndPopup(new Action(this.ReturnToLobbyTopOnRaidEnd));
					}
					else
					{
						Action<long> createRoom2 = delegate(long id)
						{
							this.owner.select_unit_id = id;
							Singleton<LobbyManager>.Instance.IsRoomCreate = true;
							Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
							string text = string.Empty;
							for (int i = 0; i < 3; i++)
							{
								text += this.owner.roomSettingController.ColNum[i].Value.ToString();
							}
							this.owner.roomSetting.limitRank = Convert.ToInt32(text);
							PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
							this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
							this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
							PhotonSingleton<PhotonManager>.Instance.Connect();
						};
						Singleton<LobbyManager>.Instance.nowQestID = this.questID;
						Singleton<LobbyManager>.Instance.nowDifficultyID = this.difficultyID;
						Singleton<LobbyManager>.Instance.nowQuestType = this.questType;
						Singleton<LobbyManager>.Instance.nowEventType = this.eventType;
						this.owner.StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(createRoom2));
					}
					break;
				case GameDataManager.EventType.SmallRaid:
					// Small raid follows the raid pattern, with its own event-end and
					// small-raid-end popups and their return methods.
					if (!EventTimeManager.CheckRaidEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.MakeEventEndPopup(new Action(this.ReturnToLobbyTopOnSmallRaidEventEnd));
					}
					else if (!EventTimeManager.CheckEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.MakeSmallRaidEventEndPopup(new Action(this.ReturnToLobbyTopOnSmallRaidEnd));
					}
					else
					{
						Action<long> createRoom3 = delegate(long id)
						{
							this.owner.select_unit_id = id;
							Singleton<LobbyManager>.Instance.IsRoomCreate = true;
							Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
							string text = string.Empty;
							for (int i = 0; i < 3; i++)
							{
								text += this.owner.roomSettingController.ColNum[i].Value.ToString();
							}
							this.owner.roomSetting.limitRank = Convert.ToInt32(text);
							PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
							this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
							this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
							PhotonSingleton<PhotonManager>.Instance.Connect();
						};
						Singleton<LobbyManager>.Instance.nowQestID = this.questID;
						Singleton<LobbyManager>.Instance.nowDifficultyID = this.difficultyID;
						Singleton<LobbyManager>.Instance.nowQuestType = this.questType;
						Singleton<LobbyManager>.Instance.nowEventType = this.eventType;
						this.owner.StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(createRoom3));
					}
					break;
				case GameDataManager.EventType.GuildRaid:
					// Guild raid checks only CheckEventTime and, on failure, shows
					// InstanceEventEndPopup with a null callback, so this path doesn't replace the
					// detail screen.
					if (!EventTimeManager.CheckEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.InstanceEventEndPopup(null);
					}
					else if (!EventTimeManager.CheckEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.InstanceEventEndPopup(null);
					}
					else
					{
						Action<long> createRoom4 = delegate(long id)
						{
							this.owner.select_unit_id = id;
							Singleton<LobbyManager>.Instance.IsRoomCreate = true;
							Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
							string text = string.Empty;
							for (int i = 0; i < 3; i++)
							{
								text += this.owner.roomSettingController.ColNum[i].Value.ToString();
							}
							this.owner.roomSetting.limitRank = Convert.ToInt32(text);
							PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
							this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
							this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
							PhotonSingleton<PhotonManager>.Instance.Connect();
						};
						Singleton<LobbyManager>.Instance.nowQestID = this.questID;
						Singleton<LobbyManager>.Instance.nowDifficultyID = this.difficultyID;
						Singleton<LobbyManager>.Instance.nowQuestType = this.questType;
						Singleton<LobbyManager>.Instance.nowEventType = this.eventType;
						this.owner.StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(createRoom4));
					}
					break;
				case GameDataManager.EventType.Normal:
				case GameDataManager.EventType.CollectionChange:
				case GameDataManager.EventType.CollectionAchievement:
				case GameDataManager.EventType.Challenge:
				// Handles the listed event types and any other value: a single CheckEventTime, and
				// on failure the event-end popup that returns to the lobby top.
				default:
					if (!EventTimeManager.CheckEventTime(this.questID, this.eventType))
					{
						Singleton<LobbyManager>.Instance.MakeEventEndPopup(new Action(this.ReturnToLobbyTopOnNormalEventEnd));
					}
					else
					{
						Action<long> createRoom5 = delegate(long id)
						{
							this.owner.select_unit_id = id;
							Singleton<LobbyManager>.Instance.IsRoomCreate = true;
							Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
							string text = string.Empty;
							for (int i = 0; i < 3; i++)
							{
								text += this.owner.roomSettingController.ColNum[i].Value.ToString();
							}
							this.owner.roomSetting.limitRank = Convert.ToInt32(text);
							PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
							this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
							this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
							PhotonSingleton<PhotonManager>.Instance.Connect();
						};
						Singleton<LobbyManager>.Instance.nowQestID = this.questID;
						Singleton<LobbyManager>.Instance.nowDifficultyID = this.difficultyID;
						Singleton<LobbyManager>.Instance.nowQuestType = this.questType;
						Singleton<LobbyManager>.Instance.nowEventType = this.eventType;
						this.owner.StartCoroutine(Singleton<LobbyManager>.Instance.SetUnitSelect(createRoom5));
					}
					break;
				}
			}
			// Runs after every branch, including the empty-name, popup and coroutine paths, so the
			// lobby buttons always accept input again afterwards.
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}

		/// <summary>
		/// Locks isDown, switches the back button off and back on, releases isDown, then destroys
		/// the owner's game object to close the detail screen.
		/// </summary>
		internal void CloseDetail()
		{
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<LobbyButtonManager>.Instance.isDown = false;
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		internal void OnBulletinBoardClick(Unit _)
		{
			// The quest type comes from isEvent, but the event type is taken from the owner's
			// EventType rather than this handler's eventType field.
			this.owner.CreateBBS(this.questID, (!this.isEvent) ? GameDataManager.QuestType.MULTIQUEST : GameDataManager.QuestType.EVENTMULTIQUEST, this.difficultyID, this.owner.EventType);
		}

		/// <summary>
		/// Makes the same call as the MULTIQUEST action in OpenSoloMultiPreparation, but at once,
		/// so the master data lookup happens when this method runs.
		/// </summary>
		internal void ShowMultiQuestBoard()
		{
			this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, 0, this.difficultyID, CacheManager.MultiQuestMasterData["1"][this.questID.ToString()], null, null);
		}

		/// <summary>
		/// Immediate form of the Raid action: the event id and entry both come from
		/// RaidQuestMasterData[questID][difficultyID].
		/// </summary>
		internal void ShowRaidQuestBoard()
		{
			this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, CacheManager.RaidQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()].event_id, this.difficultyID, null, null, CacheManager.RaidQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()]);
		}

		/// <summary>
		/// Immediate form of the event multi action: the event id and entry come from
		/// EventMultiQuestMasterData[questID][difficultyID].
		/// </summary>
		internal void ShowEventQuestBoard()
		{
			this.owner.SoloMultiAction(this.questType, this.eventType, this.questID, CacheManager.EventMultiQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()].event_id, this.difficultyID, null, CacheManager.EventMultiQuestMasterData[this.questID.ToString()][this.difficultyID.ToString()], null);
		}

		/// <summary>
		/// Same steps as the create delegates in CreateRoom: record the unit, lock the UI, save the
		/// three-digit rank, copy name and password, then connect.
		/// </summary>
		internal void CreateRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Return method for the raid and default event-end popups in CreateRoom: makes and
		/// initialises the lobby top, then destroys the owner.
		/// </summary>
		internal void ReturnToLobbyTopOnEventEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Return method for the raid-end popup, with the same steps as ReturnToLobbyTopOnEventEnd.
		/// </summary>
		internal void ReturnToLobbyTopOnRaidEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit; nothing in the body is specific to raids.
		/// </summary>
		internal void CreateRaidRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Return method for the event-end popup on the small raid path, with the same steps as
		/// ReturnToLobbyTopOnEventEnd.
		/// </summary>
		internal void ReturnToLobbyTopOnSmallRaidEventEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Return method for the small-raid-end popup, with the same steps as
		/// ReturnToLobbyTopOnEventEnd.
		/// </summary>
		internal void ReturnToLobbyTopOnSmallRaidEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit, ending with Connect after roomSetting is filled.
		/// </summary>
		internal void CreateSmallRaidRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Same steps as CreateRoomWithUnit; the rank is saved to PlayerPrefs before the name and
		/// password are copied.
		/// </summary>
		internal void CreateGuildRaidRoomWithUnit(long id)
		{
			this.owner.select_unit_id = id;
			Singleton<LobbyManager>.Instance.IsRoomCreate = true;
			Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				text += this.owner.roomSettingController.ColNum[i].Value.ToString();
			}
			this.owner.roomSetting.limitRank = Convert.ToInt32(text);
			PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef", string.Format("{0:D3}", this.owner.roomSetting.limitRank));
			this.owner.roomSetting.roomName = this.owner.roomSettingController.roomNameInputField_Fix.text;
			this.owner.roomSetting.passward = this.owner.roomSettingController.passwardInputField_Fix.text;
			PhotonSingleton<PhotonManager>.Instance.Connect();
		}

		/// <summary>
		/// Return method for the default branch's event-end popup, with the same steps as
		/// ReturnToLobbyTopOnEventEnd.
		/// </summary>
		internal void ReturnToLobbyTopOnNormalEventEnd()
		{
			GameObject lobbyTop = Singleton<LobbyManager>.Instance.MakeSceneObject(Singleton<LobbyObject>.Instance.LobbyTopV2);
			lobbyTop.GetComponent<LobbyTopControllerV2>().Init(false, false, false);
			MonoBehaviourCustom.Destroy(this.owner.gameObject);
		}
	}
}
