/// <summary>
/// Only LIGHT is named, while GetJobCategory can return other, unnamed values.
/// </summary>
public enum JOB_CATEGORY
{
	LIGHT = 1
}
