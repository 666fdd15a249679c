/*
 * Shows the result of a gift receipt by adding one text row under Content for each received line.
 * Closing through the OK button or the back button plays the close animation, then destroys the
 * popup and runs the stored end action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using System;

public class GiftGetUIController : MonoBehaviour {
	[SerializeField] private GameObject FixingTextObj;
	[SerializeField] private GameObject DottedLineObj;
	public GameObject TextPre;
	public GameObject Content;
	public Button okButton;
	public Animator anim;

	private Action action;
	
    public void MakeGetGiftPopup(bool isGet, List<string> receiveText, Action endAction) {
		action = endAction;
		for(int i=0; i < receiveText.Count; i++) {
        	GameObject textObj = Instantiate(TextPre) as GameObject;
        	textObj.transform.SetParent(Content.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(textObj, Vector3.one);
			textObj.GetComponent<Text>().text = receiveText[i];
		}
		okButton.OnClickAsObservable()
			.Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First()
			.Subscribe (_ => {
				StartCoroutine(waitAnim());
			})
			.AddTo(this);

		// When isGet is false, the fixed text and dotted line are shown; when it is true they are
		// hidden.
		if(isGet) {
			FixingTextObj.SetActive(false);
			DottedLineObj.SetActive(false);
		}else {
			FixingTextObj.SetActive(true);
			DottedLineObj.SetActive(true);
		}

		Singleton<BackButtonManager>.Instance.SetEvent(this, ClosePopup);
    }

	private void ClosePopup() {
		StartCoroutine(waitAnim());
	}

	private IEnumerator waitAnim() {
		anim.SetBool("PopupFlag",false);
		// The 0.3-second wait lets the PopupFlag-off animation play first. The end action runs
		// after Destroy is requested, and that is where callers refresh their lists and clear
		// isReceive.
		yield return new WaitForSeconds(0.3f);
			Destroy(this.gameObject);
			if(action != null) {
			action();
		}
    }
}
