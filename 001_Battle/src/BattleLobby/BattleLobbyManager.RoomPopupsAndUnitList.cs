/*
 * Builds the battle lobby's modal popups and list overlays and wires up their buttons. The
 * disconnect and forced-return handlers first tear down whatever lobby UI is open, reset input and
 * NPC state, and then put a confirmation popup on the shared UI canvas. The popups share
 * LobbyButtonManager.isDown as a double-tap guard: filtered clicks are ignored while it is true,
 * each handler sets it before the close animation starts, and the cancel paths clear it again.
 * Each popup also registers a hardware back action with BackButtonManager.SetEvent that mirrors
 * one of its on-screen buttons. Building the unit list is handed off to a coroutine.
 */
using System;
using System.Linq;
using System.Collections;
using System.Timers;
using UniRx ;
using UniRx.Triggers ;
using UnityEngine ;
using UnityEngine.SceneManagement ;
using UnityEngine.UI;

namespace BattleLobby
{
    public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
    {
        /// <summary>
        /// Shows the disconnected popup with a reconnect button and a home button, after closing
        /// every open lobby screen, and returns the popup so the caller can keep a reference to it.
        /// </summary>
        public GameObject MakeFaildConnectLobby()
        {
            // The profile popup is found by the name Unity gives an instantiated prefab clone.
            // Canvas is null-checked first because FindChild is called on its transform.
            if (Singleton<GameUIManager>.Instance.Canvas != null && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
            {
                Destroy (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild ("UserProfilePopup(Clone)").gameObject);
            }
            if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null)
            {
                Destroy(Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup);
            }
            if (Singleton<BattleLobbyObject>.Instance.NowPopup != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.NowPopup);
            }
            if (Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject);
            }
            if (Singleton<BattleLobbyObject>.Instance.questSelectObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questSelectObject);
            }
            if (Singleton<BattleLobbyObject>.Instance.questDetailObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailObject);
            }
            // If neither the unit detail nor the unit list is open, the header and back-button
            // stack are reset to the in-room state. Otherwise only the unit viewer is removed and
            // its last back event is popped.
            if (isUnitDetailInstance == false && isUnitListInstance == false)
            {
                if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                {
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
            }
            else if (GameObject.Find("SightUnitV2(Clone)"))
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(GameObject.Find("SightUnitV2(Clone)").gameObject);
            }
            // Both the editor and mobile input handlers are reset, so a press that was in progress
            // when the popup appeared does not keep acting on the lobby behind it.
            editorInput.onPressing = false;
            editorInput.Mouse.SetActive(false);
            mobileInput.onPressing = false;
            mobileInput.Mouse.SetActive(false);
            Singleton<BattleLobbyDataManager>.Instance.NPCDic.Clear();
            Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(true);
            // isDown is cleared so the new popup's buttons accept their first tap.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            var popup = Instantiate (Singleton<BattleLobbyObject>.Instance.PopupMid02) as GameObject;
            var popup_rect = popup.GetComponent<RectTransform>();
            // SetParent keeps the world transform by default, so position, scale and sizeDelta are
            // reset afterwards to undo the offsets that reparenting introduced.
            popup_rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popup_rect.localPosition = Vector3.zero;
            popup_rect.localScale = Vector3.one;
            popup_rect.sizeDelta = Vector2.zero;
            var obj = popup.GetComponent<PopupObjects>();
            obj.titleText.text = "確認";
            obj.detailText.text = "接続が切断されました。";
            obj.positiveBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "再接続";
            obj.negativeBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "ホームへ";
            // The Where filter drops a click while another button handler is running, while two or
            // more fingers are touching, or while Escape is held. This stops a tap and the back
            // key from both firing.
            obj.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ => {
                Singleton<BackButtonManager> .Instance.SetEneble (false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                // On reconnect, the ready flag is reset and a loading window is shown. Connect
                // runs only after the close animation's PopupFlag becomes false; then the guards
                // are released and the popup is destroyed.
                PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.ResetPlayerReady (false);
                Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Load);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    PhotonSingleton<PhotonManager>.Instance.Connect();
                    Singleton<BackButtonManager>.Instance.SetEneble (true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy (popup);
                });
            });
            // The home path sets isDown and clears the back stack but never resets isDown, because
            // it ends in a scene change to Mypage.
            obj.negativeBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ => {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble (false);
                Singleton<BackButtonManager>.Instance.ButtonListClear ();
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    Singleton<BackButtonManager>.Instance.SetEneble (true);
                    Destroy (popup);
                });
            });
            // The hardware back key does the same as the home button: it waits for the close
            // animation, then changes scene to Mypage.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble (false);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    Singleton<BackButtonManager>.Instance.SetEneble (true);
                    Destroy (popup);
                });
            },()=> {});
            // Every frame the popup is moved to the last sibling, so it draws above anything added
            // to the canvas later. AddTo(popup) ends this per-frame subscription when the popup is
            // destroyed.
            this.UpdateAsObservable().Subscribe (_ => {
                if (popup.transform.parent != null) {
                    popup_rect.SetSiblingIndex (popup.transform.parent.childCount);
                }
            }).AddTo (popup);
            return popup;
        }

        /// <summary>
        /// Only instantiates the room settings popup and fits it to the canvas. The caller wires up
        /// its behaviour.
        /// </summary>
        public GameObject MakeRoomSettingPopup()
        {
            var obj = Instantiate (Singleton<BattleLobbyObject>.Instance.RoomSettingPopup) as GameObject;
            var rect = obj.GetComponent<RectTransform>();
            rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
            return obj;
        }

        /// <summary>
        /// Places an instance of the lobby's UserUnitUI prefab over a 3D unit. The unit's position
        /// is converted to UnitCamera viewport coordinates (0 to 1), scaled to the UI canvas size,
        /// and shifted to a centre origin. Example: on a 1280x720 canvas, a unit at viewport (0.5,
        /// 0.5) gives x = 640 - 640 = 0 and y = 360 - (360 - 60) = 60, so the tag sits 60 units
        /// above the centre.
        /// </summary>
        public GameObject MakeUserUnitUI(GameObject model)
        {
            var ui = Instantiate(Singleton<BattleLobbyObject>.Instance.UserUnitUI) as GameObject;
            var obj = ui.GetComponent<RectTransform>();
            obj.SetParent(Singleton<BattleLobbyObject>.Instance.UICanvas.transform.FindChild("UserUnitUI"));
            obj.localScale = Vector3.one;
            var canvas = Singleton<BattleLobbyObject>.Instance.UICanvas.GetComponent<RectTransform>();
            float width = canvas.sizeDelta.x;
            float height = canvas.sizeDelta.y;
            // The position is taken from the model's transform, so the tag follows where the
            // unit sits when the method is called.
            Vector3 pos = Singleton<BattleLobbyObject>.Instance.UnitCamera.WorldToViewportPoint(model.transform.position);
            pos.x *= width;
            pos.y *= height;
            pos.x -= width / 2;
            pos.y -= height / 2 - 60;
            // z is zeroed so the element lies flat in the canvas plane whatever the unit's depth
            // from the camera.
            pos.z = 0;
            obj.localPosition = pos;
            obj.sizeDelta = Vector2.zero;
            return ui;
        }
        /// <summary>
        /// Only places the stamina popup and hands the follow-up action and stamina value to its
        /// QuestStaminaPopupManager, which decides when they are used.
        /// </summary>
        public GameObject MakeStaminaEmptyPopup( Action action , int stamina )
        {
            var popup = Instantiate( Singleton<BattleLobbyObject>.Instance.StaminaEmptyPop ) as GameObject;
            var rect = popup.GetComponent<RectTransform>();
            rect.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
            var popupControl = popup.GetComponent<QuestStaminaPopupManager>();
            popupControl.NextAction = action;
            popupControl.Stamina = stamina;
            return popup;
        }
        /// <summary>
        /// Builds the leave-room confirmation. TakeUntilDestroy(obj) and AddTo(popup) end both
        /// click subscriptions once the popup is gone.
        /// </summary>
        public GameObject MakeLeaveRoomPopup()
        {
            var popup = Instantiate (Singleton<BattleLobbyObject>.Instance.PopupMid02) as GameObject;
            var popup_rect = popup.GetComponent<RectTransform>();
            popup_rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popup_rect.localPosition = Vector3.zero;
            popup_rect.localScale = Vector3.one;
            popup_rect.sizeDelta = Vector2.zero;
            var obj = popup.GetComponent<PopupObjects>();
            obj.titleText.text = "確認";
            obj.detailText.text = "本当に退出しますか？";
            obj.positiveBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "退出する";
            obj.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(obj).
            Subscribe(_ => {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                // LeaveRoom is called as soon as the button is pressed, before the close
                // animation. isDown stays set on this path.
                LeaveRoom();
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(popup);
                });
            }).AddTo(popup);
            obj.negativeBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(obj).
            Subscribe(_ => {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                // Pops the most recent back event, which is the one this popup registered when it
                // was built. The back key then no longer triggers this popup's cancel action.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble (false);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble (true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(popup);
                });
            }).AddTo(popup);
            // The back key cancels the popup like the negative button: it re-enables the back
            // button and clears isDown once the close animation ends.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                Singleton<BackButtonManager>.Instance.SetEneble (false);
                obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Singleton<BackButtonManager>.Instance.SetEneble (true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(popup);
                });
            },()=> {});
            return popup;
        }

        /// <summary>
        /// Runs the same teardown as the disconnect popup but offers only a return to Mypage. The
        /// popup is loaded from the Resources prefab Popup01Medium, and the method returns nothing.
        /// </summary>
        public void MakeForcedBackMypage()
        {
            // isDown is cleared here and again after the teardown, so the popup's button starts
            // out enabled.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            if (Singleton<GameUIManager>.Instance.Canvas != null && Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)"))
            {
                Destroy (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild ("UserProfilePopup(Clone)").gameObject);
            }
            if (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null)
            {
                Destroy(Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup);
            }
            if (Singleton<BattleLobbyObject>.Instance.NowPopup != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.NowPopup);
            }
            if (Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailDecisionObject);
            }
            if (Singleton<BattleLobbyObject>.Instance.questSelectObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questSelectObject);
            }
            if (Singleton<BattleLobbyObject>.Instance.questDetailObject != null)
            {
                Destroy(Singleton<BattleLobbyObject>.Instance.questDetailObject);
            }
            if (isUnitDetailInstance == false && isUnitListInstance == false)
            {
                if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                {
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.MultiLobby_InRoom);
            }
            else if (GameObject.Find("SightUnitV2(Clone)"))
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy(GameObject.Find("SightUnitV2(Clone)").gameObject);
            }
            editorInput.onPressing = false;
            editorInput.Mouse.SetActive(false);
            mobileInput.onPressing = false;
            mobileInput.Mouse.SetActive(false);
            Singleton<BattleLobbyDataManager>.Instance.NPCDic.Clear();
            Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(true);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            // Resources.Load looks the prefab up by path at run time, unlike the other popups,
            // which come from BattleLobbyObject.
            GameObject obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
            var rect = obj.GetComponent<RectTransform>();
            rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.sizeDelta = Vector2.zero;
            var popup = obj.GetComponent<PopupObjects>();
            popup.titleText.text = "確認";
            popup.detailText.text = "ルームへの接続が切断されました。";
            var okBtn = popup.positiveBtn;
            okBtn.transform.FindChild ("Text").GetComponent<Text> ().text = "ホームへ";
            if (okBtn != null)
            {
                // First() completes the subscription after one click, so a repeated tap cannot
                // start a second scene change.
                okBtn.OnClickAsObservable().First().Subscribe(_ =>
                {
                    // Scene objects on the canvas are cleared, the back button is re-enabled and
                    // its stack emptied, and the header animation call runs before the scene
                    // changes.
                    Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                });
                // The back key skips the canvas cleanup and stack clear that the button does, and
                // goes straight to the header call and the scene change.
                Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                }, SE_NAME.OK_BIG, null);
            }
        }

        /// <summary>
        /// Opens the accessory list for a party slot. It is parented to the content layer of the
        /// canvas's UIController rather than to the canvas root.
        /// </summary>
        public GameObject MakeAccessoryList(PartyType type)
        {
            var list = Instantiate(Singleton<BattleLobbyObject>.Instance.AccessoryList) as GameObject;
            var list_rect = list.GetComponent<RectTransform>();
            list_rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            list_rect.localScale = Vector3.one;
            list_rect.localPosition = Vector3.zero ;
            list_rect.sizeDelta = Vector2.zero;
            var back = Instantiate(Singleton<BattleLobbyObject>.Instance.ListBackGround) as GameObject;
            var back_rect = back.GetComponent<RectTransform>();
            back_rect.SetParent(list.transform);
            back_rect.localScale = Vector3.one;
            back_rect.localPosition = Vector3.zero;
            back_rect.sizeDelta = Vector2.zero;
            // Sibling index 0 puts the backdrop first among the list's children, so it draws
            // behind the list content.
            back_rect.SetSiblingIndex(0);
            if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
            }
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
            // Backing out destroys the list and hides the header image and UI back button that
            // were turned on just above.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
                Destroy(list);
                if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                {
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
            },null);
            // The party's unique id is stored in changeUnitUniqueId and also passed to
            // SetAccessory. The selection callback routes the choice to UpdateAccessorry along
            // with the list so it can close it.
            changeUnitUniqueId = Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(type);
            var listCon = list.GetComponent<AccessoryListController>();
            listCon.SetAccessory(Singleton<BattleLobbyDataManager>.Instance.GetUserPartyUniqueID(type), (long uniqueID) => {
                UpdateAccessorry(type, uniqueID, list);
            });
            return list;
        }


        /// <summary>
        /// Sets nowInfometionType to ChangeAccessory, builds a property table from the player's
        /// current Photon custom properties through MultiPropertyManager, and pushes it with
        /// SetCustomProperties so the change reaches the room.
        /// </summary>
        void UpdateAccessorry(PartyType type, long uniqueID, GameObject list = null){
            nowInfometionType = SendInfomationType.ChangeAccessory;
            ExitGames.Client.Photon.Hashtable _cp = Singleton<MultiPropertyManager>.Instance.ChangeAccessoryHash(PhotonNetwork.player.customProperties);
            _cp = Singleton<MultiPropertyManager>.Instance.ChangeAccessoryHash_2(PhotonNetwork.player.customProperties);
            //プレイヤー情報の更新
            PhotonNetwork.player.SetCustomProperties(_cp, null, false);
            //アクセサリ一覧を消す
            if(list != null){
                // Unlike the list's own back action, closing after a selection clears the entire
                // back-button stack before hiding the header image and UI back button.
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Destroy(list);
                if(SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
                {
                    SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(false);
                }
                Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
            }
        }

        /// <summary>
        /// Returns at once. The unit list is built by UnitListCoroutine over later frames, so
        /// callers cannot rely on it existing when this method returns.
        /// </summary>
        public void MakeUnitList(PartyType type, bool addNPC = false)
        {
            var coroutine = UnitListCoroutine(type, addNPC);
            StartCoroutine(coroutine);
        }
    }
}
