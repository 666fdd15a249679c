/*
 * Lists users from ChatDataBase.RecentlyDic as rows kept in ListObjDic under each id string. Each
 * row has an offer button that sends a friend-invite logfeed event. Init registers UpdateUI as the
 * friend controller's refresh callback, and UpdateUI rebuilds the list with Close, a one-frame
 * wait, then Init.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RecentlyListUIController : UIControllerBase
{
    /// <summary> ユーザーリストオブジェクトの親 </summary>
    [SerializeField]
    private GameObject ListContent;

    /// <summary> ユーザーリストオブジェクト </summary>
    [SerializeField]
    private GameObject ListPre;

    public override void Init()
    {
        base.Init();

        Singleton<GameChatManager>.Instance.ctrlFriend.updateRecentryUI = UpdateUI;
        MakeRecentlyList();
    }

    /// <summary>
    /// Disposes the tracked subscriptions, then destroys every row. The rows are copied to a list
    /// before destruction, and the dictionary is cleared last.
    /// </summary>
    public override void Close()
    {
        for (int c = 0; c < DisposableList.Count; c++)
        {
            DisposableList[c].Dispose();
        }

        DisposableList.Clear();

        List<GameObject> destroyList = new List<GameObject>();

        foreach (GameObject obj in ListObjDic.Values)
        {
            destroyList.Add(obj);
        }

        for (int i = 0; i < destroyList.Count; i++)
        {
            MonoBehaviourCustom.Destroy(destroyList[i]);
        }

        destroyList.Clear();

        ListObjDic.Clear();
    }

    public void UpdateUI()
    {
        StartCoroutine(UpdateUICoroutine());
    }

    private IEnumerator UpdateUICoroutine()
    {
        Close();
        // The one-frame wait lets Unity finish the deferred Destroy calls before the rows are
        // rebuilt.
        yield return 0;
        Init();
    }

    /// <summary>
    /// 直近の開催者リストの生成
    /// </summary>
    private void MakeRecentlyList()
    {
        Dictionary<string, FriendData> Recently = Singleton<ChatDataBase>.Instance.RecentlyDic;

        foreach (FriendData data in Recently.Values)
        {
            MakeRecentlyBase(data);
        }
    }

    /// <summary>
    /// 直近の開催者リスト生成詳細
    /// </summary>
    private void MakeRecentlyBase(FriendData data)
    {
        // A user whose id already has a row is skipped, so each id gets at most one row.
        if (ListObjDic.ContainsKey(data.id.ToString()))
        {
            return;
        }

        GameObject listObj = Instantiate(ListPre) as GameObject;
        listObj.transform.SetParent(ListContent.transform);
        listObj.transform.localPosition = Vector3.zero;
        listObj.transform.localScale = Vector3.one;

        //ユーザーID表示テキスト
        foreach (Transform t in listObj.GetComponentsInChildren<Transform>())
        {
            if (t.name == "UserName")
            {
                // The user's id is what is shown here, not a name.
                t.GetComponent<Text>().text = data.id.ToString();
            }
            else if (t.name == "OfferButton")
            {
                OfferButton(t.GetComponent<Button>(), data);
            }
        }

        ListObjDic.Add(data.id.ToString(), listObj);
    }

    /// <summary>
    /// 個人招待用のボタンの初期化
    /// </summary>
    private void OfferButton(Button button, FriendData data)
    {
        // The subscription lives as long as this component. Each click sends a one-element id list
        // with FRIEND_INVITE and "0".
        button.OnClickAsObservable().Subscribe(_ =>
        {
            List<string> idList = new List<string>() { data.id.ToString() };
            Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(idList, LOGFEED_TYPE.FRIEND_INVITE, "0");

        }).AddTo(this);
    }
}
