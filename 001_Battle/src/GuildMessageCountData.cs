/*
 * Guild message counts; its systemCount fields hide the inherited ones of the same name.
 */
using UnityEngine;

public class GuildMessageCountData : GroupMessageCountData {
	public int systemCount;
	public int initialSystemCount;
}
