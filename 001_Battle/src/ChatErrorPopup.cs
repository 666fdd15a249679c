/*
 * Builds a one-button error popup by finding its child objects by name, filling in the title and
 * message, and wiring both the button and the back key to close it. Init closes the popup through
 * the popup manager's animated delete and then runs an optional callback. InitReconnect instead
 * makes the button reconnect the chat manager and close on a fixed 0.3-second coroutine. Every
 * close path uses the Animator found on "Root".
 */
using UnityEngine;
using System.Collections;
using UniRx;
using UnityEngine.UI;

public class ChatErrorPopup : MonoBehaviourCustom
{

	Animator anim;

	/// <summary>
	/// 作成(OKボタンのみ)
	/// </summary>
	/// <param name="message"></param>
	public void Init(string title, string message, System.Action endAction = null)
	{
		// Children are matched by object name, so a renamed child is skipped. The message Text is
		// told apart from the title by its parent being named Panel.
		var tmps = this.GetComponentsInChildren<Transform>();
		foreach (var t in tmps)
		{
			if (t.name == "Root")
			{
				anim = t.GetComponent<Animator>();
			}
			else if (t.name == "TitleText")
			{
				t.GetComponent<Text>().text = title;
			}
			else if (t.name == "Text" && t.parent.name == "Panel")
			{
				t.GetComponent<Text>().text = message;
			}
			else if (t.name == "BtnRoot")
			{
				CtrlButton(t.GetComponent<Button>(), endAction);
			}
		}
		// The back key closes the popup without running endAction; only the button path calls it.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
					{
						MonoBehaviour.Destroy(this.gameObject);
					});
		}, null);
	}

	/// <summary>
	/// リコネクト用
	/// </summary>
	/// <param name="message"></param>
	public void InitReconnect(string title, string message)
	{

		Transform[] tmps = this.GetComponentsInChildren<Transform>();
		foreach (Transform t in tmps)
		{
			if (t.name == "Root")
			{
				anim = t.GetComponent<Animator>();
			}
			else if (t.name == "TitleText")
			{
				t.GetComponent<Text>().text = title;
			}
			else if (t.name == "Text" && t.parent.name == "Content")
			{
				t.GetComponent<Text>().text = message;
			}
			else if (t.name == "BtnRoot")
			{
				CtrlReconnectButton(t.GetComponent<Button>());
			}
		}
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate()
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
					{
						MonoBehaviour.Destroy(this.gameObject);
					});
			}, null);
	}

	/// <summary>
	/// ボタン用(削除)
	/// </summary>
	/// <param name="button"></param>
	/// <param name="endAction"></param>
	void CtrlButton(Button button, System.Action endAction)
	{
		// First() makes the button act on its first click only, and AddTo ends the subscription
		// when this component is destroyed.
		button.OnClickAsObservable().First().Subscribe(_ =>
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
					{
						MonoBehaviour.Destroy(this.gameObject);
						if (endAction != null) endAction();
					});

			}).AddTo(this);
	}

	/// <summary>
	/// 再接続用
	/// </summary>
	/// <param name="button"></param>
	void CtrlReconnectButton(Button button)
	{
		button.OnClickAsObservable().First().Subscribe(_ =>
			{
				Singleton<GameChatManager>.Instance.Connect();
				ClosePopup();
			}).AddTo(this);
	}

	/// <summary>
	/// ポップアップ削除
	/// </summary>
	void ClosePopup()
	{
		StartCoroutine(CloseCoroutine());
	}

	IEnumerator CloseCoroutine()
	{
		// Input is switched off during the 0.3 s hide animation so no second click reaches the
		// closing popup. It is switched back on before the object is destroyed.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		if (anim != null) anim.SetBool("PopupFlag", false);
		// 隠れるまで固定.
		yield return new WaitForSeconds(0.3f);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		MonoBehaviour.Destroy(this.gameObject);
	}
}
