using UnityEngine;

/// <summary>
/// Instantiates the GameManager before starting the scene transition animation, since the animation
/// runs on a scene that expects it to exist.
/// </summary>
public class StoryManager : MonoBehaviourCustom {

    // Use this for initialization
    void Start () {
        GMSingleton<GameManager>.Instantiate();
		Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
