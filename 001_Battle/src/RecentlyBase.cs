/*
 * Shows one row of a recent-users list from a FriendData: icon, name, rank, the month and day of
 * updatedTime, a friend marker and a job icon. The detail click requests that user's profile
 * through the user-detail controller. The offer click sends a friend invite through the log feed
 * unless the friend list is full. It is only wired for users not already in FriendDic. isOffer
 * blocks repeat offers while a request is pending and is cleared by the success or error callback.
 * Init must run before any click, since both handlers read userData.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;
using UnityEngine.UI;

public class RecentlyBase : ChatUIBase
{
    [SerializeField]
    private Text userNameText = null;
    [SerializeField]
    private RawImage iconImg = null;
    [SerializeField]
    private GameObject friendIcon;
    [SerializeField]
    private Text mrText = null;
    [SerializeField]
    private Text monthText = null;
    [SerializeField]
    private Text dayText = null;
    [SerializeField]
    private RawImage jobTypeImg = null;
    [SerializeField]
    private LimitingDistanceClick detailButton = null;
    [SerializeField]
    private LimitingDistanceClick offerButton = null;

    [SerializeField]
    private GameObject detailPre;

    private FriendData userData;

    private bool isOffer = false;

    public void Init(FriendData data)
    {
        userData = data;
        SetUserIconImage(iconImg, userData.iconId);
        userNameText.text = userData.userName;
        mrText.text = userData.multiRank;
        CtrlButton();
        // Month and day are printed without padding; an updatedTime on 3 March shows "3" and "3".
        monthText.text = data.updatedTime.Month.ToString();
        dayText.text = data.updatedTime.Day.ToString();
        // The marker is hidden first and shown only when FriendDic holds the id as a string, so a
        // reused row keeps no stale marker.
        friendIcon.SetActive(false);
        if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(data.id.ToString()))
        {
            friendIcon.SetActive(true);
        }

        SetJobTypeIcon();
    }

    /// <summary>
    /// ジョブアイコンを表示
    /// </summary>
    private void SetJobTypeIcon()
    {
        // favoriteType is zero-padded to four digits, so a value of 7 yields jo0007_mini_tex.
        string path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", userData.favoriteType);

        UIAssetLoadController assetLoad = jobTypeImg.gameObject.GetComponent<UIAssetLoadController>();
        if (assetLoad == null)
        {
            assetLoad = jobTypeImg.gameObject.AddComponent<UIAssetLoadController>();
        }
        assetLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        assetLoad.DestroyAssetLoadParentObj();
        assetLoad.Load(path, false, true);
    }

    /// <summary>
    /// ボタンを担当
    /// </summary>
    private void CtrlButton()
    {
        if (detailButton.OnClick == null)
        {
            detailButton.OnClick = new LimitingDistanceClick.LimitClick();
        }
        detailButton.OnClick.AsObservable()
            .Subscribe(_ =>
            {
                MakePopup();
            })
            .AddTo(this);

        // The button starts disabled and is enabled only once the friend check passes; an existing
        // friend keeps it disabled and gets no offer subscription.
        offerButton.Interactible = false;
        if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(userData.id.ToString()))
        {
            return;
        }

        offerButton.Interactible = true;
        if (offerButton.OnClick == null)
        {
            offerButton.OnClick = new LimitingDistanceClick.LimitClick();
        }
        offerButton.OnClick.AsObservable()
            .Where(_ => isOffer == false && Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                if (IsOverFriendCount() == false)
                {
                    // isOffer is reset right after the success popup is shown, but on error only
                    // when the error popup's action runs, so offers stay blocked until it is
                    // dismissed.
                    isOffer = true;
                    Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(new List<string>(){ userData.id.ToString() }, LOGFEED_TYPE.FRIEND_INVITE, "0", () =>
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("フレンド申請", "フレンド申請をしました。", () =>
                        {
                        }, true, null);
                        isOffer = false;
                    }, (title, mess) =>
                    {
                        Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(title, mess, () =>
                        {
                            isOffer = false;
                        }, true, null);
                    });
                }
                else
                {
                    MakeErrorPopup("フレンド数上限エラー", "フレンド人数が上限に達しております。\nフレンド一覧よりフレンドを削除後\nもう一度、お試し下さい。");
                    
                }
            })
            .AddTo(this);
    }

    /// <summary>
    /// フレンド数が上限を超えていないか
    /// </summary>
    /// <returns></returns>
    private bool IsOverFriendCount()
    {
        // Uses >=, so with FriendMaxNum 50 and 50 friends the list counts as full and no invite is
        // sent.
        if (Singleton<ChatDataBase>.Instance.FriendDic.Count >= Singleton<UserDataController>.Instance.FriendMaxNum)
        {
            return true;
        }
        return false;
    }

    private void MakeErrorPopup(string title, string message)
    {
        // Loads the Popup01Medium prefab, parents it to the UI canvas, resets its RectTransform at
        // unit scale and attaches a ChatErrorPopup with an empty close action.
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Popup01Medium"));
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        ChatErrorPopup popup = obj.AddComponent<ChatErrorPopup>();
        popup.Init(title, message, () =>
        {
        });
    }

    private void MakePopup()
    {
        Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(userData.id, PROFIEL_TYPE.NORMAL, string.Empty);
    }

    /// <summary>
    /// On the first click, sends an invite with no callbacks, removes the user from SerchUserDic by
    /// string id and destroys obj. The subscription lives as long as the button's GameObject.
    /// </summary>
    private void OkButton(Button button, GameObject obj)
    {
        button.OnClickAsObservable().First().Subscribe(_ =>
        {
            List<string> id = new List<string>() { userData.id.ToString() };
            Singleton<GameChatManager>.Instance.ctrlLogfeed.SendInviteEvent(id, LOGFEED_TYPE.FRIEND_INVITE, "0", null, null);
            Singleton<ChatDataBase>.Instance.SerchUserDic.Remove(userData.id.ToString());
            Destroy(obj);
            obj = null;
        }).AddTo(button.gameObject);
    }

    private void CancelButton(Button button, GameObject obj)
    {
        button.OnClickAsObservable().First().Subscribe(_ =>
        {
            Destroy(obj);
            obj = null;
        }).AddTo(button.gameObject);
    }
}
