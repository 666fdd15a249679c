/*
 * Holds battle display colors and a singleton of battle test switches. Colors keeps per-status
 * tints as static readonly values, mixing Color and Color32 fields, and sets the boss-appearance
 * and ultimate-skill tints to fully transparent. BattleConfig exposes its switches as public
 * fields for other code to read. Its Awake forces every bool switch off and the ailment back to
 * StatusAilment.None when the shared Config reports a production environment. The numeric values
 * MinRange and FlipOnFirstAttackFrame are not touched there, so they keep their configured values
 * in every environment.
 */
namespace Battle
{
    /// <summary> バトルでの各種ステータスの色 </summary>
    public class Colors
    {
        /// <summary> デフォルトカラー </summary>
        public static readonly UnityEngine.Color DefaultColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1.0f);
        /// <summary> ダメージカラー </summary>
        public static readonly UnityEngine.Color DamageColor = new UnityEngine.Color32(210, 0, 0, 255);
        /// <summary> 登場演出中のカラー </summary>
        public static readonly UnityEngine.Color BossAppearColor = UnityEngine.Color.clear;
        /// <summary> 超必殺技発動中のカラー </summary>
        public static readonly UnityEngine.Color UltHideColor = UnityEngine.Color.clear;

        /// <summary> 死亡カラー </summary>
        public static readonly UnityEngine.Color32 DeathColor = new UnityEngine.Color32(20, 20, 20, 255);
        /// <summary> 毒状態カラー </summary>
        public static readonly UnityEngine.Color32 PoisonColor = new UnityEngine.Color32(70, 0, 60, 255);
        /// <summary> 麻痺状態カラー </summary>
        public static readonly UnityEngine.Color32 ParalysisColor = new UnityEngine.Color32(220, 190, 75, 255);
        /// <summary> 凍結状態カラー </summary>
        public static readonly UnityEngine.Color32 FreezeColor = new UnityEngine.Color32(165, 205, 216, 255);
        /// <summary> 焼傷状態カラー </summary>
        public static readonly UnityEngine.Color32 BurnColor = new UnityEngine.Color32(38, 11, 0, 255);
        /// <summary> 浮遊状態カラー </summary>
        public static readonly UnityEngine.Color32 FloatingColor = new UnityEngine.Color32(158, 174, 172, 255);
        /// <summary> 呪い状態カラー </summary>
        public static readonly UnityEngine.Color32 CurseColor = new UnityEngine.Color32(36, 45, 71, 255);
        /// <summary> 沈黙状態カラー </summary>
        public static readonly UnityEngine.Color32 SilenceColor = new UnityEngine.Color32(112, 112, 112, 255);
        /// <summary> 拘束状態カラー </summary>
        public static readonly UnityEngine.Color32 BindColor = new UnityEngine.Color32(128, 128, 128, 255);
        /// <summary> 腐食状態カラー </summary>
        public static readonly UnityEngine.Color32 CorrosionColor = new UnityEngine.Color32(5, 41, 71, 255);
        /// <summary> 回復状態カラー </summary>
        public static readonly UnityEngine.Color32 RegenColor = new UnityEngine.Color32(30, 170, 128, 255);
        /// <summary> 狂化状態カラー </summary>
        public static readonly UnityEngine.Color32 RageColor1 = new UnityEngine.Color32(0xA0, 0x00, 0x00, 0xFF);
        /// <summary> 狂化状態＆呪い状態カラー </summary>
        public static readonly UnityEngine.Color32 RageColor2 = new UnityEngine.Color32(0x82, 0x00, 0x00, 0xFF);
        /// <summary> MoveSpeedUP状態カラー </summary>

        public static readonly UnityEngine.Color32 MoveSpeedBoostColor = new UnityEngine.Color32(161, 161, 161, 255);

    }

    /// <summary>
    /// Singleton of battle test switches; each bool starts false, and values set on the instance
    /// stay in effect unless Awake clears them for production.
    /// </summary>
    public class BattleConfig : Singleton<BattleConfig>
    {
        public bool EnableSkillEditor;
        public bool UnlimitedTime;
        public bool IgnoreDeathCount;
        public bool MinPlayerHP; //1にする
        public bool MinEnemyHP; //1にする
        public bool MaxPlayerHP; //9999にする
        public bool MaxEnemyHP; //9999にする
        /// <summary>
        /// Starts at 100 and Awake never resets it, so it keeps whatever value it holds in
        /// production too.
        /// </summary>
        public float MinRange = 100.0f;
        public bool EasyBreak;
        public bool EasyPartsBreak;
        public bool EasyKnockback;
        /// <summary>
        /// Works together with StatusAilment below, and Awake clears the two of them together.
        /// </summary>
        public bool ForceStatusAilment; //状態異常を確定にする
        /// <summary>
        /// Ailment kind used with ForceStatusAilment; production resets it to StatusAilment.None.
        /// </summary>
        public StatusAilment StatusAilment;
        public bool IgnoreRecast; // QTE強制
        public bool DisableFriendAI; // 味方AI無視
        public bool DisableEnemyAI; // 敵AI無視
        public bool EnableAllCancels;   // 自分の技で ArtsCanceled.* (=全キャンセル) を扱う
        public bool DisplayHateValue; // ヘイトバトルにおいて、主人公他の味方のヘイトを表示
        public bool LogDebuffStacks;    // debuff の重複付与情報をログとして出力
        public bool MaxWeaponSkillCanUse;    // 武器スキルを強制的に使用可能にする
        /// <summary>
        /// ガードスキル判定がうまくとれなくなる事象が確認され、不安要素を無くすため判定緩和処置としてFlipOnFirstAttackFrameを設定
        /// 最初にヒットとしてしまうフレーム数
        /// </summary>
        public int FlipOnFirstAttackFrame = 3;

        /// <summary>
        /// Switches are cleared only when Config's ProductionEnvironment is true; otherwise every
        /// value set on the instance is left as it is. A new bool switch added to this class needs
        /// its own reset line in this block, or it stays active in production.
        /// </summary>
        void Awake()
        {
            // Reads Config through its singleton at this point, so Config must already report the
            // environment correctly when this Awake runs.
            if (Singleton<Config>.Instance.ProductionEnvironment)
            {
                EnableSkillEditor = false;
                UnlimitedTime = false;
                IgnoreDeathCount = false;
                MinPlayerHP = false;
                MaxPlayerHP = false;
                MinEnemyHP = false;
                MaxEnemyHP = false;
                EasyBreak = false;
                EasyPartsBreak = false;
                EasyKnockback = false;
                ForceStatusAilment = false;
                // Reset together with ForceStatusAilment so no chosen ailment stays stored in
                // production.
                StatusAilment = StatusAilment.None;
                IgnoreRecast = false;
                DisableFriendAI = false;
                DisableEnemyAI = false;
                EnableAllCancels = false;
                DisplayHateValue = false;
                LogDebuffStacks = false;
                MaxWeaponSkillCanUse = false;
            }
        }
    }
}
