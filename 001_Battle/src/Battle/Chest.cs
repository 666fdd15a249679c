namespace Battle
{
	public static class Chest
	{
		/// <summary>
		/// GEM starts at 1 and later members count up, so GUILDCONTRIBUTION = 15 matches the
		/// running count and BATTLE_POINT is 16.
		/// </summary>
		public enum ItemType
		{
			GEM = 1,
			ITEM,
			RUNE,
			ACCESSORY,
			CORE,
			EXP,
			UNIT,
			JOB,
			EVENT,
			ICON,
			RAID_POINT,
			WEAPON,
			GUILD_ICON,
			EventExpItem,
			GUILDCONTRIBUTION = 15,
			BATTLE_POINT
		}
	}
}
