/*
 * Tracks stage gimmick ability levels so callers can ask whether an ability covers a given level.
 * SetGimmickBreakAbility keeps the highest level seen per ability and kind, either for all units
 * or per user unit ID, and also per kind for GravityUP. The Get methods compare a requested level
 * against those maxima. A separate list of actors reports whether any of them has
 * HitCorrectionDisabled active.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Battle {
	public class StageGimmickManager {

		/// <summary>
		/// ステージギミックMonsterAbility型を扱うbool用のData
		/// </summary>
		Dictionary<MonsterGimmickAbility, Dictionary<int, int>> AllAllyStackAbility = new Dictionary<MonsterGimmickAbility, Dictionary<int, int>>();
		/// <summary>
		/// ステージギミックMonsterAbility型を扱うbool用のData
		/// </summary>
		Dictionary<MonsterGimmickAbility, Dictionary<int, Dictionary<long, int>>> AllyStackAbility = new Dictionary<MonsterGimmickAbility, Dictionary<int, Dictionary<long, int>>>();

		/// <summary>
		/// ステージギミックを使用する人のKind
		/// </summary>
		Dictionary<int, int> GravityUP = new Dictionary<int, int>();


		/// <summary>
		/// ステージギミックを使用する人にあった設定を渡す
		/// </summary>
		/// <param name="isAll">対象を全てにする場合はtrue、個別に対象する場合はfalse</param>
		/// <param name="type">MonsterAbility</param>
		/// <param name="kind">対象のKind</param>
		/// <param name="level">設定したい特性のState　未設定の場合はNone</param>
		/// <param name="userunitID">ユーザーのID</param>
		public void SetGimmickBreakAbility(bool isAll, MonsterGimmickAbility type, int kind, int level, long userunitID = 0)
		{
			// All-units table: keeps the highest level per ability and kind, so a lower level
			// never overwrites.
			if(isAll)
			{
				if(AllAllyStackAbility.ContainsKey(type))
				{
					if(AllAllyStackAbility[type].ContainsKey(kind))
					{
						//既にlevel以上の値が登録されているので更新不要
						if(AllAllyStackAbility[type][kind] < level)
						{
							AllAllyStackAbility[type][kind] = level;
						}
					}
					else
					{
						AllAllyStackAbility[type].Add(kind,level);
					}
				}
				else
				{
					AllAllyStackAbility.Add(type, new Dictionary<int, int>());
					AllAllyStackAbility[type].Add(kind,level);
				}
			}
			else
			{
				// Per-unit table: one level per user unit ID under each ability and kind. The <=
				// test only rewrites an equal value, so it also keeps the maximum.
				if(AllyStackAbility.ContainsKey(type))
				{
					if(AllyStackAbility[type].ContainsKey(kind))
					{
						if(AllyStackAbility[type][kind].ContainsKey(userunitID))
						{
							//既にlevel以上の値が登録されているので更新不要
							if(AllyStackAbility[type][kind][userunitID] <= level)
							{
								AllyStackAbility[type][kind][userunitID] = level;
							}
						}
						else
						{
							AllyStackAbility[type][kind].Add(userunitID, level);
						}
					}
					else
					{
						AllyStackAbility[type].Add(kind, new Dictionary<long, int>());
						AllyStackAbility[type][kind].Add(userunitID, level);
					}
				}
				else
				{
					Dictionary<int,Dictionary<long,int>> temp = new Dictionary<int, Dictionary<long, int>>();
					temp.Add(kind, new Dictionary<long, int>());
					AllyStackAbility.Add(type, temp);
					AllyStackAbility[type][kind].Add(userunitID,level);
				}
			}

			// GravityUP levels are also kept by kind alone, whichever table was written, so
			// GetDefaultGravity ignores isAll and userunitID.
			if(type == MonsterGimmickAbility.GravityUP)
			{
				if(GravityUP.ContainsKey(kind))
				{
					if(GravityUP[kind] < level)
					{
						GravityUP[kind] = level;
					}
				}
				else
				{
					GravityUP.Add(kind, level);
				}
			}
		}

		/// <summary>
		/// Get系
		/// この関数の呼び出し側でTrue:禁止中 False:通常仕様  になるように呼び出す
		/// </summary>
		/// <param name="type">どの型か</param>
		/// <param name="kind">MonsterKind</param>
		/// <param name="level">特性の強さ</param>
		/// <param name="userunitID">User単位で限定する場合のID</param>
		/// <returns>MonsterKindのStateによって超えていたらTrue それ以下ならFalse</returns>
		public bool GetGimmickBreakAbility(MonsterGimmickAbility type, int kind, int level, long userunitID = 0)
		{
			// Returns false when either table holds a level at or above the request. Example:
			// after Set(true, t, 3, 2), Get(t, 3, 1) and Get(t, 3, 2) return false, and Get(t, 3,
			// 3) returns true unless that userunitID has a per-unit level of 3 or more.
			if(AllAllyStackAbility.ContainsKey(type))
			{
				if(AllAllyStackAbility[type].ContainsKey(kind))
				{
					if(AllAllyStackAbility[type][kind] >= level)
					{
						return false;
					}
				}
			}

			if(AllyStackAbility.ContainsKey(type))
			{
				if(AllyStackAbility[type].ContainsKey(kind))
				{
					// userunitID defaults to 0, so a default lookup matches only entries stored
					// with 0.
					if(AllyStackAbility[type][kind].ContainsKey(userunitID))
					{
						if(AllyStackAbility[type][kind][userunitID] >= level)
						{
							return false;
						}
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// 重力が上がっているかどうか
		/// </summary>
		/// <param name="kind"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public bool GetDefaultGravity(int kind, int level)
		{
			// Example: with a stored level of 2 for this kind, levels 1 and 2 give false and level
			// 3 gives true; an unknown kind gives true.
			if(GravityUP.ContainsKey(kind))
			{
				if(GravityUP[kind] >= level)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 攻撃補正無し状態のUnitを保持する
		/// </summary>
		List<Actor> HitCorrectionDisabledUnit = new List<Actor>();

		/// <summary>
		/// 攻撃補正無し状態のUnitを設定します
		/// </summary>
		/// <param name="enemy"></param>
		public void SetHitCorrectionDisabledUnit(Actor enemy)
		{
			if(enemy == null)
			{
				return;
			}

			// Null and already-listed actors are ignored, so each actor appears at most once;
			// entries are never removed.
			if(HitCorrectionDisabledUnit.Contains(enemy))
			{
				return;
			}
			
			HitCorrectionDisabledUnit.Add(enemy);
		}

		/// <summary>
		/// 攻撃補正無しの状態かどうかを取得し、補正の可否を判断するのに用います
		/// </summary>
		/// <returns></returns>
		public bool GetHitCorrectionDisabled()
		{
			for(int i = 0; i < HitCorrectionDisabledUnit.Count; i++ )
			{
				if(HitCorrectionDisabledUnit[i] == null)
				{
					continue;
				}
				
				// Asks each actor's ability state at call time, so the result can change without
				// re-registering; returns true at the first active one.
				if(HitCorrectionDisabledUnit[i].MonsterAbilityClass.CheckAbilityActive(MonsterGimmickAbility.HitCorrectionDisabled))
				{
					return true;
				}
			}
			return false;
		}
	}

}
