/*
 * Builds and drives a unit's skill upgrade board. Init first waits for AssetLoadAllPrefab to
 * download thirty prefabs, then sets up cameras and canvases, maps the named nodes of the board
 * prefab into CtrlData's command/branch/rank slot dictionaries (SetBoardInitData), and fills those
 * slots with line and icon prefabs that match each skill's current rank (InitSkillUpGradeScreen).
 * When code elsewhere sets CtrlData's Current* fields after an upgrade or a branch switch,
 * UpdateSkillBoard or UpdateChangeSkillBoard replaces or toggles the affected pieces, and
 * UpGradeData and ChangeData keep the icons that must be rechecked afterwards. Commands below 3
 * read AttackCommandDic and commands 3 and above read SpAttackCommandDic throughout. The back
 * button runs BackButtonCoroutine, which hands the edited unit data back to the calling screen,
 * restores header and cameras, invokes EndAction and destroys this object.
 */
using Battle;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton controller whose own GameObject carries the board Canvas that Init reads with
/// GetComponent; it also runs the coroutines and the LateUpdate limit refresh defined below.
/// </summary>
public class SkillUpGradeControllerV3 : Singleton<SkillUpGradeControllerV3>
{
	/// <summary>
	/// Shared state for the whole board: unit data, the attack and special-attack command
	/// dictionaries, the Current* selection that UpdateSkillBoard reads, camera and pan limits, and
	/// the slot dictionaries filled in this class.
	/// </summary>
	public SkillUpGradeDataV3 CtrlData;

	/// <summary>
	/// Scene references and downloaded prefabs; every *Pre field read from here is written by one
	/// of the AssetLoad coroutines at the bottom of this class.
	/// </summary>
	public SkillUpGradeObjectV3 CtrlObj;

	/// <summary>
	/// Factory whose Instance* and Destroy* calls create and remove the board, cameras, canvases,
	/// icons, lines, effects and the collider used during setup and teardown.
	/// </summary>
	public SkillUpGradeInstance CtrlInstance;

	/// <summary>
	/// UI side: the unit model parent, the job icon loader, the help and close buttons, and the
	/// FocusPosition transform that MoveBoardCoroutine pans toward.
	/// </summary>
	public SkillUpGradeUIController CtrlUI;

	/// <summary>
	/// Run by BackButtonCoroutine between its two 0.1665 second waits; a null value is skipped.
	/// </summary>
	public Action EndAction;

	/// <summary>
	/// Filled by SetSkillRankList with the reference to the unit's commandList, so it shares that
	/// list rather than holding a copy.
	/// </summary>
	private List<int> SkillRankList = new List<int>();

	/// <summary>
	/// Command index, then branch index, to the icon shown for the next rank of that branch (the
	/// NOT_OPEN kinds). UpdateSkillBoard calls CheckSkillUpdate on these after an upgrade.
	/// Dictionary.Add throws on a repeated key, so a branch may hold at most one pending icon at a
	/// time.
	/// </summary>
	private Dictionary<int, Dictionary<int, SkillIconController>> UpGradeData = new Dictionary<int, Dictionary<int, SkillIconController>>();

	/// <summary>
	/// Command index, then branch index, to the change marker that SetSkillObjData attaches to a
	/// branch's rank-0 icon; UpdateSkillBoard shows or hides its Root/Balloon child from the
	/// opposite branch's upgrade state.
	/// </summary>
	private Dictionary<int, Dictionary<int, GameObject>> ChangeData = new Dictionary<int, Dictionary<int, GameObject>>();

	/// <summary>
	/// Header name saved by Init before switching the header, and restored by BackButtonCoroutine.
	/// </summary>
	private string prevName;

	/// <summary>
	/// Raised by each AssetLoad coroutine before its first yield, so all thirty increments have
	/// happened by the time AssetLoadAllPrefab starts waiting.
	/// </summary>
	private int loading_count;

	/// <summary>
	/// Raised only when a download succeeds; AssetLoadAllPrefab keeps waiting until it equals
	/// loading_count.
	/// </summary>
	private int loaded_count;

