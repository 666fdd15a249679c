/*
 * Holds only a reference to the camera object used with the rotating unit model display.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Battle
{
	// ------------------------------------------------------------------------
	/// <summary>
	/// モデルを回転表示する親オブジェクト
	/// </summary>
	public class BattleResultUnitModelParentObject : MonoBehaviour
	{
		public GameObject UnitModelCamera;
	}
}
