/// <summary>
/// Which item the strength screen focuses on: Base (0) or Material (1).
/// </summary>
public enum WeaponStrengthFocusType
{
	Base,
	Material
}
