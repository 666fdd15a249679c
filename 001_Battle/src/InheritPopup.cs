/*
 * Holds two text fields and a close button for a popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class InheritPopup : PopupObjects
{
	public Text ID;

	public Text Password;

	public Button CloseButton;
}
