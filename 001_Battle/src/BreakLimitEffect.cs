/*
 * Plays the limit-break result screen. Init loads the unit image and starts a timed countdown that
 * raises the shown max level in steps. The back button and the tap area stay disabled until the
 * countdown ends. After that, a tap re-enables back handling and destroys the effect object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class BreakLimitEffect : MonoBehaviourCustom 
{
	public UIAssetLoadController unitProxy;
	public Text LimitLevelText;
	public Text Label;
	public Text BreakLimitLevelText;
	public Button NexTapAriea;

	int Unit_id;
	int limitvalue;

	private void Start(){
		// The back button is pressed and re-enabled here because BreakEffectStart disabled it.
		NexTapAriea.OnClickAsObservable().Subscribe (_ => {
			Singleton<BackButtonManager>.Instance.PushBackButton();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
		);
		// Tapping is blocked until BreakEffectStart finishes the countdown.
		NexTapAriea.interactable = false;
	}

	public void test(){
	}

	public void Init(int unit_id,int limitvalue){
		Unit_id = unit_id;

        // Restarting each coroutine by name stops any run left over from an earlier Init on this
        // object.
        StopCoroutine("Download");
        StartCoroutine("Download");

        StopCoroutine("BreakEffectStart");
        StartCoroutine("BreakEffectStart");

		this.limitvalue = limitvalue;

		BreakLimitLevelText.text = "5";

		// Starts five below the new limit; for limitvalue 60 it shows 55.
		LimitLevelText.text = (this.limitvalue-5).ToString();
	}
    private IEnumerator Download() 
	{	
		string unit_id = string.Format("{0:D4}", Unit_id);
		unitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		UnitAssetPath unitAsset = new UnitAssetPath(Unit_id,0);
		unitProxy.LoadWithAlpha (GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset));
		
		yield return 0;
	}
	/// <summary>
	/// Waits 4.2 s, then counts 5 down to 1 every 0.07 s. For limitvalue 60 the level reads 55, 56,
	/// 57, 58, 59 and ends at 60, and then the counter and label are hidden.
	/// </summary>
	private IEnumerator BreakEffectStart(){
		
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds(4.2f);
		int countdown = 5;
		while(countdown >= 1){

			LimitLevelText.text = (limitvalue-countdown).ToString();
			BreakLimitLevelText.text = countdown.ToString();
			yield return new WaitForSeconds(0.07f);
			countdown--;
		}
		LimitLevelText.text = (limitvalue).ToString();
		BreakLimitLevelText.gameObject.SetActive(false);
		Label.gameObject.SetActive(false);
		NexTapAriea.interactable = true;

	}

	private void Update () {
	}
}
