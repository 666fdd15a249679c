public class OpenRecController
{
	public enum RecordType
	{
		Now,
		Battle,
		Gacha
	}
}
