using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// なかまをすくい隊専用バトルのリザルト画面下部に表示するボーナスの種類
/// </summary>
public class SpeedClearBonusObject : MonoBehaviourCustom
{
	/// <summary>The bonus item.</summary>
	public GameObject BonusItem;

	/// <summary>The logo icon image.</summary>
	public GameObject LogoIconImage;

	/// <summary>The no bonus image.</summary>
	public GameObject NoBonusImage;

	/// <summary>The engram image.</summary>
	public GameObject EngramImage;

	/// <summary>The engram.</summary>
	public GameObject Engram;

	/// <summary>The item.</summary>
	public GameObject Item;

	/// <summary>The item root.</summary>
	public GameObject ItemRoot;

	/// <summary>The detail popup btn.</summary>
	public Button DetailPopupBtn;

	/// <summary>The tear.</summary>
	public GameObject Tear;

	/// <summary>The tear text.</summary>
	public Text TearText;

	/// <summary>The bonus number object.</summary>
	public GameObject BonusNumObj;

	/// <summary>The bonus number text.</summary>
	public Text BonusNumText;
}
