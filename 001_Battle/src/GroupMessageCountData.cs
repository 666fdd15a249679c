/*
 * Per-group counts of chat, invite and system messages, each with its initial value.
 */
using UnityEngine;

public class GroupMessageCountData {
	public int chatCount;
	public int initialChatCount;
	public int inviteCount;
	public int initialInviteCount;
	public int systemCount;
	public int initialSystemCount;
}
