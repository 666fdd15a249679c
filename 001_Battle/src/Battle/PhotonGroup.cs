/*
 * Group sides; same names and values as TeamType: None, Friend, Foe.
 */
namespace Battle
{
	public enum PhotonGroup
	{
		None,
		Friend,
		Foe
	}
}
