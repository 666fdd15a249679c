/*
 * Fills one effect row from its UnitEnchantDetail: Init builds the info line, shows the icon for
 * each grant trigger the detail carries, and dims the row with BlackPanel when the element doesn't
 * match or the view is disabled. Data must be assigned before Init is called, and a null Data
 * leaves the row untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectListBaseController : MonoBehaviour
{
	public UnitEnchantDetail Data;

	public Text InfoText;
	public Text CautionText;
	public GameObject AbilityIcon;
	public GameObject AccessoryIcon;
	public GameObject WeaponIcon;
	public GameObject StackIcon;
	//disable graque gameObject
	public GameObject BlackPanel;


	public void Init()
	{
		if(Data == null)
		{
			return;
		}
		

		//valueText Setting

		string valueText = Data.ValueText == string.Empty ? string.Empty: !Data.IsPositive? 
			"<color=red>" + Data.ValueText + "</color>": "<color=#00ff00ff>" + Data.ValueText + "</color>";

		//info set
		InfoText.text = Data.FrontText + valueText + Data.BackText;

		// Each icon is toggled by its own flag check, so a detail granted through several triggers
		// shows several icons at once.
		AbilityIcon.SetActive(Data.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Ability));
		AccessoryIcon.SetActive(Data.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Accessory));
		WeaponIcon.SetActive(Data.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Weapon));
		StackIcon.SetActive(Data.CheckGrantFlag(UnitEnchantDetail.GrantTriggerType.Stack));

		if(Data.IsMatchElement)
		{
			if (Data.IsDisableView)
			{
				CautionText.text = string.Empty;
				BlackPanel.SetActive(true);
			}
			else
			{
				BlackPanel.SetActive(false);
			}

		}
		else
		{
			BlackPanel.SetActive(true);
			// NotMatchElement picks a one-character label, and any value equal to none of the
			// first five listed elements falls through to the last label.
			string element =  Data.NotMatchElement == (int)Element.NONE ? "無":
								Data.NotMatchElement == (int)Element.FIRE ? "火" :
								Data.NotMatchElement == (int)Element.WATER ? "水" :
								Data.NotMatchElement == (int)Element.WIND ? "地" :
								Data.NotMatchElement == (int)Element.SHINE ? "光" : "闇";
			CautionText.text = element + "属性のスキルを所持していません";
		}
	}

}
