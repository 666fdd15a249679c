/*
 * Builds unit shop goods from JSON: the base fields come from SetData, and three optional fields
 * give the ticket ids, the ticket count and the gem price type. SerializeList turns a JSON array
 * into a read-only list of these goods, and GetShopGoodsString makes one line of text for each
 * reward slot that is filled.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;

public class UnitShopGoods : ItemShopGoods {

    public List<int> useItemIds;
    public int useItemNum;
    public int usePriceType;

    public static UnitShopGoods Serialize(JsonData json) {
        UnitShopGoods shopGoodsBase = new UnitShopGoods();
        shopGoodsBase.SetData(json);
        // Missing keys keep their field defaults, so useItemIds stays null and the two counts stay
        // 0.
        if (json.KeyExists("use_item_id")) {
            // Each array element is converted through its text form, so numbers stored as strings
            // are accepted too.
            shopGoodsBase.useItemIds = json["use_item_id"].GetList().Select(m => System.Convert.ToInt32(m.ToString())).ToList();
        }

        if (json.KeyExists("use_item_num")) {
            shopGoodsBase.useItemNum = System.Convert.ToInt32(json["use_item_num"].ToString());
        }
        if (json.KeyExists("use_price_type")) {
            shopGoodsBase.usePriceType = System.Convert.ToInt32(json["use_price_type"].ToString());
        }
        return shopGoodsBase;
    }

    public static IList<ItemShopGoods> SerializeList(JsonData json) {
        IList<ItemShopGoods> list = new List<ItemShopGoods>();
        for (int i = 0; i < json.GetList().Count; i++) {
            list.Add(Serialize(json[i]));
        }
        // Returned read-only, so the lists held by the shop Model cannot be added to or removed
        // from.
        return new System.Collections.ObjectModel.ReadOnlyCollection<ItemShopGoods>(list);
    }

    public string GetShopGoodsString() {
        // The first reward slot is always printed; slots 2 to 5 are printed only when both their
        // id and value are nonzero, and each line ends with a newline.
        string returnStr = getAssetName((ASSET_TYPE)assetType1, item1Id)+"\n";
        if (item2Id != 0 && item2Value != 0) {
            returnStr += (getAssetName((ASSET_TYPE)assetType2, item2Id)+"\n");
        }
        if (item3Id != 0 && item3Value != 0) {
            returnStr += (getAssetName((ASSET_TYPE)assetType3, item3Id)+"\n");
        }
        if (item4Id != 0 && item4Value != 0) {
            returnStr += (getAssetName((ASSET_TYPE)assetType4, item4Id)+"\n");
        }
        if (item5Id != 0 && item5Value != 0) {
            returnStr += (getAssetName((ASSET_TYPE)assetType5, item5Id)+"\n");
        }
        return returnStr;
    }

    private string getAssetName(ASSET_TYPE type, int itemId) {
        string name = AssetString.GetAssetName(type, itemId, 1, false);
        // For a unit, the unit master nickname keyed by the id as a string is put before the asset
        // name.
        if (type == ASSET_TYPE.UNIT) {
            name = CacheManager.UnitMasterData[itemId.ToString()].nickname + name;
        }
        return name;
    }
}
