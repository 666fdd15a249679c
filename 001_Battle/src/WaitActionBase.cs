/*
 * Runs coroutines one after another per key. Add queues an action and starts it at once when
 * nothing is running for that key. A wrapper coroutine waits for the action, then Next starts the
 * following queued action or marks the key idle with null. Keys must be reference types, and Next
 * ignores a null key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public abstract class WaitActionBase<T> : MonoBehaviourCustom where T:class
{
	//コルーチン終了待ちのKey
	protected Dictionary<T, IEnumerator> WaitAction = new Dictionary<T, IEnumerator>();
	//次回実行するKey
	protected Dictionary<T, IEnumerator> targetCoroutine = new Dictionary<T, IEnumerator>();
	//ターゲット待機
	protected Dictionary<T, Queue<IEnumerator>> wait = new Dictionary<T, Queue<IEnumerator>>();

	/// <summary>
	/// キャッシュのクリア
	/// </summary>
	public virtual void Clear()
	{
		// Only the queues are emptied; running coroutines and targetCoroutine entries stay.
		wait.Clear();
	}

	public virtual void Stop(T key)
	{
		if(!wait.ContainsKey(key))
		{
			return;
		}
		// Pending items are dropped and the targetCoroutine entry is set to null, so the next Add
		// starts right away.
		wait[key].Clear();
		if(!targetCoroutine.ContainsKey(key))
		{
			return;
		}
		if(targetCoroutine[key] != null)
		{
			StopCoroutine(targetCoroutine[key]);
			targetCoroutine[key] = null;
		}

		if(!WaitAction.ContainsKey(key))
		{
			return;
		}
		if(WaitAction[key] != null)
		{
			StopCoroutine(WaitAction[key]);
		}
	}

	public virtual void Add(T key , IEnumerator action)
	{
		if(wait.ContainsKey(key))
		{
			wait[key].Enqueue(action);
		}
		else
		{
			wait.Add(key,new Queue<IEnumerator>());
			wait[key].Enqueue(action);
		}
		// For example, Add(k, A) then Add(k, B): A starts and B waits in the queue. When A ends,
		// Next starts B, and after B the null entry lets the next Add start immediately.
		if(!targetCoroutine.ContainsKey(key))
		{
			targetCoroutine.Add(key,wait[key].Dequeue());
			WaitActionSet(key);
		}
		else
		{
			if(targetCoroutine[key] == null)
			{
				targetCoroutine[key] = wait[key].Dequeue();
				WaitActionSet(key);
			}
		}
	}

	/// <summary>
	/// Stops and replaces any earlier wrapper for the key before starting a new one, so only one
	/// wrapper per key is tracked.
	/// </summary>
	protected virtual void WaitActionSet(T key)
	{
		if(WaitAction.ContainsKey(key))
		{
			StopCoroutine(WaitAction[key]);
			WaitAction[key] = null;
			WaitAction[key] = WaitActionCoroutine(key);
		}
		else
		{
			WaitAction.Add(key,WaitActionCoroutine(key));
		}
		StartCoroutine(WaitAction[key]);
	}

	protected virtual void Next(T key)
	{
		if(key == null){
			return;
		}
		if(!wait.ContainsKey(key) || wait[key].Count == 0)
		{
			targetCoroutine[key] = null;
		}
		else
		{
			targetCoroutine[key] = wait[key].Dequeue();
			WaitActionSet(key);
		}
	}

	protected virtual IEnumerator WaitActionCoroutine(T key)
	{
		if(targetCoroutine.ContainsKey(key))
		{
			yield return StartCoroutine(targetCoroutine[key]);
			Next(key);
		}
	}
}
