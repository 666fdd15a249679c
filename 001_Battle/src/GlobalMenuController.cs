using UnityEngine;
using UnityEngine.UI;

public class GlobalMenuController : SingletonMonoBehaviour<GlobalMenuController>
{
	public UIController ctrlUI;
	public HeaderChatController ctrlChat;
	public Button uiBackButton;
	public GameObject BackButtonObj;
	public GameObject HeaderBaseImage;

	/// <summary>
	/// Footer, header, chat and back buttons change together; header and chat skip the change
	/// without an enabled EventSystem.
	/// </summary>
	public void SetButtonInteractable(bool isOn)
	{
		SingletonMonoBehaviour<FooderController>.Instance.SetButtonInteractable(isOn);
		SingletonMonoBehaviour<HeaderController>.Instance.SetButtonInteractable(isOn);
		ctrlChat.SetButtonInteractable(isOn);
		uiBackButton.interactable = isOn;
	}

	public void HeaderBaseImageOnOff(bool isOn)
	{
		if (HeaderBaseImage != null) HeaderBaseImage.SetActive(isOn);
	}
}
