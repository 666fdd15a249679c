/// <summary>
/// Status text colors, indexed by the integer value of a friend status.
/// </summary>
public static class ChatStatusColor{
	public static UnityEngine.Color32[] colors =
	{
		new UnityEngine.Color32(180, 25, 70, 255),
		new UnityEngine.Color32(0, 180, 200, 255),
		new UnityEngine.Color32(255, 240, 0, 255)
	};
}
