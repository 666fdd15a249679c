/*
 * Routes clicks on each listed button to the callback at the same index, skipping clicks made with
 * two or more touches or while Escape is held, and keeps every subscription so AllEventClear can
 * dispose them together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class ButtonEvents : MonoBehaviourCustom
{
	public  List<Button>	ButtonList;

	private List<System.IDisposable>	disposeList = new List<System.IDisposable>();
	
	public void Set(List<UnityEngine.Events.UnityAction> buttonEvent)
	{
		for (int i = 0; i < ButtonList.Count; i++)
		{
			// Per-iteration copy so each subscription reports its own button index rather than the
			// final loop value.
			int tmpI = i;
			System.IDisposable tmpDispose = ButtonList[i]
				.OnClickAsObservable().Where(x=>Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Select(x=>tmpI)
				.First()
				.Repeat()
				.Subscribe(x => {
					// Null callbacks are skipped, but buttonEvent needs at least as many entries
					// as ButtonList or this index throws.
					if(buttonEvent[x] != null)buttonEvent[x]();
				});

			disposeList.Add(tmpDispose);
		}
	}

	public void AllEventClear()
	{
		for(int i = 0; i < disposeList.Count; i++)
			disposeList[i].Dispose();

		disposeList.Clear();
	}
}
