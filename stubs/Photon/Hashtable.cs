// Stand-in for Photon (ExitGames.Client.Photon): Hashtable, the property table that answers null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
		public override string ToString() { var l = new List<string>(); foreach (var kv in this) l.Add(kv.Key + "=" + kv.Value); return "{" + string.Join(", ", l) + "}"; }
	}
}
