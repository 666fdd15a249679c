using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeaderChatController : SingletonMonoBehaviour<HeaderChatController>
{
	public Button friendButton;
	public GameObject ChatMainPre;
	public GameObject messageBalloon;
	public Text messageText;
	public Text messageTimeText;

	private GameObject chatObj;
	private bool isAdminMessage;
	private List<Camera> disabledCameraList = new List<Camera>();

	private void Start()
	{
		friendButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ => OpenChat()).AddTo(this);
	}

	public void OpenChat()
	{
		// Only one chat window exists at a time.
		if (chatObj != null) return;
		chatObj = Instantiate(ChatMainPre);
		chatObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(chatObj, Vector3.one);
		// Cameras turned off here are recorded so CloseChat turns on exactly those.
		DisableOtherCamera();
		chatObj.GetComponent<ChatUIController>().Init();
	}

	public void CloseChat()
	{
		if (chatObj != null)
		{
			chatObj.GetComponent<ChatUIController>().Close();
			Destroy(chatObj);
			chatObj = null;
		}
		EnableOtherCamera();
	}

	private void DisableOtherCamera()
	{
		Camera uiCamera = Singleton<GameUIManager>.Instance.Canvas.GetComponent<Canvas>().worldCamera;
		foreach (Camera camera in Camera.allCameras)
		{
			// The UI camera and cameras that were already off are skipped, so closing never turns
			// on a camera that was off before.
			if (camera == uiCamera || !camera.enabled) continue;
			camera.enabled = false;
			disabledCameraList.Add(camera);
		}
	}

	public void EnableOtherCamera()
	{
		foreach (Camera camera in disabledCameraList)
		{
			// Destroyed cameras are skipped.
			if (camera != null) camera.enabled = true;
		}
		disabledCameraList.Clear();
	}

	public void UpdateMessage(string message, string time, bool isAdmin, string adminId)
	{
		// isAdmin is remembered so RemoveAdminMessage clears only admin balloons.
		isAdminMessage = isAdmin;
		messageText.text = message;
		messageTimeText.text = time;
		messageBalloon.SetActive(true);
	}

	public void RemoveAdminMessage()
	{
		if (!isAdminMessage) return;
		isAdminMessage = false;
		messageText.text = string.Empty;
		messageTimeText.text = string.Empty;
		messageBalloon.SetActive(false);
	}

	public Button GetFriendButton()
	{
		return friendButton;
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
		friendButton.interactable = isOn;
	}
}
