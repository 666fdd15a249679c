/// <summary>
/// None is zero, so a default Command means no input.
/// </summary>
public enum Command
{
	None,
	Attack,
	SpecialAttack,
	Left,
	Right,
	Up,
	Down,
	UpLeft,
	UpRight,
	DownLeft,
	DownRight,
	JobAction,
	Ult,
	WeaponSkill
}
