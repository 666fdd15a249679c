/*
 * Resolves skills only from the gacha model's Skills table; no per-unit setup or recast happens.
 */
using Battle;

namespace GachaItem
{
	public class GachaItemActorSkill : ActorSkill
	{
		public override void SetSkills(int unitID)
		{
		}

		protected override Skill GetSkill(int skillID)
		{
			return Singleton<GachaItemManager>.Instance.Model.Skills[skillID];
		}

		public override void Recast(Skill skill) { }
	}
}
