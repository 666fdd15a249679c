/*
 * Builds and tears down the game objects of the skill upgrade screen from prefabs held on
 * SkillUpGradeControllerV3.Instance.CtrlObj. Screen-level pieces such as canvases, cameras, the
 * board, the collider and the content UI are written back into matching CtrlObj slots, and each
 * has a Destroy method that destroys whatever its slot holds and then nulls the slot. Most of
 * those Instance methods call their Destroy partner first, so repeated calls replace the tracked
 * object instead of stacking copies. Icon, line, effect and popup methods instead attach the new
 * object under a caller-supplied transform or the main canvas and return it untracked. Icons and
 * lines get a SkillIconController wired to children found by name, so the prefab's child names are
 * part of the contract with this code.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no state of its own; every method reads and writes the shared SkillUpGradeControllerV3
/// singleton, so that instance and its CtrlObj must exist before any call here.
/// </summary>
public class SkillUpGradeInstance : MonoBehaviour
{
	public GameObject InstanceSkillUpGradeUICanvas()
	{
		// Clearing first keeps a single tracked canvas: the old one is destroyed and its slot
		// nulled before the new prefab copy takes the slot.
		DestroySkillUpGradeUICanvas();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICanvasPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICanvas = _eff;
		// CtrlUI is taken from the new canvas, so it is null if the prefab carries no
		// SkillUpGradeUIController; DestroySkillUpGradeUICanvas clears only the canvas slot and
		// leaves CtrlUI as set here.
		SkillUpGradeControllerV3.Instance.CtrlUI = _eff.GetComponent<SkillUpGradeUIController>();
		return _eff;
	}

	public void DestroySkillUpGradeUICanvas()
	{
		// Unity's overloaded == treats an already destroyed object as null, so a second call, or a
		// call after the object was destroyed elsewhere, returns here without doing anything.
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICanvas == null) return;
		// Object.Destroy takes effect at the end of the frame; nulling the slot right away lets a
		// following Instance call in the same frame create a fresh copy while the old one is still
		// briefly in the scene.
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICanvas);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICanvas = null;
	}

	public GameObject InstanceSkillUpGradeUICamera()
	{
		// Same replace-then-track pattern as the UI canvas, applied to the UI camera slot.
		DestroySkillUpGradeUICamera();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICameraPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICamera = _eff;
		return _eff;
	}

	public void DestroySkillUpGradeUICamera()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICamera == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICamera);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeUICamera = null;
	}

	public GameObject InstanceSkillUpGradeBoard()
	{
		// The board goes under CtrlObj.Root, so Root must be set before this runs; any earlier
		// board is removed first.
		DestroySkillUpGradeBoard();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBoardPre) as GameObject;
		_eff.transform.SetParent(SkillUpGradeControllerV3.Instance.CtrlObj.Root.transform);
		// SetParent keeps world position by default, so the local layout is normalized by
		// InitRectTransform after parenting rather than before it.
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBoard = _eff;

		// A fresh SwipeSkillBoard is added on each build because the board object is new each
		// time; slipAmount is set immediately after AddComponent, so it is already in place when
		// the component's Start or Update run.
		SwipeSkillBoard sb = _eff.AddComponent<SwipeSkillBoard>();
		sb.slipAmount = 1.15f;
		return _eff;
	}

	public void DestroySkillUpGradeBoard()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBoard == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBoard);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBoard = null;
	}

	public GameObject InstanceSkillUpGradeBgCanvas()
	{
		// Unlike most screen-level builders here, this one does not call
		// DestroySkillUpGradeBgCanvas first; it writes the new canvas into the slot whatever the
		// slot held.
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCanvasPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCanvas = _eff;
		return _eff;
	}

	public void DestroySkillUpGradeBgCanvas()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCanvas == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCanvas);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCanvas = null;
	}

	public GameObject InstanceSkillUpGradeCamera()
	{
		// Any tracked upgrade camera is removed before the new one takes the slot.
		DestroySkillUpGradeCamera();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeCameraPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeCamera = _eff;
		return _eff;
	}

	public void DestroySkillUpGradeCamera()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeCamera == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeCamera);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeCamera = null;
	}

	public GameObject InstanceSkillUpGradeBgCamera()
	{
		// Any tracked background camera is removed before the new one takes the slot.
		DestroySkillUpGradeBgCamera();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCameraPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCamera = _eff;
		return _eff;
	}

	public void DestroySkillUpGradeBgCamera()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCamera == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCamera);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpGradeBgCamera = null;
	}

	public GameObject InstanceCollider()
	{
		// The collider is parented under the main GameUIManager canvas rather than an upgrade
		// canvas, and tracked in CtrlObj.Collider so DestroyCollider can find it.
		DestroyCollider();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.ColliderPre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		SkillUpGradeControllerV3.Instance.CtrlObj.Collider = _eff;
		return _eff;
	}

	public void DestroyCollider()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.Collider == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.Collider);
		SkillUpGradeControllerV3.Instance.CtrlObj.Collider = null;
	}

	/// <summary>
	/// Builds one connector line under parent without storing it in CtrlObj; nothing in this class
	/// destroys it later, so it lives as long as its parent or until the caller removes it.
	/// </summary>
	public GameObject InstanceSkillLine(Transform parent)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillLinePre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		RectTransform _rect = _eff.GetComponent<RectTransform>();
		// Rotation is zeroed after InitRectTransform, so the line sits unrotated in the parent's
		// frame whatever rotation the prefab or the earlier steps left on it.
		_rect.localEulerAngles = Vector3.zero;

		SkillIconController _sic = _eff.AddComponent<SkillIconController>();
		// The controller is flagged with isLine and, unlike icon controllers, receives only the
		// SkillLine01 to SkillLine07 references, with no SkillIcon or Focus.
		_sic.isLine = true;

		// The search includes inactive children, so segments hidden in the prefab are still found;
		// a name missing from the prefab leaves its field unset, and if two children share a name
		// the later one in hierarchy order wins.
		Transform[] _trans = _eff.GetComponentsInChildren<Transform>(true);
		foreach (Transform _t in _trans)
		{
			if (_t.name == "SkillLine01")
			{
				_sic.SkillLine01 = _t.gameObject;
			}
			else if (_t.name == "SkillLine02")
			{
				_sic.SkillLine02 = _t.gameObject;
			}
			else if (_t.name == "SkillLine03")
			{
				_sic.SkillLine03 = _t.gameObject;
			}
			else if (_t.name == "SkillLine04")
			{
				_sic.SkillLine04 = _t.gameObject;
			}
			else if (_t.name == "SkillLine05")
			{
				_sic.SkillLine05 = _t.gameObject;
			} 
			else if (_t.name == "SkillLine06")
			{
				_sic.SkillLine06 = _t.gameObject;
			}
			else if (_t.name == "SkillLine07")
			{
				_sic.SkillLine07 = _t.gameObject;
			}
		}
		return _eff;
	}

	/// <summary>
	/// Builds an icon for each of the 24 SkillIconType values handled below in two passes: the
	/// first switch picks the prefab and marks the eight NOT_OPEN and NOT_OPEN_LV4 types as needing
	/// an info panel, the second adds and wires a SkillIconController on the copy.
	/// </summary>
	public GameObject InstanceSkillIcon(Transform parent, SkillUpGradeDataV3.SkillIconType type)
	{
		GameObject _eff = null;
		bool _isInfo = false;

		// A type with no case here leaves _eff null, and Unity's Instantiate rejects a null
		// original, so a new SkillIconType needs an entry in this switch and in the wiring switch
		// below.
		switch (type)
		{
			case SkillUpGradeDataV3.SkillIconType.ATK_CANT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon01Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon02Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon03Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV2:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon04Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV3:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon05Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon06Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_CANT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon07Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon08Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon09Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV2:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon10Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV3:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon11Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon12Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_CANT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon13Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon14Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon15Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV2:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon16Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV3:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon17Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon18Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_CANT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon19Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon20Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon21Pre;
				_isInfo = true;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV2:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon22Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV3:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon23Pre;
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV4:
				_eff = SkillUpGradeControllerV3.Instance.CtrlObj.SkillIcon24Pre;
				break;

		}

		// The prefab chosen above is copied and attached to parent; every case below works on this
		// copy, never on the shared prefab.
		GameObject _eff2 = GameObject.Instantiate(_eff) as GameObject;
		_eff2.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff2, Vector3.one);
		// Sprite indexes per case: CANT_OPEN types get 8; ATK_NOT_OPEN and ATK_NOT_OPEN_LV4 set
		// none and keep the field's default; the other NOT_OPEN types get 4; FREED_LV2, LV3 and
		// LV4 get 1, 2, 3 in the ATK family and 5, 6, 7 in the SP, NEW_SP and NEW_ATK families.
		switch (type)
		{
			// CANT_OPEN icons, here and in the SP, NEW_SP and NEW_ATK families, get no
			// LimitingDistanceClick, so their LimitClick stays unset; they wire only SkillIcon and
			// Focus.
			case SkillUpGradeDataV3.SkillIconType.ATK_CANT_OPEN:
				SkillIconController _sic1 = _eff2.AddComponent<SkillIconController>();
				_sic1.SkillIconSpriteIndex = 8;

				Transform[] _trans1 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans1)
				{
					if (_t.name == "Icon")
					{
						// If the Icon child has no Image, GetComponent returns null and SkillIcon
						// is left null.
						_sic1.SkillIcon = _t.GetComponent<Image>();
					}
					else if (_t.name == "Focus")
					{
						_sic1.Focus = _t.gameObject;
					}
				}
				break;
			// For clickable icons a LimitingDistanceClick is added to each child named Icon; if
			// more than one matches, each gets a component but only the last is kept in
			// LimitClick.
			case SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN:
				SkillIconController _sic2 = _eff2.AddComponent<SkillIconController>();

				Transform[] _trans2 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans2)
				{
					if (_t.name == "Focus")
					{
						_sic2.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic2.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic2.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_NOT_OPEN_LV4:
				SkillIconController _sic3 = _eff2.AddComponent<SkillIconController>();

				Transform[] _trans3 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans3)
				{
					if (_t.name == "Focus")
					{
						_sic3.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic3.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic3.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV2:
				// Trace: ATK_FREED_LV2 copies SkillIcon04Pre, takes index 1, wires Focus and adds
				// the click limiter on Icon; _isInfo stayed false, so no info panel is attached
				// afterwards.
				SkillIconController _sic4 = _eff2.AddComponent<SkillIconController>();
				_sic4.SkillIconSpriteIndex = 1;

				Transform[] _trans4 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans4)
				{
					if (_t.name == "Focus")
					{
						_sic4.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic4.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic4.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV3:
				SkillIconController _sic5 = _eff2.AddComponent<SkillIconController>();
				_sic5.SkillIconSpriteIndex = 2;

				Transform[] _trans5 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans5)
				{
					if (_t.name == "Focus")
					{
						_sic5.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic5.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic5.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.ATK_FREED_LV4:
				SkillIconController _sic6 = _eff2.AddComponent<SkillIconController>();
				_sic6.SkillIconSpriteIndex = 3;

				Transform[] _trans6 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans6)
				{
					if (_t.name == "Focus")
					{
						_sic6.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic6.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic6.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_CANT_OPEN:
				SkillIconController _sic7 = _eff2.AddComponent<SkillIconController>();
				_sic7.SkillIconSpriteIndex = 8;

				Transform[] _trans7 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans7)
				{
					if (_t.name == "Icon")
					{
						_sic7.SkillIcon = _t.GetComponent<Image>();
					}
					else if (_t.name == "Focus")
					{
						_sic7.Focus = _t.gameObject;
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN:
				SkillIconController _sic8 = _eff2.AddComponent<SkillIconController>();
				// Trace: SP_NOT_OPEN copies SkillIcon08Pre, takes index 4 and a click limiter
				// here, then gets an info panel below because the first switch set _isInfo.
				_sic8.SkillIconSpriteIndex = 4;

				Transform[] _trans8 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans8)
				{
					if (_t.name == "Focus")
					{
						_sic8.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic8.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic8.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_NOT_OPEN_LV4:
				SkillIconController _sic9 = _eff2.AddComponent<SkillIconController>();
				_sic9.SkillIconSpriteIndex = 4;

				Transform[] _trans9 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans9)
				{
					if (_t.name == "Focus")
					{
						_sic9.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic9.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic9.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV2:
				SkillIconController _sic10 = _eff2.AddComponent<SkillIconController>();
				_sic10.SkillIconSpriteIndex = 5;

				Transform[] _trans10 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans10)
				{
					if (_t.name == "Focus")
					{
						_sic10.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic10.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic10.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV3:
				SkillIconController _sic11 = _eff2.AddComponent<SkillIconController>();
				_sic11.SkillIconSpriteIndex = 6;

				Transform[] _trans11 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans11)
				{
					if (_t.name == "Focus")
					{
						_sic11.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic11.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic11.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.SP_FREED_LV4:
				SkillIconController _sic12 = _eff2.AddComponent<SkillIconController>();
				_sic12.SkillIconSpriteIndex = 7;

				Transform[] _trans12 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans12)
				{
					if (_t.name == "Focus")
					{
						_sic12.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic12.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic12.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			// The NEW_SP cases repeat the SP cases' wiring and indexes, differing only in the
			// prefabs chosen by the first switch.
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_CANT_OPEN:
				SkillIconController _sic13 = _eff2.AddComponent<SkillIconController>();
				_sic13.SkillIconSpriteIndex = 8;

				Transform[] _trans13 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans13)
				{
					if (_t.name == "Icon")
					{
						_sic13.SkillIcon = _t.GetComponent<Image>();
					}
					else if (_t.name == "Focus")
					{
						_sic13.Focus = _t.gameObject;
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN:
				SkillIconController _sic14 = _eff2.AddComponent<SkillIconController>();
				_sic14.SkillIconSpriteIndex = 4;

				Transform[] _trans14 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans14)
				{
					if (_t.name == "Focus")
					{
						_sic14.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic14.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic14.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_NOT_OPEN_LV4:
				SkillIconController _sic15 = _eff2.AddComponent<SkillIconController>();
				_sic15.SkillIconSpriteIndex = 4;

				Transform[] _trans15 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans15)
				{
					if (_t.name == "Focus")
					{
						_sic15.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic15.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic15.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV2:
				SkillIconController _sic16 = _eff2.AddComponent<SkillIconController>();
				_sic16.SkillIconSpriteIndex = 5;

				Transform[] _trans16 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans16)
				{
					if (_t.name == "Focus")
					{
						_sic16.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic16.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic16.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV3:
				SkillIconController _sic17 = _eff2.AddComponent<SkillIconController>();
				_sic17.SkillIconSpriteIndex = 6;

				Transform[] _trans17 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans17)
				{
					if (_t.name == "Focus")
					{
						_sic17.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic17.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic17.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_SP_FREED_LV4:
				SkillIconController _sic18 = _eff2.AddComponent<SkillIconController>();
				_sic18.SkillIconSpriteIndex = 7;

				Transform[] _trans18 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans18)
				{
					if (_t.name == "Focus")
					{
						_sic18.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic18.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic18.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			// The NEW_ATK cases use the SP-style indexes 8, 4, 4, 5, 6, 7 rather than the ATK
			// family's values.
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_CANT_OPEN:
				SkillIconController _sic19 = _eff2.AddComponent<SkillIconController>();
				_sic19.SkillIconSpriteIndex = 8;

				Transform[] _trans19 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans19)
				{
					if (_t.name == "Icon")
					{
						_sic19.SkillIcon = _t.GetComponent<Image>();
					}
					else if (_t.name == "Focus")
					{
						_sic19.Focus = _t.gameObject;
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN:
				SkillIconController _sic20 = _eff2.AddComponent<SkillIconController>();
				_sic20.SkillIconSpriteIndex = 4;

				Transform[] _trans20 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans20)
				{
					if (_t.name == "Focus")
					{
						_sic20.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic20.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic20.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_NOT_OPEN_LV4:
				SkillIconController _sic21 = _eff2.AddComponent<SkillIconController>();
				_sic21.SkillIconSpriteIndex = 4;

				Transform[] _trans21 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans21)
				{
					if (_t.name == "Focus")
					{
						_sic21.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic21.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic21.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV2:
				SkillIconController _sic22 = _eff2.AddComponent<SkillIconController>();
				_sic22.SkillIconSpriteIndex = 5;

				Transform[] _trans22 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans22)
				{
					if (_t.name == "Focus")
					{
						_sic22.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic22.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic22.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV3:
				SkillIconController _sic23 = _eff2.AddComponent<SkillIconController>();
				_sic23.SkillIconSpriteIndex = 6;

				Transform[] _trans23 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans23)
				{
					if (_t.name == "Focus")
					{
						_sic23.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic23.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic23.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;
			case SkillUpGradeDataV3.SkillIconType.NEW_ATK_FREED_LV4:
				SkillIconController _sic24 = _eff2.AddComponent<SkillIconController>();
				_sic24.SkillIconSpriteIndex = 7;

				Transform[] _trans24 = _eff2.GetComponentsInChildren<Transform>(true);
				foreach (Transform _t in _trans24)
				{
					if (_t.name == "Focus")
					{
						_sic24.Focus = _t.gameObject;
					}
					else if (_t.name == "Icon")
					{
						_sic24.LimitClick = _t.gameObject.AddComponent<LimitingDistanceClick>();
						_sic24.SkillIcon = _t.GetComponent<Image>();
					}
				}
				break;

		}

		// Only the eight NOT_OPEN and NOT_OPEN_LV4 types reach this block; each case above added a
		// SkillIconController, so GetComponent finds it.
		if (_isInfo)
		{
			SkillIconController _sc = _eff2.GetComponent<SkillIconController>();
			// InstanceSkillUpGradeInfo does not read its Lv and Item arguments, so the values
			// passed here have no effect; what matters is that the info panel is created under the
			// icon first, so the search that follows also sees the panel's children.
			InstanceSkillUpGradeInfo(_eff2.transform, _sc.LvCheckmark, _sc.ItemCheckmark);

			// Unlike the earlier searches this one omits includeInactive, so a LvCheckmark or
			// ItemCheckmark that is inactive at this point is not found and the field keeps its
			// previous value.
			Transform[] _trans = _eff2.GetComponentsInChildren<Transform>();
			foreach (Transform _t in _trans)
			{
				if (_t.name == "LvCheckmark")
				{
					_sc.LvCheckmark = _t.gameObject;
				}
				else if (_t.name == "ItemCheckmark")
				{
					_sc.ItemCheckmark = _t.gameObject;
				}
			}

		}

		return _eff2;
	}

	public GameObject InstanceSkillUpgradeUI()
	{
		// Replaces any tracked content UI; the new one goes under the contentLayer of the
		// UIController on the main canvas, so that canvas must carry a UIController.
		DestroySkillUpgradeUI();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpgradeUIPre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpgradeUI = _eff;
		// The content Animator is published through CtrlData.ContentAnim; DestroySkillUpgradeUI
		// nulls only the SkillUpgradeUI slot, not this reference.
		SkillUpGradeControllerV3.Instance.CtrlData.ContentAnim = _eff.GetComponent<Animator>();
		return _eff;
	}

	public void DestroySkillUpgradeUI()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpgradeUI == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpgradeUI);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillUpgradeUI = null;
	}

	public GameObject InstanceSkillUpGradeProduct()
	{
		// This Instance and Destroy pair manages the UnitStrengthCanvas slot, built from
		// UnitStrengthCanvasPre.
		DestroySkillUpGradeProduct();
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.UnitStrengthCanvasPre) as GameObject;
		SkillUpGradeControllerV3.Instance.CtrlObj.UnitStrengthCanvas = _eff;
		return _eff;
	}

	public void DestroySkillUpGradeProduct()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.UnitStrengthCanvas == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.UnitStrengthCanvas);
		SkillUpGradeControllerV3.Instance.CtrlObj.UnitStrengthCanvas = null;
	}

	public GameObject InstanceLineOpenEff(Transform parent, bool isAtk)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.LineOpenEffPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);

		// FindChild looks only at direct children and returns null when Line is absent, in which
		// case this call throws; the prefab must keep a direct child with that name and an Image
		// on it.
		Image _i = _eff.transform.FindChild("Line").GetComponent<Image>();
		_i.sprite = isAtk ? SkillUpGradeControllerV3.Instance.CtrlObj.AtkSkillLine : SkillUpGradeControllerV3.Instance.CtrlObj.SpSkillLine;
		// A nonzero CurrentSkillIndex overrides isAtk: with isAtk true and index 2 the sprite
		// first becomes AtkSkillLine and is then replaced by NewSkillLine; only index 0 keeps the
		// attack or special line.
		if (SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex != 0)
		{
			_i.sprite = SkillUpGradeControllerV3.Instance.CtrlObj.NewSkillLine;
		}

		// The root must carry an Animator with a SkillIconFlag bool; it is raised once here and
		// this class never lowers it.
		_eff.GetComponent<Animator>().SetBool("SkillIconFlag", true);
		RectTransform _rect = _eff.GetComponent<RectTransform>();
		// Rotation is zeroed as for plain lines, so the effect lines up with its parent.
		_rect.localEulerAngles = Vector3.zero;
		return _eff;
	}

	public GameObject InstanceIconOpenEff(Transform parent, bool isAtk)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.IconOpenEffPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		Transform[] _trans = _eff.GetComponentsInChildren<Transform>(true);
		// Colour pick: isAtk gives (255, 94, 94) and otherwise (255, 215, 45), but any nonzero
		// CurrentSkillIndex replaces either with (160, 230, 255), the same override rule the line
		// effects apply to their sprite.
		Color32 _color = isAtk ? new Color32(255, 94, 94, 255) : new Color32(255, 215, 45, 255);
		if (SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex != 0)
		{
			_color = new Color32(160, 230, 255, 255);
		}
		foreach (Transform _t in _trans)
		{
			// Only Images on children named Break01 through Break09 are tinted, inactive ones
			// included; other children keep their prefab colours, and a Break child without an
			// Image makes the colour assignment throw.
			if (_t.name == "Break01" || _t.name == "Break02" || _t.name == "Break03" || _t.name == "Break04" || _t.name == "Break05" || _t.name == "Break06" || _t.name == "Break07" ||
			    _t.name == "Break08" || _t.name == "Break09")
			{
				Image _i = _t.GetComponent<Image>();
				_i.color = _color;
			}
		}
		
		_eff.GetComponent<Animator>().SetBool("SkillIconFlag", true);
		return _eff;
	}

	/// <summary>
	/// Works like InstanceLineOpenEff, with the same sprite override rule, but copies
	/// NextLineOpenEffPre.
	/// </summary>
	public GameObject InstanceNextLineOpenEff(Transform parent, bool isAtk)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.NextLineOpenEffPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);

		Image _i = _eff.transform.FindChild("Line").GetComponent<Image>();
		_i.sprite = isAtk ? SkillUpGradeControllerV3.Instance.CtrlObj.AtkSkillLine : SkillUpGradeControllerV3.Instance.CtrlObj.SpSkillLine;
		if (SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex != 0)
		{
			_i.sprite = SkillUpGradeControllerV3.Instance.CtrlObj.NewSkillLine;
		}

		_eff.GetComponent<Animator>().SetBool("SkillIconFlag", true);
		RectTransform _rect = _eff.GetComponent<RectTransform>();
		_rect.localEulerAngles = Vector3.zero;
		return _eff;
	}

	/// <summary>
	/// No tint or sprite choice here; the copy only has its SkillIconFlag raised.
	/// </summary>
	public GameObject InstanceNextIconOpenEff(Transform parent)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.NextIconOpenEffPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		_eff.GetComponent<Animator>().SetBool("SkillIconFlag", true);
		return _eff;
	}

	/// <summary>
	/// The popup is attached to the main canvas and not stored in CtrlObj, so nothing in this class
	/// destroys it.
	/// </summary>
	public GameObject InstanceSkillIconPopup()
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillIconPopupV2Pre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		return _eff;
	}

	/// <summary>
	/// The list is tracked so DestroySkillList can remove it, but this builder does not clear the
	/// slot before filling it.
	/// </summary>
	public GameObject InstanceSkillList()
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillListPre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillList = _eff;
		return _eff;
	}

	public void DestroySkillList()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillList == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillList);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillList = null;
	}

	/// <summary>
	/// The detail view is tracked in CtrlObj.SkillDetail for DestroyDetail; like the list, the slot
	/// is not cleared first.
	/// </summary>
	public GameObject InstanceSkillDetail()
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillListDetailPre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillDetail = _eff;
		return _eff;
	}

	public void DestroyDetail()
	{
		if (SkillUpGradeControllerV3.Instance.CtrlObj.SkillDetail == null) return;
		GameObject.Destroy(SkillUpGradeControllerV3.Instance.CtrlObj.SkillDetail);
		SkillUpGradeControllerV3.Instance.CtrlObj.SkillDetail = null;
	}

	/// <summary>
	/// Instantiates the icon info panel under parent; the Lv and Item parameters are not read.
	/// </summary>
	public GameObject InstanceSkillUpGradeInfo(Transform parent, GameObject Lv, GameObject Item)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillIconInfoPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		return _eff;
	}

	public GameObject InstanceSkillChangeInfo(Transform parent, bool isBalloon)
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillChangeInfoPre) as GameObject;
		_eff.transform.SetParent(parent);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);

		Transform[] _trans = _eff.GetComponentsInChildren<Transform>(true);
		foreach (Transform _t in _trans)
		{
			// Every child named Balloon, active or not, is set to isBalloon; with no such child
			// the panel is returned unchanged.
			if (_t.name == "Balloon")
			{
				_t.gameObject.SetActive(isBalloon);
			}
		}

		return _eff;
	}

	/// <summary>
	/// The change popup is attached to the main canvas and returned without being tracked in
	/// CtrlObj.
	/// </summary>
	public GameObject InstanceSkillChangePopup()
	{
		GameObject _eff = GameObject.Instantiate(SkillUpGradeControllerV3.Instance.CtrlObj.SkillChangePopupPre) as GameObject;
		_eff.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(_eff, Vector3.one);
		return _eff;
	}
}
