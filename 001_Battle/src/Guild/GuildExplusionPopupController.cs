/*
 * Shows a confirmation popup for removing one guild member; Init receives the member list
 * controller that opened it. The expulsion button starts the Expulsion coroutine, which blocks the
 * back button and shows a loading window while a network download runs. It then has the list
 * controller's action popup rebuild its expulsion list. On a request without error it stacks a
 * result popup through MakeEndPopup, and closing that popup also destroys this one. Cancel and the
 * back key simply destroy this popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Guild
{
    public class GuildExplusionPopupController : MonoBehaviourCustom
    {
        private const string expulsionURL = "";

        public RawImage IconImage;
        public Text NameText;
        public Text MRText;
        public Text ServicesText;
        public Text LoginText;
        public Button ExpulsionBtn;
        public Button CancelBtn;

        private GuildMemberListBaseController ListBaseCtrl;

        public void Init(GuildMemberListBaseController ctrl) {
            ListBaseCtrl = ctrl;
            // Clicks made with two or more fingers, or while Escape is held, are dropped. AddTo
            // ties the subscription to this component's lifetime.
            ExpulsionBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ => {
                    StartCoroutine(Expulsion());
                })
                .AddTo(this);

            CancelBtn.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ => {
                    // Removes the back-button event registered at the end of Init, so the back
                    // stack does not keep a handler for the destroyed popup.
                    BackButtonManager.Instance.DeleteLastEvent();
                    Destroy(this.gameObject);
                })
                .AddTo(this);

            // This is registered last, so it is the event that DeleteLastEvent removes in both the
            // cancel handler and Expulsion.
            BackButtonManager.Instance.SetEvent(this, () => Destroy(this.gameObject));
        }

        /// <summary>
        /// The back button is disabled before the request so the back key cannot destroy the popup
        /// mid-download. It is re-enabled afterwards whatever the result. On error, Destroy at the
        /// end of the frame still lets the last two steps of this coroutine run.
        /// </summary>
        private IEnumerator Expulsion() {
            //ネットワーク管理クラスを利用
            BackButtonManager.Instance.SetEneble(false);
            BackButtonManager.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "")) {
                // Polls every frame until the request finishes; the list refresh follows whatever
                // the outcome, the completion popup only a request without error.
                while (!nr.IsDone)
                    yield return 0;
                ListBaseCtrl.actionPopCtrl.MakeList(GuildMemberListType.Expulsion);
                if (nr.Error == null)
                    MakeEndPopup("除名完了", string.Empty);
                else
                    Destroy(this.gameObject);
                BackButtonManager.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Loads the Popup01Midium prefab from Resources and parents it under the UI content layer.
        /// It then registers its own back-button event on top of the stack.
        /// </summary>
        public void MakeEndPopup(string titleText, string detailText) {
            GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Midium"));
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            PopupObjects com = pop.GetComponent<PopupObjects>();
            com.titleText.text = titleText;
            com.detailText.text = detailText;
            com.positiveBtn.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe (_ => {
                // The back button stays disabled until the close animation reports PopupFlag
                // false. Only then are both popups destroyed.
                BackButtonManager.Instance.SetEneble(false);
                BackButtonManager.Instance.DeleteLastEvent();
                com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                    Destroy(pop);
                    Destroy(this.gameObject);
                    BackButtonManager.Instance.SetEneble(true);
                    });
            })
            .AddTo (this);
            // The back key runs the same close sequence as the OK button.
            BackButtonManager.Instance.SetEvent (this, () => {
                BackButtonManager.Instance.SetEneble(false);
                com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
                    Destroy(pop);
                    Destroy(this.gameObject);
                    BackButtonManager.Instance.SetEneble(true);
                    });
            });
        }
    }
}
