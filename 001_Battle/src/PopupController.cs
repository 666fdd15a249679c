/*
 * Builds the game's modal dialogs and tutorial overlays, and tears them down again. Nearly every
 * dialog takes the same path: a prefab is instantiated from Resources or from a serialized
 * reference, parented under the UI manager's canvas or a given transform, and filled with text
 * through its PopupObjects component. It is then given UniRx click subscriptions and one
 * BackButtonManager handler. Closing usually waits for a close animation, then runs the caller's
 * delegate and destroys the object. Shared state lives in NowPopup, in the retryObj and
 * ForcedBackObj guards, and in the tutorial instance fields that each tutorial Make call replaces.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UnityEngine.Events;

/// <summary>
/// PopUpコントローラ
/// </summary>
public class PopupController : MonoBehaviourCustom
{
    /// <summary>
    /// Most builders assign their new dialog here as their last step, so this holds the latest
    /// dialog opened, not necessarily one still on screen. After Destroy, Unity's overloaded
    /// equality makes the stale reference compare equal to null.
    /// </summary>
    public GameObject NowPopup; //現在表示している
    /// <summary>
    /// Prefab instantiated by MakeItemShopPopup. It must carry a StaminaShopPopupController,
    /// because that component is fetched and initialised straight after instantiation.
    /// </summary>
    public GameObject ItemShopPre;
    /// <summary>
    /// Prefab instantiated by MakeGroupInfoPopup. It needs a GroupInfoPopup component for the Init
    /// call that follows.
    /// </summary>
    public GameObject groupPopupPre;
    /// <summary>
    /// Guard for MakeForcedBackTitleErrorAsset. While it refers to a live object, further calls
    /// return at once, so repeated asset failures show a single dialog. If the object has been
    /// destroyed, Unity's null comparison reopens the guard.
    /// </summary>
    GameObject ForcedBackObj;
    /// <summary>
    /// Single-instance guard shared by all five retry builders. Each of them returns early while
    /// this is set, so a second failed request arriving while a retry dialog is open shows nothing.
    /// Its request and action are not kept. Only the retry-button path sets the field back to null.
    /// </summary>
    GameObject retryObj;

    /// <summary>
    /// Last dialog created by MakeExcessArtifactPopup. Each call overwrites it with the new
    /// instance.
    /// </summary>
    GameObject ExcessArtifactPop;
    /// <summary>
    /// Last dialog created by MakeExcessItemPopup. Each call overwrites it in the same way.
    /// </summary>
    GameObject ExcessItemPop;

    // ユーザープロフィールポップアップ
    GameObject userProfielObj;
    
    //--------------------------------------
    // チュートリアル用
    //--------------------------------------
    [SerializeField]
    GameObject TutoWindow;
    [SerializeField]
    GameObject TutoWindow2;
    [SerializeField]
    GameObject TutoAlert;
    [SerializeField]
    GameObject TutoFocus;
    [SerializeField]
    GameObject TutoArrow;
    
    /// <summary>
    /// Live instances of the tutorial prefabs. Each Make method destroys the instance already held
    /// in its field before creating a new one, so a new call replaces the one currently referenced
    /// instead of adding a second.
    /// </summary>
    GameObject tutoFocus;
    GameObject tutoArrow;
    GameObject tutoWindow;
    /// <summary>
    /// Animator on the window's child named Root. DeleteTutoWindowCoroutine clears its
    /// TutoWindowFlag to play the close animation. Both window builders overwrite it with their own
    /// instance's Animator.
    /// </summary>
    Animator tutoWindowAnim;
    GameObject tutoAlert;
    /// <summary>
    /// Same role for the alert overlay, driven through the AlertFlag bool.
    /// </summary>
    Animator tutoAlertAnim;
    //--------------------------------------

    /// <summary>
    /// 仮置きレイドイベント終了ポップアップ
    /// </summary>
    public void MakeRaidEventEndPopup(string title , string detail, System.Action action = null)
    {
        // Resources.Load returns null for a missing asset, and the as-cast yields null for
        // anything that is not a GameObject. Either case makes the GetComponent call below fail,
        // so the prefab name must match an asset in a Resources folder.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        // Parenting to the canvas puts the dialog in the shared UI hierarchy. The three resets
        // that follow undo whatever offset and scale the prefab carried when it was instantiated.
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        // A sizeDelta of zero makes the rect exactly the span between its anchors, so a prefab
        // anchored to stretch fills its parent. The same four-step placement recurs in almost
        // every builder in this class.
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        
        com.titleText.text = title;
        com.detailText.text = detail;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var button = com.positiveBtn;
        
        // First() limits the subscription to one click. TakeUntilDestroy(this) ends it if this
        // controller is destroyed, and AddTo(pop) disposes it together with the dialog, so the
        // handler cannot fire again after the dialog is gone.
        button.OnClickAsObservable()
            //二回押したときの防止
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
                {
                    // Removes the back-button entry registered further down before closing, so
                    // this button and back input do not both close the same dialog. Back input
                    // then stays disabled until the close animation has finished.
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    // The delegate runs only after the close animation driven by PopupFlag ends.
                    // The caller's action therefore runs while the dialog still exists, and
                    // Destroy follows it.
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        if(action != null)
                        {
                            action();
                        }
                        Destroy(pop);
                    });
                }
            ).AddTo(pop);
        //戻るボタン
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            // The back path mirrors the OK button. It also raises the lobby manager's isDown flag
            // for the length of the close animation and lowers it in the completion delegate,
            // before the action and Destroy.
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                if (action != null)
                {
                    action();
                }
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL);

        // NowPopup is assigned only after both handlers are wired, so it never points at a
        // half-built dialog.
        NowPopup = pop;
    }

    /// <summary>
    /// Fixed-text dialog parented under a caller-supplied object instead of the main canvas. The
    /// caller's action runs after the close animation on either the OK button or back input, then
    /// the dialog is destroyed.
    /// </summary>
    public void MakeExcessArtifactPopup(GameObject parent, System.Action action = null)
    {
        if(ExcessArtifactPop == null)
        {
            Destroy( ExcessArtifactPop );
        }

        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent( parent.transform );
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        // Records the new dialog in the field before its handlers are attached. The reference is
        // replaced on every call.
        ExcessArtifactPop = pop;

        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "所持数限界";
        com.detailText.text = "アーティファクトの所持限界オーバーです。\n分解で数を減らしてください。\n<color=red>受け取れなかったアーティファクトを\nプレゼントへ送ります。</color>";

        // This subscription has no TakeUntilDestroy. It lives until the single click allowed by
        // First(), or until AddTo(pop) disposes it when the dialog is destroyed.
        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe( _ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
            }).AddTo(pop);

        // The back path runs the same close-then-action sequence as the button. It is registered
        // with this controller as owner and plays the small OK sound.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
            },
            SE_NAME.OK_SMALL
        );
    }

    /// <summary>
    /// Same flow as MakeExcessArtifactPopup, except that the title and detail come from the caller
    /// and the instance is kept in ExcessItemPop.
    /// </summary>
    public void MakeExcessItemPopup(GameObject parent, string title, string detail, System.Action action = null)
    {
        if (ExcessItemPop == null)
        {
            Destroy(ExcessItemPop);
        }

        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(parent.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        ExcessItemPop = pop;

        PopupObjects com = pop.GetComponent<PopupObjects>();

        com.titleText.text = title;
        com.detailText.text = detail;

        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
            }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
            },
            SE_NAME.OK_SMALL
        );
    }

    /// <summary>
    /// Asks about a finished recording. GameSceneManager.IsRecorded is raised when the dialog
    /// opens. The positive button leaves it raised, while the negative button and back input lower
    /// it before the dialog is destroyed.
    /// </summary>
    public void MakeOPENRECPostingPopup() // OPENRECポップアップ（投稿済み）
    {
        Singleton<GameSceneManager>.Instance.IsRecorded = true;
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "録画を終了しました。\n動画を編集しますか？";
        
        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()      // 終了処理はここ
                {
                    Destroy(pop);
                });
            }).AddTo(pop);

        // The negative button lowers IsRecorded inside the post-animation delegate, so the flag
        // stays true until the dialog has visibly closed.
        com.negativeBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<GameSceneManager>.Instance.IsRecorded = false;
                    Destroy(pop);
                });
            }).AddTo(pop);

        // This SetEvent call passes no sound argument, unlike most handlers here, so whatever
        // SetEvent uses when the sound is omitted applies to this back press.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<GameSceneManager>.Instance.IsRecorded = false;
                    Destroy(pop);
                });
            }
        );
    }

    /// <summary>
    /// OPENRECポップアップ（未投稿）
    /// </summary>

    public void MakeOPENRECNotPostingPopup() // OPENRECポップアップ（未投稿）
    {

        // Single-button variant. IsRecorded is raised on open and lowered again on both the OK
        // path and the back path, so here the flag is true only while this dialog is up.
        Singleton<GameSceneManager>.Instance.IsRecorded = true;
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "録画を終了しました。";

        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()      // 終了処理はここ
                {
                    Singleton<GameSceneManager>.Instance.IsRecorded = false;
                    Destroy(pop);
                });
            }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<GameSceneManager>.Instance.IsRecorded = false;
                    Destroy(pop);
                });
            }, SE_NAME.OK_SMALL
        );
    }





    /// <summary>
    /// 録画設定ポップアップ
    /// 使われてない
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    public GameObject MakeRecordSettingPopup(RecBtnController controller)
    {
        return null;
    }

    /// <summary>
    /// 録画終了確認ポップアップ
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    GameObject MakeRecordEndPopup(RecBtnController controller)
    {
        // Uses the reversed two-button layout. The positive label is set through the button's
        // child named Text. FindChild only searches direct children, so that label object must sit
        // directly under the button.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02MediumReverse")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "録画を終了してもよろしいですか？";
        com.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "終了";
        var positive = com.positiveBtn;
        positive.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }).AddTo(pop);

        // The negative button removes the last back-button entry and destroys the dialog after its
        // close animation. Back input runs the same close and destroy without calling
        // DeleteLastEvent itself.
        com.negativeBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                });
            }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                });
            }
        );

        // Returns the dialog so the caller can hold a handle to it.
        return pop;
    }

    /// <summary>
    /// Waits one frame, because yield return 0 resumes on the next frame. It then blocks back
    /// input, removes the last back-button entry and closes the given dialog. Back input is
    /// re-enabled only inside the completion delegate, after Destroy has been called.
    /// </summary>
    IEnumerator EndRecord(RecBtnController controller, PopupObjects com, GameObject pop)
    {
        yield return 0;
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
        {
            Destroy(pop);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        });
    }

    /// <summary>
    /// 録画予約キャンセル確認ポップアップ
    /// </summary>
    /// <param name="controller"></param>
    /// <returns></returns>
    GameObject MakeRecordReservationCancelPopup(RecBtnController controller)
    {
        // Confirms cancelling a recording reservation on the reversed two-button layout.
        // Confirming clears the stored reservation; declining or back input just closes the
        // dialog.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02MediumReverse")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "録画予約をキャンセルしますか？";

        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                // Back input stays off from the click until after Destroy, so a back press during
                // the close animation cannot reach another handler.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // The reservation flag is written to PlayerPrefs under a key made of the login id
                // followed by a fixed suffix, so each login id has its own entry. The value 0 is
                // set before the close animation starts, so it is written even if the dialog's
                // teardown never completes.
                PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "OPENRECRecordReservation", 0);
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }).AddTo(pop);

        // The negative button only removes the back-button entry and closes. The reservation entry
        // in PlayerPrefs is left unchanged.
        com.negativeBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                });
            }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                });
            }
        );

        return pop;
    }

    /// <summary>
    /// 部屋キックポップアップ
    /// </summary>
    /// <returns></returns>
    public GameObject MakeKickPopup()
    {
        // Shown when the room has been dissolved. Both the OK button and back input lead to the
        // multiplayer lobby scene, with back input disabled and the lobby manager's isDown raised
        // for the length of the close animation.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "ルームが解散されました。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        com.positiveBtn.OnClickAsObservable()
            //二回押したときの防止
            .First()
            .TakeUntilDestroy(pop)
            .Subscribe(_ =>
            {
                // Here both TakeUntilDestroy(pop) and AddTo(pop) tie the subscription to the
                // dialog itself rather than to this controller. Back input is disabled before the
                // entry is removed so nothing else handles a back press during the animation.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<LobbyButtonManager>.Instance.isDown = true;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                {
                    //ロビーに戻ります。
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
                    // The scene change is requested first. Back input and isDown are restored
                    // next, and the dialog is destroyed last, all inside the same completion
                    // delegate.
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                    Destroy(pop);
                });
            }).AddTo(pop);

        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<LobbyButtonManager>.Instance.isDown = true;
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.MultiLoby);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
        // Returns the same object that was just stored in NowPopup.
        return pop;
    }

    /// <summary>
    /// プロフィールポップアップ
    /// </summary>
    /// <param name="data"></param>
    /// <param name="type"></param>
    public void MakeUserProfielPopup(UserDetailData data, PROFIEL_TYPE type, string eventId = "")
    {
        // The prefab's own UserProfielPopupController drives the profile. A null data argument
        // switches it to DisconnectInit instead of Init, so callers can open the popup for a user
        // whose details could not be fetched.
        GameObject _obj = Instantiate(Resources.Load("UserProfilePopup")) as GameObject;
        _obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(_obj, Vector3.one);

        var _controller = _obj.GetComponent<UserProfielPopupController>();
        if (data != null)
        {
            _controller.Init(data, type, eventId);
        }
        else
        {
            _controller.DisconnectInit();
        }

        // The back handler is owned by the profile controller and calls its Close method, so
        // closing logic for this popup lives in that component and not in this class.
        Singleton<BackButtonManager>.Instance.SetEvent(_controller, _controller.Close);
    }

    /// <summary>
    /// プロフィールポップアップ
    /// </summary>
    /// <param name="data"></param>
    /// <param name="type"></param>
    public void MakeUserProfielPopup(UserDetailData data, PROFIEL_TYPE type, UserDetailController.GuildInviteEvent _event)
    {
        // Overload that takes a guild invite event instead of an event id. The flow is otherwise
        // the same, and the event reaches Init only when data is non-null.
        GameObject _obj = Instantiate(Resources.Load("UserProfilePopup")) as GameObject;
        _obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(_obj, Vector3.one);

        var _controller = _obj.GetComponent<UserProfielPopupController>();
        if (data != null)
        {
            _controller.Init(data, type, _event);
        }
        else
        {
            _controller.DisconnectInit();
        }

        Singleton<BackButtonManager>.Instance.SetEvent(_controller, _controller.Close);
    }

    /// <summary>
    /// グループ情報ポップアップ
    /// </summary>
    /// <param name="data"></param>
    public void MakeGroupInfoPopup(GroupDetailInfoData data)
    {
        // Instantiates the serialized prefab and lets InitRectTransform place it under the canvas.
        // The data then goes straight to GroupInfoPopup.Init. No back-button handler is registered
        // in this method.
        GameObject _obj = Instantiate(groupPopupPre) as GameObject;
        _obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(_obj, Vector3.one);

        var _controller = _obj.GetComponent<GroupInfoPopup>();
        _controller.Init(data);
    }

    public void MakeItemShopPopup()
    {
        // Stamina shop. Init takes no arguments, and the back handler closes the popup through the
        // shop controller's own Close.
        GameObject _obj = Instantiate(ItemShopPre) as GameObject;
        _obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(_obj, Vector3.one);

        var _controller = _obj.GetComponent<StaminaShopPopupController>();
        _controller.Init();

        Singleton<BackButtonManager>.Instance.SetEvent(_controller, _controller.Close);
    }

    /// <summary>
    /// リトライポップアップ（Get）
    /// </summary>
    /// <param name="request"></param>
    /// <param name="action"></param>
    public void MakeGetRetryPopup(NetworkManager.NetworkRequest request, Action<NetworkManager.NetworkRequest> action)
    {
        // While a dialog from any retry builder is still referenced, the call returns without
        // showing anything.
        if (retryObj != null)
        {
            return;
        }

        retryObj = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = retryObj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = retryObj.GetComponent<PopupObjects>();

        com.titleText.text = "リトライ";
        com.detailText.text = "通信エラーが発生しました。";

        //--------------------------------------
        // ボタン生成２つ
        //--------------------------------------
        var positive = com.positiveBtn;
        // The positive button's Text child is relabelled with the retry wording, overriding the
        // prefab's default label.
        positive.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
        var negative = com.negativeBtn;
        //二度押し防止のため、ボタンを押したらクローズボタンが押せないようにしている
        if (positive != null)
        {
            // Each button's stream is cut off by the other button's first click through TakeUntil.
            // If cancel is pressed first, the retry stream completes and can no longer fire, and
            // the reverse also holds, so at most one outcome runs.
            positive.OnClickAsObservable()
                .First()
                .TakeUntil(negative.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        // Order matters for the guard. The caller's action resends the original
                        // request first, then the dialog is destroyed and retryObj is cleared,
                        // which lets the next failure open a fresh dialog. The action is invoked
                        // without a null check, so callers must pass one.
                        action(request);
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
        }

        if (negative != null)
        {
            negative.OnClickAsObservable()
                .First()
                .TakeUntil(positive.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    // Cancel clears every back-button handler, not just the last, because the next
                    // step leaves for the logo scene. retryObj is not reset on this path, so later
                    // retry builders return early while it still refers to a live object.
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
        }

        // Back input skips the close animation and starts the logo coroutine directly. Like every
        // StartCoroutine call here it runs on this MonoBehaviour, so it stops if this controller
        // is destroyed or disabled.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }
        );

        NowPopup = retryObj;
    }

    /// <summary>
    /// Same flow as MakeGetRetryPopup, but the title and detail come from the caller. The positive
    /// label is still forced to the retry wording.
    /// </summary>
    public void MakeGetRetryPopup2(NetworkManager.NetworkRequest request, Action<NetworkManager.NetworkRequest> action, string title , string detail )
    {
        if (retryObj != null)
        {
            return;
        }

        retryObj = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = retryObj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = retryObj.GetComponent<PopupObjects>();

        com.titleText.text = title;
        com.detailText.text = detail;

        //--------------------------------------
        // ボタン生成２つ
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
        var negative = com.negativeBtn;
        //二度押し防止のため、ボタンを押したらクローズボタンが押せないようにしている
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .First()
                .TakeUntil(negative.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        action(request);
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
        }

        if (negative != null)
        {
            negative.OnClickAsObservable()
                .First()
                .TakeUntil(positive.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }
        );

        NowPopup = retryObj;
    }


    /// <summary>
    /// リトライポップアップ（Post）
    /// </summary>
    /// <param name="request"></param>
    /// <param name="param"></param>
    /// <param name="action"></param>
    public void MakePostRetryPopup(NetworkManager.NetworkRequest request, Dictionary<string, string> param, Action<NetworkManager.NetworkRequest, Dictionary<string, string>> action)
    {
        // Variant for form posts. The action receives the original request and its parameter
        // dictionary, so a retry resends the same form values that failed.
        if (retryObj != null)
        {
            return;
        }

        retryObj = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = retryObj.GetComponent<RectTransform>();

        // In the Battle scene the dialog goes under the parent returned by the battle UI
        // controller instead of the main canvas. In any other scene it uses the canvas like the
        // other retry builders.
        rt.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Battle) ? Singleton<Battle.BattleUIController>.Instance.GetRetryPopUpParent() : Singleton<GameUIManager>.Instance.Canvas.transform);

        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = retryObj.GetComponent<PopupObjects>();

        com.titleText.text = "リトライ";
        com.detailText.text = "通信エラーが発生しました。";

        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
        var negative = com.negativeBtn;
        //二度押し防止のため、ボタンを押したらクローズボタンが押せないようにしている
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .First()
                .TakeUntil(negative.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        // The resend receives the same dictionary instance that was passed in, so
                        // any change the caller made to it after the failure is included.
                        action(request, param);
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
        }

        if (negative != null)
        {
            negative.OnClickAsObservable()
                .First()
                .TakeUntil(positive.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(
           this,
           delegate ()
           {
               StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
           }
        );

        NowPopup = retryObj;
    }

    /// <summary>
    /// Same as MakePostRetryPopup with caller-supplied title and detail, including the battle-scene
    /// parent choice and the shared retryObj guard.
    /// </summary>
    public void MakePostRetryPopup2(NetworkManager.NetworkRequest request, Dictionary<string, string> param, Action<NetworkManager.NetworkRequest, Dictionary<string, string>> action, string title, string detail)
    {
        if (retryObj != null)
        {
            return;
        }

        retryObj = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = retryObj.GetComponent<RectTransform>();

        //バトルだった場合は親を変更
        rt.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Battle) ? Singleton<Battle.BattleUIController>.Instance.GetRetryPopUpParent() : Singleton<GameUIManager>.Instance.Canvas.transform);

        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = retryObj.GetComponent<PopupObjects>();

        com.titleText.text = title;
        com.detailText.text = detail;

        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
        var negative = com.negativeBtn;
        //二度押し防止のため、ボタンを押したらクローズボタンが押せないようにしている
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .First()
                .TakeUntil(negative.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        action(request, param);
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
        }

        if (negative != null)
        {
            negative.OnClickAsObservable()
                .First()
                .TakeUntil(positive.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(
           this,
           delegate ()
           {
               StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
           }
        );

        NowPopup = retryObj;
    }


    /// <summary>
    /// リトライポップアップ（アセットロード用）
    /// </summary>
    /// <param name="request"></param>
    /// <param name="action"></param>
    public void MakeAssetRetryPopup(NetworkManager.NetworkRequest request, Action<NetworkManager.NetworkRequest> action)
    {
        // Retry dialog for asset loading. Its detail text reports a timeout, and its flow matches
        // the GET retry dialog, including the shared retryObj guard.
        if (retryObj != null)
        {
            return;
        }

        retryObj = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = retryObj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = retryObj.GetComponent<PopupObjects>();

        com.titleText.text = "リトライ";
        com.detailText.text = "タイムアウトしました。";

        //--------------------------------------
        // ボタン生成２つ
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "リトライ";
        var negative = com.negativeBtn;
        //二度押し防止のため、ボタンを押したらクローズボタンが押せないようにしている
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .First()
                .TakeUntil(negative.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        action(request);
                        Destroy(retryObj);
                        retryObj = null;
                    });
                });
        }

        if (negative != null)
        {
            negative.OnClickAsObservable()
                .First()
                .TakeUntil(positive.OnClickAsObservable())
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }
        );

        NowPopup = retryObj;
    }

    /// <summary>
    /// 仮置きバージョン不一致ポップアップ
    /// </summary>
    public void MakeWrongVersion(string titleText, string detailText)
    {
        // Dead-end dialog. Both the button and back input start the logo coroutine, and this
        // method never destroys the dialog.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = titleText;
        com.detailText.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        // Relabels the button so the to-title wording replaces the prefab's default.
        positive.transform.FindChild("Text").GetComponent<Text>().text = "タイトルへ";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        // Clearing the whole back-button list before registering leaves this as the only back
        // handler, so back input cannot reach the screen underneath the dialog.
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }

    /// <summary>
    /// 仮置きメンテナンスポップアップ
    /// </summary>
    public void MakeMaintenance(string titleText, string detailText)
    {
        // Same dead-end shape as MakeWrongVersion, except that the button keeps the prefab's own
        // label.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = titleText;
        com.detailText.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;

        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
        }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }

    /// <summary>
    /// 仮置きBANポップアップ
    /// </summary>
    public void MakeBan(string titleText, string detailText)
    {
        // Flow identical to MakeMaintenance. Only the caller's text distinguishes it.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = titleText;
        com.detailText.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;

        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
        }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }

    /// <summary>
    /// アップデートポップアップ
    /// </summary>
    public void MakeUpdate(string titleText, string detailText, string storeUrl)
    {
        // Update prompt. The button path sets IsGoBackLogo, opens the store URL and clears all
        // back handlers. After the close animation it starts GotoLogo and destroys the dialog.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = titleText;
        com.detailText.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        if (positive != null)
        {
            // The Where filter drops clicks that arrive with two or more touches down or while
            // Escape is held. Because it sits before First(), a dropped click does not use up the
            // single press that First() allows.
            positive.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
                    Application.OpenURL(storeUrl);
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
                        Destroy(pop);
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        // Back input opens the same URL and runs the same post-animation steps. The handler list
        // is not cleared again here, since it was cleared just above this registration.
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
            Application.OpenURL(storeUrl);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
                Destroy(pop);
            });
        }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }

    /// <summary>
    /// 仮置き招待上限ポップアップ
    /// </summary>
    public void MakeInviteLimit(string titleText, string detailText, string inviteUrl)
    {
        // Two-button dialog. Positive opens the invite URL and then closes; negative only closes.
        // Both remove the last back-button entry before their close animation.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = titleText;
        com.detailText.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Application.OpenURL(inviteUrl);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        Destroy(pop);
                    });
                });
        }

        var negative = com.negativeBtn;
        if (negative != null)
        {
            negative.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        Destroy(pop);
                    });
                });
        }

        // Back input closes with the cancel sound and keeps back input disabled until Destroy. It
        // does not open the URL.
        Singleton<BackButtonManager>.Instance.SetEvent(
           this,
           delegate ()
           {
               Singleton<BackButtonManager>.Instance.SetEneble(false);
               com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
               {
                   Singleton<BackButtonManager>.Instance.SetEneble(true);
                   Destroy(pop);
               });
           },SE_NAME.CANCEL
        );

        NowPopup = pop;
    }

    /// <summary>
    /// 共通強制タイトル戻るポップアップ
    /// </summary>
    public void MakeForcedBackTitle()
    {

        // Fixed network-error text with a to-title button label. Otherwise it matches
        // MakeWrongVersion: handler list cleared, then both paths start the logo coroutine.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = "エラー";
        com.detailText.text = "通信エラーが発生しました。\n通信環境が良い場所で行ってください。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "タイトルへ";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }


    /// <summary>
    /// 共通強制マイページ戻るポップアップ
    /// </summary>
    public void MakeForcedBackMypage( string title , string detail )
    {

        // Same shape as MakeForcedBackTitle, but both paths change to the Mypage scene instead of
        // starting the logo coroutine, and the button is labelled for home.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = title;
        com.detailText.text = detail;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "ホームへ";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
            }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }

    /// <summary>
    /// タイトルシーンでのアセット取得失敗時戻るポップアップ
    /// </summary>
    public void MakeForcedBackTitleErrorAsset()
    {
        // Returns while an earlier asset-error dialog from this method is still alive, so a burst
        // of failed downloads yields one dialog.
        if (ForcedBackObj != null)
        {
            return;
        }
        GameObject obj = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        ForcedBackObj = obj;
        RectTransform rt = obj.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = obj.GetComponent<PopupObjects>();
        com.titleText.text = "エラー";
        com.detailText.text = "外部ファイルの取得に失敗しました。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    // Pending asset-bundle loading is cancelled first, then all back handlers are
                    // cleared, then the logo coroutine starts. The back path cancels the load too
                    // but leaves the handler list as it is.
                    Singleton<AssetBundleManager>.Instance.CancelLoad();
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }, SE_NAME.OK_BIG
        );

        NowPopup = obj;
    }

    /// <summary>
    /// 保存容量ポップアップ
    /// </summary>
    public void MakeStorageMax()
    {
        // Storage-full error. It sets IsGoBackLogo and, after the close animation, starts GotoLogo
        // and destroys the dialog. This is the same pair of calls MakeUpdate uses, without opening
        // a URL.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = "エラー";
        com.detailText.text = "端末の容量が不足しています。\n空き容量を確認して再度お試しください。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
                        Destroy(pop);
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                Singleton<GameSceneManager>.Instance.IsGoBackLogo = true;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GotoLogo());
                    Destroy(pop);
                });
            }, SE_NAME.OK_SMALL
        );

        NowPopup = pop;
    }

    /// <summary>
    /// グラフィック設定を変更
    /// </summary>
    /// <returns></returns>
    public IEnumerator ChangeGraphicsQuality()
    {
        // Coroutine that shows a notice and does not finish until the notice is dismissed, so a
        // caller that yields on it pauses until the user responds.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        com.titleText.text = "確認";
        com.detailText.text = "お使いの端末に合わせた設定にて起動を行います。\n※動作が重いと感じる場合は\n「その他＞オプション＞画質設定」をお試し下さい。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        // IsWait is a local captured by both close delegates. Setting it false there ends the wait
        // loop at the bottom on the next frame.
        var IsWait = true;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        Destroy(pop);
                        IsWait = false;
                    });
                });
        }

        // All back handlers are cleared before this one is registered, so back input can only
        // dismiss this notice while it is showing.
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Destroy(pop);
                    IsWait = false;
                });
            }, SE_NAME.OK_SMALL
        );

        NowPopup = pop;//ポップアップに取った値を代入

        // Back input is enabled explicitly before the wait, so the back path can dismiss the
        // notice even if something earlier had disabled it.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        // Polls once per frame. For example, if OK is tapped after 2 seconds at 60 fps, the loop
        // runs about 120 times, plus the frames of the close animation, before the coroutine
        // returns.
        while (IsWait)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// 開発者用エラーポップアップ
    /// </summary>
    public void MakeDevelopmentPopup(string titleText,string errorMessage, string detailText, string messagetext)
    {
        // Uses its own prefab. Like the POST retry dialogs, it is parented to the battle UI's
        // retry parent when the Battle scene is current.
        GameObject pop = GameObject.Instantiate(Resources.Load("DevelopmentPopup")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        //バトルだった場合は親を変更
        rt.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Battle) ? Singleton<Battle.BattleUIController>.Instance.GetRetryPopUpParent() : Singleton<GameUIManager>.Instance.Canvas.transform);

        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;

        var videoStartInitializeFailureText = com.titleText;
        var videoStartInitializeFailureError = com.detailText;

        videoStartInitializeFailureText.text = titleText;
        // The body order differs from the parameter order: messagetext first, then errorMessage,
        // then detailText, each on its own line. Called with title, "E1", "D", "M", the body reads
        // M, E1, D on three lines.
        videoStartInitializeFailureError.text = messagetext + "\n" +errorMessage+"\n"+detailText ;

        // Both the button and back input clear all back handlers' path to the logo coroutine. The
        // dialog itself is left in place.
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.ButtonListClear();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
            }, SE_NAME.OK_BIG
        );
        NowPopup = pop;
    }

    /// <summary>
    /// エラーポップアップ
    /// callbackがnull以外の場合,ポップアップを押したらコールバックを実行する。
    /// (ポップアップを押したらホームへ行くわけではない)
    /// </summary>
    public void MakeErrorPopUp(string titleText, string detailText, UnityAction callback = null)
    {
        // Error dialog whose close runs an optional callback instead of navigating anywhere. The
        // button and back input both disable back input during the close animation.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        var button = com.positiveBtn;
        var text = com.titleText;
        var errotext = com.detailText;
        text.text = titleText;
        errotext.text = detailText;

        if (button != null)
        {
            button.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                    {
                        // The callback runs before back input is re-enabled and before Destroy, so
                        // it may open a follow-up dialog while this one still exists.
                        if (callback != null)
                        {
                            callback();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(pop);
                        // Clearing pop only changes the local captured by both handlers. NowPopup
                        // still holds the reference, which Unity then compares as null.
                        pop = null;
                    });
                });
        }

        //--------------------------------------
        //戻るボタン
        //--------------------------------------
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            // Back input is switched off for the animation and restored after the callback, so the
            // callback also runs with back input off on this path.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                if (callback != null)
                {
                    callback();
                }
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(pop);
                pop = null;
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }

    /// <summary>
    /// エラーポップアップ共通
    /// </summary>
    public void MakeOtherErrorPopUp(string titleText, string detailText, UnityAction callback = null)
    {
        // Both the button and back input start the logo coroutine, and the button first removes
        // the last back-button entry. The dialog is not destroyed in this method.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        var button = com.positiveBtn;
        var text = com.titleText;
        var errotext = com.detailText;
        text.text = titleText;
        errotext.text = detailText;


        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        if (button != null)
        {
            button.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }


        //--------------------------------------
        //戻るボタン
        //--------------------------------------
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }


    /// <summary>
    /// エラーポップアップ(不明なエラー)
    /// </summary>
    public void MakeUnkwonErrorPopUp(string titleText, string detailText)
    {
        // Same flow as MakeOtherErrorPopUp: both paths start the logo coroutine and the dialog is
        // left in place.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();
        
        var button = com.positiveBtn;
        var text = com.titleText;
        var errotext = com.detailText;

        text.text = titleText;
        errotext.text = detailText;

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        if (button != null)
        {
            button.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                });
        }

        //--------------------------------------
        //戻るボタン
        //--------------------------------------
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }

    /// <summary>
    /// ユーザー名に使用不可文字列を使っていた場合のポップアップ
    /// オンラインとオフラインの両方
    /// </summary>
    /// <param name="parent"></param>
    public void MakeUserNameNgPopup(Transform parent, UnityAction callback)
    {
        // Parented under the supplied transform rather than the canvas. On close, Destroy is
        // called before the callback. Unity destroys the object only at the end of the frame, so
        // the callback still runs while it exists.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(parent.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";
        com.detailText.text = "入力頂いた名前の中にNGワードが\n含まれており*に変換致しました。\n\n※このまま登録することも可能ですが\n変更される事を推奨しております。";

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        // The OK label is set in code, so the prefab's default text is not shown.
        positive.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                    {
                        Destroy(pop);
                        // On the button path the back-button entry is removed inside the
                        // post-animation delegate, after Destroy has been requested.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        if (callback != null)
                        {
                            callback();
                        }
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                Destroy(pop);
                if (callback != null)
                {
                    callback();
                }
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }

    /// <summary>
    /// 1ボタンポップアップ
    /// </summary>
    public void MakeSmallOneButtonPopup(string title, string message, System.Action buttonAction = null, bool isButtonClear = true, Transform parent = null)
    {
        // Small one-button dialog. It closes through DeletePopupAfterAnim using the Animator on a
        // child named Root, instead of through closeAnim.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Small")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent((parent == null) ? Singleton<GameUIManager>.Instance.Canvas.transform : parent);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = title;
        com.detailText.text = message;

        Animator anim = null;
        // GetComponentsInChildren includes the popup's own transform and skips inactive children
        // by default, so the first active Transform named Root in depth-first order wins. If none
        // matches, anim stays null and the close action runs with no delay.
        Transform[] trans = pop.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == "Root")
            {
                anim = tran.GetComponent<Animator>();
                break;
            }
        }

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (buttonAction != null)
                        {
                            buttonAction();
                        }

                        // isConnect is cleared after the caller's action on both the button path
                        // and the back path.
                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        // The back handler is registered with the PopupObjects component as owner, not this
        // controller, and plays the small OK sound.
        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            DeletePopupAfterAnim(anim, delegate ()
            {
                Destroy(pop);
                pop = null;
                if (buttonAction != null)
                {
                    buttonAction();
                }

                Singleton<GameDataManager>.Instance.isConnect = false;
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }

    /// <summary>
    /// 1ボタンポップアップ
    /// </summary>
    public GameObject MakeOneButtonPopup(string title, string message, System.Action buttonAction = null, bool isButtonClear = true, Transform parent = null)
    {
        // Medium-size version of the one-button dialog that also returns the instance. The back
        // path runs buttonAction and clears isConnect before Destroy, the reverse of the button
        // path's order.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent((parent == null) ? Singleton<GameUIManager>.Instance.Canvas.transform : parent);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = title;
        com.detailText.text = message;

        Animator anim = null;
        Transform[] trans = pop.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == "Root")
            {
                anim = tran.GetComponent<Animator>();
                break;
            }
        }

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        // Label forced to OK, as in the small variant.
        positive.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (buttonAction != null)
                        {
                            buttonAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            DeletePopupAfterAnim(anim, delegate ()
            {
                if (buttonAction != null)
                {
                    buttonAction();
                }

                Singleton<GameDataManager>.Instance.isConnect = false;
                Destroy(pop);
                pop = null;
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;

        return pop;
    }

    /// <summary>
    /// キャッシュクリア用のポップアップ
    /// </summary>
    public GameObject MakeCacheClearingPopup(string title, string message, System.Action buttonAction = null, bool isButtonClear = true, Transform parent = null)
    {
        // Builds and places the dialog and sets its text only. No button subscription or back
        // handler is attached, so closing it is left to whoever holds the returned object.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Small")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent((parent == null) ? Singleton<GameUIManager>.Instance.Canvas.transform : parent);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = title;
        com.detailText.text = message;

        NowPopup = pop;

        return pop;
    }

    /// <summary>
    /// 2ボタンポップアップ
    /// </summary>
    public void MakeTwoButtonPopup(string title, string message, string positiveButtonStr = "はい", string negativeButtonStr = "いいえ", System.Action positiveAction = null, System.Action negativeAction = null)
    {
        // Default labels apply when the caller omits them. Back input behaves like the negative
        // button, running negativeAction with the cancel sound.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = title;
        com.detailText.text = message;

        Animator anim = null;

        // Same Root lookup as the one-button dialogs. With no active Root child, both buttons
        // close immediately without waiting for an animation.
        Transform[] trans = pop.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == "Root")
            {
                anim = tran.GetComponent<Animator>();
                break;
            }
        }

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = positiveButtonStr;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (positiveAction != null)
                        {
                            positiveAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        var negative = com.negativeBtn;
        negative.transform.FindChild("Text").GetComponent<Text>().text = negativeButtonStr;
        if (negative != null)
        {
            negative.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    // The negative button disables back input before the animation and restores it
                    // only after negativeAction and before isConnect is cleared.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (negativeAction != null)
                        {
                            negativeAction();
                        }

                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            DeletePopupAfterAnim(anim, delegate ()
            {
                Destroy(pop);
                pop = null;

                if (negativeAction != null)
                {
                    negativeAction();
                }

                Singleton<GameDataManager>.Instance.isConnect = false;
            });
        }, SE_NAME.CANCEL);

        NowPopup = pop;
    }

    /// <summary>
    /// 確認ポップアップ（タイムアウト）
    /// </summary>
    /// <param name="negativeButtonStr"></param>
    /// <param name="positiveAction"></param>
    /// <param name="negativeAction"></param>
    public void MakeTimeoutPopup(string negativeButtonStr = "いいえ", System.Action positiveAction = null, System.Action negativeAction = null)
    {
        // Timeout confirmation with fixed title, fixed detail and a fixed yes label. Only the
        // negative label can be changed by the caller.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = "タイムアウト";
        com.detailText.text = "外部ファイル取得時にタイムアウトしました。\nリトライしますか？";

        Animator anim = null;

        Transform[] trans = pop.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == "Root")
            {
                anim = tran.GetComponent<Animator>();
                break;
            }
        }

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "はい";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (positiveAction != null)
                        {
                            positiveAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        var negative = com.negativeBtn;
        negative.transform.FindChild("Text").GetComponent<Text>().text = negativeButtonStr;
        if (negative != null)
        {
            negative.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (negativeAction != null)
                        {
                            negativeAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        // Back input behaves like the negative button, running negativeAction and clearing
        // isConnect, with the cancel sound.
        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            DeletePopupAfterAnim(anim, delegate ()
            {
                Destroy(pop);
                pop = null;

                if (negativeAction != null)
                {
                    negativeAction();
                }

                Singleton<GameDataManager>.Instance.isConnect = false;
            });
        }, SE_NAME.CANCEL);

        NowPopup = pop;
    }

    /// <summary>
    /// Two-button dialog whose labels are both required parameters. Its close flow follows
    /// MakeTwoButtonPopup.
    /// </summary>
    public void MakeTwoButtonTextChangePopup(string title, string message, string positiveBtnText, string negativeBtnText, System.Action positiveAction = null, System.Action negativeAction = null)
    {
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = title;
        com.detailText.text = message;

        Animator anim = null;

        Transform[] trans = pop.GetComponentsInChildren<Transform>();
        foreach (Transform tran in trans)
        {
            if (tran.name == "Root")
            {
                anim = tran.GetComponent<Animator>();
                break;
            }
        }

        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = positiveBtnText;
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        Destroy(pop);
                        pop = null;

                        if (positiveAction != null)
                        {
                            positiveAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        var negative = com.negativeBtn;
        negative.transform.FindChild("Text").GetComponent<Text>().text = negativeBtnText;
        if (negative != null)
        {
            negative.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    DeletePopupAfterAnim(anim, delegate ()
                    {
                        // The negative path removes the last back-button entry inside the
                        // post-animation delegate, before Destroy and negativeAction.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Destroy(pop);
                        pop = null;

                        if (negativeAction != null)
                        {
                            negativeAction();
                        }

                        Singleton<GameDataManager>.Instance.isConnect = false;
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            DeletePopupAfterAnim(anim, delegate ()
            {
                Destroy(pop);
                pop = null;

                if (negativeAction != null)
                {
                    negativeAction();
                }

                Singleton<GameDataManager>.Instance.isConnect = false;
            });
        }, SE_NAME.CANCEL);

        NowPopup = pop;
    }

    /// <summary>
    /// Atom用ポップアップ
    /// </summary>
    /// <param name="title"></param>
    /// <param name="message"></param>
    /// <param name="action"></param>
    public void MakeAtomPopup(string title, string message, Action action)
    {
        // One-button dialog for a caller-supplied action. The action is invoked without a null
        // check on both the button path and the back path, so callers must pass a delegate.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();


        com.titleText.text = title;
        com.detailText.text = message;


        //--------------------------------------
        //ボタン生成
        //--------------------------------------
        var positive = com.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "OK";
        if (positive != null)
        {
            positive.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                    {
                        action();
                        Destroy(pop);
                        pop = null;
                    });
                });
        }

        Singleton<BackButtonManager>.Instance.SetEvent(com, delegate ()
        {
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
            {
                action();
                Destroy(pop);
                pop = null;
            });
        }, SE_NAME.OK_SMALL);

        NowPopup = pop;
    }

    
    /// <summary>
    /// Offers to resume an interrupted battle. Yes resumes it, after an event-time check for some
    /// quests. No and back input discard the saved return data and go to Mypage.
    /// </summary>
    public void MakeBattleReturnPopup()
    {
        GameObject pop = GetPopup("BattleReturnPopup");
        var com = pop.GetComponent<PopupObjects>();
        // buttonDown is one local shared by the yes, no and back handlers. The first of them to
        // run sets it, and the others return at once. This stops a yes and a back press from both
        // starting scene changes.
        var buttonDown = false;

        //「はい」が押されたら
        com.positiveBtn.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                if(buttonDown)
                {
                    return;
                }
                buttonDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
                {
                    var questData = Singleton<GameDataManager>.Instance.GetQuestData();
                    // Only quests with questType 4 get the event-time check. When eventType is
                    // 2000 the check is keyed by difficulty, otherwise by questId. For example,
                    // difficulty 7 with eventType 2000 calls CheckEventTime(7, (EventType)2000). A
                    // failed check swaps this dialog for the event-end dialog and skips the
                    // resume.
                    if ( questData.questType == 4 )
                    {
                        if ( questData.eventType == 2000 )
                        {
                            if ( !EventTimeManager.CheckEventTime( questData.difficulty , ( GameDataManager.EventType )questData.eventType ) )
                            {
                                MakeReturnBattleEventEndPopup( questData.eventType == 1000 );
                                Destroy( pop );
                                return;
                            }
                        }
                        else
                        {
                            if ( !EventTimeManager.CheckEventTime( questData.questId , ( GameDataManager.EventType )questData.eventType ) )
                            {
                                MakeReturnBattleEventEndPopup( questData.eventType == 1000 );
                                Destroy( pop );
                                return;
                            }
                        }
                    }

                    // The quest data's previous-scene type is copied into the lobby's
                    // previous-scene field before ReturnBattle runs.
                    Singleton<GameDataManager>.Instance.lobby_prev_scene_name = ( SCENE_NAME )questData.prevSceneType;
                    // The dialog is passed along so ReturnBattle destroys it only after the resume
                    // has been started.
                    StartCoroutine(ReturnBattle(pop));
                });
            }
            ).AddTo(pop);

        //「いいえ」が押されたら
        com.negativeBtn.OnClickAsObservable()
            .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ =>
            {
                if(buttonDown)
                {
                    return;
                }
                buttonDown = true;
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
                {
                    // Declining discards both the solo return data and the saved room name, then
                    // changes to Mypage and destroys the dialog.
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }).AddTo(pop);
        
        //戻るボタンが押されたら
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate()
            {
                // Back input is guarded by the same buttonDown flag. It does not call
                // DeleteLastEvent, and it otherwise matches the no path.
                if(buttonDown)
                {
                    return;
                }
                buttonDown = true;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
                {
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }
        );
        
    }



    /// <summary>
    /// Waits for master data if needed, then resumes solo or multiplayer play according to the
    /// saved solo-battle data, and finally destroys the dialog.
    /// </summary>
    private IEnumerator ReturnBattle( GameObject popup )
    {
        // A loading window is shown only while master data is still missing. It polls each frame
        // until CacheManager reports every master loaded, then removes the window.
        if ( !CacheManager.IsAllMasterLoaded() )
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Load );
            while ( !CacheManager.IsAllMasterLoaded() )
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }


        // A saved PlayerNum of 0 selects the solo resume. Any other value rejoins the last
        // multiplayer room.
        if ( Singleton<Battle.ReturnSoloBattleManager>.Instance.GetReturnSoloBattleData().PlayerNum == 0 )
        {
            Singleton<Battle.ReturnSoloBattleManager>.Instance.ReturnSoloBattle();
        }
        else
        {
            PhotonSingleton<ReturnMultiBattleManager>.Instance.ReturnLastRoom();
        }

        Destroy(popup);
    }

    /// <summary>
    /// ボスバトル時のイベント終了ポップアップ
    /// </summary>
    private void MakeReturnBattleEventEndPopup(bool isRaidBattle)
    {
        // Ends a resume attempt whose event has closed. Both the button and back input discard the
        // return data and go to Mypage.
        GameObject pop = GameObject.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        var com = pop.GetComponent<PopupObjects>();

        com.titleText.text = "確認";

        // isRaidBattle only picks the detail text. The rest of the flow is the same either way.
        if ( isRaidBattle )
        {
            com.detailText.text = "現在レイドボスは出現しておりません。";
        }
        else
        {
            com.detailText.text = "イベントが終了しました。";
        }


        var button = com.positiveBtn;

        if (button != null)
        {
            button.OnClickAsObservable()
                //二回押したときの防止
                .First()
                .Subscribe(_ =>
                {
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
        }

        // The list is cleared before registering so back input reaches only this dialog.
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
        {
            Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
            PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
            Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
            Destroy(pop);
        }, SE_NAME.OK_BIG
        );

        NowPopup = pop;
    }



    /// <summary>
    /// Offers to resume an interrupted adventure. Unlike MakeBattleReturnPopup, it has no shared
    /// guard flag and no touch filter on its buttons.
    /// </summary>
    public void MakeAdvReturnPopup()
    {
        GameObject pop = GetPopup("BattleReturnPopup");
        var com = pop.GetComponent<PopupObjects>();
        //「はい」が押されたら
        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    StartCoroutine(ReturnAdv(pop));
                });
            }
             ).AddTo(pop);
        //「いいえ」が押されたら
        com.negativeBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    // Declining deletes the adventure return data and the solo return data, then
                    // changes to Mypage and destroys the dialog.
                    Singleton<Adventure.AdventureReturnController>.Instance.DeleteData();
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }
         ).AddTo(pop);
        //戻るボタンが押されたら
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                // Back input deletes the adventure return data and changes to Mypage.
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<Adventure.AdventureReturnController>.Instance.DeleteData();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }
        );
    }



    /// <summary>
    /// Resumes an adventure. For solo quests it first asks the server to restore the battle. Any
    /// failure shows the return-error dialog; otherwise it changes to the Adventure scene. Every
    /// exit removes the loading window and destroys the prompt dialog.
    /// </summary>
    private IEnumerator ReturnAdv(GameObject popup)
    {
        //キャッシュのデータが取れていなければ
        if (!CacheManager.IsAllMasterLoaded())
        {
            // The loading window is opened in both branches: before polling when master data is
            // still loading, and at once when it is already loaded.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            while (!CacheManager.IsAllMasterLoaded())
            {
                yield return 0;
            }
        }
        else
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        }

        Dictionary<string, string> queryParams = new Dictionary<string, string>();
        string url = string.Empty;

        bool isError = false;
        bool isRaidEnd = false;

        //クエストデータ取得
        GameDataManager.QuestData CurrentQuestData = Singleton<GameDataManager>.Instance.GetQuestData();
        // Both the quest data and the saved solo-battle data are read once here and used for the
        // whole request.
        Battle.ReturnSoloBattleManager.ReturnSoloBattleData ReturnSoloBattleData = Singleton<Battle.ReturnSoloBattleManager>.Instance.GetReturnSoloBattleData();

        //出撃したクエストが新クエストかコンティニュークエストの判定
        if (!ReturnSoloBattleData.IsMultiQuest && CurrentQuestData.single_multi == 0)
        {
            //ストーリー再戦か
            if (CurrentQuestData.questType == 1)
            {
                // Only a quest that is not marked multi in the saved data and has single_multi 0
                // reaches the server call. The endpoint and query keys depend on questType. For
                // questType 2 with difficulty 3 and questId 12, the url becomes
                // api/step/battle/return with dif=3 and sid=12.
                url = "api/quest/story/return";
                queryParams.Add("zid", CurrentQuestData.zoneId.ToString());
            }
            //続きからのストーリーかチャレンジ
            else if (CurrentQuestData.questType == 2)
            {
                url = "api/step/battle/return";
                queryParams.Add("dif", CurrentQuestData.difficulty.ToString());
                queryParams.Add("sid", CurrentQuestData.questId.ToString());
            }
            //イベントのソロバトル再戦
            else if( CurrentQuestData.questType == 4 && CurrentQuestData.eventType == 5 )
            {
                // In this branch, difficulty goes under qid, questId under eid, and the shard
                // index and room id under sid and rid.
                queryParams.Add( "qid" , CurrentQuestData.difficulty.ToString() );
                queryParams.Add( "eid" , CurrentQuestData.questId.ToString() );
                queryParams.Add( "sid" , CurrentQuestData.shardIndex.ToString() );
                queryParams.Add( "rid" , CurrentQuestData.roomId.ToString() );
                url = "api/quest/event/multi/guest/start";
            }
            //新クエスト
            else if( CurrentQuestData.questType == 5 )
            {
                url = "api/quest/experience/return";
                queryParams.Add("zid", CurrentQuestData.questId.ToString());
            }

            //Continueクエストのとき
            if (url == string.Empty)
            {
                // An empty url means no questType branch matched. The loading window is removed,
                // the error dialog is shown and this prompt destroyed, and no request is sent.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                //通信エラーでリターンバトルにて失敗
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                Destroy(popup);
                yield break;
            }

            // Every request built above carries these three effect parameters, each set to 0.
            queryParams.Add("effect1", "0");
            queryParams.Add("effect2", "0");
            queryParams.Add("effect3", "0");

            // Waits for the server call. The response callback sets isRaidEnd when Error is
            // exactly "RaidEnd" and isError for any other non-null error. A null Error leaves both
            // false.
            yield return StartCoroutine(Singleton<BattleConnectData>.Instance.LoadFromServer(url, queryParams, true, delegate (NetworkManager.NetworkResponse res)
            {
                if (res.Error != null)
                {
                    if (res.Error != "RaidEnd")
                    {
                        isError = true;
                    }
                    else
                    {
                        isRaidEnd = true;
                    }
                }
            }, false));

            // Both failure flags lead to the same error dialog. Each path removes the loading
            // window and destroys the prompt before stopping the coroutine.
            if (isError)
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                //通信エラーでリターンバトルにて失敗
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                Destroy(popup);
                yield break;
            }
            if ( isRaidEnd )
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeBattleReturnErrorPopup();
                Destroy(popup);
                yield break;
            }
        }
        

        //アドベンチャーシーンに遷移
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // Reached straight away for multi quests, and for solo ones only after a call without
        // error.
        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Adventure);
        Destroy(popup);
    }


    /// <summary>
    /// バトルリターン用のエラーポップアップ
    /// </summary>
    public void MakeBattleReturnErrorPopup()
    {
        // Error dialog for a failed resume. The button and back input both discard the solo and
        // multiplayer return data, then change to Mypage.
        GameObject pop = GetPopup("BattleReturnErrorPopup");
        var com = pop.GetComponent<PopupObjects>();
        //「はい」が押されたら
        com.positiveBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }
             ).AddTo(pop);
        //戻るボタンが押されたら
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            delegate ()
            {
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate ()
                {
                    Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();
                    PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
                    Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Mypage );
                    Destroy(pop);
                });
            }
        );
    }


    //---------------------------------------------------
    //チュートリアル用
    //---------------------------------------------------
    /// <summary>
    /// 注目させるポップアップ
    /// </summary>
    /// <param name="type"></param>
    public void MakeTutoFocus(TutorialFocusController.TYPE type)
    {
        // Replaces any focus overlay already held. The new one is placed under the canvas and told
        // which target to highlight through SetFocusObj.
        if (tutoFocus != null)
        {
            Destroy(tutoFocus);
        }

        tutoFocus = null;

        var obj = Instantiate(TutoFocus);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        //RectTransform
        Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one );

        var controller = obj.GetComponent<TutorialFocusController>();

        controller.SetFocusObj(type);

        tutoFocus = obj;
    }

    public void DeleteTutoFocus()
    {
        // StartCoroutine runs the body up to its first yield immediately, so the focus object is
        // destroyed and the field cleared before this method returns.
        StartCoroutine(DeleteTutoFocusCoroutine());
    }

    IEnumerator DeleteTutoFocusCoroutine()
    {
        if (tutoFocus != null)
        {
            Destroy(tutoFocus);
        }

        tutoFocus = null;

        yield return 0;
    }

    public void MakeTutoArrow(Vector3 pos)
    {
        if (tutoArrow != null)
        {
            Destroy(tutoArrow);
        }

        tutoArrow = null;

        // Uses the caller's position as the arrow's local position under the canvas.
        var obj = Instantiate(TutoArrow);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;

        // Sets the arrow Animator's TutorialArrowFlag integer before the instance is stored in
        // tutoArrow.
        obj.GetComponent<Animator>().SetInteger("TutorialArrowFlag", 2);

        tutoArrow = obj;
    }

    public void DeleteTutoArrow()
    {
        // As with the focus overlay, the destroy happens synchronously inside StartCoroutine,
        // before the coroutine's single one-frame yield.
        StartCoroutine(DeleteTutoArrowCoroutine());
    }

    IEnumerator DeleteTutoArrowCoroutine()
    {
        if (tutoArrow != null)
        {
            Destroy(tutoArrow);
        }

        tutoArrow = null;

        yield return 0;
    }

    /// <summary>
    /// Replaces any window held in tutoWindow and fills the new one by walking all active
    /// descendants and matching exact names.
    /// </summary>
    public void MakeTutoWindow(string title, string message, Vector3 pos, bool isNextTapOff = false)
    {
        if (tutoWindow != null)
        {
            Destroy(tutoWindow);
        }

        tutoWindow = null;

        var obj = Instantiate(TutoWindow);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;

        // Every active child named Text gets the message, so a prefab with several such children
        // shows the message in each of them. The Root child's Animator is stored and its
        // TutoWindowFlag raised to play the open animation.
        var children = obj.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            if (child.name == "Text")
            {
                child.GetComponent<Text>().text = message;
            }
            else if (child.name == "TitleText")
            {
                child.GetComponent<Text>().text = title;
            }
            else if (child.name == "Root")
            {
                tutoWindowAnim = child.GetComponent<Animator>();
                tutoWindowAnim.SetBool("TutoWindowFlag", true);
            }
            else if (child.name == "NextTap")
            {
                // NextTap is only hidden when isNextTapOff is true. Otherwise the prefab's own
                // active state is left untouched.
                if (isNextTapOff)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        tutoWindow = obj;
    }

    /// <summary>
    /// Same as MakeTutoWindow, using the second window prefab and also resizing a child named Base.
    /// It shares tutoWindow and tutoWindowAnim with MakeTutoWindow, so each replaces the other's
    /// window.
    /// </summary>
    public void MakeTutoWindow2( string title , string message , Vector3 pos , bool isNextTapOff = false  )
    {
        if ( tutoWindow != null )
        {
            Destroy( tutoWindow );
        }

        tutoWindow = null;

        var obj = Instantiate( TutoWindow2 );

        obj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;

        var children = obj.GetComponentsInChildren<Transform>();
        foreach ( var child in children )
        {
            if ( child.name == "Text" )
            {
                child.GetComponent<Text>().text = message;
            }
            else if ( child.name == "TitleText" )
            {
                child.GetComponent<Text>().text = title;
            }
            else if ( child.name == "Root" )
            {
                tutoWindowAnim = child.GetComponent<Animator>();
                tutoWindowAnim.SetBool( "TutoWindowFlag" , true );
            }
            else if ( child.name == "Base" )
            {
                var baseObj = child.GetComponent<RectTransform>();
                var baseSizeDelta = baseObj.sizeDelta;
                // Base is widened to 800 units, and its current height is kept.
                baseObj.sizeDelta = new Vector2(800, baseSizeDelta.y);
            }
            else if ( child.name == "NextTap" )
            {
                if ( isNextTapOff )
                {
                    child.gameObject.SetActive( false );
                }
            }
        }

        tutoWindow = obj;
    }

    public void DeleteTutoWindow()
    {
        // Unlike the focus and arrow deletes, this one spans 0.3 seconds, so the window is still
        // present when the call returns.
        StartCoroutine(DeleteTutoWindowCoroutine());
    }

    /// <summary>
    /// The close animation is given 0.3 seconds before Destroy. Only the window present when the
    /// call starts is destroyed; a window made during that wait is kept.
    /// </summary>
    IEnumerator DeleteTutoWindowCoroutine()
    {
        var window = tutoWindow;
        // If no window was ever made, tutoWindowAnim is null, and only the wait and the null
        // checks run.
        if (tutoWindowAnim != null)
        {
            tutoWindowAnim.SetBool("TutoWindowFlag", false);
        }

        yield return new WaitForSeconds(0.3f);

        if (window != null)
        {
            Destroy(window);
        }

        if (tutoWindow == window)
        {
            tutoWindow = null;
        }
    }

    /// <summary>
    /// Replaces any held alert, places the new one at the canvas centre, sets its message, and
    /// raises AlertFlag on its Root Animator.
    /// </summary>
    public void MakeTutoAlert(string message)
    {
        if (tutoAlert != null)
        {
            Destroy(tutoAlert);
        }

        tutoAlert = null;

        var obj = Instantiate(TutoAlert);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;

        var children = obj.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            if (child.name == "Text")
            {
                child.GetComponent<Text>().text = message;
            }
            else if (child.name == "Root")
            {
                tutoAlertAnim = child.GetComponent<Animator>();
                tutoAlertAnim.SetBool("AlertFlag", true);
            }
        }

        tutoAlert = obj;
    }

    public void DeleteTutoAlert()
    {
        StartCoroutine(DeleteTutoAlertCoroutine());
    }

    IEnumerator DeleteTutoAlertCoroutine()
    {
        // Same capture-and-compare pattern as the window delete: an alert made during the 0.3
        // second wait is neither destroyed nor unreferenced by this coroutine.
        var alert = tutoAlert;
        if (tutoAlertAnim != null)
        {
            tutoAlertAnim.SetBool("AlertFlag", false);
        }

        yield return new WaitForSeconds(0.3f);

        if (alert != null)
        {
            Destroy(alert);
        }

        if (tutoAlert == alert)
        {
            tutoAlert = null;
        }
    }

    /// <summary>
    /// イベント用のアイテムリソースを載せたポップアップを開く
    /// </summary>
    /// <param name="popupPrefab"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    public GameObject OpenEventItemPop( GameObject popupPrefab , Transform parent )
    {
        // Instantiates a caller-supplied prefab under a caller-supplied parent and returns it. The
        // prefab must carry a PopupObjects component with a negative button and a close Animator.
        var popup = GameObject.Instantiate( popupPrefab );
        popup.transform.SetParent( parent );

        Singleton<GameUIManager>.Instance.InitRectTransform( popup , Vector3.one );

        // The close button does not close the popup itself. It calls PushBackButton, which routes
        // through the back handler registered below, so both inputs share one close path.
        var popupObj = popup.GetComponent<PopupObjects>();

        //閉じるボタン
        popupObj.negativeBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ => Singleton<BackButtonManager>.Instance.PushBackButton());

        //戻るボタン
        Singleton<BackButtonManager>.Instance.SetEvent(
            popupObj ,
            delegate ()
            {
                // Back input and the whole event system are switched off for the close animation,
                // so no UI clicks land during it. Both are restored inside the completion
                // delegate, around the Destroy.
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

                popupObj.closeAnim.WaitBooleanEndEvent( "PopupFlag" , false , delegate ()
                {
                    Singleton<GameSceneManager>.Instance.SetEventSystemEneble( true );

                    UnityEngine.Object.Destroy( popup );

                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            }
        );

        return popup;
    }

    /// <summary>
    /// Shared placement helper used by the return dialogs. It does the same load, parent-to-canvas
    /// and reset steps that the other builders repeat inline, and returns the instance without
    /// setting NowPopup.
    /// </summary>
    GameObject GetPopup(string popupName)
    {
        GameObject pop = GameObject.Instantiate(Resources.Load(popupName)) as GameObject;
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        return pop;
    }

    /// <summary>
    /// Starts the close coroutine on this controller, so the action is skipped if this controller
    /// is destroyed or disabled before the 0.3 second wait ends.
    /// </summary>
    public void DeletePopupAfterAnim(Animator anim, Action action)
    {
        StartCoroutine(DeletePopupAfterAnimCoroutine(anim, action));
    }

    IEnumerator DeletePopupAfterAnimCoroutine(Animator anim, Action action)
    {
        // With an Animator, the event system is disabled, PopupFlag is cleared, and the coroutine
        // waits a fixed 0.3 seconds before re-enabling input. With a null Animator the action runs
        // at once in the same frame.
        if (anim != null)
        {
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
            anim.SetBool("PopupFlag", false);
            yield return new WaitForSeconds(0.3f);
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
        }

        // The action runs after input has been re-enabled, so anything it opens can receive clicks
        // straight away.
        action();
    }
}
