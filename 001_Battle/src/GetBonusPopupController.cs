/*
 * Builds a bonus popup's message from asset names and counts and wires its button so the first
 * click closes the popup and then runs the caller's action. Closing hands the Animator to the
 * popup manager, which destroys the object after the close animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

public class GetBonusPopupController : MonoBehaviourCustom {

	[SerializeField] private Text ContentText;
	[SerializeField] private Button button;
	[SerializeField] private Animator anim;

	// Use this for initialization
	public void Init (int comboNum, LoginBonusDataModel data, Action endAction) {
		ContentText.text = AssetString.GetAssetName((ASSET_TYPE)data.asset_type_id, data.asset_id, 1, true);
		// The shown count is the per-unit asset_count multiplied by comboNum, for example 5 and 3
		// give ×15.
		ContentText.text += "×" + (data.asset_count * comboNum).ToString() + "\n" + "をプレゼントへ送りました。";
		ctrlButton (endAction);
	}

	// 帰還ボーナス用
	public void InitComeback(LoginBonusProductData data, Action endAction)
	{
		ContentText.text = string.Empty;

		// The three comma lists are read together by index, so typeIds and counts need at least as
		// many entries as ids or indexing throws.
		string[] ids = data.assetsIds.Split (',');
		string[] typeIds = data.assetsTypeIds.Split (',');
		string[] counts = data.assetsCounts.Split (',');

		for (int i = 0; i < ids.Length; i++) {
			ContentText.text += AssetString.GetAssetName((ASSET_TYPE)System.Convert.ToInt32(typeIds [i]), System.Convert.ToInt32(ids [i]), 1, true);
            ContentText.text += "×" + counts [i] + "\n";
		}
        ContentText.text += "をプレゼントへ送りました。";

		ctrlButton(endAction);

		// The coroutine is started by name, so the string must match the method WaitPosition.
		StartCoroutine ("WaitPosition");
	}

	IEnumerator WaitPosition()
	{
		// Waiting one frame lets the text change settle before the grandparent RectTransform's y
		// is set to 0.
		yield return 0;

		RectTransform rt = ContentText.transform.parent.parent.GetComponent<RectTransform> ();
		rt.localPosition = new Vector3 (rt.localPosition.x, 0, 0);
	}

	void ctrlButton (Action endAction) {
		button.OnClickAsObservable ().First ().Subscribe (_ => {
			Close ();
			endAction ();
		}).AddTo (this);
	}

	public void Close () {
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim (anim, delegate {
			Destroy (gameObject);
		});
	}
}
