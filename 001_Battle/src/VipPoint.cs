/// <summary>
/// The value is set explicitly rather than by position, so keep it as is.
/// </summary>
public enum VipPoint
{
	Smile = 21
}
