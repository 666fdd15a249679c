using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// プレハブごとにオブジェクトを使い回すプール
/// </summary>
public class ObjectPool : Singleton<ObjectPool>
{

	private IDictionary<string,IList<GameObject>> pooledObjects =new Dictionary<string,IList<GameObject>>();

	Queue<GameObject> hitEffects = new Queue<GameObject>();

	public GameObject Instantiate(Object prefab,Vector3 position,Quaternion rotation)
	{
		
		if(!pooledObjects.ContainsKey(prefab.name)) {
			pooledObjects.Add(prefab.name, new List<GameObject>());
		}
		
		IList<GameObject> list = pooledObjects[prefab.name];
		GameObject instance = null;
		// An inactive entry is reused first; when all are in use a fresh instance is added, so the
		// list grows to the most used at once. Objects are keyed by prefab name, so two prefabs
		// with the same name share a list.
		foreach(GameObject item in list) {
			instance = item;
			if(!instance.activeInHierarchy) {
				instance.transform.position = position;
				instance.transform.rotation = rotation;
				instance.SetActive(true);
				return instance;
			}
		}
		
		instance = (GameObject) Object.Instantiate(prefab, position, rotation);
		instance.transform.parent = transform;
		list.Add(instance);
		return instance;
	}

	public void Destroy(GameObject go,float time)
	{
		StartCoroutine(DestroyCoroutine(go,time));
	}

	/// <summary>
	/// Destroyの代わりに非アクティブ化を行う、時間差を設定
	/// </summary>
	IEnumerator DestroyCoroutine(GameObject go,float time)
	{
		// Pooled objects are only deactivated, never destroyed, so Instantiate can hand them out
		// again.
		yield return new WaitForSeconds(time);
		if ( go != null )
		{
			go.SetActive(false);
		}
	}

	/// <summary>
	/// オブジェクトプールで生成したもの全部を消す関数
	/// </summary>
	public void Clear()
	{
		StartCoroutine( ClearCoroutine() );
	}
	
	IEnumerator ClearCoroutine()
	{
		int interval = 0;
		foreach(Transform child in GetComponentsInChildren<Transform>(true)) {
			// Destroys the GameObject of each direct child, inactive ones included, skipping the
			// pool's own transform.
			// The frame is yielded every six objects to spread the cost.
			if ( child == null || child.parent != transform ) continue;
			Object.Destroy(child.gameObject);
			if ( 5 <= interval++ )
			{
				yield return 0;
				interval = 0;
			}
		}
		pooledObjects.Clear();
			
		yield return 0;
		Resources.UnloadUnusedAssets();
		yield return 0;
	}

	public GameObject Instantiate(Object prefab)
	{
		return Instantiate(prefab, Vector3.zero);
	}
	
	public GameObject Instantiate(Object prefab, Vector3 position)
	{
		return Instantiate(prefab, position, Quaternion.identity);
	}
	
	
	public GameObject PlayHitEffect( Object prefab, Vector3 position )
	{
		// At most 21 effects are kept; the oldest is destroyed early once there are more.
		if(20 < hitEffects.Count)
		{
			Object.Destroy(hitEffects.Dequeue());
		}
		
		GameObject effect = (GameObject) Object.Instantiate(prefab);
		effect.transform.parent = transform;
		effect.transform.position = position;
		hitEffects.Enqueue(effect);
		
		StartCoroutine(DestroyHitEffect(effect));

		return effect;
	}
	
	IEnumerator DestroyHitEffect(GameObject effect)
	{
		Animation anim = effect.transform.FindChild("master").GetComponent<Animation>();
		// The effect prefab must have a child named "master" with an Animation, or this throws.
		while(anim.IsPlaying(anim.clip.name))
		{
			yield return new WaitForFixedUpdate();
            if (effect == null) yield break;
		}
		
		if(0 < hitEffects.Count)
		{
			Object.Destroy(effect);
		}
	}

}
