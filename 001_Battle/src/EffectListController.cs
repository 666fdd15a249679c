/*
 * Builds the effect list screen from EnchantData. Entries with IsAlways go under EffectContent and
 * the rest go under BattleEffectContent, and each list has its own empty-state placeholder. Init
 * also registers the back action. If SetOtherControllDetail was called first, that action closes
 * through the OtherUnitDetailController path; otherwise it closes through the singleton unit
 * detail managers. Both paths put up a collider, rebuild the unit detail main view, wait 0.3
 * seconds and then destroy this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class EffectListController : MonoBehaviour
{

	public List<UnitEnchantDetail> EnchantData = new List<UnitEnchantDetail>();

	public GameObject EffectListBasePre;

	public GameObject EffectContent;
	public GameObject BattleEffectContent;

	public GameObject EffectEmpty;
	public GameObject BattleEffectEmpty;

	public Animator Anim;

	//from OtherUnitDetailController
	private OtherUnitDetailController CtrlOtherDetail;

	/// <summary>
	/// Must be called before Init, because Init reads CtrlOtherDetail both to choose the closing
	/// path and to hand SetBackButton to the other detail's data.
	/// </summary>
	public void SetOtherControllDetail(OtherUnitDetailController data)
	{
		CtrlOtherDetail = data;
	}


	public void Init()
	{
		// In the gacha scene the UI back button is turned on here, and either closing coroutine
		// turns it off again.
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
		}

		bool TogleFlag = false;
		bool BatleTogle = false;
		foreach (UnitEnchantDetail data in EnchantData)
		{
			if(data.IsAlways)
			{
				var baseInstance = InstanceBase(EffectContent.transform).GetComponent<EffectListBaseController>();
				baseInstance.Data = data;
				baseInstance.Init();
				TogleFlag = true;
			}
			else
			{
				var baseInstance = InstanceBase(BattleEffectContent.transform).GetComponent<EffectListBaseController>();
				baseInstance.Data = data;
				baseInstance.Init();
				BatleTogle = true;
			}
		}

		// Each placeholder shows only when no entry went to its list, so an empty EnchantData
		// shows both.
		if(TogleFlag)
		{
			EffectEmpty.SetActive(false);
		}
		else
		{
			EffectEmpty.SetActive(true);
		}

		if (BatleTogle)
		{
			BattleEffectEmpty.SetActive(false);
		}
		else
		{
			BattleEffectEmpty.SetActive(true);
		}

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			if(CtrlOtherDetail != null)
			{
				StartCoroutine("OtherBackButtonCoroutine");
			}
			else
			{
				StartCoroutine("BackButtonCoroutine");
			}
			
		});


		if(CtrlOtherDetail != null)
		{
			// Routes the other detail screen's own back button to this list's closing path as
			// well.
			CtrlOtherDetail.CtrlData.BackButtonAction = new Action(SetBackButton);
		}
		
	}


	private void SetBackButton()
	{
		StartCoroutine("OtherBackButtonCoroutine");
	}


	private IEnumerator BackButtonCoroutine()
	{
		// Back input is disabled and a collider is put up for the 0.3 second transition; both are
		// undone just before this object is destroyed.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();

		//------ back buttonManager reset ------
		Singleton<UnitDetailDataV2>.Instance.BackButtonCount--;

		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
		}
		Anim.SetBool("EffectListSceneFlag", false);

		// The main detail view is rebuilt here, and InitNoOwnUnit is used when isNotOwnUnit is
		// set.
		Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
		if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit)
		{
			Singleton<UnitDetailMainControllerV2>.Instance.InitNoOwnUnit();
		}
		else
		{
			Singleton<UnitDetailMainControllerV2>.Instance.Init();
		}
		Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);

		yield return new WaitForSeconds(.3f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

		Destroy(this.gameObject);
	}




	private IEnumerator OtherBackButtonCoroutine()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		CtrlOtherDetail.CtrlInstance.InstanceUnitDetailCollider();
		//------ back buttonManager reset ------
		if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
		{
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
		}
		Anim.SetBool("EffectListSceneFlag", false);


		OtherUnitDetailMainController mainCtrl = CtrlOtherDetail.CtrlInstance.InstanceUnitDetailMain().GetComponent<OtherUnitDetailMainController>();
		CtrlOtherDetail.SetOtherUnitDetailMainController(mainCtrl);
		mainCtrl.CtrlDetail = CtrlOtherDetail;
		mainCtrl.Init();
		mainCtrl.SetSceneAnimation(6);

		yield return new WaitForSeconds(.3f);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		CtrlOtherDetail.CtrlInstance.DestroyUnitDetailCollider();

		Destroy(this.gameObject);


		
	}





	private GameObject InstanceBase(Transform parent)
	{
		// Each row is parented under the given content and its RectTransform is reset with a unit
		// scale.
		GameObject instance = Instantiate(EffectListBasePre) as GameObject;

		instance.transform.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);

		return instance;
	}
}
