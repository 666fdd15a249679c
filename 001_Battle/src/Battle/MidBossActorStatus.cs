/*
 * Runs the status of a mid-boss enemy, with its stats loaded from master data and scaled by
 * difficulty, its hit handling, and a break gauge kept in sync over Photon. SetParamsRPC fills in
 * HP, break points and attack, then sets up the parts and the status gauge UI. Hit sends each hit
 * to break, damage, status change or heal according to the skill type. Break works out the gauge
 * loss locally and sends BreakRPC to all clients, which apply it and switch the condition from
 * SuperArmor to Break when the gauge empties. Raise restores the full gauge and SuperArmor.
 */
using UnityEngine;

namespace Battle
{
	public class MidBossActorStatus : EnemyActorStatus
	{
		#region Function

		public MidBossActorStatus() : base()
		{}



		/// <summary>
		/// Every mid-boss starts in SuperArmor, which both IsKnockback and IsSupplyOrbOnDamage
		/// check.
		/// </summary>
		protected override void Setup ()
		{ 
			actorType = ActorType.MidBoss;
			condition = Condition.SuperArmor;
		}




		/// <summary>
		/// Runs on each client, so every client derives the same stats from the shared master
		/// caches, keyed by the stringified IDs; bossIndex is not read here.
		/// </summary>
		[PunRPC] protected override void SetParamsRPC (int unitID, int bossIndex)
		{
			this.unitID = unitID;
			MonsterDataModel monsterData = CacheManager.MonsterMasterData[unitID.ToString ()];
			unitBaseID = monsterData.base_id;
			MonsterBaseDataModel monsterBaseData = CacheManager.MonsterBaseMasterData[unitBaseID.ToString ()];
			unitName = monsterBaseData.name;
			race = (Race)monsterBaseData.category;
			// The percentage modulus is widened to long before the multiply so that large HP does
			// not overflow int, e.g. hp 2,000,000 with MidbossHp 150 gives 3,000,000.
			hp = (int)(monsterData.hp * (long)Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MidbossHp / 100L);
			// BattleConfig flags override the computed values: MaxEnemyHP sets a fixed huge HP,
			// MinEnemyHP leaves 1 remaining HP, and EasyBreak sets the gauge to 1.
			if(Singleton<BattleConfig>.Instance.MaxEnemyHP){
				hp = 1000000000;
			}
			remainHP = hp;
			if(Singleton<BattleConfig>.Instance.MinEnemyHP){
				remainHP = 1;
			}
			// The product is cast to int before dividing by 100, e.g. break_gauge 300 with
			// MidbossBreak 120 gives 360.
			bp = (int)(monsterData.break_gauge * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MidbossBreak) / 100;
			if(Singleton<BattleConfig>.Instance.EasyBreak){
				bp = 1;
			}
			remainBP = bp;
			atk = (int)(monsterData.atk * Singleton<BattleMasterDataManager>.Instance.DifficultyModulus.MidbossAtk) / 100;
			agi = monsterData.agi;
			gravity = monsterData.gravity;
			mass = monsterData.mass;
			barrier = monsterData.barrier;
			forceKnockbackResist = monsterData.hk_resist;
			absorbResist = monsterData.absorb_resist;
			ai = monsterData.monster_ai_id;
			poisonDamage = monsterData.poison;
			IsFloatingUnit = monsterData.floating == 1;
			IsPushedUnit = monsterData.collision_flag == 0;
			useElement1 = monsterData.use_element1;
			useElement2 = monsterData.use_element2;
			useDebuff1 = monsterData.use_debuff1;
			useDebuff2 = monsterData.use_debuff2;
			weakElement1 = monsterData.weak_element1;
			weakElement2 = monsterData.weak_element2;
			// With through set to 0 the actor goes on the WallEnemy layer, and with any other
			// value on Enemy; BreakRPC later moves it to Breaked.
			BaseLayer = monsterData.through == 0 ? LayerType.WallEnemy : LayerType.Enemy;
			gameObject.layer = (int)BaseLayer;

			SetParts ();

			Singleton<BattleUIController>.Instance.SetStatusGauge (StatusGaugeController.StatusGaugeType.MidBoss, gameObject, actor.photonView.viewID);
		}


