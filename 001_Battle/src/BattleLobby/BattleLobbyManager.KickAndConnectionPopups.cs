/*
 * Builds the lobby's modal popups: a confirmation for kicking another player, and error popups for
 * a communication failure, a failed room connection, a full room and a missing room. Each popup is
 * created with MakePopupObject on the GameUIManager canvas and given fixed Japanese text. Its
 * positive button is an observable filtered on LobbyButtonManager.isDown, fewer than two touches
 * and Escape not held, and a back-button handler is registered with BackButtonManager; both start
 * the same close sequence. That sequence locks input, calls closeAnim.WaitBooleanEndEvent with
 * "PopupFlag" and false, and does the cleanup in its callback. The error popups also remove the
 * local unit, and the NPC units on the master, before going to the Mypage scene.
 */
using UniRx;

namespace BattleLobby
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;

    public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
    {
        /// <summary>
        /// Finds the target player by uId and returns the popup it builds. If the user is no longer
        /// in the room, it shows a one-button notice and calls action straight away. Otherwise it
        /// shows a yes/no confirmation, and action runs only after a confirmed kick, once the close
        /// callback has finished.
        /// </summary>
        public GameObject MakeUserKickPopup(long uId, System.Action action)
        {
            PhotonPlayer player = Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer_UserId(uId);

            // Turns off the camera under "UserProfilePopup(Clone)/Root/ProfielCamera" while this
            // popup is open. Each close path repeats the same lookup to turn it back on, and does
            // nothing if the canvas or the profile popup has gone by then.
            if (Singleton<GameUIManager>.Instance.Canvas != null)
            {
                if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                {
                    Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = false;
                }
            }

            // Null means GetPhotonPlayer_UserId found no player for this uId, so there is nobody
            // to kick.
            if (player == null)
            {
                //キック対象のユーザーがいません
                GameObject Not = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
                PopupObjects NotCom = Not.GetComponent<PopupObjects>();
                NotCom.titleText.text = "確認";
                NotCom.detailText.text = "指定したユーザーはルームにいません。";

                //PopupObject 周りのイベント
                NotCom.positiveBtn
                    .OnClickAsObservable()
                    .Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .First()
                    .TakeUntilDestroy(Not)
                    .Subscribe(_ =>
                    {
                        // Locks input for the close animation. Setting isDown makes the Where
                        // filter reject further clicks, and ButtonListClear drops pending
                        // back-button entries, so the back path cannot start a second close.
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        Singleton<BackButtonManager>.Instance.ButtonListClear();
                        Singleton<LobbyButtonManager>.Instance.isDown = true;

                        // The callback undoes the lock in reverse order (back button, then
                        // isDown), destroys the popup, and restores the profile camera if it is
                        // still present.
                        NotCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Singleton<LobbyButtonManager>.Instance.isDown = false;
                            GameObject.Destroy(Not);
                            if (Singleton<GameUIManager>.Instance.Canvas != null)
                            {
                                if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                                {
                                    Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                                }
                            }
                        });
                    }).AddTo(Not);

                //バックボタンのイベント登録
                Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
                {
                    // The back key runs the same steps as the OK button, so either input closes
                    // the notice identically.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    NotCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        GameObject.Destroy(Not);
                        if (Singleton<GameUIManager>.Instance.Canvas != null)
                        {
                            if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                            {
                                Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                            }
                        }
                    });
                }, SE_NAME.OK_SMALL);

                // Called before the user closes the notice, so the caller continues right away in
                // the not-found case, unlike the confirm case, where action waits for the close
                // animation.
                action();

                return Not;
            }
            else
            {
                // PopupMid02 is used here because this popup needs both positiveBtn and
                // negativeBtn; the not-found notice uses PopupMid01 with only a positive button.
                GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid02, Singleton<GameUIManager>.Instance.Canvas.transform);
                PopupObjects com = pop.GetComponent<PopupObjects>();
                com.titleText.text = "確認";
                com.detailText.text = player.name + "さんをキックしますか？";

                //PopupObject 周りのイベント
                com.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .TakeUntilDestroy(com).TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    // This subscription has no First(). It stays alive until com or this manager
                    // is destroyed, and repeat clicks are stopped only by isDown being set here.
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    // This branch calls DeleteLastEvent instead of ButtonListClear. Only the last
                    // back-button entry is removed, not the whole list.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // The connection is closed as soon as Yes is accepted, before the close
                    // animation. The kick therefore happens even if the animation callback never
                    // runs.
                    PhotonNetwork.CloseConnection(player);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        GameObject.Destroy(pop);
                        if (Singleton<GameUIManager>.Instance.Canvas != null)
                        {
                            if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                            {
                                Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                            }
                        }
                        // The caller's action runs last, after the popup is destroyed and the
                        // profile camera restored, and only on this confirmed-kick path.
                        action();
                    });

                }).AddTo(pop);

                // The No button closes the popup the same way but neither kicks the player nor
                // calls action.
                com.negativeBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .TakeUntilDestroy(com).TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        if (Singleton<GameUIManager>.Instance.Canvas != null)
                        {
                            if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                            {
                                Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                            }
                        }
                        GameObject.Destroy(pop);
                    });
                }).AddTo(pop);


                //バックボタンのイベント登録
                Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
                {
                    // The back key cancels like No, but it does not call DeleteLastEvent. The
                    // third argument is an empty action where the other popups pass a sound name.
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<LobbyButtonManager>.Instance.isDown = false;
                        if (Singleton<GameUIManager>.Instance.Canvas != null)
                        {
                            if (Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)") != null)
                            {
                                Singleton<GameUIManager>.Instance.Canvas.transform.FindChild("UserProfilePopup(Clone)/Root/ProfielCamera").GetComponent<Camera>().enabled = true;
                            }
                        }
                        GameObject.Destroy(pop);
                    });
                }, () => { });
                return pop;
            }
        }

        /// <summary>
        /// Shown when a communication error stops the battle from starting. The only way out is
        /// "ホームへ" or the back key, and both remove this client's unit and go to the Mypage scene.
        /// </summary>
        public GameObject MakeStopBattleStartPopup()
        {
            // Clears isDown first, because a flow that was interrupted may have left it true, and
            // that would make the Where filter below reject every click.
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            com.detailText.text = "通信エラーが発生しました。";
            // Relabels the positive button by finding its "Text" child, so the prefab must keep a
            // child with that name holding a Text component.
            com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

            //PopupObject 周りのイベント
            com.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .TakeUntilDestroy(pop)
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    // MyUnit may be null if no unit was spawned yet. DeleteUI runs before
                    // PhotonNetwork.Destroy so the Actor is still there when its UI is removed.
                    if (MyUnit != null)
                    {
                        MyUnit.GetComponent<Actor>().DeleteUI();
                        PhotonNetwork.Destroy(MyUnit);
                    }

                    // Only the master client removes the NPC units; other clients leave them
                    // alone.
                    if (PhotonNetwork.isMasterClient)
                        RemoveAllNPCUnit();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        // The loading window is opened and the back button re-enabled before
                        // ChangeScene; the popup itself is destroyed last.
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        GameObject.Destroy(pop);
                    });
                }).AddTo(pop);

            //バックボタンのイベント登録
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                // The back-key path does the same teardown, but sets isDown before disabling the
                // back button; the button path does it the other way round.
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();

                if (MyUnit != null)
                {
                    MyUnit.GetComponent<Actor>().DeleteUI();
                    PhotonNetwork.Destroy(MyUnit);
                }

                if(PhotonNetwork.isMasterClient)
                    RemoveAllNPCUnit();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    GameObject.Destroy(pop);
                });
            }, SE_NAME.OK_BIG);
            return pop;
        }

        /// <summary>
        /// Sets IsNotConnected before LeaveRoom, so the flag is already true by the time the leave
        /// is handled.
        /// </summary>
        public void NotConnectedRoom()
        {
            this.IsNotConnected = true;
            PhotonNetwork.LeaveRoom();
        }

        /// <summary>
        /// Waits one frame per loop while a charge is running or a GameDataManager connection is in
        /// progress, then shows the popup. The popup object is not returned to the caller.
        /// </summary>
        public IEnumerator NotConnectedRoomCoroutine()
        {
            while (GameManager.Instance.isRunningCharge || GameDataManager.Instance.isConnect)
            {
                yield return 0;
            }
            MakeNotConnectedRoom();
        }

        /// <summary>
        /// Shown when joining a room fails. It uses the same teardown as MakeStopBattleStartPopup,
        /// with the button labelled "ホーム".
        /// </summary>
        public GameObject MakeNotConnectedRoom()
        {
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            com.detailText.text = "ルームへの接続に失敗しました。";
            com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホーム";

            //PopupObject 周りのイベント
            com.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .TakeUntilDestroy(pop)
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    if (MyUnit != null)
                    {
                        MyUnit.GetComponent<Actor>().DeleteUI();
                        PhotonNetwork.Destroy(MyUnit);
                    }

                    if (PhotonNetwork.isMasterClient)
                        RemoveAllNPCUnit();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
                        // Only the button path clears the scene objects on the canvas before the
                        // scene change; the back-key path below skips this call.
                        Singleton<GameSceneManager>.Instance.DeleteSceneObjInCanvas(false);

                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        GameObject.Destroy(pop);
                    });
                }).AddTo(pop);

            //バックボタンのイベント登録
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();

                if (MyUnit != null)
                {
                    MyUnit.GetComponent<Actor>().DeleteUI();
                    PhotonNetwork.Destroy(MyUnit);
                }

                if (PhotonNetwork.isMasterClient)
                    RemoveAllNPCUnit();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    GameObject.Destroy(pop);
                });
            }, SE_NAME.OK_BIG);
            return pop;
        }

        /// <summary>
        /// Shown when the room is full. No unit was spawned, so it skips the unit and NPC cleanup
        /// and only plays the header animation with false before leaving.
        /// </summary>
        public GameObject MakeRoomMaxPopup()
        {
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            com.detailText.text = "ルームが満員で入ることが出来ません。";
            com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

            //PopupObject 周りのイベント
            com.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .TakeUntilDestroy(pop)
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    // Starts the header animation at click time, so it runs alongside the popup's
                    // close animation rather than after it.
                    Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        // Here ChangeScene is called before the back button is re-enabled, the
                        // reverse of the order in the error popups above.
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        GameObject.Destroy(pop);
                    });
                }).AddTo(pop);

            //バックボタンのイベント登録
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.ButtonListClear();

                Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    GameObject.Destroy(pop);
                });
            }, SE_NAME.OK_BIG);
            return pop;
        }

        /// <summary>
        /// Shown when the room cannot be found. It closes the same way as the full-room popup.
        /// </summary>
        public GameObject MakeNotRoomPopup()
        {
            Singleton<LobbyButtonManager>.Instance.isDown = false;
            GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01, Singleton<GameUIManager>.Instance.Canvas.transform);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = "確認";
            com.detailText.text = "ルームを見つけることが出来ませんでした。";
            com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";

            //PopupObject 周りのイベント
            com.positiveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .TakeUntilDestroy(pop)
                .Subscribe(_ =>
                {
                    // Unlike the other error popups, neither path here calls ButtonListClear, so
                    // back-button entries registered earlier stay in BackButtonManager's list.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<LobbyButtonManager>.Instance.isDown = true;

                    Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        GameObject.Destroy(pop);
                    });
                }).AddTo(pop);

            //バックボタンのイベント登録
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<LobbyButtonManager>.Instance.isDown = true;

                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(false);

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    GameObject.Destroy(pop);
                });
            }, SE_NAME.OK_BIG);
            return pop;
        }

        /// <summary>
        /// Exits without showing anything if GameSceneManager is already returning to the logo.
        /// Otherwise it waits for charges and connections to finish, like
        /// NotConnectedRoomCoroutine.
        /// </summary>
        public IEnumerator FailedConnectLobbyCoroutine()
        {
            if(Singleton<GameSceneManager>.Instance.IsGoBackLogo)
            {
                yield break;
            }

            while (GameManager.Instance.isRunningCharge || GameDataManager.Instance.isConnect)
            {
                yield return 0;
            }

            // Removes the loading window before the failure popup is created, so the popup is not
            // shown while the loading window is still up.
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            MakeFaildConnectLobby();
        }
    }
}
