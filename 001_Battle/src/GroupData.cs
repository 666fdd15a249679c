/*
 * Group chat models. They cover member roles, a member record that adds a group role and a
 * membership flag to friend data, a group summary, and group info that keeps its members keyed by
 * string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MANAGER is 1, so SUBMANAGER is 2 and MEMBER is 3.
/// </summary>
public enum GROUP_ROLE{
	MANAGER = 1,
	SUBMANAGER,
	MEMBER,
}

[Serializable]
public class GroupMenberData : FriendData
{
	public bool isInGroupFlg;
	public GROUP_ROLE role;
}

[Serializable]
public class GroupData : ChatDataModelBase
{
	public long id;
	public string groupName;
	public GROUP_ROLE role;
	public int onlineMenberNum;
	public bool isLogin;
	public bool isPushOn;
	public bool isInvitePushOn;
	public bool isOfficial;
}

[Serializable]
public class GroupInfoData : ChatDataModelBase 
{
	public string id;
	public string groupName;
	public Dictionary<string , GroupMenberData> member = new Dictionary<string, GroupMenberData>();

	/// <summary>
	/// Returns the id of the first MANAGER found in the dictionary's enumeration order, or an empty
	/// string when no member has that role.
	/// </summary>
	public string GetMasterId()
	{
		string str = string.Empty;
		foreach (var x in member.Values) {
			if(x.role == GROUP_ROLE.MANAGER){
				str = x.id.ToString();
				break;
			}
		}

		return str;
	}
}
