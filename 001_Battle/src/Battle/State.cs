/*
 * Unit state: Normal (0), Dying (1) or Rage (2).
 */
namespace Battle
{
	public enum State
	{
		Normal,
		Dying,
		Rage
	}
}
