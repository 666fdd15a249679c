/*
 * Base for chat rows that show a user icon in a RawImage. It hides the image, shows a loading
 * indicator, loads the icon texture as an asset bundle through the network manager, and then shows
 * it. SetUserIconImage starts this once, and CheckNowIconId restarts it when the requested id
 * differs from the last one or no texture is set yet. These coroutines share the image, the
 * current id, the loaded texture and the loading object through fields.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ChatUIBase : MonoBehaviourCustom
{

	//アイコンイメージ
	RawImage IconImg = null;
	string nowIconId = string.Empty;
	Material mat = null;
	GameObject loadObj = null;

	Texture2D tex = null;
	Texture2D alphaTex = null;

	/// <summary>
	/// ユーザーアイコン設定
	/// </summary>
	/// <param name="img"></param>
	/// <param name="iconId"></param>
	protected void SetUserIconImage(RawImage img, string iconId)
	{
		IconImg = img;
		if (IconImg == null) return;
		if (!IconImg.gameObject.activeInHierarchy) return;
		OnDestroyImage damageImage = IconImg.GetComponent<OnDestroyImage>();
		if (damageImage == null) IconImg.gameObject.AddComponent<OnDestroyImage>();

		StartCoroutine("SetUserIconCoroutine", iconId);
	}

	/// <summary>
	/// ユーザーアイコンセット
	/// </summary>
	/// <returns></returns>
	IEnumerator SetUserIconCoroutine(string iconId)
	{
		if (loadObj != null) MonoBehaviour.Destroy(loadObj);
		loadObj = null;
		nowIconId = iconId;
		IconImg.material = null;
		// The image is made fully transparent until the new texture arrives, so the old icon is
		// not shown under the loading indicator.
		IconImg.color = new Color(1f, 1f, 1f, 0f);
		var loader = IconImg.gameObject.GetComponent<UIAssetLoadController>();
		if (loader == null) loader = IconImg.gameObject.AddComponent<UIAssetLoadController>();
		loadObj = loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L48x48, IconImg.gameObject.transform, null);
		// The id is left-padded with zeros to four characters, so "12" becomes pe0012_tex.
		string iconPath = string.Format("/Image/icon/User2/pe{0:D4}_tex", iconId.PadLeft(4, '0'));

		bool isTexEnd = false;
		StartCoroutine(LoadCoroutine(iconPath, false, () =>
			{
				isTexEnd = true;
			}));

		while (!isTexEnd)
			yield return 0;
		if (loadObj != null) MonoBehaviour.Destroy(loadObj);
		loadObj = null;
		// When the load failed, tex still holds whatever texture was loaded before, or null.
		IconImg.texture = tex;
		IconImg.color = Color.white;

	}

	/// <summary>
	/// テクスチャロード
	/// </summary>
	/// <param name="filePath"></param>
	/// <returns></returns>
	IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action endAction)
	{
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true, false, 0, string.Empty))
		{
			while (!nr.IsDone)
			{
				yield return 0;	// リクエストが終わるまで毎フレーム待つ.
			}

			if (nr.Error == null)
			{
				if (!isAlpha)
				{
					tex = (Texture2D)nr.AssetBundle;
				}
				else
				{
					alphaTex = (Texture2D)nr.AssetBundle;
				}
			}
			if (endAction != null) endAction();
		}
	}

	/// <summary>
	/// 表示しているアイコンが違えば取得
	/// </summary>
	/// <param name="iconId"></param>
	protected void CheckNowIconId(string iconId)
	{
		if (IconImg == null) return;
		if (!IconImg.gameObject.activeSelf) return;
		if (nowIconId == iconId && IconImg.texture != null) return;
		if (!gameObject.activeInHierarchy) return;
		if (transform.parent != null && !transform.parent.gameObject.activeInHierarchy) return;
		// Stopping by name works because the coroutine was started with the string overload. This
		// cancels an icon load already in progress before the new one starts.
		StopCoroutine("SetUserIconCoroutine");
		StartCoroutine("SetUserIconCoroutine", iconId);
	}

}
