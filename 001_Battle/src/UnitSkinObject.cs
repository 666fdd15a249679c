/*
 * Holds the prefabs and the live objects of the skin screen; UnitSkinInstance fills the live
 * fields and UnitSkinController reads them. When this component is destroyed, it also destroys the
 * collider, the skin canvas and the skin camera if they still exist.
 */
using UnityEngine;

//-----------------------------------------------------------
// UnitSkinObjectクラス
//-----------------------------------------------------------
public class UnitSkinObject : MonoBehaviour
{
	/// <summary>ユニットスキンカメラ</summary>
	public GameObject UnitSkinListCameraPre;

	/// <summary>スキンボタン</summary>
	public GameObject UnitSkinListBasePre;

	/// <summary>コライダー</summary>
	public GameObject ColliderPre;

	/// <summary>ユニットの影</summary>
	public GameObject UnitShadowPre;

	/// <summary>タッチ制御用コライダー</summary>
	public GameObject Collider;

	/// <summary>スキン変更キャンパス</summary>
	public GameObject UnitSkinCanvas;

	/// <summary>スキン変更カメラ</summary>
	public GameObject UnitSkinCamera;

	/// <summary>ユニットルート</summary>
	public GameObject UnitModelRoot;

	/// <summary>ユニットルートの子要素にくっつけたい</summary>
	public GameObject UnitModel;

	/// <summary>スキンボタン格納領域</summary>
	public GameObject Content;

	/// <summary>白幕</summary>
	public GameObject MaskBG;

	/// <summary>シーンのアニメーター</summary>
	public Animator SceneAnimator;

	/// <summary>
	/// 削除した時に呼ばれるメソッド
	/// </summary>
	public void OnDestroy()
	{
		// Each field is checked first because DestroyCollider or DestroyCamera may already have
		// destroyed it and set it to null.
		if(this.Collider != null)
		{
			Destroy(this.Collider);
			Collider = null;
		}

		if(this.UnitSkinCanvas != null)
		{
			Destroy(this.UnitSkinCanvas);
			UnitSkinCanvas = null;
		}

		if(this.UnitSkinCamera != null)
		{
			Destroy(this.UnitSkinCamera);
			UnitSkinCamera = null;
		}
	}
}
