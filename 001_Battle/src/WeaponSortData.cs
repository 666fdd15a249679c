/*
 * Bundles an owned weapon, its master entry and its parameters as one item; setData fills all
 * three, and Copy takes another instance's three references, so both then share the same objects.
 */
using UnityEngine;

public class WeaponSortData
{
    public UserWeaponData uwData{get;private set;}
    public WeaponDataModel weaponDM{get;private set;}
    public WeaponParameter weaponParam{get;private set;}

    public void setData(UserWeaponData userWeaponData , WeaponDataModel weaponDataModel , WeaponParameter weaponParameter)
    {
        uwData = userWeaponData;
        weaponDM = weaponDataModel;
        weaponParam = weaponParameter;
    }

    public void Copy(WeaponSortData origin)
    {
        uwData = origin.uwData;
        weaponDM = origin.weaponDM;
        weaponParam = origin.weaponParam;
    }
}
