/*
 * Fills the rows of an item-use popup. SetData loads an icon for each type and id pair and hides
 * the slots whose type or id is zero. It then copies the need and have strings from
 * caller-supplied Text objects into this popup's labels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AwakeItemUsePopupController :MonoBehaviourCustom
{    
    public RawImage[] AwakeItemImage;  //浮遊物
    public UIAssetLoadController[] awakeItemLoader;
    public Text[] NeedText;
    public Text[] HaveText;
	public RuneItem[] AwakeItems;  //覚醒装備
    public GameObject TutorialText;

    public void SetData(List<int> type,List<int> id,Text[] need, Text[] have)
    {        
        // type and id are read at the same index, so id and AwakeItemImage must each be at least
        // as long as type.
        for (int i = 0; i < type.Count; i++)
        {
            if (type[i] != 0 && id[i] != 0)
            {
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(AwakeItemImage[i], type[i], id[i], false);
            }
            else
            {
                AwakeItemImage[i].gameObject.SetActive(false);
                // Nulling the slot stops the next loop from activating it again.
                AwakeItemImage[i] = null;
            }
        }
        for(int i = 0; i < AwakeItemImage.Length; i++)
        {
            if(AwakeItemImage[i] != null)
            {
                AwakeItemImage[i].gameObject.SetActive(true);
            }
            if (NeedText.Length > i)
            {
                NeedText[i].text = need[i].text;
            }
            if (HaveText.Length > i)
            {
                HaveText[i].text = have[i].text;
            }
        }
    }
}
