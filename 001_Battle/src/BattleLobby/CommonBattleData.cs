namespace BattleLobby
{
	public class CommonBattleData
	{
		// Index of the quest type icon
		public enum BattleQuestType
		{
			NORMAL,
			BINGO,
			EVENT
		}

		// Index of the boss layout
		public enum BattleClearTargetTpe
		{
			RAIDBOSS01,
			RAIDBOSS02
		}
	}
}
