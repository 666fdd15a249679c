using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class ChatDataBase : Singleton<ChatDataBase>
{
	const string timeFormat = "yyyy-MM-dd HH:mm:ss";
	const double inBattleLimitSeconds = 1800;

	public readonly string dateFormatStr = "MM/dd HH:mm";
	public readonly int maxLoadMessageCount = 100;

	public FriendData MyData = new FriendData();
	public GuildChat.GuildData MyGuild;
	public Dictionary<string, FriendData> FriendDic = new Dictionary<string, FriendData>();
	public Dictionary<string, FriendData> RecentlyDic = new Dictionary<string, FriendData>();
	public Dictionary<string, FriendData> SerchUserDic = new Dictionary<string, FriendData>();
	public Dictionary<string, GroupData> GroupDic = new Dictionary<string, GroupData>();
	public Dictionary<string, GroupInfoData> GroupInfoDic = new Dictionary<string, GroupInfoData>();
	public Dictionary<string, Dictionary<string, FriendData>> InviteDic = new Dictionary<string, Dictionary<string, FriendData>>();
	public Dictionary<CHAT_TYPE, Dictionary<string, Dictionary<string, MessageData>>> messageDic = new Dictionary<CHAT_TYPE, Dictionary<string, Dictionary<string, MessageData>>>();
	public Dictionary<CHAT_TYPE, Dictionary<string, List<string>>> newMessageIdDic = new Dictionary<CHAT_TYPE, Dictionary<string, List<string>>>();
	public Dictionary<string, LogfeedData> timeLineData = new Dictionary<string, LogfeedData>();
	public Dictionary<string, ChatEventData> eventData = new Dictionary<string, ChatEventData>();
	public Dictionary<int, string> ReportType = new Dictionary<int, string>();
	public Dictionary<string, string> friendMessageTs = new Dictionary<string, string>();
	public Dictionary<string, string> groupMessageTs = new Dictionary<string, string>();
	public KeyValuePair<string, string> guildMessageTs = new KeyValuePair<string, string>(null, null);
	public KeyValuePair<string, string> guildSystemMessageTs = new KeyValuePair<string, string>(null, null);

	public int newTimelineCount;
	public int newInviteCount;
	public int onlineFriendNum;
	public bool isSystemMessFlg;
	public bool isInviteFlg;
	public bool isSkipGuildChatSe;
	public string nowFriendViewId = string.Empty;
	public string nowGroupViewId = string.Empty;
	public Action friendMessageUIUpdate;
	public Action groupMessageUIUpdate;

	Dictionary<string, int> friendBalloon = new Dictionary<string, int>();
	Dictionary<string, GroupMessageCountData> groupBalloon = new Dictionary<string, GroupMessageCountData>();
	GuildMessageCountData guildBalloon = new GuildMessageCountData();
	List<InBattleTime> inBattleTimeList = new List<InBattleTime>();

	#region 共通
	static string Str(Dictionary<string, object> dic, string key)
	{
		return dic != null && dic.ContainsKey(key) && dic[key] != null ? dic[key].ToString() : string.Empty;
	}

	static int Int(string str)
	{
		int value;
		int.TryParse(str, out value);
		return value;
	}

	static DateTime ParseTime(Dictionary<string, object> dic, string key)
	{
		string str = Str(dic, key);
		return string.IsNullOrEmpty(str) ? Singleton<GameDataManager>.Instance.GetCurrentDateTime() : str.FromString();
	}

	static T SetFriendData<T>(T data, Dictionary<string, object> dic) where T : FriendData
	{
		if (dic.ContainsKey("id")) data.id = Convert.ToInt64(dic["id"].ToString());
		if (dic.ContainsKey("name")) data.userName = dic["name"].ToString();
		if (dic.ContainsKey("comment")) data.comment = dic["comment"].ToString();
		if (dic.ContainsKey("icon_id")) data.iconId = dic["icon_id"].ToString();
		if (dic.ContainsKey("multi_rank")) data.multiRank = dic["multi_rank"].ToString();
		if (dic.ContainsKey("online")) data.status = (FRIEND_STATUS)Convert.ToInt32(dic["online"].ToString());
		if (dic.ContainsKey("push")) data.isPushOn = dic["push"].ToString() != "0";
		if (dic.ContainsKey("favorite_type")) data.favoriteType = Convert.ToInt32(dic["favorite_type"].ToString());
		if (dic.ContainsKey("created_time")) data.createTime = ParseTime(dic, "created_time");
		if (dic.ContainsKey("updated_time")) data.updatedTime = ParseTime(dic, "updated_time");
		return data;
	}

	void ShowHeader(string message, DateTime time, bool isAdmin, string adminId)
	{
		GlobalMenuController menu = SingletonMonoBehaviour<GlobalMenuController>.Instance;
		if (menu != null && menu.ctrlChat != null)
		{
			menu.ctrlChat.UpdateMessage(message, time.ToString(dateFormatStr), isAdmin, adminId);
		}
	}

	string SenderName(MessageData data)
	{
		if (FriendDic.ContainsKey(data.senderId)) return FriendDic[data.senderId].userName;
		if (GroupInfoDic.ContainsKey(data.id) && GroupInfoDic[data.id].member.ContainsKey(data.senderId)) return GroupInfoDic[data.id].member[data.senderId].userName;
		GuildChat.GuildMemberChatData member = MyGuild != null ? MyGuild.FindMember(x => x.id.ToString() == data.senderId) : null;
		return member != null ? member.userName : string.Empty;
	}

	public void CheckElapsedTime(Text text, FriendData data, double subTime)
	{
		if (text == null) return;
		if (data.status != FRIEND_STATUS.OffLine || subTime < 60) text.text = "0分前";
		else if (subTime < 3600) text.text = ((int)(subTime / 60)) + "分前";
		else if (subTime < 86400) text.text = ((int)(subTime / 3600)) + "時間前";
		else if (subTime < 604800) text.text = ((int)(subTime / 86400)) + "日前";
		else text.text = "一週間以上前";
	}

	public void SetReportType(JsonData json)
	{
		ReportType.Clear();
		foreach (string key in json.Keys)
		{
			ReportType[key.ToInt32()] = json[key].ToString();
		}
	}

	public void UpdateUserInfo(Dictionary<string, object> dic)
	{
		string id = Str(dic, "id");
		if (MyData.id.ToString() == id) SetFriendData(MyData, dic);
		if (FriendDic.ContainsKey(id)) SetFriendData(FriendDic[id], dic);
		if (RecentlyDic.ContainsKey(id)) SetFriendData(RecentlyDic[id], dic);
		if (SerchUserDic.ContainsKey(id)) SetFriendData(SerchUserDic[id], dic);
		foreach (GroupInfoData info in GroupInfoDic.Values)
		{
			if (info.member.ContainsKey(id)) SetFriendData(info.member[id], dic);
		}
		GuildChat.GuildMemberChatData member = MyGuild != null ? MyGuild.FindMember(x => x.id.ToString() == id) : null;
		if (member != null) SetFriendData(member, dic);
		if (friendMessageUIUpdate != null) friendMessageUIUpdate();
		if (groupMessageUIUpdate != null) groupMessageUIUpdate();
	}
	#endregion

	#region フレンド
	public void UpdateFriendData(Dictionary<string, object> dic, bool isInit)
	{
		string id = Str(dic, "id");
		if (string.IsNullOrEmpty(id)) return;
		if (FriendDic.ContainsKey(id))
		{
			SetFriendData(FriendDic[id], dic);
			return;
		}
		FriendData data = SetFriendData(new FriendData { isPushOn = true }, dic);
		FriendDic.Add(id, data);
		FriendController ctrlFriend = Singleton<GameChatManager>.Instance.ctrlFriend;
		if (!isInit && ctrlFriend != null && ctrlFriend.addFriendList != null) ctrlFriend.addFriendList(data);
	}

	public void RemoveFriendData(Dictionary<string, object> dic)
	{
		FriendDic.Remove(Str(dic, "id"));
		friendBalloon.Remove(Str(dic, "id"));
	}

	public void CountOnlineFriend()
	{
		onlineFriendNum = FriendDic.Values.Count(x => x.status != FRIEND_STATUS.OffLine);
	}

	public void UpdateRecentlyData(Dictionary<string, object> dic)
	{
		string id = Str(dic, "id");
		RecentlyDic[id] = SetFriendData(RecentlyDic.ContainsKey(id) ? RecentlyDic[id] : new FriendData(), dic);
	}

	public void RemoveRecentlyData(Dictionary<string, object> dic)
	{
		RecentlyDic.Remove(Str(dic, "id"));
	}

	public void ClearSerchUser()
	{
		SerchUserDic.Clear();
	}

	public void ReceiveSerchUserResult(Dictionary<string, object> dic)
	{
		SerchUserDic[Str(dic, "id")] = SetFriendData(new FriendData(), dic);
	}

	public void SetInBattleTime(string id)
	{
		if (!inBattleTimeList.Exists(x => x.id == id)) inBattleTimeList.Add(new InBattleTime { id = id, time = Singleton<GameDataManager>.Instance.GetCurrentDateTime() });
	}

	public void RemoveInBattleTime(string id)
	{
		inBattleTimeList.RemoveAll(x => x.id == id);
	}

	// 戦闘中のまま一定時間更新がないユーザーはオフライン扱いにする
	public void CheckInBattleTime()
	{
		if (inBattleTimeList.Count == 0) return;
		DateTime now = Singleton<GameDataManager>.Instance.GetCurrentDateTime();
		foreach (InBattleTime t in inBattleTimeList.FindAll(x => (now - x.time).TotalSeconds > inBattleLimitSeconds))
		{
			inBattleTimeList.Remove(t);
			if (FriendDic.ContainsKey(t.id)) FriendDic[t.id].status = FRIEND_STATUS.OffLine;
			foreach (GroupInfoData info in GroupInfoDic.Values)
			{
				if (info.member.ContainsKey(t.id)) info.member[t.id].status = FRIEND_STATUS.OffLine;
			}
			GuildChat.GuildMemberChatData member = MyGuild != null ? MyGuild.FindMember(x => x.id.ToString() == t.id) : null;
			if (member != null) member.status = FRIEND_STATUS.OffLine;
		}
	}
	#endregion

	#region グループ
	public void UpdateGroupData(Dictionary<string, object> dic, Action<string> getMenber)
	{
		string id = Str(dic, "id");
		if (string.IsNullOrEmpty(id)) return;
		GroupData data = GroupDic.ContainsKey(id) ? GroupDic[id] : new GroupData { id = Convert.ToInt64(id), isLogin = true, isPushOn = true, isInvitePushOn = true };
		if (dic.ContainsKey("name")) data.groupName = dic["name"].ToString();
		if (dic.ContainsKey("role")) data.role = (GROUP_ROLE)Convert.ToInt32(dic["role"].ToString());
		if (dic.ContainsKey("push")) data.isPushOn = dic["push"].ToString() != "0";
		if (dic.ContainsKey("push_invite")) data.isInvitePushOn = dic["push_invite"].ToString() != "0";
		if (dic.ContainsKey("official")) data.isOfficial = dic["official"].ToString() != "0";
		if (dic.ContainsKey("created_time")) data.createTime = ParseTime(dic, "created_time");
		if (dic.ContainsKey("updated_time")) data.updatedTime = ParseTime(dic, "updated_time");
		GroupDic[id] = data;
		if (getMenber != null) getMenber(id);
	}

	public void RemoveGroupData(Dictionary<string, object> dic, Action<LOGFEED_TYPE, string, ChatDataModelBase> makeTimeline)
	{
		string id = Str(dic, "id");
		if (!GroupDic.ContainsKey(id)) return;
		GroupData data = GroupDic[id];
		GroupDic.Remove(id);
		GroupInfoDic.Remove(id);
		groupBalloon.Remove(id);
		RemoveMessage(CHAT_TYPE.GROUP, id);
		if (makeTimeline != null) makeTimeline(LOGFEED_TYPE.NORMAL_LOG, "グループ\"" + data.groupName + "\"から退室しました", data);
	}

	public void UpdateGroupMenberData(string groupId, string groupName, Dictionary<string, object> dic)
	{
		if (!GroupInfoDic.ContainsKey(groupId)) GroupInfoDic.Add(groupId, new GroupInfoData { id = groupId });
		GroupInfoData info = GroupInfoDic[groupId];
		info.groupName = groupName;
		if (GroupDic.ContainsKey(groupId)) GroupDic[groupId].groupName = groupName;
		string id = Str(dic, "id");
		GroupMenberData member = SetFriendData(info.member.ContainsKey(id) ? info.member[id] : new GroupMenberData(), dic);
		if (dic.ContainsKey("role")) member.role = (GROUP_ROLE)Convert.ToInt32(dic["role"].ToString());
		member.isInGroupFlg = Str(dic, "deleted") == "0";
		info.member[id] = member;
		if (id == MyData.id.ToString() && GroupDic.ContainsKey(groupId)) GroupDic[groupId].role = member.role;
	}

	public void RemoveGroupMenberData(string groupId, string userId)
	{
		if (userId == MyData.id.ToString())
		{
			GroupDic.Remove(groupId);
			GroupInfoDic.Remove(groupId);
			groupBalloon.Remove(groupId);
			return;
		}
		if (GroupInfoDic.ContainsKey(groupId)) GroupInfoDic[groupId].member.Remove(userId);
	}

	public void CountOnlineMenber(string groupId)
	{
		if (!GroupDic.ContainsKey(groupId) || !GroupInfoDic.ContainsKey(groupId)) return;
		GroupDic[groupId].onlineMenberNum = GroupInfoDic[groupId].member.Values.Count(x => x.isInGroupFlg && x.status != FRIEND_STATUS.OffLine);
	}

	public void CountOnlineMenberAllGroup()
	{
		foreach (string id in GroupInfoDic.Keys.ToList()) CountOnlineMenber(id);
	}

	// 開始したバトル部屋へのグループ招待を終了済みにする
	public void GroupMessageChangeType(string roomName)
	{
		if (!messageDic.ContainsKey(CHAT_TYPE.GROUP)) return;
		string key = "\"name\":\"" + roomName;
		foreach (var room in messageDic[CHAT_TYPE.GROUP].ToList())
		{
			foreach (MessageData m in room.Value.Values.Where(x => x.type == CHAT_TYPE.GROUP_BATTLE_INVITE && x.message != null && (x.message.Contains(key + "\"") || x.message.Contains(key + "/"))).ToList())
			{
				Singleton<GameChatManager>.Instance.ctrlGroup.ChangeMessType(room.Key, m.num);
				UpdateGroupInviteMesaage(room.Key, m.num);
			}
		}
	}
	#endregion

	#region ギルド
	public void UpdateGuildData(Dictionary<string, object> dic, Action<string> getMenber)
	{
		string id = Str(dic, "id");
		if (MyGuild == null || MyGuild.id.ToString() != id) MyGuild = new GuildChat.GuildData();
		MyGuild.Set(dic);
		if (getMenber != null) getMenber(MyGuild.id.ToString());
	}

	public void RemoveGuildData(Dictionary<string, object> dic, Action<LOGFEED_TYPE, string, ChatDataModelBase> makeTimeline)
	{
		if (MyGuild != null && MyGuild.id.ToString() == Str(dic, "id")) RemoveGuildData(MyGuild, makeTimeline);
	}

	public void RemoveGuildData(GuildChat.GuildData guild, Action<LOGFEED_TYPE, string, ChatDataModelBase> makeTimeline)
	{
		if (guild == null) return;
		RemoveMessage(CHAT_TYPE.GUILD, guild.id.ToString());
		guildBalloon = new GuildMessageCountData();
		if (MyGuild == guild) MyGuild = null;
		if (makeTimeline != null) makeTimeline(LOGFEED_TYPE.NORMAL_LOG, "ユニオン\"" + guild.guildName.Value + "\"から脱退しました", guild);
	}
	#endregion

	#region タイムライン・申請
	LogfeedData MakeLogfeedData(Dictionary<string, object> dic, bool isAdmin)
	{
		LogfeedData data = new LogfeedData { isAdmin = isAdmin, id = Str(dic, "id"), userId = Str(dic, "user_id"), actionUserId = Str(dic, "action_user_id"), message = Str(dic, "message"), createTime = ParseTime(dic, "created_time"), updatedTime = ParseTime(dic, "updated_time") };
		data.type = (LOGFEED_TYPE)Int(Str(dic, "type"));
		if (FriendDic.ContainsKey(data.actionUserId)) data.data = FriendDic[data.actionUserId];
		return data;
	}

	public void UpdateTimelineList(Dictionary<string, object> dic, ChatControllerBase.MakeLogfeed makeTimeline, bool isAdmin)
	{
		LogfeedData data = MakeLogfeedData(dic, isAdmin);
		bool isNew = !timeLineData.ContainsKey(data.id);
		timeLineData[data.id] = data;
		if (!isNew) return;
		newTimelineCount++;
		if (isAdmin) ShowHeader(data.message, data.createTime, true, data.id);
		if (makeTimeline != null) makeTimeline(data);
	}

	public void RemoveTimelineList(Dictionary<string, object> dic)
	{
		timeLineData.Remove(Str(dic, "id"));
	}

	public void LastTimelineList(Dictionary<string, object> dic, bool isAdmin)
	{
		ShowHeader(Str(dic, "message"), ParseTime(dic, "created_time"), isAdmin, Str(dic, "id"));
	}

	ChatEventData MakeEventData(Dictionary<string, object> dic)
	{
		ChatEventData data = new ChatEventData { id = Str(dic, "id"), value = Str(dic, "value"), status = Str(dic, "status"), message = Str(dic, "message"), createTime = ParseTime(dic, "created_time"), updatedTime = ParseTime(dic, "updated_time") };
		data.type = (LOGFEED_TYPE)Int(Str(dic, "type"));
		Dictionary<string, object> user = dic.ContainsKey("action_user") ? dic["action_user"] as Dictionary<string, object> : null;
		string userId = Str(dic, "action_user_id");
		data.actionUserData = user != null ? SetFriendData(new FriendData(), user) : FriendDic.ContainsKey(userId) ? FriendDic[userId] : new FriendData { id = (long)Int(userId), userName = string.Empty, iconId = "0" };
		if (data.type == LOGFEED_TYPE.QUEST_INVITE && !string.IsNullOrEmpty(data.value))
		{
			JsonData json = JsonMapper.ToObject(data.value);
			Func<string, string> val = key => json.KeyExists(key) ? json[key].ToString() : string.Empty;
			string[] names = val("name").Split(new[] { '/' }, 2);
			data.battleInviteValue = new BattleInviteData { roomName = names[0], publicRoomName = names.Length > 1 ? names[1] : string.Empty, mrLimit = val("mr"), isPass = val("key") == "1", creater = data.actionUserData, menber = new List<FriendData>(), questType = val("questType"), eventType = val("eventType"), nId = val("nId"), questId = val("questId"), createTime = data.createTime, updatedTime = data.updatedTime };
		}
		return data;
	}

	public void UpdateEventList(Dictionary<string, object> dic, ChatControllerBase.MakeEventList makeInvite)
	{
		ChatEventData data = MakeEventData(dic);
		bool isNew = !eventData.ContainsKey(data.id);
		eventData[data.id] = data;
		if (!isNew) return;
		newInviteCount++;
		if (makeInvite != null) makeInvite(data);
	}

	public void RemoveEventList(Dictionary<string, object> dic)
	{
		eventData.Remove(Str(dic, "id"));
	}

	public void LastEventList(Dictionary<string, object> dic)
	{
		ChatEventData data = MakeEventData(dic);
		ShowHeader(data.message, data.createTime, false, string.Empty);
	}
	#endregion

	#region バルーン
	GroupMessageCountData GroupCount(string id)
	{
		if (!groupBalloon.ContainsKey(id)) groupBalloon.Add(id, new GroupMessageCountData());
		return groupBalloon[id];
	}

	public void ClearHeaderBalloonCounter()
	{
		friendBalloon.Clear();
		groupBalloon.Clear();
		guildBalloon = new GuildMessageCountData();
		newTimelineCount = 0;
		newInviteCount = 0;
	}

	public void SetInitialFriendBalloonNum(string id, int num, string push)
	{
		friendBalloon[id] = num;
		if (!string.IsNullOrEmpty(push) && FriendDic.ContainsKey(id)) FriendDic[id].isPushOn = push != "0";
	}

	public void RemoveFriendMessageBalloonCount(string id)
	{
		friendBalloon.Remove(id);
	}

	public void SetInitialGroupBalloonNum(string id, int num, CHAT_TYPE type)
	{
		GroupMessageCountData count = GroupCount(id);
		if (type == CHAT_TYPE.GROUP) { count.initialChatCount = num; count.chatCount = 0; }
		else { count.initialInviteCount = num; count.inviteCount = 0; }
	}

	public int GetGroupBalloonNum(string id, CHAT_TYPE type)
	{
		if (!groupBalloon.ContainsKey(id)) return 0;
		GroupMessageCountData count = groupBalloon[id];
		return type == CHAT_TYPE.GROUP ? count.initialChatCount + count.chatCount : count.initialInviteCount + count.inviteCount;
	}

	public void RemoveGroupMessageBalloonCount(string id, CHAT_TYPE type)
	{
		GroupMessageCountData count = GroupCount(id);
		if (type == CHAT_TYPE.GROUP) { count.initialChatCount = 0; count.chatCount = 0; }
		else { count.initialInviteCount = 0; count.inviteCount = 0; }
	}

	public void SetInitialGuildBalloonNum(string id, int num, CHAT_TYPE type)
	{
		if (type == CHAT_TYPE.GUILD) { guildBalloon.initialChatCount = num; guildBalloon.chatCount = 0; }
		else if (type == CHAT_TYPE.GUILD_SYSTEM) { guildBalloon.initialSystemCount = num; guildBalloon.systemCount = 0; }
		else { guildBalloon.initialInviteCount = num; guildBalloon.inviteCount = 0; }
	}

	public int GetGuildBalloonNum()
	{
		GuildMessageCountData c = guildBalloon;
		return c.initialChatCount + c.chatCount + c.initialInviteCount + c.inviteCount + c.initialSystemCount + c.systemCount;
	}

	public void SetInitialTimelineBalloonNum(int num)
	{
		newTimelineCount = num;
	}

	public void ClearTimelineBalloonCount()
	{
		newTimelineCount = 0;
	}

	public void SetInitialInviteBalloonNum(int num)
	{
		newInviteCount = num;
	}

	public void ClearInviteBalloonCount()
	{
		newInviteCount = 0;
	}

	// 他人からの新着メッセージを数え、ヘッダーに表示する
	public void HeaderMessage(MessageData data, bool isAdmin, bool isCount = true)
	{
		if (data.senderId == MyData.id.ToString()) return;
		if (isCount)
		{
			switch (data.type)
			{
			case CHAT_TYPE.FRIEND: friendBalloon[data.id] = (friendBalloon.ContainsKey(data.id) ? friendBalloon[data.id] : 0) + 1; break;
			case CHAT_TYPE.GROUP: case CHAT_TYPE.GROUP_MASTER_CHANGE: GroupCount(data.id).chatCount++; break;
			case CHAT_TYPE.GROUP_BATTLE_INVITE: case CHAT_TYPE.GROUP_END_BATTLE_INVITE: GroupCount(data.id).inviteCount++; break;
			case CHAT_TYPE.GUILD: guildBalloon.chatCount++; break;
			case CHAT_TYPE.GUILD_SYSTEM: guildBalloon.systemCount++; break;
			case CHAT_TYPE.GUILD_BATTLE_INVITE: case CHAT_TYPE.GUILD_END_BATTLE_INVITE: guildBalloon.inviteCount++; break;
			}
		}
		if (data.type == CHAT_TYPE.GUILD_SYSTEM && isSkipGuildChatSe) return;
		string name = SenderName(data);
		ShowHeader((string.IsNullOrEmpty(name) ? string.Empty : name + "：") + data.FixMessage, data.updatedTime, isAdmin, string.Empty);
	}

	public void LastMessage(CHAT_TYPE type, Dictionary<string, object> dic)
	{
		HeaderMessage(SerializeMessage(type, dic, Str(dic, "room_id")), false, false);
	}
	#endregion

	#region メッセージ
	static CHAT_TYPE RoomType(CHAT_TYPE type)
	{
		switch (type)
		{
		case CHAT_TYPE.GROUP_BATTLE_INVITE: case CHAT_TYPE.GROUP_END_BATTLE_INVITE: case CHAT_TYPE.GROUP_MASTER_CHANGE: return CHAT_TYPE.GROUP;
		case CHAT_TYPE.GUILD_BATTLE_INVITE: case CHAT_TYPE.GUILD_END_BATTLE_INVITE: return CHAT_TYPE.GUILD;
		default: return type;
		}
	}

	// 招待メッセージはチャットとは別のファイルに保存する
	static string FileName(CHAT_TYPE type, string id)
	{
		switch (type)
		{
		case CHAT_TYPE.GROUP_BATTLE_INVITE: case CHAT_TYPE.GROUP_END_BATTLE_INVITE: return "GROUP_INVITE_" + id;
		case CHAT_TYPE.GUILD_BATTLE_INVITE: case CHAT_TYPE.GUILD_END_BATTLE_INVITE: return "GUILD_INVITE_" + id;
		default: return RoomType(type) + "_" + id;
		}
	}

	// サーバーの type は 1:バトル招待 2:終了したバトル招待 3:マスター変更、それ以外は通常メッセージ
	public static MessageData SerializeMessage(CHAT_TYPE type, Dictionary<string, object> dic, string id)
	{
		string kind = Str(dic, "type");
		MessageData data = new MessageData { type = type, id = id, num = Str(dic, "num"), senderId = Str(dic, "sender_id"), friendId = Str(dic, "friend_id"), message = Str(dic, "message"), createTime = ParseTime(dic, "created_time") };
		data.updatedTime = dic != null && dic.ContainsKey("updated_time") ? ParseTime(dic, "updated_time") : data.createTime;
		if (type == CHAT_TYPE.GROUP)
		{
			data.type = kind == "1" ? CHAT_TYPE.GROUP_BATTLE_INVITE : kind == "2" ? CHAT_TYPE.GROUP_END_BATTLE_INVITE : kind == "3" ? CHAT_TYPE.GROUP_MASTER_CHANGE : type;
		}
		else if (type == CHAT_TYPE.GUILD)
		{
			data.type = kind == "1" ? CHAT_TYPE.GUILD_BATTLE_INVITE : kind == "2" ? CHAT_TYPE.GUILD_END_BATTLE_INVITE : type;
		}
		return data;
	}

	Dictionary<string, MessageData> Room(CHAT_TYPE type, string id)
	{
		type = RoomType(type);
		if (!messageDic.ContainsKey(type)) messageDic.Add(type, new Dictionary<string, Dictionary<string, MessageData>>());
		if (!messageDic[type].ContainsKey(id)) messageDic[type].Add(id, new Dictionary<string, MessageData>());
		return messageDic[type][id];
	}

	static MessageStorageData ToStorage(MessageData data)
	{
		MessageStorageData s = new MessageStorageData();
		s.type.Add((int)data.type);
		s.num.Add(data.num);
		s.id.Add(data.id);
		s.senderId.Add(data.senderId ?? string.Empty);
		s.friendId.Add(data.friendId ?? string.Empty);
		s.message.Add(data.message ?? string.Empty);
		s.createTime.Add(data.createTime.ToString(timeFormat));
		s.updatedTime.Add(data.updatedTime.ToString(timeFormat));
		return s;
	}

	public void UpdateMessage(CHAT_TYPE type, string id, Dictionary<string, object> dic, ChatControllerBase.MakeChatLog makeChatLog)
	{
		MessageData data = SerializeMessage(type, dic, id);
		Dictionary<string, MessageData> room = Room(type, id);
		if (room.ContainsKey(data.num))
		{
			room[data.num].type = data.type;
			return;
		}
		room.Add(data.num, data);
		SaveMessageAppend(data);
		if (data.senderId != MyData.id.ToString())
		{
			CHAT_TYPE roomType = RoomType(type);
			if (!newMessageIdDic.ContainsKey(roomType)) newMessageIdDic.Add(roomType, new Dictionary<string, List<string>>());
			if (!newMessageIdDic[roomType].ContainsKey(id)) newMessageIdDic[roomType].Add(id, new List<string>());
			newMessageIdDic[roomType][id].Add(data.num);
		}
		if (makeChatLog != null) makeChatLog(data, false);
	}

	public void UpdateOldMessage(CHAT_TYPE type, string id, Dictionary<string, object> dic)
	{
		MessageData data = SerializeMessage(type, dic, id);
		Dictionary<string, MessageData> room = Room(type, id);
		if (room.ContainsKey(data.num)) return;
		data.isAlreadyRead = true;
		room.Add(data.num, data);
		SaveOldMessage(data);
	}

	public string GetNewMessageId(CHAT_TYPE type, string id)
	{
		type = RoomType(type);
		if (!newMessageIdDic.ContainsKey(type) || !newMessageIdDic[type].ContainsKey(id) || newMessageIdDic[type][id].Count == 0) return string.Empty;
		return newMessageIdDic[type][id][0];
	}

	public void ResetNewMessage(CHAT_TYPE type, string id)
	{
		type = RoomType(type);
		if (newMessageIdDic.ContainsKey(type)) newMessageIdDic[type].Remove(id);
		Dictionary<string, MessageData> room = messageDic.ContainsKey(type) && messageDic[type].ContainsKey(id) ? messageDic[type][id] : null;
		if (room != null) foreach (MessageData m in room.Values) m.isAlreadyRead = true;
	}

	public MessageData GetEndHistory(string id, CHAT_TYPE type)
	{
		Dictionary<string, MessageData> room = Room(type, id);
		DateTime oldest = room.Count > 0 ? room.Values.Min(x => x.updatedTime) : Singleton<GameDataManager>.Instance.GetCurrentDateTime();
		return new MessageData { type = type, id = id, num = MessageData.EndHistoryNumber, senderId = string.Empty, friendId = string.Empty, message = MessageData.EndOfHistory, createTime = oldest, updatedTime = oldest, isAlreadyRead = true };
	}

	public void SaveMessageAppend(MessageData data)
	{
		Storage.SaveAppend(ToStorage(data), FileName(data.type, data.id));
	}

	public void SaveOldMessage(MessageData data)
	{
		if (!Storage.SaveFirstLine(ToStorage(data), FileName(data.type, data.id)))
		{
			Storage.SaveAppend(ToStorage(data), FileName(data.type, data.id));
		}
	}

	// 保存済みの末尾 count 件を読み込む。ファイルを全て読んだ（サーバーに過去分を取りに行く）場合 true
	bool LoadFile(CHAT_TYPE type, string id, int count)
	{
		MessageStorageData data = new MessageStorageData();
		bool isAll = Storage.LoadLast(count, data, FileName(type, id));
		Dictionary<string, MessageData> room = Room(type, id);
		for (int i = 0; i < data.num.Count; i++)
		{
			if (room.ContainsKey(data.num[i])) continue;
			room.Add(data.num[i], new MessageData { type = (CHAT_TYPE)data.type[i], num = data.num[i], id = data.id[i], senderId = data.senderId[i], friendId = data.friendId[i], message = data.message[i], createTime = data.createTime[i].FromString(), updatedTime = data.updatedTime[i].FromString(), isAlreadyRead = true });
		}
		return isAll;
	}

	public bool LoadMessageData(CHAT_TYPE type, long id, int count)
	{
		return LoadFile(type, id.ToString(), count);
	}

	public void LoadGroupInviteMessageData(long id, int count)
	{
		LoadFile(CHAT_TYPE.GROUP_BATTLE_INVITE, id.ToString(), count);
	}

	public void LoadGuildInviteMessageData(long id, int count)
	{
		LoadFile(CHAT_TYPE.GUILD_BATTLE_INVITE, id.ToString(), count);
	}

	public void RemoveMessage(CHAT_TYPE type, string id)
	{
		type = RoomType(type);
		List<CHAT_TYPE> types = new List<CHAT_TYPE> { type };
		if (type == CHAT_TYPE.GROUP) types.Add(CHAT_TYPE.GROUP_BATTLE_INVITE);
		if (type == CHAT_TYPE.GUILD) types.AddRange(new[] { CHAT_TYPE.GUILD_BATTLE_INVITE, CHAT_TYPE.GUILD_SYSTEM });
		foreach (CHAT_TYPE t in types)
		{
			if (messageDic.ContainsKey(t)) messageDic[t].Remove(id);
			if (newMessageIdDic.ContainsKey(t)) newMessageIdDic[t].Remove(id);
			Storage.DeleteChatFile(FileName(t, id));
		}
		if (type == CHAT_TYPE.FRIEND && friendMessageTs.Remove(id)) SaveFriendMessageTsData();
		if (type == CHAT_TYPE.GROUP && groupMessageTs.Remove(id)) SaveGroupMessageTsData();
		if (type == CHAT_TYPE.GUILD)
		{
			guildMessageTs = new KeyValuePair<string, string>(null, null);
			guildSystemMessageTs = new KeyValuePair<string, string>(null, null);
			SaveGuildMessageTsData();
			SaveGuildSystemMessageTsData();
		}
	}

	// messages が null なら num のバトル招待を、そうでなければ受信した過去ログ中のバトル招待を終了済みにする
	void UpdateInviteMessage(CHAT_TYPE type, string id, string num, object messages)
	{
		List<string> nums = new List<string>();
		if (messages == null) nums.Add(num);
		else foreach (object o in (List<object>)messages) nums.Add(Str(o as Dictionary<string, object>, "num"));
		Dictionary<string, MessageData> room = Room(type, id);
		string file = FileName(type == CHAT_TYPE.GROUP ? CHAT_TYPE.GROUP_BATTLE_INVITE : CHAT_TYPE.GUILD_BATTLE_INVITE, id);
		MessageStorageData data = null;
		bool changed = false;
		foreach (string n in nums)
		{
			if (!room.ContainsKey(n)) continue;
			MessageData m = room[n];
			if (m.type != CHAT_TYPE.GROUP_BATTLE_INVITE && m.type != CHAT_TYPE.GUILD_BATTLE_INVITE) continue;
			m.type = m.type == CHAT_TYPE.GROUP_BATTLE_INVITE ? CHAT_TYPE.GROUP_END_BATTLE_INVITE : CHAT_TYPE.GUILD_END_BATTLE_INVITE;
			if (data == null) Storage.LoadLast(int.MaxValue - 1, data = new MessageStorageData(), file);
			int i = data.num.IndexOf(n);
			if (i < 0) continue;
			data.type[i] = (int)m.type;
			changed = true;
		}
		if (!changed) return;
		Storage.DeleteChatFile(file);
		Storage.SaveAppend(data, file);
	}

	public void UpdateGroupInviteMesaage(string id, string num, object messages = null)
	{
		UpdateInviteMessage(CHAT_TYPE.GROUP, id, num, messages);
	}

	public void UpdateGuildInviteMesaage(string id, string num, object messages = null)
	{
		UpdateInviteMessage(CHAT_TYPE.GUILD, id, num, messages);
	}
	#endregion

	#region タイムスタンプ保存
	static void SaveTs(IEnumerable<KeyValuePair<string, string>> pairs, string fileName)
	{
		MessageTsData data = new MessageTsData();
		foreach (KeyValuePair<string, string> pair in pairs)
		{
			data.id.Add(pair.Key);
			data.ts.Add(pair.Value ?? "0");
		}
		Storage.Save(data, fileName);
	}

	static MessageTsData LoadTs(string fileName)
	{
		MessageTsData data = new MessageTsData();
		Storage.Load(data, fileName);
		return data;
	}

	public void SaveFriendMessageTsData()
	{
		SaveTs(friendMessageTs, "FriendMessageTs");
	}

	public void LoadFriendMessageTsData()
	{
		MessageTsData data = LoadTs("FriendMessageTs");
		for (int i = 0; i < data.id.Count && i < data.ts.Count; i++) friendMessageTs[data.id[i]] = data.ts[i];
	}

	public void SaveGroupMessageTsData()
	{
		SaveTs(groupMessageTs, "GroupMessageTs");
	}

	public void LoadGroupMessageTsData()
	{
		MessageTsData data = LoadTs("GroupMessageTs");
		for (int i = 0; i < data.id.Count && i < data.ts.Count; i++) groupMessageTs[data.id[i]] = data.ts[i];
	}

	public void SaveGuildMessageTsData()
	{
		SaveTs(string.IsNullOrEmpty(guildMessageTs.Key) ? new KeyValuePair<string, string>[0] : new[] { guildMessageTs }, "GuildMessageTs");
	}

	public void LoadGuildMessageTsData()
	{
		MessageTsData data = LoadTs("GuildMessageTs");
		if (data.id.Count > 0 && data.ts.Count > 0) guildMessageTs = new KeyValuePair<string, string>(data.id[0], data.ts[0]);
	}

	public void SaveGuildSystemMessageTsData()
	{
		SaveTs(string.IsNullOrEmpty(guildSystemMessageTs.Key) ? new KeyValuePair<string, string>[0] : new[] { guildSystemMessageTs }, "GuildSystemMessageTs");
	}

	public void LoadGuildSystemMessageTsData()
	{
		MessageTsData data = LoadTs("GuildSystemMessageTs");
		if (data.id.Count > 0 && data.ts.Count > 0) guildSystemMessageTs = new KeyValuePair<string, string>(data.id[0], data.ts[0]);
	}
	#endregion
}
