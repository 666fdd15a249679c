/*
 * Wires click streams so that each handler runs only while the shared isDown flag is false, fewer
 * than two touches are down and Escape isn't held. Running a handler sets isDown, which blocks
 * every button wired here until other code clears it.
 */
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UniRx;


public class MypageMultiButtonManager : Singleton<MypageMultiButtonManager> 
{
	public bool isDown;

	public void SetButton(MonoBehaviour mono, Button button, UnityAction action)
	{
		// First().Repeat() subscribes again after each accepted click, and TakeUntilDestroy ends
		// the chain when mono is destroyed.
		button.OnClickAsObservable().Where(x=> isDown == false 
			&& Input.touchCount < 2
			&& !Input.GetKey(KeyCode.Escape)
		   )
			.First()
			.Repeat()
			.TakeUntilDestroy(mono)
			.Subscribe(_=>
		{ 
			isDown = true; 
			action();
		});
	}

	public void SetLimitDistanceClick(MonoBehaviour mono, LimitingDistanceClick click, UnityAction action)
	{
		click.OnClick.AsObservable().Where(x=> isDown == false
			&& Input.touchCount < 2
			&& !Input.GetKey(KeyCode.Escape)
		   )
			.First()
			.Repeat()
			.TakeUntilDestroy(mono)
			.Subscribe(_=>
		{
			isDown = true; 
			action();
		});
	}
}
