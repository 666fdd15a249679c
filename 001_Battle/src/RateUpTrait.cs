/*
 * Builds rate-up text from the localized enchant name followed by enchant_value1 and "UP".
 */
using System.Collections.Generic;

/// <summary>
/// 確率上昇
/// </summary>
public class RateUpTrait : BaseTrait
{
    public RateUpTrait(int trait_id, Dictionary<string, EnchantMasterDataModel> master) : base(trait_id, master)
    {

    }

    override public string GetTraitStr()
    {
        // Throws KeyNotFoundException when the trait id is missing from the master table.
        EnchantMasterDataModel enchantData = master[trait_id.ToString()];

        string traitStr = Localize.Get("EnchantMagic_" + enchantData.enchant_id.ToString());
        traitStr += enchantData.enchant_value1.ToString() + "UP";

        return traitStr;
    }
}
