/*
 * Singleton holding four popup and detail GameObject references.
 */
using UnityEngine;

public class BattleTowerObjects : Singleton<BattleTowerObjects>
{
	public GameObject RunePopup;
	public GameObject EventItemPopup;
	public GameObject AccePopup;
	public GameObject WeaponDetail;
}
