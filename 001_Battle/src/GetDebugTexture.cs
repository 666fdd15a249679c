/*
 * Shows a fixed-path banner texture on this object's Image. On Start a coroutine requests the
 * bundle from AssetBundleManager and polls every frame until it is done; if there is no error, it
 * passes the result, cast to Texture2D, to SetSprite.
 */
using UnityEngine;
using System.Collections;

public class GetDebugTexture : MonoBehaviourCustom
{
	UnityEngine.UI.Image	img;
	string	url = "/Image/Banner/ba001_01_tex";
	
	void Start()
	{
		img = GetComponent<UnityEngine.UI.Image>();
		StartCoroutine( CheckAssetDownload2() );
	}
	
	/// <summary>
	/// Same polling flow through NetworkManager, but it checks for a non-null AssetBundle rather
	/// than for Error.
	/// </summary>
	IEnumerator CheckAssetDownload()
	{
		NetworkManager.NetworkResponse nr = null;
		using( nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true, false) )
		{
			while (nr.IsDone == false)
			{
				yield return 0;
			}
			if( nr.AssetBundle != null ){
				SetSprite( (Texture2D)nr.AssetBundle );
			}
		}
	}
	IEnumerator CheckAssetDownload2()
	{
		NetworkManager.NetworkResponse nr = null;
		using( nr = Singleton<AssetBundleManager>.Instance.GetAssetBundle(
				url, true,false ) )
		{
			while (nr.IsDone == false)
			{
				yield return 0;
			}
			if (nr.Error == null){
				SetSprite( (Texture2D)nr.AssetBundle );
			}
		}
	}
	/// <summary>
	/// Wraps the whole texture in a sprite with a centred pivot at one pixel per unit, so a 256x128
	/// texture gives rect (0,0,256,128). It also sets the Image material's _MainTex.
	/// </summary>
	void SetSprite( Texture2D asset )
	{
		Texture2D	assets	= asset;
		var rect = new Rect(0.0f,0.0f,(float)assets.width,(float)assets.height);
		var sprite	= Sprite.Create(assets, rect, new Vector2(0.5f, 0.5f), 1f);
		img.sprite = sprite;
		img.material.SetTexture("_MainTex", sprite.texture);
	}
}
