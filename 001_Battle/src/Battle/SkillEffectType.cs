/*
 * Skill effect placement kinds; several, such as Sync and Point, also have _X variants.
 */
namespace Battle
{
	public enum SkillEffectType
	{
		Sync,
		SyncFireball,
		Sync_X,
		SyncFireball_X,
		Point,
		PointFireball,
		Point_X,
		PointFireball_X,
		Sizing,
		SyncEntire,
		PointEntire,
		RandomPoint,
		Aura,
		CenterField,
		RandomTarget,
		RandomTarget_X
	}
}
