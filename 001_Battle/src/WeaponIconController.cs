/*
 * Fills one weapon icon tile: artwork, up to two job icons, awakening level, equipped and
 * favourite markers, and a gray tint. SetAll is the usual entry point and calls the individual
 * setters. The artwork loads asynchronously, so the RawImage is hidden in Awake and Update reveals
 * it once a texture arrives.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;
using UnityEngine.UI;

public class WeaponIconController : MonoBehaviour {


	public RawImage WeaponIcon;

	public RawImage[] JobIcons = new RawImage[2];
	public Text AwakeNumText;

	public Texture AllJobIcon;

	public GameObject EquipObj;

	public UserWeaponData my_weapon_data;
	public WeaponDataModel my_data_model;


	public LimitingDistanceClick thisBtn;

	public GameObject FocusImage;

	public GameObject AwakeMax;

	public GameObject FavoriteIcon;

	public void Awake(){
		WeaponIcon.enabled = false;
	}

	public void Update(){
		if (WeaponIcon.texture != null) {
			WeaponIcon.enabled = true;
		}
	}

	/// <summary>
	/// Without a user weapon, only the artwork and job icons are set; the awake text and equip
	/// marker are cleared and the tint is left unchanged.
	/// </summary>
	public void SetAll(WeaponDataModel dataModel,UserWeaponData uwData = null , bool setJob = true, bool setEquip = true, bool setAwake = true){
		my_data_model = dataModel;
		my_weapon_data = uwData;
		SetIcon (dataModel);
		if (setJob) {
			SetJobIcon (dataModel);
		}
		if (uwData != null) {
			if (setAwake) {
				SetAwakeNum (uwData);
			} else {
				if (AwakeNumText != null) {
					AwakeNumText.text = string.Empty;
				}
			}
			// Hides the equip marker first, so SetEquip only has to turn it on.
			if (EquipObj != null) {
				EquipObj.SetActive (false);
			}
			if (setEquip) {
				SetEquip (uwData);
			}
			SetFavoriteIcon (uwData);
			UpdateColor (uwData);
		} else {
			AwakeNumText.text =string.Empty;
			EquipObj.SetActive (false);
		}
	}

	public void SetIcon(WeaponDataModel dataModel){
		GameManager.Instance.IconLoader.DownLoadRawImage (WeaponIcon, 12, dataModel.id, false);
	}

	/// <summary>
	/// 0 shows nothing, 1 to 3 show "+n", and 4 or more hide the text and show the max marker; for
	/// example, awakening 2 gives "+2".
	/// </summary>
	public void SetAwakeNum(UserWeaponData uwData){
		if (uwData.awakening != 0) {
			if (uwData.awakening < 4) {
				AwakeNumText.text = "+" + uwData.awakening.ToString ();
				AwakeMax.SetActive (false);
			} else {
				AwakeNumText.text = string.Empty;
				AwakeMax.SetActive (true);
			}
		} else {
			AwakeNumText.text = string.Empty;
			AwakeMax.SetActive (false);
		}
	}
	public void SetAwakeNum(int awakeNum){
		if (awakeNum != 0) {
			if (awakeNum < 4) {
				AwakeNumText.text = "+" + awakeNum.ToString ();
				AwakeMax.SetActive (false);
			} else {
				AwakeNumText.text = string.Empty;
				AwakeMax.SetActive (true);
			}
		} else {
			AwakeNumText.text = string.Empty;
			AwakeMax.SetActive (false);
		}
	}
	public void SetEquip(UserWeaponData uwData){
		if (uwData.GetEquipUnitUniqueID () != 0) {
			EquipObj.SetActive (true);
		}
	}

	public void SetFavoriteIcon(UserWeaponData uwData){
		if (FavoriteIcon == null) {
			return;
		}
		if (uwData.favorite == 1) {
			FavoriteIcon.SetActive (true);
		} else {
			FavoriteIcon.SetActive (false);
		}
	}


	/// <summary>
	/// Hides both slots, then gives the next slot to each nonzero id that is in the job master with
	/// active == 1, so at most two such ids may occur. Id 0 shows the all-jobs icon in slot 0.
	/// </summary>
	public void SetJobIcon(WeaponDataModel dataModel){

		int i = 0;

		JobIcons [0].gameObject.SetActive (false);
		JobIcons [1].gameObject.SetActive (false);

		foreach (int id in dataModel.GetJobIds()) {
			if (id != 0) {
				if (CacheManager.JobMasterData.ContainsKey (id.ToString ()) && CacheManager.JobMasterData [id.ToString ()].active == 1) {
					JobIcons [i].gameObject.SetActive (true);
					UIAssetLoadController controller = JobIcons [i].GetComponent<UIAssetLoadController> ();
					JobIcons [i].gameObject.SetActive (true);
					controller.Load ("Image/icon/job_mini/jo" + id.Complete (4) + "_mini_tex", false, true);
					i++;
				}
			} else {
				JobIcons [1].gameObject.SetActive (false);
				JobIcons [0].gameObject.SetActive (true);
				JobIcons [0].texture = AllJobIcon;
			}
			
		}


	}

	public void SetRarity(UserWeaponData uwData){
	}

	/// <summary>
	/// Each call adds another subscription, so calling it twice runs action twice per tap. The tap
	/// sound plays after the action.
	/// </summary>
	public void SetBtn(Action action){
		thisBtn.Interactible = true;
		thisBtn.OnClick.AsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {

				if(action != null){
					action();
				}
				CriSoundManager.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
			}).AddTo(this);
	}

	/// <summary>
	/// Resets the tile to empty; Update shows the icon again once a texture is assigned.
	/// </summary>
	public void SetNull(){
		WeaponIcon.texture = null;
		WeaponIcon.enabled = false;
		if (AwakeNumText != null) {
			AwakeNumText.text = string.Empty;
		}
		if (EquipObj != null) {
			EquipObj.SetActive (false);
		}
		if (AwakeMax != null) {
			AwakeMax.SetActive (false);
		}
	}

	/// <summary>
	/// The tint is gray when the weapon is refine-disabled or disabled is true, and white
	/// otherwise; with no arguments it is always white.
	/// </summary>
	public void UpdateColor(UserWeaponData uwData = null ,bool disabled = false){
		Color c = ((uwData != null && uwData.refine_disabled) || disabled) ? Color.gray : Color.white;
		if (WeaponIcon != null) {
			WeaponIcon.color = c;
		}
		if (JobIcons [0] != null) {
			JobIcons [0].color = c;
		}
		if (JobIcons [1] != null) {
			JobIcons [1].color = c; 
		}
	}

}
