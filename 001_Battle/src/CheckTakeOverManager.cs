/*
 * Runs the confirmation step of an account takeover. It shows the user name, multi rank and unit
 * count it is given, and on OK sends the stored ID and password, together with this device's login
 * ID, to the takeover endpoint. After a successful reply it clears local downloads, master data,
 * tutorial progress and saved battle-return state, starts the takeover login, and destroys the
 * popup. Cancel and the back button both show a cancellation popup that carries cancelCallback,
 * then destroy this popup once the close animation ends. inputId and inputPass are read only when
 * OK is clicked, so whoever creates the popup sets them after Instantiate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class CheckTakeOverManager : MonoBehaviourCustom {
    public string inputId = string.Empty;
    public string inputPass = string.Empty;
    public Text param1Title;
    public Text param1Detail;
    public Text param2Title;
    public Text param2Detail;
    public Text param3Title;
    public Text param3Detail;
    public Text titleText;
    public Button positiveBtn;
    public Button negativeBtn;
    public OnEventWaitAnimator closeAnim;
    private const string baseUrl = "api/user/takeover";
    public UnityEngine.Events.UnityAction cancelCallback;
    /// <summary>
    /// Only the title labels are fixed here; the detail texts are left for the creating code to
    /// fill.
    /// </summary>
    void Awake() {
        param1Title.text = "ユーザー名";
        param2Title.text = "マルチランク";
        param3Title.text = "所持ユニット数";
        titleText.text = "確認";
        Init();
    }

    /// <summary>
    /// The OK stream stops at the first cancel click, so a request cannot start after cancelling.
    /// SelectMany runs SetTakeOverData as a coroutine for each OK click that gets through.
    /// </summary>
    void Init() {
        // OKボタンのクリックイベント取得
        positiveBtn
            .OnClickAsObservable()
            .TakeUntil(negativeBtn.OnClickAsObservable())
            .TakeUntilDestroy(this)
            .SelectMany(() => SetTakeOverData())
            .Subscribe();

        // キャンセルボタンのクリックイベント取得
        negativeBtn
            .OnClickAsObservable()
            .TakeUntilDestroy(this)
            .Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // The back button stays disabled while the close animation plays and is enabled
                // again in the end callback, after Destroy has been called.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<GameUIManager>.Instance.ctrlPopup.MakeErrorPopUp("引き継ぎキャンセル", "引き継ぎがキャンセルされました。", cancelCallback);
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
            });
        // The back-button handler disables both buttons so neither can start another path during
        // the animation.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            negativeBtn.interactable = false;
            positiveBtn.interactable = false;
            Singleton<GameUIManager>.Instance.ctrlPopup.MakeErrorPopUp("引き継ぎキャンセル", "引き継ぎがキャンセルされました。", cancelCallback);
            closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });
    }

    /// <summary>
    /// Polls IsDone once per frame. If there is an error it stops and leaves the popup open, and no
    /// local data is cleared.
    /// </summary>
    IEnumerator SetTakeOverData() {
        // 本来は入力チェックですが無いのでスキップ

        // サーバーに投げる
        var QueryParams = new Dictionary<string, string>();
        QueryParams.Add("take_over_id", inputId);
        QueryParams.Add("password", inputPass);
        QueryParams.Add("new_uuid", GMSingleton<GameManager>.Instance.GameData.GetLoginId());
        using (NetworkManager.NetworkResponse nr = GMSingleton<GameManager>.Instance.Network.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl, QueryParams
                                                                            , true, true, null)) {
            while (!nr.IsDone) {
                yield return 0;
            }
            if(nr.Error != null){
                yield break;
            }

            NoahUnity.Noah.Instance.CloseBanner();

            // All local clearing happens before TakeOverLogin is called.
            Singleton<CriInstallManager>.Instance.DeleteAllSoundFile();
            Singleton<CriInstallManager>.Instance.DeleteAllMovieFile();

            // マスターデータ削除
            Singleton<GameMasterManager>.Instance.StorageClear();
            Singleton<GameDataManager>.Instance.DeleteLocalJsonData();

            //途中までのチュートリアルデータを削除
            Singleton<TutorialManager>.Instance.SetNum(0);

            PhotonSingleton<ReturnMultiBattleManager>.Instance.RemoveRoomName();
            Singleton<Battle.ReturnSoloBattleManager>.Instance.RemoveReturnBattleData();

            GMSingleton<GameManager>.Instance.TakeOverLogin();

            // Removes the back-button event registered in Init before the popup is destroyed.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Destroy(gameObject);
        }
    }
}
