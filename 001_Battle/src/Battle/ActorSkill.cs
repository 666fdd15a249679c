/*
 * Tracks one battle actor's skill state: cooldown timers, combo input history, cancel flags, the
 * ranger trap cycle, and the lifetime of spawned skill effects. A skill that passes CanCast or
 * Recast gets a RecastModel stored in recastDictionary under its root skill ID. A coroutine then
 * advances that model once per wait and reports progress to the UI for the local actor. When the
 * timer finishes, the ID moves from recastDictionary to canCastList. Effects are instantiated into
 * currentSkillEffect and cleared by DestroyEffect, Damage, StopTornado or UltEnd. Skill lookup,
 * command tables and summoning are virtual hooks whose base versions do nothing or return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Battle
{
	public class ActorSkill : MonoBehaviourCustom
	{
		/// <summary>
		/// One combo entry: the command sequence that triggers SkillID, matched against the input
		/// history by GetSkillID.
		/// </summary>
		public class SkillCommand
		{
			public int SkillID = 0;
			public IList<Command> Command = null;
			public int BreakParts = 0;
			public int ChangeSkillID = 0;  // お助けジャンプに使用
		}


		/// <summary>
		/// Trap cycle of the ranger job skill; SetRangerStatus is the only method here that also
		/// pushes each state to the UI.
		/// </summary>
		public enum RangerJobStatus
		{
			Throw,
			PutBefore,
			Put,
			Action
		}


		protected Actor actor = null;
		GameObject ultParent = null;

		protected GameObject currentSkillEffect;
		public GameObject CurrentSkillEffect { get { return this.currentSkillEffect; } }

		/// <summary>
		/// Keyed by root skill ID; a key is present exactly while that skill's timer coroutine is
		/// running, which is how CanCast and CheckRangerJobSkillRecast detect an active cooldown.
		/// </summary>
		protected Dictionary<int, RecastModel> recastDictionary = new Dictionary<int, RecastModel>();
		/// <summary>
		/// Starts at Put; ResetRangerJobStatus only acts on PutBefore and moves it to Throw.
		/// </summary>
		public RangerJobStatus RangerStatus = RangerJobStatus.Put;
		public bool CanAction { get; protected set; }
		public bool CancelImpossible { get; protected set; }
		public bool BranchCancelImpossible { get; protected set; }
		/// <summary>
		/// Holds only Attack and SpecialAttack inputs (see AddCommandHistory) and is compared
		/// prefix-wise against commandList entries.
		/// </summary>
		private List<Command> commandHistory = new List<Command>();
		/// <summary>
		/// Null in this class; GetSkillID and RecastInReturnSoloBattle dereference it, so it must
		/// be assigned before either runs.
		/// </summary>
		protected List<SkillCommand> commandList = null;
		/// <summary>
		/// Receives a skill ID when its timer finishes or RecastAll runs, and loses it when a new
		/// timer starts.
		/// </summary>
		protected List<int> canCastList = new List<int>();
		/// <summary>
		/// Fraction in 0..1 that scales the base recast time, e.g. 0.2 turns 600 into 480.
		/// </summary>
		protected float raisedCooldownReduced = 0.0f;
		protected int burstIDGround = 0;
		protected int burstIDAir = 0;


		public void SetActor(Actor actor)
		{
			this.actor = actor;
		}


		/// <summary>
		/// Progress of one cooldown: CurrentRecastTime counts up from 0 and the timer ends once it
		/// exceeds RecastTime.
		/// </summary>
		public class RecastModel
		{
			/// <summary>
			/// Skill slot index, used by the HiddenRecast RPCs to pick which timers to advance.
			/// </summary>
			public int Index;
			public int CurrentRecastTime;
			public int RecastTime;
			/// <summary>
			/// Kept so RecastAll can stop the exact enumerator that StartCoroutine was given.
			/// </summary>
			public IEnumerator RecastCoroutine = null;


			public void StartRecast(int recastTime, IEnumerator c)
			{
				this.CurrentRecastTime = 0;
				this.RecastTime = recastTime;
				this.RecastCoroutine = c;
			}


			/// <summary>
			/// Advances the timer. With isFrame the value is added as ticks. Otherwise value is a
			/// percentage and RecastTime*(1-value/100) is added, e.g. RecastTime 600 and value 30
			/// add 420 ticks.
			/// </summary>
			public void HiddenRecast(int value, bool isFrame)
			{
				if(isFrame) {
					this.CurrentRecastTime += value;
				} else {
					this.CurrentRecastTime += (int)((float)this.RecastTime * (1f - ((float)value * 0.01f)));
				}
			}
		}


		/// <summary>
		/// Clears all three action locks at once, leaving the actor free to act and be cancelled.
		/// </summary>
		public void Idle()
		{
			CanAction = true;
			CancelImpossible = false;
			BranchCancelImpossible = false;
		}


		public virtual void SetSkills(int unitID)
		{
		}


		public virtual void SetSkill(int skillID)
		{
		}


		/// <summary>
		/// Not a pure query: on success it also starts the cooldown and spends a weapon-skill use.
		/// Skills with no command list or ending in Attack always pass, as does everything when
		/// IgnoreRecast is set. A weapon skill only starts a timer while more than one use remains,
		/// so the last use just decrements the counter.
		/// </summary>
		public bool CanCast(Skill skill)
		{
			if(Singleton<BattleConfig>.Instance.IgnoreRecast || skill.Command == null || skill.Command[skill.Command.Count-1] == Command.Attack) {
				return true;
			}

			if(recastDictionary.ContainsKey(skill.Root.ID)) {
				return false;
			}

				if(skill.ActionType != UnitAnimName.WeaponSkill || (skill.ActionType == UnitAnimName.WeaponSkill && actor.Status.CanWeaponSkillNum > 1)) {
					Recast(skill);
				}
				if(skill.ActionType == UnitAnimName.WeaponSkill) {
					actor.Status.UseWeaponSkill();
				}
			return true;
		}


		/// <summary>
		/// Callers must make sure the root ID is not already in recastDictionary, because Add
		/// throws on a duplicate key.
		/// </summary>
		public virtual void Recast(Skill skill)
		{
			if(PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !Singleton<TrainingManager>.Instance.EnableRecast) {
				return;
			}

			if(skill.Root.ID < BattleModulus.JobSkillID && this.actor.Status.HasStatusChange(StatusChanges.NoCoolDown)) {
				return;
			}

			// With a zero base time this skill reports 0 of 1 to the UI for the local actor and
			// starts no timer.
			if(skill.Root.ID == 10006 && skill.Root.RecastTime == 0) {
				if(this.actor == PhotonSingleton<BattleManager>.Instance.MyActor) {
					Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skill.Root.ID, 0, 1);
				}
				return;
			}

			// Ranger job skills are skipped here; their timer is started by RangerJobSkillRecast.
			if(skill.Index == BattleModulus.JobSkillIndex && actor.Status.Job == Job.Ranger) {
				return;
			}

			// Worked trace: base 600, raisedCooldownReduced 0.2 gives 480, a trait value of -30
			// gives 450, and a Haste buff of 80 gives 360. That is above the floor of 300, so 360
			// ticks are used; a result of 250 would be raised to 300.
			BattleSkillParams skillParams = skill.Root;
			float recastTime = skillParams.RecastTime;

			if(0.0f < this.raisedCooldownReduced) {
				recastTime *= (1.0f - raisedCooldownReduced);
			}

			recastTime += this.actor.Traits.GetRecast(skill.Index, skillParams.RecastTime);

			if(skillParams.ID == 10002) {
				recastTime -= this.actor.Traits.Dodge(skillParams.RecastTime);
			}

			if(this.actor.Status.HasStatusChange(StatusChanges.Haste)) {
				// The Haste buff value is read as a percentage of the current time, so 100 leaves
				// it unchanged and smaller values shorten it.
				recastTime = (int)((float)recastTime * (this.actor.Status.GetBuffValue(StatusChanges.Haste) * 0.01f));
			}

			if(recastTime < skillParams.RecastTime / 2.0f) {
				// 下限は通常時の1/2
				recastTime = (int)(skillParams.RecastTime / 2.0f);
			}

			// A result that truncates to 0 starts no timer and leaves canCastList untouched.
			if(0 < (int)recastTime) {
				var recast     = new RecastModel();
				recast.Index   = skill.Index;
				// The enumerator is created before StartRecast so the model can keep a reference
				// to it for RecastAll.
				var recastTask = RecastCoroutine(skillParams.ID, recast);
				recast.StartRecast((int)recastTime, recastTask);
				StartCoroutine(recastTask);
				recastDictionary.Add(skillParams.ID, recast);

				if(canCastList.Contains(skillParams.ID)) {
					canCastList.Remove(skillParams.ID);
				}
			}
		}


		//ジョブスキル発動順序不正チェック
		public bool CheckRangerJobSkillRecast()
		{
			// Non-rangers always pass. A ranger fails while the trap skill is cooling down or a
			// trap is in the PutBefore state.
			if (actor.Status.Job == Job.Ranger)
			{
				Skill skill = Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[actor.Status.TrapID];

				if (recastDictionary.ContainsKey(skill.Root.ID))
				{
					return false;
				}

				if(RangerStatus == RangerJobStatus.PutBefore)
				{
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Only acts during PutBefore. With damage it first starts the trap cooldown, then resets
		/// the UI to 1 of 1 and returns to Throw.
		/// </summary>
		public void ResetRangerJobStatus(bool damage = false)
		{
			//仕込み中なら強制ダメージ判定中止させる
			if(RangerStatus == RangerJobStatus.PutBefore)
			{
				Skill skill = Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[actor.Status.TrapID];

				if (damage)
				{
					RangerJobSkillRecast();
				}

				Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skill.Root.ID, 1, 1);
				SetRangerStatus(RangerJobStatus.Throw);
			}
		}


		public void SetRangerStatus(RangerJobStatus statu)
		{
			this.RangerStatus = statu;

			// UI is only touched for the local player's own ranger; other actors just store the
			// new state.
			if (this.actor == PhotonSingleton<BattleManager>.Instance.MyActor && actor.Status.Job == Job.Ranger) {
				Skill skill = Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[this.actor.Status.TrapID];

				switch (statu) {
				case RangerJobStatus.Throw:
					Singleton<BattleUIController>.Instance.SetRangerStartUp(false);
					break;
				case RangerJobStatus.PutBefore:
					Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skill.Root.ID, 0, 1);
					break;
				case RangerJobStatus.Put:
					Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skill.Root.ID, 1, 1);
					Singleton<BattleUIController>.Instance.SetRangerStartUp(true);
					break;
				case RangerJobStatus.Action:
					Singleton<BattleUIController>.Instance.SetRangerStartUp(false);
					break;
				}
			}
		}


		/// <summary>
		/// Same formula as Recast without the Dodge step, but limited to the owning client of a
		/// known trap ID. It skips when a timer is already running, so repeated calls do not hit
		/// the duplicate-key throw.
		/// </summary>
		public void RangerJobSkillRecast()
		{
			if(this.actor.photonView.isMine && Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary.ContainsKey(this.actor.Status.TrapID)) {
				if(PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !Singleton<TrainingManager>.Instance.EnableRecast) {
					return;
				}

				if(Singleton<BattleConfig>.Instance.IgnoreRecast) {
					return;
				}

				Skill skill            = Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[this.actor.Status.TrapID];
				BattleSkillParams skillParams  = skill.Root;

				if(recastDictionary.ContainsKey(skillParams.ID)) {
					return;
				}

				float recastTime = skillParams.RecastTime;

				if(0.0f < this.raisedCooldownReduced) {
					recastTime *= (1.0f - raisedCooldownReduced);
				}

				recastTime += this.actor.Traits.GetRecast(skill.Index, skillParams.RecastTime);

				if(this.actor.Status.HasStatusChange(StatusChanges.Haste)) {
					recastTime = (int)((float)recastTime * (this.actor.Status.GetBuffValue(StatusChanges.Haste) * 0.01f));
				}

				if(recastTime < skillParams.RecastTime / 2.0f) {
					// 下限は通常時の1/2
					recastTime = (int)(skillParams.RecastTime / 2.0f);
				}


				if(0 < (int)recastTime) {
					var recast     = new RecastModel();
					recast.Index   = skill.Index;
					var recastTask = RecastCoroutine(skillParams.ID, recast);
					recast.StartRecast((int)recastTime, recastTask);
					StartCoroutine(recastTask);
					recastDictionary.Add(skillParams.ID, recast);

					if(canCastList.Contains(skillParams.ID)) {
						canCastList.Remove(skillParams.ID);
					}
				}
			}
		}

		// キャラの[再接続直前の行動のコマンドID]を調べて、再行動するの再使用時間を反映させる
		public void RecastInReturnSoloBattle(int commandIndex, int currentRecastTime)
		{
			// Zero elapsed time means no cooldown was in progress, so nothing is restored.
			if(currentRecastTime == 0) {
				return;
			}
			Skill skill;

			// 必殺技 [-1][1000][0...command.Count]
			if(commandIndex == -1) {
				if(actor.Status.Job == Job.Ranger) {
					skill	= Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[this.actor.Status.TrapID];
				} else {
					skill = Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[BattleModulus.JobSkillID + (int)this.actor.Status.Job];
				}
			} else if(commandIndex == BattleModulus.WeaponSkillIndex) {
				skill = Singleton<BattleMasterDataManager>.Instance.WeaponSkillDictionary[this.actor.UserID][this.actor.Status.UnitID][(int)this.actor.Status.WeaponSkillID];
			} else {
				// An index past the end of commandList is ignored rather than restoring a timer.
				if(commandList.Count <= commandIndex) {
					return;
				}
				skill = GetSkill(commandList[commandIndex].SkillID);
			}


			// とりあえずRecastだけ反映させる
			BattleSkillParams skillParams  = skill.Root;
			var recast     = new RecastModel();
			recast.Index   = skill.Index;
			var recastTask = RecastCoroutine(skillParams.ID, recast);

			float recastTime = skillParams.RecastTime;

			if(0.0f < this.raisedCooldownReduced) {
				recastTime *= (1.0f - raisedCooldownReduced);
			}

			// The trait value is added as in Recast; there is no lower bound of half the base time.
			recastTime += this.actor.Traits.GetRecast(skill.Index, skillParams.RecastTime);


			if(skillParams.ID == 10002) {
				recastTime -= this.actor.Traits.Dodge(skillParams.RecastTime);
			}

			if(this.actor.Status.HasStatusChange(StatusChanges.Haste)) {
				recastTime = (int)((float)recastTime * (this.actor.Status.GetBuffValue(StatusChanges.Haste) * 0.01f));
			}

			// For this skill the saved value becomes the whole duration and progress restarts at
			// 0; every other skill keeps its computed duration and resumes at the saved elapsed
			// count.
			if(skillParams.ID == 10006) {
				recastTime = currentRecastTime;
				currentRecastTime = 0;
			}

			recast.StartRecast((int)recastTime, recastTask);
			// Set after StartRecast because StartRecast zeroes CurrentRecastTime.
			recast.CurrentRecastTime = currentRecastTime;

			StartCoroutine(recastTask);
			recastDictionary.Add(skillParams.ID, recast);
			this.canCastList.Remove(skillParams.ID);
		}


		/// <summary>
		/// The loop runs while elapsed &lt;= total, so a timer of N ticks takes N+1 waits from
		/// zero. NoCoolDown on a non-job skill jumps elapsed to the total, and the following
		/// increment ends the loop on that pass.
		/// </summary>
		protected IEnumerator RecastCoroutine(int skillID, RecastModel recast)
		{
			while(recast.CurrentRecastTime <= recast.RecastTime) {
				if(this.actor == PhotonSingleton<BattleManager>.Instance.MyActor) {
					Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skillID, recast.CurrentRecastTime, recast.RecastTime);
				}
				yield return Waits.Wait;

				if(skillID < BattleModulus.JobSkillID && this.actor.Status.HasStatusChange(StatusChanges.NoCoolDown)) {
					recast.CurrentRecastTime = recast.RecastTime;
				}
				recast.CurrentRecastTime++;
			}

			if(this.actor == PhotonSingleton<BattleManager>.Instance.MyActor) {
				Singleton<BattleUIController>.Instance.SetPlayerCommandCooldown(skillID, recast.CurrentRecastTime, recast.RecastTime);
			}

			// Finishing removes the dictionary entry and publishes the ID as castable; both happen
			// only when the coroutine ends on its own.
			recastDictionary.Remove(skillID);
			canCastList.Add(skillID);
		}


		/// <summary>
		/// Broadcasts to every client so each copy of the actor advances its own timers. The value
		/// is sent as a short, so it must fit in -32768..32767. Targets 0, 1 and 2 pick the RPC
		/// below; other targets do nothing.
		/// </summary>
		public void HiddenRecast(int value, int recastTarget, bool isFrame = true)
		{
			switch(recastTarget) {
			case 0:
				actor.photonView.RPC("HiddenRecastAllRPC", PhotonTargets.All, new object[] { (short)value, isFrame });
				break;
			case 1:
				actor.photonView.RPC("HiddenRecastHissatsuRPC", PhotonTargets.All, new object[] { (short)value, isFrame });
				break;
			case 2:
				actor.photonView.RPC("HiddenRecastJobSkillRPC", PhotonTargets.All, new object[] { (short)value, isFrame });
				break;
			default:
				break;
			}
		}


		[PunRPC]
		protected void HiddenRecastAllRPC(short value, bool isFrame)
		{
			// Target 0 advances every timer except the weapon skill.
			foreach(RecastModel recast in recastDictionary.Values) {
				if(recast.Index != BattleModulus.WeaponSkillIndex) {
					recast.HiddenRecast(value, isFrame);
				}
			}
		}


		[PunRPC]
		protected void HiddenRecastHissatsuRPC(short value, bool isFrame)
		{
			foreach(RecastModel recast in recastDictionary.Values) {
				// Target 1 advances every timer except slot 0, the job skill and the weapon skill.
				if(recast.Index != 0 && recast.Index != BattleModulus.JobSkillIndex && recast.Index != BattleModulus.WeaponSkillIndex) {
					recast.HiddenRecast(value, isFrame);
				}
			}
		}


		[PunRPC]
		protected void HiddenRecastJobSkillRPC(short value, bool isFrame)
		{
			foreach(RecastModel recast in recastDictionary.Values) {
				if(recast.Index == BattleModulus.JobSkillIndex) {
					recast.HiddenRecast(value, isFrame);
				}
			}
		}


		/// <summary>
		/// Stops every timer at once; the coroutines would otherwise remove their own entries, so
		/// the dictionary is cleared after enumeration, not inside the loop.
		/// </summary>
		public void RecastAll()
		{
			foreach(KeyValuePair<int, RecastModel> item in recastDictionary) {
				StopCoroutine(item.Value.RecastCoroutine);
				canCastList.Add(item.Key);
			}
			this.recastDictionary.Clear();
			Singleton<BattleUIController>.Instance.StopRecast();
		}


		public void Action()
		{
			CanAction = false;
		}


		/// <summary>
		/// Re-enables action and replays any buffered input: attack-type commands go through
		/// actor.Action, while Left and Right go through actor.Step.
		/// </summary>
		public void CancelAction()
		{
			CanAction = true;

			switch(actor.GetBufferCommand()) {
			case Command.Attack:
			case Command.SpecialAttack:
			case Command.JobAction:
				actor.Action(actor.GetBufferCommand());
				break;
			case Command.Left:
			case Command.Right:
				actor.Step(actor.GetBufferCommand());
				break;
			default:
				break;
			}
		}


		public void CancelImpossibleStart()
		{
			CancelImpossible = true;
		}


		public void CancelImpossibleEnd()
		{
			CancelImpossible = false;
		}


		public void BranchCancelImpossibleStart()
		{
			BranchCancelImpossible = true;
		}


		public void BranchCancelImpossibleEnd()
		{
			BranchCancelImpossible = false;
		}


		/// <summary>
		/// Returns the live list, not a copy, so callers see later timer changes and must not
		/// modify it.
		/// </summary>
		public virtual List<int> GetCanCastSkillIDs(Role role = Role.None)
		{
			return canCastList;
		}


		public virtual List<int> GetSpSkillIDs()
		{
			return null;
		}


		/// <summary>
		/// Does nothing during reconnection. Skills 10003 and 10006 get no DestroyEffect coroutine;
		/// for the rest, DestroyEffect is started before the null check because it exits at once on
		/// a null effect.
		/// </summary>
		public void PlaySkillEffect(int skillID)
		{
			if(PhotonSingleton<BattleManager>.Instance.IsReconnecting) {
				return;
			}

			currentSkillEffect = GetSkillEffect(skillID);

			if(skillID != 10003 && skillID != 10006) {
				StartCoroutine(DestroyEffect(currentSkillEffect, skillID));
			}

			if(currentSkillEffect == null) {
				return;
			}

			// エフェクトが始まる前にカメラと被ることを回避
			currentSkillEffect.transform.position = new Vector3(9999.0f, 9999.0f, 9999.0f);

			// Only direct children are disabled; the effect object itself stays active.
			foreach(Transform particle in currentSkillEffect.transform) {
				particle.gameObject.SetActive(false);
			}


			currentSkillEffect.transform.parent = actor.ModelTransform;

			// GetSkillEffect scaled non-ally effects by UnitSize; once parented to the model that
			// scale is reset to 1. Allies get 1/UnitSize on x and y, e.g. UnitSize 2 gives 0.5.
			if(this.actor.Status.ActorType != ActorType.Ally) {
				currentSkillEffect.transform.localScale = Vector3.one;
			} else {
				var scale = 1.0f / actor.UnitSize;
				currentSkillEffect.transform.localScale = new Vector3(scale, scale, 1.0f);
			}

			// ミーナハリケーンは親から外す
			if(skillID == 10003) {
				// Started by name so StopTornado and Damage can stop it with
				// StopCoroutine("PlayTornado").
				StartCoroutine("PlayTornado");
			}
		}


		protected IEnumerator PlayTornado()
		{
			currentSkillEffect.transform.parent = null;
			// StopTornado relies on this name to tell this effect apart from other current
			// effects.
			currentSkillEffect.name = "Tornado";

			// ミーナ風魔法発動時は非表示
			while(actor.GetCurrentSkillAnimName() == BattleModulus.WarriorJobSkillInAnimID.GetSkillAnimName())
			{
				if(currentSkillEffect != null)
				{
					currentSkillEffect.SetActive(false);
				}
				else
				{
					yield break;
				}
				yield return Waits.Wait;
			}

			// 親から外してからローテ、スケーがいじれるようになる
			if(currentSkillEffect != null)
			{
				currentSkillEffect.SetActive(true);
				CurrentSkillEffect.transform.Find("01").gameObject.SetActive(true);
				var rot = CurrentSkillEffect.transform.rotation;
				// Rotation is saved before detaching and written back so the effect keeps its
				// world orientation.
				CurrentSkillEffect.transform.parent = null;
				CurrentSkillEffect.transform.rotation = rot;
				CurrentSkillEffect.transform.localScale = Vector3.one;

			}

			// After release the effect follows this component's position every wait until
			// something destroys it.
			while(CurrentSkillEffect != null)
			{
				CurrentSkillEffect.transform.position = transform.position;
				yield return Waits.Wait;
			}
		}


		public void StopTornado()
		{
			this.StopCoroutine("PlayTornado");

			if(CurrentSkillEffect != null && CurrentSkillEffect.name == "Tornado")
			{
				Destroy(currentSkillEffect);
			}
		}


		/// <summary>
		/// Returns null when GetSkill finds no skill or it has no effect asset; the base GetSkill
		/// always returns null.
		/// </summary>
		protected GameObject GetSkillEffect(int skillID)
		{
			var skill = GetSkill(skillID);

			if(skill == null || skill.EffectAsset == null) {
				return null;
			}

			var     o = GameObject.Instantiate(skill.EffectAsset) as GameObject;
			if(this.actor.Status.ActorType == ActorType.Ally) {
				o.transform.localScale = Vector3.one;
			} else {
				o.transform.localScale = new Vector3(actor.UnitSize, actor.UnitSize, 1.0f);
			}
			o.SetActive(true);

			return o;
		}


		/// <summary>
		/// Waits in stages: until the actor's skill animation changes, then, while
		/// BranchCancelImpossible is set, for as long as the current name HasString the starting
		/// one. After that it waits for each Animation and then each ParticleSystem to finish, one
		/// after another. It stops waiting early if the effect is destroyed elsewhere.
		/// </summary>
		protected IEnumerator DestroyEffect(GameObject effect, int skillID)
		{
			if(effect == null) {
				yield break;
			}
			string animName = actor.GetCurrentSkillAnimName();
			var animations = effect.GetComponentsInChildren<Animation>(true);
			var particles  = effect.GetComponentsInChildren<ParticleSystem>(true);

			while(effect != null && actor.GetCurrentSkillAnimName() == animName) {
				yield return Waits.Wait;
			}

			// 連系系統と待ちかませてカットだけ実施 (#27645)
			if(BranchCancelImpossible) {
				while(effect != null && actor.GetCurrentSkillAnimName().HasString(animName)) {
					yield return Waits.Wait;
				}
			}

			if(animations != null) {
				for(var i = 0; i < animations.Length; i++) {
					while(effect != null && animations[i] != null && animations[i].isPlaying) {
						yield return Waits.Wait;
					}
				}
			}

			if(particles != null) {
				for(var i = 0; i < particles.Length; i++) {
					while(effect != null && particles[i] != null && particles[i].IsAlive()) {
						yield return Waits.Wait;
					}
				}
			}

			if(effect != null) {
				// The field is cleared only if it still points to this effect, so a newer effect
				// started meanwhile is left alone.
				if(CurrentSkillEffect == effect) {
					currentSkillEffect = null;
				}
				Destroy(effect);
			}
		}


		/// <summary>
		/// Being hit clears both cancel locks and destroys the current effect and animation-event
		/// effects. It also stops summoning, which works because Summon started SummonCoroutine by
		/// name.
		/// </summary>
		public void Damage()
		{
			CancelImpossibleEnd();
			BranchCancelImpossibleEnd();

			this.StopCoroutine("PlayTornado");
			if(CurrentSkillEffect != null)
			{
				Destroy(currentSkillEffect);
				currentSkillEffect = null;
			}

			this.actor.AnimationEventController.ClearEffect(null);
			StopCoroutine("SummonCoroutine");
		}


		/// <summary>
		/// Needs PlaySkillEffect to have created an effect first. It reuses an existing SkillParams
		/// component or adds one, then fills it from the actor before Setup.
		/// </summary>
		public void SetSkillParams(int skillID)
		{
			if(CurrentSkillEffect == null) {
				return;
			}

			Skill skill = GetSkill(skillID);
			PlayActionEffect(skill);

			SkillParams skillParams;
			skillParams = CurrentSkillEffect.GetComponent<SkillParams>();

			if(skillParams == null) {
				skillParams = CurrentSkillEffect.AddComponent<SkillParams>();
			}

			skillParams.Skill = skill;
			skillParams.Attacker = this.actor;
			skillParams.TotalDmg = this.actor.Status.GetTotalDamage(skill);
			skillParams.FocusingAllyViewID = this.actor.FocusingAllyViewID;
			skillParams.FocusingEnemyViewID = this.actor.FocusingEnemyViewID;
			skillParams.Setup();


			// For skill 10003 a synced, non-remaining collider component is attached as well.
			if(skillID == 10003) {
				// ハリケーン攻撃判定用である (#24346)
				SkillColliderParams skillColliderParam = CurrentSkillEffect.AddComponent<SkillColliderParams>();
				skillColliderParam.SkillParams = skillParams;
				skillColliderParam.SkillType = SkillEffectType.Sync;
				skillColliderParam.IsRemain = false;
				skillColliderParam.FocusingAllyViewID = skillParams.FocusingAllyViewID;
				skillColliderParam.FocusingEnemyViewID = skillParams.FocusingEnemyViewID;

			}
		}

		public void ChargeComplete()
		{
			if(CurrentSkillEffect != null)
			{
				CurrentSkillEffect.GetComponent<SkillParams>().IsChargeComplete = true;
			}
		}

		/// <summary>
		/// The effect is wrapped in a new parent scaled by UnitSize. All its 2D colliders are made
		/// triggers on layer 15, and it is mirrored for left-facing actors by a 180-degree Y
		/// rotation plus a -1 Z scale. The damage components sit on the parent, not the effect.
		/// </summary>
		public void Ult(Skill skill)
		{
			// 親の名前でSkillColliderParams.HeartUpの分岐しているのでHierarchy弄る時は注意
			currentSkillEffect = GameObject.Instantiate(skill.EffectAsset) as GameObject;

			ultParent = new GameObject("ultParent");
			currentSkillEffect.transform.parent = ultParent.transform;
			ultParent.transform.localScale = new Vector3(this.actor.UnitSize, this.actor.UnitSize, 1.0f);

			var colliders = currentSkillEffect.GetComponentsInChildren<Collider2D>(true);
			if(colliders != null) {
				for(var i = 0; i < colliders.Length; i++) {
					colliders[i].gameObject.layer = 15;
					colliders[i].isTrigger = true;
				}
			}

			if(this.actor.IsFacingLeft()) {
				currentSkillEffect.transform.rotation = Quaternion.Euler(new Vector3(0, 180.0f, 0));
				currentSkillEffect.transform.localScale = new Vector3(1f, 1f, -1f);
			} else {
				currentSkillEffect.transform.rotation = Quaternion.identity;
				currentSkillEffect.transform.localScale = Vector3.one;
			}
			currentSkillEffect.transform.position = this.actor.transform.position;

			SkillParams skillParams;
			skillParams = ultParent.AddComponent<SkillParams>();
			skillParams.Skill = skill;
			skillParams.Attacker = this.actor;
			skillParams.TotalDmg = this.actor.Status.GetTotalDamage(skill);
			skillParams.Setup();


			SkillColliderParams skillColliderParam = ultParent.AddComponent<SkillColliderParams>();
			skillColliderParam.SkillParams = skillParams;
			skillColliderParam.IsRemain = true;
			skillColliderParam.IsUltSkill = true;
		}


		/// <summary>
		/// Destroys both objects created by Ult; the fields are not nulled here.
		/// </summary>
		public void UltEnd()
		{
			if(this.ultParent != null) {
				Destroy(this.ultParent);
			}
			if(currentSkillEffect != null) {
				Destroy(currentSkillEffect);
			}
		}


		protected virtual Skill GetSkill(int skillID)
		{
			return null;
		}


		public virtual Skill GetRangerSkill(int skillID)
		{
			return null;
		}


		protected virtual void PlayActionEffect(Skill skill)
		{
		}


		public virtual void PartsBreak(int partsID)
		{
		}


		/// <summary>
		/// Sets the enemy-summon flag on the battle manager right after queuing the coroutine,
		/// without waiting for it to run.
		/// </summary>
		public void Summon(Skill skill)
		{
			StartCoroutine("SummonCoroutine", skill);
			PhotonSingleton<BattleManager>.Instance.IsEnemyUsedSummon = true;
		}


		protected virtual IEnumerator SummonCoroutine(Skill skill)
		{
			yield return 0;
		}


		protected virtual IList<int> GetSkillIDs(int unitID)
		{
			return null;
		}


		protected virtual IList<Command> GetCommand(int skillID)
		{
			return null;
		}


		/// <summary>
		/// Finds the entry whose sequence minus its last step equals the history and whose next
		/// step is command. For example, with history [Attack, Attack], entry [Attack, Attack,
		/// SpecialAttack] matches SpecialAttack. Returns 0 when nothing matches.
		/// </summary>
		public int GetSkillID(Command command)
		{
			for(int i = 0; i < commandList.Count; i++) {
				if(IsMatchCommandHistory(commandList[i].Command)) {
					if(commandList[i].Command[commandHistory.Count] == command) {
						return commandList[i].SkillID;
					}
				}
			}
			return 0;
		}


		bool IsMatchCommandHistory(IList<Command> command)
		{
			// Length must be exactly history+1; with an empty history every one-step sequence
			// matches, and an empty sequence never does.
			if(command.Count - 1 != commandHistory.Count) {
				return false;
			}
			if(0 < commandHistory.Count) {
				for(int i = 0; i < command.Count - 1; i++) {
					if(command[i] != commandHistory[i]) {
						return false;
					}
				}
			}

			return true;
		}


		public void AddCommandHistory(Command command)
		{
			// Other commands are not recorded, so steps and job actions never break or extend a
			// combo.
			if(command == Command.Attack || command == Command.SpecialAttack) {
				commandHistory.Add(command);
				if(PhotonSingleton<BattleManager>.Instance.MyActor == actor) {
					Singleton<BattleUIController>.Instance.UpdataCommand(commandHistory);
				}
			}
		}


		public void ResetCommandHistory(bool isCancelOnce = false)
		{
			commandHistory.Clear();
			if(PhotonSingleton<BattleManager>.Instance.MyActor == actor) {
				Singleton<BattleUIController>.Instance.ResetCommand();

				// この時点ではonceコマンドが確実には入力されていないのでtrue・falseを渡す
				if(!isCancelOnce) {
					actor.Traits.ResetCanCancelSpecialAtkAtAtkOnce();
				}
			}

			if(Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1() && actor.IsNPC == false) {
				if(Singleton<BattleTutorialManager>.Instance.Battle1State == BattleTutorialManager.TutorialBattle1State.Attack ||
						Singleton<BattleTutorialManager>.Instance.Battle1State == BattleTutorialManager.TutorialBattle1State.SpecialAttack2 ||
							Singleton<BattleTutorialManager>.Instance.Battle1State == BattleTutorialManager.TutorialBattle1State.SpecialAttack3) {
					Singleton<BattleTutorialManager>.Instance.ResetBattle1Command();
					if(Singleton<BattleTutorialManager>.Instance.IsSuccessCommand == false) {
						Singleton<BattleTutorialManager>.Instance.SetArrow(PhotonSingleton<BattleManager>.Instance.AttackButton.transform, false);
					}
				}
			}
		}


		/// <summary>
		/// True for an empty history as well as after the first recorded input.
		/// </summary>
		public bool IsFirstAttack() {
			return commandHistory.Count <= 1;
		}


		public int GetCommandHistoryCount()
		{
			return commandHistory.Count;
		}


		public List<Command> GetCommandHistory()
		{
			// Returns the live list, which later adds and clears will change.
			return commandHistory;
		}


		//必殺技始動順序判定用
		public int GetRemainRecastTime(int hissatsuIndex)
		{
			// Returns from the first timer matching the slot. Slot 0 is the job skill, slots 1 to
			// 4 map to indices 3 to 6, and slot 5 is the weapon skill; no match or another slot
			// gives 0.
			foreach(RecastModel recast in recastDictionary.Values)
			{
				switch(hissatsuIndex)
				{
				case 0:
					if (recast.Index == BattleModulus.JobSkillIndex)
					{
						// Ally shielders get the remaining ticks, e.g. 600-450=150, while everyone
						// else gets elapsed ticks.
						if (actor.Status.ActorType == ActorType.Ally && actor.Status.Job == Job.Shielder)
						{
							return recast.RecastTime - recast.CurrentRecastTime;
						}
						else
						{
							return recast.CurrentRecastTime;
						}
					
					}
					break;

				case 1:
					if (recast.Index == 3)
					{
						return recast.CurrentRecastTime;
					}
					break;

				case 2:
					if (recast.Index == 4)
					{
						return recast.CurrentRecastTime;
					}
					break;

				case 3:
					if (recast.Index == 5)
					{
						return recast.CurrentRecastTime;
					}
					break;

				case 4:
					if (recast.Index == 6)
					{
						return recast.CurrentRecastTime;
					}
					break;

				case 5:
					if (recast.Index == BattleModulus.WeaponSkillIndex)
					{
						return recast.CurrentRecastTime;
					}
					break;
				}
			}
			return 0;
		}


		public bool CanSkillAction(Skill skill)
		{
			// True while the skill's root ID still has a running timer.
			return recastDictionary.ContainsKey(skill.Root.ID);
		}


		public bool ChackBurstSkill()
		{
			// True only when both the ground and air burst IDs are non-zero.
			if(burstIDGround == 0) {
				return false;
			}

			if(burstIDAir == 0) {
				return false;
			}

			return true;
		}


		public int GetBurstSkillID(bool isGround)
		{
			return isGround ? burstIDGround : burstIDAir;
		}


		public virtual Skill GetBurstSkill()
		{
			return null;
		}

	}
}
