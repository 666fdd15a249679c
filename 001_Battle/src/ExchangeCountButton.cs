using UnityEngine;

/// <summary> 交換個数のボタン</summary>
public class ExchangeCountButton : MonoBehaviourCustom
{
	/// <summary> 交換コントローラー</summary>
	public EventQuestExchangeControllerV2 ExchangeControllerV2;

	/// <summary> クリック値</summary>
	public int ClickValue;

	/// <summary> 交換コントローラーのTotalを編集する </summary>
	public void ChangeValue()
	{
		ExchangeControllerV2.TotaleCountChange(ClickValue);
	}
}
