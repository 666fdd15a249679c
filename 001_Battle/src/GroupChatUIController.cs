using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using static TogglePopup;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Init fetches FriendChatUIController, ChatUIController and GroupListUIController with
/// GetComponent on this same GameObject and passes the first two to the invite popup, so those
/// components are expected to sit beside this one.
/// </summary>
public class GroupChatUIController : MonoBehaviourCustom
{
    /// <summary>
    /// The tab picks both the parent object for messages (messageContent) and the message filter:
    /// Chat shows GROUP and GROUP_MASTER_CHANGE, Invite shows GROUP_BATTLE_INVITE and
    /// GROUP_END_BATTLE_INVITE (see isCurrentTypeMessage).
    /// </summary>
    public enum TabType
    {
        Chat = 0,
        Invite = 1,
    }

    /// <summary>
    /// Exactly one of the two name layouts is active: the manager one holds the editable
    /// groupNameInput, the general one holds the read-only groupName text. Init chooses by
    /// groupData.role, and Update then re-chooses every frame by comparing the master id with the
    /// local user id.
    /// </summary>
    [SerializeField]
    GameObject managerGroupNameObj;
    [SerializeField]
    GameObject generalGroupNameObj;
    [SerializeField]
    InputField_Fix groupNameInput;
    [SerializeField]
    Text groupName;

    [SerializeField]
    Button changeNameButton;

    /// <summary>
    /// Online count comes from groupData.onlineMenberNum; the total is counted in Update from
    /// members whose isInGroupFlg is set. The manager layout shows the same two numbers in its own
    /// texts.
    /// </summary>
    [SerializeField]
    Text menberNumText;
    [SerializeField]
    Text totalMenberText;

    [SerializeField]
    Text managerMenberNumText;
    [SerializeField]
    Text managerTotalMenberText;

    [SerializeField]
    InputField_Fix inputField;
    [SerializeField]
    Text inputText;

    [SerializeField]
    Button sendButton;

    [SerializeField]
    Button menberButton;
    [SerializeField]
    GameObject menberObj;

    [SerializeField]
    Button SettingButton;

    /// <summary>
    /// When the menu opens, CtrlSettingMenuButton hides the invite, master appointment and kick
    /// buttons unless the local user is the group master.
    /// </summary>
    [SerializeField]
    GameObject menuObj;  // メニュー
    [SerializeField]
    Button inviteButton;
    [SerializeField]
    Button pushOnButton;
    [SerializeField]
    Button pushOffButton;
    [SerializeField]
    Button removeButton;
    [SerializeField]
    Button masterAppButton;
    [SerializeField]
    Button kickButton;


    /// <summary>
    /// Parent for member rows built by MakeMenber; menberObjDic maps each member id string to its
    /// row.
    /// </summary>
    [SerializeField]
    GameObject menberContent;
    [SerializeField]
    GameObject menberPre;
    [SerializeField]
    GameObject chatContent;

    /// <summary>
    /// Date separator prefab placed by MakeDateObj; every instance is also kept in dateObjList so
    /// MakeMessageList can destroy it and CheckAlreadyRead can scroll to it.
    /// </summary>
    [SerializeField]
    GameObject datePre;
    [SerializeField]
    GameObject myMessagePre;
    [SerializeField]
    GameObject groupMessagePre;
    [SerializeField]
    GameObject telopPre;
    [SerializeField]
    GameObject InvitePopupPre;

    [SerializeField]
    GameObject AppKickPre;


    /// <summary>
    /// Scrollbar of the Chat tab; a value of exactly 1 is the position at which CheckScrollbar
    /// starts loading older messages. inviteScrollBar plays the same part for the Invite tab.
    /// </summary>
    [SerializeField]
    Scrollbar scrollBar;
    [SerializeField]
    Scrollbar inviteScrollBar;

    [SerializeField]
    Button ChatOnButton;
    [SerializeField]
    GameObject chatObj;
    [SerializeField]
    Button ChatOffButton;

    [SerializeField]
    Button InviteOnButton;
    [SerializeField]
    GameObject inviteObj;
    [SerializeField]
    Button InviteOffButton;


    /// <summary>
    /// Unread badges on the tab buttons, switched on and off by setBalloon.
    /// </summary>
    [SerializeField]
    GameObject ChatBalloon;
    [SerializeField]
    GameObject InviteBalloon;

    [SerializeField]
    ToggleObject ChatPushToggle;
    [SerializeField]
    ToggleObject InvitePushToggle;

    /// <summary>
    /// False while a tab switch is rebuilding the list; during that time the tab buttons ignore
    /// clicks and push toggle changes are reverted. MakeMessageList's end callback sets it back to
    /// true both in Init and after a tab switch.
    /// </summary>
    public bool isChatOpenOk = true;

    /// <summary>
    /// Group on screen, set only by Init; Update does nothing while it is null.
    /// </summary>
    public GroupData groupData { get; private set; }

    /// <summary>
    /// Member rows keyed by member id; messageObjDic holds message objects keyed by message num,
    /// and the key MessageData.EndHistoryNumber maps to null as a marker that the start of the
    /// history is on screen. Code that walks its values skips that null.
    /// </summary>
    Dictionary<string, GameObject> menberObjDic = new Dictionary<string, GameObject>();
    Dictionary<string, GameObject> messageObjDic = new Dictionary<string, GameObject>();

    /// <summary>
    /// Button subscriptions disposed at the start of CtrlButton, so a second Init replaces the
    /// click handlers instead of stacking them.
    /// </summary>
    List<IDisposable> buttonDisposableList = new List<IDisposable>();

    /// <summary>
    /// Date separators of the current list; DeleteAllObj leaves them alone and MakeMessageList
    /// destroys them before a rebuild.
    /// </summary>
    List<GameObject> dateObjList = new List<GameObject>();

    /// <summary>
    /// Number of messages the window should hold. Init sets 50, MakeMessageList may raise it to the
    /// unread count (capped at maxLoadMessageCount), each old-message load adds its batch size, and
    /// each appended message adds one.
    /// </summary>
    [SerializeField]
    int maxMessageObjCount;
    FriendChatUIController ctrlFriendChatUI;
    ChatUIController ctrlChatUI;
    GroupListUIController ctrlGroupListUI;

    /// <summary>
    /// isInit is true from the start of Init until the first list is built. isOldMessageUpdating
    /// makes non-old message coroutines wait while old ones are inserted at the top.
    /// isDownloadingMessage is true while the server is asked for older history. isMessageMaking is
    /// true while MakeMessageList or MakeNewMessage runs, and it blocks old-message loads and tab
    /// switches.
    /// </summary>
    bool isInit;
    bool isOldMessageUpdating;
    bool isDownloadingMessage;
    bool isMessageMaking;

    [SerializeField]
    GameObject GuildInviteBaseObj;
    [SerializeField]
    GameObject inviteContent;
    [SerializeField]
    Button guildInviteButton;
    [SerializeField]
    GameObject InviteLockObj;

    /// <summary>
    /// MessageBase of every message from another user (text or battle invite), used by
    /// UpdateMessageUI and CloseMessageActionButtonObj; entries whose objects have been destroyed
    /// compare equal to null and are pruned inside those loops.
    /// </summary>
    List<MessageBase> messageBaseList = new List<MessageBase>();

    /// <summary>
    /// Date boundary of the last separator decision. A fresh DateTime is the minimum date, so the
    /// first message placed after Init or a tab switch always counts as a new day.
    /// </summary>
    DateTime lastDay = new DateTime();
    /// <summary>
    /// Date of the previous, newer message handled by CreateOldMessage; an old message gets its own
    /// separator only when its date is earlier than this.
    /// </summary>
    DateTime OneDayAgoDay = new DateTime();              // 一日前

    /// <summary>
    /// Three states: empty means not looked up yet, "-1" means the unread position has been handled
    /// and only counts are reset, any other value is the num of the first unread message to scroll
    /// to.
    /// </summary>
    string UnreadMessageId = string.Empty;        // 新しい未読メッセージid

    /// <summary>
    /// Scrollbar size recorded after the last old-message load; CheckScrollbar loads again only
    /// once the size drops below 99% of it. Init and the Chat tab switch reset it to 1.
    /// </summary>
    [SerializeField]
    float preBarSize = 1;
    float preInviteBarSize = 1;

    /// <summary>
    /// Read each time it is used, so objects created after a tab switch go under the new tab's
    /// content.
    /// </summary>
    GameObject messageContent
    {
        get
        {
            return currentTab == TabType.Chat ? chatContent : inviteContent;
        }
    }

