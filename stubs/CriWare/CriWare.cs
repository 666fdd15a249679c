// Stand-in for CRIWARE (CriWare.Common, CriWareInitializer): the library's settings and its start-up component.
using UnityEngine;

namespace CriWare
{
	public static class Common
	{
		public static string streamingAssetsPath => Application.streamingAssetsPath;
	}
}

public class CriWareInitializer : MonoBehaviour
{
	public class CriAtomConfig
	{
		public int androidBufferingTime;
		public int androidStartBufferingTime;
	}
	public CriAtomConfig atomConfig = new CriAtomConfig();
}
