/*
 * Declares two nested storage types for a battle manager singleton. ReturnSoloBattleWaveStartData
 * is a flat set of per-player numbers and flags plus a four-slot Player array. Its accessor
 * methods turn a 1-based player number into an index into that array and ignore numbers outside 1
 * to 4. ReturnSoloBattleEverySecondData holds HP, death flags and counters, and writes itself to a
 * BinaryWriter and reads itself back from a BinaryReader in the same field order, so its save and
 * load must always change together.
 */
using System.IO;

namespace Battle
{
    public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
    {
        //毎ウェーブ開始時のデータ
        public sealed partial class ReturnSoloBattleWaveStartData : IStorageBaseClass
        {
            /// <summary>
            /// Ult gauge values, one field per player slot rather than an array. Every per-player
            /// block in this type is numbered Player1 to Player4, the same 1 to 4 range the
            /// accessor methods further down accept.
            /// </summary>
            public int UltGaugePlayer1;
            public int UltGaugePlayer2;
            public int UltGaugePlayer3;
            public int UltGaugePlayer4;
            /// <summary>
            /// Counts that are not split per player: a soul crystal count and three item counts
            /// keyed by rarity 1 to 3. Like every int here, they start at 0 on a new instance.
            /// </summary>
            public int SoulCrystalCount;
            public int Rarity1ItemCount;
            public int Rarity2ItemCount;
            public int Rarity3ItemCount;
            /// <summary>
            /// Seven fields per player: remaining recast for four hissatsu slots, the job skill and
            /// the weapon skill, then the weapon's remaining number. Player 1's seven come first,
            /// then players 2, 3 and 4 in the same order, 28 fields in all.
            /// </summary>
            public int Hissatsu1RemainRecastTimePlayer1;
            public int Hissatsu2RemainRecastTimePlayer1;
            public int Hissatsu3RemainRecastTimePlayer1;
            public int Hissatsu4RemainRecastTimePlayer1;
            public int JobSkillRemainRecastTimePlayer1;
            public int WeaponSkillRemainRecastTimePlayer1;
            public int WeaponRemainNumPlayer1;
            public int Hissatsu1RemainRecastTimePlayer2;
            public int Hissatsu2RemainRecastTimePlayer2;
            public int Hissatsu3RemainRecastTimePlayer2;
            public int Hissatsu4RemainRecastTimePlayer2;
            public int JobSkillRemainRecastTimePlayer2;
            public int WeaponSkillRemainRecastTimePlayer2;
            public int WeaponRemainNumPlayer2;
            public int Hissatsu1RemainRecastTimePlayer3;
            public int Hissatsu2RemainRecastTimePlayer3;
            public int Hissatsu3RemainRecastTimePlayer3;
            public int Hissatsu4RemainRecastTimePlayer3;
            public int JobSkillRemainRecastTimePlayer3;
            public int WeaponSkillRemainRecastTimePlayer3;
            public int WeaponRemainNumPlayer3;
            public int Hissatsu1RemainRecastTimePlayer4;
            public int Hissatsu2RemainRecastTimePlayer4;
            public int Hissatsu3RemainRecastTimePlayer4;
            public int Hissatsu4RemainRecastTimePlayer4;
            public int JobSkillRemainRecastTimePlayer4;
            public int WeaponSkillRemainRecastTimePlayer4;
            public int WeaponRemainNumPlayer4;
            /// <summary>
            /// Status changes are stored as triples: a Has flag, a Value and a Time. Each player
            /// gets the same 33 triples in the same order, from AgiBoost through NewBerserk, which
            /// is 99 fields per player and 396 for all four. A fresh instance has every flag false
            /// and every Value and Time at 0.
            /// </summary>
            public bool HasAgiBoostPlayer1;
            public int AgiBoostValuePlayer1;
            public int AgiBoostTimePlayer1;
            public bool HasHastePlayer1;
            public int HasteValuePlayer1;
            public int HasteTimePlayer1;
            public bool HasInvinciblePlayer1;
            public int InvincibleValuePlayer1;
            public int InvincibleTimePlayer1;
            public bool HasFireBoostPlayer1;
            public int FireBoostValuePlayer1;
            public int FireBoostTimePlayer1;
            public bool HasWaterBoostPlayer1;
            public int WaterBoostValuePlayer1;
            public int WaterBoostTimePlayer1;
            public bool HasEarthBoostPlayer1;
            public int EarthBoostValuePlayer1;
            public int EarthBoostTimePlayer1;
            public bool HasLightBoostPlayer1;
            public int LightBoostValuePlayer1;
            public int LightBoostTimePlayer1;
            public bool HasDarkBoostPlayer1;
            public int DarkBoostValuePlayer1;
            public int DarkBoostTimePlayer1;
            public bool HasFireResistPlayer1;
            public int FireResistValuePlayer1;
            public int FireResistTimePlayer1;
            public bool HasWaterResistPlayer1;
            public int WaterResistValuePlayer1;
            public int WaterResistTimePlayer1;
            public bool HasEarthResistPlayer1;
            public int EarthResistValuePlayer1;
            public int EarthResistTimePlayer1;
            public bool HasLightResistPlayer1;
            public int LightResistValuePlayer1;
            public int LightResistTimePlayer1;
            public bool HasDarkResistPlayer1;
            public int DarkResistValuePlayer1;
            public int DarkResistTimePlayer1;
            public bool HasEnchantPoisonPlayer1;
            public int EnchantPoisonValuePlayer1;
            public int EnchantPoisonTimePlayer1;
            public bool HasEnchantParalysisPlayer1;
            public int EnchantParalysisValuePlayer1;
            public int EnchantParalysisTimePlayer1;
            public bool HasEnchantRustPlayer1;
            public int EnchantRustValuePlayer1;
            public int EnchantRustTimePlayer1;
            public bool HasRegeneratePlayer1;
            public int RegenerateValuePlayer1;
            public int RegenerateTimePlayer1;
            public bool HasBerserkPlayer1;
            public int BerserkValuePlayer1;
            public int BerserkTimePlayer1;
            public bool HasConcentratePlayer1;
            public int ConcentrateValuePlayer1;
            public int ConcentrateTimePlayer1;
            public bool HasResistPoisonPlayer1;
            public int ResistPoisonValuePlayer1;
            public int ResistPoisonTimePlayer1;
            public bool HasResistParalysisPlayer1;
            public int ResistParalysisValuePlayer1;
            public int ResistParalysisTimePlayer1;
            public bool HasResistFreezePlayer1;
            public int ResistFreezeValuePlayer1;
            public int ResistFreezeTimePlayer1;
            public bool HasResistBurnPlayer1;
            public int ResistBurnValuePlayer1;
            public int ResistBurnTimePlayer1;
            public bool HasResistFeatherPlayer1;
            public int ResistFeatherValuePlayer1;
            public int ResistFeatherTimePlayer1;
            public bool HasResistCursePlayer1;
            public int ResistCurseValuePlayer1;
            public int ResistCurseTimePlayer1;
            public bool HasResistSilencePlayer1;
            public int ResistSilenceValuePlayer1;
            public int ResistSilenceTimePlayer1;
            public bool HasAtkBoostPlayer1;
            public int AtkBoostValuePlayer1;
            public int AtkBoostTimePlayer1;
            public bool HasCutDamagePlayer1;
            public int CutDamageValuePlayer1;
            public int CutDamageTimePlayer1;
            public bool HasBreakBoostPlayer1;
            public int BreakBoostValuePlayer1;
            public int BreakBoostTimePlayer1;
            public bool HasGutsPlayer1;
            public int GutsValuePlayer1;
            public int GutsTimePlayer1;
            public bool HasNoCoolDownPlayer1;
            public int NoCoolDownValuePlayer1;
            public int NoCoolDownTimePlayer1;
            public bool HasCastBoostPlayer1;
            public int CastBoostValuePlayer1;
            public int CastBoostTimePlayer1;
            public bool HasNewBerserkPlayer1;
            public int NewBerserkValuePlayer1;
            public int NewBerserkTimePlayer1;
            /// <summary>
            /// Player 2's status-change block repeats Player 1's 33 triples in identical order. A
            /// change added to one player's list has to be added to all four blocks at the matching
            /// position to keep the layout parallel.
            /// </summary>
            public bool HasAgiBoostPlayer2;
            public int AgiBoostValuePlayer2;
            public int AgiBoostTimePlayer2;
            public bool HasHastePlayer2;
            public int HasteValuePlayer2;
            public int HasteTimePlayer2;
            public bool HasInvinciblePlayer2;
            public int InvincibleValuePlayer2;
            public int InvincibleTimePlayer2;
            public bool HasFireBoostPlayer2;
            public int FireBoostValuePlayer2;
            public int FireBoostTimePlayer2;
            public bool HasWaterBoostPlayer2;
            public int WaterBoostValuePlayer2;
            public int WaterBoostTimePlayer2;
            public bool HasEarthBoostPlayer2;
            public int EarthBoostValuePlayer2;
            public int EarthBoostTimePlayer2;
            public bool HasLightBoostPlayer2;
            public int LightBoostValuePlayer2;
            public int LightBoostTimePlayer2;
            public bool HasDarkBoostPlayer2;
            public int DarkBoostValuePlayer2;
            public int DarkBoostTimePlayer2;
            public bool HasFireResistPlayer2;
            public int FireResistValuePlayer2;
            public int FireResistTimePlayer2;
            public bool HasWaterResistPlayer2;
            public int WaterResistValuePlayer2;
            public int WaterResistTimePlayer2;
            public bool HasEarthResistPlayer2;
            public int EarthResistValuePlayer2;
            public int EarthResistTimePlayer2;
            public bool HasLightResistPlayer2;
            public int LightResistValuePlayer2;
            public int LightResistTimePlayer2;
            public bool HasDarkResistPlayer2;
            public int DarkResistValuePlayer2;
            public int DarkResistTimePlayer2;
            public bool HasEnchantPoisonPlayer2;
            public int EnchantPoisonValuePlayer2;
            public int EnchantPoisonTimePlayer2;
            public bool HasEnchantParalysisPlayer2;
            public int EnchantParalysisValuePlayer2;
            public int EnchantParalysisTimePlayer2;
            public bool HasEnchantRustPlayer2;
            public int EnchantRustValuePlayer2;
            public int EnchantRustTimePlayer2;
            public bool HasRegeneratePlayer2;
            public int RegenerateValuePlayer2;
            public int RegenerateTimePlayer2;
            public bool HasBerserkPlayer2;
            public int BerserkValuePlayer2;
            public int BerserkTimePlayer2;
            public bool HasConcentratePlayer2;
            public int ConcentrateValuePlayer2;
            public int ConcentrateTimePlayer2;
            public bool HasResistPoisonPlayer2;
            public int ResistPoisonValuePlayer2;
            public int ResistPoisonTimePlayer2;
            public bool HasResistParalysisPlayer2;
            public int ResistParalysisValuePlayer2;
            public int ResistParalysisTimePlayer2;
            public bool HasResistFreezePlayer2;
            public int ResistFreezeValuePlayer2;
            public int ResistFreezeTimePlayer2;
            public bool HasResistBurnPlayer2;
            public int ResistBurnValuePlayer2;
            public int ResistBurnTimePlayer2;
            public bool HasResistFeatherPlayer2;
            public int ResistFeatherValuePlayer2;
            public int ResistFeatherTimePlayer2;
            public bool HasResistCursePlayer2;
            public int ResistCurseValuePlayer2;
            public int ResistCurseTimePlayer2;
            public bool HasResistSilencePlayer2;
            public int ResistSilenceValuePlayer2;
            public int ResistSilenceTimePlayer2;
            public bool HasAtkBoostPlayer2;
            public int AtkBoostValuePlayer2;
            public int AtkBoostTimePlayer2;
            public bool HasCutDamagePlayer2;
            public int CutDamageValuePlayer2;
            public int CutDamageTimePlayer2;
            public bool HasBreakBoostPlayer2;
            public int BreakBoostValuePlayer2;
            public int BreakBoostTimePlayer2;
            public bool HasGutsPlayer2;
            public int GutsValuePlayer2;
            public int GutsTimePlayer2;
            public bool HasNoCoolDownPlayer2;
            public int NoCoolDownValuePlayer2;
            public int NoCoolDownTimePlayer2;
            public bool HasCastBoostPlayer2;
            public int CastBoostValuePlayer2;
            public int CastBoostTimePlayer2;
            public bool HasNewBerserkPlayer2;
            public int NewBerserkValuePlayer2;
            public int NewBerserkTimePlayer2;
            /// <summary>
            /// Player 3's status-change block, with the same triple order as players 1 and 2.
            /// </summary>
            public bool HasAgiBoostPlayer3;
            public int AgiBoostValuePlayer3;
            public int AgiBoostTimePlayer3;
            public bool HasHastePlayer3;
            public int HasteValuePlayer3;
            public int HasteTimePlayer3;
            public bool HasInvinciblePlayer3;
            public int InvincibleValuePlayer3;
            public int InvincibleTimePlayer3;
            public bool HasFireBoostPlayer3;
            public int FireBoostValuePlayer3;
            public int FireBoostTimePlayer3;
            public bool HasWaterBoostPlayer3;
            public int WaterBoostValuePlayer3;
            public int WaterBoostTimePlayer3;
            public bool HasEarthBoostPlayer3;
            public int EarthBoostValuePlayer3;
            public int EarthBoostTimePlayer3;
            public bool HasLightBoostPlayer3;
            public int LightBoostValuePlayer3;
            public int LightBoostTimePlayer3;
            public bool HasDarkBoostPlayer3;
            public int DarkBoostValuePlayer3;
            public int DarkBoostTimePlayer3;
            public bool HasFireResistPlayer3;
            public int FireResistValuePlayer3;
            public int FireResistTimePlayer3;
            public bool HasWaterResistPlayer3;
            public int WaterResistValuePlayer3;
            public int WaterResistTimePlayer3;
            public bool HasEarthResistPlayer3;
            public int EarthResistValuePlayer3;
            public int EarthResistTimePlayer3;
            public bool HasLightResistPlayer3;
            public int LightResistValuePlayer3;
            public int LightResistTimePlayer3;
            public bool HasDarkResistPlayer3;
            public int DarkResistValuePlayer3;
            public int DarkResistTimePlayer3;
            public bool HasEnchantPoisonPlayer3;
            public int EnchantPoisonValuePlayer3;
            public int EnchantPoisonTimePlayer3;
            public bool HasEnchantParalysisPlayer3;
            public int EnchantParalysisValuePlayer3;
            public int EnchantParalysisTimePlayer3;
            public bool HasEnchantRustPlayer3;
            public int EnchantRustValuePlayer3;
            public int EnchantRustTimePlayer3;
            public bool HasRegeneratePlayer3;
            public int RegenerateValuePlayer3;
            public int RegenerateTimePlayer3;
            public bool HasBerserkPlayer3;
            public int BerserkValuePlayer3;
            public int BerserkTimePlayer3;
            public bool HasConcentratePlayer3;
            public int ConcentrateValuePlayer3;
            public int ConcentrateTimePlayer3;
            public bool HasResistPoisonPlayer3;
            public int ResistPoisonValuePlayer3;
            public int ResistPoisonTimePlayer3;
            public bool HasResistParalysisPlayer3;
            public int ResistParalysisValuePlayer3;
            public int ResistParalysisTimePlayer3;
            public bool HasResistFreezePlayer3;
            public int ResistFreezeValuePlayer3;
            public int ResistFreezeTimePlayer3;
            public bool HasResistBurnPlayer3;
            public int ResistBurnValuePlayer3;
            public int ResistBurnTimePlayer3;
            public bool HasResistFeatherPlayer3;
            public int ResistFeatherValuePlayer3;
            public int ResistFeatherTimePlayer3;
            public bool HasResistCursePlayer3;
            public int ResistCurseValuePlayer3;
            public int ResistCurseTimePlayer3;
            public bool HasResistSilencePlayer3;
            public int ResistSilenceValuePlayer3;
            public int ResistSilenceTimePlayer3;
            public bool HasAtkBoostPlayer3;
            public int AtkBoostValuePlayer3;
            public int AtkBoostTimePlayer3;
            public bool HasCutDamagePlayer3;
            public int CutDamageValuePlayer3;
            public int CutDamageTimePlayer3;
            public bool HasBreakBoostPlayer3;
            public int BreakBoostValuePlayer3;
            public int BreakBoostTimePlayer3;
            public bool HasGutsPlayer3;
            public int GutsValuePlayer3;
            public int GutsTimePlayer3;
            public bool HasNoCoolDownPlayer3;
            public int NoCoolDownValuePlayer3;
            public int NoCoolDownTimePlayer3;
            public bool HasCastBoostPlayer3;
            public int CastBoostValuePlayer3;
            public int CastBoostTimePlayer3;
            public bool HasNewBerserkPlayer3;
            public int NewBerserkValuePlayer3;
            public int NewBerserkTimePlayer3;
            /// <summary>
            /// Player 4's status-change block, the last of the four.
            /// </summary>
            public bool HasAgiBoostPlayer4;
            public int AgiBoostValuePlayer4;
            public int AgiBoostTimePlayer4;
            public bool HasHastePlayer4;
            public int HasteValuePlayer4;
            public int HasteTimePlayer4;
            public bool HasInvinciblePlayer4;
            public int InvincibleValuePlayer4;
            public int InvincibleTimePlayer4;
            public bool HasFireBoostPlayer4;
            public int FireBoostValuePlayer4;
            public int FireBoostTimePlayer4;
            public bool HasWaterBoostPlayer4;
            public int WaterBoostValuePlayer4;
            public int WaterBoostTimePlayer4;
            public bool HasEarthBoostPlayer4;
            public int EarthBoostValuePlayer4;
            public int EarthBoostTimePlayer4;
            public bool HasLightBoostPlayer4;
            public int LightBoostValuePlayer4;
            public int LightBoostTimePlayer4;
            public bool HasDarkBoostPlayer4;
            public int DarkBoostValuePlayer4;
            public int DarkBoostTimePlayer4;
            public bool HasFireResistPlayer4;
            public int FireResistValuePlayer4;
            public int FireResistTimePlayer4;
            public bool HasWaterResistPlayer4;
            public int WaterResistValuePlayer4;
            public int WaterResistTimePlayer4;
            public bool HasEarthResistPlayer4;
            public int EarthResistValuePlayer4;
            public int EarthResistTimePlayer4;
            public bool HasLightResistPlayer4;
            public int LightResistValuePlayer4;
            public int LightResistTimePlayer4;
            public bool HasDarkResistPlayer4;
            public int DarkResistValuePlayer4;
            public int DarkResistTimePlayer4;
            public bool HasEnchantPoisonPlayer4;
            public int EnchantPoisonValuePlayer4;
            public int EnchantPoisonTimePlayer4;
            public bool HasEnchantParalysisPlayer4;
            public int EnchantParalysisValuePlayer4;
            public int EnchantParalysisTimePlayer4;
            public bool HasEnchantRustPlayer4;
            public int EnchantRustValuePlayer4;
            public int EnchantRustTimePlayer4;
            public bool HasRegeneratePlayer4;
            public int RegenerateValuePlayer4;
            public int RegenerateTimePlayer4;
            public bool HasBerserkPlayer4;
            public int BerserkValuePlayer4;
            public int BerserkTimePlayer4;
            public bool HasConcentratePlayer4;
            public int ConcentrateValuePlayer4;
            public int ConcentrateTimePlayer4;
            public bool HasResistPoisonPlayer4;
            public int ResistPoisonValuePlayer4;
            public int ResistPoisonTimePlayer4;
            public bool HasResistParalysisPlayer4;
            public int ResistParalysisValuePlayer4;
            public int ResistParalysisTimePlayer4;
            public bool HasResistFreezePlayer4;
            public int ResistFreezeValuePlayer4;
            public int ResistFreezeTimePlayer4;
            public bool HasResistBurnPlayer4;
            public int ResistBurnValuePlayer4;
            public int ResistBurnTimePlayer4;
            public bool HasResistFeatherPlayer4;
            public int ResistFeatherValuePlayer4;
            public int ResistFeatherTimePlayer4;
            public bool HasResistCursePlayer4;
            public int ResistCurseValuePlayer4;
            public int ResistCurseTimePlayer4;
            public bool HasResistSilencePlayer4;
            public int ResistSilenceValuePlayer4;
            public int ResistSilenceTimePlayer4;
            public bool HasAtkBoostPlayer4;
            public int AtkBoostValuePlayer4;
            public int AtkBoostTimePlayer4;
            public bool HasCutDamagePlayer4;
            public int CutDamageValuePlayer4;
            public int CutDamageTimePlayer4;
            public bool HasBreakBoostPlayer4;
            public int BreakBoostValuePlayer4;
            public int BreakBoostTimePlayer4;
            public bool HasGutsPlayer4;
            public int GutsValuePlayer4;
            public int GutsTimePlayer4;
            public bool HasNoCoolDownPlayer4;
            public int NoCoolDownValuePlayer4;
            public int NoCoolDownTimePlayer4;
            public bool HasCastBoostPlayer4;
            public int CastBoostValuePlayer4;
            public int CastBoostTimePlayer4;
            public bool HasNewBerserkPlayer4;
            public int NewBerserkValuePlayer4;
            public int NewBerserkTimePlayer4;
            /// <summary>
            /// Status ailments use five fields each: a Has flag, then Time, Stack, Resist and
            /// Count. Each player has seven ailments (Poison, Paralysis, Freeze, Burn, Feather,
            /// Curse and Silence), which is 35 fields per player and 140 in all. These flat flags
            /// are kept apart from the Player array. SetOnHasAilment and GetHasAilment touch only
            /// Player, so setting one kind of flag never changes the other.
            /// </summary>
            public bool HasPoisonPlayer1;
            public int PoisonTimePlayer1;
            public int PoisonStackPlayer1;
            public int PoisonResistPlayer1;
            public int PoisonCountPlayer1;
            public bool HasParalysisPlayer1;
            public int ParalysisTimePlayer1;
            public int ParalysisStackPlayer1;
            public int ParalysisResistPlayer1;
            public int ParalysisCountPlayer1;
            public bool HasFreezePlayer1;
            public int FreezeTimePlayer1;
            public int FreezeStackPlayer1;
            public int FreezeResistPlayer1;
            public int FreezeCountPlayer1;
            public bool HasBurnPlayer1;
            public int BurnTimePlayer1;
            public int BurnStackPlayer1;
            public int BurnResistPlayer1;
            public int BurnCountPlayer1;
            public bool HasFeatherPlayer1;
            public int FeatherTimePlayer1;
            public int FeatherStackPlayer1;
            public int FeatherResistPlayer1;
            public int FeatherCountPlayer1;
            public bool HasCursePlayer1;
            public int CurseTimePlayer1;
            public int CurseStackPlayer1;
            public int CurseResistPlayer1;
            public int CurseCountPlayer1;
            public bool HasSilencePlayer1;
            public int SilenceTimePlayer1;
            public int SilenceStackPlayer1;
            public int SilenceResistPlayer1;
            public int SilenceCountPlayer1;
            /// <summary>
            /// Player 2's ailments, with the same seven ailments and five fields each as Player 1.
            /// </summary>
            public bool HasPoisonPlayer2;
            public int PoisonTimePlayer2;
            public int PoisonStackPlayer2;
            public int PoisonResistPlayer2;
            public int PoisonCountPlayer2;
            public bool HasParalysisPlayer2;
            public int ParalysisTimePlayer2;
            public int ParalysisStackPlayer2;
            public int ParalysisResistPlayer2;
            public int ParalysisCountPlayer2;
            public bool HasFreezePlayer2;
            public int FreezeTimePlayer2;
            public int FreezeStackPlayer2;
            public int FreezeResistPlayer2;
            public int FreezeCountPlayer2;
            public bool HasBurnPlayer2;
            public int BurnTimePlayer2;
            public int BurnStackPlayer2;
            public int BurnResistPlayer2;
            public int BurnCountPlayer2;
            public bool HasFeatherPlayer2;
            public int FeatherTimePlayer2;
            public int FeatherStackPlayer2;
            public int FeatherResistPlayer2;
            public int FeatherCountPlayer2;
            public bool HasCursePlayer2;
            public int CurseTimePlayer2;
            public int CurseStackPlayer2;
            public int CurseResistPlayer2;
            public int CurseCountPlayer2;
            public bool HasSilencePlayer2;
            public int SilenceTimePlayer2;
            public int SilenceStackPlayer2;
            public int SilenceResistPlayer2;
            public int SilenceCountPlayer2;
            /// <summary>
            /// Player 3's ailments, in the same order.
            /// </summary>
            public bool HasPoisonPlayer3;
            public int PoisonTimePlayer3;
            public int PoisonStackPlayer3;
            public int PoisonResistPlayer3;
            public int PoisonCountPlayer3;
            public bool HasParalysisPlayer3;
            public int ParalysisTimePlayer3;
            public int ParalysisStackPlayer3;
            public int ParalysisResistPlayer3;
            public int ParalysisCountPlayer3;
            public bool HasFreezePlayer3;
            public int FreezeTimePlayer3;
            public int FreezeStackPlayer3;
            public int FreezeResistPlayer3;
            public int FreezeCountPlayer3;
            public bool HasBurnPlayer3;
            public int BurnTimePlayer3;
            public int BurnStackPlayer3;
            public int BurnResistPlayer3;
            public int BurnCountPlayer3;
            public bool HasFeatherPlayer3;
            public int FeatherTimePlayer3;
            public int FeatherStackPlayer3;
            public int FeatherResistPlayer3;
            public int FeatherCountPlayer3;
            public bool HasCursePlayer3;
            public int CurseTimePlayer3;
            public int CurseStackPlayer3;
            public int CurseResistPlayer3;
            public int CurseCountPlayer3;
            public bool HasSilencePlayer3;
            public int SilenceTimePlayer3;
            public int SilenceStackPlayer3;
            public int SilenceResistPlayer3;
            public int SilenceCountPlayer3;
            /// <summary>
            /// Player 4's ailments, the last ailment block.
            /// </summary>
            public bool HasPoisonPlayer4;
            public int PoisonTimePlayer4;
            public int PoisonStackPlayer4;
            public int PoisonResistPlayer4;
            public int PoisonCountPlayer4;
            public bool HasParalysisPlayer4;
            public int ParalysisTimePlayer4;
            public int ParalysisStackPlayer4;
            public int ParalysisResistPlayer4;
            public int ParalysisCountPlayer4;
            public bool HasFreezePlayer4;
            public int FreezeTimePlayer4;
            public int FreezeStackPlayer4;
            public int FreezeResistPlayer4;
            public int FreezeCountPlayer4;
            public bool HasBurnPlayer4;
            public int BurnTimePlayer4;
            public int BurnStackPlayer4;
            public int BurnResistPlayer4;
            public int BurnCountPlayer4;
            public bool HasFeatherPlayer4;
            public int FeatherTimePlayer4;
            public int FeatherStackPlayer4;
            public int FeatherResistPlayer4;
            public int FeatherCountPlayer4;
            public bool HasCursePlayer4;
            public int CurseTimePlayer4;
            public int CurseStackPlayer4;
            public int CurseResistPlayer4;
            public int CurseCountPlayer4;
            public bool HasSilencePlayer4;
            public int SilenceTimePlayer4;
            public int SilenceStackPlayer4;
            public int SilenceResistPlayer4;
            public int SilenceCountPlayer4;

            //最新の進行度
            public short LastWave = 1; //続きからの場合のセトウェ数を確認するため、前回終わったセトウェを入れる場所

            /// <summary>
            /// Always four entries: index 0 is player 1 and index 3 is player 4. This initializer
            /// only allocates the slots, leaving them null, and the constructor fills them. After
            /// construction every element is non-null unless other code replaces the array or an
            /// element.
            /// </summary>
            public ReturnSoloBattlePlayerData[] Player = new ReturnSoloBattlePlayerData[4];

            /// <summary>
            /// Field initializers run before this body, so Player already has length 4 when the
            /// loop starts.
            /// </summary>
            public ReturnSoloBattleWaveStartData() 
            {
                // The bound is the literal 4, not Player.Length, so it matches the array size only
                // while both stay at 4.
                for (int i = 0; i < 4; i++)
                {
                    // Each slot gets its own instance, so a status set for one player can't appear
                    // on another through a shared reference.
                    Player[i] = new ReturnSoloBattlePlayerData();
                }
            }

            /// <summary>
            /// Marks an ailment as present for one player by handing it to that player's
            /// ReturnSoloBattlePlayerData. It does not touch the flat HasPoisonPlayer1-style fields
            /// above.
            /// </summary>
            public void SetOnHasAilment(int playerNum, StatusAilment ailment)
            {
                // Guards the 1-based range. Zero, negative numbers and anything from 5 up stop
                // here. Without this check, Player[playerNum - 1] would throw
                // IndexOutOfRangeException.
                if (playerNum < 1 || 4 < playerNum)
                {
                    // Out-of-range numbers are dropped silently, with no exception and no log, so
                    // a wrong player number only shows up later as a status that was never
                    // recorded.
                    return;
                }

                // Shifts the 1-based player number to the 0-based array: playerNum 1 reaches
                // Player[0] and playerNum 4 reaches Player[3].
                Player[playerNum - 1].SetOnHasAilment(ailment);
            }

            /// <summary>
            /// Reads the ailment flag kept in Player for one player, with the same range check and
            /// index shift as SetOnHasAilment.
            /// </summary>
            public bool GetHasAilment(int playerNum, StatusAilment ailment)
            {
                if (playerNum < 1 || 4 < playerNum)
                {
                    // An invalid player number reads as "ailment not present", the same answer a
                    // valid player without the ailment gives, so callers can't tell the two cases
                    // apart from this result.
                    return false;
                }

                return Player[playerNum - 1].GetHasAilment(ailment);
            }

            /// <summary>
            /// Same guard and 1-based mapping as SetOnHasAilment, but for a StatusChanges value.
            /// For example, playerNum 3 delegates to Player[2].
            /// </summary>
            public void SetOnHasChange(int playerNum, StatusChanges change)
            {
                if (playerNum < 1 || 4 < playerNum)
                {
                    // A bad player number is ignored here too, with nothing written anywhere.
                    return;
                }

                Player[playerNum - 1].SetOnHasChange(change);
            }

            /// <summary>
            /// Mirrors GetHasAilment for status changes. Numbers 1 to 4 delegate to
            /// Player[playerNum - 1], and anything else yields false without reading the array.
            /// </summary>
            public bool GetHasChange(int playerNum, StatusChanges change)
            {
                if (playerNum < 1 || 4 < playerNum)
                {
                    return false;
                }

                return Player[playerNum - 1].GetHasChange(change);
            }
        }
        //毎秒刻みのデータ
        public sealed class ReturnSoloBattleEverySecondData : IStorageBaseClass
        {
            public bool IsBattleStarted; //戦闘が始まっているかどうか、時間を教えるポジ

            public int Player1HP;//プレイヤー1のHP
            public int Player2HP; //プレイヤー2のHP
            public int Player3HP; //プレイヤー3のHP
            public int Player4HP; //プレイヤー4のHP

            /// <summary>
            /// The only float in the record. save writes it as 4 bytes, and load must read it with
            /// ReadSingle. ReadInt32 would consume the same 4 bytes but give an unrelated number.
            /// </summary>
            public float ElapsedTime;       //戦闘の経過時間

            public bool IsPlayer1Dead;      //プレイヤー1が死んだかどうか
            public bool IsPlayer2Dead;      //プレイヤー2が死んだかどうか
            public bool IsPlayer3Dead;      //プレイヤー3が死んだかどうか
            public bool IsPlayer4Dead;      //プレイヤー4が死んだかどうか

            /// <summary>
            /// The type stores these counters independently. Nothing here keeps DeathCount,
            /// TotalDeathCount and the four per-player counts consistent with one another; that
            /// depends on whoever assigns them.
            /// </summary>
            public int DeathCount;          //1ウェーブ内での合計死亡回数
            public int TotalDeathCount;     //コンティニューを含めた全体での合計死亡回数
            public int Player1DeathCount; //プレイヤー1の合計死亡数
            public int Player2DeathCount; //プレイヤー2の合計死亡数
            public int Player3DeathCount; //プレイヤー3の合計死亡数
            public int Player4DeathCount; //プレイヤー4の合計死亡数

            public bool IsRareEnemy; //レア敵を倒したかどうか

            public int TotalContinueCount;  //累計コンティニュー回数

            /// <summary>
            /// Writes all 18 fields in declaration order using BinaryWriter's fixed encodings: one
            /// byte per bool, four little-endian bytes per int and four bytes for the float. Six
            /// bools, eleven ints and one float make a fixed 54-byte record: 6 + 44 + 4.
            /// </summary>
            public void save(BinaryWriter writer)
            {
                // This order is the storage format. Adding, removing or reordering a write without
                // the same change in load makes load take later fields from the wrong byte
                // offsets.
                writer.Write(IsBattleStarted);
                writer.Write(Player1HP);
                writer.Write(Player2HP);
                writer.Write(Player3HP);
                writer.Write(Player4HP);
                // The float sits between the four HP ints and the four death flags, so load has to
                // read it at exactly this point.
                writer.Write(ElapsedTime);
                writer.Write(IsPlayer1Dead);
                writer.Write(IsPlayer2Dead);
                writer.Write(IsPlayer3Dead);
                writer.Write(IsPlayer4Dead);
                writer.Write(DeathCount);
                writer.Write(TotalDeathCount);
                writer.Write(Player1DeathCount);
                writer.Write(Player2DeathCount);
                writer.Write(Player3DeathCount);
                writer.Write(Player4DeathCount);
                writer.Write(IsRareEnemy);
                // This is the last field of the record. A field written after it makes the record
                // longer. A stream that ends here before load reaches such a field would make the
                // reader throw EndOfStreamException.
                writer.Write(TotalContinueCount);
            }

            /// <summary>
            /// Overwrites every field from the reader in the order save wrote them. It starts at
            /// the reader's current position and leaves it 54 bytes further on. If the stream ends
            /// early, the failing read throws EndOfStreamException, and fields already read keep
            /// their new values while the rest keep their old ones.
            /// </summary>
            public void load(BinaryReader reader)
            {
                // A bool comes back from one byte, and any nonzero byte reads as true.
                IsBattleStarted = reader.ReadBoolean();
                Player1HP = reader.ReadInt32();
                Player2HP = reader.ReadInt32();
                Player3HP = reader.ReadInt32();
                Player4HP = reader.ReadInt32();
                // Pairs with the single float write in save; the ints before and after it are 4
                // bytes each, as is this value.
                ElapsedTime = reader.ReadSingle();
                IsPlayer1Dead = reader.ReadBoolean();
                IsPlayer2Dead = reader.ReadBoolean();
                IsPlayer3Dead = reader.ReadBoolean();
                IsPlayer4Dead = reader.ReadBoolean();
                DeathCount = reader.ReadInt32();
                TotalDeathCount = reader.ReadInt32();
                Player1DeathCount = reader.ReadInt32();
                Player2DeathCount = reader.ReadInt32();
                Player3DeathCount = reader.ReadInt32();
                Player4DeathCount = reader.ReadInt32();
                IsRareEnemy = reader.ReadBoolean();
                // The final read; after it the reader sits just past this record, ready for
                // whatever the stream holds next.
                TotalContinueCount = reader.ReadInt32();
            }
        }
    }
}
