/*
 * Describes a skill in battle. Skill pairs a BattleSkillParams root with detail entries, a command
 * list, an effect asset, an ultimate-position animation and several integer flags.
 * BattleSkillParams is built from one of five master-data models. Each of those constructors
 * copies only the fields its model supplies and leaves the rest at 0, null or the enum's zero
 * value. Weapon and trap skill IDs are shifted by constants from BattleModulus, while the
 * SkillBaseDataModel constructor takes its ID from a separate argument.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    [System.Serializable]
    public class Skill
    {
        public UnitAnimName ActionType = UnitAnimName.Action;       //アニメーションにActionというコマンドが出てくる。それ用。
        public bool IsWeaponSkill = false;                          //WeaponSkillかどうかを意味する
        public int SkillID; //Command検索時にも使用する
        public int SkillBaseID; //Commandの代わりにこれを使う. Trap, MainWeapon対応
        public int Index;   //スキルの順番（Unit.cs内のSkills配列のIndexと同じ）
        public int SkillRank;
        public BattleSkillParams Root;  //m_パラメーター直後に出てくるパラメータ群
        public List<BattleSkillDetail> Details; //パラメータ11個目の出てくる mark 以下
        public IList<Command> Command;      //コマンド群(転身で切り替わる.)
        public GameObject EffectAsset;
        public AnimationClip UltPosAnim = null;
        public Job Job;
        public Role SubRole;
        /// <summary>
        /// These flags start at 0, and nothing in this file sets them.
        /// </summary>
        public int RageFlag = 0;
        public int HpRateFlag = 0;
        public int TurretHP = 0;
        public int Burstflag = 0;
        public int ButtonBranch = 0;
    }

    /// <summary>
    /// スキル単位の情報
    /// </summary>
    [System.Serializable]
    public class BattleSkillParams
    {
        public int ID;
        public string Name;
        public float Damage;
        public int RecastTime;
        public float MinRange;
        public float MaxRange;
        public float Break;
        public float Hate;
        public int CastTime;
        public int CastEffectID;
        public int UniqueCastEffectID;
        public int CastAnimID;
        public Job Job;
        public int SkillType;
        public Role SubRole;
        public int BreakParts;
        public int ChangeSkillID;
        public int ChangeDamage;
        public int summonID1;
        public int summonValue1;
        public int summonID2;
        public int summonValue2;
        public int summonID3;
        public int summonValue3;
        public int summonID4;
        public int summonValue4;
        public int Unmove_flag;
        public int Target;
        /// <summary>
        /// Leaves every number at 0, both enums at their zero value and Name null.
        /// </summary>
        public BattleSkillParams()
        {
        }
        /// <summary>
        /// The ID comes from the id argument, not from the model. Summon pairs, BreakParts, the
        /// change fields, Unmove_flag and Target stay 0.
        /// </summary>
        public BattleSkillParams(SkillBaseDataModel dm, int id)
        {
            ID = id;
            Name = dm.name;
            // Damage and Break are stored as float, whatever numeric type the model uses for dmg
            // and break_.
            Damage = (float)dm.dmg;
            RecastTime = dm.cd;
            MinRange = dm.min_range;
            MaxRange = dm.max_range;
            Break = (float)dm.break_;
            Hate = dm.hate;
            CastTime = dm.casttime;
            SkillType = dm.skill_type;
            // These are plain casts from the model's codes, and C# does not check them, so a code
            // outside the enum gives a value with no name.
            Job = (Job)dm.job;
            SubRole = (Role)dm.subrole;
            CastAnimID = dm.cast_anim_id;
            CastEffectID = dm.cast_eff_id;
            UniqueCastEffectID = dm.unique_eff_flag;
        }
        /// <summary>
        /// Monster skills bring break parts, a change skill and up to four summon ID/value pairs.
        /// They have no Break, Hate, cast data, Job or SubRole, so those stay at their defaults.
        /// </summary>
        public BattleSkillParams(MonsterSkillDataModel dm)
        {
            ID = dm.id;
            Name = dm.name;
            Damage = (float)dm.dmg;
            RecastTime = dm.cd;
            MinRange = dm.min_range;
            MaxRange = dm.max_range;
            BreakParts = dm.break_parts;
            ChangeSkillID = dm.change_skillid;
            ChangeDamage = dm.change_damage;
            summonID1 = dm.summon01_id;
            summonValue1 = dm.summon01_value;
            summonID2 = dm.summon02_id;
            summonValue2 = dm.summon02_value;
            summonID3 = dm.summon03_id;
            summonValue3 = dm.summon03_value;
            summonID4 = dm.summon04_id;
            summonValue4 = dm.summon04_value;
            Unmove_flag = dm.unmove_flag;
        }

        /// <summary>
        /// Only ID, name, damage, target, recast and break are copied. MinRange and MaxRange stay
        /// 0, and Job keeps its zero value.
        /// </summary>
        public BattleSkillParams(OugiDataModel dm)
        {
            ID = dm.id;
            Name = dm.name;
            Damage = (float)dm.dmg;
            Target = dm.target;
            RecastTime = dm.cd;
            Break = (float)dm.break_;
        }

        public BattleSkillParams(WeaponMainSkillBaseDataModel dm)
        {
            // The stored ID is the model id plus BattleModulus.WeaponSkillID, so it differs from
            // the model's own id by that constant.
            ID = dm.id + BattleModulus.WeaponSkillID;
            Name = dm.name;
            Damage = (float)dm.dmg;
            RecastTime = dm.cd;
            MinRange = dm.min_range;
            MaxRange = dm.max_range;
            Break = (float)dm.break_;
            Hate = dm.hate;
            CastTime = dm.casttime;
            SkillType = dm.skill_type;
            Job = (Job)dm.job;
            SubRole = (Role)dm.subrole;
            CastAnimID = dm.cast_anim_id;
            CastEffectID = dm.cast_eff_id;
            UniqueCastEffectID = dm.unique_eff_flag;
        }

        public BattleSkillParams(TrapSkillDataModel dm)
        {
            // The stored ID is the model id plus BattleModulus.TrapSkillID. Hate, cast time, cast
            // animation and cast effects are not copied and stay 0.
            ID = dm.id + BattleModulus.TrapSkillID;
            Name = dm.name;
            Damage = (float)dm.dmg;
            RecastTime = dm.cd;
            MinRange = dm.min_range;
            MaxRange = dm.max_range;
            Break = (float)dm.break_;
            SkillType = dm.skill_type;
            // Job is fixed to Ranger for every trap skill; no job field is read from the model.
            Job = Job.Ranger;
            SubRole = (Role)dm.subrole;
        }

    }
}
