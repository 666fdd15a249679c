/*
 * Holds one gimmick ability attached to a boss. It is copied from a GimmickDataModel row together
 * with the boss ID, level and burst count. Its active flag is private; after construction, only
 * SetActive changes it.
 */
namespace Battle
{
	/// <summary>
	/// アビリティーのデータ用クラス
	/// </summary>
	public class MonsterAbility
	{/// <summary>
		/// 名前
		/// </summary>
		public string comment;

		/// <summary>
		/// ギミック値1
		/// </summary>
		public int Kind;

		/// <summary>
		/// Ability_TypeのカテゴリID
		/// </summary>
		public MonsterGimmickAbility AbilityType;

		/// <summary>
		/// カテゴリ名
		/// </summary>
		public string categoryName;

		/// <summary>
		/// BossID
		/// </summary>
		public int BossID;

		/// <summary>
		/// アビリティレベル
		/// </summary>
		public int AbilityLevel;
		//BurstNum
		public int BurstNum;

		//Gimmick:ID
		public int GimmickID;

		public int Value1;
		public int Value2;

		private bool isActive;

		public MonsterAbility()
		{
			this.GimmickID = 0;
			this.AbilityType = MonsterGimmickAbility.None;
			this.BossID = 0;
			this.Kind = 0;
			this.AbilityLevel = 0;
			this.BurstNum = 0;
			this.Value1 = 0;
			this.Value2 = 0;
			this.comment = string.Empty;
			this.categoryName = string.Empty;
			this.isActive = false;
		}

		public MonsterAbility(GimmickDataModel gimmick, int bossId, int level, int burstnum = 0)
		{
			this.GimmickID = gimmick.id;
			this.AbilityType = (MonsterGimmickAbility)gimmick.gimmick_category_id;
			this.BossID = bossId;
			// The gimmick values are shifted by one: gimmick_value1 goes to Kind, gimmick_value2
			// to Value1 and gimmick_value3 to Value2.
			this.Kind = gimmick.gimmick_value1;
			this.AbilityLevel = level;
			this.BurstNum = burstnum;
			this.Value1 = gimmick.gimmick_value2;
			this.Value2 = gimmick.gimmick_value3;
			this.comment = gimmick.gimmick_comment;
			this.categoryName = gimmick.gimmick_category_name;
			this.isActive = false;
		}

		/// <summary>
		/// Copies every field, but the copy always starts inactive, so cloning does not carry over
		/// the active state. For example, an ability after SetActive(true) clones to one whose
		/// GetActive() returns false.
		/// </summary>
		public MonsterAbility Clone(){
			MonsterAbility m = new MonsterAbility();
			m.GimmickID = this.GimmickID;
			m.AbilityType= this.AbilityType;
			m.BossID = this.BossID;
			m.Kind = this.Kind;
			m.AbilityLevel = this.AbilityLevel;
			m.BurstNum = this.BurstNum;
			m.Value1 = this.Value1;
			m.Value2 = this.Value2;
			m.comment = this.comment;
			m.categoryName = this.categoryName;
			m.isActive = false;

			return m;
		}

		public void SetActive(bool flag)
		{
			isActive = flag;
		}

		public bool GetActive()
		{
			return isActive;
		}
	}
}
