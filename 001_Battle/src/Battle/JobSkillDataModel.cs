/*
 * Builds the job-action Skill for each Job from fixed values, except Ranger, whose root and hit
 * details come from the trap master data of the unit given by unit_id. GetJobSkill combines
 * GetSkillRoot and GetSkillDetails for the same job. A job missing from a switch gets null for
 * that part, so Archer has a root but null details, and Lancer gets null for both.
 */
namespace Battle
{
	using System.Collections.Generic;
	public class JobSkillDataModel
	{
		/// <summary>
		/// Returns false only for Lancer and Archer; every other Job value returns true, including
		/// values with no skill data.
		/// </summary>
		public static bool HasJobSkillEffect(Job job)
		{
			if (job == Job.Lancer || job == Job.Archer)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// ジョブスキルを取得する
		/// </summary>
		/// <returns></returns>
		public static Skill GetJobSkill(Job job, int unit_id = 0)
		{
			// The ID is the job's enum value plus BattleModulus.JobSkillID, which matches the IDs
			// set in the root and details. Only the Ranger case reads master data, so unit_id
			// matters only for Ranger and must be a key in CacheManager.UnitMasterData; for other
			// jobs, SkillBaseID is 0.
			return new Skill
			{
				SkillID   = (int) job + BattleModulus.JobSkillID,
				SkillBaseID = job == Job.Ranger ? CacheManager.UnitMasterData[unit_id.ToString()].trap_id : 0,
				Command   = new List<Command> { Command.JobAction },
				Root      = GetSkillRoot(job, unit_id),
				Details   = GetSkillDetails(job, unit_id),
				Job       = job,
				Index     = BattleModulus.JobSkillIndex
			};
		}

		/// <summary>
		/// Fields left out of an initializer keep BattleSkillParams' defaults. The Ranger root is
		/// built from the trap skill row keyed by the unit's trap_id string, and no ID based on
		/// JobSkillID is set for it here.
		/// </summary>
		private static BattleSkillParams GetSkillRoot(Job job, int unit_id)
		{
			switch (job)
			{
				case Job.Swordman:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name = "クリティカルアッパー",
						RecastTime = 1800,
						MinRange = 0f,
						MaxRange = 200f,
						Damage = 1,
						Break = 20,
						Hate = 10
					};

				case Job.Thief:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name       = "回避",
						RecastTime = 600
					};

				case Job.Warrior:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name = "トルネード",
						RecastTime = 400,
						MinRange = 0f,
						MaxRange = 10000f,
						CastTime = 20
					};

				case Job.Berserker:
					return new BattleSkillParams
					{
						ID         = (int) job + BattleModulus.JobSkillID,
						Name       = "バーサーク",
						RecastTime = 3600
					};

				case Job.Tanker:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name = "タウント",
						RecastTime = 600,
						MinRange = 0f,
						MaxRange = 500f,
						Hate = 700
					};

