/*
 * Shows one row of a user search result from a FriendData: icon, name, rank, time since
 * updatedTime, a job icon and a friend marker. Detail and offer clicks are wired as well. The
 * detail click asks the user-detail controller for the profile. The offer click is wired only for
 * users missing from FriendDic and sends a friend invite through the log feed, unless the friend
 * count is at its limit. isOffer guards against double offers until the request's success or error
 * path clears it. Init must precede clicks, as both handlers use userData.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using System;
using UnityEngine.UI;

public class SerchUserBase : ChatUIBase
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
    private Text loginText = null;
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
        // Elapsed time is current game time minus updatedTime in seconds; an update 90 minutes
        // earlier passes 5400, together with loginText and data.
        Singleton<ChatDataBase>.Instance.CheckElapsedTime(loginText, data, (Singleton<GameDataManager>.Instance.GetCurrentDateTime() - data.updatedTime).TotalSeconds);
        SetJobTypeIcon();
        // Hiding the marker before the FriendDic check means a reused row shows it only for a
        // current friend.
        friendIcon.SetActive(false);
        if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(data.id.ToString()))
        {
            friendIcon.SetActive(true);
        }
    }

    /// <summary>
    /// ジョブアイコンを表示
    /// </summary>
    private void SetJobTypeIcon()
    {
        // The D4 format pads favoriteType, so 12 gives jo0012_mini_tex.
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
        // OnClick may be unset on the component, so it is created before subscribing.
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

        // Disabled by default; only a non-friend enables it and receives the offer subscription
        // below.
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
                    // Set before sending. Success clears it after showing the confirmation popup;
                    // failure clears it only when the error popup's button action runs.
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
        // The check is inclusive: a friend count equal to FriendMaxNum already blocks the invite
        // and shows the limit error.
        if (Singleton<ChatDataBase>.Instance.FriendDic.Count >= Singleton<UserDataController>.Instance.FriendMaxNum)
        {
            return true;
        }
        return false;
    }

    private void MakeErrorPopup(string title, string message)
    {
        // Instantiates the Popup01Medium prefab under the UI canvas, resets its RectTransform at
        // scale one, then adds a ChatErrorPopup whose close action is empty.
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
    /// On the first click, sends a callback-less invite, removes the id from SerchUserDic and
    /// destroys obj. It is bound to the button's GameObject lifetime.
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
