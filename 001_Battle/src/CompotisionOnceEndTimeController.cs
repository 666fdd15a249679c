/*
 * Shows a countdown to an end time, refreshed every frame against the game's current time. When
 * the time runs out, it reloads the gacha list and calls the main UI's ProductionEnd to rebuild
 * the screen; isListUpdating keeps Update from starting that reload again while one is in
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CompotisionOnceEndTimeController : MonoBehaviour {
	[SerializeField] private Text timeText = null;
	[SerializeField] private GameObject labelObj = null;

	private DateTime endTime;
	private bool isStarted = false;
	private bool isListUpdating = false;

	public void Init (DateTime _endTime) {
		labelObj.SetActive (true);
		timeText.gameObject.SetActive (true);
		endTime = _endTime;
		TimeSpan ts = endTime.Subtract (Singleton<GameDataManager>.Instance.GetCurrentDateTime ());
		string textStr = string.Empty;
		// Negative time leaves the text empty. A full day or more shows Days plus one, so 1 day
		// and 5 hours shows 2; under an hour shows mm:ss, and otherwise hh:mm.
		if (ts.TotalSeconds >= 0) {
			if (ts.Days > 0) {
				textStr = "あと" + (ts.Days + 1) + "日";
			} else
			if (ts.Hours < 1) {
				textStr = ts.Minutes.ToString ().PadLeft (2, '0') + ":" + ts.Seconds.ToString ().PadLeft (2, '0');
			} else {
				textStr = ts.Hours.ToString ().PadLeft (2, '0') + ":" + ts.Minutes.ToString ().PadLeft (2, '0');
			}
		}
		timeText.text = textStr;
		isStarted = true;
	}

	public void Close () {
		isStarted = false;
		labelObj.SetActive (false);
		timeText.gameObject.SetActive (false);
	}

	void Update () {
		if (!isStarted || isListUpdating) {
			return;
		}
		TimeSpan ts = endTime.Subtract (Singleton<GameDataManager>.Instance.GetCurrentDateTime ());
		string textStr = string.Empty;
		if (ts.TotalSeconds >= 0) {
			if (ts.Days > 0) {
				textStr = "あと" + (ts.Days + 1) + "日";
			} else if (ts.Hours < 1) {
				textStr = ts.Minutes.ToString ().PadLeft (2, '0') + ":" + ts.Seconds.ToString ().PadLeft (2, '0');
			} else {
				textStr = ts.Hours.ToString ().PadLeft (2, '0') + ":" + ts.Minutes.ToString ().PadLeft (2, '0');
			}
		} else {
			// Once time has passed, the reload coroutine starts; the text stays empty.
			StartCoroutine (ListUpdate ());
		}
		timeText.text = textStr;
	}

	private IEnumerator ListUpdate () {
		// The flag is set before the first yield so that the following frames return early.
		isListUpdating = true;
		yield return StartCoroutine (GachaConnectController.Instance.GetGachaListConnect (() => {}));

		//ガチャ演出終了後に一新する処理
		var ctrlMainUI = GachaObject.Instance.SceneObj.GetComponent<GachaMainUIController> ();
		// Runs only after the list request coroutine has finished.
		ctrlMainUI.ProductionEnd ();

		isListUpdating = false;
	}
}
