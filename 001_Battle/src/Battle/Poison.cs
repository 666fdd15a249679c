/*
 * Poisons an actor for 1800 ticks. A damage amount fixed at Begin is passed to status.Poison on
 * each Reflect.
 */
namespace Battle
{
    public class Poison : BaseStatusAilment
    {
        private int dmg;

        /// <summary>
        /// Duration in units of 30 ticks, so 60 gives 1800.
        /// </summary>
        private int poisonSeconds = 60;

        protected override void Awake()
        {
            statusAilmentType = StatusAilment.Poison;
        }

        public override void Begin(Actor actor, int time = 0)
        {
            base.Begin(actor, time);
            // Allies lose 0.5% of status.HP scaled down by PoisonResist; HP 10000 with resist 0
            // gives 50.
            if (status.ActorType == ActorType.Ally)
            {
                dmg = (int)((status.HP) * (0.5f * (1 + status.PoisonResist * 0.01f * -1) * 0.01f));
            }
            else if (actor.Status.ActorType == ActorType.Minion)
            {
                dmg = (int)(((EnemyActorStatus)status).PoisonDamage * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MinionHp) / 100;
            }
            else if (actor.Status.ActorType == ActorType.MidBoss)
            {
                dmg = (int)(((EnemyActorStatus)status).PoisonDamage * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MidbossHp) / 100;
            }
            else
            {
                dmg = (int)(((EnemyActorStatus)status).PoisonDamage * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.BossHp) / 100;
            }
        }

        protected override int GetStatusAilmentTime()
        {
            return poisonSeconds * 30;
        }

        protected override void Reflect()
        {
            status.Poison(dmg);
        }
    }
}
