/*
 * Sets up one awakening row in one of four modes: an ability upgrade, unlocked skills, a stack
 * value with its icon, or an alert message. Each Init method switches between the ability text
 * block and the stack block, so a row shows only one of them. InitSkill needs AwCtrl assigned
 * first, because it builds the skill names through it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AwakeRiseContentController : MonoBehaviour
{
	[System.NonSerialized]
	public UnitAwakeMainController AwCtrl;
	public GameObject AbilityTextBase;
	public Text AbilityName;
	public Text AbilityText;
	public GameObject StackTextBase;
	public GameObject StackImgBase;
	public Text StackLabel; 
	public Text StackText;
	public GameObject StackIconPre;
	[System.NonSerialized]
	public GameObject StackIcon;

	public void InitAbility(int id, int super_awakening_flag)
	{
		StackTextBase.SetActive(false);		
		AbilityTextBase.SetActive(true);
        // A flag of 0 selects the normal awakening label; any other value selects the super
        // awakening label.
        string txt = (super_awakening_flag == 0) ? "覚醒" : "超覚醒";
		string abiNameStr = CacheManager.AbilityMasterData[id.ToString()].name.Replace("\n", string.Empty);
		AbilityName.text = txt + " : ";
		AbilityText.text = abiNameStr + "強化";
	}

	public void InitSkill(List<AwakeUnlock> unlockData, int super_awakening_flag)
	{
		AbilityTextBase.SetActive(true);
		StackTextBase.SetActive(false);

		string str = string.Empty;
		string txt = (super_awakening_flag == 0) ? "覚醒" : "超覚醒";

        int cnt = 0;
		for (int i = 0; i < unlockData.Count; i++)
		{
			// cnt decides the flag passed to GetSkillStr. The first entry gets true, as does the
			// first entry with num 3 or more that follows a lower one; all others get false. For
			// example, nums 1, 2, 3, 4 pass true, false, true, false, and nums 3, 1 pass true,
			// false.
			if (cnt < 1)
			{
				str += AwCtrl.GetSkillStr(unlockData[i].num, true);                
                cnt = (unlockData[i].num < 3) ? 1 : 2;
			}
            else if (cnt == 1 && unlockData[i].num >= 3)
			{
				str += "・" + AwCtrl.GetSkillStr(unlockData[i].num, true);
                cnt = 2;
            }
            else
			{
				str += "・" + AwCtrl.GetSkillStr(unlockData[i].num, false);
			}
			
		}
        
        AbilityName.text = str + " : ";
        AbilityText.text = txt + "スキル開放";
	}

	public void InitStack(AwakeUnlock data)
	{
		AbilityTextBase.SetActive(false);		
		StackTextBase.SetActive(true);

		string str = CacheManager.StackMasterData[data.id.ToString()].stack_name;
        // Strips the suffix so the label shows only the bare stack name.
        if (str.Contains(" スタック"))
        {
            str = str.Replace(" スタック", string.Empty);
        }
		StackLabel.text = str;

        StackText.text = data.value.ToString();

		StackIcon = GameObject.Instantiate(StackIconPre) as GameObject;
		StackIcon.transform.SetParent(StackImgBase.transform);
		StackIcon.transform.localPosition = Vector3.zero;
		StackIcon.transform.localScale = Vector3.one;
		AwakeStackIconController ctrl = StackIcon.GetComponent<AwakeStackIconController>();
		ctrl.Init(data.id);
	}

    public void InitAlert(string str)
    {
        AbilityTextBase.SetActive(true);
        StackTextBase.SetActive(false);

        AbilityName.text = string.Empty;
        AbilityText.text = str;
        AbilityText.color = Color.yellow;
    }
}
