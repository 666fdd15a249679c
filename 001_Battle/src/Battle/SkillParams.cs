using System;
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// スキル発動に関するもの
	/// </summary>
	public class SkillParams : MonoBehaviour
	{
		/// <summary>The skill.</summary>
		public Skill Skill;

		/// <summary>The attacker.</summary>
		public Actor Attacker;

		/// <summary>The total dmg.</summary>
		public int TotalDmg;

		/// <summary>If true is charge complete.</summary>
		public bool IsChargeComplete;

		/// <summary>The focusing ally view ID.</summary>
		public int FocusingAllyViewID;

		/// <summary>The focusing enemy view ID.</summary>
		public int FocusingEnemyViewID;

		/// <summary>The hit number dictionary.</summary>
		public IDictionary<string, int> hitNumDictionary = new Dictionary<string, int>();

		/// <summary>The target view ID.</summary>
		public int TargetViewID;

		/// <summary>The skill effect parameters.</summary>
		public SkillEffectParams SkillEffectParams;

		/// <summary>Gets the skill detail.</summary>
		/// <returns>The skill detail.</returns>
		/// <param name="col">Col.</param>
		public BattleSkillDetail GetSkillDetail(Collider2D col)
		{
			// A collider not numbered by Setup has no detail and returns null.
			if (!hitNumDictionary.ContainsKey(col.name))
			{
				return null;
			}
			// A hit index past the end of Details returns null instead of throwing.
			if (Skill.Details.Count <= hitNumDictionary[col.name])
			{
				return null;
			}
			return Skill.Details[hitNumDictionary[col.name]];
		}

		/// <summary>数字を振り分ける.</summary>
		public void Setup()
		{
			// Colliders named CD and CT are excluded from numbering.
			List<string> list = new List<string>();
			BoxCollider2D[] colliders = transform.GetComponentsInChildren<BoxCollider2D>(true);
			if (colliders != null)
			{
				bool isActive;
				for (int i = 0; i < colliders.Length; i++)
				{
					isActive = colliders[i].gameObject.activeSelf;
					// Each collider is turned on briefly so it can be moved to layer 15, then put
					// back to its earlier active state.
					colliders[i].gameObject.SetActive(true);
					colliders[i].gameObject.layer = 15;
					if (colliders[i].name != "CD" && colliders[i].name != "CT")
					{
						list.Add(colliders[i].name);
					}
					colliders[i].gameObject.SetActive(isActive);
				}
			}

			// Sorting by name makes the index independent of hierarchy order: names A, C, B give
			// A=0, B=1, C=2.
			list.Sort();

			int hitNum = 0;
			for (int o = 0; o < list.Count; o++)
			{
				// Existing keys are kept, so calling Setup again does not renumber, and a
				// duplicate name takes only one index.
				if (!hitNumDictionary.ContainsKey(list[o]))
				{
					hitNumDictionary.Add(list[o], hitNum++);
				}
			}
		}
	}
}
