/*
 * Drives the units of the gacha item battle, one ally model and the enemies it knocks down, each a
 * networked actor. InstanceModelRPC builds the ally from the main unit bundle or an enemy from the
 * enemy bundles keyed by unit ID, then parents it under the battle's friend or enemy container.
 * When a skill collider hits an enemy, HitCheck scores that collider once and may drop a point
 * box. DieRPC then drops the wave's reward box and advances the wave through the manager, flagging
 * the end and playing the ally's guts pose in simple mode or after the last wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GachaItem
{
	public class GachaItemActor : Battle.Actor
	{
		/// <summary>
		/// Chooses the branch in InstanceModelRPC and in the status setup; HitCheck returns at once
		/// for allies, so only enemies take hits.
		/// </summary>
		public bool IsAlly;
		
		/// <summary>
		/// Instance IDs of skill colliders that have already hit this actor; entries are only ever
		/// added, so each collider scores at most once for this actor's lifetime.
		/// </summary>
		IList<int> hitColliderIDs = new List<int>();
		
		/// <summary>
		/// Ally branch: takes its size from the unit master, builds the model from the main bundle
		/// with the shared base animation, faces right unless reconnecting, and sits at z 0 under
		/// Friends. Enemy branch: reads the monster and base master rows, scales the root by size,
		/// builds the model from EnemyUnitBundles[unitID], faces left, and sits at z 100 under
		/// Enemies with a fixed collider.
		/// </summary>
		[PunRPC]
		protected override void InstanceModelRPC(int unitID)
		{
			base.InstanceModelRPC(unitID);
			
			if (IsAlly)
			{
				UnitSize = (float)CacheManager.UnitMasterData[unitID.ToString()].size;
				// A size of 0 in master data falls back to 1.
				if (UnitSize == 0) UnitSize = 1;
				GameObject model = Singleton<GachaItemManager>.Instance.Model.MainUnitBundle
					.InstantiateAllyModelInBattle(Singleton<GachaItemManager>.Instance.Model.AllyBaseAnimation);
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				// Registers the model as the sound source for this photon view ID.
				Singleton<CriSoundManager>.Instance.SetSpeaker(photonView.viewID, model);
				ModelTransform = model.transform;
				
				actorAnimation.SetAnimation();

				// The event controller and slider go on the model object, not on this root, so
				// ModelTransform has to be set first.
				AnimationEventController = ModelTransform.gameObject.AddComponent<Battle.AnimationEventController>();
				Slider = ModelTransform.gameObject.AddComponent<Battle.ActorSlider>();
				Slider.SetActor(this);
				//問題は前回終了位置だが、フレンド・召喚はどうも左向きでインスタンスされてしまうので
				//リザルト時のターゲットがフレンドになるGIフレンドだけ右向き固定とする。
				if(!PhotonSingleton<Battle.BattleManager>.Instance.IsReconnecting) {
					FaceRight(true);
				} else {
					// While reconnecting, the facing call is skipped and only x and y of the model
					// scale are reset to 1, keeping its z.
					ModelTransform.localScale = new Vector3(1, 1, ModelTransform.localScale.z);
				}
				
				Effects.SetParts();
				SetShadow();
				
				actorAnimation.SetAnimation();
				
				transform.parent = Battle.BattleManager.Instance.Friends;
				// childCount is read after reparenting, so it includes this object: the first
				// friend becomes "Friend1".
				gameObject.name = "Friend" + Battle.BattleManager.Instance.Friends.childCount.ToString();
				
				Vector3 pos = transform.position;
				pos.z = 0;
				transform.position = pos;
			}
			else
			{
				// The monster row links to its base row through base_id; size, summon animation
				// and respawn effect come from the base row.
				MonsterDataModel monsterDataModel = CacheManager.MonsterMasterData[unitID.ToString()];
				MonsterBaseDataModel monsterBaseDataModel = CacheManager.MonsterBaseMasterData[monsterDataModel.base_id.ToString()];
				
				base.InstanceModelRPC(unitID);
				UnitSize = (float)monsterBaseDataModel.size;
				SpawnSummonAnimID = monsterBaseDataModel.summon_anim;
				SpawnSummonEffectID = monsterBaseDataModel.respawn_eff;
				if (UnitSize == 0) UnitSize = 1;
				// Scales the root, so the model and collider set below inherit the size; e.g. size
				// 1.5 gives scale (1.5, 1.5, 1).
				transform.localScale = new Vector3(UnitSize, UnitSize, 1);
				
				GameObject model = Singleton<GachaItemManager>.Instance.Model.EnemyUnitBundles[unitID]
					.InstantiateEnemyModelInBattle();
				model.transform.parent = transform;
				model.transform.localPosition = Vector3.zero;
				Singleton<CriSoundManager>.Instance.SetSpeaker(photonView.viewID, model);
				ModelTransform = model.transform;
				
				actorAnimation.SetAnimation();

				AnimationEventController = ModelTransform.gameObject.AddComponent<Battle.AnimationEventController>();
				Slider = ModelTransform.gameObject.AddComponent<Battle.ActorSlider>();
				Slider.SetActor(this);
				
				FaceLeft(true);
				Effects.SetParts();
				SetShadow();
				SetUnitCircle();
				actorAnimation.SetAnimation();
				actorMovement.SetMass();
				
				transform.parent = PhotonSingleton<Battle.BattleManager>.Instance.Enemies;
				gameObject.name = "Enemy" + Battle.BattleManager.Instance.Enemies.childCount.ToString();
				
				BoxCollider2D col = GetComponent<BoxCollider2D>();
				// A 25 by 25 box with its offset y set to half its height (12.5) puts the box's
				// bottom edge at the actor's origin, extending upward.
				col.size = new Vector2(25, 25);
				Vector2 v = col.offset;
				v.y = col.size.y * 0.5f;
				col.offset = v;
	
				Vector3 pos = transform.position;
				// Enemies are pushed to z 100 while the ally stays at z 0.
				pos.z = 100f;
				transform.position = pos;
			}
		}
		
		/// <summary>
		/// Empty override, so the base AI setup for this unit ID is not run.
		/// </summary>
		protected override void SetupAI(int unitID) {}
		
		/// <summary>
		/// Only clears the charge flag, stores the focus targets and plays the skill effect before
		/// loading the skill's parameters.
		/// </summary>
		[PunRPC]
		protected override void	ActionRPC(int skillID, int focusingAllyViewID, int focusingEnemyViewID)
		{
			IsChargeComplete = false;
			FocusingAllyViewID = focusingAllyViewID;
			FocusingEnemyViewID = focusingEnemyViewID;
			Skill.PlaySkillEffect(skillID);
			Skill.SetSkillParams(skillID);
		}
		
		/// <summary>
		/// Works only on enemies and only for colliders whose root carries SkillColliderParams with
		/// an attacker and a matching skill detail; any missing piece returns silently without
		/// recording the collider.
		/// </summary>
		public override void HitCheck(Collider2D col, int partsID)
		{
			if (IsAlly) return;
			if (col == null || col.transform.parent == null) return;
			
			Battle.SkillColliderParams skillColliderParams = col.transform.root.GetComponent<Battle.SkillColliderParams>();
			if (skillColliderParams == null || skillColliderParams.SkillParams == null || skillColliderParams.SkillParams.Attacker == null) return;
					
			Battle.BattleSkillDetail skillDetail = skillColliderParams.SkillParams.GetSkillDetail(col);
			if (skillDetail == null) return;
			
			Battle.HitParams hitParams = new Battle.HitParams{
				sc					= skillColliderParams,
				SkillParams			= skillColliderParams.SkillParams,
				Detail				= skillDetail,
				ColliderID			= col.GetInstanceID(),
				Collider2D			= col,
				PartsID				= partsID,
				SkillCenterPosition = col.transform.position.x,
				IsFireball			= skillColliderParams.gameObject.GetComponent<Battle.FireballMovement>() != null,
				IsUltSkill			= skillColliderParams.IsUltSkill,
				HitNum				= skillColliderParams.HitNum,
			};
		
			//同じスキルコライダーからの２重ヒットを避ける
			if (hitColliderIDs.Contains(hitParams.ColliderID)) return;
			hitColliderIDs.Add(hitParams.ColliderID);
			
			// Each first hit from a collider adds one to the shared hit counter, before the point
			// box and the damage.
			Singleton<GachaItemManager>.Instance.HitsController.SetHits(1);
			// Points depend on which configured enemy slot this unit matches, checked in order:
			// Enemy01ID gives 5, 02 gives 9, 03 gives 13, 04 gives 16, and any other ID, Enemy05ID
			// included, gives 20.
			int point;
			if(Status.UnitID == Singleton<GachaItemManager>.Instance.Model.Enemy01ID) {
				point = 5;
			} else if(Status.UnitID == Singleton<GachaItemManager>.Instance.Model.Enemy02ID) {
				point = 9;
			} else if(Status.UnitID == Singleton<GachaItemManager>.Instance.Model.Enemy03ID) {
				point = 13;
			} else if(Status.UnitID == Singleton<GachaItemManager>.Instance.Model.Enemy04ID) {
				point = 16;
			} else {
				point = 20;
			}
			// CurrentWave is 1-based here: in wave 1, the DropPoint of BattleDataList[0] decides
			// whether a type-0 drop box carrying the score appears at this actor's position.
			if(Singleton<GachaItemManager>.Instance.Model.BattleDataList[Singleton<GachaItemManager>.Instance.CurrentWave - 1].DropPoint > 0) {
				Singleton<GachaItemUIController>.Instance.DropBoxInstance(0, point, gameObject.transform.position);
			}
			
			//ダメージ計算等
			Hit(hitParams);
		}
		
		//Actor.DieRPC
		[PunRPC]
		protected override void	DieRPC()
		{
			// Runs the base death handling first, then on every client plays the disappear effect
			// chosen by actor type, the drop sound and the wave reward.
			base.DieRPC();
			
			//エフェクト
			if(Status.ActorType == Battle.ActorType.Minion) {
				Battle.BattleEffectManager.Instance.PlayDisappearMinionEffect(ModelTransform.position);
			} else {
				Battle.BattleEffectManager.Instance.PlayDisappearBossEffect(ModelTransform.position);
			}
			CriSoundManager.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.ItemDrop);
			DropWhenDead();
			
			// Only the master client removes the networked object, so it is destroyed once for the
			// room.
			if (PhotonNetwork.isMasterClient)
			{
				photonView.OnDestroy();
				PhotonNetwork.Destroy(gameObject);
			}
		}
		
		/// <summary>
		/// Summoned enemies give no reward and do not advance the wave; otherwise the box type
		/// comes from DrawAssets at index CurrentWave - 1, read before NextWave is called.
		/// </summary>
		void DropWhenDead() {
			if (IsSummonEnemy) {
				return;
			}
			Singleton<GachaItemUIController>.Instance.DropBoxInstance(
				Singleton<GachaItemManager>.Instance.Model.DrawAssets[Singleton<GachaItemManager>.Instance.CurrentWave - 1].BoxType,
				1,
				gameObject.transform.position
			);
			Singleton<GachaItemManager>.Instance.NextWave();
			// The condition reduces to simple mode or CurrentWave equal to the number of battle
			// entries, e.g. wave 3 of 3; the guts pose goes to the local player's actor, not to
			// this dying enemy.
			if(Singleton<GachaItemManager>.Instance.Model.IsSimpleGacha || (!Singleton<GachaItemManager>.Instance.Model.IsSimpleGacha && Singleton<GachaItemManager>.Instance.CurrentWave == Singleton<GachaItemManager>.Instance.Model.BattleDataList.Count)) {
				Battle.CameraManager.Instance.IsGachaItemEnd = true;
				((GachaItemActor)Singleton<GachaItemManager>.Instance.GetMyActor()).GutsPose();
			}
		}
		
		public void GutsPose() {
			actorAnimation.StopAllCoroutinesOnDamage();
			actorAnimation.GutsPose();
		}
		
		#region 禁止アクションの実装
		/// <summary>
		/// These overrides lift the base restrictions: any hit is accepted and moving and acting
		/// are always allowed.
		/// </summary>
		protected override bool CanHit(Battle.HitParams hitParams)	{ return true; }
		public override bool	CanMove()								{ return true; }
		public override bool	CanAction()								{ return true; }
		#endregion
	}
}
