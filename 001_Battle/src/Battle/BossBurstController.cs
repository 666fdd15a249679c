/*
 * Tracks a boss actor's burst phases, each with an HP threshold and up to three buffs.
 * SetBurstData adds one phase per call, in call order. The buff methods read the phase at index
 * BurstNum − 1, so BurstNum 1 means the first phase. BurstHP reads index BurstNum, which is the
 * next phase's threshold. FixedUpdate does nothing until SetActor has run. While the burst number
 * is in range, it reapplies the current phase's infinite buffs every physics step. BuffCall sends
 * each buff through the networked status change at most once.
 */
using System;
using System.Collections.Generic;


namespace Battle
{
	public class BossBurstController : UnityEngine.MonoBehaviour
	{
		private Actor actor;
		private List<BossBurst> bossBurstList = new List<BossBurst>();

		public class BossBurst
		{
			public class BuffData
			{
				public int buffID;
				public int buffTime;
				public int value;

				public bool infinite;
				/// <summary>
				/// Set by BuffCall so that a buff is handed out at most once per phase.
				/// </summary>
				public bool used;

				public BuffData(int BuffID, int Value, int buffTime)
				{
					this.buffID = BuffID;
					this.buffTime = buffTime;
					this.value = Value;
					// A buffTime of zero marks the buff infinite, and only infinite buffs are
					// reapplied by BuffControll.
					this.infinite = (buffTime == 0);
					this.used = false;
				}

				~BuffData()
				{
				}

				public void Use()
				{
					this.used = true;
				}
			}

			public int health;
			public int index;
			public List<BuffData> BuffDataList = new List<BuffData>();

			public BossBurst(int health, int index)
			{
				this.health = health;
				this.index = index;
				BuffDataList.Clear();
			}

			~BossBurst()
			{
				BuffDataList.Clear();
			}

			public void SetBuffData(int BuffID, int Value, int time)
			{
				BossBurst.BuffData item = new BossBurst.BuffData(BuffID, Value, time);

				BuffDataList.Add(item);
			}
		}

		public void SetActor(Actor actor)
		{
			this.actor = actor;
		}

		public void SetBurstData(DimensionBurstDataModel data, int HP)
		{
			// The threshold is a percentage of HP. For example, HP 50000 with burst_health 30
			// gives 50000 * 30 / 100 = 15000. The long product keeps large HP values from
			// overflowing int.
			BossBurst item = new BossBurst((int)((long)HP * (long)data.burst_health / 100L), data.index);

			// A buff id of 0 marks an empty slot, so that slot is not stored.
			if (data.burst_buff1_id != 0)
			{
				item.SetBuffData(data.burst_buff1_id, data.burst_buff1_value, data.burst_buff1_time);
			}
			if (data.burst_buff2_id != 0)
			{
				item.SetBuffData(data.burst_buff2_id, data.burst_buff2_value, data.burst_buff2_time);
			}
			if (data.burst_buff3_id != 0)
			{
				item.SetBuffData(data.burst_buff3_id, data.burst_buff3_value, data.burst_buff3_time);
			}

			bossBurstList.Add(item);
		}

		public void BuffControll()
		{
			// Requires BurstNum of at least 1. FixedUpdate calls this only when BurstNum is
			// between 1 and Count.
			for (int i = 0; i < bossBurstList[actor.Status.BurstNum - 1].BuffDataList.Count; i++)
			{
				if (bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].infinite)
				{
					// This runs on every fixed step while the phase is active, so the local status
					// is held for the whole phase.
					actor.Status.SetStatusChangeLocal((StatusChanges)bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].buffID, bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].buffTime, bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].value);
				}
			}
		}

		public void BuffCall(bool isMaster)
		{
			// Only the upper bound is checked here, so the caller must make sure BurstNum is at
			// least 1.
			if (actor.Status.BurstNum - 1 < bossBurstList.Count)
			{
				for (int i = 0; i < bossBurstList[actor.Status.BurstNum - 1].BuffDataList.Count; i++)
				{
					if (!bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].used)
					{
						// The buff is marked used even when the status change below is skipped
						// (reconnecting or not master), so this path never applies it later.
						bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].Use();

						if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting && isMaster)
						{
							actor.Status.SetStatusChange((StatusChanges)bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].buffID, bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].buffTime, bossBurstList[actor.Status.BurstNum - 1].BuffDataList[i].value, false);
						}
					}
				}
			}
		}

		public int BurstHP()
		{
			// Returns 0 once no phase is left. For example, BurstNum 0 with two phases gives the
			// first phase's health.
			if (bossBurstList.Count > 0 && actor.Status.BurstNum < bossBurstList.Count)
			{
				return bossBurstList[actor.Status.BurstNum].health;
			}
			return 0;
		}

		private void FixedUpdate()
		{
			if (actor == null)
			{
				return;
			}
			if (bossBurstList.Count > 0)
			{
				// BurstNum 0 means no burst has happened yet, so no phase buffs apply.
				if (actor.Status.BurstNum == 0)
				{
					return;
				}
				if (actor.Status.BurstNum <= bossBurstList.Count)
				{
					BuffControll();
				}
			}
		}
	}
}
