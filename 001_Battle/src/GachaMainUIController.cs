/*
 * Runs the gacha screen in two views: a top view for choosing a gacha, and a main view for one
 * chosen gacha in the scout or weapon category. Init opens on the top view. Initialize goes
 * straight to the main view for a gacha id saved in prefs, and falls back to Init when no list
 * holds that id. Both build the background stage, rebind the buttons through ctrlButton and pass
 * the chosen gacha to selectGachaButton, which sets currentCategory, starts the view transition
 * and sets up the gacha area and banner. getFirstData picks the gacha shown for each category, and
 * PrevTop returns to the top view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class GachaMainUIController : MonoBehaviourCustom
{
	public GameObject SceneParent = null;
	/// <summary>
	/// RoomParent becomes the parent of the stage instance that MakeBackground creates.
	/// </summary>
	public GameObject RoomParent = null;
	public GameObject EnsyutsuParent = null;
	public GameObject BackgroundParent = null;
	[HideInInspector]
	public GameObject RightCutObj = null;
	[HideInInspector]
	public GameObject LeftCutObj = null;
	/// <summary>
	/// SingleUnitObj and the hidden fields after it are found by object name inside the stage built
	/// by MakeBackground. They stay null until it runs, and they are not refreshed when
	/// productionMain is not loaded.
	/// </summary>
	[HideInInspector]
	public GameObject SingleUnitObj = null;
	[HideInInspector]
	public GameObject SingleUnitWords = null;
	[HideInInspector]
	public GameObject FairyModelObject = null;
	[HideInInspector]
	public GameObject UnitModelObject = null;
	[HideInInspector]
	public GameObject RarityObject = null;
	[HideInInspector]
	public GameObject Rarity01Object = null;
	[HideInInspector]
	public GameObject Rarity02Object = null;
	[HideInInspector]
	public GameObject Rarity03Object = null;
	[HideInInspector]
	public GameObject Rarity04Object = null;
	[HideInInspector]
	public GameObject Rarity05Object = null;
	[HideInInspector]
	public GameObject Rarity06Object = null;
	[HideInInspector]
	public GameObject ItemObject = null;
	[HideInInspector]
	public GameObject ItemObject10 = null;
	[HideInInspector]
	public GameObject TicketObject = null;
	[HideInInspector]
	public GameObject ItemModelObject = null;
	[HideInInspector]
	public GameObject RightDoorObj = null;
	[HideInInspector]
	public GameObject LeftDoorObj = null;
	[HideInInspector]
	public GameObject FairyText = null;
	[HideInInspector]
	public GameObject JobIconObj = null;
	[HideInInspector]
	public GameObject JobLogoObj = null;
	[HideInInspector]
	public GameObject UnitNameObj = null;
	[HideInInspector]
	public GameObject CVObj = null;

	[SerializeField]
	private Button jemShopButton;
	[SerializeField]
	private Text jemShopButtonText;
	[SerializeField]
	private Button staminaShopButton;
	[SerializeField]
	private Text staminaShopButtonText;
	[SerializeField]
	private Button exchangeButton;
	[SerializeField]
	private Text exchangeButtonText;
	[SerializeField]
	private Button ticketListButton;
	[SerializeField]
	private RawImage BackGround;
	[SerializeField]
	private Button TransitionWeapon;
	[SerializeField]
	private Button TransitionScout;
	public GameObject nextTapArea;
	public Button AllSkipButton = null;
	/// <summary>
	/// Set at the end of MakeBackground to the first Animator found in the stage instance.
	/// </summary>
	public Animator BackAnim { get; private set; }

	public Animator anim = null;
	public Animator UIRootAnim = null;
	public Animator TopRootAnim = null;

	/// <summary>
	/// When left empty in the Inspector, this falls back to the GachaTopController on the
	/// GachaObject singleton.
	/// </summary>
	[SerializeField]
	private GachaTopController ctrlTop;
	private GachaPopupController ctrlPopup;
	private GachaAreaController ctrlGachaArea;
	private BannerController ctrlBanner;

	/// <summary>
	/// Set only by selectGachaButton, and read by ProductionEnd to choose the next gacha in the
	/// same category.
	/// </summary>
	private GachaCategory currentCategory;
	public RecBtnController recBtnControler;

	/// <summary>
	/// Holds the click and label subscriptions made by the ctrl*Button helpers. ctrlButton disposes
	/// and clears them before it subscribes again, so repeated Init, Initialize or ProductionEnd
	/// calls do not stack click handlers.
	/// </summary>
	List<System.IDisposable> disList = new List<System.IDisposable>();

	/// <summary>
	/// Opens the top view. It fills the top controller with the first scout and weapon gacha, and
	/// its callback moves to the main view and adds PrevTop as a back-button action. ctrlTop must
	/// be resolved before ctrlTop.Set is called.
	/// </summary>
	public void Init()
	{
		MakeBackground();
		setAnimImmediate(ScenePhase.Top);

		// A normalized time of 0 replays the top-in state from its start, after setAnimImmediate
		// has left it at its last frame.
		TopRootAnim.CrossFade("GachaTopUI_In", 0.0f, 0, 0.0f);
		anim.SetBool("BgFlag", true);
		ctrlPopup = ctrlPopup ?? SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();
		ctrlTop = ctrlTop ?? SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaTopController>();
		ctrlButton();
		ctrlGachaArea = ctrlGachaArea ?? GetComponent<GachaAreaController>();
		ctrlBanner = ctrlBanner ?? GetComponent<BannerController>();

		GachaTopController.Data gachaTopData = new GachaTopController.Data();
		gachaTopData.scout = getFirstData(GachaCategory.Scout);
		gachaTopData.weapon = getFirstData(GachaCategory.Weapon);
		gachaTopData.callback = (res) =>
		{
			selectGachaButton(res);
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => PrevTop());
		};

		ctrlTop.Set(gachaTopData);
		ctrlTop.Observe();
	}

	/// <summary>
	/// Consumes the saved seletedGachaId once: it searches the scout list first, then the weapon
	/// list. For example, if saved id 12 exists only in weaponGachaList, the scout Find returns
	/// null, the weapon Find returns the gacha, and the main view opens in the Weapon category.
	/// </summary>
	public void Initialize()
	{
		int gachaId = Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId;
		GachaDataModel targetGach = SingletonMonoBehaviour<GachaDataBase>.Instance.scoutGachaList.Find(x => x.id == gachaId);
		if (targetGach == null)
		{
			targetGach = SingletonMonoBehaviour<GachaDataBase>.Instance.weaponGachaList.Find(x => x.id == gachaId);
		}
		// The id is reset before the null check, so an id that matches nothing is not tried again
		// on the next entry.
		Singleton<GameDataManager>.Instance.prefsData.GachaPrefs.seletedGachaId = -1;

		if (targetGach == null)
		{
			Init();
			return;
		}

		MakeBackground();

		// Jumps to the end of the top-out state and to the start of the main-in states, so the top
		// view is hidden without playing its exit.
		TopRootAnim.CrossFade("GachaTopUI_Out", 0.0f, 0, 1.0f);
		UIRootAnim.CrossFade("GachaMainAnim_In", 0.0f, 1, 0.0f);
		anim.CrossFade("GachaMain_In", 0.0f, 1, 0.0f);
		anim.SetBool("BgFlag", true);

		ctrlPopup = ctrlPopup ?? SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();
		ctrlTop = ctrlTop ?? SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaTopController>();
		ctrlButton();
		ctrlGachaArea = ctrlGachaArea ?? GetComponent<GachaAreaController>();
		ctrlBanner = ctrlBanner ?? GetComponent<BannerController>();

		selectGachaButton(targetGach);
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => PrevTop());
	}

	/// <summary>
	/// selectData must not be null, because weaponGachaFlg is read first. This method switches to
	/// the main view, hands the gacha to the area and banner controllers, and updates the header
	/// name.
	/// </summary>
	private void selectGachaButton(GachaDataModel selectData)
	{
		currentCategory = selectData.weaponGachaFlg ? GachaCategory.Weapon : GachaCategory.Scout;
		StartCoroutine(setAnim(ScenePhase.Gacha));

		ctrlGachaArea = ctrlGachaArea ?? GetComponent<GachaAreaController>();
		ctrlGachaArea.Init(selectData);
		ctrlBanner = ctrlBanner ?? GetComponent<BannerController>();
		ctrlBanner.Init(selectData);

		// hasData is true when the other category has a gacha to offer. For example, if the
		// current category is Scout and getFirstData(Weapon) returns null, TransitionWeapon is
		// shown but not interactable, and TransitionScout is hidden.
		bool hasData = (currentCategory == GachaCategory.Scout && getFirstData(GachaCategory.Weapon)!=null) || 
							(currentCategory == GachaCategory.Weapon && getFirstData(GachaCategory.Scout)!=null);
		if (TransitionScout != null)
		{
			TransitionScout.interactable = hasData;
			TransitionScout.gameObject.SetActive(currentCategory == GachaCategory.Weapon);
		}
		if (TransitionWeapon != null)
		{
			TransitionWeapon.interactable = hasData;
			TransitionWeapon.gameObject.SetActive(currentCategory == GachaCategory.Scout);
		}

		HEADER_NAME headerName = currentCategory == GachaCategory.Scout ? HEADER_NAME.SCOUT : HEADER_NAME.WEAPON_SCOUT;
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(headerName);
	}

	/// <summary>
	/// Switches to the first gacha of the other category. It does nothing when that category yields
	/// null.
	/// </summary>
	private void changeGachaCategory()
	{
		GachaDataModel gachaData = currentCategory == GachaCategory.Weapon ? getFirstData(GachaCategory.Scout) : getFirstData(GachaCategory.Weapon);
		if (gachaData == null)
		{
			return;
		}
		selectGachaButton(gachaData);
	}

	/// <summary>
	/// Works in two passes over the category's list. The first pass returns the entry whose id
	/// equals focusGachaId. The second returns the first entry in list order. Both passes skip a
	/// step-up entry with endFlg 2 once its challengeCount is 3 or more. The method returns null
	/// when the list is empty or every entry is skipped.
	/// </summary>
	private GachaDataModel getFirstData(GachaCategory category)
	{
		List<GachaDataModel> list = category == GachaCategory.Scout ? SingletonMonoBehaviour<GachaDataBase>.Instance.scoutGachaList : SingletonMonoBehaviour<GachaDataBase>.Instance.weaponGachaList;
		for (int cnt = 0; cnt < list.Count; cnt++)
		{
			if (list[cnt].id == SingletonMonoBehaviour<GachaDataBase>.Instance.focusGachaId)
			{ // ステップアップガチャか通常(このチェックが一番最初にくる並び順になっているので(ガチャ順)フォーカスガチャがある場合は即返すことが出来る)
				if (list[cnt].stepFlg && list[cnt].endFlg == 2)
				{
					int type = list[cnt].GetStepupDrawType();
					UserGachaData userGachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(list[cnt].id, type);
					// A missing user record counts as zero challenges, so the gacha stays
					// selectable.
					int challengeCount = userGachaData == null ? 0 : userGachaData.challengeCount;
					if (challengeCount < 3)
					{
						return list[cnt];
					}
				}
				else
				{
					return list[cnt];
				}
			}
		}

		// Example: with list [A (stepFlg, endFlg 2, challengeCount 3), B] and no focus match, A is
		// skipped and B is returned.
		foreach (GachaDataModel data in list)
		{
			if (data.stepFlg && data.endFlg == 2)
			{
				int type = data.GetStepupDrawType();
				UserGachaData userGachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData(data.id, type);
				int challengeCount = userGachaData == null ? 0 : userGachaData.challengeCount;
				if (challengeCount >= 3)
				{
					continue;
				}
			}
			return data;
		}
		return null;
	}


	/// <summary>
	/// Called when a draw production ends. It stays in the current category by reselecting its
	/// first gacha. When none is left, it returns to the top view and registers Mypage as the back
	/// action.
	/// </summary>
	public void ProductionEnd()
	{
		ctrlPopup = ctrlPopup ?? SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();

		GachaDataModel gachaData = getFirstData(currentCategory);

		if (gachaData == null)
		{
			PrevTop();
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage));
			return;
		}

		ctrlButton();
		selectGachaButton(gachaData);
		SetBackButtonGachaEvent();
	}


	/// <summary>
	/// Empties the back-button list, then registers Mypage first and PrevTop second.
	/// </summary>
	public void SetBackButtonGachaEvent()
	{
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage));
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => PrevTop());
	}


	/// <summary>
	/// focusGachaId is cleared first, so getFirstData here matches an entry only by list order,
	/// unless some entry's id is 0.
	/// </summary>
	public void PrevTop()
	{
		SingletonMonoBehaviour<GachaDataBase>.Instance.focusGachaId = 0;
		StartCoroutine(setAnim(ScenePhase.Top));

		GachaTopController.Data gachaTopData = new GachaTopController.Data();
		gachaTopData.scout = getFirstData(GachaCategory.Scout);
		gachaTopData.weapon = getFirstData(GachaCategory.Weapon);
		gachaTopData.callback = (res) =>
		{
			selectGachaButton(res);
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => PrevTop());
		};

		ctrlTop.Set(gachaTopData);
		ctrlTop.Observe();

		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Shop);
	}

	public void SetActivePickup(bool isActive)
	{
		ctrlGachaArea.SetActivePickup(isActive);
	}

	/// <summary>
	/// yield return 0 waits one frame per check, so the texture is assigned on the first frame
	/// after the loader has the scout background.
	/// </summary>
	private IEnumerator SetBGCoroutine()
	{
		while (SingletonMonoBehaviour<GachaAssetLoader>.Instance.ScoutMainUIBg == null)
		{
			yield return 0;
		}
		BackGround.texture = SingletonMonoBehaviour<GachaAssetLoader>.Instance.ScoutMainUIBg;
	}

	/// <summary>
	/// Returns at once when the wanted texture is already shown. Otherwise it waits until both
	/// backgrounds are loaded before it assigns one.
	/// </summary>
	public IEnumerator SetTopUIBg(bool isWeaponGacha)
	{
		if ((isWeaponGacha && BackGround.texture == SingletonMonoBehaviour<GachaAssetLoader>.Instance.WeaponMainUIBg) || (!isWeaponGacha && BackGround.texture == SingletonMonoBehaviour<GachaAssetLoader>.Instance.ScoutMainUIBg)) yield break;

		while (SingletonMonoBehaviour<GachaAssetLoader>.Instance.ScoutMainUIBg == null || SingletonMonoBehaviour<GachaAssetLoader>.Instance.WeaponMainUIBg == null)
		{
			yield return 0;
		}
		BackGround.texture = isWeaponGacha ? SingletonMonoBehaviour<GachaAssetLoader>.Instance.WeaponMainUIBg : SingletonMonoBehaviour<GachaAssetLoader>.Instance.ScoutMainUIBg;
	}

	/// <summary>
	/// When productionMain is null, the method returns before anything else runs, so the background
	/// coroutine, the hidden fields and BackAnim are all left as they were.
	/// </summary>
	private void MakeBackground()
	{
		if (SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionMain == null) return;
		StartCoroutine(SetBGCoroutine());

		GameObject Stage = (GameObject)Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionMain);
		Stage.transform.SetParent(RoomParent.transform);
		Stage.AddComponent<DestroySceneObject>();
		Singleton<GameUIManager>.Instance.InitRectTransform(Stage, Vector3.one);

		// Passing true includes inactive children, so objects that are hidden in the prefab are
		// still found and moved to layer 0.
		Transform[] TObj = Stage.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < TObj.Length; i++)
		{
			TObj[i].gameObject.layer = 0;
			// Because this is an else-if chain, each transform fills at most one field, and a
			// later transform with the same name overwrites an earlier match. Parent-name checks
			// separate the two "Text" objects and the Rarity children.
			if (TObj[i].name == "UnitImage")
			{
				SingleUnitObj = TObj[i].gameObject;
				SingleUnitObj.AddComponent<OnDestroyImage>();
			}
			else if (TObj[i].name == "Text" && TObj[i].parent.name == "UnitTextBalloon")
			{
				SingleUnitWords = TObj[i].gameObject;
			}
			else if (TObj[i].name == "FairyModelObject")
			{
				FairyModelObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "UnitModelObject")
			{
				UnitModelObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "RarityObject")
			{
				RarityObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity01" && TObj[i].parent.name == "RarityObject")
			{
				Rarity01Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity02" && TObj[i].parent.name == "RarityObject")
			{
				Rarity02Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity03" && TObj[i].parent.name == "RarityObject")
			{
				Rarity03Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity04" && TObj[i].parent.name == "RarityObject")
			{
				Rarity04Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity05" && TObj[i].parent.name == "RarityObject")
			{
				Rarity05Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Rarity06" && TObj[i].parent.name == "RarityObject")
			{
				Rarity06Object = TObj[i].gameObject;
			}
			else if (TObj[i].name == "ItemObject")
			{
				ItemObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "ItemObject10")
			{
				ItemObject10 = TObj[i].gameObject;
			}
			else if (TObj[i].name == "TicketObject")
			{
				TicketObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "ItemModelObject")
			{
				ItemModelObject = TObj[i].gameObject;
			}
			else if (TObj[i].name == "RightObject" && TObj[i].parent.name == "null2")
			{
				RightDoorObj = TObj[i].gameObject;
			}
			else if (TObj[i].name == "LeftObject" && TObj[i].parent.name == "null1")
			{
				LeftDoorObj = TObj[i].gameObject;
			}
			else if (TObj[i].name == "Text" && TObj[i].parent.name == "FairyTextBalloon")
			{
				FairyText = TObj[i].gameObject;
			}
			else if (TObj[i].name == "JobIcon")
			{
				JobIconObj = TObj[i].gameObject;
			}
			else if (TObj[i].name == "JobLogoIcon")
			{
				JobLogoObj = TObj[i].gameObject;
			}
			else if (TObj[i].name == "UnitNameText")
			{
				UnitNameObj = TObj[i].gameObject;
			}
			else if (TObj[i].name == "CV")
			{
				CVObj = TObj[i].gameObject;
			}
		}

		BackAnim = Stage.GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// Disposes the old subscriptions, then rebinds every button. Init, Initialize and
	/// ProductionEnd each call it, and each binding adds to disList.
	/// </summary>
	private void ctrlButton()
	{
		for (var i = 0; i < disList.Count; i++)
		{
			disList[i].Dispose();
		}
		disList.Clear();

		ctrlJemShopButton();
		ctrlStaminaShopButton();
		ctrlExchangeButton();
		ctrlTicketListButton();
		ctrlTransitionScout();
		ctrlTransitionWeapon();
	}

	private void ctrlJemShopButton()
	{
		// Clicks pass the Where filter only while GameUIManager reports IsButtonPushOk.
		var dispo = jemShopButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI(null, null);
		}).AddTo(this);
		disList.Add(dispo);

		SingletonMonoBehaviour<GachaDataBase>.Instance.gachaTopModel.jemButtonText.Subscribe(x =>
		{
			// The label's parent is hidden when the pushed text is null or empty, and shown
			// otherwise.
			jemShopButtonText.transform.parent.gameObject.SetActive(x != string.Empty && x != null);
			jemShopButtonText.text = x;
		}).AddTo(disList, this);
	}

	private void ctrlStaminaShopButton()
	{
		// When IsAppleAPP is true, the button is hidden and no subscription is made, so disList
		// gets nothing from this helper.
		if (Singleton<Config>.Instance.IsAppleAPP)
		{
			staminaShopButton.gameObject.SetActive(false);
			return;
		}

		var dispo = staminaShopButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			ctrlPopup.MakeStaminaShop();
		}).AddTo(this);
		disList.Add(dispo);

		SingletonMonoBehaviour<GachaDataBase>.Instance.gachaTopModel.itemShopButtonText.Subscribe(x =>
		{
			staminaShopButtonText.transform.parent.gameObject.SetActive(x != string.Empty && x != null);
			staminaShopButtonText.text = x;
		}).AddTo(disList, this);
	}

	/// <summary>
	/// 虹の涙交換所ボタン
	/// </summary>
	private void ctrlExchangeButton()
	{
		// The exchange button is also hidden when the server config turns tearsExchangeFlg off.
		if (Singleton<Config>.Instance.IsAppleAPP || !Singleton<Config>.Instance.serverConfig.tearsExchangeFlg)
		{
			exchangeButton.gameObject.SetActive(false);
			return;
		}

		var dispo = exchangeButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			ctrlPopup.MakeFairyTearPopup();
		}).AddTo(this);
		disList.Add(dispo);

		SingletonMonoBehaviour<GachaDataBase>.Instance.gachaTopModel.tearsExchangeButtonText.Subscribe(x =>
		{
			exchangeButtonText.transform.parent.gameObject.SetActive(x != string.Empty && x != null);
			exchangeButtonText.text = x;
		}).AddTo(disList, this);
	}

	/// <summary>
	/// 交換券一覧ボタン
	/// </summary>
	private void ctrlTicketListButton()
	{
		if (Singleton<Config>.Instance.IsAppleAPP)
		{
			ticketListButton.gameObject.SetActive(false);
			return;
		}

		var dispo = ticketListButton.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			ctrlPopup.MakeTicketListPopup();
		}).AddTo(this);

		disList.Add(dispo);
	}

	private void ctrlTransitionWeapon()
	{
		// The weapon gacha is looked up when the button is clicked, not when it is bound, so list
		// changes since binding are picked up.
		var dispo = TransitionWeapon.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			GachaDataModel gachaData = getFirstData(GachaCategory.Weapon);
			selectGachaButton(gachaData);
		}).AddTo(this);
		disList.Add(dispo);
	}

	private void ctrlTransitionScout()
	{
		// The scout gacha is likewise looked up at click time.
		var dispo = TransitionScout.OnClickAsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe(_ =>
		{
			GachaDataModel gachaData = getFirstData(GachaCategory.Scout);
			selectGachaButton(gachaData);
		}).AddTo(this);
		disList.Add(dispo);
	}

	public void SetAnimFlg(AnimPhase phase)
	{
		StartCoroutine(SetAnimFlgCoroutine(phase));
	}

	/// <summary>
	/// After a 0.3 second delay, all three animators get TopFlag set to true when phase is Pickup
	/// or earlier in AnimPhase order, and false otherwise.
	/// </summary>
	private IEnumerator SetAnimFlgCoroutine(AnimPhase phase)
	{
		yield return new WaitForSeconds(0.3f);

		if (anim != null)
		{
			anim.SetBool("TopFlag", phase <= AnimPhase.Pickup);
		}
		if (UIRootAnim != null)
		{
			UIRootAnim.SetBool("TopFlag", phase <= AnimPhase.Pickup);
		}
		if (TopRootAnim != null)
		{
			TopRootAnim.SetBool("TopFlag", phase <= AnimPhase.Pickup);
		}
	}

	/// <summary>
	/// Input and the back button are off during the switch. The outgoing root is cleared first, the
	/// incoming one is raised after 0.15 seconds, and input returns about 0.45 seconds after the
	/// start. anim follows UIRootAnim in both steps.
	/// </summary>
	public IEnumerator setAnim(ScenePhase scene)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		WaitForSeconds wait = new WaitForSeconds(0.15f);
		Animator inAnim = (scene == ScenePhase.Top) ? TopRootAnim : UIRootAnim;
		Animator outAnim = (scene == ScenePhase.Top) ? UIRootAnim : TopRootAnim;

		outAnim.SetBool("TopFlag", false);
		if (outAnim == UIRootAnim)
		{
            anim.SetBool("TopFlag", false);
        }
		yield return wait;
		inAnim.SetBool("TopFlag", true);
        if (inAnim == UIRootAnim)
        {
            anim.SetBool("TopFlag", true);
        }
		yield return new WaitForSeconds(0.3f);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
	/// <summary>
	/// Snaps all three animators to the last frame of the states for the given phase. For Top,
	/// TopRootAnim goes to GachaTopUI_In, and UIRootAnim and anim go to their Out states.
	/// </summary>
	public void setAnimImmediate(ScenePhase current)
	{
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

		string animName = (current == ScenePhase.Top) ? "GachaTopUI_In" : "GachaTopUI_Out";
		TopRootAnim.SetBool("TopFlag", current == ScenePhase.Top);
		TopRootAnim.CrossFade(animName, 0.0f, 0, 1.0f);

		animName = (current == ScenePhase.Gacha) ? "GachaMainAnim_In" : "GachaMainAnim_Out";
		UIRootAnim.SetBool("TopFlag", current == ScenePhase.Gacha);
		UIRootAnim.CrossFade(animName, 0.0f, 1, 1.0f);

		animName = (current == ScenePhase.Gacha) ? "GachaMain_In" : "GachaMain_Out";
		anim.SetBool("TopFlag", current == ScenePhase.Gacha);
		anim.CrossFade(animName, 0.0f, 1, 1.0f);

		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}

	/// <summary>
	/// Clears the flags, hides the pickup, and jumps all three animators to the end of their out
	/// states, so nothing plays.
	/// </summary>
	public void OutAnimGacha()
	{
		anim.SetBool("TopFlag", false);
		anim.SetBool("BgFlag", false);
		UIRootAnim.SetBool("TopFlag", false);

		SetActivePickup(false);
		anim.CrossFade("GachaMain_Out", 0.0f, 1, 1.0f);
		UIRootAnim.CrossFade("GachaMainAnim_Out", 0.0f, 1, 1.0f);
		TopRootAnim.CrossFade("GachaTopUI_Out", 0.0f, 0, 1.0f);
	}
}
