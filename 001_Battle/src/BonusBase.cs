/*
 * A card for one login-bonus entry. Init stores the data, loads the icon and count, and spawns a
 * chest effect only for the entry whose id equals login_count. It then sets the Animator's
 * PhaseFlag and ComboFlag integers. Later, ChangeRoranComboFlg works only on the card that got a
 * chest: it passes the combo to the chest controller, switches the animator and copies the icon
 * and count into three combo slots. InitComeback is a separate path that fills the icon, count and
 * name from explicit values and never calls Init.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ログインボーナスベース.
/// </summary>
public class BonusBase : MonoBehaviourCustom
{
	[SerializeField]
	private LayoutElement	layoutElement;
	[SerializeField]
	private RawImage		iconImg;
	[SerializeField]
	private Text ItemNameText; // アイテム名
	[SerializeField]
	private Text			numText; // アメ数
	[SerializeField]
	private RawImage		comboIconImg1;
	[SerializeField]
	private Text			numText1; // TEN
	[SerializeField]
	private RawImage		comboIconImg2;
	[SerializeField]
	private Text			numText2; // 30DAY
	[SerializeField]
	private RawImage		comboIconImg3;
	[SerializeField]
	private Text			numText3; // 100DAY
	
	// ランダムチェスト
	[SerializeField]
	private GameObject		getObj; // 受け取り済み
	[SerializeField]
	private GameObject		RoranPre;
	[SerializeField]
	private GameObject		RoranParent;
    [SerializeField]
    private Animator anim;

	// ===== アニメーションフラグ =====
	private enum AnimFlgName : int
	{
		PhaseFlag = 0,//フェイズ
		ComboFlag = 1 //コンキチ選別
	}

	/// <summary>
	/// Set by Init; SetIcon, MakeRoran and SetComboIcon all read it, so none of them may run before
	/// Init.
	/// </summary>
	private LoginBonusDataModel	data;
	/// <summary>
	/// Stays null unless MakeRoran spawned a chest; ChangeRoranComboFlg relies on that null to skip
	/// cards without one.
	/// </summary>
	private LoginBonusRoranController ctrlRoran; // チェストの渦
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(int targetMasterId, LoginBonusDataModel _data)
	{
		data = _data;

		SetIcon();
		MakeRoran(targetMasterId);

		// Hidden first so that only the branch below decides whether it shows.
		getObj.SetActive(false);
		
		// 受け取り済み
		if (data.login_count < targetMasterId)
		{
			getObj.SetActive(true);
            // Example: login_count 3 and target 5 shows getObj with PhaseFlag 2; a target of 3 or
            // less leaves it hidden with PhaseFlag 1.
            anim.SetInteger(AnimFlgName.PhaseFlag.ToString(), 2);
        }
        else
        {
            anim.SetInteger(AnimFlgName.PhaseFlag.ToString(), 1);
        }

        // Each Init resets ComboFlag to 0; only ChangeAnim sets it otherwise.
        anim.SetInteger(AnimFlgName.ComboFlag.ToString(), 0);

    }

	/// <summary>
	/// アイコンセット.
	/// </summary>
	private void SetIcon()
	{
		// Expects the AssetIconLoader on the same GameObject as iconImg.
		var loader = iconImg.GetComponent<AssetIconLoader>();
		loader.DownLoadRawImage(iconImg, data.asset_type_id, data.asset_id); // アイコン選別
		numText.text = "x" + data.asset_count.ToString();
	}

	/// <summary>
	/// コンボ時のアイコンをセットする.
	/// </summary>
	private void SetComboIcon()
	{
		// The texture is copied only once iconImg already has one; until then the combo slots keep
		// their current texture, but the counts below are still written.
		if (iconImg.texture != null)
		{
			// 通常の花びら以外
			if (comboIconImg1.material != null && data.asset_type_id == 10)
				comboIconImg1.material = null;

			comboIconImg1.texture = iconImg.texture;
			
			if (comboIconImg2.material != null && data.asset_type_id == 10)
				comboIconImg2.material = null;
			
			comboIconImg2.texture = iconImg.texture;
			
			if (comboIconImg3.material != null && data.asset_type_id == 10)
				comboIconImg3.material = null;
			
			comboIconImg3.texture = iconImg.texture;
		}

		numText1.text = "x" + data.asset_count.ToString();
		numText2.text = "x" + data.asset_count.ToString();
		numText3.text = "x" + data.asset_count.ToString();
	}

	/// <summary>
	/// ランダムチェストを生成する.
	/// </summary>
    private void MakeRoran(int targetMasterId)
	{
		// ランダムチェスト以外なら生成しない
		if (targetMasterId != data.login_count)
		{
			// Only the card whose id equals login_count gets a chest; every other card keeps
			// ctrlRoran null.
			return;
		}

		var obj = GameObject.Instantiate(RoranPre) as GameObject;
		obj.transform.SetParent(RoranParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj);
		ctrlRoran = obj.GetComponent<LoginBonusRoranController>();
		ctrlRoran.SetStartFlg();
	}

	/// <summary>
	/// ランダムチェストコンボ選択.
	/// </summary>
	public void ChangeRoranComboFlg(int combo)
	{
		// ランダムチェストがない場合選別に入らない
		if (ctrlRoran == null)
			return;

		// The chest is told first, then the animator and combo icons follow.
		ctrlRoran.SetComboFlg(combo);
		ChangeAnim(combo);
		SetComboIcon();
	}

	/// <summary>
	/// チェストから持越しへの演出 色の変化.
	/// </summary>
	private void ChangeAnim(int combo)
	{
		anim.SetInteger(AnimFlgName.PhaseFlag.ToString(), 1);
		anim.SetInteger(AnimFlgName.ComboFlag.ToString(), combo);
	}
	
	/// <summary>
	/// 持ち越しからのボーナス
	/// </summary>
	public void InitComeback(int assetType, int assetId, int num)
	{
		var loader = iconImg.GetComponent<AssetIconLoader>();
		loader.DownLoadRawImage(iconImg, assetType, assetId); // アイコン選別
		numText.text = "x" + num.ToString();
        // ItemNameText is filled only on this path; Init leaves it untouched.
        ItemNameText.text = AssetString.GetAssetName((ASSET_TYPE)assetType, assetId, 1, false);
		getObj.SetActive(false);
	}

	/// <summary>
	/// X座標を取得.
	/// </summary>
	public float GetPosX()
	{
		// World-space x, not local or anchored position.
		return this.gameObject.transform.position.x;
	}
}
