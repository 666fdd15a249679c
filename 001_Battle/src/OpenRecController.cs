public class OpenRecController
{
	public enum RecordType
	{
		/// <summary>
		/// Starts at 1, so Battle is 2 and Gacha is 3.
		/// </summary>
		Now = 1,
		Battle,
		Gacha
	}
}
