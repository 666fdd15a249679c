/*
 * Sets up one gacha draw button from a GachaDetailModel and binds its click to a balance check and
 * a confirmation popup. Each Init method stores the model in data, an optional costlier model in
 * secondData, and the campaign flag, then hides the whole object when the draw costs nothing and
 * is not a ticket. Otherwise it fills the price, count, discount or step balloon, option text,
 * bonus icon and limit label, and finally calls CtrlButton or CtrlPayButton. The click handler
 * reads those same fields, so an Init call must come before any click. The Pay variants count only
 * paid gems and can lock the button behind a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GachaButtonController : MonoBehaviourCustom
{
		[SerializeField]
    private GameObject useTicketObj;

    [SerializeField]
    private GameObject useJemObj;

    [SerializeField]
    private GameObject discountObj;

    [SerializeField]
    private Text discountText;

    [SerializeField]
    private Text useNumText;

    [SerializeField]
    private Text gachaNumText;

    [SerializeField]
    private Text stepButtonText;

    [SerializeField]
    private GameObject discountBalloonObj;

    [SerializeField]
    private Text discountBalloonText;

    [SerializeField]
    private GameObject stepBalloonObj;

    [SerializeField]
    private Text stepNumText;

    [SerializeField]
    private Text stepDiscountText;

    [SerializeField]
    private GameObject optionObj;

    [SerializeField]
    private Text optionText;

    [SerializeField]
    private Text stepText;

    [SerializeField]
    private GameObject bonusObj;

    [SerializeField]
    private RawImage bonusNumImg;

    [SerializeField]
    private Text bonusNumText;

    [SerializeField]
    private Button button;

    [SerializeField]
    private GameObject stepArrow;//ステップ用矢印

    [SerializeField]
    private GameObject onlyPayJemLabel;//有償限定一回限りラベル

    [SerializeField]
    private GameObject LimitedText01;

    [SerializeField]
    private GameObject LimitBlackPanel;//一回限りプレイを選択した際に現れる黒背景

    [SerializeField]
    private List<GameObject> blackObjList;//キャラガチャ or 武器ガチャ or アイテムガチャが回せない場合の黒背景

    [SerializeField]
    private Text ButtonText;//ガチャボタンのテキスト

    /// <summary>
    /// Set only by InitTicket and passed on to DrawCheckPopup.Init; other Init methods leave
    /// whatever value it already had.
    /// </summary>
    private List<int> ticketIds;
    /// <summary>
    /// The draw being offered; each Init assigns it before CheckUsePoint reads isTicket and
    /// usePoint from it.
    /// </summary>
    private GachaDetailModel data;
		/// <summary>
		/// Optional model whose usePoint is treated as the regular price; null means no discount
		/// comparison and the click always charges data.usePoint.
		/// </summary>
		private GachaDetailModel secondData;
		/// <summary>
		/// Read later by the click handler; InitTicket does not assign it, so it keeps the value
		/// from the previous Init.
		/// </summary>
		private bool IsCampane = false;//キャンペーンと同時にやっている
		
		/// <summary>
		/// Current click subscription; CtrlButton and CtrlPayButton dispose it before rebinding so
		/// only one handler reacts to the button.
		/// </summary>
		private IDisposable dis;

    /// <summary>
    /// Written only by SetDiscountBalloon; true only when secondData costs more than data and the
    /// user's count limit is not yet reached or a campaign is on.
    /// </summary>
    public bool isDiscount{ get; private set; }
		/// <summary>
		/// False before any Init; afterwards true for any nonzero resetFlg, including the negative
		/// per-day and per-week counts.
		/// </summary>
		public bool isCountLimit{get{ return data != null ? data.resetFlg != 0 : false; }}


		/// <summary>
		/// Single draw paid from free plus paid gems. When CheckUsePoint hides the object, nothing
		/// else is configured and no new click handler is bound.
		/// </summary>
		public void InitOne( GachaDetailModel firstData , bool isStep ,GachaDetailModel _secondData=null , bool isCampane = false , bool isWeaponGacha = false )
		{
				data= firstData;
				secondData= _secondData;
				IsCampane=isCampane;

				// Re-enabled on every init because the Pay variants may have disabled it for a
				// locked draw.
				button.interactable = true;

				// ガチャチケットでないかどうか
				if ( CheckUsePoint() )
						return;

				useTicketObj.SetActive( false );
				useJemObj.SetActive( true );
				useNumText.text = data.usePoint.ToString();

				// ステップ用矢印を小さいガチャ回した時に非表示
				if( stepArrow != null ){
						stepArrow.SetActive( false );
				}

				// 2回目以上の押下で限定テキストを変更したいため
            setLimitText(firstData);


				stepButtonText.gameObject.SetActive( false ) ;

				// キャラガチャ or 武器ガチャ or アイテムガチャが回せない場合の黒背景をすべて非表示
				for(int i=0;i<this.blackObjList.Count;i++)
				{
						this.blackObjList[i].SetActive(false);
				}

				// Shows the parent container of the count label, not just the label.
				gachaNumText.transform.parent.gameObject.SetActive( true );
				gachaNumText.text = "1";

				if ( isStep == false )
				{
						// ステップじゃない場合
						// ボール表示
						SetDiscountBalloon( secondData , isCampane );
				}
				else
				{
						// ステップの場合
						// ステップ表示
						SetStepBalloon( secondData , isCampane );
				}

				//オプション
				optionObj.SetActive(false);


				SetBonusBalloon();



				// 文字設定
				SetOptionText( isCampane );


    		if( ButtonText != null )
    				ButtonText.text = data.GetGachaTypeText();


				// ボタン設定
				CtrlButton();
		}

		/// <summary>
		/// Single draw paid only from paid gems; endTime is used only when the draw is locked
		/// below.
		/// </summary>
		public void InitPayOne( GachaDetailModel firstData , bool isCompensationEnd ,DateTime endTime , bool isStep ,GachaDetailModel _secondData=null , bool isCampane = false , bool isWeaponGacha = false ){
				data= firstData;
				secondData= _secondData;
				IsCampane=isCampane;

				button.interactable = true;

				// ガチャチケットでないかどうか
				if ( CheckUsePoint() )
						return;

				useTicketObj.SetActive( false );
				useJemObj.SetActive( true );
				useNumText.text = data.usePoint.ToString();

				// ステップ用矢印を小さいガチャ回した時に非表示
				if( stepArrow != null ){
						stepArrow.SetActive( false );
				}


				stepButtonText.gameObject.SetActive( false) ;

				// キャラガチャ or 武器ガチャ or アイテムガチャが回せない場合の黒背景をすべて非表示
				for(int i=0;i<this.blackObjList.Count;i++)
				{
						this.blackObjList[i].SetActive(false);
				}

				gachaNumText.transform.parent.gameObject.SetActive( true );
				gachaNumText.text = "1";

				if(isStep == false)
				{
						// ステップじゃない場合
						// ボール表示
						SetDiscountBalloon( secondData , isCampane );
				}
				else
				{
						// ステップの場合
						// ステップ表示
						SetStepBalloon( secondData , isCampane );
				}

				//オプション
				optionObj.SetActive( false );


				SetBonusBalloon();


				// 文字設定
				SetOptionText( isCampane );


				//有償一回限りジェムラベル起動
				if(onlyPayJemLabel != null){
						onlyPayJemLabel.SetActive(true);
				}

        // 2回目以上の押下で限定テキストを変更したいため
        setLimitText(firstData);

				// The lock applies only when the caller flags it and resetFlg is 1 or 2. Negative
				// count limits never lock here. The disabled button emits no clicks even though
				// CtrlPayButton still subscribes.
				if(isCompensationEnd){
						//更新時間が含まれる場合起動
						if(LimitBlackPanel != null){
								if(firstData.resetFlg == 1 || firstData.resetFlg == 2 ){
										LimitBlackPanel.SetActive(true);

										//黒背景に回せるようになる時間のタイマー起動
										LimitBlackPanel.GetComponent<CompotisionOnceEndTimeController>().Init(endTime);

										//有償限定ジェムガチャ（ガチャを回す前に回す時間を決める）
										button.interactable = false;

								}
						}
				}



				if( ButtonText != null )
						ButtonText.text = data.GetGachaTypeText();


				// ボタン設定
				CtrlPayButton();

		}
  /// <summary>
  /// Encoding of resetFlg traced through the filters: 0 hides the label; 1 and 2 give fixed texts;
  /// -3 gives "1日3回限定"; -10005 becomes -10005 + 10000 = -5, giving "週5回限定". Other values show the
  /// label but leave its previous text. The parameter shadows the data field.
  /// </summary>
  void setLimitText(GachaDetailModel data)
  {
    // A null label returns here, before its Text is looked up below. Publish lets the single value
    // reach all five subscribers before Connect fires it.
    if (LimitedText01 == null) return;
    IConnectableObservable<bool> o = Observable.Return(true).Publish();
    o.Subscribe(_ => LimitedText01.SetActive(data.resetFlg != 0));
    o.Where(_ => data.resetFlg == 1).Select(_ => "1日1回限定!").SubscribeToText(LimitedText01.GetComponent<Text>());
    o.Where(_ => data.resetFlg == 2).Select(_ => "週1回限定!").SubscribeToText(LimitedText01.GetComponent<Text>());
    o.Where(_ => data.resetFlg < 0 && data.resetFlg > -10000).Select(_ => string.Format("1日{0}回限定", Mathf.Abs(data.resetFlg))).SubscribeToText(LimitedText01.GetComponent<Text>());
    o.Where(_ => data.resetFlg < -10000 && data.resetFlg > -20000).Select(_ => string.Format("週{0}回限定", Mathf.Abs(data.resetFlg + 10000))).SubscribeToText(LimitedText01.GetComponent<Text>());
    o.Connect();
  }
		/// <summary>
		/// Ten-draw version of InitOne; it skips the explicit optionObj reset because SetOptionText
		/// deactivates it first anyway.
		/// </summary>
		public void InitTen( GachaDetailModel firstData , bool isStep ,GachaDetailModel _secondData=null , bool isCampane = false, bool isWeaponGacha = false )
		{
				data= firstData;
				secondData= _secondData;
				IsCampane=isCampane;

				button.interactable = true;

				// ガチャチケットでないかどうか
				if ( CheckUsePoint() )
						return;

				useTicketObj.SetActive( false );
				useJemObj.SetActive( true );
				useNumText.text = data.usePoint.ToString();

				// ステップ用矢印を小さいガチャ回した時に非表示
				if( stepArrow != null ){
						stepArrow.SetActive( false );
				}
        // 2回目以上の押下で限定テキストを変更したいため
        setLimitText(firstData);


				stepButtonText.gameObject.SetActive( false) ;

				// キャラガチャ or 武器ガチャ or アイテムガチャが回せない場合の黒背景をすべて非表示
				for(int i=0;i<this.blackObjList.Count;i++)
				{
						this.blackObjList[i].SetActive(false);
				}


				gachaNumText.transform.parent.gameObject.SetActive( true );
				gachaNumText.text = "10";

				if( isStep==false ) {
						// ステップじゃない場合
						// ボール表示
						SetDiscountBalloon( secondData , isCampane );
				}
				else
				{
						// ステップの場合
						// ステップ表示
						SetStepBalloon( secondData , isCampane );
				}


				// 文字設定
				SetOptionText( isCampane );
				SetBonusBalloon();

				if( ButtonText != null )
						ButtonText.text = data.GetGachaTypeText();


				// ボタン設定
				CtrlButton();

		}
	
		/// <summary>
		/// Ten-draw version of InitPayOne, with the same resetFlg 1/2 lock and paid-gem-only click
		/// handling.
		/// </summary>
		public void InitPayTen( GachaDetailModel firstData , bool isCompensationEnd ,DateTime endTime , bool isStep ,GachaDetailModel _secondData=null , bool isCampane = false , bool isWeaponGacha = false )
		{
				data= firstData;
				secondData= _secondData;
				IsCampane=isCampane;

				button.interactable = true;

				// ガチャチケットでないかどうか
				if ( CheckUsePoint() )
						return;

				useTicketObj.SetActive( false );
				useJemObj.SetActive( true );
				useNumText.text = data.usePoint.ToString();

				// ステップ用矢印を小さいガチャ回した時に非表示
				if( stepArrow != null ){
						stepArrow.SetActive( false );
				}

				stepButtonText.gameObject.SetActive( false );

				// キャラガチャ or 武器ガチャ or アイテムガチャが回せない場合の黒背景をすべて非表示
				for(int i=0;i<this.blackObjList.Count;i++)
				{
						this.blackObjList[i].SetActive(false);
				}


				gachaNumText.transform.parent.gameObject.SetActive(true);
				gachaNumText.text = "10";

				if( isStep==false )
				{
						// ステップじゃない場合
						// ボール表示
						SetDiscountBalloon( secondData , isCampane );
				}
				else
				{
						// ステップの場合
						// ステップ表示
						SetStepBalloon( secondData , isCampane );
				}


				// 文字設定
				SetOptionText( isCampane );
				SetBonusBalloon();


				//有償一回限りジェムラベル起動
				if(onlyPayJemLabel != null){
						onlyPayJemLabel.SetActive(true);
				}

        // 2回目以上の押下で限定テキストを変更したいため
        setLimitText(firstData);

				if(isCompensationEnd){
						//更新時間が含まれる場合起動
						if(LimitBlackPanel != null){
								if(firstData.resetFlg == 1 || firstData.resetFlg == 2 ){
										LimitBlackPanel.SetActive(true);

										//黒背景に回せるようになる時間のタイマー起動
										LimitBlackPanel.GetComponent<CompotisionOnceEndTimeController>().Init(endTime);

										//有償限定ジェムガチャ（ガチャを回す前に回す時間を決める）
										button.interactable = false;

								}
						}
				}



				if( ButtonText != null )
						ButtonText.text = data.GetGachaTypeText();


				// ボタン設定
				CtrlPayButton();

		}
		
		/// <summary>
		/// Ticket path: it stores the ticket ids for the popup and binds the click handler, but
		/// does not touch any labels, balloons or IsCampane.
		/// </summary>
		public void InitTicket( List<int> _ticketIds , GachaDetailModel firstData , GachaDetailModel _secondData=null )
		{
				ticketIds= _ticketIds;
				data= firstData;
				secondData= _secondData;

				button.interactable = true;

				// ガチャチケットでないかどうか
				if ( CheckUsePoint() )
						return;

				CtrlButton();
		}

		/// <summary>
		/// Returns true and hides this GameObject only for a non-ticket draw with usePoint 0. For
		/// example, isTicket false and usePoint 0 hides the button and makes the caller return
		/// early.
		/// </summary>
		private bool CheckUsePoint() {
				// ガチャチケットでないかどうか
				if( data.isTicket ) {
						// ガチャチケット
						return false;
				}

				if( data.usePoint != 0 ) {
						// ポイント使用ガチャ
						return false;
				}

				// 使わない
				gameObject.SetActive( false );
				return true;
		}

		/// <summary>
		/// All balloon and discount objects are hidden first so a re-init never keeps stale
		/// discount visuals.
		/// </summary>
		private void SetDiscountBalloon( GachaDetailModel secondData , bool isCampane = false )
		{
				isDiscount= false;
				discountBalloonObj.SetActive( false );
				stepBalloonObj.SetActive( false );
				discountObj.SetActive( false );

				if( secondData == null )
				{
						// 割引なし
						return;
				}


				// Looks up the user's record for this gacha and draw type; null means no history
				// is tracked.
				UserGachaData userGachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData( data.gachaId ,(int)data.drawType  );

				// 回数あるガチャの場合
				if( userGachaData!=null && userGachaData.challengeCount >= data.challengeCount && isCampane==false )
				{
						// 何回も発動していて回数も超えていた場合
						useNumText.text = secondData.usePoint.ToString();
						return;
				}

				// Example: secondData 3000 and data 2500 give a discount of 500. The balloon shows
				// "500" and discountText shows "3000". A zero or negative difference shows
				// nothing.
				int discount = secondData.usePoint - data.usePoint;

				// 割安表示
				if( discount > 0 )
				{
						//通常（急戦募集ではない）
						if( isCampane == false )
						{
								discountBalloonObj.SetActive( true );
								discountBalloonText.text = discount.ToString();
						}
						discountObj.SetActive( true );
						discountText.text = secondData.usePoint.ToString();
						isDiscount= true;
				}
		}

		/// <summary>
		/// Shows data.balloonText in the step balloon; isDiscount and discountObj are not changed
		/// here.
		/// </summary>
		private void SetStepBalloon( GachaDetailModel secondData , bool isCampane = false )
		{
				discountBalloonObj.SetActive( false );
				stepBalloonObj.SetActive( true );
				stepNumText.text = data.balloonText;
		}

		/// <summary>
		/// The option label appears only outside a campaign, when challengeCount is 0 and
		/// balloonText is non-empty.
		/// </summary>
		private void SetOptionText( bool isCampane = false )
		{
				stepText.gameObject.SetActive( false );
				optionObj.SetActive( false);

				// キャンペーン中またはガチャ回数足りてない場合は表示しない
				if( isCampane || data.challengeCount !=0 ){
						return;
				}
				if( string.IsNullOrEmpty(data.balloonText))
						return;
				optionObj.SetActive( true) ;
				optionText.gameObject.SetActive( true );
				optionText.text = data.balloonText.ToString() ;
		}

		/// <summary>
		/// Only the first incentive is displayed: its icon by asset type and id, and its amount.
		/// </summary>
		private void SetBonusBalloon()
		{
				if( data.incentive.Count <= 0 ) {
						bonusObj.SetActive( false );
						return;
				}
		
				if( data.incentive.Count > 0 ) {
						bonusObj.SetActive( true );
						AssetIconLoader icon = bonusNumImg.gameObject.GetComponent<AssetIconLoader>();
						icon.DownLoadRawImage(bonusNumImg, data.incentive[0].assetType, data.incentive[0].assetId, false);
						bonusNumText.text = data.incentive[0].assetValue.ToString();
				}
		}

		// 演出終わったらしたいこと
		public void ProductionEnd()
		{
				// ボタン設定
				CtrlButton();
		}

		/// <summary>
		/// Stops click handling; AddTo(this) in the Ctrl methods also disposes the subscription
		/// when this component is destroyed.
		/// </summary>
		public void ButtonDispose()
		{
				if(dis != null)
						dis.Dispose();
				dis = null;
		}


		/// <summary>
		/// The local isOk flag is captured by the closure, so each binding has its own lock. It is
		/// cleared while a popup coroutine runs and set again by the coroutine's end action, which
		/// blocks repeated clicks.
		/// </summary>
		private void CtrlButton()
		{
				if(dis != null)
						dis.Dispose();
				dis = null;

				bool isOk = true;
				dis = button.OnClickAsObservable().Where( _ =>
								      isOk
								      && !SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving
								      && Singleton<GameUIManager>.Instance.IsButtonPushOk()
								).Subscribe( _ => {
								// 回せません
								if( secondData == null ) {
										// With no second price, the draw always charges
										// data.usePoint.
										if( IsHaveMoney( data.usePoint ) ){
												isOk=false;
												StartCoroutine( MakePopup( data , false , () => {
														isOk=true;
												}));
												return;
										}
										MakeDontHaveMoney();
										return;
								}

								UserGachaData userGachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData( data.gachaId , (int)data.drawType  );

								// 回数あるガチャの場合
								if( userGachaData!=null && !IsCampane )
								{
										// Past the count limit outside a campaign, the regular
										// secondData price is checked and charged instead of the
										// discounted one.
										if( userGachaData.challengeCount >= data.challengeCount )
										{
												// 何回も発動していて回数も超えていたら安い方使えないかなぁ
												if( IsHaveMoney( secondData.usePoint ) ){
														isOk=false;
														StartCoroutine( MakePopup( secondData , false , () => {
																isOk=true;
														}));
														return;
												}
												MakeDontHaveMoney();
												return;
										}
								}

								// Otherwise, including when no user record exists, the discounted
								// data price applies.
								if( IsHaveMoney( data.usePoint ) ){
										isOk=false;
										StartCoroutine( MakePopup( data , false , () => {
												isOk=true;
										}));
										return;
								}
								MakeDontHaveMoney();
								return;
						}).AddTo(this);
		}

		/// <summary>
		/// Same decision order as CtrlButton, but only paid gems count, the popup gets
		/// isCompensation true, and a shortfall opens a purchase prompt.
		/// </summary>
		private void CtrlPayButton()
		{
				if(dis != null)
						dis.Dispose();
				dis = null;

				bool isOk = true;
				dis = button.OnClickAsObservable().Where( _ =>
								      isOk
										&& !SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving
										&& Singleton<GameUIManager>.Instance.IsButtonPushOk()
								).Subscribe( _ => {

								// 回せません
								if( secondData == null ) {
										if( IsHavePayMoney( data.usePoint ) ){
												isOk=false;
												StartCoroutine( MakePopup( data , true , () => {
														isOk=true;
												}));
												return;
										}
										MakeDontHavePayMoney();
										return;
								}

								UserGachaData userGachaData = Singleton<GameDataManager>.Instance.userGachaData.GetGachaData( data.gachaId , (int)data.drawType  );

								// 回数あるガチャの場合
								if( userGachaData!=null && !IsCampane )
								{
										if( userGachaData.challengeCount >= data.challengeCount ) {
												// 何回も発動していて回数も超えていたら安い方使えないかなぁ
												if( IsHavePayMoney( secondData.usePoint ) ){
														isOk=false;
														StartCoroutine( MakePopup( secondData , true , () => {
																isOk=true;
														}));
														return;
												}
												MakeDontHavePayMoney();
												return;
										}
								}

								if( IsHavePayMoney( data.usePoint ) ){
										isOk=false;
										StartCoroutine( MakePopup( data , true , () => {
												isOk=true;
										}));
										return;
								}
								MakeDontHavePayMoney();
								return;
						}).AddTo(this);
		}

		/// <summary>
		/// The data parameter shadows the field, so the popup gets whichever model the handler
		/// chose. Back-button and event-system input stay off for ten frames, then endAction
		/// releases the click lock.
		/// </summary>
		IEnumerator MakePopup( GachaDetailModel data , bool isCompensation , Action endAction ){
				var obj = (GameObject)Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.drawCheckPopupPre);
				// Parented to the shared UI canvas, then its RectTransform is set up by the UI
				// manager.
				obj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
				Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one );

				DrawCheckPopup ctrlPopup = obj.GetComponentInChildren<DrawCheckPopup>();
				ctrlPopup.Init( ticketIds , data , isCompensation );

				// Registers the popup's Close with the back-button manager so the back button
				// closes this popup.
				Singleton<BackButtonManager>.Instance.SetEvent( ctrlPopup , ctrlPopup.Close ) ;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

				// Each yield waits one frame, so input is held off for ten frames after the popup
				// appears.
				for( int i = 0 ; i < 10 ; i ++ )
						yield return 0;

				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				if( endAction != null )
						endAction();

		}

		// 所持ジェム（無償＋有償）が足りていればtrue
		private bool IsHaveMoney( int needNum )
		{
				// ガチャチケットならtrue
				if( data.isTicket ) {
						// Ticket draws skip the balance check; this reads the field data, not the
						// model being charged.
						return true;
				}
				// Example: free 100 plus paid 200 gives 300, so a needNum of 300 passes and 301
				// fails.
				long myPoint =  Singleton<UserDataController>.Instance.PurchaseFree + Singleton<UserDataController>.Instance.PurchasePaid ;

				if( needNum <= myPoint ){
						return true;
				}

				return false ;
		}

		private bool IsHavePayMoney( int needNum )
		{
				// ガチャチケットならtrue
				if( data.isTicket ) {
						return true;
				}

				// Free gems are ignored: free 1000 with paid 200 fails a needNum of 300.
				long myPoint =  Singleton<UserDataController>.Instance.PurchasePaid ;

				if( needNum <= myPoint ){
						return true;
				}

				return false ;
		}


		private void MakeDontHaveMoney()
		{
				// Shortfall on a mixed-gem draw opens the shop's empty-balance popup.
				Singleton<GameUIManager>.Instance.ctrlShop.MakeEmptyPopup( null , null );
		}
		private void MakeDontHavePayMoney()
		{
				// Shows both balances; "購入する" opens the shop UI, while cancel has no action.
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTwoButtonPopup("確認", string.Format("有償ジェムが不足しています。\nジェムを購入しますか？\n所持ジェム\t無償×{0}\n\t\t\t有償×{1}", Singleton<UserDataController>.Instance.PurchaseFree , Singleton<UserDataController>.Instance.PurchasePaid), "購入する" , "キャンセル" , () => {
								Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI( null , null ); },null);
		}



}
