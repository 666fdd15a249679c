// Stand-in for CodeStage Anti-Cheat Toolkit (CodeStage.AntiCheat.Detectors): detectors that detect nothing, so their callbacks never fire.
using System;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		public static void StartDetection(Action callback) { }
	}
}
