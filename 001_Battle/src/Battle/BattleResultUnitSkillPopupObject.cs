/*
 * Plain holder of inspector-assigned UI references for a result-screen popup: skill name text, its
 * own button, a unit image and that image's material.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Battle
{
	// ------------------------------------------------------------------------
	/// <summary>
	/// リザルト画面でユニット解放向け処理に使用するPopUpObject
	/// </summary>
	public class BattleResultUnitSkillPopupObject : MonoBehaviour
	{
		public Text SkillNameText;

		public Button thisBtn;	// このオブジェクトのボタン

		// ユニットイメージを表示する
		public RawImage UnitImage;
		
		public Material UnitMat; // ユニット画像の反射マテリアル
	}

}
