// Stand-in for DOTween (DG.Tweening): the registry of running tweens and DOTween.Kill, the one call the game makes.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	public static class DOTween
	{
		// Kills the tweens whose target or id is targetOrId, completing them first if asked; returns how many.
		public static int Kill(object targetOrId, bool complete = false) => Core.TweenManager.Kill(targetOrId, complete);
	}
}

namespace DG.Tweening.Core
{
	// Each running tween registers its target or id with the action that stops it (completing it when told so).
	static class TweenManager
	{
		static readonly List<KeyValuePair<object, Action<bool>>> running = new List<KeyValuePair<object, Action<bool>>>();

		internal static int Kill(object targetOrId, bool complete)
		{
			var killed = running.FindAll(t => Equals(t.Key, targetOrId));
			running.RemoveAll(t => Equals(t.Key, targetOrId));
			foreach (var t in killed) t.Value(complete);
			return killed.Count;
		}
	}
}
