/*
 * Holds the mypage state shared across screens: gift count and present list, banner and gacha
 * lists, background choices, the raid result and login-bonus debug settings. It also maps asset
 * and mission types to icon paths, labels and reward values. MypageConnectController fills
 * bannerData, gachaList, BgDic and raidResult from server JSON, and SetGiftData rebuilds giftData
 * from present responses. The mission helpers look up GameDataManager.missionData or
 * CacheManager.MissionMasterData by the mission id as a string, so that id must exist in the
 * matching table.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

/// <summary>
/// A singleton MonoBehaviour. SetGiftData expects a MypageBalloonController on the same GameObject
/// whenever a response carries present_count.
/// </summary>
public class MypageData : SingletonMonoBehaviour<MypageData>
{
	/// <summary>
	/// The values are 0, 1 and 2, and CheckBanner casts the server's integer type straight to this
	/// enum.
	/// </summary>
	public enum BANNER_TYPE : int
	{
		INFO,           //バナーstring "bn0001_big_tex"
		GACHA,          //ガシャのID int      id = 1
		EVENT           //イベントのID int    id = 1
	};

	public class BannerData
	{
		public int id;
		public BANNER_TYPE type;
		public int priority;
		/// <summary>
		/// CheckDataCount compares this value against a list count; the banner passes only when the
		/// list holds at least this many items.
		/// </summary>
		public int number;
		public string bannerPath;
		public string infoURL;
		/// <summary>
		/// Stays null unless the key matching the current graphics-quality setting was present.
		/// </summary>
		public string hash;
	};

	public class GachaData
	{
		public int id;
		public bool isTutorial;
		public bool isStepup;
		/// <summary>
		/// An int rather than a bool; it holds end_flag exactly as the server sent it.
		/// </summary>
		public int isEndFlg;
		public int priority;
		public string name;
		public List<int> ticketIds;
		public int countResetType;
		public int countResetMax;
		public int countResetWeek;
		public int countResetDay;
		public string countResetTime;
		/// <summary>
		/// 0 when the server omitted step_count.
		/// </summary>
		public int stepCount;
	};
	
	public bool isInMypage;
	// ギフトの数
	public int GiftNum = 0;
	// ログインボーナスの数
	public int LoginNum = 0;
	// ログインボーナス強制フラグ
	public bool isBonusDebug;
	// ログインボーナス強制のコンボ
	public int bonusDebugCombo;
	// ログインボーナス強制の日
	public int bonusDebugDay;
    //substance:宝箱を開けないと受信できないので、宝箱を開けた際に一覧を更新する
    public bool isReceivedRoomListUpdate;
	public int soloMultiQuestId;
	public GameDataManager.QuestType soloMultiQuestType;
	public GameDataManager.EventType soloMultiEventType;

	// ロビーのクエスト詳細
	public GameObject LobbyQuestDetail;

	public bool isLogin { get; set; }
	public bool isInfoEnd { get; set; }
	public bool isJobcraftOpenProduct { get; set; }

	/// <summary>
	/// Both lists are filled by append from server data in MypageConnectController.
	/// </summary>
	public List<BannerData> bannerData = new List<BannerData>();
	public List<GachaData> gachaList = new List<GachaData>();

	//アセット画像URLを取得
	public string GetUrl(int assetType, int id)
	{
		// Types 2, 3 and 10 pad the id to four digits; for example, type 2 with id 7 gives
		// /Image/icon/Item/ci0007_tex. Type 4 goes through the accessory master, type 7 asks
		// IconLoader, and every other type returns the dummy icon path.
		var url = string.Empty;
		switch(assetType)
		{
		case 7:
			var path = new UnitAssetPath(id, 0);
			url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(path);
			break;
		case 1:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		case 2:
			url = "/Image/icon/Item/ci" + id.ToString().PadLeft(4, '0') + "_tex";
			break;
		case 10:
			url = "/Image/icon/User2/pe" + id.ToString().PadLeft(4, '0') + "_tex";
			break;
		case 6:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		case 5:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		case 9:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		case 3:
			url = "/Image/icon/Rune/ru" + id.ToString().PadLeft(4, '0') + "_tex";
			break;
		case 4:
			// Looks up AccessoryMasterData by the id string and pads the stored id, not the
			// argument, to four digits. The key must exist.
			url = "/Image/icon/Equip/eq" + ZalviNixExtensions.Complete(CacheManager.AccessoryMasterData[id.ToString()].id, 4) + "_tex";
			break;
		case 8:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		default:
			url = "/Image/illust/Icon_128/ico_dummy01_128";
			break;
		}
		return url;
	}
	//アセット画像がDBのか判断
	public bool IsAsset(int assetType)
	{
		// Returns true for 2, 3, 4, 7 and 10, exactly the types for which GetUrl builds a real
		// path instead of the dummy.
		switch(assetType)
		{
		case 2:
		case 3:
		case 4:
		case 7:
		case 10:
			return true;
		}
		return false;
	}
	//サーバーからの取得物ローカルの画像取得
	public Texture2D SetLocalIcon(int assetType)
	{
		// Type 5 gives the exp-item texture and type 6 the limit-break texture. Every other type,
		// including those IsAsset accepts, falls back to rapisTex.
		if(assetType == 5)
		{
			return SingletonMonoBehaviour<MypageObject>.Instance.expItemTex;
		}
		if(assetType == 6)
		{
			return SingletonMonoBehaviour<MypageObject>.Instance.limitBreakTex;
		}
		return SingletonMonoBehaviour<MypageObject>.Instance.rapisTex;
	}

	//ミッションのタイプを日本語に変換（UI用）
	public string GetMissionType(MISSION_TYPE type)
	{
		// Each normal type shares its label with its SP counterpart. The guild label comes from
		// server config, and any unlisted type returns an empty string.
		var str = string.Empty;
		switch(type)
		{
		case MISSION_TYPE.DAILY:
		case MISSION_TYPE.DAILY_SP:
			str = "デイリー";
			break;
		case MISSION_TYPE.WEEKLY:
		case MISSION_TYPE.WEEKLY_SP:
			str = "ウィークリー";
			break;
		case MISSION_TYPE.REWARD:
			str = "リワード";
			break;
		case MISSION_TYPE.GUILD:
		case MISSION_TYPE.GUILD_SP:
			str = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name;
			break;
		}
		return str;
	}

	//アセットタイプを取得（ミッションの判別用）
	public int GetMissionAssetType(MissionUIData data)
	{
		// MissionType is an int compared with the enum casts. The normal and guild types index a
		// table by id, while the SP types read a single record. An unmatched type returns 0.
		switch(data.MissionType)
		{
		case (int)MISSION_TYPE.DAILY:
			return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetType;
		case (int)MISSION_TYPE.WEEKLY:
			return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetType;
		case (int)MISSION_TYPE.REWARD:
			return CacheManager.MissionMasterData[data.id.ToString()].asset_type;
		case (int)MISSION_TYPE.DAILY_SP:
			return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetType;
		case (int)MISSION_TYPE.WEEKLY_SP:
			return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetType;
		case (int)MISSION_TYPE.GUILD:
			return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetType;
		case (int)MISSION_TYPE.GUILD_SP:
			return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetType;
		}
		return 0;
	}

	//アセット個数を取得（ミッションから見る）
	public int GetMissionAssetNum(MissionUIData data)
	{
		// Follows the same dispatch as GetMissionAssetType. REWARD missions read asset_value from
		// the master data instead of a count.
		switch(data.MissionType)
		{
		case (int)MISSION_TYPE.DAILY:
			return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetCount;
		case (int)MISSION_TYPE.WEEKLY:
			return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetCount;
		case (int)MISSION_TYPE.REWARD:
			return CacheManager.MissionMasterData[data.id.ToString()].asset_value;
		case (int)MISSION_TYPE.DAILY_SP:
			return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetCount;
		case (int)MISSION_TYPE.WEEKLY_SP:
			return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetCount;
		case (int)MISSION_TYPE.GUILD:
			return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetCount;
		case (int)MISSION_TYPE.GUILD_SP:
			return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetCount;
		}
		return 0;
	}

	//アセットIdを取得（ミッションから見る）
	public int GetMissionAssetID(MissionUIData data)
	{
		// Follows the same dispatch as GetMissionAssetType, returning the reward's asset id; an
		// unmatched type returns 0.
		switch(data.MissionType)
		{
		case (int)MISSION_TYPE.DAILY:
			return Singleton<GameDataManager>.Instance.missionData.DailyData[data.id.ToString()].assetId;
		case (int)MISSION_TYPE.WEEKLY:
			return Singleton<GameDataManager>.Instance.missionData.WeeklyData[data.id.ToString()].assetId;
		case (int)MISSION_TYPE.REWARD:
			return CacheManager.MissionMasterData[data.id.ToString()].asset_id;
		case (int)MISSION_TYPE.DAILY_SP:
			return Singleton<GameDataManager>.Instance.missionData.DailySpData.assetId;
		case (int)MISSION_TYPE.WEEKLY_SP:
			return Singleton<GameDataManager>.Instance.missionData.WeeklySpData.assetId;
		case (int)MISSION_TYPE.GUILD:
			return Singleton<GameDataManager>.Instance.missionData.GuildMissionData[data.id.ToString()].assetId;
		case (int)MISSION_TYPE.GUILD_SP:
			return Singleton<GameDataManager>.Instance.missionData.GuildSpData.assetId;
		}
		return 0;
	}

	//レイドイベントが開催中か（ハラルド表示開始後ー開催しゅーりょー前まで）
	public bool CheckReidHerald()
	{
		// True as soon as any indicateData key maps to a Raid or SmallRaid herald event type. An
		// empty dictionary returns false.
		var data = Singleton<GameDataManager>.Instance.eventData.indicateData;
		foreach(var key in data.Keys)
		{
			if(EventTimeManager.GetHaraldEventType(key) == GameDataManager.EventType.Raid ||
               EventTimeManager.GetHaraldEventType(key) == GameDataManager.EventType.SmallRaid)
			{
				return true;
			}
		}
		return false;
	}

	//レイドイベントが開催中か（イベント確認）
	public bool CheckReid()
	{
		// A raid event counts only when both the raid-time and event-time checks pass. Collect
		// events count only when their event_type is SmallRaid and both checks pass for SmallRaid.
		var raidData = Singleton<GameDataManager>.Instance.eventData.raidEventData;
		foreach(var key in raidData.Keys)
		{
			if(EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.Raid) &&
				EventTimeManager.CheckEventTime(key, GameDataManager.EventType.Raid))
			{
				return true;
			}
		}

		var collectData = Singleton<GameDataManager>.Instance.eventData.collectEventData;
		foreach(var key in collectData.Keys)
		{
			if(collectData[key].event_type == (int)GameDataManager.EventType.SmallRaid &&
				EventTimeManager.CheckRaidEventTime(key, GameDataManager.EventType.SmallRaid) &&
				EventTimeManager.CheckEventTime(key, GameDataManager.EventType.SmallRaid))
			{
				return true;
			}
		}

		return false;
	}

	//ステップアップガシャがあるか確認
	public GachaData HaveStepGacha()
	{
		// This local list shadows the field, which is reached through this.gachaList.
		List<GachaData> gachaList = new List<GachaData>();
		for(int i = 0; i < this.gachaList.Count; ++i)
		{
			if(this.gachaList[i].isStepup)
			{
				gachaList.Add(this.gachaList[i]);
			}
		}
		//優先順位が高いステップアップだけ見せる
		GachaData ret = null;
		//優先順位は限定0、ノーマル1
		int priority = 100;
		// The lowest priority wins. The strict comparison keeps the first of equal priorities,
		// ignores priorities of 100 or more, and returns null when no step-up gacha exists. For
		// example, priorities 1 then 0 pick the second gacha.
		for(int i = 0; i < gachaList.Count; ++i)
		{
			if(priority > gachaList[i].priority)
			{
				ret = gachaList[i];
				priority = gachaList[i].priority;
			}
		}
		return ret;
	}

	/// <summary>プレゼント情報</summary>
	public List<GiftData> giftData = new List<GiftData>();
	/// <summary>
	/// Reads present_count directly under data, unlike CheckGiftCount, and refreshes the gift
	/// balloon when that key exists. giftData is cleared before the user_data checks, so a response
	/// without the present box leaves the list empty.
	/// </summary>
	public void SetGiftData(JsonData json)
	{
		if(json["data"].KeyExists("present_count"))
		{
			GiftNum = ZalviNixExtensions.ToInt32(json["data"]["present_count"]);
			MypageBalloonController ctrlBalloon = gameObject.GetComponent<MypageBalloonController>();
			ctrlBalloon.SetGiftBalloonText();
		}

		giftData.Clear();
		if(!json["data"].KeyExists("user_data"))
		{
			return;
		}
		if(!json["data"]["user_data"].KeyExists("user_present_box"))
		{
			return;
		}

		JsonData giftList = (JsonData)json["data"]["user_data"]["user_present_box"];

		// Accepts either an array of presents or one present object. Any other shape leaves
		// giftData empty.
		lock(giftData)
		{
			if(giftList.IsArray)
			{
				for(int i = 0; i < giftList.Count; ++i)
				{
					GiftData tmp = new GiftData();
					tmp.Set(giftList[i]);
					giftData.Add(tmp);
				}
			}
			else if(giftList.IsObject)
			{
				GiftData tmp = new GiftData();
				tmp.Set(giftList);
				giftData.Add(tmp);
			}
		}
	}

	/// <summary>
	/// レイドの結果を持っておく
	/// </summary>
	public RaidResultData raidResult { get; private set; }

	/// <summary>
	/// A status of "1" means success. For an array, each entry overwrites raidResult, so only the
	/// last one remains, and an empty array keeps the previous value.
	/// </summary>
	public void SetRaidResult(JsonData json)
	{
		if(json.IsObject)
		{
			var t = new RaidResultData();
			t.isSuccess = json["status"].ToString() == "1" ? true : false;
			t.id = ZalviNixExtensions.ToInt32(json["event_id"]);
			t.joinNum = Convert.ToInt64(json["join_num"].ToString());
			t.point = Convert.ToInt64(json["point"].ToString());
			raidResult = t;
		}
		else if(json.IsArray)
		{
			for(int i = 0; i < json.Count; ++i)
			{
				var t = new RaidResultData();
				t.isSuccess = json[i]["status"].ToString() == "1" ? true : false;
				t.id = ZalviNixExtensions.ToInt32(json[i]["event_id"]);
				t.joinNum = Convert.ToInt64(json[i]["join_num"].ToString());
				t.point = Convert.ToInt64(json[i]["point"].ToString());
				raidResult = t;
			}
		}
	}

	/// <summary>
	/// Sets raidResult back to null; download does not do this when the response lacks
	/// raid_results.
	/// </summary>
	public void ResetRaidResult()
	{
		raidResult = null;
	}

	/// <summary>背景タイプ</summary>
	public enum BgType
	{
		/// <summary>
		/// The server's integer type is cast straight to these values, 0 to 2, and used as the
		/// BgDic key.
		/// </summary>
		DEFAULT,            //ゲーム共通背景
		RAID_HERALD,        //レイド前
		RAID,               //レイド中
	};
	/// <summary>
	/// One background choice. CheckBgData keeps the entry with the smallest priority for each
	/// BgType.
	/// </summary>
	public class BgData
	{
		public int id;
		public int bg_id;
		public int priority;
		public BgType type;
	}
	//プライオリティが小さいデータだけ保存
	public Dictionary<BgType, BgData> BgDic = new Dictionary<BgType, BgData>();
}
