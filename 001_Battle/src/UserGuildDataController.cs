/*
 * Holds the user's guild as a single UserGuildData, rebuilt from a server JSON object. SetData
 * swaps in a fresh instance and fills it through UserGuildData.Set. Set reads the scalar fields,
 * then builds the member list, the facility and icon maps, the quest release lists and the
 * delivery points, each from an optional section. GuildMemberData, GuildFacilityData,
 * GuildIconData and MemberGuildRaidQuestData parse the nested entries. GetMyMemberData finds the
 * current user's row by comparing against the user id held in GameDataManager.
 */
using System;
using System.Collections.Generic;

public class UserGuildDataController : SuperDataController {
	public UserGuildData Data { get; private set; }


	// 初期化
	void Awake() {
		Data = new UserGuildData();
	}

	// サーバーからのJSONからデータ作成
	public override void SetData(LitJson.JsonData json) {
		if (json == null)
			return;

		// 一旦リストを空にする
		Data = null;
		// A new instance replaces the old one before the object check. A non-object payload
		// therefore leaves Data with default fields and a null member list, while a null payload
		// keeps the previous guild.
		Data = new UserGuildData ();

		lock(Data) {
			if (!json.IsObject) return;
			Data.Set(json);
		}
	}


	public GuildMemberData GetMyMemberData() {
		// Data.member is only assigned in UserGuildData.Set, so before a successful SetData the
		// list is null and no member is found.
		if (Data == null || Data.member == null)
			return null;
		// Returns the first member whose user_id equals the logged-in user's id, or null.
		for (int i = 0; i < Data.member.Count; i++) {
			if (Data.member [i].user_id == Singleton<GameDataManager>.Instance.userData.Id)
				return Data.member [i];
		}

		return null;
	}
}


/// <summary>
/// Guild details parsed from one JSON object. Set reads the scalar fields unconditionally through
/// their string forms, but reads each collection section only if it is present. Every call replaces
/// each collection with a new one.
/// </summary>
public class UserGuildData:BaseGameData {
	public long										id			{get; private set;}
	public string									name		{get; private set;}
	public int										icon_id		{get; private set;}
	public string									introduction  {get; private set;}
	public long										master_user		{get; private set;}
	public string									master_user_name{get; private set;}
	public int										user_num	{get; private set;}
	public int										user_max	{get; private set;}
	public int										policy		{get; private set;}
	public int										active_time	{get; private set;}
	public int										approve		{get; private set;}
	public int										deleted		{get; private set;}
	public int										guild_level	{get; private set;}
	public int										guild_base_id	{get; private set;}
	public string									created_time	{get; private set;}
	public string									updated_time	{get; private set;}
	/// <summary>
	/// Delivery points, keyed by the integer form of each key of the "delivery_point" object.
	/// </summary>
	public Dictionary<int, long>					delivery_point	{get; private set;}

	public List<GuildMemberData>					member {get; private set;}
	public Dictionary<int, GuildFacilityData>		facility {get; private set;}
	public Dictionary<int, GuildIconData>			icons {get; private set;}

	/// <summary>
	/// Quest id lists for each key of the JSON "dimension_quest_release" object.
	/// </summary>
	public Dictionary<int, List<int>>				guild_quest_release {get; private set;}

