/*
 * Shows or hides the lobby's heart icons so their count follows the number of players in the
 * current Photon room. The count is capped by the heart_limit of the quest data model that matches
 * the room's quest and event type. Awake fetches the data manager and draws the first state with
 * HeartInit, and later refreshes go through HeartUpdate, HeartUpdateCoroutine or
 * StopUpdateCoroutine. nowUpdate is held true while a refresh runs, and the per-frame subscription
 * returns early while it is set.
 */
using System.Collections;
using BattleLobby;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace BattleLobby {
    public class BattleLobbyHeartController : MonoBehaviour {
        /// <summary>
        /// Slots are indexed from zero up to heart_limit - 1, so heart_limit must not exceed the
        /// array length (four unless the Inspector assigns another array), or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        public BattleLobbyHeartObject[] heartObject = new BattleLobbyHeartObject [4];
        /// <summary>
        /// True while a refresh runs; the per-frame subscription in Awake skips its frame while it
        /// is set.
        /// </summary>
        public bool nowUpdate;

        /// <summary>
        /// Set only when Awake finds the object in a room; every refresh reads heart_limit through
        /// it.
        /// </summary>
        private BattleLobbyDataManager     dataManager;
        /// <summary>
        /// Player count used by the last refresh: the full count in HeartInit, one less in
        /// HeartUpdate and HeartUpdateCoroutine.
        /// </summary>
        private int max;
        private LobbyString lobbyStr = new LobbyString();

        private void Awake() {
            // Outside a room PhotonNetwork.room is null, so the setup and the frame subscription
            // are both skipped.
            if (!PhotonNetwork.inRoom) {
                return;
            }
            dataManager = Singleton<BattleLobbyDataManager>.Instance;

            HeartInit();
            // Tied to this object's lifetime; each frame it returns when the connection, room or
            // data manager is missing, or while nowUpdate is set.
            this.UpdateAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
                if (!PhotonNetwork.connectedAndReady || !PhotonNetwork.inRoom || dataManager == null) {
                    return;
                }
                if (nowUpdate) {
                    return;
                }
            }).AddTo(this);
        }

        /// <summary>
        /// Draws the first state: it hides every slot, then shows min(players, heart_limit - 1)
        /// hearts. With heart_limit 4, three players give i = 0..2, all below 4, so three hearts
        /// show; four players stop at i = 3 because 4 &gt;= 4, so three hearts show as well.
        /// </summary>
        private void HeartInit() {

            lobbyStr = new LobbyString();
            max = PhotonNetwork.playerList.Length;

            // Clearing the whole array first means a quest type with no case below leaves every
            // heart hidden.
            for (int i = 0; i < heartObject.Length; i++) {
				heartObject[i].Heart.SetActive(false);
            }
            switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties)) {
                case GameDataManager.QuestType.MULTIQUEST:

                    for (int i = 0; i < dataManager.GetMultiQuestDataModel().heart_limit; i++) {
                        heartObject[i].Heart.SetActive(false);
                    }

                    for (int i = 0; i < max; i++) {
                        // Uses >=, so this method shows one fewer heart than the > check in
                        // HeartUpdate allows.
                        if (i + 1 >= dataManager.GetMultiQuestDataModel().heart_limit) {
                            break;
                        }
                        heartObject[i].Heart.SetActive(true);
                    }

                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    // Event quests pick their data model by event type: GuildRaid uses the
                    // dimension model, Raid the raid multi model, and any other event type the
                    // event multi model.
                    switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)) {
                        case GameDataManager.EventType.GuildRaid:
                            for (int i = 0; i < dataManager.GetDimensionQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }

                            for (int i = 0; i < max; i++) {
                                if (i + 1 >= dataManager.GetDimensionQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }
                            break;
						case GameDataManager.EventType.Raid:
                            for (int i = 0; i < dataManager.GetRaidMultiQuestDataModel().heart_limit; i++)
                            {
                                heartObject[i].Heart.SetActive(false);
                            }

                            for (int i = 0; i < max; i++)
                            {
                                if (i + 1 >= dataManager.GetRaidMultiQuestDataModel().heart_limit)
                                {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }
                            break;
                        default:
                            for (int i = 0; i < dataManager.GetEventMultiQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }

                            for (int i = 0; i < max; i++) {
                                if (i + 1 >= dataManager.GetEventMultiQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Redraws the hearts with HeartInit's counts while nowUpdate is held true, then clears the
        /// flag.
        /// </summary>
        public void StopUpdateCoroutine() {
            nowUpdate = true;
            HeartInit();
            nowUpdate = false;
        }

        /// <summary>
        /// Same refresh as HeartUpdate, written as an iterator: under StartCoroutine the whole body
        /// runs on the first step, and nowUpdate is cleared before the single yield.
        /// </summary>
        IEnumerator HeartUpdateCoroutine() {
            nowUpdate = true;
            lobbyStr = new LobbyString();
            // One less than the room's player count; with a single player max is 0 and no heart is
            // shown.
            max = PhotonNetwork.playerList.Length - 1;

            switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties)) {

                case GameDataManager.QuestType.MULTIQUEST:

                    for (int i = 0; i < max; i++) {
                        if (i + 1 > dataManager.GetMultiQuestDataModel().heart_limit) {
                            break;
                        }
                        heartObject[i].Heart.SetActive(true);
                    }

                    // Hides the slots from max up to heart_limit - 1, and does nothing when max is
                    // at or above heart_limit. With heart_limit 4 and three players, max is 2, so
                    // slots 0 and 1 show and slots 2 and 3 are hidden.
                    for (int i = max; i < dataManager.GetMultiQuestDataModel().heart_limit; i++) {
                        heartObject[i].Heart.SetActive(false);
                    }


                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)) {
                        case GameDataManager.EventType.GuildRaid:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetDimensionQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetDimensionQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
						case GameDataManager.EventType.Raid:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetRaidMultiQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetRaidMultiQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
                        default:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetEventMultiQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetEventMultiQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
                    }
                    break;
            }
            nowUpdate = false;
            yield return 0;
        }

        /// <summary>
        /// Shows min(players - 1, heart_limit) hearts and hides the rest up to heart_limit. With
        /// heart_limit 3 and five players, max is 4: slots 0 to 2 show, the check stops at i = 3
        /// because 4 &gt; 3, and the hide loop starts at 4, so it runs zero times.
        /// </summary>
        public void HeartUpdate() {

            nowUpdate = true;
            lobbyStr = new LobbyString();
            max = PhotonNetwork.playerList.Length - 1;

            // Quest types other than MULTIQUEST and EVENTMULTIQUEST match no case here, so the
            // hearts stay as they were.
            switch (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties)) {
                case GameDataManager.QuestType.MULTIQUEST:

                    for (int i = 0; i < max; i++) {
                        if (i + 1 > dataManager.GetMultiQuestDataModel().heart_limit) {
                            break;
                        }
                        heartObject[i].Heart.SetActive(true);
                    }

                    // The hide pass starts at max, just past the last slot the show pass can
                    // reach, so the shown and hidden ranges never overlap.
                    for (int i = max; i < dataManager.GetMultiQuestDataModel().heart_limit; i++) {
                        heartObject[i].Heart.SetActive(false);
                    }
                    break;

                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)) {
                        case GameDataManager.EventType.GuildRaid:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetDimensionQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetDimensionQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
						case GameDataManager.EventType.Raid:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetRaidMultiQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetRaidMultiQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
                        default:
                            for (int i = 0; i < max; i++) {
                                if (i + 1 > dataManager.GetEventMultiQuestDataModel().heart_limit) {
                                    break;
                                }
                                heartObject[i].Heart.SetActive(true);
                            }

                            for (int i = max; i < dataManager.GetEventMultiQuestDataModel().heart_limit; i++) {
                                heartObject[i].Heart.SetActive(false);
                            }
                            break;
                    }
                    break;
            }
            
            // Cleared after every branch, so the frame subscription stops skipping once the hearts
            // are drawn.
            nowUpdate = false;
        }
    }
}
