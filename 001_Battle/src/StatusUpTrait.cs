/*
 * Builds status-change text from the localized enchant name, a size and an Up or Down suffix.
 */
using System.Collections.Generic;

/// <summary>
/// ステータス上昇
/// </summary>
public class StatusUpTrait : BaseTrait
{
    public StatusUpTrait(int trait_id, Dictionary<string, EnchantMasterDataModel> master): base(trait_id, master)
    {

    }
    
    override public string GetTraitStr()
    {
        EnchantMasterDataModel enchantData = master[trait_id.ToString()];

        string traitStr = Localize.Get("EnchantMagic_" + enchantData.enchant_id.ToString());
        // A nonzero enchant_value1 makes enchant_value2 a percentage based on 100: 120 gives
        // "20%Up" and 80 gives "20%Down"; otherwise it is a flat amount, so -5 gives "5Down" and 0
        // gives "0Down".
        int value = enchantData.enchant_value1 == 0 ? enchantData.enchant_value2 : enchantData.enchant_value2 - 100;
        traitStr += UnityEngine.Mathf.Abs(value).ToString();
        traitStr += enchantData.enchant_value1 == 0 ? string.Empty : "%";
        traitStr += value > 0 ? "Up" : "Down";

        return traitStr;
    }
}