	public void Set(LitJson.JsonData json) {
		id										= Convert.ToInt64(json["id"].ToString());
		name									= json["name"].ToString();
		icon_id									= Convert.ToInt32(json["icon_id"].ToString());
		introduction							= json["introduction"].ToString();
		master_user								= Convert.ToInt64(json["master_user"].ToString());
		master_user_name						= json["master_user_name"].ToString();
		user_num								= Convert.ToInt32(json["user_num"].ToString());
		user_max								= Convert.ToInt32(json["user_max"].ToString());
		policy									= Convert.ToInt32(json["policy"].ToString());
		active_time								= Convert.ToInt32(json["active_time"].ToString());
		approve									= Convert.ToInt32(json["approve"].ToString());
		guild_base_id							= Convert.ToInt32(json["guild_base_id"].ToString());
		created_time							= json["created_time"].ToString();

		// The list is created even when the section is absent, so after Set the member list is
		// empty rather than null.
		member									= new List<GuildMemberData>();
		if (json.KeyExists ("member") && json["member"].IsArray) {
			for (int i = 0; i < json["member"].Count; i++) {
				GuildMemberData tmp = new GuildMemberData();
				tmp.Set(json["member"][i]);
				member.Add(tmp);
			}
		}

		facility								= new Dictionary<int, GuildFacilityData>();
		if (json.KeyExists ("facility") && json["facility"].IsArray) {
			for (int i = 0; i < json["facility"].Count; i++) {
				GuildFacilityData tmp = new GuildFacilityData();
				tmp.Set(json["facility"][i]);
				// Keyed by facility id; a repeated id in the array makes Add throw.
				facility.Add(tmp.id, tmp);
			}
		}

		icons									= new Dictionary<int, GuildIconData>();
		if (json.KeyExists ("icon") && json["icon"].IsArray) {
			for (int i = 0; i < json["icon"].Count; i++) {
				GuildIconData tmp = new GuildIconData();
				tmp.Set(json["icon"][i]);
				// Keyed by icon_id from the "icon" array; a repeated icon_id makes Add throw.
				icons.Add(tmp.icon_id, tmp);
			}
		}

		guild_quest_release						= new Dictionary<int, List<int>>();
		if (json.KeyExists ("dimension_quest_release") && json["dimension_quest_release"].IsObject) {
			foreach (var dimList in json["dimension_quest_release"].GetDictionary()) {
				// Entries whose value is not an array are skipped. For example, {"2": [10, 11]}
				// gives guild_quest_release[2] = [10, 11].
				if (json["dimension_quest_release"][dimList.Key.ToString()].IsArray) {
					List<int> tmpQuestIds = new List<int>();
					foreach (var qId in dimList.Value) {
						tmpQuestIds.Add(Convert.ToInt32(qId.ToString()));
					}
					guild_quest_release.Add(Convert.ToInt32(dimList.Key), tmpQuestIds);
				}
			}
		}

		delivery_point						= new Dictionary<int, long>();
		if (json.KeyExists ("delivery_point") && json["delivery_point"].IsObject) {
			foreach (var hoge in json["delivery_point"].GetDictionary()) {
				// Both key and value go through their text, so {"1": "500"} becomes
				// delivery_point[1] = 500.
				delivery_point.Add(Convert.ToInt32(hoge.Key.ToString()), Convert.ToInt64(hoge.Value.ToString()));
			}
		}
	}
}


/// <summary>
/// One guild member's row. Set reads guild_id, user_id, role, contribute_point and joined_time only
/// when they are present, and leaves their defaults otherwise. It reads icon_id, user_name,
/// multi_rank, last_login_time and favorite_type without a check.
/// </summary>
public class GuildMemberData:BaseGameData {
	/// <summary>
	/// Per-member quest statuses: the outer key comes from the "dimension_quest_data" object, and
	/// the inner key is the quest id.
	/// </summary>
	public Dictionary<int, Dictionary<int, MemberGuildRaidQuestData>> dimension_quest_data;

	public long 				guild_id		{get; private set;}
	public long					user_id			{get; private set;}
	public int					icon_id			{get; private set;}
	public int					role			{get; private set;}
	public long					contribute_point	{get; private set;}
	public string				joined_time		{get; private set;}
	public string				user_name		{get; private set;}
	public int					multi_rank		{get; private set;}
	public string				last_login_time		{get; private set;}
	public int					favorite_type		{get; private set;}

