/// <summary>
/// Shows up to five enchant slots for one accessory. Set caches the accessory and its five magic
/// ids in order, and Observe must follow it because it reads that cache. Observe turns every slot
/// on, then handles each id that has a matching slot: it fills in the enchant comment and marks the
/// slot released or locked, or hides the slot when the id is 0.
/// </summary>
public class AccessoryMagicView : MonoBehaviourCustom
{
    [System.Serializable]
    public class MagicObj
    {
        public UnityEngine.UI.Text MagicText;
        public UnityEngine.GameObject KeyLocks;

        public void SetActive( bool active )
        {
            MagicText.gameObject.SetActive( active );
            KeyLocks.SetActive( active );
        }
    }

    public UserAccessoryData userAccessory { private get; set; }

    private System.Collections.Generic.List<int> magicIds;
    public System.Collections.Generic.List<MagicObj> MagicObjects;

    public void Set( UserAccessoryData userAccessory )
    {
        this.userAccessory = userAccessory;
        this.magicIds = new System.Collections.Generic.List<int>
        {
            userAccessory.accessoryDM.magic1,
            userAccessory.accessoryDM.magic2,
            userAccessory.accessoryDM.magic3,
            userAccessory.accessoryDM.magic4,
            userAccessory.accessoryDM.magic5,
        };
    }

    public void Observe()
    {
        SetActiveTexts( true );

        for ( int i = 0; i < this.magicIds.Count; i++ )
        {
            // Ids beyond the number of configured slot objects are skipped, so fewer than five
            // slots in the inspector is allowed.
            if ( this.MagicObjects.Count <= i )
            {
                continue;
            }

            if ( this.magicIds [ i ] != 0 )
            {
                this.MagicObjects [ i ].SetActive( true );

                string magictext = CacheManager.EnchantMasterData [ this.magicIds [ i ].ToString() ].enchant_comment;
                // A slot counts as released when its index is below upgradeNum. With upgradeNum 2,
                // slots 0 and 1 are white and unlocked, and the rest are gray with the lock shown.
                bool isRelease = i < this.userAccessory.upgradeNum;
                this.MagicObjects [ i ].MagicText.text = magictext;
                this.MagicObjects [ i ].MagicText.color = isRelease ? UnityEngine.Color.white : UnityEngine.Color.gray;
                this.MagicObjects [ i ].KeyLocks.SetActive( !isRelease );
            }
            else
            {
                this.MagicObjects [ i ].SetActive( false );
            }
        }
    }

    public void SetActiveTexts( bool active )
    {
        foreach ( var item in this.MagicObjects )
        {
            item.SetActive( active );
        }
    }
}
