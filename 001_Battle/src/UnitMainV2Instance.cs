/// <summary>
/// Creates and tears down UI panels from prefabs held on the UnitMainV2Object singleton, and stores
/// most new instances back on that singleton so a later call can find and destroy them. Most create
/// methods first call their Destroy partner, so at most one tracked copy of a panel exists at a
/// time. The Destroy methods do nothing when the field is already null, which makes them safe to
/// call repeatedly. Most new objects are parented first and then passed to InitRectTransform with a
/// unit scale.
/// </summary>
public class UnitMainV2Instance : Singleton<UnitMainV2Instance>
{
	public UnityEngine.GameObject CreateUnitChange()
	{
		DestroyUnitChange();
		// The V3 prefab is used only when the current scene is SCENE_NAME.UnitV2, and every other
		// scene gets the V2 prefab; either way the result is tracked in the UnitChangeV2 field.
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate((Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.UnitV2) ? Singleton<UnitMainV2Object>.Instance.UnitChangeV2Pre : Singleton<UnitMainV2Object>.Instance.UnitChangeV3Pre);
		gameObject.transform.SetParent(Singleton<UnitMainV2Object>.Instance.Parent.transform);
		// SetParent runs before this call, so InitRectTransform sees the object already under
		// Parent.
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, UnityEngine.Vector3.one);
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2 = gameObject;
		return gameObject;
	}

	public void DestroyUnitChange()
	{
		// Unity's overloaded == treats an object already destroyed elsewhere as null, so it is not
		// destroyed twice; clearing the field lets the next Create find nothing to remove.
		if (!(Singleton<UnitMainV2Object>.Instance.UnitChangeV2 == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.UnitChangeV2);
			Singleton<UnitMainV2Object>.Instance.UnitChangeV2 = null;
		}
	}

	public UnityEngine.GameObject CreateUnitList()
	{
		DestroyUnitList();
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.UnitListV2Pre);
		gameObject.transform.SetParent(Singleton<UnitMainV2Object>.Instance.Parent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, UnityEngine.Vector3.one);
		// Runs after the list object exists and is parented, but before it is stored in
		// UnitListV2.
		Singleton<UnitListControllerV2>.Instance.SetSortName();
		Singleton<UnitMainV2Object>.Instance.UnitListV2 = gameObject;
		return gameObject;
	}

	public void DestroyUnitList()
	{
		if (!(Singleton<UnitMainV2Object>.Instance.UnitListV2 == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.UnitListV2);
			Singleton<UnitMainV2Object>.Instance.UnitListV2 = null;
		}
	}

	public UnityEngine.GameObject CreateUnitDetail()
	{
		DestroyUnitDetail();
		// Unlike the other panels, the detail object gets no parent and no InitRectTransform here,
		// so Instantiate leaves it at the scene root.
		UnityEngine.GameObject unitDetailV2 = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.UnitDetailV2Pre);
		Singleton<UnitMainV2Object>.Instance.UnitDetailV2 = unitDetailV2;
		return unitDetailV2;
	}

	public void DestroyUnitDetail()
	{
		if (!(Singleton<UnitMainV2Object>.Instance.UnitDetailV2 == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.UnitDetailV2);
			Singleton<UnitMainV2Object>.Instance.UnitDetailV2 = null;
		}
	}

	public UnityEngine.GameObject InstanceTutorialUnit()
	{
		// Removes any existing TutorialGuide inline rather than through a Destroy helper; the new
		// instance goes under the GameUIManager canvas and is returned to the caller.
		if (Singleton<UnitMainV2Object>.Instance.TutorialGuide != null)
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.TutorialGuide);
			Singleton<UnitMainV2Object>.Instance.TutorialGuide = null;
		}
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.TutorialGuidePre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, UnityEngine.Vector3.one);
		return gameObject;
	}

	public UnityEngine.GameObject InstanceCoverBg()
	{
		DestroyCoverBg();
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.CoverBgPre);
		// Parents the object under this singleton's own transform rather than under Parent or the
		// canvas.
		gameObject.transform.SetParent(base.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, UnityEngine.Vector3.one);
		Singleton<UnitMainV2Object>.Instance.CoverBg = gameObject;
		return gameObject;
	}

	public void DestroyCoverBg()
	{
		if (!(Singleton<UnitMainV2Object>.Instance.CoverBg == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.CoverBg);
			Singleton<UnitMainV2Object>.Instance.CoverBg = null;
		}
	}

	public UnityEngine.GameObject InstanceTutorialCursol(UnityEngine.Transform parent, int id)
	{
		DestroyTutorialCursol();
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.TutorialCursolPre);
		gameObject.transform.SetParent(parent);
		// Passes the id straight to the Animator integer parameter TutorialArrowFlag; no
		// InitRectTransform follows, so the cursor keeps whatever placement SetParent gives it.
		gameObject.GetComponent<UnityEngine.Animator>().SetInteger("TutorialArrowFlag", id);
		Singleton<UnitMainV2Object>.Instance.TutorialCursol = gameObject;
		return gameObject;
	}

	public UnityEngine.GameObject InstanceFeverTimeInfo()
	{
		DestroyFeverTimeInfo();
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(Singleton<UnitMainV2Object>.Instance.FeverTimeInfoPre);
		gameObject.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, UnityEngine.Vector3.one);
		return gameObject;
	}

	public void DestroyFeverTimeInfo()
	{
		if (!(Singleton<UnitMainV2Object>.Instance.FeverTimeInfo == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.FeverTimeInfo);
			Singleton<UnitMainV2Object>.Instance.FeverTimeInfo = null;
		}
	}

	public void DestroyTutorialCursol()
	{
		if (!(Singleton<UnitMainV2Object>.Instance.TutorialCursol == null))
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitMainV2Object>.Instance.TutorialCursol);
			Singleton<UnitMainV2Object>.Instance.TutorialCursol = null;
		}
	}

	public void SetActiveFeverTimeInfo(bool isActive)
	{
		// Only toggles visibility and keeps the tracked object; does nothing when no object is
		// tracked.
		if (!(Singleton<UnitMainV2Object>.Instance.FeverTimeInfo == null))
		{
			Singleton<UnitMainV2Object>.Instance.FeverTimeInfo.SetActive(isActive);
		}
	}
}