		/// <summary>
		/// Returns whether the hit knocks the actor back, which here depends only on the condition;
		/// debuff recovery runs only for hits from non-ally attackers.
		/// </summary>
		public override bool Hit (HitParams hitParams)
		{		
			if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally) {
				RecoveryStatusAilment (hitParams.Detail.RecoveryDebuffID);
			}
			hitParams.SkillParams.Attacker.Traits.SpecificTrait (actor, specific);
			Hate (hitParams);
			if (hitParams.Detail.SkillType == SkillType.Damage 
				|| hitParams.IsHitHealDamage) {
				// Break runs before Damage, and the AI hit reaction is skipped if the condition is
				// Break afterwards.
				Break (hitParams);
				hitParams.SkillParams.Attacker.Traits.SpecificTrait (actor, specific);
				Damage (hitParams);
				if(Condition != Condition.Break)
				{
					actor.AI.Hit ();
				}
			} else if (hitParams.Detail.SkillType == SkillType.Status 
				|| hitParams.Detail.SkillType == SkillType.HateReset) {
				StatusChange (hitParams);
			} else if (hitParams.Detail.SkillType == SkillType.Heal) {
				Heal (hitParams);
			}
			// Ailments from the hit are stacked for every skill type, after the type-specific
			// handling.
			StackStatusAilment (hitParams);
			StackEnchantedStatusAilment (hitParams);
			return IsKnockback();
		}


		/// <summary>
		/// Example: with UltHitCount 2 the chance is 0.143 × 0.25 ≈ 0.036, and with no ult hits it
		/// is 0.143.
		/// </summary>
		protected override bool IsSupplyOrbOnDamage () 
		{
			if(Condition == Condition.SuperArmor && IsAlive)
			{
				return false;
			}
			if (actor.UltHitCount > 0) {
				return Random.value <= 0.143f * Mathf.Pow (0.5f, actor.UltHitCount);
			}
			return Random.value <= 0.143f;
		}



