/*
 * Drives a popup with three actions: open a group-creation popup, switch the chat UI to group
 * search, or close. Init stores three controllers from the caller, wires every button stream
 * through CtrlButton, and shows the focus object only when the GroupFocusController flag is set.
 * Every exit hands the Animator to DeletePopupAfterAnim with a callback that destroys this object.
 * OnDestroy then clears the chat controller's addPopup reference so it does not point at a
 * destroyed popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// グループ追加ポップアップ
/// </summary>
public class AddGroupPopup : MonoBehaviourCustom
{
    /// <summary>
    /// Set in Init. ctrlFriendChatUI is only forwarded to the create popup, while ctrlChatUI is
    /// also cleared of its addPopup reference in OnDestroy.
    /// </summary>
    FriendChatUIController ctrlFriendChatUI;
    ChatUIController ctrlChatUI;
    GroupSerchUIController ctrlGroupSerchUI;

    [SerializeField]
    Button createButton;
    [SerializeField]
    Button serchButton;
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Animator anim;

    [SerializeField]
    GameObject createGroupPopupPre;
    [SerializeField]
    GameObject focusObj;

    /// <summary>
    /// グループ追加ポップアップシーン移行
    /// </summary>
    public void Init(FriendChatUIController _ctrlFriendChatUI, ChatUIController _ctrlChatUI, GroupSerchUIController _ctrlGroupSerchUI)
    {
        ctrlFriendChatUI = _ctrlFriendChatUI;
        ctrlChatUI = _ctrlChatUI;
        ctrlGroupSerchUI = _ctrlGroupSerchUI;

        CtrlButton();
        // Hidden first and re-shown only when the flag is set, so visibility depends on the flag
        // alone and not on the prefab's saved state.
        focusObj.SetActive(false);
        if (SingletonMonoBehaviour<GroupFocusController>.Instance.groupSerchFocusFlg)
        {
            focusObj.SetActive(true);
        }
    }

    void CtrlButton()
    {
        CloseButton();
        //グループ作るボタン
        createButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            MakeCreatePopup();
            // This popup closes even when MakeCreatePopup refuses at the group limit; the create
            // popup, when made, exists before this one starts animating out.
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);
        //グループを探すボタン
        serchButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            ctrlChatUI.SetActiveButtonTop(ChatUIController.ACTIVE_TYPE.GROUP);
            Singleton<ChatUIObject>.Instance.OpenField(CHAT_TYPE.GROUP_SERCH, false, true);
            ctrlGroupSerchUI.Init();
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);
    }

    /// <summary>
    /// グループ作成ポップアップを出す
    /// </summary>
    void MakeCreatePopup()
    {
        // When the stored group count has reached GroupMaxNum, a notice is shown and no create
        // popup is made. For example, with a maximum of 5 and 5 groups, 5 >= 5 blocks creation.
        if (Singleton<ChatDataBase>.Instance.GroupDic.Count >=
            Singleton<UserDataController>.Instance.GroupMaxNum)
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ数が上限に達しています。", null, true, null);
            return;
        }

        GameObject popup = Instantiate(createGroupPopupPre);
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

        popup.GetComponent<GroupCreateController>().Init(ctrlFriendChatUI, ctrlChatUI, null);
    }

    void CloseButton()
    {
        //閉じるボタン
        closeButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            SingletonMonoBehaviour<GroupFocusController>.Instance.FocusAddGroupButton();
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);

        // Registers the same close behaviour with the back button manager, keyed by this
        // component, so the back key also returns focus to the add-group button and closes the
        // popup.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            SingletonMonoBehaviour<GroupFocusController>.Instance.FocusAddGroupButton();
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }, null);
    }

    void OnDestroy()
    {
        // The null check covers destruction before Init has stored a chat controller.
        if (ctrlChatUI != null)
        {
            ctrlChatUI.addPopup = null;
        }
    }
}
