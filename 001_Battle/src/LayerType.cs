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
	Floor = Ground
}
