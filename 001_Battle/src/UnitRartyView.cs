/*
 * Turns on the first N rarity icons, where N is the unit's rarity, e.g. rarity 3 with five icons
 * turns on icons 0 to 2; SetNoActive turns them all off.
 */
using UnityEngine;

public class UnitRartyView : MonoBehaviourCustom
{
    public GameObject[] RarityIcons;
    public void Set(UserUnitData Data)
    {
        for (int i = 0; i < RarityIcons.Length; i++)
        {
            RarityIcons[i].SetActive(i < Data.unitDM.rarity);
        }
    }

    public void SetNoActive()
    {
        for (int i = 0; i < RarityIcons.Length; i++)
        {
            RarityIcons[i].SetActive(false);
        }
    }
}
