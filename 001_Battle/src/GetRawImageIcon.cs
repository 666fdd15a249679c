/*
 * Loads a texture from an asset bundle into a RawImage. The image is kept transparent and a
 * loading object is shown until the texture arrives. LoadImageIcon starts the coroutine and keeps
 * it in coroutine, so StopLoadImageIcon can stop it and remove the loading object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetRawImageIcon : MonoBehaviourCustom
{

	public RawImage IconRawImage;

	private IEnumerator coroutine;


	/// <summary>
	/// Loads the image icon. If no RawImage is assigned, the one on this object is used
	/// </summary>
	/// <param name="path">Asset bundle path.</param>
	/// <param name="size">Size.</param>
	public void LoadImageIcon(string path, LoadingController.LOAD_UI_SIZE size = default(LoadingController.LOAD_UI_SIZE))
	{
		coroutine = LoadRawImageIconCoroutine(path, size);
		StartCoroutine(coroutine);
	}


	public void StopLoadImageIcon()
	{
		// The loading object is removed here because a coroutine stopped from outside never
		// reaches its own removal step.
		UIAssetLoadController loader = gameObject.GetComponent<UIAssetLoadController>();
		if (loader != null)
		{
			loader.DestroyAssetLoadParentObj();
		}

		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
	}


	private IEnumerator LoadRawImageIconCoroutine(string path, LoadingController.LOAD_UI_SIZE size)
	{
		//set image
		if (IconRawImage == null)
		{
			IconRawImage = GetComponent<RawImage>();
		}

		if (IconRawImage == null)
		{
			yield break;
		}

		//set loading object
		IconRawImage.color = new Color(IconRawImage.color.r, IconRawImage.color.g, IconRawImage.color.b, 0f);

		UIAssetLoadController CtrlAsset = gameObject.GetComponent<UIAssetLoadController>();

		if (CtrlAsset == null)
		{
			CtrlAsset = gameObject.AddComponent<UIAssetLoadController>();
		}
		// Any loading object left by an earlier load is removed before a new one is made.
		CtrlAsset.DestroyAssetLoadParentObj();
		CtrlAsset.MakeAssetLoadingObj(size, IconRawImage.gameObject.transform, null);

		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
		{
			while (!nm.IsDone)
				yield return 0;

			// On a failed load the image stays transparent and the loading object stays up,
			// because the coroutine exits before either is changed.
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}

			IconRawImage.texture = (Texture2D)nm.AssetBundle;

			IconRawImage.color = new Color(
							IconRawImage.color.r,
							IconRawImage.color.g,
							IconRawImage.color.b, 1f);

			CtrlAsset.DestroyAssetLoadParentObj();

		}
		coroutine = null;

	}
}