		/// <summary>
		/// Nothing happens in condition None or Break, or when the hit's damage value is 0.
		/// </summary>
		protected override void Break (HitParams hitParams)
		{
			if (Condition == Condition.None || Condition == Condition.Break || hitParams.Detail.DamageValue == 0) {
				return;
			}
			float breakPer = Singleton<BattleMasterDataManager>.Instance.GetRaiseParam (hitParams.SkillParams.Attacker.UserID, hitParams.SkillParams.Attacker.Status.UnitID).breakPer;
			// The base is skill break times the hit's break value as a percent, rounded up (Break
			// 50, BreakValue 30 gives 15); the raise, trait and rust bonuses are each added
			// relative to this base.
			int breakValue = Mathf.CeilToInt (hitParams.SkillParams.Skill.Root.Break * hitParams.Detail.BreakValue * 0.01f);
			var resultBreakValue = breakValue;
			if(breakPer != 0){
				resultBreakValue += Mathf.CeilToInt(breakValue * breakPer);
			}
			if (hitParams.SkillParams.Attacker != null) {
				resultBreakValue += hitParams.SkillParams.Attacker.Traits.GetBreak (hitParams.SkillParams.Skill.Index, breakValue);
			}
			if (HasStatusAilment (StatusAilment.Rust)) {
				// The rust bonus shrinks as RustResist rises, and RustResist 100 cancels it
				// completely.
				resultBreakValue += Mathf.CeilToInt (breakValue * (BattleModulus.RustyBreakModulus * (1 + (int)RustResist * 0.01f * -1) * 0.01f));
			}
			float damageCoefficient = 1f;
			if (hitParams.SkillParams.Attacker.Status.HasStatusChange (StatusChanges.NewBerserk)) {
				damageCoefficient *= 2f;
				damageCoefficient *= hitParams.SkillParams.Attacker.Traits.Berserk ();
			}
			if (hitParams.SkillParams.Attacker.Status.HasStatusChange (StatusChanges.BreakBoost)) {
				damageCoefficient *= hitParams.SkillParams.Attacker.Status.GetBuffValue (StatusChanges.BreakBoost) * 0.01f;
			}
			// The berserk and BreakBoost multipliers scale the whole summed value; then come the
			// part coefficient, the specific modifier and the push-disabled adjustment for back
			// hits outside an ult.
			resultBreakValue = (int)(damageCoefficient * resultBreakValue);
			resultBreakValue = (int)(resultBreakValue * partsDictionary [hitParams.PartsID].BreakCoefficient);
			resultBreakValue = specific.GetBreak (resultBreakValue);
			if (hitParams.Isback && !PhotonSingleton<BattleManager>.Instance.InUlt) {
				resultBreakValue = actor.MonsterAbilityClass.GetPushDisabledDamage (resultBreakValue, hitParams.SkillParams.Attacker.Status.UserunitID);
			}
			// Clamped to at least 1, so any hit that gets this far lowers the gauge.
			if (resultBreakValue < 1) {
				resultBreakValue = 1;
			}
			remainBP -= resultBreakValue;

			#region tutorial
			if (Singleton<BattleTutorialManager> .Instance.IsTutorialBattle3 ()) {
				if (Singleton<BattleTutorialManager> .Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.RolanAttack ||
					Singleton<BattleTutorialManager> .Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.DodgeEnemyAttack ) {
					// In these tutorial states the gauge cannot fall below 80% of BP, e.g. BP 500
					// holds remainBP at 400.
					if (remainBP < (int)((int)BP * 0.8f)) {
						remainBP = (int)(BP * 0.8f);
					}
				}
			}
			#endregion tutorial
			// BurstNum travels with the update so that BreakRPC can drop updates from an earlier
			// burst.
			photonView.RPC ("BreakRPC", PhotonTargets.All, (int)remainBP, resultBreakValue, BurstNum);
			if (remainBP <= 0) {
				PhotonSingleton<BattleSyncDataManager> .Instance.PlayRandomAliveUnitVoice (CriSoundModel.BattleVoice.Break);
				Singleton<CriSoundManager> .Instance.PlayMonsterVoice (photonView.viewID, UnitID, CriSoundModel.EnemyVoice.Break);
			}
		}



		/// <summary>
		/// Applies a broadcast gauge update on every client; an actor already in Break keeps the
		/// gauge at 0 unless the battle is reconnecting.
		/// </summary>
		[PunRPC] protected override void BreakRPC (int remainBP, int breakValue, int burstNum)
		{
			if (Condition == Condition.Break && !PhotonSingleton<BattleManager>.Instance.IsReconnecting) {
				this.remainBP = 0;
				return;
			}
			if( burstNum < BurstNum)
			{
				return;
			}
			// If the local gauge is already below the sent value, only the amount is subtracted,
			// e.g. local 80, sent 90, amount 10 gives 70; otherwise the sent value is taken as it
			// is.
			if (RemainBP < remainBP) {
				this.remainBP -= breakValue;
			} else {
				this.remainBP = remainBP;
			}

			// At zero the actor enters Break: hit counters reset, the layer becomes Breaked,
			// effects and the mission count fire, and gimmick abilities are toggled.
			if (RemainBP <= 0) {
				CheckBreakRage ();
				this.remainBP = 0;
				this.condition = Condition.Break;
				actor.HitCountInDefence = 0;
				actor.AI.ResetHitCount ();
				gameObject.layer = (int)LayerType.Breaked;
				Singleton<BattleEffectManager>.Instance.PlayBreakEffect (transform.position, actor.IsFacingLeft ());
				Singleton<BattleMissionDataManager>.Instance.BreakCount++;
				#region tutorial
				CheckTutorialBreak();
				#endregion tutorial
				// Runs only when ActorType is Boss, which Setup here does not set; each local
				// living ally then gets its boss-break trait.
				if (ActorType == ActorType.Boss) {
					foreach (Actor ally in PhotonSingleton<BattleSyncDataManager> .Instance.GetAllyActors()) {
						if (ally.photonView.isMine && ally.Status.IsAlive) {
							ally.Traits.BossBreak ();
						}
					}
				}
				actor.MonsterAbilityClass.AllActiveGimmickAbility ();
				actor.MonsterAbilityClass.AllInvalidGimmickAbility ();
			} else if( BP < RemainBP ) {
				this.remainBP = BP;
			}
			Singleton<BattleUIController>.Instance.SetBreak (actor.photonView.viewID, (float)remainBP / (float)BP);
		}

