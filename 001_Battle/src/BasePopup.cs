/// <summary>
/// Pop-up whose title, detail and button labels come from a PopupModel, with its two buttons
/// running the model's actions. ResourcesLoad loads the prefab and stores the model in a static
/// field. The next instance that wakes without a model takes it and clears the field, so one
/// pending model serves one instance.
/// </summary>
public class BasePopup : PopupObjects
{

    public UnityEngine.UI.Text positiveLabel;
    public UnityEngine.UI.Text negativeLabel;

    protected PopupModel model;

    private static PopupModel pendingModel;

    public void Awake()
    {
        base.transform.localPosition = UnityEngine.Vector3.zero;
        if ( model == null )
        {
            model = pendingModel;
            pendingModel = null;
        }
    }

    private void Start()
    {
        // The title is always written; the detail and button labels are written only when
        // assigned.
        titleText.text = model.title;
        if ( detailText != null )
        {
            detailText.text = this.model.detail;
        }
        if ( positiveLabel != null )
        {
            this.positiveLabel.text = this.model.positiveLabel;
        }
        if ( negativeLabel != null )
        {
            this.negativeLabel.text = this.model.negativeLabel;
        }
    }

    public void OnPositiveButton()
    {
        // With no model the button does nothing, and it likewise does nothing when the action is
        // null.
        if ( model == null )
        {
            return;
        }

        if ( this.model.positiveAction != null )
        {
            this.model.positiveAction();
        }
    }

    public void OnNegativeButton()
    {
        if ( model == null )
        {
            return;
        }

        if ( this.model.negativeAction != null )
        {
            this.model.negativeAction();
        }
    }

    public static UnityEngine.GameObject ResourcesLoad( string resourcePath, PopupModel model )
    {
        // Holds the model until the next instance of the loaded prefab wakes up.
        UnityEngine.GameObject obj = UnityEngine.Resources.Load<UnityEngine.GameObject>( resourcePath );
        pendingModel = model;

        return obj;
    }
}
