/*
 * Fills a fixed row of rune item slots from a request list, hiding every slot beyond the list's
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneColumn : MonoBehaviourCustom
{
	public List<RuneItem> runeObjList;

	public void Set(List<RuneItem.Request> runeList) {
		for(int i = 0; i < runeObjList.Count; i ++) {
			if(i < runeList.Count) {
				runeObjList[i].Set(runeList[i]);
			} else {
				runeObjList[i].Set(null);
			}
		}
	}
}
