/*
 * Wires buttons and distance-limited clicks so that one shared flag lets only the first accepted
 * press across all of them run its action. After any registered control fires, isDown stays true
 * and filters out every registered control, and nothing in this class sets it back. Each
 * subscription ends when its MonoBehaviour is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GuildRaidButtonManager : Singleton<GuildRaidButtonManager> {

	/// <summary>
	/// Once true, every control wired through this class ignores taps until other code clears it.
	/// </summary>
	public bool isDown;

	public void SetButton(MonoBehaviour mono, Button button, UnityEngine.Events.UnityAction action){
		// First and Repeat resubscribe after each press. The isDown check still blocks all presses
		// after the first one.
		button
			.OnClickAsObservable ()
			.Where (x => !isDown && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Repeat ()
			.TakeUntilDestroy (mono)
			.Subscribe (_ => {
				isDown = true;
				action();
			});
	}

	public void SetLimitDistanceClick(MonoBehaviour mono, LimitingDistanceClick click, UnityEngine.Events.UnityAction action){
		click.OnClick
			.AsObservable()
			.Where (x => !isDown && Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.First ()
			.Repeat ()
			.TakeUntilDestroy (mono)
			.Subscribe (_ => {
				isDown = true;
				action();
			});
	}
}
