/*
 * Shows one voice entry: Set stores a Request, Observe draws its number and lock state, and Tap
 * passes this button to the request's controller for playback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitVoiceButtonV2 : MonoBehaviourCustom
{
    public Image ButtonImage;       // ボタン
    public Text NumText;            // ボイスの番号
    public Image OnIcon;            // 再生中アイコン
    public Image OffIcon;           // ポーズ中アイコン
    public GameObject LockObject;   // 解放アイコン

    public LimitingDistanceClick clickEvent;    // クリック

    public Request request { get; private set; }
    public class Request
    {
        public UnitDetailVoiceController controller;

        public UserUnitData userUnit;   // ユニット

        public int      num;            // ナンバー
        public string   cueSheet;       // キューのボイス
        public string   cueName;        // ファイルのボイス
        public bool     isLock;         // 解放中かどうか
    }

    public void Set( Request request )
    {
        this.request = request;
        Observe();
    }

    public void Observe()
    {
        // Zero-pads the number to four digits, so 7 becomes "0007"; a locked entry also has its
        // click handler disabled.
        NumText.text = string.Format( "{0:D4}", request.num );
        setLockColor( request.isLock );
        LockObject.SetActive( request.isLock );
        clickEvent.enabled = !request.isLock;
    }

    // ロック状態によってイメージの色変更
    private void setLockColor( bool isLock)
    {
        // Locked entries are greyed; OnIcon is not tinted here.
        Color color = isLock ? Color.gray : Color.white;
        ButtonImage.color = color;
        NumText.color = color;
        OffIcon.color = color;
    }

    public void Tap()
    {
        request.controller.PlayVoice( this );
    }
}
