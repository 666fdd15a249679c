/*
 * Holds HP, attack and break modifiers for minion, midboss and boss enemies, built from whichever
 * quest or zone table a battle comes from. Each constructor copies that table's zako_, mid_ and
 * boss_ columns into float fields. The raid table supplies only boss attack and break.
 */
namespace Battle
{
	/// <summary>
	/// 雑魚のステータス補正値
	/// </summary>
	public class DifficultyModulus
	{
		/// <summary>
		/// Every field starts at 100f, so a field that a constructor skips, or that the
		/// parameterless constructor leaves alone, stays at 100 rather than 0. Minions have no
		/// break field.
		/// </summary>
		public float MinionHp = 100f;
		public float MinionAtk = 100f;

		public float MidbossHp = 100f;
		public float MidbossAtk = 100f;
		public float MidbossBreak = 100f;

		public float BossHp = 100f;
		public float BossAtk = 100f;
		public float BossBreak = 100f;

		public DifficultyModulus() { }

		/// <summary>
		/// Every table constructor except the RaidQuestDataModel one reads identically named
		/// zako_/mid_/boss_ columns and fills all eight fields.
		/// </summary>
		public DifficultyModulus(ZoneDataModel dm)
		{
			this.MinionHp = (float)dm.zako_hp;
			this.MinionAtk = (float)dm.zako_atk;
			this.MidbossHp = (float)dm.mid_hp;
			this.MidbossAtk = (float)dm.mid_atk;
			this.MidbossBreak = (float)dm.mid_break;
			this.BossHp = (float)dm.boss_hp;
			this.BossAtk = (float)dm.boss_atk;
			this.BossBreak = (float)dm.boss_break;
		}

		public DifficultyModulus(BattleStepDifficultyDataModel dm)
		{
			this.MinionHp = (float)dm.zako_hp;
			this.MinionAtk = (float)dm.zako_atk;
			this.MidbossHp = (float)dm.mid_hp;
			this.MidbossAtk = (float)dm.mid_atk;
			this.MidbossBreak = (float)dm.mid_break;
			this.BossHp = (float)dm.boss_hp;
			this.BossAtk = (float)dm.boss_atk;
			this.BossBreak = (float)dm.boss_break;
		}
		public DifficultyModulus(MultiQuestDataModel dm)
		{
			this.MinionHp = (float)dm.zako_hp;
			this.MinionAtk = (float)dm.zako_atk;
			this.MidbossHp = (float)dm.mid_hp;
			this.MidbossAtk = (float)dm.mid_atk;
			this.MidbossBreak = (float)dm.mid_break;
			this.BossHp = (float)dm.boss_hp;
			this.BossAtk = (float)dm.boss_atk;
			this.BossBreak = (float)dm.boss_break;
		}

		public DifficultyModulus(EventMultiQuestDataModel dm)
		{
            this.MinionHp = (float)dm.zako_hp;
            this.MinionAtk = (float)dm.zako_atk;
            this.MidbossHp = (float)dm.mid_hp;
            this.MidbossAtk = (float)dm.mid_atk;
            this.MidbossBreak = (float)dm.mid_break;
            this.BossHp = (float)dm.boss_hp;
            this.BossAtk = (float)dm.boss_atk;
            this.BossBreak = (float)dm.boss_break;
        }
		/// <summary>
		/// Raid rows set only BossAtk, from atk_rate, and BossBreak, from break_rate. BossHp and
		/// every minion and midboss value stay at 100. For example, atk_rate 150 gives BossAtk 150f
		/// with BossHp still 100f.
		/// </summary>
		public DifficultyModulus(RaidQuestDataModel dm)
		{
            this.BossAtk = (float)dm.atk_rate;
            this.BossBreak = (float)dm.break_rate;
        }

		public DifficultyModulus(TutorialZoneDataModel dm)
		{
			this.MinionHp = (float)dm.zako_hp;
			this.MinionAtk = (float)dm.zako_atk;
			this.MidbossHp = (float)dm.mid_hp;
			this.MidbossAtk = (float)dm.mid_atk;
			this.MidbossBreak = (float)dm.mid_break;
			this.BossHp = (float)dm.boss_hp;
			this.BossAtk = (float)dm.boss_atk;
			this.BossBreak = (float)dm.boss_break;
		}

        public DifficultyModulus(ExperienceZoneDataModel dm)
        {
            this.MinionHp = (float)dm.zako_hp;
            this.MinionAtk = (float)dm.zako_atk;
            this.MidbossHp = (float)dm.mid_hp;
            this.MidbossAtk = (float)dm.mid_atk;
            this.MidbossBreak = (float)dm.mid_break;
            this.BossHp = (float)dm.boss_hp;
            this.BossAtk = (float)dm.boss_atk;
            this.BossBreak = (float)dm.boss_break;
        }

        public DifficultyModulus(DimensionQuestDataModel dm)
        {
            this.MinionHp = (float)dm.zako_hp;
            this.MinionAtk = (float)dm.zako_atk;
            this.MidbossHp = (float)dm.mid_hp;
            this.MidbossAtk = (float)dm.mid_atk;
            this.MidbossBreak = (float)dm.mid_break;
            this.BossHp = (float)dm.boss_hp;
            this.BossAtk = (float)dm.boss_atk;
            this.BossBreak = (float)dm.boss_break;
        }
    }
}
