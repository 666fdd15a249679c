/*
 * Tints the target graphic white when on and gray when off, and does nothing while no target is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleImage : MonoBehaviourCustom {
	public Graphic Target;

	public void SetToggleImageColor(bool isOn) {
		if (Target == null) return;

		if (isOn) {
			setNormal();
		} else {
			setHalf();
		}
	}

	private void setNormal() {
		Target.color = Color.white;
	}

	private void setHalf() {
		Target.color = Color.gray;
	}
}
