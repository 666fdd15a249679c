/*
 * Draws a row of rank icons: maxRank icons are shown, the first currentRank as unlocked and the
 * rest as sealed. The method variants differ in whether the last icon gets max art.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeView : MonoBehaviourCustom {
	
	public Sprite Seal,Liberation, MaxSeal, Max;
	
	public Image[] Rank;
	
	public void Set(int currentRank, int maxRank)
	{
		for(int i = 0; i < Rank.Length; i++)
		{
			if(Rank[i] == null) continue;
			Rank[i].gameObject.SetActive(i < maxRank);
			Rank[i].sprite = i < currentRank ?Liberation: Seal;
			Rank[i].SetNativeSize();
		}
		//MAX時の判定
		if(maxRank - 1 >= 0)
		{
			// With currentRank 2 and maxRank 4, the icons read Liberation, Liberation, Seal,
			// MaxSeal; maxRank 0 hides every icon and skips this step.
			Rank[maxRank-1].sprite = currentRank == maxRank ?Max: MaxSeal;
			Rank[maxRank-1].SetNativeSize();
		}

	}
	
	public void SetSkillRank(int currentRank, int maxRank)
	{
		for(int i = 0; i < Rank.Length; i++)
		{
			if(Rank[i] == null) continue;
			Rank[i].gameObject.SetActive(i < maxRank);
			Rank[i].sprite = i < currentRank ?Liberation: Seal;
			Rank[i].SetNativeSize();
		}
		//MAX時の判定
		if(maxRank - 1 >= 0)
		{
			// Only a four-rank skill gets the max art on its last icon; shorter skills keep the
			// plain sealed or unlocked art.
			if (maxRank == 4) {
				Rank[maxRank-1].sprite = currentRank == maxRank ?Max: MaxSeal;
			} else {
				Rank[maxRank-1].sprite = currentRank == maxRank ?Liberation: Seal;
			}
			
			Rank[maxRank-1].SetNativeSize();
		}
		
	}
	
	public void SetAccessoryRank(int currentRank, int maxRank)
	{
		for(int i = 0; i < Rank.Length; i++)
		{
			if(Rank[i] == null) continue;
			Rank[i].gameObject.SetActive(i < maxRank);
			Rank[i].sprite = i < currentRank ?Liberation: Seal;
			Rank[i].SetNativeSize();
		}
	}
}
