/*
 * Loads the balloon, battle and other settings from PlayerPrefs when the component starts, removes
 * the four webview callback keys, and writes the gacha selection. SettingClear restores defaults
 * for the balloon and battle groups and persists them immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefsDataController : MonoBehaviourCustom
{
    public BalloonPrefs BalloonPrefs;
    public BattlePrefs BattlePrefs;
    public OtherPrefs OtherPrefs;
    public GachaPrefs GachaPrefs;
    
    void Start()
    {
        BalloonPrefs.Load();
        BattlePrefs.Load();
        OtherPrefs.Load();
        PrefsDataController.DeleteInfoCallbackPrefsData();
        GachaPrefs.Save();
    }

    /// <summary>
    /// Each group is reset and then saved; OtherPrefs and GachaPrefs are not touched here.
    /// </summary>
    public void SettingClear()
    {
        BalloonPrefs.SettingClear();
        BalloonPrefs.Save();
        BattlePrefs.SettingClear();
        BattlePrefs.Save();
    }

    public static void DeleteInfoCallbackPrefsData()
    {
        PlayerPrefs.DeleteKey("webview_event_id");
        PlayerPrefs.DeleteKey("webview_isRaid");
        PlayerPrefs.DeleteKey("webview_createRoom");
        PlayerPrefs.DeleteKey("webview_event");
    }
}
