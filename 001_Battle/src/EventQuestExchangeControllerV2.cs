using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PointIcon交換コントローラー
/// </summary>
public class EventQuestExchangeControllerV2 : MonoBehaviourCustom
{
	/// <summary> PtIconの名前 </summary>
	public Text ItemNameText;

	/// <summary> 必要PtIcon値テキスト </summary>
	public Text NeedValueText;

	/// <summary> 交換可能数テキスト </summary>
	public Text ExchangePossibleValueText;

	/// <summary> 可能数テキスト </summary>
	public Text PossibleValueText;

	/// <summary> 持っているポイント数 </summary>
	public Text HaveValuePoint;

	/// <summary> 必要保有ポイント数 </summary>
	public Text TotalValuePoint;

	/// <summary> プラスボタン </summary>
	public Button[] PlusButton;

	/// <summary> マイナスボタン </summary>
	public Button[] MinusButton;

	/// <summary> Value数表示 </summary>
	public Text[] ValueText;

	/// <summary> 閉じるボタン </summary>
	public Button Btn01;

	/// <summary> 交換ボタン </summary>
	public Button Btn02;

	/// <summary> PtIconのアイコン画像 </summary>
	public RawImage ItemIconImage;

	/// <summary> PtIconの価値 </summary>
	public Text ItemValue;

	/// <summary> 確認用ポップアッププレファブ </summary>
	public GameObject ConfirmationPop;

	/// <summary> アニメーションコントローラー </summary>
	public OnEventWaitAnimator waitAnimator;

	/// <summary>
	/// 交換するイベントタイプ
	/// </summary>
	public enum EventType
	{
		/// <summary> 幻影戦線 </summary>
		EVENT = 0,
		/// <summary>交換所</summary>
		EXCHANGE,
		/// <summary> 巨神争奪戦 </summary>
		RAID,
	};

	/// <summary> 交換するPtIcon数 </summary>
	int totalExchangeCount;

	/// <summary> 交換要求Point数 </summary>
	int exchangeNeedCount;

	/// <summary> 持っているPtIconの数 </summary>
	long haveCount;

	/// <summary> 交換に必要なPtIcon数 </summary>
	int needCount;

	/// <summary> 交換可能回数 </summary>
	int maxExchangeCount;

	/// <summary> 交換最小値 </summary>
	int minValue;

	/// <summary> 交換最大値 </summary>
	int maxValue;

	/// <summary> 交換ボタン押した後の反映処理 </summary>
	private Action<int> action;


	/// <summary> PtIconの情報 </summary>
	private EventPointDataModel data;


	/// <summary> 表示側交換ボタン状態 </summary>
	enum ExchangeState
	{
		/// <summary> 範囲内</summary>
		IN_A_RANGE = 0,
		/// <summary> 最小値</summary>
		MIN,
		/// <summary> 最大値 </summary>
		MAX,
	};

		/// <summary> 確認用ポップアップ </summary>
	GameObject confPop;

