/*
 * Shows the runes that an accessory or skill upgrade needs, with the needed and held counts. The
 * two UpGrade methods first show up to three image slots, one for each nonzero upgrade_rune field,
 * and then copy icon paths and texts in. SetAccessoryUpgrade instead fills RuneItem slots from
 * needed-rune models.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RuneUsePopupController : MonoBehaviourCustom 
{
	public RawImage[] RuneImage;
	public UIAssetLoadController[] runeLoader;
	public Text[] NeedText;
	public Text[] HaveText;
    public RuneItem[] Runes;
	public GameObject TutorialText;

	/// <summary>
	/// Copies into as many slots as exist on this popup. Extra URLs or texts are ignored.
	/// runeUrls holds only the used runes, so each goes to the next shown slot.
	/// </summary>
	private void setData(List<string> runeUrls, Text[] need, Text[] have)
	{
		// With upgrade_rune1 zero and two URLs, slot 0 is skipped, so URL 0 loads into slot 1 and
		// URL 1 into slot 2.
		for(int i=0, slot=0; i < runeUrls.Count; i++, slot++ )
		{
			while (slot < RuneImage.Length && !RuneImage[slot].gameObject.activeSelf) slot++;
			if (runeLoader.Length > slot) {
				runeLoader[slot].Load(runeUrls[i], false, true);
			}
		}

		for(int i=0; i < need.Length; i++)
		{
			if (NeedText.Length > i) {
				NeedText[i].text = need[i].text;
			}
		}

		for(int i=0; i < have.Length; i++)
		{	
			if (HaveText.Length > i) {
				HaveText[i].text = have[i].text;
			}
		}
	}

	public void SetDataAccessoryUpGrade(List<string> runeUrls, Text[] need, Text[] have, AccessoryUpgradeDataModel upGradeData)
	{
		// Slot visibility must be set before setData, which chooses slots by their active state.
		if (upGradeData.upgrade_rune1 == 0) {
			RuneImage[0].gameObject.SetActive(false);
		} else {
			RuneImage[0].gameObject.SetActive(true);
		}

		if (upGradeData.upgrade_rune2 == 0) {
			RuneImage[1].gameObject.SetActive(false);
		} else {
			RuneImage[1].gameObject.SetActive(true);
		}

		if (upGradeData.upgrade_rune3 == 0) {
			RuneImage[2].gameObject.SetActive(false);
		} else {
			RuneImage[2].gameObject.SetActive(true);
		}

		setData(runeUrls, need, have);
	}

    public void SetAccessoryUpgrade(List<RuneExtension.NeedJobRuneModel> runeList)
    {
        for (int i = 0; i < runeList.Count; i++)
        {
            // A null rune record gives a null request, which hides that item; the requests carry
            // no click handler, so a tap does nothing through them.
            var data = runeList[i].userJobRune != null ? new RuneItem.Request(runeList[i].userJobRune, null) : null;
            Runes[i].Set(data);
            // runeList must be no longer than Runes or NeedText.
            NeedText[i].text = runeList[i].needRuneValue.ToString();
        }
    }

	public void SetDataSkillUpGrade(List<string> runeUrls, Text[] need, Text[] have, SkillUpgradeDataModel upGradeData)
	{
		// Same slot logic as the accessory version, driven by the skill upgrade's rune fields.
		if (upGradeData.upgrade_rune1 == 0) {
			RuneImage[0].gameObject.SetActive(false);
		} else {
			RuneImage[0].gameObject.SetActive(true);
		}
		
		if (upGradeData.upgrade_rune2 == 0) {
			RuneImage[1].gameObject.SetActive(false);
		} else {
			RuneImage[1].gameObject.SetActive(true);
		}
		
		if (upGradeData.upgrade_rune3 == 0) {
			RuneImage[2].gameObject.SetActive(false);
		} else {
			RuneImage[2].gameObject.SetActive(true);
		}
		
		setData(runeUrls, need, have);
	}
}
