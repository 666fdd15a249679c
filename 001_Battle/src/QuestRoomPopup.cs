/*
 * Shows one quest room's details in a popup and lets the player join it, or, through InitSolo,
 * shows only a quest's details with a single close button. Init fills in the host icon, room name,
 * host name, rank limit, password marker and creation time, and picks either the tower detail
 * panel or the regular one. It then wires the join and cancel buttons. Joining needs the quest to
 * be released and multiplayer to be open; otherwise a small OK popup explains this, and dismissing
 * it closes both popups. ConnectRoom passes the stored room data on to the search controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Guild;

public class QuestRoomPopup : MonoBehaviour
{
    /// <summary>
    /// Relative endpoint that LoadEventData appends to the server program path.
    /// </summary>
    const string eventUrl = "api/event/list";

    [SerializeField] RawImage iconImg;
    [SerializeField] Text roomNameText;
    [SerializeField] Text masterNameText;
    [SerializeField] Text mrLimitText;
    [SerializeField] Text createTimeText;
    [SerializeField] GameObject passwordObj;

    [SerializeField] List<GameObject> partyListParent;
    [SerializeField] GameObject partyInfoPre;
    [SerializeField] Button joinButton;
    [SerializeField] Button cancelButton;

    [SerializeField] Animator anim = null;

    private ChatEventData data;
    //ユーザーデータ保存用
    private FriendChatUIController ctrlFriendChatUI;
    private ChatUIController ctrlChatUI;
    BattleInviteData groupInviteData;

    [SerializeField] QuestRoomDetailPopup qDetail;
    [SerializeField] QuestRoomDetailPopup qDetailTower;

    [SerializeField] GameObject RoomInfoObj;
    [SerializeField] GameObject QuestInfoObj;
    [SerializeField] GameObject TowerQuestInfoObj;

    [SerializeField] GameObject BtnObj;

    QuestRoomSearchController questRoomSearchController;
    GuildQuestRoomData guildData;

    /// <summary>
    /// Must run before the popup is used, since it stores the room data and controller that the
    /// join handler and ConnectRoom read later.
    /// </summary>
    public void Init(GuildQuestRoomData _data, QuestRoomSearchController ctrl)
    {
        RoomInfoObj.SetActive(true);
        BtnObj.SetActive(true);

        var text = joinButton.GetComponentInChildren<Text>();
        text.text = "参加する";

        LobbyString ls = new LobbyString();

        questRoomSearchController = ctrl;
        guildData = _data;

        //icon-------------------------------------
        if (iconImg != null)
        {
            iconImg.material = null;
        }

        // The zero padding comes from PadLeft: an icon value of "7" becomes "0007", which gives
        // "/Image/icon/User2/pe0007_tex".
        string path = string.Format(
                                "/Image/icon/User2/pe{0:D4}_tex",
                                guildData.user_icon.PadLeft(4, '0')
                                );

        UIAssetLoadController AssetLoader =
            iconImg.gameObject.GetComponent<UIAssetLoadController>();
        // Reuses an existing loader on the icon object, or adds one on first use.
        if (AssetLoader == null) AssetLoader = iconImg.gameObject.AddComponent<UIAssetLoadController>();

        AssetLoader.Load(path, false, true);

        int difficultyId = guildData.difficulty_id;
        int questId = guildData.quest_id;

        // Only tower events inside event multiplayer quests use the tower detail panel; every
        // other combination uses the regular panel. Exactly one of the two panels is left active.
        if ((guildData.questType == GameDataManager.QuestType.EVENTMULTIQUEST) &&
            (guildData.eventType == GameDataManager.EventType.TrialTower))
        {
            QuestInfoObj.SetActive(false);
            TowerQuestInfoObj.SetActive(true);

            qDetailTower.Init(guildData.questType, guildData.eventType, difficultyId, questId, null);
        }
        else
        {
            QuestInfoObj.SetActive(true);
            TowerQuestInfoObj.SetActive(false);

            qDetail.Init(guildData.questType, guildData.eventType, difficultyId, questId, null);
        }

        roomNameText.text = string.IsNullOrEmpty(guildData.room_name) ? string.Empty : guildData.room_name;
        masterNameText.text = guildData.master_name;
        // Without the rank-limit switch the limit is shown as "1".
        mrLimitText.text = guildData.limit_rank_switch ? guildData.limit_rank.ToString() : "1";

        passwordObj.SetActive(guildData.password != string.Empty ? true : false);

        DateTime dt = DateTimeConvert.FromUnixTime(guildData.room_create_time);
        createTimeText.text = dt.ToString("yyyy/MM/dd HH:mm");

        // A quest that isn't released keeps a disabled join button. CtrlJoinButton repeats this
        // check and then skips wiring the click handler.
        if (qDetail.CheckReleaseQuest(
                guildData.questType,
                guildData.eventType,
                difficultyId,
                questId) == false)
        {
            joinButton.interactable = false;
        }

        // false means the join handler is wired as well as the cancel handler.
        CtrlButton(false);
        //バックボタン処理-----------------
        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);
    }

    /// <summary>
    /// The last argument to the detail Init is the room data, where Init passes null. The join
    /// button is relabeled as a close button and wired like cancel. guildData and
    /// questRoomSearchController are left unset, so this popup must not take the join path.
    /// </summary>
    public void InitSolo(GuildQuestRoomData data)
    {
        RoomInfoObj.SetActive(false);
        BtnObj.SetActive(false);

        var text = joinButton.GetComponentInChildren<Text>();
        text.text = "閉じる";

        int difficultyId = data.difficulty_id;
        int questId = data.quest_id;
        if ((data.questType == GameDataManager.QuestType.EVENTMULTIQUEST) &&
            (data.eventType == GameDataManager.EventType.TrialTower))
        {
            QuestInfoObj.SetActive(false);
            TowerQuestInfoObj.SetActive(true);

            qDetailTower.Init(data.questType, data.eventType, difficultyId, questId, data);
        }
        else
        {
            QuestInfoObj.SetActive(true);
            TowerQuestInfoObj.SetActive(false);

            qDetail.Init(data.questType, data.eventType, difficultyId, questId, data);
        }

        CtrlCancelButton(joinButton);
        //バックボタン処理-----------------
        Singleton<BackButtonManager>.Instance.SetEvent(this, Close);

    }

    /// <summary>
    /// With isMess true only the cancel button is wired.
    /// </summary>
    void CtrlButton(bool isMess)
    {
        if (!isMess) CtrlJoinButton();

        //cancel------------------------
        CtrlCancelButton(cancelButton);
    }

    void CtrlJoinButton()
    {
        if ((guildData != null) &&
            (qDetail.CheckReleaseQuest(guildData.questType, guildData.eventType, guildData.difficulty_id, guildData.quest_id) == false)
            )
        {
            joinButton.interactable = false;
            return;
        }

        // Captured by the click filter so that, once multiplayer is open, only the first accepted
        // click leads to closing and building the unit list. Later clicks are ignored while the
        // close animation runs.
        bool isPush = false;

        joinButton
            .OnClickAsObservable()
            .Where(_ => !isPush && Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                // When multiplayer isn't open, isPush stays false, so the player can press again
                // and get the notice popup again.
                if (Singleton<UserDataController>.Instance.isMultiOpening)
                {
                    isPush = true;

                    Close();

                    questRoomSearchController.MakeUnitList(guildData);

                }
                else
                {
                    MakeSmallPopup();
                }
            })
            .AddTo(this);
    }

    /// <summary>
    /// Shows the connect loading window, then yields once per frame until the download finishes,
    /// and removes the window inside the using block, before the response is disposed.
    /// </summary>
    public IEnumerator LoadEventData()
    {
        string loadAction = Singleton<GameDataManager>.Instance.GetServerProgramPath() + eventUrl;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(loadAction))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }

    }

    /// <summary>
    /// クエスト部屋接続処理
    /// </summary>
    /// <param name="endAction"></param>
    public void ConnectRoom(System.Action endAction)
    {
        bool res = true;

        if (guildData.questType == GameDataManager.QuestType.MULTIQUEST)
        {
            questRoomSearchController.questID = guildData.quest_id;
        }
        else
        {
            questRoomSearchController.questID = guildData.difficulty_id;
        }
        questRoomSearchController.questType = guildData.questType;

        questRoomSearchController.ConnectPhoton(
            guildData.room_key,
            guildData.roomInfo,
            guildData.password.ToString(),
            false,
            false);

        if (res)
        {
            // endAction runs after ConnectPhoton has been called on the controller.
            endAction();
        }
    }

    /// <summary>
    /// Waits for the unit scene change only when the game data manager flags that a unit change is
    /// pending; otherwise it ends at once.
    /// </summary>
    IEnumerator UnitChangeCoroutine()
    {
        if (Singleton<GameDataManager>.Instance.isChangeUnit)
        {
            yield return StartCoroutine(Singleton<UnitMainV2Controller>.Instance.ChangeSceneAction());
        }
    }

    /// <summary>
    /// Shared by the cancel button and, in solo mode, by the join button. A click plays the popup
    /// close animation and then destroys this object.
    /// </summary>
    void CtrlCancelButton(Button button)
    {
        button
            .OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                if (data != null)
                {
                    Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
                }
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
            })
            .AddTo(this);
    }

    void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => Destroy(gameObject));
    }

    /// <summary>
    /// Plays the close animation by clearing PopupFlag and waits 0.3 seconds, but leaves the object
    /// alive. With no animator it ends at once.
    /// </summary>
    IEnumerator CloseNotDestroy()
    {
        if (anim != null)
        {
            anim.SetBool("PopupFlag", false);
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// 小ポップアップが作成された時に実行
    /// </summary>
    private void MakeSmallPopup()
    {
        GameObject popupObj = Instantiate(Singleton<ChatUIObject>.Instance.OkPopup);
        popupObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);

        Animator anim = null;

        // Child objects are found by name. The Text object has to sit under a parent named Content
        // so it is not confused with the title text or button text.
        var tags = popupObj.GetComponentsInChildren<Transform>();
        foreach (var tag in tags)
        {
            if (tag.name == "TitleText")
            {
                tag.GetComponent<Text>().text = "確認";
            }
            else if (tag.name == "Text" && tag.parent.name == "Content")
            {
                tag.GetComponent<Text>().text = "マルチが開放されていません。";
            }
            else if (tag.name == "BtnRoot")
            {
                Button button = tag.GetComponent<Button>();
                // First() makes the OK button act only once, which keeps a second press from
                // starting the delete twice.
                button
                    .OnClickAsObservable()
                    .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                    .First()
                    .Subscribe(_ =>
                    {
                        if (data != null)
                        {
                            Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
                        }

                        // anim is read when the click happens, not when the handler is wired, so
                        // the Root animator is picked up even if Root comes after BtnRoot in the
                        // child list.
                        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                            () =>
                            {
                                Destroy(popupObj);
                                // Closing the notice popup also closes the room popup behind it.
                                Close();
                            });
                    })
                    .AddTo(this);
            }
            else if (tag.name == "Root")
            {
                anim = tag.GetComponent<Animator>();
            }
        }

        // The back button is tied to the notice popup itself, so it closes the notice and then the
        // room popup, in the same way as the OK button.
        BackButtonTarget backTarget = popupObj.AddComponent<BackButtonTarget>();
        Singleton<BackButtonManager>.Instance.SetEvent(backTarget,
            () =>
            {
                if (data != null)
                {
                    Singleton<GameChatManager>.Instance.ctrlLogfeed.SetEventStatus(data.id, false);
                }
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,
                    () =>
                    {
                        Destroy(popupObj);
                        Close();
                    });
            }
            );
    }
}
