/*
 * Keeps, for one model, at most one GimmickEffectController per ability type and kind. Effect
 * objects are parented under this transform and made to follow the model. SetTransform binds the
 * model once and looks for a descendant named "eff_controller01" to serve as the effect anchor.
 * SetGimmickObj replaces any existing entry for the same key and destroys the old effect. The play
 * and lookup methods do nothing, or return null, when no live entry exists.
 */
using System.Collections.Generic;

using UnityEngine;


public class GimmickController : MonoBehaviour
{
	private const string gimmickobjName = "eff_controller01";

	private Transform modelTransform = null;
	private Transform gimmickObj = null;
	private Vector3 gimmickscale = Vector3.one;

	private Dictionary<MonsterGimmickAbility, Dictionary<int, GimmickEffectController>> gimmickData = new Dictionary<MonsterGimmickAbility, Dictionary<int, GimmickEffectController>>();

	private void OnDestroy()
	{
		gimmickObj = null;
		gimmickData.Clear();
	}

	public void SetTransform(GameObject obj)
	{
		// Only the first model passed in is used, and later calls keep the original binding.
		if (modelTransform != null)
		{
			return;
		}

		modelTransform = obj.transform;

		gimmickObj = null;
		Transform[] objArray = obj.GetComponentsInChildren<Transform>(true);

		// There is no break, so the last matching descendant wins; inactive ones count because
		// includeInactive is true.
		foreach (Transform objects in objArray)
		{
			if (objects.gameObject.name == gimmickobjName)
			{
				gimmickObj = objects;
			}
		}

		if (gimmickObj != null)
		{
			// The anchor's local scale becomes the effect size; it stays at one if no anchor is
			// found.
			gimmickscale = gimmickObj.localScale;
		}
	}

	public void SetGimmickObj(GameObject obj, GameObject model, MonsterGimmickAbility type, int kind)
	{
		if (obj == null)
		{
			return;
		}
		obj.transform.SetParent(this.transform);

		SetTransform(model);

		GimmickEffectController controller = obj.AddComponent<GimmickEffectController>();

		if (gimmickData.ContainsKey(type))
		{
			if (gimmickData[type].ContainsKey(kind))
			{
				GimmickEffectController oldObject = gimmickData[type][kind];
				if (oldObject != null)
				{
					// The old effect is destroyed before its slot is reused, so each type and kind
					// shows only one effect.
					Destroy(oldObject.gameObject);
				}
				gimmickData[type][kind] = controller;
			}
			else
			{
				gimmickData[type].Add(kind, controller);
			}
		}
		else
		{
			Dictionary<int, GimmickEffectController> kindData = new Dictionary<int, GimmickEffectController>();
			kindData.Add(kind, controller);
			gimmickData.Add(type, kindData);
		}

		// Position follows the anchor if one was found, otherwise the model root. Rotation and
		// scale always come from the model root.
		controller.SetEffectTransform(gimmickObj == null ? modelTransform : gimmickObj, modelTransform, gimmickscale);
	}

	public bool GetGimmickContainsKey(MonsterGimmickAbility type, int kind)
	{
		if (gimmickData.ContainsKey(type))
		{
			return gimmickData[type].ContainsKey(kind);
		}
		return false;
	}

	public void PlayEffectAnimation(MonsterGimmickAbility type, int kind, GimmickEffectController.GimmickAnima animatype)
	{
		// The final null check also catches controllers whose object has already been destroyed.
		if (gimmickData.ContainsKey(type) && gimmickData[type].ContainsKey(kind) && gimmickData[type][kind] != null)
		{
			gimmickData[type][kind].PlayAnima(animatype);
		}
	}

	public GameObject GetEffectObj(MonsterGimmickAbility type, int kind)
	{
		if (gimmickData.ContainsKey(type) && gimmickData[type].ContainsKey(kind) && gimmickData[type][kind] != null)
		{
			return gimmickData[type][kind].gameObject;
		}
		return null;
	}
}
