/*
 * Instance finds the T component in the scene on first access. Awake destroys duplicate
 * components, and OnDestroy clears the cached reference.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviourCustom where T : MonoBehaviourCustom {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T) FindObjectOfType(typeof (T));
			}

			return instance;
		}
	}

	protected void Awake() {
		CheckInstance();
	}

	private bool CheckInstance() {
		if (this == Instance) {
			return true;
		}
		Destroy(this);
		return false;
	}
	void OnDestroy () {
		instance= null;
	}
}
