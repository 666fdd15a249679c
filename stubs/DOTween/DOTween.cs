// Stand-in for DOTween (DG.Tweening): the game names its namespaces in usings and makes no DOTween call.
namespace DG.Tweening
{
	public static class DOTween { }
}

namespace DG.Tweening.Core
{
	public static class TweenManager { }
}
