/*
 * Keeps the party's combo count, the combo's total damage and a damage bonus built from gimmick
 * hits. Every hit and every damage amount goes through a Photon RPC to all players, the sender
 * included, which keeps the values in step across clients. Reset reports the finished combo to the
 * mission data and starts a new one. Update mirrors whether a combo is running into
 * BattleManager.IsCombo.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	public class HitsCounter : PhotonSingleton<HitsCounter>
	{
		public int Hits;
		public int TotalDamage;
		public float DamageBonus;
		public int DamageUpText;
		private Dictionary<int, int> GimmickHit = new Dictionary<int, int>();
		private List<Actor> allyActor = new List<Actor>();

		private void Start()
		{
			this.Reset();
		}

		/// <summary>
		/// A dmg of zero counts one hit under the given gimmick key; any other value adds damage
		/// instead.
		/// </summary>
		public void Hit(int dmg = 0, int gimmick = 1)
		{
			if (dmg == 0)
			{
				base.photonView.RPC("HitRPC", PhotonTargets.All, new object[]
				{
					gimmick
				});
			}
			else
			{
				base.photonView.RPC("AddDmgRPC", PhotonTargets.All, new object[]
				{
					dmg
				});
			}
		}

		[PunRPC]
		private void HitRPC(int gimmick = 1)
		{
			// Outside training mode and outside an ult, hits are dropped while every enemy is
			// still standing.
			if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !PhotonSingleton<BattleManager>.Instance.InUlt && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding(null))
			{
				return;
			}
			this.Hits++;
			if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
				// The ally list is fetched once and kept until Reset clears it.
				if (this.allyActor.Count == 0)
				{
					this.allyActor.AddRange(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors());
				}
				for (int i = 0; i < this.allyActor.Count; i++)
				{
					if (!(this.allyActor[i] == null))
					{
						if (this.allyActor[i].photonView.isMine)
						{
							this.allyActor[i].Traits.CheckComboTraits();
						}
					}
				}
			}
			// Gimmick key 0 adds no count, which also keeps the division below from using a zero
			// key.
			if (gimmick != 0)
			{
				if (!this.GimmickHit.ContainsKey(gimmick))
				{
					this.GimmickHit.Add(gimmick, 0);
				}
				this.GimmickHit[gimmick]++;
			}
			int bonusPercent = 0;
			// Each key adds its count divided by the key, using integer division: 3 hits under key
			// 1 and 7 under key 5 give 3 + 1, so DamageUpText is 104 and DamageBonus is 1.04.
			foreach (KeyValuePair<int, int> entry in this.GimmickHit)
			{
				bonusPercent += entry.Value / entry.Key;
			}
			this.DamageUpText = 100 + bonusPercent;
			this.DamageBonus = (float)this.DamageUpText * 0.01f;
		}

		[PunRPC]
		private void AddDmgRPC(int dmg)
		{
			if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !PhotonSingleton<BattleManager>.Instance.InUlt && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding(null))
			{
				return;
			}
			// Damage that arrives with no hits yet first counts a hit under key 1, so damage never
			// sits in an empty combo.
			if (this.Hits == 0)
			{
				this.HitRPC(1);
			}
			this.TotalDamage += dmg;
			Singleton<BattleUIController>.Instance.UpdateBattlePrams();
		}

		public void Reset()
		{
			// The old counts are reported before they are cleared.
			Singleton<BattleMissionDataManager>.Instance.SetHits(this.Hits, this.TotalDamage);
			this.Hits = 0;
			this.TotalDamage = 0;
			this.DamageBonus = 1f;
			this.GimmickHit.Clear();
			this.allyActor.Clear();
			ICollection<Actor> allyActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
			foreach (Actor ally in allyActors)
			{
				ally.Traits.CheckComboTraits();
			}
			Singleton<BattleUIController>.Instance.ResetBattlePrams();
		}

		/// <summary>
		/// Clears the same counters as Reset, but keeps the ally cache and leaves traits and UI
		/// untouched.
		/// </summary>
		public void TrainingReset()
		{
			Singleton<BattleMissionDataManager>.Instance.SetHits(this.Hits, this.TotalDamage);
			this.Hits = 0;
			this.TotalDamage = 0;
			this.DamageBonus = 1f;
			this.GimmickHit.Clear();
		}

		private void Update()
		{
			if (0 < this.Hits)
			{
				PhotonSingleton<BattleManager>.Instance.IsCombo = true;
			}
			else
			{
				PhotonSingleton<BattleManager>.Instance.IsCombo = false;
			}
		}
	}
}
