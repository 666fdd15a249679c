/*
 * A raid-boss actor that checks part durability once the base model exists, so parts already
 * broken are shown broken, and that drops the engrams listed under key 1 of the raid parts drop
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public class RaidBossActor : BossActor
	{
		[PunRPC] protected override void InstanceModelRPC (int unitID)
		{
			base.InstanceModelRPC (unitID);
			CheckPartsDurability ();
		}

		protected void CheckPartsDurability () 
		{  
			(Status as RaidBossActorStatus).CheckRaidPartsDurability ();
		}
		

		#region protected function
		protected override void DropItem()
		{
			if (!Singleton<BattleMasterDataManager>.Instance.RaidBossPartsDropInfos.ContainsKey(1))
			{
				return;
			}
			List<int> partDropInfo = Singleton<BattleMasterDataManager>.Instance.RaidBossPartsDropInfos[1];
			if (partDropInfo == null)
			{
				return;
			}
			// Each entry drops one item of its type at the actor's position; values other than the
			// three engram types are ignored.
			for(int i = 0; i < partDropInfo.Count; i++)
			{
				switch ((DropItemType)partDropInfo[i])
				{
				case DropItemType.GreenEngram : 
					Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GreenEngram, transform.position, 1); 
					break;
				case DropItemType.BlueEngram : 
					Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.BlueEngram, transform.position, 1);
					break;
				case DropItemType.GoldEngram : 
					Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GoldEngram, transform.position, 1);
					break;
				}
			}
		}
		#endregion
	}
}
