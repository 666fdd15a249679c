/*
 * Wraps a UI button so a click sets isPushed, which callers poll and reset; show and hide switch
 * the object on or off together with its click subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ButtonControl {
	public bool isPushed = false;
	System.IDisposable dis;
	GameObject obj;
	Button button;
	public ButtonControl(GameObject obj) {
		this.obj = obj;
		this.button = obj.GetComponent<Button>();
		hide();
	}

	public void enable() {
		// Disposing first stops repeated enable calls from stacking subscriptions; clicks are
		// ignored during multi-touch or while Escape is held.
		this.disable ();

		dis = button.OnClickAsObservable().Where(x => Input.touchCount<2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				isPushed = true;
			});
	}
	public void disable() {
		isPushed = false;
		if (this.dis != null) {
			this.dis.Dispose();
		}
		this.dis = null;
	}

	public void show () {
		this.enable();
		this.obj.SetActive(true);
	}

	public void hide () {
		this.disable();
		this.obj.SetActive(false);
	}
}
