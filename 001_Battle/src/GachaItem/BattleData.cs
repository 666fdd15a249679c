namespace GachaItem
{
	/// <summary>
	/// Plain data holder with public fields and no behaviour.
	/// </summary>
	public class BattleData
	{
		public int SkillID;
		public int Hit;
		public int EnemyID;
		public int EventItemID;
		public int DropPoint;
	}
}
