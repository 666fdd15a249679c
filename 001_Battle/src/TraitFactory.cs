/*
 * Chooses a trait type by looking up trait_id in a fixed list, then builds the matching trait
 * object with the enchant master data.
 */
using System.Collections.Generic;

public class TraitFactory : Singleton<TraitFactory>
{
    /// <summary>
    /// The list index is the trait_id, so only ids 0 to 5 are valid; any other id makes the indexer
    /// throw ArgumentOutOfRangeException.
    /// </summary>
    private List<TraitType> traitData =
        new List<TraitType>(){TraitType.None, //trait_id 0
            TraitType.StatusUp,  //trait_id 1
            TraitType.StatusUp,  //trait_id 2
            TraitType.StatusUp,  //trait_id 3
            TraitType.StatusUp,  //trait_id 4
            TraitType.StatusUp  //trait_id 5
        };

    public BaseTrait GetTrait(int trait_id, Dictionary<string, EnchantMasterDataModel> master)
    {
        TraitType traitType = traitData[trait_id];
        switch (traitType)
        {
            case TraitType.None:
                return new NoneTrait(trait_id, master);
            case TraitType.StatusUp:
                return new StatusUpTrait(trait_id, master);
            case TraitType.RateUp:
                return new RateUpTrait(trait_id, master);
            // Any type without its own case falls back to a NoneTrait.
            default:
                return new NoneTrait(trait_id, master);
        }
    }
}
