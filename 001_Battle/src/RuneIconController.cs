/*
 * Shows one rune icon with its owned count and opens a rune detail popup when tapped. RuneId must
 * be set before InitLoadImage, which builds both the icon path and the count text from it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class RuneIconController : MonoBehaviour
{
	public Button			RuneButton;
	public LimitingDistanceClick LimitClick;
	public GameObject		FocusImage;
    public GameObject       RunePopupV2Pre;
    public Text             RuneNumText;
	public UIAssetLoadController Loder;
	public RawImage RuneImage;  
	public RuneListController     CtrlList;
	public int RuneId;

	void Start()
	{
		// LimitClick is wired only when no Button is assigned.
		if(RuneButton != null) {
			RuneButton
				.OnClickAsObservable()
				.Where(_ => {return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape); })
				.First()
				.Repeat()
				.Subscribe(_ => {
                    SetRunePopup();
				});
		} else if(LimitClick != null) {
			if(LimitClick.OnClick == null) {
				LimitClick.OnClick = new LimitingDistanceClick.LimitClick();
			}
			LimitClick.OnClick
				.AsObservable()
				.Where(_ => {return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape); })
				.First()
				.Repeat()
				.Subscribe(_ => {
                    SetRunePopup();
				});
		}
	}		

	public void InitLoadImage()
	{
		Loder.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		Loder.Load("/Image/icon/Rune/ru" + RuneId.Complete(4) + "_tex", false, true);

		// A missing entry or a count of zero shows "×0", and counts above 9999 are capped, so
		// 12000 shows "×9999+".
		if(Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(RuneId) && 
			Singleton<GameDataManager>.Instance.runeData.Data[RuneId].num != 0)  {

            if (Singleton<GameDataManager>.Instance.runeData.Data[RuneId].num > 9999)
            {
                RuneNumText.text = "×9999+";
            } else {
                RuneNumText.text = "×" + Singleton<GameDataManager>.Instance.runeData.Data[RuneId].num.ToString();
            }
		}
        else
        {
            RuneNumText.text = "×0";
        }
	}

    private void SetRunePopup()   {

        if (CtrlList != null) {
            // Hides the focus image of the icon tapped before, so only one icon in the list shows
            // its focus at a time.
            if (CtrlList.CurrentFocus != null) {
                CtrlList.CurrentFocus.SetActive (false);
            }
            FocusImage.SetActive (true);
            CtrlList.CurrentFocus = FocusImage;
        }
        RuneExtension.OpenRunePopup (RunePopupV2Pre, Singleton<GameUIManager>.Instance.Canvas.transform, RuneId);
    }
}
