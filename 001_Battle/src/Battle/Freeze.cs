/*
 * Freeze ailment lasting 900 ticks, cut by the ally's FreezeResist percent; resist 50 gives 450.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 凍結
	/// </summary>
	public class Freeze : BaseStatusAilment
	{
		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Freeze;
		}

		protected override int GetStatusAilmentTime()
		{
			return (int)(900.0f * (1.0f + (int)((AllyActorStatus)status).FreezeResist * 0.01f * -1));
		}
	}
}
