// Stand-in for Unity (UnityEngine.SceneManagement): scenes; loading records the active scene, clears what is not kept and raises sceneLoaded.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_Name;
		public string name => m_Name;
	}

	public static class SceneManager
	{
		static Scene active = new Scene { m_Name = "Main" };
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => active;
		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		/// <summary>
		/// Runs at once; Unity loads the scene next frame.
		/// </summary>
		public static void LoadScene(string name, LoadSceneMode mode)
		{
			var s = new Scene { m_Name = name };
			if (mode == LoadSceneMode.Single)
			{
				foreach (var g in Host.objects.Where(g => g.transform.parent is null && !g.dontDestroy).ToArray()) Object.Destroy(g);
				active = s;
			}
			sceneLoaded?.Invoke(s, mode);
		}
		public static AsyncOperation LoadSceneAsync(string name) { LoadScene(name); return new AsyncOperation(); }
	}
}
