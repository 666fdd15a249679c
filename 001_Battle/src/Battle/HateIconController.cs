/*
 * Shows, for each boss, which player it is targeting, using fixed icon and effect slots.
 * SetbossHateIcon binds a boss view ID to a slot. SetHateTarget then moves that slot's icon to the
 * boss's new target and queues a target-change effect. When the bosses in slots 0 and 1 target the
 * same actor, it merges their icons into slot 2. Slots 0 to 3 are indexed directly, so both arrays
 * need at least four entries in matching order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class HateIconController : MonoBehaviour
	{
		/// <summary>
		/// Maps each boss view ID to its icon slot; Dictionary.Add throws if the same ID is bound
		/// twice.
		/// </summary>
		private Dictionary<int, HateIcon> hate = new Dictionary<int, HateIcon>();
		private Dictionary<int, HateEffect> effect = new Dictionary<int, HateEffect>();
		public HateIcon[] HateIconObj;
		public HateEffect[] HateEffectObj;
		public WaitHeteEffect WaitHate;
		/// <summary>
		/// Index of the next free slot for a non-raid boss; it only grows, so more bosses than
		/// slots runs past the arrays.
		/// </summary>
		private int BossCount;

		public void SetbossHateIcon(int viewID, bool IsRaidBoss)
		{
			if (!IsRaidBoss)
			{
				this.HateIconObj[this.BossCount].Init(viewID);
				this.hate.Add(viewID, this.HateIconObj[this.BossCount]);
				this.HateEffectObj[this.BossCount].Init(viewID);
				this.effect.Add(viewID, this.HateEffectObj[this.BossCount]);
				this.BossCount++;
			}
			else
			{
				// A raid boss always takes the last slot, and the effect array is indexed with the
				// icon array's length, so both arrays must be the same size.
				this.HateIconObj[this.HateIconObj.Length - 1].Init(viewID);
				this.hate.Add(viewID, this.HateIconObj[this.HateIconObj.Length - 1]);
				this.HateEffectObj[this.HateIconObj.Length - 1].Init(viewID);
				this.effect.Add(viewID, this.HateEffectObj[this.HateIconObj.Length - 1]);
			}
		}

		public void SetHateTarget(Actor target, int viewID)
		{
			// Unknown view IDs are ignored here, unlike EqualTarget, which indexes the dictionary
			// directly.
			if (!this.hate.ContainsKey(viewID))
			{
				return;
			}
			// The effect is queued only on a real change of target, while this object is active,
			// outside an ult, and with a local actor that lacks GradeUpBlind.
			if (!this.hate[viewID].EqualTarget(target) && base.gameObject.GetActive() && !PhotonSingleton<BattleManager>.Instance.InUlt && PhotonSingleton<BattleManager>.Instance.MyActor != null && !PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
			{
				this.WaitHate.Add(target, this.WaitAnima(this.effect[viewID], target));
			}
			this.hate[viewID].SetTarget(target);
			// The slot-3 icon takes no part in the merge below.
			if (this.hate[viewID] != this.HateIconObj[3])
			{
				// Both bosses target the same actor, so their own icons are hidden and the
				// combined slot 2 shows both boss IDs instead.
				if (this.HateIconObj[0].EqualTarget(this.HateIconObj[1].GetTarget()))
				{
					this.HateIconObj[0].SetActive(false);
					this.HateIconObj[1].SetActive(false);
					this.HateIconObj[2].TowBoss(this.HateIconObj[0].GetBossID(), this.HateIconObj[1].GetBossID());
					this.HateIconObj[2].SetTarget(target);
					this.HateIconObj[2].SetActive(true);
					return;
				}
				// Otherwise each boss icon is restored only if its enemy actor still exists, and
				// slot 2 is cleared.
				if (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.HateIconObj[0].GetBossID()) != null)
				{
					this.HateIconObj[0].SetActive(true);
				}
				if (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.HateIconObj[1].GetBossID()) != null)
				{
					this.HateIconObj[1].SetActive(true);
				}
				this.HateIconObj[2].SetTarget(null);
				this.HateIconObj[2].SetActive(false);
			}
		}

		public void TowBossIconNoActive()
		{
			if (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.HateIconObj[0].GetBossID()) != null)
			{
				this.HateIconObj[0].SetActive(true);
			}
			if (PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.HateIconObj[1].GetBossID()) != null)
			{
				this.HateIconObj[1].SetActive(true);
			}
			this.HateIconObj[2].SetTarget(null);
			this.HateIconObj[2].SetActive(false);
		}

		public bool EqualTarget(Actor target, int viewID)
		{
			return this.hate[viewID].EqualTarget(target);
		}

		public bool ContainsKey(int viewID)
		{
			return this.hate.ContainsKey(viewID);
		}

		public List<int> GetBossesViewID()
		{
			return new List<int>(this.hate.Keys);
		}

		/// <summary>
		/// Gives the effect its target, then yields until the effect object deactivates itself.
		/// </summary>
		private IEnumerator WaitAnima(HateEffect effect, Actor target)
		{
			effect.SetTarget(target);
			while (effect.gameObject.GetActive())
			{
				yield return Waits.Wait;
			}
			yield break;
		}
	}
}
