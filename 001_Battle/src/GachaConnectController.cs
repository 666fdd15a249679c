/*
 * Coroutines that fetch the gacha list, draw from a gacha and exchange items with the server, and
 * store the results in GachaDataBase. Each one starts a NetworkManager download and checks IsDone
 * once per frame. It reads the JSON only when Error is null, then runs the caller's callback even
 * if the request failed. When the user's tutorial value equals 38, the list and draw requests
 * switch to the tutorial endpoints. GachaController runs GachaConnect and GetGachaListConnect as
 * coroutines and waits on their callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// ガチャの通信コントローラー
/// </summary>
public class GachaConnectController : SingletonMonoBehaviour<GachaConnectController>
{
	/// <summary>
	/// ガチャの一覧
	/// </summary>
	/// <returns>The gacha list connect.</returns>
	/// <param name="endAction">End action.</param>
	public IEnumerator GetGachaListConnect(Action endAction)
	{
		string baseUrl = "api/gacha/list";
		// This is the same tutorial check as in GachaConnect and sendGuildSystemLog; at 38 the
		// tutorial list endpoint is used instead.
		if(Singleton<GameDataManager>.Instance.userData.Tutorial == 38){
			baseUrl = "api/gacha/tutorial/list";
		}

		using(var data = Singleton<NetworkManager>.Instance.Download(
			Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl)){

			while(!data.IsDone){
				yield return 0;
			}

			// On error this method leaves GachaDataBase untouched, so whatever gacha data was
			// stored before stays in place.
			if(data.Error == null){
				SingletonMonoBehaviour<GachaDataBase>.Instance.SetGachaData(data.JsonData["data"]["gacha"]);
				SingletonMonoBehaviour<GachaDataBase>.Instance.gachaTopModel.SetData(data.JsonData["data"]);
			}
		}

		// Called whether or not the request succeeded; a null endAction is allowed here.
		if(endAction != null){
			endAction();
		}

	}

	/// <summary>
	/// ガチャの一覧(ローカル)
	/// </summary>
	/// <returns>The local gacha list connect.</returns>
	/// <param name="endAction">End action.</param>
	public IEnumerator GetLocalGachaListConnect(Action endAction)
	{
		// Reads a fixed local file instead of the server, and no tutorial switch applies.
		var url = "file://C:/Json/Gacha.json";

		using(var data = Singleton<NetworkManager>.Instance.DownloadLocal(url, true, false)){
			while(!data.IsDone){
				yield return 0;
			}
			if(data.Error == null){
				// In the local file the "gacha" key sits at the root, unlike the server reply,
				// where it sits under "data".
				var json = LitJson.JsonMapper.ToObject(data.Text);
				SingletonMonoBehaviour<GachaDataBase>.Instance.SetGachaData(json["gacha"]);
			}
		}

		// Invoked once the load finishes, whether or not it failed.
		endAction();
	}

	/// <summary>
	/// ガチャチケットと交換
	/// </summary>
	/// <returns>The fairy tear.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="num">Number.</param>
	/// <param name="successAction">Success action.</param>
	/// <param name="endAction">End action.</param>
	public IEnumerator ExchangeFairyTear(int id, int num, Action<string> successAction, Action endAction = null)
	{
		// The loading window opened here is destroyed after the request whatever the result, and
		// before endAction runs.
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		var queryParams = new Dictionary<string,string>();
		queryParams.Add("exchange_id", id.ToString());
		queryParams.Add("num", num.ToString());

		using(var data = Singleton<NetworkManager>.Instance.Download(
			Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/exchange", queryParams, false)){

			while(!data.IsDone){
				yield return 0;
			}

			if(data.Error == null){
				// successAction receives data.message as a string and runs only when the request
				// had no error, so it must not be null on that path.
				successAction(data.JsonData["data"]["message"].ToString());
			}
		}
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		if(endAction != null){
			endAction();
		}
	}

	/// <summary>
	/// ガチャチケット
	/// </summary>
	/// <returns>The connect.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="itemId">Ticket.</param>
	/// <param name="drawType">Draw type.</param>
	/// <param name="endAction">End action.</param>
	public IEnumerator GachaConnect(float exchangeRate,int id,int drawType,int itemId,Action<bool> endAction)
	{
		// チュートリアル1は別apiへ
		Action tutoAction = null;
		var baseUrl = "api/gacha/draw";
		var queryParams = new Dictionary<string,string>();
		// The tutorial draw sends no query parameters and queues TutorialAction to run after the
		// request.
		if(Singleton<GameDataManager>.Instance.userData.Tutorial == 38){
			tutoAction = TutorialAction;
			baseUrl = "api/gacha/tutorial/draw";
		}else{
			queryParams.Add("gid",id.ToString());
			queryParams.Add("draw_type",drawType.ToString());
			queryParams.Add("item_id",itemId.ToString());
		}
		var isSuccess = false;
		// Guild chat sound effects are skipped while the request runs and turned back on after it,
		// whether or not it succeeded.
		Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = true;
		using(var data = Singleton<NetworkManager>.Instance.Download(
			Singleton<GameDataManager>.Instance.GetServerProgramPath() +
			baseUrl,queryParams
			)){

			while(!data.IsDone){
				yield return 0;
			}
			if(data.Error == null){
				SingletonMonoBehaviour<GachaDataBase>.Instance.SetGachaData(data.JsonData["data"]["gacha"]);
				// The caller's exchangeRate is stored with the draw result, and the back button is
				// then disabled for the production that follows.
				SingletonMonoBehaviour<GachaDataBase>.Instance.SetDrawData(exchangeRate,data.JsonData["data"]);
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				isSuccess = true;
			}
		}
		Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = false;

		if(tutoAction != null){
			tutoAction();
		}
		// Always called; the value is true only when the response had no error.
		endAction(isSuccess);

	}

	/// <summary>
	/// Runs after a tutorial draw. It opens a small loading window and sets the tutorial value to
	/// 38 through SetTutorial.
	/// </summary>
	private void TutorialAction(){
		//ロード画面開くように
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<GameDataManager>.Instance.userData.SetTutorial(38);
	}

	private void sendGuildSystemLog(){
		// チュートリアルだと送らない
		if(Singleton<GameDataManager>.Instance.userData.Tutorial == 38){
			return;
		}
		// ギルド未所属の場合は送らない
		if(Singleton<ChatDataBase>.Instance.MyGuild == null){
			return;
		}
		// Pairs each drawn unit with the addUnit entry at the same index. Units past the end of
		// addUnit or missing from UnitMasterData are dropped. The rest are kept only when their
		// rarity is at least 4 and the matching addUnit typeId is 7.
		var list = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Where((draw,index) => {
			if( SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count <= index){
				return false;
			}
			if(! CacheManager.UnitMasterData.ContainsKey(draw.unitId.ToString())){
				return false;
			}
			return CacheManager.UnitMasterData[draw.unitId.ToString()].rarity >= 4 &&
			SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[index].typeId == 7;
		});
		// Sends one GetUnit system log per kept unit to the user's guild, carrying the unit id.
		foreach(var draw in list){
			Singleton<GameChatManager>.Instance.ctrlGuild.SendSystemLog(Singleton<ChatDataBase>.Instance.MyGuild.id.ToString(),GuildChat.LogType.GetUnit,draw.unitId.ToString());
		}
	}
}
