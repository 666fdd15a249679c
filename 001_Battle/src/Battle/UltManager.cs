/*
 * Queues ultimate-skill casters by Photon view ID and plays their ults one after another on every
 * client. Registration and cancellation go out as RPCs so each client keeps the same
 * ultCasterViewIDs list; Update on the master client sends UltRPC for the head of that list
 * whenever BattleManager.InUlt is false. UltRPC starts UltCoroutine, which freezes time for the
 * cut-in and then runs UltEffect. UltEffect pins actors and the camera to an animated position
 * object through per-actor coroutines. Those coroutines keep actors pinned while the list is
 * non-empty or InUlt is set, so consecutive ults chain without restoring positions in between;
 * TrainingInit tears the whole state down.
 */
namespace Battle
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class UltManager : PhotonSingleton<UltManager>
	{
		/// <summary>
		/// Set from the caster's view ID in UltRPC and cleared when the chain of ults ends or in
		/// TrainingInit; GetAllyUltActor returns it for index 0.
		/// </summary>
		public Actor CurrentUltCaster;

		private Camera mainCamera;

		/// <summary>
		/// Pending casters in arrival order; index 0 is the one Update fires next. Duplicates are
		/// kept out by the Contains checks before each RPC and inside RegisterUltCasterRPC.
		/// </summary>
		private List<int> ultCasterViewIDs = new List<int>();

		/// <summary>
		/// Raised in UltRPC so Update restores Time.timeScale once the cut-in animation has passed
		/// its end (normalizedTime above 1).
		/// </summary>
		private bool waitingCutin;

		private Animator cutinAnimator;

		private AnimatorStateInfo cutinAnimatorState;

		/// <summary>
		/// True while a chain of ults is running. It is set after the first ult's setup and reset
		/// only at the final teardown of UltCoroutine, so base positions are recorded and facing
		/// states cleared once per chain.
		/// </summary>
		private bool firstUlt;

		/// <summary>
		/// Caster of the most recent ult whose skill target is not 1; at the end of the chain every
		/// enemy receives UltHit from this unit's skill.
		/// </summary>
		private Actor AttackUltUnit;

		/// <summary>
		/// Root of the current ult's position object; destroying it ends the SyncPosition and
		/// SyncCameraPosition loops that read its children.
		/// </summary>
		private GameObject positionObjParent;

		/// <summary>
		/// Enemy SyncPosition coroutines keyed by view ID, so a later ult in the chain can stop an
		/// enemy's old coroutine before giving it a new slot.
		/// </summary>
		private Dictionary<int, IEnumerator> syncCoroutines = new Dictionary<int, IEnumerator>();

		/// <summary>
		/// Freeze coroutines for enemies caught mid-damage by a support ult, keyed by view ID;
		/// stopped and cleared at the start of every UltEffect.
		/// </summary>
		private Dictionary<int, IEnumerator> HealCoroutines = new Dictionary<int, IEnumerator>();

		/// <summary>
		/// Each repositioned ally's facing before SupportUlt turned it (true means it faced left);
		/// the first value recorded in a chain wins and is restored at teardown.
		/// </summary>
		private Dictionary<Actor, bool> prevFaceStateDic = new Dictionary<Actor, bool>();

		/// <summary>
		/// Enemies in slot order as placed by AttackUlt; read by GetEnemyUltActor.
		/// </summary>
		private List<Actor> enemies = new List<Actor>();

		/// <summary>
		/// Allies in name order, minus the current caster, as filled by SupportUlt; read by
		/// GetAllyUltActor with an offset of one.
		/// </summary>
		private List<Actor> allies = new List<Actor>();

		/// <summary>
		/// View ID picked as the next caster when an ult ends with live casters still queued;
		/// CancelultRPC will not remove it, and it returns to 0 when the chain ends.
		/// </summary>
		private int nextviewID;

		protected override void OnDestroy()
		{
			this.enemies.Clear();
			this.allies.Clear();
			base.OnDestroy();
		}

		/// <summary>
		/// The cached camera is the one SyncCameraPosition moves and resizes during an ult.
		/// </summary>
		private void Awake()
		{
			this.nextviewID = 0;
			this.mainCamera = Camera.main;
		}

		/// <summary>
		/// Returns null instead of throwing for any index outside the list; for example, with three
		/// enemies placed, index 3 gives null.
		/// </summary>
		public Actor GetEnemyUltActor(int index)
		{
			if (index < 0)
			{
				return null;
			}
			if (this.enemies.Count <= index)
			{
				return null;
			}
			return this.enemies[index];
		}

		/// <summary>
		/// Index 0 is the caster, and higher indices map to allies[index - 1]; for example, index 2
		/// reads allies[1]. Negative indices and indices past the list give null.
		/// </summary>
		public Actor GetAllyUltActor(int index)
		{
			if (index == 0)
			{
				return this.CurrentUltCaster;
			}
			if (index - 1 < 0)
			{
				return null;
			}
			if (this.allies.Count <= index - 1)
			{
				return null;
			}
			return this.allies[index - 1];
		}

		/// <summary>
		/// Requests an ult for the actor. Nothing happens if it is already the current caster, the
		/// battle is reconnecting, the actor is paralysed, or IsHaritsuke is set.
		/// </summary>
		public void RegisterUltCaster(Actor actor)
		{
			if (this.CurrentUltCaster != null && this.CurrentUltCaster.photonView.viewID == actor.photonView.viewID)
			{
				return;
			}
			if (PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Paralysis))
			{
				return;
			}
			if (actor.IsHaritsuke)
			{
				return;
			}
			// Non-master clients make the caster invincible and fade the BGM at once, before the
			// master's UltRPC arrives.
			if (!PhotonNetwork.player.isMasterClient)
			{
				actor.UltInvincible(true);
				Singleton<CriSoundManager>.Instance.FadeBGM(true);
			}
			// A first press queues the actor on all clients. A second press while an ult is
			// running sends a cancel instead. A second press with no ult running does nothing.
			if (!this.ultCasterViewIDs.Contains(actor.photonView.viewID))
			{
				base.photonView.RPC("RegisterUltCasterRPC", PhotonTargets.All, new object[]
				{
					actor.photonView.viewID
				});
			}
			else if (this.CurrentUltCaster != null)
			{
				base.photonView.RPC("CancelultRPC", PhotonTargets.All, new object[]
				{
					actor.photonView.viewID
				});
			}
		}

		/// <summary>
		/// Runs on every client. While an ult is running, the ID is added only if it is neither
		/// queued nor the current caster. Otherwise only the queued check applies.
		/// </summary>
		[PunRPC]
		private void RegisterUltCasterRPC(int casterViewID)
		{
			if (this.CurrentUltCaster != null)
			{
				if (!this.ultCasterViewIDs.Contains(casterViewID))
				{
					if (this.CurrentUltCaster.photonView.viewID != casterViewID)
					{
						this.ultCasterViewIDs.Add(casterViewID);
						return;
					}
				}
			}
			else if (!this.ultCasterViewIDs.Contains(casterViewID))
			{
				this.ultCasterViewIDs.Add(casterViewID);
			}
		}

		[PunRPC]
		private void SetInUltRPC(bool inUlt)
		{
			PhotonSingleton<BattleManager>.Instance.InUlt = inUlt;
			Singleton<CriSoundManager>.Instance.FadeBGM(inUlt);
		}

		/// <summary>
		/// Removes the ID from this client's queue only; no RPC is sent.
		/// </summary>
		public void Recastult(int viewID)
		{
			if (this.ultCasterViewIDs.Contains(viewID))
			{
				this.ultCasterViewIDs.Remove(viewID);
				return;
			}
		}

		/// <summary>
		/// Cancels are broadcast only while an ult is running, because outside one Update consumes
		/// the queue head almost at once.
		/// </summary>
		public void Cancelult(int viewID)
		{
			if (this.CurrentUltCaster != null)
			{
				base.photonView.RPC("CancelultRPC", PhotonTargets.All, new object[]
				{
					viewID
				});
			}
		}

		[PunRPC]
		public void CancelultRPC(int viewID)
		{
			// The ID chosen as the next chained caster is protected, so a cancel cannot drop an
			// ult that UltCoroutine has already committed to.
			if (this.ultCasterViewIDs.Contains(viewID))
			{
				if (this.nextviewID != viewID)
				{
					this.ultCasterViewIDs.Remove(viewID);
				}
			}
		}

		public int GetCount()
		{
			return this.ultCasterViewIDs.Count;
		}

		public bool GetInlistViewID(int viewID)
		{
			return this.ultCasterViewIDs.Contains(viewID);
		}

		private void Update()
		{
			if (this.waitingCutin)
			{
				if (this.cutinAnimator != null)
				{
					// The cut-in animator runs in unscaled time, so it still advances while
					// timeScale is 0 and this check can lift the freeze.
					this.cutinAnimatorState = this.cutinAnimator.GetCurrentAnimatorStateInfo(0);
					if (1f < this.cutinAnimatorState.normalizedTime)
					{
						this.waitingCutin = false;
						Time.timeScale = 1f;
					}
				}
			}
			// The head of the queue is not removed when its ult fires; it stays queued while the
			// ult runs. InUlt stops the ult from being sent again.
			if (0 < this.ultCasterViewIDs.Count && !PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				int casterViewID = this.ultCasterViewIDs[0];
				Actor allyActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(casterViewID);
				// A view ID that no longer resolves to an ally is dropped on every client. A live
				// caster is fired only by the master, and a dead one is dropped on any client.
				if (allyActor == null)
				{
					this.ultCasterViewIDs.Remove(casterViewID);
				}
				else if (allyActor != null && allyActor.Status.IsAlive && PhotonNetwork.isMasterClient)
				{
					base.photonView.RPC("UltRPC", PhotonTargets.All, new object[]
					{
						casterViewID
					});
					// The room is set to wait for the length of the ult; the matching
					// SetRoomStatusWait(false) comes at the end of UltCoroutine.
					PhotonSingleton<BattleManager>.Instance.SetRoomStatusWait(true);
				}
				else if (!allyActor.Status.IsAlive)
				{
					this.ultCasterViewIDs.Remove(casterViewID);
				}
			}
		}

		[PunRPC]
		private void UltRPC(int casterViewID)
		{
			// Only the first ult of a chain records base positions (master only) and clears the
			// saved facings. Later ults keep what the chain began with.
			if (!this.firstUlt)
			{
				if (PhotonNetwork.isMasterClient)
				{
					this.SetUltBasePosition();
				}
				this.prevFaceStateDic.Clear();
			}
			PhotonSingleton<CameraManager>.Instance.StopKillBossEffect();
			// Stopping by name works because UltCoroutine is always started by its string name, so
			// a newer UltRPC replaces any coroutine still running.
			base.StopCoroutine("UltCoroutine");
			// During a reconnect the whole queue is dropped and the ult is not played.
			if (PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				this.ultCasterViewIDs.Clear();
			}
			else
			{
				PhotonSingleton<BattleManager>.Instance.InUlt = true;
				PhotonSingleton<BattleManager>.Instance.BackgroundGenerator.SetColliderActive(false);
				Singleton<BattleEffectManager>.Instance.SetTurretEnabled(false);
				// Training mode skips this fade because UltCoroutine fades there after the current
				// BGM fade has finished.
				if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
				{
					Singleton<CriSoundManager>.Instance.FadeBGM(PhotonSingleton<BattleManager>.Instance.InUlt);
				}
				Singleton<BattleMissionDataManager>.Instance.UltCount++;
				this.waitingCutin = true;
				this.CurrentUltCaster = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(casterViewID);
				this.CurrentUltCaster.CancelChargeOrCast();
				base.StartCoroutine("UltCoroutine");
			}
		}

		private void SetUltBasePosition()
		{
			foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				ally.SetUltBasePosition();
			}
			foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				enemy.SetUltBasePosition();
			}
		}

		private IEnumerator UltCoroutine()
		{
			Singleton<BattleEffectManager>.Instance.ClearAliveEffectsInUlt();
			Singleton<BattleEffectManager>.Instance.StopSettiEffects();
			// Once per chain, the background effect is reset. In training, the coroutine also
			// waits for any running BGM fade to end before starting the ult fade.
			if (!this.firstUlt)
			{
				Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
				if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
				{
					while (Singleton<CriSoundManager>.Instance.FadeBGMPlay())
					{
						yield return Waits.Wait;
					}
					Singleton<CriSoundManager>.Instance.FadeBGM(PhotonSingleton<BattleManager>.Instance.InUlt);
				}
				this.firstUlt = true;
			}
			yield return Waits.Wait;
			Singleton<BattleEffectManager>.Instance.PlayUltBackgroundEffect();
			Singleton<BattleEffectManager>.Instance.PlayUltCastEffect(this.CurrentUltCaster.ModelTransform.position);
			// The skill is looked up by ult ID and then by the ult skin ID of the caster's user
			// unit; the dictionary indexers throw if either key is missing.
			Skill skill = Singleton<BattleMasterDataManager>.Instance.UltDictionary[(int)this.CurrentUltCaster.Status.UltID][Singleton<BattleMasterDataManager>.Instance.Skindata.GetUltSkinID((long)this.CurrentUltCaster.Status.UserunitID)];
			string ultname = skill.Root.Name;
			GameObject cutin = Singleton<BattleEffectManager>.Instance.PlayUltCutIn(ultname, this.CurrentUltCaster.Status.UnitID, this.CurrentUltCaster.Status.SkinID);
			this.cutinAnimator = cutin.GetComponent<Animator>();
			// Unscaled time lets the cut-in play through the timeScale of 0 set below.
			this.cutinAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
			this.cutinAnimatorState = this.cutinAnimator.GetCurrentAnimatorStateInfo(0);
			this.SetActiveAllies(true);
			// Skills with target 1 take the support branch in UltEffect. For them, enemies go idle
			// only if alive and not taking damage; for other targets, all enemies go idle.
			bool isIdle = 1 != skill.Root.Target;
			this.SetActiveEnemies(true, isIdle, false);
			this.InvincibleAlly(true);
			this.InvincibleEnemy(true);
			ICollection<Actor> enemyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
			foreach (Actor enemy in enemyActors)
			{
				if (!(enemy == null))
				{
					// Kinematic bodies stop physics from moving enemies while their transforms are
					// driven by hand.
					enemy.MyRigidBody2D.isKinematic = true;
				}
			}
			PhotonSingleton<CameraManager>.Instance.IsCameraOverall = false;
			// If the battle has ended, the coroutine stops here, before time is frozen, and leaves
			// InUlt and the invincibility flags set.
			if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
			{
				yield break;
			}
			Time.timeScale = 0f;
			Singleton<CriSoundManager>.Instance.PlayBattleVoice(this.CurrentUltCaster.photonView.viewID, this.CurrentUltCaster.Status.UnitID, CriSoundModel.BattleVoice.Ult, Singleton<BattleMasterDataManager>.Instance.AllyUnitIDList);
			// Targets 0 and 2 (attack and mixed ults) record the caster for the UltHit pass at the
			// end of the chain.
			if (skill.Root.Target != 1)
			{
				this.AttackUltUnit = this.CurrentUltCaster;
			}
			((AllyActor)this.CurrentUltCaster).RecastUlt();
			this.CurrentUltCaster.transform.localScale = new Vector3(this.CurrentUltCaster.UnitSize, this.CurrentUltCaster.UnitSize, 1f);
			float speed = this.cutinAnimator.speed;
			bool prevMenuActive = false;
			// Waits for the cut-in to finish. In offline or solo battles, opening the battle menu
			// sets the animator speed to 0 and keeps the old speed. Closing the menu restores it;
			// for example, 1 becomes 0 and then 1 again.
			while (this.cutinAnimatorState.normalizedTime <= 1f)
			{
				if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
				{
					yield break;
				}
				if (PhotonNetwork.offlineMode || PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
				{
					if (Singleton<BattleUIController>.Instance.GetBattleMenuActive() != prevMenuActive)
					{
						if (Singleton<BattleUIController>.Instance.GetBattleMenuActive())
						{
							prevMenuActive = Singleton<BattleUIController>.Instance.GetBattleMenuActive();
							speed = this.cutinAnimator.speed;
							this.cutinAnimator.speed = 0f;
						}
						else
						{
							this.cutinAnimator.speed = speed;
							prevMenuActive = Singleton<BattleUIController>.Instance.GetBattleMenuActive();
						}
					}
				}
				// The state is re-read each frame because the loop condition and Update both rely
				// on normalizedTime.
				this.cutinAnimatorState = this.cutinAnimator.GetCurrentAnimatorStateInfo(0);
				yield return 0;
			}
			// Clearing the animator stops Update's cut-in check from setting timeScale again.
			this.cutinAnimator = null;
			// A menu still open after the cut-in keeps time frozen in solo or offline play.
			while ((PhotonNetwork.offlineMode || PhotonSingleton<BattleManager>.Instance.IsSoloBattle) && Singleton<BattleUIController>.Instance.GetBattleMenuActive())
			{
				Time.timeScale = 0f;
				yield return 0;
			}
			Time.timeScale = 1f;
			this.InvincibleEnemy(false);
			// Any position object left from an earlier ult is destroyed, and its UltEffect is
			// stopped by name, before the new one starts.
			if (this.positionObjParent != null)
			{
				Object.Destroy(this.positionObjParent);
				base.StopCoroutine("UltEffect");
			}
			// Blocks until UltEffect has waited out the position object's "ult" animation.
			yield return base.StartCoroutine("UltEffect", skill);
			if (this.CurrentUltCaster != null)
			{
				this.CurrentUltCaster.UltEnd();
			}
			Time.timeScale = 1f;
			enemyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
			foreach (Actor actor in enemyActors)
			{
				if (!(actor == null))
				{
					actor.MyRigidBody2D.isKinematic = false;
				}
			}
			PhotonSingleton<BattleManager>.Instance.InUlt = false;
			PhotonSingleton<BattleManager>.Instance.BackgroundGenerator.SetColliderActive(true);
			// If the queue still holds a live caster, its ID becomes nextviewID and the coroutine
			// exits with InUlt false and actors still pinned. Update then fires that ult, and
			// firstUlt keeps the chain's saved state.
			if (0 < this.ultCasterViewIDs.Count)
			{
				if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
				{
					if (Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.CecilUltReady)
					{
						Singleton<BattleTutorialManager>.Instance.ProgressTutorialBattle3();
					}
				}
				for (int i = 0; i < this.ultCasterViewIDs.Count; i++)
				{
					// Queued IDs that no longer resolve to an actor are skipped.
					Actor allyActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(this.ultCasterViewIDs[i]);
					if (allyActor != null && allyActor.Status.IsAlive)
					{
						this.nextviewID = this.ultCasterViewIDs[i];
						yield break;
					}
				}
			}
			// Reached when no live caster remains. A queue of only dead or missing casters is
			// cleared; an empty queue clears the enemy sync coroutines instead.
			if (this.ultCasterViewIDs.Count == 0)
			{
				this.syncCoroutines.Clear();
			}
			else
			{
				this.ultCasterViewIDs.Clear();
			}
			this.nextviewID = 0;
			Singleton<CriSoundManager>.Instance.FadeBGM(false);
			this.SetActiveAllies(true);
			// When an attack ult ran in the chain, enemies are not forced idle, because the UltHit
			// pass below takes over their state.
			bool endAttack = this.AttackUltUnit != null;
			this.SetActiveEnemies(true, false, endAttack);
			Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
			this.InvincibleAlly(false);
			ICollection<Actor> allyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
			foreach (Actor actor2 in allyActors)
			{
				if (!(actor2 == null))
				{
					actor2.AI.StartAI();
					actor2.ResetHaritsuke();
				}
				// Allies turned by SupportUlt get their saved facing back; true means the ally
				// faced left before.
				if (this.prevFaceStateDic.ContainsKey(actor2))
				{
					if (this.prevFaceStateDic[actor2])
					{
						actor2.FaceLeft(false);
					}
					else
					{
						actor2.FaceRight(false);
					}
				}
			}
			this.prevFaceStateDic.Clear();
			enemyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors();
			foreach (Actor actor3 in enemyActors)
			{
				if (!(actor3 == null))
				{
					// Enemies still taking damage keep their AI stopped.
					if (!actor3.IsDamaging())
					{
						actor3.AI.StartAI();
					}
					if (!(this.AttackUltUnit == null))
					{
						// Uses the same lookup as the caster's skill above, but for the recorded
						// attack caster, whose skill may differ from the last ult's.
						Skill attackutl = Singleton<BattleMasterDataManager>.Instance.UltDictionary[(int)this.AttackUltUnit.Status.UltID][Singleton<BattleMasterDataManager>.Instance.Skindata.GetUltSkinID((long)this.AttackUltUnit.Status.UserunitID)];
						actor3.UltHit(attackutl, this.AttackUltUnit);
					}
				}
			}
			// Resetting these ends the chain, so the next registered ult starts a fresh one with
			// new base positions.
			this.firstUlt = false;
			this.AttackUltUnit = null;
			this.CurrentUltCaster = null;
			Singleton<BattleEffectManager>.Instance.ReplaySettiEffects();
			Singleton<BattleEffectManager>.Instance.SetTurretEnabled(true);
			PhotonSingleton<BattleManager>.Instance.SetRoomStatusWait(false);
			yield break;
		}

		private IEnumerator UltEffect(Skill skill)
		{
			// The position object is parented under a new root scaled by the caster's UnitSize and
			// placed at the caster's x, with y and z at 0. Its animated children then act as
			// scaled slots around the caster.
			GameObject positionObj = Singleton<BattleEffectManager>.Instance.GetUltPositionObj(this.CurrentUltCaster, skill);
			this.positionObjParent = new GameObject("positionObjParent");
			positionObj.transform.parent = this.positionObjParent.transform;
			this.positionObjParent.transform.localScale = new Vector3(this.CurrentUltCaster.UnitSize, this.CurrentUltCaster.UnitSize, 1f);
			Vector3 parentPos = this.CurrentUltCaster.transform.position;
			parentPos.y = 0f;
			parentPos.z = 0f;
			positionObj.transform.position = parentPos;
			yield return Waits.Wait;
			// Freeze coroutines from the previous ult are stopped so only enemies caught by this
			// ult's support branch stay frozen.
			foreach (IEnumerator hc in this.HealCoroutines.Values)
			{
				base.StopCoroutine(hc);
			}
			this.HealCoroutines.Clear();
			Dictionary<string, List<Transform>> positions = this.GetPositions(positionObj);
			// Target 0 repositions only enemies, with allies hidden. Target 1 repositions only
			// allies and freezes damaged enemies. Any other value does both. UltHitCount rises
			// only on the branches that place enemies.
			if (skill.Root.Target == 0)
			{
				foreach (Actor e in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
				{
					e.UltHitCount++;
				}
				this.SetActiveAllies(false);
				this.SetActiveEnemies(true, true, false);
				this.AttackUlt(positions["enemy"]);
			}
			else if (skill.Root.Target == 1)
			{
				this.SetActiveAllies(true);
				this.SetActiveEnemies(false, false, false);
				this.SupportUlt(positions["player"]);
				this.EnemyStopMovement(positionObj.transform);
			}
			else
			{
				foreach (Actor e2 in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
				{
					e2.UltHitCount++;
				}
				this.SetActiveAllies(true);
				this.SetActiveEnemies(true, true, false);
				this.AttackUlt(positions["enemy"]);
				this.SupportUlt(positions["player"]);
			}
			base.StartCoroutine(this.SyncCurrentUltCasterPosition());
			this.CurrentUltCaster.UltAction(skill);
			base.StartCoroutine(this.SyncCameraPosition(positionObj));
			// Once the "ult" clip stops, destroying the root makes the child position object null.
			// This ends the camera loop and the SyncPosition slot loops.
			while (positionObj.GetComponent<Animation>().IsPlaying("ult"))
			{
				yield return Waits.Wait;
			}
			if (this.positionObjParent != null)
			{
				Object.Destroy(this.positionObjParent);
			}
			yield break;
		}

		private void AttackUlt(List<Transform> positions)
		{
			// Bosses come first and minions second, each group sorted by name rather than
			// distance. Up to ten enemies take slots in that order; for example, 2 bosses and 12
			// minions fill slots 0–9 with both bosses and the first 8 minions.
			List<Actor> bosses = PhotonSingleton<BattleSyncDataManager>.Instance.GetBossesInOrderOfDistance(base.transform.position.x);
			bosses.Sort((Actor obj1, Actor obj2) => string.Compare(obj1.name, obj2.name));
			List<Actor> minions = PhotonSingleton<BattleSyncDataManager>.Instance.GetMinionsInOrderOfDistance(base.transform.position.x);
			minions.Sort((Actor obj1, Actor obj2) => string.Compare(obj1.name, obj2.name));
			this.enemies.Clear();
			for (int i = 0; i < bosses.Count; i++)
			{
				this.enemies.Add(bosses[i]);
			}
			for (int j = 0; j < minions.Count; j++)
			{
				this.enemies.Add(minions[j]);
			}
			int k = 0;
			for (int l = 0; l < this.enemies.Count; l++)
			{
				if (10 <= k)
				{
					break;
				}
				// An enemy facing the same way as the caster is flipped to face it.
				if (this.CurrentUltCaster.IsFacingLeft() == this.enemies[l].IsFacingLeft())
				{
					this.enemies[l].Flip(false);
				}
				if (!this.syncCoroutines.ContainsKey(this.enemies[l].photonView.viewID))
				{
					// Slots are handed out only here, so k equals the number of enemies placed so
					// far.
					this.syncCoroutines.Add(this.enemies[l].photonView.viewID, this.SyncPosition(positions[k++], this.enemies[l]));
				}
				else
				{
					base.StopCoroutine(this.syncCoroutines[this.enemies[l].photonView.viewID]);
					this.syncCoroutines[this.enemies[l].photonView.viewID] = this.SyncPosition(positions[k++], this.enemies[l]);
				}
				base.StartCoroutine(this.syncCoroutines[this.enemies[l].photonView.viewID]);
			}
		}

		private void SupportUlt(List<Transform> positions)
		{
			// Allies are name-sorted, so slot order stays stable across clients and ults. Every
			// ally's scale is reset, but only non-casters are turned to face like the caster and
			// moved into player slots in order.
			this.allies.Clear();
			this.allies.AddRange(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors());
			this.allies.Sort((Actor obj1, Actor obj2) => string.Compare(obj1.name, obj2.name));
			int slot = 0;
			for (int i = 0; i < this.allies.Count; i++)
			{
				this.allies[i].transform.localScale = new Vector3(this.allies[i].UnitSize, this.allies[i].UnitSize, 1f);
				if (!(this.allies[i] == this.CurrentUltCaster))
				{
					if (!this.prevFaceStateDic.ContainsKey(this.allies[i]))
					{
						this.prevFaceStateDic.Add(this.allies[i], this.allies[i].IsFacingLeft());
					}
					if (this.CurrentUltCaster.IsFacingLeft())
					{
						this.allies[i].FaceLeft(false);
					}
					else
					{
						this.allies[i].FaceRight(false);
					}
					base.StartCoroutine(this.SyncPosition(positions[slot++], this.allies[i]));
				}
			}
			// The caster is removed last so that allies lines up with GetAllyUltActor's offset of
			// one.
			if (this.allies.Contains(this.CurrentUltCaster))
			{
				this.allies.Remove(this.CurrentUltCaster);
			}
		}

		/// <summary>
		/// Only enemies caught mid-damage get a freeze coroutine, and an enemy already being frozen
		/// is not given a second one.
		/// </summary>
		private void EnemyStopMovement(Transform stopChecker)
		{
			List<Actor> list = new List<Actor>(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors());
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsDamaging())
				{
					if (!this.HealCoroutines.ContainsKey(list[i].photonView.viewID))
					{
						IEnumerator value = this.EnemyStopMovementCoroutine(list[i], stopChecker);
						this.HealCoroutines.Add(list[i].photonView.viewID, value);
						base.StartCoroutine(value);
					}
				}
			}
		}

		private IEnumerator EnemyStopMovementCoroutine(Actor enemy, Transform stopChecker)
		{
			// Position and velocity are captured once. The position is reapplied every frame until
			// the queue is empty and InUlt is false; then velocity is restored and UltRaise is
			// called.
			Vector3 keptPosition = enemy.transform.position;
			Vector2 velocity = enemy.GetComponent<Rigidbody2D>().velocity;
			keptPosition.z = enemy.MyPosZ;
			while (this.GetCount() != 0 || PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				if (enemy == null)
				{
					yield break;
				}
				yield return Waits.Wait;
				enemy.transform.position = keptPosition;
			}
			enemy.transform.position = keptPosition;
			enemy.GetComponent<Rigidbody2D>().velocity = velocity;
			enemy.UltRaise();
			yield break;
		}

		private IEnumerator SyncCurrentUltCasterPosition()
		{
			// The caster is moved to z 0 for the ult. It is teleported to the base position
			// recorded at the start of the chain once InUlt goes false, including between chained
			// ults.
			Actor ultCaster = this.CurrentUltCaster;
			Vector3 basePosition = ultCaster.transform.position;
			float baseZ = basePosition.z;
			basePosition.z = 0f;
			ultCaster.transform.position = basePosition;
			while (PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				yield return 0;
			}
			basePosition.z = baseZ;
			if (ultCaster != null)
			{
				ultCaster.Synchronizer.Teleport(ultCaster.UltBasePosition);
			}
			yield break;
		}

		/// <summary>
		/// In phase one, the actor copies its slot's position, z rotation and x scale times
		/// UnitSize every frame while the slot exists and InUlt is set. Phase two waits for the
		/// queue to empty and InUlt to clear, so actors stay put between chained ults. Then it
		/// teleports them to their base position.
		/// </summary>
		private IEnumerator SyncPosition(Transform positionTrans, Actor target)
		{
			Transform actorTrans = target.transform;
			Vector3 scale = Vector3.one;
			Quaternion angles = Quaternion.identity;
			while (positionTrans != null && actorTrans != null && PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				if (target == null)
				{
					yield break;
				}
				actorTrans.position = positionTrans.position;
				float z;
				// A slot turned around on y (for example, y of 180) mirrors the z angle so the
				// actor's tilt still matches it on screen.
				if (positionTrans.rotation.eulerAngles.y < 50f && positionTrans.rotation.eulerAngles.y > -50f)
				{
					z = positionTrans.rotation.eulerAngles.z;
				}
				else
				{
					z = -positionTrans.rotation.eulerAngles.z;
				}
				angles = Quaternion.Euler(0f, 0f, z);
				actorTrans.rotation = angles;
				// Both axes use the slot's x scale; for example, slot scale 0.5 with UnitSize 2
				// gives 1 by 1.
				scale.x = positionTrans.localScale.x * target.UnitSize;
				scale.y = positionTrans.localScale.x * target.UnitSize;
				actorTrans.localScale = scale;
				yield return 0;
			}
			if (actorTrans == null || target == null)
			{
				yield break;
			}
			while (this.GetCount() != 0 || PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				yield return 0;
			}
			if (actorTrans == null || target == null)
			{
				yield break;
			}
			target.Synchronizer.Teleport(target.UltBasePosition);
			actorTrans.localScale = new Vector3(target.UnitSize, target.UnitSize, 1f);
			yield break;
		}

		private IEnumerator SyncCameraPosition(GameObject positionObj)
		{
			// The position object must have "camera" and "camera_size" children, and "camera" must
			// have an "effect" child.
			Transform camPosTrans = positionObj.transform.Find("camera");
			Transform camSize = positionObj.transform.Find("camera_size");
			Transform effect = camPosTrans.Find("effect");
			Transform camTrans = this.mainCamera.transform;
			Vector3 scale = Vector3.one;
			Quaternion angles = Quaternion.identity;
			while (positionObj != null)
			{
				camTrans.position = camPosTrans.position;
				// The z of the "camera_size" child drives the zoom. For example, z 1 gives
				// orthographicSize 6.75, and the effect is scaled by 6.75 / 3 = 2.25.
				this.mainCamera.orthographicSize = camSize.position.z * 6.75f;
				float s = this.mainCamera.orthographicSize / 3f;
				float z;
				if (camPosTrans.rotation.eulerAngles.y < 50f && camPosTrans.rotation.eulerAngles.y > -50f)
				{
					z = camPosTrans.rotation.eulerAngles.z;
				}
				else
				{
					z = -camPosTrans.rotation.eulerAngles.z;
				}
				angles = Quaternion.Euler(0f, 0f, z);
				camTrans.rotation = angles;
				scale.x = s;
				scale.y = s;
				effect.localScale = scale;
				yield return 0;
			}
			// Once the position object is destroyed, the camera returns to its default size and is
			// teleported back by CameraManager.
			this.mainCamera.orthographicSize = BattleModulus.DefaultCameraOrthographicSize;
			PhotonSingleton<CameraManager>.Instance.TeleportCameraPosition();
			yield break;
		}

		/// <summary>
		/// With isActive true, every ally gets its gauge, colours and quick chat back. With false,
		/// every ally except the caster is hidden and idled. The caster skips the world-space
		/// effect call as well.
		/// </summary>
		private void SetActiveAllies(bool isActive)
		{
			List<Actor> list = new List<Actor>(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors());
			for (int i = 0; i < list.Count; i++)
			{
				if (!(list[i] == null))
				{
					list[i].transform.rotation = Quaternion.identity;
					Singleton<BattleUIController>.Instance.SetGaugeActive(list[i].photonView.viewID, isActive);
					list[i].Skill.ResetRangerJobStatus(false);
					list[i].Status.SetActiveStatusAilmentsEffect(isActive);
					if (isActive)
					{
						list[i].UltIdle();
						list[i].AnimationEventController.ResetColor(0);
						list[i].Effects.ResetColor();
						Singleton<BattleUIController>.Instance.ULTQuickChatActive(list[i].photonView.viewID, isActive);
					}
					else
					{
						if (list[i] == this.CurrentUltCaster)
						{
							continue;
						}
						list[i].AnimationEventController.ResetColor(0);
						list[i].Effects.UltHideColor();
						list[i].UltIdle();
						Singleton<BattleUIController>.Instance.ULTQuickChatActive(list[i].photonView.viewID, isActive);
					}
					list[i].Effects.SetWorldSpaceEffect();
				}
			}
		}

		/// <summary>
		/// endAttack skips idling entirely. isIdle true idles every enemy, and isIdle false idles
		/// only enemies that are alive and not taking damage.
		/// </summary>
		private void SetActiveEnemies(bool isActive, bool isIdle, bool endAttack = false)
		{
			List<Actor> list = new List<Actor>(PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors());
			for (int i = 0; i < list.Count; i++)
			{
				if (!(list[i] == null))
				{
					list[i].transform.rotation = Quaternion.identity;
					Singleton<BattleUIController>.Instance.SetGaugeActive(list[i].photonView.viewID, isActive);
					list[i].Status.SetActiveStatusAilmentsEffect(isActive);
					if (isActive)
					{
						list[i].Effects.ResetColor();
					}
					else
					{
						list[i].Effects.UltHideColor();
					}
					if (!endAttack)
					{
						if (!isIdle)
						{
							if (list[i].Status.IsAlive)
							{
								if (!list[i].IsDamaging())
								{
									list[i].UltIdle();
								}
							}
						}
						if (isIdle)
						{
							list[i].UltIdle();
						}
					}
				}
			}
		}

		private void InvincibleAlly(bool isInvincible)
		{
			foreach (Actor actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (actor != null)
				{
					actor.UltInvincible(isInvincible);
				}
			}
		}

		private void InvincibleEnemy(bool isInvincible)
		{
			foreach (Actor actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				actor.UltInvincible(isInvincible);
				// Besides invincibility, every enemy is told to ignore background end events.
				actor.AnimationEventController.IgnoreBackgroundEnd();
			}
		}

		private Dictionary<string, List<Transform>> GetPositions(GameObject positionObj)
		{
			// Inactive children and the root itself are searched. A name containing both "enemy"
			// and "player" appears in both lists.
			Transform[] componentsInChildren = positionObj.transform.GetComponentsInChildren<Transform>(true);
			List<Transform> enemyPositions = new List<Transform>();
			List<Transform> playerPositions = new List<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].name.HasString("enemy"))
				{
					enemyPositions.Add(componentsInChildren[i]);
				}
				if (componentsInChildren[i].name.HasString("player"))
				{
					playerPositions.Add(componentsInChildren[i]);
				}
			}
			// Sorting by name gives a fixed slot order to match the name-sorted actor lists in
			// AttackUlt and SupportUlt.
			enemyPositions.Sort((Transform obj1, Transform obj2) => string.Compare(obj1.name, obj2.name));
			playerPositions.Sort((Transform obj1, Transform obj2) => string.Compare(obj1.name, obj2.name));
			return new Dictionary<string, List<Transform>>
			{
				{
					"enemy",
					enemyPositions
				},
				{
					"player",
					playerPositions
				}
			};
		}

		/// <summary>
		/// Returns to a non-ult state from any point. It stops every coroutine on this component,
		/// empties the queue and enemy sync map, and restores AI and rotation on all actors. It
		/// also ends the caster's skill and clears InUlt.
		/// </summary>
		public void TrainingInit()
		{
			Time.timeScale = 1f;
			this.nextviewID = 0;
			this.firstUlt = false;
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				this.SetActiveAllies(true);
				this.SetActiveEnemies(true, true, false);
			}
			if (this.mainCamera != null)
			{
				this.mainCamera.transform.rotation = Quaternion.identity;
			}
			base.StopAllCoroutines();
			this.ultCasterViewIDs.Clear();
			this.syncCoroutines.Clear();
			if (this.positionObjParent != null)
			{
				Object.Destroy(this.positionObjParent);
			}
			this.positionObjParent = null;
			Singleton<BattleEffectManager>.Instance.ResetBackgroundEffect();
			this.InvincibleAlly(false);
			foreach (Actor ally in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				if (!(ally == null))
				{
					ally.AI.StartAI();
					ally.transform.rotation = Quaternion.identity;
				}
			}
			foreach (Actor enemy in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				if (!(enemy == null))
				{
					enemy.AI.StartAI();
					enemy.transform.rotation = Quaternion.identity;
				}
			}
			this.AttackUltUnit = null;
			if (this.CurrentUltCaster != null)
			{
				this.CurrentUltCaster.Skill.UltEnd();
			}
			this.CurrentUltCaster = null;
			Singleton<BattleEffectManager>.Instance.ReplaySettiEffects();
			PhotonSingleton<BattleManager>.Instance.InUlt = false;
			PhotonSingleton<BattleManager>.Instance.BackgroundGenerator.SetColliderActive(true);
		}
	}
}
