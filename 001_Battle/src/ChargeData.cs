using UnityEngine;

/// <summary>
/// A store item for purchase, with optional discount, incentive and limited-sale data.
/// </summary>
public class ChargeData {
	public string itemName;

	public string identifier;

	public long id;

	public string symbol;

	public int price;

	public long assetTypeId;

	public long assetId;

	public int assetCount;

	/// <summary>
	/// セール設定
	/// </summary>
	public Discount discount;

	/// <summary>
	/// インセンティブ情報
	/// </summary>
	public Incentives incentives;

	/// <summary>
	/// 特別販売で、ユーザが購入することのできる総数を示す
	/// </summary>
	public int specialBuyableCnt;

	/// <summary>
	/// 特別販売で、ユーザの残り購入可能数を示す
	/// </summary>
	public int specialBuyRemainCtn;

	/// <summary>
	/// 特別販売アイテムかどうかを示す
	/// </summary>
	public bool isSpecialItem;

	/// <summary>
	/// 課金アイテムのタイプ
	/// （0:通常アイテム 1:VIPスタンダードアイテム 2:VIPデラックスアイテム）
	/// </summary>
	public enum ItemType
	{
		NORMAL=0,
		VIP_STANDARD=1,
		VIP_DELUXE=2
	}

	/// <summary>
	/// Uses the ItemType values above; 0 is a normal item.
	/// </summary>
	public ItemType itemType;
}

/// <summary>
/// Result of one store purchase, with the store's signature and signed data.
/// </summary>
public class StorePurchaseData
{
	public long id;
	public bool isSuccessed;
	public string countryCode;
	public string signature;
	public string signed_data;
	public string failed_message;
}
