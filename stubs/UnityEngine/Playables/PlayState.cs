// Stand-in for Unity (UnityEngine.Playables): the play state of a playable.
namespace UnityEngine.Playables
{
	public enum PlayState { Paused, Playing }
}
