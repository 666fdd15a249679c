/*
 * Lasts 900 ticks reduced by SilenceResist as a percentage, so resist 20 gives 720. It needs an
 * AllyActorStatus and blocks special attacks.
 */
using UnityEngine;

namespace Battle
{
    public class Silence : BaseStatusAilment
    {
        protected override void Awake()
        {
            statusAilmentType = StatusAilment.Silence;
        }

        protected override int GetStatusAilmentTime()
        {
            return (int)(900f * (1 + ((AllyActorStatus)status).SilenceResist * 0.01f * -1));
        }

        public override bool CanSpecialAttack()
        {
            return false;
        }
    }
}