				case Job.Shielder:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name       = "エリアシールド",
						RecastTime = 0
					};

				case Job.Archer:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name       = "スナイプモード",
						RecastTime = 0
					};

				case Job.Ranger:
					return new BattleSkillParams(CacheManager.TrapSkillMasterData[CacheManager.UnitMasterData[unit_id.ToString()].trap_id.ToString()]);

				case Job.Magician:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name       = "コンセントレート",
						RecastTime = 2700
					};

				case Job.Healer:
					return new BattleSkillParams
					{
						ID = (int) job + BattleModulus.JobSkillID,
						Name = "スポットヒール",
						RecastTime = 1200,
						Damage     = 1
					};

			}

			// A job with no case, such as Lancer, gets a null root.
			return null;
		}

		/// <summary>
		/// Returns one BattleSkillDetail per hit, with SkillID and Job matching the root.
		/// </summary>
		private static List<BattleSkillDetail> GetSkillDetails(Job job, int unit_id)
		{
			switch (job)
			{
				case Job.Swordman:
					List<BattleSkillDetail> details7 = new List<BattleSkillDetail>();
					details7.Add(new BattleSkillDetail
					{
						SkillID         = BattleModulus.JobSkillID + (int) job,
						Job             = job,
						HitIndex        = 1,
						SkillType       = 0,
						HitType         = 0,
						DamageValue     = 100,
						AtkElement      = AtkElement.Slash,
						IsFaceAttacker  = true,
						GravityStack    = 100,
						HateValue       = 100,
						BreakValue      = 100,
						HitstopTime     = 6,
						IsPenetrative   = true,
						PowerX          = 30,
						PowerY          = 280,
						IsAirAtk        = true,
						IsDownAtk       = true
					});
					return details7;

				case Job.Thief:
					//回避のプログラムを登録しているため、下記のデータは登録しない
					return null;

				case Job.Warrior:
					List<BattleSkillDetail> details0 = new List<BattleSkillDetail>();
					details0.Add(new BattleSkillDetail
					{
						SkillID        = BattleModulus.JobSkillID + (int) job,
						Job            = job,
						HitIndex       = 1,
						SkillType      = 4,
						HitType        = 0,
						PowerX         = 500,
						PowerY         = 0,
						AtkElement     = AtkElement.Smash,
						IsPenetrative  = true,
						IsDownAtk      = true,
						IsFaceAttacker = true
					});
					return details0;

				case Job.Berserker:
					return new List<BattleSkillDetail>
					{
						new BattleSkillDetail
						{
							SkillID      = BattleModulus.JobSkillID + (int) job,
							Job          = job,
							HitIndex     = 1,
							SkillType    = 1,
							HitType      = 5,
							StatusChange = StatusChanges.NewBerserk,
							BuffTime     = 600,
							AtkElement   = AtkElement.Magic
						}
					};

				case Job.Tanker:
					List<BattleSkillDetail> details6 = new List<BattleSkillDetail>();
					details6.Add(new BattleSkillDetail
					{
						SkillID        = BattleModulus.JobSkillID + (int) job,
						Job            = job,
						HitIndex       = 1,
						SkillType      = 0,
						HitType        = 0,
						AtkElement     = AtkElement.Magic,
						HateValue      = 100,
						IsPenetrative  = true,
						IsDownAtk      = true
					});
					return details6;

				case Job.Shielder:
					return new List<BattleSkillDetail>
					{
						new BattleSkillDetail
						{
							SkillID      = BattleModulus.JobSkillID + (int) job,
							Job          = job,
							HitIndex     = 1,
							SkillType    = 3,
							HitType      = 2,
							StatusChange = StatusChanges.Shield,
							BuffTime     = 3,
							AtkElement   = AtkElement.Magic,
							IsPenetrative= true
						}
					};

				case Job.Ranger:
					List<BattleSkillDetail> details3 = new List<BattleSkillDetail>();

					// Uses the same trap_id lookup as the Ranger root, so both parts describe the
					// same trap.
					var trapAtkModels = CacheManager.TrapSkillAtkMasterData[CacheManager.UnitMasterData[unit_id.ToString()].trap_id.ToString()];

					// Adds one detail per trap attack entry, in the order the dictionary's Values
					// yield them.
					foreach (var trapAtkModel in trapAtkModels.Values)
					{
						details3.Add(new BattleSkillDetail(trapAtkModel));
					}

					return details3;


				case Job.Magician:
					return new List<BattleSkillDetail>
					{
						new BattleSkillDetail
						{
							SkillID      = BattleModulus.JobSkillID + (int) job,
							Job          = job,
							HitIndex     = 1,
							SkillType    = 1,
							HitType      = 5,
							StatusChange = StatusChanges.Concentrate,
							BuffTime     = 300,
							AtkElement   = AtkElement.Magic
						}
					};

				case Job.Healer:
					return new List<BattleSkillDetail>
					{
						new BattleSkillDetail
						{
							SkillID    = BattleModulus.JobSkillID + (int) job,
							Job        = job,
							HitIndex   = 1,
							SkillType  = 2,
							HitType    = 4,
							DamageValue   = 100,
							AtkElement = AtkElement.Magic
						}
					};
			}

			// Archer and any other job without a case fall through to null details.
			return null;
		}
	}



}
