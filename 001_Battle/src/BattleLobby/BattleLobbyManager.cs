/*
 * Runs the Photon multiplayer battle lobby. Start waits out any scene change, registers two
 * per-frame handlers, builds the lobby UI controller and then runs WaitLoad. WaitLoad loads three
 * asset bundles one after another, each gated by a flag that its loader sets. It then loads sound,
 * turns on Photon message processing and either enters the room through Init or sends the player
 * down a not-connected path. Init spawns the local leader unit, and on the master client it also
 * pushes unit, NPC and user fields before broadcasting InstanceUnitRPC so every client rebuilds
 * its units.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CriWare;
using ExitGames.Client.Photon;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace BattleLobby
{
	public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
	{
		public UserMovementEditorInput editorInput;

		public UserMovementMobileInput mobileInput;

		public BattleLobbyController battleLobbyController;

		public UIAssetLoadController assetLoader;

		public GameObject MyUnit;

		public bool IsReady;

		public bool InRoom;

		public bool IsNotConnected;

		public bool IsBattleStart;

		public bool waitStart;

		public long weapon_unique_id;

		public long unit_unique_id;

		public SendInfomationType nowInfometionType;

		public bool isMovePlayer;

		public bool notMoveUnit;

		public long changeUnitUniqueId;

		public float moveSpeedX = 1f;

		public float moveSpeedY = 1f;

		public long RaidBossHealthPer1Gauge = 100000L;

		public const float AgiToSpeedModulusX = 0.01f;

		public const float AgiToSpeedModulusY = 0.0035f;

		public const float FlickTime = 0.17f;

		public const float GravityModulus = 100000f;

		public const int GravityStackModulus = 10;

		private const string effectMaster = "master";

		public PartyType party_type = PartyType.None;

		public GameObject NewDetailPre;

		public List<string> messageList = new List<string>();

		public List<GameObject> messageObjectList = new List<GameObject>();

		public GameObject UnitListV2;

		public bool IsChatScroll;

		public GameObject NowReportObj;

		private bool isBackGroundLoad;

		private bool isDashLoad;

		public bool isGoBackLogo;

		public bool isServerError;

		private QuestAssistItemController assist;

		private bool isUnitListLoad;

		public bool isUnitDetailInstance;

		/// <summary>
		/// Four lobby slot positions spaced 2 units apart along X, from 3 down to -3, with Y and Z
		/// at 0.
		/// </summary>
		public Vector3[] unitPosition = new Vector3[4]
		{
			new Vector3(3f, 0f, 0f),
			new Vector3(1f, 0f, 0f),
			new Vector3(-1f, 0f, 0f),
			new Vector3(-3f, 0f, 0f)
		};

		public int messageLimitLine = 20;

		public bool isRoomPropertiesChanged;

		public bool isPlayerPropertiesChanged;

		/// <summary>
		/// Host and guest start endpoints come in pairs, one pair for each of four quest kinds.
		/// </summary>
		private const string startMultiHostUrl = "api/quest/multi/host/start";

		private const string startMultiGuestUrl = "api/quest/multi/guest/start";

		private const string startRaidEventHostUrl = "api/quest/event/raid/host/start";

		private const string startRaidEventGuestUrl = "api/quest/event/raid/guest/start";

		private const string startEventHostUrl = "api/quest/event/multi/host/start";

		private const string startEventGuestUrl = "api/quest/event/multi/guest/start";

		private const string startGuildRaidHostUrl = "api/guild/dimension/quest/host/start";

		private const string startGuildRaidGuestUrl = "api/guild/dimension/quest/guest/start";

		public CheckGimmickStatus checkGimmickStatus;

		private GameObject qPop;

		public GameObject UnitListCanvasPre;

		public GameObject UnitListCameraPre;

		private IEnumerator Start()
		{
			// Yields one frame at a time while GameSceneManager reports a scene change, so no
			// setup below runs during a transition.
			while (Singleton<GameSceneManager>.Instance.isChanging)
			{
				yield return 0;
			}
			lobbyStr = new LobbyString();
			Singleton<BattleLobbyDataManager>.Instance.SetRoomName();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			// The closure captures this local. It is set true and reset to false within the same
			// call, so the bonus item check runs again on every frame while the conditions below
			// hold.
			bool isBonusItemCheck = false;
			this.UpdateAsObservable().Subscribe(delegate
			{
				// Does nothing when there is no room or once the battle has started.
				if (!(PhotonNetwork.room == null) && !IsBattleStart)
				{
					if (!isBonusItemCheck)
					{
						isBonusItemCheck = true;
						// When the bonus item cannot be used, a telop shows the cancel text and
						// the item lock flag is applied again.
						if (!Singleton<BattleLobbyDataManager>.Instance.CheckUseBonusItem())
						{
							battleLobbyController.MakeTelopBase(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemCancelString(), true);
							Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemLockFlag());
						}
						isBonusItemCheck = false;
					}
				}
			}).AddTo(this);
			// The Where filter drops the frame on clients that are not master, so only the master
			// writes room properties here.
			this.UpdateAsObservable().Where(x => PhotonNetwork.isMasterClient).Subscribe(delegate
			{
				// While units may move, a room status whose int value is not 0 is replaced in a
				// copy of the current property table with RoomStatus.Lobby and the user's fever
				// time count, and the whole table is written back.
				if (!notMoveUnit)
				{
					int roomStatus = (int)lobbyStr.GetRoomStatus(PhotonNetwork.room.customProperties);
					if (roomStatus != 0)
					{
						Hashtable properties = PhotonNetwork.room.customProperties;
						properties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Lobby;
						properties[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME)] = Singleton<GameDataManager>.Instance.userMultiFeverTimeNum;
						PhotonNetwork.room.SetCustomProperties(properties);
					}
				}
				// Keeps the room's fever time in step with the event. During a rare monster event
				// it follows the user's count, and outside one it is cleared to 0. Each branch
				// writes only when the value differs, so an unchanged room is not updated every
				// frame.
				if (EventTimeManager.CheckRareMonsterEventTime())
				{
					if (lobbyStr.GetRoomFeverTime(PhotonNetwork.room.customProperties) != Singleton<GameDataManager>.Instance.userMultiFeverTimeNum)
					{
						Hashtable feverProperties = new Hashtable();
						feverProperties.Add(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME), Singleton<GameDataManager>.Instance.userMultiFeverTimeNum);
						PhotonNetwork.room.SetCustomProperties(feverProperties);
					}
				}
				else if (lobbyStr.GetRoomFeverTime(PhotonNetwork.room.customProperties) != 0)
				{
					Hashtable feverProperties = new Hashtable();
					feverProperties.Add(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.FEVER_TIME), 0);
					PhotonNetwork.room.SetCustomProperties(feverProperties);
				}
				// Rebuilds the job list only when it holds fewer entries than there are players.
				// Job ids come from each player's leader unit, in AddPlayerID order, joined by
				// commas: leaders with job ids 3 and 5 give "3,5".
				if (lobbyStr.GetRoomJobs(PhotonNetwork.room.customProperties).Length < PhotonNetwork.playerList.Length)
				{
					List<int> playerIds = Singleton<BattleLobbyDataManager>.Instance.AddPlayerID();
					string jobs = string.Empty;
					for (int i = 0; i < playerIds.Count; i++)
					{
						if (!(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[i]) == null))
						{
							// The first index starts the string instead of appending to it, so no
							// leading comma is added when player 0 is present.
							if (i == 0)
							{
								int unitid = (int)lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[i]).customProperties);
								jobs = CacheManager.UnitMasterData[unitid.ToString()].job_id.ToString();
							}
							else
							{
								int unitid = (int)lobbyStr.GetPlayerLeaderUnit(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(playerIds[i]).customProperties);
								jobs = jobs + "," + CacheManager.UnitMasterData[unitid.ToString()].job_id.ToString();
							}
						}
					}
					Hashtable propertiesToSet = Singleton<MultiPropertyManager>.Instance.SetRoomJobs(PhotonNetwork.room.customProperties, jobs);
					PhotonNetwork.room.SetCustomProperties(propertiesToSet);
				}
			}).AddTo(base.gameObject);
			// The controller is created after the two per-frame subscriptions are set up. Those
			// handlers use battleLobbyController and lobbyStr, and lobbyStr is set at the start of Start.
			battleLobbyController = MakeObject(Singleton<BattleLobbyObject>.Instance.Main, Singleton<BattleLobbyObject>.Instance.SceneObjectCanvas.transform).GetComponent<BattleLobbyController>();
			battleLobbyController.SetQuestInfo();
			battleLobbyController.SetRoomInfo();
			StartCoroutine(WaitLoad());
		}

		/// <summary>
		/// Clears the per-room state flags so that a later room starts out not ready, not in a room
		/// and with no battle pending.
		/// </summary>
		public void ResetFlag()
		{
			IsReady = false;
			InRoom = false;
			IsLeave = false;
			IsBattleStart = false;
			IsLastBattleStart = false;
			waitStart = false;
			IsKick = false;
		}

		private IEnumerator WaitLoad()
		{
			// isConnect stays true for the whole load, and each of the three exit paths below sets
			// it back to false.
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			Singleton<GameDataManager>.Instance.isConnect = true;
			yield return 0;
			isUnitListLoad = false;
			// Each loader is started and then polled until it sets its flag. On a failed load the
			// flag stays false, so this loop keeps waiting until a retry from the popup succeeds.
			StartCoroutine(LoadListTex("/Image/Ui_bg/bu0009_tex"));
			while (!isUnitListLoad)
			{
				yield return 0;
			}
			StartCoroutine(LoadPre("/Ui_bg/cb0001_pre.ab"));
			while (!isBackGroundLoad)
			{
				yield return 0;
			}
			StartCoroutine(LoadStepEffect());
			while (!isDashLoad)
			{
				yield return 0;
			}
			yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEmotionSE(null));
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadEmotionSE(delegate
			{
			}));
			// A fixed two-second pause comes before the loading window closes.
			yield return new WaitForSeconds(2f);
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			// Photon's incoming message processing is turned on only here, after assets and sound
			// are in place.
			PhotonNetwork.isMessageQueueRunning = true;
			yield return 0;
			if (PhotonNetwork.room != null)
			{
				// A non-zero room status combined with a result-end value of "0" for this player
				// sends the player to NotConnectedRoom, and Init is skipped.
				if ((int)lobbyStr.GetRoomStatus(PhotonNetwork.room.customProperties) != 0 && lobbyStr.GetPlayerResultEnd(PhotonNetwork.player.customProperties) == "0")
				{
					Singleton<GameDataManager>.Instance.isConnect = false;
					Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
					Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
					Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(true);
					NotConnectedRoom();
					yield break;
				}
			}
			else
			{
				// With no room at all, the not-connected coroutine is used instead.
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
				Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
				Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(true);
				StartCoroutine(NotConnectedRoomCoroutine());
				yield break;
			}
			Singleton<GameDataManager>.Instance.isConnect = false;
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
			Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(true);
			// Init runs only if Photon still reports the client as in a room after the loading
			// wait.
			if (PhotonNetwork.inRoom)
			{
				Init();
			}
		}

		public void Init()
		{
			Singleton<BattleLobbyDataManager>.Instance.SetRoomName();
			Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemLockFlag());
			// Spawns the local leader unit with its skin, taken from the user's party data.
			StartCoroutine(SpawnMyUnit((int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(PartyType.LeaderUnit), Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(PartyType.LeaderUnit)));
			if (PhotonNetwork.isMasterClient)
			{
				// Master-only setup: updates the fixed-unit player property, spawns NPCs based on
				// the current player count and, when the controller exists, fills in user info and
				// writes the host icon and name into room properties.
				PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.UpdateUnitFix(PhotonNetwork.player.customProperties));
				SpawnNPCUnit(PhotonNetwork.room.playerCount);
				if (PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController != null)
				{
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetUserInfo();
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.CheckCollectionQuest();
					PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.SetRoomInUserIds();
					Hashtable userProperties = new Hashtable();
					userProperties.Add(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_ICON_ID), Singleton<UserDataController>.Instance.IconId);
					userProperties.Add(lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_NAME), PhotonNetwork.player.name);
					PhotonNetwork.room.SetCustomProperties(userProperties);
				}
			}
			// Sent to All, including this client, once the master's setup above has run, so every
			// client rebuilds its units.
			photonView.RPC("InstanceUnitRPC", PhotonTargets.All);
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;
			InRoom = true;
			// Both change flags are set so the next properties check treats room and player data
			// as changed.
			PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged = true;
			PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = true;
			if (!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuest())
			{
				// When the quest's release conditions are not met, a chat message carrying this
				// player's name and the required conditions goes to the room.
				SendChat("クエストの条件を満たしていないユーザーがいます。\n(" + PhotonNetwork.player.name + ")\n" + Singleton<BattleLobbyDataManager>.Instance.GetQuestReleaseConditions(), true, photonView.viewID);
			}
		}

		/// <summary>
		/// Adds a loading placeholder at sibling index 0 of the content layer. On success it stores
		/// the loaded bundle as the background, builds it, removes the placeholder and sets
		/// isBackGroundLoad. On failure a popup offers a retry, which starts a fresh LoadPre, or a
		/// return to title. The using block disposes the response when the coroutine ends.
		/// </summary>
		private IEnumerator LoadPre(string url)
		{
			GameObject Parent = assetLoader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
			Parent.AddComponent<RectTransform>().SetSiblingIndex(0);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				if (nr.AssetBundle != null)
				{
					Singleton<BattleLobbyObject>.Instance.BackGround = (GameObject)nr.AssetBundle;
					MakeBackGround();
					assetLoader.DestroyAssetLoadObj();
					Object.Destroy(Parent);
					isBackGroundLoad = true;
				}
				else
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", LoadPreRetry, GoBackLogo);
				}
			}
		}

		private IEnumerator LoadListTex(string url)
		{
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				if (nr.AssetBundle != null)
				{
					// The texture is wrapped into a sprite that covers the whole image, with a
					// centred pivot.
					Texture2D tex = (Texture2D)nr.AssetBundle;
					Singleton<BattleLobbyObject>.Instance.UnitListTex = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					isUnitListLoad = true;
				}
				else
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate
					{
						// The closure captures url, so the retry reloads the same path.
						LoadTexRetry(url);
					}, GoBackLogo);
				}
			}
		}

		private void LoadPreRetry()
		{
			StartCoroutine(LoadPre("/Ui_bg/cb0001_pre.ab"));
		}

		private void LoadTexRetry(string url)
		{
			StartCoroutine(LoadListTex(url));
		}

		private void GoBackLogo()
		{
			// isGoBackLogo is set before the disconnect coroutine starts.
			isGoBackLogo = true;
			StartCoroutine(DisconnectGoBackLogo());
		}

		private void GoBackMyPage()
		{
			isGoBackLogo = true;
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
		}

		private IEnumerator LoadStepEffect()
		{
			string url = "/Effect/Battle/Other/" + "ce" + 17.Complete(4) + "_eff";
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				if (nr.AssetBundle != null)
				{
					Singleton<BattleLobbyDataManager>.Instance.StepEffect = (GameObject)nr.AssetBundle;
					isDashLoad = true;
				}
				else
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", LoadStepEffectRetry, GoBackLogo);
				}
			}
		}

		private void LoadStepEffectRetry()
		{
			StartCoroutine(LoadStepEffect());
		}

		public void PlayStepEffect(Vector3 position, bool isFacingLeft)
		{
			// Does nothing if the step effect bundle has not loaded yet.
			if ((!(Singleton<BattleLobbyDataManager>.Instance.StepEffect == null)))
			{
				GameObject effect = (GameObject)Object.Instantiate(Singleton<BattleLobbyDataManager>.Instance.StepEffect);
				effect.transform.position = position;
				// Facing left rotates the effect 180 degrees about Y and flips Z scale, giving
				// rotation (0,180,0) and scale (1,1,-1). Facing right gives (0,0,0) and (1,1,1).
				effect.transform.rotation = Quaternion.Euler(new Vector3(0f, isFacingLeft ? 180 : 0, 0f));
				effect.transform.localScale = new Vector3(1f, 1f, isFacingLeft ? (-1) : 1);
				DestroyEffect(effect);
			}
		}

		private void DestroyEffect(GameObject effect)
		{
			StartCoroutine(DestroyEffectCoroutine(effect));
		}

		private IEnumerator DestroyEffectCoroutine(GameObject effect)
		{
			// Looks for an Animation on the root first and falls back to the child named by
			// effectMaster. If neither is found, the effect is destroyed on the same call without
			// waiting.
			Animation anim = effect.GetComponent<Animation>();
			if (anim == null)
			{
				anim = effect.transform.Find(effectMaster).GetComponent<Animation>();
			}
			if (anim != null)
			{
				while (anim.isPlaying)
				{
					yield return 0;
				}
			}
			Object.Destroy(effect);
		}

		[PunRPC]
		private void InstanceUnitRPC()
		{
			// Runs on every client when the RPC arrives. It is skipped when this client has no
			// unit or is leaving. The leader is rebuilt with 0 for both middle arguments.
			if (!(MyUnit == null) && !IsLeave)
			{
				Actor actor = MyUnit.GetComponent<Actor>();
				int unitId = (int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(PartyType.LeaderUnit);
				int skin_id = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(PartyType.LeaderUnit);
				actor.BuildUnit(unitId, 0, 0, skin_id);
				if (PhotonNetwork.isMasterClient)
				{
					foreach (KeyValuePair<int, NPCUnit> npc in Singleton<BattleLobbyDataManager>.Instance.NPCDic)
					{
						// Only NPC slots with a non-zero uniqueId are rebuilt. The dictionary key
						// plus one is passed as the second argument, so key 0 passes 1.
						if (npc.Value.uniqueId != 0)
						{
							npc.Value.unitModel.GetComponent<Actor>().BuildUnit((int)npc.Value.unitId, npc.Key + 1, npc.Value.nowPosition, npc.Value.skinID);
						}
					}
				}
			}
		}

		public void SendGameStart()
		{
			// AllViaServer routes the RPC through the server, so the sender receives it the same
			// way as everyone else.
			base.photonView.GetComponent<PhotonView>().RPC("SendGameStartRPC", PhotonTargets.AllViaServer);
		}

		[PunRPC]
		private void SendGameStartRPC()
		{
			// Only clients with InRoom set, which Init does, start the SceneChange coroutine, here
			// started by name.
			if (InRoom)
			{
				StartCoroutine("SceneChange");
			}
		}
	}
}
