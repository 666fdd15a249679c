/*
 * Runs a two-page popup for creating a chat group. Page one collects the name, the open and
 * approval switches, up to three tags and an introduction. The shared InvateButton first acts as
 * "次へ": it checks the name and then builds page two, where friends move between a friend list and
 * an invite list. After that the same button acts as "作成": it sends the invitees, tags and
 * settings to the group manager and closes the popup. Init must run first, because it stores the
 * chat controllers that every list row receives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;



public class GroupCreateController : MonoBehaviourCustom
{
    [SerializeField] Button InvateButton;
    [SerializeField] Button CloseButton;

    [SerializeField] GameObject Root1Obj;
    [SerializeField] InputField_Fix GroupNameText;                                      //グループ名入力場所
    [SerializeField] Toggle openTgl;                                                    //openスイッチ
    [SerializeField] Animator openAnim;
    [SerializeField] Toggle approveTgl;                                                  //承認スイッチ
    [SerializeField] Animator approveAnim;
    [SerializeField] GameObject approveBlackPanel;
    [SerializeField] GameObject tagParent;
    [SerializeField] GameObject tagPre;
    [SerializeField] InputField_Fix IntroductionText;                                   //説明テキスト入力場所

    [SerializeField] GameObject Root2Obj;
    [SerializeField] GameObject FriendListContent;                                      //フレンド追加をする
    [SerializeField] GameObject friendEmptyTextObj;                                      //フレンド追加対象がいないときのテキストobj
    [SerializeField] GameObject InviteListContent;                                      //フレンド追加対象
    [SerializeField] GameObject InviteBase;                                             //待ち受けるフレンドのbase
             
    [SerializeField] Button backButton;
             
    [SerializeField] GameObject FriendSliderObj;
    [SerializeField] GameObject InviteSliderObj;
             
    [SerializeField] Animator anim;

    /// <summary>
    /// Rows are keyed by the friend id as a string. A friend moves between FriendObjDic and
    /// InviteObjDic when its row button is pressed, and InviteUserDic holds the people who are
    /// actually sent in Invate.
    /// </summary>
    private Dictionary<string, GameObject> FriendObjDic = new Dictionary<string, GameObject>();     //フレンドbaseobjをDicに格納して後で参照する時に使う
    private Dictionary<string, GameObject> InviteObjDic = new Dictionary<string, GameObject>();     //待ち受けるフレンドbaseobjをDicに格納して後で参照する時に使う
    private Dictionary<string, FriendData> InviteUserDic = new Dictionary<string, FriendData>();    //招待したい人リストDic

    private FriendChatUIController ctrlFriendChatUI = null;
    private ChatUIController ctrlChatUI = null;

    /// <summary>
    /// Keyed by the tag id string from GroupTagData.data. MakeTag checks this dictionary, so
    /// returning to page one does not create duplicate tags.
    /// </summary>
    private Dictionary<string, GroupTagController> tagObjDic = new Dictionary<string, GroupTagController>();

    //----------------------------------------
    #region INIT_FUNC

    // Group作成画面の初期化
    public void Init(FriendChatUIController _ctrlFriendChatUI, ChatUIController _ctrlChatUI, FriendData inviteFriend = null) {
        this.ctrlFriendChatUI = _ctrlFriendChatUI;
        this.ctrlChatUI = _ctrlChatUI;

        // A friend passed in here starts in the invite list and is skipped when the friend list is
        // built. Dictionary.Add throws if the same id is already present.
        if (inviteFriend != null) {
            this.InviteUserDic.Add(inviteFriend.id.ToString(), inviteFriend);
        }
        // Cancel only wires the close button. Defaults are applied before InitRoot1 so that the
        // toggle subscriptions see the default values.
        this.Cancel();
        this.SetDefault();
        this.InitRoot1();
        // The device back button closes the popup the same way as the close button: it plays the
        // animation and then destroys this object.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { MonoBehaviourCustom.Destroy(gameObject); });
        });
    }

    //----------------------------------------
    //初期値設定
    void SetDefault()
    {
        // The tag count is reset only here. Going back through InitRoot1 keeps the existing tag
        // selections and their count.
        tagCount = 0;
        if (openTgl != null)
        {
            // Open starts on and approval starts off. No toggle subscription exists yet, so these
            // changes fire no handler.
            openTgl.isOn = true;
        }

        if (approveTgl != null)
        {
            approveTgl.isOn = false;
        }

        Root1Obj.SetActive(true);
        Root2Obj.SetActive(false);
    }

    //----------------------------------------
    //1ページ目の初期化
    void InitRoot1() {
        this.Root1Obj.SetActive(true);
        this.Root2Obj.SetActive(false);
        this.ctrlNextButton();
        CtrlToggle();
        MakeTagList();
    }

    int tagCount = 0;

    void CtrlToggle()
    {
        // InitRoot1 runs again each time the back button is pressed, so the old subscription is
        // disposed first to avoid stacking handlers.
        if(openDis != null)
        {
            openDis.Dispose();
        }
        openDis = null;
        // UniRx's Toggle observable emits the current value when it is subscribed, so the animator
        // and the black panel are synced at once, provided IsButtonPushOk allows it.
        openDis = openTgl.OnValueChangedAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            openAnim.SetBool("SwitchFlag", openTgl.isOn);
            // Approval can only be on while open is on. Turning open off forces approval off, and
            // the black panel covers the approval switch.
            if (!openTgl.isOn)
            {
                approveTgl.isOn = false;
                approveAnim.SetBool("SwitchFlag", false);
                approveBlackPanel.SetActive(true);
            }
            else
            {
                approveBlackPanel.SetActive(false);
            }
            approveTgl.interactable = openTgl.isOn;
        }).AddTo(this);
        
        if (appDis != null)
        {
            appDis.Dispose();
        }
        appDis = null;
        appDis = approveTgl.OnValueChangedAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            approveAnim.SetBool("SwitchFlag", approveTgl.isOn);
        }).AddTo(this);
    }

    void MakeTagList()
    {
        // One tag is created per GroupTagData key. Sound is enabled on the tags only after all of
        // them exist.
        foreach (var key in GroupTagData.data.Keys)
        {
            MakeTag(key);
        }
        foreach (var key in tagObjDic.Keys)
        {
            tagObjDic[key.ToString()].SetSoundFlg(true);
        }
    }

    void MakeTag(string id)
    {
        if (tagObjDic.ContainsKey(id))
        {
            return;
        }

        GameObject tagObj = Instantiate(tagPre);
        tagObj.transform.SetParent(tagParent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(tagObj, Vector3.one);
        GroupTagController ctrlTag = tagObj.GetComponent<GroupTagController>();
        ctrlTag.Init(id, CountTag);

        tagObjDic.Add(id, ctrlTag);
    }

    /// <summary>
    /// Each tag calls this when it is toggled. The count is capped at three selections.
    /// </summary>
    void CountTag(bool isOn)
    {
        // When leaving the full state, every tag is re-enabled before the decrement. Example: with
        // three tags selected, turning one off calls SetOnOff(true) on all tags and leaves the
        // count at 2.
        if(tagCount == 3 && !isOn)
        {
            foreach (var tag in tagObjDic.Values)
            {
                tag.SetOnOff(true);
            }
        }
        tagCount += isOn ? 1 : -1;

        // This clamp keeps the count at zero if an off event arrives with nothing counted.
        if (tagCount < 0){
            tagCount = 0;
        }
        
        // Example: with two tags selected, selecting a third makes the count 3, and
        // SetOnOff(false) is called on every tag.
        if(tagCount >= 3)
        {
            foreach (var tag in tagObjDic.Values)
            {
                tag.SetOnOff(false);
            }
        }
    }

    //  次へボタンを押せるかー＞押したら画面遷移とかするか
    void ctrlNextButton() {

        // invButtonDis is shared with ctrlInviteButton. Disposing it here drops the "作成" handler
        // when the user comes back to page one.
        if (invButtonDis != null)
        {
            invButtonDis.Dispose();
        }
        invButtonDis = null;
     
        this.InvateButton.GetComponentInChildren<Text>().text = "次へ";
        invButtonDis = InvateButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => 
        {
            // Page two is built only after the name passes every check. A failing check shows its
            // own popup.
            if (!this.CheckGroupName()) {
                return;
            }
            this.InitRoot2();       // root2の初期化メソッド呼び出し
        }).AddTo(this);        //ButtonがPushされた時root2の初期化をする
    }

    // グループ名が入力されているかをチェックして入力されていない場合のPopupを表示
    bool CheckGroupName() {
        if(string.IsNullOrEmpty(GroupNameText.text)) {
            this.MakeSmallPopup();
            return false;
        }
        // The name needs at least one non-whitespace character. For example, "   " passes the
        // empty check but fails here.
        bool trim = System.Text.RegularExpressions.Regex.IsMatch(GroupNameText.text, @"[^\s]");
        if(!trim) {
            this.MakeSmallPopup();
            return false;
        }

        // Length counts UTF-16 code units, so a 16-unit name shows the over-length popup and 15
        // units pass.
        if(GroupNameText.text.Length > 15)
        {
            this.MakeOverStringPopup();
            return false;
        }

        return true;
    }

    // ２ページ目の初期化
    void InitRoot2() {
        this.Root1Obj.SetActive(false);
        this.Root2Obj.SetActive(true);
        // The friend list is filled by a coroutine over several frames, while the back and invite
        // buttons below are bound at once.
        this.MakeFriendList(); //フレンド一覧Listの生成メソットを呼び出し
        this.MakeInviteList(); // 招待するユーザーの一覧Listの呼び出し
        this.ctrlBackButton();
        this.ctrlInviteButton();
    }

    //----------------------------------------
    //２ページ目
    //      グループに招待するフレンド選出のLIst生成

    /// <summary>
    /// フレンド一覧Listの生成メソット
    /// </summary>
    void MakeFriendList() {
        StartCoroutine(MakeFriendsListCoroutine());
    }

    #region 複数フレームに分けて生成するためのコルーチンメソッド群。
    /// <summary>
    /// フレンド一覧Listの生成メソットのコルーチン版
    /// 複数フレームに分けて生成する。
    /// </summary>
    /// <returns></returns>
    IEnumerator MakeFriendsListCoroutine()
    {
        // Both sliders stay hidden while rows are being added and are shown again at the end.
        this.FriendSliderObj.SetActive(false);
        this.InviteSliderObj.SetActive(false);
        Dictionary<string, FriendData> friends = Singleton<ChatDataBase>.Instance.FriendDic;
        // The statuses are processed in order, so rows appear grouped as online, in battle,
        // training and then offline. Friends with any other status are not listed.
        yield return StartCoroutine( MakeSortFriend(FRIEND_STATUS.OnLine, friends) );
        yield return StartCoroutine( MakeSortFriend(FRIEND_STATUS.InBattle, friends));
        yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.Training, friends));
        yield return StartCoroutine( MakeSortFriend(FRIEND_STATUS.OffLine, friends) );

        // フレンドが一人もいないとき
        if (friends.Count == 0)
        {
            this.friendEmptyTextObj.SetActive(true);
        }
        else
        {
            this.friendEmptyTextObj.SetActive(false);
        }
        this.FriendSliderObj.SetActive(true);
        this.InviteSliderObj.SetActive(true);
    }

    /// <summary>
    /// ステータス毎にフレンドの一覧を整列する
    /// </summary>
    /// <param name="status"></param>
    /// <param name="friendsDic"></param>
    IEnumerator MakeSortFriend(FRIEND_STATUS status, Dictionary<string, FriendData> friendsDic)
    {
        int count = 0;
        foreach (FriendData friend in friendsDic.Values)
        {
            if (friend.status != status)
            {
                continue;
            }
            // A friend who is already chosen, including one passed to Init, goes to the invite
            // list instead.
            if (this.InviteUserDic.ContainsKey(friend.id.ToString()))
            {
                continue;
            }
            this.MakeFriendBase(friend);
            // The post-increment makes the coroutine yield after the 1st, 11th, 21st and so on
            // built row. For example, count 10 yields after the eleventh row.
            if (count++ % 10 == 0)
            {
                yield return 0;
            }
        }
    }
#endregion

    /// <summary>
    /// フレンド一覧Listを表示する機能
    /// </summary>
    /// <param name="data"></param>
    void MakeFriendBase(FriendData data) {
        // Rows survive going back and forward between pages, so an existing id is not built twice.
        if(this.FriendObjDic.ContainsKey(data.id.ToString())) {
            return;
        }
        
        //フレンド１人分のListの生成

        GameObject friendObj = Instantiate(InviteBase);
        friendObj.transform.SetParent(FriendListContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(friendObj, Vector3.one);
        FriendListBase groupCreateSMPCtrl = friendObj.GetComponent<FriendListBase>();
        groupCreateSMPCtrl.InitCreateGroup(false, data, FriendBaseInviteButton, ctrlFriendChatUI, ctrlChatUI); ;
        this.FriendObjDic.Add(data.id.ToString(), friendObj); //DicにFriendBaseObjを格納
    }

    /// <summary>
    /// フレンドbaseの招待ボタンを押した時に招待したい人リストDicに格納する機能
    /// </summary>
    /// <param name="data"></param>
    /// <param name="obj"></param>
    void FriendBaseInviteButton(FriendData data, GameObject obj) {
        // Moves one friend from the friend list to the invite list. The friend is added to the
        // send set, an invite row is built, and the friend row and its dictionary entry are
        // removed.
        this.InviteUserDic.Add(data.id.ToString(), data); //招待したい人のDicに格納
        this.MakeInviteBase(data);                              //招待したい人のListを表示
        Destroy(obj);                                            //フレンドListから削除
        obj = null;
        this.FriendObjDic.Remove(data.id.ToString());
    }
    ///----------------------------------------
    //２ページ目
    //このグループに招待を飛ばす人リストを作る

    /// <summary>
    /// 招待したい人のListを作る
    /// </summary>
    void MakeInviteList() {
        // Builds invite rows for everyone already chosen, such as the friend from Init. Rows that
        // already exist are skipped.
        foreach (var data in this.InviteUserDic.Values) {
            this.MakeInviteBase(data);
        }
    }

    /// <summary>
    /// 招待したい人Baseの生成
    /// </summary>
    /// <param name="data"></param>
    void MakeInviteBase(FriendData data) {
        if(this.InviteObjDic.ContainsKey(data.id.ToString())) {
            return;
        }

        GameObject inviteObj = Instantiate(InviteBase);
        inviteObj.transform.SetParent(InviteListContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(inviteObj, Vector3.one);
        FriendListBase groupCreateSMPCtrl = inviteObj.GetComponent<FriendListBase>();
        // The true flag and the InviteRemoveButton callback make this row an invite-list entry.
        groupCreateSMPCtrl.InitCreateGroup(true, data, InviteRemoveButton, ctrlFriendChatUI, ctrlChatUI); ;
        this.InviteObjDic.Add(data.id.ToString(), inviteObj); //DicにInvitaBaseObjを格納
    }

    /// <summary>
    /// 招待したい人から除外するボタンを押すと起動する機能
    /// </summary>
    /// <param name="obj"></param>
    void InviteRemoveButton(FriendData data, GameObject obj) {
        // This is the reverse of FriendBaseInviteButton. The friend leaves the send set and gets a
        // friend row back.
        this.InviteUserDic.Remove(data.id.ToString()); //InviteUserDicから除外
        this.MakeFriendBase(data);                             //FriendListに追加
        Destroy(obj);                                           //InviteListから除外
        obj = null;
        this.InviteObjDic.Remove(data.id.ToString());
    }
    ///----------------------------------------
    //２ページ目
    // 招待するボタンをつくる

    /// <summary>
    /// 招待するボタンに表記を用意する読んだり、招待するボタンを押した際にinviteが送られる機能
    /// </summary>
    void ctrlInviteButton() {
        // Disposes the "次へ" handler from ctrlNextButton so that a press now only creates the
        // group.
        if (invButtonDis != null)
        {
            invButtonDis.Dispose();
        }
        invButtonDis = null;
        this.InvateButton.GetComponentInChildren<Text>().text = "作成";
        invButtonDis = InvateButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ => {
            this.Invate();
        }).AddTo(this);
    } System.IDisposable invButtonDis = null;

    //戻るボタン
    void ctrlBackButton() {
        if (backButtonDis != null)
        {
            backButtonDis.Dispose();
        }
        backButtonDis = null;
        // Going back keeps page two's rows and choices. Page two is only hidden, and InitRoot1
        // rebinds the invite button as "次へ".
        backButtonDis = backButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ => {
            this.InitRoot1();
        }).AddTo(this);
    } System.IDisposable backButtonDis = null;
    
    
    /// <summary>
    /// 招待待ちのフレンドにチームinviteを送る機能
    /// </summary>
    void Invate() {
        //==============================================
        //UIに戻る
        ctrlChatUI.SetActiveButtonUnder(ChatUIController.ACTIVE_TYPE.GROUP);
        // Switches the chat UI to the group list before the group is created and the popup closes.
        Singleton<ChatUIObject>.Instance.OpenList(CHAT_TYPE.GROUP);
        //==============================================

        List<string> ids = new List<string>();
        // Invitees are sent as id strings taken from InviteUserDic, not from the rows on screen.
        foreach (var data in this.InviteUserDic.Values) {
            ids.Add(data.id.ToString());                //招待したい人の
        }

        List<int> tagList = new List<int>();
        foreach (var key in tagObjDic.Keys)
        {
            // Only tags whose flag is set are sent, each converted to an int id.
            if (tagObjDic[key].GetFlg())
            {
                tagList.Add(key.ToInt32());
            }
        }

        Singleton<GameChatManager>.Instance.ctrlGroup.CreateNewGroup(this.GroupNameText.text, ids, openTgl.isOn, approveTgl.isOn, tagList, IntroductionText.text ); //GroupCreateメソットを呼び出し
        // Invite rows are destroyed and the dictionary is cleared before the popup's close
        // animation runs.
        foreach (var obj in this.InviteObjDic.Values) { //InviteObjDicに入っているobjを削除
            Destroy(obj);
        }
        this.InviteObjDic.Clear();
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { MonoBehaviourCustom.Destroy(gameObject); });
    }

    /// <summary>
    /// キャンセルボタンを押した時pop画面を削除する機能
    /// </summary>
    void Cancel() {
        // Unlike the other buttons, close is not filtered by IsButtonPushOk.
        CloseButton.OnClickAsObservable().Subscribe(_ =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { MonoBehaviourCustom.Destroy(gameObject); });
        }).AddTo(this);
    }

    /// <summary>
    /// グループ名を入れていない時のPopup
    /// </summary>
    void MakeSmallPopup() {
        // Builds the shared OK popup under the canvas and finds its parts by child name to set the
        // title and message, hook the button and capture the Root animator.
        GameObject newPopupObj = Instantiate(Singleton<ChatUIObject>.Instance.OkPopup);
        newPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(newPopupObj, Vector3.one);
        BackButtonTarget backButtonTarget = newPopupObj.AddComponent<BackButtonTarget>();
        
        // The closures read anim when they run, so it does not matter whether Root comes before or
        // after BtnRoot in the child order.
        Animator anim = null;

        Transform[] objs = newPopupObj.GetComponentsInChildren<Transform>();
        foreach (Transform tra in objs)
        {
            if(tra.name == "TitleText")
            {
                tra.GetComponent<Text>().text = "確認";
            }else if(tra.name == "Text" && tra.parent.name == "Content")
            {
                tra.GetComponent<Text>().text = "グループ名を入力してください。";
            }else if(tra.name == "BtnRoot")
            {
                Button btn = tra.GetComponent<Button>();
                // First() lets the OK button close this popup only once.
                btn.OnClickAsObservable().First().Subscribe(_ => {
                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(newPopupObj); });
                }).AddTo(this);
            }
            else if (tra.name == "Root")
            {
                anim = tra.GetComponent<Animator>();
            }
        }

        // The device back button closes this popup instead of the group popup while it is showing.
        Singleton<BackButtonManager>.Instance.SetEvent(backButtonTarget, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { MonoBehaviourCustom.Destroy(newPopupObj); });
        });
    }
    
    /// <summary>
    /// グループ名が16文字以上だった時。
    /// </summary>
    void MakeOverStringPopup()
    {
        // Has the same structure as MakeSmallPopup with a different message. It is shown when the
        // name is longer than 15 characters.
        GameObject newPopupObj = Instantiate(Singleton<ChatUIObject>.Instance.OkPopup);
        newPopupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(newPopupObj, Vector3.one);
        BackButtonTarget backButtonTarget = newPopupObj.AddComponent<BackButtonTarget>();

        Animator anim = null;

        Transform[] objs = newPopupObj.GetComponentsInChildren<Transform>();
        foreach (Transform tra in objs)
        {
            if (tra.name == "TitleText")
            {
                tra.GetComponent<Text>().text = "確認";
            }
            else if (tra.name == "Text" && tra.parent.name == "Content")
            {
                tra.GetComponent<Text>().text = "グループ名が16文字以上\n入力されています。";
            }
            else if (tra.name == "BtnRoot")
            {
                Button btn = tra.GetComponent<Button>();
                btn.OnClickAsObservable().First().Subscribe(_ => {
                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(newPopupObj); });
                }).AddTo(this);
            }
            else if (tra.name == "Root")
            {
                anim = tra.GetComponent<Animator>();
            }
        }
        Singleton<BackButtonManager>.Instance.SetEvent(backButtonTarget, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(newPopupObj); });
        });
    }

    /// <summary>
    /// Subscriptions for the open and approval toggles. CtrlToggle disposes and replaces them.
    /// </summary>
    System.IDisposable openDis = null;
    System.IDisposable appDis = null;

    #endregion

}
