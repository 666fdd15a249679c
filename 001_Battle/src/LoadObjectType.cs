// Keys of the story player's loaded-asset tables, as the loader files them: AdventureData.LoadType for AllLoadObjDic,
// 7 for a job's unique effects in SaveUniqEffect, and the effect type for SaveEffect.
public static class LoadObjectType
{
	public const int ATK_MINICHARA = (int)Adventure.AdventureData.LoadType.ANIMATION;
	public const int JOB_SKILL = (int)Adventure.AdventureData.LoadType.JOB;
	public const int STORY = (int)Adventure.AdventureData.LoadType.STORY_ANIMATION;
	public const int CAST_IN_MINICHARA = (int)Adventure.AdventureData.LoadType.CAST_IN_ANIMATION;
	public const int CAST_LOOP_MINICHARA = (int)Adventure.AdventureData.LoadType.CAST_LOOP_ANIMATION;
	public const int EFFECT_TRAP = (int)Adventure.AdventureData.LoadType.TRAP_EFFECT;
	public const int UNIQUE_EFFECT_JOB = 7;
	public const int EFFECT_CASTOFF = 13;
}
