/*
 * Holds UI references for the result-screen unit release popup and offers a coroutine that loads
 * the unit's upper-body image. When run as a coroutine, it waits one frame, builds an asset path
 * from the unit and skin ids, then passes the normal and alpha image paths to the loader on
 * UnitImage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


/// <summary>
/// リザルト画面でユニット解放向け処理に使用するPopUpObject
/// </summary>
public class BattleResultUnitReleasePopupObject : MonoBehaviourCustom
{
	// スキル　アビリティ排他消して確認
	public GameObject Skill;
	public GameObject Ability;

	public Text SkillNameText;			// スキル名
	public Text SkillBaseText;			// スキル説明文

	public Text AbilityNameText;		// アビリティ名
	public Text EffectText;				// アビリティやスキルの効果
	
	/// <summary>
	/// Must carry a UIAssetLoadController component, because UnitImageDownLoad fetches it from this
	/// object and calls it without checking for null.
	/// </summary>
	public RawImage UnitImage;			// ユニット画像
	public Material UnitMat;			// ユニット画像の反射マテリアル

	public Button thisBtn;				// このオブジェクトのボタン

	public Animator popupAnimator;		// ポップアップ表示用アニメーション
	public Animator skillAnimator;		// スキルオブジェクト表示用アニメーション
	public Animator abilityAnimator;	// アビリティオブジェクト表示用アニメーション
    
	/// <summary>
	/// ユニットイメージを表示する
	/// </summary>
	public IEnumerator UnitImageDownLoad(int id, int skin_id)
	{
        yield return 0; // ロードすると一瞬だけ装備画像が出て、戻る時と同じ感じ見栄えが悪くなるので１フレーム待機させます

        // アセットパス取得
        UnitAssetPath unitAsset = new UnitAssetPath(id, skin_id);

		// 読み込むロード用コンポーネント
		UIAssetLoadController loader = UnitImage.GetComponent<UIAssetLoadController>();

  		// 通常画像とアルファ画像を読み込む
		loader.LoadWithAlpha( GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));
	}
}
