/*
 * Sets up a step-up gacha draw button for one of three steps and binds its click to a purchase
 * check. Each InitStep method uses the same layout: paid-only label and sprite, gem cost, balloon
 * text, black overlays when inactive, and the bonus badge. It then calls CtrlButton, which
 * subscribes to the click. The click handler checks gems for the stored entry and opens either a
 * confirmation popup or a shortage popup. While the popup coroutine runs, a captured flag blocks
 * further clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class GachaStepButtonController : MonoBehaviour {

    [SerializeField]
    private GameObject useTicketObj;
    [SerializeField]
    private GameObject useJemObj;
    [SerializeField]
    private GameObject discountObj;

    [SerializeField]
    private Text discountText;
	[SerializeField]
	private Text useNumText;
	[SerializeField]
	private Text gachaNumText;
	[SerializeField]
	private Text stepButtonText;

	[SerializeField]
	private GameObject discountBalloonObj;

    [SerializeField]
    private Text discountBalloonText;

	[SerializeField]
	private GameObject stepBalloonObj;

	[SerializeField]
	private Text stepNumText;

    [SerializeField]
    private Text stepDiscountText;

    [SerializeField]
    private GameObject optionObj;

	[SerializeField]
	private Text optionText;
	[SerializeField]
	private Text stepText;

    [SerializeField]
    private GameObject onlyPayJemLabel;

	[SerializeField]
	private GameObject LimitedText01;

	[SerializeField]
	private GameObject LimitBlackPanel;

	[SerializeField]
	private GameObject SpaceObj;

    [SerializeField]
    private GameObject bonusObj;

    [SerializeField]
    private RawImage bonusNumImg;

    [SerializeField]
    private Text bonusNumText;

    [SerializeField]
    private UnityEngine.UI.Button button;

    [SerializeField]
    private GameObject stepArrow;

    /// <summary>
    /// Overlay objects that are shown when the button is inactive.
    /// </summary>
    [SerializeField]
    private List<GameObject> blackObjList;


	[SerializeField]
	private Sprite PayButtonSprite ;
	[SerializeField]
	private Sprite ButtonSprite ;


    /// <summary>
    /// Entry from the last InitStep call. The click handler, the bonus badge and the gem checks all
    /// read it.
    /// </summary>
    private GachaDetailModel data;
    private GachaDetailModel secondData;


    /// <summary>
    /// The current click subscription. It is disposed before rebinding so that repeated Init calls
    /// do not add more handlers.
    /// </summary>
    private System.IDisposable dis;

    private static System.Action fkg;

    private void SetArrow(bool isActive)
    {
        if (stepArrow == null) return;

        stepArrow.SetActive(false);
    }

    /// <summary>
    /// Each overlay is visible only when the button is inactive. Close is called on each overlay's
    /// timer component, when one exists, in both states.
    /// </summary>
    private void SetBlackImg(bool isActive)
    {
        for (int i = 0; i < blackObjList.Count; i++)
        {
            blackObjList[i].SetActive(!isActive);

            CompotisionOnceEndTimeController comCtrl = blackObjList[i].GetComponent<CompotisionOnceEndTimeController>();
            if (comCtrl != null)
            {
                comCtrl.Close();
            }
        }
    }

    /// <summary>
    /// PayOne and PayTen draws show the paid-only label and spacer and use the pay sprite; other
    /// draw types use the normal sprite. The data is stored before SetBonusBalloon and CtrlButton
    /// because both read it.
    /// </summary>
    public void InitStep1(bool isActive, GachaDetailModel _data)
    {
        button.interactable = isActive;

        if (onlyPayJemLabel != null) onlyPayJemLabel.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (SpaceObj != null) SpaceObj.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (LimitedText01 != null) LimitedText01.SetActive(false);

		if (LimitBlackPanel != null) LimitBlackPanel.SetActive(false);

		button.image.sprite = (_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne) ? PayButtonSprite : ButtonSprite;

        data = _data;

        SetArrow(isActive);
        SetBlackImg(isActive);


        // The ticket display is hidden, and the cost is always shown as gems from usePoint.
        useTicketObj.SetActive(false);

        useJemObj.SetActive(true);
        useNumText.text = data.usePoint.ToString();

        // The draw count text is hidden through its parent object.
        gachaNumText.transform.parent.gameObject.SetActive(false);

		stepButtonText.text = data.balloonText;
        stepButtonText.gameObject.SetActive(true);

        discountBalloonObj.SetActive(false);

        stepBalloonObj.SetActive(false);

		discountObj.SetActive(false);

        SetOptionText(1);

        SetBonusBalloon(isActive);

        // Rebinds the click to this entry; this must come after data is set.
        CtrlButton();
    }

    /// <summary>
    /// Same layout as InitStep1, with 2 passed to SetOptionText.
    /// </summary>
    public void InitStep2(bool isActive, GachaDetailModel _data)
    {
        button.interactable = isActive;

		if (onlyPayJemLabel != null) onlyPayJemLabel.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (SpaceObj != null) SpaceObj.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (LimitedText01 != null) LimitedText01.SetActive(false);

		if (LimitBlackPanel != null) LimitBlackPanel.SetActive(false);

		button.image.sprite = (_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne) ? PayButtonSprite : ButtonSprite;

        data = _data;

        SetArrow(isActive);

        SetBlackImg(isActive);

        useTicketObj.SetActive(false);

        useJemObj.SetActive(true);
        useNumText.text = data.usePoint.ToString();

        gachaNumText.transform.parent.gameObject.SetActive(false);

		stepButtonText.text = data.balloonText;
        stepButtonText.gameObject.SetActive(true);

        discountBalloonObj.SetActive(false);

        stepBalloonObj.SetActive(false);

		discountObj.SetActive(false);

        SetOptionText(2);

        SetBonusBalloon(isActive);

        CtrlButton();
    }

    /// <summary>
    /// Same layout as InitStep1, with 3 passed to SetOptionText.
    /// </summary>
    public void InitStep3(bool isActive, GachaDetailModel _data)
    {
        button.interactable = isActive;

		if (onlyPayJemLabel != null) onlyPayJemLabel.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (SpaceObj != null) SpaceObj.SetActive((_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne));

		if (LimitedText01 != null) LimitedText01.SetActive(false);

		if (LimitBlackPanel != null) LimitBlackPanel.SetActive(false);

		button.image.sprite = (_data.drawType == GachaDetailType.PayTen || _data.drawType == GachaDetailType.PayOne) ? PayButtonSprite : ButtonSprite;

        data = _data;

        SetArrow(isActive);
        SetBlackImg(isActive);

        useTicketObj.SetActive(false);

        useJemObj.SetActive(true);
        useNumText.text = data.usePoint.ToString();

        gachaNumText.transform.parent.gameObject.SetActive(false);

		stepButtonText.text = data.balloonText;
        stepButtonText.gameObject.SetActive(true);

        discountBalloonObj.SetActive(false);

        stepBalloonObj.SetActive(false);

		discountObj.SetActive(false);

        SetOptionText(3);

        SetBonusBalloon(isActive);

        CtrlButton();
    }

    private void SetOptionText(int num)
    {
        optionObj.SetActive(true);
        optionText.gameObject.SetActive(false);
        stepText.gameObject.SetActive(true);
    }

    private void SetBonusBalloon(bool isActive)
    {
        var jemRect = useJemObj.GetComponent<RectTransform>();
        RectTransform rect = jemRect;
        // The gem cost moves left only for paid draws that have an incentive; otherwise its
        // position is left as it is.
        rect.anchoredPosition = (data.incentive.Count > 0 && (data.drawType == GachaDetailType.PayOne || data.drawType == GachaDetailType.PayTen)) ? new Vector2(getTextPositionX(data.usePoint, jemRect.anchoredPosition), jemRect.anchoredPosition.y) : jemRect.anchoredPosition;

        // Only the first incentive is shown, as an icon and an amount.
        if (data.incentive.Count <= 0)
        {
            bonusObj.SetActive(false);
        }
        else
        {
            if (data.incentive.Count > 0)
            {
                //先頭のみ表示
                bonusObj.SetActive(true);

                AssetIconLoader assetIconLoader = bonusNumImg.gameObject.GetComponent<AssetIconLoader>();
                assetIconLoader.DownLoadRawImage(bonusNumImg, data.incentive[0].assetType, data.incentive[0].assetId, false);
                bonusNumText.text = data.incentive[0].assetValue.ToString();

                //非アクティブは灰色に
                Graphic[] graphics = bonusObj.GetComponentsInChildren<Graphic>();
                // Every graphic in the badge is white when the button is active and gray when it
                // is not.
                foreach (var graphic in graphics)
                {
                    graphic.color = isActive ? Color.white : Color.gray;
                }
            }
        }
    }

    /// <summary>
    /// Gives the gem x position by the number of digits: under 10 keeps the current x, 10 to 99
    /// gives -6, 100 to 999 gives -16, and 1000 or more gives -26. For example, 250 gives -16.
    /// </summary>
    private float getTextPositionX(int usePoint, Vector2 defaultPos)
    {
        return usePoint < 10 ? defaultPos.x : usePoint < 100 ? -6 : usePoint < 1000 ? -16 : -26;
    }

    public void ButtonDispose()
    {
        // The field is set to null even when there was no subscription.
        if (dis != null) dis.Dispose(); dis = null;
    }

    private void CtrlButton()
    {
        if (dis != null) dis.Dispose();  dis = null;

        // Captured by the handler and by the popup callback. It is false while a popup coroutine
        // runs, so taps during that time are ignored.
        bool isOk = true;

        //アクションを割り当て
        dis = button.OnClickAsObservable()
           .Where(_ => isOk && Singleton<GameUIManager>.Instance.IsButtonPushOk())
           .Subscribe(_ =>
           {
               // Normal ten draws accept free and paid gems together; every other draw type
               // accepts paid gems only.
               if (data.drawType == GachaDetailType.Ten)
               {
                   if (IsHaveMoney(data.usePoint))
                   {
                       isOk = false;
                       StartCoroutine(MakePopup(data, () => isOk = true));
                   }
                   else
                   {
                       MakeDontHaveMoney();
                   }
               }
               else
               {
                   if (IsHavePayMoney(data.usePoint))
                   {
                       isOk = false;
                       StartCoroutine(MakePopup(data, () => isOk = true));
                   }
                   else
                   {
                       MakeDontHavePayMoney();
                   }
               }
           })
           .AddTo(this);
    }

    /// <summary>
    /// Opens the draw confirmation under the UI canvas, telling it whether this is a PayTen draw.
    /// The back button is set to close the popup.
    /// </summary>
    private IEnumerator MakePopup(GachaDetailModel data, System.Action endAction)
    {        var prefab = SingletonMonoBehaviour<GachaObject>.Instance.drawCheckPopupPre;        GameObject obj = Instantiate(prefab);

        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        var ctrlPopup = obj.GetComponentInChildren<DrawCheckPopup>();
        ctrlPopup.Init(null, data, (data.drawType == GachaDetailType.PayTen));

        Singleton<BackButtonManager>.Instance.SetEvent(ctrlPopup, ctrlPopup.Close, null);
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

        // Back button and event system input stay off for 10 frames, then come back on.
        int i = 0;
        while (i < 10)
        {
            yield return 0;
            i++;
        }

        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

        // Click handling resumes after those frames, not when the popup closes.
        if (endAction != null)
        {
            endAction();
        }
    }

    /// <summary>
    /// Ticket draws pass. Otherwise free and paid gems are summed as a long; for example, 200 free
    /// and 150 paid cover a cost of 300.
    /// </summary>
    private bool IsHaveMoney(int needNum)
    {
        if (data.isTicket == true)
        {
            return true;
        }

        long had =  Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid;

        return (needNum <= had);
    }

    /// <summary>
    /// Ticket draws pass. Otherwise only paid gems count, so 150 paid fails a cost of 300 even with
    /// free gems.
    /// </summary>
    private bool IsHavePayMoney(int needNum)
    {
        if (data.isTicket == true)
        {
            return true;
        }

        long had = Singleton<UserDataController>.Instance.PurchasePaid;

        return (needNum <= had);
    }

    private void MakeDontHaveMoney()
    {
        Singleton<GameUIManager>.Instance.ctrlShop.MakeEmptyPopup(null, null);
    }

    /// <summary>
    /// The message includes the current free and paid gem counts. The first button opens the shop;
    /// the other does nothing.
    /// </summary>
    private void MakeDontHavePayMoney()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", "有償ジェムが不足しています。\nジェムを購入しますか？\n所持ジェム\t無償×" + Singleton<UserDataController>.Instance.PurchaseFree + "\n\t\t\t有償×" + Singleton<UserDataController>.Instance.PurchasePaid, "購入する", "キャンセル", () =>
            {
                Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
            }, null);
    }
}
