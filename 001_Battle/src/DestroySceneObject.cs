using UnityEngine;

/// <summary>
/// Destroys this object once a scene change starts or the current scene differs from the one seen
/// at Start.
/// </summary>
public class DestroySceneObject : MonoBehaviour
{
	private SCENE_NAME sceneName;

	private void Start()
	{
		sceneName = Singleton<GameSceneManager>.Instance.nowSceneName;
	}

	private void Update()
	{
		if (Singleton<GameSceneManager>.Instance.isChanging || Singleton<GameSceneManager>.Instance.nowSceneName != sceneName)
		{
			Destroy(gameObject);
		}
	}
}
