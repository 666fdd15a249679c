/*
 * Maps battle effect enums to component types. Each static method adds a new component of the
 * matching type to the given actor object and returns it as the common base class. For values it
 * does not list, it returns null and adds nothing. Buffs come from StatusChanges through
 * GetStatusChange, and ailments come from StatusAilment through GetStatusAilment. Every call adds
 * another component even when one of that type is already on the object, so callers decide whether
 * a second instance is wanted.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// ステータス変更系使用クラス
    /// </summary>
	public class StatusChangesFactory : Singleton<StatusChangesFactory>
	{
        /// <summary>
        /// バフ管理用ブロック 作成
        /// </summary>
        /// <param name="actorObj"></param>
        /// <param name="statusChange"></param>
        /// <returns></returns>
        public static BaseStatusChange GetStatusChange(GameObject actorObj, StatusChanges statusChange)
        {
            // Example: GetStatusChange(actorObj, StatusChanges.Haste) adds a Haste component to
            // actorObj and returns that same instance typed as BaseStatusChange.
            switch (statusChange)
            {
                case StatusChanges.AgiBoost:
                    return actorObj.AddComponent<AgiBoost>();
                case StatusChanges.Haste:
                    return actorObj.AddComponent<Haste>();
                case StatusChanges.Invincible:
                    return actorObj.AddComponent<Invincible>();
                // Element boosts here and element resists below pair one to one by element, so
                // adding an element means adding a case to each group.
                case StatusChanges.FireBoost:
                    return actorObj.AddComponent<FireBoost>();
                case StatusChanges.WaterBoost:
                    return actorObj.AddComponent<WaterBoost>();
                case StatusChanges.EarthBoost:
                    return actorObj.AddComponent<EarthBoost>();
                case StatusChanges.LightBoost:
                    return actorObj.AddComponent<LightBoost>();
                case StatusChanges.DarkBoost:
                    return actorObj.AddComponent<DarkBoost>();
                case StatusChanges.FireResist:
                    return actorObj.AddComponent<FireResist>();
                case StatusChanges.WaterResist:
                    return actorObj.AddComponent<WaterResist>();
                case StatusChanges.EarthResist:
                    return actorObj.AddComponent<EarthResist>();
                case StatusChanges.LightResist:
                    return actorObj.AddComponent<LightResist>();
                case StatusChanges.DarkResist:
                    return actorObj.AddComponent<DarkResist>();
                case StatusChanges.EnchantPoison:
                    return actorObj.AddComponent<EnchantPoison>();
                case StatusChanges.EnchantParalysis:
                    return actorObj.AddComponent<EnchantParalysis>();
                case StatusChanges.EnchantRust:
                    return actorObj.AddComponent<EnchantRust>();
                case StatusChanges.Regenerate:
                    return actorObj.AddComponent<Regenerate>();
                case StatusChanges.Berserk:
                    return actorObj.AddComponent<Berserk>();
                case StatusChanges.Shield:
                    return actorObj.AddComponent<Shield>();
                case StatusChanges.Concentrate:
                    return actorObj.AddComponent<Concentrate>();
                // Ailment resists are built here as buff components, separate from the ailment
                // components that GetStatusAilment adds.
                case StatusChanges.ResistPoison:
                    return actorObj.AddComponent<ResistPoison>();
                case StatusChanges.ResistParalysis:
                    return actorObj.AddComponent<ResistParalysis>();
                case StatusChanges.ResistFreeze:
                    return actorObj.AddComponent<ResistFreeze>();
                case StatusChanges.ResistBurn:
                    return actorObj.AddComponent<ResistBurn>();
                case StatusChanges.ResistFeather:
                    return actorObj.AddComponent<ResistFeather>();
                case StatusChanges.ResistCurse:
                    return actorObj.AddComponent<ResistCurse>();
                case StatusChanges.ResistSilence:
                    return actorObj.AddComponent<ResistSilence>();
                case StatusChanges.AtkBoost:
                    return actorObj.AddComponent<AtkBoost>();
                case StatusChanges.CutDamage:
                    return actorObj.AddComponent<CutDamage>();
                case StatusChanges.BreakBoost:
                    return actorObj.AddComponent<BreakBoost>();
                case StatusChanges.Guts:
                    return actorObj.AddComponent<Guts>();
                case StatusChanges.NoCoolDown:
                    return actorObj.AddComponent<NoCoolDown>();
                case StatusChanges.CastBoost:
                    return actorObj.AddComponent<CastBoost>();
                case StatusChanges.MoveSpeedBoost:
                    return actorObj.AddComponent<MoveSpeedBoost>();
                // NewBerserk has its own component type, so it and Berserk never share a
                // component.
                case StatusChanges.NewBerserk:
                    return actorObj.AddComponent<NewBerserk>();
                case StatusChanges.ResistBlind:
                    return actorObj.AddComponent<ResistBlind>();
                case StatusChanges.ResistDeath:
                    return actorObj.AddComponent<ResistDeath>();
                case StatusChanges.ResistConfusion:
                    return actorObj.AddComponent<ResistConfusion>();
                case StatusChanges.ResistCharm:
                    return actorObj.AddComponent<ResistCharm>();
                case StatusChanges.Rage:
                    return actorObj.AddComponent<Rage>();

                // Any value without a case, including enum members added later, adds nothing and
                // yields null. Callers must check the result before using it.
                default:
                    return null;
            }
        }
        /// <summary>
        /// 状態異常管理用ブロック 作成
        /// </summary>
        /// <param name="actorObj"></param>
        /// <param name="debuff"></param>
        /// <returns></returns>
        public static BaseStatusAilment GetStatusAilment(GameObject actorObj, StatusAilment debuff)
        {
            // Same pattern for ailments: the component is attached to actorObj and returned as
            // BaseStatusAilment. For example, StatusAilment.Burn adds a Burn component.
            switch (debuff)
            {
                case StatusAilment.Poison:
                    return actorObj.AddComponent<Poison>();
                case StatusAilment.Paralysis:
                    return actorObj.AddComponent<Paralysis>();
                case StatusAilment.Burn:
                    return actorObj.AddComponent<Burn>();
                case StatusAilment.Freeze:
                    return actorObj.AddComponent<Freeze>();
                case StatusAilment.Feather:
                    return actorObj.AddComponent<Feather>();
                case StatusAilment.Curse:
                    return actorObj.AddComponent<Curse>();
                case StatusAilment.Silence:
                    return actorObj.AddComponent<Silence>();
                case StatusAilment.Bind:
                    return actorObj.AddComponent<Bind>();
                case StatusAilment.Rust:
                    return actorObj.AddComponent<Rust>();
                case StatusAilment.Blind:
                    return actorObj.AddComponent<Blind>();
                case StatusAilment.Death:
                    return actorObj.AddComponent<Death>();
                case StatusAilment.Confusion:
                    return actorObj.AddComponent<Confusion>();
                case StatusAilment.Charm:
                    return actorObj.AddComponent<Charm>();
                // Each GradeUp value has its own component type, so a graded ailment and its base
                // ailment can sit on one object as separate components.
                case StatusAilment.GradeUpPoison:
                    return actorObj.AddComponent<GradeUpPoison>();
                case StatusAilment.GradeUpParalysis:
                    return actorObj.AddComponent<GradeUpParalysis>();
                case StatusAilment.GradeUpFreeze:
                    return actorObj.AddComponent<GradeUpFreeze>();
                case StatusAilment.GradeUpBurn:
                    return actorObj.AddComponent<GradeUpBurn>();
                case StatusAilment.GradeUpFeather:
                    return actorObj.AddComponent<GradeUpFeather>();
                case StatusAilment.GradeUpCurse:
                    return actorObj.AddComponent<GradeUpCurse>();
                case StatusAilment.GradeUpSilence:
                    return actorObj.AddComponent<GradeUpSilence>();
                case StatusAilment.GradeUpBlind:
                    return actorObj.AddComponent<GradeUpBlind>();
                case StatusAilment.GradeUpDeath:
                    return actorObj.AddComponent<GradeUpDeath>();
                case StatusAilment.GradeUpConfusion:
                    return actorObj.AddComponent<GradeUpConfusion>();
                case StatusAilment.GradeUpCharm:
                    return actorObj.AddComponent<GradeUpCharm>();
                // Unlisted ailment values return null and add no component.
                default:
                    return null;
            }
        }
	}
}
