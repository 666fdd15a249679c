using Battle;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SkillUpGradeControllerV3 : Singleton<SkillUpGradeControllerV3>
{
	public SkillUpGradeDataV3 CtrlData;

	public SkillUpGradeObjectV3 CtrlObj;

	public SkillUpGradeInstance CtrlInstance;

	public SkillUpGradeUIController CtrlUI;

	public Action EndAction;

	private List<global::System.Int32> SkillRankList = new global::System.Collections.Generic.List<global::System.Int32>();

	private global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>> UpGradeData = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>>();

	private global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> ChangeData = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>();

	private string prevName;

	private int loading_count;

	private int loaded_count;

	/// <summary>
	/// Builds the whole screen. The prefabs must finish loading first, because every Instance* call
	/// below instantiates from them. The back button is disabled and a blocking collider is placed
	/// for the duration of the build. Both are lifted at the end, or only after the tutorial when
	/// one is running.
	/// </summary>
	public IEnumerator Init(){ yield return StartCoroutine("AssetLoadAllPrefab");
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		CtrlInstance.InstanceCollider();
		this.prevName = Singleton<GameSceneManager>.Instance.GetHeaderName();
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillUpGrade);
		// Other scene cameras are turned off while this screen is open. BackButtonCoroutine turns
		// them back on.
		for (int k = 0; k < this.CtrlObj.OtherCameraList.Count; k = k + 1)
		{
			this.CtrlObj.OtherCameraList[k].enabled = false;
		}
		// Map and outer map are both 2456 x 1300. These sizes feed the pan limits in LateUpdate
		// and MoveBoardCoroutine.
		this.CtrlData.MapWidth = 2456f;
		this.CtrlData.MapHeight = 1300f;
		this.CtrlData.MapOutHeight = 1300f;
		this.CtrlData.MapOutWidth = 2456f;
		global::UnityEngine.Canvas component = base.GetComponent<UnityEngine.Canvas>();
		UnityEngine.GameObject gameObject = this.CtrlInstance.InstanceSkillUpGradeBoard();
		UnityEngine.GameObject gameObject2 = this.CtrlInstance.InstanceSkillUpGradeBgCanvas();
		global::UnityEngine.Canvas component2 = gameObject2.GetComponent<UnityEngine.Canvas>();
		this.CtrlObj.BackGround = gameObject2.transform.FindChild("Root/BackGround").gameObject;
		UnityEngine.GameObject cam = this.CtrlInstance.InstanceSkillUpGradeCamera();
		this.CtrlData.BoardCamera = cam.GetComponent<UnityEngine.Camera>();
		// The board canvas renders through the board camera. The background and UI canvases each
		// get their own camera. The relative depths keep the background behind the board and the
		// board behind the UI.
		component.worldCamera = this.CtrlData.BoardCamera;
		UnityEngine.GameObject gameObject3 = this.CtrlInstance.InstanceSkillUpGradeBgCamera();
		global::UnityEngine.Camera component3 = gameObject3.GetComponent<UnityEngine.Camera>();
		component2.worldCamera = component3;
		component3.depth = 76f;
		global::UnityEngine.Canvas component5 = this.CtrlInstance.InstanceSkillUpGradeUICanvas().GetComponent<UnityEngine.Canvas>();
		UnityEngine.Camera component4 = this.CtrlInstance.InstanceSkillUpGradeUICamera().GetComponent<UnityEngine.Camera>();
		component5.worldCamera = component4;
		component4.depth = 78f;
		// Inside the Gacha and UnitV2 scenes the three cameras use the low depths 10/20/30.
		// Elsewhere they use 76/77/78. In both cases the order is background < board < UI.
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			component3.depth = 10f;
			this.CtrlData.BoardCamera.depth = 20f;
			component4.depth = 30f;
		}
		else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
		{
			component3.depth = 10f;
			this.CtrlData.BoardCamera.depth = 20f;
			component4.depth = 30f;
		}
		else
		{
			component3.depth = 76f;
			this.CtrlData.BoardCamera.depth = 77f;
			component4.depth = 78f;
		}
		// The UI content is instantiated before the frame yield below. The tutorial code later
		// reads SkillListButton, so it must already be assigned by then.
		this.SetSkillUIContent();
		// One frame passes before the board canvas switches to world space and before the board
		// nodes are scanned.
		yield return 0;
		component.renderMode = UnityEngine.RenderMode.WorldSpace;
		base.StartCoroutine("AssetLoadBg");
		// The back handler starts a coroutine, so the closing animation and waits run after the
		// handler returns.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			base.StartCoroutine("BackButtonCoroutine");
		}, null);
		// Order matters here. SetBoardInitData fills SkillObjDic and SkillLineDic, and
		// InitSkillUpGradeScreen reads both to build the icons. The collider is removed only after
		// the board is built.
		this.SetBoardInitData();
		this.SetSkillRankList();
		this.InitSkillUpGradeScreen();
		this.CtrlInstance.DestroyCollider();
		base.StartCoroutine("SetUnitModel");
		this.SetJobIcon();
		Singleton<GameUIManager>.Instance.isCanSwipe = true;
		// In the tutorial, the buttons stay non-interactive and the back button stays disabled.
		// The guide controller takes over from here.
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
	/// Closes the screen. It blocks input, restores the header and the other cameras, and writes
	/// the edited unit data back to whichever screen opened this one. It then lets the content
	/// animation and EndAction play before destroying everything.
	/// </summary>
	private IEnumerator BackButtonCoroutine(){ Singleton<BackButtonManager>.Instance.SetEneble(false);
		this.CtrlInstance.InstanceCollider();
		Singleton<GameSceneManager>.Instance.SetHeaderName(this.prevName);
		for (int k = 0; k < this.CtrlObj.OtherCameraList.Count; k = k + 1)
		{
			this.CtrlObj.OtherCameraList[k].enabled = true;
		}
		// isUnitTop and isDetail select which caller receives the updated unit data and skill
		// dictionaries. When neither is set, nothing is written back.
		if (this.CtrlData.isUnitTop)
		{
			Singleton<UnitMainV2Data>.Instance.UnitData = this.CtrlData.UnitData;
		}
		else if (this.CtrlData.isDetail)
		{
			Singleton<UnitDetailDataV2>.Instance.Data = this.CtrlData.UnitData;
			Singleton<UnitDetailDataV2>.Instance.UnitData = this.CtrlData.UnitData.unitDM;
			Singleton<UnitDetailDataV2>.Instance.AttackCommand = this.CtrlData.AttackCommandDic;
			Singleton<UnitDetailDataV2>.Instance.SpAttackCommand = this.CtrlData.SpAttackCommandDic;
			Singleton<UnitDetailMainControllerV2>.Instance.SetComprehensivePower();
		}
		if (this.CtrlData.ContentAnim != null)
		{
			this.CtrlData.ContentAnim.SetBool("SkillUpgradFlag", false);
		}
		// 0.1665 s lets the content close animation start before EndAction runs. Another 0.1665 s
		// passes before the canvases are destroyed.
		yield return new WaitForSeconds(0.1665f);
		if (this.EndAction != null)
		{
			this.EndAction.Invoke();
		}
		yield return new WaitForSeconds(0.1665f);
		this.CtrlInstance.DestroySkillUpGradeUICanvas();
		this.CtrlInstance.DestroySkillUpgradeUI();
		this.CtrlInstance.DestroySkillUpGradeBgCanvas();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		// The back button is re-enabled before this object destroys itself, so the previous screen
		// gets input back.
		MonoBehaviourCustom.Destroy(base.gameObject);
		yield break; 
	}

	/// <summary>
	/// Loads the background texture into the RawImage under Root/BackGround. A loading placeholder
	/// is shown until the texture is assigned.
	/// </summary>
	private IEnumerator AssetLoadBg(){ global::UIAssetLoadController loader = this.CtrlObj.BackGround.GetComponent<global::UIAssetLoadController>();
		// A loader component is added only if the object does not already have one.
		if (loader == null)
		{
			loader = this.CtrlObj.BackGround.AddComponent<global::UIAssetLoadController>();
		}
		loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, this.CtrlObj.BackGround.transform, null);
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0011_tex", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			global::UnityEngine.Texture2D texture = (global::UnityEngine.Texture2D)(object)nm.AssetBundle;
			global::UnityEngine.UI.RawImage tex = this.CtrlObj.BackGround.GetComponent<global::UnityEngine.UI.RawImage>();
			tex.texture = texture;
			// The placeholder is removed only after a successful assignment.
			loader.DestroyAssetLoadParentObj();
		}
		yield break; 
	}

	/// <summary>
	/// Scans every transform under the board, including inactive ones, and registers each by its
	/// object name. Names of the form SkillLineNN are links and are keyed by (command, branch,
	/// rank) in SkillLineDic. Three-digit names are skill nodes and are keyed the same way in
	/// SkillObjDic. Commands run 0–6, and commands 3 and above are special attacks. Branch is 0 or
	/// 1. Rank 0 is the root node of a command/branch, and ranks 1–3 are the slots that later hold
	/// instantiated icons. Object names must be unique per key, because the Set*Data methods use
	/// Dictionary.Add, which throws on a duplicate key.
	/// </summary>
	private void SetBoardInitData()
	{
		UnityEngine.Transform[] componentsInChildren = this.CtrlObj.SkillUpGradeBoard.GetComponentsInChildren<UnityEngine.Transform>(true);
		// Both dictionaries are cleared so a rebuild does not collide with earlier keys.
		this.CtrlData.SkillLineDic.Clear();
		this.CtrlData.SkillObjDic.Clear();
		UnityEngine.Transform[] array = componentsInChildren;
		for (int k = 0; k < array.Length; k = k + 1)
		{
			UnityEngine.Transform transform = array[k];
			// Root links get their own SkillIconController with slots for their line segments.
			// Index 0 is Line01. For SkillLine01 and SkillLine02, index 1 holds the Disabled
			// child.
			if (transform.name == "SkillLine01")
			{
				global::SkillIconController skillIconController = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null
				};
				skillIconController.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform2 = componentsInChildren2[l];
					if (transform2.name == "Disabled")
					{
						skillIconController.DisableLine = transform.gameObject;
						skillIconController.SkillLineObjectList[1] = transform2.gameObject;
					}
					else if (transform2.name == "Line01")
					{
						skillIconController.SkillLineObjectList[0] = transform2.gameObject;
					}
				}
				this.SetSkillLineData(1, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine02")
			{
				global::SkillIconController skillIconController2 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController2.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null
				};
				skillIconController2.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform3 = componentsInChildren2[l];
					if (transform3.name == "Disabled")
					{
						skillIconController2.DisableLine = transform.gameObject;
						skillIconController2.SkillLineObjectList[1] = transform3.gameObject;
					}
					else if (transform3.name == "Line01")
					{
						skillIconController2.SkillLineObjectList[0] = transform3.gameObject;
					}
				}
				this.SetSkillLineData(2, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine03")
			{
				// Root links of commands 4–6 have four segments, Line01–Line04, stored at indices
				// 0–3. For these links, DisableLine is the Disabled child rather than the link
				// root.
				global::SkillIconController skillIconController3 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController3.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController3.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform4 = componentsInChildren2[l];
					if (transform4.name == "Disabled")
					{
						skillIconController3.DisableLine = transform4.gameObject;
					}
					else if (transform4.name == "Line01")
					{
						skillIconController3.SkillLineObjectList[0] = transform4.gameObject;
					}
					else if (transform4.name == "Line02")
					{
						skillIconController3.SkillLineObjectList[1] = transform4.gameObject;
					}
					else if (transform4.name == "Line03")
					{
						skillIconController3.SkillLineObjectList[2] = transform4.gameObject;
					}
					else if (transform4.name == "Line04")
					{
						skillIconController3.SkillLineObjectList[3] = transform4.gameObject;
					}
				}
				this.SetSkillLineData(4, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine04")
			{
				global::SkillIconController skillIconController4 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController4.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController4.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform5 = componentsInChildren2[l];
					if (transform5.name == "Disabled")
					{
						skillIconController4.DisableLine = transform5.gameObject;
					}
					else if (transform5.name == "Line01")
					{
						skillIconController4.SkillLineObjectList[0] = transform5.gameObject;
					}
					else if (transform5.name == "Line02")
					{
						skillIconController4.SkillLineObjectList[1] = transform5.gameObject;
					}
					else if (transform5.name == "Line03")
					{
						skillIconController4.SkillLineObjectList[2] = transform5.gameObject;
					}
					else if (transform5.name == "Line04")
					{
						skillIconController4.SkillLineObjectList[3] = transform5.gameObject;
					}
				}
				this.SetSkillLineData(5, 0, 0, transform.gameObject);
			}
			else if (transform.name == "SkillLine05")
			{
				global::SkillIconController skillIconController5 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController5.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null,
					null,
					null
				};
				skillIconController5.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform6 = componentsInChildren2[l];
					if (transform6.name == "Disabled")
					{
						skillIconController5.DisableLine = transform6.gameObject;
					}
					else if (transform6.name == "Line01")
					{
						skillIconController5.SkillLineObjectList[0] = transform6.gameObject;
					}
					else if (transform6.name == "Line02")
					{
						skillIconController5.SkillLineObjectList[1] = transform6.gameObject;
					}
					else if (transform6.name == "Line03")
					{
						skillIconController5.SkillLineObjectList[2] = transform6.gameObject;
					}
					else if (transform6.name == "Line04")
					{
						skillIconController5.SkillLineObjectList[3] = transform6.gameObject;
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
				global::SkillIconController skillIconController6 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController6.SkillLineObjectList = new global::System.Collections.Generic.List<UnityEngine.GameObject>
				{
					null,
					null
				};
				skillIconController6.isLine = true;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform7 = componentsInChildren2[l];
					if (transform7.name == "Disabled")
					{
						skillIconController6.DisableLine = transform7.gameObject;
					}
					else if (transform7.name == "Line01")
					{
						skillIconController6.SkillLineObjectList[0] = transform7.gameObject;
					}
					else if (transform7.name == "Line02")
					{
						skillIconController6.SkillLineObjectList[1] = transform7.gameObject;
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
				global::SkillIconController skillIconController7 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController7.SkillIconSpriteIndex = 9;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform8 = componentsInChildren2[l];
					if (transform8.name == "Focus")
					{
						skillIconController7.Focus = transform8.gameObject;
					}
					else if (transform8.name == "Disabled")
					{
						skillIconController7.DisableIcon = transform8.gameObject;
					}
					else if (transform8.name == "Text")
					{
						skillIconController7.LvText = transform8.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController7.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform8.name == "Icon")
					{
						skillIconController7.SkillIcon = transform8.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController7.LimitClick = transform8.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(0, 0, 0, transform.gameObject);
			}
			else if (transform.name == "002")
			{
				global::SkillIconController skillIconController8 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController8.SkillIconSpriteIndex = 10;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform9 = componentsInChildren2[l];
					if (transform9.name == "Focus")
					{
						skillIconController8.Focus = transform9.gameObject;
					}
					else if (transform9.name == "Disabled")
					{
						skillIconController8.DisableIcon = transform9.gameObject;
					}
					else if (transform9.name == "Text")
					{
						skillIconController8.LvText = transform9.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController8.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform9.name == "Icon")
					{
						skillIconController8.SkillIcon = transform9.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController8.LimitClick = transform9.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(1, 0, 0, transform.gameObject);
			}
			else if (transform.name == "003")
			{
				global::SkillIconController skillIconController9 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController9.SkillIconSpriteIndex = 11;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform10 = componentsInChildren2[l];
					if (transform10.name == "Focus")
					{
						skillIconController9.Focus = transform10.gameObject;
					}
					else if (transform10.name == "Disabled")
					{
						skillIconController9.DisableIcon = transform10.gameObject;
					}
					else if (transform10.name == "Text")
					{
						skillIconController9.LvText = transform10.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController9.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform10.name == "Icon")
					{
						skillIconController9.SkillIcon = transform10.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController9.LimitClick = transform10.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(2, 0, 0, transform.gameObject);
			}
			else if (transform.name == "004")
			{
				global::SkillIconController skillIconController10 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController10.SkillIconSpriteIndex = 12;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform11 = componentsInChildren2[l];
					if (transform11.name == "Focus")
					{
						skillIconController10.Focus = transform11.gameObject;
					}
					else if (transform11.name == "Disabled")
					{
						skillIconController10.DisableIcon = transform11.gameObject;
					}
					else if (transform11.name == "Text")
					{
						skillIconController10.LvText = transform11.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController10.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform11.name == "Icon")
					{
						skillIconController10.SkillIcon = transform11.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController10.LimitClick = transform11.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(3, 0, 0, transform.gameObject);
			}
			else if (transform.name == "005")
			{
				global::SkillIconController skillIconController11 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController11.SkillIconSpriteIndex = 13;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform12 = componentsInChildren2[l];
					if (transform12.name == "Focus")
					{
						skillIconController11.Focus = transform12.gameObject;
					}
					else if (transform12.name == "Disabled")
					{
						skillIconController11.DisableIcon = transform12.gameObject;
					}
					else if (transform12.name == "Text")
					{
						skillIconController11.LvText = transform12.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController11.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform12.name == "Icon")
					{
						skillIconController11.SkillIcon = transform12.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController11.LimitClick = transform12.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(4, 0, 0, transform.gameObject);
			}
			else if (transform.name == "006")
			{
				global::SkillIconController skillIconController12 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController12.SkillIconSpriteIndex = 14;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform13 = componentsInChildren2[l];
					if (transform13.name == "Focus")
					{
						skillIconController12.Focus = transform13.gameObject;
					}
					else if (transform13.name == "Disabled")
					{
						skillIconController12.DisableIcon = transform13.gameObject;
					}
					else if (transform13.name == "Text")
					{
						skillIconController12.LvText = transform13.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController12.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform13.name == "Icon")
					{
						skillIconController12.SkillIcon = transform13.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController12.LimitClick = transform13.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(5, 0, 0, transform.gameObject);
			}
			else if (transform.name == "007")
			{
				global::SkillIconController skillIconController13 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController13.SkillIconSpriteIndex = 15;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform14 = componentsInChildren2[l];
					if (transform14.name == "Focus")
					{
						skillIconController13.Focus = transform14.gameObject;
					}
					else if (transform14.name == "Disabled")
					{
						skillIconController13.DisableIcon = transform14.gameObject;
					}
					else if (transform14.name == "Text")
					{
						skillIconController13.LvText = transform14.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController13.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform14.name == "Icon")
					{
						skillIconController13.SkillIcon = transform14.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController13.LimitClick = transform14.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(6, 0, 0, transform.gameObject);
			}
			else if (transform.name == "008")
			{
				this.SetSkillObjData(0, 0, 1, transform.gameObject);
				// In the tutorial, a cursor is attached to node 008 (command 0, branch 0, rank 1)
				// at offset (-80, 70) and rotated 45°. The board is then panned so that node sits
				// at the focus position.
				if (this.CtrlData.isTutorial)
				{
					global::UnityEngine.RectTransform component = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(transform, 2).GetComponent<UnityEngine.RectTransform>();
					component.anchoredPosition = new UnityEngine.Vector3(-80f, 70f, 0f);
					component.localEulerAngles = new UnityEngine.Vector3(0f, 0f, 45f);
					component.localScale = UnityEngine.Vector3.one;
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
				global::SkillIconController skillIconController14 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController14.SkillIconSpriteIndex = 12;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform15 = componentsInChildren2[l];
					if (transform15.name == "Focus")
					{
						skillIconController14.Focus = transform15.gameObject;
					}
					else if (transform15.name == "Disabled")
					{
						skillIconController14.DisableIcon = transform15.gameObject;
					}
					else if (transform15.name == "Text")
					{
						skillIconController14.LvText = transform15.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController14.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform15.name == "Icon")
					{
						skillIconController14.SkillIcon = transform15.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController14.LimitClick = transform15.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(3, 1, 0, transform.gameObject);
			}
			else if (transform.name == "030")
			{
				global::SkillIconController skillIconController15 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController15.SkillIconSpriteIndex = 13;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform16 = componentsInChildren2[l];
					if (transform16.name == "Focus")
					{
						skillIconController15.Focus = transform16.gameObject;
					}
					else if (transform16.name == "Disabled")
					{
						skillIconController15.DisableIcon = transform16.gameObject;
					}
					else if (transform16.name == "Text")
					{
						skillIconController15.LvText = transform16.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController15.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform16.name == "Icon")
					{
						skillIconController15.SkillIcon = transform16.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController15.LimitClick = transform16.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(4, 1, 0, transform.gameObject);
			}
			else if (transform.name == "031")
			{
				global::SkillIconController skillIconController16 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController16.SkillIconSpriteIndex = 14;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform17 = componentsInChildren2[l];
					if (transform17.name == "Focus")
					{
						skillIconController16.Focus = transform17.gameObject;
					}
					else if (transform17.name == "Disabled")
					{
						skillIconController16.DisableIcon = transform17.gameObject;
					}
					else if (transform17.name == "Text")
					{
						skillIconController16.LvText = transform17.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController16.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform17.name == "Icon")
					{
						skillIconController16.SkillIcon = transform17.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController16.LimitClick = transform17.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(5, 1, 0, transform.gameObject);
			}
			else if (transform.name == "032")
			{
				global::SkillIconController skillIconController17 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController17.SkillIconSpriteIndex = 15;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform18 = componentsInChildren2[l];
					if (transform18.name == "Focus")
					{
						skillIconController17.Focus = transform18.gameObject;
					}
					else if (transform18.name == "Disabled")
					{
						skillIconController17.DisableIcon = transform18.gameObject;
					}
					else if (transform18.name == "Text")
					{
						skillIconController17.LvText = transform18.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController17.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform18.name == "Icon")
					{
						skillIconController17.SkillIcon = transform18.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController17.LimitClick = transform18.gameObject.AddComponent<global::LimitingDistanceClick>();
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
				global::SkillIconController skillIconController18 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController18.SkillIconSpriteIndex = 12;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform19 = componentsInChildren2[l];
					if (transform19.name == "Focus")
					{
						skillIconController18.Focus = transform19.gameObject;
					}
					else if (transform19.name == "Disabled")
					{
						skillIconController18.DisableIcon = transform19.gameObject;
					}
					else if (transform19.name == "Text")
					{
						skillIconController18.LvText = transform19.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController18.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform19.name == "Icon")
					{
						skillIconController18.SkillIcon = transform19.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController18.LimitClick = transform19.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(0, 1, 0, transform.gameObject);
			}
			else if (transform.name == "046")
			{
				global::SkillIconController skillIconController19 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController19.SkillIconSpriteIndex = 13;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform20 = componentsInChildren2[l];
					if (transform20.name == "Focus")
					{
						skillIconController19.Focus = transform20.gameObject;
					}
					else if (transform20.name == "Disabled")
					{
						skillIconController19.DisableIcon = transform20.gameObject;
					}
					else if (transform20.name == "Text")
					{
						skillIconController19.LvText = transform20.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController19.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform20.name == "Icon")
					{
						skillIconController19.SkillIcon = transform20.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController19.LimitClick = transform20.gameObject.AddComponent<global::LimitingDistanceClick>();
					}
				}
				this.SetSkillObjData(1, 1, 0, transform.gameObject);
			}
			else if (transform.name == "047")
			{
				global::SkillIconController skillIconController20 = transform.gameObject.AddComponent<global::SkillIconController>();
				skillIconController20.SkillIconSpriteIndex = 14;
				UnityEngine.Transform[] componentsInChildren2 = transform.gameObject.GetComponentsInChildren<UnityEngine.Transform>(true);
				for (int l = 0; l < componentsInChildren2.Length; l = l + 1)
				{
					UnityEngine.Transform transform21 = componentsInChildren2[l];
					if (transform21.name == "Focus")
					{
						skillIconController20.Focus = transform21.gameObject;
					}
					else if (transform21.name == "Disabled")
					{
						skillIconController20.DisableIcon = transform21.gameObject;
					}
					else if (transform21.name == "Text")
					{
						skillIconController20.LvText = transform21.GetComponent<global::UnityEngine.UI.Text>();
						skillIconController20.LvText.font = this.CtrlObj.ChiaroB;
					}
					else if (transform21.name == "Icon")
					{
						skillIconController20.SkillIcon = transform21.GetComponent<global::UnityEngine.UI.Image>();
						skillIconController20.LimitClick = transform21.gameObject.AddComponent<global::LimitingDistanceClick>();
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
	/// Registers a node under [command][branch][rank], creating the inner dictionaries on first
	/// use. The same node may also receive a branch-change marker.
	/// </summary>
	private void SetSkillObjData(global::System.Int32 cIdx, global::System.Int32 sIdx, global::System.Int32 rank, UnityEngine.GameObject obj)
	{
		if (this.CtrlData.SkillObjDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.SkillObjDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.SkillObjDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
				dictionary.Add(rank, obj);
				this.CtrlData.SkillObjDic[cIdx].Add(sIdx, dictionary);
			}
		}
		else
		{
			global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
			global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>();
			dictionary2.Add(rank, obj);
			dictionary3.Add(sIdx, dictionary2);
			this.CtrlData.SkillObjDic.Add(cIdx, dictionary3);
		}
		// Branch nodes (sIdx ≥ 1) are shown only when the command has more levels than the branch
		// index. For example, with two levels, branch 1 is shown; with one level, it is hidden.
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
		// The change marker on a branch root looks at the other branch's skill. Branch 0 checks
		// skill 1, and branch 1 checks skill 0.
		int skillIndex = (sIdx != 0) ? 0 : 1;
		// Commands 0–2 read from AttackCommandDic, and commands 3 and above read from
		// SpAttackCommandDic. The same split is used everywhere below.
		global::System.Collections.Generic.Dictionary<global::System.Int32, Skill> dictionary4 = (cIdx >= 3) ? this.CtrlData.SpAttackCommandDic[cIdx] : this.CtrlData.AttackCommandDic[cIdx];
		// A change marker is created only on root nodes (rank 0) of commands with more than one
		// level, and only if the other branch's skill exists.
		if (rank == 0 && this.CtrlData.UnitData.GetCommandLvs(this.CtrlData.UnitData.commandRanks[cIdx]).Count > 1 && dictionary4.ContainsKey(skillIndex))
		{
			Skill skill = dictionary4[skillIndex];
			// The marker is active only when the other skill is unlocked (rank > 0), the unit
			// meets the required level, the skill is below its max rank, and the upgrade is
			// enabled. isUpgradeEnable is not called for a maxed skill.
			bool flag = skill.SkillRank <= 0;
			bool flag2 = this.CtrlData.GetNeedLevel(skill.Index, skill.SkillRank) > this.CtrlData.UnitData.level;
			bool flag3 = this.CtrlData.GetSkillMaxRank(skill.Index) <= skill.SkillRank;
			bool flag4 = !flag3 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[skill.SkillID.ToString()].base_id, skill.SkillRank);
			UnityEngine.GameObject gameObject = this.CtrlInstance.InstanceSkillChangeInfo(obj.transform, flag4 && !flag && !flag2 && !flag3);
			// ChangeData[command][branch] must be unique. A second root for the same pair would
			// make Add throw.
			if (this.ChangeData.ContainsKey(cIdx))
			{
				this.ChangeData[cIdx].Add(sIdx, gameObject);
			}
			else
			{
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary5 = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
				dictionary5.Add(sIdx, gameObject);
				this.ChangeData.Add(cIdx, dictionary5);
			}
		}
	}

	/// <summary>
	/// Same nesting as SetSkillObjData, for links. It only registers the link and has no visibility
	/// rules.
	/// </summary>
	private void SetSkillLineData(global::System.Int32 cIdx, global::System.Int32 sIdx, global::System.Int32 rank, UnityEngine.GameObject obj)
	{
		if (this.CtrlData.SkillLineDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.SkillLineDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.SkillLineDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
				dictionary.Add(rank, obj);
				this.CtrlData.SkillLineDic[cIdx].Add(sIdx, dictionary);
			}
		}
		else
		{
			global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
			global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>();
			dictionary2.Add(rank, obj);
			dictionary3.Add(sIdx, dictionary2);
			this.CtrlData.SkillLineDic.Add(cIdx, dictionary3);
		}
	}

	private void SetSkillRankList()
	{
		// This assigns the unit's own list, not a copy. Later changes to commandList show up here
		// too.
		this.SkillRankList = this.CtrlData.UnitData.commandList;
	}

	/// <summary>
	/// Returns the level of the first master row where the command's unlock flag changes from 0 to
	/// 1 in the following row. For example, rows {lv 1: 0, lv 10: 1} give 10 for that command. If
	/// no such change exists, or the index is outside 0–6, it returns -1. The result depends on the
	/// order in which the rarity's dictionary yields its values.
	/// </summary>
	private global::System.Int32 GetSkillUnlockLv(global::System.Int32 commandIndex)
	{
		global::System.Collections.Generic.Dictionary<global::System.String, UnitUnlockDataModel> dictionary = CacheManager.UnitUnlockMasterData[this.CtrlData.UnitData.unitDM.rarity.ToString()];
		global::System.Collections.Generic.List<UnitUnlockDataModel> list = new global::System.Collections.Generic.List<UnitUnlockDataModel>(dictionary.Values);
		for (int i = 0; i < list.Count; i = i + 1)
		{
			// The last row has no following row to compare with, so reaching it returns -1.
			if (i + 1 >= list.Count)
			{
				return -1;
			}
			if (commandIndex == 0 && list[i].command01 == 0 && list[i + 1].command01 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 1 && list[i].command02 == 0 && list[i + 1].command02 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 2 && list[i].command03 == 0 && list[i + 1].command03 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 3 && list[i].command04 == 0 && list[i + 1].command04 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 4 && list[i].command05 == 0 && list[i + 1].command05 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 5 && list[i].command06 == 0 && list[i + 1].command06 == 1)
			{
				return list[i + 1].lv;
			}
			if (commandIndex == 6 && list[i].command07 == 0 && list[i + 1].command07 == 1)
			{
				return list[i + 1].lv;
			}
		}
		return -1;
	}

	/// <summary>
	/// Builds the visible state of every command/branch from the current skill ranks. The loop runs
	/// i from 0 up to maxRank - 1, and slot i stands for rank i+1. Slot 0 reuses the root node and
	/// root link already on the board. Slots 1 and above instantiate a line and an icon under the
	/// registered placeholders. For rank r, slots below r show the acquired icon, slot r shows the
	/// next-rank "open" icon, and the slots after it show the locked icon. For example, with rank 2
	/// and max 4, slot 1 (rank 2) is acquired, slot 2 (rank 3) is next, and slot 3 (rank 4) is
	/// locked. Only the branch selected in commandIndexList is shown.
	/// </summary>
	public void InitSkillUpGradeScreen()
	{
		global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>>.Enumerator enumerator = this.CtrlData.AttackCommandDic.GetEnumerator();
		
		{
			while (enumerator.MoveNext())
			{
				global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>> current = enumerator.Current;
				global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>.Enumerator enumerator2 = current.Value.GetEnumerator();
				
				{
					while (enumerator2.MoveNext())
					{
						global::System.Collections.Generic.KeyValuePair<global::System.Int32, Skill> current2 = enumerator2.Current;
						global::System.Int32 skillRank = current2.Value.SkillRank;
						global::System.Int32 skillMaxRank = this.CtrlData.GetSkillMaxRank(current.Key);
						// The unlock level is looked up only for skills at rank 0 or below.
						// SetDefaultIcon receives it there, and receives 0 otherwise.
						bool flag = skillRank <= 0;
						global::System.Int32 num = 0;
						if (flag)
						{
							num = this.CtrlData.GetNeedLevel(current.Key, skillRank);
						}
						bool flag2 = this.CtrlData.GetNeedLevel(current.Key, skillRank) > this.CtrlData.UnitData.level;
						bool flag3 = skillMaxRank <= skillRank;
						// isUpgradeEnable is evaluated only when the skill is below max rank.
						bool flag4 = !flag3 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[current2.Value.SkillID.ToString()].base_id, skillRank);
						for (int i = 0; i < skillMaxRank; i = i + 1)
						{
							bool flag5 = !this.CtrlData.SkillLineDic.ContainsKey(current.Key) || !this.CtrlData.SkillLineDic[current.Key].ContainsKey(current2.Key) || !this.CtrlData.SkillLineDic[current.Key][current2.Key].ContainsKey(i);
							bool flag6 = !this.CtrlData.SkillObjDic.ContainsKey(current.Key) || !this.CtrlData.SkillObjDic[current.Key].ContainsKey(current2.Key) || !this.CtrlData.SkillObjDic[current.Key][current2.Key].ContainsKey(i);
							global::SkillIconController skillIconController = null;
							if (i == 0)
							{
								// Branch 1 has no rank-0 link of its own for most commands. It
								// falls back to branch 0's root link, so that link is refreshed
								// from both branches' ranks.
								if (flag5 && current2.Key != 0)
								{
									flag5 = (!this.CtrlData.SkillLineDic.ContainsKey(current.Key) || !this.CtrlData.SkillLineDic[current.Key].ContainsKey(0) || !this.CtrlData.SkillLineDic[current.Key][0].ContainsKey(i));
								}
								if (!flag5)
								{
									this.CtrlData.SkillLineDic[current.Key][0][i].GetComponent<SkillIconController>().SetDefaultLine(skillRank);
									this.CtrlData.SkillLineDic[current.Key][0][i].SetActive(true);
								}
								if (!flag6)
								{
									skillIconController = this.CtrlData.SkillObjDic[current.Key][current2.Key][i].GetComponent<SkillIconController>();
									skillIconController.SetDefaultIcon(skillRank, num);
								}
							}
							else
							{
								// commandIndexSkillRank is the rank this slot represents, and is
								// 1-based. UpdateSkillBoard matches icons against the current rank
								// by this value.
								int commandIndexSkillRank = i + 1;
								if (!flag5)
								{
									UnityEngine.Transform parent = this.CtrlData.SkillLineDic[current.Key][current2.Key][i].transform;
									global::SkillIconController component = this.CtrlInstance.InstanceSkillLine(parent).GetComponent<global::SkillIconController>();
									component.LineReleaseRank = commandIndexSkillRank;
									component.SetAtkLine(skillRank, skillMaxRank, current2.Key);
									this.AddLineDic(current.Key, current2.Key, commandIndexSkillRank, component.gameObject);
									// Links of the branch that is not selected are hidden.
									if (current2.Key != this.CtrlData.UnitData.commandIndexList[current.Key])
									{
										this.CtrlData.SkillLineDic[current.Key][current2.Key][i].SetActive(false);
									}
									else
									{
										this.CtrlData.SkillLineDic[current.Key][current2.Key][i].SetActive(true);
									}
								}
								if (!flag6)
								{
									UnityEngine.Transform parent2 = this.CtrlData.SkillObjDic[current.Key][current2.Key][i].transform;
									// This is the next rank to buy. Only one slot per branch can
									// match, because it requires slot rank = current rank + 1 and
									// slot rank ≤ max. That keeps UpGradeData[command][branch]
									// unique.
									if (commandIndexSkillRank == skillRank + 1 && skillMaxRank >= skillRank + 1)
									{
										// The rank-4 slot uses a different open-icon type from
										// ranks 2–3.
										if (i == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4).GetComponent<global::SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											skillIconController.SetNotOpenIcon(!flag2, flag4);
											if (this.UpGradeData.ContainsKey(current.Key))
											{
												this.UpGradeData[current.Key].Add(current2.Key, skillIconController);
											}
											else
											{
												global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
												dictionary.Add(current2.Key, skillIconController);
												this.UpGradeData.Add(current.Key, dictionary);
											}
										}
										else
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN).GetComponent<global::SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
											skillIconController.SetNotOpenIcon(!flag2, flag4);
											if (this.UpGradeData.ContainsKey(current.Key))
											{
												this.UpGradeData[current.Key].Add(current2.Key, skillIconController);
											}
											else
											{
												global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
												dictionary2.Add(current2.Key, skillIconController);
												this.UpGradeData.Add(current.Key, dictionary2);
											}
										}
									}
									else if (commandIndexSkillRank <= skillRank)
									{
										// Acquired icons have a distinct type per slot: ranks 2, 3
										// and 4 correspond to slots 1, 2 and 3.
										if (i == 1)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV2).GetComponent<global::SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (i == 2)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV3).GetComponent<global::SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
										else if (i == 3)
										{
											skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV4).GetComponent<global::SkillIconController>();
											skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
										}
									}
									else
									{
										skillIconController = this.CtrlInstance.InstanceSkillIcon(parent2, (current2.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_CANT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_CANT_OPEN).GetComponent<global::SkillIconController>();
										skillIconController.CommandIndexSkillRank = commandIndexSkillRank;
									}
								}
							}

							// Slots that have neither a registered placeholder nor a root node
							// produce no icon and are not recorded.
							if (skillIconController == null)
							{
								continue;
							}
							if (current2.Key != this.CtrlData.UnitData.commandIndexList[current.Key])
							{
								skillIconController.gameObject.SetActive(false);
							}
							else
							{
								skillIconController.gameObject.SetActive(true);
							}
							skillIconController.MaxRank = skillMaxRank;
							skillIconController.CommandIndex = current.Key;
							skillIconController.SkillIndex = current2.Key;
							skillIconController.CurrentRank = skillRank;
							skillIconController.CurrentSkill = current2.Value;
							// Board icons are keyed by slot + 1, so the keys run 1..maxRank and
							// equal CommandIndexSkillRank for slots 1 and above.
							this.AddIconDic(current.Key, current2.Key, i + 1, skillIconController.gameObject);
						}
					}
				}
			}
		}
		// Special attacks repeat the same construction with the SA_ icon types and SetSpAtkLine.
		global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>>.Enumerator enumerator3 = this.CtrlData.SpAttackCommandDic.GetEnumerator();
		
		{
			while (enumerator3.MoveNext())
			{
				global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>> current3 = enumerator3.Current;
				global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>.Enumerator enumerator4 = current3.Value.GetEnumerator();
				
				{
					while (enumerator4.MoveNext())
					{
						global::System.Collections.Generic.KeyValuePair<global::System.Int32, Skill> current4 = enumerator4.Current;
						global::System.Int32 skillRank2 = current4.Value.SkillRank;
						global::System.Int32 skillMaxRank2 = this.CtrlData.GetSkillMaxRank(current3.Key);
						bool flag7 = skillRank2 <= 0;
						global::System.Int32 num2 = 0;
						if (flag7)
						{
							num2 = this.CtrlData.GetNeedLevel(current3.Key, skillRank2);
						}
						bool flag8 = this.CtrlData.GetNeedLevel(current3.Key, skillRank2) > this.CtrlData.UnitData.level;
						bool flag9 = skillMaxRank2 <= skillRank2;
						bool flag10 = !flag9 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[current4.Value.SkillID.ToString()].base_id, skillRank2);
						for (int j = 0; j < skillMaxRank2; j = j + 1)
						{
							bool flag11 = !this.CtrlData.SkillLineDic.ContainsKey(current3.Key) || !this.CtrlData.SkillLineDic[current3.Key].ContainsKey(current4.Key) || !this.CtrlData.SkillLineDic[current3.Key][current4.Key].ContainsKey(j);
							bool flag12 = !this.CtrlData.SkillObjDic.ContainsKey(current3.Key) || !this.CtrlData.SkillObjDic[current3.Key].ContainsKey(current4.Key) || !this.CtrlData.SkillObjDic[current3.Key][current4.Key].ContainsKey(j);
							global::SkillIconController skillIconController2 = null;
							if (j == 0)
							{
								int lineSIdx = current4.Key;
								if (flag11 && current4.Key != 0)
								{
									lineSIdx = 0;
									flag11 = (!this.CtrlData.SkillLineDic.ContainsKey(current3.Key) || !this.CtrlData.SkillLineDic[current3.Key].ContainsKey(0) || !this.CtrlData.SkillLineDic[current3.Key][0].ContainsKey(j));
								}
								if (!flag11)
								{
									this.CtrlData.SkillLineDic[current3.Key][lineSIdx][j].GetComponent<SkillIconController>().SetDefaultLine(skillRank2);
									this.CtrlData.SkillLineDic[current3.Key][lineSIdx][j].SetActive(true);
								}
								if (!flag12)
								{
									skillIconController2 = this.CtrlData.SkillObjDic[current3.Key][current4.Key][j].GetComponent<SkillIconController>();
									skillIconController2.SetDefaultIcon(skillRank2, num2);
								}
							}
							else
							{
								int commandIndexSkillRank2 = j + 1;
								if (!flag11)
								{
									UnityEngine.Transform parent3 = this.CtrlData.SkillLineDic[current3.Key][current4.Key][j].transform;
									global::SkillIconController component2 = this.CtrlInstance.InstanceSkillLine(parent3).GetComponent<global::SkillIconController>();
									component2.LineReleaseRank = commandIndexSkillRank2;
									component2.SetSpAtkLine(skillRank2, skillMaxRank2, current4.Key);
									this.AddLineDic(current3.Key, current4.Key, commandIndexSkillRank2, component2.gameObject);
									if (current4.Key != this.CtrlData.UnitData.commandIndexList[current3.Key])
									{
										this.CtrlData.SkillLineDic[current3.Key][current4.Key][j].SetActive(false);
									}
									else
									{
										this.CtrlData.SkillLineDic[current3.Key][current4.Key][j].SetActive(true);
									}
								}
								if (!flag12)
								{
									UnityEngine.Transform parent4 = this.CtrlData.SkillObjDic[current3.Key][current4.Key][j].transform;
									if (commandIndexSkillRank2 == skillRank2 + 1 && skillMaxRank2 >= skillRank2 + 1)
									{
										if (j == 3)
										{
											skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4).GetComponent<global::SkillIconController>();
											skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
											skillIconController2.SetNotOpenIcon(!flag8, flag10);
											if (this.UpGradeData.ContainsKey(current3.Key))
											{
												this.UpGradeData[current3.Key].Add(current4.Key, skillIconController2);
											}
											else
											{
												global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
												dictionary3.Add(current4.Key, skillIconController2);
												this.UpGradeData.Add(current3.Key, dictionary3);
											}
										}
										else
										{
											skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN).GetComponent<global::SkillIconController>();
											skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
											skillIconController2.SetNotOpenIcon(!flag8, flag10);
											if (this.UpGradeData.ContainsKey(current3.Key))
											{
												this.UpGradeData[current3.Key].Add(current4.Key, skillIconController2);
											}
											else
											{
												global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary4 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
												dictionary4.Add(current4.Key, skillIconController2);
												this.UpGradeData.Add(current3.Key, dictionary4);
											}
										}
									}
									else if (commandIndexSkillRank2 <= skillRank2)
									{
										if (j == 1)
										{
											skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV2 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV2).GetComponent<global::SkillIconController>();
											skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
										}
										else if (j == 2)
										{
											skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV3 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV3).GetComponent<global::SkillIconController>();
											skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
										}
										else if (j == 3)
										{
											skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV4 : SkillUpGradeDataV3.SkillIconType.SP_FREED_LV4).GetComponent<global::SkillIconController>();
											skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
										}
									}
									else
									{
										skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent4, (current4.Key != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_CANT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_CANT_OPEN).GetComponent<global::SkillIconController>();
										skillIconController2.CommandIndexSkillRank = commandIndexSkillRank2;
									}
								}
							}

							if (skillIconController2 == null)
							{
								continue;
							}
							if (current4.Key != this.CtrlData.UnitData.commandIndexList[current3.Key])
							{
								skillIconController2.gameObject.SetActive(false);
							}
							else
							{
								skillIconController2.gameObject.SetActive(true);
							}
							skillIconController2.MaxRank = skillMaxRank2;
							skillIconController2.CommandIndex = current3.Key;
							skillIconController2.SkillIndex = current4.Key;
							skillIconController2.CurrentRank = skillRank2;
							skillIconController2.CurrentSkill = current4.Value;
							this.AddIconDic(current3.Key, current4.Key, j + 1, skillIconController2.gameObject);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Records instantiated lines in BoardSkillLineDic under [command][branch][rank]. The rank key
	/// is 1-based, so a repeated key throws.
	/// </summary>
	public void AddLineDic(global::System.Int32 cIdx, global::System.Int32 sIdx, global::System.Int32 rank, UnityEngine.GameObject obj)
	{
		if (this.CtrlData.BoardSkillLineDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.BoardSkillLineDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.BoardSkillLineDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
				dictionary.Add(rank, obj);
				this.CtrlData.BoardSkillLineDic[cIdx].Add(sIdx, dictionary);
			}
		}
		else
		{
			global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
			global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>();
			dictionary2.Add(rank, obj);
			dictionary3.Add(sIdx, dictionary2);
			this.CtrlData.BoardSkillLineDic.Add(cIdx, dictionary3);
		}
	}

	/// <summary>
	/// Records board icons in BoardSkillObjDic under [command][branch][rank]. UpdateSkillBoard
	/// replaces entries in place using these keys.
	/// </summary>
	public void AddIconDic(global::System.Int32 cIdx, global::System.Int32 sIdx, global::System.Int32 rank, UnityEngine.GameObject obj)
	{
		if (this.CtrlData.BoardSkillObjDic.ContainsKey(cIdx))
		{
			if (this.CtrlData.BoardSkillObjDic[cIdx].ContainsKey(sIdx))
			{
				this.CtrlData.BoardSkillObjDic[cIdx][sIdx].Add(rank, obj);
			}
			else
			{
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
				dictionary.Add(rank, obj);
				this.CtrlData.BoardSkillObjDic[cIdx].Add(sIdx, dictionary);
			}
		}
		else
		{
			global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>();
			global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>();
			dictionary2.Add(rank, obj);
			dictionary3.Add(sIdx, dictionary2);
			this.CtrlData.BoardSkillObjDic.Add(cIdx, dictionary3);
		}
	}

	/// <summary>
	/// Refreshes the board after an upgrade. CurrentCommandId, CurrentSkillIndex, CurrentSkillRank
	/// (already the new rank), CurrentSkillMaxRank and CurrentSkill must all describe the upgraded
	/// skill. The icon at the new rank becomes acquired, and the icon one rank higher becomes the
	/// new next-rank icon. Other icons of the branch only take the new rank and skill.
	/// </summary>
	public void UpdateSkillBoard()
	{
		// The whole command's next-icon entry is dropped, so every branch of the command loses its
		// entry. The loop below re-adds only the upgraded branch.
		if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
		{
			this.UpGradeData[this.CtrlData.CurrentCommandId] = null;
			this.UpGradeData.Remove(this.CtrlData.CurrentCommandId);
		}
		// The keys are copied first, because entries are reassigned inside the loop. Reassigning a
		// Dictionary value while enumerating its Keys would invalidate the enumerator.
		List<int> list = new global::System.Collections.Generic.List<global::System.Int32>(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].Keys);
		foreach (int num in list)
		{
			SkillIconController component = this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num].GetComponent<SkillIconController>();
			if (component == null)
			{
				continue;
			}
			UnityEngine.Transform parent = this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num].transform.parent;
			if (component.CommandIndexSkillRank == this.CtrlData.CurrentSkillRank)
			{
				MonoBehaviourCustom.Destroy(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num]);
				this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num] = null;
				SkillIconController skillIconController = null;
				// Only the new ranks 2–4 map to an acquired icon type. For any other rank, no
				// replacement icon is created in this branch.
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
					if (skillIconController.Focus != null)
					{
						this.CtrlObj.CurrentFocus = skillIconController.Focus;
						this.CtrlObj.CurrentFocus.SetActive(true);
					}
					// The open effect uses the normal style for attacks (true) and the
					// special-attack style for commands 3 and above (false).
					this.CtrlInstance.InstanceIconOpenEff(skillIconController.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num] = skillIconController.gameObject;
				}
				if (this.CtrlData.BoardSkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(this.CtrlData.CurrentSkillIndex) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].ContainsKey(num))
				{
					SkillIconController component2 = this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num].GetComponent<SkillIconController>();
					if (component2 != null)
					{
						if (this.CtrlData.CurrentCommandId >= 3)
						{
							component2.SetSpAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						else
						{
							component2.SetAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						this.CtrlInstance.InstanceLineOpenEff(component2.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					}
				}
			}
			else if (component.CommandIndexSkillRank == this.CtrlData.CurrentSkillRank + 1 && this.CtrlData.CurrentSkillRank < this.CtrlData.CurrentSkillMaxRank)
			{
				MonoBehaviourCustom.Destroy(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num]);
				this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num] = null;
				SkillIconController skillIconController2 = null;
				if (this.CtrlData.CurrentCommandId >= 3)
				{
					// The next icon's state is computed the same way as in InitSkillUpGradeScreen:
					// level requirement met, not maxed, and upgrade enabled.
					bool flag = this.CtrlData.GetNeedLevel(this.CtrlData.CurrentCommandId, this.CtrlData.CurrentSkillRank) > this.CtrlData.UnitData.level;
					bool flag2 = this.CtrlData.CurrentSkillMaxRank <= this.CtrlData.CurrentSkillRank;
					bool flag3 = !flag2 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[this.CtrlData.CurrentSkill.SkillID.ToString()].base_id, this.CtrlData.CurrentSkillRank);
					if (this.CtrlData.CurrentSkillRank + 1 == 4)
					{
						skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4).GetComponent<SkillIconController>();
						skillIconController2.SetNotOpenIcon(!flag, flag3);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
						}
						else
						{
							global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
							dictionary.Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, dictionary);
						}
					}
					else
					{
						skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN).GetComponent<SkillIconController>();
						skillIconController2.SetNotOpenIcon(!flag, flag3);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
						}
						else
						{
							global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary2 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
							dictionary2.Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, dictionary2);
						}
					}
				}
				else
				{
					bool flag4 = this.CtrlData.GetNeedLevel(this.CtrlData.CurrentCommandId, this.CtrlData.CurrentSkillRank) > this.CtrlData.UnitData.level;
					bool flag5 = this.CtrlData.CurrentSkillMaxRank <= this.CtrlData.CurrentSkillRank;
					bool flag6 = !flag5 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[this.CtrlData.CurrentSkill.SkillID.ToString()].base_id, this.CtrlData.CurrentSkillRank);
					if (this.CtrlData.CurrentSkillRank + 1 == 4)
					{
						skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4 : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4).GetComponent<SkillIconController>();
						skillIconController2.SetNotOpenIcon(!flag4, flag6);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
						}
						else
						{
							global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary3 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
							dictionary3.Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, dictionary3);
						}
					}
					else
					{
						skillIconController2 = this.CtrlInstance.InstanceSkillIcon(parent, (this.CtrlData.CurrentSkillIndex != 0) ? SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN : SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN).GetComponent<SkillIconController>();
						skillIconController2.SetNotOpenIcon(!flag4, flag6);
						if (this.UpGradeData.ContainsKey(this.CtrlData.CurrentCommandId))
						{
							this.UpGradeData[this.CtrlData.CurrentCommandId].Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
						}
						else
						{
							global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController> dictionary4 = new global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>();
							dictionary4.Add(this.CtrlData.CurrentSkillIndex, skillIconController2);
							this.UpGradeData.Add(this.CtrlData.CurrentCommandId, dictionary4);
						}
					}
				}
				if (skillIconController2 != null)
				{
					if (this.CtrlData.CurrentSkillIndex != this.CtrlData.UnitData.commandIndexList[this.CtrlData.CurrentCommandId])
					{
						skillIconController2.gameObject.SetActive(false);
					}
					else
					{
						skillIconController2.gameObject.SetActive(true);
					}
					skillIconController2.MaxRank = this.CtrlData.CurrentSkillMaxRank;
					skillIconController2.CommandIndex = this.CtrlData.CurrentCommandId;
					skillIconController2.CurrentRank = this.CtrlData.CurrentSkillRank;
					skillIconController2.CurrentSkill = this.CtrlData.CurrentSkill;
					// The replacement icon represents rank + 1, so it keeps the same key as the
					// destroyed icon.
					skillIconController2.CommandIndexSkillRank = this.CtrlData.CurrentSkillRank + 1;
					skillIconController2.SkillIndex = this.CtrlData.CurrentSkillIndex;
					this.CtrlInstance.InstanceNextIconOpenEff(skillIconController2.transform);
					this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num] = skillIconController2.gameObject;
				}
				if (this.CtrlData.BoardSkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(this.CtrlData.CurrentSkillIndex) && this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex].ContainsKey(num))
				{
					SkillIconController component3 = this.CtrlData.BoardSkillLineDic[this.CtrlData.CurrentCommandId][this.CtrlData.CurrentSkillIndex][num].GetComponent<SkillIconController>();
					if (component3 != null)
					{
						if (this.CtrlData.CurrentCommandId >= 3)
						{
							component3.SetSpAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						else
						{
							component3.SetAtkLine(this.CtrlData.CurrentSkillRank, this.CtrlData.CurrentSkillMaxRank, this.CtrlData.CurrentSkillIndex);
						}
						this.CtrlInstance.InstanceNextLineOpenEff(component3.transform, (this.CtrlData.CurrentCommandId >= 3) ? false : true);
					}
				}
			}
			else
			{
				component.CurrentRank = this.CtrlData.CurrentSkillRank;
				component.CurrentSkill = this.CtrlData.CurrentSkill;
			}
		}
		// Every other branch's next-rank icon is re-evaluated. The upgraded branch was just
		// rebuilt and is skipped.
		global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, global::SkillIconController>>.Enumerator enumerator = this.UpGradeData.GetEnumerator();
		
		{
			while (enumerator.MoveNext())
			{
				global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, global::SkillIconController>> current = enumerator.Current;
				global::System.Collections.Generic.Dictionary<global::System.Int32, SkillIconController>.Enumerator enumerator2 = current.Value.GetEnumerator();
				
				{
					while (enumerator2.MoveNext())
					{
						global::System.Collections.Generic.KeyValuePair<global::System.Int32, SkillIconController> current2 = enumerator2.Current;
						if (current.Key == this.CtrlData.CurrentCommandId && current2.Key == this.CtrlData.CurrentSkillIndex)
						{
							continue;
						}
						current2.Value.CheckSkillUpdate();
					}
				}
			}
		}
		global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>>.Enumerator enumerator3 = this.ChangeData.GetEnumerator();
		
		{
			while (enumerator3.MoveNext())
			{
				global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>> current3 = enumerator3.Current;
				global::System.Collections.Generic.Dictionary<global::System.Int32, UnityEngine.GameObject>.Enumerator enumerator4 = current3.Value.GetEnumerator();
				
				{
					while (enumerator4.MoveNext())
					{
						global::System.Collections.Generic.KeyValuePair<global::System.Int32, UnityEngine.GameObject> current4 = enumerator4.Current;
						// As in SetSkillObjData, each marker checks the opposite branch's skill,
						// and shows its balloon only when that skill is unlocked, level-eligible,
						// below max and upgrade-enabled.
						int skillIndex = (current4.Key != 0) ? 0 : 1;
						global::System.Collections.Generic.Dictionary<global::System.Int32, Skill> dictionary5 = (current3.Key >= 3) ? this.CtrlData.SpAttackCommandDic[current3.Key] : this.CtrlData.AttackCommandDic[current3.Key];
						if (!dictionary5.ContainsKey(skillIndex))
						{
							continue;
						}
						Skill skill = dictionary5[skillIndex];
						bool flag7 = skill.SkillRank <= 0;
						bool flag8 = this.CtrlData.GetNeedLevel(skill.Index, skill.SkillRank) > this.CtrlData.UnitData.level;
						bool flag9 = this.CtrlData.GetSkillMaxRank(skill.Index) <= skill.SkillRank;
						bool flag10 = !flag9 && this.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[skill.SkillID.ToString()].base_id, skill.SkillRank);
						if (flag10 && !flag7 && !flag8 && !flag9)
						{
							this.ChangeData[current3.Key][current4.Key].transform.FindChild("Root/Balloon").gameObject.SetActive(true);
						}
						else
						{
							this.ChangeData[current3.Key][current4.Key].transform.FindChild("Root/Balloon").gameObject.SetActive(false);
						}
					}
				}
			}
		}
		Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillUpGradeRootRelease);
	}

	/// <summary>
	/// Applies a branch switch on the current command. Icons and placeholder links of
	/// CurrentSkillIndex are shown, and those of the other branches are hidden. Branches without
	/// board icons throw on the first lookup, because the key list is read before the existence
	/// check.
	/// </summary>
	public void UpdateChangeSkillBoard()
	{
		global::System.Collections.Generic.Dictionary<global::System.Int32, Skill> dictionary = (this.CtrlData.CurrentCommandId >= 3) ? this.CtrlData.SpAttackCommandDic[this.CtrlData.CurrentCommandId] : this.CtrlData.AttackCommandDic[this.CtrlData.CurrentCommandId];
		global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>.Enumerator enumerator = dictionary.GetEnumerator();
		
		{
			while (enumerator.MoveNext())
			{
				global::System.Collections.Generic.KeyValuePair<global::System.Int32, Skill> current = enumerator.Current;
				List<int> list = new global::System.Collections.Generic.List<global::System.Int32>(this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][current.Key].Keys);
				foreach (int key in list)
				{
					if (!this.CtrlData.BoardSkillObjDic.ContainsKey(this.CtrlData.CurrentCommandId) || !this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId].ContainsKey(current.Key) || !this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][current.Key].ContainsKey(key))
					{
						continue;
					}
					if (current.Key == this.CtrlData.CurrentSkillIndex)
					{
						this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][current.Key][key].SetActive(true);
					}
					else
					{
						this.CtrlData.BoardSkillObjDic[this.CtrlData.CurrentCommandId][current.Key][key].SetActive(false);
					}
					// Link visibility follows the icons by the same rank key. Keys missing from
					// SkillLineDic are skipped.
					if (!this.CtrlData.SkillLineDic.ContainsKey(this.CtrlData.CurrentCommandId) || !this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId].ContainsKey(current.Key) || !this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][current.Key].ContainsKey(key))
					{
						continue;
					}
					if (current.Key == this.CtrlData.CurrentSkillIndex)
					{
						this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][current.Key][key].SetActive(true);
					}
					else
					{
						this.CtrlData.SkillLineDic[this.CtrlData.CurrentCommandId][current.Key][key].SetActive(false);
					}
				}
			}
		}
	}

	public void SetSkillRank(global::System.Int32 currentRank, global::System.Int32 maxRank)
	{
	}

	/// <summary>
	/// Instantiates the upper UI and binds its named children to unit data.
	/// </summary>
	private void SetSkillUIContent()
	{
		UnityEngine.Transform[] componentsInChildren = this.CtrlInstance.InstanceSkillUpgradeUI().GetComponentsInChildren<UnityEngine.Transform>(true);
		UnityEngine.Transform[] array = componentsInChildren;
		for (int k = 0; k < array.Length; k = k + 1)
		{
			UnityEngine.Transform transform = array[k];
			if (transform.name == "SkillListBtn")
			{
				this.CtrlObj.SkillListButton = transform.GetComponent<global::UnityEngine.UI.Button>();
				// Clicks are ignored while two or more touches are down or Escape is held.
				// First().Repeat() resubscribes after each accepted click, so the handler runs
				// once per accepted click.
				this.CtrlObj.SkillListButton.OnClickAsObservable().Where(delegate (UniRx.Unit _)
				{
					if (Input.touchCount < 2)
					{
						return !Input.GetKey(KeyCode.Escape);
					}
					return false;
				}).First<UniRx.Unit>().Repeat<UniRx.Unit>().Subscribe(delegate
				{
					SkillListControllerV2 component = this.CtrlInstance.InstanceSkillList().GetComponent<global::SkillListControllerV2>();
					global::System.Collections.Generic.Dictionary<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Battle.Skill>>.Enumerator enumerator = this.CtrlData.AttackCommandDic.GetEnumerator();
					
					{
						while (enumerator.MoveNext())
						{
							global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>> current = enumerator.Current;
							// The skill list receives only the selected branch's skill for each
							// command, sorted by ascending Index.
							component.AttackCommand.Add(current.Value[this.CtrlData.UnitData.commandIndexList[current.Key]]);
						}
					}
					enumerator = this.CtrlData.SpAttackCommandDic.GetEnumerator();
					
					{
						while (enumerator.MoveNext())
						{
							global::System.Collections.Generic.KeyValuePair<global::System.Int32, global::System.Collections.Generic.Dictionary<global::System.Int32, Skill>> current2 = enumerator.Current;
							component.SpAttackCommand.Add(current2.Value[this.CtrlData.UnitData.commandIndexList[current2.Key]]);
						}
					}
					component.AttackCommand.Sort(delegate (Skill s1, Skill s2)
					{
						return s1.Index - s2.Index;
					});
					component.SpAttackCommand.Sort(delegate (Skill s1, Skill s2)
					{
						return s1.Index - s2.Index;
					});
					component.Data = this.CtrlData.UnitData;
					component.InstanceSkillList();
					// Swiping stays off while the skill list is open.
					Singleton<GameUIManager>.Instance.isCanSwipe = false;
				});
			}
			else if (transform.name == "NameText")
			{
				transform.GetComponent<global::UnityEngine.UI.Text>().text = this.CtrlData.UnitData.unitDM.name;
			}
			else if (transform.name == "LevelText")
			{
				transform.GetComponent<global::UnityEngine.UI.Text>().text = this.CtrlData.UnitData.level.ToString();
			}
			else if (transform.name == "MaxLevelText")
			{
				transform.GetComponent<global::UnityEngine.UI.Text>().text = this.CtrlData.UnitData.max_lv.ToString();
			}
			else if (transform.name == "TotalValueText")
			{
				this.CtrlObj.TotalValueText = transform.GetComponent<global::UnityEngine.UI.Text>();
				// The total is computed from the full unit point, and the added value starts at
				// "0".
				this.CtrlData.AllSynthesisSkillPower = this.CtrlData.UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL);
				this.CtrlObj.TotalValueText.text = this.CtrlData.AllSynthesisSkillPower.ToString();
			}
			else if (transform.name == "AddValueText")
			{
				this.CtrlObj.AddValueText = transform.GetComponent<global::UnityEngine.UI.Text>();
				this.CtrlObj.AddValueText.text = "0";
			}
		}
	}

	/// <summary>
	/// Loads the unit model with one emotion (1001) and the main weapon, or weapon id 0 when no
	/// main weapon is equipped. The model and its placeholder are put on layer 27, which the UI
	/// model camera renders.
	/// </summary>
	private IEnumerator SetUnitModel(){ global::UIAssetLoadController load = this.CtrlUI.UnitModel.AddComponent<global::UIAssetLoadController>();
		load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		UnityEngine.GameObject obj = load.MakeAssetLoadingObj(load.LoadUIsize, this.CtrlUI.UnitModel.transform, null);
		obj.transform.localPosition += new Vector3(0f, 1f, -10f);
		obj.transform.localScale = Vector3.one;
		Transform[] children = obj.GetComponentsInChildren<Transform>(true);
		for (int n = 0; n < (int)children.Length; n++)
		{
			Transform child = children[n];
			child.gameObject.layer = 27;
		}
		List<int> emotionIds = new List<int>()
		{
			1001
		};
		UnitAssetPath unitAsset = new UnitAssetPath(this.CtrlData.UnitData.unitDM.id, this.CtrlData.UnitData.skin_id);
		UnitAndWeapon unitBundle = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotionAndWeapon(unitAsset, (this.CtrlData.UnitData.main_weapon_ids[0] != 0L) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[this.CtrlData.UnitData.main_weapon_ids[0]].weapon_id : 0, null, emotionIds, true, true, base.gameObject);
		while (!unitBundle.IsDone)
		{
			yield return 0;
		}
		// On timeout, this stops with the placeholder still in place.
		if (unitBundle.IsTimeout)
		{
			yield break;
		}
		GameObject unitModel = unitBundle.UnitObj;
		// The master data size scales only X and Y. Z stays 1.
		float size = ((JsonData)CacheManager.UnitMasterData[this.CtrlData.UnitData.unitDM.id.ToString()].size).ToSingle();
		unitModel.transform.SetParent(this.CtrlUI.UnitModel.transform);
		// The model is first parked far off at (1000, 1000). After one frame it moves to (0, 0,
		// -5), so the first frame of its initial pose is not visible.
		unitModel.transform.localPosition = new Vector3(1000f, 1000f, 5f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		unitModel.transform.localScale = new Vector3(size, size, 1f);
		this.CtrlData.UnitAnim = unitModel.GetComponent<Animation>();
		Animator anim = unitModel.GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetBool("WorldSpaceEffect", false);
			anim.SetBool("UniqueEff_off", true);
		}
		Transform[] children2 = unitModel.GetComponentsInChildren<Transform>(true);
		for (int n = 0; n < (int)children2.Length; n++)
		{
			Transform child = children2[n];
			child.gameObject.layer = 27;
		}
		yield return 0;
		unitModel.transform.localPosition = new Vector3(0f, 0f, -5f);
		load.DestroyAssetLoadParentObj();
		yield break; 
	}

	private void SetJobIcon()
	{
		this.CtrlUI.JobIcon.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		this.CtrlUI.JobIcon.Load("/Image/icon/job_skill/jo" + this.CtrlData.UnitData.unitDM.job_id.Complete(4) + "_skill_tex", false, true);
	}

	/// <summary>
	/// Restarting stops any pan already running, so only one tween moves the board at a time.
	/// </summary>
	public void MoveBoard()
	{
		base.StopCoroutine("MoveBoardCoroutine");
		base.StartCoroutine("MoveBoardCoroutine");
	}

	/// <summary>
	/// Pans the board so that PointPosition ends up under FocusPosition, clamped to the map. The
	/// zoom used for the limits is clamped to MaxCameraInSize..MaxCameraOutSize first.
	/// </summary>
	private IEnumerator MoveBoardCoroutine(){ float cameraOrthographicSize = this.CtrlData.BoardCamera.orthographicSize;
		if ((double)cameraOrthographicSize > (double)this.CtrlData.MaxCameraOutSize)
		{
			cameraOrthographicSize = this.CtrlData.MaxCameraOutSize;
		}
		else if ((double)cameraOrthographicSize < (double)this.CtrlData.MaxCameraInSize)
		{
			cameraOrthographicSize = this.CtrlData.MaxCameraInSize;
		}
		// The half-map minus half the visible span gives the pan limit, where the view spans
		// DispWidth × 640 units at orthographic size 5. For example, at size 5, the height limit
		// is 1300/2 - 640/2 = 330.
		float max_width = this.CtrlData.MapWidth / 2f - (float)this.CtrlData.DispWidth * cameraOrthographicSize / 5f / 2f;
		float max_height = this.CtrlData.MapHeight / 2f - 640f * cameraOrthographicSize / 5f / 2f;
		Vector3 prev_pos = this.CtrlObj.SkillUpGradeBoard.transform.position;
		Vector3 curr_pos = this.CtrlObj.SkillUpGradeBoard.transform.localPosition;
		// The board is moved in world space to find the target local position, then moved back at
		// prev_pos below. Only the result is kept.
		this.CtrlObj.SkillUpGradeBoard.transform.position = this.CtrlObj.SkillUpGradeBoard.transform.position + this.CtrlUI.FocusPosition.transform.position - this.CtrlData.PointPosition;
		// Views zoomed beyond size 5 shift the target left by 60 units per unit of size.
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
		this.CtrlObj.SkillUpGradeBoard.transform.position = prev_pos;
		// The interaction flags are cleared, so that any zoom, drag or slip during the tween can
		// be detected and cancel it.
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
			// A cancelled pan leaves the board where it stopped, and move_end stays false.
			if (this.CtrlData.isZoom || this.CtrlData.isDrag || this.CtrlData.isSlip)
			{
				break;
			}
			// easeType 3 is smoothstep. The tween lasts 0.4 s and advances on each fixed update.
			this.CtrlObj.SkillUpGradeBoard.transform.localPosition = new Vector3(this.GetFloatInterpolation(time, moveTime, curr_pos.x, next_pos.x, 3), this.GetFloatInterpolation(time, moveTime, curr_pos.y, next_pos.y, 3), 0f);
			// Mid-tween clamping applies only on the side the target lies on.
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
			yield return new WaitForFixedUpdate();
		}
		if (move_end)
		{
			this.CtrlObj.SkillUpGradeBoard.transform.localPosition = next_pos;
		}
		yield break; 
	}

	/// <summary>
	/// Interpolates from A to B with t = elapsed / end, clamped to 0..1. easeType 0 is linear, 1 is
	/// 2t - t², 2 is t², and anything else is t²(3 - 2t). For example, with A = 0, B = 100 and t =
	/// 0.5, the results are 50, 75, 25 and 50.
	/// </summary>
	public float GetFloatInterpolation(float elapsedTime, float endTime, float A, float B, int easeType)
	{
		float num = elapsedTime / endTime;
		if (num > 1f)
		{
			num = 1f;
		}
		else if (num < 0f)
		{
			num = 0f;
		}
		float num2;
		if (easeType == 0)
		{
			num2 = num;
		}
		else if (easeType == 1)
		{
			num2 = 2f * num - num * num;
		}
		else if (easeType == 2)
		{
			num2 = num * num;
		}
		else
		{
			num2 = num * num * (3f - 2f * num);
		}
		return A * (1f - num2) + B * num2;
	}

	/// <summary>
	/// SkillListButton must already be assigned, which happens in SetSkillUIContent.
	/// </summary>
	public void SetTutorialButton(bool isEnable)
	{
		this.CtrlObj.SkillListButton.interactable = isEnable;
		this.CtrlUI.SkillHelpButton.interactable = isEnable;
		this.CtrlUI.CloseButton.interactable = isEnable;
	}

	/// <summary>
	/// The pan limits are recomputed every frame from the current zoom, using the same formula as
	/// MoveBoardCoroutine. The Max variants use the outer map size. Nothing is computed until the
	/// board camera exists.
	/// </summary>
	private void LateUpdate()
	{
		if (this.CtrlData.BoardCamera == null)
		{
			return;
		}
		this.CtrlData.WidthLimit = this.CtrlData.MapWidth / 2f - (float)this.CtrlData.DispWidth * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.HeightLimit = this.CtrlData.MapHeight / 2f - 640f * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.WidthMaxLimit = this.CtrlData.MapOutWidth / 2f - (float)this.CtrlData.DispWidth * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
		this.CtrlData.HeightMaxLimit = this.CtrlData.MapOutHeight / 2f - 640f * this.CtrlData.BoardCamera.orthographicSize / 5f / 2f;
	}

	/// <summary>
	/// Starts every prefab download at once and waits until all of them have reported success. Each
	/// loader increments loading_count before its first yield, and StartCoroutine runs a coroutine
	/// up to its first yield straight away. So by the time the wait loop below runs, loading_count
	/// already equals the full number of loaders, 30.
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
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
		// loaded_count is only incremented on a successful load. The loop therefore ends only when
		// every loader has succeeded. The small loading window and the isConnect flag stay up for
		// the whole wait.
		while (this.loaded_count != this.loading_count)
		{
			yield return 0;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
		Singleton<GameDataManager>.Instance.isConnect = false;
		yield break; 
	}

	/// <summary>
	/// Every AssetLoad* coroutine follows the same pattern: count the request before the first
	/// yield, poll until the download is done, then count success and store the prefab. Keep the
	/// loading_count increment ahead of the first yield, or AssetLoadAllPrefab can see equal counts
	/// too early and finish before this asset arrives.
	/// </summary>
	private IEnumerator AssetLoadBoard(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/su0001_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			// On a failed download this returns without touching loaded_count or the prefab field.
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			// The loaded object comes back through the AssetBundle property and is cast to the
			// prefab type. Every loader reads it this way.
			this.CtrlObj.SkillUpGradeBoardPre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadLine(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Line/su0001_line_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillLinePre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon01(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0001_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon01Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon02(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0002_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon02Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon03(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0003_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon03Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon04(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0004_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon04Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon05(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0005_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon05Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon06(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0006_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon06Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon07(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0007_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon07Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon08(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0008_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon08Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon09(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0009_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon09Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon10(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0010_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon10Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon11(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0011_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon11Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon12(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0012_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon12Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon13(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0013_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon13Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon14(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0014_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon14Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon15(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0015_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon15Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon16(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0016_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon16Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon17(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0017_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon17Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon18(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0018_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon18Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon19(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0019_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon19Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon20(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0020_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon20Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon21(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0021_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon21Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon22(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0022_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon22Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon23(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0023_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon23Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIcon24(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0024_icon_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.SkillIcon24Pre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadIconOpenEff(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0001_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.IconOpenEffPre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadLineOpenEff(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0002_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.LineOpenEffPre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadNextIconOpenEff(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0003_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.NextIconOpenEffPre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}

	private IEnumerator AssetLoadNextLineOpenEff(){ this.loading_count++;
		using (global::NetworkManager.NetworkResponse nm = Singleton<global::NetworkManager>.Instance.LoadAssetBundle("/SkillUpgrade/Icon/su0004_eff_pre", false, false, 0, string.Empty))
		{
			while (!nm.IsDone)
			{
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null)
			{
				yield break;
			}
			this.loaded_count++;
			this.CtrlObj.NextLineOpenEffPre = (UnityEngine.GameObject)(object)nm.AssetBundle;
		}
		yield break; 
	}
}
