// Stand-in for Unity (UnityEngine.Networking): the game names the namespace in usings and uses none of its types.
namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}
