using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaOneController : GachaControllerBase
{
	private GachaDetailModel data;
	private bool isNext;
	private IDisposable tapDispose;

	/// <summary>
	/// data must be set before the coroutine reads data.isTicket.
	/// </summary>
	public void StartProduction(GachaDataModel gacha, GachaDetailModel _data, Action endAction)
	{
		data = _data;
		SetAnimator();
		StartCoroutine(StartOneProductionCoroutine(endAction));
	}

	/// <summary>
	/// Single-draw sequence: BackAnim phases 1 to 4, each gated by a tap, then the UI is restored
	/// and endAction runs.
	/// </summary>
	private IEnumerator StartOneProductionCoroutine(Action endAction)
	{
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		StopAllGachaSe();
		yield return StartCoroutine(LoadAsset(true, data.isTicket));
		// Disposes the earlier tap subscription so repeated runs do not stack handlers.
		if (tapDispose != null) tapDispose.Dispose();
		tapDispose = nextTapArea.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => isNext = true).AddTo(this);
		// The back button stays off until the end of the sequence turns it on again.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		nextTapArea.SetActive(true);
		SetMainUI(false);
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 1);
		BackAnim.SetInteger(BackAnimParams.GachaTypeFlag.ToString(), 1);

		// Only the first drawn unit is read, so drawUnit needs at least one entry.
		DrawUnit unit = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0];
		int rarity = CacheManager.UnitMasterData[unit.unitId.ToString()].rarity;
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(false, GetProductRarity(), FairyModelObject);
		// float.MaxValue means wait for a tap with no timeout.
		yield return StartCoroutine(WaitTap(float.MaxValue));
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 2);
		gachaSe[CriSoundModel.GachaSe.ga0009] = Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0009);
		GameObject fairyObj = SingletonMonoBehaviour<GachaAssetLoader>.Instance.FairyObj;
		if (fairyObj != null)
		{
			Animation anim = fairyObj.GetComponent<Animation>();
			string animName = GachaAssetLoader.FairyAnimType.OneStart.ToString();
			anim.Play(animName);
			// Waits for the clip length or a tap, whichever comes first.
			yield return StartCoroutine(WaitTap(anim[animName].length));
		}
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
		StopAllGachaSe();

		ChangeDoorTex(rarity);
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 3);
		// isNewUnit is true only when the first addUnit entry has typeId 7; an empty list gives
		// false.
		bool isNewUnit = SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count > 0 && SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].typeId == 7;
		SetRarityObjActive(rarity, isNewUnit);
		SetCVText(unit.unitId);
		yield return StartCoroutine(WaitTap(float.MaxValue));
		RarityObjOff();
		DeleteUnitModel();
		ChangeDoorTex(2);
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 4);

		yield return StartCoroutine(GachaResult(isNewUnit));

		StopAllGachaSe();
		nextTapArea.SetActive(false);
		SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>().ProductionEnd();
		Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(true);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		if (endAction != null) endAction();
	}

	/// <summary>
	/// isNext is cleared first so a tap from an earlier phase cannot skip this wait. Time.time is
	/// scaled time, so a zero timeScale stalls timed waits.
	/// </summary>
	private IEnumerator WaitTap(float limitTime)
	{
		isNext = false;
		float startTime = Time.time;
		while (!isNext && Time.time - startTime < limitTime)
		{
			yield return 0;
		}
	}

	private IEnumerator GachaResult(bool isNewUnit)
	{
		string message;
		if (isNewUnit)
		{
			message = "新たに1人が仲間に加わりました！\n";
		}
		else
		{
			// An empty addUnit list reports zero items instead of throwing.
			int oracleNum = SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count > 0 ? SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].count : 0;
			message = "1人の仲間が妖精の涙を\n合計" + oracleNum + "個手に入れました！\n";
		}
		message += "<color=orange>";
		if (SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRateFlg)
		{
			message += "\n※キャンペーンにより取得量が" + SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRate + "倍になっています！";
		}
		message += "\n※妖精の涙はユニットを\n限界突破させるアイテムです。</color>";
		bool isPopEnd = false;
		GachaPopupController ctrlPopup = SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();
		GameObject oraclePopup = ctrlPopup.MakeOraclePopup(message, () => isPopEnd = true);
		// Waits for both the close callback and the popup object's destruction.
		while (!isPopEnd || oraclePopup != null)
		{
			yield return 0;
		}
		if (SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList.Count > 0)
		{
			bool isOmakeEnd = false;
			GameObject omakePopup = MakeOmakePopup(() => isOmakeEnd = true);
			while (!isOmakeEnd || omakePopup != null)
			{
				yield return 0;
			}
		}
		SetMainUI(true);
	}

	private void SetMainUI(bool isOn)
	{
		TopFlag.SetBool("TopFlag", isOn);
		TopFlag.SetBool("BgFlag", isOn);
		MainUIRootAnimator.SetBool("TopFlag", isOn);
		GachaMainUIController ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		if (ctrlMainUI != null) ctrlMainUI.SetActivePickup(isOn);
	}
}