    /// <summary>
    /// Per-frame refresh: member counts, the name layout by master status, the displayed name, and
    /// both scrollbar checks.
    /// </summary>
    void Update()
    {
        if (groupData == null)
        {
            return;
        }

        // Member counts come from GroupInfoDic, so nothing is refreshed until ChatDataBase holds
        // this group's info.
        if (!Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
        {
            return;
        }

        // Counts only members still in the group; for example, three stored members with one
        // having left give a total of 2.
        int totalMenberNum = 0;

        foreach (GroupMenberData menber in Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.Values)
        {
            if (menber.isInGroupFlg)
            {
                totalMenberNum += 1;
            }
        }

        menberNumText.text = groupData.onlineMenberNum.ToString();
        totalMenberText.text = totalMenberNum.ToString();

        managerMenberNumText.text = groupData.onlineMenberNum.ToString();
        managerTotalMenberText.text = totalMenberNum.ToString();

        if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
        {
            string masterId = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].GetMasterId();
            // The layout is re-chosen every frame from GroupInfoDic, so a master change reaches
            // the UI without Init. The input text is copied only while the manager layout is still
            // inactive, so what the user is typing is not overwritten on every following frame.
            if (masterId == Singleton<UserDataController>.Instance.Id.ToString())
            {
                if (!managerGroupNameObj.GetActive())
                {
                    groupNameInput.text = groupData.groupName;
                }
                managerGroupNameObj.SetActive(true);
                generalGroupNameObj.SetActive(false);
            }
            else
            {
                managerGroupNameObj.SetActive(false);
                generalGroupNameObj.SetActive(true);
            }
        }

        groupName.text = groupData.groupName;

        // Both checks run each frame; each returns at once while its scrollbar is not active in
        // the hierarchy, so only the visible tab can trigger a load.
        CheckScrollbar();
        CheckInviteScrollbar();
    }

    /// <summary>
    /// The "-1" marker makes the next CheckAlreadyRead skip scrolling and only clear the
    /// new-message state; LoopMakeMessage sets it once the server reports no more messages.
    /// </summary>
    public void ResetUnreadMessageId()
    {
        UnreadMessageId = "-1";
    }

    /// <summary>
    /// Opens the screen for a group. State and the current tab are set before anything reads them,
    /// the badge for the Chat type is cleared before setBalloon draws it, old objects are destroyed
    /// before new ones are built, and endAction runs only after MakeMessageList finishes.
    /// </summary>
    public void Init(GroupData data, Action endAction)
    {

        isInit = true;

        // Empty forces CheckAlreadyRead to ask ChatDataBase for the first unread id of this group
        // again.
        UnreadMessageId = string.Empty;

        Singleton<ChatDataBase>.Instance.nowGroupViewId = data.id.ToString();

        lastDay = new DateTime();
        
        preBarSize = 1;                   

        // Starting window of 50 messages; scrolling up adds MaxOldMessageRecieveCount per load.
        maxMessageObjCount = 50;
        scrollBar.value = 0;

        this.groupData = data;
        currentTab = TabType.Chat;

        ctrlFriendChatUI = this.gameObject.GetComponent<FriendChatUIController>();
        ctrlChatUI = this.gameObject.GetComponent<ChatUIController>();
        ctrlGroupListUI = this.gameObject.GetComponent<GroupListUIController>();

        // Routes member updates to MakeMenberList and message UI updates to UpdateMessageUI. Close
        // and ReleaseEvent clear the ctrlGroup callbacks but leave groupMessageUIUpdate set.
        Singleton<GameChatManager>.Instance.ctrlGroup.menberUpdate = MakeMenberList;
        Singleton<ChatDataBase>.Instance.groupMessageUIUpdate = UpdateMessageUI;

        // currentTab was set to Chat just above, so this clears the GROUP badge count before
        // setBalloon shows the badges.
        Singleton<ChatDataBase>.Instance.RemoveGroupMessageBalloonCount(groupData.id.ToString(), getCurrentChatType());

        setTab(currentTab);
        setBalloon();

        // Initial name layout comes from the role in groupData; Update later switches it by
        // comparing master ids.
        if (data.role == GROUP_ROLE.MANAGER)
        {
            managerGroupNameObj.SetActive(true);
            generalGroupNameObj.SetActive(false);
        }
        else
        {
            managerGroupNameObj.SetActive(false);
            generalGroupNameObj.SetActive(true);
        }

        groupName.text = data.groupName;
        groupNameInput.text = data.groupName;

        SettingButton.interactable = true;
        groupNameInput.interactable = true;

        DeleteAllObj();

        MakeMenberList();

        // isChatOpenOk returns to true and isInit is cleared only inside this callback, which
        // MakeMessageList also calls on its early exits when nothing is stored.
        StartCoroutine(MakeMessageList(() =>
        {
            isChatOpenOk = true;
            endAction();
            isInit = false;
            return;
        }
        ));

        CtrlButton();
    }

    /// <summary>
    /// Clears the three ctrlGroup callbacks so a closed screen stops reacting to chat log, member
    /// and new-message events; ReleaseEvent clears the same three.
    /// </summary>
    public void Close()
    {
        Singleton<GameChatManager>.Instance.ctrlGroup.makeChatLog = null;
        Singleton<GameChatManager>.Instance.ctrlGroup.menberUpdate = null;
        Singleton<GameChatManager>.Instance.ctrlGroup.onNewMessageReceive = null;
    }

    public void ReleaseEvent()
    {
        Singleton<GameChatManager>.Instance.ctrlGroup.makeChatLog = null;
        Singleton<GameChatManager>.Instance.ctrlGroup.menberUpdate = null;
        Singleton<GameChatManager>.Instance.ctrlGroup.onNewMessageReceive = null;
    }

    /// <summary>
    /// Starts an old-message load when the chat scrollbar sits at value 1 and has shrunk since the
    /// last load. Example: with preBarSize 0.5 a load starts only once the size is below 0.495,
    /// provided enough messages are stored and no mouse button is held.
    /// </summary>
    void CheckScrollbar()
    {
        if (!scrollBar.gameObject.activeInHierarchy)
        {
            return;
        }
        if (scrollBar.value != 1)
        {
            return;
        }
        // A size of 1 means the whole content fits in the view, so there is nothing to scroll back
        // through.
        if (scrollBar.size == 1)
        {
            return;   //一度も上スクロールなしって感じ
        }

        if (scrollBar.size < preBarSize * 0.99f)   // 0.99
        {
            if (!CheckMessageCount()) return;
            // Holding the button only postpones the load: Update calls this again each frame and
            // loads after release if the conditions still hold.
            if (Input.GetMouseButton(0)) return; // マウスをポチッてたら読み込まない
            UpdateOldMessage();
        }

    }

    /// <summary>
    /// Same rule for the invite tab with a 95% threshold and no full-size check; starting from
    /// preInviteBarSize 1, a size below 0.95 triggers a load.
    /// </summary>
    void CheckInviteScrollbar()
    {
        if (!inviteScrollBar.gameObject.activeInHierarchy)
        {
            return;
        }
        if (inviteScrollBar.value != 1)
        {
            return;
        }

        if (inviteScrollBar.size < preInviteBarSize * 0.95f)   //0.95
        {
            if (!CheckMessageCount()) return;
            if (Input.GetMouseButton(0)) return; // マウスをポチッてたら読み込まない
            UpdateOldMessage();
        }
    }

    /// <summary>
    /// True only when the stored count of this group's messages (all types, not just the current
    /// tab) is at least maxMessageObjCount. With a window of 50, 49 stored gives false and 50 gives
    /// true.
    /// </summary>
    bool CheckMessageCount()
    {
        if (
            !Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.GROUP)
        )
        { // チャットメッセージがねぇ
            return false;
        }
        if (
            !Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        { //　このグループと一致するメッセージがねぇ
            return false;
        }
        if (
            Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()].Count <= maxMessageObjCount - 1
        )
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads messages older than those on screen: it first asks ChatDataBase to read a larger
    /// window from storage, then either fetches older history from the server or builds directly
    /// from what is stored.
    /// </summary>
    void UpdateOldMessage()
    {

        if (
            !Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.GROUP)
        )
        {
            return;
        }
        if (
            !Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        {
            return;
        }
        // Skips while a server fetch or a list build is running, so loads cannot overlap; Update
        // simply tries again on a later frame.
        if (isDownloadingMessage || isMessageMaking)
        {
            return;
        }

        Dictionary<string, MessageData> messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()];

        // The end marker both stored and on screen means the oldest message is already shown.
        if (
            messages.ContainsKey(MessageData.EndHistoryNumber) 
            && messageObjDic.ContainsKey(MessageData.EndHistoryNumber)
        )
        {
            return;
        }

        int mLastCount = messages.Count;
        // Cleared at the end of CreateOldMessage; until then, new-message coroutines started by
        // MakeMessage2 without isOld wait before creating anything.
        isOldMessageUpdating = true;

