/// <summary>
/// No member is 0, so default(OnEventAnimationStart) is unnamed.
/// </summary>
public enum OnEventAnimationStart
{
	POPUP2BACK = 1,
	BACK2POPUP = 2
}
