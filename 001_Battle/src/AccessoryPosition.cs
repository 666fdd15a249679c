/// <summary>
/// Both values are set explicitly, so 0, such as a field's default, matches no position.
/// </summary>
public enum AccessoryPosition
{
	One = 1,
	Two = 2
}
