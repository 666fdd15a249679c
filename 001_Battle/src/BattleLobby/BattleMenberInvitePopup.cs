/*
 * Builds a popup for choosing friends or groups to invite into the current Photon room, then sends
 * the invitations through the chat log feed. Two row dictionaries, FriendObjDic for the candidate
 * list and InviteObjDic for the chosen list, map an id string to the row GameObject. InviteDic and
 * groupInviteDic hold the chosen friend or group data. Tapping a row moves its entry between the
 * two lists by destroying one row and instantiating another. Init or InitGroup must run first to
 * wire the buttons and fill the lists, and the invite button then builds its payload from room
 * custom properties before closing the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using BattleLobby;

namespace BattleLobby
{
	public class BattleMenberInvitePopup : MonoBehaviour
    {
		#region clsss member
        [SerializeField]
        private Button changeInviteButton;
        [SerializeField]
        private Text changeInviteText;
        [SerializeField]
        private Button InvateButton;
        [SerializeField]
        private Button CloseButton;
        [SerializeField]
        private Text GroupNameText;
        [SerializeField]
        private Text onlineMenberText;
        [SerializeField]
        private Text MenberNumText;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private Text addMenberText;

        [SerializeField]
        private GameObject FriendListContent;
        [SerializeField]
        private GameObject friendEmptyTextObj;
        [SerializeField]
        private GameObject InviteListContent;
        [SerializeField]
        private GameObject InviteBase;
        [SerializeField]
        private GameObject groupInviteBase;
        [SerializeField]
        private GameObject FriendSliderObj;
        [SerializeField]
        private GameObject InviteSliderObj;

        [SerializeField]
        private Text listText;
        [SerializeField]
        private Text addListText;
        [SerializeField]
        private Animator anim;

        /// <summary>
        /// True in friend mode, false in group mode. The invite button reads it at click time to
        /// choose between Invate and InvateGroup, and the toggle flips it before rebuilding the
        /// lists.
        /// </summary>
        private bool isFriend;

        /// <summary>
        /// Rows in the candidate list, keyed by id string. Friend rows and group rows both go here
        /// depending on mode, so every candidate-list builder destroys and clears these rows first.
        /// </summary>
        private Dictionary<string, GameObject> FriendObjDic = new Dictionary<string, GameObject>();
        /// <summary>
        /// Rows in the chosen list, keyed by id string, shared by friend and group mode in the same
        /// way as FriendObjDic.
        /// </summary>
        private Dictionary<string, GameObject> InviteObjDic = new Dictionary<string, GameObject>();
        /// <summary>
        /// Chosen friends keyed by id string. Switching modes rebuilds only the row objects, so
        /// entries here survive a switch to group mode and back.
        /// </summary>
        private Dictionary<string, FriendData> InviteDic = new Dictionary<string, FriendData>();
        /// <summary>
        /// Chosen groups keyed by id string; like InviteDic, entries survive mode switches.
        /// </summary>
        private Dictionary<string, GroupData> groupInviteDic = new Dictionary<string, GroupData>();
		#endregion
		#region public method
		/// <summary>
		/// Sets up the popup in friend mode. The label texts are fixed here, the invite, close and
		/// toggle buttons are wired, and then both lists are built. The candidate list is filled by
		/// a coroutine, so its rows appear over several frames after this method returns. The
		/// back-button handler registered last closes the popup the same way as the close button.
		/// </summary>
		public void Init(string roomName)
        {
            GroupNameText.text = string.IsNullOrEmpty(roomName) ? string.Empty : roomName;

            // Shows the number of players currently in the Photon room, read once at setup.
            onlineMenberText.text = PhotonNetwork.playerList.Length.ToString();
            MenberNumText.text = "4";
            titleText.text = "招待";
            buttonText.text = "招待";
            addMenberText.text = "招待フレンド";
            changeInviteText.text = "グループ招待";
            listText.text = "フレンド一覧";

            // These subscriptions use AddTo(this), so they end when the popup GameObject is
            // destroyed.
            ctrlInviteButton();
            Cancel();
            // The toggle handler flips whatever value is set here, so after Init the first toggle
            // tap switches to group mode.
            isFriend = true;
            ctrlChangeInviteButton();
            MakeFriendList();
            MakeInviteList();

            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim,()=> {
                    Destroy(gameObject);
                });
            });
        }

        /// <summary>
        /// Same setup as Init, but it starts in group mode with group labels, and the first toggle
        /// tap switches to friend mode. The group candidate list is built synchronously.
        /// </summary>
        public void InitGroup(string roomName)
        {
            GroupNameText.text = string.IsNullOrEmpty(roomName) ? string.Empty : roomName;

            onlineMenberText.text = PhotonNetwork.playerList.Length.ToString();
            MenberNumText.text = "4";
            titleText.text = "招待";
            buttonText.text = "招待";
            addMenberText.text = "招待グループ";
            changeInviteText.text = "フレンド招待";
            listText.text = "グループ一覧";

            ctrlInviteButton();
            Cancel();
            isFriend = false;
            ctrlChangeInviteButton();
            MakeGroupList();
            MakeGroupList();

            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                    Destroy(gameObject);
                });
            });
        }

        #endregion
        #region private method
        /// <summary>
        /// Shows the mode toggle and subscribes to it. Clicks are ignored unless
        /// GameUIManager.IsButtonPushOk returns true. Each accepted tap flips isFriend, swaps the
        /// labels, and rebuilds both lists from the matching selection dictionary, so earlier
        /// choices in each mode reappear.
        /// </summary>
        private void ctrlChangeInviteButton()
        {
            changeInviteButton.gameObject.SetActive(true);

            changeInviteButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                isFriend = !isFriend;
                if(isFriend)
                {
                    changeInviteText.text = "グループ招待";
                    listText.text = "フレンド一覧";
                    addMenberText.text = "招待フレンド";
                    MakeFriendList();
                    MakeInviteList();
                }
                else
                {
                    changeInviteText.text = "フレンド招待";
                    listText.text = "グループ一覧";
                    addMenberText.text = "招待グループ";
                    MakeGroupList();
                    MakeInviteGroupList();
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Runs the friend list build as a coroutine on this MonoBehaviour, so stopping or
        /// destroying the popup also stops the build.
        /// </summary>
        private void MakeFriendList()
        {
            StartCoroutine(MakeFriendsListCoroutine());
        }

        /// <summary>
        /// Hides both sliders while candidate rows are rebuilt and shows them again at the end. Old
        /// candidate rows are destroyed first so the list never holds rows from a previous build.
        /// </summary>
        IEnumerator MakeFriendsListCoroutine()
        {
            FriendSliderObj.SetActive(false);
            InviteSliderObj.SetActive(false);

            foreach(GameObject obj in FriendObjDic.Values)
            {
                Destroy(obj);
            }
            FriendObjDic.Clear();

            Dictionary<string, FriendData> friends = Singleton<ChatDataBase>.Instance.FriendDic;

            // Each status gets its own pass and each pass finishes before the next starts. This
            // orders the list online, in battle, training, then offline.
            yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.OnLine, friends));
            yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.InBattle, friends));
            yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.Training, friends));
            yield return StartCoroutine(MakeSortFriend(FRIEND_STATUS.OffLine, friends));

            // The empty message depends on the total number of friends in ChatDataBase, not on how
            // many rows were actually created.
            if(friends.Count == 0)
            {
                friendEmptyTextObj.SetActive(true);
            }
            else
            {
                friendEmptyTextObj.SetActive(false);
            }

            var text = friendEmptyTextObj.GetComponent<Text>();
            if(text != null)
            {
                text.text = "フレンドがおりません";
            }

            FriendSliderObj.SetActive(true);
            InviteSliderObj.SetActive(true);
        }

        /// <summary>
        /// Adds a candidate row for each friend with the given status who is not already in
        /// InviteDic and is not a player in the room. Room membership is found by comparing
        /// friend.id with the user id that LobbyString reads from each player's custom properties.
        /// </summary>
        IEnumerator MakeSortFriend(FRIEND_STATUS status, Dictionary<string, FriendData> friendsDic)
        {
            LobbyString lobbyStr = new LobbyString();

            int count = 0;
            foreach(var friend in friendsDic.Values)
            {
                if(friend.status != status)
                {
                    continue;
                }

                if(InviteDic.ContainsKey(friend.id.ToString()))
                {
                    continue;
                }

                bool isInRoom = false;
                foreach(PhotonPlayer p in PhotonNetwork.playerList)
                {
                    if(friend.id == lobbyStr.GetPlayerUserID(p.customProperties))
                    {
                        isInRoom = true;
                        break;
                    }
                }

                if(isInRoom)
                {
                    continue;
                }

                MakeFriendBase(friend);

                // count starts at 0, so the coroutine yields a frame after the 1st, 11th, 21st row
                // and so on. This spreads the instantiation over several frames.
                if(count++ % 10 == 0)
                {
                    yield return 0;
                }
            }
        }

        /// <summary>
        /// Creates a candidate row from the InviteBase prefab under FriendListContent. The false
        /// flag and the FriendBaseInviteButton callback set it up as a selectable candidate rather
        /// than a chosen entry.
        /// </summary>
        private void MakeFriendBase(FriendData data)
        {
            GameObject obj = Instantiate(InviteBase) as GameObject;
            obj.transform.SetParent(FriendListContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            FriendListBase ctrl = obj.GetComponent<FriendListBase>();
            ctrl.InitBattleMenberInvite(false, data, FriendBaseInviteButton);

            // If the id is already recorded, the new row is still shown but is not tracked in the
            // dictionary.
            if(!FriendObjDic.ContainsKey(data.id.ToString()))
            {
                FriendObjDic.Add(data.id.ToString(), obj);
            }
        }

        /// <summary>
        /// Callback from a candidate row. It records the friend in InviteDic, replacing any
        /// existing entry for that id, adds a row to the chosen list, then destroys the tapped row
        /// and removes its id from FriendObjDic.
        /// </summary>
        private void FriendBaseInviteButton(FriendData data, GameObject obj)
        {
            if(!InviteDic.ContainsKey(data.id.ToString()))
            {
                InviteDic.Add(data.id.ToString(), data);
            }
            else
            {
                InviteDic[data.id.ToString()] = data;
            }

            MakeInviteBase(data);
            Destroy(obj);
            obj = null;

            FriendObjDic.Remove(data.id.ToString());
        }

        /// <summary>
        /// Rebuilds the chosen list from InviteDic after destroying its current rows. It is used
        /// when entering friend mode so the chosen list shows friend selections.
        /// </summary>
        private void MakeInviteList()
        {
            foreach(GameObject obj in InviteObjDic.Values)
            {
                Destroy(obj);
            }
            InviteObjDic.Clear();

            foreach(FriendData data in InviteDic.Values)
            {
                MakeInviteBase(data);
            }
        }

        /// <summary>
        /// Creates a chosen-list row from the same InviteBase prefab under InviteListContent, with
        /// the true flag and InviteRemoveButton as the tap callback.
        /// </summary>
        private void MakeInviteBase(FriendData data)
        {
            GameObject obj = Instantiate(InviteBase) as GameObject;
            obj.transform.SetParent(InviteListContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            FriendListBase ctrl = obj.GetComponent<FriendListBase>();
            ctrl.InitBattleMenberInvite(true, data, InviteRemoveButton);

            if(!InviteObjDic.ContainsKey(data.id.ToString()))
            {
                InviteObjDic.Add(data.id.ToString(), obj);
            }
        }

        /// <summary>
        /// Reverse of FriendBaseInviteButton. It drops the friend from InviteDic and puts a
        /// candidate row back. The new row is appended at the end of the candidate list, not in its
        /// status position.
        /// </summary>
        private void InviteRemoveButton(FriendData data, GameObject obj)
        {
            InviteDic.Remove(data.id.ToString());

            MakeFriendBase(data);
            Destroy(obj);
            obj = null;

            InviteObjDic.Remove(data.id.ToString());
        }

        
        /// <summary>
        /// Group-mode counterpart of the friend list build. It is synchronous and uses the same
        /// content object and FriendObjDic for group rows. Groups already in groupInviteDic are
        /// skipped.
        /// </summary>
        private void MakeGroupList()
        {
            foreach(GameObject obj in FriendObjDic.Values)
            {
                Destroy(obj);
            }
            FriendObjDic.Clear();

            Dictionary<string, GroupData> groupDic = Singleton<ChatDataBase>.Instance.GroupDic;

            foreach(var group in groupDic.Values)
            {
                if(groupInviteDic.ContainsKey(group.id.ToString()))
                {
                    continue;
                }
                MakeGroupBase(group);
            }

            if(groupDic != null)
            {
                // The empty message shows only when ChatDataBase has no groups at all, regardless
                // of how many groups are already chosen.
                friendEmptyTextObj.SetActive(groupDic.Values.Count <= 0);
            }
            var text = friendEmptyTextObj.GetComponent<Text>();
            if(text != null)
            {
                text.text = "グループに所属\nしていません。";
            }
        }

        /// <summary>
        /// Creates a candidate group row from the groupInviteBase prefab, with
        /// GroupBaseInviteButton as the tap callback.
        /// </summary>
        private void MakeGroupBase(GroupData data)
        {
            GameObject obj = Instantiate(groupInviteBase) as GameObject;
            obj.transform.SetParent(FriendListContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            GroupListBase ctrl = obj.GetComponent<GroupListBase>();
            ctrl.InitBattleMenberInvite(false, data, GroupBaseInviteButton);

            if(!FriendObjDic.ContainsKey(data.id.ToString()))
            {
                FriendObjDic.Add(data.id.ToString(), obj);
            }
        }

        /// <summary>
        /// Callback from a candidate group row. It records the group in groupInviteDic, adds a
        /// chosen row, and removes the tapped candidate row.
        /// </summary>
        private void GroupBaseInviteButton(GroupData data, GameObject obj)
        {
            if(!groupInviteDic.ContainsKey(data.id.ToString()))
            {
                groupInviteDic.Add(data.id.ToString(), data);
            }
            else
            {
                groupInviteDic[data.id.ToString()] = data;
            }

            MakeGroupInviteBase(data);
            Destroy(obj);
            obj = null;

            FriendObjDic.Remove(data.id.ToString());
        }

        /// <summary>
        /// Rebuilds the chosen list from groupInviteDic, used when entering group mode.
        /// </summary>
        private void MakeInviteGroupList()
        {
            foreach(GameObject obj in InviteObjDic.Values)
            {
                Destroy(obj);
            }
            InviteObjDic.Clear();

            foreach(GroupData data in groupInviteDic.Values)
            {
                MakeGroupInviteBase(data);
            }
        }

        /// <summary>
        /// Creates a chosen group row under InviteListContent, with GroupInviteRemoveButton as the
        /// tap callback.
        /// </summary>
        private void MakeGroupInviteBase(GroupData data)
        {
            GameObject obj = Instantiate(groupInviteBase) as GameObject;
            obj.transform.SetParent(InviteListContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

            GroupListBase ctrl = obj.GetComponent<GroupListBase>();
            ctrl.InitBattleMenberInvite(true, data, GroupInviteRemoveButton);

            if(!InviteObjDic.ContainsKey(data.id.ToString()))
            {
                InviteObjDic.Add(data.id.ToString(), obj);
            }
        }

        /// <summary>
        /// Reverse of GroupBaseInviteButton. It drops the group from the selection and appends a
        /// candidate row for it again.
        /// </summary>
        private void GroupInviteRemoveButton(GroupData data, GameObject obj)
        {
            groupInviteDic.Remove(data.id.ToString());

            MakeGroupBase(data);
            Destroy(obj);
            obj = null;

            InviteObjDic.Remove(data.id.ToString());
        }


        /// <summary>
        /// One subscription serves both modes. The branch reads isFriend when the button is
        /// clicked, not when it is wired.
        /// </summary>
        private void ctrlInviteButton()
        {
            InvateButton.OnClickAsObservable().Subscribe(_ =>
            {
                if(isFriend)
                {
                    Invate();
                }
                else
                {
                    InvateGroup();
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Sends invitations to every friend in InviteDic. With no selection it shows a prompt and
        /// returns, leaving the popup open. Otherwise it builds the level requirement text, quest
        /// and event type numbers, and quest and difficulty ids from room custom properties and
        /// data managers. It then calls SendBattleinviteEvent2, reports the result, clears the
        /// selection and closes the popup.
        /// </summary>
        private void Invate()
        {
            LobbyString lobbyStr = new LobbyString();

            if(InviteDic.Count == 0)
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "招待フレンドを選択してください。", null);
                return;
            }
            List<string> resultUserIds = new List<string>();

            foreach(var r in InviteDic.Values)
            {
                resultUserIds.Add(r.id.ToString());
            }

            // The level text starts at "1". A room rank limit wins if its switch is on, then the
            // multi-quest required level, then a value chosen by event type.
            string questLv = "1";
            if(lobbyStr.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties))
            {
                questLv = lobbyStr.GetRoomLimitRank(PhotonNetwork.room.customProperties).ToString();
            }
            else if(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.MULTIQUEST)
            {
                questLv = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_lv.ToString();
            }
            else
            {
                switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
                {
                    case GameDataManager.EventType.GuildRaid:
                        questLv = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id, Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id); ;
                        break;
                    // Raid builds its text from the rank range. For example, min 0 and max 0 give
                    // "0", min 0 and max 50 give "50", min 20 and max 0 give "20", and min 20 and
                    // max 50 give "20～50".
                    case GameDataManager.EventType.Raid:
                        string reqLvStr = string.Empty;
                        if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0
                            && Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                        {
                            reqLvStr = "0";
                        }
                        else if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0)
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                        }
                        else if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString();
                        }
                        else
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString()
                                + "～" + Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                        }
                        questLv = reqLvStr;
                        break;
                    default:
                        questLv = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_lv.ToString();
                        break;
                }
            }


            // Both ids stay 1 for quest types other than the two cases in the switch below.
            int questID = 1;
            int difID = 1;
            int qt = (int)lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties);
            int et = (int)lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties);
            switch(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    questID = lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                    difID = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    questID = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties);
                    difID = lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                    break;
                default:
                    break;
            }

                // The password flag is true when the room has a non-empty password. The room label
                // joins the Photon room name and the display name from custom properties with "/".
                Singleton<GameChatManager>.Instance.ctrlLogfeed.SendBattleinviteEvent2(
                resultUserIds,
                (!string.IsNullOrEmpty(lobbyStr.GetRoomPassward(PhotonNetwork.room.customProperties))),
                questLv,
                (PhotonNetwork.room.name + "/" + lobbyStr.GetRoomName(PhotonNetwork.room.customProperties)),
                qt.ToString(),
                et.ToString(),
                questID.ToString(),
                difID.ToString());

            // The confirmation depends on whether chat is connected, checked after the send call.
            // The count comes from InviteDic before it is cleared below.
            if(Singleton<GameChatManager>.Instance.IsConnecting())
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", InviteDic.Count.ToString() + "人のユーザーに\n招待を送りました。", null);
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "フレンドチャットが接続されていません。", null);
            }           

            // The selection and chosen rows are cleared before the close animation, so nothing
            // remains selected during the fade.
            InviteDic.Clear();
            foreach(var obj in InviteObjDic.Values)
            {
                Destroy(obj);
            }
            InviteObjDic.Clear();

            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Group-mode counterpart of Invate. It sends group ids from groupInviteDic through
        /// SendGroupBattleinviteEvent, computing the same level text and quest fields the same way.
        /// </summary>
        private void InvateGroup()
        {
            LobbyString lobbyStr = new LobbyString();

            if(groupInviteDic.Count == 0)
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "招待を送るグループを選択してください。", null);
                return;
            }
            List<string> resultUserIds = new List<string>();

            foreach(var r in groupInviteDic.Values)
            {
                resultUserIds.Add(r.id.ToString());
            }

            string questLv = "1";
            if(lobbyStr.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties))
            {
                questLv = lobbyStr.GetRoomLimitRank(PhotonNetwork.room.customProperties).ToString();
            }
            else if(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.MULTIQUEST)
            {
                questLv = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_lv.ToString();
            }
            else
            {
                switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
                {
                    case GameDataManager.EventType.GuildRaid:
                        questLv = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id, Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().id); ;
                        break;
                    case GameDataManager.EventType.Raid:
                        string reqLvStr = string.Empty;
                        if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0
                            && Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                        {
                            reqLvStr = "0";
                        }
                        else if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank == 0)
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                        }
                        else if(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank == 0)
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString();
                        }
                        else
                        {
                            reqLvStr = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_minrank.ToString()
                                + "～" + Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().required_maxrank.ToString();
                        }
                        questLv = reqLvStr;
                        break;
                    default:
                        questLv = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_lv.ToString();
                        break;
                }
            }

            int questID = 1;
            int difID = 1;
            int qt = (int)lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties);
            int et = (int)lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties);
            switch(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    questID = lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                    difID = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties);
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    questID = lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties);
                    difID = lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties);
                    break;
                default:
                    break;
            }

            Singleton<GameChatManager>.Instance.ctrlLogfeed.SendGroupBattleinviteEvent(
                resultUserIds,
                (!string.IsNullOrEmpty(lobbyStr.GetRoomPassward(PhotonNetwork.room.customProperties))),
                questLv,
                (PhotonNetwork.room.name + "/" + lobbyStr.GetRoomName(PhotonNetwork.room.customProperties)),
                qt.ToString(),
                et.ToString(),
                questID.ToString(),
                difID.ToString());

            // As in Invate, the message depends on the chat connection check after sending, and
            // the count is the number of selected groups.
            if(Singleton<GameChatManager>.Instance.IsConnecting())
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", groupInviteDic.Count.ToString() + "つのグループに\n招待を送りました。", null);
            }
            else
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認", "フレンドチャットが接続されていません。", null);
            }

            groupInviteDic.Clear();
            foreach(GameObject obj in InviteObjDic.Values)
            {
                Destroy(obj);
            }
            InviteObjDic.Clear();

            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                Destroy(gameObject);
            });
        }



        /// <summary>
        /// Wires the close button to play the closing animation through DeletePopupAfterAnim and
        /// destroy the popup when it ends.
        /// </summary>
        private void Cancel()
        {
            CloseButton.OnClickAsObservable().Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                    Destroy(gameObject);
                });
            }).AddTo(this);
        }
		#endregion
    }
}
