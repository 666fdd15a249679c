using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeaderController : SingletonMonoBehaviour<HeaderController>
{
	public Text sceneNameText;
	public Text lvText;
	public Text staminaText;
	public Slider staminaSlider;
	public Text staminaTimeText;
	public Text moneyText;
	public Text goldText;
	public Button staminaButton;
	public Button chargeButton;
	public Button userIconButton;
	public RawImage userIconImage;
	public Animator anim;
	public GameObject IconListPre;

	/// <summary>
	/// Swappable action for the icon button; null makes the click do nothing.
	/// </summary>
	public Action UserIconButtonAction;

	/// <summary>
	/// Each call subscribes the buttons again; AddTo ties the subscriptions to this object's
	/// lifetime.
	/// </summary>
	public void Init()
	{
		Singleton<GameSceneManager>.Instance.SetSceneNameText(sceneNameText);
		Singleton<UserDataController>.Instance.SetHeaderUI(lvText, staminaText, staminaSlider, staminaTimeText, moneyText, goldText);
		UserIconButtonAction = () => OpenPlayerIconList(LoadHeaderIcon);
		staminaButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeStaminaPopup()).AddTo(this);
		chargeButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI()).AddTo(this);
		userIconButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ => { if (UserIconButtonAction != null) UserIconButtonAction(); }).AddTo(this);
		LoadHeaderIcon();
	}

	public void LoadHeaderIcon()
	{
		if (userIconImage == null) return;
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(userIconImage, (int)ASSET_TYPE.USER_ICON, Singleton<UserDataController>.Instance.IconId, false);
	}

	public void OpenPlayerIconList(Action closeAction)
	{
		GameObject instance = Instantiate(IconListPre);
		instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
		instance.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		var data = new IconListController.Data(Singleton<GameDataManager>.Instance.userIconData.Data, Singleton<UserDataController>.Instance.IconId);
		// Closing destroys the list first and then runs closeAction.
		data.closeCallback = () =>
		{
			Destroy(instance);
			if (closeAction != null) closeAction();
		};
		IconListController ctrlIconList = instance.GetComponent<IconListController>();
		// Choosing an icon saves it and runs closeAction once the save calls back; the list object
		// is not destroyed here.
		ctrlIconList.IconChangeCallback = iconId => Singleton<UserDataController>.Instance.SavePlayerIcon(iconId, () =>
		{
			if (closeAction != null) closeAction();
		});
		ctrlIconList.Create(data);
		ctrlIconList.Observe();
	}

	/// <summary>
	/// Sets enabled, unlike ButtonOnOff, which sets interactable.
	/// </summary>
	public void SetButtonEnable(bool isEnable)
	{
		staminaButton.enabled = isEnable;
		chargeButton.enabled = isEnable;
		userIconButton.enabled = isEnable;
	}

	public void SetButtonInteractable(bool isOn)
	{
		EventSystem current = EventSystem.current;
		// Without an enabled EventSystem the buttons are left as they are.
		if (current == null || !current.enabled) return;
		ButtonOnOff(isOn);
	}

	public void ButtonOnOff(bool isOn)
	{
		staminaButton.interactable = isOn;
		chargeButton.interactable = isOn;
		userIconButton.interactable = isOn;
	}
}
