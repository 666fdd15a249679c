/*
 * Shows the current Photon room's name, player count and capacity, and offers invites to friends,
 * groups or the guild. Friend and group invites instantiate a member-invite prefab, remove its
 * GroupInvateController, and initialize its BattleMenberInvitePopup with the room name read from
 * the room's custom properties. A guild invite instead builds a rank-limit text and quest
 * identifiers from those properties and the lobby data, then sends them through the chat logfeed.
 * After sending, it shows a notice whose text depends on the chat connection. Each button, close
 * included, then closes this popup through DeletePopupAfterAnim with a callback that destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using BattleLobby;

/// <summary>
/// 仲間、ギルド招待ポップアップ
/// </summary>
public class BattleInviteMenuPopup : MonoBehaviourCustom
{
    [SerializeField]
    Button friendInviteButton;
    [SerializeField]
    Button groupInviteButton;
    [SerializeField]
    Button guildInviteButton;
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Text groupName;
    [SerializeField]
    Text numText;
    [SerializeField]
    Text maxNumText;
    [SerializeField]
    GameObject addMemberPopupPre;
    [SerializeField]
    Animator anim;

    /// <summary>
    /// Reads PhotonNetwork.room directly, so it must be called while in a room.
    /// </summary>
    public void Init(string roomName)
    {
        groupName.text = roomName;
        numText.text = PhotonNetwork.room.playerCount.ToString();
        maxNumText.text = PhotonNetwork.room.maxPlayers.ToString();
        CtrlClose();
        CtrlButton();
    }

    /// <summary>
    /// type selects the channel: 0 for friends, 1 for group, 2 for guild, matching the three
    /// buttons in CtrlButton. Any other value still creates the prefab but calls no Init on it.
    /// </summary>
    public void MakeInvitePopup(int type)
    {
        if (type == 2)
        {
            InvateGuild();
            return;
        }

        LobbyString lobby = new LobbyString();

        GameObject invitePopup = Instantiate(addMemberPopupPre);
        invitePopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(invitePopup, Vector3.one);
        // The prefab carries a GroupInvateController, which is destroyed so only
        // BattleMenberInvitePopup drives this copy.
        GroupInvateController destroyObj = invitePopup.GetComponent<GroupInvateController>();
        if (destroyObj != null)
        {
            Destroy(destroyObj);
        }
        destroyObj = null;
        BattleMenberInvitePopup battleInvitePopupCtrl = invitePopup.GetComponent<BattleMenberInvitePopup>();
        switch (type)
        {
            case 0:
                battleInvitePopupCtrl.Init(lobby.GetRoomName(PhotonNetwork.room.customProperties));
                break;
            case 1:
                battleInvitePopupCtrl.InitGroup(lobby.GetRoomName(PhotonNetwork.room.customProperties));
                break;
        }
    }

    void InvateGuild()
    {
        LobbyString lobby = new LobbyString();

        string rankLimit = "1";

        // Precedence for the rank-limit text: an explicit rank limit on the room wins, then the
        // multi-quest's required level, then a rule chosen by event type.
        if (lobby.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties))
        {
            rankLimit = lobby.GetRoomLimitRank(PhotonNetwork.room.customProperties).ToString();
        }
        else if (lobby.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.MULTIQUEST)
        {
            rankLimit = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_lv.ToString();
        }
        else
        {
            switch (lobby.GetRoomEventType(PhotonNetwork.room.customProperties))
            {
                case GameDataManager.EventType.GuildRaid:
                    rankLimit = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(
                        Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,
                        Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id);
                    break;
                case GameDataManager.EventType.Raid:
                    string limitRank = string.Empty;
                    // Raid text comes from the min and max rank. Both 0 gives "0", one 0 gives the
                    // other alone, otherwise "min～max". For example, min 10 and max 50 give
                    // "10～50", while min 0 and max 50 give "50".
                    if (Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0
                        && Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                    {
                        limitRank = "0";
                    }
                    else if (Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0)
                    {
                        limitRank = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                    }
                    else if (Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                    {
                        limitRank = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString();
                    }
                    else
                    {
                        limitRank = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString() + "～" + Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                    }
                    rankLimit = limitRank;
                    break;
                default:
                    rankLimit = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_lv.ToString();
                    break;
            }
        }

        // Both stay 1 for quest types other than the two handled below.
        int difficLetr = 1;
        int difficNumb = 1;
        int questType = (int)lobby.GetRoomQuestType(PhotonNetwork.room.customProperties);
        int eventType = (int)lobby.GetRoomEventType(PhotonNetwork.room.customProperties);

        switch (lobby.GetRoomQuestType(PhotonNetwork.room.customProperties))
        {
            // Multi-quests send difficulty ID as difficLetr and quest ID as difficNumb; event
            // multi-quests send them the other way round.
            case GameDataManager.QuestType.MULTIQUEST:
                difficLetr = lobby.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                difficNumb = lobby.GetRoomQuestID(PhotonNetwork.room.customProperties);
                break;
            case GameDataManager.QuestType.EVENTMULTIQUEST:
                difficLetr = lobby.GetRoomQuestID(PhotonNetwork.room.customProperties);
                difficNumb = lobby.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                break;
        }

        // Sends whether the room has a non-empty password, the rank-limit text, the room's Photon
        // name joined by "/" to its custom room name, and the quest type, event type and both
        // difficulty values as strings.
        Singleton<GameChatManager>.Instance.ctrlLogfeed.SendGuildBattleInviteEvent(
                !string.IsNullOrEmpty(lobby.GetRoomPassward(PhotonNetwork.room.customProperties)),
                rankLimit,
                PhotonNetwork.room.name + "/" + lobby.GetRoomName(PhotonNetwork.room.customProperties),
                questType.ToString(),
                eventType.ToString(),
                difficLetr.ToString(),
                difficNumb.ToString()
            );

        // The connection is checked after the send, and only the notice differs. When connected,
        // it confirms the invite using the guild exchange name from the server config; otherwise
        // it says friend chat is not connected.
        if (Singleton<GameChatManager>.Instance.IsConnecting())
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "に招待を送りました。", null, true, null);
        }
        else
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "フレンドチャットが接続されていません。", null, true, null);
        }
    }

    void CtrlButton()
    {
        // The guild button is disabled when the chat database holds no guild; its subscription
        // below is still made.
        if (Singleton<ChatDataBase>.Instance.MyGuild == null)
        {
            guildInviteButton.interactable = false;
        }
        //フレンド招待ボタン
        friendInviteButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            // The invite popup is created before this one begins its closing animation.
            MakeInvitePopup(0);
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);
        //グループ招待ボタン
        groupInviteButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            MakeInvitePopup(1);
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);
        //ギルド招待ボタン
        guildInviteButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            MakeInvitePopup(2);
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);
    }

    void CtrlClose()
    {
        //戻るボタン
        closeButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }).AddTo(this);

        // The back key gives the same close as the close button and is registered against this
        // component.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(gameObject); });
        }, null);
    }
}
