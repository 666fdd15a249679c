/*
 * Records a per-character snapshot of status ailments and status changes. Two int bitmasks mark
 * which kinds are present, and fixed arrays hold per-slot details. Each helper maps an enum value
 * to a bit by subtracting a fixed offset, so only the 32 values starting at that offset fit in a
 * mask.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Battle;

namespace Battle
{
	public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
	{
		public sealed partial class ReturnSoloBattleWaveStartData : IStorageBaseClass		//現在演出バトル開始時のキャラ状況
		{
			public class ReturnSoloBattleAilmentData
			{
				public int Time;
				public int Stack;
				public int Resist;
				public int Count;
			}

			public class ReturnSoloBattleChangeData
			{
				public int Value;
				public int Time;
			}

			public class ReturnSoloBattlePlayerData
			{
				public void SetOnHasAilment(StatusAilment ailment)
				{
					// The bit index is the enum value minus 12. For example, a value of 14 sets
					// bit 2 (mask value 4), and repeating the call leaves the mask unchanged.
					HasAilment |= 1 << ((int)ailment - 12);
				}

				public bool GetHasAilment(StatusAilment ailment)
				{
					int value = HasAilment & 1 << ((int)ailment - 12);
					return value != 0;
				}

				public void SetOnHasChange(StatusChanges change)
				{
					HasChange |= 1 << ((int)change - 38);
				}

				public bool GetHasChange(StatusChanges change)
				{
					int value = HasChange & 1 << ((int)change - 38);
					return value != 0;
				}

				public int HasAilment;
				public ReturnSoloBattleAilmentData[] Ailment = new ReturnSoloBattleAilmentData[15];

				public int HasChange;
				public ReturnSoloBattleChangeData[] Change = new ReturnSoloBattleChangeData[4];

				/// <summary>
				/// Fills every array slot, so callers can write fields without null checks.
				/// </summary>
				public ReturnSoloBattlePlayerData() {
					for (int i=0; i < Change.Length; i++) {
						Change[i] = new ReturnSoloBattleChangeData();
					}
				
					for (int i=0; i < Ailment.Length; i++) {
						Ailment[i] = new ReturnSoloBattleAilmentData();
					}
				}
			}
		}
	}
}
