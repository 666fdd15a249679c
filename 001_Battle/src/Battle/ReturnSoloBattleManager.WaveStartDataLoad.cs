/*
 * Restores the saved snapshot a resumed solo battle needs at the start of a wave, by reading a
 * fixed sequence of values from a BinaryReader straight into this object's members. The stream has
 * no field names, lengths or version tag, so the meaning of every byte comes only from the order
 * of the reads here, and the writer that produced the data must emit exactly the same sequence and
 * types. Reads run from wave and gauge data through per-player skill timers, named buff and
 * ailment fields and weapon data, and end with two loops that fill each player's Ailment and
 * Change arrays. Those arrays are never created here: the Player entries and their arrays must
 * already be sized as they were when the data was written. The reader is only read from, never
 * closed, so the caller owns it and its position afterwards.
 */
using System.IO;

namespace Battle
{
    public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
    {
        #region 中断再開ソロバトル ウェーブ開始時セーブデータ

        /// <summary>
        /// 中断再開ソロバトルのウェーブ開始時に使うセーブデータ
        /// </summary>
        public sealed partial class ReturnSoloBattleWaveStartData : IStorageBaseClass
        {
            /// <summary>
            /// データを読み込む
            /// </summary>
            public void load(BinaryReader reader)
            {
                // Lastwaveの保存
                LastWave = reader.ReadInt16();

                // ゲージ量のセーブ
                UltGaugePlayer1 = reader.ReadInt32();
                // Offsets in these comments are counted from where this method starts reading.
                // LastWave was read with ReadInt16 and used 2 bytes, so player 1's gauge sits at
                // offset 2 and player 2's at offset 6. All four gauges are read as Int32 in player
                // order, 4 bytes each.
                UltGaugePlayer2 = reader.ReadInt32();
                // Player 3's gauge is at offset 10 and player 4's at offset 14. The soul crystal
                // count therefore starts at offset 18.
                UltGaugePlayer3 = reader.ReadInt32();
                UltGaugePlayer4 = reader.ReadInt32();

				//ソウルクリスタルの使用済みの数のセーブ
				SoulCrystalCount = reader.ReadInt32();

                //レア度別アイテムの使用済みの数のセーブ
                Rarity1ItemCount = reader.ReadInt32();
                // The three rarity counts follow the soul crystal count at offsets 22, 26 and 30,
                // always from rarity 1 to rarity 3. BinaryReader reads each Int32 as four
                // little-endian bytes, so the writer must use the same byte order.
                Rarity2ItemCount = reader.ReadInt32();
                Rarity3ItemCount = reader.ReadInt32();

                // 技・ジョブスキル残り再使用時間のセーブ
                Hissatsu1RemainRecastTimePlayer1 = reader.ReadInt32();
                // The recast times are grouped by player: four Hissatsu timers followed by the job
                // skill timer, five Int32 values or 20 bytes per player. Player 1's Hissatsu1 is
                // at offset 34 and Hissatsu2 at 38, and the job skill value at 50 ends player 1's
                // group.
                Hissatsu2RemainRecastTimePlayer1 = reader.ReadInt32();
                Hissatsu3RemainRecastTimePlayer1 = reader.ReadInt32();
                Hissatsu4RemainRecastTimePlayer1 = reader.ReadInt32();
                JobSkillRemainRecastTimePlayer1 = reader.ReadInt32();
                // Player 2's five recast values begin 20 bytes after player 1's, at offset 54, and
                // keep the same Hissatsu1 to Hissatsu4 then job skill order.
                Hissatsu1RemainRecastTimePlayer2 = reader.ReadInt32();
                Hissatsu2RemainRecastTimePlayer2 = reader.ReadInt32();
                Hissatsu3RemainRecastTimePlayer2 = reader.ReadInt32();
                Hissatsu4RemainRecastTimePlayer2 = reader.ReadInt32();
                JobSkillRemainRecastTimePlayer2 = reader.ReadInt32();
                // Player 3's recast group starts at offset 74 and player 4's at 94. The whole
                // recast section spans 4 × 20 = 80 bytes and ends at offset 114.
                Hissatsu1RemainRecastTimePlayer3 = reader.ReadInt32();
                Hissatsu2RemainRecastTimePlayer3 = reader.ReadInt32();
                Hissatsu3RemainRecastTimePlayer3 = reader.ReadInt32();
                Hissatsu4RemainRecastTimePlayer3 = reader.ReadInt32();
                JobSkillRemainRecastTimePlayer3 = reader.ReadInt32();
                // Player 4 is the last recast group. The buff section that follows starts
                // immediately after it, with no marker or padding between sections.
                Hissatsu1RemainRecastTimePlayer4 = reader.ReadInt32();
                Hissatsu2RemainRecastTimePlayer4 = reader.ReadInt32();
                Hissatsu3RemainRecastTimePlayer4 = reader.ReadInt32();
                Hissatsu4RemainRecastTimePlayer4 = reader.ReadInt32();
                JobSkillRemainRecastTimePlayer4 = reader.ReadInt32();

                // 攻撃速度強化 HP回復効果強化 完全無敵付与 属性攻撃強化
                // ガード効果強化 魅惑ナイフ効果付与「連」 属性効果無効 回復効果反転
                // HP吸収効果付与 迷彩効果付与 自動回復付与 バーサーク付与
                HasAgiBoostPlayer1 = reader.ReadBoolean();
                // Each buff is stored as a triple: a ReadBoolean flag of 1 byte (any nonzero byte
                // reads as true), then a value and a remaining time as Int32. That makes 9 bytes
                // per buff, unaligned. Player 1's AgiBoost flag is at offset 114, this value at
                // 115 and its time at 119, so the Haste flag starts at 123.
                AgiBoostValuePlayer1 = reader.ReadInt32();
                AgiBoostTimePlayer1 = reader.ReadInt32();
                // The value and time of every triple are read whether the flag is true or false.
                // The writer must therefore emit both integers even for an inactive buff, or every
                // later field would be read from the wrong bytes.
                HasHastePlayer1 = reader.ReadBoolean();
                HasteValuePlayer1 = reader.ReadInt32();
                HasteTimePlayer1 = reader.ReadInt32();
                // Invincible keeps the same three-part layout as the buffs before it: flag, then
                // value, then time.
                HasInvinciblePlayer1 = reader.ReadBoolean();
                InvincibleValuePlayer1 = reader.ReadInt32();
                InvincibleTimePlayer1 = reader.ReadInt32();
                // The elemental boosts come in the order Fire, Water, Earth, Light, Dark. The
                // resistances below repeat that same element order.
                HasFireBoostPlayer1 = reader.ReadBoolean();
                FireBoostValuePlayer1 = reader.ReadInt32();
                FireBoostTimePlayer1 = reader.ReadInt32();
                HasWaterBoostPlayer1 = reader.ReadBoolean();
                WaterBoostValuePlayer1 = reader.ReadInt32();
                WaterBoostTimePlayer1 = reader.ReadInt32();
                HasEarthBoostPlayer1 = reader.ReadBoolean();
                EarthBoostValuePlayer1 = reader.ReadInt32();
                EarthBoostTimePlayer1 = reader.ReadInt32();
                HasLightBoostPlayer1 = reader.ReadBoolean();
                LightBoostValuePlayer1 = reader.ReadInt32();
                LightBoostTimePlayer1 = reader.ReadInt32();
                HasDarkBoostPlayer1 = reader.ReadBoolean();
                DarkBoostValuePlayer1 = reader.ReadInt32();
                DarkBoostTimePlayer1 = reader.ReadInt32();
                // The five elemental resistances follow the boosts and keep the Fire, Water,
                // Earth, Light, Dark order. Each is again a 9-byte flag, value and time triple.
                HasFireResistPlayer1 = reader.ReadBoolean();
                FireResistValuePlayer1 = reader.ReadInt32();
                FireResistTimePlayer1 = reader.ReadInt32();
                HasWaterResistPlayer1 = reader.ReadBoolean();
                WaterResistValuePlayer1 = reader.ReadInt32();
                WaterResistTimePlayer1 = reader.ReadInt32();
                HasEarthResistPlayer1 = reader.ReadBoolean();
                EarthResistValuePlayer1 = reader.ReadInt32();
                EarthResistTimePlayer1 = reader.ReadInt32();
                HasLightResistPlayer1 = reader.ReadBoolean();
                LightResistValuePlayer1 = reader.ReadInt32();
                LightResistTimePlayer1 = reader.ReadInt32();
                HasDarkResistPlayer1 = reader.ReadBoolean();
                DarkResistValuePlayer1 = reader.ReadInt32();
                DarkResistTimePlayer1 = reader.ReadInt32();
                // Three enchant buffs follow in the order Poison, Paralysis, Rust, each with the
                // same triple layout.
                HasEnchantPoisonPlayer1 = reader.ReadBoolean();
                EnchantPoisonValuePlayer1 = reader.ReadInt32();
                EnchantPoisonTimePlayer1 = reader.ReadInt32();
                HasEnchantParalysisPlayer1 = reader.ReadBoolean();
                EnchantParalysisValuePlayer1 = reader.ReadInt32();
                EnchantParalysisTimePlayer1 = reader.ReadInt32();
                HasEnchantRustPlayer1 = reader.ReadBoolean();
                EnchantRustValuePlayer1 = reader.ReadInt32();
                EnchantRustTimePlayer1 = reader.ReadInt32();
                // Regenerate, Berserk and Concentrate close player 1's buff group. The group holds
                // 19 triples, or 19 × 9 = 171 bytes per player.
                HasRegeneratePlayer1 = reader.ReadBoolean();
                RegenerateValuePlayer1 = reader.ReadInt32();
                RegenerateTimePlayer1 = reader.ReadInt32();
                HasBerserkPlayer1 = reader.ReadBoolean();
                BerserkValuePlayer1 = reader.ReadInt32();
                BerserkTimePlayer1 = reader.ReadInt32();
                HasConcentratePlayer1 = reader.ReadBoolean();
                ConcentrateValuePlayer1 = reader.ReadInt32();
                ConcentrateTimePlayer1 = reader.ReadInt32();
                // Player 2's buff group repeats player 1's 19-effect sequence in the same order.
                // It starts 171 bytes after offset 114, at offset 285.
                HasAgiBoostPlayer2 = reader.ReadBoolean();
                AgiBoostValuePlayer2 = reader.ReadInt32();
                AgiBoostTimePlayer2 = reader.ReadInt32();
                HasHastePlayer2 = reader.ReadBoolean();
                HasteValuePlayer2 = reader.ReadInt32();
                HasteTimePlayer2 = reader.ReadInt32();
                HasInvinciblePlayer2 = reader.ReadBoolean();
                InvincibleValuePlayer2 = reader.ReadInt32();
                InvincibleTimePlayer2 = reader.ReadInt32();
                HasFireBoostPlayer2 = reader.ReadBoolean();
                FireBoostValuePlayer2 = reader.ReadInt32();
                FireBoostTimePlayer2 = reader.ReadInt32();
                HasWaterBoostPlayer2 = reader.ReadBoolean();
                WaterBoostValuePlayer2 = reader.ReadInt32();
                WaterBoostTimePlayer2 = reader.ReadInt32();
                HasEarthBoostPlayer2 = reader.ReadBoolean();
                EarthBoostValuePlayer2 = reader.ReadInt32();
                EarthBoostTimePlayer2 = reader.ReadInt32();
                HasLightBoostPlayer2 = reader.ReadBoolean();
                LightBoostValuePlayer2 = reader.ReadInt32();
                LightBoostTimePlayer2 = reader.ReadInt32();
                HasDarkBoostPlayer2 = reader.ReadBoolean();
                DarkBoostValuePlayer2 = reader.ReadInt32();
                DarkBoostTimePlayer2 = reader.ReadInt32();
                HasFireResistPlayer2 = reader.ReadBoolean();
                FireResistValuePlayer2 = reader.ReadInt32();
                FireResistTimePlayer2 = reader.ReadInt32();
                HasWaterResistPlayer2 = reader.ReadBoolean();
                WaterResistValuePlayer2 = reader.ReadInt32();
                WaterResistTimePlayer2 = reader.ReadInt32();
                HasEarthResistPlayer2 = reader.ReadBoolean();
                EarthResistValuePlayer2 = reader.ReadInt32();
                EarthResistTimePlayer2 = reader.ReadInt32();
                HasLightResistPlayer2 = reader.ReadBoolean();
                LightResistValuePlayer2 = reader.ReadInt32();
                LightResistTimePlayer2 = reader.ReadInt32();
                HasDarkResistPlayer2 = reader.ReadBoolean();
                DarkResistValuePlayer2 = reader.ReadInt32();
                DarkResistTimePlayer2 = reader.ReadInt32();
                HasEnchantPoisonPlayer2 = reader.ReadBoolean();
                EnchantPoisonValuePlayer2 = reader.ReadInt32();
                EnchantPoisonTimePlayer2 = reader.ReadInt32();
                HasEnchantParalysisPlayer2 = reader.ReadBoolean();
                EnchantParalysisValuePlayer2 = reader.ReadInt32();
                EnchantParalysisTimePlayer2 = reader.ReadInt32();
                HasEnchantRustPlayer2 = reader.ReadBoolean();
                EnchantRustValuePlayer2 = reader.ReadInt32();
                EnchantRustTimePlayer2 = reader.ReadInt32();
                HasRegeneratePlayer2 = reader.ReadBoolean();
                RegenerateValuePlayer2 = reader.ReadInt32();
                RegenerateTimePlayer2 = reader.ReadInt32();
                HasBerserkPlayer2 = reader.ReadBoolean();
                BerserkValuePlayer2 = reader.ReadInt32();
                BerserkTimePlayer2 = reader.ReadInt32();
                HasConcentratePlayer2 = reader.ReadBoolean();
                ConcentrateValuePlayer2 = reader.ReadInt32();
                ConcentrateTimePlayer2 = reader.ReadInt32();
                // Player 3's buff group starts at offset 456, with the same effect order.
                HasAgiBoostPlayer3 = reader.ReadBoolean();
                AgiBoostValuePlayer3 = reader.ReadInt32();
                AgiBoostTimePlayer3 = reader.ReadInt32();
                HasHastePlayer3 = reader.ReadBoolean();
                HasteValuePlayer3 = reader.ReadInt32();
                HasteTimePlayer3 = reader.ReadInt32();
                HasInvinciblePlayer3 = reader.ReadBoolean();
                InvincibleValuePlayer3 = reader.ReadInt32();
                InvincibleTimePlayer3 = reader.ReadInt32();
                HasFireBoostPlayer3 = reader.ReadBoolean();
                FireBoostValuePlayer3 = reader.ReadInt32();
                FireBoostTimePlayer3 = reader.ReadInt32();
                HasWaterBoostPlayer3 = reader.ReadBoolean();
                WaterBoostValuePlayer3 = reader.ReadInt32();
                WaterBoostTimePlayer3 = reader.ReadInt32();
                HasEarthBoostPlayer3 = reader.ReadBoolean();
                EarthBoostValuePlayer3 = reader.ReadInt32();
                EarthBoostTimePlayer3 = reader.ReadInt32();
                HasLightBoostPlayer3 = reader.ReadBoolean();
                LightBoostValuePlayer3 = reader.ReadInt32();
                LightBoostTimePlayer3 = reader.ReadInt32();
                HasDarkBoostPlayer3 = reader.ReadBoolean();
                DarkBoostValuePlayer3 = reader.ReadInt32();
                DarkBoostTimePlayer3 = reader.ReadInt32();
                HasFireResistPlayer3 = reader.ReadBoolean();
                FireResistValuePlayer3 = reader.ReadInt32();
                FireResistTimePlayer3 = reader.ReadInt32();
                HasWaterResistPlayer3 = reader.ReadBoolean();
                WaterResistValuePlayer3 = reader.ReadInt32();
                WaterResistTimePlayer3 = reader.ReadInt32();
                HasEarthResistPlayer3 = reader.ReadBoolean();
                EarthResistValuePlayer3 = reader.ReadInt32();
                EarthResistTimePlayer3 = reader.ReadInt32();
                HasLightResistPlayer3 = reader.ReadBoolean();
                LightResistValuePlayer3 = reader.ReadInt32();
                LightResistTimePlayer3 = reader.ReadInt32();
                HasDarkResistPlayer3 = reader.ReadBoolean();
                DarkResistValuePlayer3 = reader.ReadInt32();
                DarkResistTimePlayer3 = reader.ReadInt32();
                HasEnchantPoisonPlayer3 = reader.ReadBoolean();
                EnchantPoisonValuePlayer3 = reader.ReadInt32();
                EnchantPoisonTimePlayer3 = reader.ReadInt32();
                HasEnchantParalysisPlayer3 = reader.ReadBoolean();
                EnchantParalysisValuePlayer3 = reader.ReadInt32();
                EnchantParalysisTimePlayer3 = reader.ReadInt32();
                HasEnchantRustPlayer3 = reader.ReadBoolean();
                EnchantRustValuePlayer3 = reader.ReadInt32();
                EnchantRustTimePlayer3 = reader.ReadInt32();
                HasRegeneratePlayer3 = reader.ReadBoolean();
                RegenerateValuePlayer3 = reader.ReadInt32();
                RegenerateTimePlayer3 = reader.ReadInt32();
                HasBerserkPlayer3 = reader.ReadBoolean();
                BerserkValuePlayer3 = reader.ReadInt32();
                BerserkTimePlayer3 = reader.ReadInt32();
                HasConcentratePlayer3 = reader.ReadBoolean();
                ConcentrateValuePlayer3 = reader.ReadInt32();
                ConcentrateTimePlayer3 = reader.ReadInt32();
                // Player 4's buff group starts at offset 627. The buff section covers 4 × 171 =
                // 684 bytes and ends at offset 798, where the ailment section begins.
                HasAgiBoostPlayer4 = reader.ReadBoolean();
                AgiBoostValuePlayer4 = reader.ReadInt32();
                AgiBoostTimePlayer4 = reader.ReadInt32();
                HasHastePlayer4 = reader.ReadBoolean();
                HasteValuePlayer4 = reader.ReadInt32();
                HasteTimePlayer4 = reader.ReadInt32();
                HasInvinciblePlayer4 = reader.ReadBoolean();
                InvincibleValuePlayer4 = reader.ReadInt32();
                InvincibleTimePlayer4 = reader.ReadInt32();
                HasFireBoostPlayer4 = reader.ReadBoolean();
                FireBoostValuePlayer4 = reader.ReadInt32();
                FireBoostTimePlayer4 = reader.ReadInt32();
                HasWaterBoostPlayer4 = reader.ReadBoolean();
                WaterBoostValuePlayer4 = reader.ReadInt32();
                WaterBoostTimePlayer4 = reader.ReadInt32();
                HasEarthBoostPlayer4 = reader.ReadBoolean();
                EarthBoostValuePlayer4 = reader.ReadInt32();
                EarthBoostTimePlayer4 = reader.ReadInt32();
                HasLightBoostPlayer4 = reader.ReadBoolean();
                LightBoostValuePlayer4 = reader.ReadInt32();
                LightBoostTimePlayer4 = reader.ReadInt32();
                HasDarkBoostPlayer4 = reader.ReadBoolean();
                DarkBoostValuePlayer4 = reader.ReadInt32();
                DarkBoostTimePlayer4 = reader.ReadInt32();
                HasFireResistPlayer4 = reader.ReadBoolean();
                FireResistValuePlayer4 = reader.ReadInt32();
                FireResistTimePlayer4 = reader.ReadInt32();
                HasWaterResistPlayer4 = reader.ReadBoolean();
                WaterResistValuePlayer4 = reader.ReadInt32();
                WaterResistTimePlayer4 = reader.ReadInt32();
                HasEarthResistPlayer4 = reader.ReadBoolean();
                EarthResistValuePlayer4 = reader.ReadInt32();
                EarthResistTimePlayer4 = reader.ReadInt32();
                HasLightResistPlayer4 = reader.ReadBoolean();
                LightResistValuePlayer4 = reader.ReadInt32();
                LightResistTimePlayer4 = reader.ReadInt32();
                HasDarkResistPlayer4 = reader.ReadBoolean();
                DarkResistValuePlayer4 = reader.ReadInt32();
                DarkResistTimePlayer4 = reader.ReadInt32();
                HasEnchantPoisonPlayer4 = reader.ReadBoolean();
                EnchantPoisonValuePlayer4 = reader.ReadInt32();
                EnchantPoisonTimePlayer4 = reader.ReadInt32();
                HasEnchantParalysisPlayer4 = reader.ReadBoolean();
                EnchantParalysisValuePlayer4 = reader.ReadInt32();
                EnchantParalysisTimePlayer4 = reader.ReadInt32();
                HasEnchantRustPlayer4 = reader.ReadBoolean();
                EnchantRustValuePlayer4 = reader.ReadInt32();
                EnchantRustTimePlayer4 = reader.ReadInt32();
                HasRegeneratePlayer4 = reader.ReadBoolean();
                RegenerateValuePlayer4 = reader.ReadInt32();
                RegenerateTimePlayer4 = reader.ReadInt32();
                HasBerserkPlayer4 = reader.ReadBoolean();
                BerserkValuePlayer4 = reader.ReadInt32();
                BerserkTimePlayer4 = reader.ReadInt32();
                HasConcentratePlayer4 = reader.ReadBoolean();
                ConcentrateValuePlayer4 = reader.ReadInt32();
                ConcentrateTimePlayer4 = reader.ReadInt32();

                // 毒 麻痺 凍結 呪い 沈黙 付与
                HasPoisonPlayer1 = reader.ReadBoolean();
                // Each ailment is a flag followed by four Int32 values, in the order Time, Stack,
                // Resist, Count, which makes 17 bytes. Player 1's Poison flag is at offset 798 and
                // this Time value at 799.
                PoisonTimePlayer1 = reader.ReadInt32();
                PoisonStackPlayer1 = reader.ReadInt32();
                PoisonResistPlayer1 = reader.ReadInt32();
                PoisonCountPlayer1 = reader.ReadInt32();
                // Paralysis uses the same five-value layout. The seven ailments per player come in
                // the order Poison, Paralysis, Freeze, Burn, Feather, Curse, Silence, which is 7 ×
                // 17 = 119 bytes per player.
                HasParalysisPlayer1 = reader.ReadBoolean();
                ParalysisTimePlayer1 = reader.ReadInt32();
                ParalysisStackPlayer1 = reader.ReadInt32();
                ParalysisResistPlayer1 = reader.ReadInt32();
                ParalysisCountPlayer1 = reader.ReadInt32();
                HasFreezePlayer1 = reader.ReadBoolean();
                FreezeTimePlayer1 = reader.ReadInt32();
                FreezeStackPlayer1 = reader.ReadInt32();
                FreezeResistPlayer1 = reader.ReadInt32();
                FreezeCountPlayer1 = reader.ReadInt32();
                // Burn comes fourth among the ailments and sits between Freeze and Feather. That
                // position must be kept wherever the layout is written.
                HasBurnPlayer1 = reader.ReadBoolean();
                BurnTimePlayer1 = reader.ReadInt32();
                BurnStackPlayer1 = reader.ReadInt32();
                BurnResistPlayer1 = reader.ReadInt32();
                BurnCountPlayer1 = reader.ReadInt32();
                HasFeatherPlayer1 = reader.ReadBoolean();
                FeatherTimePlayer1 = reader.ReadInt32();
                FeatherStackPlayer1 = reader.ReadInt32();
                FeatherResistPlayer1 = reader.ReadInt32();
                FeatherCountPlayer1 = reader.ReadInt32();
                HasCursePlayer1 = reader.ReadBoolean();
                CurseTimePlayer1 = reader.ReadInt32();
                CurseStackPlayer1 = reader.ReadInt32();
                CurseResistPlayer1 = reader.ReadInt32();
                CurseCountPlayer1 = reader.ReadInt32();
                // Silence is the last ailment in player 1's group, which ends at offset 917.
                HasSilencePlayer1 = reader.ReadBoolean();
                SilenceTimePlayer1 = reader.ReadInt32();
                SilenceStackPlayer1 = reader.ReadInt32();
                SilenceResistPlayer1 = reader.ReadInt32();
                SilenceCountPlayer1 = reader.ReadInt32();
                // Player 2's ailment group starts at offset 917 (798 + 119), with the same seven
                // ailments in the same order.
                HasPoisonPlayer2 = reader.ReadBoolean();
                PoisonTimePlayer2 = reader.ReadInt32();
                PoisonStackPlayer2 = reader.ReadInt32();
                PoisonResistPlayer2 = reader.ReadInt32();
                PoisonCountPlayer2 = reader.ReadInt32();
                HasParalysisPlayer2 = reader.ReadBoolean();
                ParalysisTimePlayer2 = reader.ReadInt32();
                ParalysisStackPlayer2 = reader.ReadInt32();
                ParalysisResistPlayer2 = reader.ReadInt32();
                ParalysisCountPlayer2 = reader.ReadInt32();
                HasFreezePlayer2 = reader.ReadBoolean();
                FreezeTimePlayer2 = reader.ReadInt32();
                FreezeStackPlayer2 = reader.ReadInt32();
                FreezeResistPlayer2 = reader.ReadInt32();
                FreezeCountPlayer2 = reader.ReadInt32();
                HasBurnPlayer2 = reader.ReadBoolean();
                BurnTimePlayer2 = reader.ReadInt32();
                BurnStackPlayer2 = reader.ReadInt32();
                BurnResistPlayer2 = reader.ReadInt32();
                BurnCountPlayer2 = reader.ReadInt32();
                HasFeatherPlayer2 = reader.ReadBoolean();
                FeatherTimePlayer2 = reader.ReadInt32();
                FeatherStackPlayer2 = reader.ReadInt32();
                FeatherResistPlayer2 = reader.ReadInt32();
                FeatherCountPlayer2 = reader.ReadInt32();
                HasCursePlayer2 = reader.ReadBoolean();
                CurseTimePlayer2 = reader.ReadInt32();
                CurseStackPlayer2 = reader.ReadInt32();
                CurseResistPlayer2 = reader.ReadInt32();
                CurseCountPlayer2 = reader.ReadInt32();
                HasSilencePlayer2 = reader.ReadBoolean();
                SilenceTimePlayer2 = reader.ReadInt32();
                SilenceStackPlayer2 = reader.ReadInt32();
                SilenceResistPlayer2 = reader.ReadInt32();
                SilenceCountPlayer2 = reader.ReadInt32();
                // Player 3's ailment group starts at offset 1036.
                HasPoisonPlayer3 = reader.ReadBoolean();
                PoisonTimePlayer3 = reader.ReadInt32();
                PoisonStackPlayer3 = reader.ReadInt32();
                PoisonResistPlayer3 = reader.ReadInt32();
                PoisonCountPlayer3 = reader.ReadInt32();
                HasParalysisPlayer3 = reader.ReadBoolean();
                ParalysisTimePlayer3 = reader.ReadInt32();
                ParalysisStackPlayer3 = reader.ReadInt32();
                ParalysisResistPlayer3 = reader.ReadInt32();
                ParalysisCountPlayer3 = reader.ReadInt32();
                HasFreezePlayer3 = reader.ReadBoolean();
                FreezeTimePlayer3 = reader.ReadInt32();
                FreezeStackPlayer3 = reader.ReadInt32();
                FreezeResistPlayer3 = reader.ReadInt32();
                FreezeCountPlayer3 = reader.ReadInt32();
                HasBurnPlayer3 = reader.ReadBoolean();
                BurnTimePlayer3 = reader.ReadInt32();
                BurnStackPlayer3 = reader.ReadInt32();
                BurnResistPlayer3 = reader.ReadInt32();
                BurnCountPlayer3 = reader.ReadInt32();
                HasFeatherPlayer3 = reader.ReadBoolean();
                FeatherTimePlayer3 = reader.ReadInt32();
                FeatherStackPlayer3 = reader.ReadInt32();
                FeatherResistPlayer3 = reader.ReadInt32();
                FeatherCountPlayer3 = reader.ReadInt32();
                HasCursePlayer3 = reader.ReadBoolean();
                CurseTimePlayer3 = reader.ReadInt32();
                CurseStackPlayer3 = reader.ReadInt32();
                CurseResistPlayer3 = reader.ReadInt32();
                CurseCountPlayer3 = reader.ReadInt32();
                HasSilencePlayer3 = reader.ReadBoolean();
                SilenceTimePlayer3 = reader.ReadInt32();
                SilenceStackPlayer3 = reader.ReadInt32();
                SilenceResistPlayer3 = reader.ReadInt32();
                SilenceCountPlayer3 = reader.ReadInt32();
                // Player 4's ailment group starts at offset 1155. The ailment section spans 4 ×
                // 119 = 476 bytes and ends at offset 1274.
                HasPoisonPlayer4 = reader.ReadBoolean();
                PoisonTimePlayer4 = reader.ReadInt32();
                PoisonStackPlayer4 = reader.ReadInt32();
                PoisonResistPlayer4 = reader.ReadInt32();
                PoisonCountPlayer4 = reader.ReadInt32();
                HasParalysisPlayer4 = reader.ReadBoolean();
                ParalysisTimePlayer4 = reader.ReadInt32();
                ParalysisStackPlayer4 = reader.ReadInt32();
                ParalysisResistPlayer4 = reader.ReadInt32();
                ParalysisCountPlayer4 = reader.ReadInt32();
                HasFreezePlayer4 = reader.ReadBoolean();
                FreezeTimePlayer4 = reader.ReadInt32();
                FreezeStackPlayer4 = reader.ReadInt32();
                FreezeResistPlayer4 = reader.ReadInt32();
                FreezeCountPlayer4 = reader.ReadInt32();
                HasBurnPlayer4 = reader.ReadBoolean();
                BurnTimePlayer4 = reader.ReadInt32();
                BurnStackPlayer4 = reader.ReadInt32();
                BurnResistPlayer4 = reader.ReadInt32();
                BurnCountPlayer4 = reader.ReadInt32();
                HasFeatherPlayer4 = reader.ReadBoolean();
                FeatherTimePlayer4 = reader.ReadInt32();
                FeatherStackPlayer4 = reader.ReadInt32();
                FeatherResistPlayer4 = reader.ReadInt32();
                FeatherCountPlayer4 = reader.ReadInt32();
                HasCursePlayer4 = reader.ReadBoolean();
                CurseTimePlayer4 = reader.ReadInt32();
                CurseStackPlayer4 = reader.ReadInt32();
                CurseResistPlayer4 = reader.ReadInt32();
                CurseCountPlayer4 = reader.ReadInt32();
                HasSilencePlayer4 = reader.ReadBoolean();
                SilenceTimePlayer4 = reader.ReadInt32();
                SilenceStackPlayer4 = reader.ReadInt32();
                SilenceResistPlayer4 = reader.ReadInt32();
                SilenceCountPlayer4 = reader.ReadInt32();

                // 武器スキル残り再使用時間、残チャージ数のセーブ
                WeaponSkillRemainRecastTimePlayer1 = reader.ReadInt32();
                // The weapon data is a pair of Int32 values per player: the remaining recast time,
                // then the remaining charge count. Player 1's recast time is at offset 1274 and
                // this count at 1278.
                WeaponRemainNumPlayer1 = reader.ReadInt32();
                // Player 2's pair begins at offset 1282, player 3's at 1290 and player 4's at
                // 1298. The 32-byte weapon section ends at offset 1306.
                WeaponSkillRemainRecastTimePlayer2 = reader.ReadInt32();
                WeaponRemainNumPlayer2 = reader.ReadInt32();
                WeaponSkillRemainRecastTimePlayer3 = reader.ReadInt32();
                WeaponRemainNumPlayer3 = reader.ReadInt32();
                WeaponSkillRemainRecastTimePlayer4 = reader.ReadInt32();
                WeaponRemainNumPlayer4 = reader.ReadInt32();

                // ブレイク強化 根性効果付与 再使用時間ゼロ 詠唱速度強化 バーサーク強化
                // 毒異常重減 麻痺異常重減 凍結異常重減 火傷異常重減 羽化異常重減 呪い異常重減 沈黙異常重減
                // 攻撃補正 与ダメージ軽減
                HasBreakBoostPlayer1 = reader.ReadBoolean();
                // This block is ordered by player: each player's BreakBoost triple is followed
                // directly by their Guts triple, 18 bytes per player. Player 1's BreakBoost flag
                // is at offset 1306, so this value is at 1307 and the Guts flag at 1315.
                BreakBoostValuePlayer1 = reader.ReadInt32();
                BreakBoostTimePlayer1 = reader.ReadInt32();
                HasGutsPlayer1 = reader.ReadBoolean();
                GutsValuePlayer1 = reader.ReadInt32();
                GutsTimePlayer1 = reader.ReadInt32();
                // Player 2's BreakBoost and Guts pair starts at offset 1324, player 3's at 1342
                // and player 4's at 1360. The block ends at offset 1378.
                HasBreakBoostPlayer2 = reader.ReadBoolean();
                BreakBoostValuePlayer2 = reader.ReadInt32();
                BreakBoostTimePlayer2 = reader.ReadInt32();
                HasGutsPlayer2 = reader.ReadBoolean();
                GutsValuePlayer2 = reader.ReadInt32();
                GutsTimePlayer2 = reader.ReadInt32();
                HasBreakBoostPlayer3 = reader.ReadBoolean();
                BreakBoostValuePlayer3 = reader.ReadInt32();
                BreakBoostTimePlayer3 = reader.ReadInt32();
                HasGutsPlayer3 = reader.ReadBoolean();
                GutsValuePlayer3 = reader.ReadInt32();
                GutsTimePlayer3 = reader.ReadInt32();
                HasBreakBoostPlayer4 = reader.ReadBoolean();
                BreakBoostValuePlayer4 = reader.ReadInt32();
                BreakBoostTimePlayer4 = reader.ReadInt32();
                HasGutsPlayer4 = reader.ReadBoolean();
                GutsValuePlayer4 = reader.ReadInt32();
                GutsTimePlayer4 = reader.ReadInt32();

                // From here the order switches to effect first: all four players' NoCoolDown
                // triples, then all four CastBoost triples, then all four NewBerserk triples. This
                // differs from the player-first order just above. Player 1's NoCoolDown flag is at
                // offset 1378 and player 2's at 1387.
                HasNoCoolDownPlayer1 = reader.ReadBoolean();
                NoCoolDownValuePlayer1 = reader.ReadInt32();
                NoCoolDownTimePlayer1 = reader.ReadInt32();
                // Each player's NoCoolDown triple is 9 bytes, so player 2's flag is at offset
                // 1387, player 3's at 1396 and player 4's at 1405.
                HasNoCoolDownPlayer2 = reader.ReadBoolean();
                NoCoolDownValuePlayer2 = reader.ReadInt32();
                NoCoolDownTimePlayer2 = reader.ReadInt32();
                HasNoCoolDownPlayer3 = reader.ReadBoolean();
                NoCoolDownValuePlayer3 = reader.ReadInt32();
                NoCoolDownTimePlayer3 = reader.ReadInt32();
                HasNoCoolDownPlayer4 = reader.ReadBoolean();
                NoCoolDownValuePlayer4 = reader.ReadInt32();
                NoCoolDownTimePlayer4 = reader.ReadInt32();
                // CastBoost begins after the 36 bytes of NoCoolDown data, with player 1's flag at
                // offset 1414, and again runs through all four players before moving on.
                HasCastBoostPlayer1 = reader.ReadBoolean();
                CastBoostValuePlayer1 = reader.ReadInt32();
                CastBoostTimePlayer1 = reader.ReadInt32();
                HasCastBoostPlayer2 = reader.ReadBoolean();
                CastBoostValuePlayer2 = reader.ReadInt32();
                CastBoostTimePlayer2 = reader.ReadInt32();
                HasCastBoostPlayer3 = reader.ReadBoolean();
                CastBoostValuePlayer3 = reader.ReadInt32();
                CastBoostTimePlayer3 = reader.ReadInt32();
                HasCastBoostPlayer4 = reader.ReadBoolean();
                CastBoostValuePlayer4 = reader.ReadInt32();
                CastBoostTimePlayer4 = reader.ReadInt32();
                // NewBerserk is a separate set of flag, value and time triples from the Berserk
                // fields read earlier for each player. Player 1's flag is at offset 1450, and this
                // effect-first block ends at offset 1486.
                HasNewBerserkPlayer1 = reader.ReadBoolean();
                NewBerserkValuePlayer1 = reader.ReadInt32();
                NewBerserkTimePlayer1 = reader.ReadInt32();
                HasNewBerserkPlayer2 = reader.ReadBoolean();
                NewBerserkValuePlayer2 = reader.ReadInt32();
                NewBerserkTimePlayer2 = reader.ReadInt32();
                HasNewBerserkPlayer3 = reader.ReadBoolean();
                NewBerserkValuePlayer3 = reader.ReadInt32();
                NewBerserkTimePlayer3 = reader.ReadInt32();
                HasNewBerserkPlayer4 = reader.ReadBoolean();
                NewBerserkValuePlayer4 = reader.ReadInt32();
                NewBerserkTimePlayer4 = reader.ReadInt32();

                // The order returns to player first here. Each player has seven ailment-resistance
                // triples in the same ailment order as above (Poison through Silence), then
                // AtkBoost and CutDamage, nine triples or 81 bytes per player. Player 1's
                // ResistPoison flag is at offset 1486.
                HasResistPoisonPlayer1 = reader.ReadBoolean();
                ResistPoisonValuePlayer1 = reader.ReadInt32();
                ResistPoisonTimePlayer1 = reader.ReadInt32();
                HasResistParalysisPlayer1 = reader.ReadBoolean();
                ResistParalysisValuePlayer1 = reader.ReadInt32();
                ResistParalysisTimePlayer1 = reader.ReadInt32();
                HasResistFreezePlayer1 = reader.ReadBoolean();
                ResistFreezeValuePlayer1 = reader.ReadInt32();
                ResistFreezeTimePlayer1 = reader.ReadInt32();
                HasResistBurnPlayer1 = reader.ReadBoolean();
                ResistBurnValuePlayer1 = reader.ReadInt32();
                ResistBurnTimePlayer1 = reader.ReadInt32();
                // ResistFeather sits between ResistBurn and ResistCurse, matching where Feather
                // appears among the ailment fields above.
                HasResistFeatherPlayer1 = reader.ReadBoolean();
                ResistFeatherValuePlayer1 = reader.ReadInt32();
                ResistFeatherTimePlayer1 = reader.ReadInt32();
                HasResistCursePlayer1 = reader.ReadBoolean();
                ResistCurseValuePlayer1 = reader.ReadInt32();
                ResistCurseTimePlayer1 = reader.ReadInt32();
                HasResistSilencePlayer1 = reader.ReadBoolean();
                ResistSilenceValuePlayer1 = reader.ReadInt32();
                ResistSilenceTimePlayer1 = reader.ReadInt32();
                // AtkBoost and CutDamage end each player's group of nine, so player 1's group ends
                // at offset 1567.
                HasAtkBoostPlayer1 = reader.ReadBoolean();
                AtkBoostValuePlayer1 = reader.ReadInt32();
                AtkBoostTimePlayer1 = reader.ReadInt32();
                HasCutDamagePlayer1 = reader.ReadBoolean();
                CutDamageValuePlayer1 = reader.ReadInt32();
                CutDamageTimePlayer1 = reader.ReadInt32();
                // Player 2's nine triples start at offset 1567 (1486 + 81).
                HasResistPoisonPlayer2 = reader.ReadBoolean();
                ResistPoisonValuePlayer2 = reader.ReadInt32();
                ResistPoisonTimePlayer2 = reader.ReadInt32();
                HasResistParalysisPlayer2 = reader.ReadBoolean();
                ResistParalysisValuePlayer2 = reader.ReadInt32();
                ResistParalysisTimePlayer2 = reader.ReadInt32();
                HasResistFreezePlayer2 = reader.ReadBoolean();
                ResistFreezeValuePlayer2 = reader.ReadInt32();
                ResistFreezeTimePlayer2 = reader.ReadInt32();
                HasResistBurnPlayer2 = reader.ReadBoolean();
                ResistBurnValuePlayer2 = reader.ReadInt32();
                ResistBurnTimePlayer2 = reader.ReadInt32();
                HasResistFeatherPlayer2 = reader.ReadBoolean();
                ResistFeatherValuePlayer2 = reader.ReadInt32();
                ResistFeatherTimePlayer2 = reader.ReadInt32();
                HasResistCursePlayer2 = reader.ReadBoolean();
                ResistCurseValuePlayer2 = reader.ReadInt32();
                ResistCurseTimePlayer2 = reader.ReadInt32();
                HasResistSilencePlayer2 = reader.ReadBoolean();
                ResistSilenceValuePlayer2 = reader.ReadInt32();
                ResistSilenceTimePlayer2 = reader.ReadInt32();
                HasAtkBoostPlayer2 = reader.ReadBoolean();
                AtkBoostValuePlayer2 = reader.ReadInt32();
                AtkBoostTimePlayer2 = reader.ReadInt32();
                HasCutDamagePlayer2 = reader.ReadBoolean();
                CutDamageValuePlayer2 = reader.ReadInt32();
                CutDamageTimePlayer2 = reader.ReadInt32();
                // Player 3's group starts at offset 1648.
                HasResistPoisonPlayer3 = reader.ReadBoolean();
                ResistPoisonValuePlayer3 = reader.ReadInt32();
                ResistPoisonTimePlayer3 = reader.ReadInt32();
                HasResistParalysisPlayer3 = reader.ReadBoolean();
                ResistParalysisValuePlayer3 = reader.ReadInt32();
                ResistParalysisTimePlayer3 = reader.ReadInt32();
                HasResistFreezePlayer3 = reader.ReadBoolean();
                ResistFreezeValuePlayer3 = reader.ReadInt32();
                ResistFreezeTimePlayer3 = reader.ReadInt32();
                HasResistBurnPlayer3 = reader.ReadBoolean();
                ResistBurnValuePlayer3 = reader.ReadInt32();
                ResistBurnTimePlayer3 = reader.ReadInt32();
                HasResistFeatherPlayer3 = reader.ReadBoolean();
                ResistFeatherValuePlayer3 = reader.ReadInt32();
                ResistFeatherTimePlayer3 = reader.ReadInt32();
                HasResistCursePlayer3 = reader.ReadBoolean();
                ResistCurseValuePlayer3 = reader.ReadInt32();
                ResistCurseTimePlayer3 = reader.ReadInt32();
                HasResistSilencePlayer3 = reader.ReadBoolean();
                ResistSilenceValuePlayer3 = reader.ReadInt32();
                ResistSilenceTimePlayer3 = reader.ReadInt32();
                HasAtkBoostPlayer3 = reader.ReadBoolean();
                AtkBoostValuePlayer3 = reader.ReadInt32();
                AtkBoostTimePlayer3 = reader.ReadInt32();
                HasCutDamagePlayer3 = reader.ReadBoolean();
                CutDamageValuePlayer3 = reader.ReadInt32();
                CutDamageTimePlayer3 = reader.ReadInt32();
                // Player 4's group starts at offset 1729, and the named-field part of the stream
                // ends at offset 1810.
                HasResistPoisonPlayer4 = reader.ReadBoolean();
                ResistPoisonValuePlayer4 = reader.ReadInt32();
                ResistPoisonTimePlayer4 = reader.ReadInt32();
                HasResistParalysisPlayer4 = reader.ReadBoolean();
                ResistParalysisValuePlayer4 = reader.ReadInt32();
                ResistParalysisTimePlayer4 = reader.ReadInt32();
                HasResistFreezePlayer4 = reader.ReadBoolean();
                ResistFreezeValuePlayer4 = reader.ReadInt32();
                ResistFreezeTimePlayer4 = reader.ReadInt32();
                HasResistBurnPlayer4 = reader.ReadBoolean();
                ResistBurnValuePlayer4 = reader.ReadInt32();
                ResistBurnTimePlayer4 = reader.ReadInt32();
                HasResistFeatherPlayer4 = reader.ReadBoolean();
                ResistFeatherValuePlayer4 = reader.ReadInt32();
                ResistFeatherTimePlayer4 = reader.ReadInt32();
                HasResistCursePlayer4 = reader.ReadBoolean();
                ResistCurseValuePlayer4 = reader.ReadInt32();
                ResistCurseTimePlayer4 = reader.ReadInt32();
                HasResistSilencePlayer4 = reader.ReadBoolean();
                ResistSilenceValuePlayer4 = reader.ReadInt32();
                ResistSilenceTimePlayer4 = reader.ReadInt32();
                HasAtkBoostPlayer4 = reader.ReadBoolean();
                AtkBoostValuePlayer4 = reader.ReadInt32();
                AtkBoostTimePlayer4 = reader.ReadInt32();
                // CutDamage for player 4 is the last named field. Every read so far has a fixed
                // size, so everything up to here always takes 1810 bytes. If the stream runs out
                // at any point, BinaryReader throws EndOfStreamException, leaving the members read
                // before that point updated and the rest unchanged.
                HasCutDamagePlayer4 = reader.ReadBoolean();
                CutDamageValuePlayer4 = reader.ReadInt32();
                CutDamageTimePlayer4 = reader.ReadInt32();
                // The player count of four is fixed in the loop, not taken from the Player array.
                // Player must have at least four elements, or indexing throws
                // IndexOutOfRangeException partway through the read.
                for (int player = 0; player < 4; player++)
                {
                    // HasAilment is read as a 4-byte Int32, unlike the 1-byte Boolean flags used
                    // for the named ailment fields earlier.
                    Player[player].HasAilment = reader.ReadInt32();
                    // The number of entries read comes from the length of the existing Ailment
                    // array, not from the stream, because no count is stored. If the array's
                    // length differs from when the data was written, every following read shifts.
                    // For example, a length of 7 means 4 + 7 × 16 = 116 bytes per player and 464
                    // bytes for all four.
                    for(int ailment = 0; ailment < Player[player].Ailment.Length; ailment++)
                    {
                        // Each entry reads Time, Stack, Resist, Count in that order, the same
                        // order as the named ailment fields without their flag. Writing to the
                        // element through the array index changes the stored element directly.
                        Player[player].Ailment[ailment].Time = reader.ReadInt32();
                        Player[player].Ailment[ailment].Stack = reader.ReadInt32();
                        Player[player].Ailment[ailment].Resist = reader.ReadInt32();
                        Player[player].Ailment[ailment].Count = reader.ReadInt32();
                    }
                }

                // The Change data is read in a second pass over all four players, only after every
                // player's ailment data. The two loops cannot be merged without changing the byte
                // layout.
                for( int player = 0; player < 4; player++ )
                {
                    // HasChange is also a 4-byte Int32 and comes before that player's Change
                    // entries.
                    Player[player].HasChange = reader.ReadInt32();
                    // As with Ailment, the entry count is the current length of the Change array,
                    // so it must match the writer's. For example, a length of 3 takes 4 + 3 × 8 =
                    // 28 bytes per player.
                    for( int change = 0; change < Player[player].Change.Length; change++ )
                    {
                        // Change entries are read Value first, then Time, the reverse of the
                        // ailment entries, which begin with Time. The writer must keep this order.
                        Player[player].Change[change].Value = reader.ReadInt32();
                        // Time is the last value read. The method does not check whether bytes
                        // remain afterwards, so the reader is left positioned just past the final
                        // Change entry.
                        Player[player].Change[change].Time = reader.ReadInt32();
                    }
                }
            }
        }
        #endregion
    }
}
