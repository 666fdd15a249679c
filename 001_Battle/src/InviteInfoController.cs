/*
 * Lists chat invitation events as log entries and shows a badge with the number of new invites.
 * Init registers MakeLog as the invite callback on the friend, group and log-feed chat
 * controllers, then rebuilds the list from ChatDataBase in a coroutine; Close clears those
 * callbacks again. Entries are keyed by event id so each event appears once. Each frame, Update
 * refreshes the badge and the empty-list text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class InviteInfoController : MonoBehaviourCustom
{

    [SerializeField]
    GameObject content = null;

    [SerializeField]
    GameObject logPre = null;

    [SerializeField]
    GameObject balloonObj = null;
    [SerializeField]
    Text balloonText = null;

    [SerializeField]
    GameObject emptyTextObj = null;

    FriendChatUIController ctrlFriendChatUI = null;
    ChatUIController ctrlChatUI = null;

    /// <summary>
    /// Created entries keyed by event id string; used to skip duplicates and to destroy entries on
    /// rebuild.
    /// </summary>
    Dictionary<string, GameObject> objDic = new Dictionary<string, GameObject>();

    public void Init()
    {
        balloonObj.SetActive(false);

        ctrlFriendChatUI = this.gameObject.GetComponent<FriendChatUIController>();
        ctrlChatUI = this.gameObject.GetComponent<ChatUIController>();

        Singleton<GameChatManager>.Instance.ctrlFriend.makeInvite = this.MakeLog;
        Singleton<GameChatManager>.Instance.ctrlGroup.makeInvite = this.MakeLog;
        Singleton<GameChatManager>.Instance.ctrlLogfeed.makeInvite = this.MakeLog;

        StartCoroutine(MakeLogList());
    }

    public void Close()
    {
        Singleton<GameChatManager>.Instance.ctrlFriend.makeInvite = null;
        Singleton<GameChatManager>.Instance.ctrlGroup.makeInvite = null;
        Singleton<GameChatManager>.Instance.ctrlLogfeed.makeInvite = null;
    }

    IEnumerator MakeLogList()
    {
        //初期化
        DeleteObjDic();
        // Waits a frame after the Destroy calls, since Unity removes destroyed objects only at the
        // end of the frame.
        yield return 0;
        
        //ログ作成
        var dic = Singleton<ChatDataBase>.Instance.eventData;
        if (dic.Count == 0)
        {
            this.emptyTextObj.SetActive(true);
        }
        else
        {
            this.emptyTextObj.SetActive(false);
        }

        // Locks the shared event dictionary while going over it.
        lock (dic)
        {
            foreach (var data in dic.Values)
            {
                MakeLog(data);
            }
        }
    }

    //子オブジェクトとDicを初期化
    void DeleteObjDic()
    {
        // Values are copied to a separate list before the objects are destroyed, and the
        // dictionary is cleared at the end.
        var objList = new List<GameObject>();
        foreach (var obj in this.objDic.Values)
        {
            objList.Add(obj);
        }

        for (int i = 0; i < objList.Count; i++)
        {
            Destroy(objList[i]);
            objList[i] = null;
        }
        objList.Clear();

        objDic.Clear();
    }

    public void MakeLog(ChatEventData data)
    {
        if (this.objDic.ContainsKey(data.id.ToString()))
        {
            return;
        }

        var obj = GameObject.Instantiate(this.logPre);
        obj.transform.SetParent(this.content.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj);
        // Sibling index 0 places each new entry at the top of the list.
        obj.transform.SetSiblingIndex(0);

        var logBase = obj.GetComponent<InviteBase>();

        logBase.Init(data, this.ctrlFriendChatUI, this.ctrlChatUI);

        // Any added entry hides the empty-list text at once; Update then sets it again from the
        // event count.
        this.emptyTextObj.SetActive(false);
        this.objDic.Add(data.id.ToString(), obj);
    }
    
    void CheckEmptyText()
    {
        //中身が空だったらEmptyTextを出す
        if(Singleton<ChatDataBase>.Instance.eventData.Count == 0)
        {
            this.emptyTextObj.SetActive(true);
        }
        else
        {
            this.emptyTextObj.SetActive(false);
        }
    }

    void CheckBalloon()
    {
        // While the info field is open, new invites count as seen, so the counter is cleared.
        if (Singleton<ChatUIObject>.Instance.NowField == CHAT_TYPE.INFO)
        {
            Singleton<ChatDataBase>.Instance.ClearInviteBalloonCount();
        }

        int count = Singleton<ChatDataBase>.Instance.newInviteCount;

        if (Singleton<ChatUIObject>.Instance.NowField == CHAT_TYPE.INFO || count == 0)
        {
            balloonObj.SetActive(false);
        }
        else
        {
            balloonObj.SetActive(true);
            // Counts above 99 are capped in the text; for example 150 shows as "99+".
            balloonText.text = count > 99 ? "99+" : count.ToString();
        }
    }

    void Update()
    {
        this.CheckBalloon();
        this.CheckEmptyText();
    }

}
