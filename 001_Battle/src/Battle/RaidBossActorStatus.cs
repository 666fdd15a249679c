/*
 * Runs a raid-boss status whose HP is a shared total from the raid parts JSON, split into gauges
 * of RaidBossHealthPer1Gauge each. remainHP holds the current gauge and GaugeCount the whole
 * gauges left. SetParamsRPC and SetParts load the total, the damage already dealt and the per-part
 * durability, and record the starting values on BattleManager. Damage lowers remainTotalHP and
 * broadcasts it, while part hits lower part durability and broadcast RaidPartsBreakRPC. After each
 * damage notice the master client drops items for the damage dealt since the start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

namespace Battle
{
	public class RaidBossActorStatus : BossActorStatus
	{
		[SerializeField] protected ObscuredLong totalHP = 0;
		[SerializeField] protected ObscuredLong remainTotalHP = 0;
		private ObscuredInt _remainHp = 0;
		public int GaugeCount;
		private int oldGCCount;
		private int dropPerDamageRate;
		private int oldDropDamage;
		public ObscuredLong TotalHP {
			get{ return totalHP; }
		}

		public ObscuredLong RemainTotalHP {
			get{ return remainTotalHP; }
		}

		/// <summary>
		/// Percentage of the whole raid total, not of the current gauge.
		/// </summary>
		public override float HpRatio {
			get{ return (float)(long)RemainTotalHP / (long)TotalHP * 100f; }
		}

		/// <summary>
		/// The boss stays alive while any total remains, whatever the current gauge shows.
		/// </summary>
		public override bool IsAlive {
			get{ return 0 < RemainTotalHP; }
		}

		private float RaidBossHpUI {
			get {
				_remainHp = RemainHP;
				// An exact multiple with HP left counts as a full gauge, not zero.
				_remainHp %= BattleModulus.RaidBossHealthPer1Gauge;
				if (_remainHp == 0 && RemainHP > 0) {
					_remainHp = BattleModulus.RaidBossHealthPer1Gauge;
				}
				return (int)_remainHp / 100000f * 100f;
			}
		}

		protected override void Setup ()
		{
			base.Setup ();
			IsRaidBoss = true;
		}

		[PunRPC] protected override void SetParamsRPC (int unitID, int bossIndex)
		{
			base.SetParamsRPC (unitID, bossIndex);
			JsonData jsonData = Singleton<BattleConnectData>.Instance.RaidPartsJson;
			// Entry 0 of the JSON gives the total HP and the damage already dealt.
			totalHP = Convert.ToInt64 (jsonData [0] ["hp"].ToString ());
			remainTotalHP = totalHP;
			remainTotalHP -= Convert.ToInt64 (jsonData [0] ["damage"].ToString ());
			PhotonSingleton<BattleManager>.Instance.StartRaidBossRemainTotalHP = remainTotalHP;
			hp = BattleModulus.RaidBossHealthPer1Gauge;
			// With gauge size G, 3.5G remaining gives remainHP 0.5G and GaugeCount 3, while
			// exactly 3G gives a full gauge and GaugeCount 2.
			remainHP = (int)((long)RemainTotalHP % BattleModulus.RaidBossHealthPer1Gauge);
			GaugeCount = (int)(remainTotalHP / BattleModulus.RaidBossHealthPer1Gauge);
			if (remainHP == 0 && remainTotalHP > 0) {
				remainHP = BattleModulus.RaidBossHealthPer1Gauge;
				GaugeCount --;
				if (GaugeCount < 0) {
					GaugeCount = 0;
				}	
			}
			Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, remainHP, RaidBossHpUI, false);
			Singleton<BattleUIController>.Instance.SetRaidBossGC (GaugeCount);
			// Looked up by quest difficulty; it later divides the damage dealt to count drop
			// steps.
			dropPerDamageRate = CacheManager.RaidDropMasterData[PhotonSingleton<BattleManager>.Instance.CurrentQuestData.difficulty.ToString ()].drop_per_hp;
		}


			

		protected override void SetParts ()
		{
			base.SetParts ();
			JsonData jsonData = Singleton<BattleConnectData>.Instance.RaidPartsJson;
			int jsonPartsID;
			long raidPartsDurability;
			// Only entries whose parts_id exists on this actor are used, and durability is HP
			// minus the damage already dealt.
			for (int i = 0; i < jsonData.Count; i ++) {
				jsonPartsID = jsonData [i] ["parts_id"].ToInt32 ();
				if (partsDictionary.ContainsKey (jsonPartsID)) {
					raidPartsDurability = 
						Convert.ToInt64 (jsonData[i]["hp"].ToString()) - Convert.ToInt64 (jsonData[i]["damage"].ToString());
					partsDictionary [jsonPartsID].RaidPartsDurability = raidPartsDurability;
					// EasyPartsBreak sets only the local durability to 1; the real value is still
					// recorded as start health.
					if (Singleton<BattleConfig>.Instance.EasyPartsBreak) {
						partsDictionary [jsonPartsID].RaidPartsDurability = 1;
					}
					PhotonSingleton<BattleManager>.Instance.StartRaidBossHealth.Add (jsonPartsID, raidPartsDurability);
					PhotonSingleton<BattleManager>.Instance.RaidBossHealth.Add (jsonPartsID, 0);
				}
			}
		}

		/// <summary>
		/// Part 1, a dead boss and parts already at 0 are skipped.
		/// </summary>
		protected override void CheckPartsDurability (HitParams hitParams, int dmg)
		{
			if( IsAlive == false || hitParams.PartsID == 1   )
			{
				return;
			}
			EnemyParts parts = partsDictionary [hitParams.PartsID];
			if (parts.RaidPartsDurability <= 0 ) {
				return;
			}
			parts.RaidPartsDurability -= dmg;
			if (parts.RaidPartsDurability <= 0) {
				// A part breaks only to an allowed attack element, and otherwise it stays at 1;
				// the durability is broadcast even when no break happens.
				if (IsBreakableAtkElement (parts.BreakableAtkElement, hitParams.Detail.AtkElement)) {
					parts.RaidPartsDurability = 0;
					PhotonSingleton<BattleSyncDataManager>.Instance.PlayRandomAliveUnitVoice (CriSoundModel.BattleVoice.PartsBreak);
				} else {
					parts.RaidPartsDurability = 1;
				}
			}
			photonView.RPC ("RaidPartsBreakRPC", PhotonTargets.All, (short)hitParams.PartsID , parts.RaidPartsDurability);
		}

		/// <summary>
		/// Every client stores the durability on BattleManager; at 0 it plays the break animation,
		/// notifies skills and records break data for the local player when info exists.
		/// </summary>
		[PunRPC] private void RaidPartsBreakRPC (short sPartsID, long raidPartsDurability)
		{	
			int partsID = sPartsID;
			SaveRaidBossHealth (partsID, raidPartsDurability);
			EnemyParts parts = partsDictionary [partsID];
			parts.RaidPartsDurability = raidPartsDurability;
			if (parts.RaidPartsDurability <= 0) {
				actor.Effects.PlayPartsBreakAnimation (partsID, false);
				actor.Skill.PartsBreak (partsID);
				if (Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos.ContainsKey (((EnemyActor)actor).DropInfoKey)) {
					AllyActor myActor = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
					if (myActor == null) {
						return;
					}
					myActor.SetPartsBreakData (
						PhotonSingleton<BattleManager>.Instance.CurrentWave, 
						Singleton<BattleMasterDataManager>.Instance.BossPartsBreakInfos [((EnemyActor)actor).DropInfoKey].BossName, 
						partsID); 
				}
			} 
		}

		private void SaveRaidBossHealth (int partsID, long raidPartsDurability){
			if (PhotonSingleton<BattleManager>.Instance.RaidBossHealth.ContainsKey (partsID)) {	
				PhotonSingleton<BattleManager>.Instance.RaidBossHealth [partsID] = raidPartsDurability;
			}
		}

		/// <summary>
		/// Called after the model is created; the buffered RPC lets clients who join later also
		/// show parts that were already broken.
		/// </summary>
		public void CheckRaidPartsDurability () 
		{
			foreach (KeyValuePair<int, EnemyParts> parts in partsDictionary) {
				if (parts.Value.RaidPartsDurability <= 0) {
					photonView.RPC ("PartsBreakInAdvanceRPC", PhotonTargets.AllBuffered, parts.Key);
				} 
			}
		}
		[PunRPC] protected void PartsBreakInAdvanceRPC (int partsID) 
		{
			actor.Effects.PlayPartsBreakAnimation (partsID, true);
		}
		protected override void SetRaidBossHP (int dmg)
		{
			remainTotalHP -= dmg;
			photonView.RPC ("SyncRemainTotalHPRPC", PhotonTargets.All, (long)remainTotalHP);
			if( RemainHP <= 0 && 0 < RemainTotalHP)
			{
				// Overflow carries into the next gauge, e.g. remainHP of −300 starts the next
				// gauge at G−300.
				int diff = -RemainHP; 
				diff %= BattleModulus.RaidBossHealthPer1Gauge;
				remainHP = BattleModulus.RaidBossHealthPer1Gauge - diff;
			}
		}

		public void ReconnectRemainTotalHP()
		{
			photonView.RPC ("SyncRemainTotalHPRPC", PhotonTargets.All, (long)remainTotalHP);
		}

		protected override void NoticeDamage (HitParams hitParams, int dmg)
		{
			base.NoticeDamage (hitParams, dmg);
			// Asks every client to evaluate damage drops, but only the master client acts.
			photonView.RPC ("DecideDropItemPerDamageRPC", PhotonTargets.All);
		}

		#region RPC
		[PunRPC] private void SyncRemainTotalHPRPC (long remainTotalHP)
		{
			this.remainTotalHP = remainTotalHP;
			// Whole gauges left, floored at 0; BattleManager keeps the latest total for the drop
			// count.
			GaugeCount = (int)(this.remainTotalHP / BattleModulus.RaidBossHealthPer1Gauge);
			if (GaugeCount <= 0) {
				GaugeCount = 0;
			}
			Singleton<BattleUIController>.Instance.SetRaidBossGC (GaugeCount);
			PhotonSingleton<BattleManager>.Instance.RaidBossRemainTotalHP = remainTotalHP;
		}
		[PunRPC] protected override void SyncRemainHpRPC (int remainHPint, int dmg, int partsID, short element, int viewID)
		{
			base.SyncRemainHpRPC ((int)remainHP, dmg, partsID, element, viewID);

			if (IsAlive == false ) {
				PhotonSingleton<BattleManager>.Instance.IsRaidBossKilled = true;
			}
		}
		[PunRPC] private void DecideDropItemPerDamageRPC ()
		{
			// The drop steps are the damage since the start divided by dropPerDamageRate, modulo
			// 500; e.g. start 10,000, now 7,000, rate 1,000 gives 3, so with oldDropDamage 1
			// entries 1 and 2 drop.
			int maxDamagePerDropCount = (int)((PhotonSingleton<BattleManager>.Instance.StartRaidBossRemainTotalHP - PhotonSingleton<BattleManager>.Instance.RaidBossRemainTotalHP) / dropPerDamageRate) % 500;
			if (oldDropDamage < maxDamagePerDropCount&&PhotonNetwork.isMasterClient) {
				for (int i = oldDropDamage; i < maxDamagePerDropCount; i++) {
					if (Singleton<BattleMasterDataManager>.Instance.RaidBossDamageDropInfos.Count <= i) {
						return;
					}
					int dropRarity = Singleton<BattleMasterDataManager>.Instance.RaidBossDamageDropInfos [i];
					photonView.RPC ("DropItemPerDamageRPC", PhotonTargets.All , (short)dropRarity , maxDamagePerDropCount);
				}
			}
		}
		[PunRPC] private void DropItemPerDamageRPC (short dropRarity , int dropPerDamage )
		{
			switch ((DropItemType)dropRarity) {
			case DropItemType.GreenEngram : 
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.GreenEngram, transform.position, 1); 
				break;
			case DropItemType.BlueEngram : 
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.BlueEngram, transform.position, 1);
				break;
			case DropItemType.GoldEngram : 
				Singleton<BattleEffectManager>.Instance.DropItem (DropItemType.GoldEngram, transform.position, 1);
				break;
			}
			// Moving oldDropDamage forward on every client stops the same steps from dropping
			// again.
			oldDropDamage = dropPerDamage;
		}
		#endregion
		/// <summary>
		/// Same as the mid-boss version but shows the current gauge through RaidBossHpUI.
		/// </summary>
		protected override void SetHPUI ()
		{
			
			if (Condition == Condition.SuperArmor) {
				if (Singleton<BattleUIController>.Instance.GetEndFlag (actor.photonView.viewID)) {
					Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, RaidBossHpUI, false);
				} else {
					Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, RaidBossHpUI, true);
				}
			} else {
				Singleton<BattleUIController>.Instance.SetHP (actor.photonView.viewID, RemainHP, RaidBossHpUI, true);
			}
		}
	}
}
