/*
 * Turns an asset type and ID into a display name, and an asset type into the counter word shown
 * after a quantity. GetAssetName returns a fixed label for currency-like types. For other types it
 * looks the ID up in a master-data dictionary, mostly keyed by the ID's decimal string. Artifacts
 * are found by scanning the accessory upgrade data. GetAssetNameUnit picks the counter suffix.
 */
using System.Collections.Generic;

public class AssetString : MonoBehaviourCustom
{
	/// <summary>
	/// rank is never read. Types not listed in the switch return an empty string. Lookups use the
	/// indexer with no key check, so the ID must exist in the matching master data.
	/// </summary>
	public static string GetAssetName(ASSET_TYPE type, int id, int rank = 1, bool isNickName = false)
	{
		string result = string.Empty;
		switch (type)
		{
		case ASSET_TYPE.UNIT:
			if (!isNickName)
			{
				result = CacheManager.UnitMasterData[id.ToString()].name;
				break;
			}
			// With isNickName the nickname is put directly before the name, with no separator
			// between them.
			result = CacheManager.UnitMasterData[id.ToString()].nickname + CacheManager.UnitMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.PURCHASE_ITEM:
			result = "ジェム";
			break;
		case ASSET_TYPE.USER_ICON:
			result = CacheManager.IconsMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.EXP_ITEM:
			result = "ソウルクリスタル";
			break;
		case ASSET_TYPE.RUNE:
			result = CacheManager.RuneMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.BREAK_LIMIT_ITEM:
			result = "妖精の涙";
			break;
		case ASSET_TYPE.STAMINA_ITEM:
			// Stamina items are read from item data keyed by the integer ID, not by its string
			// form.
			result = Singleton<GameDataManager>.Instance.itemData.itemData[id].name;
			break;
		case ASSET_TYPE.SKILL_BOOK:
			result = CacheManager.EventItemMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.JOB_POINT:
			result = "ジョブポイント";
			break;
		case ASSET_TYPE.RAID_POINT:
			result = "討伐ポイント";
			break;
		case ASSET_TYPE.WEAPON:
			result = CacheManager.WeaponMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.GUILD_ICON:
			result = CacheManager.GuildIconsMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.CONTRIBUTON_ICON:
			result = "ユニオンメダル";
			break;
		case ASSET_TYPE.DELIVERY_ICON:
			result = CacheManager.DimensionKeyMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.AWAKE_ITEM:
			result = CacheManager.AwakeningItemMasterData[id.ToString()].name;
			break;
		case ASSET_TYPE.UNIT_SKIN:
			result = CacheManager.SkinMasterData[id.ToString()].skin_name;
			break;
		case ASSET_TYPE.ARTIFACT:
			result = AssetString.GetAcceName(id);
			break;
		}
		return result;
	}

	private static string GetRaidName(int id)
	{
		if (Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(id))
		{
			return Singleton<GameDataManager>.Instance.eventData.raidEventData[id].name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Walks every inner dictionary in order and returns the name of the first entry whose id
	/// matches. When nothing matches, including when the data is empty, it returns a fixed generic
	/// label instead.
	/// </summary>
	private static string GetAcceName(int id)
	{
		foreach (Dictionary<string, AccessoryUpgradeDataModel> upgradeData in CacheManager.AccessoryUpgradeMasterData.Values)
		{
			foreach (AccessoryUpgradeDataModel accessoryUpgradeDataModel in upgradeData.Values)
			{
				if (accessoryUpgradeDataModel.id == id)
				{
					return accessoryUpgradeDataModel.name;
				}
			}
		}
		return "アーティファクト";
	}

	/// <summary>
	/// Any type not listed, through the default branch, gets the same counter as the general item
	/// group.
	/// </summary>
	public static string GetAssetNameUnit(ASSET_TYPE type)
	{
		string result = string.Empty;
		switch (type)
		{
		case ASSET_TYPE.UNIT:
			result = "体";
			break;
		case ASSET_TYPE.PURCHASE_ITEM:
		case ASSET_TYPE.STAMINA_ITEM:
		case ASSET_TYPE.RUNE:
		case ASSET_TYPE.ARTIFACT:
		case ASSET_TYPE.EXP_ITEM:
		case ASSET_TYPE.BREAK_LIMIT_ITEM:
		case ASSET_TYPE.USER_ICON:
		case ASSET_TYPE.WEAPON:
		case ASSET_TYPE.GUILD_ICON:
		case ASSET_TYPE.DELIVERY_ICON:
		case ASSET_TYPE.CONTRIBUTON_ICON:
		case ASSET_TYPE.AWAKE_ITEM:
		case ASSET_TYPE.UNIT_SKIN:
			result = "個";
			break;
		case ASSET_TYPE.SKILL_BOOK:
			result = "冊";
			break;
		case ASSET_TYPE.JOB_POINT:
			result = "ポイント";
			break;
		default:
			result = "個";
			break;
		}
		return result;
	}
}
