/*
 * Builds the carry-over reward panel. Init splits three comma-separated strings in parallel and
 * spawns one BonusBase icon per entry. It then shows the message and wires the button. The first
 * click opens a GetBonusPopupController. When that popup finishes, this panel plays its closing
 * animation and destroys itself, and endAction runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// 持ち越し報酬UIコントローラー.
/// </summary>
public class ComebackUIController : MonoBehaviourCustom
{
	[SerializeField]
	private GameObject	parents; // アイコン親
	[SerializeField]
	private Button		button; // ボタン
	[SerializeField]
	private GameObject	iconPre; // アイコンプレハブ
	[SerializeField]
	private GameObject	popupPre; // ポップアッププレハブ
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Text commentText;
    [SerializeField]
    private RawImage FairyImg;


    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(LoginBonusProductData data, System.Action endAction)
	{
        // A copy for this instance, so later changes to the fairy image's material leave the
        // shared one untouched.
        FairyImg.material = new Material(FairyImg.material);

        var assetsIds = data.assetsIds.Split(',');
		var assetsTypeIds = data.assetsTypeIds.Split(',');
		var assetsCounts = data.assetsCounts.Split(',');

		// The loop count comes from assetsIds. The other two strings need at least as many
		// entries, each a valid Int32, or indexing and Convert throw. Example: ids "1,2", types
		// "3,3" and counts "10,5" make two icons.
		for (int i = 0; i < assetsIds.Length; ++i)
		{
			MakeIcon(parents, System.Convert.ToInt32(assetsTypeIds[i]), System.Convert.ToInt32(assetsIds[i]), System.Convert.ToInt32(assetsCounts[i]));
		}
        commentText.text = data.message;

        CtrlButton(data, endAction);
        StartCoroutine("WaitPosition");
    }


    /// <summary>
    /// アイコン配置待ち
    /// </summary>
    private IEnumerator WaitPosition()
    {
        // Waits one frame after the icons are spawned before moving their parent to x = −276.
        yield return 0;

        RectTransform r = this.parents.GetComponent<RectTransform>();
        r.localPosition = new Vector3(-276, r.localPosition.y, 0);
    }
	
	/// <summary>
	/// アイコンを生成する.
	/// </summary>
	private void MakeIcon(GameObject parent, int assetType, int assetId, int num)
	{
		var obj = GameObject.Instantiate(iconPre) as GameObject;
		obj.transform.SetParent(parent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);

		// The icon prefab carries BonusBase on its first child, not on its root.
		var bonus = obj.transform.GetChild(0).GetComponent<BonusBase>();
		bonus.InitComeback(assetType, assetId, num);
	}

	/// <summary>
	/// ボタンコントロール.
	/// </summary>
	private void CtrlButton(LoginBonusProductData data, System.Action endAction)
	{
		// First() handles only one click, and AddTo ends the subscription when this object is
		// destroyed.
		button.OnClickAsObservable()
		.First()
		.Subscribe(_ =>
		{
			MakePopup(data, endAction);
			button.interactable = false;
			// 連打防止
			button.gameObject.SetActive(false);
			button.gameObject.SetActive(true);
		})
		.AddTo(this);
	}
	
	/// <summary>
	/// ポップアップ生成
	/// </summary>
	private void MakePopup(LoginBonusProductData data, System.Action endAction)
	{
		var obj = GameObject.Instantiate(popupPre) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
		
		var popup = obj.GetComponent<GetBonusPopupController>();
		popup.InitComeback(data, () =>
		{
			// Close only starts the closing animation; destruction waits for it, while endAction
			// runs right away.
			Close();
			endAction();
		});
	}

	/// <summary>
	/// ポップアップクローズ.
	/// </summary>
	private void Close()
	{
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
		{
			Destroy(gameObject);
		});
	}
}
