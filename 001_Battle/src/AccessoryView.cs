/// <summary>
/// Fills an accessory's detail UI from user data and master data. Set stores the accessory and
/// passes it to the magic view. Observe does nothing until Set has run; after that it writes the
/// name, flavor text, rarity, rank and magic slots, each only if its UI reference is assigned, and
/// starts loading the job-limit icons and the accessory icon. SetNull blanks the same parts. Job
/// icons are loaded by coroutines that hide the image and show a lazily created loading object
/// until the asset bundle arrives.
/// </summary>
public class AccessoryView : MonoBehaviourCustom
{
    protected UserAccessoryData userAccessory;

    public UIAssetLoadController IconLoader;
    public UnityEngine.UI.RawImage Icon;

    public UnityEngine.UI.RawImage job01Icon;
    public UnityEngine.UI.RawImage job02Icon;
    public UIAssetLoadController Job01Loader;
    public UIAssetLoadController Job02Loader;
    /// <summary>
    /// Loading placeholders, created on first use and reused by later calls to Observe.
    /// </summary>
    private UnityEngine.GameObject loadingIcon01;
    private UnityEngine.GameObject loadingIcon02;
    public UnityEngine.Texture AllJobIcon;
    public UnityEngine.UI.Image Rarity;
    public UnityEngine.Sprite[] RaritySprites;
    public UnityEngine.UI.Text Name;
    public UnityEngine.UI.Text Info;
    public UpgradeView Rank;

    public AccessoryMagicView Magic;

    public void Set( UserAccessoryData userAccessory )
    {
        this.userAccessory = userAccessory;
        if ( Magic != null )
        {
            this.Magic.Set( userAccessory );
        }
    }

    public void Observe()
    {
        if ( userAccessory == null )
        {
            return;
        }

        if ( Name != null )
        {
            // Name and flavor come from the upgrade master for the current rank, keyed by
            // accessory id and rank as strings, so both change as the accessory is upgraded.
            Name.text = CacheManager.AccessoryUpgradeMasterData [ this.userAccessory.accessory_id.ToString() ] [ this.userAccessory.rank.ToString() ].name;
        }

        if ( Rarity != null )
        {
            setRarity( this.userAccessory.accessoryDM.rarity );
        }

        if ( this.Info != null )
        {
            this.Info.text = CacheManager.AccessoryUpgradeMasterData [ this.userAccessory.accessory_id.ToString() ] [ this.userAccessory.rank.ToString() ].flavor;
        }

        if ( Rank != null )
        {
            this.Rank.Set( this.userAccessory.rank, this.userAccessory.accessoryDM.rarity );
        }

        if ( Magic != null )
        {
            this.Magic.Observe();
        }

        this.setJobLimit();

        if ( IconLoader != null && Icon != null )
        {
            ImageLoad();
        }
    }

    public void SetNull()
    {
        if ( Name != null )
        {
            Name.text = string.Empty;
        }

        if ( Rarity != null )
        {
            Rarity.gameObject.SetActive( false );
        }

        if ( this.Info != null )
        {
            this.Info.text = string.Empty;
        }

        if ( Magic != null )
        {
            this.Magic.SetActiveTexts( false );
        }

        if ( Icon != null )
        {
            Icon.enabled = false;
        }

        if ( Rank != null )
        {
            this.Rank.Set( 0, 0 );
        }
    }

    protected virtual void ImageLoad()
    {
        // D4 pads the id to four digits, so id 12 gives eq0012_tex.
        string iconPath = string.Format( "/Image/icon/Equip/eq{0:D4}_tex", this.userAccessory.accessoryDM.id );
        Icon.enabled = true;
        IconLoader.Load( iconPath );
    }

    private void setRarity( int rarity )
    {
        Rarity.gameObject.SetActive( true );
        // Rarity 3 selects RaritySprites[2]. A rarity beyond the array keeps the previous sprite
        // but still shows the image.
        if ( rarity - 1 < RaritySprites.Length )
        {
            this.Rarity.sprite = RaritySprites [ rarity - 1 ];
        }
    }

    private void setJobLimit()
    {
        // A null list from GetEquipJob means any job may equip the accessory. Otherwise jobs[0] is
        // read, so a non-null list is expected to hold at least one job.
        var jobs = this.userAccessory.GetEquipJob();

        // 全職なら特別なアイコンセット
        if ( jobs == null )
        {
            this.setAllJob();
            return;
        }

        // 1つ目の装備制限を取得する
        if ( this.Job01Loader != null )
        {
            if ( loadingIcon01 == null )
            {
                loadingIcon01 = this.Job01Loader.MakeAssetLoadingObjDontDestroyAtNotActive( this.Job01Loader.LoadUIsize, this.Job01Loader.transform );
            }

            StartCoroutine( this.loadJobIcon( jobs [ 0 ], this.job01Icon, this.loadingIcon01 ) );
        }

        // 2つ目の装備制限を取得する
        if ( this.Job02Loader != null )
        {
            if ( loadingIcon02 == null )
            {
                loadingIcon02 = this.Job02Loader.MakeAssetLoadingObjDontDestroyAtNotActive( this.Job02Loader.LoadUIsize, this.Job02Loader.transform );
            }

            // The second icon is shown only when there are two or more jobs; further jobs are not
            // displayed.
            var enableJob02 = jobs.Count > 1;
            this.job02Icon.gameObject.SetActive( enableJob02 );

            if ( enableJob02 )
            {
                StartCoroutine( this.loadJobIcon( jobs [ 1 ], this.job02Icon, this.loadingIcon02 ) );
            }
        }
    }

    private void loadJobIcon( Job job, UIAssetLoadController target )
    {
        string iconPath = string.Format( "/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)job );
        target.Load( iconPath );
    }

    private System.Collections.IEnumerator loadJobIcon( Job job, UnityEngine.UI.RawImage target, UnityEngine.GameObject loadingIcon )
    {
        string path = string.Format( "/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)job );
        // The image stays hidden while the bundle loads and is re-enabled afterwards even on
        // error, in which case it shows its previous texture.
        target.enabled = false;

        loadingIcon.SetActive( true );

        using ( NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle( path ) )
        {
            // 処理終了まで待機
            while ( !response.IsDone )
            {
                yield return null;
            }

            if ( response.Error == null )
            {
                // A bundle that is not a Texture2D sets the texture to null.
                target.texture = response.AssetBundle as UnityEngine.Texture2D;
            }
        }

        loadingIcon.SetActive( false );
        target.enabled = true;
    }

    private void setAllJob()
    {
        this.job01Icon.texture = this.AllJobIcon;
        // Only the second icon is hidden here; the first keeps its current enabled state.
        this.job02Icon.gameObject.SetActive( false );
    }
}
