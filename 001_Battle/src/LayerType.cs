public enum LayerType
{
	Ground = 8,
	Wall,
	Friend,
	Enemy,
	WallEnemy,
	PartyMain,
	SkillCollider,
	HateTarget,
	Trailer,
	Trigger,
	Element,
	Breaked,
	Ignore,
	ForeGroundLimit,
	Actor,
	Floor = Ground,
	DeadBody = 11,
	Foreground = WallEnemy,
	Box = Actor
}
