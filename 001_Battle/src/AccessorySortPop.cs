/// <summary>
/// Sort-and-filter pop-up for an accessory list. A caller passes a Request through Set. The job
/// toggles are switched on once per component, and each time the pop-up is enabled the sort toggles
/// are reset to the saved default and a back-button handler is pushed. SortClose plays the close
/// animation, builds a Response by writing the job toggles into the request's dictionary and
/// sorting with the chosen type, then calls the request's callback. The back-button path closes
/// with the same animation but does not sort. Both paths disable the EventSystem and the back
/// button until the animation finishes.
/// </summary>
public class AccessorySortPop : MonoBehaviourCustom
{
    [System.Serializable]
    public class JobObject
    {
        public AccessoryJob JobType;
        public UnityEngine.UI.Toggle Toggle;

        public bool isOn
        {
            get
            {
                if ( Toggle != null )
                {
                    return Toggle.isOn;
                }
                return false;
            }
        }
    }

    [System.Serializable]
    public class SortToggle
    {
        public AccessorySortType type;
        public UnityEngine.UI.Toggle Toggle;
    }

    public class Request
    {
        public System.Collections.Generic.List<UserAccessoryData> userAccessory;
        /// <summary>
        /// Job filter map. executeSort writes every toggle's state into this same dictionary, so
        /// the caller's instance carries the choices back.
        /// </summary>
        public System.Collections.Generic.Dictionary<AccessoryJob, bool> JobCategory;
        public UnityEngine.Events.UnityAction<Response> sortCallback;
        public Request( System.Collections.Generic.List<UserAccessoryData> userAccessory, System.Collections.Generic.Dictionary<AccessoryJob, bool> jobCategory, UnityEngine.Events.UnityAction<Response> sortCallback )
        {
            this.userAccessory = userAccessory;
            this.JobCategory = jobCategory;
            this.sortCallback = sortCallback;
        }
    }
    public class Response
    {
        public System.Collections.Generic.List<AccessorySort.Result> result;
        public Request request;

        /// <summary>
        /// Wraps each accessory of the request in a result, in list order; the sort later replaces
        /// this list.
        /// </summary>
        public Response( Request request )
        {
            this.result = new System.Collections.Generic.List<AccessorySort.Result>();
            this.request = request;
            foreach ( var item in request.userAccessory )
            {
                this.result.Add( new AccessorySort.Result( item ) );
            }
        }
    }

    private Request request;
    public OnEventWaitAnimator closeAnim;
    public System.Collections.Generic.List<JobObject> JobObjects;
    public System.Collections.Generic.List<SortToggle> SortToggles;

    public void Set( Request request )
    {
        this.request = request;
    }

    private void Awake()
    {
        // Done in Awake rather than OnEnable, so job choices persist across reopenings while the
        // sort toggles are reset.
        foreach ( var item in JobObjects )
        {
            item.Toggle.isOn = true;
        }
    }

    private void OnEnable()
    {
        // 全てのチェックを解除
        foreach ( var item in SortToggles )
        {
            item.Toggle.isOn = false;
            // Invoked explicitly because the isOn setter notifies listeners only when the value
            // changes, so a toggle that was already off would not otherwise report false.
            item.Toggle.onValueChanged.Invoke( false );
        }

        // デフォルトのソートタイプを取得し、適用する
        int DefaultSortCategory = AccessorySort.LoadSortDefaultType();
        // The saved value is an int matched against each toggle's enum value. If nothing matches,
        // every sort toggle stays off.
        var defaultToggle = SortToggles.Find( x => (int)x.type == DefaultSortCategory );

        if ( defaultToggle != null )
        {
            defaultToggle.Toggle.isOn = true;
        }

        // 戻るボタンをクローズにひもづけ。
        Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
         {
             var eventSystem = UnityEngine.EventSystems.EventSystem.current;
             eventSystem.enabled = false;
             Singleton<BackButtonManager>.Instance.SetEneble( false );

             closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
             {
                 this.gameObject.SetActive( false );
                 Singleton<BackButtonManager>.Instance.SetEneble( true );
                 eventSystem.enabled = true;
             } );
         } );
    }

    public void SortClose()
    {
        Singleton<BackButtonManager>.Instance.SetEneble( false );
        var eventSystem = UnityEngine.EventSystems.EventSystem.current;
        eventSystem.enabled = false;

        closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
         {
             Response response = this.executeSort( request );
             if ( request != null )
             {
                 request.sortCallback.Invoke( response );
             }

             this.gameObject.SetActive( false );
             // Removes the back-button handler pushed in OnEnable, since this path closes without
             // going through that handler.
             Singleton<BackButtonManager>.Instance.DeleteLastEvent();
             Singleton<BackButtonManager>.Instance.SetEneble( true );
             eventSystem.enabled = true;
         } );
    }

    public void Close()
    {
        Singleton<BackButtonManager>.Instance.PushBackButton();
    }

    private Response executeSort( Request request )
    {
        Response response = new Response( request );

        // ソートが選択された時、Trueのとき選択された職業のみを表示する
        foreach ( var item in JobObjects )
        {
            if ( request.JobCategory.ContainsKey( item.JobType ) )
            {
                request.JobCategory [ item.JobType ] = item.isOn;
            }
            else
            {
                request.JobCategory.Add( item.JobType, item.isOn );
            }
        }

        // The first toggle that is on wins. If none is on, the saved default is used, and the
        // chosen type is saved again below in either case.
        var on = SortToggles.Find( x => true == x.Toggle.isOn );
        var sortType = on != null ? on.type : (AccessorySortType)AccessorySort.LoadSortDefaultType();

        // このタイミングでデフォルトソートを保存する
        AccessorySort.SaveSortDefaultType( sortType );

        // ソート
        response.result = AccessorySort.Sort( (int)sortType, request.JobCategory, ref response.result );

        return response;
    }
}