	public void Set(LitJson.JsonData json) {
		if (json.KeyExists("guild_id")) {
			guild_id	= Convert.ToInt64(json["guild_id"].ToString());
		}
		if (json.KeyExists("user_id")) {
			user_id		= Convert.ToInt64(json["user_id"].ToString());
		}
		icon_id					= Convert.ToInt32(json["icon_id"].ToString());
		if (json.KeyExists("role")) {
			role		= Convert.ToInt32(json["role"].ToString());
		}
		if (json.KeyExists("contribute_point")) {
			contribute_point	= Convert.ToInt64(json["contribute_point"].ToString());
		}
		if (json.KeyExists("joined_time")) {
			joined_time	= json["joined_time"].ToString();
		}

		// Rebuilt on every Set, so statuses from an earlier call do not carry over.
		dimension_quest_data		= new Dictionary<int, Dictionary<int, MemberGuildRaidQuestData>>();
		dimension_quest_data.Clear();
		if (json.KeyExists ("dimension_quest_data") && json["dimension_quest_data"].IsObject) {
			foreach (var dungeonData in json["dimension_quest_data"].GetDictionary()) {
				Dictionary<int, MemberGuildRaidQuestData> subDict = new Dictionary<int, MemberGuildRaidQuestData> ();
				// Each inner pair maps quest id to status; {"3": {"101": "1"}} yields
				// dimension_quest_data[3][101] with status 1.
				foreach (var dungeonQuestData in dungeonData.Value.GetDictionary()) {
					var dungeonId 		= Convert.ToInt32 (dungeonData.Key.ToString ());
					var questId 		= Convert.ToInt32 (dungeonQuestData.Key.ToString ());
					var questStatus		= Convert.ToInt32 (dungeonQuestData.Value.ToString ());

					MemberGuildRaidQuestData tmp = new MemberGuildRaidQuestData ();
					tmp.SetJson (questId.ToString(),questStatus.ToString());

					subDict.Add (questId, tmp);
				}
				dimension_quest_data.Add (ZalviNixExtensions.ToInt32(dungeonData.Key), subDict);
			}
		}


		user_name				= json["user_name"].ToString();
		multi_rank				= Convert.ToInt32(json["multi_rank"].ToString());
		last_login_time			= json["last_login_time"].ToString();
		favorite_type			= Convert.ToInt32(json["favorite_type"].ToString());
	}
}

/// <summary>
/// A quest id with its status. SetJson takes both as text, and Set reads them from the quest_id and
/// status keys.
/// </summary>
public class MemberGuildRaidQuestData {
	public int			questId				{get; private set;}
	public int			status				{get; private set;}

	public void Set(LitJson.JsonData json) {
		questId					= Convert.ToInt32(json["quest_id"].ToString());
		status					= Convert.ToInt32(json["status"].ToString());
	}
	public void SetJson(string questIdStr, string statusStr) {
		questId					= ZalviNixExtensions.ToInt32(questIdStr);
		status					= ZalviNixExtensions.ToInt32(statusStr);
	}
}




/// <summary>
/// One guild facility row, stored under its id in UserGuildData.facility. Set reads every field
/// from the JSON row.
/// </summary>
public class GuildFacilityData:BaseGameData {
	public int										id			{get; private set;}
	public string									name		{get; private set;}
	public string									comment		{get; private set;}
	public int										open_flag	{get; private set;}
	public int 										level		{get; private set;}
	public int 										unlock_level	{get; private set;}
	public int 										max_level	{get; private set;}
	public int 										contribute_point	{get; private set;}
	public int 										next_contribute_point	{get; private set;}
	public string									unlock_comment	{get; private set;}

	public void Set(LitJson.JsonData json) {
		id							= Convert.ToInt32(json["id"].ToString());
		name						= json["name"].ToString();
		comment						= json["comment"].ToString();
		// These fields go through ZalviNixExtensions.ToInt32 on the JsonData itself, while the
		// rest use Convert on its string form.
		open_flag					= ZalviNixExtensions.ToInt32(json["open_flag"]);
		level						= Convert.ToInt32(json["level"].ToString());
		unlock_level				= ZalviNixExtensions.ToInt32(json["unlock_level"]);
		max_level					= ZalviNixExtensions.ToInt32(json["max_level"]);
		contribute_point			= Convert.ToInt32(json["contribute_point"].ToString());
		next_contribute_point		= ZalviNixExtensions.ToInt32(json["next_contribute_point"]);
		unlock_comment				= json["unlock_comment"].ToString();
	}
}


/// <summary>
/// A guild icon entry. Set reads guild_id and icon_id from JSON, while SetDummy assigns them
/// directly without any JSON.
/// </summary>
public class GuildIconData:BaseGameData {
	public long 									guild_id			{get; private set;}
	public int 										icon_id				{get; private set;}

	public void Set(LitJson.JsonData json) {
		guild_id			= Convert.ToInt64(json["guild_id"].ToString());
		icon_id				= Convert.ToInt32(json["icon_id"].ToString());
	}

	public void SetDummy(int gId, int iId) {
		guild_id			= gId;
		icon_id				= iId;
	}
}
