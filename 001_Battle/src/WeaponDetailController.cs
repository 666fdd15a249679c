/*
 * Fills a weapon detail panel from master tables in CacheManager and from the computed values of
 * ComboExtensions.GetWeaponAllData. Four public init methods cover different sources: an owned
 * weapon record, a master model alone, another player's weapon with a given level, awakening and
 * exp, and an empty slot. Each runs the same sequence: icon and name, level cap, stat lines, exp
 * bar, main and sub skill texts with SetStatusIcon for the element icon, a reset and rebuild of
 * the stack icons and stack level rows, then the two tab buttons. Stack icons load through
 * StackIconLoad coroutines, one per shown slot. Only InitUserWeapon keeps the record in uwData and
 * can wire the favorite button, whose Favorite coroutine sends the toggle, reloads uwData, redraws
 * the on/off state and then calls back.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
public class WeaponDetailController : MonoBehaviour
{
	public WeaponIconController weaponIconController;
	public Text WeaponNameText;
	public Text HpValueText;
	public Text AtkValueText;
	public Text AgiValueText;
	public Text NowLvText;
	public Text MaxLvText;
	public Image MainWeaponSkillElementIcon;
	public Text MainWeaponSkillNameText;
	public Text MainWeaponSkillDamageText;
	public Text MainWeaponSkillDetailText;
	public Text MainWeaponSkillUseValueText;
	public Text SubWeaponSkillNameText;
	public Text SubWeaponSkillTipsText;
	public Slider ExpValue;
	public GameObject MainWeaponSkillCover;
	public GameObject SubWeaponSkillCover;
	public GameObject[] AwakeObjs = new GameObject[4];
	public GameObject[] NewAwakeObjs = new GameObject[4];
	public GameObject HpUpObj;
	public GameObject HpDownObj;
	public GameObject AtkUpObj;
	public GameObject AtkDownObj;
	public GameObject AgiUpObj;
	public GameObject AgiDownObj;
	public GameObject ActiveObject;
	public GameObject NoSelectObject;
	public Button WeaponSkillTabBtn;
	public Button StackTabBtn;
	public GameObject WeaponSkillObj;
	public GameObject StackObj;
	public Text StackNameText;
	public GameObject StackContent;
	public GameObject StackDetailPre;
	public Text LightLvText;
	/// <summary>
	/// Five icon slots for the active stack ability. The init methods show one slot per stack
	/// starting at index 0 and keep the rest hidden, so a stack count of 3 lights slots 0 to 2, all
	/// with the same icon.
	/// </summary>
	public RawImage[] StackIcons = new RawImage[5];
	public GameObject[] NewStackIcons = new GameObject[5];
	/// <summary>
	/// Holds the single loading marker that StackIconLoad creates and clears around each icon
	/// download.
	/// </summary>
	public UIAssetLoadController loadController;
	public GameObject EmptyStackObj;
	public Button FavoriteBtn;
	public GameObject FavoriteOnTextObj;
	public GameObject FavoriteOffTextObj;
	public GameObject FavoriteIcon;
	/// <summary>
	/// Appended to the server program path from GameDataManager when Favorite sends its request.
	/// </summary>
	private const string favoriteUrl = "api/weapon/favorite";
	/// <summary>
	/// The owned record last shown by InitUserWeapon. The favorite click handler reads its id and
	/// favorite flag, and Favorite replaces it with the record fetched again by id after each
	/// request.
	/// </summary>
	private UserWeaponData uwData;
	/// <summary>
	/// Handle to the current favorite click subscription. It is disposed before a new one is made,
	/// so calling InitUserWeapon again with isFavorite leaves a single handler on FavoriteBtn.
	/// </summary>
	private IDisposable favoriteSubscription;
	public GameObject MaterialInfo;
	public Text MaterialInfoText;
	/// <summary>
	/// Shows an owned weapon. Stats come from GetWeaponAllData at the record's level and awakening,
	/// and isSub picks sub_parameters over parameters for the three stat lines. Skill texts are
	/// looked up at the record's upgrade_rank. With isFavorite set, the favorite button is shown
	/// and wired, and action receives the reloaded record after each toggle.
	/// </summary>
	public void InitUserWeapon(UserWeaponData data, bool isSub = false, bool isFavorite = false, Action<UserWeaponData> action = null)
	{
		// Master tables are keyed by the id's string form, so a weapon_id of 105 reads entry
		// "105".
		WeaponDataModel weaponData = CacheManager.WeaponMasterData[data.weapon_id.ToString()];
		WeaponAllData AllParam = ComboExtensions.GetWeaponAllData(data.weapon_id, data.level, data.awakening);
		this.uwData = data;
		this.weaponIconController.SetAll(weaponData, data, true, false, true);
		this.weaponIconController.UpdateColor(null, false);
		this.WeaponNameText.text = weaponData.name.ToString();
		this.NowLvText.text = data.level.ToString();
		// A job of -1 marks a material weapon in this code. Such a weapon shows a cap of 1, a full
		// exp bar and its material comment instead of rarity-based values.
		if (weaponData.job != -1)
		{
			this.MaxLvText.text = CacheManager.WeaponRarityMasterData[weaponData.rarity.ToString()].maxlv.ToString();
		}
		else
		{
			this.MaxLvText.text = "1";
		}
		if (!isSub)
		{
			this.HpValueText.text = "+" + AllParam.parameters.HP;
			this.AtkValueText.text = "+" + AllParam.parameters.Atk;
			this.AgiValueText.text = "+" + AllParam.parameters.Agi;
		}
		else
		{
			this.HpValueText.text = "+" + AllParam.sub_parameters.HP;
			this.AtkValueText.text = "+" + AllParam.sub_parameters.Atk;
			this.AgiValueText.text = "+" + AllParam.sub_parameters.Agi;
		}
		// AwakeObjs has 4 slots, so awakening must be between 0 and 4. Markers past the awakening
		// count are turned off.
		for (int awakeIndex = 0; awakeIndex < this.AwakeObjs.Length; awakeIndex++)
		{
			this.AwakeObjs[awakeIndex].SetActive(awakeIndex < data.awakening);
		}
		// Exp progress is exp divided by the rarity's next_exp, so exp 150 with next_exp 600 fills
		// the slider to 0.25. At or above maxlv the bar is pinned at 1 whatever exp is stored.
		if (weaponData.job != -1)
		{
			// MaterialInfo is turned off here because the same panel may still show it from an
			// earlier material weapon.
			this.MaterialInfo.SetActive(false);
			if (data.level < CacheManager.WeaponRarityMasterData[weaponData.rarity.ToString()].maxlv)
			{
				this.ExpValue.value = (float)data.exp / (float)CacheManager.WeaponRarityMasterData[weaponData.rarity.ToString()].next_exp;
			}
			else
			{
				this.ExpValue.value = 1f;
			}
		}
		else
		{
			this.ExpValue.value = 1f;
			this.MaterialInfo.SetActive(true);
			this.MaterialInfoText.text = weaponData.material_comment;
		}
		// A main skill id of 0 means no main skill. In that case the four texts are cleared and
		// the element icon is hidden rather than left over from a previous weapon.
		if (weaponData.main_weapon_skill_id != 0)
		{
			this.MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[weaponData.main_weapon_skill_id.ToString()].name;
			// The tips use a two-level lookup, first the skill id and then the upgrade rank, both
			// as strings; an upgrade_rank of 2 reads entry "2" under the skill.
			this.MainWeaponSkillDetailText.text = CacheManager.WeaponMainSkillUpgradeMasterData[weaponData.main_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].skill_tips.ToString();
			this.MainWeaponSkillDamageText.text = AllParam.MainSkillDamage.ToString();
			this.MainWeaponSkillUseValueText.text = AllParam.parameters.MainSkillAvailableNum.ToString();
			// These locals start at neutral values (Slash, None, 0), and each check below replaces
			// one of them with the weapon's value. The result is the weapon's own attack type and
			// element, with each flag collapsed to 0 or 1. Debuff and Buff are copied only when
			// DebuffStatus or BuffStatus accepts them. HugeKnockback counts as set for any nonzero
			// value, while the other flags need exactly 1.
			AtkElement AtkType = AtkElement.Slash;
			Element Element = Element.None;
			StatusAilment Debuff = StatusAilment.None;
			StatusChanges Buff = StatusChanges.None;
			int air = 0;
			int downAtk = 0;
			int bound = 0;
			int daisharin = 0;
			int kirimomi = 0;
			int haritsuke = 0;
			int hugeKnockback = 0;
			if (AtkType == AtkElement.Slash && AllParam.AtkType != AtkElement.Slash)
			{
				AtkType = AllParam.AtkType;
			}
			if (Element == Element.None && AllParam.ElementType != Element.None)
			{
				Element = AllParam.ElementType;
			}
			if (Debuff == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(AllParam.Debuff))
			{
				Debuff = AllParam.Debuff;
			}
			if (Buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(AllParam.Buff))
			{
				Buff = AllParam.Buff;
			}
			if (air == 0 && AllParam.IsAirAtk == 1)
			{
				air = 1;
			}
			if (downAtk == 0 && AllParam.IsDownAtk == 1)
			{
				downAtk = 1;
			}
			if (bound == 0 && AllParam.IsBoundAtk == 1)
			{
				bound = 1;
			}
			if (daisharin == 0 && AllParam.IsDaisharinAtk == 1)
			{
				daisharin = 1;
			}
			if (kirimomi == 0 && AllParam.IsKirimomiAtk == 1)
			{
				kirimomi = 1;
			}
			if (haritsuke == 0 && AllParam.IsHaritsukeAtk == 1)
			{
				haritsuke = 1;
			}
			if (hugeKnockback == 0 && AllParam.HugeKnockback != 0)
			{
				hugeKnockback = 1;
			}
			// Arguments follow SetStatusIcon's parameter order, which puts kirimomi before
			// daisharin, unlike the order of the locals above.
			this.SetStatusIcon(AtkType, Element, Debuff, Buff, air, downAtk, bound, kirimomi, daisharin, haritsuke, hugeKnockback);
		}
		else
		{
			this.MainWeaponSkillNameText.text = string.Empty;
			this.MainWeaponSkillDetailText.text = string.Empty;
			this.MainWeaponSkillDamageText.text = string.Empty;
			this.MainWeaponSkillUseValueText.text = string.Empty;
			this.MainWeaponSkillElementIcon.gameObject.SetActive(false);
		}
		// The sub skill name and tips come from the same rank entry, keyed by skill id and then
		// upgrade_rank.
		if (weaponData.sub_weapon_skill_id != 0)
		{
			this.SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[weaponData.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].name;
			this.SubWeaponSkillTipsText.text = CacheManager.WeaponSubSkillMasterData[weaponData.sub_weapon_skill_id.ToString()][data.upgrade_rank.ToString()].comment.ToString();
		}
		else
		{
			this.SubWeaponSkillNameText.text = string.Empty;
			this.SubWeaponSkillTipsText.text = string.Empty;
		}
		// The stack area is reset before it is rebuilt: the empty marker is hidden, each icon slot
		// is stripped and hidden, and the old detail rows are destroyed.
		this.EmptyStackObj.SetActive(false);
		for (int iconIndex = 0; iconIndex < this.StackIcons.Length; iconIndex++)
		{
			// The true argument includes inactive children. The returned list also holds the
			// slot's own transform, so the slot must be named Stack01 to Stack05 to survive, and
			// everything else under it is destroyed.
			foreach (Transform transform in this.StackIcons[iconIndex].transform.GetComponentsInChildren<Transform>(true))
			{
				if (transform.name != "Stack01" && transform.name != "Stack02" && transform.name != "Stack03" && transform.name != "Stack04" && transform.name != "Stack05")
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			this.StackIcons[iconIndex].gameObject.SetActive(false);
		}
		// Only active rows are collected here, and the container itself is kept by its name,
		// Content. Destroy takes effect at the end of the frame, but the array is taken before new
		// rows are made, so rows instantiated below are not caught.
		foreach (Transform child in this.StackContent.transform.GetComponentsInChildren<Transform>())
		{
			if (!(child.name == "Content"))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		// Shows the weapon point computed from the whole owned record.
		this.LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(data, -1, null, false);
		if (weaponData.stack_id != 0)
		{
			// The stack name comes from the stack master table, keyed by the weapon's stack_id.
			this.StackNameText.text = CacheManager.StackMasterData[weaponData.stack_id.ToString()].stack_name.ToString();
			int stackIconIndex = 0;
			// Makes one slot per stack of the active ability. Each slot gets its own StackIconLoad
			// coroutine, so the loads run side by side rather than in sequence.
			for (int stackIndex = 0; stackIndex < AllParam.ActiveStackAbility.Stack; stackIndex++)
			{
				this.StackIcons[stackIconIndex].gameObject.SetActive(true);
				// The path is fixed apart from the ID segment built by Complete(4), so every slot
				// for one weapon requests the same asset.
				base.StartCoroutine(this.StackIconLoad("/Image/icon/Stack/gs" + AllParam.ActiveStackAbility.ID.Complete(4) + "_tex", this.StackIcons[stackIconIndex]));
				stackIconIndex++;
			}
			// Adds one detail row per stack ability level entry, in list order.
			for (int levelIndex = 0; levelIndex < AllParam.StackAbillityLevelData.Count; levelIndex++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StackDetailPre);
				gameObject.transform.SetParent(this.StackContent.transform);
				// SetParent keeps world position by default, so the row's transform is reset
				// through InitRectTransform with unit scale after parenting.
				Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
				gameObject.GetComponent<WeaponStackDetailController>().Init(AllParam.StackAbillityLevelData[levelIndex]);
			}
		}
		else
		{
			this.StackNameText.text = string.Empty;
			this.EmptyStackObj.SetActive(true);
		}
		// Tab clicks are ignored while two or more touches are down or Escape is held. The pressed
		// tab turns non-interactable, the other becomes clickable, and only the matching panel
		// stays active. AddTo ties the subscription to this component's lifetime.
		this.WeaponSkillTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = false;
			this.StackTabBtn.interactable = true;
			this.WeaponSkillObj.SetActive(true);
			this.StackObj.SetActive(false);
		}).AddTo(this);
		// Mirror of the skill tab handler, for the stack panel.
		this.StackTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = true;
			this.StackTabBtn.interactable = false;
			this.WeaponSkillObj.SetActive(false);
			this.StackObj.SetActive(true);
		}).AddTo(this);
		// The favorite state is drawn from uwData before the button is shown, so the first frame
		// matches the record.
		if (isFavorite)
		{
			this.UpdateFavoriteStatus();
			this.FavoriteBtn.gameObject.SetActive(true);
			if (this.favoriteSubscription != null)
			{
				this.favoriteSubscription.Dispose();
			}
			this.favoriteSubscription = this.FavoriteBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
			{
				// Sends 1 to set the favorite when the flag is 0 and 0 otherwise. uwData is read
				// at click time, so a record that Favorite has replaced is toggled from its new
				// state.
				if (this.uwData.favorite == 0)
				{
					base.StartCoroutine(this.Favorite(this.uwData.id, 1, action));
				}
				else
				{
					base.StartCoroutine(this.Favorite(this.uwData.id, 0, action));
				}
			}).AddTo(this);
		}
	}
	/// <summary>
	/// Downloads one stack icon texture into image. The image is made fully transparent while
	/// loading and a 32x32 loading marker is placed on it. On success the texture is assigned,
	/// alpha returns to 1 and the marker is cleared. On an error or an empty result it starts
	/// itself again with the same path and waits for that run, so it finishes only after some load
	/// succeeds.
	/// </summary>
	private IEnumerator StackIconLoad(string filePath, RawImage image)
	{
		// loadController holds one marker at a time, so the previous marker is removed before a
		// new one is made for this image.
		this.loadController.DestroyAssetLoadObj();
		this.loadController.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L32x32, image.transform, null);
		// Only alpha changes, so the image keeps its tint across the load.
		Color color = new Color(image.color.r, image.color.g, image.color.b, 0f);
		image.color = color;
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true, false, 0, string.Empty))
		{
			// Polls once per frame until the request reports done.
			while (!nr.IsDone)
			{
				yield return 0;
			}
			// Success needs both no error and a non-null bundle.
			if (nr.Error == null && nr.AssetBundle != null)
			{
				color = new Color(image.color.r, image.color.g, image.color.b, 1f);
				image.color = color;
				// The result is cast through object to Texture, so the response must carry a
				// texture for this cast to succeed.
				image.texture = (Texture)(object)nr.AssetBundle;
				this.loadController.DestroyAssetLoadObj();
				yield return 0;
			}
			else
			{
				// Yielding the nested coroutine keeps this one waiting until the retry finishes;
				// the using block disposes the failed response only after that.
				yield return base.StartCoroutine(this.StackIconLoad(filePath, image));
			}
		}
		yield return 0;
	}
	/// <summary>
	/// Shows a weapon from master data alone, as a level 1, awakening 0 copy. Stats are the model's
	/// base hp, atk and agi, the exp bar is empty, and skill texts use rank "1". The favorite
	/// button and uwData are left untouched.
	/// </summary>
	public void InitNoUserWeapon(WeaponDataModel dataModel)
	{
		// Computed data at level 1 and awakening 0 supplies skill damage, use count and the stack
		// ability; the displayed stats come from the model instead.
		WeaponAllData AllWepData = ComboExtensions.GetWeaponAllData(dataModel.id, 1, 0);
		// Unlike the other init methods, this one passes false as the last SetAll argument, and it
		// has no user record.
		this.weaponIconController.SetAll(dataModel, null, true, false, false);
		this.weaponIconController.UpdateColor(null, false);
		this.WeaponNameText.text = dataModel.name.ToString();
		this.NowLvText.text = "1";
		if (dataModel.job != -1)
		{
			this.MaxLvText.text = CacheManager.WeaponRarityMasterData[dataModel.rarity.ToString()].maxlv.ToString();
		}
		else
		{
			this.MaxLvText.text = "1";
		}
		this.HpValueText.text = "+" + dataModel.hp;
		this.AtkValueText.text = "+" + dataModel.atk;
		this.AgiValueText.text = "+" + dataModel.agi;
		this.ExpValue.value = 0f;
		// Material weapons also show their material comment here, and their slider stays at 0.
		if (dataModel.job == -1)
		{
			this.MaterialInfo.SetActive(true);
			this.MaterialInfoText.text = dataModel.material_comment;
		}
		if (dataModel.main_weapon_skill_id != 0)
		{
			this.MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[dataModel.main_weapon_skill_id.ToString()].name;
			this.MainWeaponSkillDetailText.text = CacheManager.WeaponMainSkillUpgradeMasterData[dataModel.main_weapon_skill_id.ToString()]["1"].skill_tips.ToString();
			this.MainWeaponSkillDamageText.text = AllWepData.MainSkillDamage.ToString();
			this.MainWeaponSkillUseValueText.text = AllWepData.parameters.MainSkillAvailableNum.ToString();
			AtkElement AtkType = AtkElement.Slash;
			Element Element = Element.None;
			StatusAilment Debuff = StatusAilment.None;
			StatusChanges Buff = StatusChanges.None;
			int air = 0;
			int downAtk = 0;
			int bound = 0;
			int daisharin = 0;
			int kirimomi = 0;
			int haritsuke = 0;
			int hugeKnockback = 0;
			if (AtkType == AtkElement.Slash && AllWepData.AtkType != AtkElement.Slash)
			{
				AtkType = AllWepData.AtkType;
			}
			if (Element == Element.None && AllWepData.ElementType != Element.None)
			{
				Element = AllWepData.ElementType;
			}
			if (Debuff == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(AllWepData.Debuff))
			{
				Debuff = AllWepData.Debuff;
			}
			if (Buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(AllWepData.Buff))
			{
				Buff = AllWepData.Buff;
			}
			if (air == 0 && AllWepData.IsAirAtk == 1)
			{
				air = 1;
			}
			if (downAtk == 0 && AllWepData.IsDownAtk == 1)
			{
				downAtk = 1;
			}
			if (bound == 0 && AllWepData.IsBoundAtk == 1)
			{
				bound = 1;
			}
			if (daisharin == 0 && AllWepData.IsDaisharinAtk == 1)
			{
				daisharin = 1;
			}
			if (kirimomi == 0 && AllWepData.IsKirimomiAtk == 1)
			{
				kirimomi = 1;
			}
			if (haritsuke == 0 && AllWepData.IsHaritsukeAtk == 1)
			{
				haritsuke = 1;
			}
			if (hugeKnockback == 0 && AllWepData.HugeKnockback != 0)
			{
				hugeKnockback = 1;
			}
			this.SetStatusIcon(AtkType, Element, Debuff, Buff, air, downAtk, bound, kirimomi, daisharin, haritsuke, hugeKnockback);
		}
		else
		{
			this.MainWeaponSkillNameText.text = string.Empty;
			this.MainWeaponSkillDetailText.text = string.Empty;
			this.MainWeaponSkillDamageText.text = string.Empty;
			this.MainWeaponSkillUseValueText.text = string.Empty;
			this.MainWeaponSkillElementIcon.gameObject.SetActive(false);
		}
		if (dataModel.sub_weapon_skill_id != 0)
		{
			this.SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].name;
			this.SubWeaponSkillTipsText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].comment.ToString();
		}
		else
		{
			this.SubWeaponSkillNameText.text = string.Empty;
			this.SubWeaponSkillTipsText.text = string.Empty;
		}
		this.EmptyStackObj.SetActive(false);
		for (int iconIndex = 0; iconIndex < this.StackIcons.Length; iconIndex++)
		{
			foreach (Transform transform in this.StackIcons[iconIndex].transform.GetComponentsInChildren<Transform>(true))
			{
				if (transform.name != "Stack01" && transform.name != "Stack02" && transform.name != "Stack03" && transform.name != "Stack04" && transform.name != "Stack05")
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			this.StackIcons[iconIndex].gameObject.SetActive(false);
		}
		foreach (Transform child in this.StackContent.transform.GetComponentsInChildren<Transform>())
		{
			if (!(child.name == "Content"))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		// Weapon point uses the id, level and awakening overload, at level 1 and awakening 0.
		this.LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(dataModel.id, 1, 0);
		if (dataModel.stack_id != 0)
		{
			this.StackNameText.text = CacheManager.StackMasterData[dataModel.stack_id.ToString()].stack_name.ToString();
			int stackIconIndex = 0;
			for (int stackIndex = 0; stackIndex < AllWepData.ActiveStackAbility.Stack; stackIndex++)
			{
				this.StackIcons[stackIconIndex].gameObject.SetActive(true);
				base.StartCoroutine(this.StackIconLoad("/Image/icon/Stack/gs" + AllWepData.ActiveStackAbility.ID.Complete(4) + "_tex", this.StackIcons[stackIconIndex]));
				stackIconIndex++;
			}
			for (int levelIndex = 0; levelIndex < AllWepData.StackAbillityLevelData.Count; levelIndex++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StackDetailPre);
				gameObject.transform.SetParent(this.StackContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
				gameObject.GetComponent<WeaponStackDetailController>().Init(AllWepData.StackAbillityLevelData[levelIndex]);
			}
		}
		else
		{
			this.StackNameText.text = string.Empty;
			this.EmptyStackObj.SetActive(true);
		}
		this.WeaponSkillTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = false;
			this.StackTabBtn.interactable = true;
			this.WeaponSkillObj.SetActive(true);
			this.StackObj.SetActive(false);
		}).AddTo(this);
		this.StackTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = true;
			this.StackTabBtn.interactable = false;
			this.WeaponSkillObj.SetActive(false);
			this.StackObj.SetActive(true);
		}).AddTo(this);
	}
	/// <summary>
	/// Shows another player's weapon from its master model and the given level, awakening count and
	/// exp, with no user record. isSub picks sub_parameters as in InitUserWeapon. SetAwakeNum hands
	/// the awakening count to the icon directly.
	/// </summary>
	public void InitOtherUserWeapon(WeaponDataModel dataModel, int level, int awakeNum, int exp, bool isSub = false)
	{
		// All computed values come from the given level and awakening rather than from a stored
		// record.
		WeaponAllData AllWepData = ComboExtensions.GetWeaponAllData(dataModel.id, level, awakeNum);
		this.weaponIconController.SetAll(dataModel, null, true, false, true);
		this.weaponIconController.SetAwakeNum(awakeNum);
		this.weaponIconController.UpdateColor(null, false);
		this.WeaponNameText.text = dataModel.name.ToString();
		this.NowLvText.text = level.ToString();
		if (dataModel.job != -1)
		{
			this.MaxLvText.text = CacheManager.WeaponRarityMasterData[dataModel.rarity.ToString()].maxlv.ToString();
		}
		else
		{
			this.MaxLvText.text = "1";
		}
		if (!isSub)
		{
			this.HpValueText.text = "+" + AllWepData.parameters.HP;
			this.AtkValueText.text = "+" + AllWepData.parameters.Atk;
			this.AgiValueText.text = "+" + AllWepData.parameters.Agi;
		}
		else
		{
			this.HpValueText.text = "+" + AllWepData.sub_parameters.HP;
			this.AtkValueText.text = "+" + AllWepData.sub_parameters.Atk;
			this.AgiValueText.text = "+" + AllWepData.sub_parameters.Agi;
		}
		if (dataModel.job != -1)
		{
			if (level < CacheManager.WeaponRarityMasterData[dataModel.rarity.ToString()].maxlv)
			{
				// Same exp ratio as the owned path but using the exp argument, so exp 300 against
				// next_exp 1200 gives 0.25.
				this.ExpValue.value = (float)exp / (float)CacheManager.WeaponRarityMasterData[dataModel.rarity.ToString()].next_exp;
			}
			else
			{
				this.ExpValue.value = 1f;
			}
		}
		else
		{
			this.ExpValue.value = 1f;
			this.MaterialInfo.SetActive(true);
			this.MaterialInfoText.text = dataModel.material_comment;
		}
		if (dataModel.main_weapon_skill_id != 0)
		{
			this.MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[dataModel.main_weapon_skill_id.ToString()].name;
			// Main skill tips are keyed by awakeNum plus one, so awakening 0 reads rank "1" and
			// awakening 2 reads "3". The sub skill below always reads rank "1".
			this.MainWeaponSkillDetailText.text = CacheManager.WeaponMainSkillUpgradeMasterData[dataModel.main_weapon_skill_id.ToString()][(awakeNum + 1).ToString()].skill_tips.ToString();
			this.MainWeaponSkillDamageText.text = AllWepData.MainSkillDamage.ToString();
			this.MainWeaponSkillUseValueText.text = AllWepData.parameters.MainSkillAvailableNum.ToString();
			AtkElement AtkType = AtkElement.Slash;
			Element Element = Element.None;
			StatusAilment Debuff = StatusAilment.None;
			StatusChanges Buff = StatusChanges.None;
			int air = 0;
			int downAtk = 0;
			int bound = 0;
			int daisharin = 0;
			int kirimomi = 0;
			int haritsuke = 0;
			int hugeKnockback = 0;
			if (AtkType == AtkElement.Slash && AllWepData.AtkType != AtkElement.Slash)
			{
				AtkType = AllWepData.AtkType;
			}
			if (Element == Element.None && AllWepData.ElementType != Element.None)
			{
				Element = AllWepData.ElementType;
			}
			if (Debuff == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(AllWepData.Debuff))
			{
				Debuff = AllWepData.Debuff;
			}
			if (Buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(AllWepData.Buff))
			{
				Buff = AllWepData.Buff;
			}
			if (air == 0 && AllWepData.IsAirAtk == 1)
			{
				air = 1;
			}
			if (downAtk == 0 && AllWepData.IsDownAtk == 1)
			{
				downAtk = 1;
			}
			if (bound == 0 && AllWepData.IsBoundAtk == 1)
			{
				bound = 1;
			}
			if (daisharin == 0 && AllWepData.IsDaisharinAtk == 1)
			{
				daisharin = 1;
			}
			if (kirimomi == 0 && AllWepData.IsKirimomiAtk == 1)
			{
				kirimomi = 1;
			}
			if (haritsuke == 0 && AllWepData.IsHaritsukeAtk == 1)
			{
				haritsuke = 1;
			}
			if (hugeKnockback == 0 && AllWepData.HugeKnockback != 0)
			{
				hugeKnockback = 1;
			}
			this.SetStatusIcon(AtkType, Element, Debuff, Buff, air, downAtk, bound, kirimomi, daisharin, haritsuke, hugeKnockback);
		}
		else
		{
			this.MainWeaponSkillNameText.text = string.Empty;
			this.MainWeaponSkillDetailText.text = string.Empty;
			this.MainWeaponSkillDamageText.text = string.Empty;
			this.MainWeaponSkillUseValueText.text = string.Empty;
			this.MainWeaponSkillElementIcon.gameObject.SetActive(false);
		}
		if (dataModel.sub_weapon_skill_id != 0)
		{
			this.SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].name;
			this.SubWeaponSkillTipsText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].comment.ToString();
		}
		else
		{
			this.SubWeaponSkillNameText.text = string.Empty;
			this.SubWeaponSkillTipsText.text = string.Empty;
		}
		this.EmptyStackObj.SetActive(false);
		for (int iconIndex = 0; iconIndex < this.StackIcons.Length; iconIndex++)
		{
			foreach (Transform transform in this.StackIcons[iconIndex].transform.GetComponentsInChildren<Transform>(true))
			{
				if (transform.name != "Stack01" && transform.name != "Stack02" && transform.name != "Stack03" && transform.name != "Stack04" && transform.name != "Stack05")
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			this.StackIcons[iconIndex].gameObject.SetActive(false);
		}
		foreach (Transform child in this.StackContent.transform.GetComponentsInChildren<Transform>())
		{
			if (!(child.name == "Content"))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		// The weapon point is computed from the given level and awakening.
		this.LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(dataModel.id, level, awakeNum);
		if (dataModel.stack_id != 0)
		{
			this.StackNameText.text = CacheManager.StackMasterData[dataModel.stack_id.ToString()].stack_name.ToString();
			int stackIconIndex = 0;
			for (int stackIndex = 0; stackIndex < AllWepData.ActiveStackAbility.Stack; stackIndex++)
			{
				this.StackIcons[stackIconIndex].gameObject.SetActive(true);
				base.StartCoroutine(this.StackIconLoad("/Image/icon/Stack/gs" + AllWepData.ActiveStackAbility.ID.Complete(4) + "_tex", this.StackIcons[stackIconIndex]));
				stackIconIndex++;
			}
			for (int levelIndex = 0; levelIndex < AllWepData.StackAbillityLevelData.Count; levelIndex++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StackDetailPre);
				gameObject.transform.SetParent(this.StackContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
				gameObject.GetComponent<WeaponStackDetailController>().Init(AllWepData.StackAbillityLevelData[levelIndex]);
			}
		}
		else
		{
			this.StackNameText.text = string.Empty;
			this.EmptyStackObj.SetActive(true);
		}
		this.WeaponSkillTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = false;
			this.StackTabBtn.interactable = true;
			this.WeaponSkillObj.SetActive(true);
			this.StackObj.SetActive(false);
		}).AddTo(this);
		this.StackTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = true;
			this.StackTabBtn.interactable = false;
			this.WeaponSkillObj.SetActive(false);
			this.StackObj.SetActive(true);
		}).AddTo(this);
	}
	/// <summary>
	/// Fills the panel for a slot with no owned copy. It uses the same level 1, awakening 0 values
	/// and base stats as InitNoUserWeapon, but passes true as the last SetAll argument.
	/// </summary>
	public void InitEmptyWeapon(WeaponDataModel dataModel)
	{
		WeaponAllData AllWepData = ComboExtensions.GetWeaponAllData(dataModel.id, 1, 0);
		this.weaponIconController.SetAll(dataModel, null, true, false, true);
		this.weaponIconController.UpdateColor(null, false);
		this.WeaponNameText.text = dataModel.name.ToString();
		this.NowLvText.text = "1";
		if (dataModel.job != -1)
		{
			this.MaxLvText.text = CacheManager.WeaponRarityMasterData[dataModel.rarity.ToString()].maxlv.ToString();
		}
		else
		{
			this.MaxLvText.text = "1";
		}
		this.HpValueText.text = "+" + dataModel.hp;
		this.AtkValueText.text = "+" + dataModel.atk;
		this.AgiValueText.text = "+" + dataModel.agi;
		this.ExpValue.value = 0f;
		if (dataModel.job == -1)
		{
			this.MaterialInfo.SetActive(true);
			this.MaterialInfoText.text = dataModel.material_comment;
		}
		// Main and sub skill texts use rank "1" for this slot.
		if (dataModel.main_weapon_skill_id != 0)
		{
			this.MainWeaponSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[dataModel.main_weapon_skill_id.ToString()].name;
			this.MainWeaponSkillDetailText.text = CacheManager.WeaponMainSkillUpgradeMasterData[dataModel.main_weapon_skill_id.ToString()]["1"].skill_tips.ToString();
			this.MainWeaponSkillDamageText.text = AllWepData.MainSkillDamage.ToString();
			this.MainWeaponSkillUseValueText.text = AllWepData.parameters.MainSkillAvailableNum.ToString();
			AtkElement AtkType = AtkElement.Slash;
			Element Element = Element.None;
			StatusAilment Debuff = StatusAilment.None;
			StatusChanges Buff = StatusChanges.None;
			int air = 0;
			int downAtk = 0;
			int bound = 0;
			int daisharin = 0;
			int kirimomi = 0;
			int haritsuke = 0;
			int hugeKnockback = 0;
			if (AtkType == AtkElement.Slash && AllWepData.AtkType != AtkElement.Slash)
			{
				AtkType = AllWepData.AtkType;
			}
			if (Element == Element.None && AllWepData.ElementType != Element.None)
			{
				Element = AllWepData.ElementType;
			}
			if (Debuff == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(AllWepData.Debuff))
			{
				Debuff = AllWepData.Debuff;
			}
			if (Buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(AllWepData.Buff))
			{
				Buff = AllWepData.Buff;
			}
			if (air == 0 && AllWepData.IsAirAtk == 1)
			{
				air = 1;
			}
			if (downAtk == 0 && AllWepData.IsDownAtk == 1)
			{
				downAtk = 1;
			}
			if (bound == 0 && AllWepData.IsBoundAtk == 1)
			{
				bound = 1;
			}
			if (daisharin == 0 && AllWepData.IsDaisharinAtk == 1)
			{
				daisharin = 1;
			}
			if (kirimomi == 0 && AllWepData.IsKirimomiAtk == 1)
			{
				kirimomi = 1;
			}
			if (haritsuke == 0 && AllWepData.IsHaritsukeAtk == 1)
			{
				haritsuke = 1;
			}
			if (hugeKnockback == 0 && AllWepData.HugeKnockback != 0)
			{
				hugeKnockback = 1;
			}
			this.SetStatusIcon(AtkType, Element, Debuff, Buff, air, downAtk, bound, kirimomi, daisharin, haritsuke, hugeKnockback);
		}
		else
		{
			this.MainWeaponSkillNameText.text = string.Empty;
			this.MainWeaponSkillDetailText.text = string.Empty;
			this.MainWeaponSkillDamageText.text = string.Empty;
			this.MainWeaponSkillUseValueText.text = string.Empty;
			this.MainWeaponSkillElementIcon.gameObject.SetActive(false);
		}
		if (dataModel.sub_weapon_skill_id != 0)
		{
			this.SubWeaponSkillNameText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].name;
			this.SubWeaponSkillTipsText.text = CacheManager.WeaponSubSkillMasterData[dataModel.sub_weapon_skill_id.ToString()]["1"].comment.ToString();
		}
		else
		{
			this.SubWeaponSkillNameText.text = string.Empty;
			this.SubWeaponSkillTipsText.text = string.Empty;
		}
		this.EmptyStackObj.SetActive(false);
		for (int iconIndex = 0; iconIndex < this.StackIcons.Length; iconIndex++)
		{
			foreach (Transform transform in this.StackIcons[iconIndex].transform.GetComponentsInChildren<Transform>(true))
			{
				if (transform.name != "Stack01" && transform.name != "Stack02" && transform.name != "Stack03" && transform.name != "Stack04" && transform.name != "Stack05")
				{
					UnityEngine.Object.Destroy(transform.gameObject);
				}
			}
			this.StackIcons[iconIndex].gameObject.SetActive(false);
		}
		foreach (Transform child in this.StackContent.transform.GetComponentsInChildren<Transform>())
		{
			if (!(child.name == "Content"))
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		this.LightLvText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(dataModel.id, 1, 0);
		if (dataModel.stack_id != 0)
		{
			this.StackNameText.text = CacheManager.StackMasterData[dataModel.stack_id.ToString()].stack_name.ToString();
			int stackIconIndex = 0;
			for (int stackIndex = 0; stackIndex < AllWepData.ActiveStackAbility.Stack; stackIndex++)
			{
				this.StackIcons[stackIconIndex].gameObject.SetActive(true);
				base.StartCoroutine(this.StackIconLoad("/Image/icon/Stack/gs" + AllWepData.ActiveStackAbility.ID.Complete(4) + "_tex", this.StackIcons[stackIconIndex]));
				stackIconIndex++;
			}
			for (int levelIndex = 0; levelIndex < AllWepData.StackAbillityLevelData.Count; levelIndex++)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StackDetailPre);
				gameObject.transform.SetParent(this.StackContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
				gameObject.GetComponent<WeaponStackDetailController>().Init(AllWepData.StackAbillityLevelData[levelIndex]);
			}
		}
		else
		{
			this.StackNameText.text = string.Empty;
			this.EmptyStackObj.SetActive(true);
		}
		this.WeaponSkillTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = false;
			this.StackTabBtn.interactable = true;
			this.WeaponSkillObj.SetActive(true);
			this.StackObj.SetActive(false);
		}).AddTo(this);
		this.StackTabBtn.OnClickAsObservable().Where((Unit x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
		{
			this.WeaponSkillTabBtn.interactable = true;
			this.StackTabBtn.interactable = false;
			this.WeaponSkillObj.SetActive(false);
			this.StackObj.SetActive(true);
		}).AddTo(this);
	}
	/// <summary>
	/// Sends the favorite toggle and refreshes the panel. While it runs, the back button is
	/// disabled and a small connect loading window is shown. uwid and val go as query parameters to
	/// the server program path plus favoriteUrl. Once the response is done, uwData is reloaded, the
	/// on/off display is redrawn, action gets the record, and the back button and loading window
	/// are restored.
	/// </summary>
	private IEnumerator Favorite(long uwid, int val, Action<UserWeaponData> action)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		QueryParams.Add("uwid", uwid.ToString());
		QueryParams.Add("val", val.ToString());
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + favoriteUrl, QueryParams, true, true, null, true))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			// The record is read again from the shared store by id instead of changing the local
			// copy, so the display shows whatever favorite value that store holds after the
			// request.
			this.uwData = Singleton<GameDataManager>.Instance.userWeaponData.GetData(uwid);
			this.UpdateFavoriteStatus();
			// action is optional and receives the reloaded record.
			if (action != null)
			{
				action(this.uwData);
			}
			// The back button and loading window are restored inside the using block, before the
			// response is disposed.
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		}
		yield break;
	}
	/// <summary>
	/// A favorite value of 0 shows the off text and hides the icon; any other value shows the icon
	/// and the on text.
	/// </summary>
	private void UpdateFavoriteStatus()
	{
		if (this.uwData.favorite == 0)
		{
			this.FavoriteIcon.SetActive(false);
			this.FavoriteOffTextObj.SetActive(true);
			this.FavoriteOnTextObj.SetActive(false);
		}
		else
		{
			this.FavoriteIcon.SetActive(true);
			this.FavoriteOffTextObj.SetActive(false);
			this.FavoriteOnTextObj.SetActive(true);
		}
	}
	/// <summary>
	/// Shows the main skill element icon and picks its index by element: None 0, Fire 1, Water 2,
	/// Earth 3, Light 4, Dark 5. The attack type, ailment, buff and flag arguments do not change
	/// the icon here. An element outside these six makes no SetElementIcon call.
	/// </summary>
	private void SetStatusIcon(AtkElement atk_type, Element atk_element, StatusAilment status, StatusChanges buff, int air, int down_atk, int g_bound, int kirimomi, int daishrin, int harituke, int huge_knockback)
	{
		// The color is reset to opaque white and the icon reactivated on each call, since a weapon
		// with no main skill may have hidden it earlier.
		this.MainWeaponSkillElementIcon.color = new Color(1f, 1f, 1f, 1f);
		this.MainWeaponSkillElementIcon.gameObject.SetActive(true);
		if (atk_element == Element.None)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 0);
		}
		if (atk_element == Element.Fire)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 1);
		}
		if (atk_element == Element.Water)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 2);
		}
		if (atk_element == Element.Earth)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 3);
		}
		if (atk_element == Element.Light)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 4);
		}
		if (atk_element == Element.Dark)
		{
			GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(this.MainWeaponSkillElementIcon, 5);
		}
	}
}
