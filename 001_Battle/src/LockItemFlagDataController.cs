/*
 * Holds six integer-to-integer lock flag tables, one per JSON section key: multi, event, zone for
 * solo, step for battle step, raid and experience. SetlockItemFlagData takes a JSON object. Each
 * section present in it first empties its table and then fills it from that section's object,
 * converting keys and values to integers. Sections missing from the input keep their old contents,
 * so a partial update replaces only the tables it names.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class LockItemFlagDataController : MonoBehaviourCustom
{
    /// <summary>
    /// ロックフラグマルチデータ
    /// </summary>
    /// <value>ロックフラグデータ</value>
    public Dictionary<int, int> lockItemFlagMultiData { get; private set; }

    /// <summary>
    /// ロックフラグイベントデータ
    /// </summary>
    /// <value>ロックフラグデータ</value>
    public Dictionary<int, int> lockItemFlagEventData { get; private set; }

    /// <summary>
    /// ロックフラグソロデータ
    /// </summary>
    /// <value>ロックフラグデータ</value>
    public Dictionary<int, int> lockItemFlagSoloData { get; private set; }

    /// <summary>
    /// ロックフラグ闘技場データ
    /// </summary>
    /// <value>ロックフラグ闘技場データ</value>
    public Dictionary<int, int> lockItemFlagBattleStepData { get; private set; }

    /// <summary>
    /// ロックフラグレイドデータ
    /// </summary>
    /// <value>ロックフラグレイドデータ</value>
    public Dictionary<int, int> lockItemFlagRaidData { get; private set; }

    /// <summary>
    /// ロックフラグ経験値データ
    /// </summary>
    /// <value>ロックフラグ経験値データ</value>
    public Dictionary<int, int> lockItemFlagExpData { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        // All six tables are created here, so SetlockItemFlagData must run after Awake.
        lockItemFlagMultiData = new Dictionary<int, int>();
        lockItemFlagEventData = new Dictionary<int, int>();
        lockItemFlagSoloData = new Dictionary<int, int>();
        lockItemFlagBattleStepData = new Dictionary<int, int>();
        lockItemFlagRaidData = new Dictionary<int, int>();
        lockItemFlagExpData = new Dictionary<int, int>();
    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="json">Json.</param>
    public void SetlockItemFlagData(JsonData json)
    {
        #region INIT
        // A null input or any input that is not an object leaves every table unchanged.
        if (json == null) { return; }
        if (!json.IsObject)
        {
            return;
        }
        #endregion

        // Every named table is emptied before any section is parsed. Example: {"raid":{"101":1}}
        // empties and refills only the raid table, giving 101 to 1, while the other five keep
        // their entries.
        if (json.KeyExists("multi")){lockItemFlagMultiData.Clear();}
        if (json.KeyExists("event")){lockItemFlagEventData.Clear();}
        if (json.KeyExists("zone")){lockItemFlagSoloData.Clear();}
        if (json.KeyExists("step")){lockItemFlagBattleStepData.Clear();}
        if (json.KeyExists("raid")){lockItemFlagRaidData.Clear();}
        if (json.KeyExists("experience")){lockItemFlagExpData.Clear();}

        IDictionary<string, JsonData> lockItemFlagDatas = json.GetDictionary();
        // Each top-level key is dispatched by name; unknown keys fall to default and are skipped.
        foreach(KeyValuePair<string, JsonData> pair in lockItemFlagDatas) {
            switch (pair.Key) {
                case "multi":
                {
                    // The section value is read as an object whose string keys are converted with
                    // ToInt32 to give the table keys.
                    IDictionary<string, JsonData> lockItemFlagMultiDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagMultiDatas) {

                        // The existence check means that two keys converting to the same integer
                        // overwrite rather than make Add throw; the later one wins.
                        if (!lockItemFlagMultiData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagMultiData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagMultiData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // The event section fills the event table in the same way.
                case "event":
                {
                    IDictionary<string, JsonData> lockItemFlagEventDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagEventDatas) {
                        if (!lockItemFlagEventData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagEventData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagEventData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // The raid section fills lockItemFlagRaidData.
                case "raid":
                {
                    IDictionary<string, JsonData> lockItemFlagRaidDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagRaidDatas) {
                        if (!lockItemFlagRaidData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagRaidData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagRaidData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // The key "zone" fills the solo table, lockItemFlagSoloData.
                case "zone":
                {
                    IDictionary<string, JsonData> lockItemFlagSoloDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagSoloDatas) {
                        if (!lockItemFlagSoloData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagSoloData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagSoloData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // The key "step" fills the battle step table, lockItemFlagBattleStepData.
                case "step":
                {
                    IDictionary<string, JsonData> lockItemFlagBattleStepDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagBattleStepDatas) {
                        if (!lockItemFlagBattleStepData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagBattleStepData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagBattleStepData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // The key "experience" fills lockItemFlagExpData.
                case "experience":
                {
                    IDictionary<string, JsonData> lockItemFlagExpDatas = pair.Value.GetDictionary();
                    foreach(KeyValuePair<string, JsonData> pair2 in lockItemFlagExpDatas) {
                        if (!lockItemFlagExpData.ContainsKey(pair2.Key.ToInt32()))
                        {
                            lockItemFlagExpData.Add(pair2.Key.ToInt32(), pair2.Value.ToInt32());
                        }
                        else
                        {
                            lockItemFlagExpData[pair2.Key.ToInt32()] = pair2.Value.ToInt32();
                        }
                    }
                }
                    break;
                // Keys other than the six names are ignored and change no table.
                default:
                    break;
            }
        }
    }
}
