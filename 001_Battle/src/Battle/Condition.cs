/*
 * Battle unit condition: None, SuperArmor or Break.
 */
namespace Battle
{
	public enum Condition
	{
		None,
		SuperArmor,
		Break
	}
}
