/// <summary>
/// Plain data record that holds three integer fields.
/// </summary>
public class AwakeUnlock
{
	public int num;

	public int id;

	public int value;
}
