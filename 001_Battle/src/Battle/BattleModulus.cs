namespace Battle
{
    /// <summary>
    /// Fixed combat tuning values that are shared across battle code.
    /// </summary>
    public class BattleModulus
    {
        public const int BattleTimeLimit = 600;
        public const float DefaultCameraOrthographicSize = 3.8f;
        /// <summary> リスポーンにかかる時間 </summary>
        public const float RespawnTime = 450f;
        /// <summary> 復活石コンティニューで対峙した時のリスポーン時間 </summary>
        public const float ContinueRespawnTime = 90f;
        /// <summary> 落下速度の計算に使用 </summary>
        public const float GravityModulus = 100000f;
        /// <summary> 落下速度スタック係数 </summary>
        public const int GravityStackModulus = 10;
        public const string UltPositionAnimationName = "ult";
        /// <summary> ダウンした時のソウルオーブ増加数 </summary>
        public const int OrbUltChargeAmount = 50;

        /// <summary> ひるみ時間の計算に使用 </summary>
        public const float KnockbackTimeModulus = 1200f;
        /// <summary> ダウン時間の計算に使用 </summary>
        public const float DownTimeModulus = 4000f;
        /// <summary> 味方の初期ダウン時間 </summary>
        public const int InitialFriendDownTime = 30;
        /// <summary> 敵の初期ダウン時間 </summary>
        public const int InitialEnemyDownTime = 50;
        /// <summary> 足の速さの計算に使用 </summary>
        public const float AgiToSpeedModulus = 0.01f;
        /// <summary> 攻撃時の踏み込み移動距離の計算に使用 </summary>
        public const float AgiToAirModulus = 0.0003f;
        /// <summary> 闘いにおいて、1ターンに味方の最大移動距離時間 </summary>
        public const int AllyMaxMoveTime = 240;
        /// <summary> 闘いにおいて、1ターンに敵の最大移動距離時間 </summary>
        public const int EnemyMaxMoveTime = 150;
        /// <summary> よろけが終わるのに必要なフリック時間 </summary>
        public const float FlickTime = 0.17f;
        /// <summary> 貼り付け時間 </summary>
        public const int HaritsukeTime = 150;
        /// <summary> 起き上がりキャラ無敵フレーム数 </summary>
        public const int RaiseInvincibleTime = 30;
        /// <summary> 職業スキル切り替えID </summary>
        public const int JobSkillID = 10000;
        /// <summary> 武器スキル切り替えID </summary>
        public const int WeaponSkillID = 100000;
        /// <summary> トラップスキル切り替えID </summary>
        public const int TrapSkillID = 1000000;
        /// <summary>職業スキルのインデックス </summary>
        public const int JobSkillIndex = 100;
        /// <summary>武器スキルのインデックス </summary>
        public const int WeaponSkillIndex = 1000;

        /// <summary> アーチャー職業スキルアニメーションID 矢セットモード開始</summary>
        public const int ArcherJobSkillInAnimID = 10107;
        /// <summary> アーチャー職業スキルアニメーションID 矢セットモード</summary>
        public const int ArcherJobSkillLoopAnimID = 10108;
        /// <summary> アーチャー職業スキルアニメーションID 矢セットモード終了時 </summary>
        public const int ArcherJobSkillOutAnimID = 10109;
        /// <summary> ウォーリア職業スキルアニメーションID 構え開始</summary>
        public const int WarriorJobSkillInAnimID = 10203;
        /// <summary> ウォーリア職業スキルアニメーションID 構え</summary>
        public const int WarriorJobSkillLoopAnimID = 10204;
        /// <summary> ウォーリア職業スキルアニメーションID 構え終了</summary>
        public const int WarriorJobSkillOutAnimID = 10205;
        /// <summary> シーフ職業スキルアニメーションID </summary>
        public const int ThiefJobSkillAnimID = 10302;
        /// <summary> シーフ職業スキルアニメーションID 炎スタイル </summary>
        public const int ThiefJobSkillStepAnimID = 10303;
        /// <summary> シーフ職業スキルアニメーションID 炎スタイル終了時 </summary>
        public const int ThiefJobSkillBackAnimID = 10304;
        /// <summary> シールダー職業スキルアニメーションID スタイル開始 </summary>
        public const int ShielderJobSkillInAnimID = 10406;
        /// <summary> シールダー職業スキルアニメーションID スタイル終了 </summary>
        public const int ShielderJobSkillOutAnimID = 10407;
        /// <summary> レンジャー職業スキルアニメーションID 置くモード </summary>
        public const int RangerJobSkillPutAnimID = 10508;

        /// <summary> レンジャー職業スキルアニメーションID 置く⇒投げる </summary>
        public const int RangerJobSkillThrowAnimID = 10509;
        /// <summary> レンジャー職業スキルアニメーションID ステップ(前方向に踏み込み、召喚石を投げる) </summary>
        public const int RangerJobSkillStepThrowAnimID = 10510;

        /// <summary> レンジャー職業スキルアニメーションID 召喚 </summary>
        public const int RangerJobSkillInvokeAnimID = 10511;

        /// <summary>武器素材のIDの始まり</summary>
        public const int WeaponMaterialID = 15214;

        /// <summary> Hpがピンチと判断される閾値 </summary>
        public const int DyingHpPer = 30;
        /// <summary> ひるみキャンセルレイジのブーストの増加率 </summary>
        public const float RageBoostModulus = 1.5f;
        /// <summary> すさまじい気迫のブースト増加率 </summary>
        public const float RageAgiBoostModulus = 0.5f;
        /// <summary> すさまじい気迫召喚ダメージ増加比率 </summary>
        public const float RageDmgModulus = 50f;

        /// <summary> 状態異常エリア効果時間 </summary>
        public const int AreaBuffTime = 3;

        /// <summary> 状態異常抵抗値基準 </summary>
        public const float BaseStatusAilmentResist = 1000f;
        /// <summary> フリーズの時の攻撃減少比率 </summary>
        public const float FreezeCutModulus = 0.5f;
        /// <summary>
        /// Uses the same 0.5 factor as FreezeCutModulus.
        /// </summary>
        public const float FeatherGravityModulus = 0.5f;
        /// <summary>アビリティ　地か踏みつけダウンアイコンの装飾削り　</summary>
        public const float RustyBreakModulus = 50f;
        /// <summary> 状態異常を受けて変化した場合0の場合、ケアからもらった本来の値 それ以下の場合、状態異常を受けたときに変化した値 </summary>
        public const int ForceStatusAilmentValue = -12369874;
        /// <summary> キックされてから戻ってくるまでの拘束時間 </summary>
        public const int DefaultBindTime = 150;
        /// <summary> 特性エフェクト不具合対処 ワンテンポおかしいのでバタバタさせない様にフレーム数を置いて表示 </summary>
        public const int TraitActivateInterval = 30;
        /// <summary> ボス一ゲージの体力 </summary>
        public const int RaidBossHealthPer1Gauge = 100000;
        /// <summary> バーサーカー激昂ダメージ比率 </summary>
        public const float BerserkerBerserkRate = 1.5f;
        /// <summary> 防御壁ダメージカット比率 </summary>
        public const int ShieldDamageCutPer = 50;
        /// <summary> 防御壁の最小リキャスト時間 </summary>
        public const int ShieldMinRecastTime = 300;
        /// <summary> 防御壁の最大リキャスト時間 </summary>
        public const int ShieldMaxRecastTime = 900;
        /// <summary> 防御壁の最小持続時間 </summary>
        public const int ShieldMinHoldTime = 30;
        /// <summary> 防御壁の最大持続時間 </summary>
        public const int ShieldMaxHoldTime = 180;
        /// <summary> 魔術師集中スキルダメージ増加比率 </summary>
        public const float MagicianConcentrateRate = 2f;

        /// <summary> 小魔晶石召喚数(１回) </summary>
        public const int SmallSoulCrystalUnit = 1;
        /// <summary> 中魔晶石召喚数(１回) </summary>
        public const int MediumSoulCrystalUnit = 30;
        /// <summary> 大魔晶石召喚数(１回) </summary>
        public const int LargeSoulCrystalUnit = 500;
        /// <summary> 特大魔晶石召喚数(１回) </summary>
        public const int ExtraLargeSoulCrystalUnit = 8000;
        /// <summary> 魔晶石最大召喚数(1Actor) </summary>
        public const int MaxSoulCrystalDropNum = 20;

        /// <summary> スキルの射程を測る指標  </summary>
        private const float SkillRangeModulus = 0.015f;

        /// <summary>
        /// スキルの射程を測るための比率
        /// </summary>
        /// <param name="skillRange">スキルの射程</param>
        /// <param name="unitSize">ユニットの大きさ</param>
        public static float GetSkillRange(float skillRange, float unitSize)
        {
            // A unit size of 0 is treated as 1 so the range never collapses to zero. For example,
            // skillRange 200 with unitSize 0 gives 200 × 0.015 × 1 = 3.
            if (unitSize == 0)
                unitSize = 1f;
            // The range scales linearly with unit size, so a unit of size 2 reaches twice as far.
            // A negative unit size passes through unchanged and gives a negative range.
            return skillRange * SkillRangeModulus * unitSize;
        }
    }
}
