/*
 * Popup for ability details that adds one text for the unlock level and one for the unlock state.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AbilityPopup : PopupObjects {
	/// <summary>
	/// アビリティ
	/// </summary>
	public Text LimitLvText;
	public Text LimitStateText;

}
