namespace GachaItem
{
	/// <summary>
	/// Same field layout as AddAssets.
	/// </summary>
	public class DrawAssets
	{
		public int TypeID;
		public int ID;
		public int Count;
		public int BoxType;
	}
}
