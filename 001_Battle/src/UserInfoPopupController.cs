/*
 * Fills a user info popup from a FriendData: sets a fixed title and copies userName, multiRank and
 * comment into their labels; Init does not touch the icon or any of the buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInfoPopupController : MonoBehaviourCustom
{
    [SerializeField]
    Text titleText;

    [SerializeField]
    Text userNameText;
    [SerializeField]
    Text mrText;
    [SerializeField]
    Text commentText;
    [SerializeField]
    RawImage iconImg;

    [SerializeField]
    Button okButton;
    [SerializeField]
    Text okButtonText;
    [SerializeField]
    Button noButton;
    [SerializeField]
    Text noButtonText;

    [SerializeField]
    Button closeButton;

    public void Init(FriendData data)
    {
        titleText.text = "ユーザ情報";
        userNameText.text = data.userName;
        mrText.text = data.multiRank;
        commentText.text = data.comment;
    }
}