		/// <summary>
		/// Hook called just before a break is applied; it is empty here.
		/// </summary>
		protected virtual void CheckBreakRage(){}

		/// <summary>
		/// Weak element is checked first, then strong element, and otherwise the damage counts as
		/// normal; the part ID is sent as a short.
		/// </summary>
		protected override void NoticeDamage (HitParams hitParams, int dmg)
		{
			if (IsWeakElement (hitParams.Detail.Element, hitParams.PartsID)) {
				photonView.RPC ("NoticeWeakpointBossDamageRPC", PhotonTargets.All, dmg, (short)hitParams.PartsID);
			} else if (IsStrongElement (hitParams.Detail.Element, hitParams.PartsID)) {
				photonView.RPC("NoticeFumbleBossDamageRPC", PhotonTargets.All, dmg, (short)hitParams.PartsID);
			} else {
				photonView.RPC ("NoticeBossDamageRPC", PhotonTargets.All, dmg, (short)hitParams.PartsID);
			}
		}

		/// <summary>
		/// Each notice shows its label at the hit part, rolls the orb drop and records the hit for
		/// missions on every client.
		/// </summary>
		[PunRPC] protected void NoticeBossDamageRPC (int dmg, short partsID)
		{
			Singleton<BattleUIController>.Instance.SetNomalDamageLabel (dmg, actor.Effects.GetPartsPosition(partsID));
			DropOrbOnDamage();
			Singleton<BattleMissionDataManager>.Instance.Hit (dmg, actor.photonView.viewID);
		}

		[PunRPC] protected void NoticeWeakpointBossDamageRPC (int dmg, short partsID)
		{
			Singleton<BattleUIController>.Instance.SetCriticalDamageLabel (dmg, actor.Effects.GetPartsPosition(partsID));
			DropOrbOnDamage();
			Singleton<BattleMissionDataManager>.Instance.Hit (dmg, actor.photonView.viewID);
		}

		[PunRPC] protected void NoticeFumbleBossDamageRPC (int dmg, short partsID)
		{
			Singleton<BattleUIController>.Instance.SetFumbleDamageLabel (dmg, actor.Effects.GetPartsPosition(partsID));
			DropOrbOnDamage();
			Singleton<BattleMissionDataManager>.Instance.Hit (dmg, actor.photonView.viewID);
		}

		/// <summary>
		/// In SuperArmor the last flag is false once GetEndFlag is true for this actor; in every
		/// other case it is true.
		/// </summary>
		protected override void SetHPUI ()
		{
			if (Condition == Condition.SuperArmor) {
				if (Singleton<BattleUIController>.Instance.GetEndFlag (actor.photonView.viewID)) {
					Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, HpRatio, false);
				} else {
					Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, HpRatio, true);
				}
			} else {
				Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, HpRatio, true);
			}
		}

		/// <summary>
		/// Recovers from Break by resetting the layer, refilling the gauge, restoring SuperArmor
		/// and refreshing both bars.
		/// </summary>
		public override void Raise ()
		{
			ResetLayer ();
			remainBP = BP;
			condition = Condition.SuperArmor;
			Singleton<BattleUIController>.Instance.SetBreak (actor.photonView.viewID, (float)remainBP / (float)BP);
			Singleton<BattleUIController>.Instance.SetHPRed (actor.photonView.viewID);
		}

		/// <summary>
		/// Any condition other than SuperArmor, including Break, allows knockback.
		/// </summary>
		protected override bool IsKnockback ()
		{
			return !(Condition == Condition.SuperArmor);
		}

		protected virtual void CheckTutorialBreak ()
		{ }
		#endregion
	}
}
