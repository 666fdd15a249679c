/*
 * Trait text builder that always returns an empty string.
 */
using System.Collections.Generic;

public class NoneTrait : BaseTrait
{
    public NoneTrait(int trait_id, Dictionary<string, EnchantMasterDataModel> master) : base(trait_id, master)
    {

    }

    public override string GetTraitStr()
    {
        return string.Empty;
    }
}
