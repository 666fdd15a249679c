/*
 * Fills a text field with a stack level header followed by the comments of that level's enchants,
 * one per line.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponStackDetailController : MonoBehaviourCustom
{
    public Text DetailText;


    public void Init(ComboExtensions.StackAbility.StackAbillityLevelData data)
    {
        string tmpHead = string.Empty;
        for (int i = 0; i < data.enchantIdList.Count; i++)
        {
            // A newline is added only between entries, so enchants A and B give "A\nB". An empty
            // list leaves the text ending in a newline.
            if (tmpHead.Length < 1)
            {
                tmpHead += CacheManager.EnchantMasterData[data.enchantIdList[i].ToString()].enchant_comment;

            }
            else
            {
                tmpHead += "\n" + CacheManager.EnchantMasterData[data.enchantIdList[i].ToString()].enchant_comment;
            }
        }

        DetailText.text = "Lv" + data.index.ToString() + ":スタック" + data.stack + "\n"+tmpHead;



    }

}
