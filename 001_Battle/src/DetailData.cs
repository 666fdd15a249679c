/*
 * Serializable detail records for another user's profile: the leader unit with its weapons,
 * accessories and skins. The properties turn the stored plain values into the game's user data
 * types through static factory methods on those types. Each property builds new objects on every
 * read, so callers that read one often should keep the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class DetailUnitAccessoryData
{
	public int id;
	public int rank;

	/// <summary>
	/// Builds a new UserAccessoryData and fills it through SetNoUserAccessory with this id and
	/// rank.
	/// </summary>
	public UserAccessoryData ConvertUserAccessory()
	{
		var useracc = new UserAccessoryData();
		useracc.SetNoUserAccessory(this.id,this.rank);
		return useracc;
	}

}

[Serializable]
public class DetailUnitWeaponData
{
	public int weapon_id;
	public int level;
	public int awakening;

	/// <summary>
	/// The returned value comes from the static UserWeaponData.SetOtherWeaponData with the weapon
	/// id, level and awakening.
	/// </summary>
	public UserWeaponData ConvertUserWeapon()
	{
		var userweapon = new UserWeaponData();
		return UserWeaponData.SetOtherWeaponData(this.weapon_id,this.level,this.awakening);
	}

}

[Serializable]
public class DetailLeaderUnitData
{
	public List<int> commandIndexList = new List<int>();
	public List<string> commandRanks = new List<string>();
	public List<DetailUnitAccessoryData> accessorys = new List<DetailUnitAccessoryData>();
	public List<DetailUnitWeaponData> mainWeapons = new List<DetailUnitWeaponData>();
	public List<DetailUnitWeaponData> subWeapons = new List<DetailUnitWeaponData>();
	public List<DetailLeaderSkinData> skins = new List<DetailLeaderSkinData>();
	public int unitId;
	public int level;
	public int exp;
	public int breakLimit;
	public int awake;
	public int skin_id;
	public int exp_light_lv;

	public UserWeaponData[] userMainWeapons
	{
		get
		{
			return mainWeapons.Select(x => x.ConvertUserWeapon()).ToArray();

		}
	}

	public UserWeaponData[] userSubWeapons
	{
		get
		{
			return subWeapons.Select(x => x.ConvertUserWeapon()).ToArray();
		}
	}

	public UserAccessoryData[] userAccessorys
	{
		get
		{
			return accessorys.Select(x => x.ConvertUserAccessory()).ToArray();
		}
	}

	/// <summary>
	/// The arguments run in the order unitId, level, breakLimit, exp, which differs from the order
	/// of the fields above, so keep them in this order when editing the call.
	/// </summary>
	public UserUnitData userUnit
	{
		get{ 
			
			return UserUnitData.SetNotUserUnit(this.unitId, this.level, this.breakLimit, this.exp, this.commandIndexList, this.commandRanks, this.exp_light_lv, this.awake, 0);
		}
	}

	/// <summary>
	/// Keeps only the skins whose unit_id matches unitId. For example, skins (unit 5, skin 2) and
	/// (unit 7, skin 3) with unitId 5 give [2].
	/// </summary>
	public List<int> SkinIds
	{
		get{ 
			
			return skins.Where(x => x.unit_id == this.unitId).Select(x => x.skin_id).ToList();
		}
	}
}

[Serializable]
public class DetailLeaderSkinData
{
	public int unit_id;
	public int skin_id;

	/// <summary>
	/// A missing key leaves that field at 0. A present value is converted through ToString and
	/// Convert.ToInt32, which throws on non-numeric text.
	/// </summary>
	public static DetailLeaderSkinData Serialize(LitJson.JsonData json){
		DetailLeaderSkinData data = new DetailLeaderSkinData();

		if(json.KeyExists("unit_id")){
			data.unit_id = System.Convert.ToInt32(json["unit_id"].ToString());
		}

		if(json.KeyExists("skin_id")){
			data.skin_id = System.Convert.ToInt32(json["skin_id"].ToString());
		}

		return data;
	}

	/// <summary>
	/// Produces one entry per element of the JSON list, in the same order.
	/// </summary>
	public static List<DetailLeaderSkinData> SerializeList(LitJson.JsonData json){
		List<DetailLeaderSkinData> list = new List<DetailLeaderSkinData>();

		var jsons = json.GetList();
		for(int i = 0;i < jsons.Count;i++){
			DetailLeaderSkinData data = DetailLeaderSkinData.Serialize(jsons[i]);

			if(data != null){
				list.Add(data);
			}
		}
		return list;
	}

}

[Serializable]
public class FriendData : ChatDataModelBase 
{
	public long id;
	public string userName;
	public string comment;
	public string iconId;
	public string multiRank;
	public FRIEND_STATUS status;
	public bool isPushOn;
	public int favoriteType;
}

[Serializable]
public class UserDetailData : FriendData 
{
	public int stamina;
	public int maxStamina;
	public bool isFavorite;
	public bool isGuildJoin;
	public DetailLeaderUnitData unit = new DetailLeaderUnitData();
	public List<string> history = new List<string>();
}
