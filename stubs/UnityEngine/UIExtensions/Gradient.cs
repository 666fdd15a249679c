// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the Gradient mesh effect.
namespace UnityEngine.UI.Extensions
{
	public class Gradient : BaseMeshEffect { }
}
