/*
 * Fills the top screen's scout and weapon banners and sends button clicks to a callback with the
 * matching GachaDataModel. Set stores the data and Observe reads it, hiding a banner whose entry
 * is null and loading colour and alpha textures named from the gacha id. Awake gives each banner
 * its own material copy before those textures are written. Start wires the buttons once, and the
 * handlers read data at click time, so later Set calls need no rewiring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class GachaTopController : MonoBehaviour
{
	[SerializeField]
	private RawImage scoutImage;
	[SerializeField]
	private Button scoutButton;
	private GameObject scoutLoading;
	[SerializeField]
	private RawImage weaponImage;
	[SerializeField]
	private Button weaponButton;
	private GameObject weaponLoading;
	protected Data data;

	/// <summary>
	/// ビュー更新用メソッド
	/// </summary>
	public void Set(Data data)
	{
		this.data = data;
	}

	void Awake()
	{
		// Image.material（CanvasRendererの）はインスタンスリークの原因になるようなので手動でインスタンス化します
		// https://unity3d.com/jp/support/documentation/Manual/MaterialsAndShaders.html で
		// if you access renderer.material in a script, rendererResult.materialInstance is automatically created.
		// と説明されているので
		// https://docs.unity3d.com/ja/current/ScriptReference/Renderer-material.html には
		// it will automatically create a copy of the material and assign it to the renderer.
		// ですが、こちらをコーリングしても意味はなかったので、明示的にインスタンス化しています
		if (scoutImage.material != null)
		{
			scoutImage.material = new Material(scoutImage.material);
		}
		if (weaponImage.material != null)
		{
			weaponImage.material = new Material(weaponImage.material);
		}
	}

	void Start()
	{
		setButtonEvent();
	}

	/// <summary>
	/// 値を見て描画を変更します。
	/// </summary>
	public void Observe()
	{
		// A null entry hides the button's parent object.
		scoutButton.transform.parent.gameObject.SetActive(data.scout != null);
		UIAssetLoadController loader = scoutImage.GetComponent<UIAssetLoadController>();
		if (loader != null && data.scout != null)
		{
			StartCoroutine(loadImage(loader, scoutImage, data.scout.id, scoutLoading));
		}

		weaponButton.transform.parent.gameObject.SetActive(data.weapon != null);
		loader = weaponImage.GetComponent<UIAssetLoadController>();
		if (loader != null && data.weapon != null)
		{
			StartCoroutine(loadImage(loader, weaponImage, data.weapon.id, weaponLoading));
		}
	}

	/// <summary>
	/// 画像をロード
	/// </summary>
	private IEnumerator loadImage(UIAssetLoadController loader, RawImage target, int gachaId, GameObject loadingObj)
	{
		if (loadingObj != null) Destroy(loadingObj);
		target.enabled = false;

		// A gacha id of zero or below leaves the banner hidden.
		if (gachaId <= 0)
		{
			yield break;
		}

		string format = "bg{0:D4}_top_{1}_tex";
		// For id 7 the paths are "bg0007_top_c_tex" and "bg0007_top_a_tex".
		string colorPath = string.Format(format, gachaId, "c");
		string alphaPath = string.Format(format, gachaId, "a");

		loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		loadingObj = loader.MakeAssetLoadingObj(loader.LoadUIsize, target.transform, null);

		var colorRes = NetworkManager.Instance.LoadAssetBundle(colorPath);
		var alphaRes = NetworkManager.Instance.LoadAssetBundle(alphaPath);
		// One WaitForSeconds is reused, so the loop checks about every 0.2 seconds rather than
		// every frame.
		var wait = new WaitForSeconds(0.2f);
		while (!colorRes.IsDone || !alphaRes.IsDone)
		{
			yield return wait;
		}

		// On an error the texture is left unchanged; both responses are disposed and the banner is
		// shown again in either case.
		if (colorRes.Error == null && alphaRes.Error == null)
		{
			// ロード完了して画像セット
			target.texture = colorRes.AssetBundle as Texture2D;
			target.material.SetTexture("_MainTex", colorRes.AssetBundle as Texture2D);
			target.material.SetTexture("_AlphaTex", alphaRes.AssetBundle as Texture2D);
		}
		colorRes.Dispose();
		alphaRes.Dispose();

		Destroy(loadingObj);
		target.enabled = true;
	}

	/// <summary>
	/// ボタンのイベント登録
	/// </summary>
	private void setButtonEvent()
	{
		// Clicks are ignored while two or more touches are down or Escape is held.
		scoutButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
			// Clicks before Set, or with no callback, do nothing.
			if (data == null) return;
			if (data.callback == null) return;
			data.callback(data.scout);
		});
		weaponButton.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
			if (data == null) return;
			if (data.callback == null) return;
			data.callback(data.weapon);
		});
	}

	public class Data
	{
		public GachaDataModel scout;
		public GachaDataModel weapon;
		public UnityAction<GachaDataModel> callback;
	}
}
