/// <summary>
/// Several names share a value. PartyMain and SkillCollider are both 15, and Breaked equals Enemy.
/// </summary>
public enum LayerType
{
	Ground = 8,
	Wall,
	Friend,
	Enemy,
	WallEnemy,
	PartyMain = 15,
	SkillCollider = 15,
	HateTarget,
	Trailer,
	Trigger,
	Element,
	Breaked = 11,
	Ignore = 20,
	ForeGroundLimit,
	Actor,
	Floor = Ground,
	DeadBody = 13,
	Foreground = WallEnemy,
	Box = Actor
}
