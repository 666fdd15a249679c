/*
 * Runs the buttons of a quest-detail popup and a room-setting popup in a Photon battle lobby.
 * BtnInit arms a one-click button that either opens the quest list and closes this popup, or
 * checks event time windows and writes the chosen quest into the room's custom properties. It also
 * registers a back-button event. SetRoomSetting builds the room-setting popup from the saved
 * roomSetting, limits the rank between a minimum level and 999, validates the passcode when
 * editing ends, and sends name, rank and passcode on confirm. Every handler brackets its work with
 * LobbyButtonManager.isDown and the BackButtonManager enable flag, and sets nowInfometionType
 * before any SetCustomProperties call. CreateBBS hands its arguments straight to BBSInstance.
 */
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using DG.Tweening;
using static GameDataManager;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace BattleLobby
{
    public partial class BattleLobbyQuestDetailController : MonoBehaviour
    {
        /// <summary>
        /// Values the host last confirmed in the room-setting popup; SetRoomSetting fills the popup
        /// from them and writes them back only when the positive button is pressed.
        /// </summary>
        private class RoomSetting
        {
            //ルームの制限ランク
            public int limitRank;
            //制限ランクをオンオフ
            public bool limitRankSwitch;
            //ルームの名前
            public string roomName = string.Empty;
            //ルームのパスワード
            public string passward = string.Empty;
        }

        /// <summary>
        /// Declared but not read anywhere in the code shown here.
        /// </summary>
        enum OrbKind
        {
            /// <summary>
            /// With no explicit values after the first, C# numbers these Large 0, Middle 1 and
            /// Small 2.
            /// </summary>
            Large = 0,
            Middle,
            Small
        }
        //クエストの選別
        public void BtnInit(bool isDecision, int questID = 0, int difficultyID = 0, GameDataManager.QuestType questType = GameDataManager.QuestType.MULTIQUEST, GameDataManager.EventType eventType = GameDataManager.EventType.None, BattleLobbySelectQuestController controller = null)
        {
            // Only the master client sees the change or confirm button; for every other client the
            // button's parent stays as it was.
            if (PhotonNetwork.isMasterClient)
            {
                // Activating the parent shows the button only if the button object itself is
                // already active in the prefab.
                ChangeQuestBtn.transform.parent.gameObject.SetActive(true);
            }
            // In decision mode the same button confirms the shown quest instead of opening the
            // quest list, so its label is swapped.
            if (isDecision)
            {
                // The button needs a direct child named Text that has a Text component. When
                // isDecision is false the label keeps whatever the prefab sets.
                ChangeQuestBtn.transform.FindChild("Text").GetComponent<Text>().text = "決定";
            }
            // First() makes the button act on a single click; any later click does nothing until
            // BtnInit subscribes again.
            ChangeQuestBtn
                .OnClickAsObservable()
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                    {
                        // isDown blocks other lobby buttons while this click runs and is cleared
                        // again at the end of the handler.
                        Singleton<LobbyButtonManager>.Instance.isDown = true;
                        //新クエストへ行く
                        if (!isDecision)
                        {
                            // The quest list is built before the close animation starts, so it is
                            // ready once this detail popup is destroyed.
                            Singleton<BattleLobbyObject>.Instance.questSelectObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestSelect);
                            // Init runs on the new quest list right after it is made, so it is set
                            // up while this popup plays its close animation.
                            Singleton<BattleLobbyObject>.Instance.questSelectObject.GetComponent<BattleLobbySelectQuestController>().Init(2);
                            // Re-enabling input and destroying this popup are all deferred into
                            // this callback, so the popup object stays alive until closeAnim
                            // reports PopupFlag as false.
                            closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                            {
                                // This branch never disables the back button itself; the call
                                // leaves it enabled for the quest list once this popup is gone.
                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                // Destroying gameObject also ends the subscriptions tied to it
                                // through AddTo(gameObject) and TakeUntilDestroy(this).
                                Destroy(gameObject);
                            });
                        }
                        //クエスト決定
                        else
                        {
                            // Only MULTIQUEST and EVENTMULTIQUEST are handled; any other quest
                            // type writes no room properties.
                            switch (questType)
                            {
                                // Plain multi quests get no time check; the properties are written
                                // as soon as the button is pressed.
                                case GameDataManager.QuestType.MULTIQUEST: //マルチ
                                    // The back-button list is cleared both before and after the
                                    // loading window is shown, so nothing that window registers
                                    // stays on the back button.
                                    Singleton<BackButtonManager>.Instance.ButtonListClear();

                                    // ロード表示出す
                                    Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                                    //選別インフォメーション
                                    PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeQuest;

                                    // Multi quests store questID under QUEST_ID and difficultyID
                                    // under DIFFICULTY_ID, with -1 in EVENT_TYPE to mark a room
                                    // with no event.
                                    Hashtable propaties = new Hashtable {
                                        { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), questID },
                                        { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID), difficultyID },
                                        { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE), (int)QuestType.MULTIQUEST },
                                        { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE), -1 }
                                    };
                                    // The change reaches other clients through Photon's
                                    // room-property update, and nowInfometionType, set just above,
                                    // tells the lobby manager what kind of change it is.
                                    PhotonNetwork.room.SetCustomProperties(propaties);
                                    // storageEventType keeps the room's event type on the lobby
                                    // controller; None here goes with the -1 written to EVENT_TYPE
                                    // just above.
                                    PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType = GameDataManager.EventType.None;
                                    break;
                                // Every event case follows one pattern. A failed time check shows
                                // an end notice and destroys this popup without touching room
                                // properties. A passed check shows the loading window and sends
                                // the same four keys.
                                case GameDataManager.QuestType.EVENTMULTIQUEST: //イベントマルチ
                                    // This inner switch has its own breaks; the break after it
                                    // ends the EVENTMULTIQUEST case of the outer switch.
                                    switch (eventType)
                                    {
                                        case GameDataManager.EventType.GuildRaid:
                                            // Raid-style events are checked twice: first the raid
                                            // window for the difficulty, then the event period,
                                            // and each failure opens a different end notice.
                                            if (!EventTimeManager.CheckRaidEventTime(difficultyID, eventType))
                                            {
                                                // Input is locked before the notice is built, so no
                                                // other button or back press can run while
                                                // MakeEventEndPopup sets it up.
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                // The end notice's callback rebuilds the event list
                                                // on the caller's controller; it will fail if
                                                // controller was left at its null default.
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>
                                                    {
                                                        // The notice runs this callback later, on the
                                                        // quest-select controller passed in. It rebuilds the
                                                        // event list there and restores that screen's
                                                        // back-button event, because this popup is already
                                                        // gone by then.
                                                        controller.MakeEventQuestList();
                                                        controller.SetBackButton();
                                                    });
                                                // The input locks are released and this popup is
                                                // destroyed right away, not when the notice closes,
                                                // so the notice runs on its own.
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else if (!EventTimeManager.CheckEventTime(difficultyID, eventType))
                                            {
                                                // This branch is reached only when the raid window
                                                // is still open but the event period has ended. It
                                                // opens MakeRaidEventEndPopup instead of the general
                                                // notice.
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup(() =>
                                                    {
                                                        controller.MakeEventQuestList();
                                                        controller.SetBackButton();
                                                    });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else
                                            {
                                                // On success the steps match the MULTIQUEST path:
                                                // clear back events, show loading, clear again,
                                                // label the change, then send the properties.
                                                Singleton<BackButtonManager>.Instance.ButtonListClear();

                                                // ロード表示出す
                                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                                Singleton<BackButtonManager>.Instance.ButtonListClear();
                                                //選別インフォメーション
                                                PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeQuest;

                                                // GuildRaid keeps QUEST_ID as questID like multi
                                                // quests, and it alone also resets the NPC data
                                                // after the switch.
                                                Hashtable eventPropaties = new Hashtable {
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), questID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID), difficultyID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE), (int)QuestType.EVENTMULTIQUEST },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE), eventType }
                                                };
                                                PhotonNetwork.room.SetCustomProperties(eventPropaties);
                                                // EVENT_TYPE here holds the eventType enum value
                                                // itself, while the MULTIQUEST branch stores the int
                                                // -1.
                                                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType = eventType;
                                                // The reset comes after the property update is
                                                // issued and storageEventType is set.
                                                PhotonSingleton<BattleLobbyManager>.Instance.ResetNPCData();
                                            }
                                            break;
                                        // Raid runs the same two checks and notices as GuildRaid.
                                        // It writes the ids in the crossed layout and does not
                                        // reset NPC data.
                                        case GameDataManager.EventType.Raid:
                                            // eventType equals Raid inside this case, so the raid
                                            // window is checked for Raid.
                                            if (!EventTimeManager.CheckRaidEventTime(difficultyID, eventType))
                                            {
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>
                                                {
                                                    controller.MakeEventQuestList();
                                                    controller.SetBackButton();
                                                });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else if (!EventTimeManager.CheckEventTime(difficultyID, eventType))
                                            {
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                // Raid shares MakeRaidEventEndPopup with GuildRaid
                                                // for an ended event period.
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup(() =>
                                                {
                                                    controller.MakeEventQuestList();
                                                    controller.SetBackButton();
                                                });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else
                                            {
                                                Singleton<BackButtonManager>.Instance.ButtonListClear();

                                                // ロード表示出す
                                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                                Singleton<BackButtonManager>.Instance.ButtonListClear();
                                                //選別インフォメーション
                                                PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeQuest;

                                                // For the Raid, SmallRaid and default event cases
                                                // the two ids are stored crossed: difficultyID under
                                                // QUEST_ID and questID under DIFFICULTY_ID. Readers
                                                // of these keys expect that layout for those events.
                                                Hashtable eventPropaties = new Hashtable {
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), difficultyID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID), questID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE), (int)QuestType.EVENTMULTIQUEST },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE), eventType }
                                                };
                                                // With questID 5 and difficultyID 2, the room gets
                                                // QUEST_ID 2 and DIFFICULTY_ID 5.
                                                PhotonNetwork.room.SetCustomProperties(eventPropaties);
                                                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType = eventType;
                                            } 
                                            break;
                                        // SmallRaid follows the Raid flow except that an ended
                                        // event period opens its own notice,
                                        // MakeSmallRaidEventEndPopup.
                                        case GameDataManager.EventType.SmallRaid:
                                            // The raid-window check passes the SmallRaid constant,
                                            // which matches eventType in this case.
                                            if (!EventTimeManager.CheckRaidEventTime(difficultyID, GameDataManager.EventType.SmallRaid))
                                            {
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>
                                                {
                                                    controller.MakeEventQuestList();
                                                    controller.SetBackButton();
                                                });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else if (!EventTimeManager.CheckEventTime(difficultyID, eventType))
                                            {
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                // The raid window passed but the event period
                                                // failed, so the SmallRaid-specific notice is used
                                                // rather than the raid one.
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeSmallRaidEventEndPopup(() =>
                                                {
                                                    controller.MakeEventQuestList();
                                                    controller.SetBackButton();
                                                });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else
                                            {
                                                Singleton<BackButtonManager>.Instance.ButtonListClear();

                                                // ロード表示出す
                                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                                Singleton<BackButtonManager>.Instance.ButtonListClear();
                                                //選別インフォメーション
                                                PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeQuest;

                                                // Same crossed layout as Raid: difficultyID goes
                                                // under QUEST_ID and questID under DIFFICULTY_ID.
                                                Hashtable smallRaidPropaties = new Hashtable {
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), difficultyID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID), questID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE), (int)QuestType.EVENTMULTIQUEST },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE), eventType }
                                                };
                                                PhotonNetwork.room.SetCustomProperties(smallRaidPropaties);
                                                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType = eventType;
                                            }
                                            break;
                                        // All other event types get only the event-period check,
                                        // with the general end notice.
                                        case GameDataManager.EventType.Normal:
                                        // These labels share the default block, so listing them
                                        // does not change behaviour; any event type not matched
                                        // above lands here too.
                                        case GameDataManager.EventType.CollectionChange:
                                        case GameDataManager.EventType.CollectionAchievement:
                                        case GameDataManager.EventType.Challenge:
                                        default:
                                            // No raid-window check is made here; only the event
                                            // period decides between the notice and the property
                                            // update.
                                            if (!EventTimeManager.CheckEventTime(difficultyID, eventType))
                                            {
                                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                                // The general end notice is used, the same one the
                                                // raid cases show when their raid window fails.
                                                PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup(() =>
                                                {
                                                    controller.MakeEventQuestList();
                                                    controller.SetBackButton();
                                                });
                                                Singleton<BackButtonManager>.Instance.SetEneble(true);
                                                Singleton<LobbyButtonManager>.Instance.isDown = false;
                                                Destroy(gameObject);
                                            }
                                            else
                                            {
                                                Singleton<BackButtonManager>.Instance.ButtonListClear();

                                                // ロード表示出す
                                                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

                                                Singleton<BackButtonManager>.Instance.ButtonListClear();
                                                //選別インフォメーション
                                                PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeQuest;

                                                // Non-raid events also use the crossed layout; only
                                                // the MULTIQUEST and GuildRaid branches keep questID
                                                // under QUEST_ID.
                                                Hashtable eventPropaties = new Hashtable {
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_ID), difficultyID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.DIFFICULTY_ID), questID },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE), (int)QuestType.EVENTMULTIQUEST },
                                                    { lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE), eventType }
                                                };
                                                PhotonNetwork.room.SetCustomProperties(eventPropaties);
                                                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.storageEventType = eventType;
                                            }
                                            break;
                                    }
                                    break;
                            }
                        }
                        // Runs after every branch, including ones where the popup was already
                        // destroyed or a close animation is still running.
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                    })
                .AddTo(gameObject);

            // The back button closes this popup at once with no close animation; when it was
            // opened to pick a new quest, it also hides the header image and the UI back button.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // The back handler locks input first and unlocks it just before Destroy, since it
                // waits for no animation.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                // In decision mode the header image and the UI back button are left as they are.
                if (!isDecision)
                {
                    // GlobalMenuController can be missing in some scenes, so it is null-checked
                    // before use.
                    if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                    {
                        SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                    }
                    // Unlike GlobalMenuController, BackButtonManager is used here without a null
                    // check.
                    Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                // Destroy runs without closeAnim, so no closing animation plays on a back press.
                Destroy(gameObject);
            }, () => { });
        }


        //ルーム編集ポップアップ
        public void SetRoomSetting()
        {
            // The popup starts from the last confirmed roomSetting, not from the current room
            // properties.
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakeRoomSettingPopup();

            // com holds the popup's widgets. Every subscription below is tied to pop with AddTo
            // and to com with TakeUntilDestroy, so all of them end when the popup is destroyed.
            LobbyRoomSettingController com = pop.GetComponent<LobbyRoomSettingController>();

            //ランクの表示を制限値にバインド
            com.limitNum
                .SubscribeToText(com.limitRankText);
            // The text is set directly too, because the binding above may not fire for a value it
            // already holds.
            com.limitRankText.text = roomSetting.limitRank.ToString();
            // limitNum is a reactive value; through the SubscribeToText binding above, every later
            // change also updates limitRankText.
            com.limitNum.Value = roomSetting.limitRank;
            // Name and passcode fields start from the last confirmed values. Edits made in a
            // cancelled popup are not kept.
            com.roomNameInputField.text = roomSetting.roomName;
            com.passwardInputField.text = roomSetting.passward;

            // The lowest rank is the multi quest's required level; for any other quest type it is
            // 1.
            int minLv = 0;
            // The quest type is read from the room's current custom properties, so it follows the
            // last quest change that reached this client.
            if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == QuestType.MULTIQUEST)
            {
                // For a multi quest the lower bound is that quest's required_lv from
                // BattleLobbyDataManager.
                minLv = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_lv;
            }
            else
            {
                minLv = 1;
            }


            // This checks only equality, so a saved rank below minLv keeps the down button
            // enabled, and the Where below then blocks any decrement.
            if (com.limitNum.Value == minLv )
            {
                // With minLv 10 and a saved rank of 10, the down button starts disabled.
                com.limitRankDownBtn.interactable = false;
            }


            //ルーム制限値を長押しで増やす
            com.longDownTriggerRankUp
                .OnLongPointerDownAsObservable()
                .TakeUntilDestroy(com).Select(x => com.limitNum.Value).Where(x => x < 999)
                .Subscribe(_ =>
                {
                    // Each long-press event adds one. The Where above lets it through only below
                    // 999, so the value stops at 999: from 998 one step gives 999 and disables the
                    // up button.
                    com.limitNum.Value += 1;
                    if (com.limitNum.Value >= 999)
                    {
                        com.limitRankUpBtn.interactable = false;
                    }
                    // Leaving the minimum re-enables the down button. With minLv 10, a step from
                    // 10 to 11 turns it back on.
                    if (com.limitNum.Value > minLv)
                    {
                        com.limitRankDownBtn.interactable = true; 
                    }
                })
                .AddTo(pop);
            //ルーム制限値を長押しで減らす
            com.longDownTriggerRankDown
                .OnLongPointerDownAsObservable()
                .TakeUntilDestroy(com).Select(x => com.limitNum.Value).Where(x => x > minLv)
                .Subscribe(_ =>
                {
                    // The Where above passes only values over minLv, so a step from minLv plus one
                    // lands exactly on minLv. With minLv 10, 11 becomes 10 and the down button is
                    // disabled.
                    com.limitNum.Value -= 1;
                    // Any step down from 999 brings the value below the cap, so the up button is
                    // enabled again.
                    if (com.limitNum.Value < 999)
                    {
                        com.limitRankUpBtn.interactable = true;
                    }
                    if (com.limitNum.Value <= minLv)
                    {
                        com.limitRankDownBtn.interactable = false;
                    }
                })
                .AddTo(pop);
            //パスワード入力したらエンドエディットにバインド
            com.passwardInputField
                .OnEndEditAsObservable()
                .TakeUntilDestroy(com)
                .Subscribe(pass =>
                {
                    // A code is accepted as typed when it has at least 4 characters, all digits;
                    // otherwise it is first converted to half-width and checked again.
                    int num;
                    // Each character is tested on its own by parsing it as a one-character string.
                    // An empty entry leaves isAllDigits true but still fails the length test
                    // below.
                    bool isAllDigits = true;
                    for (int i = 0; i < pass.Length; i++)
                    {
                        if (!int.TryParse(pass[i].ToString(), out num))
                        {
                            isAllDigits = false;
                            break;
                        }
                    }
                    // Only a lower limit is checked, so codes longer than four digits pass.
                    if (pass.Length < 4 || !isAllDigits)
                    {
                        //半角に変換
                        string convert = ZalviNixExtensions.ConvertToHankaku(pass);
                        // The flag is reset so the converted string is judged from scratch, not by
                        // the result for the raw input.
                        isAllDigits = true;
                        for (int i = 0; i < convert.Length; i++)
                        {
                            if (!int.TryParse(convert[i].ToString(), out num))
                            {
                                isAllDigits = false;
                                break;
                            }
                        }
                        //エラーメッセージ
                        if (convert.Length < 4 || !isAllDigits)
                        {
                            // On failure an error popup is shown and the field is cleared, so an
                            // invalid code never reaches roomSetting.
                            GameObject errorPop  = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
                            // The error popup is parented to the GameUIManager canvas, not to the
                            // room-setting popup, so it appears over it as a separate object.
                            PopupObjects ePopCom = errorPop.GetComponent<PopupObjects>();
                            ePopCom.titleText.text = "確認";
                            ePopCom.detailText.text = "４桁の数字を入力してください。";
                            // First() makes the OK button act once; the popup is destroyed after
                            // its close animation, so it is never pressed a second time.
                            ePopCom.positiveBtn
                                .OnClickAsObservable()
                                .First()
                                .TakeUntilDestroy(this)
                                .Subscribe(_ =>
                                {
                                    // While isDown is true, the room-setting popup's positive and
                                    // negative buttons ignore clicks, because they filter on
                                    // isDown.
                                    Singleton<LobbyButtonManager>.Instance.isDown = true;
                                    
                                    // Takes the error popup's back event off before closing, so
                                    // the back button goes back to the room-setting popup.
                                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                    // The back button stays disabled until the error popup has
                                    // finished closing.
                                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                                    ePopCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                    {
                                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                                        Destroy(errorPop);
                                    });
                                })
                                .AddTo(errorPop);
                            // The error popup's back event is registered on top of the
                            // room-setting popup's. Its third argument is SE_NAME.OK_SMALL rather
                            // than an empty action.
                            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                            {
                                // This back handler closes the error popup the same way as the OK
                                // button but does not call DeleteLastEvent itself.
                                Singleton<LobbyButtonManager>.Instance.isDown = true;
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                ePopCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                                    Destroy(errorPop);
                                });
                            }, SE_NAME.OK_SMALL);
                            // Clearing the field means the positive button sends an empty passcode
                            // unless a valid one is typed again.
                            com.passwardInputField.text = string.Empty;
                        }
                        else
                        {
                            // The converted text is written back, so the field shows the form that
                            // passed the check.
                            com.passwardInputField.text = convert.ToString();
                        }
                    }
                    else
                    {
                        // A code that already passed unconverted is written back unchanged.
                        com.passwardInputField.text = pass.ToString();
                    }
                })
                .AddTo(pop);
            //ポップアップが決定を押したらロビー画面に表示する
            com.positiveBtn
                .OnClickAsObservable()
                .First()
                .Select(x => Singleton<LobbyButtonManager>.Instance.isDown)
                .Where(x => !x)
                .TakeUntilDestroy(com)
                .Subscribe(_ =>
                {
                    // First() sits before the isDown filter. A click made while isDown is true
                    // therefore uses up the single click, and the button does nothing after that.
                    Singleton<LobbyButtonManager>.Instance.isDown = true;
                    
                    // Removes the most recently registered back event; with this popup on top,
                    // that is the one SetRoomSetting registered last.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // nowInfometionType is set before the properties are sent so the change is
                    // labeled as a room-setting change.
                    PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeRoomSetting;
                    // roomSetting changes only here, so closing by the negative or back button
                    // leaves the previous values for the next time the popup opens.
                    roomSetting.roomName = com.roomNameInputField.text;
                    roomSetting.limitRank = com.limitNum.Value;
                    roomSetting.passward = com.passwardInputField.text;

                    // The name, rank and passcode are sent together in one property update.
                    Hashtable roomSettingPropaties = new Hashtable {{lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME),   roomSetting.roomName  },
                                                                {lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK),  roomSetting.limitRank},
                                                                {lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD),    roomSetting.passward }};
                    // All three keys go out in one SetCustomProperties call, labelled by the
                    // ChangeRoomSetting type set above.
                    PhotonNetwork.room.SetCustomProperties(roomSettingPropaties);

                    // The popup and its subscriptions are destroyed only after closeAnim reports
                    // PopupFlag as false; input stays locked until then.
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        Destroy(pop);
                    });
                })
                .AddTo(pop);
            // The negative button discards all edits; it has the same First-then-filter order as
            // the positive button.
            com.negativeBtn
                .OnClickAsObservable()
                .First()
                .Select(x => Singleton<LobbyButtonManager>.Instance.isDown)
                .Where(x => !x)
                .TakeUntilDestroy(com)
                .Subscribe(_ =>
                    {
                        Singleton<LobbyButtonManager>.Instance.isDown = true;
                        Singleton<BackButtonManager>.Instance.SetEneble(false);

                        // Here the back button is disabled before its last event is removed, the
                        // reverse of the positive button's order.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            Destroy(pop);
                        });
                    }
                ).AddTo(pop);
            // The back button closes without saving, the same as the negative button, except that
            // it does not remove its own back event.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                // Input is locked at once, and released only when the close animation ends and pop
                // is destroyed.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            }, () => { });
        }

        /// <summary>
        /// The four values are passed through unchanged, with no master-client or quest-type check
        /// at this level.
        /// </summary>
        public void CreateBBS(int quest_id, QuestType quest_type, int difficultyID, GameDataManager.EventType event_type)
        {
            Singleton<BBSInstance>.Instance.CreateBBSMain(quest_id, quest_type, difficultyID, event_type);
        }
    }
}
