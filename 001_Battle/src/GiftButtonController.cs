/*
 * Wires gift buttons on the craft board to popups. CtrlGiftButton subscribes to a button's click
 * stream and keeps the subscription, so StopButton can dispose of all of them at once. An accepted
 * click opens a release popup for status 1 or an unrelease popup for status 2. It then clears
 * isCanSwipe. During the tutorial, the unrelease popup also starts a coroutine that steps the
 * tutorial text and arrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class GiftButtonController : MonoBehaviourCustom
{
        List<IDisposable> buttonDsposableList = new List<IDisposable>();

        public void StopButton()
        {
            for (int i = 0; i < buttonDsposableList.Count; i++)
            {
                buttonDsposableList[i].Dispose();
            }
            buttonDsposableList.Clear();
        }

        public void CtrlGiftButton(LimitingDistanceClick button, CraftJobData data)
        {	
            if(button == null)
                return;

            // Creates the click event when it is missing, so the observable below has a source.
            if(button.OnClick == null)
                button.OnClick = new LimitingDistanceClick.LimitClick();

            IDisposable disposable = button.OnClick.AsObservable()
                .Where(_ => {
                    // Clicks are ignored while two or more touches are active or Escape is held.
                    if(Input.touchCount >= 2 || Input.GetKey(KeyCode.Escape))
                        return false;
                    
                    if(SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
                    {
                        // In tutorial mode, only the node with index 6 responds, and only at the
                        // IconSelect step.
                        if(SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.flgNum == TUTORIAL_FLG.IconSelect && data.index == 6)
                        {
                            return true;
                        }
                        return false;
                    }
                    return true;
                })
                .First()
                .Repeat()
                .Subscribe(_ => {
                    if(data.status == 1)
                    {
                        MakeReleasePopup(data);
                    }
                    else if(data.status == 2)
                    {
                        MakeUnreleasePopup(data);
                    }


                    // Swiping is disabled for every accepted click, including statuses that open
                    // no popup.
                    SingletonMonoBehaviour<JobcraftDataManager>.Instance.isCanSwipe = false;
                }).AddTo(button);

            buttonDsposableList.Add(disposable);
        }



       

        private void MakeReleasePopup(CraftJobData data)
        {
            GameObject popup = GameObject.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.releasePopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
            var popCtrl = popup.GetComponent<ReleasePopupController>();
            
            // Registers ClosePopup as the back-button action for this popup.
            Singleton<BackButtonManager>.Instance.SetEvent(
               popCtrl,
               popCtrl.ClosePopup
            );
            popCtrl.Setup(data);
        }

        private void MakeUnreleasePopup(CraftJobData data)
        {
            GameObject popup = GameObject.Instantiate(SingletonMonoBehaviour<JobcraftObject>.Instance.unReleasePopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
            var popCtrl = popup.GetComponent<UnrelasePopupController>();
            
            Singleton<BackButtonManager>.Instance.SetEvent(
               popCtrl,
               popCtrl.ClosePopup
            );
            popCtrl.Setup(data);

            if(SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
            {
                // The coroutine runs on this controller, so it stops if the controller's
                // GameObject is disabled or destroyed.
                StartCoroutine(tutoDescription());
            }
        }



        IEnumerator tutoDescription()
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoArrow();
            Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoWindow();

            // Advances the tutorial before the new window appears.
            SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.Next();

            yield return new WaitForSeconds(0.3f);
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoWindow2("【使用JP選択】"
                                            , "選択されているJPを使用し、ギフトを開放します。\n現在は1種類のみですが、ラインが繋がると\n使用できるJPの種類が増えます。"
                                            , new Vector3(0, -335, 0)
                                            , false);

            // Waits for the press that opened the popup to end, so the same press cannot also
            // close the tutorial window.
            while(Input.GetMouseButton(0))
            {
                yield return 0;
            }

            // Then waits for a fresh press before removing the window and showing the arrow.
            while(!Input.GetMouseButtonDown(0))
            {
                yield return 0;
            }
            Singleton<GameUIManager>.Instance.ctrlPopup.DeleteTutoWindow();
            yield return new WaitForSeconds(0.3f);
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeTutoArrow(new Vector3(150, -85, 0));
        }
}
