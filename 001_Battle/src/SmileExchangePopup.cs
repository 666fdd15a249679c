/*
 * Shows the exchange list for one sid. Init refreshes the held-points text and icon and starts
 * SmileExchangeConnect, which downloads the list and stores each entry by id. It then starts
 * MakeList to rebuild the row objects. While loading, the back button is disabled with its earlier
 * state saved and isLoad is true; MakeList restores all of this when finished. Close may run
 * during loading, in which case it stops the coroutine and undoes the loading state itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SmileExchangePopup : MonoBehaviourCustom
{
	[SerializeField] Button closeButton;
	[SerializeField] GameObject content;
	[SerializeField] GameObject listBasePre;
	[SerializeField] GameObject vipListBasePre;
	[SerializeField] Text havePointText;
	[SerializeField] Animator anim;
	[SerializeField] GameObject smileIcon;

	public Dictionary<int, Texture2D> iconDic = new Dictionary<int, Texture2D>();

	private int smileExchangeId = 0;
	private List<GameObject> objList = new List<GameObject>();
	private Dictionary<int, SmileExchangeItemBase> baseConDic = new Dictionary<int, SmileExchangeItemBase>();
	private Dictionary<int, SmileExchangeGoods> exchangeGoodsDic = new Dictionary<int, SmileExchangeGoods>();
	public Action closeAction = null;
	private IDisposable dis = null;
	private bool isClose = false;
	private bool isLoad = false;

	public void Awake()
	{
		// Wired once in Awake, so the close button and back button work even before Init.
		CtrlButton();
	}

	public void Init (int _sid) {
		// After Close, Init does nothing, so a late call cannot start a download on a closing
		// popup.
		if( !isClose ) {
			smileExchangeId = _sid;

			ChangeSmileNumText();

			SetSmileIcon();

			// Started by name so that Close can stop it with StopCoroutine using the same string.
			StartCoroutine( "SmileExchangeConnect" );
		}
	}

	public IEnumerator SmileExchangeConnect()
	{
		isLoad = true;

		#region 【Android】戻るボタンに関する処理
		//現在のデータを記録しておく
		Singleton<BackButtonManager>.Instance.SetCloneDate();
		//【Android】戻るボタンに関する処理を行わせないようにする
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		#endregion
		
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
		
		Singleton<GameDataManager>.Instance.isConnect = true;


		Dictionary<string,string> param = new Dictionary<string, string>();
		param.Add("sid", smileExchangeId.ToString());

		using (var data = Singleton<NetworkManager>.Instance.Download(
				Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/smiles/list",
				param, needHash: true
		))
		{
			while( !data.IsDone ) { yield return 0; }
			// Read only when the request reports no error; a failed request leaves this path without
			// a "data" field.
			if( data.Error == null ) {
				SetGoodsData( data.JsonData["data"]["smiles_exchange_items"] );
			}
		}
		
		// Runs even after a failed request, rebuilding the list from whatever exchangeGoodsDic
		// held before. It is also what clears the loading window and restores the back button.
		StartCoroutine( MakeList() );
	}

	private void SetGoodsData( LitJson.JsonData json )
	{
		exchangeGoodsDic.Clear();
		for( var i = 0; i < json.Count; i++ ) {
			SmileExchangeGoods data = new SmileExchangeGoods();
			data.Set(json[i]);
			// Add throws if two entries share an id.
			exchangeGoodsDic.Add (data.id, data);
		}
	}

	private IEnumerator MakeList()
	{
		//既存のベースを全て削除
		for (int i = 0; i < objList.Count; i++) {
			Destroy(objList[i]);
		}
		objList.Clear();
		baseConDic.Clear();

		//交換アイテム情報からベースを生成
		int count = 0;
		foreach (var data in exchangeGoodsDic.Values) {
			MakeBase(data);
			// Yields one frame after the 1st, 6th, 11th and later rows in that pattern, because
			// count is tested before it is incremented and 0, 5 and 10 match.
			if (count++ % 5 == 0) { yield return 0; }
		}

		//表示
		SetListActive ();

		SetBaseIcon ();

		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();

		#region 【Android】戻るボタンに関する処理
		//【Android】戻るボタンに関する処理を行わせるように戻す
		Singleton<BackButtonManager>.Instance.SetPrevData();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		#endregion

		isLoad = false;
	}

	private void MakeBase(SmileExchangeGoods data)
	{
		var obj = Instantiate(listBasePre) as GameObject;
		obj.transform.SetParent(content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		// Rows stay inactive until SetListActive shows them together once all are built.
		obj.SetActive(false);

		var comScr = obj.GetComponent<SmileExchangeItemBase>();
		comScr.Init(this, data, smileExchangeId, this.transform.parent);

		baseConDic.Add(data.id, comScr);
		objList.Add(obj);
	}

	private void SetListActive()
	{
		for (int i = 0; i < objList.Count; i++) {
			objList[i].SetActive(true);
		}
	}

	private void SetBaseIcon()
	{
		foreach (var data in baseConDic.Values) {
			data.SetIconImg();
			data.SetSmileIcon();
		}
	}

	public void SetSmileIcon()
	{
		var comScr = smileIcon.GetComponent<AssetIconLoader>();
		comScr.DownLoadRawImage(smileIcon.GetComponent<RawImage>(), 51, 1);
	}

	public void ChangeSmileNumText () {
		int havePoint = 0;
		if( Singleton<GameDataManager>.Instance.userItemData.GetUserItemData( ItemCategory.VipPoint, 21 ) != null ) havePoint = Singleton<GameDataManager>.Instance.userItemData.GetUserItemData( ItemCategory.VipPoint, 21 ).num;
		// Counts above 9999 are shown as 9999+.
		havePointText.text = havePoint > 9999 ? "9999+" : havePoint.ToString();
	}

	private void CtrlButton()
	{
		// Drops any earlier close subscription so repeated calls do not stack handlers; First()
		// lets it fire only once.
		if( dis != null ) { dis.Dispose(); }
		dis = null;

		// ボタン設定
        #region 【Android】戻るボタンが押された時の処理を指定する
        Singleton<BackButtonManager>.Instance.SetEvent(this, this.Close);
        #endregion

		dis = closeButton.OnClickAsObservable().First()
		.Subscribe(_ =>
		{
            #region 【Android】戻るボタンが押された時の処理を削除
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            #endregion

			Close();
		} )
			.AddTo( this );
	}

	public void Close() {
		isClose = true;

		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, ()=>
			{
				// If loading is still running, MakeList never reached its cleanup, so the loading
				// window and back-button data are restored here. Destroying the object ends any
				// other coroutine on it.
				if( isLoad ) { 
					StopCoroutine( "SmileExchangeConnect" ); 
					Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
					Singleton<BackButtonManager>.Instance.SetPrevData();
				}
				Destroy(this.gameObject);
			});

		// closeAction runs at once, not after the close animation.
		if( closeAction != null ) { closeAction(); }
	}
}
