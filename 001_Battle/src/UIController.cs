/*
 * Keeps the GlobalMenuController's ctrlUI across scene loads, destroys other copies, and points
 * its Canvas at the main camera.
 */
using UnityEngine;

public class UIController : MonoBehaviourCustom
{
	//子階層にあるContentLayerの参照
	public GameObject contentLayer;

	void Awake(){
		if(this != SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlUI)
		{
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);

		gameObject.GetComponent<Canvas>().worldCamera = Camera.main;

	}


}
