/*
 * Handles one event story button. Init stores the story and event identifiers and makes a click
 * open a confirmation popup. Confirming writes the selection to PlayerPrefs under user-specific
 * keys and switches to the Adventure scene. Cancelling, or pressing the back button, plays the
 * popup's close animation and then destroys it. Both paths set MypageMultiButtonManager.isDown to
 * true, and the close paths set it back to false once the animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class MypageEventBaseAdvController : MonoBehaviour
{
    public Text AdvNameText;        //ストーリー名
    public Button ThisBtn;          //このストーリーボタン

    /// <summary>
    /// These defaults remain until Init supplies real values.
    /// </summary>
    private int MyID = 1;
    private int MyEventID = 1;
    private GameDataManager.EventType MyEventType = GameDataManager.EventType.None;

    public void Init( int id, string name, int eventId, GameDataManager.EventType type, MypageMultiSelectQuestController controller )
    {
        this.MyID = id;
        this.AdvNameText.text = name;
        this.MyEventID = eventId;
        this.MyEventType = type;
        //ボタン追加
        ThisBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
            this.MakePopup(controller);
        } ).AddTo(this);

    }

    //指定したイベント
    void MakePopup(MypageMultiSelectQuestController controller)
    {
        GameObject pop = Instantiate(Singleton<MypageMultiObject>.Instance.Popup02Mid) as GameObject;
        RectTransform rect = pop.GetComponent<RectTransform>();
        rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector2.zero;

        PopupObjects com = pop.GetComponent<PopupObjects>();
        com.titleText.text = "ストーリー再生確認";
        com.detailText.text = "イベントストーリーを再生しますか？";

        // Each button handles only its first click, and clicking the other button first cancels
        // it, so at most one of the two actions runs.
        com.positiveBtn.OnClickAsObservable().First().TakeUntil(com.negativeBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            // This path leaves the popup in place and isDown true, and the scene change follows in
            // GoAdv.
            this.GoAdv(controller);
        });

        com.negativeBtn.OnClickAsObservable().First().TakeUntil(com.positiveBtn.OnClickAsObservable()).TakeUntilDestroy(com).Subscribe(_ =>
        {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            // The back button stays disabled until the close animation ends and the popup is
            // destroyed.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<MypageMultiButtonManager>.Instance.isDown = true;

            Singleton<BackButtonManager>.Instance.SetEneble(false);
            com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<MypageMultiButtonManager>.Instance.isDown = false;
                Destroy(pop);
            });
        }, () => { });
    }

    /// <summary>
    /// クエストの再生と開始
    /// </summary>
    void GoAdv(MypageMultiSelectQuestController controller)
    {
        //文字列クエストをPlayerPrafsに登録しておく
        PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioId", this.MyID);
        // Every key starts with the user's Id, so values saved for one user are kept apart from
        // another's.
        PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "ScenarioType", 3);
        PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventID", this.MyEventID);
        PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "EventType", (int)this.MyEventType);
        //0.そのクエストで各マルチ画面から再生したか
        PlayerPrefs.SetInt(Singleton<UserDataController>.Instance.Id.ToString() + "MypageEvent", 1);
        // Saves the vertical anchored position of the calling list's Content along with the
        // selection.
        PlayerPrefs.SetFloat(Singleton<UserDataController>.Instance.Id.ToString() + "EventPosY", controller.Content.GetComponent<RectTransform>().anchoredPosition.y);

        //アドベンチャーシーンへの遷移
        Singleton<GameSceneManager>.Instance.ChangeScene( SCENE_NAME.Adventure );
    }
}