        // Both stores are asked for window plus one batch, for example 50 + 20 = 70 entries.
        bool isReadMessage = Singleton<ChatDataBase>.Instance.LoadMessageData(CHAT_TYPE.GROUP, groupData.id, maxMessageObjCount + Singleton<GameChatManager>.Instance.ctrlGroup.MaxOldMessageRecieveCount);
        Singleton<ChatDataBase>.Instance.LoadGroupInviteMessageData(groupData.id, maxMessageObjCount + Singleton<GameChatManager>.Instance.ctrlGroup.MaxOldMessageRecieveCount);

        if (
            isReadMessage
            && !messages.ContainsKey(MessageData.EndHistoryNumber)
        )
        {
            // Sorted oldest first, so element 0's num is the anchor from which GetOldMessage
            // requests older messages.
            var sortedMessageDic = messages
                .OrderBy((a) => a.Value.updatedTime)
                .ToList();
            isDownloadingMessage = true;
            Singleton<GameChatManager>.Instance.ctrlGroup.GetOldMessage(groupData.id, sortedMessageDic[0].Value.num,
                () =>
                {
                    // The callback rebuilds from the ChatDataBase entry as it stands when the
                    // server answers, then lets the next load through.
                    CreateOldMessage(Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()],
                        Singleton<GameChatManager>.Instance.ctrlGroup.MaxOldMessageRecieveCount);

                    isDownloadingMessage = false;
                }
            );
        }
        else
        {
            CreateOldMessage(messages, Singleton<GameChatManager>.Instance.ctrlGroup.MaxOldMessageRecieveCount);

        }
    }

    /// <summary>
    /// Adds up to loadCount older messages at the top. Example: window 50, loadCount 20 and 100
    /// stored messages of the tab's types: the newest 70 are taken newest first, the 50 already on
    /// screen are skipped, and the next 20 are each inserted at index 0 or 1, so the oldest ends up
    /// on top.
    /// </summary>
    void CreateOldMessage(Dictionary<string, MessageData> messages, int loadCount)
    {
        messages = messages
            .Where(x => isCurrentTypeMessage(x.Value))
            .ToDictionary(x => x.Key, x => x.Value);

        var sortedMessageDic = messages
            .OrderByDescending(a => a.Value.updatedTime)
            .ToDictionary(k => k.Key, v => v.Value);

        Dictionary<string, MessageData> mDatas = sortedMessageDic
            .Take(maxMessageObjCount + loadCount)
            .ToDictionary(k => k.Key, v => v.Value);

        int count = 0;
        foreach (MessageData message in mDatas.Values)
        {
            if (message.num == MessageData.EndHistoryNumber)
            {
                if (!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
                {
                    messageObjDic.Add(MessageData.EndHistoryNumber, null);
                }
                continue;
            }

            // Skipped messages still move OneDayAgoDay, so the first new insertion is compared
            // with the date of the oldest message already on screen.
            if (messageObjDic.ContainsKey(message.num))
            {
                OneDayAgoDay = message.updatedTime.Date;

                continue;
            }

            // With isOld the coroutine has no wait before its first yield, so StartCoroutine
            // builds the object right here and OneDayAgoDay is updated after placement.
            MakeMessage2(message, true);
            OneDayAgoDay = message.updatedTime.Date;

            count++;
        }
        // The bar size becomes the new baseline only when something was added, so an empty load
        // does not reset the threshold.
        if (count != 0)
        {
            if (currentTab == TabType.Chat)
            {
                preBarSize = scrollBar.size;
            }
            if (currentTab == TabType.Invite)
            {
                preInviteBarSize = inviteScrollBar.size;
            }
        }

        // Rebuilding the layout at once and zeroing the ScrollRect velocity keep scroll inertia
        // from moving the view after the content above it grew.
        RectTransform rect = messageContent.GetComponent<RectTransform>();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        ScrollRect scrollRect = messageContent.transform.parent.GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.velocity = Vector2.zero;
        }


        // Grows by the full batch size, for example 50 becomes 70, and that number is the bar
        // CheckMessageCount applies to the next load.
        maxMessageObjCount += loadCount;
        isOldMessageUpdating = false;
    }

    /// <summary>
    /// Destroys member rows and message objects and empties both dictionaries; the null end marker
    /// is skipped. Date separators are not touched here.
    /// </summary>
    void DeleteAllObj()
    {
        List<GameObject> destroyObj = new List<GameObject>();

        foreach (GameObject obj in menberObjDic.Values)
        {
            destroyObj.Add(obj);
        }
        foreach (GameObject obj in messageObjDic.Values)
        {
            destroyObj.Add(obj);
        }

        for (int i = 0; i < destroyObj.Count; i++)
        {
            if (destroyObj[i] != null)
            {
                Destroy(destroyObj[i]);
            }

            destroyObj[i] = null;
        }

        destroyObj.Clear();

        menberObjDic.Clear();
        messageObjDic.Clear();
    }

    //メンバー
    void MakeMenberList()
    {
        // Starts the coroutine; this plain method is what Init registers as the member update
        // callback.
        StartCoroutine(MakeMenberListCoroutine());
    }
    /// <summary>
    /// Destroys every existing row, then builds one member per frame. If a second run starts while
    /// one is still going, MakeMenber's id check keeps the two from adding the same member twice.
    /// </summary>
    IEnumerator MakeMenberListCoroutine()
    {
        List<GameObject> objList = new List<GameObject>();
        foreach (GameObject obj in menberObjDic.Values)
        {
            objList.Add(obj);
        }
        for (int i = 0; i < objList.Count; i++)
        {
            Destroy(objList[i]);
            objList[i] = null;
        }
        objList.Clear();
        menberObjDic.Clear();

        if (!Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
        {
            yield break;
        }

        Dictionary<string, GroupMenberData> menbers = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member;
        foreach (GroupMenberData menber in menbers.Values)
        {
            MakeMenber(menber);
            yield return 0;
        }
    }
    /// <summary>
    /// Members who have left and ids that already have a row produce nothing.
    /// </summary>
    void MakeMenber(GroupMenberData data)
    {
        if (!data.isInGroupFlg)  //参加してナッシング
        {
            return;
        }
        if (menberObjDic.ContainsKey(data.id.ToString()))
        {
            return;
        }

        GameObject menberObj = UnityEngine.Object.Instantiate(menberPre);
        menberObj.transform.SetParent(menberContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(menberObj, Vector3.one);

        GroupMenberBase ctrlBase = menberObj.GetComponent<GroupMenberBase>();
        ctrlBase.Init(data);

        menberObjDic.Add(data.id.ToString(), menberObj);
    }

    // メッセージ
    IEnumerator MakeMessageList(System.Action endAction)
    {

        // Builds the visible window: the last maxMessageObjCount messages of the tab's types in
        // time order. Example: 120 stored with a window of 50 skips 70 and shows the newest 50
        // oldest first; with only 20 stored the skip is negative, skips nothing and all 20 appear.
        isMessageMaking = true;


        // Separators from the previous list are destroyed here because DeleteAllObj does not
        // handle them.
        for (int i = 0; i < dateObjList.Count; i++)
        {
            Destroy(dateObjList[i]);
            dateObjList[i] = null;
        }
        dateObjList.Clear();

        if (
            !Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.GROUP)
        )
        {
            // endAction still runs on this early exit, so callers such as a tab switch get
            // isChatOpenOk back.
            endAction();

            isMessageMaking = false;
            yield break;
        }
        if (
            !Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        {
            endAction();
            isMessageMaking = false;
            yield break;
        }

        yield return 0;

        var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()];
        messages = messages
            .Where(x => isCurrentTypeMessage(x.Value))
            .ToDictionary(x => x.Key, x => x.Value);

        var sortedMessageDic = messages
            .OrderBy((a) => a.Value.updatedTime)
            .ToDictionary(k => k.Key, v => v.Value);

        int count = 0;
        if (
            Singleton<ChatDataBase>.Instance.newMessageIdDic.ContainsKey(CHAT_TYPE.GROUP) &&
            Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        {
            // The window widens to hold every unread message but not beyond maxLoadMessageCount.
            // Example: window 50 with 80 unread and a cap of 100 gives 80; with 30 unread it stays
            // 50.
            maxMessageObjCount =
                maxMessageObjCount < Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.GROUP][groupData.id.ToString()].Count ?
                Singleton<ChatDataBase>.Instance.newMessageIdDic[CHAT_TYPE.GROUP][groupData.id.ToString()].Count : maxMessageObjCount;
            if (maxMessageObjCount > Singleton<ChatDataBase>.Instance.maxLoadMessageCount)
            {
                maxMessageObjCount = Singleton<ChatDataBase>.Instance.maxLoadMessageCount;
            }
        }

        RectTransform rect = messageContent.GetComponent<RectTransform>();

        var mDatas = sortedMessageDic
            .Skip(sortedMessageDic.Count() - maxMessageObjCount)
            .Take(maxMessageObjCount)
            .ToDictionary(k => k.Key, v => v.Value);

        foreach (MessageData message in mDatas.Values)
        {
            if (message.num == MessageData.EndHistoryNumber)
            {
                if (!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
                {
                    messageObjDic.Add(MessageData.EndHistoryNumber, null);
                }
                continue;
            }

            // Without isOld the coroutine waits only while isOldMessageUpdating is set; otherwise
            // it creates the object before returning, so the lookup just below finds it and
            // SetIcon runs.
            MakeMessage2(message);
            if (messageObjDic.ContainsKey(message.num))
            {
                MessageBase ctrlBase = messageObjDic[message.num].GetComponent<MessageBase>();
                if (ctrlBase != null)
                {
                    ctrlBase.SetIcon();
                }
            }
            count += 1;

            // Every fifth message the layout is rebuilt, the view is moved to the unread message,
            // and one frame is yielded. With 12 messages the pauses fall after 5 and 10, and the
            // final rebuild covers all 12.
            if (count % 5 == 0)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
                CheckAlreadyRead();
                yield return null;
            }
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);

        CheckAlreadyRead();

        yield return null;

        endAction();

        isMessageMaking = false;
    }

    /// <summary>
    /// Appends the newest newMessageCount messages of the tab's types. Example: 60 sorted with
    /// newMessageCount 3 skips 57 and builds the last 3; a count larger than the list makes the
    /// skip negative and takes everything.
    /// </summary>
    public IEnumerator MakeNewMessage(int newMessageCount)
    {
        isMessageMaking = true;

        // Nothing is built unless the group field is the one open.
        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.GROUP)
        {
            isMessageMaking = false;
            yield break;
        }

        if (
            !Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.GROUP)
        )
        {
            isMessageMaking = false;
            yield break;
        }
        if (
            !Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        {
            isMessageMaking = false;
            yield break;
        }

        yield return null;

        var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()];
        messages = messages
            .Where(x => isCurrentTypeMessage(x.Value))
            .ToDictionary(x => x.Key, x => x.Value);

        var sortedMessageDic = messages
            .OrderBy((a) => a.Value.updatedTime)
            .ToDictionary(k => k.Key, v => v.Value);

        int count = 0;

        int skipCount = sortedMessageDic.Count - newMessageCount;
        var mDatas = sortedMessageDic
            .Skip(skipCount)
            .ToDictionary(k => k.Key, v => v.Value);


        RectTransform rect = messageContent.GetComponent<RectTransform>();

        // Only messages not yet on screen widen the window; 3 new messages of which one is already
        // shown add 2.
        maxMessageObjCount += mDatas.Where(x => !messageObjDic.ContainsKey(x.Value.num)).Count();

        foreach (MessageData message in mDatas.Values)
        {
            if (message.num == MessageData.EndHistoryNumber)
            {
                if (!messageObjDic.ContainsKey(MessageData.EndHistoryNumber))
                {
                    messageObjDic.Add(MessageData.EndHistoryNumber, null);
                }
                continue;
            }

            MakeMessage2(message);
            if (messageObjDic.ContainsKey(message.num))
            {
                MessageBase ctrlBase = messageObjDic[message.num].GetComponent<MessageBase>();
                if (ctrlBase != null)
                {
                    ctrlBase.SetIcon();
                }
            }
            count += 1;

            if (count % 5 == 0)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
                CheckAlreadyRead();
                yield return null;
            }
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);

        CheckAlreadyRead();

        // After the append, this tab's badge count is cleared and the badges are redrawn.
        CHAT_TYPE removeBalloonType = currentTab == TabType.Chat ? CHAT_TYPE.GROUP : CHAT_TYPE.GROUP_BATTLE_INVITE;
        Singleton<ChatDataBase>.Instance.RemoveGroupMessageBalloonCount(groupData.id.ToString(), removeBalloonType);
        setBalloon();

        yield return null;

        isMessageMaking = false;
    }

    /// <summary>
    /// Fetches new messages through ctrlGroup.GetMessage and appends them with MakeNewMessage.
    /// Observable.FromCoroutine signals once the coroutine finishes, and then the loop fetches
    /// again unless the server marks the batch as the last. At the end it re-registers the receive
    /// callback and sets the "-1" unread marker.
    /// </summary>
    public void LoopMakeMessage()
    {
        Singleton<GameChatManager>.Instance.ctrlGroup.GetMessage(groupData.id, (res) =>
        {
            CompositeDisposable disposeList = new CompositeDisposable();

            Observable.FromCoroutine(() => MakeNewMessage(res.newMessageCount))
                .Subscribe(_ =>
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
                })
                .AddTo(disposeList);

            // When messageContent is disabled the composite is disposed, which cancels a running
            // MakeNewMessage and stops the fetch loop.
            messageContent
                .OnDisableAsObservable()
                .Subscribe(_ =>
                {
                    if (disposeList != null)
                    {
                        disposeList.Dispose();
                    }
                });

        });
    }

    /// <summary>
    /// New-day separators go at the end of the list; old ones go to index 0, directly above the
    /// older message that follows them.
    /// </summary>
    void MakeDateObj(DateTime date, bool isOld)
    {
        GameObject dateObj = UnityEngine.Object.Instantiate(datePre);
        dateObj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(dateObj, Vector3.one);

        if (isOld)
        {
            dateObj.transform.SetSiblingIndex(0);
        }

        ChatDateBase ctrlDate = dateObj.GetComponent<ChatDateBase>();
        ctrlDate.Init(date);

        dateObjList.Add(dateObj);
    }

    /// <summary>
    /// Thin starter for MakeMessageCoroutine2. Unlike MakeMessage it neither waits on
    /// isMessageMaking nor filters by tab, touches badges or counts, because its callers filter and
    /// count themselves.
    /// </summary>
    void MakeMessage2(MessageData message, bool isOld = false)
    {
        StartCoroutine(MakeMessageCoroutine2(message, isOld));
    }

    /// <summary>
    /// Places one message object, with a date separator first when the day changes. It quits if the
    /// group field is not open, if the num is already shown, or if the message belongs to another
    /// group.
    /// </summary>
    IEnumerator MakeMessageCoroutine2(MessageData message, bool isOld)
    {
        if (!isOld)
        {
            while (isOldMessageUpdating)
            {
                yield return 0;
            }
        }

        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.GROUP)
        {
            yield break;
        }
        if (messageObjDic.ContainsKey(message.num))
        {
            yield break;
        }
        if (message.id != groupData.id.ToString())
        {
            yield break;
        }

        // A new message starts a day when it is later than lastDay, an old one when it is earlier.
        // After a reset lastDay is the minimum date, so the first new message always qualifies.
        bool isDateUpdate = isOld ? lastDay.Date > message.updatedTime.Date : lastDay.Date < message.updatedTime.Date;
        if (isDateUpdate)
        {
            if (!isOld)
            {
                if (messageObjDic.Count > 0)
                {
                    // Message keys are compared as strings to pick the last shown message, and a
                    // separator is made only when that message's date is earlier than this one's.
                    string lastNum = messageObjDic
                        .OrderBy((v) => v.Key).Last().Key;
                    DateTime beforeUpdatedTime = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()][lastNum].updatedTime;
                    if (beforeUpdatedTime.Date < message.updatedTime.Date)
                    {
                        MakeDateObj(message.updatedTime, isOld);
                    }
                }
                else
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            else if (OneDayAgoDay > message.updatedTime.Date)
            {
                MakeDateObj(message.updatedTime, isOld);
            }
            lastDay = message.updatedTime.Date;
        }

        //グループチャットかどうか
        if (message.type == CHAT_TYPE.GROUP)
        {
            if (ZalviNixExtensions.HasString(message.message, GuildChat.InviteSendData.Tag))
            {
                //ユニオンの招待かどうか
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
                    MakeOtherMessage(message, isOld);
                }
            }
        }
        //バトル招待かどうか
        else if (message.type == CHAT_TYPE.GROUP_BATTLE_INVITE || message.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE)
        {
            if (message.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString())
            {
                MakeMyGroupInviteMessage(message, isOld);
            }
            else
            {
                MakeOtherGroupInviteMessage(message, isOld);
            }
        }
        //マスター権限譲渡かどうか
        else
        {
            MakeMasterChangeMessage(message, isOld);
        }
    }

    /// <summary>
    /// The received message itself is not used; each arrival starts a fetch loop that appends
    /// whatever ctrlGroup returns.
    /// </summary>
    public void SetMakeMessageEvent()
    {
        Singleton<GameChatManager>.Instance.ctrlGroup.onNewMessageReceive = ((MessageData message) =>
        {
            LoopMakeMessage();
        });
    }

    /// <summary>
    /// Variant of MakeMessage2 that also waits for isMessageMaking, clears this tab's badge, drops
    /// messages of the other tab, adds one to the window per message and resets the new-message
    /// state.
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

        if (Singleton<ChatUIObject>.Instance.NowField != CHAT_TYPE.GROUP)
        {
            yield break;
        }
        if (messageObjDic.ContainsKey(message.num))
        {
            yield break;
        }
        if (message.id != groupData.id.ToString())
        {
            yield break;
        }

        Singleton<ChatDataBase>.Instance.RemoveGroupMessageBalloonCount(groupData.id.ToString(), getCurrentChatType());
        setBalloon();

        if (!isCurrentTypeMessage(message))
        {
            yield break;
        }

        bool isDateUpdate = isOld ? lastDay.Date > message.updatedTime.Date : lastDay.Date < message.updatedTime.Date;
        if (isDateUpdate)
        {
            if (!isOld)
            {
                if (messageObjDic.Count > 0)
                {
                    string lastNum = messageObjDic
                        .OrderBy((v) => v.Key).Last().Key;
                    DateTime beforeUpdatedTime = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()][lastNum].updatedTime;
                    if (beforeUpdatedTime.Date < message.updatedTime.Date)
                    {
                        MakeDateObj(message.updatedTime, isOld);
                    }
                }
                else
                {
                    MakeDateObj(message.updatedTime, isOld);
                }
            }
            else if (OneDayAgoDay > message.updatedTime.Date)
            {
                MakeDateObj(message.updatedTime, isOld);
            }
            lastDay = message.updatedTime.Date;
        }

        //作成
        //グループチャットかどうか
        if (message.type == CHAT_TYPE.GROUP)
        {
            if (ZalviNixExtensions.HasString(message.message, GuildChat.InviteSendData.Tag))
            {
                //ユニオンの招待かどうか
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
                    MakeOtherMessage(message, isOld);
                }
            }
        }
        //バトル招待かどうか
        else if (message.type == CHAT_TYPE.GROUP_BATTLE_INVITE || message.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE)
        {
            if (message.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString())
            {
                MakeMyGroupInviteMessage(message, isOld);
            }
            else
            {
                MakeOtherGroupInviteMessage(message, isOld);
            }
        }
        //マスター権限譲渡かどうか
        else
        {
            MakeMasterChangeMessage(message, isOld);
        }
        // One more object on screen widens the window by one, so CheckMessageCount keeps comparing
        // against what is shown.
        maxMessageObjCount++;
        Singleton<ChatDataBase>.Instance.ResetNewMessage(CHAT_TYPE.GROUP, groupData.id.ToString());
    }

    /// <summary>
    /// Own battle invites use the own-message bubble with ChatDataBase.MyData. They are not added
    /// to messageBaseList, so UpdateMessageUI and CloseMessageActionButtonObj pass them by.
    /// </summary>
    void MakeMyGroupInviteMessage(MessageData data, bool isOld)
    {
        GameObject obj = UnityEngine.Object.Instantiate(myMessagePre);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        // An old message goes to index 0 (top) when its date differs from lastDay, or to index 1,
        // under the separator that heads its day, when the dates match; new messages keep the
        // append position. The other message-making methods place old messages the same way.
        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }

        MessageBase ctrlMessage = obj.GetComponent<MessageBase>();
        ctrlMessage.InitGroupInvite(Singleton<ChatDataBase>.Instance.MyData, data);
        messageObjDic.Add(data.num, obj);
    }
    void MakeOtherGroupInviteMessage(MessageData data, bool isOld)
    {
        GameObject obj = UnityEngine.Object.Instantiate(groupMessagePre);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }

        MessageBase ctrlMessage = obj.GetComponent<MessageBase>();

        // friendData stays null when the sender is not in the group's member list, and MessageBase
        // is initialised with null in that case.
        FriendData friendData = null;
        if (Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.ContainsKey(data.senderId.ToString()))
        {
            friendData = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member[data.senderId.ToString()];
        }

        ctrlMessage.InitGroupInvite(friendData, data, CloseMessageActionButtonObj);
        messageObjDic.Add(data.num, obj);
        messageBaseList.Add(ctrlMessage);
    }

    /// <summary>
    /// Shows a telop line with the sender's userName, found by a linear search of the members; an
    /// unknown sender or missing group info gives an empty name.
    /// </summary>
    void MakeMasterChangeMessage(MessageData data, bool isOld)
    {
        GameObject obj = UnityEngine.Object.Instantiate(telopPre);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }

        string senderName = string.Empty;
        if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
        {
            Dictionary<string, GroupMenberData> menbers = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member;
            foreach (GroupMenberData menber in menbers.Values)
            {
                if (menber.id.ToString() == data.senderId)
                {
                    senderName = menber.userName;
                    break;
                }
            }
        }

        telopBaseController ctrlMessage = obj.GetComponent<telopBaseController>();
        ctrlMessage.Init(senderName);
        messageObjDic.Add(data.num, obj);
    }

    void MakeMyMessage(MessageData data, bool isOld)
    {
        GameObject obj = UnityEngine.Object.Instantiate(myMessagePre);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }

        MessageBase ctrlMessage = obj.GetComponent<MessageBase>();
        // Messages containing the "bbs@" marker use InitBBS instead of Init.
        if (!IsBBS(data.message))
        {
            ctrlMessage.Init(Singleton<ChatDataBase>.Instance.MyData, data);
        }
        else
        {
            ctrlMessage.InitBBS(Singleton<ChatDataBase>.Instance.MyData, data);
        }
        messageObjDic.Add(data.num, obj);
    }
    /// <summary>
    /// Other users' bubbles get their member data when both the group info and the sender are
    /// present, otherwise null. They receive CloseMessageActionButtonObj, which closes the action
    /// buttons of every tracked message, and are added to messageBaseList.
    /// </summary>
    void MakeOtherMessage(MessageData data, bool isOld)
    {
        GameObject obj = UnityEngine.Object.Instantiate(groupMessagePre);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }
        MessageBase ctrlMessage = obj.GetComponent<MessageBase>();

        FriendData friendData = null;
        if (
            Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()) &&
            Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.ContainsKey(data.senderId.ToString()))
        {
            friendData = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member[data.senderId.ToString()];
        }
        if (!IsBBS(data.message))
        {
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
    /// Guild invite cards get MyData for the local user's own invites, the member's data for
    /// others, and null when neither is found; the card is driven through GuildInviteBase.Subscribe
    /// with a model.
    /// </summary>
    void MakeGuildInviteMessage(MessageData data, bool isOld = false)
    {
        GameObject obj = UnityEngine.Object.Instantiate(GuildInviteBaseObj);
        obj.transform.SetParent(messageContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        if (isOld)
        {
            if (lastDay != data.updatedTime.Date)
            {
                obj.transform.SetSiblingIndex(0);
            }
            else
            {
                obj.transform.SetSiblingIndex(1);
            }
        }

        var ctrl = obj.GetComponent<GuildInviteBase>();
        var model = new GuildInviteBase.Model();
        model.message = data;
        FriendData friendData = null;
        if (data.senderId == Singleton<GameDataManager>.Instance.userData.Id.ToString())
        {
            friendData = Singleton<ChatDataBase>.Instance.MyData;
        }
        else if (
            Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()) &&
            Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.ContainsKey(data.senderId.ToString())
        )
        {
            friendData = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member[data.senderId.ToString()];
        }
        model.friend = friendData;
        ctrl.Subscribe(model);
        messageObjDic.Add(data.num, obj);
    }

    /// <summary>
    /// Registered in Init as ChatDataBase.groupMessageUIUpdate. Destroyed entries are removed in
    /// place, and i-- makes the next element, which shifted into the freed slot, get processed: in
    /// [a, destroyed, b], b moves to index 1 and is still updated.
    /// </summary>
    void UpdateMessageUI()
    {
        for (int i = 0; i < messageBaseList.Count; i++)
        {
            if (messageBaseList[i] == null)
            {
                messageBaseList.RemoveAt(i);
                i--;
                continue;
            }
            messageBaseList[i].UpdateUserInfo();
        }
    }

    /// <summary>
    /// A plain substring check for the "bbs@" marker anywhere in the text.
    /// </summary>
    bool IsBBS(string message)
    {
        if (ZalviNixExtensions.HasString(message, "bbs@"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pruning as UpdateMessageUI, then closes the action buttons on every remaining message.
    /// </summary>
    void CloseMessageActionButtonObj()
    {
        for (int i = 0; i < messageBaseList.Count; i++)
        {
            if (messageBaseList[i] == null)
            {
                messageBaseList.RemoveAt(i);
                i--;
                continue;
            }
            messageBaseList[i].CloseActionButtonObj();
        }
    }

    /// <summary>
    /// The null end marker is skipped, and reactivated objects refresh their icon through SetIcon.
    /// </summary>
    void MessageObjActive(bool isActive)
    {
        foreach (GameObject obj in messageObjDic.Values)
        {
            if (obj == null)
            {
                continue;
            }

            obj.SetActive(isActive);
            if (isActive)
            {
                MessageBase ctrlBase = obj.GetComponent<MessageBase>();
                if (ctrlBase != null)
                {
                    ctrlBase.SetIcon();
                }
            }
        }
    }

    //未読メッセージの位置までスクロールして既読にする
    void CheckAlreadyRead()
    {
        // For a real id, the content is moved so that the unread object's local y sits at the top:
        // an object at y = -840 puts the content at y = 840. When that object is not built yet,
        // the separator with the largest absolute y, the one farthest down, is used instead. Every
        // path ends by clearing this group's new-message state for the tab's type.
        CHAT_TYPE chatType = getCurrentChatType();
        if (UnreadMessageId == "-1")
        {
            Singleton<ChatDataBase>.Instance.ResetNewMessage(chatType, groupData.id.ToString());
            return;
        }

        if (UnreadMessageId == string.Empty)
        {
            // If ChatDataBase returns an empty id, the field stays empty and is looked up again on
            // the next call.
            UnreadMessageId = Singleton<ChatDataBase>.Instance.GetNewMessageId(chatType, groupData.id.ToString());
        }

        if (!string.IsNullOrEmpty(UnreadMessageId))
        {
            if (!messageObjDic.ContainsKey(UnreadMessageId))
            {
                if (dateObjList.Count > 0)
                {
                    GameObject dateObj = dateObjList
                        .OrderBy(x => Mathf.Abs(x.transform.localPosition.y))
                        .Last(_ => true);
                    Vector3 contentPos = messageContent.transform.localPosition;
                    contentPos.y = -dateObj.transform.localPosition.y;
                    messageContent.transform.localPosition = contentPos;
                }
            }
            else
            {
                GameObject unreadObj = messageObjDic[UnreadMessageId];
                Vector3 contentPos = messageContent.transform.localPosition;
                contentPos.y = -unreadObj.transform.localPosition.y;
                messageContent.transform.localPosition = contentPos;
            }
        }

        Singleton<ChatDataBase>.Instance.ResetNewMessage(chatType, groupData.id.ToString());
    }

    /// <summary>
    /// Disposes the previous subscriptions first, so that calling it again from a later Init does
    /// not leave two handlers on the same button.
    /// </summary>
    void CtrlButton()
    {
        foreach (IDisposable disposable in buttonDisposableList)
        {
            disposable.Dispose();
        }
        buttonDisposableList.Clear();

        //グループメンバー一覧ボタン
        CtrlMenberButton();

        //設定ボタン
        CtrlSettingMenuButton();

        //送信ボタン
        CtrlSendButton();

        //招待送信
        CtrlInviteButton();

        //退室ボタン
        CtrlRemoveButton();

        //マスター権限譲渡
        CtrlMasterAppointmentButton();

        //キックボタン
        CtrlKickButton();

        //名前変更
        CtrlChangeName();

        //タブで切り替え
        CtrlTab();

        //プッシュトグル
        CtrlPushToggle();

        //招待ボタン
        CtrlGuildInviteButton();

    }

    /// <summary>
    /// The open state is a local captured by the click closure, and it starts as closed each time
    /// this runs. Opening the member list closes the menu and locks the settings button and name
    /// input; closing unlocks them. A click is ignored while LobbyString.CheckPlayerReady returns
    /// true.
    /// </summary>
    void CtrlMenberButton()
    {
        bool isMenberOn = false;
        menberObj.SetActive(false);

        IDisposable disposable = menberButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                LobbyString lobbyString = new LobbyString();
                if (lobbyString.CheckPlayerReady())
                {
                    return;
                }

                isMenberOn = !isMenberOn;
                if (isMenberOn)
                {
                    menberObj.SetActive(true);
                    SettingButton.interactable = false;
                    groupNameInput.interactable = false;
                    menuObj.SetActive(false);
                }
                else
                {
                    menberObj.SetActive(false);
                    SettingButton.interactable = true;
                    groupNameInput.interactable = true;
                }
            }).AddTo(this);
        // The subscription is both tied to this component's lifetime by AddTo(this) and kept in
        // buttonDisposableList for CtrlButton to dispose.
        buttonDisposableList.Add(disposable);
    }

    //右上 メニュー
    void CtrlSettingMenuButton()
    {
        // Toggles the settings menu. On opening, the invite, master appointment and kick buttons
        // are shown only to the group master; if the group info is missing, their visibility stays
        // as it was.
        menuObj.SetActive(false);

        IDisposable disposable = SettingButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                LobbyString lobbyString = new LobbyString();
                if (lobbyString.CheckPlayerReady())
                {
                    return;
                }

                if (menuObj.activeSelf)
                {
                    menuObj.SetActive(false);
                }
                else
                {
                    menuObj.SetActive(true);
                    if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(groupData.id.ToString()))
                    {
                        string masterId = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].GetMasterId();
                        if (masterId != Singleton<UserDataController>.Instance.Id.ToString())
                        {
                            inviteButton.gameObject.SetActive(false);
                            masterAppButton.gameObject.SetActive(false);
                            kickButton.gameObject.SetActive(false);
                        }
                        else
                        {
                            inviteButton.gameObject.SetActive(true);
                            masterAppButton.gameObject.SetActive(true);
                            kickButton.gameObject.SetActive(true);
                        }
                    }
                }
            });
        buttonDisposableList.Add(disposable);
    }

    /// <summary>
    /// The send button and end of editing both send the input text. The button refuses an empty
    /// string; end of editing also refuses text that is only whitespace.
    /// </summary>
    void CtrlSendButton()
    {
        IDisposable sendOnDisposable = sendButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                if (string.IsNullOrEmpty(inputField.text))
                {
                    return;
                }
                // While the chat is reconnecting or not connected, a popup is shown, PowerConnect
                // is called and the send stops. During a scene change the popup is skipped and
                // execution falls through to the send.
                if (Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting())
                {

                    if (!Singleton<GameSceneManager>.Instance.isChanging)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null, true);
                        Singleton<GameChatManager>.Instance.PowerConnect();
                        return;
                    }
                }

                // Both the input and its display text are cleared after sending.
                Singleton<GameChatManager>.Instance.ctrlGroup.SendChatMessage(groupData.id.ToString(), inputField.text);
                inputField.text = string.Empty;
                inputText.text = string.Empty;
            }).AddTo(this);
        buttonDisposableList.Add(sendOnDisposable);

        inputField.onEndEdit.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                if (inputField.text.Trim().Length < 1)
                {
                    return;
                }

                if (Singleton<GameChatManager>.Instance.isConnecting || !Singleton<GameChatManager>.Instance.IsConnecting())
                {

                    if (!Singleton<GameSceneManager>.Instance.isChanging)
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ情報を取得できません。\nチャットの接続状況を確認してから\nもう一度お試しください。", null, true);
                        Singleton<GameChatManager>.Instance.PowerConnect();
                        return;
                    }
                }

                Singleton<GameChatManager>.Instance.ctrlGroup.SendChatMessage(groupData.id.ToString(), inputField.text);
                inputField.text = string.Empty;
                inputText.text = string.Empty;
            }).AddTo(buttonDisposableList);
    }

    /// <summary>
    /// Opens the invite popup under the main canvas, handing it the group and the two sibling chat
    /// controllers.
    /// </summary>
    void MakeInvitePopup()
    {
        GameObject obj = UnityEngine.Object.Instantiate(InvitePopupPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        GroupInvateController ctrl = obj.GetComponent<GroupInvateController>();
        ctrl.Init(groupData, ctrlFriendChatUI, ctrlChatUI);
    }

    void CtrlInviteButton()
    {
        IDisposable disposable = inviteButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                MakeInvitePopup();
            }).AddTo(this);
        buttonDisposableList.Add(disposable);
    }

    /// <summary>
    /// pushOffButton is always visible and pushOnButton starts visible when isPushOn is set;
    /// clicking pushOnButton hides it and clicking pushOffButton shows it again.
    /// </summary>
    void CtrlPushButton()
    {
        pushOffButton.gameObject.SetActive(true);
        if (groupData.isPushOn)
        {
            pushOnButton.gameObject.SetActive(true);
        }
        else
        {
            pushOnButton.gameObject.SetActive(false);
        }

        IDisposable onDisposable = pushOnButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                Singleton<GameChatManager>.Instance.ctrlGroup.SetPush(groupData.id.ToString(), true);
                pushOnButton.gameObject.SetActive(false);
            }).AddTo(this);

        IDisposable offDisposable = pushOffButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                Singleton<GameChatManager>.Instance.ctrlGroup.SetPush(groupData.id.ToString(), true);
                pushOnButton.gameObject.SetActive(true);
            }).AddTo(this);

        buttonDisposableList.Add(onDisposable);
        buttonDisposableList.Add(offDisposable);
    }

    void CtrlPushToggle()
    {
        // Listeners are removed before initToggleAnimation sets isOn from groupData, so that
        // update does not fire the push handlers, and added once afterwards, so repeated calls do
        // not stack them.
        ChatPushToggle.toggle.onValueChanged.RemoveListener(changeChatPush);
        InvitePushToggle.toggle.onValueChanged.RemoveListener(changeInvitePush);

        initToggleAnimation();

        ChatPushToggle.toggle.onValueChanged.AddListener(changeChatPush);
        InvitePushToggle.toggle.onValueChanged.AddListener(changeInvitePush);
    }

    /// <summary>
    /// Sets both toggles to the stored push settings and jumps their animators straight to the
    /// "Switch_On_Loop" or "Switch_Off_Loop" state on layer 1. The animators are only driven while
    /// they are active in the hierarchy.
    /// </summary>
    void initToggleAnimation(){

        CriButtonSoundPlayer csp = ChatPushToggle.toggle.GetComponent<CriButtonSoundPlayer>();
        if (csp != null)
        {
            csp.IsWaitForOneFrame = true;
        }
		csp = InvitePushToggle.toggle.GetComponent<CriButtonSoundPlayer>();
        if (csp != null)
        {
            csp.IsWaitForOneFrame = true;
        }

        ChatPushToggle.toggle.isOn = groupData.isPushOn;
        InvitePushToggle.toggle.isOn = groupData.isInvitePushOn;

        if (ChatPushToggle.toggleAnimator != null && ChatPushToggle.toggleAnimator.gameObject.activeInHierarchy)
        {
            ChatPushToggle.toggleAnimator.SetBool("SwitchFlag", groupData.isPushOn);
            string onOffString = groupData.isPushOn ? "On" : "Off";
            ChatPushToggle.toggleAnimator.Play(string.Format("Switch_{0}_Loop", onOffString), 1);
        }

        if (InvitePushToggle.toggleAnimator != null && InvitePushToggle.toggleAnimator.gameObject.activeInHierarchy)
        {
            InvitePushToggle.toggleAnimator.SetBool("SwitchFlag", groupData.isInvitePushOn);
            string onOffString = groupData.isInvitePushOn ? "On" : "Off";
            InvitePushToggle.toggleAnimator.Play(string.Format("Switch_{0}_Loop", onOffString), 1);
        }
    }

    /// <summary>
    /// While a tab switch is in progress the toggle is put back: turning it on calls
    /// initToggleAnimation, which sets isOn back to the stored false and fires this again with
    /// false, and the nested call then finds isOn unchanged, so the chain stops.
    /// </summary>
    void changeChatPush(bool isOn)
    {
        if(!isChatOpenOk){
            initToggleAnimation();
            return;
        }

		if (ChatPushToggle.toggleAnimator != null)
		{
            ChatPushToggle.toggleAnimator.SetBool("SwitchFlag", isOn);
		}

        Singleton<GameChatManager>.Instance.ctrlGroup.SetPush(groupData.id.ToString(), true);
    }

    /// <summary>
    /// Same revert rule as changeChatPush; otherwise the animator follows the toggle and
    /// SetInvitePush is called for this group.
    /// </summary>
    void changeInvitePush(bool isOn)
    {
        if(!isChatOpenOk){
            initToggleAnimation();
            return;
        }

        if (InvitePushToggle.toggleAnimator != null)
        {
            InvitePushToggle.toggleAnimator.SetBool("SwitchFlag", isOn);
        }

        Singleton<GameChatManager>.Instance.ctrlGroup.SetInvitePush(groupData.id.ToString());
    }

    /// <summary>
    /// Leaves the group through ctrlGroup and switches the chat field to TIMELINE; if no remove
    /// button is assigned, nothing is wired.
    /// </summary>
    void CtrlRemoveButton()
    {
        if (removeButton == null)
        {
            return;
        }

        IDisposable disposable = removeButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                Singleton<GameChatManager>.Instance.ctrlGroup.LeaveGroup(groupData.id.ToString());

                Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.TIMELINE, false, true);

            }).AddTo(this);
        buttonDisposableList.Add(disposable);
    }

    /// <summary>
    /// Shown here for everyone; CtrlSettingMenuButton hides it again for non-masters whenever the
    /// menu opens. The kick button follows the same rule.
    /// </summary>
    void CtrlMasterAppointmentButton()
    {
        masterAppButton.gameObject.SetActive(true);


        IDisposable disposable = masterAppButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                MakeAppKickObj(false);
            }).AddTo(this);
        buttonDisposableList.Add(disposable);
    }

    void CtrlKickButton()
    {
        kickButton.gameObject.SetActive(true);

        IDisposable disposable = kickButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                MakeAppKickObj(true);
            }).AddTo(this);
        buttonDisposableList.Add(disposable);
    }

    /// <summary>
    /// false opens the master appointment popup and true opens the kick popup; each closes the menu
    /// through its callback.
    /// </summary>
    void MakeAppKickObj(bool isKick)
    {
        GameObject obj = UnityEngine.Object.Instantiate(AppKickPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        GroupMasterPopup ctrl = obj.GetComponent<GroupMasterPopup>();
        if (!isKick)
        {
            ctrl.InitAppointment(groupData.id.ToString(), () =>
            {
                menuObj.SetActive(false);
            });
        }
        else
        {
            ctrl.InitKick(groupData.id.ToString(), () =>
            {
                menuObj.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Validates a new group name when editing ends. Empty text, text made only of whitespace (the
    /// regex finds no non-whitespace character) and text longer than 15 characters all restore the
    /// stored name, the last also showing a popup. Example: 15 characters pass, 16 fail.
    /// </summary>
    void CtrlChangeName()
    {
        IDisposable disposable = groupNameInput.onEndEdit.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                if (string.IsNullOrEmpty(groupNameInput.text))
                {
                    groupName.text = groupData.groupName;
                    groupNameInput.text = groupData.groupName;
                    return;
                }
                bool noSpace = Regex.IsMatch(groupNameInput.text, @"[^\s]");

                if (!noSpace)
                {
                    groupName.text = groupData.groupName;
                    groupNameInput.text = groupData.groupName;
                    return;
                }

                if (groupNameInput.text.Length > 15)
                {
                    //16文字以上の時の処理
                    MakeOverStringPopup();
                    groupName.text = groupData.groupName;
                    groupNameInput.text = groupData.groupName;
                    return;
                }
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

                // Only a manager by groupData.role sends the rename; the label is not changed
                // here, because Update copies groupData.groupName into it every frame.
                if (groupData.role == GROUP_ROLE.MANAGER)
                {
                    Singleton<GameChatManager>.Instance.ctrlGroup.ChangeRoomName(groupData.id.ToString(), groupNameInput.text);
                }
                else
                {
                    groupName.text = groupData.groupName;
                    groupNameInput.text = groupData.groupName;
                }
            }).AddTo(this);
        buttonDisposableList.Add(disposable);
    }

    TabType currentTab = TabType.Chat;

    /// <summary>
    /// Each tab's "off" button switches to that tab. Clicks are ignored while isChatOpenOk is false
    /// or a list is being built. The switch locks the tab, clears its badge, swaps the panels,
    /// resets the toggles, rebuilds members and messages, and only in MakeMessageList's end
    /// callback restores the receive callback and unlocks.
    /// </summary>
    void CtrlTab()
    {
        ChatOffButton.OnClickAsObservable()
            .Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk() && isChatOpenOk &&
                !isMessageMaking)
            .Subscribe(x =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);

                isChatOpenOk = false;
                currentTab = TabType.Chat;

                Singleton<ChatDataBase>.Instance.RemoveGroupMessageBalloonCount(groupData.id.ToString(), CHAT_TYPE.GROUP);

                setTab(currentTab);
                setBalloon();

                initToggleAnimation();

                DeleteAllObj();
                MakeMenberList();

                lastDay = new DateTime();

                preBarSize = 1;

                // The receive callback is dropped for the length of the rebuild, so no fetch loop
                // appends messages into a half-built list.
                Singleton<GameChatManager>.Instance.ctrlGroup.onNewMessageReceive = null;

                StartCoroutine(MakeMessageList(() =>
                {
                    SetMakeMessageEvent();
                    isChatOpenOk = true;
                }));


            });

        InviteOffButton.OnClickAsObservable()
            .Where(x => Singleton<GameUIManager>.Instance.IsButtonPushOk() && isChatOpenOk &&
                !isMessageMaking)
            .Subscribe(x =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);

                isChatOpenOk = false;
                currentTab = TabType.Invite;

                Singleton<ChatDataBase>.Instance.RemoveGroupMessageBalloonCount(groupData.id.ToString(), CHAT_TYPE.GROUP_BATTLE_INVITE);

                setTab(currentTab);
                setBalloon();

                initToggleAnimation();

                DeleteAllObj();
                MakeMenberList();

                lastDay = new DateTime();

                preInviteBarSize = 1;

                Singleton<GameChatManager>.Instance.ctrlGroup.onNewMessageReceive = null;

                StartCoroutine(MakeMessageList(() =>   
                {
                    SetMakeMessageEvent();
                    isChatOpenOk = true;
                }));
            });
    }

    /// <summary>
    /// The active tab shows its "on" button and panel; the other tab's are hidden.
    /// </summary>
    void setTab(TabType type)
    {
        ChatOnButton.gameObject.SetActive(type == TabType.Chat);
        InviteOnButton.gameObject.SetActive(type == TabType.Invite);

        chatObj.SetActive(type == TabType.Chat);
        inviteObj.SetActive(type == TabType.Invite);
    }

    /// <summary>
    /// The chat badge needs a nonzero GROUP count and chat push on. The invite badge also needs at
    /// least one GROUP_BATTLE_INVITE message stored: with a count of 2 and invite push on, but only
    /// GROUP_END_BATTLE_INVITE messages stored, it stays hidden.
    /// </summary>
    void setBalloon()
    {
        int chatNum = Singleton<ChatDataBase>.Instance.GetGroupBalloonNum(groupData.id.ToString(), CHAT_TYPE.GROUP);
        ChatBalloon.SetActive(chatNum > 0 && groupData.isPushOn);

        int inviteNum = Singleton<ChatDataBase>.Instance.GetGroupBalloonNum(groupData.id.ToString(), CHAT_TYPE.GROUP_BATTLE_INVITE);
        InviteBalloon.SetActive(inviteNum > 0 && groupData.isInvitePushOn && !isAllBattleInviteEnd());
        //お知らせがあったらつける
    }

    /// <summary>
    /// True when the store has no entry for this group, or the entry holds no GROUP_BATTLE_INVITE
    /// message.
    /// </summary>
    bool isAllBattleInviteEnd()
    {
        if (
            !Singleton<ChatDataBase>.Instance.messageDic.ContainsKey(CHAT_TYPE.GROUP)
        )
        {
            return true;
        }
        if (
            !Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP].ContainsKey(groupData.id.ToString())
        )
        {
            return true;
        }

        var messages = Singleton<ChatDataBase>.Instance.messageDic[CHAT_TYPE.GROUP][groupData.id.ToString()];
        messages = messages.Where(x => x.Value.type == CHAT_TYPE.GROUP_BATTLE_INVITE)
            .ToDictionary(x => x.Key, x => x.Value);
        return messages.Count == 0;
    }

    /// <summary>
    /// The end-of-history marker passes on both tabs, so either tab's list can record that the
    /// oldest message has been reached.
    /// </summary>
    bool isCurrentTypeMessage(MessageData target)
    {
        if (target.num == MessageData.EndHistoryNumber)
        {
            return true;
        }

        return currentTab == TabType.Chat ?
        target.type == CHAT_TYPE.GROUP || target.type == CHAT_TYPE.GROUP_MASTER_CHANGE :
        target.type == CHAT_TYPE.GROUP_BATTLE_INVITE || target.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE;
    }

    CHAT_TYPE getCurrentChatType()
    {
        return currentTab == TabType.Chat ? CHAT_TYPE.GROUP : CHAT_TYPE.GROUP_BATTLE_INVITE;
    }

    /// <summary>
    /// ObserveEveryValueChanged checks ChatDataBase.MyGuild each frame; while it is null the lock
    /// overlay is shown and the invite button is disabled.
    /// </summary>
    void CtrlGuildInviteButton()
    {
        //自分ユニオンチェック
        Singleton<ChatDataBase>.Instance.ObserveEveryValueChanged(x => x.MyGuild)
            .Select(x => x == null)
            .Subscribe(isLock =>
            {
                //ロックしているかどうか
                InviteLockObj.gameObject.SetActive(isLock);
                guildInviteButton.interactable = !isLock;
            }).AddTo(buttonDisposableList, this);


        //ボタン押下
        guildInviteButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(x =>
            {
                createGuildInvitePopup();
            }).AddTo(buttonDisposableList, this);
    }

    /// <summary>
    /// Observable.Create defers the body until the popup subscribes, so guild membership and role
    /// are checked again at send time. It sends the serialized InviteSendData as a group chat
    /// message; MakeMessageCoroutine2 turns GROUP messages containing InviteSendData.Tag into guild
    /// invite cards.
    /// </summary>
    IObservable<Unit> sendGuildInviteMessage()
    {
        //招待メッセージを送る
        return Observable.Create<Unit>((_) =>
        {
            if (Singleton<ChatDataBase>.Instance.MyGuild == null)
            {
                GuildChat.GuildInvitePopup.CreateOneButton(
                    "エラー",
                    "ユニオンから脱退させられているため、\nチャットにユニオンへの勧誘を送信できませんでした。"
                );

                return Disposable.Empty;
            }

            var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(
                x => x.id == Singleton<GameDataManager>.Instance.userData.Id);
            if (member.role == GuildChat.MEMBER_ROLE.none)
            {
                //招待できない
                GuildChat.GuildInvitePopup.CreateOneButton(
                    "確認",
                    "ユニオンへの勧誘は、\nユニオンマスターまたは、サブマスターのみ\n行うことが出来ます。"
                );
                return Disposable.Empty;
            }

            var sendData = new GuildChat.InviteSendData()
            {
                guildId = Singleton<ChatDataBase>.Instance.MyGuild.id,
                userId = Singleton<GameDataManager>.Instance.userData.Id,
                userName = Singleton<GameDataManager>.Instance.userData.UserName
            };
            string message = sendData.ConvertJson();

            Singleton<GameChatManager>.Instance.ctrlGroup.SendChatMessage(groupData.id.ToString(), message);
            return Disposable.Empty;
        });
    }

    /// <summary>
    /// Checks the local user's guild role at click time; members without a role get an explanation
    /// popup, and everyone else gets a confirmation popup holding the unsent observable from
    /// sendGuildInviteMessage.
    /// </summary>
    void createGuildInvitePopup()
    {

        //招待メッセージ送信処理
        var member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(
            x => x.id == Singleton<GameDataManager>.Instance.userData.Id);
        if (member.role == GuildChat.MEMBER_ROLE.none)
        {
            //招待できない
            GuildChat.GuildInvitePopup.CreateOneButton(
                "確認",
                "ユニオンへの勧誘は、\nユニオンマスターまたは、サブマスターのみ\n行うことが出来ます。"
            );
            return;
        }

        string subText = string.Format("グループにユニオンへの招待を送りますか？");
        GuildChat.GuildInvitePopup.CreateGuildInvite(sendGuildInviteMessage(), null, subText);
    }

    /// <summary>
    /// Builds an OK popup from ChatUIObject.OkPopup by finding children by name: TitleText, the
    /// Text under Content, BtnRoot's button and Root's Animator. The button closure reads anim when
    /// clicked, so an Animator found after BtnRoot in the walk is still used.
    /// </summary>
    void MakeOverStringPopup()
    {
        GameObject obj = UnityEngine.Object.Instantiate(Singleton<ChatUIObject>.Instance.OkPopup);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        BackButtonTarget backTarget = obj.AddComponent<BackButtonTarget>();

        Animator anim = null;
        Transform[] transforms = obj.GetComponentsInChildren<Transform>();
        foreach (Transform tra in transforms)
        {
            if (tra.name == "TitleText")
            {
                tra.GetComponent<Text>().text = "確認";
                continue;
            }
            if (tra.name == "Text" && tra.parent.name == "Content")
            {
                tra.GetComponent<Text>().text = "グループ名が16文字以上\n入力されています。";
                continue;
            }
            if (tra.name == "BtnRoot")
            {
                Button okButton = tra.GetComponent<Button>();
                // First() handles a single click, which plays the close animation through
                // DeletePopupAfterAnim and then destroys the popup.
                okButton.OnClickAsObservable().First()
                    .Subscribe(_ =>
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
                            anim,
                            () =>
                            {
                                Destroy(obj);
                            });
                    }).AddTo(this);
                continue;
            }
            if (tra.name == "Root")
            {
                anim = tra.GetComponent<Animator>();
                continue;
            }
        }
        // The back button closes the popup the same way as the OK button, through the
        // BackButtonTarget added to it above.
        Singleton<BackButtonManager>.Instance.SetEvent(
                backTarget,
                () =>
                {
                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
                        anim,
                        () =>
                        {
                            Destroy(obj);
                        });
                }
            );
    }
}
