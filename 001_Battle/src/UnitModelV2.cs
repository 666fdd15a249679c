/*
 * Shows one user unit's model on a chosen layer and fades it in from transparent. Start launches
 * CreateUnit and SetFadeIn side by side. CreateUnit puts up a loading icon, waits a few frames and
 * loads the unit and weapon for the user unit id. It then collects the materials of the icon,
 * body, weapon and effect parts, adds a shadow and, for a leader, a leader circle. SetFadeIn and
 * SetFadeOut step the shared CurrentAlpha and write it to every collected material on each step,
 * so materials collected during a fade join it at the current alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UnitModelV2 : MonoBehaviourCustom
{
	/// <summary>
	/// Key into the user unit data, used for the unit master id, the skin id and the first main
	/// weapon.
	/// </summary>
	public long id;

	/// <summary>
	/// Extra frames CreateUnit waits before loading: 0 waits one frame and 3 waits four; any other
	/// value skips the wait entirely.
	/// </summary>
	public int waitFrameCount;

	/// <summary>
	/// Per-instance materials of the loading icon's sprites. They are the only list null-checked
	/// when faded.
	/// </summary>
	private List<Material> LoadingMaterials = new List<Material>();

	/// <summary>
	/// One entry per body renderer, but all entries are the same shared material, so n renderers
	/// give the same material n times.
	/// </summary>
	private List<Material> UnitMaterial = new List<Material>();

	private List<Material> ParticleMaterial = new List<Material>();

	private List<Material> WeaponMaterial = new List<Material>();

	/// <summary>
	/// Alpha shared by both fades and by CreateUnit, which starts each new material at this value
	/// so it matches a fade already in progress.
	/// </summary>
	private float CurrentAlpha;

	private Animator Anim;

	private Animation UnitAnimation;

	private GameObject unitModel;

	/// <summary>
	/// Fade length in seconds. Half of it is also the delay before the fade-in ramp begins.
	/// </summary>
	private float AnimationTime = 0.3f;

	public int layer;

	public bool isLeader;

    private void Start()
	{
		CurrentAlpha = 0f;
		// Both are started by name so that the StopCoroutine calls by the same names elsewhere can
		// stop them.
		StartCoroutine("CreateUnit");
		StartCoroutine("SetFadeIn");
	}

	private void OnDestroy()
	{
		StopCoroutine("CreateUnit");
	}

	private IEnumerator CreateUnit()
	{
		LoadingMaterials.Clear();
		UnitMaterial.Clear();
		ParticleMaterial.Clear();
		WeaponMaterial.Clear();
		UIAssetLoadController load = GetComponent<UIAssetLoadController>();
		if (load == null)
		{
			load = base.gameObject.AddComponent<UIAssetLoadController>();
		}
		load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
		// The icon is parented here and raised one unit. Each of its sprites gets the display
		// layer and starts at the current alpha.
		GameObject loadingIcon = load.MakeAssetLoadingObj(load.LoadUIsize, base.transform);
		loadingIcon.transform.localPosition += new Vector3(0f, 1f, 0f);
		Transform[] children = loadingIcon.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children)
		{
			child.gameObject.layer = layer;
			SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				sr.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, CurrentAlpha);
				LoadingMaterials.Add(sr.GetComponent<Renderer>().material);
			}
		}
		if (waitFrameCount == 0)
		{
			yield return 0;
		}
		else if (waitFrameCount == 1)
		{
			yield return 0;
			yield return 0;
		}
		else if (waitFrameCount == 2)
		{
			yield return 0;
			yield return 0;
			yield return 0;
		}
		else if (waitFrameCount == 3)
		{
			yield return 0;
			yield return 0;
			yield return 0;
			yield return 0;
		}
		List<int> basicIds = new List<int>();
		basicIds.Add((int)UnitAnimName.Run);
		UnitAssetPath unitAsset = new UnitAssetPath(Singleton<GameDataManager>.Instance.userUnitData.Data[id].unitDM.id, Singleton<GameDataManager>.Instance.userUnitData.Data[id].skin_id);
		// With no first main weapon (id 0), 0 is passed. Otherwise that user weapon id is looked
		// up to get its weapon master id.
		UnitAndWeapon unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndWeapon(unitAsset, (Singleton<GameDataManager>.Instance.userUnitData.Data[id].main_weapon_ids[0] != 0) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<GameDataManager>.Instance.userUnitData.Data[id].main_weapon_ids[0]].weapon_id : 0, basicIds, true, true, base.gameObject);
		while (!unit.IsDone)
		{
			yield return 0;
		}
		// On timeout the coroutine ends here, so the loading icon stays and no shadow or leader
		// circle is made.
		if (unit.IsTimeout)
		{
			yield break;
		}
		unitModel = unit.UnitObj;
		unitModel.transform.parent = base.transform;
		// The model is parked at (100,100,0) while its parts are recoloured and moved to the
		// origin one frame later.
		unitModel.transform.localPosition = new Vector3(100f, 100f, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		// Scale grows by 1.13 and x is forced positive, e.g. x −1 becomes 1.13 and y 1 becomes
		// 1.13; z is set to 1.
		unitModel.transform.localScale = new Vector3(System.Math.Abs(unitModel.transform.localScale.x * 1.13f), unitModel.transform.localScale.y * 1.13f, 1f);
		Singleton<UnitLoader>.Instance.SetWeapon(unitModel, Singleton<GameDataManager>.Instance.userUnitData.Data[id].unitDM.id, layer);
		UnitAnimation = unitModel.GetComponent<Animation>();
		Anim = unitModel.GetComponent<Animator>();
		if (Anim != null)
		{
			Anim.SetBool("WorldSpaceEffect", false);
		}
		Material PlayerMat = null;
		Material WeaponMat = null;
		Transform[] modelChildren = unitModel.GetComponentsInChildren<Transform>(true);
		// Every part gets the display layer and is sorted by name. 'UniqueEff' parts with a
		// particle system or sprite join the effect group, 'weapon' renderers the weapon group,
		// and any other renderer the body group.
		foreach (Transform modelChild in modelChildren)
		{
			modelChild.gameObject.layer = layer;
			if (modelChild.name.HasString("UniqueEff"))
			{
				ParticleSystem ps = modelChild.GetComponent<ParticleSystem>();
				SpriteRenderer sr = null;
				if (ps == null)
				{
					sr = modelChild.GetComponent<SpriteRenderer>();
				}
				if (!(ps == null) || !(sr == null))
				{
					Material mat = (ps == null) ? sr.material : ps.GetComponent<Renderer>().material;
					mat.SetColor("_Color", new Color(1f, 1f, 1f, CurrentAlpha));
					ParticleMaterial.Add(mat);
				}
			}
			else if (modelChild.name.HasString("weapon") && WeaponMaterial != null && modelChild.GetComponent<Renderer>() != null && modelChild.GetComponent<Renderer>().material != null)
			{
				// The first weapon renderer's own material is tinted grey at the current alpha and
				// then assigned to every later weapon renderer, so one material drives them all.
				if (WeaponMat == null)
				{
					WeaponMat = modelChild.GetComponent<Renderer>().material;
					WeaponMat.color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
				}
				else
				{
					modelChild.GetComponent<Renderer>().material = WeaponMat;
				}
				WeaponMaterial.Add(WeaponMat);
			}
			else if (UnitMaterial != null && modelChild.GetComponent<Renderer>() != null && modelChild.GetComponent<Renderer>().material != null)
			{
				if (PlayerMat == null)
				{
					PlayerMat = modelChild.GetComponent<Renderer>().material;
					PlayerMat.color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
				}
				else
				{
					modelChild.GetComponent<Renderer>().material = PlayerMat;
				}
				UnitMaterial.Add(PlayerMat);
			}
		}
		yield return 0;
		unitModel.transform.localPosition = Vector3.zero;
		// The shadow goes under the model's child named "shadow", one unit toward the camera on z.
		GameObject ShadowInstance = (GameObject)Object.Instantiate(Singleton<UnitChangeV2Object>.Instance.UnitShadowPre);
		ShadowInstance.transform.SetParent(unitModel.transform.FindChild("shadow"));
		ShadowInstance.transform.localPosition = new Vector3(0f, 0f, -1f);
		ShadowInstance.transform.localScale = Vector3.one;
		ShadowInstance.layer = layer;
		load.DestroyAssetLoadParentObj();
		SetLeaderIcon();
	}

	public void SetLeaderIcon()
	{
		// Restarting by name keeps a single waiting copy when this is called repeatedly.
		StopCoroutine("SetLeaderIconCoroutine");
		StartCoroutine("SetLeaderIconCoroutine");
	}

	private IEnumerator SetLeaderIconCoroutine()
	{
		// Waits until CreateUnit has set the model. If loading timed out, this keeps waiting.
		while (unitModel == null)
		{
			yield return 0;
		}
		if (isLeader)
		{
			Singleton<UnitChangeV2Instance>.Instance.InstanceGlobalLeaderCircle(unitModel.transform);
		}
	}

	public IEnumerator SetFadeIn()
	{
		StopCoroutine("SetFadeOut");
		// With AnimationTime 0.3 the ramp starts after 0.15 seconds.
		yield return new WaitForSeconds(AnimationTime / 2f);
		if (Anim != null)
		{
			Anim.SetBool("UniqueEff_off", false);
		}
		// Step per iteration: at a target of 60 fps, 1 / 0.3 / 60 ≈ 0.0556, so about 18 steps
		// reach full opacity.
		float dif = 1f / AnimationTime / (float)Application.targetFrameRate;
		while (true)
		{
			CurrentAlpha += dif;
			for (int j = 0; j < LoadingMaterials.Count; j++)
			{
				if (!(LoadingMaterials[j] == null))
				{
					LoadingMaterials[j].color = new Color(1f, 1f, 1f, CurrentAlpha);
				}
			}
			for (int i = 0; i < UnitMaterial.Count; i++)
			{
				UnitMaterial[i].color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
			}
			for (int k = 0; k < WeaponMaterial.Count; k++)
			{
				WeaponMaterial[k].color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
			}
			for (int l = 0; l < ParticleMaterial.Count; l++)
			{
				ParticleMaterial[l].SetColor("_Color", new Color(1f, 1f, 1f, CurrentAlpha));
			}
			// The values are written before the check, so the last in-loop alpha can pass 1
			// slightly; the passes below then set exactly 1.
			if (CurrentAlpha >= 1f)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		for (int m = 0; m < LoadingMaterials.Count; m++)
		{
			if (!(LoadingMaterials[m] == null))
			{
				LoadingMaterials[m].color = new Color(1f, 1f, 1f, 1f);
			}
		}
		for (int n = 0; n < UnitMaterial.Count; n++)
		{
			UnitMaterial[n].color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		for (int num = 0; num < WeaponMaterial.Count; num++)
		{
			WeaponMaterial[num].color = new Color(0.5f, 0.5f, 0.5f, 1f);
		}
		for (int num2 = 0; num2 < ParticleMaterial.Count; num2++)
		{
			ParticleMaterial[num2].SetColor("_Color", new Color(1f, 1f, 1f, 1f));
		}
	}

	public IEnumerator SetFadeOut()
	{
		StopCoroutine("SetFadeIn");
		// Same step size as fade-in, but with no initial delay.
		float dif = 1f / AnimationTime / (float)Application.targetFrameRate;
		if (Anim != null)
		{
			Anim.SetBool("UniqueEff_off", true);
		}
		while (true)
		{
			CurrentAlpha -= dif;
			for (int j = 0; j < LoadingMaterials.Count; j++)
			{
				if (!(LoadingMaterials[j] == null))
				{
					LoadingMaterials[j].color = new Color(1f, 1f, 1f, CurrentAlpha);
				}
			}
			for (int i = 0; i < UnitMaterial.Count; i++)
			{
				UnitMaterial[i].color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
			}
			for (int k = 0; k < WeaponMaterial.Count; k++)
			{
				WeaponMaterial[k].color = new Color(0.5f, 0.5f, 0.5f, CurrentAlpha);
			}
			for (int l = 0; l < ParticleMaterial.Count; l++)
			{
				ParticleMaterial[l].SetColor("_Color", new Color(1f, 1f, 1f, CurrentAlpha));
			}
			// As with fade-in, the last step can go below 0, so the passes below set exactly 0.
			if (CurrentAlpha <= 0f)
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		for (int m = 0; m < LoadingMaterials.Count; m++)
		{
			if (!(LoadingMaterials[m] == null))
			{
				LoadingMaterials[m].color = new Color(1f, 1f, 1f, 0f);
			}
		}
		for (int n = 0; n < UnitMaterial.Count; n++)
		{
			UnitMaterial[n].color = new Color(0.5f, 0.5f, 0.5f, 0f);
		}
		for (int num = 0; num < WeaponMaterial.Count; num++)
		{
			WeaponMaterial[num].color = new Color(0.5f, 0.5f, 0.5f, 0f);
		}
		for (int num2 = 0; num2 < ParticleMaterial.Count; num2++)
		{
			ParticleMaterial[num2].SetColor("_Color", new Color(1f, 1f, 1f, 0f));
		}
	}

	public void SetUnitAnimation(string animName)
	{
		// Does nothing until CreateUnit has found the model's Animation component.
		if (!(UnitAnimation == null))
		{
			UnitAnimation.Play(animName);
		}
	}

	public void ResetUnitModel()
	{
		StopCoroutine("CreateUnit");
		// Every child is destroyed, including the model, icon and shadow; CreateUnit clears the
		// material lists and builds everything again.
		foreach (Transform item in base.gameObject.transform)
		{
			Destroy(item.gameObject);
		}
		StartCoroutine("CreateUnit");
	}

}
