/*
 * Holds a name and three integer settings in public, freely writable fields.
 */
namespace Guild
{
    public class SearchData
    {
        public string name;
        public int policy;
        public int active_time;
        public int approve;
	}
}
