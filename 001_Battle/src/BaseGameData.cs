/// <summary>
/// Has no members and serves only as a type.
/// </summary>
public class BaseGameData
{
}
