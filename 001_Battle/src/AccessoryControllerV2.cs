/*
 * Runs the accessory list screen through one static Instance, which the sort popup also reads for
 * SlotType. Each Init variant resets the shared state (page, previous item, unit_id, isDetail,
 * action, SlotType) and then calls its matching Create method. That method builds the list, passes
 * unit_id and action to AccessoryListControllerV2.SetAccessory and disables the sort button during
 * artifact tutorial steps. Other methods start the upgrade effect, return to the unit detail
 * screen through a timed coroutine, and create or destroy the input collider and tutorial cursor,
 * holding one of each at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AccessoryControllerV2 : MonoBehaviour
{
	/// <summary>
	/// Awake replaces this reference, and OnDestroy clears it only when it still points at this
	/// object, so a newer controller is never cleared by an older one.
	/// </summary>
	public static AccessoryControllerV2 Instance;

	public GameObject AcceListV2Pre;

	public GameObject AcceListIconV2Pre;

	public GameObject AcceEquipPopV2Pre;

	public GameObject AcceListSortPopV2Pre;

	public GameObject AcceSortDramRollPopV2Pre;

	public GameObject AcceExchangePopV2Pre;

	public GameObject AcceProductionCanvasPre;

	public GameObject AcceUpgradePopPre;

	public GameObject AcceColliderPre;

	public GameObject AcceEquipAlertPopupPre;

	public GameObject AcceProductionCanvas;

	public GameObject AcceList;

	public GameObject AcceCollider;

	public GameObject UnitEquip;

	public bool returnUpgrade;

	public UserAccessoryData PrevItemAcceData;

	public AccessoryListControllerV2 CtrlList;

	public AccessoryUpgradePopV2 CtrlUpGrade;

	/// <summary>
	/// Read through Instance by the drum-roll sort to filter by accessory category in unit-detail
	/// mode.
	/// </summary>
	public int SlotType = 1;

	public int PrevAcceListPage = 1;

	/// <summary>
	/// Holds the list's content position, captured each time DestroyAcceList removes the list.
	/// </summary>
	public Vector3 ScrollPosition = Vector3.zero;

	/// <summary>
	/// Zero means no unit is chosen. A nonzero id passed to CreateAcceList or
	/// CreateAcceListTutorial also sets isDetail.
	/// </summary>
	private long unit_id;

	private UnityAction<long> action;

	public bool SecondOpen;

	public bool isDetail;

	public GameObject TutorialArtifactObj;

	public enum ArrowPositionIndex
	{
		ARTIFACT_EQUIPMENT
	}

	public GameObject TutorialArtifactCursol;

	public GameObject TutorialCursolPre;

	public long TutoAccessoryId;

	public EquipTopController CtrlEquip;

	public bool isEquip;

	private void Awake()
	{
		if (Instance != null)
		{
			// Destroys the earlier controller component, not its GameObject, before this one takes
			// over.
			Object.Destroy(Instance);
		}
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		// The collider is parented to the UI canvas and the cursor is created without a parent
		// here, so neither is removed with this object unless destroyed explicitly.
		DestroyAcceCollider();
		DestroyTutorialCursol();
	}

    /// <summary>
    /// アクセサリー一覧の初期化を実装する。
    /// </summary>
	public void Init(bool isSell)
	{
		// isSell picks the Remove list mode, and otherwise the plain List mode is used.
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory);
		PrevAcceListPage = 1;
		PrevItemAcceData = null;
		unit_id = 0L;
		isDetail = false;
		action = null;
		SlotType = 1;
		CreateAcceListUnitTop(isSell);
	}

    /// <summary>
    /// unit_idを返す。
    /// </summary>
	public long GetUnitid()
	{
		return unit_id;
	}

    /// <summary>
    /// actionを返す。
    /// </summary>
	public UnityAction<long> GetAction()
	{
		return action;
	}

    /// <summary>
    /// ユニットIDとアクションをセットする。
    /// </summary>
	public void SetEpuipData(long unit_id, UnityAction<long> action)
	{
		this.unit_id = unit_id;
		this.action = action;
	}

	public GameObject CreateAcceListUnitTop(bool isSell)
	{
		// When isEquip is set, the current list is kept and AcceList is pointed at the new one
		// instead.
		if (null != AcceList && !isEquip)
		{
			DestroyAcceList();
		}
		GameObject gameObject = Object.Instantiate(AcceListV2Pre);
		gameObject.transform.SetParent(base.gameObject.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		CtrlList = gameObject.GetComponent<AccessoryListControllerV2>();
		CtrlList.AccessoryDetail.SetListMode(isSell ? AccessoryListControllerV2.AccessoryListMode.Remove : AccessoryListControllerV2.AccessoryListMode.List);
		CtrlList.SetAccessory(unit_id, action);
		AcceList = gameObject;
		// During either artifact tutorial step the sort drum-roll button is disabled.
		if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 || Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
		{
			CtrlList.SortDramRollButton.interactable = false;
		}
		return gameObject;
	}

    /// <summary>
    /// チュートリアルのアクセサリー一覧の初期化を実装する。
    /// </summary>
    /// <param name="slotType">スロットの種類</param>
    /// <param name="Unit_id">ユニットID</param>
	public void InitTutorial(int slotType = 1, long Unit_id = 0, UnityAction<long> action = null)
	{
		// unit_id and action are reset first, so values from an earlier list never carry over
		// unless they are passed in again.
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory);
		PrevAcceListPage = 1;
		PrevItemAcceData = null;
		unit_id = 0L;
		isDetail = false;
		this.action = null;
		SlotType = slotType;
		CreateAcceListTutorial(Unit_id, action);
	}

	public GameObject CreateAcceListTutorial(long Unit_id = 0L, UnityAction<long> action = null)
	{
		if (null != AcceList && !isEquip)
		{
			DestroyAcceList();
		}
		if (Unit_id != 0L)
		{
			unit_id = Unit_id;
			isDetail = true;
		}
		if (null != action)
		{
			this.action = action;
		}
		// Unlike CreateAcceList, no prefab is instantiated: the AccessoryListControllerV2 on this
		// same object is used as the list.
		GameObject gameObject = base.gameObject;
		CtrlList = gameObject.GetComponent<AccessoryListControllerV2>();
		CtrlList.SetAccessory(unit_id, this.action);
		AcceList = gameObject;
		if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 || Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
		{
			CtrlList.SortDramRollButton.interactable = false;
		}
		return gameObject;
	}

    /// <summary>
    /// アクセサリー一覧の初期化を実装する。
    /// </summary>
    /// <param name="slotType">スロットの種類</param>
    /// <param name="Unit_id">ユニットID</param>
	public void Init(int slotType = 1, long Unit_id = 0, UnityAction<long> action = null)
	{
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory);
		PrevAcceListPage = 1;
		PrevItemAcceData = null;
		unit_id = 0L;
		isDetail = false;
		this.action = null;
		SlotType = slotType;
		// The reset above means a zero Unit_id leaves the list out of detail mode and a null
		// action leaves no callback.
		CreateAcceList(Unit_id, action);
	}

	public GameObject CreateAcceList(long Unit_id = 0L, UnityAction<long> action = null)
	{
		if (null != AcceList && !isEquip)
		{
			DestroyAcceList();
		}
		if (Unit_id != 0L)
		{
			unit_id = Unit_id;
			isDetail = true;
		}
		if (null != action)
		{
			this.action = action;
		}
		GameObject gameObject = Object.Instantiate(AcceListV2Pre);
		gameObject.transform.SetParent(base.gameObject.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		CtrlList = gameObject.GetComponent<AccessoryListControllerV2>();
		CtrlList.SetAccessory(unit_id, this.action);
		AcceList = gameObject;
		if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 || Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
		{
			CtrlList.SortDramRollButton.interactable = false;
		}
		return gameObject;
	}

	public void DestroyAcceList()
	{
		if (!(null == AcceList) && !isEquip)
		{
			// The scroll position is read before the list is destroyed, because the component is
			// gone afterwards.
			ScrollPosition = AcceList.GetComponent<AccessoryListControllerV2>().GetContentPosition();
			Object.Destroy(AcceList);
			AcceList = null;
		}
	}

	public void CreateUpgradeProduction(int runeNum, UserAccessoryData userAcce, UnityAction endAction)
	{
		GameObject gameObject = Object.Instantiate(AcceProductionCanvasPre);
		AcceProductionCanvas = gameObject;
		// The production canvas is kept in AcceProductionCanvas so DestoryUpgradeProduction can
		// remove it later.
		Singleton<UnitStrengthController>.Instance.InitArtifact();
		StartCoroutine(ProductionInit(runeNum, userAcce, endAction));
	}

	private IEnumerator ProductionInit(int runeNum, UserAccessoryData userAcce, UnityAction endAction)
	{
		// Input and the back button are off for one frame while the canvas is set up. Afterwards
		// only input is turned back on, and the back button stays disabled here.
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return 0;
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
		GameObject ef = Object.Instantiate(Singleton<UnitStrengthController>.Instance.ArtifactUpGradePre);
		// The effect is parented under UnitStrengthController.Root, not the production canvas, and
		// endAction is handed to it.
		ef.transform.SetParent(Singleton<UnitStrengthController>.Instance.Root);
		Singleton<GameUIManager>.Instance.InitRectTransform(ef, Vector3.one);
		AccessoryProductionController effect = ef.GetComponent<AccessoryProductionController>();
		effect.Init(runeNum, userAcce, endAction);
	}

	public void DestoryUpgradeProduction()
	{
		if (!(null == AcceProductionCanvas))
		{
			Object.Destroy(AcceProductionCanvas);
			AcceProductionCanvas = null;
		}
	}

	public void SetDetailBackButtonEvent()
	{
		// The handler calls SetBackEvent, which starts BackButtonCoroutine.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			SetBackEvent();
		});
	}

    /// <summary>
    /// アクセサリー一覧から戻る時の設定を実装する。
    /// </summary>
	public void SetBackEvent()
	{
		StartCoroutine("BackButtonCoroutine");
	}

    /// <summary>
    /// アクセサリー一覧から戻る時のコルーチンを実装する。
    /// </summary>
	private IEnumerator BackButtonCoroutine()
	{
		// A collider blocks taps and the back button is off throughout the transition. The list's
		// animator gets flag 2, and after 0.15 s the unit detail screen is built at sibling index
		// 1 so it sits below later siblings.
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		AcceList.GetComponent<Animator>().SetInteger("UnitSceneFlag", 2);
		yield return new WaitForSeconds(0.15f);
		GameObject unit = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
		unit.transform.SetSiblingIndex(1);
		Singleton<UnitDetailMainControllerV2>.Instance.Init();
		Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(1);
		// Equip state is cleared here so a reopened list does not reuse this unit or callback.
		unit_id = 0L;
		action = null;
		PrevAcceListPage = 1;
		PrevItemAcceData = null;
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);
		yield return new WaitForSeconds(0.15f);
		// After a second 0.15 s wait, the accessory screen and the blocking collider are removed.
		Singleton<UnitDetailInstanceV2>.Instance.DestroyAccessoryMain();
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
		// Unless tutoArtifact is 4, the back button is turned back on. At 4 it stays off and the
		// adventure controller is released with EndArtifactTutorial as its PlayAction.
		if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != 4)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			yield break;
		}
		Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
		Singleton<AdventureController>.Instance.ctrlData.PlayAction = EndArtifactTutorial;
	}

	public GameObject InstanceAcceCollider()
	{
		// Any earlier collider is destroyed first, so only one exists at a time.
		DestroyAcceCollider();
		GameObject gameObject = Object.Instantiate(AcceColliderPre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		AcceCollider = gameObject;
		return gameObject;
	}

    /// <summary>
    /// アクセサリー一覧の当たり判定を破棄を実装する。
    /// </summary>
	public void DestroyAcceCollider()
	{
		if (!(null == AcceCollider))
		{
			Object.Destroy(AcceCollider);
			AcceCollider = null;
		}
	}

	public GameObject InstanceTutorialCursol(int id)
	{
		DestroyTutorialCursol();
		GameObject spawnObj = Object.Instantiate(TutorialCursolPre);
		// id selects the arrow state through the animator's TutorialArrowFlag integer. Any earlier
		// cursor is destroyed first.
		spawnObj.GetComponent<Animator>().SetInteger("TutorialArrowFlag", id);
		TutorialArtifactCursol = spawnObj;
		return spawnObj;
	}

    /// <summary>
    /// タブにあるカーソルの破棄を実装する。
    /// </summary>
	public void DestroyTutorialCursol()
	{
		if (!(null == TutorialArtifactCursol))
		{
			Object.Destroy(TutorialArtifactCursol);
			TutorialArtifactCursol = null;
		}
	}

    /// <summary>
    /// チュートリアル終了時の関数。
    /// </summary>
	private void EndArtifactTutorial()
	{
	}
}
