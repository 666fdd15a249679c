/*
 * Chat message, event, log and battle invite models built on the shared timestamp base.
 * MessageData also turns a message holding a BBS link into a short label.
 */
using System.Collections.Generic;

public class MessageReceiveData
{
	public bool isMessageEnd = false;
	public int newMessageCount = 0;

	/// <summary>
	/// newMessageCount is 0 unless a count is passed.
	/// </summary>
	public MessageReceiveData(bool isMessageEnd, int newMessageCount = 0){
		this.isMessageEnd = isMessageEnd;
		this.newMessageCount = newMessageCount;
	} 
}

public class LogfeedData : ChatDataModelBase{
	public bool isAdmin;
	public LOGFEED_TYPE type;
	public string id;
	public string userId;
	public string actionUserId;
	public string message;
	public ChatDataModelBase data;
}

public class ChatEventData : ChatDataModelBase{
	public string id;
	public FriendData actionUserData;
	public LOGFEED_TYPE type;
	public string value;
	public BattleInviteData battleInviteValue;
	public string status;
	public string message;
}

public class BattleInviteData : ChatDataModelBase{
	public string roomName;
	public string publicRoomName;
	public string mrLimit;
	public bool  isPass;
	public FriendData creater;
	public List<FriendData> menber;
	public string questType;
	public string eventType;
	public string nId;
	public string questId;
}

public class MessageData : ChatDataModelBase{
	public CHAT_TYPE type;
	public string num;
	public string id;
	public string senderId;
	public string friendId;
	public string message;

	public static readonly string EndOfHistory = "#_EndOfHistory_#"; 
	public static readonly string EndHistoryNumber = "-1"; 

	public bool isAlreadyRead;
	/// <summary>
	/// Returns the message unchanged unless ChatString.GetBBSUrl finds a link in it. In that case
	/// it returns "BBSリンク＠" plus the quest name that BBSInstance looks up for that link. A null
	/// message gives an empty string.
	/// </summary>
	public string FixMessage{
		get{
			if(message != null){
				string urlstr =  ChatString.GetBBSUrl(message);
				if(string.IsNullOrEmpty(urlstr)){
					return message;
				}
				BBSQuestData questData = Singleton<BBSInstance>.Instance.GetBBSQuestData(urlstr);
				string outmsg = "BBSリンク＠" + questData.questName + string.Empty;
				return outmsg;
			}
			else{
				return string.Empty;
			}
		}
	}
}
