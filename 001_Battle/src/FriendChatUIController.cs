/*
 * Runs a one-to-one friend chat panel. Init clears any previous state, registers callbacks on the
 * shared chat managers and starts a coroutine that builds message objects, oldest first, from the
 * per-friend message dictionary in ChatDataBase. Newer messages reach the bottom of the list
 * through onNewMessageReceive, LoopMakeMessage and MakeNewMessage. Pulling the scrollbar to value
 * 1 while it has shrunk calls UpdateOldMessage, which loads or downloads earlier messages and
 * inserts them at the top. messageObjDic records what is on screen and blocks duplicates. The
 * flags isMessageMaking, isDownloadingMessage and isOldMessageUpdating keep these paths from
 * overlapping.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using GuildChat;

public class FriendChatUIController : MonoBehaviour
{
    [SerializeField]
    Text friendNameText;
    [SerializeField]
    InputField_Fix inputField;
    [SerializeField]
    Text inputText;
    [SerializeField]
    Button sendButton;
    [SerializeField]
    Button SettingButton;
    [SerializeField]
    GameObject menuObj;
    [SerializeField]
    Button inviteButton;
    [SerializeField]
    Button pushOnButton;
    [SerializeField]
    Button pushOffButton;
    [SerializeField]
    Button removeButton;
	[SerializeField]
	Button guildInviteButton;
    [SerializeField]
    GameObject InviteLockObj;
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject datePre;
    [SerializeField]
    GameObject myMessagePre;
    [SerializeField]
    GameObject friendMessagePre;
    [SerializeField]
    GameObject createGroupPopup;
	[SerializeField]
	Scrollbar scrollBar;
	[SerializeField]
	GameObject GuildInviteBaseObj;
	/// <summary>
	/// Number of messages the panel treats as displayed. Init sets it to 50, overriding the
	/// serialized value. It grows by the load size when older messages are inserted and by the
	/// number of newly shown ones in MakeNewMessage. CheckMessageCount compares it with the stored
	/// count.
	/// </summary>
	[SerializeField]
	int maxMessageObjCount;

	/// <summary>
	/// Subscriptions made by CtrlButton. They are disposed and cleared at the start of each
	/// CtrlButton call, so a second Init does not leave handlers stacked.
	/// </summary>
	List<IDisposable> buttonDisposableList = new List<IDisposable>();

	/// <summary>
	/// Maps a message num to its on-screen object. EndHistoryNumber is stored with a null value as
	/// a marker that the start of history has been reached. Any key present stops that message from
	/// being built again.
	/// </summary>
	Dictionary<string, GameObject> messageObjDic = new Dictionary<string, GameObject>();

	/// <summary>
	/// Date separator objects. They are destroyed when the list is rebuilt, and CheckAlreadyRead
	/// uses them as a fallback scroll target.
	/// </summary>
	List<GameObject> dateObjList = new List<GameObject>();
	ChatUIController ctrlChatUI;

	/// <summary>
	/// Holds only friend-message components, for UpdateMessageUI and CloseMessageActionButtonObj.
	/// </summary>
	List<MessageBase> messageBaseList = new List<MessageBase>();

	/// <summary>
	/// True from the start of Init until MakeMessageList reports completion.
	/// </summary>
	bool isInit;

	bool isOldMessageUpdating;

	bool isDownloadingMessage;

	bool isMessageMaking;

	public FriendData friendData { get; private set; }

	public bool isChatOpenOk = true;

	/// <summary>
	/// Date of the last message that went through the day-change check. It is reset to the default
	/// DateTime in Init, so the first new message always counts as a new day.
	/// </summary>
	DateTime lastDay = new DateTime();

	/// <summary>
	/// While older messages are walked newest to oldest, this holds the date of the message handled
	/// just before. An old message only gets a separator when its day is earlier than this.
	/// </summary>
	DateTime OneDayAgoDay = new DateTime();

	/// <summary>
	/// Holds one of three states. Empty means not looked up yet. "-1" means reading is finished and
	/// no scroll jump is wanted. Any other value is the id of the first unread message to scroll
	/// to.
	/// </summary>
	string UnreadMessageId = string.Empty;

	/// <summary>
	/// Scrollbar size recorded when older messages were last inserted. More history loads only once
	/// the size drops below 99% of it. For example, with 0.5 the size must fall under 0.495; after
	/// Init it is 1, so any size under 0.99 qualifies.
	/// </summary>
	[SerializeField]
	float preBarSize = 1f;

	/// <summary>
	/// Switches CheckAlreadyRead to only clearing the new-message count, with no scroll jump.
	/// </summary>
	public void ResetUnreadMessageId()
    {
        UnreadMessageId = "-1";
    }

    /// <summary>
    /// Resets the window, scroll position and objects, and points the manager callbacks at this
    /// panel. It then starts the list build; endAction runs when that coroutine ends, or before
    /// StartCoroutine returns if this friend has no stored messages. The balloon count is cleared
    /// and the buttons are rebound.
    /// </summary>
    public void Init(FriendData friend, Action endAction)
    {
        isInit = true;
        UnreadMessageId = string.Empty;
        Singleton<ChatDataBase>.Instance.nowFriendViewId = friend.id.ToString();

		lastDay = new DateTime();
		preBarSize = 1f;
		maxMessageObjCount = 50;

		scrollBar.value = 0;
		// Old message objects must go before messageBaseList is cleared and the list is rebuilt,
		// or leftovers from the previous friend would stay under content.
		DeleteMessageObj();
		messageBaseList.Clear();
		// Comes from the same GameObject and is later handed to GroupCreateController by the
		// invite button.
		ctrlChatUI = this.gameObject.GetComponent<ChatUIController>();
        // Plain assignment replaces any handler left by a previous Init, so the managers only ever
        // call into the friend shown most recently.
        Singleton<GameChatManager>.Instance.ctrlFriend.closeFriendChatCheck = (id) => CheckCloseChatUI(id);
        Singleton<ChatDataBase>.Instance.friendMessageUIUpdate = () => UpdateMessageUI();

		friendNameText.text = friend.userName;
		friendData = friend;
		StartCoroutine(MakeMessageList(() =>
		{
			endAction();
			isInit = false;
		}));

        Singleton<ChatDataBase>.Instance.RemoveFriendMessageBalloonCount(friendData.id.ToString());

        CtrlButton();
	}


    /// <summary>
    /// Called by the friend controller with a friend id. It switches to the timeline only when the
    /// id is this friend and the friend field is the one open.
    /// </summary>
    private void CheckCloseChatUI(string id)
    {
        if(friendData.id.ToString() != id)
        {
            return;
        }
        if(Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.FRIEND)
        {
            return;
        }
        Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);
    }

    /// <summary>
    /// Clears the three friend-controller callbacks so the manager stops calling into this panel;
    /// ReleaseEvent does the same.
    /// </summary>
    public void Cloase()
    {
        Singleton<GameChatManager>.Instance.ctrlFriend.makeChatLog = null;
        Singleton<GameChatManager>.Instance.ctrlFriend.closeFriendChatCheck = null;
        Singleton<GameChatManager>.Instance.ctrlFriend.onNewMessageReceive = null;
    }
    public void ReleaseEvent()
    {
        Singleton<GameChatManager>.Instance.ctrlFriend.makeChatLog = null;
        Singleton<GameChatManager>.Instance.ctrlFriend.closeFriendChatCheck = null;
        Singleton<GameChatManager>.Instance.ctrlFriend.onNewMessageReceive = null;
    }

    /// <summary>
    /// Copies the friend name every frame so a name change on friendData shows up, then checks
    /// whether older history should load.
    /// </summary>
    void Update()
	{
		if(friendNameText == null || friendData == null)
		{
			return;
		}
		friendNameText.text = friendData.userName;

        CheckScrollbar();
	}

	/// <summary>
	/// Loads history only when four things hold: the bar is at value 1, the content overflows (size
	/// below 1), the bar has shrunk under 99% of preBarSize, and the primary mouse button is not
	/// held.
	/// </summary>
	void CheckScrollbar()
	{
		if(scrollBar.value != 1f)
		{
			return;
		}

		if(scrollBar.size == 1f)
		{
			return;
		}

		if(scrollBar.size < preBarSize * 0.99f)
		{
			if(!CheckMessageCount())
			{
				return;
			}
			if(Input.GetMouseButton(0))
			{
				return;
			}
			UpdateOldMessage();
		}
	}

	/// <summary>
	/// Returns true only when the stored message count reaches maxMessageObjCount. For example,
	/// with a window of 50, 49 stored gives false because everything stored is already shown, and
	/// 50 gives true.
	/// </summary>
	bool CheckMessageCount()
	{
		if(!Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.FRIEND))
		{
			return false;
		}
		if(!Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND].ContainsKey(friendData.id.ToString()))
		{
			return false;
		}

		if(Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()].Count <= maxMessageObjCount - 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Stops early if a download or list build is running, or if the end-of-history marker is both
	/// stored and shown. Otherwise it asks LoadMessageData for the window plus one batch.
	/// </summary>
	void UpdateOldMessage()
	{
		if(!Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.FRIEND))
		{
			return;
		}
		if(!Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND].ContainsKey(friendData.id.ToString()))
		{
			return;
		}
		if(isDownloadingMessage || isMessageMaking)
		{
			return;
		}
		var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()];

		// Both the stored and the on-screen end marker are needed; the marker can be stored before
		// CreateOldMessage has recorded it.
		if(messages.ContainsKey(MessageData.EndHistoryNumber) && messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
		{
			return;
		}

		var interval = messages.Count;

		// Set before loading; it holds new-message coroutines back and is cleared at the end of
		// CreateOldMessage.
		isOldMessageUpdating = true;
        var isContainDownloadData = Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.FRIEND, friendData.id, maxMessageObjCount + Singleton<GameChatManager>.Instance.ctrlFriend.MaxOldMessageRecieveCount);

        // When there is no end marker, the oldest stored message (first after sorting by time) is
        // used as the point to fetch earlier ones from. The callback re-reads the dictionary,
        // because the download may have added entries to it.
        if(isContainDownloadData && !messages.ContainsKey(MessageData.EndHistoryNumber))
        {

            var lastMessages = messages.OrderBy(a => a.Value.updatedTime).ToList();
            isDownloadingMessage = true;
            Singleton<GameChatManager>.Instance.ctrlFriend.GetOldMessage(friendData.id, lastMessages[0].Value.num, () =>
            {
                CreateOldMessage(Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()], Singleton<GameChatManager>.Instance.ctrlFriend.MaxOldMessageRecieveCount);
                isDownloadingMessage = false;
            });
        }
        else
        {
            CreateOldMessage(messages, Singleton<GameChatManager>.Instance.ctrlFriend.MaxOldMessageRecieveCount);
        }
    }

    /// <summary>
    /// Takes the newest window-plus-load entries and walks them newest to oldest. Entries already
    /// shown only advance OneDayAgoDay; the rest are built synchronously with isOld so they go to
    /// the top. For example, with window 50 and load 20, it takes 70, skips the 50 already shown
    /// and builds up to 20.
    /// </summary>
    void CreateOldMessage(Dictionary<string, MessageData> messages, int loadCount)
    {
        Dictionary<string, MessageData> mDatas = messages.OrderByDescending(a => a.Value.updatedTime).ToDictionary(k => k.Key, v => v.Value).Take(maxMessageObjCount + loadCount).ToDictionary(k => k.Key, v => v.Value);
        var newMessageCount = 0;
        foreach (var message in mDatas)
        {
            if (message.Value.num == MessageData.EndHistoryNumber)
            {
                if (!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
                {
                    messageObjDic.Add(MessageData.EndHistoryNumber, null);
                }
                continue;
            }

            if (messageObjDic.ContainsKey(message.Value.num))
            {
                OneDayAgoDay = message.Value.updatedTime.Date;
                continue;
            }

            MakeMessage2(message.Value, true);
            OneDayAgoDay = message.Value.updatedTime.Date;
            newMessageCount++;
        }
        // Only when something was added does it record the bar size, widen the window and rebuild
        // the layout at once. It also zeroes the ScrollRect velocity so inertia does not carry the
        // view away from the inserted rows.
        if (newMessageCount > 0)
        {
            preBarSize = scrollBar.size;
            maxMessageObjCount = maxMessageObjCount + loadCount;
            RectTransform rect = content.GetComponent<RectTransform>();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
            ScrollRect _Scroll = content.transform.parent.GetComponent<ScrollRect>();

            if (_Scroll != null)
            {
                _Scroll.velocity = Vector2.zero;
            }
        }

        isOldMessageUpdating = false;
    }

	/// <summary>
	/// The keys are copied first because assigning into the dictionary while enumerating its Keys
	/// would invalidate the enumerator. Null values, such as the end marker, are skipped when
	/// destroying.
	/// </summary>
	void DeleteMessageObj()
	{
		var keys = new List<string>();
		foreach(var item in messageObjDic.Keys)
		{
			keys.Add(item);
		}

		for(var i = 0; i < keys.Count; i++)
		{
			if(messageObjDic[keys[i]] != null)
			{
				GameObject.Destroy(messageObjDic[keys[i]]);
			}
			messageObjDic[keys[i]] = null;
		}

		keys.Clear();

		messageObjDic.Clear();
	}

	/// <summary>
	/// Builds the initial list. It destroys the old separators, waits a frame, sorts by time
	/// ascending and shows the newest window of messages.
	/// </summary>
	IEnumerator MakeMessageList(Action endAction)
	{
		isMessageMaking = true;
		for(var i = 0; i < dateObjList.Count; i++)
		{
			GameObject.Destroy(dateObjList[i]);
			dateObjList[i] = null;
		}

		dateObjList.Clear();
		if(!Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.FRIEND))
		{
			endAction();
			isMessageMaking = false;
			yield break;
		}
		if(!Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND].ContainsKey(friendData.id.ToString()))
		{
			endAction();
			isMessageMaking = false;
			yield break;

		}


		// Waits one frame before reading the dictionary.
		yield return 0;

		var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()];
		var mess = messages.OrderBy(x => x.Value.updatedTime).ToDictionary(k => k.Key, v => v.Value);

		var interval = 0;
		// The window widens to the unread count so every unread message is built, but never past
		// maxLoadMessageCount. For example, with 70 unread and a cap of 100 the window becomes 70;
		// with 150 unread it becomes 100.
		if(Singleton<ChatDataBase>.Instance.newMessageIdDic.ContainsKey(CHAT_TYPE.FRIEND) &&
			Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.FRIEND].ContainsKey(friendData.id.ToString()))
		{
			maxMessageObjCount = maxMessageObjCount < Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.FRIEND][friendData.id.ToString()].Count
								? Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.FRIEND][friendData.id.ToString()].Count
								: maxMessageObjCount;

			if(maxMessageObjCount > Singleton<ChatDataBase>.Instance.maxLoadMessageCount)
			{
				maxMessageObjCount = Singleton<ChatDataBase>.Instance.maxLoadMessageCount;
			}
		}

		RectTransform rect = content.GetComponent<RectTransform>();
		// A negative Skip is treated as zero. For example, 30 messages with a window of 50 gives
		// Skip(-20), which yields all 30.
		Dictionary<string, MessageData> mDatas = mess.Skip(mess.Count - maxMessageObjCount).Take(maxMessageObjCount).ToDictionary(k => k.Key, v => v.Value);

		foreach(var message in mDatas.Values)
		{
			if(message.num == MessageData.EndHistoryNumber)
			{
				if(!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
				{
					messageObjDic.Add(MessageData.EndHistoryNumber, null);
				}
				continue;
			}

			MakeMessage2(message);
			// MakeMessage2 builds synchronously unless an older-message insert is running, so the
			// object is normally present here and its icon can be set immediately.
			if (messageObjDic.ContainsKey(message.num))
			{
				var ctrlBase = messageObjDic[message.num].GetComponent<MessageBase>();
				if (ctrlBase != null)
				{
					ctrlBase.SetIcon();
				}
			}

			// After every fifth message the layout is rebuilt, the unread scroll position is
			// reapplied and the coroutine yields a frame, spreading instantiation over frames.
			if (++interval % 5 == 0)
			{
				LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
				CheckAlreadyRead();

				yield return 0;
			}
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
		CheckAlreadyRead();
		yield return null;
		endAction();
		isMessageMaking = false;
	}
	/// <summary>
	/// Appends the last newMessageCount messages by time, but only while the friend field is open.
	/// Messages already on screen are skipped by MakeMessageCoroutine2.
	/// </summary>
	IEnumerator MakeNewMessage(int newMessageCount)
	{
		isMessageMaking = true;
        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.FRIEND)
        {
            isMessageMaking = false;
            yield break;
        }
        if (!Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.FRIEND))
		{
			isMessageMaking = false;
			yield break;
		}
		if(!Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND].ContainsKey(friendData.id.ToString()))
		{
			isMessageMaking = false;
			yield break;
		}

		yield return 0;

		var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()];
		var mess = messages.OrderBy(x => x.Value.updatedTime).ToDictionary(k => k.Key, v => v.Value);

		var interval = 0;

		var i = mess.Count - newMessageCount;
		var mDatas = mess.Skip(mess.Count - newMessageCount).ToDictionary(k => k.Key, v => v.Value);
		RectTransform rect = content.GetComponent<RectTransform>();

        // Widens the window only by messages not yet shown, so CheckMessageCount keeps comparing
        // against what is actually displayed.
        maxMessageObjCount += mDatas.Where(x => !messageObjDic.ContainsKey(x.Value.num)).Count();
		foreach(var message in mDatas.Values)
		{
			if(message.num == MessageData.EndHistoryNumber)
			{
				if(!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
				{
					messageObjDic.Add(MessageData.EndHistoryNumber, null);
				}
				continue;
			}

            MakeMessage2(message);
			if (messageObjDic.ContainsKey(message.num))
			{
				var ctrlBase = messageObjDic[message.num].GetComponent<MessageBase>();
				if (ctrlBase != null)
				{
					ctrlBase.SetIcon();
				}
			}

            if (++interval % 5 == 0)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
                CheckAlreadyRead();
                yield return null;
            }
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        CheckAlreadyRead();

        // The messages are now visible, so this friend's balloon count is cleared.
        Singleton<ChatDataBase>.Instance.RemoveFriendMessageBalloonCount(friendData.id.ToString());
        yield return null;

		isMessageMaking = false;
	}

    /// <summary>
    /// Fetches pending messages and runs MakeNewMessage on them. It repeats while the response says
    /// more remain. At the end it arms onNewMessageReceive to restart this loop and sets the unread
    /// id to "-1", so later builds do not jump the scroll.
    /// </summary>
    public void LoopMakeMessage()
    {
        Singleton<GameChatManager>.Instance.ctrlFriend.GetMessage(friendData.id, (res) =>
        {
            var disposeList = new CompositeDisposable();

            Observable.FromCoroutine(() => MakeNewMessage(res.newMessageCount)).Subscribe(_ =>
             {
                if (!res.isMessageEnd)
                {
                    LoopMakeMessage();
                }
                else
                {
                    SetMakeMessageEvent();
                    ResetUnreadMessageId();
                }
             }).AddTo(disposeList);

            // Disposing on content disable stops the coroutine and its continuation when the panel
            // is hidden.
            content.OnDisableAsObservable().Subscribe(_ =>
             {
                 disposeList?.Dispose();
             });
        });
    }

    /// <summary>
    /// Instantiates a separator under content. Old ones go to index 0 at the top; new ones stay
    /// where SetParent placed them, as the last child.
    /// </summary>
    void MakeDateObj(DateTime date, bool isOld)
	{
		var dateObj = (GameObject)Instantiate(datePre);
		dateObj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(dateObj, Vector3.one);
		if(isOld)
		{
			dateObj.transform.SetSiblingIndex(0);
		}
		var ctrlDate = dateObj.GetComponent<ChatDateBase>();
		ctrlDate.Init(date);
		dateObjList.Add(dateObj);
	}

    /// <summary>
    /// StartCoroutine runs the body up to its first yield at once, so creation is synchronous
    /// unless it has to wait on isOldMessageUpdating.
    /// </summary>
    void MakeMessage2(MessageData message, bool isOld = false)
    {
        StartCoroutine(MakeMessageCoroutine2(message, isOld));
    }

    IEnumerator MakeMessageCoroutine2(MessageData message, bool isOld)
    {
        if (!isOld)
        {
            // Only messages appended at the bottom wait, frame by frame, until older-message
            // insertion has finished.
            while (isOldMessageUpdating)
            {
                yield return 0;
            }
        }

        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.FRIEND)
        {
            yield break;
        }
        if (messageObjDic.ContainsKey(message.num))
        {
            yield break;
        }

        // A day change means an earlier day for history being walked backwards, and a later day
        // for messages appended forwards.
        var dayUpdate = isOld ? lastDay.Date > message.updatedTime.Date : lastDay.Date < message.updatedTime.Date;
        if (dayUpdate)
        {
            if (!isOld)
            {
                if (messageObjDic.Count > 0)
                {
                    // For new messages, a separator is added only if the message's day is later
                    // than the day of the shown entry whose key sorts last. With nothing shown
                    // yet, a separator is always added.
                    var lastNum = messageObjDic.OrderBy(v => v.Key).Last().Key;
                    if (Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()][lastNum].updatedTime.Date < message.updatedTime.Date)
                    {
                        MakeDateObj(message.updatedTime, isOld);
                    }
                }
                else
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            else
            {
                // For old messages, a separator is added only when the message's day is earlier
                // than the newer neighbour recorded in OneDayAgoDay.
                if (OneDayAgoDay > message.updatedTime.Date)
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            lastDay = message.updatedTime.Date;
        }

		// A guild invite payload becomes an invite card whoever sent it; other messages are split
		// by comparing the sender with the local user id.
		if (isGuildInvite(message.message))
		{
			MakeGuildInviteMessage(message, isOld);
		}
		else
		{
			if (message.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString())
			{
				MakeMyMessage(message, isOld);
			}
			else
			{
				MakeFriendMessage(message, isOld);
			}
		}
    }
    /// <summary>
    /// The received message is not used; each notification starts a full LoopMakeMessage fetch.
    /// </summary>
    public void SetMakeMessageEvent()
    {
        Singleton<GameChatManager>.Instance.ctrlFriend.onNewMessageReceive
                    = (MessageData message) =>
                    {
                        LoopMakeMessage();
                    };
    }
    /// <summary>
    /// Same as MakeMessage2, but it also waits for isMessageMaking. Afterwards it widens the window
    /// by one and clears the friend's new-message count.
    /// </summary>
    void MakeMessage(MessageData message, bool isOld = false)
    {
        StartCoroutine(MakeMessageCoroutine(message, isOld));
    }

    IEnumerator MakeMessageCoroutine(MessageData message, bool isOld)
    {
        if (!isOld)
        {
            while (isOldMessageUpdating)
            {
                yield return 0;
            }
        }

        while (isMessageMaking)
        {
            yield return 0;
        }

        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.FRIEND)
        {
            yield break;
        }
        if (messageObjDic.ContainsKey(message.num))
        {
            yield break;
        }

        var dayUpdate = isOld ? lastDay.Date > message.updatedTime.Date : lastDay.Date < message.updatedTime.Date;
        if (dayUpdate)
        {
            if (!isOld)
            {
                if (messageObjDic.Count > 0)
                {
                    var lastNum = messageObjDic.OrderBy(v => v.Key).Last().Key;
                    if (Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.FRIEND][friendData.id.ToString()][lastNum].updatedTime.Date < message.updatedTime.Date)
                    {
                        MakeDateObj(message.updatedTime, isOld);
                    }
                }
                else
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            else
            {
                if (OneDayAgoDay > message.updatedTime.Date)
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            lastDay = message.updatedTime.Date;
        }

		if (isGuildInvite(message.message))
		{
			MakeGuildInviteMessage(message, isOld);
		}
		else
		{
			if (message.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString())
			{
				MakeMyMessage(message, isOld);
			}
			else
			{
				MakeFriendMessage(message, isOld);
			}
		}
        maxMessageObjCount++;
        Singleton<ChatDataBase>.Instance.ResetNewMessage(CHAT_TYPE.FRIEND, friendData.id.ToString());
    }

    /// <summary>
    /// Own messages use MyData as their profile and get no action-button callback. They go into
    /// messageObjDic but not messageBaseList.
    /// </summary>
    void MakeMyMessage(MessageData data, bool isOld = false)
	{
		var obj = (GameObject)Instantiate(myMessagePre);
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		if(isOld)
		{
			// For history, a message dated the same as lastDay goes to index 1, just below a
			// separator at index 0; otherwise it goes to the very top.
			if(lastDay != data.updatedTime.Date) obj.transform.SetSiblingIndex(0);
			else obj.transform.SetSiblingIndex(1);
		}

		var ctrlMessage = obj.GetComponent<MessageBase>();
		if (!IsBBS(data.message))
		{
			ctrlMessage.Init(Singleton<ChatDataBase>.Instance.MyData, data, null);
		}
		else
		{
			ctrlMessage.InitBBS(Singleton<ChatDataBase>.Instance.MyData, data, null);
		}
		
		messageObjDic.Add(data.num, obj);
	}

	/// <summary>
	/// Returns without creating or recording anything when the sender is not this friend.
	/// </summary>
	void MakeFriendMessage(MessageData data, bool isOld = false)
	{
		if(friendData.id.ToString() != data.senderId)
		{
			return;
		}
		Singleton<ChatDataBase>.Instance.RemoveFriendMessageBalloonCount(friendData.id.ToString());
		var obj = (GameObject)Instantiate(friendMessagePre);
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		if(isOld)
		{
			if(lastDay != data.updatedTime.Date) obj.transform.SetSiblingIndex(0);
			else obj.transform.SetSiblingIndex(1);
		}
		var ctrlMessage = obj.GetComponent<MessageBase>();
		if (!IsBBS(data.message))
		{
			// The close callback lets any friend message close the action buttons on all the
			// others.
			ctrlMessage.Init(friendData, data, CloseMessageActionButtonObj);
		}
		else
		{
			ctrlMessage.InitBBS(friendData, data, CloseMessageActionButtonObj);
		}
		messageObjDic.Add(data.num, obj);
		messageBaseList.Add(ctrlMessage);
	}

	/// <summary>
	/// The invite card shows MyData when the local user sent it and friendData otherwise; the
	/// message and profile are passed to Subscribe in a Model.
	/// </summary>
	void MakeGuildInviteMessage(MessageData data, bool isOld = false)
	{
		Singleton<ChatDataBase>.Instance.RemoveFriendMessageBalloonCount(friendData.id.ToString());

		var obj = (GameObject)Instantiate(GuildInviteBaseObj);
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		if(isOld)
		{
			if(lastDay != data.updatedTime.Date) obj.transform.SetSiblingIndex(0);
			else obj.transform.SetSiblingIndex(1);
		}
		var ctrlMessage = obj.GetComponent<GuildInviteBase>();
		var model = new GuildInviteBase.Model();
		model.message = data;
		model.friend = data.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString() ? Singleton<ChatDataBase>.Instance.MyData : friendData;
		ctrlMessage.Subscribe(model);
		messageObjDic.Add(data.num, obj);
	}

	// BBSならTrue
	bool IsBBS(string message)
	{
		if(message.HasString("bbs@"))
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Registered as friendMessageUIUpdate in Init; refreshes user info on every friend message
	/// component.
	/// </summary>
	void UpdateMessageUI()
	{
		for(var i = 0; i < messageBaseList.Count; i++)
		{
			messageBaseList[i].UpdateUserInfo();
		}
	}
	/// <summary>
	/// An invite is recognised by HasString on the InviteSendData tag.
	/// </summary>
	bool isGuildInvite(string message)
	{
		return message.HasString(GuildChat.InviteSendData.Tag);
	}

    /// <summary>
    /// Destroyed components compare equal to null and are removed; i is decremented so the element
    /// that shifts into the gap is not skipped.
    /// </summary>
    void CloseMessageActionButtonObj()
    {
        for(int i = 0; i < messageBaseList.Count; i++)
        {
            if(messageBaseList[i] == null)
            {
                messageBaseList.RemoveAt(i);
                i--;
                continue;
            }
            messageBaseList[i].CloseActionButtonObj();
        }
    }

	/// <summary>
	/// Skips null entries such as the end marker, and refreshes icons when showing messages.
	/// </summary>
	void MessageObjActive(bool isActive)
	{
		foreach(var message in messageObjDic.Values)
		{
			if(message == null)
			{
				continue;
			}
			message.SetActive(isActive);
			if(isActive)
			{
				var ctrlBase = message.GetComponent<MessageBase>();
				ctrlBase.SetIcon();
			}
		}
	}

	/// <summary>
	/// Runs after each build batch. When the unread message is on screen, content is moved so that
	/// message's y offset becomes the content position. Otherwise it falls back to the separator
	/// farthest from the content origin; for example, separators at -40 and -300 give a content y
	/// of 300. Inertia is then stopped and the new-message count is cleared.
	/// </summary>
	void CheckAlreadyRead()
	{
		if(UnreadMessageId == "-1")
		{
			Singleton<ChatDataBase>.Instance.ResetNewMessage(CHAT_TYPE.FRIEND, friendData.id.ToString());
			return;
		}

		if(UnreadMessageId == string.Empty)
		{
			UnreadMessageId = Singleton<ChatDataBase>.Instance.GetNewMessageId(CHAT_TYPE.FRIEND, friendData.id.ToString());
		}

		if(!string.IsNullOrEmpty(UnreadMessageId))
		{
			if(!messageObjDic.ContainsKey(UnreadMessageId))
			{
				if(dateObjList.Count > 0)
				{
					var dateObj = dateObjList.OrderBy(x => Mathf.Abs(x.transform.localPosition.y)).Last(_ => true);
					Vector3 pos = content.transform.localPosition;
					pos.y = -dateObj.transform.localPosition.y;
					content.transform.localPosition = pos;
				}
			}
			else
			{
				var messageObj = messageObjDic[UnreadMessageId];
				Vector3 pos = content.transform.localPosition;
				pos.y = -messageObj.transform.localPosition.y;
				content.transform.localPosition = pos;

			}
		}
		content.transform.parent.GetComponent<ScrollRect>().velocity = Vector2.zero;
		Singleton<ChatDataBase>.Instance.ResetNewMessage(CHAT_TYPE.FRIEND, friendData.id.ToString());
	}

	/// <summary>
	/// Earlier subscriptions are disposed before rebinding, so each Init leaves one handler per
	/// button.
	/// </summary>
	void CtrlButton()
	{
		for(var i = 0; i < buttonDisposableList.Count; i++)
		{
			buttonDisposableList[i].Dispose();
		}
		buttonDisposableList.Clear();

		CtrlSettingMenuButton();
		CtrlSendButton();
		CtrlInviteButton();
		CtrlPushButton();
		CtrlRemoveButton();
		CtrlGuildInviteButton();
	}

	void CtrlSettingMenuButton()
	{
		// isOpen is captured per CtrlButton call and starts false, so the menu always opens
		// hidden. Clicks toggle it unless CheckPlayerReady returns true.
		bool isOpen = false;
		// Menu off
		if(!isOpen)
		{
			menuObj.SetActive(false);
		}
		else
		{
			menuObj.SetActive(true);
		}


		var disposable = SettingButton.OnClickAsObservable().Subscribe(_ =>
		{
			var ctrlString = new LobbyString();
			if(ctrlString.CheckPlayerReady(null))
			{
				return;
			}
			isOpen = !isOpen;
			// Menu off
			if(!isOpen)
			{
				menuObj.SetActive(false);
			}
			else
			{
				menuObj.SetActive(true);
				pushOffButton.gameObject.SetActive(true);
			}
		});
		buttonDisposableList.Add(disposable);
	}

	void CtrlSendButton()
	{
		var disposable = sendButton.OnClickAsObservable().Subscribe(_ =>
		{
			if(string.IsNullOrEmpty(inputField.text))
			{
				return;
			}

			// When the chat is connecting or not connected, and no scene change is in progress, a
			// notice is shown, a reconnect is forced and nothing is sent. During a scene change
			// the check falls through and the message is sent.
			if(Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting())
			{
				if(!Singleton<GameSceneManager>.Instance.isChanging)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "フレンド情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null,true,null);
					Singleton<GameChatManager>.Instance.PowerConnect();
					return;
				}
			}

			Singleton<GameChatManager>.Instance.ctrlFriend.SendChatMessage(friendData.id.ToString(), inputField.text);
			inputField.text = string.Empty;
			inputText.text = string.Empty;
		}).AddTo(this);
		buttonDisposableList.Add(disposable);

		// Sending on end of edit requires text that is not just whitespace, whereas the button
		// only rejects empty text.
		inputField.onEndEdit.AsObservable().Subscribe(_ =>
		{
			if(inputField.text.Trim().Length < 1)
			{
				return;
			}

			if (Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting())
			{
				if (!Singleton<GameSceneManager>.Instance.isChanging)
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "フレンド情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null,true,null);
					Singleton<GameChatManager>.Instance.PowerConnect();
					return;
				}
			}

            Singleton<GameChatManager>.Instance.ctrlFriend.SendChatMessage(friendData.id.ToString(), inputField.text);
            inputField.text = string.Empty;
            inputText.text = string.Empty;
        }).AddTo(buttonDisposableList);

	}

	void CtrlInviteButton()
	{
		var disposable = inviteButton.OnClickAsObservable().Subscribe(_ =>
		{
			// Refuses to open the group popup once the group count reaches GroupMaxNum. Otherwise
			// the popup is parented to the main canvas.
			if(Singleton<ChatDataBase>.Instance.GroupDic.Count >= Singleton<UserDataController>.Instance.GroupMaxNum)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ数が上限に達しています。",null,true,null);
				return;
			}
			var popup = (GameObject)GameObject.Instantiate(createGroupPopup);
			popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
			popup.GetComponent<GroupCreateController>().Init(this, ctrlChatUI, friendData);
		}).AddTo(this);
		buttonDisposableList.Add(disposable);
	}

	void CtrlPushButton()
	{
		// The off button is always shown; the on button is shown only while isPushOn is set. Each
		// click calls SetPush and flips the on button's visibility.
		pushOffButton.gameObject.SetActive(true);
		if(friendData.isPushOn)
		{
			pushOnButton.gameObject.SetActive(true);
		}
		else
		{
			pushOnButton.gameObject.SetActive(false);
		}
		var disposable = pushOnButton.OnClickAsObservable().Subscribe(_ =>
		{
			Singleton<GameChatManager>.Instance.ctrlFriend.SetPush(friendData.id.ToString(), false, false);
			pushOnButton.gameObject.SetActive(false);
		}).AddTo(this);
		var disposable2 = pushOffButton.OnClickAsObservable().Subscribe(_ =>
		{
			Singleton<GameChatManager>.Instance.ctrlFriend.SetPush(friendData.id.ToString(), false, false);
			pushOnButton.gameObject.SetActive(true);
		}).AddTo(this);
		buttonDisposableList.Add(disposable);
		buttonDisposableList.Add(disposable2);
	}

	/// <summary>
	/// The remove button is optional; removing a friend also returns the view to the timeline.
	/// </summary>
	void CtrlRemoveButton()
	{
		if(removeButton == null)
		{
			return;
		}
		var disposable = removeButton.OnClickAsObservable().Subscribe(_ =>
		{
			Singleton<GameChatManager>.Instance.ctrlFriend.RemoveFriend(friendData.id.ToString());
			Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);
		}).AddTo(this);
		buttonDisposableList.Add(disposable);
	}

	void CtrlGuildInviteButton()
	{
		// ObserveEveryValueChanged checks MyGuild each frame. With no guild, the lock overlay
		// shows and the invite button is disabled.
		Singleton<ChatDataBase>.Instance.ObserveEveryValueChanged(x => x.MyGuild)
		.Select(x => x == null)
		.Subscribe(isLock =>
		{
			InviteLockObj.gameObject.SetActive(isLock);
			this.guildInviteButton.interactable = !isLock;
		})
		.AddTo(buttonDisposableList, this);

		// Clicks pass only when IsButtonPushOk allows them.
		this.guildInviteButton.OnClickAsObservable()
		.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
		.Subscribe(x => 
		{
			createGuildInvitePopup();
		})
		.AddTo(buttonDisposableList, this);
	}

	/// <summary>
	/// Nothing runs until something subscribes. At that point guild membership and role are checked
	/// again, and if they pass, the invite data is sent to this friend as JSON through the normal
	/// chat send.
	/// </summary>
	System.IObservable<Unit> sendGuildInviteMessage()
	{
		return Observable.Create<Unit>(_ =>
		{
			if(Singleton<ChatDataBase>.Instance.MyGuild == null)
			{
				GuildInvitePopup.CreateOneButton("エラー", "ユニオンから脱退させられているため、\nチャットにユニオンへの勧誘を送信できませんでした。");
				return Disposable.Empty;
			}
			var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => x.id == Singleton<GameDataManager>.Instance.userData.Id);
			if(member.role == GuildChat.MEMBER_ROLE.none)
			{
				GuildInvitePopup.CreateOneButton("確認", "ユニオンへの勧誘は、\nユニオンマスターまたは、サブマスターのみ\n行うことが出来ます。");
				return Disposable.Empty;
			}
			var data = new GuildChat.InviteSendData();
			data.guildId = Singleton<ChatDataBase>.Instance.MyGuild.id;
			data.userId = Singleton<GameDataManager>.Instance.userData.Id;
			data.userName = Singleton<GameDataManager>.Instance.userData.UserName;
			string message = data.ConvertJson();
			Singleton<GameChatManager>.Instance.ctrlFriend.SendChatMessage(
				this.friendData.id.ToString(),
				message);
			return Disposable.Empty;
		});
	}


	/// <summary>
	/// Members with role none get an explanation instead; others get a confirmation popup holding
	/// the send observable.
	/// </summary>
	void createGuildInvitePopup()
	{
		var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => x.id == Singleton<GameDataManager>.Instance.userData.Id);
		if(member.role == GuildChat.MEMBER_ROLE.none)
		{
			GuildInvitePopup.CreateOneButton("確認", "ユニオンへの勧誘は、\nユニオンマスターまたは、サブマスターのみ\n行うことが出来ます。");
		}
		else
		{
			var describe = string.Format("{0}を\nユニオンへ勧誘しますか？", friendData.userName);
			GuildInvitePopup.CreateGuildInvite(sendGuildInviteMessage(), null, describe);
		}
	}
	/// <summary>
	/// Parents the target, applies the shared RectTransform setup, moves it to the end of the
	/// sibling order and zeroes sizeDelta.
	/// </summary>
	void InitRectTransform(RectTransform target, Transform parent)
	{
		target.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(target.gameObject, Vector3.one);
		target.SetAsLastSibling();
		target.sizeDelta = Vector2.zero;
	}
}
