/*
 * Takes a snapshot of the running solo battle at the start of a wave and passes it to Storage.Save
 * as a single object. SaveBattleWaveStartData first records battle-wide values from the
 * BattleManager singleton and its local actor: the wave number, soul crystals and three engram
 * counts. It then walks BattleSyncDataManager.PlayerNumbers and, for each ally actor it finds,
 * copies ult charge, skill recast times, weapon-skill usage and a fixed list of buffs and ailments
 * into that player's numbered fields. A second pass for each player fills an indexed Player array
 * with flags and slot records for the ailments and status changes found by stepping through ranges
 * of enum values. The waveStartData object is created once and reused on later calls, so any field
 * a call does not write keeps its earlier value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
	public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
	{
        /// <summary>
        /// Builds or refreshes waveStartData from the two PhotonSingleton managers, then saves it
        /// once at the end. It reads live battle state and writes only into waveStartData. There is
        /// a precondition: BattleManager.Instance.MyActor must be an AllyActor. Each direct cast
        /// below throws InvalidCastException if it is not, and a null MyActor throws
        /// NullReferenceException on member access, in both cases before anything is saved. Player
        /// entries whose actor lookup returns null are skipped without error, and the method still
        /// reaches Storage.Save.
        /// </summary>
        private void SaveBattleWaveStartData()
        {
            // The first call allocates the snapshot. Later calls overwrite fields on the same
            // instance instead of starting fresh, so the fields of a player who is absent this
            // time, or whose actor is null, keep the values from the previous save.
            if (waveStartData == null)
            {
                // This is the only place a new instance is created. This method never replaces the
                // reference afterwards, so the object passed to Storage.Save is the same one on
                // every call.
                waveStartData = new ReturnSoloBattleWaveStartData();
            }

            // CurrentWave is read at the moment of saving, so LastWave holds whatever wave the
            // BattleManager reports then. Calling this before or after the wave counter advances
            // changes the stored number.
            waveStartData.LastWave = PhotonSingleton<BattleManager>.Instance.CurrentWave;
            // The explicit int cast converts whatever numeric type GetSoulCrystalNum returns. If
            // that type is floating point, C# truncates toward zero, so 12.9 would be stored as
            // 12.
            waveStartData.SoulCrystalCount = (int)((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GetSoulCrystalNum;
            // Each of these lines repeats the Instance lookup and the AllyActor cast. The three
            // engram counts go, in order, green to Rarity1ItemCount, blue to Rarity2ItemCount and
            // gold to Rarity3ItemCount.
            waveStartData.Rarity1ItemCount = ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GreenEngramNum;
            waveStartData.Rarity2ItemCount = ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).BlueEngramNum;
            // None of the header fields depend on PlayerNumbers, so they are written even when no
            // ally actor is found later in the loop.
            waveStartData.Rarity3ItemCount = ((AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor).GoldEngramNum;

            // One Actor variable serves both the per-slot branches and the Player-array pass
            // further down. It is reassigned for every entry, so no actor carries over from one
            // iteration to the next.
            Actor actor;

            // PlayerNumbers is read as key/value pairs: the key goes to GetAllyActor, and the
            // value chooses the player slot. Entries are visited in the collection's own order,
            // and if two entries share a value, the later one overwrites the earlier one's fields.
            // If the collection is empty, all per-player data stays untouched and only the header
            // values change before the save.
            foreach (var entry in PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers)
            {
                // A value of 1 selects the Player1 fields and values 2 and 3 have their own
                // branches. Every other value, not only 4, falls through to the final else and
                // writes the Player4 fields.
                if (entry.Value == 1)
                {
                    // The actor is looked up by the entry's key, not by its slot number, so the
                    // key and value of one entry together tie a synced player to a saved slot.
                    actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(entry.Key);
                    // A null actor skips the whole Player1 block, leaving those fields as they
                    // were in the reused snapshot rather than resetting them.
                    if (actor != null) 
                    {
                        // CurrentUltCharge is copied unchanged. The block that follows holds 142
                        // assignments for this slot: one ult value, six recast times, one weapon
                        // count, 33 buff triples and seven ailments of five fields each.
                        waveStartData.UltGaugePlayer1 = actor.CurrentUltCharge;
                        // The argument to GetRemainRecastTime decides which value is read, not the
                        // line order. Arguments 1 to 4 fill the four Hissatsu fields, 0 fills the
                        // job-skill field and 5 fills the weapon-skill field.
                        waveStartData.Hissatsu1RemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(1);
                        waveStartData.Hissatsu2RemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(2);
                        waveStartData.Hissatsu3RemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(3);
                        waveStartData.Hissatsu4RemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(4);
                        // Argument 0 is read after 1 to 4, but each read is independent, so the
                        // order has no effect. What matters is the pairing: swapping the 0 and 5
                        // arguments would swap the job-skill and weapon-skill recast values in the
                        // snapshot.
                        waveStartData.JobSkillRemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(0);
                        waveStartData.WeaponSkillRemainRecastTimePlayer1 = actor.Skill.GetRemainRecastTime(5);
                        // This stores the difference of two status counters. For example,
                        // MaxCanWeaponSkillNum 3 and CanWeaponSkillNum 1 store 2, and equal
                        // counters store 0. No clamping is applied, so a Can value above Max would
                        // store a negative number.
                        waveStartData.WeaponRemainNumPlayer1 = actor.Status.MaxCanWeaponSkillNum - actor.Status.CanWeaponSkillNum;
                        // Each buff is copied as a triple: the presence flag from HasStatusChange,
                        // the value from GetBuffValue and the remaining time from
                        // GetRemainBuffTime. All three are read whether or not the buff is active,
                        // so for an absent buff the saved value and time are whatever the getters
                        // return in that state.
                        waveStartData.HasAgiBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.AgiBoost);
                        // Each line names both the saved field and the StatusChanges member, and
                        // nothing but these hand-written pairs links them. A mismatched member
                        // would save another status's data under this field name without any
                        // error.
                        waveStartData.HasHastePlayer1 = actor.Status.HasStatusChange(StatusChanges.Haste);
                        waveStartData.HasteValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Haste);
                        waveStartData.HasteTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Haste);
                        waveStartData.HasInvinciblePlayer1 = actor.Status.HasStatusChange(StatusChanges.Invincible);
                        waveStartData.InvincibleValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Invincible);
                        waveStartData.InvincibleTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Invincible);
                        // The five elemental boosts are read in a fixed order: fire, water, earth,
                        // light, dark. The resist group below uses the same order, which makes a
                        // missing or mismatched line easy to spot by comparing the two groups.
                        waveStartData.HasFireBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.FireBoost);
                        waveStartData.FireBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.FireBoost);
                        waveStartData.FireBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.FireBoost);
                        waveStartData.HasWaterBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.WaterBoost);
                        waveStartData.HasEarthBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.EarthBoost);
                        waveStartData.HasLightBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.LightBoost);
                        waveStartData.LightBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.LightBoost);
                        waveStartData.LightBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.LightBoost);
                        waveStartData.HasDarkBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.DarkBoost);
                        // The elemental resist buffs repeat the boost order, from FireResist to
                        // DarkResist, each again stored as flag, value and remaining time.
                        waveStartData.HasFireResistPlayer1 = actor.Status.HasStatusChange(StatusChanges.FireResist);
                        waveStartData.FireResistValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.FireResist);
                        waveStartData.FireResistTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.FireResist);
                        waveStartData.HasWaterResistPlayer1 = actor.Status.HasStatusChange(StatusChanges.WaterResist);
                        waveStartData.WaterResistValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.WaterResist);
                        waveStartData.WaterResistTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.WaterResist);
                        waveStartData.HasEarthResistPlayer1 = actor.Status.HasStatusChange(StatusChanges.EarthResist);
                        waveStartData.EarthResistValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.EarthResist);
                        waveStartData.EarthResistTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.EarthResist);
                        waveStartData.HasLightResistPlayer1 = actor.Status.HasStatusChange(StatusChanges.LightResist);
                        waveStartData.LightResistValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.LightResist);
                        waveStartData.LightResistTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.LightResist);
                        waveStartData.HasDarkResistPlayer1 = actor.Status.HasStatusChange(StatusChanges.DarkResist);
                        waveStartData.DarkResistValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.DarkResist);
                        waveStartData.DarkResistTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.DarkResist);
                        // The three Enchant entries are status changes, not ailments. They are
                        // read through HasStatusChange and the buff getters even though their
                        // names match ailment kinds.
                        waveStartData.HasEnchantPoisonPlayer1 = actor.Status.HasStatusChange(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantPoison);
                        waveStartData.HasEnchantParalysisPlayer1 = actor.Status.HasStatusChange(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantParalysis);
                        waveStartData.HasEnchantRustPlayer1 = actor.Status.HasStatusChange(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantRust);
                        // From Regenerate onward the list no longer follows the elemental
                        // grouping, but each status still contributes exactly three fields.
                        waveStartData.HasRegeneratePlayer1 = actor.Status.HasStatusChange(StatusChanges.Regenerate);
                        waveStartData.RegenerateValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Regenerate);
                        waveStartData.RegenerateTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Regenerate);
                        waveStartData.HasBerserkPlayer1 = actor.Status.HasStatusChange(StatusChanges.Berserk);
                        waveStartData.BerserkValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Berserk);
                        waveStartData.BerserkTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Berserk);
                        waveStartData.HasConcentratePlayer1 = actor.Status.HasStatusChange(StatusChanges.Concentrate);
                        waveStartData.ConcentrateValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Concentrate);
                        waveStartData.ConcentrateTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Concentrate);
                        // These Resist buffs are status changes that share names with the seven
                        // ailments captured further down. Both are saved, through different getter
                        // families, so one player can have ResistPoison and Poison recorded at the
                        // same time.
                        waveStartData.HasResistPoisonPlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistPoison);
                        waveStartData.HasResistParalysisPlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistParalysis);
                        waveStartData.HasResistFreezePlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFreeze);
                        waveStartData.HasResistBurnPlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistBurn);
                        waveStartData.HasResistFeatherPlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFeather);
                        waveStartData.HasResistCursePlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistCurse);
                        waveStartData.HasResistSilencePlayer1 = actor.Status.HasStatusChange(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.ResistSilence);
                        // AtkBoost, CutDamage and BreakBoost come after the resistances. Their
                        // values are stored exactly as GetBuffValue returns them, with no scaling
                        // or rounding.
                        waveStartData.HasAtkBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.AtkBoost);
                        waveStartData.HasCutDamagePlayer1 = actor.Status.HasStatusChange(StatusChanges.CutDamage);
                        waveStartData.CutDamageValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.CutDamage);
                        waveStartData.CutDamageTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.CutDamage);
                        waveStartData.HasBreakBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.BreakBoost);
                        // NoCoolDown is saved here as its own triple. This is separate from the
                        // Skill recast times read above, which come straight from the Skill object
                        // and are not adjusted for it in this method.
                        waveStartData.HasGutsPlayer1 = actor.Status.HasStatusChange(StatusChanges.Guts);
                        waveStartData.GutsValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.Guts);
                        waveStartData.GutsTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.Guts);
                        waveStartData.HasNoCoolDownPlayer1 = actor.Status.HasStatusChange(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.NoCoolDown);
                        waveStartData.HasCastBoostPlayer1 = actor.Status.HasStatusChange(StatusChanges.CastBoost);
                        waveStartData.CastBoostValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.CastBoost);
                        waveStartData.CastBoostTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.CastBoost);
                        // NewBerserk has its own triple, separate from Berserk, and it is the last
                        // of the 33 buff statuses in this slot.
                        waveStartData.HasNewBerserkPlayer1 = actor.Status.HasStatusChange(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkValuePlayer1 = actor.Status.GetBuffValue(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkTimePlayer1 = actor.Status.GetRemainBuffTime(StatusChanges.NewBerserk);
                        // Ailments are copied as five values instead of three: the presence flag
                        // from HasStatusAilment, then time, stack, resist and count from the
                        // debuff getters. As with the buffs, all five are read whether or not the
                        // ailment is present.
                        waveStartData.HasPoisonPlayer1 = actor.Status.HasStatusAilment(StatusAilment.Poison);
                        waveStartData.PoisonTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Poison);
                        // Stack and Count come from two different getters, GetDebuffStack and
                        // GetDebuffCount, and are saved in separate fields. Neither is derived
                        // from the other here.
                        waveStartData.PoisonStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Poison);
                        // A resist value is saved for each ailment even when the ailment is
                        // absent, because the read does not depend on the HasPoison flag.
                        waveStartData.PoisonResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Poison);
                        waveStartData.PoisonCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Poison);
                        waveStartData.HasParalysisPlayer1 = actor.Status.HasStatusAilment(StatusAilment.Paralysis);
                        waveStartData.ParalysisTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Paralysis);
                        waveStartData.ParalysisStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Paralysis);
                        waveStartData.ParalysisResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Paralysis);
                        waveStartData.ParalysisCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Paralysis);
                        waveStartData.HasFreezePlayer1 = actor.Status.HasStatusAilment(StatusAilment.Freeze);
                        waveStartData.FreezeTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Freeze);
                        waveStartData.FreezeStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Freeze);
                        waveStartData.FreezeResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Freeze);
                        waveStartData.FreezeCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Freeze);
                        waveStartData.HasBurnPlayer1 = actor.Status.HasStatusAilment(StatusAilment.Burn);
                        waveStartData.BurnTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Burn);
                        waveStartData.BurnStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Burn);
                        waveStartData.BurnResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Burn);
                        waveStartData.BurnCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Burn);
                        // Seven ailments get named fields: Poison, Paralysis, Freeze, Burn,
                        // Feather, Curse and Silence, which makes 35 fields for this player.
                        waveStartData.HasFeatherPlayer1 = actor.Status.HasStatusAilment(StatusAilment.Feather);
                        waveStartData.FeatherTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Feather);
                        waveStartData.FeatherStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Feather);
                        waveStartData.FeatherResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Feather);
                        waveStartData.FeatherCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Feather);
                        waveStartData.HasCursePlayer1 = actor.Status.HasStatusAilment(StatusAilment.Curse);
                        waveStartData.CurseTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Curse);
                        waveStartData.CurseStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Curse);
                        waveStartData.CurseResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Curse);
                        waveStartData.CurseCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Curse);
                        waveStartData.HasSilencePlayer1 = actor.Status.HasStatusAilment(StatusAilment.Silence);
                        waveStartData.SilenceTimePlayer1 = actor.Status.GetRemainDebuffTime(StatusAilment.Silence);
                        waveStartData.SilenceStackPlayer1 = actor.Status.GetDebuffStack(StatusAilment.Silence);
                        waveStartData.SilenceResistPlayer1 = actor.Status.GetDebuffResist(StatusAilment.Silence);
                        // Silence ends the Player1 fields. Control then leaves the if-chain and
                        // goes on to the Player-array pass for the same entry.
                        waveStartData.SilenceCountPlayer1 = actor.Status.GetDebuffCount(StatusAilment.Silence);
                    }
                }
                else if (entry.Value == 2)
                {
                    // The slot-2 branch repeats the lookup with the same key and runs only for
                    // entries whose value is exactly 2. If PlayerNumbers has no such entry, every
                    // Player2 field from the previous save stays in place.
                    actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(entry.Key);
                    if (actor != null)
                    {
                        // The Player2 fields mirror Player1 one for one, and the four branches
                        // share no code. Adding or removing a saved status therefore means editing
                        // all four blocks in the same way.
                        waveStartData.UltGaugePlayer2 = actor.CurrentUltCharge;
                        // Slot 2 uses the same recast arguments as slot 1, 1 to 4 for the Hissatsu
                        // fields. A change to that numbering has to be repeated in every branch.
                        waveStartData.Hissatsu1RemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(1);
                        waveStartData.Hissatsu2RemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(2);
                        waveStartData.Hissatsu3RemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(3);
                        waveStartData.Hissatsu4RemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(4);
                        waveStartData.JobSkillRemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(0);
                        waveStartData.WeaponSkillRemainRecastTimePlayer2 = actor.Skill.GetRemainRecastTime(5);
                        // For example, MaxCanWeaponSkillNum 2 and CanWeaponSkillNum 2 store 0 for
                        // slot 2.
                        waveStartData.WeaponRemainNumPlayer2 = actor.Status.MaxCanWeaponSkillNum - actor.Status.CanWeaponSkillNum;
                        // Apart from the Player2 suffix, the status list and its order match slot
                        // 1 exactly. Comparing the blocks side by side is the quickest way to find
                        // a status missing from one slot.
                        waveStartData.HasAgiBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.AgiBoost);
                        waveStartData.HasHastePlayer2 = actor.Status.HasStatusChange(StatusChanges.Haste);
                        waveStartData.HasteValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Haste);
                        waveStartData.HasteTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Haste);
                        waveStartData.HasInvinciblePlayer2 = actor.Status.HasStatusChange(StatusChanges.Invincible);
                        waveStartData.InvincibleValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Invincible);
                        waveStartData.InvincibleTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Invincible);
                        waveStartData.HasFireBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.FireBoost);
                        waveStartData.FireBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.FireBoost);
                        waveStartData.FireBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.FireBoost);
                        waveStartData.HasWaterBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.WaterBoost);
                        waveStartData.HasEarthBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.EarthBoost);
                        waveStartData.HasLightBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.LightBoost);
                        waveStartData.LightBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.LightBoost);
                        waveStartData.LightBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.LightBoost);
                        waveStartData.HasDarkBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.DarkBoost);
                        // As in slot 1, the resist triples are read before the ailment fields.
                        // These reads are independent, so their order does not change the stored
                        // values.
                        waveStartData.HasFireResistPlayer2 = actor.Status.HasStatusChange(StatusChanges.FireResist);
                        waveStartData.FireResistValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.FireResist);
                        waveStartData.FireResistTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.FireResist);
                        waveStartData.HasWaterResistPlayer2 = actor.Status.HasStatusChange(StatusChanges.WaterResist);
                        waveStartData.WaterResistValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.WaterResist);
                        waveStartData.WaterResistTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.WaterResist);
                        waveStartData.HasEarthResistPlayer2 = actor.Status.HasStatusChange(StatusChanges.EarthResist);
                        waveStartData.EarthResistValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.EarthResist);
                        waveStartData.EarthResistTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.EarthResist);
                        waveStartData.HasLightResistPlayer2 = actor.Status.HasStatusChange(StatusChanges.LightResist);
                        waveStartData.LightResistValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.LightResist);
                        waveStartData.LightResistTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.LightResist);
                        waveStartData.HasDarkResistPlayer2 = actor.Status.HasStatusChange(StatusChanges.DarkResist);
                        waveStartData.DarkResistValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.DarkResist);
                        waveStartData.DarkResistTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.DarkResist);
                        // Every status for slot 2 is read from this one actor reference. If
                        // GetAllyActor returned the same actor for two keys, both slots would
                        // receive identical values.
                        waveStartData.HasEnchantPoisonPlayer2 = actor.Status.HasStatusChange(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantPoison);
                        waveStartData.HasEnchantParalysisPlayer2 = actor.Status.HasStatusChange(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantParalysis);
                        waveStartData.HasEnchantRustPlayer2 = actor.Status.HasStatusChange(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantRust);
                        waveStartData.HasRegeneratePlayer2 = actor.Status.HasStatusChange(StatusChanges.Regenerate);
                        waveStartData.RegenerateValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Regenerate);
                        waveStartData.RegenerateTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Regenerate);
                        waveStartData.HasBerserkPlayer2 = actor.Status.HasStatusChange(StatusChanges.Berserk);
                        waveStartData.BerserkValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Berserk);
                        waveStartData.BerserkTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Berserk);
                        waveStartData.HasConcentratePlayer2 = actor.Status.HasStatusChange(StatusChanges.Concentrate);
                        waveStartData.ConcentrateValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Concentrate);
                        waveStartData.ConcentrateTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Concentrate);
                        waveStartData.HasResistPoisonPlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistPoison);
                        waveStartData.HasResistParalysisPlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistParalysis);
                        waveStartData.HasResistFreezePlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFreeze);
                        waveStartData.HasResistBurnPlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistBurn);
                        waveStartData.HasResistFeatherPlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFeather);
                        waveStartData.HasResistCursePlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistCurse);
                        waveStartData.HasResistSilencePlayer2 = actor.Status.HasStatusChange(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.ResistSilence);
                        waveStartData.HasAtkBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.AtkBoost);
                        waveStartData.HasCutDamagePlayer2 = actor.Status.HasStatusChange(StatusChanges.CutDamage);
                        waveStartData.CutDamageValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.CutDamage);
                        waveStartData.CutDamageTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.CutDamage);
                        waveStartData.HasBreakBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.BreakBoost);
                        waveStartData.HasGutsPlayer2 = actor.Status.HasStatusChange(StatusChanges.Guts);
                        waveStartData.GutsValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.Guts);
                        waveStartData.GutsTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.Guts);
                        waveStartData.HasNoCoolDownPlayer2 = actor.Status.HasStatusChange(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.NoCoolDown);
                        waveStartData.HasCastBoostPlayer2 = actor.Status.HasStatusChange(StatusChanges.CastBoost);
                        waveStartData.CastBoostValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.CastBoost);
                        waveStartData.CastBoostTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.CastBoost);
                        // NewBerserk closes the 33 buff triples for slot 2. The section that
                        // follows switches from the buff getters to the debuff getters.
                        waveStartData.HasNewBerserkPlayer2 = actor.Status.HasStatusChange(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkValuePlayer2 = actor.Status.GetBuffValue(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkTimePlayer2 = actor.Status.GetRemainBuffTime(StatusChanges.NewBerserk);
                        // The slot-2 ailment fields are saved in the order Has, Time, Stack,
                        // Resist and Count. If these ailments' enum values fall between Blind and
                        // 26, the Player-array pass below also records them.
                        waveStartData.HasPoisonPlayer2 = actor.Status.HasStatusAilment(StatusAilment.Poison);
                        waveStartData.PoisonTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Poison);
                        waveStartData.PoisonStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Poison);
                        waveStartData.PoisonResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Poison);
                        waveStartData.PoisonCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Poison);
                        waveStartData.HasParalysisPlayer2 = actor.Status.HasStatusAilment(StatusAilment.Paralysis);
                        waveStartData.ParalysisTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Paralysis);
                        waveStartData.ParalysisStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Paralysis);
                        waveStartData.ParalysisResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Paralysis);
                        waveStartData.ParalysisCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Paralysis);
                        waveStartData.HasFreezePlayer2 = actor.Status.HasStatusAilment(StatusAilment.Freeze);
                        waveStartData.FreezeTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Freeze);
                        waveStartData.FreezeStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Freeze);
                        waveStartData.FreezeResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Freeze);
                        waveStartData.FreezeCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Freeze);
                        waveStartData.HasBurnPlayer2 = actor.Status.HasStatusAilment(StatusAilment.Burn);
                        waveStartData.BurnTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Burn);
                        waveStartData.BurnStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Burn);
                        waveStartData.BurnResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Burn);
                        waveStartData.BurnCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Burn);
                        waveStartData.HasFeatherPlayer2 = actor.Status.HasStatusAilment(StatusAilment.Feather);
                        waveStartData.FeatherTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Feather);
                        waveStartData.FeatherStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Feather);
                        waveStartData.FeatherResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Feather);
                        waveStartData.FeatherCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Feather);
                        waveStartData.HasCursePlayer2 = actor.Status.HasStatusAilment(StatusAilment.Curse);
                        waveStartData.CurseTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Curse);
                        waveStartData.CurseStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Curse);
                        waveStartData.CurseResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Curse);
                        waveStartData.CurseCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Curse);
                        waveStartData.HasSilencePlayer2 = actor.Status.HasStatusAilment(StatusAilment.Silence);
                        waveStartData.SilenceTimePlayer2 = actor.Status.GetRemainDebuffTime(StatusAilment.Silence);
                        waveStartData.SilenceStackPlayer2 = actor.Status.GetDebuffStack(StatusAilment.Silence);
                        waveStartData.SilenceResistPlayer2 = actor.Status.GetDebuffResist(StatusAilment.Silence);
                        // This is the last Player2 field. Whether slot 2 was written or skipped,
                        // the Player-array pass below still runs for this entry.
                        waveStartData.SilenceCountPlayer2 = actor.Status.GetDebuffCount(StatusAilment.Silence);
                    }
                }
                else if (entry.Value == 3)
                {
                    // For example, with three entries valued 1, 2 and 3, this branch fills slot 3.
                    // No entry reaches the final else, so the Player4 fields keep their earlier
                    // contents.
                    actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(entry.Key);
                    if (actor != null)
                    {
                        // Slot 3's ult charge comes from the same CurrentUltCharge member as the
                        // other slots, copied without conversion.
                        waveStartData.UltGaugePlayer3 = actor.CurrentUltCharge;
                        waveStartData.Hissatsu1RemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(1);
                        waveStartData.Hissatsu2RemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(2);
                        waveStartData.Hissatsu3RemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(3);
                        waveStartData.Hissatsu4RemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(4);
                        waveStartData.JobSkillRemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(0);
                        // Recast values are stored exactly as GetRemainRecastTime returns them. No
                        // rounding or clamping is applied, so a zero or negative result is saved
                        // unchanged.
                        waveStartData.WeaponSkillRemainRecastTimePlayer3 = actor.Skill.GetRemainRecastTime(5);
                        // For example, MaxCanWeaponSkillNum 4 and CanWeaponSkillNum 0 store 4 for
                        // slot 3.
                        waveStartData.WeaponRemainNumPlayer3 = actor.Status.MaxCanWeaponSkillNum - actor.Status.CanWeaponSkillNum;
                        // As in the other slots, the buff triples begin with AgiBoost and keep the
                        // same order through NewBerserk.
                        waveStartData.HasAgiBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.AgiBoost);
                        waveStartData.HasHastePlayer3 = actor.Status.HasStatusChange(StatusChanges.Haste);
                        waveStartData.HasteValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Haste);
                        waveStartData.HasteTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Haste);
                        waveStartData.HasInvinciblePlayer3 = actor.Status.HasStatusChange(StatusChanges.Invincible);
                        waveStartData.InvincibleValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Invincible);
                        waveStartData.InvincibleTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Invincible);
                        waveStartData.HasFireBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.FireBoost);
                        waveStartData.FireBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.FireBoost);
                        waveStartData.FireBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.FireBoost);
                        waveStartData.HasWaterBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.WaterBoost);
                        waveStartData.HasEarthBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.EarthBoost);
                        waveStartData.HasLightBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.LightBoost);
                        waveStartData.LightBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.LightBoost);
                        waveStartData.LightBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.LightBoost);
                        waveStartData.HasDarkBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.DarkBoost);
                        waveStartData.HasFireResistPlayer3 = actor.Status.HasStatusChange(StatusChanges.FireResist);
                        waveStartData.FireResistValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.FireResist);
                        waveStartData.FireResistTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.FireResist);
                        waveStartData.HasWaterResistPlayer3 = actor.Status.HasStatusChange(StatusChanges.WaterResist);
                        waveStartData.WaterResistValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.WaterResist);
                        waveStartData.WaterResistTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.WaterResist);
                        waveStartData.HasEarthResistPlayer3 = actor.Status.HasStatusChange(StatusChanges.EarthResist);
                        waveStartData.EarthResistValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.EarthResist);
                        waveStartData.EarthResistTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.EarthResist);
                        waveStartData.HasLightResistPlayer3 = actor.Status.HasStatusChange(StatusChanges.LightResist);
                        waveStartData.LightResistValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.LightResist);
                        waveStartData.LightResistTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.LightResist);
                        waveStartData.HasDarkResistPlayer3 = actor.Status.HasStatusChange(StatusChanges.DarkResist);
                        waveStartData.DarkResistValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.DarkResist);
                        waveStartData.DarkResistTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.DarkResist);
                        // The enchant triples for slot 3 are status changes read through the buff
                        // getters, just as in slots 1 and 2.
                        waveStartData.HasEnchantPoisonPlayer3 = actor.Status.HasStatusChange(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantPoison);
                        waveStartData.HasEnchantParalysisPlayer3 = actor.Status.HasStatusChange(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantParalysis);
                        waveStartData.HasEnchantRustPlayer3 = actor.Status.HasStatusChange(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantRust);
                        waveStartData.HasRegeneratePlayer3 = actor.Status.HasStatusChange(StatusChanges.Regenerate);
                        waveStartData.RegenerateValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Regenerate);
                        waveStartData.RegenerateTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Regenerate);
                        waveStartData.HasBerserkPlayer3 = actor.Status.HasStatusChange(StatusChanges.Berserk);
                        waveStartData.BerserkValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Berserk);
                        waveStartData.BerserkTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Berserk);
                        waveStartData.HasConcentratePlayer3 = actor.Status.HasStatusChange(StatusChanges.Concentrate);
                        waveStartData.ConcentrateValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Concentrate);
                        waveStartData.ConcentrateTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Concentrate);
                        waveStartData.HasResistPoisonPlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistPoison);
                        waveStartData.HasResistParalysisPlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistParalysis);
                        waveStartData.HasResistFreezePlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFreeze);
                        waveStartData.HasResistBurnPlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistBurn);
                        waveStartData.HasResistFeatherPlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFeather);
                        waveStartData.HasResistCursePlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistCurse);
                        waveStartData.HasResistSilencePlayer3 = actor.Status.HasStatusChange(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.ResistSilence);
                        waveStartData.HasAtkBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.AtkBoost);
                        waveStartData.HasCutDamagePlayer3 = actor.Status.HasStatusChange(StatusChanges.CutDamage);
                        waveStartData.CutDamageValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.CutDamage);
                        waveStartData.CutDamageTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.CutDamage);
                        waveStartData.HasBreakBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.BreakBoost);
                        waveStartData.HasGutsPlayer3 = actor.Status.HasStatusChange(StatusChanges.Guts);
                        waveStartData.GutsValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.Guts);
                        waveStartData.GutsTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.Guts);
                        waveStartData.HasNoCoolDownPlayer3 = actor.Status.HasStatusChange(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.NoCoolDown);
                        waveStartData.HasCastBoostPlayer3 = actor.Status.HasStatusChange(StatusChanges.CastBoost);
                        waveStartData.CastBoostValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.CastBoost);
                        waveStartData.CastBoostTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.CastBoost);
                        waveStartData.HasNewBerserkPlayer3 = actor.Status.HasStatusChange(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkValuePlayer3 = actor.Status.GetBuffValue(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkTimePlayer3 = actor.Status.GetRemainBuffTime(StatusChanges.NewBerserk);
                        // Slot 3's ailment section starts here. Each of the seven ailments again
                        // takes five fields, all written together only when the actor is non-null.
                        waveStartData.HasPoisonPlayer3 = actor.Status.HasStatusAilment(StatusAilment.Poison);
                        waveStartData.PoisonTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Poison);
                        waveStartData.PoisonStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Poison);
                        waveStartData.PoisonResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Poison);
                        waveStartData.PoisonCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Poison);
                        waveStartData.HasParalysisPlayer3 = actor.Status.HasStatusAilment(StatusAilment.Paralysis);
                        waveStartData.ParalysisTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Paralysis);
                        waveStartData.ParalysisStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Paralysis);
                        waveStartData.ParalysisResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Paralysis);
                        waveStartData.ParalysisCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Paralysis);
                        waveStartData.HasFreezePlayer3 = actor.Status.HasStatusAilment(StatusAilment.Freeze);
                        waveStartData.FreezeTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Freeze);
                        waveStartData.FreezeStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Freeze);
                        waveStartData.FreezeResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Freeze);
                        waveStartData.FreezeCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Freeze);
                        waveStartData.HasBurnPlayer3 = actor.Status.HasStatusAilment(StatusAilment.Burn);
                        waveStartData.BurnTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Burn);
                        waveStartData.BurnStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Burn);
                        waveStartData.BurnResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Burn);
                        waveStartData.BurnCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Burn);
                        waveStartData.HasFeatherPlayer3 = actor.Status.HasStatusAilment(StatusAilment.Feather);
                        waveStartData.FeatherTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Feather);
                        waveStartData.FeatherStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Feather);
                        waveStartData.FeatherResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Feather);
                        waveStartData.FeatherCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Feather);
                        waveStartData.HasCursePlayer3 = actor.Status.HasStatusAilment(StatusAilment.Curse);
                        waveStartData.CurseTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Curse);
                        waveStartData.CurseStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Curse);
                        waveStartData.CurseResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Curse);
                        waveStartData.CurseCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Curse);
                        waveStartData.HasSilencePlayer3 = actor.Status.HasStatusAilment(StatusAilment.Silence);
                        waveStartData.SilenceTimePlayer3 = actor.Status.GetRemainDebuffTime(StatusAilment.Silence);
                        waveStartData.SilenceStackPlayer3 = actor.Status.GetDebuffStack(StatusAilment.Silence);
                        waveStartData.SilenceResistPlayer3 = actor.Status.GetDebuffResist(StatusAilment.Silence);
                        // This is the last Player3 field. A slot-3 actor that is missing at save
                        // time leaves all 142 Player3 fields unchanged from the earlier snapshot.
                        waveStartData.SilenceCountPlayer3 = actor.Status.GetDebuffCount(StatusAilment.Silence);
                    }
                }
                else
                {
                    // Any value other than 1, 2 or 3 reaches this branch. A value of 4 is the
                    // expected case, but 0 or 5 would also write the Player4 fields here.
                    actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(entry.Key);
                    if (actor != null)
                    {
                        // The Player4 block has the same 142 assignments as the other slots. With
                        // all four slots filled, one call writes 568 named per-player fields
                        // before the array pass.
                        waveStartData.UltGaugePlayer4 = actor.CurrentUltCharge;
                        waveStartData.Hissatsu1RemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(1);
                        waveStartData.Hissatsu2RemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(2);
                        waveStartData.Hissatsu3RemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(3);
                        waveStartData.Hissatsu4RemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(4);
                        waveStartData.JobSkillRemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(0);
                        waveStartData.WeaponSkillRemainRecastTimePlayer4 = actor.Skill.GetRemainRecastTime(5);
                        // For example, MaxCanWeaponSkillNum 1 and CanWeaponSkillNum 0 store 1 for
                        // slot 4.
                        waveStartData.WeaponRemainNumPlayer4 = actor.Status.MaxCanWeaponSkillNum - actor.Status.CanWeaponSkillNum;
                        // The slot-4 buff triples follow the shared 33-status order. A status
                        // added to the other branches but not here would be saved for slots 1 to 3
                        // only.
                        waveStartData.HasAgiBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.AgiBoost);
                        waveStartData.AgiBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.AgiBoost);
                        waveStartData.HasHastePlayer4 = actor.Status.HasStatusChange(StatusChanges.Haste);
                        waveStartData.HasteValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Haste);
                        waveStartData.HasteTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Haste);
                        waveStartData.HasInvinciblePlayer4 = actor.Status.HasStatusChange(StatusChanges.Invincible);
                        waveStartData.InvincibleValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Invincible);
                        waveStartData.InvincibleTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Invincible);
                        waveStartData.HasFireBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.FireBoost);
                        waveStartData.FireBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.FireBoost);
                        waveStartData.FireBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.FireBoost);
                        waveStartData.HasWaterBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.WaterBoost);
                        waveStartData.WaterBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.WaterBoost);
                        waveStartData.HasEarthBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.EarthBoost);
                        waveStartData.EarthBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.EarthBoost);
                        waveStartData.HasLightBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.LightBoost);
                        waveStartData.LightBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.LightBoost);
                        waveStartData.LightBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.LightBoost);
                        waveStartData.HasDarkBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.DarkBoost);
                        waveStartData.DarkBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.DarkBoost);
                        waveStartData.HasFireResistPlayer4 = actor.Status.HasStatusChange(StatusChanges.FireResist);
                        waveStartData.FireResistValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.FireResist);
                        waveStartData.FireResistTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.FireResist);
                        waveStartData.HasWaterResistPlayer4 = actor.Status.HasStatusChange(StatusChanges.WaterResist);
                        waveStartData.WaterResistValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.WaterResist);
                        waveStartData.WaterResistTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.WaterResist);
                        waveStartData.HasEarthResistPlayer4 = actor.Status.HasStatusChange(StatusChanges.EarthResist);
                        waveStartData.EarthResistValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.EarthResist);
                        waveStartData.EarthResistTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.EarthResist);
                        waveStartData.HasLightResistPlayer4 = actor.Status.HasStatusChange(StatusChanges.LightResist);
                        waveStartData.LightResistValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.LightResist);
                        waveStartData.LightResistTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.LightResist);
                        waveStartData.HasDarkResistPlayer4 = actor.Status.HasStatusChange(StatusChanges.DarkResist);
                        waveStartData.DarkResistValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.DarkResist);
                        waveStartData.DarkResistTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.DarkResist);
                        waveStartData.HasEnchantPoisonPlayer4 = actor.Status.HasStatusChange(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.EnchantPoison);
                        waveStartData.EnchantPoisonTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantPoison);
                        waveStartData.HasEnchantParalysisPlayer4 = actor.Status.HasStatusChange(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.EnchantParalysis);
                        waveStartData.EnchantParalysisTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantParalysis);
                        waveStartData.HasEnchantRustPlayer4 = actor.Status.HasStatusChange(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.EnchantRust);
                        waveStartData.EnchantRustTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.EnchantRust);
                        waveStartData.HasRegeneratePlayer4 = actor.Status.HasStatusChange(StatusChanges.Regenerate);
                        waveStartData.RegenerateValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Regenerate);
                        waveStartData.RegenerateTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Regenerate);
                        waveStartData.HasBerserkPlayer4 = actor.Status.HasStatusChange(StatusChanges.Berserk);
                        waveStartData.BerserkValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Berserk);
                        waveStartData.BerserkTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Berserk);
                        waveStartData.HasConcentratePlayer4 = actor.Status.HasStatusChange(StatusChanges.Concentrate);
                        waveStartData.ConcentrateValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Concentrate);
                        waveStartData.ConcentrateTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Concentrate);
                        waveStartData.HasResistPoisonPlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistPoison);
                        waveStartData.ResistPoisonTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistPoison);
                        waveStartData.HasResistParalysisPlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistParalysis);
                        waveStartData.ResistParalysisTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistParalysis);
                        waveStartData.HasResistFreezePlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistFreeze);
                        waveStartData.ResistFreezeTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFreeze);
                        waveStartData.HasResistBurnPlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistBurn);
                        waveStartData.ResistBurnTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistBurn);
                        waveStartData.HasResistFeatherPlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistFeather);
                        waveStartData.ResistFeatherTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistFeather);
                        waveStartData.HasResistCursePlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistCurse);
                        waveStartData.ResistCurseTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistCurse);
                        waveStartData.HasResistSilencePlayer4 = actor.Status.HasStatusChange(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.ResistSilence);
                        waveStartData.ResistSilenceTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.ResistSilence);
                        waveStartData.HasAtkBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.AtkBoost);
                        waveStartData.AtkBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.AtkBoost);
                        waveStartData.HasCutDamagePlayer4 = actor.Status.HasStatusChange(StatusChanges.CutDamage);
                        waveStartData.CutDamageValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.CutDamage);
                        waveStartData.CutDamageTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.CutDamage);
                        waveStartData.HasBreakBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.BreakBoost);
                        waveStartData.BreakBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.BreakBoost);
                        waveStartData.HasGutsPlayer4 = actor.Status.HasStatusChange(StatusChanges.Guts);
                        waveStartData.GutsValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.Guts);
                        waveStartData.GutsTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.Guts);
                        waveStartData.HasNoCoolDownPlayer4 = actor.Status.HasStatusChange(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.NoCoolDown);
                        waveStartData.NoCoolDownTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.NoCoolDown);
                        waveStartData.HasCastBoostPlayer4 = actor.Status.HasStatusChange(StatusChanges.CastBoost);
                        waveStartData.CastBoostValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.CastBoost);
                        waveStartData.CastBoostTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.CastBoost);
                        waveStartData.HasNewBerserkPlayer4 = actor.Status.HasStatusChange(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkValuePlayer4 = actor.Status.GetBuffValue(StatusChanges.NewBerserk);
                        waveStartData.NewBerserkTimePlayer4 = actor.Status.GetRemainBuffTime(StatusChanges.NewBerserk);
                        // The slot-4 ailment fields use the same five getters, with the ailment
                        // passed as a StatusAilment member.
                        waveStartData.HasPoisonPlayer4 = actor.Status.HasStatusAilment(StatusAilment.Poison);
                        waveStartData.PoisonTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Poison);
                        waveStartData.PoisonStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Poison);
                        waveStartData.PoisonResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Poison);
                        waveStartData.PoisonCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Poison);
                        waveStartData.HasParalysisPlayer4 = actor.Status.HasStatusAilment(StatusAilment.Paralysis);
                        waveStartData.ParalysisTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Paralysis);
                        waveStartData.ParalysisStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Paralysis);
                        waveStartData.ParalysisResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Paralysis);
                        waveStartData.ParalysisCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Paralysis);
                        waveStartData.HasFreezePlayer4 = actor.Status.HasStatusAilment(StatusAilment.Freeze);
                        waveStartData.FreezeTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Freeze);
                        waveStartData.FreezeStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Freeze);
                        waveStartData.FreezeResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Freeze);
                        waveStartData.FreezeCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Freeze);
                        waveStartData.HasBurnPlayer4 = actor.Status.HasStatusAilment(StatusAilment.Burn);
                        waveStartData.BurnTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Burn);
                        waveStartData.BurnStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Burn);
                        waveStartData.BurnResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Burn);
                        waveStartData.BurnCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Burn);
                        waveStartData.HasFeatherPlayer4 = actor.Status.HasStatusAilment(StatusAilment.Feather);
                        waveStartData.FeatherTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Feather);
                        waveStartData.FeatherStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Feather);
                        waveStartData.FeatherResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Feather);
                        waveStartData.FeatherCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Feather);
                        waveStartData.HasCursePlayer4 = actor.Status.HasStatusAilment(StatusAilment.Curse);
                        waveStartData.CurseTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Curse);
                        waveStartData.CurseStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Curse);
                        waveStartData.CurseResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Curse);
                        waveStartData.CurseCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Curse);
                        waveStartData.HasSilencePlayer4 = actor.Status.HasStatusAilment(StatusAilment.Silence);
                        waveStartData.SilenceTimePlayer4 = actor.Status.GetRemainDebuffTime(StatusAilment.Silence);
                        waveStartData.SilenceStackPlayer4 = actor.Status.GetDebuffStack(StatusAilment.Silence);
                        waveStartData.SilenceResistPlayer4 = actor.Status.GetDebuffResist(StatusAilment.Silence);
                        // This is the last Player4 field. The named-field section for this entry
                        // is now complete, whichever branch ran.
                        waveStartData.SilenceCountPlayer4 = actor.Status.GetDebuffCount(StatusAilment.Silence);
                    }
                }

                // The actor is fetched again with the same key. If it exists, its ailments and
                // status changes are also written into Player[entry.Value - 1], a zero-based slot:
                // a value of 1 goes to Player[0] and a value of 4 to Player[3]. This pass runs for
                // every entry, whichever branch handled it above.
                actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(entry.Key);
                if (actor != null)
                {
                    // HasAilment is zeroed before the scan, so marks set during an earlier save of
                    // this reused object are cleared. Only ailments present now get marked again.
                    waveStartData.Player[entry.Value - 1].HasAilment = 0;
                    //add any ailments
                    for (StatusAilment index = StatusAilment.Blind; (int)index <= 26; index++)
                    {
                        // The loop starts at StatusAilment.Blind and increments the enum as an
                        // integer up to 26 inclusive. Every integer value in that range is tested,
                        // including any with no named member, and only ailments the actor has
                        // right now are written.
                        if (actor.Status.HasStatusAilment(index))
                        {
                            // SetOnHasAilment receives the enum value itself. The data go into
                            // Ailment at (int)index minus 12, so the offset assumes the loop's
                            // values are 12 or above. If Blind is 12, the loop covers 12 to 26 and
                            // fills Ailment[0] to Ailment[14].
                            waveStartData.Player[entry.Value - 1].SetOnHasAilment(index);
                            // Ailment slots for ailments that are not present are not cleared, so
                            // their Time, Stack, Resist and Count keep earlier values. HasAilment
                            // is what tells a reader which slots are current.
                            waveStartData.Player[entry.Value - 1].Ailment[(int)index - 12].Time = actor.Status.GetRemainDebuffTime(index);
                            waveStartData.Player[entry.Value - 1].Ailment[(int)index - 12].Stack = actor.Status.GetDebuffStack(index);
                            waveStartData.Player[entry.Value - 1].Ailment[(int)index - 12].Resist = actor.Status.GetDebuffResist(index);
                            // Count is the last of the four values copied per ailment. It comes
                            // from the same debuff getter as the named ailment fields above, here
                            // stored by slot instead of by field name.
                            waveStartData.Player[entry.Value - 1].Ailment[(int)index - 12].Count = actor.Status.GetDebuffCount(index);
                        }
                    }
                    // HasChange is cleared before the status-change scan, for the same reason as
                    // HasAilment, so flags from the reused object's earlier save do not remain.
                    waveStartData.Player[entry.Value - 1].HasChange = 0;
                    //and finally status changes
                    for (StatusChanges index = StatusChanges.ResistBlind; (int)index <= 41; index++)
                    {
                        // This scans StatusChanges as integers from ResistBlind up to 41
                        // inclusive. Only changes that are active right now are recorded, and
                        // slots for inactive ones keep their old contents.
                        if (actor.Status.HasStatusChange(index))
                        {
                            // Change is indexed at (int)index minus 38. If ResistBlind is 38, the
                            // four values 38 to 41 fill Change[0] to Change[3]. Only Value and
                            // Time are kept here, because presence is carried by HasChange.
                            waveStartData.Player[entry.Value - 1].SetOnHasChange(index);
                            waveStartData.Player[entry.Value - 1].Change[(int)index - 38].Value = actor.Status.GetBuffValue(index);
                            waveStartData.Player[entry.Value - 1].Change[(int)index - 38].Time = actor.Status.GetRemainBuffTime(index);
                        }
                    }
                }
            }

            // This runs once per call after every entry is processed, so the saved object holds
            // all players together. waveStartData is passed with returnSoloBattleWaveStartData and
            // stays in the field for the next call to reuse.
            Storage.Save(waveStartData, returnSoloBattleWaveStartData);
        }
    }
}
