/*
 * Guild chat models built from server dictionaries. GuildData keeps its name, role, push flags,
 * user limit and icon in UniRx reactive properties so subscribers see changes, and it keeps its
 * members in a ReactiveCollection. MakeGuildData builds a new instance, while Set updates an
 * existing one in place. AddGuildMember parses a member with
 * GuildMemberChatData.MakeGuildMemberData and either merges it into the member with the same id or
 * appends it. A parsed member takes its push flag from the matching friend entry in
 * ChatDataBase.Instance.FriendDic when there is one.
 */
using System;
using System.Collections.Generic;
using UniRx;
using GUILD_ROLE = GuildRole;

namespace GuildChat{

	[Serializable]
	public class GuildData : ChatDataModelBase 
	{

		public long id;
		public StringReactiveProperty guildName;
		public ReactiveProperty<GUILD_ROLE> role;
		public BoolReactiveProperty isPushOn;
		public BoolReactiveProperty isInvitePushOn;
		public IntReactiveProperty maxUserNum;
		/// <summary>
		/// The constructor assigns new instances to iconId and isSystemPushOn again, so the
		/// instances from these initializers are replaced.
		/// </summary>
		public IntReactiveProperty iconId = new IntReactiveProperty();
		public BoolReactiveProperty isSystemPushOn = new BoolReactiveProperty();

		public ReactiveCollection<GuildMemberChatData> Members = new ReactiveCollection<GuildMemberChatData>();

		/// <summary>
		/// All three push flags start on; every other property starts at its default.
		/// </summary>
		public GuildData()
		{

			iconId			= new IntReactiveProperty();
			guildName 		= new StringReactiveProperty();
			role 			= new ReactiveProperty<GUILD_ROLE>();
			isPushOn 		= new BoolReactiveProperty(true);
			isInvitePushOn 	= new BoolReactiveProperty(true);
			isSystemPushOn 	= new BoolReactiveProperty(true);
			maxUserNum	= new IntReactiveProperty();
		}

		/// <summary>
		/// Each read copies Members into a new list. Searches on it return the same member objects,
		/// but adding to it does not change Members.
		/// </summary>
		List<GuildMemberChatData> members
		{
			get
			{
				return new List<GuildMemberChatData>(Members);
			}

		}

		public GuildMemberChatData FindMember(Predicate<GuildMemberChatData> match)
		{
			if(members == null) return null ;
			return members.Find (match);
		}

		public List<GuildMemberChatData> FindAll(Predicate<GuildMemberChatData> match)
		{
			if(members == null) return null ;
			return members.FindAll (match);
		}

