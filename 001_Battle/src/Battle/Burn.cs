/*
 * Burn ailment lasting 900 ticks, cut by the ally's BurnResist percent; resist 50 gives 450.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 火傷
	/// </summary>
	public class Burn : BaseStatusAilment
	{
		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Burn;
		}

		protected override int GetStatusAilmentTime()
		{
			return (int)(900.0f * (1.0f + (int)((AllyActorStatus)status).BurnResist * 0.01f * -1));
		}
	}
}
