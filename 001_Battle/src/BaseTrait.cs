/*
 * Base for trait text builders that keeps a trait id and an enchant master table keyed by id
 * string.
 */
using System.Collections.Generic;

public abstract class BaseTrait
{
    protected int trait_id;
    protected Dictionary<string, EnchantMasterDataModel> master { get; private set; }

    public BaseTrait(int trait_id, Dictionary<string, EnchantMasterDataModel> master)
    {
        this.trait_id = trait_id;
        this.master = master;
    }

    public abstract string GetTraitStr();
}
