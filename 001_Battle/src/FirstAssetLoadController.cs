/*
 * Preloads a fixed list of asset bundle paths at game start and reports their combined progress to
 * GameMasterManager. A caller first uses GetLoadCount to learn the total progress scale, then runs
 * LoadAsset. LoadAsset waits for CacheManager.AssetHashData and hands off to AllLoadCoroutine,
 * which starts one LoadCoroutine per path, one frame apart, and waits until every path has loaded
 * successfully. All these coroutines share loadedCount, isError and resList: a failure in any one
 * of them stops the rest, shows a retry popup, and on retry the counters are cleared and Retry
 * restarts every path from index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has to be attached to a scene object, because its loads run as Unity coroutines started on this
/// behaviour. Every method reads the same firstLoadPath list, so adding, removing or reordering a
/// path changes the load order, the count used by AllLoadCoroutine and the progress total from
/// GetLoadCount all at once.
/// </summary>
public class FirstAssetLoadController : MonoBehaviourCustom
{
    /// <summary>
    /// Counts successful loads in the current pass. Only LoadCoroutine raises it. AllLoadCoroutine
    /// and the popup's retry callback reset it to zero. AllLoadCoroutine ends only when it reaches
    /// firstLoadPath.Count, so a load that never succeeds keeps that coroutine waiting.
    /// </summary>
    private int loadedCount = 0;
    /// <summary>
    /// Shared failure flag for every running LoadCoroutine. Once one load sets it, the others quit
    /// at their next check and no new loads start. It stays set until Retry clears it, and
    /// AllLoadCoroutine also clears it when it begins.
    /// </summary>
    private bool isError = false;
    /// <summary>
    /// Holds the raw sum of progress values from the last Progress call, before the multiplication
    /// by 100 that is sent to GameMasterManager.
    /// </summary>
    private float prog = 0f;
    /// <summary>
    /// Path count plus reference count, worked out by GetLoadCount before it multiplies by 100.
    /// AllLoadCoroutine uses it at the end to send loadNum * 100 as the final value, so it stays 0
    /// unless GetLoadCount ran first.
    /// </summary>
    private int loadNum = 0;
    /// <summary>
    /// Responses for loads started in the current pass, failed ones included. Progress and
    /// ResetProgress sum over this list. The retry callback clears it, so sums made after a retry
    /// cover only the new pass.
    /// </summary>
    private List<NetworkManager.NetworkResponse> resList = new List<NetworkManager.NetworkResponse>();


    // ゲーム開始後すぐに読み込むアセット
    private List<string> firstLoadPath = new List<string>
    {
        // ガチャ =====================
        "/Gacha/Door/door01_tex_c.ab",
        "/Gacha/Door/door02_tex_c.ab",
        "/Gacha/Door/door03_tex_c.ab",

        "/Gacha/Bg/gb0001_pre.ab",

        "/Gacha/Fairy/gf0001_pre.ab",
        "/Gacha/Fairy/gf0002_pre.ab",
        "/Gacha/Fairy/gf0102_01c.ab",

        "/Gacha/Cut/gc0001_pre.ab",

        "/Gacha/Item/gi0001_tex.ab",
        "/Gacha/Item/gi0002_tex.ab",
        "/Gacha/Item/gi0003_tex.ab",

        "/Gacha/Ensyutsu/ge0001_pre.ab",
        "/Gacha/Ensyutsu/ge0002_pre.ab",
        "/Gacha/Ensyutsu/ge0003_pre.ab",

        // 冒険 =======================
        // 冒険エフェクト
        "/Adventure/Adventure_eff/ae0002_pre.ab",
        "/Adventure/Adventure_eff/ae0006_pre.ab",
        "/Adventure/Adventure_eff/ae0007_pre.ab",
        "/Adventure/Adventure_eff/ae0008_pre.ab",
        "/Adventure/Adventure_eff/ae0009_pre.ab",
        "/Adventure/Adventure_eff/ae0010_pre.ab",
        "/Adventure/Adventure_eff/ae0011_pre.ab",
        "/Adventure/Adventure_eff/ae0012_pre.ab",
        "/Adventure/Adventure_eff/ae0013_pre.ab",
        "/Adventure/Adventure_eff/ae0014_pre.ab",
        "/Adventure/Adventure_eff/ae0015_pre.ab",
        "/Adventure/Adventure_eff/ae5000_pre.ab",
        "/Adventure/Adventure_eff/ae5001_pre.ab",
        "/Adventure/Adventure_eff/ae5002_pre.ab",

        // 感情エフェクト
        "/Adventure/Emotion_eff/ee0001_pre.ab",
        "/Adventure/Emotion_eff/ee0002_pre.ab",
        "/Adventure/Emotion_eff/ee0003_pre.ab",
        "/Adventure/Emotion_eff/ee0004_pre.ab",
        "/Adventure/Emotion_eff/ee0005_pre.ab",
        "/Adventure/Emotion_eff/ee0006_pre.ab",

        // シナリオテキスト
        "/Adventure/Scenario/ms0001_txt.ab",
        "/Adventure/Scenario/ms0002_txt.ab",
        "/Adventure/Scenario/ms0003_txt.ab",
        "/Adventure/Scenario/tutorial01.ab",
        "/Adventure/Scenario/tutorial02.ab",

        // キャラ感情パーツ
        "/Adventure/illust_emotion/un0131_em0001_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0001_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0003_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0003_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0006_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0006_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0007_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0007_c_tex.ab",
        "/Adventure/illust_emotion/un0131_em0008_a_tex.ab",
        "/Adventure/illust_emotion/un0131_em0008_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0001_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0001_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0003_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0003_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0005_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0005_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0006_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0006_c_tex.ab",
        "/Adventure/illust_emotion/un0132_em0007_a_tex.ab",
        "/Adventure/illust_emotion/un0132_em0007_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0001_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0001_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0003_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0003_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0005_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0005_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0006_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0006_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0007_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0007_c_tex.ab",
        "/Adventure/illust_emotion/un0133_em0008_a_tex.ab",
        "/Adventure/illust_emotion/un0133_em0008_c_tex.ab",
        "/Adventure/illust_emotion/un0134_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0134_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0134_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0134_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0135_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0135_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0001_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0001_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0003_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0003_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0005_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0005_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0006_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0006_c_tex.ab",
        "/Adventure/illust_emotion/un0136_em0007_a_tex.ab",
        "/Adventure/illust_emotion/un0136_em0007_c_tex.ab",
        "/Adventure/illust_emotion/un0141_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un0141_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un0141_em0008_a_tex.ab",
        "/Adventure/illust_emotion/un0141_em0008_c_tex.ab",
        "/Adventure/illust_emotion/un1000_em0002_a_tex.ab",
        "/Adventure/illust_emotion/un1000_em0002_c_tex.ab",
        "/Adventure/illust_emotion/un1000_em0003_a_tex.ab",
        "/Adventure/illust_emotion/un1000_em0003_c_tex.ab",
        "/Adventure/illust_emotion/un1000_em0004_a_tex.ab",
        "/Adventure/illust_emotion/un1000_em0004_c_tex.ab",
        "/Adventure/illust_emotion/un1000_em0008_a_tex.ab",
        "/Adventure/illust_emotion/un1000_em0008_c_tex.ab",

        // キャラ素材
        "/Adventure/illust_material/un0131_m.ab",
        "/Adventure/illust_material/un0132_m.ab",
        "/Adventure/illust_material/un0133_m.ab",
        "/Adventure/illust_material/un0134_m.ab",
        "/Adventure/illust_material/un0135_m.ab",
        "/Adventure/illust_material/un0136_m.ab",
        "/Adventure/illust_material/un0138_m.ab",
        "/Adventure/illust_material/un0139_m.ab",
        "/Adventure/illust_material/un0140_m.ab",
        "/Adventure/illust_material/un0141_m.ab",
        "/Adventure/illust_material/un1000_m.ab",

        "/Battle_bg/bb0004_pre.ab",
        "/Battle_bg/bb0012_pre.ab",
        "/Battle_bg/bb1000_pre.ab",
        "/Battle_bg/bb1001_pre.ab",

        // キャラアニメーション
        "/Character/C_Animation/Attack/ua0001_ani.ab",
        "/Character/C_Animation/Attack/ua0002_ani.ab",
        "/Character/C_Animation/Attack/ua0007_ani.ab",
        "/Character/C_Animation/Attack/ua0021_ani.ab",
        "/Character/C_Animation/Attack/ua0022_ani.ab",
        "/Character/C_Animation/Attack/ua0023_ani.ab",
        "/Character/C_Animation/Attack/ua0041_ani.ab",
        "/Character/C_Animation/Attack/ua0043_ani.ab",
        "/Character/C_Animation/Attack/ua0061_ani.ab",
        "/Character/C_Animation/Attack/ua0063_ani.ab",
        "/Character/C_Animation/Attack/ua0081_ani.ab",
        "/Character/C_Animation/Attack/ua0083_ani.ab",
        "/Character/C_Animation/Attack/ua0103_ani.ab",
        "/Character/C_Animation/Attack/ua0107_ani.ab",
        "/Character/C_Animation/Attack/ua0135_ani.ab",
        "/Character/C_Animation/Attack/ua0449_ani.ab",
        "/Character/C_Animation/Attack/ua0451_ani.ab",
        "/Character/C_Animation/Attack/ua0471_ani.ab",
        "/Character/C_Animation/Attack/ua0561_ani.ab",
        "/Character/C_Animation/Attack/ua0615_ani.ab",
        "/Character/C_Animation/Attack/ua0625_ani.ab",

        "/Character/C_Animation/Base_set/jo0001_base_set.ab",
        "/Character/C_Animation/Base_set/jo0002_base_set.ab",
        "/Character/C_Animation/Base_set/jo0003_base_set.ab",
        "/Character/C_Animation/Base_set/jo0004_base_set.ab",
        "/Character/C_Animation/Base_set/jo0005_base_set.ab",
        "/Character/C_Animation/Base_set/jo0006_base_set.ab",
        "/Character/C_Animation/Base_set/jo0007_base_set.ab",
        "/Character/C_Animation/Base_set/jo0008_base_set.ab",
        "/Character/C_Animation/Base_set/jo0009_base_set.ab",
        "/Character/C_Animation/Base_set/jo0010_base_set.ab",

        "/Character/C_Animation/Cast/uc00010001_ani.ab",
        "/Character/C_Animation/Cast/uc00010002_ani.ab",

        "/Character/C_Animation/Emotion/ue0001f04_ani.ab",
        "/Character/C_Animation/Emotion/ue0001f05_ani.ab",
        "/Character/C_Animation/Emotion/ue0001m01_ani.ab",

        "/Character/C_Animation/Story/us0001_ani.ab",
        "/Character/C_Animation/Story/us0003_ani.ab",
        "/Character/C_Animation/Story/us0006_ani.ab",
        "/Character/C_Animation/Story/us0014_ani.ab",
        "/Character/C_Animation/Story/us0016_ani.ab",
        "/Character/C_Animation/Story/us0019_ani.ab",
        "/Character/C_Animation/Story/us0027_ani.ab",
        "/Character/C_Animation/Story/us0028_ani.ab",
        "/Character/C_Animation/Story/us0039_ani.ab",
        "/Character/C_Animation/Story/us0055_ani.ab",
        "/Character/C_Animation/Story/us0056_ani.ab",
        "/Character/C_Animation/Story/us0060_ani.ab",
        "/Character/C_Animation/Story/us0061_ani.ab",
        "/Character/C_Animation/Story/us2000_ani.ab",
        "/Character/C_Animation/Story/us2001_ani.ab",
        "/Character/C_Animation/Story/us2002_ani.ab",
        "/Character/C_Animation/Story/us2003_ani.ab",
        "/Character/C_Animation/Story/us2004_ani.ab",
        "/Character/C_Animation/Story/us2005_ani.ab",
        "/Character/C_Animation/Story/us2006_ani.ab",
        "/Character/C_Animation/Story/us5000_ani.ab",
        "/Character/C_Animation/Story/us5001_ani.ab",
        "/Character/C_Animation/Story/us5002_ani.ab",

        "/Character/C_Animation/Ult/uu0002_ani.ab",
        "/Character/C_Animation/Ult/uu0046_ani.ab",
        "/Character/C_Animation/Ult/uu0066_ani.ab",
        "/Character/C_Animation/Ult_position/uu0002_position_ani.ab",
        "/Character/C_Animation/Ult_position/uu0046_position_ani.ab",
        "/Character/C_Animation/Ult_position/uu0066_position_ani.ab",

        "/Character/C_Animation/Unique/jo0001_unique01_ani.ab",
        "/Character/C_Animation/Unique/jo0007_unique01_ani.ab",
        "/Character/C_Animation/Unique/jo0007_unique02_ani.ab",
        "/Character/C_Animation/Unique/jo0007_unique03_ani.ab",
        "/Character/C_Animation/Unique/jo0010_unique01_ani.ab",

        "/Character/C_Animation/idle/un0068_idle_ani.ab",
        "/Character/C_Animation/idle/un0131_idle_ani.ab",
        "/Character/C_Animation/idle/un0132_idle_ani.ab",
        "/Character/C_Animation/idle/un0133_idle_ani.ab",
        "/Character/C_Animation/idle/un0134_idle_ani.ab",
        "/Character/C_Animation/idle/un0135_idle_ani.ab",
        "/Character/C_Animation/idle/un0136_idle_ani.ab",
        "/Character/C_Animation/idle/un0138_idle_ani.ab",
        "/Character/C_Animation/idle/un0139_idle_ani.ab",
        "/Character/C_Animation/idle/un0141_idle_ani.ab",
        "/Character/C_Animation/idle/un1000_idle_ani.ab",

        // キャラエフェクト
        "/Character/C_Effect/Attack/ua0001_eff.ab",
        "/Character/C_Effect/Attack/ua0002_eff.ab",
        "/Character/C_Effect/Attack/ua0007_eff.ab",
        "/Character/C_Effect/Attack/ua0023_eff.ab",
        "/Character/C_Effect/Attack/ua0061_eff.ab",
        "/Character/C_Effect/Attack/ua0063_eff.ab",
        "/Character/C_Effect/Attack/ua0081_eff.ab",
        "/Character/C_Effect/Attack/ua0083_eff.ab",
        "/Character/C_Effect/Attack/ua0103_eff.ab",
        "/Character/C_Effect/Attack/ua0107_eff.ab",
        "/Character/C_Effect/Attack/ua0135_eff.ab",
        "/Character/C_Effect/Attack/ua0449_eff.ab",
        "/Character/C_Effect/Attack/ua0451_eff.ab",
        "/Character/C_Effect/Attack/ua0471_eff.ab",
        "/Character/C_Effect/Attack/ua0561_eff.ab",
        "/Character/C_Effect/Attack/ua0615_eff.ab",
        "/Character/C_Effect/Attack/ua0625_eff.ab",

        "/Character/C_Effect/Cast/um00010001_eff.ab",
        "/Character/C_Effect/Cast/um00010002_eff.ab",
        "/Character/C_Effect/Cast/um00010003_eff.ab",
        "/Character/C_Effect/Cast/um00030001_eff.ab",
        "/Character/C_Effect/Cast/um00030002_eff.ab",
        "/Character/C_Effect/Cast/um00030003_eff.ab",

        "/Character/C_Effect/Ult/uu0002_eff.ab",
        "/Character/C_Effect/Ult/uu0046_eff.ab",
        "/Character/C_Effect/Ult/uu0066_eff.ab",

        "/Character/C_Effect/Unique/jo0001_unique01_eff.ab",
        "/Character/C_Effect/Unique/jo0010_unique01_eff.ab",

        // キャラモデル（戦闘）
        "/Character/C_Model/un0068_pre.ab",
        "/Character/C_Model/un0131_pre.ab",
        "/Character/C_Model/un0132_pre.ab",
        "/Character/C_Model/un0133_pre.ab",
        "/Character/C_Model/un0134_pre.ab",
        "/Character/C_Model/un0135_pre.ab",
        "/Character/C_Model/un0136_pre.ab",
        "/Character/C_Model/un0137_pre.ab",
        "/Character/C_Model/un0138_pre.ab",
        "/Character/C_Model/un0139_pre.ab",
        "/Character/C_Model/un0141_pre.ab",
        "/Character/C_Model/un1000_pre.ab",
        "/Character/C_Model/un2000_pre.ab",
        "/Character/C_Model/un2001_pre.ab",
        "/Character/C_Model/un2002_pre.ab",

        // 戦闘エフェクト
        "/Effect/Battle/Entry/me0001_eff.ab",
        "/Effect/Battle/Hit/he0001_eff.ab",
        "/Effect/Battle/Hit/he0002_eff.ab",
        "/Effect/Battle/Hit/he0003_eff.ab",
        "/Effect/Battle/Hit/he0004_eff.ab",
        "/Effect/Battle/Hit/he0005_eff.ab",
        "/Effect/Battle/Hit/he0006_eff.ab",
        "/Effect/Battle/Hit/he0007_eff.ab",
        "/Effect/Battle/Hit/he0008_eff.ab",
        "/Effect/Battle/Hit/he0009_eff.ab",
        "/Effect/Battle/Hit/he0010_eff.ab",
        "/Effect/Battle/Hit/he0011_eff.ab",
        "/Effect/Battle/Hit/he0012_eff.ab",
        "/Effect/Battle/Hit/he0013_eff.ab",
        "/Effect/Battle/Hit/he0014_eff.ab",
        "/Effect/Battle/Hit/he0015_eff.ab",
        "/Effect/Battle/Hit/he0016_eff.ab",
        "/Effect/Battle/Hit/he0017_eff.ab",
        "/Effect/Battle/Hit/he0018_eff.ab",
        "/Effect/Battle/Hit/he0019_eff.ab",
        "/Effect/Battle/Hit/he0020_eff.ab",
        "/Effect/Battle/Hit/he0021_eff.ab",
        "/Effect/Battle/Hit/he0022_eff.ab",
        "/Effect/Battle/Hit/he0023_eff.ab",
        "/Effect/Battle/Hit/he0024_eff.ab",
        "/Effect/Battle/Hit/he0025_eff.ab",
        "/Effect/Battle/Hit/he0026_eff.ab",
        "/Effect/Battle/Hit/he0027_eff.ab",
        "/Effect/Battle/Hit/he0028_eff.ab",
        "/Effect/Battle/Hit/he0029_eff.ab",
        "/Effect/Battle/Hit/he0030_eff.ab",

        "/Effect/Battle/Other/ce0001_eff.ab",
        "/Effect/Battle/Other/ce0002_eff.ab",
        "/Effect/Battle/Other/ce0005_eff.ab",
        "/Effect/Battle/Other/ce0006_eff.ab",
        "/Effect/Battle/Other/ce0007_eff.ab",
        "/Effect/Battle/Other/ce0008_eff.ab",
        "/Effect/Battle/Other/ce0011_eff.ab",
        "/Effect/Battle/Other/ce0012_eff.ab",
        "/Effect/Battle/Other/ce0013_eff.ab",
        "/Effect/Battle/Other/ce0014_eff.ab",
        "/Effect/Battle/Other/ce0015_eff.ab",
        "/Effect/Battle/Other/ce0016_eff.ab",
        "/Effect/Battle/Other/ce0017_eff.ab",
        "/Effect/Battle/Other/ce0018_eff.ab",
        "/Effect/Battle/Other/ce0019_eff.ab",
        "/Effect/Battle/Other/ce0020_eff.ab",
        "/Effect/Battle/Other/ce0021_eff.ab",
        "/Effect/Battle/Other/ce0022_eff.ab",
        "/Effect/Battle/Other/ce0023_eff.ab",
        "/Effect/Battle/Other/ce0024_eff.ab",
        "/Effect/Battle/Other/ce0025_eff.ab",
        "/Effect/Battle/Other/ce0026_eff.ab",
        "/Effect/Battle/Other/ce0027_eff.ab",

        "/Effect/Battle/States/Buff/sb0001_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0001_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0002_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0002_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0003_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0003_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0004_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0004_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0005_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0005_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0006_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0006_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0007_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0007_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0008_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0008_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0009_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0009_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0010_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0010_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0011_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0011_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0012_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0012_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0013_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0013_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0014_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0014_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0015_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0015_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0016_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0016_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0017_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0017_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0018_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0018_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0020_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0020_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0022_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0022_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0023_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0023_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0024_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0024_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0025_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0025_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0026_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0026_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0027_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0027_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0028_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0028_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0029_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0029_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0030_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0030_loop_eff.ab",
        "/Effect/Battle/States/Buff/sb0031_in_eff.ab",
        "/Effect/Battle/States/Buff/sb0031_loop_eff.ab",

        "/Effect/Battle/States/Debuff/sd0001_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0001_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0002_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0002_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0003_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0003_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0004_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0004_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0005_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0005_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0006_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0006_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0007_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0007_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0008_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0008_loop_eff.ab",
        "/Effect/Battle/States/Debuff/sd0011_in_eff.ab",
        "/Effect/Battle/States/Debuff/sd0011_loop_eff.ab",

        // 画像
        "/Image/Banner/bg0002_big_tex.ab",
        "/Image/Banner/bg0002_mini_tex.ab",
        "/Image/Banner/bn0001_big_tex.ab",
        "/Image/Banner/bn0004_big_tex.ab",
        "/Image/Tips/ti0003_tex.ab",
        "/Image/Tips/ti0004_tex.ab",
        "/Image/Tips/ti0005_tex.ab",
        "/Image/Tips/ti0006_tex.ab",
        "/Image/Tips/ti0009_tex.ab",
        "/Image/Tips/ti0017_tex.ab",
        "/Image/Tips/ti0018_tex.ab",
        "/Image/Tips/ti0019_tex.ab",
        "/Image/Tips/ti0020_tex.ab",
        "/Image/Tutorial/it0001_tex.ab",
        "/Image/Tutorial/it0002_tex.ab",
        "/Image/Tutorial/it0003_tex.ab",
        "/Image/Tutorial/it0004_tex.ab",
        "/Image/Tutorial/it0005_tex.ab",
        "/Image/Tutorial/it0006_tex.ab",
        "/Image/Tutorial/it0007_tex.ab",
        "/Image/Ui_bg/bu0001_tex.ab",
        "/Image/Ui_bg/bu0002_tex.ab",
        "/Image/Ui_bg/bu0003_tex.ab",
        "/Image/Ui_bg/bu0005_tex.ab",
        "/Image/Ui_bg/bu0008_tex.ab",
        "/Image/icon/Item/ci0001_tex.ab",
        "/Image/icon/Item/ci0002_tex.ab",
        "/Image/icon/Monster/mm0003_tex.ab",
        "/Image/icon/Rune/ru0001_tex.ab",
        "/Image/icon/Rune/ru0016_tex.ab",
        "/Image/icon/Rune/ru0028_tex.ab",
        "/Image/icon/Status/ib0002_tex.ab",
        "/Image/icon/User2/pe0001_tex.ab",
        "/Image/icon/job_battle/jo0001_battle_tex.ab",
        "/Image/icon/job_battle/jo0007_battle_tex.ab",
        "/Image/icon/job_battle/jo0010_battle_tex.ab",
        "/Image/icon/job_medium/jo0001_medium_tex.ab",
        "/Image/icon/job_medium/jo0007_medium_tex.ab",
        "/Image/icon/job_medium/jo0010_medium_tex.ab",
        "/Image/icon/job_mini/jo0001_mini_tex.ab",
        "/Image/icon/job_mini/jo0007_mini_tex.ab",
        "/Image/icon/job_mini/jo0010_mini_tex.ab",
        "/Image/illust/BattleIcon_128/un0131_battle_tex.ab",
        "/Image/illust/BattleIcon_128/un0133_battle_tex.ab",
        "/Image/illust/BattleIcon_128/un0136_battle_tex.ab",
        "/Image/illust/Icon_128/un0131_mini_tex.ab",
        "/Image/illust/Icon_128/un0133_mini_tex.ab",
        "/Image/illust/Icon_128/un0136_mini_tex.ab",
        "/Image/illust/UpperBody_1024/un0001_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0001_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0007_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0007_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0010_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0010_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0060_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0068_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0068_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0131_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0131_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0132_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0132_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0133_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0133_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0134_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0134_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0135_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0135_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0136_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0136_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0138_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0138_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0139_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0139_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0140_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0140_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un0141_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un0141_up_c_tex.ab",
        "/Image/illust/UpperBody_1024/un1000_up_a_tex.ab",
        "/Image/illust/UpperBody_1024/un1000_up_c_tex.ab",
        "/Image/illust/tanzaku_512/un0131_tanzaku02_tex.ab",
        "/Image/illust/tanzaku_512/un0133_tanzaku02_tex.ab",
        "/Image/illust/tanzaku_512/un0136_tanzaku02_tex.ab",
        "/Map/Map_Bg/wm0001_bg_pre.ab",
        "/Map/Map_Icon/wl0001_pre.ab",
        "/Map/Map_Icon/wl0002_pre.ab",
        "/Map/Map_Icon/wl0003_pre.ab",
        "/Map/Map_Icon/wl0004_pre.ab",
        "/Map/Map_Icon/wl0005_pre.ab",
        "/Map/Map_Icon/wl0006_pre.ab",
        "/Map/Map_Icon/wl0007_pre.ab",
        "/Map/Map_Position/wm0001_position_pre.ab",

        // モンスター
        "/Monster/M_Animation/Attack/ma00010001_ani.ab",
        "/Monster/M_Animation/Attack/ma00010002_ani.ab",
        "/Monster/M_Animation/Attack/ma00010003_ani.ab",
        "/Monster/M_Animation/Attack/ma00030001_ani.ab",
        "/Monster/M_Animation/Attack/ma00030002_ani.ab",
        "/Monster/M_Animation/Attack/ma00030003_ani.ab",
        "/Monster/M_Animation/Attack/ma00030004_ani.ab",
        "/Monster/M_Animation/Attack/ma00030005_ani.ab",
        "/Monster/M_Animation/Attack/ma00030006_ani.ab",
        "/Monster/M_Animation/Attack/ma00620109_ani.ab",
        "/Monster/M_Animation/Attack/ma00620151_ani.ab",
        "/Monster/M_Animation/Attack/ma00690173_ani.ab",
        "/Monster/M_Animation/Attack/ma00690174_ani.ab",
        "/Monster/M_Animation/Attack/ma00690175_ani.ab",
        "/Monster/M_Effect/Attack/ma0001_eff.ab",
        "/Monster/M_Effect/Attack/ma0002_eff.ab",
        "/Monster/M_Effect/Attack/ma0003_eff.ab",
        "/Monster/M_Effect/Attack/ma0004_eff.ab",
        "/Monster/M_Effect/Attack/ma0005_eff.ab",
        "/Monster/M_Effect/Attack/ma0006_eff.ab",
        "/Monster/M_Effect/Attack/ma0109_eff.ab",
        "/Monster/M_Effect/Attack/ma0151_eff.ab",
        "/Monster/M_Effect/Attack/ma0173_eff.ab",
        "/Monster/M_Effect/Attack/ma0174_eff.ab",
        "/Monster/M_Effect/Attack/ma0175_eff.ab",
        "/Monster/M_Model_Set/mk0001_pre.ab",
        "/Monster/M_Model_Set/mk0003_pre.ab",
        "/Monster/M_Model_Set/mk0062_pre.ab",
        "/Monster/M_Model_Set/mk0069_pre.ab",
        "/Monster/M_Model_Set/mk0500_pre.ab",

        // UI演出
        "/Production/UI/pu0008_pre.ab",
        "/Production/UI/pu0012_pre.ab",
        "/Production/UI/pu0013_pre.ab",
        "/Production/UI/pu0014_pre.ab",
        "/Production/UI/pu0015_pre.ab",
        "/Production/UI/pu0020_pre.ab",
        "/Production/UI/pu0021_pre.ab",
        "/Production/UI/pu0022_pre.ab",
        "/Production/UI/pu0023_pre.ab",
        "/Production/UI/pu0024_pre.ab",
        "/Production/UI/pu0025_pre.ab",
        "/Production/UI/pu0026_pre.ab",
        "/Production/UI/pu0027_pre.ab",
        "/Production/UI/pu0028_pre.ab",
        "/Production/UI/pu0029_pre.ab",



        // 変わる物
        "/Image/icon/BattleChat/cb0001_tex",
        "/Image/icon/BattleChat/cb0002_tex",
        "/Image/icon/BattleChat/cb0003_tex",
        "/Image/icon/BattleChat/cb0004_tex",
        "/Image/icon/BattleChat/cb0005_tex",
        "/Image/icon/BattleChat/cb0006_tex",
        "/Image/icon/BattleChat/cb0007_tex",
        "/Image/icon/BattleChat/cb0008_tex",
        "/Image/icon/BattleChat/cb0009_tex",
        "/Image/icon/BattleChat/cb0010_tex",
        "/Image/icon/BattleChat/cb0011_tex",
        "/Image/icon/BattleChat/cb0012_tex",
        "/Image/icon/BattleChat/cb0013_tex",
    };


    /// <summary>
    /// 読み込むアセットの数を返す
    /// </summary>
    /// <returns></returns>
    public int GetLoadCount()
    {
        // 計算対象になっているか
        List<string> referencekey = new List<string>();
        // Starts from one unit per path, duplicates included. References are then added once per
        // distinct file name, below.
        int count = firstLoadPath.Count;
        // Example: with three paths where only the first file name has an entry in
        // CacheManager.ReferenceList, holding two items, count goes 3 → 5 and the method returns
        // 500.
        for (int i = 0; i < firstLoadPath.Count; i++)
        {
            // A leading slash gives an empty first element. For "/Gacha/Door/door01_tex_c.ab" the
            // split gives "", "Gacha", "Door", "door01_tex_c.ab".
            string[] pathParts = firstLoadPath[i].Split('/');
            // The key is the last segment, the bare file name. Entries without an extension, such
            // as "/Image/icon/BattleChat/cb0001_tex", give "cb0001_tex". Two paths in different
            // folders with the same file name map to the same key.
            string key = pathParts[pathParts.Length - 1];
            // When ReferenceList is null or has no entry for the key, the path adds only its base
            // unit. The null check lets this run before CacheManager has filled that list.
            if (CacheManager.ReferenceList != null && CacheManager.ReferenceList.ContainsKey(key))
            {
                // Guards against counting one file name's references twice when the same name
                // shows up more than once in firstLoadPath.
                if(!referencekey.Contains(key))
                {
                    // Adds the size of the collection stored for this key.
                    count += CacheManager.ReferenceList[key].Count;
                    referencekey.Add(key);
                }
            }
        }
        // The list is local and is dropped on return anyway. Clearing it does not change the
        // result.
        referencekey.Clear();
        // Stored unscaled here. The ×100 is applied both in the return below and in
        // AllLoadCoroutine's final report.
        loadNum = count;

        // Scaled by 100 to match Progress, which sends the summed per-response progress times 100,
        // and the final loadNum * 100 report.
        return count * 100;
    }


    /// <summary>
    /// ファーストアセットの読み込み
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadAsset()
    {
        // HASH値読み込みまで待つ
        while (CacheManager.AssetHashData == null) yield return null;

        // Runs the whole batch as a nested coroutine, so whoever yields on LoadAsset resumes only
        // after AllLoadCoroutine has seen every path loaded and sent its final progress.
        yield return StartCoroutine(AllLoadCoroutine());
    }



    /// <summary>
    /// Starts one LoadCoroutine per path, one frame apart, and does not wait for each to finish
    /// before starting the next. So many loads run at once. It then waits on loadedCount, which the
    /// LoadCoroutines raise themselves, instead of waiting on the loads directly.
    /// </summary>
    private IEnumerator AllLoadCoroutine()
    {
        // Resets the shared counters so a fresh run starts from zero successes and no failure.
        loadedCount = 0;
        // Clearing here also undoes a failure left over from an earlier run on this component.
        isError = false;

        // 読み込みキックしないとダウンロード/キャッシュチェック中の時のカウントが始まらないので修正
        int max = firstLoadPath.Count;
        // The loop runs over every index even after a failure. Only the start of new loads is
        // skipped, while Progress keeps reporting each frame.
        for (int i = 0; i < max; i++)
        {
            // Waits one frame before each start, so with N paths the last load begins about N
            // frames after the first.
            yield return 0;

            // After any load has failed, the remaining paths are not started here. Retry starts
            // the whole list again if the player picks the retry option.
            if (!isError)
            {
                // Not yielded on. The coroutine runs independently, and its result reaches this
                // method only through loadedCount and isError.
                StartCoroutine(LoadCoroutine(firstLoadPath[i]));
            }
            // Reports progress after each start, so the bar moves while requests are still being
            // issued.
            Progress();
        }

        // Only successful loads raise loadedCount, so after a failure this loop keeps going while
        // Retry reloads the list and the count climbs back from zero. It also keeps looping while
        // loadedCount stays below max, for example after the player picks the other popup option.
        while (loadedCount < max)
        {
            // Keeps sending the summed progress once per frame while the remaining loads finish.
            Progress();
            yield return 0;
        }
        // One last report after the final success, before the fixed completion value below.
        Progress();

        // 読み込みキャッシュを消しておく（DLアセットを繰り返し実行しないように）
        StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());

        // 最低値を足す
        Singleton<GameMasterManager>.Instance.IncrementAssetLoadingCountComp(loadNum * 100.0f);
    }


    /// <summary>
    /// Loads one bundle path and tracks its response. On success it raises loadedCount. On failure
    /// it flags the whole batch as failed and asks the player to retry or go back.
    /// </summary>
    private IEnumerator LoadCoroutine(string path)
    {
        // A load started just as another failed exits at once, without requesting anything or
        // adding to resList.
        if (isError)
        {
            // Ends this coroutine without touching loadedCount.
            yield break;
        }

        // The using block disposes the response when the coroutine ends, on any path that reaches
        // the end of the block, including the yield break exits below.
        using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false, true, 0, string.Empty))
        {
            // Added before waiting, so Progress counts this load's partial progress while it runs.
            resList.Add(res);

            // Polls the response once per frame until it reports completion.
            while (!res.IsDone)
            {
                // One frame between polls.
                yield return 0;
                // Another load's failure sets the shared flag. This load then stops waiting
                // without checking its own result.
                if (isError)
                {
                    // Leaves without counting or reporting this response, even if it later
                    // completes.
                    yield break;
                }
            }

            // Any non-null Error counts as a failure, whatever its kind. Every failure leads to the
            // popup below.
            if (res.Error != null)
            {
                // Set first, so concurrent LoadCoroutines and the start loops in AllLoadCoroutine
                // and Retry stop issuing and counting loads.
                isError = true;

                // セットしたリストを削除
                Singleton<AssetBundleManager>.Instance.CancelLoad();

                // 再開通信時に処理がはやすぎるので修正
                if (res.isTimeout || res.Error != null)
                {
                    // Set by either popup callback. The loop below waits on it so this coroutine
                    // stays alive until the player chooses.
                    bool isEnd = false;

                    // Stops any Retry coroutine started by name on this behaviour, so a failure
                    // during a retry pass does not leave the earlier Retry still starting loads
                    // alongside the next one.
                    StopCoroutine("Retry");

                    // Takes a label and two callbacks. The first callback starts a new pass and
                    // the second returns to the logo scene. Both set isEnd.
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup(
                        "いいえ",
                        () => {
                            // Sends 0 through the same GameMasterManager call that Progress uses,
                            // before the pass starts over.
                            Singleton<GameMasterManager>.Instance.IncrementAssetLoadingCountComp(0.0f);

                            // A fresh pass counts from zero, so AllLoadCoroutine's wait needs
                            // every path to succeed again, including ones that already loaded.
                            loadedCount = 0;
                            // Drops the old responses so Progress and ResetProgress sum only loads
                            // from the new pass.
                            resList.Clear();

                            // Started by name so the StopCoroutine("Retry") above can find and
                            // stop it. The argument 0 restarts from the first path.
                            StartCoroutine("Retry", 0);

                            // Releases the wait loop below.
                            isEnd = true;
                        },
                        () => {
                            // Leaves the load flow and starts the return to the logo scene.
                            // isError stays set, so no further loads start.
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());

                            // Releases the wait loop below.
                            isEnd = true;
                        });
                    // ここで処理終了まで発行しない処理
                    while (!isEnd)
                    {
                        // Yields once per frame until a popup callback runs.
                        yield return 0;
                    }
                    // 以下の処理に入るのを避ける
                    yield break;
                }
            }
            else if (!isError)
            {
                // Counted only when no other load has failed, so successes finishing after a
                // failure are not counted toward the finished pass.
                loadedCount++;
                // Reports progress right away, so a finishing load shows up without waiting for
                // AllLoadCoroutine's next frame.
                Progress();
            }
        }

    }

    // 再開通信時に処理がはやすぎるので修正
    private IEnumerator Retry(int StartIndex)
    {
        // 読み込みキャッシュを消しておく（DLアセットを繰り返し実行しないように）
        yield return StartCoroutine(Singleton<NetworkManager>.Instance.ClearCache());

        // Subtracts the summed progress of whatever responses resList holds at this point, through
        // GameMasterManager.IncrementLoadingCountComp.
        ResetProgress();
        // Cleared only after ClearCache has finished, so the new loads below can start and count.
        isError = false;

        // Walks the same list as AllLoadCoroutine. That coroutine is still waiting on loadedCount,
        // and the loads started here are what let it finish.
        int max = firstLoadPath.Count;
        // The popup passes 0, so every path, including ones that already succeeded, is requested
        // again.
        for (int i = StartIndex; i < max; i++)
        {
            // Spaces the starts one frame apart, as in AllLoadCoroutine.
            yield return 0;

            // If a load in this pass fails, the remaining paths are skipped and the new popup
            // decides whether another Retry runs.
            if (!isError)
            {
                // The string form starts LoadCoroutine with the path as its single argument.
                StartCoroutine("LoadCoroutine", firstLoadPath[i]);
            }
            // Keeps the bar moving while this pass issues its requests.
            Progress();
        }
    }

    /// <summary>
    /// 進捗計算
    /// </summary>
    private void Progress()
    {
        // Recomputes the full total on every call instead of adding differences, so calling it
        // many times per frame does not inflate the value.
        float cnt = 0;
        // Walks the responses of the current pass only. After a retry the cleared list gives a
        // lower total, which then grows again.
        for (int i = 0; i < resList.Count; i++)
        {
            // Each response adds two fields, progress and commonProgress. Their ranges come from
            // NetworkManager.
            cnt += resList[i].progress;
            // Example: two responses with progress 0.5 and commonProgress 0, plus 1 and 0, give
            // cnt 1.5 and a report of 150.
            cnt += resList[i].commonProgress;
        }

        // Stored before scaling, for later reference.
        prog = cnt;
        // The ×100 puts the value on the same scale as GetLoadCount's total.
        Singleton<GameMasterManager>.Instance.IncrementAssetLoadingCountComp(cnt * 100.0f);
    }

    /// <summary>
    /// 進捗リセット
    /// </summary>
    private void ResetProgress()
    {
        // Sums progress and commonProgress over resList the same way Progress does.
        float cnt = 0;
        // An empty resList gives 0, so nothing is subtracted.
        for (int i = 0; i < resList.Count; i++)
        {
            // Same fields as Progress, so the amount removed matches what Progress would report
            // for the same list.
            cnt += resList[i].progress;
            // Added together with progress, as in Progress.
            cnt += resList[i].commonProgress;
        }

        // The raw sum is passed negated and not multiplied by 100, to IncrementLoadingCountComp, a
        // different GameMasterManager method from the one Progress calls.
        Singleton<GameMasterManager>.Instance.IncrementLoadingCountComp(-cnt);
    }



#region Propaty

    /// <summary>
    /// ファーストアセットのリスト
    /// </summary>
    public List<string> FirstLoadPath { get { return firstLoadPath; } }

#endregion
}
