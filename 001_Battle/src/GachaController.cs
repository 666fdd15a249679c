/*
 * Runs the draw screen's production. It sends the draw request, waits for it, then hands the
 * stored gacha entry and draw details to the single-draw, ten-draw or tutorial production
 * component on the same GameObject. StartProduction stores the GachaDetailModel before starting
 * the coroutine, because the coroutine reads it throughout. On a failed draw the coroutine reloads
 * the gacha list and returns the screen to the shop state instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// ガチャ画面コントローラー
/// </summary>
public class GachaController : SingletonMonoBehaviour<GachaController>
{
	private GachaDetailModel data;
	private GachaOneController ctrlGacha1;
	private Gacha10Controller ctrlGacha10;
	private TutoGachaController ctrlTutoGacha;
	/// <summary>
	/// 演出開始
	/// </summary>
	/// <param name="ticketId">Ticket identifier.</param>
	/// <param name="_data">Data.</param>
	/// <param name="endAction">End action.</param>
	public void StartProduction(int ticketId,GachaDetailModel _data,Action endAction,bool isTutorial = false)
	{
		data = _data;
		// Components are looked up on the first call and reused on later calls.
		ctrlGacha1 = ctrlGacha1 ?? gameObject.GetComponent<GachaOneController>();
		ctrlGacha10 = ctrlGacha10 ?? gameObject.GetComponent<Gacha10Controller>();
		ctrlTutoGacha = ctrlTutoGacha ?? gameObject.GetComponent<TutoGachaController>();
		StartCoroutine(StartProductionCoroutine(ticketId,endAction,isTutorial));

	}

	private IEnumerator StartProductionCoroutine(int ticketId,Action endAction,bool isTutorial)
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<BackButtonManager>.Instance.ButtonListClear();
		// Both flags are set by the GachaConnect callback; the loop below checks them each frame
		// because the request runs as a separate coroutine.
		bool isConnectEnd = false;
		bool isSuccess = false;

		SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(false);
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		// Read before the draw request, whose success path calls SetGachaData again.
		var tempGachaData = SingletonMonoBehaviour<GachaDataBase>.Instance.gachaData[data.gachaId];
		StartCoroutine(SingletonMonoBehaviour<GachaConnectController>.Instance.GachaConnect(data.exchangeRate,data.gachaId,(int)data.drawType,ticketId,
			(success) => {
				isSuccess = success;
				isConnectEnd = true;
			}));
		while(!isConnectEnd){
			yield return 0;
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if(!isSuccess){
			// Failure path: the list is reloaded, the code waits until no popup is open, then the
			// production UI is closed and the shop header and back button are restored.
			yield return StartCoroutine(SingletonMonoBehaviour<GachaConnectController>.Instance.GetGachaListConnect(() => {
			}));
			//ポップアップが早く閉じずにガチャを引いた際のエラー対応
			//すこしポップアップが閉じれるくまで待つ
			while(Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null){
				yield return null;
			}
			var ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
			ctrlMainUI.ProductionEnd();
			Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(true);
			Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Shop);
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
			yield break;
		}

		if(isTutorial){
			// 新チュートリアルはここで呼ばないのでこっちで呼ぶ
			yield return StartCoroutine(ctrlTutoGacha.SetStart());
			Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.TutorialManagerPre);
			Singleton<AdventureController>.Instance.ctrlData.isNotActiveLoader = true;
			Singleton<TutorialController>.Instance.Init();
			// Waits for the adventure loader to finish, then three more frames, before handing
			// ctrlTutoGacha.StartProduction over as the play action; endAction is not used on this
			// path.
			while(!Singleton<AdventureController>.Instance.ctrlAdvLoad.LoadComplete){
				yield return 0;
			}
			yield return 0;
			yield return 0;
			yield return 0;
			Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
			Singleton<AdventureController>.Instance.ctrlData.PlayAction = ctrlTutoGacha.StartProduction;
		}else if(data.drawType == GachaDetailType.One ||
			data.drawType == GachaDetailType.PayOne)
		{
			// One and PayOne use the single-draw production, Ten and PayTen the ten-draw one; any
			// other drawType starts no production after a successful draw.
			ctrlGacha1.StartProduction(tempGachaData,data,endAction);

		}else if(data.drawType == GachaDetailType.Ten ||
			data.drawType == GachaDetailType.PayTen)
		{
			ctrlGacha10.StartProduction(tempGachaData,data,endAction);
		}

	}
}
