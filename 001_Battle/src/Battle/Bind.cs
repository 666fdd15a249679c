using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 麻縄
	/// </summary>
	public class Bind : BaseStatusAilment
	{
		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Bind;
		}

		protected override int GetStatusAilmentTime()
		{
			// Zero means Bind has no default length; without a positive time from the caller it
			// ends after one pass of the loop.
			return 0;
		}

		/// <returns><c>true</c>, if move was caned, <c>false</c> otherwise.</returns>
		public override bool CanMove()
		{
			// Only movement is blocked; attacks and special attacks stay allowed.
			return false;
		}
	}
}
