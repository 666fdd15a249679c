using System;

/// <summary>
/// The callbacks are public fields, so any code can replace or clear them, and null means none is
/// set.
/// </summary>
public class AndroidCallBackObj : Singleton<AndroidCallBackObj>
{
	public Action BattleLobbyCallBack;
	public Action BattleCallBack;
	public Action MultiLobbyCallBack;
}
