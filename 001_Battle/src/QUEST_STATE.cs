/// <summary>
/// NONE is 0, the default value.
/// </summary>
public enum QUEST_STATE
{
	NONE = 0,
	REWARD = 1,
	CLEAR = 2
}
