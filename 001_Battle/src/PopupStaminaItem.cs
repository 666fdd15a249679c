/*
 * Drives the stamina-recovery popup. SetStaminaItem wires the select popup's cancel button, two
 * item buttons, a point-recovery button and a back-button handler. Choosing an item creates a
 * confirm popup through SeleceRecoveryItem, CreatePopup and UseRecoverItem, and that popup's Yes
 * button starts the StaminaHeal coroutine; the point button leads to StaminaHealPoint through
 * SetHealConnect. The isButton field is shared by every handler as an input lock, and click
 * filters drop input while it is true. Both coroutines wait on a server request, show a completion
 * popup, close the select and confirm popups, and end with EndNextAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
public class PopupStaminaItem : MonoBehaviour
{
    /// <summary>
    /// Input lock read by the button filters. It is set true while a request or close animation is
    /// running and reset to false when the confirm popup may take input again.
    /// </summary>
    private bool isButton = false;

    /// <summary>
    /// The current confirm popup. It is replaced on each item choice and destroyed by
    /// DeleteCheckPopup or by the confirm popup's close callbacks.
    /// </summary>
    private GameObject CheckPopUp;

    private PopupItemSelectController select;

    /// <summary>
    /// PopupObjects of CheckPopUp. The close helpers and the confirm-button handlers read it, so it
    /// must be set before they run.
    /// </summary>
    private PopupObjects pObj;

    public void SetStaminaItem()
    {

        isButton = false;
        // The controller is fetched from this same GameObject, so this component must sit next to
        // a PopupItemSelectController.
        select = transform.gameObject.GetComponent<PopupItemSelectController>();
        // Select reads isButton at click time. A click passes only when input is unlocked, fewer
        // than two touches are down and Escape is not held. First without Repeat means cancel acts
        // only once.
        select.CancelButton.OnClickAsObservable().Select(_ => isButton).Where(x => x == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            select.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                delegate ()
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(gameObject);
                    Singleton<GameUIManager>.Instance.isCanSwipe = true;
                });
        });
        // UseButton[0] maps to item id 2 and UseButton[1] to item id 1. Each is wired only when
        // the user holds at least one of that item, so an unheld item's button gets no handler.
        if(IsHaveItem(2))
        {
            // First().Repeat() re-subscribes after each accepted click, so the button stays live
            // until select is destroyed by TakeUntilDestroy.
            select.UseButton[0].GetComponent<Button>().onClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(select).Subscribe(_ =>
           {
               SeleceRecoveryItem(select, 2);
           });
        }
        if(IsHaveItem(1))
        {
            select.UseButton[1].GetComponent<Button>().onClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(select).Subscribe(_ =>
           {
               SeleceRecoveryItem(select, 1);
           });
        }
        // The third button is always wired. It opens the not-enough-stamina popup in mode 1 with
        // SetHealConnect as its callback, then keeps the returned check object as CheckPopUp so
        // that DeleteCheckPopup can close it later.
        select.UseButton[2].GetComponent<Button>().onClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(select).Subscribe(_ =>
       {
           Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotStaminaPopup(1, SetHealConnect);
           CheckPopUp = Singleton<GameUIManager>.Instance.ctrlStaminaShop.GetCheckObject();
           pObj = CheckPopUp.GetComponent<PopupObjects>();

       });

        //バックボタンを押された時に自身のDestroy
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            // The back-button path locks the back button during the close animation, then destroys
            // this popup object and allows swiping again in the callback.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            select.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                delegate ()
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Destroy(gameObject);
                    Singleton<GameUIManager>.Instance.isCanSwipe = true;
                });
        }, null);

    }
    /// <summary>
    /// 所持しているアイテムを判定
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool IsHaveItem(int id = -1)
    {
        // With no stamina-item category the user holds nothing, so every query returns false.
        if (!Singleton<GameDataManager>.Instance.userItemData.Data.ContainsKey(ItemCategory.StaminaItem))
        {
            return false;

        }
        foreach (var item in Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem])
        {
            // Ids 1 and 2 need an entry with that itemId and a positive count. Any other id,
            // including the default -1, accepts any entry with a positive count. Example: entries
            // {itemId 1, num 0} and {itemId 2, num 3} give false for 1, true for 2 and true for
            // -1.
            if (id == 1 || id == 2)
            {
                if (item.itemId == id && item.num > 0)
                {
                    return true;
                }
            }
            else
                if (item.num > 0)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// 回復する
    /// </summary>
    /// <param name="select">PopupItemSelectController</param>
    /// <param name="id">item_id</param>
    private void SeleceRecoveryItem(PopupItemSelectController select, int id)
    {
        // Only one confirm popup exists at a time. A previous one, which may have come from the
        // point button, is destroyed before the new one is made.
        if (CheckPopUp != null)
        {
            Destroy(CheckPopUp);
            CheckPopUp = null;
        }
        CheckPopUp = CreatePopup(select.CheckPopup, null);
        UseRecoverItem(id);
    }

    /// <summary>
    /// プレハブをインスタンス化して返す
    /// </summary>
    /// <param name="pre"></param>
    /// <param name="tr"></param>
    /// <returns></returns>
    private GameObject CreatePopup(GameObject pre, Transform tr = null)
    {
        if(tr == null)
        {
            // A null parent falls back to the game UI canvas.
            tr = Singleton<GameUIManager>.Instance.Canvas.transform;
        }
        GameObject popup = Instantiate(pre);
        // SetParent keeps the world position, so scale and position are reset afterwards. A zero
        // sizeDelta makes a rect with stretched anchors fill its parent, and SetAsLastSibling
        // draws the popup above its siblings.
        popup.transform.SetParent(tr);
        RectTransform rt = popup.GetComponent<RectTransform>();
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = Vector2.zero;
        rt.SetAsLastSibling();
        return popup;
    }
    /// <summary>
    /// 回復ポップアップの作成
    /// </summary>
    /// <param name="id"></param>
    private void UseRecoverItem( int id)
    {
        // Registers DeleteCheckPopup as the back-button action for this confirm popup, and resets
        // the lock so its buttons respond.
        Singleton<BackButtonManager>.Instance.SetEvent(this, DeleteCheckPopup, null);
        isButton = false;
        pObj = CheckPopUp.GetComponent<PopupObjects>();
        pObj.titleText.text = "回復確認";
        // Item 1 offers StaminaMax / 2 using integer division (a maximum of 121 gives 60); any
        // other id is described as a full recovery. itemData must contain an entry for id.
        pObj.detailText.text = id == 1 ? Singleton<GameDataManager>.Instance.itemData.itemData[id].name + "を使って、\nスタミナを" + (Singleton<GameDataManager>.Instance.userData.StaminaMax / 2).ToString() + "回復しますか？" : Singleton<GameDataManager>.Instance.itemData.itemData[id].name + "を使って、\n全回復しますか？";
        pObj.rawImage.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Item/ci" + id.Complete(4) + "_tex",LoadingController.LOAD_UI_SIZE.L32x32);
        int count = 0;
        // The category key exists here because the item buttons are wired only after IsHaveItem
        // succeeded. count takes num from the first matching entry, or stays 0 if none matches.
        foreach (var item in Singleton<GameDataManager>.Instance.userItemData.Data[ItemCategory.StaminaItem])
        {
            if(id == item.itemId)
            {
                count = item.num;
                break;
            }
        }
        pObj.numText.text = count.ToString();
        pObj.closeAnim.time = 0.5f;
        pObj.positiveText.text = "はい";
        pObj.negativeText.text = "いいえ";
        // Repeat keeps Yes usable after the full-stamina notice closes, as long as the lock is
        // false again.
        pObj.positiveBtn.OnClickAsObservable().Select(_ => isButton).Where(x => x == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(pObj).Subscribe(_ =>
        {
            if(isButton == true)
            {
                return;
            }
            // At or above StaminaMax no request is sent. Instead the mode-0 notice is shown, and
            // its callback locks input, closes the confirm popup, drops the last back-button event
            // and unlocks.
            if(Singleton<GameDataManager>.Instance.userData.Stamina >= Singleton<GameDataManager>.Instance.userData.StaminaMax)
            {
                Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeNotStaminaPopup(0, () =>
                  {
                      isButton = true;
                      Singleton<BackButtonManager>.Instance.SetEneble(false);
                      pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                         delegate ()
                         {
                             Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                             isButton = false;
                             Destroy(CheckPopUp.gameObject);
                             Singleton<BackButtonManager>.Instance.SetEneble(true);
                             Singleton<GameUIManager>.Instance.isCanSwipe = true;
                         });
                  });
            }
            else
            {
                // Locks input before the coroutine starts, so repeated taps cannot send a second
                // request.
                isButton = true;
                StartCoroutine(StaminaHeal(EndNextAction,id));
            }

        });
        // With no Repeat, No is handled once per confirm popup. It drops the last back-button
        // event and closes the popup with input locked, unlocking in the close callback.
        pObj.negativeBtn.OnClickAsObservable().Select(_ => isButton).Where(x => x == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().TakeUntilDestroy(pObj).Subscribe(_ =>
        {
            isButton = true;
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                delegate ()
                {
                    isButton = false;
                    Destroy(CheckPopUp.gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameUIManager>.Instance.isCanSwipe = true;
                });
        });
    }

    
    /// <summary>
    /// 回復処理
    /// </summary>
    /// <returns>The heal.</returns>
    /// <param name="endAction">通信終了時の動作.</param>
    IEnumerator StaminaHeal(System.Action endAction,int id)
    {
        // The back button stays disabled for the whole request and the completion popup. It is
        // re-enabled after the using block on both the success and the error path.
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        QueryParams.Add("item_id", id.ToString());
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
        // Polls once per frame until the download finishes. The using block disposes the request
        // afterwards.
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/stamina/use", QueryParams,  true, true)) {
            while (!data.IsDone) {
                yield return 0;
            }

            // On error the loading window and isConnect are cleared, and the confirm popup's buttons
            // work again.
            if (data.Error == null) {
                Singleton<GameDataManager>.Instance.isConnect = false;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                // The completion popup is built directly from the Popup01Medium prefab under the
                // canvas, with the same rect reset that CreatePopup applies.
                GameObject popup = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
                RectTransform rt = popup.GetComponent<RectTransform> ();
                rt.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector2.zero;

                PopupObjects com = popup.GetComponent<PopupObjects> ();
                com.titleText.text = "回復完了";
                com.detailText.text = "スタミナを回復しました！";
                Button button = com.positiveBtn;
                // OK acts once. It closes the confirm and select popups, then in its close
                // callback destroys this popup, clears the captured popup variable (which ends the
                // wait loop below) and drops the last back-button event.
                button.OnClickAsObservable().First().Subscribe(_ =>
                {
                    DeleteCheckPopup();
                    DeleteSelectPopup();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,
                        delegate {
                        Destroy(popup);
                        popup = null;
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        });
                });

                // The back-button handler closes the same popups and clears popup, but it does not
                // call DeleteLastEvent itself.
                Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                    DeleteCheckPopup();
                    DeleteSelectPopup();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,
                        delegate {
                        Destroy(popup);
                        popup = null;
                    });
                },SE_NAME.OK_SMALL, delegate {  });
                // The coroutine resumes only after one of the close callbacks has set the captured
                // popup to null.
                while (popup != null) {
                    yield return 0;
                }

                // EndNextAction runs only on success, as in StaminaHealPoint.
                endAction();

            }
            else {
                Singleton<GameDataManager>.Instance.isConnect = false;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                isButton = false;
            }

        }
        // Reached after both outcomes, so the back button and swiping always come back when the
        // coroutine ends.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<GameUIManager>.Instance.isCanSwipe = true;
    }

    private void SetHealConnect()
    {
        // Used as the callback of the not-enough-stamina popup. It starts point recovery with
        // EndNextAction as the finishing step.
        StartCoroutine(StaminaHealPoint(EndNextAction));
    }

    /// <summary>
    /// ポイント回復
    /// </summary>
    /// <returns>The heal point.</returns>
    IEnumerator StaminaHealPoint(System.Action endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);
        // Same flow as StaminaHeal, but it calls the purchase/use endpoint with no query
        // parameters. When data.Error is set, nothing inside the block runs and control goes
        // straight to the re-enable lines after it.
        using (var data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/item/purchase/use", null,true,true)) {
            while (!data.IsDone) {
                yield return 0;
            }

            if (data.Error == null) {
                Singleton<GameDataManager>.Instance.isConnect = false;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

                GameObject popup = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
                RectTransform rt = popup.GetComponent<RectTransform> ();
                rt.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector2.zero;

                PopupObjects com = popup.GetComponent<PopupObjects> ();
                com.titleText.text = "回復完了";
                com.detailText.text = "スタミナを回復しました！";
                Button button = com.positiveBtn;
                button.OnClickAsObservable().First().Subscribe(_ =>
                {
                    DeleteCheckPopup();
                    DeleteSelectPopup();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,
                        delegate {
                        Destroy(popup);
                        popup = null;
                            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        });
                });

                Singleton<BackButtonManager>.Instance.SetEvent(this, delegate {
                    DeleteCheckPopup();
                    DeleteSelectPopup();
                    com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,
                        delegate {
                        Destroy(popup);
                        popup = null;
                    });
                },SE_NAME.OK_SMALL, delegate {  });
                while (popup != null) {
                    yield return 0;
                }

                endAction();

            }

        }
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<GameUIManager>.Instance.isCanSwipe = true;
    }

    /// <summary>
    /// Closes and then destroys this whole select popup object, which also ends every
    /// TakeUntilDestroy subscription bound to select.
    /// </summary>
    private void DeleteSelectPopup()
    {
        select.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
            delegate
            {
                Destroy(gameObject);
            });
    }
    /// <summary>
    /// Needs pObj and CheckPopUp to be set. The confirm popup is destroyed inside the close
    /// callback.
    /// </summary>
    private void DeleteCheckPopup()
    {
        pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
            delegate
            {
                Destroy(CheckPopUp.gameObject);
            });
    }

    /// <summary>
    /// Removes the two most recent back-button events and leaves isButton true, so the remaining
    /// button filters reject clicks after a successful recovery.
    /// </summary>
    private void EndNextAction()
    {
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        isButton = true;
        return;
    }
}
