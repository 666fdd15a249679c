/*
 * Holds the data needed to resume a battle and builds a cleared starting snapshot for a wave.
 * ReturnSoloBattleData is a flat record of thirteen public fields. Its save and load methods write
 * and read those fields in one fixed binary order, so the two methods must stay in step field for
 * field. GetInitWaveDataClass belongs to the ReturnSoloBattleManager singleton. It returns a new
 * ReturnSoloBattleWaveStartData set to wave 1, with the gauges, item counters, recast timers,
 * buffs, debuffs and the Player array's ailment and change entries zeroed for four player slots.
 * The two parts share no state: one covers what is stored, the other the starting point of a wave.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Battle
{
	public partial class ReturnSoloBattleManager : Singleton<ReturnSoloBattleManager>
	{
		/// <summary>
		/// Resume settings kept as plain public fields with no validation, so save writes back out
		/// whatever values were last assigned.
		/// </summary>
		public sealed class ReturnSoloBattleData : IStorageBaseClass
		{
			/// <summary>
			/// Defaults to false on construction and is the first byte save writes, so load also
			/// reads it before anything else.
			/// </summary>
			public bool		IsReturnBattle;		// 中断中バトルあり

			/// <summary>
			/// Stored as a single byte by BinaryWriter, and ReadBoolean in load turns any non-zero
			/// byte back into true.
			/// </summary>
			public bool		IsMultiQuest;		// マルチクエスト
			/// <summary>
			/// Starts as null because the constructor assigns nothing. BinaryWriter.Write(string)
			/// throws ArgumentNullException on null, so this field and RoomPassward must be set
			/// before save is called.
			/// </summary>
			public string	RoomName;			// ルーム名
			public string	RoomPassward;		// ルームパスワード
			/// <summary>
			/// Stored as a 4-byte int separate from LimitRankSwitch. Nothing in this class ties the
			/// two together, so the rank value is saved and restored even while the switch is off.
			/// </summary>
			public int		LimitRank;			// ランク制限値
			public bool		LimitRankSwitch;	// ランク制限ON/OFF
			/// <summary>
			/// Saved separately from UnitUniqueID1, and nothing in this class checks that the two
			/// hold the same ID.
			/// </summary>
			public long		LeaderUnitUniqueID;	// リーダーユニットID
			/// <summary>
			/// A 4-byte int written between LeaderUnitUniqueID and the four unit IDs.
			/// </summary>
			public int		QuestCount;			// クエスト進捗数

			/// <summary>
			/// The four unit slots are written and read in the order 1 to 4, and each takes 8 bytes
			/// in the stream.
			/// </summary>
			public long		UnitUniqueID1;		// ユニットID（リーダー）
			public long		UnitUniqueID2;		// ユニットID
			public long		UnitUniqueID3;		// ユニットID
			public long		UnitUniqueID4;		// ユニットID

			/// <summary>
			/// Written last. If a stream ends just before it, load throws EndOfStreamException here
			/// after every earlier field has already been overwritten.
			/// </summary>
			public int		PlayerNum;			// プレイヤー人数

			/// <summary>
			/// Leaves every field at its default: false for the three flags, 0 for the numbers and
			/// null for the two strings.
			/// </summary>
			public ReturnSoloBattleData()
			{

			}
	
			//--------------------
			// 保存用
			//--------------------
			public void save(BinaryWriter writer)
			{
				// The write order here defines the stored layout, and load must read the same
				// types in the same order. Example: with RoomName "abc" and RoomPassward "xy",
				// under a writer using its default UTF-8 encoding, the stream holds 3 bool bytes,
				// 12 bytes of ints, 40 bytes of longs and 4 + 3 bytes of length-prefixed strings,
				// 62 bytes in all.
				writer.Write(IsReturnBattle);
				writer.Write(IsMultiQuest);
				// Strings are written with a length prefix, so their size varies with content.
				// Every later field shifts with them, which is why the fields can only be read
				// back in sequence.
				writer.Write(RoomName);
				writer.Write(RoomPassward);
				// Int32 fields take 4 bytes each; there are three of them: LimitRank, QuestCount
				// and PlayerNum.
				writer.Write(LimitRank);
				writer.Write(LimitRankSwitch);
				// Int64 fields take 8 bytes each; the leader ID and the four unit IDs account for
				// 40 bytes.
				writer.Write(LeaderUnitUniqueID);
				writer.Write(QuestCount);
				writer.Write(UnitUniqueID1);
				writer.Write(UnitUniqueID2);
				writer.Write(UnitUniqueID3);
				writer.Write(UnitUniqueID4);
				// Last value in the layout; nothing is written after it to mark the end.
				writer.Write(PlayerNum);
			}
			/// <summary>
			/// Overwrites this instance in place from the reader without clearing it first. Each
			/// field is replaced only once its own read succeeds.
			/// </summary>
			public void load(BinaryReader reader)
			{
				// The reads mirror save one to one. Swapping, adding or removing a line in only
				// one of the two methods misaligns every field after it.
				IsReturnBattle = reader.ReadBoolean();
				IsMultiQuest = reader.ReadBoolean();
				// ReadString reads the length prefix written by save and then that many bytes. A
				// damaged prefix therefore consumes the bytes of the fields that follow.
				RoomName = reader.ReadString();
				RoomPassward = reader.ReadString();
				// Reads exactly 4 bytes, matching the Int32 that save wrote for LimitRank.
				LimitRank = reader.ReadInt32();
				LimitRankSwitch = reader.ReadBoolean();
				// ReadInt64 is needed here. Reading these IDs as Int32 would consume only 4 of the
				// 8 bytes save wrote and shift everything after.
				LeaderUnitUniqueID = reader.ReadInt64();
				QuestCount = reader.ReadInt32();
				UnitUniqueID1 = reader.ReadInt64();
				UnitUniqueID2 = reader.ReadInt64();
				UnitUniqueID3 = reader.ReadInt64();
				UnitUniqueID4 = reader.ReadInt64();
				// PlayerNum is read as-is; load does not compare it with the four unit slots or
				// clamp it.
				PlayerNum = reader.ReadInt32();
			}
		}

		/// <summary>
		/// Builds a new wave-start snapshot with the wave counter at 1 and each field it touches
		/// set to zero or false. It reads no manager state and keeps no reference to the result, so
		/// repeated calls return separate objects with identical contents.
		/// </summary>
		ReturnSoloBattleWaveStartData GetInitWaveDataClass()
		{
			// A fresh object on every call. The code below only assigns fields and never reads
			// them, so no earlier value on this object affects the result.
			ReturnSoloBattleWaveStartData	_data = new ReturnSoloBattleWaveStartData();

			// The only field given a non-zero value; the wave counter starts at 1, not 0.
			_data.LastWave						= 1;

			// One gauge per player slot, numbered 1 to 4 in the field names, all cleared.
			_data.UltGaugePlayer1				= 0;
			_data.UltGaugePlayer2				= 0;
			_data.UltGaugePlayer3				= 0;
			_data.UltGaugePlayer4				= 0;

			// The crystal counter and the three per-rarity item counters start from zero.
			_data.SoulCrystalCount				= 0;
			_data.Rarity1ItemCount				= 0;
			_data.Rarity2ItemCount				= 0;
			_data.Rarity3ItemCount				= 0;

			// Each player slot has seven related values: four recast timers, a job skill timer, a
			// weapon skill timer and a weapon remaining count. All are set to 0, so no timer
			// starts with time left on it.
			_data.Hissatsu1RemainRecastTimePlayer1		= 0;
			_data.Hissatsu2RemainRecastTimePlayer1		= 0;
			_data.Hissatsu3RemainRecastTimePlayer1		= 0;
			_data.Hissatsu4RemainRecastTimePlayer1		= 0;
			_data.JobSkillRemainRecastTimePlayer1		= 0;
			_data.WeaponSkillRemainRecastTimePlayer1	= 0;
			// The remaining-weapon count also becomes 0, like the timers, rather than any starting
			// amount.
			_data.WeaponRemainNumPlayer1				= 0;
			
			// Same seven values for player slot 2, in the same order.
			_data.Hissatsu1RemainRecastTimePlayer2		= 0;
			_data.Hissatsu2RemainRecastTimePlayer2		= 0;
			_data.Hissatsu3RemainRecastTimePlayer2		= 0;
			_data.Hissatsu4RemainRecastTimePlayer2		= 0;
			_data.JobSkillRemainRecastTimePlayer2		= 0;
			_data.WeaponSkillRemainRecastTimePlayer2	= 0;
			_data.WeaponRemainNumPlayer2				= 0;
			
			// Same seven values for player slot 3.
			_data.Hissatsu1RemainRecastTimePlayer3		= 0;
			_data.Hissatsu2RemainRecastTimePlayer3		= 0;
			_data.Hissatsu3RemainRecastTimePlayer3		= 0;
			_data.Hissatsu4RemainRecastTimePlayer3		= 0;
			_data.JobSkillRemainRecastTimePlayer3		= 0;
			_data.WeaponSkillRemainRecastTimePlayer3	= 0;
			_data.WeaponRemainNumPlayer3				= 0;

			// Same seven values for player slot 4.
			_data.Hissatsu1RemainRecastTimePlayer4		= 0;
			_data.Hissatsu2RemainRecastTimePlayer4		= 0;
			_data.Hissatsu3RemainRecastTimePlayer4		= 0;
			_data.Hissatsu4RemainRecastTimePlayer4		= 0;
			_data.JobSkillRemainRecastTimePlayer4		= 0;
			_data.WeaponSkillRemainRecastTimePlayer4	= 0;
			_data.WeaponRemainNumPlayer4				= 0;

			//プレイヤー1
			_data.HasAgiBoostPlayer1		= false;
			// Each buff is a triple of a Has flag, a Value and a Time. All three are cleared
			// together, so a false flag is never left beside a stale value or time. Player 1 has
			// 33 such triples, 99 assignments in all.
			_data.AgiBoostValuePlayer1		= 0;
			_data.AgiBoostTimePlayer1		= 0;
			_data.HasHastePlayer1			= false;
			_data.HasteValuePlayer1			= 0;
			_data.HasteTimePlayer1			= 0;
			_data.HasInvinciblePlayer1		= false;
			_data.InvincibleValuePlayer1	= 0;
			_data.InvincibleTimePlayer1		= 0;
			_data.HasFireBoostPlayer1		= false;
			_data.FireBoostValuePlayer1		= 0;
			_data.FireBoostTimePlayer1		= 0;
			_data.HasWaterBoostPlayer1		= false;
			_data.WaterBoostValuePlayer1	= 0;
			_data.WaterBoostTimePlayer1		= 0;
			_data.HasEarthBoostPlayer1		= false;
			_data.EarthBoostValuePlayer1	= 0;
			_data.EarthBoostTimePlayer1		= 0;
			_data.HasLightBoostPlayer1		= false;
			_data.LightBoostValuePlayer1	= 0;
			_data.LightBoostTimePlayer1		= 0;
			_data.HasDarkBoostPlayer1		= false;
			_data.DarkBoostValuePlayer1		= 0;
			_data.DarkBoostTimePlayer1		= 0;
			// The elemental resist triples follow the five elemental boosts in the same order:
			// fire, water, earth, light, dark.
			_data.HasFireResistPlayer1		= false;
			_data.FireResistValuePlayer1	= 0;
			_data.FireResistTimePlayer1		= 0;
			_data.HasWaterResistPlayer1		= false;
			_data.WaterResistValuePlayer1	= 0;
			_data.WaterResistTimePlayer1	= 0;
			_data.HasEarthResistPlayer1		= false;
			_data.EarthResistValuePlayer1	= 0;
			_data.EarthResistTimePlayer1	= 0;
			_data.HasLightResistPlayer1		= false;
			_data.LightResistValuePlayer1	= 0;
			_data.LightResistTimePlayer1	= 0;
			_data.HasDarkResistPlayer1		= false;
			_data.DarkResistValuePlayer1	= 0;
			_data.DarkResistTimePlayer1		= 0;
			// Three enchant triples (poison, paralysis, rust) come before regenerate, berserk and
			// concentrate.
			_data.HasEnchantPoisonPlayer1	= false;
			_data.EnchantPoisonValuePlayer1	= 0;
			_data.EnchantPoisonTimePlayer1	= 0;
			_data.HasEnchantParalysisPlayer1	= false;
			_data.EnchantParalysisValuePlayer1	= 0;
			_data.EnchantParalysisTimePlayer1	= 0;
			_data.HasEnchantRustPlayer1		= false;
			_data.EnchantRustValuePlayer1	= 0;
			_data.EnchantRustTimePlayer1	= 0;
			_data.HasRegeneratePlayer1		= false;
			_data.RegenerateValuePlayer1	= 0;
			_data.RegenerateTimePlayer1		= 0;
			_data.HasBerserkPlayer1			= false;
			_data.BerserkValuePlayer1		= 0;
			_data.BerserkTimePlayer1		= 0;
			_data.HasConcentratePlayer1		= false;
			_data.ConcentrateValuePlayer1	= 0;
			_data.ConcentrateTimePlayer1	= 0;
			// Seven resist triples, in the same order as the seven debuffs cleared further down:
			// poison, paralysis, freeze, burn, feather, curse, silence.
			_data.HasResistPoisonPlayer1			= false;
			_data.ResistPoisonValuePlayer1		= 0;
			_data.ResistPoisonTimePlayer1		= 0;
			_data.HasResistParalysisPlayer1		= false;
			_data.ResistParalysisValuePlayer1	= 0;
			_data.ResistParalysisTimePlayer1	= 0;
			_data.HasResistFreezePlayer1			= false;
			_data.ResistFreezeValuePlayer1		= 0;
			_data.ResistFreezeTimePlayer1		= 0;
			_data.HasResistBurnPlayer1			= false;
			_data.ResistBurnValuePlayer1		= 0;
			_data.ResistBurnTimePlayer1			= 0;
			_data.HasResistFeatherPlayer1		= false;
			_data.ResistFeatherValuePlayer1		= 0;
			_data.ResistFeatherTimePlayer1		= 0;
			_data.HasResistCursePlayer1			= false;
			_data.ResistCurseValuePlayer1		= 0;
			_data.ResistCurseTimePlayer1		= 0;
			_data.HasResistSilencePlayer1		= false;
			_data.ResistSilenceValuePlayer1		= 0;
			_data.ResistSilenceTimePlayer1		= 0;
			_data.HasAtkBoostPlayer1		= false;
			_data.AtkBoostValuePlayer1		= 0;
			_data.AtkBoostTimePlayer1		= 0;
			_data.HasCutDamagePlayer1		= false;
			_data.CutDamageValuePlayer1		= 0;
			_data.CutDamageTimePlayer1		= 0;
			_data.HasBreakBoostPlayer1		= false;
			_data.BreakBoostValuePlayer1	= 0;
			_data.BreakBoostTimePlayer1		= 0;
			_data.HasGutsPlayer1			= false;
			_data.GutsValuePlayer1			= 0;
			_data.GutsTimePlayer1			= 0;
			_data.HasNoCoolDownPlayer1		= false;
			_data.NoCoolDownValuePlayer1	= 0;
			_data.NoCoolDownTimePlayer1		= 0;
			_data.HasCastBoostPlayer1		= false;
			_data.CastBoostValuePlayer1		= 0;
			_data.CastBoostTimePlayer1		= 0;
			// NewBerserk is a separate triple from Berserk above, and both are cleared.
			_data.HasNewBerserkPlayer1		= false;
			_data.NewBerserkValuePlayer1	= 0;
			_data.NewBerserkTimePlayer1		= 0;
			
			//プレイヤー2
			_data.HasAgiBoostPlayer2		= false;
			// Player slot 2 repeats the same 33 triples in the same order. A status added to one
			// slot's block has to be added to all four blocks.
			_data.AgiBoostValuePlayer2		= 0;
			_data.AgiBoostTimePlayer2		= 0;
			_data.HasHastePlayer2			= false;
			_data.HasteValuePlayer2			= 0;
			_data.HasteTimePlayer2			= 0;
			_data.HasInvinciblePlayer2		= false;
			_data.InvincibleValuePlayer2	= 0;
			_data.InvincibleTimePlayer2		= 0;
			_data.HasFireBoostPlayer2		= false;
			_data.FireBoostValuePlayer2		= 0;
			_data.FireBoostTimePlayer2		= 0;
			_data.HasWaterBoostPlayer2		= false;
			_data.WaterBoostValuePlayer2	= 0;
			_data.WaterBoostTimePlayer2		= 0;
			_data.HasEarthBoostPlayer2		= false;
			_data.EarthBoostValuePlayer2	= 0;
			_data.EarthBoostTimePlayer2		= 0;
			_data.HasLightBoostPlayer2		= false;
			_data.LightBoostValuePlayer2	= 0;
			_data.LightBoostTimePlayer2		= 0;
			_data.HasDarkBoostPlayer2		= false;
			_data.DarkBoostValuePlayer2		= 0;
			_data.DarkBoostTimePlayer2		= 0;
			_data.HasFireResistPlayer2		= false;
			_data.FireResistValuePlayer2	= 0;
			_data.FireResistTimePlayer2		= 0;
			_data.HasWaterResistPlayer2		= false;
			_data.WaterResistValuePlayer2	= 0;
			_data.WaterResistTimePlayer2	= 0;
			_data.HasEarthResistPlayer2		= false;
			_data.EarthResistValuePlayer2	= 0;
			_data.EarthResistTimePlayer2	= 0;
			_data.HasLightResistPlayer2		= false;
			_data.LightResistValuePlayer2	= 0;
			_data.LightResistTimePlayer2	= 0;
			_data.HasDarkResistPlayer2		= false;
			_data.DarkResistValuePlayer2	= 0;
			_data.DarkResistTimePlayer2		= 0;
			_data.HasEnchantPoisonPlayer2	= false;
			_data.EnchantPoisonValuePlayer2	= 0;
			_data.EnchantPoisonTimePlayer2	= 0;
			_data.HasEnchantParalysisPlayer2	= false;
			_data.EnchantParalysisValuePlayer2	= 0;
			_data.EnchantParalysisTimePlayer2	= 0;
			_data.HasEnchantRustPlayer2		= false;
			_data.EnchantRustValuePlayer2	= 0;
			_data.EnchantRustTimePlayer2	= 0;
			_data.HasRegeneratePlayer2		= false;
			_data.RegenerateValuePlayer2	= 0;
			_data.RegenerateTimePlayer2		= 0;
			_data.HasBerserkPlayer2			= false;
			_data.BerserkValuePlayer2		= 0;
			_data.BerserkTimePlayer2		= 0;
			_data.HasConcentratePlayer2		= false;
			_data.ConcentrateValuePlayer2	= 0;
			_data.ConcentrateTimePlayer2	= 0;
			_data.HasResistPoisonPlayer2			= false;
			_data.ResistPoisonValuePlayer2		= 0;
			_data.ResistPoisonTimePlayer2		= 0;
			_data.HasResistParalysisPlayer2		= false;
			_data.ResistParalysisValuePlayer2	= 0;
			_data.ResistParalysisTimePlayer2	= 0;
			_data.HasResistFreezePlayer2			= false;
			_data.ResistFreezeValuePlayer2		= 0;
			_data.ResistFreezeTimePlayer2		= 0;
			_data.HasResistBurnPlayer2			= false;
			_data.ResistBurnValuePlayer2		= 0;
			_data.ResistBurnTimePlayer2			= 0;
			_data.HasResistFeatherPlayer2		= false;
			_data.ResistFeatherValuePlayer2		= 0;
			_data.ResistFeatherTimePlayer2		= 0;
			_data.HasResistCursePlayer2			= false;
			_data.ResistCurseValuePlayer2		= 0;
			_data.ResistCurseTimePlayer2		= 0;
			_data.HasResistSilencePlayer2		= false;
			_data.ResistSilenceValuePlayer2		= 0;
			_data.ResistSilenceTimePlayer2		= 0;
			_data.HasAtkBoostPlayer2		= false;
			_data.AtkBoostValuePlayer2		= 0;
			_data.AtkBoostTimePlayer2		= 0;
			_data.HasCutDamagePlayer2		= false;
			_data.CutDamageValuePlayer2		= 0;
			_data.CutDamageTimePlayer2		= 0;
			_data.HasBreakBoostPlayer2		= false;
			_data.BreakBoostValuePlayer2	= 0;
			_data.BreakBoostTimePlayer2		= 0;
			_data.HasGutsPlayer2			= false;
			_data.GutsValuePlayer2			= 0;
			_data.GutsTimePlayer2			= 0;
			_data.HasNoCoolDownPlayer2		= false;
			_data.NoCoolDownValuePlayer2	= 0;
			_data.NoCoolDownTimePlayer2		= 0;
			_data.HasCastBoostPlayer2		= false;
			_data.CastBoostValuePlayer2		= 0;
			_data.CastBoostTimePlayer2		= 0;
			_data.HasNewBerserkPlayer2		= false;
			_data.NewBerserkValuePlayer2	= 0;
			_data.NewBerserkTimePlayer2		= 0;

			//プレイヤー3
			_data.HasAgiBoostPlayer3		= false;
			// Player slot 3 repeats the same 33 triples.
			_data.AgiBoostValuePlayer3		= 0;
			_data.AgiBoostTimePlayer3		= 0;
			_data.HasHastePlayer3			= false;
			_data.HasteValuePlayer3			= 0;
			_data.HasteTimePlayer3			= 0;
			_data.HasInvinciblePlayer3		= false;
			_data.InvincibleValuePlayer3	= 0;
			_data.InvincibleTimePlayer3		= 0;
			_data.HasFireBoostPlayer3		= false;
			_data.FireBoostValuePlayer3		= 0;
			_data.FireBoostTimePlayer3		= 0;
			_data.HasWaterBoostPlayer3		= false;
			_data.WaterBoostValuePlayer3	= 0;
			_data.WaterBoostTimePlayer3		= 0;
			_data.HasEarthBoostPlayer3		= false;
			_data.EarthBoostValuePlayer3	= 0;
			_data.EarthBoostTimePlayer3		= 0;
			_data.HasLightBoostPlayer3		= false;
			_data.LightBoostValuePlayer3	= 0;
			_data.LightBoostTimePlayer3		= 0;
			_data.HasDarkBoostPlayer3		= false;
			_data.DarkBoostValuePlayer3		= 0;
			_data.DarkBoostTimePlayer3		= 0;
			_data.HasFireResistPlayer3		= false;
			_data.FireResistValuePlayer3	= 0;
			_data.FireResistTimePlayer3		= 0;
			_data.HasWaterResistPlayer3		= false;
			_data.WaterResistValuePlayer3	= 0;
			_data.WaterResistTimePlayer3	= 0;
			_data.HasEarthResistPlayer3		= false;
			_data.EarthResistValuePlayer3	= 0;
			_data.EarthResistTimePlayer3	= 0;
			_data.HasLightResistPlayer3		= false;
			_data.LightResistValuePlayer3	= 0;
			_data.LightResistTimePlayer3	= 0;
			_data.HasDarkResistPlayer3		= false;
			_data.DarkResistValuePlayer3	= 0;
			_data.DarkResistTimePlayer3		= 0;
			_data.HasEnchantPoisonPlayer3	= false;
			_data.EnchantPoisonValuePlayer3	= 0;
			_data.EnchantPoisonTimePlayer3	= 0;
			_data.HasEnchantParalysisPlayer3	= false;
			_data.EnchantParalysisValuePlayer3	= 0;
			_data.EnchantParalysisTimePlayer3	= 0;
			_data.HasEnchantRustPlayer3		= false;
			_data.EnchantRustValuePlayer3	= 0;
			_data.EnchantRustTimePlayer3	= 0;
			_data.HasRegeneratePlayer3		= false;
			_data.RegenerateValuePlayer3	= 0;
			_data.RegenerateTimePlayer3		= 0;
			_data.HasBerserkPlayer3			= false;
			_data.BerserkValuePlayer3		= 0;
			_data.BerserkTimePlayer3		= 0;
			_data.HasConcentratePlayer3		= false;
			_data.ConcentrateValuePlayer3	= 0;
			_data.ConcentrateTimePlayer3	= 0;
			_data.HasResistPoisonPlayer3			= false;
			_data.ResistPoisonValuePlayer3		= 0;
			_data.ResistPoisonTimePlayer3		= 0;
			_data.HasResistParalysisPlayer3		= false;
			_data.ResistParalysisValuePlayer3	= 0;
			_data.ResistParalysisTimePlayer3	= 0;
			_data.HasResistFreezePlayer3			= false;
			_data.ResistFreezeValuePlayer3		= 0;
			_data.ResistFreezeTimePlayer3		= 0;
			_data.HasResistBurnPlayer3			= false;
			_data.ResistBurnValuePlayer3		= 0;
			_data.ResistBurnTimePlayer3			= 0;
			_data.HasResistFeatherPlayer3		= false;
			_data.ResistFeatherValuePlayer3		= 0;
			_data.ResistFeatherTimePlayer3		= 0;
			_data.HasResistCursePlayer3			= false;
			_data.ResistCurseValuePlayer3		= 0;
			_data.ResistCurseTimePlayer3		= 0;
			_data.HasResistSilencePlayer3		= false;
			_data.ResistSilenceValuePlayer3		= 0;
			_data.ResistSilenceTimePlayer3		= 0;
			_data.HasAtkBoostPlayer3		= false;
			_data.AtkBoostValuePlayer3		= 0;
			_data.AtkBoostTimePlayer3		= 0;
			_data.HasCutDamagePlayer3		= false;
			_data.CutDamageValuePlayer3		= 0;
			_data.CutDamageTimePlayer3		= 0;
			_data.HasBreakBoostPlayer3		= false;
			_data.BreakBoostValuePlayer3	= 0;
			_data.BreakBoostTimePlayer3		= 0;
			_data.HasGutsPlayer3			= false;
			_data.GutsValuePlayer3			= 0;
			_data.GutsTimePlayer3			= 0;
			_data.HasNoCoolDownPlayer3		= false;
			_data.NoCoolDownValuePlayer3	= 0;
			_data.NoCoolDownTimePlayer3		= 0;
			_data.HasCastBoostPlayer3		= false;
			_data.CastBoostValuePlayer3		= 0;
			_data.CastBoostTimePlayer3		= 0;
			_data.HasNewBerserkPlayer3		= false;
			_data.NewBerserkValuePlayer3	= 0;
			_data.NewBerserkTimePlayer3		= 0;

			//プレイヤー4
			_data.HasAgiBoostPlayer4		= false;
			// Player slot 4 repeats the same 33 triples, the last of the buff blocks.
			_data.AgiBoostValuePlayer4		= 0;
			_data.AgiBoostTimePlayer4		= 0;
			_data.HasHastePlayer4			= false;
			_data.HasteValuePlayer4			= 0;
			_data.HasteTimePlayer4			= 0;
			_data.HasInvinciblePlayer4		= false;
			_data.InvincibleValuePlayer4	= 0;
			_data.InvincibleTimePlayer4		= 0;
			_data.HasFireBoostPlayer4		= false;
			_data.FireBoostValuePlayer4		= 0;
			_data.FireBoostTimePlayer4		= 0;
			_data.HasWaterBoostPlayer4		= false;
			_data.WaterBoostValuePlayer4	= 0;
			_data.WaterBoostTimePlayer4		= 0;
			_data.HasEarthBoostPlayer4		= false;
			_data.EarthBoostValuePlayer4	= 0;
			_data.EarthBoostTimePlayer4		= 0;
			_data.HasLightBoostPlayer4		= false;
			_data.LightBoostValuePlayer4	= 0;
			_data.LightBoostTimePlayer4		= 0;
			_data.HasDarkBoostPlayer4		= false;
			_data.DarkBoostValuePlayer4		= 0;
			_data.DarkBoostTimePlayer4		= 0;
			_data.HasFireResistPlayer4		= false;
			_data.FireResistValuePlayer4	= 0;
			_data.FireResistTimePlayer4		= 0;
			_data.HasWaterResistPlayer4		= false;
			_data.WaterResistValuePlayer4	= 0;
			_data.WaterResistTimePlayer4	= 0;
			_data.HasEarthResistPlayer4		= false;
			_data.EarthResistValuePlayer4	= 0;
			_data.EarthResistTimePlayer4	= 0;
			_data.HasLightResistPlayer4		= false;
			_data.LightResistValuePlayer4	= 0;
			_data.LightResistTimePlayer4	= 0;
			_data.HasDarkResistPlayer4		= false;
			_data.DarkResistValuePlayer4	= 0;
			_data.DarkResistTimePlayer4		= 0;
			_data.HasEnchantPoisonPlayer4	= false;
			_data.EnchantPoisonValuePlayer4	= 0;
			_data.EnchantPoisonTimePlayer4	= 0;
			_data.HasEnchantParalysisPlayer4	= false;
			_data.EnchantParalysisValuePlayer4	= 0;
			_data.EnchantParalysisTimePlayer4	= 0;
			_data.HasEnchantRustPlayer4		= false;
			_data.EnchantRustValuePlayer4	= 0;
			_data.EnchantRustTimePlayer4	= 0;
			_data.HasRegeneratePlayer4		= false;
			_data.RegenerateValuePlayer4	= 0;
			_data.RegenerateTimePlayer4		= 0;
			_data.HasBerserkPlayer4			= false;
			_data.BerserkValuePlayer4		= 0;
			_data.BerserkTimePlayer4		= 0;
			_data.HasConcentratePlayer4		= false;
			_data.ConcentrateValuePlayer4	= 0;
			_data.ConcentrateTimePlayer4	= 0;
			_data.HasResistPoisonPlayer4			= false;
			_data.ResistPoisonValuePlayer4		= 0;
			_data.ResistPoisonTimePlayer4		= 0;
			_data.HasResistParalysisPlayer4		= false;
			_data.ResistParalysisValuePlayer4	= 0;
			_data.ResistParalysisTimePlayer4	= 0;
			_data.HasResistFreezePlayer4			= false;
			_data.ResistFreezeValuePlayer4		= 0;
			_data.ResistFreezeTimePlayer4		= 0;
			_data.HasResistBurnPlayer4			= false;
			_data.ResistBurnValuePlayer4		= 0;
			_data.ResistBurnTimePlayer4			= 0;
			_data.HasResistFeatherPlayer4		= false;
			_data.ResistFeatherValuePlayer4		= 0;
			_data.ResistFeatherTimePlayer4		= 0;
			_data.HasResistCursePlayer4			= false;
			_data.ResistCurseValuePlayer4		= 0;
			_data.ResistCurseTimePlayer4		= 0;
			_data.HasResistSilencePlayer4		= false;
			_data.ResistSilenceValuePlayer4		= 0;
			_data.ResistSilenceTimePlayer4		= 0;
			_data.HasAtkBoostPlayer4		= false;
			_data.AtkBoostValuePlayer4		= 0;
			_data.AtkBoostTimePlayer4		= 0;
			_data.HasCutDamagePlayer4		= false;
			_data.CutDamageValuePlayer4		= 0;
			_data.CutDamageTimePlayer4		= 0;
			_data.HasBreakBoostPlayer4		= false;
			_data.BreakBoostValuePlayer4	= 0;
			_data.BreakBoostTimePlayer4		= 0;
			_data.HasGutsPlayer4			= false;
			_data.GutsValuePlayer4			= 0;
			_data.GutsTimePlayer4			= 0;
			_data.HasNoCoolDownPlayer4		= false;
			_data.NoCoolDownValuePlayer4	= 0;
			_data.NoCoolDownTimePlayer4		= 0;
			_data.HasCastBoostPlayer4		= false;
			_data.CastBoostValuePlayer4		= 0;
			_data.CastBoostTimePlayer4		= 0;
			_data.HasNewBerserkPlayer4		= false;
			_data.NewBerserkValuePlayer4	= 0;
			_data.NewBerserkTimePlayer4		= 0;

			//プレイヤー1デバフ
			_data.HasPoisonPlayer1		= false;
			// Each debuff has five values: the Has flag, Time, Stack, Resist and Count. With seven
			// debuffs per slot, that is 35 assignments for player 1.
			_data.PoisonTimePlayer1 	= 0;
			_data.PoisonStackPlayer1	= 0;
			_data.PoisonResistPlayer1	= 0;
			_data.PoisonCountPlayer1	= 0;

			// Paralysis uses the same five fields as poison. Stack and Count are separate values,
			// and both start at 0.
			_data.HasParalysisPlayer1	= false;
			_data.ParalysisTimePlayer1	= 0;
			_data.ParalysisStackPlayer1	= 0;
			_data.ParalysisResistPlayer1= 0;
			_data.ParalysisCountPlayer1= 0;

			// Freeze, then burn, feather, curse and silence follow in the same order as the resist
			// buffs above.
			_data.HasFreezePlayer1	= false;
			_data.FreezeTimePlayer1	= 0;
			_data.FreezeStackPlayer1	= 0;
			_data.FreezeResistPlayer1= 0;
			_data.FreezeCountPlayer1 = 0;

			_data.HasBurnPlayer1	= false;
			_data.BurnTimePlayer1	= 0;
			_data.BurnStackPlayer1	= 0;
			_data.BurnResistPlayer1= 0;
			_data.BurnCountPlayer1= 0;

			_data.HasFeatherPlayer1	= false;
			_data.FeatherTimePlayer1	= 0;
			_data.FeatherStackPlayer1	= 0;
			_data.FeatherResistPlayer1= 0;
			_data.FeatherCountPlayer1= 0;

			_data.HasCursePlayer1	= false;
			_data.CurseTimePlayer1	= 0;
			_data.CurseStackPlayer1	= 0;
			_data.CurseResistPlayer1= 0;
			_data.CurseCountPlayer1 = 0;

			// Silence is the last of the seven debuffs for player 1.
			_data.HasSilencePlayer1	= false;
			_data.SilenceTimePlayer1	= 0;
			_data.SilenceStackPlayer1	= 0;
			_data.SilenceResistPlayer1= 0;
			_data.SilenceCountPlayer1= 0;


			//プレイヤー2デバフ
			_data.HasPoisonPlayer2		= false;
			// Player slot 2 repeats the seven five-field debuff groups in the same order.
			_data.PoisonTimePlayer2 	= 0;
			_data.PoisonStackPlayer2	= 0;
			_data.PoisonResistPlayer2	= 0;
			_data.PoisonCountPlayer2	= 0;
			
			_data.HasParalysisPlayer2	= false;
			_data.ParalysisTimePlayer2	= 0;
			_data.ParalysisStackPlayer2	= 0;
			_data.ParalysisResistPlayer2= 0;
			_data.ParalysisCountPlayer2= 0;
			
			_data.HasFreezePlayer2	= false;
			_data.FreezeTimePlayer2	= 0;
			_data.FreezeStackPlayer2	= 0;
			_data.FreezeResistPlayer2= 0;
			_data.FreezeCountPlayer2 = 0;
			
			_data.HasBurnPlayer2	= false;
			_data.BurnTimePlayer2	= 0;
			_data.BurnStackPlayer2	= 0;
			_data.BurnResistPlayer2= 0;
			_data.BurnCountPlayer2= 0;
			
			_data.HasFeatherPlayer2	= false;
			_data.FeatherTimePlayer2	= 0;
			_data.FeatherStackPlayer2	= 0;
			_data.FeatherResistPlayer2= 0;
			_data.FeatherCountPlayer2= 0;
			
			_data.HasCursePlayer2	= false;
			_data.CurseTimePlayer2	= 0;
			_data.CurseStackPlayer2	= 0;
			_data.CurseResistPlayer2= 0;
			_data.CurseCountPlayer2 = 0;
			
			_data.HasSilencePlayer2	= false;
			_data.SilenceTimePlayer2	= 0;
			_data.SilenceStackPlayer2	= 0;
			_data.SilenceResistPlayer2= 0;
			_data.SilenceCountPlayer2= 0;


			//プレイヤー3デバフ
			_data.HasPoisonPlayer3		= false;
			// Player slot 3 repeats the seven debuff groups.
			_data.PoisonTimePlayer3 	= 0;
			_data.PoisonStackPlayer3	= 0;
			_data.PoisonResistPlayer3	= 0;
			_data.PoisonCountPlayer3	= 0;
			
			_data.HasParalysisPlayer3	= false;
			_data.ParalysisTimePlayer3	= 0;
			_data.ParalysisStackPlayer3	= 0;
			_data.ParalysisResistPlayer3= 0;
			_data.ParalysisCountPlayer3= 0;
			
			_data.HasFreezePlayer3	= false;
			_data.FreezeTimePlayer3	= 0;
			_data.FreezeStackPlayer3 = 0;
			_data.FreezeResistPlayer3= 0;
			_data.FreezeCountPlayer3 = 0;
			
			_data.HasBurnPlayer3	= false;
			_data.BurnTimePlayer3	= 0;
			_data.BurnStackPlayer3	= 0;
			_data.BurnResistPlayer3= 0;
			_data.BurnCountPlayer3= 0;
			
			_data.HasFeatherPlayer3	= false;
			_data.FeatherTimePlayer3	= 0;
			_data.FeatherStackPlayer3	= 0;
			_data.FeatherResistPlayer3= 0;
			_data.FeatherCountPlayer3= 0;
			// Curse follows feather directly here, with the same five fields as in the other
			// slots.
			_data.HasCursePlayer3	= false;
			_data.CurseTimePlayer3	= 0;
			_data.CurseStackPlayer3	= 0;
			_data.CurseResistPlayer3= 0;
			_data.CurseCountPlayer3 = 0;
			
			_data.HasSilencePlayer3	= false;
			_data.SilenceTimePlayer3	= 0;
			_data.SilenceStackPlayer3	= 0;
			_data.SilenceResistPlayer3= 0;
			_data.SilenceCountPlayer3= 0;


			//プレイヤー4デバフ
			_data.HasPoisonPlayer4		= false;
			// Player slot 4 repeats the seven debuff groups, the last named fields before the
			// array resets.
			_data.PoisonTimePlayer4 	= 0;
			_data.PoisonStackPlayer4	= 0;
			_data.PoisonResistPlayer4	= 0;
			_data.PoisonCountPlayer4	= 0;
			
			_data.HasParalysisPlayer4	= false;
			_data.ParalysisTimePlayer4	= 0;
			_data.ParalysisStackPlayer4	= 0;
			_data.ParalysisResistPlayer4= 0;
			_data.ParalysisCountPlayer4= 0;
			
			_data.HasFreezePlayer4	= false;
			_data.FreezeTimePlayer4	= 0;
			_data.FreezeStackPlayer4 = 0;
			_data.FreezeResistPlayer4= 0;
			_data.FreezeCountPlayer4 = 0;
			
			_data.HasBurnPlayer4	= false;
			_data.BurnTimePlayer4	= 0;
			_data.BurnStackPlayer4	= 0;
			_data.BurnResistPlayer4= 0;
			_data.BurnCountPlayer4= 0;
			
			_data.HasFeatherPlayer4	= false;
			_data.FeatherTimePlayer4	= 0;
			_data.FeatherStackPlayer4	= 0;
			_data.FeatherResistPlayer4= 0;
			_data.FeatherCountPlayer4= 0;
			
			_data.HasCursePlayer4	= false;
			_data.CurseTimePlayer4	= 0;
			_data.CurseStackPlayer4	= 0;
			_data.CurseResistPlayer4= 0;
			_data.CurseCountPlayer4 = 0;
			
			_data.HasSilencePlayer4	= false;
			_data.SilenceTimePlayer4	= 0;
			_data.SilenceStackPlayer4	= 0;
			_data.SilenceResistPlayer4= 0;
			_data.SilenceCountPlayer4= 0;

			// After the named fields, the Player array is reset as well, and this method writes
			// the two sets independently. Indices 0 to 3 are hard-coded, so Player must hold at
			// least four entries and each entry's Ailment array must be non-null, otherwise this
			// throws.
			for( int count = 0; count < 4; count++ )
			{
				// HasAilment is cleared to the integer 0, not false. The inner bound comes from
				// the Ailment array's own Length, so the loop covers however many entries that
				// array holds.
				_data.Player[count].HasAilment	= 0;
				for( int i = 0; i < _data.Player[count].Ailment.Length; i++ )
				{
					// Each ailment entry's Time, Stack, Resist and Count are zeroed, the same four
					// values the named debuff fields carry besides their Has flag.
					_data.Player[count].Ailment[i].Time		= 0;
					_data.Player[count].Ailment[i].Stack	= 0;
					_data.Player[count].Ailment[i].Resist	= 0;
					_data.Player[count].Ailment[i].Count	= 0;
				}
			}

			// Same pattern for the Change array in a second pass over the four slots, so each
			// slot's Change array must also be non-null.
			for (int count = 0; count < 4; count++)
			{
				// Cleared to 0 like HasAilment. Each Change entry holds only a Value and a Time,
				// so two fields are zeroed per entry.
				_data.Player[count].HasChange = 0;
				for (int i = 0; i < _data.Player[count].Change.Length; i++)
				{
					_data.Player[count].Change[i].Value = 0;
					_data.Player[count].Change[i].Time = 0;
				}
			}

			// The object goes straight to the caller; nothing is stored on the manager.
			return(_data);
		}
	}
}
