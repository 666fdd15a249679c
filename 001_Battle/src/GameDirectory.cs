/// <summary>
/// Maps each DIR_NAME value to a slash-wrapped subdirectory string by array position, so the enum
/// order must match the array; Length returns the END sentinel, which is 2.
/// </summary>
public static class GameDirectory
{
    public class Indexer
    {
        private string[] array = { "/storage/", "/chat/" };

        public string this[DIR_NAME i] {
            get { return array[(int)i]; }
            private set { array[(int)i] = value; }
        }
        public int Length
        {
            get { return (int)(DIR_NAME.END); }
            private set { Length = (int)(DIR_NAME.END); }
        }
    }
    public static Indexer dirName = new Indexer();
    public enum DIR_NAME
    {
        STORAGE,
        CHAT,
        END
    }
}
