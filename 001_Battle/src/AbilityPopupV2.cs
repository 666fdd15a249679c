/*
 * Holds Inspector-set text fields, a close button and a close animator for an ability popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityPopupV2 : MonoBehaviourCustom
{
	public Text TitleText;
	public Text DetailText;
	public Text LimitLvText;
	public Text LimitStateText;
	public Button CloseButton;
	public OnEventWaitAnimator CloseAnim;
}
