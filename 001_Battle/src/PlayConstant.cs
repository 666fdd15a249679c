public static class PlayConstant
{
	// UserQuestData.status of a quest that is open but not yet cleared.
	public const int QUEST_STATUS_NONE = 0;
}
