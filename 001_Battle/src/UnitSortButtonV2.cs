/*
 * One sort type toggle in the sort popup. Init must run before On or Off, because it fetches the
 * toggle; it also copies the colours from the controller and makes any value change call On. On
 * paints every state in the ON colour, locks the toggle and reports its type to the controller,
 * which calls Off on every other sort button.
 */
using UnityEngine;
using UnityEngine.UI;


public class UnitSortButtonV2 : MonoBehaviourCustom
{
	public UnitSortV2.SortType type;
	public UnitSortControllerV2 Controller;

	public Color ONcolor;
	public Color OFFcolor;

	private Toggle button;

	public void Init()
	{
		button = GetComponent<Toggle>();

		ONcolor = Controller.ONcolor;
		OFFcolor = Controller.OFFcolor;

		button.onValueChanged.AddListener((bool _) => 
		{ 
			On();
		});
	}

	public void Off()
	{
		ColorBlock cb = button.colors;
		cb.normalColor = OFFcolor;
		cb.highlightedColor = OFFcolor;
		cb.pressedColor = OFFcolor;
		cb.disabledColor = OFFcolor;
		button.colors = cb;
		button.interactable = true;
	}

	public void On()
	{
		ColorBlock cb = button.colors;
		cb.normalColor = ONcolor;
		cb.highlightedColor = ONcolor;
		cb.pressedColor = ONcolor;
		cb.disabledColor = ONcolor;
		button.colors = cb;
		button.interactable = false;

		Controller.SetSortType(type);
	}
}
