/*
 * Builds the skin screen's objects from the prefabs on CtrlObj and records each instance back on
 * it, so the matching destroy call and UnitSkinObject.OnDestroy can find it later. The collider is
 * parented to the shared UI canvas and skin buttons to CtrlObj.Content.
 */
using UnityEngine;

//-----------------------------------------------------------
// UnitSkinInstanceクラス
//-----------------------------------------------------------
public class UnitSkinInstance : MonoBehaviour
{
	///<summary>UnitSkinObjectスクリプト</summary>
	public UnitSkinObject CtrlObj;

	/// <summary>
	/// タッチを無効化するためのコライダーを生成します。
	/// </summary>
	public GameObject InstanceCollider()
	{
		// Any earlier collider is destroyed first, so at most one exists through this class.
		this.DestroyCollider();

		GameObject obj = Instantiate(CtrlObj.ColliderPre) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		CtrlObj.Collider = obj;
		return obj;
	}

	/// <summary>
	/// タッチを無効化するためのコライダーを破棄します。
	/// </summary>
	public void DestroyCollider()
	{
		// Clearing the field after Destroy lets later calls and OnDestroy skip an object that is
		// already gone.
		if(CtrlObj.Collider == null) return;
		Destroy(CtrlObj.Collider);
		CtrlObj.Collider = null;
	}

	/// <summary>
	/// カメラを生成する
	/// </summary>
	public GameObject InstanceCamera()
	{

		GameObject obj = UnityEngine.Object.Instantiate(CtrlObj.UnitSkinListCameraPre) as GameObject;
		CtrlObj.UnitSkinCamera = obj;

		return obj;
	}

	/// <summary>
	/// カメラを破棄します。
	/// </summary>
	public void DestroyCamera()
	{
		// As with the collider, the field is cleared so a second call or OnDestroy does nothing.
		if(CtrlObj.UnitSkinCamera == null) return;
		Destroy(CtrlObj.UnitSkinCamera);
		CtrlObj.UnitSkinCamera = null;
	}

	/// <summary>
	/// スキン選択ボタンを生成する
	/// </summary>
	public GameObject InstanceSkinListBase()
	{

		GameObject obj = UnityEngine.Object.Instantiate(CtrlObj.UnitSkinListBasePre) as GameObject;
		obj.transform.SetParent(CtrlObj.Content.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		return obj;
	}

}
