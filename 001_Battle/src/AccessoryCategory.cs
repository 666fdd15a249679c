/// <summary>
/// Ring starts at 1, so Talisman is 2 and no member has the value 0.
/// </summary>
public enum AccessoryCategory
{
	Ring = 1,
	Talisman
}
