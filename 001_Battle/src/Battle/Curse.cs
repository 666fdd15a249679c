/*
 * Curse ailment lasting 900 ticks, cut by the ally's CurseResist percent; resist 50 gives 450.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 呪い
	/// </summary>
	public class Curse : BaseStatusAilment
	{
		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Curse;
		}

		protected override int GetStatusAilmentTime()
		{
			return (int)(900.0f * (1.0f + (int)((AllyActorStatus)status).CurseResist * 0.01f * -1));
		}
	}
}
