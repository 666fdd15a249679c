/*
 * Accessory upgrade screen that shows the current accessory beside its upgraded form, lists the
 * runes the next rank costs, and sends the upgrade to the server. SetAccessory fills both views
 * and the rune slots. The upgrade button opens a confirm pop-up whose OK starts the request
 * coroutine, which re-reads the accessory and shows a result pop-up. The Status field records
 * which layer is open, and SetBuckEvent, registered with the back-button manager in Awake, uses it
 * to close the screen, redraw it, or ignore the press. SetNeedRune fills NeedJobRunes, which is
 * handed to the confirm pop-up.
 */
using UniRx;

public class AccessoryUpgradePop : MonoBehaviourCustom
{
    /// <summary>
    /// Which layer is on top: the main screen, the rune confirm pop-up, a result pop-up, or a
    /// result pop-up after reaching the maximum rank.
    /// </summary>
    private enum Status
    {
        SET,
        RUNE_POP,
        UP_POP,
        MAX_UP
    }

    public UnityEngine.GameObject Accedata01;
    public UnityEngine.GameObject Accedata02;
    public UnityEngine.GameObject RunePrefab;
    private UnityEngine.GameObject m_RunePopup;

    public UnityEngine.UI.Button UpGrade;

    private UserAccessoryData data;
    /// <summary>
    /// One entry per rune slot in slot order, including placeholders for unused slots.
    /// </summary>
    private System.Collections.Generic.List<RuneExtension.NeedJobRuneModel> NeedJobRunes;


    public UnityEngine.GameObject AccessorDetailPrefab;
    public UnityEngine.GameObject RunePopup;
    public UnityEngine.UI.Text[] Need;
    public RuneItem[] Runes;

    private UnityEngine.Events.UnityAction Action;

    private Status status;
    private UnityEngine.GameObject Target;

    private void Awake()
    {
        this.UpGrade.OnClickAsObservable().Subscribe( _ =>
        {
            this.SetRunePop();
        } );

        Singleton<BackButtonManager>.Instance.SetEvent( this, SetBuckEvent );

        this.NeedJobRunes = new System.Collections.Generic.List<RuneExtension.NeedJobRuneModel>();
    }

    /// <summary>
    /// アクセサリーをセットする
    /// </summary>
    /// <param name="id"></param>
    public void SetAccessory( long id, UnityEngine.Events.UnityAction action = null )
    {
        // Each call instantiates two new detail objects. The UP_POP back handling calls this again
        // to redraw with refreshed data.
        this.Action = action;
        this.data = Singleton<GameDataManager>.Instance.userAccessoryData.Data [ id ];
        UnityEngine.GameObject ob = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( this.AccessorDetailPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity );
        ob.transform.SetParent( this.Accedata01.transform );
        ob.transform.localPosition = UnityEngine.Vector3.zero;
        ob.transform.localScale = UnityEngine.Vector3.one;
        ob.name = "01";
        AccessoryDetailController detail = ob.GetComponent<AccessoryDetailController>();
        detail.Set( this.data );
        detail.AccessoryActiveObj.SetActive( true );
        detail.UpGradeMode();

        ob = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( this.AccessorDetailPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity );
        UserAccessoryData pos = this.data.GetUpgrade();
        detail = ob.GetComponent<AccessoryDetailController>();
        detail.Set( pos );
        detail.AccessoryActiveObj.SetActive( true );
        detail.UpGradeMode();

        var upgradeRare = pos.rank;
        // The upgraded view's new slot is chosen by rank. If the upgraded rank is 3, the third
        // magic slot (index 2) turns cyan and its lock is hidden.
        detail.View.Magic.MagicObjects [ upgradeRare - 1 ].MagicText.color = UnityEngine.Color.cyan;
        detail.View.Magic.MagicObjects [ upgradeRare - 1 ].KeyLocks.SetActive( false );

        ob.transform.SetParent( this.Accedata02.transform );
        ob.transform.localPosition = UnityEngine.Vector3.zero;
        ob.transform.localScale = UnityEngine.Vector3.one;
        ob.name = "02";

        // 次のランクを取得
        int updaterank = this.data.rank + 1;

        //※アップグレードに必要なルーンを調べる
        SetNeedRune( CacheManager.AccessoryUpgradeMasterData [ this.data.accessory_id.ToString() ] [ updaterank.ToString() ] );
        this.status = Status.SET;
    }

