/*
 * Holds the weapon ID for one entry shown in a weapon selection.
 */
using UnityEngine;

using UnityEngine.Events;

//Select武器表示用
public class SelectWeaponData{

	public int weaponID;

}
