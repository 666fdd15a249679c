namespace GachaItem
{
	/// <summary>
	/// Plain data holder with public fields and no behaviour.
	/// </summary>
	public class AddAssets
	{
		public int TypeID;
		public int ID;
		public int Count;
		public int BoxType;
	}
}