    /// <summary>
    /// アップグレードに必要なルーンを調べる
    /// </summary>
    /// <param name="updatemodel"></param>
    private void SetNeedRune( AccessoryUpgradeDataModel updatemodel )
    {
        // The three cost columns are read as parallel arrays: slot i needs needrunenum[i] of rune
        // needrune[i].
        int[] needrune = {
			updatemodel.upgrade_rune1, updatemodel.upgrade_rune2, updatemodel.upgrade_rune3
		};

        int[] needrunenum = {
			updatemodel.upgrade_rune_value1, updatemodel.upgrade_rune_value2, updatemodel.upgrade_rune_value3
		};
        this.NeedJobRunes.Clear();

        var enableButton = true;

        for ( var i = 0; i < needrune.Length; i++ )
        {
            bool isView = needrune [ i ] > 0;
            this.Runes [ i ].gameObject.SetActive( isView );

            if ( needrune [ i ] == 0 )
            {
                // An empty slot still adds a placeholder so that list positions match slot
                // positions.
                NeedJobRunes.Add( new RuneExtension.NeedJobRuneModel( null, 0, 0 ) );
                continue;
            }

            var contain = Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey( needrune [ i ] );
            // A rune the user does not own yet is represented by a new record that carries only
            // its id.
            UserJobRuneData rune = ( contain ) ? Singleton<GameDataManager>.Instance.runeData.Data [ needrune [ i ] ] : this.getNullRune( needrune [ i ] );

            RuneItem.Request request = new RuneItem.Request( rune, response =>
             {
                 RuneExtension.OpenRunePopup( RunePopup, response.request.model );
             } );

            this.Runes [ i ].Set( request );

            if ( rune.num >= needrunenum [ i ] )
            {
                this.Runes [ i ].numText.color = UnityEngine.Color.black;
            }
            else
            {
                this.Runes [ i ].numText.color = UnityEngine.Color.red;
                // Any single slot that falls short disables the upgrade button; slots with id 0
                // never affect it.
                enableButton = false;
            }

            // ルーンとその消費数を保存 OK時に使う
            NeedJobRunes.Add( new RuneExtension.NeedJobRuneModel( rune, needrune [ i ], needrunenum [ i ] ) );

            this.Need [ i ].text = needrunenum [ i ].ToString();
        }

        this.UpGrade.interactable = enableButton;
    }

    /// <summary>
    /// ルーンをまだ所有してない場合に制作
    /// </summary>
    /// <param name="rune_id"></param>
    /// <returns></returns>
    private UserJobRuneData getNullRune( int rune_id )
    {
        return new UserJobRuneData()
        {
            rune_id = rune_id
        };
    }

    private void SetRunePop()
    {
        // The popup is instantiated unparented and then moved under the footer's parent below, so
        // it lives outside this object's hierarchy. OnDestroy removes it for that reason.
        this.m_RunePopup = (UnityEngine.GameObject)UnityEngine.Object.Instantiate( this.RunePrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity );
        // Pushes a handler for back presses while the confirm pop-up is open. Both buttons below
        // remove it with DeleteLastEvent before closing.
        Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
         {
             Destroy( this.m_RunePopup );
             this.status = Status.SET;
         }
        );

