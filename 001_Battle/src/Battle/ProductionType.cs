/*
 * Presentation cue ids: UltCutIn is 8, WaveStart 20 up to TimeUp 27, TreasureStart 29.
 */
namespace Battle
{
	public enum ProductionType
	{
		UltCutIn = 8,
		WaveStart = 20,
		WaveClear,
		Warning,
		BossBattleStart,
		StageClear,
		QuestFailed,
		TimeOver,
		TimeUp,
		TreasureStart = 29
	}
}
