/*
 * Creates and removes the GameObjects of the party change screen from prefabs held by the
 * UnitChangeV2Object singleton, and stores each new instance back into that singleton's fields.
 * The model root, screen collider, player change and formation change builders destroy the
 * previous object first, so each of those fields holds one live object. The party and leader
 * circle builders overwrite their fields without destroying. The scene name picks between two
 * party prefabs, and only in the UnitV2 scene is a party's UnitFocus animator captured.
 */
using UnityEngine;

public class UnitChangeV2Instance : Singleton<UnitChangeV2Instance>
{
	/// <summary>
	/// Replaces the model root, which InstanceUnitModelBase needs. It has no parent and sits at
	/// local (0, -1, 0) with unit scale and no rotation.
	/// </summary>
	public GameObject InstanaceModelRoot()
	{
		if(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot != null)
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
			Singleton<UnitChangeV2Object>.Instance.UnitModelRoot = null;
		}

		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitModelRootV2Pre);
		obj.transform.localPosition = new Vector3(0f, -1f, 0f);
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;

		Singleton<UnitChangeV2Object>.Instance.UnitModelRoot = obj;

		return obj;
	}

	/// <summary>
	/// Builds the first party page and records it as CurrentPartyObject. In the UnitV2 scene the
	/// prefab needs a child named UnitFocus with an Animator.
	/// </summary>
	public GameObject InstanceInitParty()
	{
		GameObject obj = (GameObject)Instantiate(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 ? Singleton<UnitChangeV2Object>.Instance.PartyV3Pre : Singleton<UnitChangeV2Object>.Instance.PartyV2Pre);
		obj.transform.SetParent(Singleton<UnitChangeV2Object>.Instance.PartyScrollPanel.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject = obj;

		if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
		{
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim = obj.transform.FindChild("UnitFocus").GetComponent<Animator>();
		}
		
		return obj;
	}

	/// <summary>
	/// Builds the next page one screen width to the side, at x 1136 when isDir is true and -1136
	/// otherwise, and records it as NextPartyObject. In UnitV2 the page's animator replaces
	/// UnitFocusAnim.
	/// </summary>
	public GameObject InstanceChangeParty(bool isDir)
	{
		GameObject obj = (GameObject)Instantiate(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2 ? Singleton<UnitChangeV2Object>.Instance.PartyV3Pre : Singleton<UnitChangeV2Object>.Instance.PartyV2Pre);
		obj.transform.SetParent(Singleton<UnitChangeV2Object>.Instance.PartyScrollPanel.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		if(isDir)
		{
			obj.GetComponent<RectTransform>().localPosition = new Vector3(1136f, 0f, 0f);
		}
		else
		{
			obj.GetComponent<RectTransform>().localPosition = new Vector3(-1136f, 0f, 0f);
		}

		Singleton<UnitChangeV2Object>.Instance.NextPartyObject = obj;

		if(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
		{
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim = obj.transform.FindChild("UnitFocus").GetComponent<Animator>();
		}

		return obj;
	}
	
	/// <summary>
	/// The collider is placed directly under the UI canvas, not under the party panel.
	/// </summary>
	public GameObject InstanceUnitCollider()
	{
		DestroyUnitCollider();

		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitScreenColliderPre);
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		Singleton<UnitChangeV2Object>.Instance.UnitScreenCollider = obj;

		return obj;
	}

	public void DestroyUnitCollider()
	{
		if(Singleton<UnitChangeV2Object>.Instance.UnitScreenCollider == null)
		{
			return;
		}

		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitScreenCollider);
		Singleton<UnitChangeV2Object>.Instance.UnitScreenCollider = null;
	}

	/// <summary>
	/// World x comes from ModelWorldPos[idx]. Local z is then set to (idx + 1) * 10, so slot 0 sits
	/// at z 10 and slot 3 at z 40. Slots 0 to 3 get layers 10, 16, 17 and 18; any other idx keeps
	/// the prefab's layer.
	/// </summary>
	public GameObject InstanceUnitModelBase(int idx)
	{
		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitModelV2Pre);
		obj.transform.SetParent(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot.transform);
		obj.transform.localScale = Vector3.one;
		obj.transform.position = new Vector3(Singleton<UnitChangeV2Data>.Instance.ModelWorldPos[idx].x, 0f, 0f);
		obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, 0f, (((idx + 1) * 10)));

		if(idx == 0)
		{
			obj.layer = 10;
		}
		else if(idx == 1)
		{
			obj.layer = 16;
		}
		else if(idx == 2)
		{
			obj.layer = 17;
		}
		else if(idx == 3)
		{
			obj.layer = 18;
		}

		return obj;
	}

	public GameObject InstanceUnitPlayerChange()
	{
		DestroyUnitPlayerChange();

		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitPlayerChangePre);
		obj.transform.SetParent(Singleton<UnitChangeV2Object>.Instance.UnitPlayerChangeBase.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		Singleton<UnitChangeV2Object>.Instance.UnitPlayerChange = obj;

		return obj;
	}

	public void DestroyUnitPlayerChange()
	{
		if(Singleton<UnitChangeV2Object>.Instance.UnitPlayerChange != null)
		{
			MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitPlayerChange);
			Singleton<UnitChangeV2Object>.Instance.UnitPlayerChange = null;
		}
	}

	/// <summary>
	/// Places the circle 220 below the parent locally, then matches its world y to the first
	/// UnitMove entry, and scales it to 0.9.
	/// </summary>
	public GameObject InstanceLeaderCircle(Transform Parent)
	{
		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitCirclePre);
		obj.transform.SetParent(Parent);
		RectTransform rect_tarans = obj.GetComponent<RectTransform>();
		rect_tarans.localPosition = new Vector3(0f, -220f, 0f);
		rect_tarans.position = new Vector3(rect_tarans.position.x, Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].transform.position.y, rect_tarans.position.z);
		rect_tarans.localScale = new Vector3(0.9f, 0.9f, 1.0f);

		Singleton<UnitChangeV2Object>.Instance.UnitCircle = obj;

		return obj;
	}

	/// <summary>
	/// Every child, inactive ones included, takes the parent's layer. The circle then sits one unit
	/// toward the camera side at local z -1.
	/// </summary>
	public GameObject InstanceGlobalLeaderCircle(Transform Parent)
	{
		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitCirclePre);
		obj.transform.SetParent(Parent);
		Transform[] childs = obj.GetComponentsInChildren<Transform>(true);
		foreach(Transform child in childs)
		{
			child.gameObject.layer = Parent.gameObject.layer;
		}
		obj.transform.localPosition = new Vector3(0f, 0f, -1);

		Singleton<UnitChangeV2Object>.Instance.UnitCircle = obj;

		return obj;
	}

	/// <summary>
	/// Only the circle last stored in UnitCircle is destroyed.
	/// </summary>
	public void DestroyLeaderCircle()
	{
		if(Singleton<UnitChangeV2Object>.Instance.UnitCircle == null)
		{
			return;
		}

		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitCircle);
		Singleton<UnitChangeV2Object>.Instance.UnitCircle = null;
	}

	public GameObject InstanceUnitFormationChange()
	{
		DestroyUnitFormationChange();

		GameObject obj = (GameObject)Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitFormationChangePre);
		obj.transform.SetParent(Singleton<UnitChangeV2Object>.Instance.UnitFormationChangeBase.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

		Singleton<UnitChangeV2Object>.Instance.UnitFormationChange = obj;

		return obj;
	}

	public void DestroyUnitFormationChange()
	{
		if(Singleton<UnitChangeV2Object>.Instance.UnitFormationChange == null)
		{
			return;
		}

		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitFormationChange);
		Singleton<UnitChangeV2Object>.Instance.UnitFormationChange = null;
	}
}
