/*
 * Feather ailment lasting 1800 ticks, cut by the ally's FeatherResist percent; resist 50 gives
 * 900.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// 羽根つき
	/// </summary>
	public class Feather : BaseStatusAilment
	{
		protected override void Awake()
		{
			statusAilmentType = StatusAilment.Feather;
		}
		
		protected override int GetStatusAilmentTime()
		{
			return (int)(1800.0f * (1.0f + (int)((AllyActorStatus)status).FeatherResist * 0.01f * -1));
		}
	}
}
