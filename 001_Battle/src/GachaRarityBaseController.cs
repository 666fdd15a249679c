/*
 * Turns on the first star objects up to the rarity, hides the rest and sets the label. For
 * example, rarity 3 with five stars shows indices 0 to 2.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;

public class GachaRarityBaseController : MonoBehaviour {

    [SerializeField]
    private List<GameObject> starList;

    [SerializeField]
    private Text text;

    public void Init(int rarity, string str)
    {
        for (int i = 0; i < starList.Count; i++ )
        {
            starList[i].SetActive(false);
            if (i < rarity)
            {
                starList[i].SetActive(true);
            }
        }

        text.text = str;

    }
}
