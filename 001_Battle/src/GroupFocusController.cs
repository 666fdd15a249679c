/*
 * Shows highlight objects that guide the user toward the group features while they belong to no
 * group. Each method first hides both highlights and clears groupSerchFocusFlg, and turns one of
 * them on only when GroupDic is empty. Init does nothing unless chat is connected. It highlights
 * the group button unless the group list is already open, in which case it highlights the
 * add-group button.
 */
using UnityEngine;




public class GroupFocusController : SingletonMonoBehaviour<GroupFocusController>
{

    //=====================ボタン=========================
    [SerializeField]
    GameObject groupButtonFocus;                //グループUIボタンぐりぐり
    [SerializeField]
    GameObject addGroupButtonFocus;             //グループ作成ボタンぐりぐり

    /// <summary>
    /// Set only by FocusSerchGroupButton while there are no groups. The other methods clear it.
    /// </summary>
    public bool groupSerchFocusFlg = false;



    //=====================初期化==========================

    //基本的にはグループ画面ボタンにフォーカスが当たってる
    public void Init()
    {
        if (!Singleton<GameChatManager>.Instance.IsConnecting())
        {
            return;
        }

        groupButtonFocus.SetActive(false);
        addGroupButtonFocus.SetActive(false);
        groupSerchFocusFlg = false;

        if (Singleton<ChatDataBase>.Instance.GroupDic.Count <= 0)
        {
            if (Singleton<ChatUIObject>.Instance.NowList != CHAT_TYPE.GROUP)
            {
                groupButtonFocus.SetActive(true);
            }
            else
            {
                addGroupButtonFocus.SetActive(true);
            }

        }
    }


    //=====================ボタン押されたときの切り替え========================
    public void FocusGroupButton()
    {
        groupButtonFocus.SetActive(false);
        addGroupButtonFocus.SetActive(false);
        groupSerchFocusFlg = false;

        if (Singleton<ChatDataBase>.Instance.GroupDic.Count <= 0)
        {
            groupButtonFocus.SetActive(true);
        }
    }

    public void FocusAddGroupButton()
    {
        groupButtonFocus.SetActive(false);
        addGroupButtonFocus.SetActive(false);
        groupSerchFocusFlg = false;

        if (Singleton<ChatDataBase>.Instance.GroupDic.Count <= 0)
        {
            addGroupButtonFocus.SetActive(true);
        }
    }

    public void FocusSerchGroupButton()
    {
        groupButtonFocus.SetActive(false);
        addGroupButtonFocus.SetActive(false);
        groupSerchFocusFlg = false;

        if (Singleton<ChatDataBase>.Instance.GroupDic.Count <= 0)
        {
            groupSerchFocusFlg = true;
        }
    }
}
