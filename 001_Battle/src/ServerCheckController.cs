/*
 * Button that opens a popup listing the server program, server asset and sound asset paths from
 * GameDataManager. Each accepted click creates a new popup. Its OK button and the back button both
 * wait for the close animation and then destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using UniRx;
using UniRx.Triggers;

public class ServerCheckController : MonoBehaviourCustom
{
    public Button ServerButton;

	// Use this for initialization
	void Start ()
    {
        // First followed by Repeat takes one click at a time and subscribes again; clicks with two
        // or more touches or while Escape is held are dropped.
        ServerButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ => {
            InstanceSeverPopup();
        });
	}

    PopupObjects pObj;
    private void InstanceSeverPopup()
    {
        GameObject popup = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        popup.transform.SetParent(GameUIManager.Instance.Canvas.transform);
        GameUIManager.Instance.InitRectTransform(popup, Vector3.one);

        pObj = popup.GetComponent<PopupObjects>();
        pObj.titleText.text = "サーバー確認";
        pObj.detailText.text = "ServerProgra：" + GameDataManager.Instance.GetServerProgramPath() + "\n" +
                        "ServerAsset：" + GameDataManager.Instance.GetServerAssetPath() + "\n" +
                        "SoundAsset : " + GameDataManager.Instance.GetSoundAssetPath();

        // First makes the OK button act only once.
        pObj.positiveBtn.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Subscribe(_ => {
            BackButtonManager.Instance.SetEneble(false);

            pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                delegate () {
                    // The OK path removes the back-button entry registered below, since the popup
                    // then closes without going through it.
                    BackButtonManager.Instance.DeleteLastEvent();
                    BackButtonManager.Instance.SetEneble(true);

                    MonoBehaviourCustom.Destroy(popup);
                });
        });

        BackButtonManager.Instance.SetEvent(this,
            delegate () {
                BackButtonManager.Instance.SetEneble(false);

                pObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                    delegate () {
                        BackButtonManager.Instance.SetEneble(true);

                        MonoBehaviourCustom.Destroy(popup);
                    });
            }, null);
    }
}
