/*
 * Shared base for the gacha production controllers. SetAnimator copies scene references from
 * GachaMainUIController into protected fields and resets the cached production rarity, so it must
 * run before the helpers that use those objects. LoadAsset registers asset paths with
 * GachaAssetLoader, starts the loads, drives a weighted loading bar and waits for every part,
 * including the subclass's GetProductUnit hook. The other helpers read drawUnit from GachaDataBase
 * and UnitMasterData from CacheManager. From these they pick rarity effects, door textures, job
 * icons, names and bonus popups for the drawn units.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャコントローラーの継承元
/// </summary>
public class GachaControllerBase : MonoBehaviour
{
	//アニメーションパラメーター
	protected enum BackAnimParams : int
	{
		/// <summary>
		/// Values are numbered in order from 0 to 4.
		/// </summary>
		PhaseFlag = 0,
		GachaTypeFlag,
		TapSkipFlag,
		NextTapFlag,
		DuplicationFlag,
	}

	//ガチャSE再生管理用
	protected Dictionary<CriSoundModel.GachaSe,CriAtomExPlayback?> gachaSe = new Dictionary<CriSoundModel.GachaSe, CriAtomExPlayback?>();

	/// <summary>
	/// Instance of the drawn unit's model; SkipUnitModelColor greys it and DeleteUnitModel destroys
	/// it.
	/// </summary>
	protected GameObject unitModel;
	protected GameObject UnitModelObject;
	protected GameObject RarityObject;
	protected GameObject Rarity01Object;
	protected GameObject Rarity02Object;
	protected GameObject Rarity03Object;
	protected GameObject Rarity04Object;
	protected GameObject Rarity05Object;
	protected GameObject Rarity06Object;

	protected GameObject RightDoorObj;
	protected GameObject LeftDoorObj;

	protected GameObject JobIconObj;
	protected GameObject JobLogoObj;
	protected GameObject UnitNameObj;
	protected GameObject CVObj;

	protected GameObject nextTapArea;

	protected GameObject RoomParent;
	protected GameObject EnsyutsuParent;
	protected GameObject BackgroundParent;

	protected GameObject SingleUnitObj;
	protected GameObject SingleUnitWords;

	protected GameObject FairyModelObject;

	//スタートアイテムWindow
	protected GameObject ItemObject;
	protected GameObject ItemObject10;

	protected GameObject TicketObject;
	protected GameObject ItemModelObject;
	protected GameObject FairyText;

	protected Animator BackAnim;
	protected Animator TopFlag;
	protected Animator MainUIRootAnimator;
	protected Animator NextFlag;
	protected Button AllSkipButton;

	/// <summary>
	/// Cached production rarity; 0 means it has not yet been chosen for the current draw.
	/// </summary>
	private int productRarity = 0;

	protected void SetAnimator()
	{
		var anim = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		this.TopFlag = anim.anim;
		this.MainUIRootAnimator = anim.UIRootAnim;
		this.BackAnim = anim.BackAnim;
		this.nextTapArea = anim.nextTapArea;
		this.RoomParent = anim.RoomParent;
		this.EnsyutsuParent = anim.EnsyutsuParent;
		this.BackgroundParent = anim.BackgroundParent;
		this.SingleUnitObj = anim.SingleUnitObj;
		this.SingleUnitWords = anim.SingleUnitWords;
		this.FairyModelObject = anim.FairyModelObject;
		this.UnitModelObject = anim.UnitModelObject;
		this.RarityObject = anim.RarityObject;
		this.Rarity01Object = anim.Rarity01Object;
		this.Rarity02Object = anim.Rarity02Object;
		this.Rarity03Object = anim.Rarity03Object;
		this.Rarity04Object = anim.Rarity04Object;
		this.Rarity05Object = anim.Rarity05Object;
		this.Rarity06Object = anim.Rarity06Object;
		this.RightDoorObj = anim.RightDoorObj;
		this.LeftDoorObj = anim.LeftDoorObj;
		this.ItemObject = anim.ItemObject;
		this.ItemObject10 = anim.ItemObject10;
		this.TicketObject = anim.TicketObject;
		this.ItemModelObject = anim.ItemModelObject;
		this.FairyText = anim.FairyText;
		this.JobIconObj = anim.JobIconObj;
		this.JobLogoObj = anim.JobLogoObj;
		this.UnitNameObj = anim.UnitNameObj;
		this.CVObj = anim.CVObj;
		this.AllSkipButton = anim.AllSkipButton;
		// Must come after the RarityObject assignment above, because SetSortingLayer reads
		// RarityObject.
		this.SetSortingLayer();
		// Reset so that the next draw rolls its production rarity afresh.
		this.productRarity = 0;
	}

	/// <summary>
	/// ガチャSE全停止
	/// </summary>
	protected void StopAllGachaSe(){
		foreach(var criPlayback in gachaSe.Values){
			// Entries may hold null; only handles with a value are stopped, and then the map is
			// emptied.
			if(criPlayback != null){
				criPlayback.Value.Stop();
			}
		}
		gachaSe.Clear();
	}

	/// <summary>
	/// Rarityのプロパティ類を取得し、並びを変える
	/// </summary>
	protected void SetSortingLayer(){
		// Inactive children are included, so effects that are hidden now also get OrderInLayer 2.
		var sorting = RarityObject.GetComponentsInChildren<SortingLayer>(true);
		foreach(var sortLayer in sorting){
			sortLayer.OrderInLayer = 2;
		}
	}

	/// <summary>
	/// ガチャのJob一覧を返す
	/// </summary>
	/// <returns>The job list.</returns>
	protected List<int> GetJobList(){
		var JobList = new List<int>();
		// Job ids follow drawUnit order, one per drawn unit; each unit id is looked up in
		// UnitMasterData without a ContainsKey check.
		for(int i = 0; i < SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count; i++){
			int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.ElementAt(i).unitId;
			int job = CacheManager.UnitMasterData[unitId.ToString()].job_id;
			JobList.Add(job);
		}
		return JobList;
	}

	/// <summary>
	/// ドロップしたユニットをレアリティ順に
	/// </summary>
	/// <returns>The sort rarity.</returns>
	protected List<int> GetSortRarity(){
		var rarityList = new List<int>();
		for(int i = 0; i < SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count; i++){
			int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.ElementAt(i).unitId;
			int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;
			rarityList.Add(rarity);
		}
		// An ascending sort followed by Reverse gives descending order; for example, rarities 3,
		// 2, 4 become 4, 3, 2.
		rarityList.Sort();
		rarityList.Reverse();
		return rarityList;
	}

	/// <summary>
	/// 一番高レアリティを取得
	/// </summary>
	/// <returns>The draw unit max raritiy.</returns>
	protected int GetDrawUnitMaxRaritiy(){
		// Starting at 0 means an empty drawUnit returns 0.
		var tempRarity = 0;
		for(int i = 0; i < SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count; i++){
			int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.ElementAt(i).unitId;
			int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;
			if(rarity > tempRarity){
				tempRarity = rarity;
			}
		}
		return tempRarity;
	}

	/// <summary>
	/// Chooses the rarity the production shows, which can be lower than the best unit actually
	/// drawn. The result is cached until SetAnimator resets it, so the two calls in LoadAsset get
	/// the same value.
	/// </summary>
	public int GetProductRarity(){
		if(productRarity != 0){
			return productRarity;
		}
		var maxRarity = GetDrawUnitMaxRaritiy();

		switch(maxRarity){
			case 2://白枠の時演出変えないので★2は演出★2決定
				productRarity = 2;
				break;
			case 3:// ★3が出る時は低確率で★2の演出
				// Range(0,1000) returns 0 to 999, so values below 260 (26%) show the ★2 production
				// and the other 74% show ★3.
				var rand = UnityEngine.Random.Range(0,1000);
				if(rand < 260){
					productRarity = 2;
				}else{
					productRarity = 3;
				}
				break;
			case 4:
				// ★4の出る時は低確率で★2, 中確率で★3 の演出
				var noLimitRand = UnityEngine.Random.Range(0,1000);
				if(noLimitRand < 60){
					productRarity = 2;
				}else if(noLimitRand < 310){
					productRarity = 3;
				}else{
					productRarity = 4;
				}
				break;

		}
		// A max rarity other than 2, 3 or 4 leaves productRarity at 0, so 0 is returned and the
		// roll is tried again on the next call.
		return productRarity;
	}

	/// <summary>
	/// Hook for subclasses; LoadAsset calls it before any asset paths are set.
	/// </summary>
	protected virtual void SetProductUnitList(){
	}

	/// <summary>
	/// LoadAsset waits until the endAction passed here is invoked, so an override must call it.
	/// </summary>
	protected virtual void GetProductUnit(Action endAction){
	}

	/// <summary>
	/// Progress counters read by CtrlLoadingBar: loadCount grows with unit bundle progress, and
	/// voiceLoadCount grows with voice progress scaled by Weight*10.
	/// </summary>
	private float loadCount = 0;
	private float voiceLoadCount = 0;
	const int Weight = 10;
	/// <summary>
	/// ロード進捗
	/// </summary>
	/// <returns>The loading bar.</returns>
	/// <param name="max">Max.</param>
	private IEnumerator CtrlLoadingBar(int max)
	{
		while(true){
			// With Weight 10, ten drawn units and five asset paths, max is 10 + 10*10*10 + 5*10 =
			// 1060. The bar fills as the loader progress plus both counters approach that total,
			// and the loop ends once the ratio reaches 1.
			var par = (SingletonMonoBehaviour<GachaAssetLoader>.Instance.Progress() + loadCount + voiceLoadCount) / max;
			Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView((float)par);
			if(par >= 1f) { break; }
			yield return 0;
		}
	}

	/// <summary>
	/// アセットのロード
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="isSingle">If set to <c>true</c> is single.</param>
	protected IEnumerator LoadAsset(bool isSingle,bool isTicket)
	{
		// ロード終了フラグ調べる
		var isPunitLoadEnd = false;
		var isUnitBundleLoadEnd = false;
		var isVoiceEnd = false;
		var isRarityEnd = false;
		var isFairyRarityEnd = false;
		var isAssetLoadEnd = false;

		// Counters are reset so that progress from a previous draw does not carry into this bar.
		loadCount = 0;
		voiceLoadCount = 0;
		Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(false);

		//ガチャアイテム出現のウィンドウ表示
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeMidlleLoadingWindow();

		// AssetLoaderにガチャの情報を教えて引いたユニットのアイコンをDLコルーチン
		var drawUnitList = SingletonMonoBehaviour<GachaDataBase>.Instance.GetDrawUnitIdList();
	
		// Paths from a previous draw are cleared before this draw's paths are registered below.
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.ClearPath();

		// ガチャ演出の排出ユニット取得
		SetProductUnitList();
		//ガチャ演出の職Texのパスを取る
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetJobIconTexPath(GetJobList());
		//ガチャ演出の職Text_Sprのパスを取る
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetJobLogoTexPath(GetJobList());
		//最高レアリティのパスを取る
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetMaxRarityPath(GetProductRarity());
		//ソートしたレアリティの妖精取得
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetEnsyutuFairyPath(GetSortRarity());
		//ソートしたレアリティのマテリアル取得
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetFairyImageMaterialsPath(GetSortRarity());
		//ガチャ演出のプレハブのパスを取る
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetProductionPath(isSingle,isTicket);

		// Started only after every Set...Path call above, so the loader has the full path list.
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.AllLoadCoroutine());
		// ドロップユニットのロード
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadDrawUnitTex(() =>{
			isAssetLoadEnd = true;
		});

		// One frame passes before the bar's max is computed from assetLoadPathList.Count.
		yield return 0;
		StartCoroutine(CtrlLoadingBar(drawUnitList.Count + drawUnitList.Count*Weight*10 + SingletonMonoBehaviour<GachaAssetLoader>.Instance.assetLoadPathList.Count*Weight));

		// Waits until the loader's loadCount reaches the number of registered paths before
		// starting the unit, job, rarity and fairy loads.
		while(SingletonMonoBehaviour<GachaAssetLoader>.Instance.assetLoadPathList.Count > SingletonMonoBehaviour<GachaAssetLoader>.Instance.loadCount){
			yield return 0;
		}

		// ユニットアセットロードを開始
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadUnitBundles(drawUnitList,
			() => {isUnitBundleLoadEnd = true;},
			(num)=>{loadCount+=num;},false));
		// ユニットの職アイコンロードを開始
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadJobIconTex(GetJobList()));
		// ユニットの職Text_sprロードを開始
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadJobLogoTex(GetJobList()));
		// 排出ユニットのプレハブ取得
		GetProductUnit(()=>{isPunitLoadEnd = true;});
		// 排出レアのプレハブ取得
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadMaxRarityObj(GetProductRarity(), () => {isRarityEnd = true;}));
		// 排出妖精のプレハブ取得
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadEnsyutuFairyList(GetSortRarity(), () => {isFairyRarityEnd = true;}));
		//妖精色違いマテリアル全色取得
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadFairyImageMaterials(GetSortRarity());

		//ガチャ演出の一部プレハブを取得するコルーチン(パーツのバンドルをロード終了していないとエラーになるので、このタイミングで)
		yield return StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetProductionPref(isSingle,isTicket));

		// Waits on the production unit, rarity and fairy callbacks, then on the unit bundles;
		// voices start loading only after all of these.
		while(!isPunitLoadEnd || !isRarityEnd || !isFairyRarityEnd){
			yield return 0;
		}
		while(!isUnitBundleLoadEnd){
			yield return 0;
		}

		//职员声并行下载
		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadUnitVoices(drawUnitList,
			() => {isVoiceEnd = true;},
			(prog)=>{voiceLoadCount+=prog*Weight*10;}));
		// 职员声下载の完了を待つ
		while(!isVoiceEnd){
			yield return 0;
		}

		//一応Progressでロード終了したか見とく
		while(!isAssetLoadEnd){
			yield return 0;
		}
		//読み込みが早すぎるとなんかおかしくなるのでちょっと待つ
		yield return new WaitForSeconds(0.5f);
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	}

	/// <summary>
	/// 行き上げた時のガチャ扉の色を変更
	/// </summary>
	/// <param name="rarity">rarity</param>
	protected void ChangeDoorTex(int rarity)
	{
		// Both doors get the same texture, taken from doorTexDic under the given rarity.
		var mat1 = RightDoorObj.GetComponent<Renderer>().material;
		var mat2 = LeftDoorObj.GetComponent<Renderer>().material;
		mat1.SetTexture("_MainTex", SingletonMonoBehaviour<GachaAssetLoader>.Instance.doorTexDic[rarity]);
		mat2.SetTexture("_MainTex", SingletonMonoBehaviour<GachaAssetLoader>.Instance.doorTexDic[rarity]);
	}

	/// <summary>
	/// 引く前の推しウィンドウを置く処理
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	protected GameObject MakeStartItem(GameObject prefab)
	{
		var item = Instantiate(prefab);
		// The item is placed under ItemModelObject at its local origin with unit scale, whatever
		// the prefab's own transform was.
		item.transform.SetParent(ItemModelObject.transform);
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		return item;
	}

	/// <summary>
	/// レアリティオブジェを全部消す
	/// </summary>
	protected void RarityObjOff()
	{
		Rarity01Object.SetActive(false);
		Rarity02Object.SetActive(false);
		Rarity03Object.SetActive(false);
		Rarity04Object.SetActive(false);
		Rarity05Object.SetActive(false);
		Rarity06Object.SetActive(false);
	}


	/// <summary>
	/// レアリティエフェクトの出し分け
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	protected void SetRarityObjActive(int rarity,bool isNewUnit)
	{
		// All six effects are hidden first, so any rarity other than 2, 3 or 4 shows none. For
		// example, rarity 3 for a unit that is not new shows Rarity05Object.
		RarityObjOff();

		switch(rarity){
			case 2:
				if(isNewUnit){
					Rarity01Object.SetActive(true);
				}else{
					Rarity04Object.SetActive(true);
				}
				break;
			case 3:
				if(isNewUnit){
					Rarity02Object.SetActive(true);
				}else{
					Rarity05Object.SetActive(true);
				}
				break;
			case 4:
				if(isNewUnit){
					Rarity03Object.SetActive(true);
				}else{
					Rarity06Object.SetActive(true);
				}
				break;
		}
	}

	protected void SetCVText(int unitId)
	{
		// 職アイコン取得
		int job = CacheManager.UnitMasterData[unitId.ToString()].job_id;
		// The job icon and logo are shown only if their textures were loaded into the loader's
		// dictionaries; otherwise those objects keep their earlier state.
		if (SingletonMonoBehaviour<GachaAssetLoader>.Instance.JobIconTexDic.ContainsKey(job))
		{
			JobIconObj.SetActive (true);
			var icon = JobIconObj.GetComponent<RawImage> ();
			icon.texture = SingletonMonoBehaviour<GachaAssetLoader>.Instance.JobIconTexDic[job];
		}
		if (SingletonMonoBehaviour<GachaAssetLoader>.Instance.JobLogoTexDic.ContainsKey(job))
		{
			JobLogoObj.SetActive (true);
			var logo = JobLogoObj.GetComponent<RawImage> ();
			logo.texture = SingletonMonoBehaviour<GachaAssetLoader>.Instance.JobLogoTexDic [job];
		}
		UnitNameObj.transform.parent.gameObject.SetActive(true);
		UnitNameObj.SetActive(true);
		Text nickName = UnitNameObj.GetComponent<Text>();
		nickName.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
		// The name shown is nickname followed directly by name, with no separator.
		nickName.text = CacheManager.UnitMasterData[unitId.ToString()].nickname + CacheManager.UnitMasterData[unitId.ToString()].name;
		// CV情報のセット
		var charactorVoiceTexts = CVObj.GetComponentsInChildren<Text>(true);
		// Every Text under CVObj, inactive ones included, gets the font; only the one named
		// CVNameText gets the unit's cv value.
		foreach (var voiceText in charactorVoiceTexts)
		{
			voiceText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
			if(voiceText.name != "CVNameText"){
				continue;
			}
			voiceText.text = CacheManager.UnitMasterData[unitId.ToString()].cv;
		}
	}
		
	/// <summary>
	/// 行き上げたユニットを灰色にする
	/// </summary>
	protected IEnumerator SkipUnitModelColor(){
		var matList = new List<Material>();
		if(unitModel != null){
			// Stops the coroutine named MakeUnit before the model's materials are greyed.
			StopCoroutine("MakeUnit");
			var childList = unitModel.GetComponentsInChildren<Transform>(true);
			foreach(var childTransform in childList){
				// Children whose names contain UniqueEff keep their colour.
				if(childTransform.name.HasString("UniqueEff")){
					continue;
				}
				if(childTransform.GetComponent<Renderer>() != null &&
					childTransform.GetComponent<Renderer>().material != null)
				{
					matList.Add(childTransform.GetComponent<Renderer>().material);
				}
			}
			// Each collected material is set to mid grey with full alpha; when unitModel is null,
			// the coroutine ends without yielding.
			var colorVec = new Vector4(0.5f,0.5f,0.5f,1f);
			foreach(var material in matList){
				material.color = colorVec;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// 招待したキャラのオブジェクトを削除する
	/// </summary>
	protected void DeleteUnitModel(){
		// The field is cleared so that SkipUnitModelColor later finds no model.
		Destroy(unitModel);
		unitModel = null;
	}

	/// <summary>
	/// オマケウィンドウ
	/// </summary>
	/// <returns>The omake popup.</returns>
	/// <param name="endAction">End action.</param>
	protected GameObject MakeOmakePopup(Action endAction){
		var message = string.Empty;
		// A non-empty IncentiveMessage from GachaDataBase is shown as it is; otherwise the message
		// is built from incentiveList.
		if(SingletonMonoBehaviour<GachaDataBase>.Instance.IncentiveMessage != string.Empty){
			message = SingletonMonoBehaviour<GachaDataBase>.Instance.IncentiveMessage;
		}else{
			message +="オマケにより\n";
			message += GetIncentiveString();
			message += "プレゼントへ送りました。\n";
			message +="<color=orange>※キャンペーンによりオマケが\nプレゼントへ送られました。</color>";
		}
		// The popup's single button runs endAction, and the popup is also returned to the caller.
		var popup = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(string.Empty,message,() => {
			endAction();
		});
		return popup;
	}

	private string GetIncentiveString(){
		var ret = string.Empty;
		var incentive = SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList;
		foreach(var item in incentive){
			// Adds one line per incentive entry: the asset name followed by its count, so a count
			// of 3 ends the line with "を×3".
			ret += AssetString.GetAssetName((ASSET_TYPE)item.typeId,item.unitId,1,true) + 
				"を×" + item.count + "\n";
		}
		return ret;
	}
}
