/*
 * Keeps the app version as an int that starts at 314 and is changed through SetVersion and read
 * through GetVersion; AppData writes and reads one Int32 version, so save and load must stay in
 * the same order.
 */
using System.IO;
using LitJson;

public class AppDataController : SuperDataController
{
    public sealed class AppData : IStorageBaseClass
    {
        public int version;
        public void save(BinaryWriter writer)
        {
            writer.Write(version);
        }
        public void load(BinaryReader reader)
        {
            version = reader.ReadInt32();
        }
    }
    // 現在使用中のアプリバージョン
    int appVer = 314;

    #region implemented abstract members of SuperDataController

    public override void SetData(JsonData json)
    {
    }

    #endregion

    public void SetVersion(int version)
    {
        this.appVer = version;
    }
    public int GetVersion()
    {
        return appVer;
    }
}
