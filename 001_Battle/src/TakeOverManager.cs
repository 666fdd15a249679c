/*
 * Runs the first step of an account takeover. The user enters an ID and password; OK sends them,
 * with this device's login ID, to the check endpoint. From the reply's data.user_data it reads the
 * name, multi rank and unit count, spawns CheckPopup with those values and the entered
 * credentials, and destroys itself. Cancel and the back button play the close animation, call
 * cancelCallback if it is set, and destroy the popup. Each button stream takes only its first
 * click and ends when the other button is clicked, so only one path runs. cancelCallback is handed
 * on to the confirmation popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class TakeOverManager : MonoBehaviourCustom {

    public GameObject CheckPopup;

    public InputField_Fix IdText;

    public InputField_Fix PassText;

    public Button positiveBtn;
    public Button negativeBtn;

    public Text titleText;

    public OnEventWaitAnimator closeAnim;
    public UnityEngine.Events.UnityAction cancelCallback;

    private const string baseUrl = "api/user/takeover/check";
    // Use this for initialization
    void Awake () {
        Init();
    }

    public void Init(){
        titleText.text = "引き継ぎ";

        // キャンセルボタンのクリックイベント取得
        negativeBtn
            .OnClickAsObservable()
            .First()
            .TakeUntil(positiveBtn.OnClickAsObservable())
            .TakeUntilDestroy(this)
            .Subscribe(_ =>{
                // Removes the latest back-button event, which is the one Init registers below, so
                // back cannot trigger a second close.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    if (cancelCallback != null) {
                        cancelCallback();
                    }
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });

        positiveBtn
            .OnClickAsObservable()
            .First()
            .TakeUntil(negativeBtn.OnClickAsObservable())
            .TakeUntilDestroy(this)
            .Subscribe(_ =>{
                // The back event is removed before the request starts, so back cannot close the
                // popup while the check is in flight.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                StartCoroutine(GetTakeOverData());
            });
        // Unlike the cancel button, this handler does not change whether the back button is
        // enabled.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            negativeBtn.interactable = false;
            positiveBtn.interactable = false;
            closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                if (cancelCallback != null) {
                    cancelCallback();
                }
                Destroy(gameObject);
            });
        }, () => {
        });
    }

    IEnumerator GetTakeOverData() {
        // When both texts are non-null, a small connect loading window is shown while the request
        // runs.
        if (IdText.text != null && PassText.text != null) {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            var QueryParams = new Dictionary<string, string>();
            QueryParams.Add("take_over_id", IdText.text);
            QueryParams.Add("password", PassText.text);
            QueryParams.Add("new_uuid", GMSingleton<GameManager>.Instance.GameData.GetLoginId());
            using (NetworkManager.NetworkResponse nr = GMSingleton<GameManager>.Instance.Network.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl, QueryParams
                                                                                   , true, true, null)) {
                while (!nr.IsDone) {
                    yield return 0;
                }

                // The loading window is removed before the error check, so it closes on both
                // outcomes. On error the popup is destroyed without calling cancelCallback.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                if (nr.Error != null) {
                    Destroy(gameObject);
                    yield break;
                }

                // Each field is converted with ToString, so a numeric multi_rank of 12 becomes the
                // text "12" on the confirmation popup.
                string name = nr.JsonData["data"]["user_data"]["name"].ToString();
                string rank = nr.JsonData["data"]["user_data"]["multi_rank"].ToString();
                string unitNum = nr.JsonData["data"]["user_data"]["unit_count"].ToString();

                InstanceCheckPopup(name, rank, unitNum);
            }
        }
        else {
            // Otherwise Init runs again.
            Init();
        }
    }

    /// <summary>
    /// Parents the new popup to the UI canvas with zero local position, unit scale and zero
    /// sizeDelta. Instantiate has already run the new popup's Awake, so its title labels are set
    /// before the details are filled in here. The ID and password are copied as they read at this
    /// moment.
    /// </summary>
    void InstanceCheckPopup(string name, string rank, string unitNum) {
        GameObject obj = Instantiate(CheckPopup);
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector3.zero;

        CheckTakeOverManager CTOM = obj.GetComponent<CheckTakeOverManager>();
        CTOM.param1Detail.text = name;
        CTOM.param2Detail.text = rank;
        CTOM.param3Detail.text = unitNum;
        CTOM.inputId = IdText.text;
        CTOM.inputPass = PassText.text;
        CTOM.cancelCallback = cancelCallback;

        // Only the confirmation popup remains; this popup's back event was already removed when OK
        // was clicked.
        Destroy(gameObject);
    }
}
