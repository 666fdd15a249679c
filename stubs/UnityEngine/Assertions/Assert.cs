// Stand-in for Unity (UnityEngine.Assertions): the game names the namespace in usings and uses none of its types.
namespace UnityEngine.Assertions
{
	public static class Assert { }
}
