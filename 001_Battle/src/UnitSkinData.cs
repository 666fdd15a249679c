/*
 * Shared state of the skin screen: the shown unit, skin buttons by id, the cameras to disable, and
 * the current skin id.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSkinData : MonoBehaviour
{
	/// <summary>ユニット基礎データ</summary>
	public UserUnitData Data;

	/// <summary>スキンボタン</summary>
	public Dictionary<int, UnitSkinBaseController> SkinBaseDic = new Dictionary<int, UnitSkinBaseController>();

	public List<Camera> CameraList = new List<Camera>();

	public int SkinID;
}
