using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class OnEventWaitAnimator : MonoBehaviourCustom
{
	// 閉じるアニメーションの長さ(秒)
	public float time = 0.3f;

	public void WaitBooleanEndEvent(string name, bool flag, UnityAction callback = null)
	{
		SetBool(name, flag);
		// Waits a fixed scaled time, not for the animation state. The callback still runs when no
		// Animator is found.
		StartCoroutine(WaitEnd(new WaitForSeconds(time), callback));
	}

	// Time.timeScaleが0でも待てるように実時間で待つ
	public void WaitBooleanEndAnimaEvent(string name, bool flag, UnityAction callback = null)
	{
		SetBool(name, flag);
		StartCoroutine(WaitEnd(new WaitForSecondsRealtime(time), callback));
	}

	private void SetBool(string name, bool flag)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetBool(name, flag);
		}
	}

	private IEnumerator WaitEnd(object wait, UnityAction callback)
	{
		yield return wait;
		if (callback != null)
		{
			callback();
		}
	}
}