		/// <summary>
		/// Counts members with isInGuildFlg set whose status is not Offline, and returns 0 when no
		/// member is in the guild.
		/// </summary>
		public int onlineMemberNum
		{
			get{ 

				if(memberCount <= 0)return 0;

				int count = 0;
				foreach (var x in Members) {
					if(x.status != FRIEND_STATUS.Offline && x.isInGuildFlg)
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// Members whose isInGuildFlg is false stay in Members but are not counted here.
		/// </summary>
		public int memberCount
		{
			get{ 

				int count = 0;
				foreach (var x in Members) {
					if(x.isInGuildFlg)
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// A match by id has its fields copied in place, so existing references stay valid and
		/// Members raises no add event. A new id is appended to Members, which notifies its
		/// subscribers.
		/// </summary>
		public void AddGuildMember(Dictionary<string, object> dic)
		{
			GuildMemberChatData member = GuildMemberChatData.MakeGuildMemberData(dic);
			var loc = members.Find (x => x.id == member.id);
			if (loc != null) {
				loc.Set (member);
			} else {
				Members.Add (member);
			}
		}

		/// <summary>
		/// キーと値からデータを取得します。
		/// </summary>
		public void Set(Dictionary<string,object> dic)
		{
			// Null input returns with no change, and missing keys keep their current values. Each
			// .Value assignment below notifies that property's subscribers when the value changes.
			if(dic == null)return ;

			if(dic.ContainsKey("id")){
				id = Convert.ToInt64(dic["id"].ToString());
			}

			if(dic.ContainsKey("name")){
				guildName.Value = dic["name"].ToString();
			}

			if(dic.ContainsKey("push")){
				isPushOn.Value = dic["push"].ToString() == "0" ? false : true;
			}

			if(dic.ContainsKey("push_invite")){
				isInvitePushOn.Value  = dic["push_invite"].ToString() == "0" ? false : true;
			}

			// Set reads "push_system" while MakeGuildData reads "push_system_log"; both set
			// isSystemPushOn.
			if(dic.ContainsKey("push_system")){
				isSystemPushOn.Value  = dic["push_system"].ToString() == "0" ? false : true;
			}

			if(dic.ContainsKey("role")){
				// The number is cast straight to the role enum, without a range check.
				role.Value = (GUILD_ROLE)Convert.ToInt32(dic["role"].ToString());
			}

			if(dic.ContainsKey("user_max")){
				maxUserNum.Value = Convert.ToInt32(dic["user_max"].ToString());
			}

			if(dic.ContainsKey("created_time")){
				createTime = DateTimeConvert.FromString(dic["created_time"].ToString());
			}

			if(dic.ContainsKey("updated_time")){
				updatedTime = DateTimeConvert.FromString(dic["updated_time"].ToString());
			}
		}

		/// <summary>
		/// キーと値からデータを取得します。
		/// </summary>
		public static GuildData MakeGuildData(Dictionary<string,object> dic)
		{
			// Returns null for null input. Missing keys leave the constructor defaults, so the
			// push flags stay on.
			if(dic == null)return null;
			GuildData info = new GuildData();

			if(dic.ContainsKey("id")){
				info.id = Convert.ToInt64(dic["id"].ToString());
			}

			if(dic.ContainsKey("name")){
				info.guildName.Value = dic["name"].ToString();
			}

			if(dic.ContainsKey("push")){
				info.isPushOn.Value = dic["push"].ToString() == "0" ? false : true;
			}

			if(dic.ContainsKey("push_invite")){
				info.isInvitePushOn.Value  = dic["push_invite"].ToString() == "0" ? false : true;
			}

			if(dic.ContainsKey("push_system_log")){
				info.isSystemPushOn.Value = dic["push_system_log"].ToString() == "0" ? false : true;
			}

			if(dic.ContainsKey("role")){
				info.role.Value = (GUILD_ROLE)Convert.ToInt32(dic["role"].ToString());
			}

			if(dic.ContainsKey("user_max")){
				info.maxUserNum.Value = Convert.ToInt32(dic["user_max"].ToString());
			}

			if(dic.ContainsKey("created_time")){
				info.createTime = DateTimeConvert.FromString(dic["created_time"].ToString());
			}

			if(dic.ContainsKey("updated_time")){
				info.updatedTime = DateTimeConvert.FromString(dic["updated_time"].ToString());
			}

			return info;
		}

	}

	public class GuildMemberChatData : FriendData
	{
		public bool isInGuildFlg;
		public MEMBER_ROLE role;

		public GuildMemberChatData()
		{
			isPushOn = true;
		}

		public static GuildMemberChatData MakeGuildMemberData(Dictionary<string,object> dic)
		{
			// The constructor sets isPushOn to true, so a missing "push_member" leaves pushes on.
			GuildMemberChatData info = new GuildMemberChatData();

			if(dic.ContainsKey("id")){
				info.id = Convert.ToInt64(dic["id"].ToString());
			}

			if(dic.ContainsKey("name")){
				info.userName = dic["name"].ToString();
			}

			if(dic.ContainsKey("comment")){
				info.comment = dic["comment"].ToString();
			}

			if(dic.ContainsKey("icon_id")){
				info.iconId = dic["icon_id"].ToString();
			}

			if(dic.ContainsKey("multi_rank")){
				info.multiRank = dic["multi_rank"].ToString();
			}

			if(dic.ContainsKey("online")){
				info.status = (FRIEND_STATUS)Convert.ToInt32(dic["online"].ToString());
			}

			if(dic.ContainsKey("push_member")){
				info.isPushOn = dic["push_member"].ToString() == "0" ? false : true;
			}

			// When the member is also a friend, keyed by the id as a string, the friend setting
			// overrides "push_member".
			if(ChatDataBase.Instance.FriendDic.ContainsKey(info.id.ToString())){
				info.isPushOn = ChatDataBase.Instance.FriendDic[info.id.ToString()].isPushOn;
			}

			if(dic.ContainsKey("role")){
				info.role = (MEMBER_ROLE)Convert.ToInt32(dic["role"].ToString());
			}

			if(dic.ContainsKey("created_time")){
				info.createTime = DateTimeConvert.FromString(dic["created_time"].ToString());
			}

			if(dic.ContainsKey("updated_time")){
				info.updatedTime = DateTimeConvert.FromString(dic["updated_time"].ToString());
			}

			// A "deleted" of "0" means the member is still in the guild. A missing key leaves
			// isInGuildFlg false, so memberCount and onlineMemberNum skip that member.
			if(dic.ContainsKey("deleted")){
				info.isInGuildFlg = dic["deleted"].ToString() == "0" ? true : false;
			}

			return info;
		}

		/// <summary>
		/// Copies profile, status, role, update time and membership, but not isPushOn or
		/// createTime, so the existing member keeps its push setting.
		/// </summary>
		public void Set(GuildMemberChatData origin)
		{
			id = origin.id;
			userName = origin.userName;
			multiRank = origin.multiRank;
			status = origin.status;
			iconId = origin.iconId;
			comment = origin.comment;
			role = origin.role;
			updatedTime = origin.updatedTime;
			isInGuildFlg = origin.isInGuildFlg;
		}

	}

}
