/*
 * Shows an incoming offer from a ChatEventData. It registers a back-button handler that destroys
 * the popup, fills icon, name, rank and comment from the acting user, and subscribes the three
 * buttons for one click each. OK runs the caller's action, then destroys the popup. destButton
 * sets the event's status to false through the log feed before destroying it, and close only
 * destroys it.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;

public class SetOfferPopup : ChatUIBase
{
    [SerializeField]
    private Text titleText = null;
    [SerializeField]
    private RawImage icon = null;
    [SerializeField]
    private Text userNameText = null;
    [SerializeField]
    private Text mrText = null;
    [SerializeField]
    private Text comment = null;
    [SerializeField]
    private Button okButton = null;
    [SerializeField]
    private Button destButton = null;
    [SerializeField]
    private Button closeButton = null;

    public void InitOffer(ChatEventData data, Action OkAction)
    {
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Destroy(this.gameObject);
        }, null);
        FriendData userData = data.actionUserData;
        SetUserIconImage(icon, userData.iconId);
        userNameText.text = userData.userName;
        // The rank is prefixed, so a multiRank of "12" shows as "MR : 12".
        mrText.text = "MR : " + userData.multiRank;
        comment.text = userData.comment;

        okButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            OkAction();
            Destroy(this.gameObject);
        }).AddTo(this);

        destButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
            Destroy(this.gameObject);
        });

        closeButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            Destroy(this.gameObject);
        }).AddTo(this);
    }

    /// <summary>
    /// フレンド申請の表示
    /// </summary>
    private void InitFriendOffer(ChatEventData data)
    {
        titleText.text = "Friend Offer";
        userNameText.text = data.actionUserData.userName;
    }

    /// <summary>
    /// グループ申請の表示
    /// </summary>
    private void InitGroupOffer(GroupData data)
    {
        titleText.text = "Group Offer";
        userNameText.text = data.groupName;
        mrText.gameObject.SetActive(false);
        comment.gameObject.SetActive(false);
    }
}
