namespace BattleLobby
{
	public enum OperationType
	{
	}
}
