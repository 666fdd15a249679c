/*
 * Drives the chat screen. Init gathers the sub-controllers on this GameObject, shows the chat
 * panels, wires the tab and action buttons through UniRx click streams, and opens the timeline
 * field with the friend list. The top tabs (timeline and info) and the bottom tabs (friend, group
 * and guild) are highlighted separately by SetActiveButtonTop and SetActiveButtonUnder. Close
 * passes the close on to the sub-controllers, and the close button calls it after the popup's exit
 * animation, then destroys the screen. SetUnitSelect lays a unit list over the chat, plus a
 * short-lived collider; both are tracked on the shared ChatUIObject singleton.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class ChatUIController : MonoBehaviourCustom
{
	/// <summary>
	/// SetActiveButtonTop treats FRIEND, GROUP and GUILD as "no top tab highlighted".
	/// SetActiveButtonUnder treats TIMELINE and INVITE as "no bottom tab highlighted".
	/// </summary>
	public enum ACTIVE_TYPE
	{
		TIMELINE = 0,
		INVITE = 1,
		FRIEND = 2,
		GROUP = 3,
		GUILD = 4
	}

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Button TimelineButton;

	[SerializeField]
	private Button TimelineOnButton;

	[SerializeField]
	private Button InfoButton;

	[SerializeField]
	private Button InfoOnButton;

	[SerializeField]
	private Button FriendButton;

	[SerializeField]
	private Button FriendOnButton;

	[SerializeField]
	private Button GroupButton;

	[SerializeField]
	private Button GroupOnButton;

	[SerializeField]
	private Button AddFriendButton;

	[SerializeField]
	private Button AddGroupButton;

	[SerializeField]
	private GameObject AddGroupPopup;

	[SerializeField]
	private Button GuildButton;

	/// <summary>
	/// A GameObject rather than a Button, because only its activeInHierarchy is read, once per
	/// frame, to decide whether the guild focus marker shows.
	/// </summary>
	[SerializeField]
	private GameObject GuildOnButton;

	[SerializeField]
	private GameObject GuildFocusObject;

	[SerializeField]
	private GameObject tutorialPref;

	private GameObject tutorialObj;

	public Animator anim;

	private bool isAddGoupFlg;

	private ChatUIObject chatObjects;

	private TimelineUIController ctrlTimelineUI;

	private InviteInfoController ctrlInviteInfoUI;

	private FriendListUIController ctrlFriendListUI;

	private GroupListUIController ctrlGroupListUI;

	private FriendChatUIController ctrlFriendChatUI;

	private GroupChatUIController ctrlGroupChatUI;

	private FriendOfferUIController ctrlFriendOfferUI;

	private GroupSerchUIController ctrlGroupSerchUI;

	private GuildListUIController ctrlGuildListUI;

	private GuildChatUIController ctrlGuildChatUI;

	/// <summary>
	/// Holds the open add-group popup. While it is non-null, or not yet destroyed under Unity's
	/// null check, the add-group button ignores clicks. The setter is public so other code can
	/// clear it.
	/// </summary>
	public GameObject addPopup { private get; set; }

	private void Start()
	{
		(from _ in this.UpdateAsObservable()
		select _).Subscribe(delegate
		{
			// Re-evaluated every frame: the marker shows only when the user has no guild, the
			// guild tab is not highlighted, and guilds are released for this user. AddTo ties the
			// subscription to this GameObject's lifetime.
			GuildFocusObject.SetActive(Singleton<ChatDataBase>.Instance.MyGuild == null && !GuildOnButton.activeInHierarchy && Singleton<GameDataManager>.Instance.userData.isReleaseGuild);
		}).AddTo(base.gameObject);
	}

	public void Init()
	{
		// Blocks all UI input for 0.3 seconds while the screen opens.
		StartCoroutine(EventSystemOff());
		// The null-coalescing assignments resolve each component once and reuse it on later Init
		// calls. Each sub-controller must be attached to this same GameObject, or its field stays
		// null.
		chatObjects = chatObjects ?? Singleton<ChatUIObject>.Instance;
		ctrlTimelineUI = ctrlTimelineUI ?? base.gameObject.GetComponent<TimelineUIController>();
		ctrlInviteInfoUI = ctrlInviteInfoUI ?? base.gameObject.GetComponent<InviteInfoController>();
		ctrlFriendListUI = ctrlFriendListUI ?? base.gameObject.GetComponent<FriendListUIController>();
		ctrlGroupListUI = ctrlGroupListUI ?? base.gameObject.GetComponent<GroupListUIController>();
		ctrlFriendChatUI = ctrlFriendChatUI ?? base.gameObject.GetComponent<FriendChatUIController>();
		ctrlGroupChatUI = ctrlGroupChatUI ?? base.gameObject.GetComponent<GroupChatUIController>();
		ctrlFriendOfferUI = ctrlFriendOfferUI ?? base.gameObject.GetComponent<FriendOfferUIController>();
		ctrlGroupSerchUI = ctrlGroupSerchUI ?? base.gameObject.GetComponent<GroupSerchUIController>();
		ctrlGuildListUI = ctrlGuildListUI ?? base.gameObject.GetComponent<GuildListUIController>();
		ctrlGuildChatUI = ctrlGuildChatUI ?? base.gameObject.GetComponent<GuildChatUIController>();
		// Every panel is enabled here. The group list is switched off again further down, after
		// the tab highlights are set, so among the lists only the friend list stays visible.
		chatObjects.FriendListObj.SetActive(true);
		chatObjects.GroupListObj.SetActive(true);
		chatObjects.TimelineObj.SetActive(true);
		chatObjects.InfoObj.SetActive(true);
		chatObjects.FriendChatObj.SetActive(true);
		chatObjects.GroupChatObj.SetActive(true);
		chatObjects.AddFriendObj.SetActive(true);
		Singleton<GameChatManager>.Instance.chatType = CHAT_TYPE.TIMELINE;
		// Each call subscribes new click handlers, and these live until the component is
		// destroyed.
		InitController();
		CtrlButton();
		SetActiveButtonTop(ACTIVE_TYPE.TIMELINE);
		SetActiveButtonUnder(ACTIVE_TYPE.FRIEND);
		chatObjects.GroupListObj.SetActive(false);
		Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);
		Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.FRIEND);
		// The tutorial guide is only created while the user's chat-tutorial flag is set.
		if (Singleton<UserDataController>.Instance.isChatTuto)
		{
			MakeTutorialObj();
		}
		SingletonMonoBehaviour<GroupFocusController>.Instance.Init();
	}

	private IEnumerator EventSystemOff()
	{
		// WaitForSeconds runs on scaled game time, so the re-enable waits 0.3 seconds of scaled
		// time.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		yield return new WaitForSeconds(0.3f);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}

	private void MakeTutorialObj()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(tutorialPref);
		// The guide is parented to the global UI canvas, not to this screen, so it is kept in
		// tutorialObj for Close to destroy.
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		gameObject.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.FRIEND_CHAT, null);
		tutorialObj = gameObject;
	}

	private void DestroyChatTutorial()
	{
		// Unity's overloaded == also treats an already-destroyed object as null. Clearing the
		// field afterwards makes repeat calls do nothing.
		if (!(tutorialObj == null))
		{
			Destroy(tutorialObj);
			tutorialObj = null;
		}
	}

	/// <summary>
	/// Only the timeline and the friend list start here. The info, group list, guild list and
	/// friend-offer controllers are initialised when their tab or button is used.
	/// </summary>
	private void InitController()
	{
		ctrlTimelineUI.Init();
		ctrlFriendListUI.Init();
	}

	/// <summary>
	/// Close is called on every sub-controller, whether or not it was initialised. Closing the
	/// friend chat goes through its Cloase method.
	/// </summary>
	public void Close()
	{
		DestroyChatTutorial();
		ctrlTimelineUI.Close();
		ctrlInviteInfoUI.Close();
		ctrlFriendListUI.Close();
		ctrlGroupListUI.Close();
		ctrlFriendChatUI.Cloase();
		ctrlGroupChatUI.Close();
		ctrlFriendOfferUI.Close();
		ctrlGuildListUI.Close();
		ctrlGuildChatUI.Close();
	}

	private void CtrlButton()
	{
		CtrlTimeLineButton();
		CtrlInfoButton();
		CtrlFriendButton();
		CtrlGroupButton();
		CtrlAddFriendButton();
		CtrlAddGroupButton();
		CtrlCloseButton();
		CtrlGuildButton();
	}

	public void SetActiveButtonTop(ACTIVE_TYPE type)
	{
		// Both highlight overlays are hidden first. The chosen tab then has its base image turned
		// off and its On overlay shown. For example, INVITE leaves the info base image off, InfoOn
		// shown, and the timeline base image on.
		TimelineOnButton.gameObject.SetActive(false);
		InfoOnButton.gameObject.SetActive(false);
		switch (type)
		{
		case ACTIVE_TYPE.TIMELINE:
			InfoButton.gameObject.GetComponent<Image>().enabled = true;
			TimelineButton.gameObject.GetComponent<Image>().enabled = false;
			TimelineOnButton.gameObject.SetActive(true);
			break;
		case ACTIVE_TYPE.INVITE:
			InfoButton.gameObject.GetComponent<Image>().enabled = false;
			TimelineButton.gameObject.GetComponent<Image>().enabled = true;
			InfoOnButton.gameObject.SetActive(true);
			break;
		case ACTIVE_TYPE.FRIEND:
		case ACTIVE_TYPE.GROUP:
		case ACTIVE_TYPE.GUILD:
			InfoButton.gameObject.GetComponent<Image>().enabled = true;
			TimelineButton.gameObject.GetComponent<Image>().enabled = true;
			break;
		}
	}

	public void SetActiveButtonUnder(ACTIVE_TYPE type)
	{
		// All three overlays start hidden, so TIMELINE or INVITE leaves the bottom row with
		// nothing highlighted.
		FriendOnButton.gameObject.SetActive(false);
		GroupOnButton.gameObject.SetActive(false);
		GuildOnButton.gameObject.SetActive(false);
		switch (type)
		{
		case ACTIVE_TYPE.FRIEND:
			FriendOnButton.gameObject.SetActive(true);
			break;
		case ACTIVE_TYPE.GROUP:
			GroupOnButton.gameObject.SetActive(true);
			break;
		case ACTIVE_TYPE.GUILD:
			GuildOnButton.gameObject.SetActive(true);
			break;
		}
	}

	private void CtrlCloseButton()
	{
		closeButton.OnClickAsObservable().Subscribe(delegate
		{
			SingletonMonoBehaviour<HeaderChatController>.Instance.EnableOtherCamera();
			// The camera is re-enabled before the exit animation starts. By the time the animation
			// callback runs, this component may already be gone, hence the Unity null check before
			// Destroy.
			Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, delegate
			{
				Close();
				if (this != null && base.gameObject != null)
				{
					Destroy(base.gameObject);
				}
			});
		}).AddTo(this);
	}

	private void CtrlTimeLineButton()
	{
		TimelineButton.OnClickAsObservable().Subscribe(delegate
		{
			Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);
			// Opening the timeline resets its unread balloon count.
			Singleton<ChatDataBase>.Instance.ClearTimelineBalloonCount();
			SetActiveButtonTop(ACTIVE_TYPE.TIMELINE);
		}).AddTo(this);
	}

	private void CtrlInfoButton()
	{
		InfoButton.OnClickAsObservable().Subscribe(delegate
		{
			// Event messages are fetched only the first time. The flag lives on the ChatDataBase
			// singleton, so it persists across reopenings of this screen.
			if (!Singleton<ChatDataBase>.Instance.isInviteFlg)
			{
				Singleton<GameChatManager>.Instance.ctrlLogfeed.GetEventMessage();
				Singleton<ChatDataBase>.Instance.isInviteFlg = true;
			}
			// The info controller is re-initialised on every click, not just the first.
			ctrlInviteInfoUI.Init();
			Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.INFO, false, true);
			Singleton<ChatDataBase>.Instance.ClearInviteBalloonCount();
			SetActiveButtonTop(ACTIVE_TYPE.INVITE);
		}).AddTo(this);
	}

	private void CtrlFriendButton()
	{
		FriendButton.OnClickAsObservable().Subscribe(delegate
		{
			Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.FRIEND);
		}).AddTo(this);
	}

	public void OnPushFriendButton()
	{
		AddGroupButton.gameObject.SetActive(false);
		SetActiveButtonUnder(ACTIVE_TYPE.FRIEND);
	}

	private void CtrlGroupButton()
	{
		GroupButton.OnClickAsObservable().Subscribe(delegate
		{
			Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
		}).AddTo(this);
	}

	public void OnPushGroupButton()
	{
		AddGroupButton.gameObject.SetActive(true);
		ctrlGroupListUI.Init();
		SetActiveButtonUnder(ACTIVE_TYPE.GROUP);
	}

	private void CtrlAddFriendButton()
	{
		AddFriendButton.OnClickAsObservable().Subscribe(delegate
		{
			// When CheckPlayerReady returns true, the click is ignored entirely.
			if (!new LobbyString().CheckPlayerReady())
			{
				// The error popup and reconnect fire when the isConnecting field is true or
				// IsConnecting() returns false. If a scene change is in progress, the condition
				// fails and the else branch runs instead.
				if ((Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting()) && !Singleton<GameSceneManager>.Instance.isChanging)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "フレンド情報を取得できません。\n通信環境が良い場所でもう一度お試しください。", null, true);
					Singleton<GameChatManager>.Instance.PowerConnect();
				}
				else
				{
					Singleton<GameChatManager>.Instance.ctrlFriend.GetRecentlyList();
					// FRIEND clears the top highlight while highlighting the friend tab below,
					// then the ADD field opens with the friend-offer controller.
					SetActiveButtonTop(ACTIVE_TYPE.FRIEND);
					SetActiveButtonUnder(ACTIVE_TYPE.FRIEND);
					Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.ADD, false, true);
					ctrlFriendOfferUI.Init();
				}
			}
		}).AddTo(this);
	}

	private void CtrlAddGroupButton()
	{
		AddGroupButton.OnClickAsObservable().Subscribe(delegate
		{
			// A live addPopup blocks a second popup, as does CheckPlayerReady returning true.
			if (!(addPopup != null) && !new LobbyString().CheckPlayerReady())
			{
				if ((Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting()) && !Singleton<GameSceneManager>.Instance.isChanging)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ情報を取得できません。\n通信環境が良い場所でもう一度お試しください。", null, true);
					Singleton<GameChatManager>.Instance.PowerConnect();
				}
				else
				{
					SetActiveButtonUnder(ACTIVE_TYPE.GROUP);
					Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
					GameObject gameObject = UnityEngine.Object.Instantiate(AddGroupPopup);
					// The reference is stored right after instantiation. It marks the popup as
					// open for the guard above.
					addPopup = gameObject;
					gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
					SingletonMonoBehaviour<GroupFocusController>.Instance.FocusSerchGroupButton();
					// The popup receives the friend chat controller, this controller and the group
					// search controller.
					gameObject.GetComponent<AddGroupPopup>().Init(ctrlFriendChatUI, this, ctrlGroupSerchUI);
				}
			}
		}).AddTo(this);
	}

	private void CtrlGuildButton()
	{
		// The guild button is optional. When it is not assigned, no handler is wired.
		if (!(GuildButton == null))
		{
			GuildButton.OnClickAsObservable().Subscribe(delegate
			{
				// Unlike the add-friend and add-group buttons, this handler has no
				// CheckPlayerReady guard.
				if ((Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting()) && !Singleton<GameSceneManager>.Instance.isChanging)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "ユニオン情報を取得できません。\n通信環境が良い場所でもう一度お試しください。", null, true);
					Singleton<GameChatManager>.Instance.PowerConnect();
				}
				else
				{
					Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GUILD);
				}
			}).AddTo(this);
		}
	}

	public void OnPushGuildButton()
	{
		ctrlGuildListUI.Init();
		SetActiveButtonUnder(ACTIVE_TYPE.GUILD);
	}

	/// <summary>
	/// Coroutine that opens a unit list for the current party. The back button and input are
	/// blocked by a collider during the first 0.3 seconds, and then both are restored. The unit
	/// list itself stays open; the collider does not.
	/// </summary>
	public IEnumerator SetUnitSelect(Action<long> act)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		InstanceCollider();
		InstanceUnitList();
		// The party is found by turning CurrentPartyId into an index with GetPartyNum.
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)]);
		UnitListControllerV2.Request request2 = request;
		request2.ChangeCallback = (UnityEngine.Events.UnityAction<UnitListControllerV2.Response>)Delegate.Combine(request2.ChangeCallback, (UnityEngine.Events.UnityAction<UnitListControllerV2.Response>)delegate
		{
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		});
		request2 = request;
		// Both the change and remove callbacks end the unit list. Remove also resets isUnitInit.
		request2.RemoveCallback = (UnityEngine.Events.UnityAction<UnitListControllerV2.Response>)Delegate.Combine(request2.RemoveCallback, (UnityEngine.Events.UnityAction<UnitListControllerV2.Response>)delegate
		{
			Singleton<UnitMainV2Data>.Instance.isUnitInit = false;
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		});
		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(true);
		Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.ChatGuildRaidUnitListEndAction;
		// The caller's callback is handed to the unit list as SortieGuildRaid, which receives a
		// long.
		Singleton<UnitListControllerV2>.Instance.SortieGuildRaid = act;
		Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)];
		yield return new WaitForSeconds(0.3f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		DestroyCollider();
	}

	public GameObject InstanceCollider()
	{
		// The previous collider is destroyed first, so ChatUIObject.Collider never refers to more
		// than one live instance.
		DestroyCollider();
		GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<ChatUIObject>.Instance.ColliderPre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		Singleton<ChatUIObject>.Instance.Collider = gameObject;
		return gameObject;
	}

	public void DestroyCollider()
	{
		if (!(Singleton<ChatUIObject>.Instance.Collider == null))
		{
			Destroy(Singleton<ChatUIObject>.Instance.Collider);
			Singleton<ChatUIObject>.Instance.Collider = null;
		}
	}

	public GameObject InstanceUnitList()
	{
		// Any previous list is destroyed first, and SetSortName runs only after the new list is
		// instantiated.
		DestroyUnitList();
		GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<ChatUIObject>.Instance.UnitListPre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		Singleton<UnitListControllerV2>.Instance.SetSortName();
		Singleton<ChatUIObject>.Instance.UnitList = gameObject;
		return gameObject;
	}

	public void DestroyUnitList()
	{
		if (!(Singleton<ChatUIObject>.Instance.UnitList == null))
		{
			Destroy(Singleton<ChatUIObject>.Instance.UnitList);
			Singleton<ChatUIObject>.Instance.UnitList = null;
		}
	}
}