	private void Awake()
	{
		Btn01.OnClickAsObservable().Where((Func<UniRx.Unit, bool>)((x)
			=>
		{
			// While the confirmation popup is open, confPop is not null, so this screen's buttons
			// ignore taps.
			return UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape) && confPop == null;
		})).Subscribe(_ =>
		{
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(gameObject);
			});
		}).AddTo(Btn01.gameObject);

		Btn02.OnClickAsObservable().Where((Func<UniRx.Unit, bool>)((x)
			=>
		{
			return UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape) && confPop == null;
		})).Subscribe(_ =>
		{
			InstantiatePop();
		}).AddTo(Btn02.gameObject);

		// The back button closes this screen even when the confirmation popup is open, because
		// this path does not check confPop.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Destroy(gameObject);
			});
		});
	}

	/// <summary>
	/// 交換したいPtIconの情報を設定する
	/// </summary>
	/// <param name="data">交換するPtIconのデータ</param>
	/// <param name="action">最終確認ボタンを押したときの処理</param>
	public void SetExchangeData(EventPointDataModel data, Action<int> action)
	{
		this.data = data;

		this.action = action;

		minValue = 1;

		
		ItemValue.text = "×" + data.item_value.ToString();

		needCount = data.points;

		haveCount = Singleton<GameDataManager>.Instance.userEventItemData.Data[data.event_id][data.request_item_id].num;

		maxExchangeCount = data.exchange_limit;

		// When earlier trades are on record they are taken off the limit, and the result is never
		// below 0.
		if (Singleton<GameDataManager>.Instance.userEventRewardData.Data.ContainsKey(data.id))
		{
			// 交換所交換回数が記録されていたら、交換上限を減らす
			maxExchangeCount -= Singleton<GameDataManager>.Instance.userEventRewardData.Data[data.id].count;
			if (maxExchangeCount < 0)
			{
				maxExchangeCount = 0;
			}
		}

		// 最終交換数を1に
		totalExchangeCount = minValue;

		// 最大数を計算
		if (maxExchangeCount != 0)
		{
			// needCount must not be 0, or this division throws.
			maxValue = maxExchangeCount <= (int)(haveCount / needCount) ? maxExchangeCount : (int)(haveCount / needCount);
		}
		else
		{
			maxValue = (int)(haveCount / needCount);
		}

		// 交換数の表示は3桁のため、
		// 最大数を3桁に制限
		if (maxValue > 999)
		{
			maxValue = 999;
		}

		// totalをmax-minの範囲に調整し、ボタン状態を変更する
		ExchangeInRange();
		SetValueText();

		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIconImage, data.item_type, data.item_id);

		InitPopText(data);
	}

	/// <summary>
	/// 設定されたPtIconの情報を設定する
	/// </summary>
	/// <param name="data">交換するPtIconの情報</param>
	public void InitPopText(EventPointDataModel data)
	{
        
        ItemNameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type,data.item_id);
		NeedValueText.text = needCount.ToString();
		// A limit of 0 is shown as the infinity sign, which matches the no-limit case used when
		// computing the maximum.
		ExchangePossibleValueText.text = maxExchangeCount > 0 ? maxExchangeCount.ToString() : "∞";
		HaveValuePoint.text = haveCount.ToString();
		TotalValuePoint.text = needCount.ToString();
		PossibleValueText.text = maxExchangeCount > 0 ? maxExchangeCount.ToString() : "∞";
        
    }

	/// <summary>
	///　必要PtIcon値をUpdateする
	/// </summary>
	public void UpdateValueText()
	{
		// The total cost uses long maths so that needCount times the count cannot overflow int.
		TotalValuePoint.text = ((long)needCount * totalExchangeCount).ToString();
	}

	/// <summary>
	///  交換最終数を編集する
	/// </summary>
	/// <param name="num">はいってきた値を代入する</param>
	public void TotaleCountChange(int num)
	{
		totalExchangeCount += num;
		totalExchangeCount = ExchangeInRange();
		SetValueText();
		UpdateValueText();
	}

	/// <summary>
	///  交換数を範囲内にしつつ、ボタン状態を変更する
	/// </summary>
	public int ExchangeInRange()
	{
		// 最大・最小値が同じになると操作できなくなる不具合修正
		if (maxValue == minValue)
		{
			SetButton(PlusButton, false);
			SetButton(MinusButton, false);
			return minValue;
		}


		// The count is clamped with inclusive bounds, so reaching an end also disables the button
		// that would go past it.
		if (totalExchangeCount <= minValue)
		{
			SetExchangeCountButton(ExchangeState.MIN);
			return minValue;
		}

		if (totalExchangeCount >= maxValue)
		{
			SetExchangeCountButton(ExchangeState.MAX);
			return maxValue;
		}

		SetExchangeCountButton(ExchangeState.IN_A_RANGE);

		return totalExchangeCount;
	}

	/// <summary>
	/// ボタン状態を編集する
	/// </summary>
	/// <param name="state">ボタンの状態変更</param>
	private void SetExchangeCountButton(ExchangeState state)
	{
		switch (state)
		{
			case ExchangeState.IN_A_RANGE:
				SetButton(PlusButton, true);
				SetButton(MinusButton, true);
				break;
			case ExchangeState.MIN:
				SetButton(PlusButton, true);
				SetButton(MinusButton, false);
				break;
			case ExchangeState.MAX:
				SetButton(PlusButton, false);
				SetButton(MinusButton, true);
				break;
		}
	}

	/// <summary>
	/// ボタン使用の有無を設定する
	/// </summary>
	/// <param name="buttons">ボタンを設定を入れる</param>
	/// <param name="isActive">使用するならtrue</param>
	private void SetButton(Button[] buttons, bool isActive)
	{
		foreach (var b in buttons)
			b.interactable = isActive;
	}

	/// <summary>
	///  交換状態テキストを編集する
	/// </summary>
	private void SetValueText()
	{
		// 交換数をテキストに変換する
		var num = totalExchangeCount / 100;
		ValueText[0].text = num.ToString();
		num = (totalExchangeCount - num * 100) / 10;
		ValueText[1].text = num.ToString();
		num = totalExchangeCount % 10;
		ValueText[2].text = num.ToString();
	}

	/// <summary>
	/// 確認用ポップアップの生成
	/// </summary>
	private void InstantiatePop()
	{
		confPop = (GameObject)Instantiate(ConfirmationPop, Vector3.zero, Quaternion.identity);


		// ポップアップの位置、大きさ、親を設定
		RectTransform rect = confPop.GetComponent<RectTransform>();
		// The popup is put under the shared canvas with a zero size delta, so it fills its
		// anchors. Its scale is reset after the parent is changed.
		rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		rect.sizeDelta = Vector2.zero;
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;

		ConfirmationPop cp = confPop.GetComponent<ConfirmationPop>();
		cp.SetConfifmationPop(data, totalExchangeCount,
			() =>
			{
				if (action != null)
					action(totalExchangeCount);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				waitAnimator.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(gameObject);
				});
			});
	}
}
