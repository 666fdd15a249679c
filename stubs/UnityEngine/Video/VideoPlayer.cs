// Stand-in for Unity (UnityEngine.Video): the game names the namespace in usings and uses none of its types.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer { }
}
