/*
 * Three generic bases expose a static Instance for a component type T, with one static field per
 * T. Singleton and PhotonSingleton take the last constructed T. Failing that, they add T to a
 * shared GameObject that is created on first use and kept across scene loads, and they clear the
 * field in OnDestroy. GMSingleton takes T from the object tagged GameController, and instantiates
 * the GameManager resource when none is found. Each base offers ExecuteAfterCoroutine to run an
 * action after a coroutine ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// シングルトン
/// </summary>
public class SingletonManager
{
	static GameObject singletonGameObject = null;
	public static GameObject SingletonGameObject
	{
		get
		{
			// Unity's null test also holds for a destroyed object, so a new holder is made if the
			// old one was destroyed.
			if( singletonGameObject == null )
			{
				singletonGameObject = new GameObject("SingletonManager");
				GameObject.DontDestroyOnLoad( singletonGameObject );
			}
			
			return singletonGameObject;
		}
	}
}

/// <summary>
/// シーン遷移を挟んで復活しないタイプのシングルトン
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton< T > : MonoBehaviourCustom
    where T : MonoBehaviourCustom
{
	static T instance;
	
	public Singleton()
	{
		// Runs for every constructed instance, so the newest one wins; as T gives null if this
		// object is not a T.
		instance = this as T;
	}
	
	/// <summary>
	/// インスタンスを返す
	/// </summary>
    public static T Instance
	{
		get
		{
			if( instance == null )
			{
				// A component added here lands on the shared holder, not on any scene object.
				instance = SingletonManager.SingletonGameObject.AddComponent( typeof(T) ) as T;
			}
			return instance;
		}
	}
	
	public static void Instantiate()
	{
		instance = Instance;
	}

    // yieldの処理が終わったらactionを実行
    protected void ExecuteAfterCoroutine(IEnumerator coroutine, System.Action action)
    {
        StartCoroutine(ExecuteAfterCoroutineActual(coroutine, action));
    }
    protected IEnumerator ExecuteAfterCoroutineActual(IEnumerator coroutine, System.Action action)
    {
        // Yielding a started coroutine waits until it has finished, so action runs only after the
        // inner coroutine completes.
        yield return StartCoroutine(coroutine);
        action();
    }

	protected virtual void OnDestroy()
	{
		// Cleared so that the next Instance call builds a fresh component instead of returning the
		// destroyed one.
		instance = null;
	}
}

/// <summary>
/// シーン遷移を挟んで復活するタイプのシングルトン
/// </summary>
/// <typeparam name="T"></typeparam>
public class GMSingleton< T > : MonoBehaviourCustom
    where T : MonoBehaviourCustom
{
    static T instance;

    /// <summary>
    /// インスタンスを返す
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = GameObject.FindWithTag("GameController") as GameObject;
                //アサインできていなかった時は、オブジェクトを生成
                if(obj == null)
                {
                    obj = Instantiate(Resources.Load("GameManager")) as GameObject;
                    obj.name = "GameManager";
                }
                // Null when the found object carries no T.
                instance = obj.GetComponent(typeof(T)) as T;
            }
            return instance;
        }
    }

    public static void Instantiate()
    {
        instance = Instance;
    }

    // yieldの処理が終わったらactionを実行
    protected void ExecuteAfterCoroutine(IEnumerator coroutine, System.Action action)
    {
        StartCoroutine(ExecuteAfterCoroutineActual(coroutine, action));
    }
    protected IEnumerator ExecuteAfterCoroutineActual(IEnumerator coroutine, System.Action action)
    {
        yield return StartCoroutine(coroutine);
        action();
    }
}

/// <summary>
/// シーン遷移を挟んで復活しないタイプのシングルトン
/// </summary>
/// <typeparam name="T"></typeparam>
public class PhotonSingleton< T > : Photon.MonoBehaviour
    where T : Photon.MonoBehaviour
{
	static T instance;
	
	public PhotonSingleton()
	{
		instance = this as T;
	}
	
	/// <summary>
	/// インスタンスを返す
	/// </summary>
    public static T Instance
	{
		get
		{
			if( instance == null )
			{
				instance = SingletonManager.SingletonGameObject.AddComponent( typeof(T) ) as T;
			}
			return instance;
		}
	}
	
	public static void Instantiate()
	{
		instance = Instance;
	}

    // yieldの処理が終わったらactionを実行
    protected void ExecuteAfterCoroutine(IEnumerator coroutine, System.Action action)
    {
        StartCoroutine(ExecuteAfterCoroutineActual(coroutine, action));
    }
    protected IEnumerator ExecuteAfterCoroutineActual(IEnumerator coroutine, System.Action action)
    {
        yield return StartCoroutine(coroutine);
        action();
    }
	
	protected virtual void OnDestroy()
	{
		instance = null;
	}
}
