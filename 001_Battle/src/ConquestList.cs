public class ConquestList
{
	// Quest clear status; 1 and above is cleared
	public enum STATUS
	{
		STATUS_CLEAR = 1
	}
}
