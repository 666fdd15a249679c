/*
 * Holds seven skill slots that SetSkills fills from a list, and Awake destroys the GameObject
 * unless BattleConfig enables the skill editor.
 */
using UnityEngine;
using System.Collections.Generic;	//<<リストを使用するため

namespace Battle{
public class SkillEditor : Singleton<SkillEditor> {
	public Skill Attack1;
	public Skill Attack2;
	public Skill Attack3;
	public Skill Hissatsu1;
	public Skill Hissatsu2;
	public Skill Hissatsu3;
	public Skill Hissatsu4;
	
	void Awake() {
		if(!Singleton<BattleConfig>.Instance.EnableSkillEditor)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// A list with fewer than seven entries throws partway through, leaving the earlier slots
	/// already set; extra entries are ignored.
	/// </summary>
	public void SetSkills(List<Skill> skills){
		Attack1		= skills[0];
		Attack2		= skills[1];
		Attack3		= skills[2];
		Hissatsu1	= skills[3];
		Hissatsu2	= skills[4];
		Hissatsu3	= skills[5];
		Hissatsu4	= skills[6];
		//SetSkillsで上記のスキルに別スキルを代入
	}
}
}