	/// <summary>
	/// Setup coroutine. The prefab downloads are awaited first because the Instance* calls below
	/// build from those prefabs. CtrlData.UnitData and both command dictionaries must already be
	/// filled, since SetSkillUIContent, SetBoardInitData and InitSkillUpGradeScreen read them
	/// directly and index them without checks.
	/// </summary>
	public IEnumerator Init(){ yield return StartCoroutine("AssetLoadAllPrefab");
		// The back button stays off during setup; it is turned back on at the end unless the board
		// runs in tutorial mode.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		// This collider lives for the whole setup and is removed by DestroyCollider once the board
		// has been built.
		CtrlInstance.InstanceCollider();
		// Saved before the header changes so the back path can put the previous header back.
		this.prevName = Singleton<GameSceneManager>.Instance.GetHeaderName();
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillUpGrade);
		// BackButtonCoroutine re-enables this same list, so the list must not change while the
		// board is open.
		for (int k = 0; k < this.CtrlObj.OtherCameraList.Count; k = k + 1)
		{
			this.CtrlObj.OtherCameraList[k].enabled = false;
		}
		// Board size in board-local units. MoveBoardCoroutine and LateUpdate derive pan limits as
		// half the map size minus half the visible area; the outer size is set equal, so
		// WidthMaxLimit equals WidthLimit and HeightMaxLimit equals HeightLimit.
		this.CtrlData.MapWidth = 2456f;
		this.CtrlData.MapHeight = 1300f;
		this.CtrlData.MapOutHeight = 1300f;
		this.CtrlData.MapOutWidth = 2456f;
		// The board canvas on this object is bound to BoardCamera below and switched to world
		// space one frame later.
		Canvas boardCanvas = base.GetComponent<Canvas>();
		GameObject board = this.CtrlInstance.InstanceSkillUpGradeBoard();
		GameObject bgCanvasObject = this.CtrlInstance.InstanceSkillUpGradeBgCanvas();
		Canvas bgCanvas = bgCanvasObject.GetComponent<Canvas>();
		// The background RawImage is found by path under the background canvas; AssetLoadBg later
		// puts the downloaded texture on it.
		this.CtrlObj.BackGround = bgCanvasObject.transform.FindChild("Root/BackGround").gameObject;
		GameObject cam = this.CtrlInstance.InstanceSkillUpGradeCamera();
		// Stored before anything reads it: LateUpdate returns early while it is null, and
		// MoveBoardCoroutine reads its orthographicSize.
		this.CtrlData.BoardCamera = cam.GetComponent<Camera>();
		boardCanvas.worldCamera = this.CtrlData.BoardCamera;
		Camera bgCamera = this.CtrlInstance.InstanceSkillUpGradeBgCamera().GetComponent<Camera>();
		bgCanvas.worldCamera = bgCamera;
		// This value is overwritten by whichever branch below runs.
		bgCamera.depth = 76f;
		Canvas uiCanvas = this.CtrlInstance.InstanceSkillUpGradeUICanvas().GetComponent<Canvas>();
		Camera uiCamera = this.CtrlInstance.InstanceSkillUpGradeUICamera().GetComponent<Camera>();
		uiCanvas.worldCamera = uiCamera;
		uiCamera.depth = 78f;
		// In each branch the draw order is background, then board, then UI. Gacha and UnitV2
		// scenes use depths 10, 20 and 30; any other scene uses 76, 77 and 78.
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			bgCamera.depth = 10f;
			this.CtrlData.BoardCamera.depth = 20f;
			uiCamera.depth = 30f;
		}
		else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
		{
			bgCamera.depth = 10f;
			this.CtrlData.BoardCamera.depth = 20f;
			uiCamera.depth = 30f;
		}
		else
		{
			bgCamera.depth = 76f;
			this.CtrlData.BoardCamera.depth = 77f;
			uiCamera.depth = 78f;
		}
		// Built before the board so that SkillListButton exists when SetTutorialButton disables it
		// below.
		this.SetSkillUIContent();
		// One frame passes before the board canvas is switched to world space.
		yield return 0;
		boardCanvas.renderMode = RenderMode.WorldSpace;
		// The background download runs alongside the rest of setup; Init does not wait for it.
		base.StartCoroutine("AssetLoadBg");
		// The handler is registered now, but the button itself stays disabled until the end of
		// Init.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			base.StartCoroutine("BackButtonCoroutine");
		}, null);
		// SetBoardInitData must come before InitSkillUpGradeScreen because it fills SkillLineDic
		// and SkillObjDic, which the screen setup reads; in tutorial mode it also starts
		// MoveBoard, which needs BoardCamera from above.
		this.SetBoardInitData();
		this.SetSkillRankList();
		this.InitSkillUpGradeScreen();
		// The setup collider is removed only after the board pieces exist.
		this.CtrlInstance.DestroyCollider();
		// The unit model loads in its own coroutine and may finish after Init has ended.
		base.StartCoroutine("SetUnitModel");
		this.SetJobIcon();
		// Swiping is allowed while the board is shown; opening the skill list turns it off again.
		Singleton<GameUIManager>.Instance.isCanSwipe = true;
		// In tutorial mode the skill list, help and close buttons are made non-interactive and the
		// guide starts; the back button is left disabled.
		if (this.CtrlData.isTutorial)
		{
			this.SetTutorialButton(false);
			Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UPGRADE_SELECT, null);
		}
		else
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}
		yield break; 
	}

	/// <summary>
	/// Teardown. It blocks the back button and adds a collider, restores header and cameras, copies
	/// the edited unit data to whichever screen opened the board, lets the content animator close,
	/// runs EndAction, then destroys the three canvases and finally this object.
	/// </summary>
	private IEnumerator BackButtonCoroutine(){ Singleton<BackButtonManager>.Instance.SetEneble(false);
		this.CtrlInstance.InstanceCollider();
		Singleton<GameSceneManager>.Instance.SetHeaderName(this.prevName);
		for (int k = 0; k < this.CtrlObj.OtherCameraList.Count; k = k + 1)
		{
			this.CtrlObj.OtherCameraList[k].enabled = true;
		}
		// isUnitTop is checked first, so if both flags are set only UnitMainV2Data receives the
		// data.
		if (this.CtrlData.isUnitTop)
		{
			Singleton<UnitMainV2Data>.Instance.UnitData = this.CtrlData.UnitData;
		}
		else if (this.CtrlData.isDetail)
		{
			// The detail screen gets the unit, its unitDM and both command dictionaries, so ranks
			// changed on the board show there.
			Singleton<UnitDetailDataV2>.Instance.Data = this.CtrlData.UnitData;
			Singleton<UnitDetailDataV2>.Instance.UnitData = this.CtrlData.UnitData.unitDM;
			Singleton<UnitDetailDataV2>.Instance.AttackCommand = this.CtrlData.AttackCommandDic;
			Singleton<UnitDetailDataV2>.Instance.SpAttackCommand = this.CtrlData.SpAttackCommandDic;
			// Recomputed after the data above has been replaced.
			Singleton<UnitDetailMainControllerV2>.Instance.SetComprehensivePower();
		}
		// A null ContentAnim is skipped.
		if (this.CtrlData.ContentAnim != null)
		{
			this.CtrlData.ContentAnim.SetBool("SkillUpgradFlag", false);
		}
		// EndAction runs between two 0.1665 second waits, so the caller's step happens after the
		// first wait and before the canvases are removed.
		yield return new WaitForSeconds(0.1665f);
		if (this.EndAction != null)
		{
			this.EndAction.Invoke();
		}
		yield return new WaitForSeconds(0.1665f);
		// The back button is re-enabled only after the canvases are gone, and the object is
		// destroyed last, which also ends any coroutine still running on it.
		this.CtrlInstance.DestroySkillUpGradeUICanvas();
		this.CtrlInstance.DestroySkillUpgradeUI();
		this.CtrlInstance.DestroySkillUpGradeBgCanvas();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		MonoBehaviourCustom.Destroy(base.gameObject);
		yield break; 
	}

	/// <summary>
	/// Adds a UIAssetLoadController to the background node if it has none, shows its loading
	/// placeholder, downloads the background texture and assigns it to the node's RawImage. On
	/// failure it returns without an error popup and the placeholder stays.
	/// </summary>
	private IEnumerator AssetLoadBg(){ UIAssetLoadController loader = this.CtrlObj.BackGround.GetComponent<UIAssetLoadController>();
		if (loader == null)
		{
			loader = this.CtrlObj.BackGround.AddComponent<UIAssetLoadController>();
		}
		loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, this.CtrlObj.BackGround.transform, null);
		// A yield break inside the using block still disposes the response, because the iterator
		// runs the using block's finally when it ends.
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0011_tex", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			// The bundle asset is cast directly to Texture2D; another asset type would throw
			// InvalidCastException here.
			Texture2D texture = (Texture2D)nm.AssetBundle;
			RawImage bgImage = this.CtrlObj.BackGround.GetComponent<RawImage>();
			bgImage.texture = texture;
			loader.DestroyAssetLoadParentObj();
		}
		yield break; 
	}

	/// <summary>
	/// Walks every Transform under the board, inactive ones included, and maps node names to
	/// (command, branch, rank) slots. SkillLineNN names register line anchors in SkillLineDic, and
	/// three-digit names register icon anchors in SkillObjDic. Only rank-0 nodes get a
	/// SkillIconController here; rank 1 to 3 nodes stay bare anchors that InitSkillUpGradeScreen
	/// fills with prefab instances. Each name must occur once, since a repeated slot makes
	/// Dictionary.Add throw.
	/// </summary>
	private void SetBoardInitData()
	{
		Transform[] boardTransforms = this.CtrlObj.SkillUpGradeBoard.GetComponentsInChildren<Transform>(true);
		// Only these two are cleared; UpGradeData, ChangeData and the Board* dictionaries keep
		// whatever they already hold.
		this.CtrlData.SkillLineDic.Clear();
		this.CtrlData.SkillObjDic.Clear();
		for (int k = 0; k < boardTransforms.Length; k = k + 1)
		{
			Transform transform = boardTransforms[k];
			// SkillLine01 and SkillLine02 are the rank-0 lines of branch 0 for commands 1 and 2.
			// They have two slots: Line01 goes to slot 0 and the Disabled child to slot 1, while
			// DisableLine is set to the line node itself.
			if (transform.name == "SkillLine01")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null
				};
				skillIconController.isLine = true;
				// The scan includes the node itself and all of its descendants, so any deeper
				// child with a matching name also matches, and the last match in traversal order
				// wins.
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = transform.gameObject;
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
				}
				this.SetSkillLineData(1, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine02")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null
				};
				skillIconController.isLine = true;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = transform.gameObject;
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
				}
				this.SetSkillLineData(2, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine03")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController.isLine = true;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
					else if (child.name == "Line02")
					{
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
					else if (child.name == "Line03")
					{
						skillIconController.SkillLineObjectList[2] = child.gameObject;
					}
					else if (child.name == "Line04")
					{
						skillIconController.SkillLineObjectList[3] = child.gameObject;
					}
				}
				this.SetSkillLineData(4, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine04")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController.isLine = true;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
					else if (child.name == "Line02")
					{
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
					else if (child.name == "Line03")
					{
						skillIconController.SkillLineObjectList[2] = child.gameObject;
					}
					else if (child.name == "Line04")
					{
						skillIconController.SkillLineObjectList[3] = child.gameObject;
					}
				}
				this.SetSkillLineData(5, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine05")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController.isLine = true;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
					else if (child.name == "Line02")
					{
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
					else if (child.name == "Line03")
					{
						skillIconController.SkillLineObjectList[2] = child.gameObject;
					}
					else if (child.name == "Line04")
					{
						skillIconController.SkillLineObjectList[3] = child.gameObject;
					}
				}
				this.SetSkillLineData(6, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine06")
			{
				this.SetSkillLineData(0, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine07")
			{
				this.SetSkillLineData(0, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine08")
			{
				this.SetSkillLineData(0, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine09")
			{
				this.SetSkillLineData(1, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine10")
			{
				this.SetSkillLineData(1, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine11")
			{
				this.SetSkillLineData(1, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine12")
			{
				this.SetSkillLineData(2, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine13")
			{
				this.SetSkillLineData(2, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine14")
			{
				this.SetSkillLineData(2, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine15")
			{
				this.SetSkillLineData(3, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine16")
			{
				this.SetSkillLineData(3, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine17")
			{
				this.SetSkillLineData(3, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine18")
			{
				this.SetSkillLineData(4, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine19")
			{
				this.SetSkillLineData(4, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine20")
			{
				this.SetSkillLineData(4, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine21")
			{
				this.SetSkillLineData(5, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine22")
			{
				this.SetSkillLineData(5, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine23")
			{
				this.SetSkillLineData(5, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine24")
			{
				this.SetSkillLineData(6, 0, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine25")
			{
				this.SetSkillLineData(6, 0, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine26")
			{
				this.SetSkillLineData(6, 0, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine27")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillLineObjectList = new List<GameObject>
				{
					null,
					null
				};
				skillIconController.isLine = true;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Disabled")
					{
						skillIconController.DisableLine = child.gameObject;
					}
					else if (child.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = child.gameObject;
					}
					else if (child.name == "Line02")
					{
						skillIconController.SkillLineObjectList[1] = child.gameObject;
					}
				}
				this.SetSkillLineData(3, 1, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine28")
			{
				this.SetSkillLineData(3, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine29")
			{
				this.SetSkillLineData(3, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine30")
			{
				this.SetSkillLineData(3, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine31")
			{
				this.SetSkillLineData(4, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine32")
			{
				this.SetSkillLineData(4, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine33")
			{
				this.SetSkillLineData(4, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine34")
			{
				this.SetSkillLineData(5, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine35")
			{
				this.SetSkillLineData(5, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine36")
			{
				this.SetSkillLineData(5, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine37")
			{
				this.SetSkillLineData(6, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine38")
			{
				this.SetSkillLineData(6, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine39")
			{
				this.SetSkillLineData(6, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine40")
			{
				this.SetSkillLineData(0, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine41")
			{
				this.SetSkillLineData(0, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine42")
			{
				this.SetSkillLineData(0, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine43")
			{
				this.SetSkillLineData(1, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine44")
			{
				this.SetSkillLineData(1, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine45")
			{
				this.SetSkillLineData(1, 1, 3, transform.gameObject);
			}
			else if (transform.name == "SkillLine46")
			{
				this.SetSkillLineData(2, 1, 1, transform.gameObject);
			}
			else if (transform.name == "SkillLine47")
			{
				this.SetSkillLineData(2, 1, 2, transform.gameObject);
			}
			else if (transform.name == "SkillLine48")
			{
				this.SetSkillLineData(2, 1, 3, transform.gameObject);
			}
			else if (transform.name == "001")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 9;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						// Every bound level text gets the ChiaroB font from CtrlObj.
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				// Registering a rank-0 icon may also attach a change marker; see SetSkillObjData.
				this.SetSkillObjData(0, 0, 0, transform.gameObject);
			}
			else if (transform.name == "002")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 10;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(1, 0, 0, transform.gameObject);
			}
			else if (transform.name == "003")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 11;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(2, 0, 0, transform.gameObject);
			}
			else if (transform.name == "004")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 12;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(3, 0, 0, transform.gameObject);
			}
			else if (transform.name == "005")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 13;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(4, 0, 0, transform.gameObject);
			}
			else if (transform.name == "006")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 14;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(5, 0, 0, transform.gameObject);
			}
			else if (transform.name == "007")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 15;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(6, 0, 0, transform.gameObject);
			}
			else if (transform.name == "008")
			{
				this.SetSkillObjData(0, 0, 1, transform.gameObject);
				// In tutorial mode a cursor is placed on node 008, the rank 1 anchor of command 0,
				// and the board pans there: PointPosition is the world point MoveBoardCoroutine
				// brings under FocusPosition.
				if (this.CtrlData.isTutorial)
				{
					RectTransform cursorRect = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(transform, 2).GetComponent<RectTransform>();
					// Cursor placement relative to the node: offset (-80, 70), turned 45 degrees,
					// unit scale.
					cursorRect.anchoredPosition = new Vector3(-80f, 70f, 0f);
					cursorRect.localEulerAngles = new Vector3(0f, 0f, 45f);
					cursorRect.localScale = Vector3.one;
					this.CtrlData.PointPosition = transform.position;
					this.MoveBoard();
				}
			}
			else if (transform.name == "009")
			{
				this.SetSkillObjData(0, 0, 2, transform.gameObject);
			}
			else if (transform.name == "010")
			{
				this.SetSkillObjData(0, 0, 3, transform.gameObject);
			}
			else if (transform.name == "011")
			{
				this.SetSkillObjData(1, 0, 1, transform.gameObject);
			}
			else if (transform.name == "012")
			{
				this.SetSkillObjData(1, 0, 2, transform.gameObject);
			}
			else if (transform.name == "013")
			{
				this.SetSkillObjData(1, 0, 3, transform.gameObject);
			}
			else if (transform.name == "014")
			{
				this.SetSkillObjData(2, 0, 1, transform.gameObject);
			}
			else if (transform.name == "015")
			{
				this.SetSkillObjData(2, 0, 2, transform.gameObject);
			}
			else if (transform.name == "016")
			{
				this.SetSkillObjData(2, 0, 3, transform.gameObject);
			}
			else if (transform.name == "017")
			{
				this.SetSkillObjData(3, 0, 1, transform.gameObject);
			}
			else if (transform.name == "018")
			{
				this.SetSkillObjData(3, 0, 2, transform.gameObject);
			}
			else if (transform.name == "019")
			{
				this.SetSkillObjData(3, 0, 3, transform.gameObject);
			}
			else if (transform.name == "020")
			{
				this.SetSkillObjData(4, 0, 1, transform.gameObject);
			}
			else if (transform.name == "021")
			{
				this.SetSkillObjData(4, 0, 2, transform.gameObject);
			}
			else if (transform.name == "022")
			{
				this.SetSkillObjData(4, 0, 3, transform.gameObject);
			}
			else if (transform.name == "023")
			{
				this.SetSkillObjData(5, 0, 1, transform.gameObject);
			}
			else if (transform.name == "024")
			{
				this.SetSkillObjData(5, 0, 2, transform.gameObject);
			}
			else if (transform.name == "025")
			{
				this.SetSkillObjData(5, 0, 3, transform.gameObject);
			}
			else if (transform.name == "026")
			{
				this.SetSkillObjData(6, 0, 1, transform.gameObject);
			}
			else if (transform.name == "027")
			{
				this.SetSkillObjData(6, 0, 2, transform.gameObject);
			}
			else if (transform.name == "028")
			{
				this.SetSkillObjData(6, 0, 3, transform.gameObject);
			}
			else if (transform.name == "029")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 12;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(3, 1, 0, transform.gameObject);
			}
			else if (transform.name == "030")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 13;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(4, 1, 0, transform.gameObject);
			}
			else if (transform.name == "031")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 14;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(5, 1, 0, transform.gameObject);
			}
			else if (transform.name == "032")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 15;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(6, 1, 0, transform.gameObject);
			}
			else if (transform.name == "033")
			{
				this.SetSkillObjData(3, 1, 1, transform.gameObject);
			}
			else if (transform.name == "034")
			{
				this.SetSkillObjData(3, 1, 2, transform.gameObject);
			}
			else if (transform.name == "035")
			{
				this.SetSkillObjData(3, 1, 3, transform.gameObject);
			}
			else if (transform.name == "036")
			{
				this.SetSkillObjData(4, 1, 1, transform.gameObject);
			}
			else if (transform.name == "037")
			{
				this.SetSkillObjData(4, 1, 2, transform.gameObject);
			}
			else if (transform.name == "038")
			{
				this.SetSkillObjData(4, 1, 3, transform.gameObject);
			}
			else if (transform.name == "039")
			{
				this.SetSkillObjData(5, 1, 1, transform.gameObject);
			}
			else if (transform.name == "040")
			{
				this.SetSkillObjData(5, 1, 2, transform.gameObject);
			}
			else if (transform.name == "041")
			{
				this.SetSkillObjData(5, 1, 3, transform.gameObject);
			}
			else if (transform.name == "042")
			{
				this.SetSkillObjData(6, 1, 1, transform.gameObject);
			}
			else if (transform.name == "043")
			{
				this.SetSkillObjData(6, 1, 2, transform.gameObject);
			}
			else if (transform.name == "044")
			{
				this.SetSkillObjData(6, 1, 3, transform.gameObject);
			}
			else if (transform.name == "045")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 12;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(0, 1, 0, transform.gameObject);
			}
			else if (transform.name == "046")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 13;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(1, 1, 0, transform.gameObject);
			}
			else if (transform.name == "047")
			{
				SkillIconController skillIconController = transform.gameObject.AddComponent<SkillIconController>();
				skillIconController.SkillIconSpriteIndex = 14;
				Transform[] nodeTransforms = transform.gameObject.GetComponentsInChildren<Transform>(true);
				for (int l = 0; l < nodeTransforms.Length; l = l + 1)
				{
					Transform child = nodeTransforms[l];
					if (child.name == "Focus")
					{
						skillIconController.Focus = child.gameObject;
					}
					else if (child.name == "Disabled")
					{
						skillIconController.DisableIcon = child.gameObject;
					}
					else if (child.name == "Text")
					{
						skillIconController.LvText = child.GetComponent<Text>();
						skillIconController.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (child.name == "Icon")
					{
						skillIconController.SkillIcon = child.GetComponent<Image>();
						skillIconController.LimitClick = child.gameObject.AddComponent<LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(2, 1, 0, transform.gameObject);
			}
			else if (transform.name == "048")
			{
				this.SetSkillObjData(0, 1, 1, transform.gameObject);
			}
			else if (transform.name == "049")
			{
				this.SetSkillObjData(0, 1, 2, transform.gameObject);
			}
			else if (transform.name == "050")
			{
				this.SetSkillObjData(0, 1, 3, transform.gameObject);
			}
			else if (transform.name == "051")
			{
				this.SetSkillObjData(1, 1, 1, transform.gameObject);
			}
			else if (transform.name == "052")
			{
				this.SetSkillObjData(1, 1, 2, transform.gameObject);
			}
			else if (transform.name == "053")
			{
				this.SetSkillObjData(1, 1, 3, transform.gameObject);
			}
			else if (transform.name == "054")
			{
				this.SetSkillObjData(2, 1, 1, transform.gameObject);
			}
			else if (transform.name == "055")
			{
				this.SetSkillObjData(2, 1, 2, transform.gameObject);
			}
			else if (transform.name == "056")
			{
				this.SetSkillObjData(2, 1, 3, transform.gameObject);
			}
		}
	}

	/// <summary>
	/// Stores obj at SkillObjDic[cIdx][sIdx][rank], creating the inner dictionaries on first use,
	/// then hides branch 1 nodes the unit's command cannot have and, for rank-0 nodes, attaches a
	/// change marker. The command dictionary is indexed by cIdx on every call, so AttackCommandDic
	/// must hold keys 0 to 2 and SpAttackCommandDic keys 3 to 6, or a KeyNotFoundException is
	/// thrown.
	/// </summary>
	private void SetSkillObjData(int cIdx, int sIdx, int rank, GameObject obj)
	{
		if (this.CtrlData.SkillObjDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.SkillObjDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.SkillObjDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
				rankObjects.Add(rank, obj);
				this.CtrlData.SkillObjDic[cIdx].Add(sIdx, rankObjects);
			}
		}
		else
		{
			Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
			Dictionary<int, Dictionary<int, GameObject>> branchObjects = new Dictionary<int, Dictionary<int, GameObject>>();
			rankObjects.Add(rank, obj);
			branchObjects.Add(sIdx, rankObjects);
			this.CtrlData.SkillObjDic.Add(cIdx, branchObjects);
		}
		// Branch 0 nodes keep their prefab state. A branch sIdx node is shown only when the level
		// list for the command's rank has more than sIdx entries: with one entry a branch 1 node
		// is hidden, with two it is shown.
		if (sIdx != 0)
		{
			if (this.CtrlData.UnitData.GetCommandLvs(this.CtrlData.UnitData.commandRanks[cIdx]).Count > sIdx)
			{
				obj.SetActive(true);
			}
			else
			{
				obj.SetActive(false);
			}
		}
		// The marker describes the opposite branch: a branch 0 node looks at skill 1, and any
		// other branch looks at skill 0.
		int skillIndex = (sIdx != 0) ? 0 : 1;
		Dictionary<int, Skill> commandSkills = (cIdx >= 3) ? this.CtrlData.SpAttackCommandDic[cIdx] : this.CtrlData.AttackCommandDic[cIdx];
		// A marker is made only for rank-0 nodes, only when the command has more than one level
		// list entry, and only when the opposite branch's skill exists. For example, node 030
		// (command 4, branch 1) gets a marker built from SpAttackCommandDic[4][0].
		if (rank == 0 && this.CtrlData.UnitData.GetCommandLvs(this.CtrlData.UnitData.commandRanks[cIdx]).Count > 1 && commandSkills.ContainsKey(skillIndex))
		{
			Skill skill = commandSkills[skillIndex];
			// Locked means rank 0 or below; the level check compares the level needed for the
			// current rank with the unit's level; the rank is maxed when GetSkillMaxRank is not
			// above it.
			bool isLocked = skill.SkillRank <= 0;
			bool levelTooLow = this.CtrlData.GetNeedLevel(skill.Index, skill.SkillRank) > this.CtrlData.UnitData.level;
			bool isMaxRank = this.CtrlData.GetSkillMaxRank(skill.Index) <= skill.SkillRank;
			bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[skill.SkillID.ToString()].base_id, skill.SkillRank);
			// The flag passed in is true only when the skill is unlocked, the level suffices, the
			// rank is below max and isUpgradeEnable agrees for the skill's base_id.
			GameObject changeMarker = this.CtrlInstance.InstanceSkillChangeInfo(obj.transform, canUpgrade && !isLocked && !levelTooLow && !isMaxRank);
			// A second marker for the same command and branch would make Add throw, which matches
			// the one rank-0 node per branch.
			if (this.ChangeData.ContainsKey(cIdx))
			{
				this.ChangeData[cIdx].Add(sIdx, changeMarker);
			}
			else
			{
				Dictionary<int, GameObject> changeMarkers = new Dictionary<int, GameObject>();
				changeMarkers.Add(sIdx, changeMarker);
				this.ChangeData.Add(cIdx, changeMarkers);
			}
		}
	}

	/// <summary>
	/// Stores obj at SkillLineDic[cIdx][sIdx][rank] with the same nested insert as SetSkillObjData,
	/// without any visibility or marker work; a repeated slot makes Add throw.
	/// </summary>
	private void SetSkillLineData(int cIdx, int sIdx, int rank, GameObject obj)
	{
		if (this.CtrlData.SkillLineDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.SkillLineDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.SkillLineDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
				rankObjects.Add(rank, obj);
				this.CtrlData.SkillLineDic[cIdx].Add(sIdx, rankObjects);
			}
		}
		else
		{
			Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
			Dictionary<int, Dictionary<int, GameObject>> branchObjects = new Dictionary<int, Dictionary<int, GameObject>>();
			rankObjects.Add(rank, obj);
			branchObjects.Add(sIdx, rankObjects);
			this.CtrlData.SkillLineDic.Add(cIdx, branchObjects);
		}
	}

	/// <summary>
	/// Takes the list reference from UnitData, so later changes to commandList are seen through
	/// SkillRankList.
	/// </summary>
	private void SetSkillRankList()
	{
		this.SkillRankList = this.CtrlData.UnitData.commandList;
	}

	/// <summary>
	/// Returns the level at which command commandIndex (0 to 6) first unlocks for the unit's
	/// rarity: the first pair of neighbouring rows where that command's flag goes from 0 to 1 gives
	/// the later row's lv. It returns -1 when there is no such pair or commandIndex is outside 0 to
	/// 6, and it relies on the order in which the dictionary yields its values.
	/// </summary>
	private int GetSkillUnlockLv(int commandIndex)
	{
		Dictionary<string, UnitUnlockDataModel> rarityUnlockData = CacheManager.UnitUnlockMasterData[this.CtrlData.UnitData.unitDM.rarity.ToString()];
		List<UnitUnlockDataModel> unlockRows = new List<UnitUnlockDataModel>(rarityUnlockData.Values);
		for (int i = 0; i < unlockRows.Count; i = i + 1)
		{
			// Once i reaches the last row there is no following row to compare, so the search ends
			// with -1.
			if (i + 1 >= unlockRows.Count)
			{
				return -1;
			}
			// Example: rows with lv 1 (command01 = 0) and lv 10 (command01 = 1) make commandIndex
			// 0 return 10.
			if (commandIndex == 0 && unlockRows[i].command01 == 0 && unlockRows[i + 1].command01 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 1 && unlockRows[i].command02 == 0 && unlockRows[i + 1].command02 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 2 && unlockRows[i].command03 == 0 && unlockRows[i + 1].command03 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 3 && unlockRows[i].command04 == 0 && unlockRows[i + 1].command04 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 4 && unlockRows[i].command05 == 0 && unlockRows[i + 1].command05 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 5 && unlockRows[i].command06 == 0 && unlockRows[i + 1].command06 == 1)
			{
				return unlockRows[i + 1].lv;
			}
			if (commandIndex == 6 && unlockRows[i].command07 == 0 && unlockRows[i + 1].command07 == 1)
			{
				return unlockRows[i + 1].lv;
			}
		}
		return -1;
	}

	/// <summary>
	/// Fills every slot registered by SetBoardInitData for each command and branch, first attack
	/// commands, then special attack commands. Slot 0 reuses the rank-0 node already in the board,
	/// and slots 1 to max-1 get a new line and icon instance chosen by the skill's current rank.
	/// Created icons go to BoardSkillObjDic and lines to BoardSkillLineDic under key slot+1, and
	/// the icon for the next rank is also recorded in UpGradeData.
	/// </summary>
	public void InitSkillUpGradeScreen()
	{
		// The enumerators are structs driven by hand with MoveNext and Current.
		Dictionary<int, Dictionary<int, Skill>>.Enumerator attackCommands = this.CtrlData.AttackCommandDic.GetEnumerator();
		
		{
			while (attackCommands.MoveNext())
			{
				KeyValuePair<int, Dictionary<int, Skill>> command = attackCommands.Current;
				Dictionary<int, Skill>.Enumerator attackBranches = command.Value.GetEnumerator();
				
				{
					while (attackBranches.MoveNext())
					{
						KeyValuePair<int, Skill> branch = attackBranches.Current;
						int skillRank = branch.Value.SkillRank;
						// The max rank is looked up by command index, so both branches of a
						// command share one max.
						int skillMaxRank = this.CtrlData.GetSkillMaxRank(command.Key);
						bool isLocked = skillRank <= 0;
						// needLevel stays 0 for unlocked skills; only a locked skill passes its
						// required level to SetDefaultIcon.
						int needLevel = 0;
						if (isLocked)
						{
							needLevel = this.CtrlData.GetNeedLevel(command.Key, skillRank);
						}
						// Unlike needLevel, this check is made whether or not the skill is locked.
						bool levelTooLow = this.CtrlData.GetNeedLevel(command.Key, skillRank) > this.CtrlData.UnitData.level;
						bool isMaxRank = skillMaxRank <= skillRank;
						// canUpgrade is false at max rank without asking isUpgradeEnable.
						bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[branch.Value.SkillID.ToString()].base_id, skillRank);
						// Slot i displays rank i+1, and the anchors only exist for slots 0 to 3,
						// so larger max ranks add no icons past slot 3.
						for (int i = 0; i < skillMaxRank; i = i + 1)
						{
							// True when no line anchor is registered for this command, branch and
							// slot.
							bool noLine = !this.CtrlData.SkillLineDic.ContainsKey(command.Key) || !this.CtrlData.SkillLineDic[command.Key].ContainsKey(branch.Key) || !this.CtrlData.SkillLineDic[command.Key][branch.Key].ContainsKey(i);
							// True when no icon anchor is registered for this command, branch and
							// slot.
							bool noIcon = !this.CtrlData.SkillObjDic.ContainsKey(command.Key) || !this.CtrlData.SkillObjDic[command.Key].ContainsKey(branch.Key) || !this.CtrlData.SkillObjDic[command.Key][branch.Key].ContainsKey(i);
							SkillIconController skillIconController = null;
							// Slot 0 uses the existing rank-0 line and icon nodes instead of new
							// instances.
							if (i == 0)
							{
								// A branch other than 0 without its own rank-0 line falls back to
								// the branch 0 line for the existence check.
								if (noLine && branch.Key != 0)
								{
									noLine = (!this.CtrlData.SkillLineDic.ContainsKey(command.Key) || !this.CtrlData.SkillLineDic[command.Key].ContainsKey(0) || !this.CtrlData.SkillLineDic[command.Key][0].ContainsKey(i));
								}
								if (!noLine)
								{
									// The rank-0 line is read from the branch 0 entry here; the
									// branch's own key only affects the existence check above.
									this.CtrlData.SkillLineDic[command.Key][0][i].GetComponent<SkillIconController>().SetDefaultLine(skillRank);
									this.CtrlData.SkillLineDic[command.Key][0][i].SetActive(true);
								}
								if (!noIcon)
								{
									skillIconController = this.CtrlData.SkillObjDic[command.Key][branch.Key][i].GetComponent<SkillIconController>();
									skillIconController.SetDefaultIcon(skillRank, needLevel);
								}
							}
							else
							{
								// Example: slot 2 displays rank 3.
								int commandIndexSkillRank = i + 1;
								if (!noLine)
								{
									Transform lineParent = this.CtrlData.SkillLineDic[command.Key][branch.Key][i].transform;
									// A new line instance is placed under the anchor and told
									// which rank releases it and the branch's current and max
									// rank.
									SkillIconController lineController = this.CtrlInstance.InstanceSkillLine(lineParent).GetComponent<SkillIconController>();
									lineController.LineReleaseRank = commandIndexSkillRank;
									lineController.SetAtkLine(skillRank, skillMaxRank, branch.Key);
									// Registered under the displayed rank, the same key
									// UpdateSkillBoard later looks up.
									this.AddLineDic(command.Key, branch.Key, commandIndexSkillRank, lineController.gameObject);
									// Only the branch currently selected in commandIndexList keeps
									// its anchors visible.
									if (branch.Key != this.CtrlData.UnitData.commandIndexList[command.Key])
									{
										this.CtrlData.SkillLineDic[command.Key][branch.Key][i].SetActive(false);
									}
									else
									{
										this.CtrlData.SkillLineDic[command.Key][branch.Key][i].SetActive(true);
									}
								}
								if (!noIcon)
								{
									Transform iconParent = this.CtrlData.SkillObjDic[command.Key][branch.Key][i].transform;
									// Each slot falls into one of three kinds. With rank 2 and max
									// 4: slot 1 (rank 2) is freed, slot 2 (rank 3) is the next
									// rank and gets the NOT_OPEN icon, and slot 3 (rank 4) gets
									// CANT_OPEN. A locked skill at rank 0 gets CANT_OPEN in every
									// slot from 1 up, since rank 1 is slot 0.
									if (commandIndexSkillRank == skillRank + 1 && skillMaxRank >= skillRank + 1)
									{
										// Slot 3 uses the LV4 variant; branches other than 0 use
										// the NEW_ variants throughout.
										if (i == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											// The first argument is true when the level suffices,
											// the second when isUpgradeEnable allows the upgrade.
											skillIconController.SetNotOpenIcon(!levelTooLow, canUpgrade);
											// Recorded as the branch's pending icon; at most one
											// slot per branch meets the next-rank test, so Add
											// does not see a repeated branch.
											if (this.UpGradeData.ContainsKey(command.Key))
											{
												this.UpGradeData[command.Key].Add(branch.Key, skillIconController);
											}
											else
											{
												Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
												branchIcons.Add(branch.Key, skillIconController);
												this.UpGradeData.Add(command.Key, branchIcons);
											}
										}
										else
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											skillIconController.SetNotOpenIcon(!levelTooLow, canUpgrade);
											if (this.UpGradeData.ContainsKey(command.Key))
											{
												this.UpGradeData[command.Key].Add(branch.Key, skillIconController);
											}
											else
											{
												Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
												branchIcons.Add(branch.Key, skillIconController);
												this.UpGradeData.Add(command.Key, branchIcons);
											}
										}
									}
									else if (commandIndexSkillRank <= skillRank)
									{
										if (i == 1)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV2).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (i == 2)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV3).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (i == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV4).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
									}
									else
									{
										skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_CANT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_CANT_OPEN).GetComponent<SkillIconController>();
										skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
									}
								}
							}

							// No icon is set when the slot has no anchor or the rank-0 node had
							// none, so nothing is registered for it.
							if (skillIconController == null)
							{
								continue;
							}
							// Icons of the branch not selected in commandIndexList start hidden;
							// UpdateChangeSkillBoard switches them later.
							if (branch.Key != this.CtrlData.UnitData.commandIndexList[command.Key])
							{
								skillIconController.gameObject.SetActive(false);
							}
							else
							{
								skillIconController.gameObject.SetActive(true);
							}
							// Each icon keeps its command, branch, current rank, max rank and
							// Skill so it can act on its own later.
							skillIconController.MaxRank = skillMaxRank;
							skillIconController.CommandIndex = command.Key;
							skillIconController.SkillIndex = branch.Key;
							skillIconController.CurrentRank = skillRank;
							skillIconController.CurrentSkill = branch.Value;
							// Key slot+1: the rank-0 node is stored under key 1, and slot i's
							// instance under key i+1.
							this.AddIconDic(command.Key, branch.Key, i + 1, skillIconController.gameObject);
						}
					}
				}
			}
		}
		// Same pass for special attack commands, with SetSpAtkLine, the SP_ prefab kinds, and a
		// fallback line branch that is actually used for slot 0.
		Dictionary<int, Dictionary<int, Skill>>.Enumerator spAttackCommands = this.CtrlData.SpAttackCommandDic.GetEnumerator();
		
		{
			while (spAttackCommands.MoveNext())
			{
				KeyValuePair<int, Dictionary<int, Skill>> command = spAttackCommands.Current;
				Dictionary<int, Skill>.Enumerator spAttackBranches = command.Value.GetEnumerator();
				
				{
					while (spAttackBranches.MoveNext())
					{
						KeyValuePair<int, Skill> branch = spAttackBranches.Current;
						int skillRank = branch.Value.SkillRank;
						int skillMaxRank = this.CtrlData.GetSkillMaxRank(command.Key);
						bool isLocked = skillRank <= 0;
						int needLevel = 0;
						if (isLocked)
						{
							needLevel = this.CtrlData.GetNeedLevel(command.Key, skillRank);
						}
						bool levelTooLow = this.CtrlData.GetNeedLevel(command.Key, skillRank) > this.CtrlData.UnitData.level;
						bool isMaxRank = skillMaxRank <= skillRank;
						bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[branch.Value.SkillID.ToString()].base_id, skillRank);
						for (int j = 0; j < skillMaxRank; j = j + 1)
						{
							bool noLine = !this.CtrlData.SkillLineDic.ContainsKey(command.Key) || !this.CtrlData.SkillLineDic[command.Key].ContainsKey(branch.Key) || !this.CtrlData.SkillLineDic[command.Key][branch.Key].ContainsKey(j);
							bool noIcon = !this.CtrlData.SkillObjDic.ContainsKey(command.Key) || !this.CtrlData.SkillObjDic[command.Key].ContainsKey(branch.Key) || !this.CtrlData.SkillObjDic[command.Key][branch.Key].ContainsKey(j);
							SkillIconController skillIconController = null;
							if (j == 0)
							{
								// lineSIdx keeps the branch's own rank-0 line when it exists, such
								// as SkillLine27 for command 3 branch 1, and otherwise switches to
								// branch 0's line.
								int lineSIdx = branch.Key;
								if (noLine && branch.Key != 0)
								{
									lineSIdx = 0;
									noLine = (!this.CtrlData.SkillLineDic.ContainsKey(command.Key) || !this.CtrlData.SkillLineDic[command.Key].ContainsKey(0) || !this.CtrlData.SkillLineDic[command.Key][0].ContainsKey(j));
								}
								if (!noLine)
								{
									this.CtrlData.SkillLineDic[command.Key][lineSIdx][j].GetComponent<SkillIconController>().SetDefaultLine(skillRank);
									this.CtrlData.SkillLineDic[command.Key][lineSIdx][j].SetActive(true);
								}
								if (!noIcon)
								{
									skillIconController = this.CtrlData.SkillObjDic[command.Key][branch.Key][j].GetComponent<SkillIconController>();
									skillIconController.SetDefaultIcon(skillRank, needLevel);
								}
							}
							else
							{
								int commandIndexSkillRank = j + 1;
								if (!noLine)
								{
									Transform lineParent = this.CtrlData.SkillLineDic[command.Key][branch.Key][j].transform;
									SkillIconController lineController = this.CtrlInstance.InstanceSkillLine(lineParent).GetComponent<SkillIconController>();
									lineController.LineReleaseRank = commandIndexSkillRank;
									lineController.SetSpAtkLine(skillRank, skillMaxRank, branch.Key);
									this.AddLineDic(command.Key, branch.Key, commandIndexSkillRank, lineController.gameObject);
									if (branch.Key != this.CtrlData.UnitData.commandIndexList[command.Key])
									{
										this.CtrlData.SkillLineDic[command.Key][branch.Key][j].SetActive(false);
									}
									else
									{
										this.CtrlData.SkillLineDic[command.Key][branch.Key][j].SetActive(true);
									}
								}
								if (!noIcon)
								{
									Transform iconParent = this.CtrlData.SkillObjDic[command.Key][branch.Key][j].transform;
									if (commandIndexSkillRank == skillRank + 1 && skillMaxRank >= skillRank + 1)
									{
										if (j == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											skillIconController.SetNotOpenIcon(!levelTooLow, canUpgrade);
											if (this.UpGradeData.ContainsKey(command.Key))
											{
												this.UpGradeData[command.Key].Add(branch.Key, skillIconController);
											}
											else
											{
												Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
												branchIcons.Add(branch.Key, skillIconController);
												this.UpGradeData.Add(command.Key, branchIcons);
											}
										}
										else
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											skillIconController.SetNotOpenIcon(!levelTooLow, canUpgrade);
											if (this.UpGradeData.ContainsKey(command.Key))
											{
												this.UpGradeData[command.Key].Add(branch.Key, skillIconController);
											}
											else
											{
												Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
												branchIcons.Add(branch.Key, skillIconController);
												this.UpGradeData.Add(command.Key, branchIcons);
											}
										}
									}
									else if (commandIndexSkillRank <= skillRank)
									{
										if (j == 1)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV2).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (j == 2)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV3).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (j == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV4).GetComponent<SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
									}
									else
									{
										skillIconController = this.CtrlInstance.InstanceSkillIcon(iconParent, (branch.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_CANT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_CANT_OPEN).GetComponent<SkillIconController>();
										skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
									}
								}
							}

							if (skillIconController == null)
							{
								continue;
							}
							if (branch.Key != this.CtrlData.UnitData.commandIndexList[command.Key])
							{
								skillIconController.gameObject.SetActive(false);
							}
							else
							{
								skillIconController.gameObject.SetActive(true);
							}
							skillIconController.MaxRank = skillMaxRank;
							skillIconController.CommandIndex = command.Key;
							skillIconController.SkillIndex = branch.Key;
							skillIconController.CurrentRank = skillRank;
							skillIconController.CurrentSkill = branch.Value;
							this.AddIconDic(command.Key, branch.Key, j + 1, skillIconController.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores a created line instance at BoardSkillLineDic[cIdx][sIdx][rank], creating inner
	/// dictionaries on first use; a repeated key makes Add throw, and this dictionary is never
	/// cleared in this class.
	/// </summary>
	public void AddLineDic(int cIdx, int sIdx, int rank, GameObject obj)
	{
		if (this.CtrlData.BoardSkillLineDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.BoardSkillLineDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.BoardSkillLineDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
				rankObjects.Add(rank, obj);
				this.CtrlData.BoardSkillLineDic[cIdx].Add(sIdx, rankObjects);
			}
		}
		else
		{
			Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
			Dictionary<int, Dictionary<int, GameObject>> branchObjects = new Dictionary<int, Dictionary<int, GameObject>>();
			rankObjects.Add(rank, obj);
			branchObjects.Add(sIdx, rankObjects);
			this.CtrlData.BoardSkillLineDic.Add(cIdx, branchObjects);
		}
	}

	/// <summary>
	/// Stores a board icon at BoardSkillObjDic[cIdx][sIdx][rank] in the same way; UpdateSkillBoard
	/// and UpdateChangeSkillBoard look icons up by these keys.
	/// </summary>
	public void AddIconDic(int cIdx, int sIdx, int rank, GameObject obj)
	{
		if (this.CtrlData.BoardSkillObjDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.BoardSkillObjDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.BoardSkillObjDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
				rankObjects.Add(rank, obj);
				this.CtrlData.BoardSkillObjDic[cIdx].Add(sIdx, rankObjects);
			}
		}
		else
		{
			Dictionary<int, GameObject> rankObjects = new Dictionary<int, GameObject>();
			Dictionary<int, Dictionary<int, GameObject>> branchObjects = new Dictionary<int, Dictionary<int, GameObject>>();
			rankObjects.Add(rank, obj);
			branchObjects.Add(sIdx, rankObjects);
			this.CtrlData.BoardSkillObjDic.Add(cIdx, branchObjects);
		}
	}

	/// <summary>
	/// Refreshes one branch after an upgrade. CtrlData's CurrentCommandId, CurrentSkillIndex,
	/// CurrentSkillRank (the new rank), CurrentSkillMaxRank and CurrentSkill must be set first, and
	/// the command and branch must exist in BoardSkillObjDic or the lookup throws. The icon of the
	/// new rank becomes a freed icon, the icon of the rank after it becomes the new pending icon,
	/// and the rest get the new rank; afterwards pending icons and change markers are rechecked.
	/// </summary>
	public void UpdateSkillBoard()
	{
		// The whole command entry is dropped, so at most the branch handled below is registered
		// for this command again.
		if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
		{
			this.UpGradeData[this.CtrlData.CurrentCommandId] = null;
			this.UpGradeData.Remove(this.CtrlData.CurrentCommandId);
		}
		// The keys are copied first so the loop can replace entries of the dictionary it is
		// working through.
		List<int> iconKeys = new List<int>(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].Keys);
		foreach (int iconKey in iconKeys)
		{
			SkillIconController boardIcon = this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey].GetComponent<SkillIconController>();
			if (boardIcon == null)
			{
				continue;
			}
			// The parent is kept because the icon is destroyed and its replacement is placed under
			// the same anchor.
			Transform parent = this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey].transform.parent;
			// Example: rank 2 to 3 with max 4 turns the icon with CommandIndexSkillRank 3 into a
			// freed LV3 icon and the one with 4 into a NOT_OPEN_LV4 icon.
			if (boardIcon.CommandIndexSkillRank == this.CtrlData.CurrentSkillRank)
			{
				// The old icon is destroyed and its entry cleared before a replacement is known;
				// if no prefab matches, the entry stays null.
				MonoBehaviourCustom.Destroy(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey]);
				this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey] = null;
				SkillIconController skillIconController = null;
				// Only ranks 2, 3 and 4 have freed prefabs; any other rank leaves
				// skillIconController null and no icon is made.
				if (this.CtrlData.CurrentCommandId >= 3)
				{
					if (this.CtrlData.CurrentSkillRank == 2)
					{
						skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV2).GetComponent<SkillIconController>();
					}
					else if (this.CtrlData.CurrentSkillRank == 3)
					{
						skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV3).GetComponent<SkillIconController>();
					}
					else if (this.CtrlData.CurrentSkillRank == 4)
					{
						skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV4).GetComponent<SkillIconController>();
					}
				}
				else if (this.CtrlData.CurrentSkillRank == 2)
				{
					skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV2).GetComponent<SkillIconController>();
				}
				else if (this.CtrlData.CurrentSkillRank == 3)
				{
					skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV3).GetComponent<SkillIconController>();
				}
				else if (this.CtrlData.CurrentSkillRank == 4)
				{
					skillIconController = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV4).GetComponent<SkillIconController>();
				}
				if (skillIconController != null)
				{
					if (this.CtrlData.CurrentSkillIndex != this.CtrlData.UnitData.commandIndexList[this.CtrlData.CurrentCommandId])
					{
						skillIconController.gameObject.SetActive(false);
					}
					else
					{
						skillIconController.gameObject.SetActive(true);
					}
					skillIconController.MaxRank = this.CtrlData.CurrentSkillMaxRank;
					skillIconController.CommandIndex = this.CtrlData.CurrentCommandId;
					skillIconController.CurrentRank = this.CtrlData.CurrentSkillRank;
					skillIconController.CurrentSkill = this.CtrlData.CurrentSkill;
					skillIconController.CommandIndexSkillRank = this.CtrlData.CurrentSkillRank;
					skillIconController.SkillIndex = this.CtrlData.CurrentSkillIndex;
					// The new icon's focus frame becomes the current focus and is shown.
					if (skillIconController.Focus != null)
					{
						this.CtrlObj.CurrentFocus = skillIconController.Focus;
						this.CtrlObj.CurrentFocus.SetActive(true);
					}
					// The second argument is true for attack commands and false for special attack
					// commands.
					this.CtrlInstance.InstanceIconOpenEff(skillIconController.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					// The replacement takes the old icon's key, so later lookups find the new
					// instance.
					this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey] = skillIconController.gameObject;
				}
				// The line with the same key is redrawn for the new rank and plays the open
				// effect.
				if (this.CtrlData.BoardSkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(this.CtrlData.CurrentSkillIndex) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].ContainsKey(iconKey))
				{
					SkillIconController lineController = this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey].GetComponent<SkillIconController>();
					if (lineController != null)
					{
						if (this.CtrlData.CurrentCommandId >= 3)
						{
							lineController.SetSpAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						else
						{
							lineController.SetAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						this.CtrlInstance.InstanceLineOpenEff(lineController.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					}
				}
			}
			else if (boardIcon.CommandIndexSkillRank == this.CtrlData.CurrentSkillRank + 1 && this.CtrlData.CurrentSkillRank < this.CtrlData.CurrentSkillMaxRank)
			{
				MonoBehaviourCustom.Destroy(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey]);
				this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey] = null;
				SkillIconController nextIcon = null;
				if (this.CtrlData.CurrentCommandId >= 3)
				{
					// The level check uses the new rank, and canUpgrade is false at max rank.
					bool levelTooLow = this.CtrlData.GetNeedLevel(this.CtrlData.CurrentCommandId, this.CtrlData.CurrentSkillRank) > this.CtrlData.UnitData.level;
					bool isMaxRank = this.CtrlData.CurrentSkillMaxRank <= this.CtrlData.CurrentSkillRank;
					bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[this.CtrlData.CurrentSkill.SkillID.ToString()].base_id, this.CtrlData.CurrentSkillRank);
					// The LV4 variant is used when the next rank is 4.
					if (this.CtrlData.CurrentSkillRank + 1 == 4)
					{
						nextIcon = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4).GetComponent<SkillIconController>();
						nextIcon.SetNotOpenIcon(!levelTooLow, canUpgrade);
						// Because the command entry was dropped at the start, the first branch
						// added here recreates it.
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, nextIcon);
						}
						else
						{
							Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
							branchIcons.Add(this.CtrlData.CurrentSkillIndex, nextIcon);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, branchIcons);
						}
					}
					else
					{
						nextIcon = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN).GetComponent<SkillIconController>();
						nextIcon.SetNotOpenIcon(!levelTooLow, canUpgrade);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, nextIcon);
						}
						else
						{
							Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
							branchIcons.Add(this.CtrlData.CurrentSkillIndex, nextIcon);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, branchIcons);
						}
					}
				}
				else
				{
					bool levelTooLow = this.CtrlData.GetNeedLevel(this.CtrlData.CurrentCommandId, this.CtrlData.CurrentSkillRank) > this.CtrlData.UnitData.level;
					bool isMaxRank = this.CtrlData.CurrentSkillMaxRank <= this.CtrlData.CurrentSkillRank;
					bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[this.CtrlData.CurrentSkill.SkillID.ToString()].base_id, this.CtrlData.CurrentSkillRank);
					if (this.CtrlData.CurrentSkillRank + 1 == 4)
					{
						nextIcon = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4).GetComponent<SkillIconController>();
						nextIcon.SetNotOpenIcon(!levelTooLow, canUpgrade);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, nextIcon);
						}
						else
						{
							Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
							branchIcons.Add(this.CtrlData.CurrentSkillIndex, nextIcon);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, branchIcons);
						}
					}
					else
					{
						nextIcon = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN).GetComponent<SkillIconController>();
						nextIcon.SetNotOpenIcon(!levelTooLow, canUpgrade);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, nextIcon);
						}
						else
						{
							Dictionary<int, SkillIconController> branchIcons = new Dictionary<int, SkillIconController>();
							branchIcons.Add(this.CtrlData.CurrentSkillIndex, nextIcon);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, branchIcons);
						}
					}
				}
				if (nextIcon != null)
				{
					if (this.CtrlData.CurrentSkillIndex != this.CtrlData.UnitData.commandIndexList[this.CtrlData.CurrentCommandId])
					{
						nextIcon.gameObject.SetActive(false);
					}
					else
					{
						nextIcon.gameObject.SetActive(true);
					}
					nextIcon.MaxRank = this.CtrlData.CurrentSkillMaxRank;
					nextIcon.CommandIndex = this.CtrlData.CurrentCommandId;
					nextIcon.CurrentRank = this.CtrlData.CurrentSkillRank;
					nextIcon.CurrentSkill = this.CtrlData.CurrentSkill;
					// The new pending icon is marked with the rank it will unlock, one above the
					// current rank.
					nextIcon.CommandIndexSkillRank = this.CtrlData.CurrentSkillRank + 1;
					nextIcon.SkillIndex = this.CtrlData.CurrentSkillIndex;
					// The pending icon plays the next-icon effect instead of the open effect.
					this.CtrlInstance.InstanceNextIconOpenEff(nextIcon.transform);
					this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey] = nextIcon.gameObject;
				}
				if (this.CtrlData.BoardSkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(this.CtrlData.CurrentSkillIndex) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].ContainsKey(iconKey))
				{
					SkillIconController lineController = this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][iconKey].GetComponent<SkillIconController>();
					if (lineController != null)
					{
						if (this.CtrlData.CurrentCommandId >= 3)
						{
							lineController.SetSpAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						else
						{
							lineController.SetAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						this.CtrlInstance.InstanceNextLineOpenEff(lineController.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					}
				}
			}
			else
			{
				boardIcon.CurrentRank = this.CtrlData.CurrentSkillRank;
				boardIcon.CurrentSkill = this.CtrlData.CurrentSkill;
			}
		}
		// Every pending icon except the one just created for the current branch rechecks itself,
		// since an upgrade can change what other branches may do.
		Dictionary<int, Dictionary<int, SkillIconController>>.Enumerator upgradeCommands = this.UpGradeData.GetEnumerator();
		
		{
			while (upgradeCommands.MoveNext())
			{
				KeyValuePair<int, Dictionary<int, SkillIconController>> command = upgradeCommands.Current;
				Dictionary<int, SkillIconController>.Enumerator upgradeBranches = command.Value.GetEnumerator();
				
				{
					while (upgradeBranches.MoveNext())
					{
						KeyValuePair<int, SkillIconController> branch = upgradeBranches.Current;
						if (command.Key == this.CtrlData.CurrentCommandId && branch.Key == this.CtrlData.CurrentSkillIndex)
						{
							continue;
						}
						branch.Value.CheckSkillUpdate();
					}
				}
			}
		}
		// Every change marker is shown or hidden from its opposite branch's state, with the same
		// rule SetSkillObjData used to create it.
		Dictionary<int, Dictionary<int, GameObject>>.Enumerator changeCommands = this.ChangeData.GetEnumerator();
		
		{
			while (changeCommands.MoveNext())
			{
				KeyValuePair<int, Dictionary<int, GameObject>> command = changeCommands.Current;
				Dictionary<int, GameObject>.Enumerator changeBranches = command.Value.GetEnumerator();
				
				{
					while (changeBranches.MoveNext())
					{
						KeyValuePair<int, GameObject> branch = changeBranches.Current;
						// Branch 0 markers read skill 1 and other markers read skill 0.
						int skillIndex = (branch.Key != 0) ? 0 : 1;
						Dictionary<int, Skill> commandSkills = (command.Key >= 3) ? this.CtrlData.SpAttackCommandDic[command.Key] : this.CtrlData.AttackCommandDic[command.Key];
						// Markers whose opposite skill is gone are left unchanged.
						if (!commandSkills.ContainsKey(skillIndex))
						{
							continue;
						}
						Skill skill = commandSkills[skillIndex];
						bool isLocked = skill.SkillRank <= 0;
						bool levelTooLow = this.CtrlData.GetNeedLevel(skill.Index, skill.SkillRank) > this.CtrlData.UnitData.level;
						bool isMaxRank = this.CtrlData.GetSkillMaxRank(skill.Index) <= skill.SkillRank;
						bool canUpgrade = !isMaxRank && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[skill.SkillID.ToString()].base_id, skill.SkillRank);
						if (canUpgrade && !isLocked && !levelTooLow && !isMaxRank)
						{
							// The marker's child at Root/Balloon is shown only when the opposite
							// branch is unlocked, at a sufficient level, below max rank and
							// allowed by isUpgradeEnable.
							this.ChangeData[command.Key][branch.Key].transform.FindChild("Root/Balloon").gameObject.SetActive(true);
						}
						else
						{
							this.ChangeData[command.Key][branch.Key].transform.FindChild("Root/Balloon").gameObject.SetActive(false);
						}
					}
				}
			}
		}
		// The release sound plays on every call, whatever happened above.
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillUpGradeRootRelease);
	}

	/// <summary>
	/// After the selected branch of CurrentCommandId changes to CurrentSkillIndex, shows that
	/// branch's icons and line anchors and hides those of the other branches of the same command.
	/// </summary>
	public void UpdateChangeSkillBoard()
	{
		Dictionary<int, Skill> commandSkills = (this.CtrlData.CurrentCommandId >= 3) ? this.CtrlData.SpAttackCommandDic[this.CtrlData.CurrentCommandId] : this.CtrlData.AttackCommandDic[this.CtrlData.CurrentCommandId];
		Dictionary<int, Skill>.Enumerator branches = commandSkills.GetEnumerator();
		
		{
			while (branches.MoveNext())
			{
				KeyValuePair<int, Skill> branch = branches.Current;
				// This key list is read before the checks below, so each branch of the command
				// must already have an entry in BoardSkillObjDic.
				List<int> iconKeys = new List<int>(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][branch.Key].Keys);
				foreach (int key in iconKeys)
				{
					if (!this.CtrlData.BoardSkillObjDic.ContainsKey(this.CtrlData.CurrentCommandId) || !this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId].ContainsKey(branch.Key) || !this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][branch.Key].ContainsKey(key))
					{
						continue;
					}
					if (branch.Key == this.CtrlData.CurrentSkillIndex)
					{
						this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][branch.Key][key].SetActive(true);
					}
					else
					{
						this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][branch.Key][key].SetActive(false);
					}
					// Board keys run from 1 to max rank while line anchors use ranks 0 to 3, so
					// key k toggles the anchor at rank k, keys above 3 find nothing, and the
					// rank-0 line is left as it is.
					if (!this.CtrlData.SkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) || !this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(branch.Key) || !this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][branch.Key].ContainsKey(key))
					{
						continue;
					}
					if (branch.Key == this.CtrlData.CurrentSkillIndex)
					{
						this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][branch.Key][key].SetActive(true);
					}
					else
					{
						this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][branch.Key][key].SetActive(false);
					}
				}
			}
		}
	}

	public void SetSkillRank(int currentRank, int maxRank)
	{
	}

	/// <summary>
	/// Instantiates the upgrade UI and binds its named children: the skill list button, the name
	/// and level texts, the total power text and the added power text.
	/// </summary>
	private void SetSkillUIContent()
	{
		Transform[] uiTransforms = this.CtrlInstance.InstanceSkillUpgradeUI().GetComponentsInChildren<Transform>(true);
		for (int k = 0; k < uiTransforms.Length; k = k + 1)
		{
			Transform transform = uiTransforms[k];
			if (transform.name == "SkillListBtn")
			{
				this.CtrlObj.SkillListButton = transform.GetComponent<Button>();
				// A click counts only with fewer than two touches and Escape not held. First ends
				// the sequence after one accepted click and Repeat subscribes again, so the
				// handler keeps running for later clicks.
				this.CtrlObj.SkillListButton.OnClickAsObservable().Where(delegate (Unit _)
				{
					if (Input.touchCount < 2)
					{
						return !Input.GetKey(KeyCode.Escape);
					}
					return false;
				}).First<Unit>().Repeat<Unit>().Subscribe(delegate
				{
					SkillListControllerV2 skillList = this.CtrlInstance.InstanceSkillList().GetComponent<SkillListControllerV2>();
					Dictionary<int, Dictionary<int, Skill>>.Enumerator commands = this.CtrlData.AttackCommandDic.GetEnumerator();
					
					{
						while (commands.MoveNext())
						{
							KeyValuePair<int, Dictionary<int, Skill>> command = commands.Current;
							// Each command adds the Skill of its selected branch from
							// commandIndexList; a missing branch key throws.
							skillList.AttackCommand.Add(command.Value[this.CtrlData.UnitData.commandIndexList[command.Key]]);
						}
					}
					commands = this.CtrlData.SpAttackCommandDic.GetEnumerator();
					
					{
						while (commands.MoveNext())
						{
							KeyValuePair<int, Dictionary<int, Skill>> command = commands.Current;
							skillList.SpAttackCommand.Add(command.Value[this.CtrlData.UnitData.commandIndexList[command.Key]]);
						}
					}
					// Both lists are sorted by ascending Index, e.g. indexes 2, 0, 1 become 0, 1,
					// 2.
					skillList.AttackCommand.Sort(delegate (Skill s1, Skill s2)
					{
						return s1.Index - s2.Index;
					});
					skillList.SpAttackCommand.Sort(delegate (Skill s1, Skill s2)
					{
						return s1.Index - s2.Index;
					});
					skillList.Data = this.CtrlData.UnitData;
					skillList.InstanceSkillList();
					// Swiping stays off while the skill list is open; Init turned it on.
					Singleton<GameUIManager>.Instance.isCanSwipe = false;
				});
			}
			else if (transform.name == "NameText")
			{
				transform.GetComponent<Text>().text = this.CtrlData.UnitData.unitDM.name;
			}
			else if (transform.name == "LevelText")
			{
				transform.GetComponent<Text>().text = this.CtrlData.UnitData.level.ToString();
			}
			else if (transform.name == "MaxLevelText")
			{
				transform.GetComponent<Text>().text = this.CtrlData.UnitData.max_lv.ToString();
			}
			else if (transform.name == "TotalValueText")
			{
				this.CtrlObj.TotalValueText = transform.GetComponent<Text>();
				// The total power for all options is cached in AllSynthesisSkillPower and shown as
				// text.
				this.CtrlData.AllSynthesisSkillPower = this.CtrlData.UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL);
				this.CtrlObj.TotalValueText.text = this.CtrlData.AllSynthesisSkillPower.ToString();
			}
			else if (transform.name == "AddValueText")
			{
				this.CtrlObj.AddValueText = transform.GetComponent<Text>();
				// The added power starts at "0".
				this.CtrlObj.AddValueText.text = "0";
			}
		}
	}

	/// <summary>
	/// Shows a small loading placeholder under the unit model node, loads the unit with its skin,
	/// one emotion and its main weapon, then attaches it to that node, places, rotates and scales
	/// it, and removes the placeholder.
	/// </summary>
	private IEnumerator SetUnitModel(){ UIAssetLoadController load = this.CtrlUI.UnitModel.AddComponent<UIAssetLoadController>();
		load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		GameObject placeholder = load.MakeAssetLoadingObj(load.LoadUIsize, this.CtrlUI.UnitModel.transform, null);
		// The placeholder moves 1 up and 10 toward the camera from where MakeAssetLoadingObj put
		// it.
		placeholder.transform.localPosition += new Vector3(0f, 1f, -10f);
		placeholder.transform.localScale = Vector3.one;
		Transform[] placeholderChildren = placeholder.GetComponentsInChildren<Transform>(true);
		for (int n = 0; n < placeholderChildren.Length; n++)
		{
			Transform child = placeholderChildren[n];
			// The placeholder is put on layer 27, the same layer the model gets below.
			child.gameObject.layer = 27;
		}
		List<int> emotionIds = new List<int>()
		{
			1001
		};
		UnitAssetPath unitAsset = new UnitAssetPath(this.CtrlData.UnitData.unitDM.id, this.CtrlData.UnitData.skin_id);
		// When main_weapon_ids[0] is 0 the weapon id passed is 0; otherwise it is looked up in the
		// user's weapon data, which throws if that id is missing.
		UnitAndWeapon unitBundle = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotionAndWeapon(unitAsset, (this.CtrlData.UnitData.main_weapon_ids[0] != 0L) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[this.CtrlData.UnitData.main_weapon_ids[0]].weapon_id : 0, null, emotionIds, true, true, base.gameObject);
		while (!unitBundle.IsDone)
		{
			yield return 0;
		}
		// On timeout the coroutine ends and the loading placeholder stays.
		if (unitBundle.IsTimeout)
		{
			yield break;
		}
		GameObject unitModel = unitBundle.UnitObj;
		// The uniform scale comes from the unit master's size field read as a float; z keeps scale
		// 1.
		float size = ((JsonData)CacheManager.UnitMasterData[this.CtrlData.UnitData.unitDM.id.ToString()].size).ToSingle();
		unitModel.transform.SetParent(this.CtrlUI.UnitModel.transform);
		// The model starts at (1000, 1000, 5) for one frame and then moves to (0, 0, -5).
		unitModel.transform.localPosition = new Vector3(1000f, 1000f, 5f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		unitModel.transform.localScale = new Vector3(size, size, 1f);
		this.CtrlData.UnitAnim = unitModel.GetComponent<Animation>();
		Animator anim = unitModel.GetComponent<Animator>();
		// Units with an Animator get two bool parameters set; units without one skip this.
		if (anim != null)
		{
			anim.SetBool("WorldSpaceEffect", false);
			anim.SetBool("UniqueEff_off", true);
		}
		Transform[] modelChildren = unitModel.GetComponentsInChildren<Transform>(true);
		for (int n = 0; n < modelChildren.Length; n++)
		{
			Transform child = modelChildren[n];
			child.gameObject.layer = 27;
		}
		yield return 0;
		unitModel.transform.localPosition = new Vector3(0f, 0f, -5f);
		load.DestroyAssetLoadParentObj();
		yield break; 
	}

	/// <summary>
	/// Loads the job skill icon whose path embeds job_id formatted by Complete(4).
	/// </summary>
	private void SetJobIcon()
	{
		this.CtrlUI.JobIcon.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		this.CtrlUI.JobIcon.Load("/Image/icon/job_skill/jo" + this.CtrlData.UnitData.unitDM.job_id.Complete(4) + "_skill_tex", false, true);
	}

	/// <summary>
	/// Stopping by name first means only one pan runs at a time.
	/// </summary>
	public void MoveBoard()
	{
		base.StopCoroutine("MoveBoardCoroutine");
		base.StartCoroutine("MoveBoardCoroutine");
	}

	/// <summary>
	/// Pans the board over 0.4 s so that PointPosition ends under FocusPosition, clamped to the map
	/// limits. The target is found by moving the board there, reading its local position and moving
	/// it back. Any zoom, drag or slip that sets CtrlData's flags stops the pan where it is.
	/// </summary>
	private IEnumerator MoveBoardCoroutine(){ float cameraOrthographicSize = this.CtrlData.BoardCamera.orthographicSize;
		// The size used for the limits is kept within MaxCameraInSize to MaxCameraOutSize; the
		// camera itself is not changed.
		if ((double)cameraOrthographicSize > (double)this.CtrlData.MaxCameraOutSize)
		{
			cameraOrthographicSize = this.CtrlData.MaxCameraOutSize;
		}
		else if ((double)cameraOrthographicSize < (double)this.CtrlData.MaxCameraInSize)
		{
			cameraOrthographicSize = this.CtrlData.MaxCameraInSize;
		}
		// Example: with MapWidth 2456, MapHeight 1300, DispWidth 1136 and size 5, max_width = 1228
		// - 568 = 660 and max_height = 650 - 320 = 330.
		float max_width = this.CtrlData.MapWidth / 2f - this.CtrlData.DispWidth * cameraOrthographicSize / 5f / 2f;
		float max_height = this.CtrlData.MapHeight / 2f - 640f * cameraOrthographicSize / 5f / 2f;
		Vector3 prev_pos = this.CtrlObj.SkillUpGradeBoard.transform.position;
		Vector3 curr_pos = this.CtrlObj.SkillUpGradeBoard.transform.localPosition;
		// Moving the board by the world offset from PointPosition to FocusPosition puts that point
		// under the focus; the local position this gives is the target.
		this.CtrlObj.SkillUpGradeBoard.transform.position = this.CtrlObj.SkillUpGradeBoard.transform.position + this.CtrlUI.FocusPosition.transform.position - this.CtrlData.PointPosition;
		// The x target is shifted by (orthographicSize - 5) * 60 using the unclamped camera size:
		// at 6 it moves 60 left, at 5 it does not move.
		Vector3 next_pos = new Vector3(this.CtrlObj.SkillUpGradeBoard.transform.localPosition.x - (this.CtrlData.BoardCamera.orthographicSize - 5f) * 60f, this.CtrlObj.SkillUpGradeBoard.transform.localPosition.y, this.CtrlObj.SkillUpGradeBoard.transform.localPosition.z);
		if (next_pos.x > max_width)
		{
			next_pos = new Vector3(max_width, next_pos.y, next_pos.z);
		}
		else if (next_pos.x < -max_width)
		{
			next_pos = new Vector3(-max_width, next_pos.y, next_pos.z);
		}
		if (next_pos.y > max_height)
		{
			next_pos = new Vector3(next_pos.x, max_height, next_pos.z);
		}
		else if (next_pos.y < -max_height)
		{
			next_pos = new Vector3(next_pos.x, -max_height, next_pos.z);
		}
		// The board goes back to where it was, so the pan starts from curr_pos.
		this.CtrlObj.SkillUpGradeBoard.transform.position = prev_pos;
		// The flags are cleared here so that only input after this point stops the pan.
		this.CtrlData.isZoom = false;
		this.CtrlData.isDrag = false;
		this.CtrlData.isSlip = false;
		bool move_end = false;
		float time = 0f;
		float moveTime = 0.4f;
		for (;;)
		{
			time += Time.deltaTime;
			if (time >= moveTime)
			{
				move_end = true;
				break;
			}
			if (this.CtrlData.isZoom || this.CtrlData.isDrag || this.CtrlData.isSlip)
			{
				break;
			}
			// easeType 3 is smoothstep; z is forced to 0 during the pan, while the final snap
			// keeps next_pos.z.
			this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(this.GetFloatInterpolation(time, moveTime, curr_pos.x, next_pos.x, 3), this.GetFloatInterpolation(time, moveTime, curr_pos.y, next_pos.y, 3), 0f);
			// While moving toward a target on one side, the board is held within that side's
			// limit.
			if (this.CtrlObj.SkillUpGradeBoard.transform.localPosition.x > max_width && next_pos.x > 0f)
			{
				this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(max_width, this.CtrlObj.SkillUpGradeBoard.transform.localPosition.y, 0f);
			}
			else if (this.CtrlObj.SkillUpGradeBoard.transform.localPosition.x < -max_width && next_pos.x < 0f)
			{
				this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(-max_width, this.CtrlObj.SkillUpGradeBoard.transform.localPosition.y, 0f);
			}
			if (this.CtrlObj.SkillUpGradeBoard.transform.localPosition.y > max_height && next_pos.y > 0f)
			{
				this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(this.CtrlObj.SkillUpGradeBoard.transform.localPosition.x, max_height, 0f);
			}
			else if (this.CtrlObj.SkillUpGradeBoard.transform.localPosition.y < -max_height && next_pos.y < 0f)
			{
				this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(this.CtrlObj.SkillUpGradeBoard.transform.localPosition.x, -max_height, 0f);
			}
			// One step per fixed update, until 0.4 s have added up.
			yield return new WaitForFixedUpdate();
		}
		// The board snaps to the target only when time ran out; an interrupted pan leaves it where
		// it stopped.
		if (move_end)
		{
			this.CtrlObj.SkillUpGradeBoard.transform.localPosition = next_pos;
		}
		yield break; 
	}

	/// <summary>
	/// Blends from A to B by elapsedTime / endTime, clamped to 0..1 and shaped by easeType: 0
	/// linear, 1 ease-out 2t - t², 2 ease-in t², anything else smoothstep t²(3 - 2t). At t = 0.5
	/// these give 0.5, 0.75, 0.25 and 0.5; smoothstep at t = 0.25 gives 0.15625.
	/// </summary>
	public float GetFloatInterpolation(float elapsedTime, float endTime, float A, float B, int easeType)
	{
		float t = elapsedTime / endTime;
		if (t > 1f)
		{
			t = 1f;
		}
		else if (t < 0f)
		{
			t = 0f;
		}
		float easedT;
		if (easeType == 0)
		{
			easedT = t;
		}
		else if (easeType == 1)
		{
			easedT = 2f * t - t * t;
		}
		else if (easeType == 2)
		{
			easedT = t * t;
		}
		else
		{
			easedT = t * t * (3f - 2f * t);
		}
		return A * (1f - easedT) + B * easedT;
	}

	/// <summary>
	/// Sets the skill list, help and close buttons together; SkillListButton is only bound after
	/// SetSkillUIContent has run.
	/// </summary>
	public void SetTutorialButton(bool isEnable)
	{
		this.CtrlObj.SkillListButton.interactable = isEnable;
		this.CtrlUI.SkillHelpButton.interactable = isEnable;
		this.CtrlUI.CloseButton.interactable = isEnable;
	}

	/// <summary>
	/// Recomputes the pan limits every frame from the current camera size, with the same formula
	/// MoveBoardCoroutine uses, and does nothing until Init has created BoardCamera.
	/// </summary>
	private void LateUpdate()
	{
		if (this.CtrlData.BoardCamera == null)
		{
			return;
		}
		this.CtrlData.WidthLimit = this.CtrlData.MapWidth / 2f - this.CtrlData.DispWidth * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.HeightLimit = this.CtrlData.MapHeight / 2f - 640f * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.WidthMaxLimit = this.CtrlData.MapOutWidth / 2f - this.CtrlData.DispWidth * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.HeightMaxLimit = this.CtrlData.MapOutHeight / 2f - 640f * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
	}

	/// <summary>
	/// Starts thirty download coroutines (board, line, twenty-four icons, four effects) and shows a
	/// small loading window until each has succeeded. Each loader raises loading_count before its
	/// first yield, so the counts cannot match early. A failed loader raises the title error popup
	/// and never raises loaded_count, so the wait below does not end for it.
	/// </summary>
	public IEnumerator AssetLoadAllPrefab(){ this.loading_count = 0;
		this.loaded_count = 0;
		base.StartCoroutine("AssetLoadBoard");
		base.StartCoroutine("AssetLoadLine");
		base.StartCoroutine("AssetLoadIcon01");
		base.StartCoroutine("AssetLoadIcon02");
		base.StartCoroutine("AssetLoadIcon03");
		base.StartCoroutine("AssetLoadIcon04");
		base.StartCoroutine("AssetLoadIcon05");
		base.StartCoroutine("AssetLoadIcon06");
		base.StartCoroutine("AssetLoadIcon07");
		base.StartCoroutine("AssetLoadIcon08");
		base.StartCoroutine("AssetLoadIcon09");
		base.StartCoroutine("AssetLoadIcon10");
		base.StartCoroutine("AssetLoadIcon11");
		base.StartCoroutine("AssetLoadIcon12");
		base.StartCoroutine("AssetLoadIcon13");
		base.StartCoroutine("AssetLoadIcon14");
		base.StartCoroutine("AssetLoadIcon15");
		base.StartCoroutine("AssetLoadIcon16");
		base.StartCoroutine("AssetLoadIcon17");
		base.StartCoroutine("AssetLoadIcon18");
		base.StartCoroutine("AssetLoadIcon19");
		base.StartCoroutine("AssetLoadIcon20");
		base.StartCoroutine("AssetLoadIcon21");
		base.StartCoroutine("AssetLoadIcon22");
		base.StartCoroutine("AssetLoadIcon23");
		base.StartCoroutine("AssetLoadIcon24");
		base.StartCoroutine("AssetLoadIconOpenEff");
		base.StartCoroutine("AssetLoadLineOpenEff");
		base.StartCoroutine("AssetLoadNextIconOpenEff");
		base.StartCoroutine("AssetLoadNextLineOpenEff");
		// isConnect stays true for the whole wait and is cleared after the loading window is
		// closed.
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// Checked once per frame.
		while (this.loaded_count != this.loading_count)
		{
			yield return 0;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		Singleton<GameDataManager>.Instance.isConnect = false;
		yield break; 
	}

	/// <summary>
	/// Downloads the board prefab into SkillUpGradeBoardPre.
	/// </summary>
	private IEnumerator AssetLoadBoard(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/su0001_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			// On a failed download the asset error popup (back to the title) is shown, and this returns
			// without touching loaded_count or the prefab field.
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			// The count is raised before the field is set, in the same frame, so both are in place
			// before AssetLoadAllPrefab sees the counts match.
			this.loaded_count++;
			this.CtrlObj.SkillUpGradeBoardPre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Downloads the line prefab into SkillLinePre; failure raises the title error popup like the
	/// other loaders.
	/// </summary>
	private IEnumerator AssetLoadLine(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Line/su0001_line_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillLinePre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// First of twenty-four icon prefab loaders; IconNN downloads the matching numbered bundle into
	/// SkillIconNNPre.
	/// </summary>
	private IEnumerator AssetLoadIcon01(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0001_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon01Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 02, stored in SkillIcon02Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon02(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0002_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon02Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 03, stored in SkillIcon03Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon03(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0003_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon03Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 04, stored in SkillIcon04Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon04(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0004_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon04Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 05, stored in SkillIcon05Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon05(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0005_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon05Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 06, stored in SkillIcon06Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon06(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0006_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon06Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 07, stored in SkillIcon07Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon07(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0007_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon07Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 08, stored in SkillIcon08Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon08(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0008_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon08Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 09, stored in SkillIcon09Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon09(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0009_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon09Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 10, stored in SkillIcon10Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon10(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0010_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon10Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 11, stored in SkillIcon11Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon11(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0011_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon11Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 12, stored in SkillIcon12Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon12(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0012_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon12Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 13, stored in SkillIcon13Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon13(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0013_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon13Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 14, stored in SkillIcon14Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon14(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0014_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon14Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 15, stored in SkillIcon15Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon15(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0015_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon15Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 16, stored in SkillIcon16Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon16(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0016_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon16Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 17, stored in SkillIcon17Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon17(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0017_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon17Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 18, stored in SkillIcon18Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon18(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0018_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon18Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 19, stored in SkillIcon19Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon19(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0019_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon19Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 20, stored in SkillIcon20Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon20(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0020_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon20Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 21, stored in SkillIcon21Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon21(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0021_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon21Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 22, stored in SkillIcon22Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon22(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0022_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon22Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Icon loader 23, stored in SkillIcon23Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon23(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0023_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon23Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Last icon loader, stored in SkillIcon24Pre.
	/// </summary>
	private IEnumerator AssetLoadIcon24(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0024_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon24Pre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Downloads the effect prefab kept in IconOpenEffPre, the prefab behind InstanceIconOpenEff,
	/// which UpdateSkillBoard calls for a newly freed icon.
	/// </summary>
	private IEnumerator AssetLoadIconOpenEff(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0001_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.IconOpenEffPre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Downloads the effect prefab kept in LineOpenEffPre, the prefab behind InstanceLineOpenEff,
	/// which UpdateSkillBoard calls on the line of a newly freed rank.
	/// </summary>
	private IEnumerator AssetLoadLineOpenEff(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0002_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.LineOpenEffPre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Downloads the effect prefab kept in NextIconOpenEffPre, the prefab behind
	/// InstanceNextIconOpenEff, which UpdateSkillBoard calls on the new pending icon.
	/// </summary>
	private IEnumerator AssetLoadNextIconOpenEff(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0003_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.NextIconOpenEffPre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}

	/// <summary>
	/// Downloads the effect prefab kept in NextLineOpenEffPre, the prefab behind
	/// InstanceNextLineOpenEff, which UpdateSkillBoard calls on the line of the next rank.
	/// </summary>
	private IEnumerator AssetLoadNextLineOpenEff(){ this.loading_count++;
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0004_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeForcedBackTitleErrorAsset();
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.NextLineOpenEffPre = (GameObject)nm.AssetBundle;
		}
		yield break; 
	}
}
