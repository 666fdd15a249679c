/*
 * Runs a popup for inviting friends into one group. Init fills the header, wires the buttons and
 * builds two lists: friends who can still be invited, and friends already staged for invitation.
 * Tapping a row moves that friend from one list to the other. Each move updates both the group's
 * entry in the shared ChatDataBase.InviteDic and the local id-to-row dictionaries. The invite
 * button sends every staged id at once, empties the staged set and destroys the popup. The close
 * button and the back button both remove it after its animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupInvateController : MonoBehaviourCustom
{
    //全ての招待ボタンを押した時
    [SerializeField]
    private Button InvateButton;

    //フレンド招待画面を閉じる
    [SerializeField]
    private Button CloseButton;

    [SerializeField]
    private Text GroupNameText;
    [SerializeField]
    private Text onlineMenberText;
    [SerializeField]
    private Text MenberNumText;

    [SerializeField]
    private GameObject FriendListContent;//フレンド一覧を入れるコンテンツ
    [SerializeField]
    private GameObject friendEmptyTextObj;

    [SerializeField]
    private GameObject InviteListContent;//招待者一覧を入れるコンテンツ

    [SerializeField]
    private GameObject InviteBase;//フレンドベース

    [SerializeField]
    private GameObject FriendSliderObj;//フレンドリスト上のスライダーオブジェクト
    [SerializeField]
    private GameObject InviteSliderObj;//招待者リストのスライダーオブジェクト

    [SerializeField]
    private Animator anim;//アニメーション

    [SerializeField]
    private GameObject ChangeInviteButton;//個別招待に変更のボタン

    //------------------------------------------------
    public GroupData groupData;

    private FriendChatUIController ctrlFriendChatUI;
    private ChatUIController ctrlChatUI;

    /// <summary>
    /// Rows currently shown in each list, keyed by friend id, so a moved or sent friend's row can
    /// be dropped; a repeated id keeps its first row.
    /// </summary>
    private Dictionary<string, GameObject> FriendObjDic = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> InviteObjDic = new Dictionary<string, GameObject>();

    //------------------------------------------------

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(GroupData _groupData, FriendChatUIController _ctrlFriendChatUI, ChatUIController _ctrlChatUI)
    {
        // groupData must be set first, because every later step keys ChatDataBase by groupData.id;
        // GroupDic and GroupInfoDic are read by indexer, so both must already hold that id.
        groupData = _groupData;
        ctrlFriendChatUI = _ctrlFriendChatUI;
        ctrlChatUI = _ctrlChatUI;

        GroupNameText.text = groupData.groupName;
        onlineMenberText.text = Singleton<ChatDataBase>.Instance.GroupDic[groupData.id.ToString()].onlineMenberNum.ToString();

        //獲得してる 数を取る
        int nGetNum = 0;
        // Counts only entries flagged isInGroupFlg, so for five member entries with three flagged
        // the text shows 3.
        Dictionary<string, GroupMenberData> dic = Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member;
        foreach (GroupMenberData value in dic.Values)
        {
            if (value.isInGroupFlg)
            {
                nGetNum++;
            }
        }
        MenberNumText.text = nGetNum.ToString();


        ctrlInviteButton();
        Cancel();

        MakeFriendList();
        MakeInviteList();

        if (this.ChangeInviteButton != null)
        {
            ChangeInviteButton.SetActive(false);
        }
        // The back button removes the popup the same way the close button does: animation first,
        // then Destroy.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
                anim,
                () =>
                {
                    GameObject.Destroy(this.gameObject);
                }
                );

        });
    }

    /// <summary>
    /// フレンド一覧作成
    /// </summary>
    private void MakeFriendList()
    {
        StartCoroutine(MakeFriendsListCoroutine());
    }

    private IEnumerator MakeFriendsListCoroutine()
    {
        // Both sliders stay hidden while rows are added over several frames and are shown again
        // once every status pass has finished.
        FriendSliderObj.SetActive(false);
        InviteSliderObj.SetActive(false);
        Dictionary<string, FriendData> friends = Singleton<ChatDataBase>.Instance.FriendDic;
        // Friends are added in four separate passes, so the list is grouped online, in battle,
        // training, then offline, each group in dictionary order.
        yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.OnLine, friends));
        yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.InBattle, friends));
        yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.Training, friends));
        yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.OffLine, friends));

        //フレンド数0なら　空表示出す
        if (friends.Count == 0)
        {
            friendEmptyTextObj.SetActive(true);
        }
        else
        {
            friendEmptyTextObj.SetActive(false);
        }

        FriendSliderObj.SetActive(true);
        InviteSliderObj.SetActive(true);
    }

    private IEnumerator MakeSortFriend(FRIEND_STATUS _status, Dictionary<string, FriendData> _friendsDic)
    {
        // Counts only rows actually built, and starts again at zero for each status pass.
        int nCount = 0;
        foreach (FriendData friend in _friendsDic.Values)
        {
            if (friend.status == _status)
            {
                //招待リストにあるかどうか調べて
                if (Singleton<ChatDataBase>.Instance.InviteDic.ContainsKey(groupData.id.ToString())
                        && Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()].ContainsKey(friend.id.ToString()))
                {
                    // Friends already staged for this group appear only in the invite list, built
                    // by MakeInviteList.
                    continue;
                }

                //グループに参加してるかどうか調べて
                if (Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member.ContainsKey(friend.id.ToString())
                    && Singleton<ChatDataBase>.Instance.GroupInfoDic[groupData.id.ToString()].member[friend.id.ToString()].isInGroupFlg)
                {
                    continue;
                }

                MakeFriendBase(friend);

                //カウントしていって、xの倍数で
                if (nCount++ % 10 == 0)
                {
                    //0フレーム待機
                    yield return 0;
                }
            }
        }
    }


    /// <summary>
    /// フレンドベース作成
    /// </summary>
    /// <param name="data">フレンド情報</param>
    private void MakeFriendBase(FriendData data)
    {
        // Both lists use the same row prefab; the first InitCreateGroup argument (false here, true
        // for invite rows) and the callback passed set how the row behaves.
        GameObject FriendBase = GameObject.Instantiate(InviteBase);
        FriendBase.transform.SetParent(FriendListContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(FriendBase, Vector3.one);

        FriendListBase ctrlFriend = FriendBase.GetComponent<FriendListBase>();
        ctrlFriend.InitCreateGroup(false, data, FriendBaseInviteButton, ctrlFriendChatUI, ctrlChatUI);

        if (!FriendObjDic.ContainsKey(data.id.ToString())) FriendObjDic.Add(data.id.ToString(), FriendBase);
    }

    private void FriendBaseInviteButton(FriendData data, GameObject obj)
    {
        //自分の選択中のグループの情報に入れ込んで
        if (!Singleton<ChatDataBase>.Instance.InviteDic.ContainsKey(groupData.id.ToString()))
        {
            Dictionary<string, FriendData> dic = new Dictionary<string, FriendData>();
            dic.Add(data.id.ToString(), data);
            Singleton<ChatDataBase>.Instance.InviteDic.Add(groupData.id.ToString(), dic);
        }
        else
        {
            Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()].Add(data.id.ToString(), data);
        }

        //招待枠のベース作って
        MakeInviteBase(data);

        //このベースを解放して
        GameObject.Destroy(obj);
        obj = null;

        FriendObjDic.Remove(data.id.ToString());
    }

    /// <summary>
    /// 招待リスト作成
    /// </summary>
    private void MakeInviteList()
    {
        //招待リストなければ処理しない
        if (!Singleton<ChatDataBase>.Instance.InviteDic.ContainsKey(groupData.id.ToString())) return;

        Dictionary<string, FriendData> dic = Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()];
        foreach (FriendData data in dic.Values)
        {
            MakeInviteBase(data);
        }
    }

    /// <summary>
    /// 参加者ベース作成
    /// </summary>
    /// <param name="data">フレンド情報</param>
    private void MakeInviteBase(FriendData data)
    {
        //ベース作って位置調整　親決める
        GameObject InviteBase = GameObject.Instantiate(this.InviteBase);
        InviteBase.transform.SetParent(this.InviteListContent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(InviteBase, Vector3.one);

        FriendListBase ctrlFriend = InviteBase.GetComponent<FriendListBase>();
        ctrlFriend.InitCreateGroup(true, data, InviteRemoveButton, ctrlFriendChatUI, ctrlChatUI);

        if (!InviteObjDic.ContainsKey(data.id.ToString())) InviteObjDic.Add(data.id.ToString(), InviteBase);
    }

    private void InviteRemoveButton(FriendData data, GameObject obj)
    {
        //自分の選択中のグループの情報から、この指定されたユーザーを消して
        Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()].Remove(data.id.ToString());

        //追加するフレンド一覧を作って
        MakeFriendBase(data);

        GameObject.Destroy(obj);
        obj = null;

        InviteObjDic.Remove(data.id.ToString());

    }

    private void ctrlInviteButton()
    {
        // AddTo(this) ties the subscription to this component, so it ends when the popup is
        // destroyed.
        InvateButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                Invate();
            })
            .AddTo(this);
    }

    /// <summary>
    /// 全ての人に招待
    /// </summary>
    private void Invate()
    {
        //招待リスト中に人がいない場合は処理しない
        if (!Singleton<ChatDataBase>.Instance.InviteDic.ContainsKey(groupData.id.ToString())) { return; }

        List<string> reqUserId = new List<string>();

        Dictionary<string, FriendData> dic = Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()];
        foreach (FriendData data in dic.Values)
        {
            reqUserId.Add(data.id.ToString());
        }
        Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(reqUserId,LOGFEED_TYPE.GROUP_INVITE,groupData.id.ToString());

        //送ったフレンドは、招待リストから消して
        Singleton<ChatDataBase>.Instance.InviteDic[groupData.id.ToString()].Clear();

        foreach (GameObject value in InviteObjDic.Values)
        {
            GameObject.Destroy(value);
        }
        InviteObjDic.Clear();

        // Unlike close and back, sending destroys the popup at once, with no closing animation.
        GameObject.Destroy(this.gameObject);
    }

    private void Cancel()
    {
        //ポップアップ消します
        CloseButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(
                    anim,
                    () =>
                    {
                        GameObject.Destroy(this.gameObject);
                    }
                    );
            })
            .AddTo(this);
    }

}
