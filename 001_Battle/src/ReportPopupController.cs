/*
 * Report popup for one chat message. Init finds the sender among friends, group members or guild
 * members according to the chat type, and closes at once if none is found. Otherwise it sets the
 * first ReportType key as the default reason, builds the user row and wires the category, report
 * and close buttons. Choosing a category opens a drum roll whose selection updates reportType and
 * the reason text. Report sends through the friend, group or guild controller matching the type,
 * then destroys the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通報ポップアップ
/// </summary>
public class ReportPopupController : MonoBehaviourCustom
{
    #region SerializeField
    /// <summary>
    /// ユーザー表示のプレハブ
    /// </summary>
    [SerializeField]
    private GameObject userPre;

    /// <summary>
    /// ユーザー表示の親
    /// </summary>
    [SerializeField]
    private GameObject userObjParent;

    /// <summary>
    /// 通報理由のドラムロールのプレハブ
    /// </summary>
    [SerializeField]
    private GameObject dramRollPopupPre;

    /// <summary>
    /// 通報理由のドラムロールの実体
    /// </summary>
    [SerializeField]
    private GameObject dramRollPopupObj;

    /// <summary>
    /// 通報理由ドラムロールのボタン
    /// </summary>
    [SerializeField]
    private Button categoryButton;

    /// <summary>
    /// 通報タイプのテキスト
    /// </summary>
    [SerializeField]
    private Text reasonText;

    /// <summary>
    /// コメント入力欄
    /// </summary>
    [SerializeField]
    private InputField_Fix inputFieldText;

    /// <summary>
    /// 送信ボタン
    /// </summary>
    [SerializeField]
    private Button reportButton;

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField]
    private Button closeButton;

    /// <summary>
    /// アニメーター
    /// </summary>
    [SerializeField]
    private Animator anim;
    #endregion

    /// <summary>
    /// 通報対象のメッセージ情報
    /// </summary>
    private MessageData messageData;

    /// <summary>
    /// 通報対象のユーザー情報
    /// </summary>
    private FriendData user;

    /// <summary>
    /// 通報タイプ
    /// </summary>
    private int reportType;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(MessageData data)
    {
        // Friend chat looks in FriendDic first and falls back to guild members when a guild
        // exists.
        if (data.type == CHAT_TYPE.FRIEND)
        {
            if (Singleton<ChatDataBase>.Instance.FriendDic.ContainsKey(data.senderId))
            {
                user = Singleton<ChatDataBase>.Instance.FriendDic[data.senderId];
            }
            if (user == null && Singleton<ChatDataBase>.Instance.MyGuild != null)//マイギルドある場合のみ
            {
                GuildChat.GuildMemberChatData member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => data.senderId == x.id.ToString());
                user = member;
            }
        }
        else if (data.type == CHAT_TYPE.GROUP || data.type == CHAT_TYPE.GROUP_BATTLE_INVITE || data.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE)
        {
            if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(data.id)
                && Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id.ToString()].member.ContainsKey(data.senderId))
            {
                user = Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id.ToString()].member[data.senderId];
            }
        }
        else if(data.type == CHAT_TYPE.GUILD || data.type == CHAT_TYPE.GUILD_BATTLE_INVITE || data.type == CHAT_TYPE.GUILD_END_BATTLE_INVITE)
        {
            if (Singleton<ChatDataBase>.Instance.MyGuild != null)
            {
                GuildChat.GuildMemberChatData member = Singleton<ChatDataBase>.Instance.MyGuild.FindMember(x => data.senderId == x.id.ToString());
                user = member;
            }
        }

        // An unresolved sender, including any chat type not listed above, closes the popup without
        // wiring anything.
        if (user == null)
        {
            Close();
            return;
        }

        messageData = data;

        // Takes the first key in ReportType's enumeration order. LINQ First throws if ReportType
        // is empty.
        reportType = Singleton<ChatDataBase>.Instance.ReportType.First(x => true).Key;

        MakeUserObj();
        CtrlButton();

        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
    }

    /// <summary>
    /// ユーザー情報のUIを作る
    /// </summary>
    private void MakeUserObj()
    {
        GameObject obj = Instantiate(userPre) as GameObject;
        obj.transform.SetParent(userObjParent.transform);
        // The user row is placed at a fixed (-50, -50) offset inside its parent.
        obj.transform.localPosition = new Vector3(-50f, -50f, 0.0f);
        obj.transform.localScale = Vector3.one;

        FriendListBase list = obj.GetComponent<FriendListBase>();
        list.InitReport(user);
    }

    /// <summary>
    /// ボタン
    /// </summary>
    private void CtrlButton()
    {
        CtrlCategoryButton();
        CtrlReportButton();
        CtrlCloseButton();
    }

    /// <summary>
    /// ドラムロールを出す
    /// </summary>
    private void OpenDramRoll()
    {
        GameObject obj = Instantiate(dramRollPopupPre) as GameObject;
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj);

        ChatDramRollController dram = obj.GetComponent<ChatDramRollController>();
        // The drum roll calls ReportTypeButton with the chosen key.
        dram.Init(ReportTypeButton);
    }

    /// <summary>
    /// 通報タイプのボタン
    /// </summary>
    /// <param name="type"></param>
    private void ReportTypeButton(int type)
    {
        // The key picked in the drum roll sets both the shown reason and the value sent later.
        reasonText.text = Singleton<ChatDataBase>.Instance.ReportType[type];
        reportType = type;
    }

    /// <summary>
    /// 通報カテゴリーのボタン
    /// </summary>
    private void CtrlCategoryButton()
    {
        categoryButton.OnClickAsObservable().Subscribe(_ =>
        {
            OpenDramRoll();
        }).AddTo(this);
    }

    /// <summary>
    /// 通報するボタン
    /// </summary>
    private void CtrlReportButton()
    {
        reportButton.OnClickAsObservable().Subscribe(_ =>
        {
            string comment = string.Empty;
            // An empty input is sent as an empty string.
            if (!string.IsNullOrEmpty(inputFieldText.text))
            {
                comment = inputFieldText.text;
            }
            // Each chat type accepted by Init is sent through the controller for its chat.
            if (messageData.type == CHAT_TYPE.FRIEND)
            {
                Singleton<GameChatManager>.Instance.ctrlFriend.SendReport(messageData.id.ToString(), reportType.ToString(), messageData.num, comment);
            }
            else if (messageData.type == CHAT_TYPE.GROUP || messageData.type == CHAT_TYPE.GROUP_BATTLE_INVITE || messageData.type == CHAT_TYPE.GROUP_END_BATTLE_INVITE)
            {
                Singleton<GameChatManager>.Instance.ctrlGroup.SendReport(messageData.id.ToString(), reportType.ToString(), messageData.num, comment);
            }
            else if (messageData.type == CHAT_TYPE.GUILD || messageData.type == CHAT_TYPE.GUILD_BATTLE_INVITE || messageData.type == CHAT_TYPE.GUILD_END_BATTLE_INVITE)
            {
                // Guild reports send the guild's id instead of the message id, and nothing is sent
                // without a guild.
                if (Singleton<ChatDataBase>.Instance.MyGuild != null)
                {
                    Singleton<GameChatManager>.Instance.ctrlGuild.SendReport(Singleton<ChatDataBase>.Instance.MyGuild.id.ToString(), reportType.ToString(), messageData.num, comment);
                }
            }

            // The popup is destroyed right away, without the close animation, whether or not a
            // report was sent.
            MonoBehaviourCustom.Destroy(gameObject);

        }).AddTo(this);
    }

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    private void CtrlCloseButton()
    {
        // First() handles only one close click.
        closeButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            Close();
        }).AddTo(this);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    private void Close()
    {
        // The back button is disabled while the close animation plays and re-enabled in the
        // callback, so it can't trigger Close a second time.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            MonoBehaviourCustom.Destroy(gameObject);
        });
    }
    /// <summary>
    /// コルーチン閉じる
    /// </summary>
    /// <returns></returns>
    IEnumerator closeCoroutine()
    {
        if (anim != null)
        {
            anim.SetBool("PopupFlag", false);
            yield return new WaitForSeconds(0.3f);
        }
        MonoBehaviourCustom.Destroy(gameObject);
    }
}
