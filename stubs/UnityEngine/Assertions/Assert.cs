// Stand-in for Unity (UnityEngine.Assertions): Assert, logging failed assertions.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogError("Assertion failed. " + message); }
	}
}
