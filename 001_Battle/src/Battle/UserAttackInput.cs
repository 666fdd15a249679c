/*
 * Turns UI button presses into commands for the player's Actor. Each handler drops the press if
 * SetActor has not supplied an actor. Otherwise it forwards one command or charge call to the
 * actor and then stamps BattleManager's last-control time. Attack, special attack, job action,
 * Hold and StopHold are also ignored in auto mode. Ult, weapon skill and target change still go
 * through in auto mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Battle
{
    public class UserAttackInput : MonoBehaviour
    {
        public Actor actor;

        public UserAttackInput()
        {
        }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void OnAttackButton()
        {
            if (BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (this.actor == null)
            {
                return;
            }

            this.actor.Action(Command.Attack);
            BattleManager.Instance.SetLastControlTime();
        }

        public void OnSpecialAttackButton()
        {
            if (BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (this.actor == null)
            {
                return;
            }

            this.actor.Action(Command.SpecialAttack);
            BattleManager.Instance.SetLastControlTime();
        }

        public void OnJobActionButton()
        {
            if (BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (actor == null)
            {
                return;
            }

            actor.Action(Command.JobAction);
            BattleManager.Instance.SetLastControlTime();
        }

        /// <summary>
        /// Unlike the basic attack buttons, the ult has no auto-mode check, so it can be triggered
        /// while the battle plays itself.
        /// </summary>
        public void OnUltButton()
        {
            if (actor == null)
            {
                return;
            }

            actor.Action(Command.Ult);
            BattleManager.Instance.SetLastControlTime();
        }

        public void OnWeaponSkillButton()
        {
            if (actor == null)
            {
                return;
            }

            actor.Action(Command.WeaponSkill);
            BattleManager.Instance.SetLastControlTime();
        }

        /// <summary>
        /// Hold starts the actor's charge and StopHold ends it, and both use the same auto-mode and
        /// actor checks.
        /// </summary>
        public void Hold()
        {
            if (BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (actor == null)
            {
                return;
            }

            this.actor.OnCharge();
            BattleManager.Instance.SetLastControlTime();
        }

        public void StopHold()
        {
            if (BattleManager.Instance.IsAutoMode)
            {
                return;
            }

            if (actor == null)
            {
                return;
            }

            this.actor.OnStopCharge();
            BattleManager.Instance.SetLastControlTime();
        }

        /// <summary>
        /// Plays the target-change sound before switching targets, and works in auto mode too.
        /// </summary>
        public void OnChangeTargetButton()
        {
            if (this.actor == null)
            {
                return;
            }

            CriSoundManager.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.TargetChange);
            this.actor.ChangeEnemyTarget();
            BattleManager.Instance.SetLastControlTime();
        }
    }
}
