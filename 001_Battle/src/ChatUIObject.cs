/*
 * Drives the chat screen's panels. OpenField switches which content panel is visible, can run
 * OpenList first to show the matching friend, group or guild list, and then tints the title bar
 * and highlights a tab button through the ChatUIController taken in Awake. NowList and NowField
 * hold the last list and field opened. GetGroupStatusIcon maps 1-based status ids to serialized
 * sprites. InstanceEventEndPopup builds an event-ended confirmation popup whose OK button and
 * back-button path both close it and then run the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class ChatUIObject : Singleton<ChatUIObject>
{
    public GameObject FriendListObj;
    public GameObject GroupListObj;
    public GameObject GuildListObj;
    public GameObject TimelineObj;
    public GameObject InfoObj;
    public GameObject FriendChatObj;
    public GameObject GroupChatObj;
    public GameObject AddFriendObj;
    public GameObject SerchGroupObj;
    public GameObject GuildChatObj;
    public GameObject GroupOfferPopupPre;
    public GameObject BattleOfferPopupPre;
    public GameObject ReportPopupPre;
    public GameObject OkPopup;
    public Image TitleBaseImg;

    /// <summary>
    /// Fetched in Awake from the same GameObject, so OpenList, OpenField and SetTitleBaseColor rely
    /// on Awake having run first.
    /// </summary>
    private ChatUIController ctrlChatUI;
    [SerializeField]
    private Sprite[] GroupStatusIcon = null;

    //レイキャスト停止します、場合によってはグループOFFlineポップアップ用にも
    public GameObject DebugMessagePre;
    public GameObject ColliderPre;
    public GameObject Collider;

    public GameObject UnitListPre;
    public GameObject UnitList;
    public GameObject CanvasUIRoot;



    //自分が開いているリストとフィールド
    public CHAT_TYPE NowField { get; private set; }
    public CHAT_TYPE NowList { get; private set; }
    /// <summary>
    /// Status ids are 1-based, and id 0 returns null. With three sprites, id 3 reads index 2, while
    /// id 4 fails the length check (3 &lt;= 3) and returns null.
    /// </summary>
    public Sprite GetGroupStatusIcon(int id) {
        if (GroupStatusIcon.Length <= (id - 1) || id == 0) {
            return null;
        }
        return GroupStatusIcon[id - 1];
    }

    //リスト | グループ/フレンド |
    //フィールド|タイムライン/チャットフィールド/
    public Dictionary<CHAT_TYPE, Dictionary<string, Dictionary<string, GameObject>>> messageObjDic = new Dictionary<CHAT_TYPE, Dictionary<string, Dictionary<string, GameObject>>>();


    private void Awake() {
        ctrlChatUI = gameObject.GetComponent<ChatUIController>();
    }

    //リスト選択
    public void OpenList(CHAT_TYPE type) {
        if( type == CHAT_TYPE.FRIEND) {
            FriendListObj.SetActive(true);
            GroupListObj.SetActive(false);
            GuildListObj.SetActive(false);
            NowList = CHAT_TYPE.FRIEND;
            //ボタンのフォーカス先変更
            SingletonMonoBehaviour<GroupFocusController>.Instance.FocusGroupButton();
            ctrlChatUI.OnPushFriendButton();
        } else if( type == CHAT_TYPE.GROUP) {
            FriendListObj.SetActive(false);
            GroupListObj.SetActive(true);
            GuildListObj.SetActive(false);
            NowList = CHAT_TYPE.GROUP;
            //ボタンのフォーカス先変更
            SingletonMonoBehaviour<GroupFocusController>.Instance.FocusAddGroupButton();
            ctrlChatUI.OnPushGroupButton();
        }
        if(type == CHAT_TYPE.GUILD) {
            FriendListObj.SetActive(false);
            GroupListObj.SetActive(false);
            GuildListObj.SetActive(true);
            NowList = CHAT_TYPE.GUILD;
            //ボタンのフォーカス先変更
            SingletonMonoBehaviour<GroupFocusController>.Instance.FocusGroupButton();
            ctrlChatUI.OnPushGuildButton();
        }
    }

    //フィールド選択
    public void OpenField(CHAT_TYPE type, bool isOfficial = false, bool openList = true) {
        if (openList) {
            OpenList(type);
        }
        TimelineObj.SetActive(type == CHAT_TYPE.TIMELINE ? true : false);
        InfoObj.SetActive(type == CHAT_TYPE.INFO ? true : false);
        FriendChatObj.SetActive(type == CHAT_TYPE.FRIEND ? true : false);
        GroupChatObj.SetActive(type == CHAT_TYPE.GROUP ? true : false);
        AddFriendObj.SetActive(type == CHAT_TYPE.ADD ? true : false);
        SerchGroupObj.SetActive(type == CHAT_TYPE.GROUP_SERCH ? true : false);
        // The guild panel is the only one checked for null, so an unassigned guild panel is
        // skipped.
        if (GuildChatObj != null) {
            GuildChatObj.SetActive(type == CHAT_TYPE.GUILD ? true : false);
        }
        NowField = type;
        SetTitleBaseColor(type, isOfficial);
    }

    /// <summary>
    /// Types not in the switch keep the default teal. Only TIMELINE and INFO highlight a top
    /// button, and only FRIEND and GROUP an under button. ADD, GROUP_SERCH and GUILD just change
    /// the colour.
    /// </summary>
    private void SetTitleBaseColor(CHAT_TYPE type, bool isOfficial) {
        Color color = new Color32(94, 192, 180, 255); //TimeLine
        switch (type) {
            case CHAT_TYPE.TIMELINE:
                color = new Color32(94, 192, 180, 255);
                ctrlChatUI.SetActiveButtonTop(ChatUIController.ACTIVE_TYPE.TIMELINE);
                break;
            case CHAT_TYPE.INFO:
                color = new Color32(156, 60, 60, 255);
                ctrlChatUI.SetActiveButtonTop(ChatUIController.ACTIVE_TYPE.INVITE);
                break;
            case CHAT_TYPE.FRIEND:
                color = new Color32(197, 147, 67, 255);
                ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.FRIEND);
                break;
            case CHAT_TYPE.GROUP:
                // Official groups get a light blue title, others purple.
                color = isOfficial ? new Color32(125, 215, 255, 255) : new Color32(140, 103, 144, 255);
                ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.GROUP);
                break;
            case CHAT_TYPE.ADD:
                color = new Color32(197, 147, 67, 255);
                break;
            case CHAT_TYPE.GROUP_SERCH:
                color = new Color32(140, 100, 145, 255);
                break;
            case CHAT_TYPE.GUILD:
                color = new Color32(85, 170, 255, 255);
                break;
        }

        TitleBaseImg.color = color;
    }

    /// <summary>
    /// Loads the Popup01Medium prefab from Resources, parents it to the game canvas and fills in
    /// its title and message. The action, which may be null, runs only after the close animation
    /// finishes, just before the popup is destroyed.
    /// </summary>
    public void InstanceEventEndPopup(System.Action action) {
        GameObject startPop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform popRect = startPop.GetComponent<RectTransform>();
        popRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(startPop, Vector3.one);
        PopupObjects popCom = startPop.GetComponent<PopupObjects>();
        popCom.titleText.text = "確認";
        popCom.detailText.text = "イベントが終了しました。";
        // First accepts a single click. The subscription also ends if this object is destroyed,
        // and AddTo disposes it when the popup itself is destroyed.
        popCom.positiveBtn.OnClickAsObservable()
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ => {
                // Removes the back-button event registered below. The back button then stays
                // disabled until the PopupFlag animator bool reaches false, so it cannot start a
                // second close during the animation.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null) {
                        action();
                    }
                    Destroy(startPop);
                });
            }).AddTo(startPop);
        // Back-button path: the same closing sequence as the OK button, without removing the last
        // event, registered with the OK_SMALL sound.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            popCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                if (action != null) {
                    action();
                }
                Destroy(startPop);
            });
        }, SE_NAME.OK_SMALL);
    }
}
