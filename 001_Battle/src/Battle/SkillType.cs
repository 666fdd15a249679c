namespace Battle
{
	public static class SkillType
	{
		/// <summary>
		/// Aliases share values, so Hit, Damage and Normal cannot be told apart.
		/// </summary>
		public const int Hit = 0, Damage = 0, Normal = 0;
		public const int Status = 1, Buff = 1;
		public const int Heal = 2, Recover = 2;
		public const int HateReset = 3;
		public const int Steal = 4;
		public const int Attract = 7;
	}
}
