/*
 * Drives one stamina-shop product row. Init stores the goods data and the owning popup, loads the
 * icon, sets the comment, labels and buttons, and finally sets isInitEnd. Update then refreshes
 * the remaining-time text and scrolls the comment every frame. The buy button opens the purchase
 * confirmation and passes ctrlShopPopup.Init as its callback. The set button opens a
 * ShopSetPopupController on the canvas. Init, SetText and CtrlButton are virtual and several
 * fields are protected, so subclasses can change the row.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StaminaShopGoodsBase : MonoBehaviourCustom
{

	[SerializeField]
	protected RawImage iconImg;

	//商品名
	[SerializeField]
	private Text itemNameText;

	//価格を表示
	[SerializeField]
	private Text itemNumText;

	//商品のコメント
	[SerializeField]
	protected GameObject itemCommentObj;

	//吹き出し
	[SerializeField]
	protected GameObject balloonObj;

	[SerializeField]
	protected GameObject limitTimeObj;
	[SerializeField]
	private Text limitTimeText;

	[SerializeField]
	protected GameObject limitMRObj;
	[SerializeField]
	private Text lowMRText;
	[SerializeField]
	private Text upperMRText;

	[SerializeField]
	private GameObject remaindObj;
	[SerializeField]
	protected Text remaindNumText;

	//商品の中身を見るボタン
	[SerializeField]
	private LimitingDistanceClick setButton;

	//商品の購入ボタン
	[SerializeField]
	protected LimitingDistanceClick buyButton;

	//商品の中身を見る
	[SerializeField]
	private GameObject setPopupPre;

	//商品のコメントの乗るスピード定数
	private float commentSize = 260f;
	private float commentSpeed = 0.5f;

	protected ItemShopGoods goodsData;
	private StaminaShopPopupController ctrlShopPopup;

	//商品が初期化終わったらコメント動かす
	protected bool isInitEnd;

	//コメントの初期位置
	protected Vector3 commentStartPos;

	//コメントを動かす時に加算する
	private float moveValue;
	//コメントの横幅
	protected RectTransform commentRect;

	//1回コメントが通過したら次動かすまでの時間調整
	private int frame;

	public virtual void Init( ItemShopGoods _goodsData, StaminaShopPopupController _ctrlShopPopup)
	{
		goodsData = _goodsData;
		ctrlShopPopup = _ctrlShopPopup;

		//アイコン
		AssetIconLoader ctrl = iconImg.gameObject.GetComponent<AssetIconLoader>();
		ctrl.DownLoadRawImage( iconImg, 50, goodsData.id, false );

		SetComment( goodsData.comment );
		SetText();
		CtrlButton();

		// Set last so that Update does nothing until every field used by CommentMove and
		// SetLimitTime is assigned.
		isInitEnd = true;
	}

	//セットのアイテムがあるか判定する
	private bool IsSet()
	{
		// Returns true when any of slots 2 to 5 has both a nonzero id and a nonzero value; slot 1
		// is not checked. For example, item3Id 12 with item3Value 1 gives true.
		if(goodsData.item2Id == 0 || goodsData.item2Value == 0)
		{
			if(goodsData.item3Id == 0 || goodsData.item3Value == 0)
			{
				if(goodsData.item4Id == 0 || goodsData.item4Value == 0)
				{
					if(goodsData.item5Id == 0 || goodsData.item5Value == 0)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private void SetComment( string comment )
	{
		Text commentText = itemCommentObj.GetComponent<Text>();
		commentText.text = comment;

		// The start position is captured once, and both the wraparound and resetCommentMove return
		// the comment to it.
		commentStartPos = itemCommentObj.transform.localPosition;
		commentRect = itemCommentObj.GetComponent<RectTransform>();
	}

	//商品のコメントを動かす
	private void CommentMove()
	{
		//枠より収まってるなら処理スルー
		if(commentRect.sizeDelta.x <= commentSize)
		{
			return;
		}

		// At the start of each pass the comment waits targetFrameRate frames before moving. If
		// targetFrameRate is -1, Unity's default, then frame < -1 is false and the pause is
		// skipped.
		if(moveValue == 0)
		{
			if(frame < Application.targetFrameRate)
			{
				frame++;
				return;
			}else
			{
				frame = 0;
			}
		}

		Vector3 pos = itemCommentObj.transform.localPosition;
		pos.x -= commentSpeed;
		itemCommentObj.transform.localPosition = pos;
		moveValue += commentSpeed;

		//ビューポートを過ぎたら戻す
		if(moveValue > commentRect.sizeDelta.x)
		{
			moveValue = 0;
			itemCommentObj.transform.localPosition = commentStartPos;
		}
	}

	/// <summary>
	/// Lets subclasses restart the scroll from the start position, including the pause.
	/// </summary>
	protected void resetCommentMove()
	{
		moveValue = 0;
		frame = 0;
		itemCommentObj.transform.localPosition = commentStartPos;
	}

	protected virtual void SetText()
	{
		itemNameText.text = goodsData.itemName;
		itemNumText.text = goodsData.price.ToString();

		//吹き出しの導入条件
		if(goodsData.startTime == goodsData.endTime && goodsData.mrLowerLimit == 0 && goodsData.mrUpperLimit == 0)
		{
			// The balloon is hidden only when there is no time window (start equals end) and both
			// MR limits are 0.
			balloonObj.SetActive( false );
		}

		//何もない時は吹き出しに入れない
		if(goodsData.startTime == goodsData.endTime)
		{
			limitTimeObj.SetActive( false );
		}

		//何もない時は吹き出しに入れない
		if(goodsData.mrLowerLimit == 0 && goodsData.mrUpperLimit == 0)
		{
			limitMRObj.SetActive( false );
		}
		// A limit of 0 shows as empty text.
		lowMRText.text = (goodsData.mrLowerLimit == 0 )? string.Empty : goodsData.mrLowerLimit.ToString();
		upperMRText.text = (goodsData.mrUpperLimit == 0 )? string.Empty : goodsData.mrUpperLimit.ToString();

		//残り物 残りが0個以上の時だけ
		remaindObj.SetActive( false );
		if(goodsData.remaining > 0)
		{
			remaindObj.SetActive( true );
			remaindNumText.text = goodsData.remaining.ToString();
		}
	}

	protected virtual void CtrlButton()
	{
		//buygoods
		CtrlBuyButton();
		CtrlSetButton();
	}

	private void CtrlBuyButton()
	{
		if(buyButton.OnClick == null)
		{
			// The click event is created if the inspector left it null, so that it can be
			// subscribed to.
			buyButton.OnClick = new LimitingDistanceClick.LimitClick();
		}

		// Clicks pass through only while GameUIManager reports that button presses are allowed.
		buyButton.OnClick
				.AsObservable()
				.Where( _ => Singleton<GameUIManager>.Instance.IsButtonPushOk() )
				.Subscribe( _ => Singleton<GameUIManager>.Instance.ctrlStaminaShop.MakeBuyCheckPopup( goodsData, ctrlShopPopup.Init ) )
				.AddTo( this );
	}

	private void CtrlSetButton()
	{


		// A product without set items hides its view-contents button and subscribes nothing.
		if(!IsSet())
		{
			setButton.gameObject.SetActive( false );
			return;
		}
		if(setButton.OnClick == null)
		{
			setButton.OnClick = new LimitingDistanceClick.LimitClick();
		}

		setButton.OnClick
				.AsObservable()
				.Where( _ => Singleton<GameUIManager>.Instance.IsButtonPushOk() )
				.Subscribe( _ => MakeSetContentPopup() )
				.AddTo( this );
	}

	private void MakeSetContentPopup()
	{
		GameObject obj = Instantiate( setPopupPre );
		obj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		GameUIManager.Instance.InitRectTransform( obj, Vector3.one );

		ShopSetPopupController ctrl = obj.GetComponent<ShopSetPopupController>();
		ctrl.Init( goodsData );
	}

	private void SetLimitTime()
	{
		// Does nothing when no text is assigned or the time object is not active in the hierarchy,
		// for example when SetText hid it or its balloon parent.
		if(limitTimeText == null || !limitTimeObj.activeInHierarchy)
		{
			return;
		}

		string text = string.Empty;
		// Whole units are used, rounded down. For example, 5400 seconds gives 1 hour, and anything
		// under 60 seconds, including negative values, shows zero minutes.
		double sec = (goodsData.endTime - GameDataManager.Instance.GetCurrentDateTime()).TotalSeconds;

		if(sec < 60)
		{
			text += "0分";
		}else if(sec < 3600)
		{
			text += ( (int)( sec / 60 ) ).ToString() + "分間";
		}else if(sec < 86400)
		{
			text += ( (int)( sec / 3600 ) ).ToString() + "時間";
		}else
		{
			text += ( (int)( sec / 86400 ) ).ToString() + "日間";
		}

		limitTimeText.text = text;
	}

	private void Update()
	{
		// Waits for Init, because the comment and goods fields are unassigned before it runs.
		if(!isInitEnd)
		{
			return;
		}

		//残り時間の更新
		SetLimitTime();

		CommentMove();
	}
}
