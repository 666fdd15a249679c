/*
 * Carries per-collider skill data and handles skill events on its object. CopySkillParams makes
 * sure a SkillParams sits on the same GameObject and fills it from another. EnemyHugeAttack and
 * EnemyHugeAttackEnd set and clear the attacker's huge-attack flag and background effect, and
 * register non-ally attackers with the sync manager. ShakeCamera parses its arguments and shakes
 * the camera.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// スキルコライダーパラメーター
	/// Feedbackのこともあるので、Collidersは除きます
	/// </summary>
	public class SkillColliderParams : MonoBehaviour
	{
		/// <summary>The skill parameters.</summary>
		public SkillParams SkillParams;

		/// <summary>The type of the skill.</summary>
		public SkillEffectType SkillType;

		/// <summary>If true remain.</summary>
		public bool IsRemain;

		/// <summary>The hit number.</summary>
		public int HitNum;

		/// <summary>The focusing ally view ID.</summary>
		public int FocusingAllyViewID;

		/// <summary>The focusing enemy view ID.</summary>
		public int FocusingEnemyViewID;
		
		/// <summary>If true is ult skill.</summary>
		public bool IsUltSkill;

		/// <summary>If true is simple target.</summary>
		public bool IsSimpleTarget;

		/// <summary>The hit actor view ID.</summary>
		public int HitActorViewID;


		/// <summary>スキルパラメータを複写する.</summary>
		/// <param name="original">The skill params.</param>
		public void CopySkillParams(SkillParams original)
		{
			// Reuses a SkillParams already on this GameObject before adding a new one; original
			// must not be null.
			if (SkillParams == null)
			{
				if (gameObject.GetComponent<SkillParams>() != null)
				{
					SkillParams = gameObject.GetComponent<SkillParams>();
				}
				else
				{
					SkillParams = gameObject.AddComponent<SkillParams>();
				}
			}

			SkillParams.Skill = original.Skill;
			SkillParams.Attacker = original.Attacker;
			SkillParams.TotalDmg = original.TotalDmg;
			SkillParams.IsChargeComplete = original.IsChargeComplete;
			SkillParams.FocusingAllyViewID = original.FocusingAllyViewID;
			SkillParams.FocusingEnemyViewID = original.FocusingEnemyViewID;
			// The dictionary object is shared with original, not duplicated, so later changes show
			// through both.
			SkillParams.hitNumDictionary = original.hitNumDictionary;
			SkillParams.TargetViewID = original.TargetViewID;
			SkillParams.SkillEffectParams = original.SkillEffectParams;
		}

		/// <summary>EnemyHugeAttack.</summary>
		public void EnemyHugeAttack()
		{
			if (SkillParams != null && SkillParams.Attacker != null)
			{
				SkillParams.Attacker.InHugeAttack = true;
				// Only non-ally attackers are registered and removed as darkness skills; allies
				// just toggle the flag and the background.
				if (SkillParams.Attacker.Status.ActorType != ActorType.Ally)
				{
					PhotonSingleton<BattleSyncDataManager>.Instance.SetDarknessSkill(SkillParams.Attacker);
				}
				Singleton<BattleEffectManager>.Instance.PlayHugeAttackBackgroundEffect();
			}
		}

		/// <summary>EnemyHugeAttackをリセット.</summary>
		public void EnemyHugeAttackEnd()
		{
			if (SkillParams != null && SkillParams.Attacker != null)
			{
				SkillParams.Attacker.InHugeAttack = false;
				if (SkillParams.Attacker.Status.ActorType != ActorType.Ally)
				{
					PhotonSingleton<BattleSyncDataManager>.Instance.RemoveDarknessSkill(SkillParams.Attacker);
				}
				Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
			}
		}

		/// <summary>節分鬼殺し貫通オブジェクト用.</summary>
		/// <param name="args">Arguments.</param>
		public void ShakeCamera(string args)
		{
			string[] argument = args.GetArgs();
			// Argument 0 is parsed as a float and argument 1 as an int for Shake; fewer than two
			// arguments throws.
			PhotonSingleton<CameraManager>.Instance.Shake(argument[0].ToSingle(), argument[1].ToInt32());
		}
	}
}
