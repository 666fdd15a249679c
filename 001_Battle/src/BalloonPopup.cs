/*
 * Makes the first toggle a master switch: turning it off clears, disables and greys the other
 * toggles, and turning it on re-enables and whitens them without switching them on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BalloonPopup : TogglePopup
{
	private void Awake()
	{
		ToggleObjectList[0].toggle.onValueChanged.AddListener(allChange);
	}

	private void allChange(bool isOn)
	{
		foreach (ToggleObject toggleObject in ToggleObjectList)
		{
			// The master toggle and the eighth toggle, when there is one, are left untouched.
			if (toggleObject.toggle != ToggleObjectList[0].toggle && (ToggleObjectList.Count <= 7 || toggleObject.toggle != ToggleObjectList[7].toggle))
			{
				if (!isOn)
				{
					toggleObject.toggle.isOn = isOn;
				}
				toggleObject.toggle.interactable = isOn;
				Graphic[] componentsInChildren = ((Component)toggleObject.toggle).GetComponentsInChildren<Graphic>();
				foreach (Graphic graphic in componentsInChildren)
				{
					graphic.color = ((!isOn) ? Color.gray : Color.white);
				}
			}
		}
	}
}
