/*
 * Fills an actor's status for the gacha battle from master data and makes every accepted hit
 * lethal. Allies come from the unit master with fixed agi 1000 and hp 1; enemies come from the
 * monster row and its base row, also with hp 1.
 */
using Battle;
using UnityEngine;
using LitJson;

namespace GachaItem
{
	public class GachaItemActorStatus : ActorStatus
	{
		[PunRPC]
		protected override void SetParamsRPC(int unitID, int bossIndex)
		{
			if (((GachaItemActor)actor).IsAlly)
			{
				this.unitID = unitID;

				UnitDataModel unitData = CacheManager.UnitMasterData[unitID.ToString()];
				unitName = unitData.name;
				job = (Job)unitData.job_id;
				ultID = unitData.ougi_id;
				atk = unitData.atk;
				agi = 1000;
				hp = 1;
				remainHP = hp;
				actorType = ActorType.Ally;
				BaseLayer = LayerType.Friend;
			}
			else
			{
				this.unitID = unitID;

				MonsterDataModel monsterData = CacheManager.MonsterMasterData[unitID.ToString()];
				MonsterBaseDataModel monsterBaseData = CacheManager.MonsterBaseMasterData[monsterData.base_id.ToString()];
				
				unitName			 = monsterBaseData.name;
				race				 = (Race)monsterBaseData.category;
				atk					 = monsterData.atk;
				agi					 = monsterData.agi;
				hp					 = 1;
				gravity			     = monsterData.gravity;
				mass				 = monsterData.mass;
				barrier				 = monsterData.barrier;
				forceKnockbackResist = monsterData.hk_resist;
				absorbResist		 = monsterData.absorb_resist;
				remainHP			 = hp;
				ai					 = monsterData.monster_ai_id;
				IsFloatingUnit		 = (monsterData.floating == 1);
				IsPushedUnit		 = (monsterData.collision_flag == 0);
				
				actorType = ActorType.Minion;
				BaseLayer = LayerType.Enemy;
			}
			
			// Called after either branch so the layer follows the BaseLayer just set, Friend or
			// Enemy.
			ResetLayer();
		}
		
		/// <summary>
		/// Ignores the hit's damage: remaining HP drops to 0 and the hit always counts, so one
		/// accepted hit kills.
		/// </summary>
		public override bool Hit(HitParams hitParams)
		{
			remainHP = 0;
			return true;
		}
	}
}
