/*
 * Lets a turret react to skill hits from the opposing side. This trigger child of a
 * TurretObjController does nothing until SetData enables it. It then checks contacts on the
 * Element layer, reads the skill data from the hitting object's root, and records an
 * attack-and-element code in HitElement. It calls the action set by SetHitAction when the attacker
 * is on the other side. Each colliding object is handled at most once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Battle
{
    public class TurretCollider : MonoBehaviour
    {
        /// <summary>
        /// 当たり判定を制御する用フラグ
        /// trueだったら機能する
        /// </summary>
        public bool IsEnable = false;

        private bool isTouched = false;
        private TurretObjController turret;
        private bool isEnemy = false;
        private Action HitAction;

        /// <summary>
        /// Holds the sum of one attack flag and one element flag from GetAttackElement; it stays 0
        /// until a qualifying hit.
        /// </summary>
        public short HitElement = 0;

        /// <summary>
        /// Instance IDs of objects already handled. The list is never cleared in this class, so
        /// each object counts once for this collider's lifetime.
        /// </summary>
        private List<int> Hitid = new List<int>();
        /// <summary>
        /// 作成
        /// </summary>
        public void SetData(ActorType type)
        {
            // Every type other than Ally counts as the enemy side.
            if (type != ActorType.Ally)
            {
                isEnemy = true;
            }
            IsEnable = true;
            gameObject.layer = (int)LayerType.Trailer;
        }

        public void SetHitAction(Action action)
        {
            HitAction = action;
        }

        void Awake()
        {
            // Reads the controller from the direct parent, once at wake.
            turret = transform.parent.GetComponent<TurretObjController>();

            Rigidbody2D rb2d = GetComponent<Rigidbody2D>();
            if (rb2d == null)
            {
                rb2d = gameObject.AddComponent<Rigidbody2D>();
            }
            // With no gravity and no angular drag, the trigger body stays where it is placed.
            // NeverSleep stops the physics engine from putting it to sleep while contacts go on.
            rb2d.gravityScale = 0;
            rb2d.angularDrag = 0;
            rb2d.sleepMode = RigidbodySleepMode2D.NeverSleep;
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (!IsEnable)
            {
                return;
            }
            if (!isTouched)
            {
                Touch(col);
            }
        }

        void OnTriggerStay2D(Collider2D col)
        {
            if (!IsEnable)
            {
                return;
            }
            if (!isTouched)
            {
                Touch(col);
            }
        }
        /// <summary>
        /// 触ったときの処理
        /// </summary>
        /// <param name="col"></param>
        void Touch(Collider2D col)
        {
            if (col.gameObject.layer == (int)LayerType.Element)
            {
                if (Hitid.Contains(col.gameObject.GetInstanceID()))
                {
                    return;
                }
                // The ID is recorded before the checks below, so an object rejected for missing
                // data or a wrong skill type is never checked again.
                Hitid.Add(col.gameObject.GetInstanceID());
                var data = col.transform.root.GetComponent<SkillColliderParams>();
                if (data == null || data.SkillParams == null || data.SkillParams.Attacker == null) { return; }
                BattleSkillDetail detail = data.SkillParams.GetSkillDetail(col);
                if(detail == null)
                {
                    return;
                }
                // Only skill types 0 and 5 count.
                if(detail.SkillType != 0 && detail.SkillType != 5)
                {
                    return;
                }
                // HitElement is updated before the side check, so a same-side skill still changes
                // it without firing the action.
                HitElement = GetAttackElement(detail);
                // An enemy-side turret reacts to ally attackers, and an ally-side turret reacts to
                // non-ally attackers.
                if (isEnemy)
                {
                    // 地上戦で味方が攻撃可
                    if (data.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                    {
                        if (HitAction != null)
                            HitAction();
                    }
                }
                else
                {
                    if (data.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                    {
                        if (HitAction != null)
                            HitAction();
                    }
                }
            }
        }

        /// <summary>
        /// AtkElement,Elementから盾用Enumに変換
        /// </summary>
        /// <param name="Detail"></param>
        /// <returns></returns>
		protected short GetAttackElement(BattleSkillDetail Detail)
		{
			// Attack kinds add 8, 16, 32 or 64, and elements add 128 through 4096. Each is a
			// separate power of two, so the sum equals a bitwise OR of one of each. Example: Smash
			// with Fire gives 16 + 256 = 272. A value that matches no case adds nothing, so the
			// result is 0 when neither switch matches.
			short AtkRsult = 0;
			switch (Detail.AtkElement)
			{
				case AtkElement.Slash:
					AtkRsult = 8;
					break;
				case AtkElement.Smash:
                    AtkRsult = 16;
					break;
				case AtkElement.Shot:
					AtkRsult = 32;
					break;
				case AtkElement.Magic:
					AtkRsult = 64;
					break;
			}
			switch (Detail.Element)
			{
				case Element.None:
					AtkRsult += 128;
					break;
				case Element.Fire:
					AtkRsult += 256;
					break;
				case Element.Water:
					AtkRsult += 512;
					break;
				case Element.Earth:
					AtkRsult += 1024;
					break;
				case Element.Light:
					AtkRsult += 2048;
					break;
				case Element.Dark:
					AtkRsult += 4096;
					break;
			}
			return AtkRsult;
		}
    }
}
