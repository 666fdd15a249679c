/*
 * Fills a unit profile panel from a UserDetailData: name, level, HP, attack, agility, overall
 * point, awakening marks, job and unit icons, and a 3D model of the unit. Init sets the texts and
 * icons at once and then starts the MakeUnit coroutine. MakeUnit sizes the unit camera, waits,
 * shows a loading object, loads the unit with its first main weapon and parents the model under
 * unitParent. Close destroys the model that MakeUnit stored, and DisconnectInit empties the texts
 * and icon textures.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UnitProfielInfoController : MonoBehaviourCustom
{
	[SerializeField] private Text unitNameText; // ユニット名
	[SerializeField] private Text lvText; // レベル
	[SerializeField] private Text hpText; // hpテキスト
	[SerializeField] private Text atkText; // 攻撃力テキスト
	[SerializeField] private Text agiText; // 敏捷テキスト
	[SerializeField] private Text comprehensionText; // 総合力テキスト
	[SerializeField] private GameObject awakeObj; // 覚醒マーク
    [SerializeField] private GameObject superAwakeObj; // 超覚醒マーク
	[SerializeField] private Text awakeText; // 覚醒数テキスト
	[SerializeField] private RawImage iconImg; // アイコン
	[SerializeField] private RawImage jobIconImg; // 職業アイコン
	[SerializeField] private GameObject unitParent; // ユニット表示Parent
	[SerializeField] private GameObject FavoriteIcon; // お気にりアイコン
	[SerializeField] Camera unitCamera; // ユニット表示用カメラ
	private GameObject unitModel; // 生成したユニットオブジェクト


	private UserDetailData data;

	/// <summary>
	/// プロフィールポップアップからの初期化
	/// </summary>
	public void Init(UserDetailData _data, UserProfielPopupController _ctrlPopup)
	{
		this.data = _data;
		
		// お気にり登録解除された時の対策
		if (data.isFavorite)
		{
			// The icon is set both ways, so calling Init again after the favorite was removed
			// hides it.
			FavoriteIcon.SetActive(true);
		}
		else
		{
			FavoriteIcon.SetActive(false);
		}


		// 初期化
		UnitDataModel model = CacheManager.UnitMasterData[this.data.unit.unitId.ToString()];

		unitNameText.text = model.nickname + model.name;
		lvText.text = this.data.unit.level.ToString();
		UserUnitData userUnit = _data.unit.userUnit;
		UnitParameter up = null;
		// 自分なら称号とちょっと違う

		if (data.id == Singleton<GameDataManager>.Instance.userData.Id)
		{
			// The viewing user's own unit takes its parameters from its unit id alone, while
			// another user's unit is computed from its user unit with accessories, weapons and
			// skins. The overall point below always uses userUnit with the equipment lists, in
			// both cases.
			up = _data.unit.unitId.GetUnitParameter();
		}
		else
		{
			up = userUnit.GetUnitParameter(data.unit.userAccessorys, data.unit.userMainWeapons, data.unit.userSubWeapons, data.unit.SkinIds);
		}
		hpText.text = up.HP.ToString();
		atkText.text = up.Atk.ToString();
		agiText.text = up.Agi.ToString();
		comprehensionText.text = userUnit.GetPoint(data.unit.userAccessorys, data.unit.userMainWeapons, data.unit.userSubWeapons, ComprehensiveExtensions.PointOption.ALL).ToString();
		setAwakening(userUnit);
		SetJobTypeIcon(model.job_id);
		SetIcon(model.id);
		StartCoroutine(MakeUnit(model.id));
		return;
	}

	/// <summary>
	/// 覚醒の表示
	/// </summary>
	/// <param name="userUnit"></param>
	private void setAwakening(UserUnitData userUnit)
	{
		// A unit counts as not awakened when AwakeDM is null, and super awakening needs
		// super_awakening_flag to equal 1. At most one of the two marks is active, and both are
		// off when the unit is not awakened.
		bool isAwaked = userUnit.AwakeDM != null;
		bool isSuperAwake = isAwaked ? userUnit.AwakeDM.super_awakening_flag == 1 : false;

		// These widgets are optional; each one is updated only if it is assigned.
		if (awakeObj != null)
		{
			awakeObj.SetActive(isAwaked && !isSuperAwake);
		}
		if (superAwakeObj != null)
		{
			superAwakeObj.SetActive(isAwaked && isSuperAwake);
		}

		if (awakeText != null)
		{
			awakeText.text = isAwaked ? userUnit.AwakeDM.awakening.ToString() : string.Empty;
		}
	}

	/// <summary>
	/// Clears only the texts and icon textures. The favorite icon, the awakening marks and any
	/// model are left as they are.
	/// </summary>
	public void DisconnectInit()
	{
		unitNameText.text = string.Empty;
		lvText.text = string.Empty;
		hpText.text = string.Empty;
		atkText.text = string.Empty;
		agiText.text = string.Empty;
		comprehensionText.text = string.Empty;

		iconImg.texture = null;
		jobIconImg.texture = null;
	}

	/// <summary>
	/// 職業アイコン取得
	/// </summary>
	private void SetJobTypeIcon(int jobId)
	{
		// D4 pads the id to four digits, so job id 7 gives "/Image/icon/job_mini/jo0007_mini_tex".
		string path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", jobId);
		UIAssetLoadController workLoad = jobIconImg.gameObject.GetComponent<UIAssetLoadController>();
		// Reuses the loader component already on the icon object and adds one only if none exists,
		// so repeated Init calls do not stack components.
		if (workLoad == null) workLoad = jobIconImg.gameObject.AddComponent<UIAssetLoadController>();
		workLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		workLoad.DestroyAssetLoadParentObj();
		workLoad.Load(path, false, true);
	}

	public void Close()
	{
		// unitModel is set only by MakeUnit after a load that did not time out; until then it is
		// null here.
		Destroy(unitModel);
		unitModel = null;
	}

	private void SetIcon(int id)
	{
		// The icon path is built from the unit id together with the unit's skin_id.
		UnitAssetPath tmpassetPath = new UnitAssetPath(id, data.unit.skin_id);
		string path = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(tmpassetPath);

		UIAssetLoadController workLoad = iconImg.gameObject.GetComponent<UIAssetLoadController>();
		if (workLoad == null) workLoad = iconImg.gameObject.AddComponent<UIAssetLoadController>();
		workLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		workLoad.DestroyAssetLoadParentObj();
		workLoad.Load(path, false, true);
	}

	/// <summary>
	/// ユニット作成
	/// </summary>
	private IEnumerator MakeUnit(int unitId)
	{
		// The unit camera is sized before the 0.3 second wait and the load.
		setCamera();
		yield return new WaitForSeconds(0.3f);

		UIAssetLoadController load = gameObject.AddComponent<UIAssetLoadController>();
		load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		// The loading object is placed under unitParent, raised by 70 and scaled by 50. It is
		// destroyed only at the end, after the model is positioned.
		GameObject obj = load.MakeAssetLoadingObj(load.LoadUIsize, unitParent.transform, null);
		obj.transform.localPosition += new Vector3(0f, 70f, 0f);
		obj.transform.localScale = new Vector3(50f, 50f, 50f);
		Transform[] lchildren = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in lchildren)
		{
			// These children get the same layer 18 that the model's children get below.
			child.gameObject.layer = 18;
		}

		UnitAssetPath unitAsset = new UnitAssetPath(unitId, data.unit.skin_id);
		// Uses the id of the first main weapon, or 0 when the unit has none.
		int mainWeaponId = (data.unit.mainWeapons.Count > 0) ? data.unit.mainWeapons[0].weapon_id : 0;
		UnitAndWeapon unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndWeapon(unitAsset, mainWeaponId, null, true, true, unitParent);

		// Checks once per frame until the loader reports that it is done.
		while (!unit.IsDone)
		{
			yield return 0;
		}

		// On a timeout the coroutine ends here, and unitModel stays null.
		if (unit.IsTimeout)
		{
            yield break;
		}
		
		unitParent.transform.localScale = new Vector3(65f, 65f, 1f);
		unitModel = unit.UnitObj;
		// The model's local scale is saved before reparenting and restored afterwards. Setting
		// transform.parent keeps the world scale, so without this the local scale would shrink
		// under the (65, 65, 1) parent.
		Vector3 scale = unitModel.transform.localScale;
        unitModel.transform.parent = unitParent.transform;
		// This world position is replaced one frame later by a local position of zero.
		unitModel.transform.position = new Vector3(100f, 100, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		unitModel.transform.localScale = scale;
		Transform[] children = unitModel.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children)
		{
			child.gameObject.layer = 18;
		}

		Animator anim = unitModel.GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetBool("WorldSpaceEffect", false);
		}

		// 1フレ後
		yield return 0;

		// Close can destroy the model and set unitModel to null during the one-frame wait, which
		// is why it is checked here.
		if (unitModel != null)
		{
			unitModel.transform.localPosition = Vector3.zero;
		}

		Destroy(obj);
		obj = null;
	}

	//カメラのセッティング
	private void setCamera()
	{
		// Leaves unitCamera unchanged when the root has no Canvas or the Canvas has no world
		// camera.
		Canvas work = transform.root.GetComponent<Canvas>();
		if (work == null)
		{
			return;
		}
		Camera cam = work.worldCamera;
		if (cam == null)
		{
			return;
		}
		// For example, an orthographic size of 5 gives 4.3, and a perspective field of view of 60
		// gives 60 / 10 - 1 = 5.
		float orthorosize = cam.orthographic ? cam.orthographicSize - 0.7f : cam.fieldOfView / 10 - 1;
		unitCamera.orthographicSize = orthorosize;
	}
}
