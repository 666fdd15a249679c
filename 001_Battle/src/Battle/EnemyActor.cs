/*
 * Drives an enemy unit in a networked battle: it builds the enemy's model and AI, decides whether
 * an incoming skill hit may land, and handles death, escape and loot. Photon RPCs keep the
 * per-enemy flags (rare status, drop key) and lifecycle events in step on every client. Collider
 * contacts are gathered by HitCheck, merged per collider for one wait, then turned into HitParams
 * and screened by CanHit before Hit applies them. On death, DieRPC drops crystals, orbs and items,
 * deregisters the enemy, can trigger a wave clear, and leaves destruction of the networked object
 * to the master client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// エネミーのアクター処理を記述するクラス
	/// </summary>
	public class EnemyActor : Actor
	{
		/// <summary>
		/// Key into the per-type drop tables read by DropItem; set through RegisterDropInfoKeyRPC,
		/// and left at its default when the key passed in is 0.
		/// </summary>
		public int DropInfoKey;
		/// <summary>
		/// Checked in DieRPC so the master client can remove this index from
		/// BattleManager.MidBossPositionIndexes when a mid boss dies.
		/// </summary>
		public int MidBossPositionIndex;
		/// <summary>
		/// Set on every client by SetRareEnemyRPC; multiplies the crystal value by 20 and marks the
		/// rare enemy as killed on death.
		/// </summary>
		public bool IsRareEnemy;
		/// <summary>
		/// Collider contacts waiting for the next batch in HitCheckCoroutine, holding only the
		/// highest parts ID seen per collider.
		/// </summary>
		protected Dictionary<Collider2D, int> hitPartsIDs = new Dictionary<Collider2D, int>();

		/// <summary>
		/// Unit base 114 and AI IDs 98 and 99 get a dedicated AI component in place of the existing
		/// one; the old component is destroyed only once a replacement exists, and base setup then
		/// runs on whichever AI is current.
		/// </summary>
		protected override void SetupAI (int unitID)
		{
			if (IsUniqueAI((int)this.Status.AI)) {
				ActorAI newAI = this.GetActorAI ();
				if (newAI != null) {
					UnityEngine.Object.Destroy (this.AI);
					this.AI = newAI;
				}
			}

			base.SetupAI (unitID);
		}

		/// <summary>
		/// Must agree with GetActorAI: every ID that returns true here has a component there, so
		/// SetupAI never destroys the AI without replacing it.
		/// </summary>
		protected bool IsUniqueAI (int aiID)
		{
			if (((EnemyActorStatus)this.Status).UnitBaseID == 114) {
				return true;
			}

			switch (aiID) {
			case 98:
				return true;
			case 99:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Adds the matching component to this GameObject and returns it; any other ID gives null,
		/// which SetupAI treats as keeping the current AI.
		/// </summary>
		protected override ActorAI GetActorAI ()
		{
			if (((EnemyActorStatus)this.Status).UnitBaseID == 114) {
				return this.gameObject.AddComponent<LightDefenserAI> ();
			}

			switch ((int)this.Status.AI) {
			case 98:
				return this.gameObject.AddComponent<TrainerActorAI> ();
			case 99:
				return this.gameObject.AddComponent<RareEnemyAI> ();
			default:
				return null;
			}
		}

		/// <summary>
		/// Buffered for all clients, so players who join later still receive the rare flag.
		/// </summary>
		public void SetRareEnemy ()
		{
			this.photonView.RPC ("SetRareEnemyRPC", PhotonTargets.AllBuffered);
		}

		[PunRPC]
		protected void SetRareEnemyRPC ()
		{
			this.IsRareEnemy = true;
		}

		/// <summary>
		/// Master data is read before the base call; both lookups throw if the unit ID or its base
		/// ID has no entry. The order after that matters: ModelTransform must be set before the
		/// animation setup, the event controller, the slider and SetUnitCircle, which all attach to
		/// the model.
		/// </summary>
		[PunRPC]
		protected override void InstanceModelRPC (int unitID)
		{
			MonsterDataModel unit = CacheManager.MonsterMasterData [unitID.ToString ()];
			MonsterBaseDataModel unitBase = CacheManager.MonsterBaseMasterData [unit.base_id.ToString ()];

			base.InstanceModelRPC (unitID);

			this.UnitSize = (float)unitBase.size;
			this.SpawnSummonAnimID = unitBase.summon_anim;
			this.SpawnSummonEffectID = unitBase.respawn_eff;

			// A size of 0 in master data would collapse the scale, so it falls back to 1; the
			// scale is applied to x and y only.
			if (this.UnitSize == 0f) {
				this.UnitSize = 1f;
			}
			this.transform.localScale = new Vector3 (this.UnitSize, this.UnitSize, 1f);

			GameObject model = Singleton<BattleMasterDataManager>.Instance.EnemyModels [unitID].InstantiateEnemyModelInBattle ();
			model.transform.parent = this.transform;
			model.transform.localPosition = Vector3.zero;

			// Registers the model as this view's sound source, keyed by photon view ID.
			Singleton<CriSoundManager>.Instance.SetSpeaker (this.photonView.viewID, model);

			this.ModelTransform = model.transform;

			this.actorAnimation.SetAnimation ();

			this.AnimationEventController = this.ModelTransform.gameObject.AddComponent<AnimationEventController> ();

			this.Slider = this.ModelTransform.gameObject.AddComponent<ActorSlider> ();
			this.Slider.SetActor (this);

			this.FaceLeft (true);
			this.Effects.SetParts ();
			this.SetShadow ();
			this.SetUnitCircle ();
			this.actorAnimation.SetAnimation ();
			this.actorMovement.SetMass ();

			// Reparenting first means the child count already includes this enemy, so the first
			// enemy under an empty container is named "Enemy1".
			this.transform.parent = PhotonSingleton<BattleManager>.Instance.Enemies;
			this.gameObject.name = "Enemy" + PhotonSingleton<BattleManager>.Instance.Enemies.childCount.ToString ();
			PhotonSingleton<BattleSyncDataManager>.Instance.RegisterEnemyActor (this);
		}

		/// <summary>
		/// The circle is parented to the model rather than the actor root, so it follows the model
		/// transform.
		/// </summary>
		public override void SetUnitCircle ()
		{
			GameObject circle = UnityEngine.Object.Instantiate<GameObject> (Singleton<BattleEffectManager>.Instance.EnemyCirclePrefab);
			circle.transform.parent = this.ModelTransform;
			this.circleController = circle.AddComponent<UnitCircleController> ();
			this.circleController.IsEnemyCircle = true;
		}

		/// <summary>
		/// A key of 0 sends no RPC, leaving DropInfoKey unchanged. The RPC is buffered so late
		/// joiners get the key.
		/// </summary>
		public void RegisterDropInfoKey (int dropInfoKey)
		{
			if (dropInfoKey == 0) {
				return;
			}

			this.photonView.RPC ("RegisterDropInfoKeyRPC", PhotonTargets.AllBuffered, dropInfoKey);
		}

		[PunRPC]
		protected void RegisterDropInfoKeyRPC (int dropInfoKey)
		{
			this.DropInfoKey = dropInfoKey;
		}

		/// <summary>
		/// Runs the shared action logic first, then plays the skill's sound effect from this
		/// enemy's GameObject on every client that receives the RPC.
		/// </summary>
		[PunRPC]
		protected override void ActionRPC (int skillID, int focusingAllyViewID, int focusingEnemyViewID)
		{
			base.ActionRPC (skillID, focusingAllyViewID, focusingEnemyViewID);

			Singleton<CriSoundManager>.Instance.PlayEnemySkillSE (skillID, this.gameObject);
		}

		/// <summary>
		/// Global gates come first (ultimate in progress, battle not running, tutorial blocking
		/// enemies), then status and IsHaritsuke. Floating units may move from Idle or Run in the
		/// air; all other units must also be grounded.
		/// </summary>
		public override bool CanMove ()
		{
			if (PhotonSingleton<BattleManager>.Instance.InUlt || !PhotonSingleton<BattleManager>.Instance.InBattle || !Singleton<BattleTutorialManager>.Instance.CanMoveEnemies ()) {
				return false;
			}

			if (!this.Status.CanMove () || this.IsHaritsuke) {
				return false;
			}

			if (this.Status.IsFloatingUnit) {
				return this.GetCurrentAnimName () == UnitAnimName.Idle || this.GetCurrentAnimName () == UnitAnimName.Run;
			}
			return this.IsGrounded && (this.GetCurrentAnimName () == UnitAnimName.Idle || this.GetCurrentAnimName () == UnitAnimName.Run);
		}

		/// <summary>
		/// Follows the CanMove pattern but uses the tutorial's action gate and Status.CanAttack,
		/// and also allows Step and Backstep as starting animations.
		/// </summary>
		public override bool CanAction ()
		{
			if (PhotonSingleton<BattleManager>.Instance.InUlt || !PhotonSingleton<BattleManager>.Instance.InBattle || !Singleton<BattleTutorialManager>.Instance.CanActionEnemies ()) {
				return false;
			}

			if (!this.Status.CanAttack () || this.IsHaritsuke) {
				return false;
			}

			if (this.Status.IsFloatingUnit) {
				return this.GetCurrentAnimName () == UnitAnimName.Idle || this.GetCurrentAnimName () == UnitAnimName.Run || this.GetCurrentAnimName () == UnitAnimName.Step || this.GetCurrentAnimName () == UnitAnimName.Backstep;
			}
			return this.IsGrounded && (this.GetCurrentAnimName () == UnitAnimName.Idle || this.GetCurrentAnimName () == UnitAnimName.Run || this.GetCurrentAnimName () == UnitAnimName.Step || this.GetCurrentAnimName () == UnitAnimName.Backstep);
		}

		/// <summary>
		/// Screens a hit in stages: base rules, ownership, blind, then per-SkillType and
		/// per-HitType target rules, then collider de-duplication. Returning false drops the hit
		/// with no effect.
		/// </summary>
		protected override bool CanHit (HitParams hitParams)
		{
			if (!base.CanHit (hitParams)) {
				return false;
			}

			Actor attacker = hitParams.SkillParams.Attacker;
			// Apart from fireballs and SkillType 4 or 7, a hit counts only on the client that owns
			// the attacker. This stops each client applying the same hit again.
			if (!hitParams.IsFireball && !attacker.photonView.isMine && hitParams.Detail.SkillType != 4 && hitParams.Detail.SkillType != 7) {
				return false;
			}

			// An attacker with GradeUpBlind cannot land ordinary hits; they go through only during
			// an ultimate or when the hit comes from an ultimate skill.
			if (attacker.Status.HasStatusAilment (StatusAilment.GradeUpBlind) && !PhotonSingleton<BattleManager>.Instance.InUlt && !hitParams.IsUltSkill) {
				return false;
			}

			// This writes into the shared detail object: any ultimate hit whose SkillType is not 0
			// is resolved with HitType 1 from here on.
			if (hitParams.Detail.SkillType != 0 && hitParams.IsUltSkill) {
				hitParams.Detail.HitType = 1;
			}

			// HitTypeの処理
			switch (hitParams.Detail.SkillType) {
			// For SkillType 0 the HitType rules read: 0 rejects Minion, MidBoss and Boss
			// attackers, 1 allows only them, 2 allows anyone, 3 and 4 allow only the focused enemy
			// or ally view, 5 only the attacker itself, and 6 lets those enemy-type attackers hit
			// only themselves.
			case 0:
				if (hitParams.IsUltSkill && (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss)) {
					return false;
				}

				// Invincible targets are skipped, and a downed target can be hit only by a detail
				// flagged IsDownAtk.
				if (this.IsInvincible () || (this.GetCurrentAnimName () == UnitAnimName.Down && !hitParams.Detail.IsDownAtk)) {
					return false;
				}

				switch (hitParams.Detail.HitType) {
				case 0:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 1:
					if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 2:
					break;
				case 3:
					// When the attacker has IsChangeTargetPriority, its own focus is copied into
					// sc before the comparison, so the hit follows the attacker's current target.
					if (hitParams.SkillParams.Attacker.IsChangeTargetPriority) {
						hitParams.sc.FocusingEnemyViewID = hitParams.SkillParams.Attacker.FocusingEnemyViewID;
					}

					if (this.photonView.viewID != hitParams.sc.FocusingEnemyViewID) {
						return false;
					}
					break;
				case 4:
					if (this.photonView.viewID != hitParams.sc.FocusingAllyViewID) {
						return false;
					}
					break;
				case 5:
					if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
						return false;
					}
					break;
				case 6:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
							return false;
						}
					}
					break;
				default:
					return false;
				}
				break;
			// SkillTypes 1 and 3 need a living target. Ultimate skills here count only from
			// Minion, MidBoss or Boss attackers, and HitType 6 is not accepted.
			case 1:
			case 3:
				if (!this.Status.IsAlive) {
					return false;
				}
				if (hitParams.IsUltSkill && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
					return false;
				}

				switch (hitParams.Detail.HitType) {
				case 0:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 1:
					if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 2:
					break;
				case 3:
					if (this.photonView.viewID != hitParams.sc.FocusingEnemyViewID) {
						return false;
					}
					break;
				case 4:
					if (this.photonView.viewID != hitParams.sc.FocusingAllyViewID) {
						return false;
					}
					break;
				case 5:
					if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
						return false;
					}
					break;
				default:
					return false;
				}
				break;
			// Same as SkillTypes 1 and 3, except that HitType 1 also passes when this enemy is
			// Undead, whatever the attacker type.
			case 2:
				if (!this.Status.IsAlive) {
					return false;
				}
				if (hitParams.IsUltSkill && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
					return false;
				}

				switch (hitParams.Detail.HitType) {
				case 0:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 1:
					if (this.Status.Race != Race.Undead && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 2:
					break;
				case 3:
					if (this.photonView.viewID != hitParams.sc.FocusingEnemyViewID) {
						return false;
					}
					break;
				case 4:
					if (this.photonView.viewID != hitParams.sc.FocusingAllyViewID) {
						return false;
					}
					break;
				case 5:
					if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
						return false;
					}
					break;
				default:
					return false;
				}
				break;
			// SkillType 4 skips the alive and ultimate checks, but a target in the middle of a
			// warp cannot be hit.
			case 4:
				if (this.AnimationEventController.IsWarping ()) {
					return false;
				}

				switch (hitParams.Detail.HitType) {
				case 0:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 1:
					if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 2:
					break;
				case 3:
					if (this.photonView.viewID != hitParams.sc.FocusingEnemyViewID) {
						return false;
					}
					break;
				case 4:
					if (this.photonView.viewID != hitParams.sc.FocusingAllyViewID) {
						return false;
					}
					break;
				case 5:
					if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
						return false;
					}
					break;
				default:
					return false;
				}
				break;
			// SkillType 7 never lands a hit. When its HitType check passes, it only redirects this
			// enemy's AI to the parent transform of the skill collider, and then always returns
			// false.
			case 7:
				if (this.AnimationEventController.IsWarping ()) {
					return false;
				}

				switch (hitParams.Detail.HitType) {
				case 0:
					if (hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Minion || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.MidBoss || hitParams.SkillParams.Attacker.Status.ActorType == Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 1:
					if (hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Minion && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.MidBoss && hitParams.SkillParams.Attacker.Status.ActorType != Battle.ActorType.Boss) {
						return false;
					}
					break;
				case 2:
					break;
				case 3:
					if (this.photonView.viewID != hitParams.sc.FocusingEnemyViewID) {
						return false;
					}
					break;
				case 4:
					if (this.photonView.viewID != hitParams.sc.FocusingAllyViewID) {
						return false;
					}
					break;
				case 5:
					if (this.photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID) {
						return false;
					}
					break;
				default:
					return false;
				}

				if (hitParams.Collider2D != null) {
					this.AI.OverwriteTarget (hitParams.Collider2D.gameObject.transform.parent.transform);
				}
				return false;
			default:
				return false;
			}

			// Each collider ID lands once per target, except for SkillType 3, which may hit again
			// with the same collider.
			if (hitParams.Detail.SkillType != 3 && this.eyy.Contains (hitParams.ColliderID)) {
				return false;
			}

			// ID 0 and SkillType 4 colliders are never recorded, so they are never blocked by the
			// check above.
			if (hitParams.ColliderID != 0 && hitParams.Detail.SkillType != 4) {
				this.eyy.Add (hitParams.ColliderID);
			}

			// A SkillType 2 hit on an Undead target becomes heal damage (IsHitHealDamage), unless
			// the target is invincible.
			if (hitParams.Detail.SkillType == 2 && this.Status.Race == Race.Undead) {
				if (this.IsInvincible ()) {
					return false;
				}

				hitParams.IsHitHealDamage = true;
			}

			return true;
		}

		/// <summary>
		/// SeparateParams splits the merged value into a skill ID and a detail index. IDs at or
		/// above BattleModulus.JobSkillID come from the job skill table; lower IDs are looked up
		/// per user and unit of the ally found by attackerViewID.
		/// </summary>
		protected override BattleSkillDetail GetDetail (int mergedParams, int attackerViewID)
		{
			int[] separatedParams = BattleTools.SeparateParams (mergedParams);
			int skillID = separatedParams [0];
			int detailNum = separatedParams [1];

			if (BattleModulus.JobSkillID <= skillID) {
				return Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary [skillID].Details [detailNum];
			} else {
				Actor attacker = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor (attackerViewID);
				return Singleton<BattleMasterDataManager>.Instance.AllySkillDictionary [attacker.UserID] [attacker.Status.UnitID] [skillID].Details [detailNum];
			}
		}

		/// <summary>
		/// The hit counter is reset when a boss gets up and IsAllEnemiesStanding holds, and always
		/// in training mode. The base raise coroutine then runs to the end before this one
		/// finishes.
		/// </summary>
		[PunRPC]
		protected override IEnumerator RaiseRPC ()
		{
			if (this.Status.ActorType == ActorType.Boss && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding (this)) {
				PhotonSingleton<HitsCounter>.Instance.Reset ();
			}

			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode) {
				PhotonSingleton<HitsCounter>.Instance.Reset ();
			}

			yield return this.StartCoroutine (base.RaiseRPC ());
		}

		/// <summary>
		/// Runs on every client. The enemy is removed from the sync registry before
		/// IsAllEnemyDestroyed is checked, so the wave can clear on its last enemy.
		/// </summary>
		[PunRPC]
		protected override void DieRPC ()
		{
			base.DieRPC ();

			// Every type other than Minion, including MidBoss, uses the boss disappear effect.
			if (this.Status.ActorType == ActorType.Minion) {
				Singleton<BattleEffectManager>.Instance.PlayDisappearMinionEffect (this.ModelTransform.position);
			} else {
				Singleton<BattleEffectManager>.Instance.PlayDisappearBossEffect (this.ModelTransform.position);
			}

			Singleton<CriSoundManager>.Instance.PlaySystemSE (CriSoundModel.BattleSystemSE.ItemDrop);
			this.DropWhenDead ();

			if (!PhotonSingleton<BattleManager>.Instance.IsBattleEnd) {
				// Only allies owned by this client are credited with the kill, so each player's
				// traits are counted once across the room. No credit is given after the battle has
				// ended.
				foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors()) {
					if (ally.photonView.isMine) {
						ally.Traits.KillEnemy ();
					}
				}
			}

			PhotonSingleton<BattleSyncDataManager>.Instance.RemoveEnemyActor (this);

			PhotonSingleton<BattleSyncDataManager>.Instance.RemoveDarknessSkill (this);

			if (this.Status.ActorType == ActorType.Boss && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding (this)) {
				PhotonSingleton<HitsCounter>.Instance.Reset ();
			}

			if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDestroyed ()) {
				PhotonSingleton<BattleManager>.Instance.WaveClear ();
			}

			// If the local player's actor was focused on this enemy, it picks a new target before
			// the enemy is gone.
			if (PhotonSingleton<BattleManager>.Instance.MyActor != null && PhotonSingleton<BattleManager>.Instance.MyActor.GetFocusingEnemyViewID () == this.photonView.viewID) {
				PhotonSingleton<BattleManager>.Instance.MyActor.ChangeEnemyTarget ();
			}

			if (this.IsRareEnemy) {
				PhotonSingleton<BattleManager>.Instance.IsRareEnemyKilled = true;
			}

			if (PhotonNetwork.isMasterClient && this.Status.ActorType == ActorType.MidBoss && PhotonSingleton<BattleManager>.Instance.MidBossPositionIndexes.Contains (this.MidBossPositionIndex)) {
				PhotonSingleton<BattleManager>.Instance.MidBossPositionIndexes.Remove (this.MidBossPositionIndex);
			}

			// Only the master client destroys the networked object; the other clients have already
			// done their local cleanup above.
			if (PhotonNetwork.isMasterClient) {
				this.photonView.OnDestroy ();
				PhotonNetwork.Destroy (this.gameObject);
			}
		}

		/// <summary>
		/// Like DieRPC, but with no effects, drops, kill credit or counter reset: the enemy is only
		/// deregistered, may clear the wave and may retarget the local player.
		/// </summary>
		[PunRPC]
		protected override void EscapeRPC ()
		{
			PhotonSingleton<BattleSyncDataManager>.Instance.RemoveEnemyActor (this);

			if (PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemyDestroyed ()) {
				PhotonSingleton<BattleManager>.Instance.WaveClear ();
			}

			if (PhotonSingleton<BattleManager>.Instance.MyActor != null && PhotonSingleton<BattleManager>.Instance.MyActor.GetFocusingEnemyViewID () == this.photonView.viewID) {
				PhotonSingleton<BattleManager>.Instance.MyActor.ChangeEnemyTarget ();
			}

			if (PhotonNetwork.isMasterClient) {
				this.photonView.OnDestroy ();
				PhotonNetwork.Destroy (this.gameObject);
			}
		}

		/// <summary>
		/// Summoned enemies drop nothing. Otherwise crystals, then orbs, then items, in that order.
		/// </summary>
		void DropWhenDead ()
		{
			if (this.IsSummonEnemy) {
				return;
			}

			this.DropSoulCrystal ();
			this.DropOrb ();
			this.DropItem ();
		}

		/// <summary>
		/// Each client computes its own crystal value and splits it greedily into extra-large,
		/// large, medium and small crystals, then caps the total count at
		/// BattleModulus.MaxSoulCrystalDropNum.
		/// </summary>
		void DropSoulCrystal ()
		{
			int crystalValue = this.GetCrystalValue ();

			// A negative value is raised to 0, and a value of 0 drops nothing.
			if (crystalValue < 0) {
				crystalValue = 0;
			}

			// In tutorial battle 2 the random value is replaced by a fixed 12.
			if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2 ()) {
				crystalValue = 12;
			}

			if (0 < crystalValue) {
				int extraLargeSoulCrystal = crystalValue / BattleModulus.ExtraLargeSoulCrystalUnit;
				if (0 < extraLargeSoulCrystal) {
					crystalValue -= extraLargeSoulCrystal * BattleModulus.ExtraLargeSoulCrystalUnit;
				}

				int largeSoulCrystal = crystalValue / BattleModulus.LargeSoulCrystalUnit;
				if (0 < largeSoulCrystal) {
					crystalValue -= largeSoulCrystal * BattleModulus.LargeSoulCrystalUnit;
				}

				int mediumSoulCrystal = crystalValue / BattleModulus.MediumSoulCrystalUnit;
				if (0 < mediumSoulCrystal) {
					crystalValue -= mediumSoulCrystal * BattleModulus.MediumSoulCrystalUnit;
				}

				int smallSoulCrystal = crystalValue;

				// Over the cap, counts are kept from the largest size down, and the first size
				// that breaks the cap is trimmed. For example, with a cap of 10 and counts 3, 5,
				// 4, 2: 3+5=8 fits, 8+4=12 does not, so medium becomes 2 and small becomes 0.
				if (BattleModulus.MaxSoulCrystalDropNum < extraLargeSoulCrystal + largeSoulCrystal + mediumSoulCrystal + smallSoulCrystal) {
					if (BattleModulus.MaxSoulCrystalDropNum < extraLargeSoulCrystal) {
						extraLargeSoulCrystal = BattleModulus.MaxSoulCrystalDropNum;
						largeSoulCrystal = 0;
						mediumSoulCrystal = 0;
						smallSoulCrystal = 0;
					} else if (BattleModulus.MaxSoulCrystalDropNum < extraLargeSoulCrystal + largeSoulCrystal) {
						largeSoulCrystal = BattleModulus.MaxSoulCrystalDropNum - extraLargeSoulCrystal;
						mediumSoulCrystal = 0;
						smallSoulCrystal = 0;
					} else if (BattleModulus.MaxSoulCrystalDropNum < extraLargeSoulCrystal + largeSoulCrystal + mediumSoulCrystal) {
						mediumSoulCrystal = BattleModulus.MaxSoulCrystalDropNum - (extraLargeSoulCrystal + largeSoulCrystal);
						smallSoulCrystal = 0;
					} else {
						smallSoulCrystal = BattleModulus.MaxSoulCrystalDropNum - (extraLargeSoulCrystal + largeSoulCrystal + mediumSoulCrystal);
					}
				}

				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.ExtraLargeSoulCrystal, this.transform.position, extraLargeSoulCrystal);
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.LargeSoulCrystal, this.transform.position, largeSoulCrystal);
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.MediumSoulCrystal, this.transform.position, mediumSoulCrystal);
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.SmallSoulCrystal, this.transform.position, smallSoulCrystal);
			}
		}

		int GetCrystalValue ()
		{
			// Random.Range on ints excludes the upper bound, so the factor is 0.9, 1.0 or 1.1 and
			// the cast truncates. With a modulus of 50 and a roll of 11 this gives about 55.
			int crystalValue = (int)(Singleton<BattleMasterDataManager>.Instance.SoulCrystalModulus * (UnityEngine.Random.Range (9, 12) * 0.1F));

			// The multipliers stack: a rare mid boss gets 20 × 4 = 80 times the base value, and a
			// rare boss 200 times.
			if (this.IsRareEnemy) {
				crystalValue *= 20;
			}

			if (this.Status.ActorType == ActorType.MidBoss) {
				crystalValue *= 4;
			} else if (this.Status.ActorType == ActorType.Boss) {
				crystalValue *= 10;
			}

			return crystalValue;
		}

		/// <summary>
		/// Only the owner sends the drop, so orbs appear once per room but are spawned on all
		/// clients. Zero or negative counts are replaced by a random count based on actor type.
		/// </summary>
		public override void DropOrb (short orbNum = 0)
		{
			if (!this.photonView.isMine) {
				return;
			}

			if (0 < orbNum) {
				this.photonView.RPC ("DropOrbRPC", PhotonTargets.All, orbNum);
			} else {
				this.photonView.RPC ("DropOrbRPC", PhotonTargets.All, this.GetOrbNumWhenDead ());
			}
		}

		[PunRPC]
		protected void DropOrbRPC (short orbNum)
		{
			// Not buffered, so clients that join later do not see orbs that were already dropped.
			Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.Orb, this.transform.position, orbNum);
		}

		/// <summary>
		/// Int Range excludes its upper bound, hence the +1: bosses drop 7–9, mid bosses 3–5 and
		/// all others 1–3.
		/// </summary>
		short GetOrbNumWhenDead ()
		{
			if (this.Status.ActorType == ActorType.Boss) {
				return (short)UnityEngine.Random.Range (7, 9 + 1);
			} else if (this.Status.ActorType == ActorType.MidBoss) {
				return (short)UnityEngine.Random.Range (3, 5 + 1);
			} else {
				return (short)UnityEngine.Random.Range (1, 3 + 1);
			}
		}

		/// <summary>
		/// Chooses the drop table by actor type, then reads the inner list under key 1 for this
		/// enemy's DropInfoKey. Each entry with rarity 1, 2 or 3 drops one green, blue or gold
		/// engram; other rarities drop nothing.
		/// </summary>
		protected virtual void DropItem ()
		{
			Dictionary<int, Dictionary<int, List<DropInfo>>> dropInfos = null;
			switch (this.Status.ActorType) {
			case ActorType.Minion:
				dropInfos = Singleton<BattleMasterDataManager>.Instance.MinionDropInfos;
				break;
			case ActorType.MidBoss:
				dropInfos = Singleton<BattleMasterDataManager>.Instance.MidBossDropInfos;
				break;
			case ActorType.Boss:
				dropInfos = Singleton<BattleMasterDataManager>.Instance.BossDropInfos;
				break;
			}

			if (dropInfos.ContainsKey (this.DropInfoKey)) {
				List<DropInfo> infos = dropInfos [this.DropInfoKey] [1];

				for (int i = 0; i < infos.Count; i++) {
					// ドロップ判定なしで、確定でドロップする
					switch (infos [i].DropRarity) {
					case 1:
						Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.GreenEngram, this.transform.position, 1);
						break;
					case 2:
						Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.BlueEngram, this.transform.position, 1);
						break;
					case 3:
						Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.GoldEngram, this.transform.position, 1);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Only records contacts; the real hit work is deferred to HitCheckCoroutine. For a
		/// SuperArmor body part that can only be hit from behind, the contact is kept only when
		/// this enemy and the attacker face the same way. Broken collider or skill data also
		/// returns early here.
		/// </summary>
		public override void HitCheck (Collider2D col, int partsID)
		{
			if (this.Status.Condition == Condition.SuperArmor && this.Status.IsOnlyBackAttack (partsID)) {
				if (col == null || col.transform.parent == null) {
					return;
				}

				SkillColliderParams hitSC = col.transform.root.GetComponent<SkillColliderParams> ();
				if (hitSC == null || hitSC.SkillParams == null || hitSC.SkillParams.Attacker == null) {
					return;
				}

				if (hitSC.SkillParams.GetSkillDetail (col) == null) {
					return;
				}

				if (this.IsFacingLeft () != hitSC.SkillParams.Attacker.IsFacingLeft ()) {
					return;
				}
			}

			// Several contacts from one collider in the same batch become a single entry that
			// keeps the largest parts ID.
			if (!this.hitPartsIDs.ContainsKey (col)) {
				this.hitPartsIDs.Add (col, partsID);
			} else {
				if (this.hitPartsIDs [col] < partsID) {
					this.hitPartsIDs [col] = partsID;
				}
			}

			// hitCheck is non-null while a batch is pending, so at most one batching coroutine
			// runs and later contacts join it.
			if (this.hitCheck == null) {
				this.hitCheck = this.HitCheckCoroutine ();
				this.StartCoroutine (this.hitCheck);
			}
		}

		/// <summary>
		/// Waits one Waits.Wait so all contacts from the same step are collected, then resolves
		/// each collider once, clears the batch and frees hitCheck for the next one.
		/// </summary>
		protected IEnumerator HitCheckCoroutine ()
		{
			yield return Waits.Wait;

			foreach (KeyValuePair<Collider2D, int> hitPartsID in this.hitPartsIDs) {
				this.HitCheckActual (hitPartsID.Key, hitPartsID.Value);
			}
			this.hitPartsIDs.Clear ();

			this.hitCheck = null;
		}

		/// <summary>
		/// Rechecks the collider and skill data, since they may have been destroyed during the
		/// wait. It then builds HitParams from the collider's root SkillColliderParams and passes
		/// them to Hit, which is where CanHit screens them.
		/// </summary>
		protected void HitCheckActual (Collider2D col, int partsID)
		{
			if (col == null || col.transform.parent == null) {
				return;
			}

			SkillColliderParams sc = col.transform.root.GetComponent<SkillColliderParams> ();
			if (sc == null || sc.SkillParams == null || sc.SkillParams.Attacker == null) {
				return;
			}

			BattleSkillDetail detail = sc.SkillParams.GetSkillDetail (col);
			if (detail == null) {
				return;
			}

			HitParams hitParams = new HitParams {
				sc = sc,
				SkillParams = sc.SkillParams,
				Detail = detail,
				ColliderID = col.GetInstanceID (),
				Collider2D = col,
				PartsID = partsID,
				SkillCenterPosition = col.transform.position.x,
				IsFireball = sc.gameObject.GetComponent<FireballMovement> () != null,
				IsUltSkill = sc.IsUltSkill,
				HitNum = sc.HitNum,
				Isback = GetisBackAttack (sc.SkillParams.Attacker)
			};

			this.Hit (hitParams);
		}


		/// <summary>
		/// Tutorial script for battle 2, acting only in its EnemyAction state. Each wait, the enemy
		/// runs toward the player's actor until they are at most 2.5 units apart horizontally. It
		/// then idles for 1 second, casts the second castable skill for Role.None (at least two
		/// must exist), waits 2 seconds and advances the tutorial.
		/// </summary>
		public IEnumerator Battle2Approach ()
		{
			if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle2 () || Singleton<BattleTutorialManager>.Instance.Battle2State != BattleTutorialManager.TutorialBattle2State.EnemyAction) {
				yield break;
			}

			Actor target = PhotonSingleton<BattleManager>.Instance.MyActor;
			float distance = Mathf.Abs (target.transform.position.x - this.transform.position.x);
			while (2.5f < distance) {
				this.actorMovement.RunBegin (true);
				this.actorAnimation.Run ();

				yield return Waits.Wait;

				distance = Mathf.Abs (target.transform.position.x - this.transform.position.x);
			}

			this.Idle (true);

			yield return new WaitForSeconds (1f);

			this.Action (Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary [this.Skill.GetCanCastSkillIDs (Role.None) [1]]);

			yield return new WaitForSeconds (2f);

			Singleton<BattleTutorialManager>.Instance.ProgressTutorialBattle2 ();
		}

		/// <summary>
		/// LowerHateRun is called on every physics step spent in Run, with this view and its
		/// current focus target.
		/// </summary>
		protected override void FixedUpdate ()
		{
			base.FixedUpdate ();

			// EnemyActorならヘイトを下げる
			if (this.GetCurrentAnimName () == UnitAnimName.Run) {
				PhotonSingleton<BattleSyncDataManager>.Instance.LowerHateRun (this.photonView.viewID, this.FocusingEnemyViewID);
			}
		}
	}
}
