public static class GlobalDefine
{
	public static class AchievementMissionType
	{
		/// <summary>
		/// Fixed mission type ids; the values are not sequential.
		/// </summary>
		public const int ADDICT_FRIENT = 43;
		public const int SEARCH_FRIENT = 44;
		public const int LINEGIFT_EVENT = 35;
	}
}
