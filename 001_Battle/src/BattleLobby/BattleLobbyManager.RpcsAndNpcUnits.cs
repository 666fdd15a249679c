/*
 * Handles the lobby's Photon RPC traffic and the networked units standing in the lobby room. When
 * this client is made room master, it broadcasts a telop and opens a popup. It also broadcasts
 * ready state, quest changes, plain telops and a targeted kick. It spawns the player's own avatar
 * and the NPC party units kept in BattleLobbyDataManager.NPCDic. NPCDic is keyed by party slot,
 * which is the PartyType value minus one. NPC units stand at unitPosition entries after the real
 * players, are reshuffled when the player count changes and walk to their new spots through
 * MoveUnitPosition. Guild raid rooms get no NPCs: those paths call ResetNPCData instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace BattleLobby
{
    public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
    {
        #region Appointment Leader

        // ルームマスター任命
        IEnumerator SendAppointmentLeaderRPCCroutine()
        {
            // 任命テロップ送信
            SendAppointmentLeaderTelop();
            // The telop goes out first. The coroutine then waits until neither
            // GameManager.isRunningCharge nor GameDataManager.isConnect is set, so the popup never
            // opens while either flag is true.
            while (GMSingleton<GameManager>.Instance.isRunningCharge || Singleton<GameDataManager>.Instance.isConnect)
            {
                // In a Unity coroutine, yield return 0 resumes on the next frame, so this loop
                // polls both flags once per frame.
                yield return 0;
            }

            // Both input handlers get OnPointerUp(null) so that any press in progress ends before
            // the modal popup covers the screen.
            mobileInput.OnPointerUp(null);
            editorInput.OnPointerUp(null);

            // ユーザー情報を表示していたらカメラを隠す
            if (Singleton<GameUIManager>.Instance.Canvas && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
                Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = false;

            // MakePopupObject parents the popup under the canvas and resets its scale, position
            // and sizeDelta, so the prefab's own transform values do not carry over.
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(
                                Singleton<BattleLobbyObject>.Instance.PopupMid01,
                                Singleton<GameUIManager>.Instance.Canvas.transform);
            // The popup's PopupObjects component supplies the title, detail text, OK button and
            // close animator used below.
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            com.detailText.text = "ルームマスターに任命されました。";

            //OKボタンが押されたらポップを削除
            com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
            {
                // This OK handler runs at most once because of First(). Its subscription ends when
                // this manager is destroyed (TakeUntilDestroy) or when the popup is destroyed
                // (AddTo).
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                // The back-button event registered at the end of the coroutine is removed here, so
                // the back button cannot start a second close. The back button and lobby buttons
                // then stay locked until the close animation has finished.
                Singleton<BackButtonManager>.Instance.DeleteEvent(SendAppointmentLeaderRPCAction);
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                // WaitBooleanEndEvent calls back once "PopupFlag" is false on the close animator.
                // Only then are the locks released, the popup destroyed and the profile camera
                // re-enabled, so nothing can be pressed mid-animation.
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                    // ユーザー情報を表示していたらカメラを戻す
                    if (Singleton<GameUIManager>.Instance.Canvas && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
                        Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                });
            }).AddTo(pop);
            // NowPopup is stored so that SendAppointmentLeaderRPCAction, reached through the back
            // button, can find and close this same popup.
            Singleton<BattleLobbyObject>.Instance.NowPopup = pop;

            // The back button is wired to SendAppointmentLeaderRPCAction with the OK_SMALL sound,
            // so pressing back closes the popup the same way OK does.
            Singleton<BackButtonManager>.Instance.SetEvent(this, SendAppointmentLeaderRPCAction, SE_NAME.OK_SMALL);
        }

        /// <summary>
        /// Back-button counterpart of the OK handler. It takes the same locks, waits for the same
        /// close animation and then releases them. If no popup is stored, the locks are released at
        /// once, so the lobby is never left locked.
        /// </summary>
        void SendAppointmentLeaderRPCAction()
        {
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            // The popup is reached through NowPopup rather than a captured local, because this
            // method is invoked by the back-button manager and not by the coroutine.
            if (Singleton<BattleLobbyObject>.Instance.NowPopup != null)
            {
                // The callback waits for "PopupFlag" to go false on the stored popup's close
                // animator, as the OK path does.
                Singleton<BattleLobbyObject>.Instance.NowPopup.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    // NowPopup is checked again inside the callback because the popup may already
                    // be gone by the time the animation ends.
                    if (Singleton<BattleLobbyObject>.Instance.NowPopup != null)
                        Destroy(Singleton<BattleLobbyObject>.Instance.NowPopup);

                    // ユーザー情報を表示していたらカメラを戻す
                    if (Singleton<GameUIManager>.Instance.Canvas && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
                        Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                });
            }
            else
            {
                // With no popup stored, there is nothing to animate, so the locks taken above are
                // released immediately.
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }

        /// <summary>
        /// This is called by the newly appointed client at the start of
        /// SendAppointmentLeaderRPCCroutine.
        /// </summary>
        public void SendAppointmentLeaderTelop()
        {
            // AllViaServer routes the call through the Photon server to every client in the room,
            // the caller included, so the receiver has to filter out itself.
            this.photonView.RPC("SendAppointmentLeaderTelopRPC", PhotonTargets.AllViaServer);
        }

        /// <summary>
        /// The appointed client is also the RPC sender and sees its own popup, so only the other
        /// clients show this telop.
        /// </summary>
        [PunRPC]
        public void SendAppointmentLeaderTelopRPC(PhotonMessageInfo mi)
        {
            // 送信者であればだめ
            if(mi.sender.ID == PhotonNetwork.player.ID)
                return;

            // The telop is built from the sender's player name, so other members learn who became
            // room master.
            string telop = mi.sender.name + "がルームマスターに任命されました。";
            battleLobbyController.MakeTelopBase(telop, false);
        }

        #endregion Appointment Leader

        #region Send Ready Status
        // 準備完了情報
        public void SendReady(bool isReady)
        {
            // The ready flag goes to every client through the server, the sender included, so each
            // of them plays the matching sound.
            this.photonView.RPC("SendReadyRPC", PhotonTargets.AllViaServer, isReady);
        }

        /// <summary>
        /// This only restarts the coroutine; the sound itself is played one frame later by
        /// SendReadyCoroutine.
        /// </summary>
        [PunRPC]
        void SendReadyRPC(bool isReady)
        {
            // StopCoroutine by name stops only coroutines started by name, as on the next line.
            // Because playback waits one frame, several ready toggles arriving in the same frame
            // produce only the last sound.
            this.StopCoroutine("SendReadyCoroutine");
            this.StartCoroutine("SendReadyCoroutine", isReady);
        }

        /// <summary>
        /// Plays the prepare sound when isReady is true and the prepare-cancel sound when it is
        /// false.
        /// </summary>
        IEnumerator SendReadyCoroutine(bool isReady)
        {
            // This one-frame delay is what lets the stop-and-restart above drop superseded calls.
            yield return 0;

            // SE再生
            if (isReady)
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiMemberPrepare);
            else
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiMemberPrepareCancel);
        }

        #endregion Send Ready Status

        #region Change Quest
        /// <summary>
        /// Any client can call this. Every client, the caller included, then runs the quest-change
        /// handling below.
        /// </summary>
        public void SendChangeQuest()
        {
            this.photonView.RPC("SendChangeQuestRPC", PhotonTargets.AllViaServer);
        }

        /// <summary>
        /// A client that is no longer in a room ignores the notice.
        /// </summary>
        [PunRPC]
        void SendChangeQuestRPC()
        {
            if (!InRoom)
                return;
            // As with ready state, restarting by name means repeated notices in one frame are
            // handled once.
            this.StopCoroutine("SendChangeQuestRPCCoroutine");
            this.StartCoroutine("SendChangeQuestRPCCoroutine");
        }

        /// <summary>
        /// Every client plays the quest-change sound and telop. It then stops heart receiving,
        /// applies the item cancel telop and lock flag, resets ready state, closes any
        /// quest-selection screens and checks quest release conditions.
        /// </summary>
        IEnumerator SendChangeQuestRPCCoroutine()
        {
            // The handling is deferred one frame after the RPC arrives.
            yield return 0;

            // SE再生
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiQuestChange);

            string telop = "クエストの情報が変更されました。";
            battleLobbyController.MakeTelopBase(telop, false);

            // Non-master clients open a quest-change popup. The master instead posts the same
            // notice to chat and resets the header to the in-room header.
            if (!PhotonNetwork.isMasterClient)
            {
                this.StopCoroutine("MakeChangeQuestPopupCoroutine");
                this.StartCoroutine("MakeChangeQuestPopupCoroutine");
            }
            else
            {
                // Only the master posts this chat line, so the room gets the notice once rather
                // than once per client.
                SendChat("クエストの情報が変更されました。", true, this.photonView.viewID);
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
            }

            // クエストが変わったらアイテムが解除された時のためにハート受信を止める
            if (battleLobbyController != null && battleLobbyController.heartController != null)
            {
                // ハート受信を止める
                battleLobbyController.heartController.StopUpdateCoroutine();
            }
            // アイテムの使用制限がかかっているかチェックする
            if (!Singleton<BattleLobbyDataManager>.Instance.CheckUseBonusItem())
            {
                // When the new quest restricts the bonus items, a telop shows the cancel message
                // from BattleLobbyDataManager, passing true as the second argument.
                battleLobbyController.MakeTelopBase(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemCancelString(), true);
            }
            
            // アイテムのロック状態を設定
            Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemLockFlag());
            
            // プレイヤーの準備状態を変更
            battleLobbyController.ResetPlayerReady(false);

            // Pop削除
            if (Singleton<BattleLobbyObject>.Instance.questSelectObject != null)
                Destroy(Singleton<BattleLobbyObject>.Instance.questSelectObject);

            // If a quest detail screen is open, the header base image and the UI back button are
            // turned off and the header is set back to the in-room name before the screen is
            // destroyed.
            if (Singleton<BattleLobbyObject>.Instance.questDetailObject != null)
            {
                if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);

                // The UI back button is switched off here, in the same step that closes the detail
                // screen.
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                
                // ヘッダの場所を変更
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
                // The detail object is destroyed only after the header and back-button state have
                // been reset.
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailObject);
            }

            // Any open quest detail confirmation object is destroyed as well, so no
            // quest-selection screens outlive the change.
            if (Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject != null)
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject);

            // ロードを削除
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

            // クエストギミック条件を満たしているか確認する
            if (!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuest())
            {
                // Each client checks its own release conditions, so every client that fails posts
                // one chat line naming its own player and listing the conditions it lacks.
                SendChat(
                    "クエストの条件を満たしていないユーザーがいます。\n" +
                    "(" + PhotonNetwork.player.name.ToString() + ")\n" +
                    Singleton<BattleLobbyDataManager>.Instance.GetQuestReleaseConditions(), true, this.photonView.viewID);
            }
        }
        #endregion Change Quest

        #region Send Telop
        /// <summary>
        /// テロップを送信する
        /// SendChatの画面に表示されないテロップの場合はこちらを使用する
        /// </summary>
        public void SendTelop(string telop)
        {
            // This goes out through the server to every client, the caller included. The text is
            // shown only as a telop and not in chat.
            this.photonView.RPC("SendTelopRPC", PhotonTargets.AllViaServer, telop);
        }

        /// <summary>
        /// テロップを受信する
        /// SendChatの画面に表示されないテロップの場合はこちらを使用する
        /// </summary>
        [PunRPC]
        void SendTelopRPC(string telop)
        {
            // ルームにいない時はテロップをださない
            if (battleLobbyController == null || !InRoom)
            {
                // A client without a lobby controller, or one not in a room, drops the telop.
                return;
            }

            // false is the same second argument used for the other ordinary notices in this file.
            battleLobbyController.MakeTelopBase(telop, false);
        }
        #endregion Send Telop

        #region User Kick
        /// <summary>
        /// The RPC is addressed to a single PhotonPlayer, so only the kicked client runs
        /// UserKickRPC and leaves.
        /// </summary>
        public void UserKick(PhotonPlayer player)
        {
            // The kicked player is passed as the RPC target, not as a parameter.
            this.photonView.RPC("UserKickRPC", player);
        }

        [PunRPC]
        void UserKickRPC()
        {
            // A client that has already left ignores a late kick.
            if (!InRoom)
                return;
            // 自身をIdleにしておく
            this.MyUnit.GetComponent<Actor>().Idle(false);

            // IsLeave is set before leaving so that other code can tell this departure apart.
            IsLeave = true;
            // The kick flag is written into the player's custom properties, which Photon shares
            // with the room, before the avatar is removed and the room left.
            ExitGames.Client.Photon.Hashtable setterProperties = PhotonNetwork.player.customProperties;
            setterProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.KICK)] = "1";
            PhotonNetwork.player.SetCustomProperties(setterProperties);
            // The avatar's UI is removed and the networked avatar destroyed while still in the
            // room, so the destroy can reach the other clients before LeaveRoom.
            this.MyUnit.GetComponent<Actor>().DeleteUI();
            PhotonNetwork.Destroy(MyUnit);
            PhotonNetwork.LeaveRoom();
        }
        #endregion User Kick

        #region NPCUnit
        // 自分自身の分身を作成
        public IEnumerator SpawnMyUnit(int unitID, int skinID)
        {
            // An existing avatar is torn down first, so a respawn never leaves two networked
            // avatars for this player.
            if (MyUnit != null)
            {
                MyUnit.GetComponent<Actor>().DeleteUI();
                PhotonNetwork.Destroy(MyUnit);
            }

            // The spawn point is the unitPosition entry chosen by GetMyFirstPosition for this
            // player's Photon ID.
            MyUnit = PhotonNetwork.Instantiate("LobbyPhotonFriendUnit", unitPosition[Singleton<BattleLobbyDataManager>.Instance.GetMyFirstPosition(PhotonNetwork.player.ID)], Quaternion.identity, 0);

            Actor myActor = MyUnit.GetComponent<Actor>();
            // Only the player's own avatar sets IsOperation; the NPC spawn paths in this file
            // never set it.
            myActor.IsOperation = true;
            myActor.BuildUnit(unitID, 0, 0, skinID);
            // The coroutine waits frame by frame until BuildUnit reports IsInit. The avatar is
            // handed to the input handlers only after that.
            while (!myActor.IsInit)
            {
                yield return 0;
            }

            SetActor(myActor);
        }

        /// <summary>
        /// Both the editor and the mobile input handler receive the same actor, so either input
        /// source drives it.
        /// </summary>
        public void SetActor(Actor myActor)
        {
            // 操作システムにセット
            editorInput.SetActor(myActor);
            mobileInput.SetActor(myActor);
        }

        /// <summary>
        /// Fills the slots left after the real players with the local player's NPC parties. For
        /// example, with maxPlayers 4 and playerCount 2, unitNum is 2. Slot 0 gets party type 1 at
        /// position 2, and slot 1 gets party type 2 at position 3.
        /// </summary>
        public void SpawnNPCUnit(int playerCount)
        {
            // In guild raid rooms no NPC is spawned; the NPC data is reset instead.
            if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
            {
                ResetNPCData();
                return;
            }

            // 自分以外の部隊の情報を検索して目印として表示する
            int unitNum = PhotonNetwork.room.maxPlayers - playerCount;

            // モデルが消えているNPCを削除する
            foreach (KeyValuePair<int, NPCUnit> modelList in Singleton<BattleLobbyDataManager>.Instance.NPCDic.ToList())
            {
                // The loop runs over a ToList copy so entries can be removed while iterating. A
                // destroyed Unity object compares equal to null, so entries whose model was
                // destroyed elsewhere are dropped here.
                if (modelList.Value.unitModel == null)
                {
                    Singleton<BattleLobbyDataManager>.Instance.NPCDic.Remove(modelList.Key);
                }
            }

            // i is the zero-based slot and the NPCDic key, and i + 1 is cast to the slot's
            // PartyType.
            for (int i = 0; i < unitNum; i++)
            {
                // A slot is skipped when its party has no unique ID (0) or when it already has an
                // NPC, so repeated calls do not spawn duplicates.
                if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID((PartyType)(i + 1)) == 0 || Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey(i))
                    continue;

                NPCUnit unit = new NPCUnit();
                unit.uniqueId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID((PartyType)(i + 1));
                unit.unitId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID((PartyType)(i + 1));
                unit.skinID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID((PartyType)(i + 1));
                // The model stands at position playerCount + i, directly after the real players.
                unit.unitModel = SpawnOneNPCUnit((int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID((PartyType)(i + 1)), playerCount + i);
                unit.photonView = unit.unitModel.GetComponent<Actor>().photonView;
                unit.nowPosition = playerCount + i;
                unit.type = (PartyType)(i + 1);
                // The entry is added before BuildUnit, which receives the party index i + 1 and
                // the unit's position.
                Singleton<BattleLobbyDataManager>.Instance.NPCDic.Add(i, unit);
                (Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].unitModel.GetComponent<Actor>()).BuildUnit((int)Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].unitId, i + 1, Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].nowPosition, Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].skinID);
            }
        }

        /// <summary>
        /// Updates only the data of an existing slot. A missing key is ignored, and no model is
        /// spawned or rebuilt.
        /// </summary>
        public void UpdateNPCDic(int i, int unitId, long uniqueId, int skinID)
        {
            if (!Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey(i))
                return;

            Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].uniqueId = uniqueId;
            Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].unitId = unitId;
            Singleton<BattleLobbyDataManager>.Instance.NPCDic[i].skinID = skinID;
        }

        /// <summary>
        /// Network-instantiates the same prefab used for the player's own avatar at
        /// unitPosition[i]. The caller must call BuildUnit on it afterwards.
        /// </summary>
        public GameObject SpawnOneNPCUnit(int unitID, int i)
        {
            GameObject unit = PhotonNetwork.Instantiate("LobbyPhotonFriendUnit", unitPosition[i], Quaternion.identity, 0);
            return unit;
        }

        // ユーザの部隊情報を取得する
        public void AddNPCUnit(int playerCount, PartyType type)
        {
            // Guild raid rooms reset their NPC data instead of adding a unit.
            if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
            {
                ResetNPCData();
                return;
            }

            // Adds one NPC for the given party type, placed in the next free position after the
            // existing NPCs.
            NPCUnit unit = new NPCUnit();
            unit.uniqueId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(type);
            unit.unitId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(type);
            unit.skinID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID(type);
            // The position is playerCount plus the current NPCDic count. For example, with 2
            // players and 1 NPC it is 3.
            unit.unitModel = SpawnOneNPCUnit((int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID(type), playerCount + Singleton<BattleLobbyDataManager>.Instance.NPCDic.Count);
            unit.photonView = unit.unitModel.GetComponent<Actor>().photonView;
            unit.nowPosition = playerCount + Singleton<BattleLobbyDataManager>.Instance.NPCDic.Count;
            unit.type = type;
            // The key is the PartyType value minus one. Dictionary.Add throws if that key is
            // already present, so callers must pass a type whose slot is empty.
            Singleton<BattleLobbyDataManager>.Instance.NPCDic.Add((int)type - 1, unit);
            (Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)type - 1].unitModel.GetComponent<Actor>()).BuildUnit((int)Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)type - 1].unitId, (int)type, Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)type - 1].nowPosition, Singleton<BattleLobbyDataManager>.Instance.NPCDic[(int)type - 1].skinID);
        }

        // 移動
        public IEnumerator MoveUnitPosition(int num, GameObject unitModel)
        {
            // Walks a unit along x until it reaches or passes unitPosition[num]. It stops early
            // whenever the model has been destroyed.
            if (unitModel == null)
            {
                yield break;
            }
            // notMoveUnit is set while a walk is under way and cleared when the walk completes.
            notMoveUnit = true;
            if (unitModel == null)
            {
                yield break;
            }
            // The actor builds its model asynchronously, so the walk waits until ModelTransform
            // exists and rechecks the model every frame.
            while (unitModel.GetComponent<Actor>().ModelTransform == null)
            {
                yield return 0;
                if (unitModel == null)
                {
                    yield break;
                }
            }
            // The direction comes from comparing x positions. For example, a unit at x=1 with
            // target x=3 gets Right and runs until its x is at least 3.
            if (GetCommand(num, unitModel) == Command.Right)
            {
                unitModel.GetComponent<Actor>().FaceRight();
                unitModel.GetComponent<Actor>().Run(GetCommand(num, unitModel));
                if (unitModel == null)
                {
                    yield break;
                }
                // The check is repeated every frame. The unit is not snapped to the target, so it
                // may stop slightly past it.
                while (unitPosition[num].x > unitModel.transform.position.x)
                {
                    yield return 0;
                    if (unitModel == null)
                    {
                        yield break;
                    }
                }
                //とっぱするとき
                unitModel.GetComponent<Actor>().Idle(false);
                // After a rightward walk the unit idles facing right.
                unitModel.GetComponent<Actor>().FaceRight();
            }
            else
            {
                //左にいくとき
                unitModel.GetComponent<Actor>().FaceLeft();
                // Left, and also None when the x positions are equal, take this branch. For None
                // the loop below is false from the start, so the unit goes idle at once.
                unitModel.GetComponent<Actor>().Run(GetCommand(num, unitModel));
                if (unitModel == null)
                {
                    yield break;
                }
                // Mirrors the right-hand loop and ends once x is at or left of the target.
                while (unitPosition[num].x < unitModel.transform.position.x)
                {
                    yield return 0;
                    if (unitModel == null)
                    {
                        yield break;
                    }
                }
                //とっぱするところ
                if (unitModel == null)
                {
                    yield break;
                }
                unitModel.GetComponent<Actor>().Idle(false);
                // Both branches leave the unit facing right, even after a walk to the left.
                unitModel.GetComponent<Actor>().FaceRight();
            }
            notMoveUnit = false;
        }

        //左を向くのか右を向くのかを確認します。
        //None=止まる.Left=左.Right=右のコマンドがきます。
        Command GetCommand(int num, GameObject unitModel)
        {
            // Only the x coordinate is compared. y and z play no part in choosing the direction.
            if (unitModel.transform.position.x < unitPosition[num].x)
            {
                return Command.Right;
            }
            else if (unitPosition[num].x < unitModel.transform.position.x)
            {
                return Command.Left;
            }
            else {
                return Command.None;
            }
        }

        /// <summary>
        /// Makes room when the player count grows. For example, with maxPlayers 4, playerCount 3
        /// and two NPCs, the first NPC (num 1, 4 ≤ 4) shifts one slot and becomes party type 1,
        /// while the second (num 2, 5 &gt; 4) is destroyed.
        /// </summary>
        public void RemoveNPCUnit(int playerCount)
        {
            int num = 1;
            int type = 1;
            List<int> removeList = new List<int>();
            foreach (KeyValuePair<int, NPCUnit> unit in Singleton<BattleLobbyDataManager>.Instance.NPCDic)
            {
                // num counts NPCs in iteration order. Once playerCount + num exceeds maxPlayers,
                // that NPC no longer has a position.
                if (playerCount + num > PhotonNetwork.room.maxPlayers)
                {
                    unit.Value.unitModel.GetComponent<Actor>().DeleteUI();
                    PhotonNetwork.Destroy(unit.Value.unitModel);
                    removeList.Add(unit.Key);
                }
                else
                {
                    // A surviving NPC moves one position further because a player took the slot in
                    // front of it. Its type is renumbered in iteration order.
                    unit.Value.nowPosition++;
                    unit.Value.type = (PartyType)type;
                    StartCoroutine(MoveUnitPosition(unit.Value.nowPosition, unit.Value.unitModel));
                    unit.Value.unitModel.GetComponent<Actor>().UpdateUI(unit.Value.nowPosition);
                    type++;
                }
                num++;
            }

            // Keys are removed after the loop, because changing a Dictionary during foreach
            // throws.
            for (int i = 0; i < removeList.Count; i++)
            {
                Singleton<BattleLobbyDataManager>.Instance.NPCDic.Remove(removeList[i]);
            }
            removeList.Clear();
        }

        /// <summary>
        /// Destroys every NPC model except entries whose uniqueId is 0, then empties the whole
        /// dictionary, including those entries.
        /// </summary>
        public void RemoveAllNPCUnit()
        {
            foreach (KeyValuePair<int, NPCUnit> unit in Singleton<BattleLobbyDataManager>.Instance.NPCDic)
            {
                if (unit.Value.uniqueId == 0)
                    continue;

                unit.Value.unitModel.GetComponent<Actor>().DeleteUI();
                PhotonNetwork.Destroy(unit.Value.unitModel);
            }
            Singleton<BattleLobbyDataManager>.Instance.NPCDic.Clear();
        }

        // 指定したNPCを削除
        public void RemoveDesignationNPCUnit(PartyType type, int playerCount, bool arrangement = false, bool isDetail = false)
        {
            // nowInfometionType is set to ChangeUnit before anything else changes.
            nowInfometionType = SendInfomationType.ChangeUnit;
            
            // Unless arrangement is set, the player's custom properties are rewritten through
            // UpdateFitUnitHash for the removed type and the current player count.
            if (!arrangement)
            {
                ExitGames.Client.Photon.Hashtable setterProperties = Singleton<MultiPropertyManager>.Instance.UpdateFitUnitHash(PhotonNetwork.player.customProperties, type, playerCount);
                PhotonNetwork.player.SetCustomProperties(setterProperties);
            }

            // 指定したNPCを削除
            Dictionary<int, NPCUnit> dic = new Dictionary<int, NPCUnit>();
            // Kept NPCs are re-keyed from 0 into dic, and num counts the keys handed out.
            int num = 0;
            foreach (KeyValuePair<int, NPCUnit> unit in Singleton<BattleLobbyDataManager>.Instance.NPCDic)
            {
                // Every entry of the given type has its model destroyed.
                if (unit.Value.type == type)
                {
                    unit.Value.unitModel.GetComponent<Actor>().DeleteUI();
                    PhotonNetwork.Destroy(unit.Value.unitModel);

                    // With isDetail, removing NPC_B with 2 players or NPC_A with 3 players keeps
                    // the entry with uniqueId and skinID zeroed, so it still takes a key and
                    // position. The re-add loop skips it because its uniqueId is 0.
                    if (isDetail)
                    {
                        if (playerCount == 2)
                        {
                            if (type == PartyType.NPC_B)
                            {
                                unit.Value.nowPosition = playerCount + num;
                                unit.Value.type = (PartyType)(num + 1);
                                unit.Value.uniqueId = 0;
                                unit.Value.skinID = 0;
                                if (!arrangement)
                                {
                                    dic.Add(num, unit.Value);
                                    num++;
                                }
                            }
                        }
                        else if (playerCount == 3)
                        {
                            if (type == PartyType.NPC_A)
                            {
                                unit.Value.nowPosition = playerCount + num;
                                unit.Value.type = (PartyType)(num + 1);
                                unit.Value.uniqueId = 0;
                                unit.Value.skinID = 0;
                                if (!arrangement)
                                {
                                    dic.Add(num, unit.Value);
                                    num++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A kept NPC is compacted to key num, position playerCount + num and type num
                    // + 1. For example, with 2 players, removing slot 0 moves the slot 1 NPC to
                    // key 0 and position 2.
                    unit.Value.nowPosition = playerCount + num;
                    unit.Value.type = (PartyType)(num + 1);
                    if (!arrangement)
                    {
                        dic.Add(num, unit.Value);
                        num++;
                    }
                }
            }
            if (!arrangement)
            {
                // The old dictionary is cleared and only entries with a nonzero uniqueId are put
                // back. Each one walks to its new position, and its UI and params are refreshed.
                Singleton<BattleLobbyDataManager>.Instance.NPCDic.Clear();

                foreach (KeyValuePair<int, NPCUnit> unit in dic)
                {
                    if (unit.Value.uniqueId == 0)
                        continue;

                    Singleton<BattleLobbyDataManager>.Instance.NPCDic.Add(unit.Key, unit.Value);
                    StartCoroutine(MoveUnitPosition(unit.Value.nowPosition, unit.Value.unitModel));
                    unit.Value.unitModel.GetComponent<Actor>().UpdateUI(unit.Value.nowPosition);
                    unit.Value.unitModel.GetComponent<Actor>().UpdateParams((int)unit.Value.type);
                }

                // The remaining slots from num upwards are refilled from the player's parties. The
                // loop stops once i + playerCount reaches 4; for example, with 2 players and num 1
                // only i = 1 is tried.
                for (int i = num; i < 4; i++)
                {
                    if (i + playerCount >= 4)
                        break;
                    // AddNPCUnit places each new unit after the units already present.
                    if (Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID((PartyType)(i + 1)) != 0)
                    {
                        AddNPCUnit(playerCount, (PartyType)(i + 1));
                    }
                }
            }
            else
            {
                // In arrangement mode only the removed type's key is dropped, and the other
                // entries keep their keys.
                Singleton<BattleLobbyDataManager>.Instance.NPCDic.Remove((int)type - 1);
            }
        }

        // NPCUnitを詰める
        // 1人だけ抜けた場合に使用
        public void AddMoveNPCUnit(int playerCount)
        {
            // Guild raid rooms reset their NPC data instead of compacting.
            if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
            {
                ResetNPCData();
                return;
            }
            // num gives the position offset for existing NPCs, counted in iteration order and
            // skipping entries without a unique ID.
            int num = 0;

            // ステータスを更新する
            PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.UpdateUnitFix(PhotonNetwork.player.customProperties));

            // Each existing NPC moves to playerCount + num, directly behind the players, and walks
            // there.
            foreach (KeyValuePair<int, NPCUnit> unit in Singleton<BattleLobbyDataManager>.Instance.NPCDic)
            {
                if (unit.Value.uniqueId == 0)
                    continue;

                unit.Value.nowPosition = playerCount + num;
                StartCoroutine(MoveUnitPosition(unit.Value.nowPosition, unit.Value.unitModel));
                unit.Value.unitModel.GetComponent<Actor>().UpdateUI(unit.Value.nowPosition);
                num++;
            }

            // Slots 1 to 3 use key i - 1. For example, with maxPlayers 4 and playerCount 2, slots
            // 1 and 2 are tried and slot 3 is skipped.
            for (int i = 1; i < 4; i++)
            {
                // 既に部隊がいる、もしくは人数が超過していたら飛ばす
                if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey(i - 1) || i + playerCount > PhotonNetwork.room.maxPlayers)
                    continue;

                long uniqueID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID((PartyType)i);
                // An empty slot borrows a later party. With 2 players, slot 1 takes NPC_B's party.
                // With 1 player, slot 1 or 2 takes NPC_C's. The old model under key 1 or 2 is
                // destroyed, its key removed and the player's properties updated.
                if (uniqueID == 0)
                {
                    // 部隊がいなかったらBに居るなら詰める、Cなら詰める
                    if (playerCount == 2 && i == 1 && Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0)
                    {
                        uniqueID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_B);
                        if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey(1) && Singleton<BattleLobbyDataManager>.Instance.NPCDic[1].unitModel != null)
                        {
                            Singleton<BattleLobbyDataManager>.Instance.NPCDic[1].unitModel.GetComponent<Actor>().DeleteUI();
                            PhotonNetwork.Destroy(Singleton<BattleLobbyDataManager>.Instance.NPCDic[1].unitModel);
                        }
                        Singleton<BattleLobbyDataManager>.Instance.NPCDic.Remove(1);

                        // ステータスを更新する
                        PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.UpdateUnitFixChange(PhotonNetwork.player.customProperties, PartyType.NPC_B));
                    }
                    else if (playerCount == 1 && (i == 1 || i == 2) && Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0)
                    {
                        uniqueID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(PartyType.NPC_C);
                        if (Singleton<BattleLobbyDataManager>.Instance.NPCDic.ContainsKey(2) && Singleton<BattleLobbyDataManager>.Instance.NPCDic[2].unitModel != null)
                        {
                            Singleton<BattleLobbyDataManager>.Instance.NPCDic[2].unitModel.GetComponent<Actor>().DeleteUI();
                            PhotonNetwork.Destroy(Singleton<BattleLobbyDataManager>.Instance.NPCDic[2].unitModel);
                        }
                        Singleton<BattleLobbyDataManager>.Instance.NPCDic.Remove(2);

                        // ステータスを更新する
                        PhotonNetwork.player.SetCustomProperties(Singleton<MultiPropertyManager>.Instance.UpdateUnitFixChange(PhotonNetwork.player.customProperties, PartyType.NPC_C));
                    }
                    else
                        continue;
                }

                // The unique ID may come from the borrowed party, while the unit and skin IDs are
                // read for slot type (PartyType)i.
                NPCUnit unit = new NPCUnit();
                unit.uniqueId = uniqueID;
                unit.unitId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID((PartyType)i);
                unit.skinID = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitSkinID((PartyType)i);
                // A refilled slot stands at playerCount + i - 1, which is the same value stored as
                // nowPosition.
                unit.unitModel = SpawnOneNPCUnit((int)Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUnitID((PartyType)i), playerCount + i - 1);
                unit.photonView = unit.unitModel.GetComponent<Actor>().photonView;
                unit.nowPosition = playerCount + i - 1;
                unit.type = (PartyType)i;
                Singleton<BattleLobbyDataManager>.Instance.NPCDic.Add(i - 1, unit);
                (Singleton<BattleLobbyDataManager>.Instance.NPCDic[i - 1].unitModel.GetComponent<Actor>()).BuildUnit((int)unit.unitId, i, unit.nowPosition, unit.skinID);
            }
        }

        // Vectorを取得
        Vector3 GetPosition(int x)
        {
            // Builds a vector with only x set, and y and z left at 0.
            return new Vector3(x, 0, 0);
        }
        #endregion NPCUnit

        #region UIObject

        /// <summary>
        ///  背景を生成する
        /// </summary>
        public GameObject MakeBackGround()
        {
            // nullならnull
            if (Singleton<BattleLobbyObject>.Instance.BackGround == null)
                return null;

            // The background is instantiated without a parent here, and its local scale and
            // position are reset.
            GameObject obj = GameObject.Instantiate(Singleton<BattleLobbyObject>.Instance.BackGround) as GameObject;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;

            return obj;
        }

        /// <summary>
        ///  オブジェクトを生成する
        ///  生成したオブジェクトを子供として持ってくる
        /// </summary>
        public GameObject MakeObject(GameObject obj)
        {
            // The copy is parented to the contentLayer of the canvas's UIController.
            GameObject gameObj = GameObject.Instantiate(obj) as GameObject;

            RectTransform rect = gameObj.GetComponent<RectTransform>();
            // SetParent keeps the world position by default, so scale, position and size are reset
            // afterwards.
            rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);

            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            // With sizeDelta zero, the rect's size equals the span between its anchors.
            rect.sizeDelta = Vector2.zero;

            return gameObj;
        }

        /// <summary>
        /// Same as the overload above, but with a parent chosen by the caller.
        /// </summary>
        public GameObject MakeObject(GameObject obj, Transform parent)
        {
            GameObject gameObj = GameObject.Instantiate(obj) as GameObject;

            RectTransform rect = gameObj.GetComponent<RectTransform>();
            rect.SetParent(parent);

            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;

            return gameObj;
        }

        /// <summary>
        /// Same steps as MakeObject(obj, parent); the appointment coroutine uses it to place its
        /// popup under the canvas.
        /// </summary>
        public GameObject MakePopupObject(GameObject obj, Transform parent)
        {
            GameObject gameObj = GameObject.Instantiate(obj) as GameObject;

            RectTransform rect = gameObj.GetComponent<RectTransform>();
            rect.SetParent(parent);

            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;

            return gameObj;
        }
        #endregion UIObject
    }
}
