/*
 * Shows a battle-room invitation popup, filled either from a chat event (Init) or from a message
 * (InitMess). Both entry points load the sender's icon, fill the quest detail and room texts, wire
 * the join and cancel buttons through CtrlButton and register Close with the back button manager.
 * Joining sets GameChatManager.IsBattleJoinFromChat, plays the close animation without destroying
 * the object, and runs ConnectRoom. ConnectRoom fetches the event list, applies a pending unit
 * change, connects to the room, then waits until that flag clears or a failure is reported. When
 * data is non-null it wins over groupInviteData as the room source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


public class QuestInvitePopup : MonoBehaviourCustom
{
    /// <summary>
    /// Path appended to the server program path by LoadEventData to request the event list.
    /// </summary>
    private const string eventUrl = "api/event/list";

    [SerializeField]
    private RawImage iconImg;

    [SerializeField]
    private Text roomNameText;

    [SerializeField]
    private Text masterNameText;

    [SerializeField]
    private Text mrLimitText;

    [SerializeField]
    private Text inviteTimeText;

    [SerializeField]
    private GameObject passwordObj;

    [SerializeField]
    private List<GameObject> partyListParent;

    [SerializeField]
    private GameObject partyInfoPre;

    [SerializeField]
    private Button joinButton;

    [SerializeField]
    private Button cancelButton;

    /// <summary>
    /// Closing animator: it is handed to DeletePopupAfterAnim on close, and CloseNotDestroy drives
    /// its "PopupFlag" directly.
    /// </summary>
    [SerializeField]
    private Animator anim;

    /// <summary> チャットからの招待情報 </summary>
    private ChatEventData data;

    /// <summary> フレンドチャットUI制御クラス </summary>
    private FriendChatUIController ctrlFriendChatUI;

    /// <summary> チャットUI制御クラス </summary>
    private ChatUIController ctrlChatUI;

    /// <summary> メッセージからの招待情報 </summary>
    private BattleInviteData groupInviteData;

    /// <summary>
    /// Quest detail view. Its CheckReleaseQuest result decides whether the join button stays
    /// interactable.
    /// </summary>
    [SerializeField]
    private QuestInvateQuestDetail qDetail;

    /// <summary> メッセージデータ </summary>
    private MessageData messData;

    /// <summary> マルチ招待に失敗した場合 </summary>
    private Action faildAction;

    /// <summary>
    /// 依頼、挑戦状、イベント情報の初期化
    /// </summary>
    public void Init(ChatEventData _data, FriendChatUIController _ctrlFriendChatUI, ChatUIController _ctrlChatUI)
    {
        // イメージはクリアしておかないと、IconLoader側でのnullチェックが意味なくなる
        if (iconImg != null)
        {
            iconImg.material = null;
        }

        // Reuses a loader already on the icon object and adds one only if missing, so repeated
        // Init calls don't stack loaders.
        var loader = iconImg.gameObject.GetComponent<UIAssetLoadController>();
        if (loader == null) loader = iconImg.gameObject.AddComponent<UIAssetLoadController>();
        // Padding comes from PadLeft on the string, e.g. iconId 7 gives "0007" and
        // "/Image/icon/User2/pe0007_tex". Ids longer than four digits are kept whole.
        string loadingFileName = string.Format("/Image/icon/User2/pe{0:D4}_tex", _data.actionUserData.iconId.ToString().PadLeft(4, '0'));
        loader.Load(loadingFileName, false);

        ctrlFriendChatUI = _ctrlFriendChatUI;
        ctrlChatUI = _ctrlChatUI;
        data = _data;

        // Raw invite fields are cast to the game enums. The same four values feed the release
        // check below.
        qDetail.Init((GameDataManager.QuestType)data.battleInviteValue.questType.ToInt32(),
                     (GameDataManager.EventType)data.battleInviteValue.eventType.ToInt32(),
                     data.battleInviteValue.nId.ToInt32(),
                     data.battleInviteValue.questId.ToInt32());

        roomNameText.text = string.IsNullOrEmpty(data.battleInviteValue.publicRoomName) ? string.Empty : data.battleInviteValue.publicRoomName;
        masterNameText.text = data.battleInviteValue.creater.userName;
        mrLimitText.text = data.battleInviteValue.mrLimit.ToString();
        passwordObj.SetActive(data.battleInviteValue.isPass);
        // Shown as year/month/day and 24-hour hour:minute.
        inviteTimeText.text = data.updatedTime.ToString("yyyy/MM/dd HH:mm");

        // An unreleased quest leaves join disabled. CtrlJoinButton repeats this check and then
        // subscribes nothing.
        if (!qDetail.CheckReleaseQuest((GameDataManager.QuestType)data.battleInviteValue.questType.ToInt32(),
                                      (GameDataManager.EventType)data.battleInviteValue.eventType.ToInt32(),
                                       data.battleInviteValue.nId.ToInt32(),
                    data.battleInviteValue.questId.ToInt32()))
        {
            joinButton.interactable = false;
        }

        // false selects the chat-event join handling in CtrlJoinButton.
        CtrlButton(false);

        // バックボタン設定
        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
    }

    /// <summary>
    /// Message entry point: senderIconId gives the icon and updateTime the shown time. _faildAction
    /// runs when the room connect reports failure. The fields are stored first because the join
    /// handlers read them.
    /// </summary>
    public void InitMess(MessageData _messData, BattleInviteData _data, DateTime updateTime, string senderIconId, Action _faildAction)
    {
        messData = _messData;
        groupInviteData = _data;
        faildAction = _faildAction;

        // イメージはクリアしておかないと、IconLoader側でのnullチェックが意味なくなる
        if (iconImg != null)
        {
            iconImg.material = null;
        }

        var loader = iconImg.gameObject.GetComponent<UIAssetLoadController>();
        if (loader == null) loader = iconImg.gameObject.AddComponent<UIAssetLoadController>();
        string loadingFileName = string.Format("/Image/icon/User2/pe{0:D4}_tex", senderIconId.ToString().PadLeft(4, '0'));
        loader.Load(loadingFileName, false);

        // Runs before the null check below, so the buttons are wired even when _data is null. In
        // that case the texts and quest detail are left as they were.
        CtrlButton(true);

        // バックボタン設定
        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);

        if (_data == null)
        {
            return;
        }

        qDetail.Init((GameDataManager.QuestType)_data.questType.ToInt32(),
                     (GameDataManager.EventType)_data.eventType.ToInt32(),
                     _data.nId.ToInt32(),
                     _data.questId.ToInt32());

        roomNameText.text = string.IsNullOrEmpty(_data.publicRoomName) ? string.Empty : _data.publicRoomName;
        // Unlike Init, a null creator is allowed here and shows an empty name.
        masterNameText.text = _data.creater == null ? string.Empty : _data.creater.userName;
        mrLimitText.text = _data.mrLimit.ToString();
        passwordObj.SetActive(_data.isPass);
        inviteTimeText.text = updateTime.ToString("yyyy/MM/dd HH:mm");
    }


    /// <summary>
    /// 表示の初期化
    /// </summary>
    private void CtrlButton(bool isMess)
    {
        if (!isMess)
        {
            CtrlJoinButton();
        }
        else
        {
            CtrlJoinButton2();
        }

        CtrlCancelButton();
    }

    /// <summary>
    /// Join handling for chat-event invites. An unreleased quest returns with the button disabled
    /// and no click subscription.
    /// </summary>
    private void CtrlJoinButton()
    {
        if (data != null && data.battleInviteValue != null && !qDetail.CheckReleaseQuest((GameDataManager.QuestType)data.battleInviteValue.questType.ToInt32(),
                                                                                        (GameDataManager.EventType)data.battleInviteValue.eventType.ToInt32(),
                                                                                         data.battleInviteValue.nId.ToInt32(),
                    data.battleInviteValue.questId.ToInt32()))
        {
            joinButton.interactable = false;
            return;
        }
        // isPush is captured by the Where filter, so clicks are ignored while a connect is
        // running. Only the ConnectRoom success callback resets it.
        bool isPush = false;
        joinButton.OnClickAsObservable().Where(_ => { return !isPush && Singleton<GameUIManager>.Instance.IsButtonPushOk(); }).Subscribe(_ =>
        {
            // When multi isn't open, a notice popup is shown and the click returns before isPush
            // is set.
            if (!Singleton<UserDataController>.Instance.isMultiOpening)
            {
                // マルチ非開放の場合は、開放までやらない
                MakeSmallPopup();
                return;
            }

            isPush = true;

            // ConnectRoom's wait loop runs while this flag stays true.
            Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = true;
            if (data != null)
            {
                // The join path marks the logfeed event true, while cancel and close paths mark it
                // false.
                Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, true);
            }

            // The fade-out and the connect run together. The object must stay alive, because
            // destroying it would stop the ConnectRoom coroutine running on it.
            StartCoroutine(CloseNotDestroy());
            StartCoroutine(ConnectRoom(() =>
            {
                isPush = false;
                // The popup is destroyed only after a successful join.
                MonoBehaviourCustom.Destroy(gameObject);
            }));
        }).AddTo(this);
    }

    /// <summary>
    /// Join handling for message invites. The release check is skipped when groupInviteData is
    /// null.
    /// </summary>
    private void CtrlJoinButton2()
    {
        if (groupInviteData != null && !qDetail.CheckReleaseQuest((GameDataManager.QuestType)groupInviteData.questType.ToInt32(),
                                                                  (GameDataManager.EventType)groupInviteData.eventType.ToInt32(),
                                                                   groupInviteData.nId.ToInt32(),
                                                                   groupInviteData.questId.ToInt32()))
        {
            joinButton.interactable = false;
            return;
        }

        // When the viewer sent the invite, the join button becomes a single close button and
        // cancel is hidden. Both ids are compared as strings.
        if (messData.senderId == Singleton<ChatDataBase>.Instance.MyData.id.ToString())
        {
            Vector3 pos = joinButton.transform.localPosition;
            // Only x is zeroed, keeping y and z, so the lone button sits at x 0 in its parent.
            joinButton.transform.localPosition = new Vector3(0, pos.y, pos.z);

            Text text = joinButton.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = "閉じる";
            }
            cancelButton.gameObject.SetActive(false);

            joinButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
            {
                if (data != null)
                {
                    Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
                }
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                {
                    MonoBehaviourCustom.Destroy(gameObject);
                });
            }).AddTo(this);
        }
        else
        {
            bool isPush = false;
            joinButton.OnClickAsObservable().Where(_ => { return !isPush && Singleton<GameUIManager>.Instance.IsButtonPushOk(); }).Subscribe(_ =>
            {
                if (!Singleton<UserDataController>.Instance.isMultiOpening)
                {
                    // マルチ非開放の場合は、開放までやらない
                    MakeSmallPopup();
                    return;
                }

                isPush = true;
                Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = true;
                // Only group and guild battle invite types connect, and both branches are
                // identical. Any other type, or missing data, clears the join flag and shows a
                // one-button "recruitment ended" popup whose button calls Close.
                if (messData != null && groupInviteData != null)
                {
                    switch (messData.type)
                    {
                        case CHAT_TYPE.GROUP_BATTLE_INVITE:
                            StartCoroutine(CloseNotDestroy());
                            StartCoroutine(ConnectRoom(() =>
                            {
                                isPush = false;
                                MonoBehaviourCustom.Destroy(gameObject);
                            }));
                            break;
                        case CHAT_TYPE.GUILD_BATTLE_INVITE:
                            StartCoroutine(CloseNotDestroy());
                            StartCoroutine(ConnectRoom(() =>
                            {
                                isPush = false;
                                MonoBehaviourCustom.Destroy(gameObject);
                            }));
                            break;
                        default:
                            // Clearing the flag undoes the set above, since no connect follows.
                            Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = false;
                            Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "すでに募集が終了しています。", Close, true);
                            break;
                    }
                }
                else
                {
                    Singleton<GameChatManager>.Instance.IsBattleJoinFromChat = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "すでに募集が終了しています。", Close, true);
                }
            }).AddTo(this);
        }
    }

    /// <summary>
    /// イベント情報の取得
    /// </summary>
    public IEnumerator LoadEventData()
    {
        // A loading window stays up while the event list request is polled once per frame. It is
        // removed when the request is done.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + eventUrl, null, true, true, null, true))
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
    }

    /// <summary>
    /// ルームへの接続
    /// </summary>
    private IEnumerator ConnectRoom(Action endAction, long id = 0)
    {
        // Steps run strictly in order: event list, then any pending unit change, then the room
        // connect, each awaited before the next.
        yield return StartCoroutine(LoadEventData());
        yield return StartCoroutine(UnitChangeCoroutine());

        // Starts true, and only the failure callbacks below set it false.
        bool isJoinSuccess = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        if (data != null)
        {
            yield return StartCoroutine(Singleton<GameChatManager>.Instance.ctrlChatPhoton.Connect(data.battleInviteValue.roomName, gameObject, id,
                (GameDataManager.EventType)data.battleInviteValue.eventType.ToInt32(), () =>
                {
                    isJoinSuccess = false;
                }));
        }
        else
        {
            // This branch needs groupInviteData to be non-null, which it is whenever the join was
            // reached through InitMess with invite data.
            yield return StartCoroutine(Singleton<GameChatManager>.Instance.ctrlChatPhoton.Connect(groupInviteData.roomName, gameObject, id,
                (GameDataManager.EventType)groupInviteData.eventType.ToInt32(), () =>
                {
                    // On the message path, a failure also calls the action given to InitMess.
                    if (faildAction != null)
                    {
                        faildAction();
                    }
                    isJoinSuccess = false;
                }));
        }

        // Waits a frame at a time until other code clears the join flag or a failure is reported.
        // On failure endAction is skipped and the popup is not destroyed here.
        while (Singleton<GameChatManager>.Instance.IsBattleJoinFromChat && isJoinSuccess)
        {
            yield return 0;
        }

        if (isJoinSuccess)
        {
            endAction();
        }
    }

    /// <summary>
    /// ユニット変更中なら変更を反映させる
    /// </summary>
    private IEnumerator UnitChangeCoroutine()
    {
        // A unit change is applied only when one is pending.
        if (Singleton<GameDataManager>.Instance.isChangeUnit)
        {
            yield return StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeSceneAction());
        }
    }

    /// <summary>
    /// キャンセル用ボタンの初期化
    /// </summary>
    private void CtrlCancelButton()
    {
        // Cancel closes with the animation and destroys the popup. For chat events it first marks
        // the logfeed event false.
        cancelButton.OnClickAsObservable().Where(_ =>
        {
            return Singleton<GameUIManager>.Instance.IsButtonPushOk();
        }).Subscribe(_ =>
        {
            if (data != null)
            {
                Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
            }

            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                MonoBehaviourCustom.Destroy(gameObject);
            });

        }).AddTo(this);
    }

    /// <summary>
    /// Used by the back button and by the "recruitment ended" popup. It destroys the popup only
    /// after the close animation finishes.
    /// </summary>
    private void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            MonoBehaviourCustom.Destroy(gameObject);
        });
    }

    /// <summary>
    /// Plays the close animation and waits 0.3 s but never destroys the object. Without an animator
    /// it finishes at once.
    /// </summary>
    private IEnumerator CloseNotDestroy()
    {
        if (anim != null)
        {
            anim.SetBool("PopupFlag", false);
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Builds an OK notice from the ChatUIObject prefab, finding children by name for the title,
    /// the "multi not unlocked" message, the button and the animator root. The OK button and the
    /// back button both close the notice and then this popup.
    /// </summary>
    private void MakeSmallPopup()
    {
        GameObject popup = Instantiate(Singleton<ChatUIObject>.Instance.OkPopup) as GameObject;
        popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup);

        // This local shadows the anim field. It is filled when "Root" is found, and the closures
        // read it at click time, so the order of the children doesn't matter.
        Animator anim = null;
        foreach (Transform t in popup.GetComponentsInChildren<Transform>())
        {
            if (t.name == "TitleText")
            {
                t.GetComponent<Text>().text = "確認";
            }
            else if (t.name == "Text" && t.parent.name == "Content")
            {
                t.GetComponent<Text>().text = "マルチが開放されていません。";
            }
            else if (t.name == "BtnRoot")
            {
                Button button = t.GetComponent<Button>();
                // First() handles only the first accepted click.
                button.OnClickAsObservable().Where(_ => { return Singleton<GameUIManager>.Instance.IsButtonPushOk(); }).First().Subscribe(_ =>
                {
                    if (data != null)
                    {
                        Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
                    }

                    Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                    {
                        MonoBehaviourCustom.Destroy(popup);
                        // Close then also closes the invite popup behind the notice.
                        Close();
                    });
                }).AddTo(this);
            }
            else if (t.name == "Root")
            {
                anim = t.GetComponent<Animator>();
            }
        }

        // バックボタン設定
        var backButtonTarget = popup.AddComponent<BackButtonTarget>();
        // The back button repeats the OK button's actions.
        Singleton<BackButtonManager>.Instance.SetEvent(backButtonTarget, () =>
        {
            if (data != null)
            {
                Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
            }
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                MonoBehaviourCustom.Destroy(popup);
                Close();
            });
        });
    }
}
