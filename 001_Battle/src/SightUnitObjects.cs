using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 相手ユニット写真確認.
/// </summary>
public class SightUnitObjects : MonoBehaviourCustom {
	/// <summary>
	/// 色付き(本来表示するユニットイメージ。輝度調整を内蔵)
	/// </summary>
	public RawImage UnitColorImage;
	/// <summary>
	/// 戻るボタン.
	/// </summary>
	public Button BackButton;
	
	public UIAssetLoadController AssetLoad;
}
