/*
 * Defines a table from SAVE_FILE values to file names and two small binary flag records for the
 * storage layer. The name array has no entries and SAVE_FILE has only the END sentinel, so Length
 * reports 1 while the indexer has nothing to return. JobcraftFlgData and MultiFlgData write their
 * fields in a fixed order that load reads back the same way.
 */
using UnityEngine;


public static class StorageDataModel
{
    public class Indexer
    {
        private string[] array = { };

        public string this[SAVE_FILE i] {
            get { return array[(int)i]; }
            private set { array[(int)i] = value; }
        }
        public int Length
        {
            get { return (int)(SAVE_FILE.END); }
            private set { Length = (int)(SAVE_FILE.END); }
        }
    }
    public static Indexer fileName = new Indexer();

	public enum SAVE_FILE
	{
		END = 1//初期化時 "SAVE_FILE.END"になるのでダミーとして記載
	}
}
public sealed class JobcraftFlgData : IStorageBaseClass
{
    public bool flg = false;
    public OpenFlgType type = OpenFlgType.Close;

    /// <summary>
    /// NoFlg shares the value 0 with Close, Prodact is 1 and Open is 2; load casts any stored int
    /// without checking its range.
    /// </summary>
    public enum OpenFlgType
    {
        Close,
        NoFlg = Close,
        Prodact,
        Open,
    }

    public void save(System.IO.BinaryWriter writer)
    {
        // The order of these writes is the file format: a bool first, then the type as an int.
        writer.Write(flg);
        writer.Write((int)type);
    }

    public void load(System.IO.BinaryReader reader)
    {
        flg = reader.ReadBoolean();
        type = (OpenFlgType)reader.ReadInt32();
    }
}
public sealed class MultiFlgData : IStorageBaseClass
{
    public bool isProducted;
    public void save(System.IO.BinaryWriter writer)
    {
        writer.Write(isProducted);
    }
    public void load(System.IO.BinaryReader reader)
    {
        isProducted = reader.ReadBoolean();
    }
}
