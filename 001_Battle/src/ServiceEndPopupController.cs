/*
 * Wires the end-of-service popup. The notice button opens EndOfServiceUrl in ServiceEndInfo.
 * Depending on EosType, the refund button either builds a refund window filled from the string
 * fields or is hidden. All fields must be set before Init is called. Each button stream passes
 * only taps that satisfy IsButtonPushOk, and First followed by Repeat re-arms the stream after
 * every accepted tap.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ServiceEndPopupController : MonoBehaviour
{
	public GameObject InformationRefundPopupPre;

	public Button ServiceEndNoticeButton;

	public Button RefundButton;

	public InfoController ServiceEndInfo;

	public string EndOfServiceUrl;

	public string PayBackUrl;

	public string TakeOverId;

	public string PurchasePaid;

	public string EosType;

	public string PayBackTerm;

	public void Init()
	{
		ServiceEndNoticeButton.onClick.AsObservable().Where((Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
			.Repeat()
			.Subscribe(delegate
			{
				InfoController.Request request = new InfoController.Request();
				request.url = EndOfServiceUrl;
				request.isStretch = false;
				ServiceEndInfo.Open(request);
			});
		// EosType "1" or "2" enables the refund window and "3" hides the button; any other value
		// leaves the button visible with no handler.
		if (EosType == "1" || EosType == "2")
		{
			RefundButton.onClick.AsObservable().Where((Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
				.Repeat()
				.Subscribe(delegate
				{
					InstanceRefundWindow();
				});
		}
		else if (EosType == "3")
		{
			RefundButton.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Finds the window's parts by child name and fills or wires each one. The window is parented
	/// to the UI canvas before its rect transform is reset.
	/// </summary>
	private void InstanceRefundWindow()
	{
		GameObject window = Object.Instantiate(InformationRefundPopupPre);
		window.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(window, Vector3.one);
		Transform[] children = window.GetComponentsInChildren<Transform>();
		// The copy handler captures this variable, so at tap time it uses whichever IDText label
		// was found, whatever the child order.
		Text idText = null;
		foreach (Transform child in children)
		{
			if (child.name == "IDText")
			{
				idText = child.GetComponent<Text>();
				idText.text = TakeOverId;
				continue;
			}
			if (child.name == "RemainGemText")
			{
				child.GetComponent<Text>().text = PurchasePaid;
				continue;
			}
			if (child.name == "CopyBtn")
			{
				child.GetComponent<Button>().onClick.AsObservable().Where((Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
					.Repeat()
					.Subscribe(delegate
					{
						ClipBoardID(idText);
					});
				continue;
			}
			if (child.name == "RefundBtn")
			{
				child.GetComponent<Button>().onClick.AsObservable().Where((Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
					.Repeat()
					.Subscribe(delegate
					{
						OpenOfficialSite();
					});
				continue;
			}
			// Both the close tap and the back button disable the back button, play the close
			// animation, destroy the window, then re-enable the back button. Only the tap path
			// also calls DeleteLastEvent.
			if (child.name == "CloseBtn")
			{
				PopupObjects com = window.GetComponent<PopupObjects>();
				child.GetComponent<Button>().onClick.AsObservable().Where((Unit _) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First()
					.Repeat()
					.Subscribe(delegate
					{
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
						{
							Object.Destroy(window);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
					});
				Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
					{
						Object.Destroy(window);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}, null);
			}
			else if (child.name == "TimeText")
			{
				child.GetComponent<Text>().text = PayBackTerm;
			}
		}
	}

	private void OpenOfficialSite()
	{
		Application.OpenURL(PayBackUrl);
	}

	/// <summary>
	/// Copies the label's current text to the clipboard.
	/// </summary>
	private void ClipBoardID(Text text)
	{
		ClipBoard.ExportString(text.text);
	}
}
