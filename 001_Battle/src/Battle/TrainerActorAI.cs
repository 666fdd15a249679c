/*
 * Keeps this enemy's inherited AI loop idle: CanAIBehave is always false, so the loop only waits.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    public class TrainerActorAI : EnemyActorAI
    {
        protected override bool CanAIBehave()
        {
            return false;
        }
    }
}
