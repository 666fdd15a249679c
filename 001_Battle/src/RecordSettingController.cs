/*
 * Runs the screen-recording settings popup. Init restores the record type, frame rate, bit rate
 * and voice toggle from PlayerPrefs keys that start with the login ID, then wires up the buttons.
 * Each option button opens a drum-roll picker prefab and hands it this controller. SetRecordType,
 * SetFreamRate and SetBitRate update the shown label and the matching field. The record button
 * starts Post, which writes the current choices back under the same keys along with a reservation
 * flag, then closes the popup. Closing by button, back button or Post always waits for the
 * PopupFlag animation to finish before the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

public class RecordSettingController : MonoBehaviourCustom
{
    /// <summary>
    /// Each member matches one bits-per-second value handled in Init and SetBitRate; for example,
    /// Rate1500 matches 1500000.
    /// </summary>
    public enum BitRateEnum
    {
        Rate2500,
        Rate1500,
        Rate1000,
        Rate500
    }
    /// <summary>
    /// Each member matches one frame rate handled in Init and SetFreamRate: 30, 20 or 10.
    /// </summary>
    public enum FreamRateEnum
    {
        Rate30,
        Rate20,
        Rate10
    }

    public Toggle VoiceRealCondition;
    public Animator VoiceToggleAnimator;

    public Button CloseBtn;
    public Button RecordBtn;
    public OnEventWaitAnimator CloseAnim;

    public Text PlaceText;
    public Button PlaceBtn;
    public Text FreamRateText;
    public Button FreamRateBtn;
    public Text BitRateText;
    public Button BitRateBtn;
    public Button ShowMyPageBtn;

    public GameObject FrameRateDramRoll;
    public GameObject BitRateDramRoll;
    public GameObject PlaceDramRoll;

    public Text PlaceDetailText;

    /// <summary>
    /// The integer value minus one indexes RecordStr and RecordDetailStr, so the three record types
    /// map to entries 0 to 2.
    /// </summary>
    public OpenRecController.RecordType recordType = OpenRecController.RecordType.Now;
    public FreamRateEnum freamRateType = FreamRateEnum.Rate30;
    public BitRateEnum bitRateType = BitRateEnum.Rate500;

    /// <summary>
    /// Raw frame rate that Post saves; it stays at 30 when no preference is stored.
    /// </summary>
    private int FreamRate = 30;
    /// <summary>
    /// Held in bits per second; the label divides it by 1000, so 500000 shows as "500kbps".
    /// </summary>
    private int BitRate = 500000;

    /// <summary>
    /// Post saves this as 1 or 0, and only the toggle subscription in Init changes it.
    /// </summary>
    private bool VoiceEnabled = false;

    /// <summary>
    /// Descriptions in the same order as RecordStr, one for each record type.
    /// </summary>
    private string[] RecordDetailStr = new string[]
    {
        "今すぐ録画を開始します。\nもう一度録画ボタンを押すまでの間全ての画面を録画します。",
        "バトル開始時からリザルト表示時までを録画します。\n※録画は自動的に終了します。",
        "スカウト演出の開始時から終了時までを録画します。\n※録画は自動的に終了します。"
    };

    private string[] RecordStr = new string[]{
        "今すぐ録画","バトルを録画","スカウトを録画"
    };

    /// <summary>
    /// The controller argument is only passed on to Post when the record button is pressed.
    /// </summary>
    public void Init(RecBtnController controller)
    {
        // Each key is the login ID plus a fixed suffix, so every account keeps its own settings; a
        // missing key leaves the voice toggle off.
        if (PlayerPrefs.HasKey(GameDataManager.Instance.GetLoginId() + "OPENRECVoiceEnabled"))
        {
            if (PlayerPrefs.GetInt(GameDataManager.Instance.GetLoginId() + "OPENRECVoiceEnabled") == 1)
            {
                VoiceRealCondition.isOn = true;
                VoiceToggleAnimator.SetBool("SwitchFlag", true);
            }
            else
            {
                VoiceRealCondition.isOn = false;
                VoiceToggleAnimator.SetBool("SwitchFlag", false);
            }
        }
        else
        {
            VoiceRealCondition.isOn = false;
            VoiceToggleAnimator.SetBool("SwitchFlag", false);
        }

        if (PlayerPrefs.HasKey(GameDataManager.Instance.GetLoginId() + "OPENRECRecordType"))
        {
            // The stored value is used as an array index after subtracting one, so it must be one
            // of the types covered by RecordStr.
            recordType = (OpenRecController.RecordType)PlayerPrefs.GetInt(GameDataManager.Instance.GetLoginId() + "OPENRECRecordType");

            PlaceText.text = RecordStr[(int)recordType - 1];
            PlaceDetailText.text = RecordDetailStr[(int)recordType - 1];
        }

        if (PlayerPrefs.HasKey(GameDataManager.Instance.GetLoginId() + "OPENRECFreamRate"))
        {
            FreamRate = PlayerPrefs.GetInt(GameDataManager.Instance.GetLoginId() + "OPENRECFreamRate");
            FreamRateText.text = FreamRate.ToString() + "fps";
            // A stored rate other than 30, 20 or 10 still sets FreamRate and the label, but it
            // leaves freamRateType at its current value.
            switch (FreamRate)
            {
                case 30:
                    freamRateType = FreamRateEnum.Rate30;
                    break;
                case 20:
                    freamRateType = FreamRateEnum.Rate20;
                    break;
                case 10:
                    freamRateType = FreamRateEnum.Rate10;
                    break;
            }
        }

        if (PlayerPrefs.HasKey(GameDataManager.Instance.GetLoginId() + "OPENRECBitRate"))
        {
            BitRate = PlayerPrefs.GetInt(GameDataManager.Instance.GetLoginId() + "OPENRECBitRate");
            // Integer division turns 2500000 into "2500kbps".
            BitRateText.text = (BitRate/1000).ToString() + "kbps";
            switch (BitRate)
            {
                case 2500000:
                    bitRateType = BitRateEnum.Rate2500;
                    break;
                case 1500000:
                    bitRateType = BitRateEnum.Rate1500;
                    break;
                case 1000000:
                    bitRateType = BitRateEnum.Rate1000;
                    break;
                case 500000:
                    bitRateType = BitRateEnum.Rate500;
                    break;
            }
        }
        // The Where filter drops changes while two or more touches are down or Escape is held.
        // TakeUntilDestroy and AddTo end the subscription together with this object.
        VoiceRealCondition.OnValueChangedAsObservable().Where(x=>Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(s => {
            if (s)
            {
                VoiceEnabled = true;
                VoiceToggleAnimator.SetBool("SwitchFlag", true);
            }
            else
            {
                VoiceEnabled = false;
                VoiceToggleAnimator.SetBool("SwitchFlag", false);
            }
        }).AddTo(this);


        PlaceBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            // The picker is created under the shared UI canvas and receives this controller, so it
            // can report its choice back.
            GameObject PlaceDram = MakeObject(PlaceDramRoll);
            PlaceDram.GetComponent<RecordPlaceDramRollController>().Init(this);
        }).AddTo(this);

        FreamRateBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            GameObject FreamRateDram = MakeObject(FrameRateDramRoll);
            FreamRateDram.GetComponent<RecordFreamRateDramRollController>().Init(this);
        }).AddTo(this);

        BitRateBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            GameObject BitRateDram = MakeObject(BitRateDramRoll);
            BitRateDram.GetComponent<RecordBitRateDramRollController>().Init(this);
        }).AddTo(this);

        CloseBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Removes the back-button handler that Init registered, then destroys the popup once
            // the PopupFlag animation reaches false.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                Destroy(gameObject);
            });
        }).AddTo(this);

        RecordBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Back-button handling is switched off here and turned back on only in Post's close
            // callback.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            StartCoroutine(Post(controller));
        }).AddTo(this);

        ShowMyPageBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ =>
        {
        }).AddTo(this);

        // Lets the back button close the popup the same way the close button does; the close
        // button and Post remove this handler with DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
        {
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                Destroy(gameObject);
            });
        }, null);
    }

    /// <summary>
    /// Instantiates the prefab under the UI canvas with unit scale, centred, and with zero
    /// sizeDelta, so the rect takes its size from its anchors.
    /// </summary>
    GameObject MakeObject(GameObject Obj)
    {
        GameObject newObj = Instantiate(Obj);
        RectTransform rectTransform = newObj.GetComponent<RectTransform>();
        rectTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rectTransform.localScale = Vector3.one;
        rectTransform.localPosition = Vector3.zero;
        rectTransform.sizeDelta = Vector3.zero;

        return newObj;
    }

    /// <summary>
    /// The text is shown exactly as given; type must have an entry in RecordDetailStr once one is
    /// subtracted.
    /// </summary>
    public void SetRecordType(string text,OpenRecController.RecordType type)
    {
        PlaceText.text = text;
        recordType = type;
        PlaceDetailText.text = RecordDetailStr[(int)type - 1];
    }

    /// <summary>
    /// Updates the label and the stored rate together; a rate other than 30, 20 or 10 leaves
    /// freamRateType unchanged.
    /// </summary>
    public void SetFreamRate(string text, int rate)
    {
        FreamRateText.text = text;
        FreamRate = rate;
        switch (FreamRate)
        {
            case 30:
                freamRateType = FreamRateEnum.Rate30;
                break;
            case 20:
                freamRateType = FreamRateEnum.Rate20;
                break;
            case 10:
                freamRateType = FreamRateEnum.Rate10;
                break;
        }
    }

    /// <summary>
    /// The rate is in bits per second; a value outside the four known rates leaves bitRateType
    /// unchanged.
    /// </summary>
    public void SetBitRate(string text, int rate)
    {
        BitRateText.text = text;
        BitRate = rate;
        switch (BitRate)
        {
            case 2500000:
                bitRateType = BitRateEnum.Rate2500;
                break;
            case 1500000:
                bitRateType = BitRateEnum.Rate1500;
                break;
            case 1000000:
                bitRateType = BitRateEnum.Rate1000;
                break;
            case 500000:
                bitRateType = BitRateEnum.Rate500;
                break;
        }
    }

    public IEnumerator Post(RecBtnController controller)
    {
        PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECRecordType", (int)recordType);
        PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECFreamRate", FreamRate);
        PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECBitRate", BitRate);
        if (VoiceEnabled)
        {
            PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECVoiceEnabled", 1);
        }
        else
        {
            PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECVoiceEnabled", 0);
        }
        // The reservation flag is 0 for Now, which records at once, and 1 for Battle and Gacha,
        // which wait for a battle or scout to start.
        switch (recordType)
        {
            case OpenRecController.RecordType.Now:
                PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECRecordReservation", 0);
                break;
            case OpenRecController.RecordType.Battle:
            case OpenRecController.RecordType.Gacha:
                PlayerPrefs.SetInt(GameDataManager.Instance.GetLoginId() + "OPENRECRecordReservation", 1);
                break;
        }

        // Waits one frame after the settings are saved, before the popup closes.
        yield return 0;

        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
        CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
        {
            Destroy(gameObject);
            // Back-button handling returns only after the destroy request, which pairs with the
            // SetEneble(false) in the record handler.
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        });
    }

}