        this.m_RunePopup.GetComponent<RuneUsePopupController>().SetAccessoryUpgrade( this.NeedJobRunes );
        this.m_RunePopup.GetComponent<PopupObjects>().Set( PopupModel.Full( "強化確認", "ルーンを消費して強化しますか？", "OK", "キャンセル", () =>
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Destroy( this.m_RunePopup );
            this.StartCoroutine( this.SetUpGradeCoroutine() );
        }, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Destroy( this.m_RunePopup );
                this.status = Status.SET;
            }
        ) );

        UnityEngine.RectTransform rect = this.m_RunePopup.GetComponent<UnityEngine.RectTransform>();
        rect.transform.SetParent( SingletonMonoBehaviour<FooderController>.Instance.transform.parent );
        rect.transform.localPosition = UnityEngine.Vector3.zero;
        rect.transform.localScale = UnityEngine.Vector3.one;
        // A zero sizeDelta makes the rectangle match the extent of its anchors within the new
        // parent.
        rect.sizeDelta = UnityEngine.Vector2.zero;

        // While the status is RUNE_POP, SetBuckEvent ignores back presses.
        this.status = Status.RUNE_POP;
    }

    //強化をサーバーに送る
    private System.Collections.IEnumerator SetUpGradeCoroutine()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );

        var Url = Singleton<NetworkManager>.Instance.GetUrl( Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/accessory/upgrade", null, true );

        // The data is re-read from local cache after the request ends; a rank that did not go up
        // means the upgrade failed, and no result popup is shown.
        int prevRank = this.data.rank;
        // The request body is only the uaid field from SetUpGradePost, and the response is polled
        // once per frame until it is done.
        using ( NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download( Url, this.SetUpGradePost() ) )
        {
            // 処理終了まで待機
            while ( !response.IsDone )
            {
                yield return 0;
            }

            // 情報を更新
            this.data = Singleton<GameDataManager>.Instance.userAccessoryData.Data [ this.data.id ];
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        if ( this.data.rank == prevRank )
        {
            this.status = Status.SET;
            yield break;
        }
        this.GradeUpPop();
    }

    private void GradeUpPop()
    {
        // Shows the trait of the magic at the new rank and the progress as rank over rarity, for
        // example "2/4" after reaching rank 2 of rarity 4.
        string txt = "アクセサリーの効果が解放されました。\n" + Singleton<TraitFactory>.Instance.GetTrait( this.data.GetMagic( this.data.rank ), CacheManager.EnchantMasterData ).GetTraitStr() + "\n";
        txt += "残り強化回数" + this.data.rank + "/" + this.data.accessoryDM.rarity;
        this.status = Status.UP_POP;

        // Reaching the rarity value is the last upgrade, so the back handling then closes the
        // whole screen instead of redrawing it.
        if ( this.data.rank == this.data.accessoryDM.rarity )
        {
            this.status = Status.MAX_UP;
        }

        this.Target = PopupObjects.ResourcesLoad( "Popup01Medium", PopupModel.Full( "強化結果", txt, "OK", string.Empty, () =>
         {
             // OK presses the back button through the manager instead of closing directly, so the
             // status switch in SetBuckEvent decides what happens.
             Singleton<BackButtonManager>.Instance.PushBackButton();
         }, null ) );

        UnityEngine.RectTransform rect = this.Target.GetComponent<UnityEngine.RectTransform>();
        rect.transform.SetParent( SingletonMonoBehaviour<FooderController>.Instance.transform.parent );
        rect.transform.localPosition = UnityEngine.Vector3.zero;
        rect.transform.localScale = UnityEngine.Vector3.one;
        rect.sizeDelta = UnityEngine.Vector2.zero;
    }

    private System.Collections.Generic.Dictionary<string, string> SetUpGradePost()
    {
        var dic = new System.Collections.Generic.Dictionary<string, string>
        {
            { "uaid" , this.data.id.ToString() }
        };

        return dic;
    }

    private void OnDestroy()
    {
        // The rune pop-up is parented outside this object, so it is not destroyed along with it
        // and must be removed here.
        if ( this.m_RunePopup != null )
        {
            Destroy( this.m_RunePopup );
            this.m_RunePopup = null;
        }
    }

    /// <summary>
    /// 戻るボタンが押されたとき
    /// </summary>
    private void SetBuckEvent()
    {
        switch ( this.status )
        {
            case Status.SET:
                // Action is optional and runs before the screen is destroyed.
                if ( this.Action != null )
                {
                    this.Action.Invoke();
                }
                Destroy( this.gameObject );
                break;
            case Status.RUNE_POP:
                //ルーンポップ時はイベントを拾わない
                break;
            case Status.UP_POP:
                // Redraws with the refreshed data so the next rank's costs are shown, and pushes
                // SetBuckEvent again for the redrawn screen.
                this.SetAccessory( this.data.id, this.Action );
                Destroy( this.Target );
                Singleton<BackButtonManager>.Instance.SetEvent( this, SetBuckEvent );
                this.status = Status.SET;
                break;
            case Status.MAX_UP:
                if ( this.Action != null )
                {
                    this.Action.Invoke();
                }
                Destroy( this.Target );
                Destroy( this.gameObject );
                break;
        }
    }
}
