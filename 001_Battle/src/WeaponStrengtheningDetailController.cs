/*
 * Builds a confirmation panel for strengthening a weapon. It shows the chosen materials as icons,
 * the weapon's current stats in one detail view and its projected stats in a second, and
 * highlights each projected value that rises. OK sends the base and material ids to the server,
 * and the response callback starts InstanceProduction. That coroutine loads three asset bundles
 * one after another, refreshes the owning controller, and hands old and stored weapon data to the
 * production animation. Cancel and the back button both destroy the panel, and the loaders report
 * completion only through the bool flags InstanceProduction polls.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class WeaponStrengtheningDetailController : MonoBehaviour
{
	public WeaponDetailController before_weapon_detail;

	public WeaponDetailController after_weapon_detail;

	/// <summary>
	/// Slots for material icons, filled by Init in StrengtheningList order, starting at index 0.
	/// </summary>
	public GameObject[] StrengtheningMaterialParent = new GameObject[6];

	public GameObject DetailBase;

	public GameObject BeforeParent;

	public GameObject AfterParent;

	public Button OKBtn;

	public Button CancelBtn;

	public PopupObjects popUpObjects;

	public GameObject WeaponIcon;

	public GameObject AlertObj;

	public Text AlertText;

	public Color32 UpColor = new Color32(0, byte.MaxValue, 60, byte.MaxValue);

	public Color32 DownColor = new Color32(byte.MaxValue, 0, 0, byte.MaxValue);

	public GameObject WeaponStrengtheningProduction;

	private Color32 UpPointTextColor = new Color32(0, byte.MaxValue, 100, byte.MaxValue);

	private Color32 UpPointOutlineColor = new Color32(0, 80, 0, byte.MaxValue);

	/// <summary>
	/// Set by LoadProductionPre, LoadMainWeaponImage and LoadAlfaWeaponImage when their bundle
	/// arrives without a timeout; InstanceProduction waits on each in turn.
	/// </summary>
	private bool isProductionPreLoad;

	private bool isMainWeaponImage;

	private bool isAlfaWeaponImage;

	/// <summary>
	/// uwData is the weapon being strengthened, and controller supplies the material list and the
	/// level, awakening and experience projections. multiAction may be null; otherwise it runs in
	/// InstanceProduction after the list is refreshed.
	/// </summary>
	public void Init(UserWeaponData uwData, WeaponStrengtheningController controller, Action multiAction)
	{
		WeaponDataModel weaponDataModel = CacheManager.WeaponMasterData[uwData.weapon_id.ToString()];
		// The alert is shown only when controller.IsAlert() is true, and its text names the rarity
		// configured as the server's alert threshold.
		if (controller.IsAlert())
		{
			AlertObj.SetActive(value: true);
			AlertText.text = "※" + CacheManager.WeaponRarityMasterData[Singleton<Config>.Instance.serverConfig.weaponUpgradeAlertRarity.ToString()].name + "以上の武器が素材に使用されています。";
		}
		int slotIndex = 0;
		// Each icon is reparented into its slot and then has position, scale and size reset so the
		// slot's layout applies.
		foreach (KeyValuePair<long, UserWeaponData> strengthening in controller.StrengtheningList)
		{
			if (slotIndex > controller.MaxSelectNum)
			{
				break;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(WeaponIcon);
			gameObject.transform.SetParent(StrengtheningMaterialParent[slotIndex].transform);
			RectTransform iconRect = gameObject.GetComponent<RectTransform>();
			iconRect.localPosition = Vector3.zero;
			iconRect.localScale = Vector3.one;
			iconRect.sizeDelta = Vector3.zero;
			WeaponIconController iconController = gameObject.GetComponent<WeaponIconController>();
			iconController.SetAll(CacheManager.WeaponMasterData[strengthening.Value.weapon_id.ToString()], strengthening.Value);
			iconController.UpdateColor();
			slotIndex++;
		}
		GameObject beforeDetailObject = UnityEngine.Object.Instantiate(DetailBase);
		beforeDetailObject.transform.SetParent(BeforeParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(beforeDetailObject, Vector3.one);
		before_weapon_detail = beforeDetailObject.GetComponent<WeaponDetailController>();
		before_weapon_detail.InitUserWeapon(uwData, false, false);
		GameObject afterDetailObject = UnityEngine.Object.Instantiate(DetailBase);
		afterDetailObject.transform.SetParent(AfterParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(afterDetailObject, Vector3.one);
		after_weapon_detail = afterDetailObject.GetComponent<WeaponDetailController>();
		after_weapon_detail.InitUserWeapon(uwData, false, false);
		WeaponAllData weaponAllData = ComboExtensions.GetWeaponAllData(uwData.weapon_id, uwData.level, uwData.awakening);
		int levelUpValue = 0;
		levelUpValue = controller.GetLevelUpValue(uwData);
		int newLevel = 1;
		// Projected level is current level plus gain, capped at the rarity's maxlv: level 10 with
		// a gain of 35 and maxlv 40 gives 40, while a gain of 5 gives 15.
		newLevel = ((levelUpValue + uwData.level < CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[uwData.weapon_id.ToString()].rarity.ToString()].maxlv) ? (levelUpValue + uwData.level) : CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[uwData.weapon_id.ToString()].rarity.ToString()].maxlv);
		int awakeUpValue = controller.UpAwakeNum(uwData);
		if (awakeUpValue != 0)
		{
			// Awakening is capped at 4, so a weapon at awakening 3 gaining 2 only gains 1.
			int maxAwakening = 4;
			if (uwData.awakening + awakeUpValue >= maxAwakening)
			{
				awakeUpValue = maxAwakening - uwData.awakening;
			}
		}
		// Only markers for new awakening steps are turned on: from awakening 1 with a gain of 2,
		// indices 1 and 2 light up.
		for (int i = 0; i < uwData.awakening + awakeUpValue; i++)
		{
			if (uwData.awakening <= i)
			{
				after_weapon_detail.NewAwakeObjs[i].SetActive(value: true);
			}
		}
		// The after view uses the projected level and awakening; every comparison below is against
		// weaponAllData, the current state.
		WeaponAllData afterWeaponAllData = ComboExtensions.GetWeaponAllData(uwData.weapon_id, newLevel, uwData.awakening + awakeUpValue);
		after_weapon_detail.HpValueText.text = "+" + afterWeaponAllData.parameters.HP.ToString();
		after_weapon_detail.AtkValueText.text = "+" + afterWeaponAllData.parameters.Atk.ToString();
		after_weapon_detail.AgiValueText.text = "+" + afterWeaponAllData.parameters.Agi.ToString();
		after_weapon_detail.NowLvText.text = newLevel.ToString();
		after_weapon_detail.MaxLvText.text = CacheManager.WeaponRarityMasterData[weaponDataModel.rarity.ToString()].maxlv.ToString();
		after_weapon_detail.ExpValue.value = controller.SetExpValue(controller.TotalExp(), uwData.level);
		int afterWeaponPoint = ComprehensiveExtensions.GetWeaponPoint(uwData.weapon_id, afterWeaponAllData.parameters.Level, afterWeaponAllData.parameters.Awakening);
		after_weapon_detail.LightLvText.text = "+" + afterWeaponPoint;
		// Up colours are applied only inside this block; values that do not rise keep the detail
		// view's own colour.
		if (uwData.level < newLevel + levelUpValue || awakeUpValue != 0)
		{
			if (weaponAllData.parameters.HP < afterWeaponAllData.parameters.HP)
			{
				after_weapon_detail.HpValueText.color = UpColor;
			}
			if (weaponAllData.parameters.Atk < afterWeaponAllData.parameters.Atk)
			{
				after_weapon_detail.AtkValueText.color = UpColor;
			}
			if (weaponAllData.parameters.Agi < afterWeaponAllData.parameters.Agi)
			{
				after_weapon_detail.AgiValueText.color = UpColor;
			}
			int currentWeaponPoint = ComprehensiveExtensions.GetWeaponPoint(uwData);
			if (currentWeaponPoint < afterWeaponPoint)
			{
				after_weapon_detail.LightLvText.color = UpPointTextColor;
				after_weapon_detail.LightLvText.GetComponent<Outline>().effectColor = UpPointOutlineColor;
			}
			if (weaponDataModel.stack_id != 0)
			{
				// Only stack icons beyond the current count are revealed: going from 2 to 3 active
				// stacks shows index 2.
				for (int j = 0; j < afterWeaponAllData.ActiveStackAbility.Stack; j++)
				{
					if (j >= weaponAllData.ActiveStackAbility.Stack)
					{
						after_weapon_detail.NewStackIcons[j].gameObject.SetActive(value: true);
					}
				}
			}
		}
		after_weapon_detail.weaponIconController.SetAwakeNum(uwData.awakening + awakeUpValue);
		if (weaponDataModel.main_weapon_skill_id != 0)
		{
			after_weapon_detail.MainWeaponSkillDamageText.text = afterWeaponAllData.MainSkillDamage.ToString();
			if (uwData.awakening < uwData.awakening + awakeUpValue)
			{
				after_weapon_detail.weaponIconController.AwakeNumText.color = UpColor;
				if (weaponAllData.MainSkillDamage != afterWeaponAllData.MainSkillDamage)
				{
					after_weapon_detail.MainWeaponSkillDamageText.color = UpColor;
				}
				// The main-skill use count is written and highlighted only when the projected
				// awakening reaches the cap of 4.
				if (uwData.awakening + awakeUpValue >= 4)
				{
					after_weapon_detail.MainWeaponSkillUseValueText.text = afterWeaponAllData.parameters.MainSkillAvailableNum.ToString();
					after_weapon_detail.MainWeaponSkillUseValueText.color = UpColor;
				}
			}
		}
		if (weaponDataModel.sub_weapon_skill_id != 0)
		{
			after_weapon_detail.SubWeaponSkillTipsText.text = afterWeaponAllData.SubSkill.comment.ToString();
			if (uwData.awakening < uwData.awakening + awakeUpValue)
			{
				after_weapon_detail.SubWeaponSkillTipsText.color = UpColor;
			}
		}
		// The Where filter drops clicks made while Escape is held or with two or more touches;
		// AddTo ends the subscription with this component.
		OKBtn.OnClickAsObservable().Where((Unit x) => (!Input.GetKey(KeyCode.Escape) && Input.touchCount < 2) ? true : false).Subscribe(delegate
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetCloneDate();
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Dictionary<string, string> queryParams = new Dictionary<string, string>();
			UserWeaponData uWeaponData = uwData;
			// Parameters are base_uwid plus material_uwids[0], material_uwids[1] and so on,
			// numbered in StrengtheningList order.
			queryParams.Add("base_uwid", uWeaponData.id.ToString());
			int materialIndex = 0;
			foreach (KeyValuePair<long, UserWeaponData> material in controller.StrengtheningList)
			{
				queryParams.Add("material_uwids[" + materialIndex + "]", material.Value.id.ToString());
				materialIndex++;
			}
			// InstanceProduction starts only from the callback passed to StrengtheningWeapon,
			// which supplies the response JSON.
			StartCoroutine(Singleton<WeaponNetworkController>.Instance.StrengtheningWeapon(queryParams, delegate(JsonData json)
			{
				StartCoroutine(InstanceProduction(uwData, controller, multiAction, json));
			}));
		})
			.AddTo(this);
		CancelBtn.OnClickAsObservable().Where((Unit x) => (!Input.GetKey(KeyCode.Escape) && Input.touchCount < 2) ? true : false).Subscribe(delegate
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			UnityEngine.Object.Destroy(base.gameObject);
		})
			.AddTo(this);
		// The back-button action destroys the panel, like Cancel.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// Each load is started and then polled once per frame. A timed-out load leaves its flag false,
	/// so this coroutine keeps waiting until the popup's retry succeeds.
	/// </summary>
	private IEnumerator InstanceProduction(UserWeaponData uwData, WeaponStrengtheningController controller, Action multiAction, JsonData json)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		StartCoroutine(LoadProductionPre());
		while (!isProductionPreLoad)
		{
			yield return 0;
		}
		StartCoroutine(LoadMainWeaponImage(uwData.weapon_id));
		while (!isMainWeaponImage)
		{
			yield return 0;
		}
		StartCoroutine(LoadAlfaWeaponImage(uwData.weapon_id));
		while (!isAlfaWeaponImage)
		{
			yield return 0;
		}
		// The weapon is reread by id from GameDataManager so the controller holds the stored entry
		// rather than the uwData captured in Init.
		controller.select_weapon_data = Singleton<GameDataManager>.Instance.userWeaponData.Data[uwData.id];
		controller.UpdateList();
		if (multiAction != null)
		{
			multiAction();
		}
		Singleton<GameDataManager>.Instance.isConnect = false;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		GameObject productionObj = UnityEngine.Object.Instantiate(WeaponStrengtheningProduction);
		RectTransform rt = productionObj.GetComponent<RectTransform>();
		rt.localPosition = Vector3.zero;
		rt.localScale = Vector3.one;
		rt.sizeDelta = Vector2.zero;
		WeaponStrengtheningProductionController com = productionObj.GetComponent<WeaponStrengtheningProductionController>();
		// The production receives the pre-strengthening uwData, the stored entry for the same id,
		// this panel's GameObject and the server response.
		StartCoroutine(com.Init(uwData, Singleton<GameDataManager>.Instance.userWeaponData.Data[uwData.id], base.gameObject, json));
	}

	/// <summary>
	/// All three loaders share one pattern: they wait for the bundle request and set their flag on
	/// success. On timeout they show a popup whose first action restarts the same loader and whose
	/// second calls GoBackLogo.
	/// </summary>
	private IEnumerator LoadProductionPre()
	{
		string url = "/Production/UI/pu0003_pre";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			if (!nr.isTimeout)
			{
				isProductionPreLoad = true;
			}
			else
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate
				{
					StartCoroutine(LoadProductionPre());
				}, GoBackLogo);
			}
		}
	}

	private IEnumerator LoadMainWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4) + "_c_tex";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			if (!nr.isTimeout)
			{
				isMainWeaponImage = true;
			}
			else
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate
				{
					StartCoroutine(LoadMainWeaponImage(id));
				}, GoBackLogo);
			}
		}
	}

	private IEnumerator LoadAlfaWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4) + "_a_tex";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			if (!nr.isTimeout)
			{
				isAlfaWeaponImage = true;
			}
			else
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", delegate
				{
					StartCoroutine(LoadAlfaWeaponImage(id));
				}, GoBackLogo);
			}
		}
	}

	/// <summary>
	/// Runs the scene manager's GoBackLogo coroutine on this component; it is the timeout popup's
	/// second action.
	/// </summary>
	private void GoBackLogo()
	{
		StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
	}
}
