/*
 * Pop-up that shows one accessory's detail in upgrade mode and passes its close button to an
 * action the caller supplies. SetPop must run before the close button is clicked, because that is
 * where the action is stored.
 */
using UniRx;

public class AccessoryMultiPop : MonoBehaviourCustom
{
    public AccessoryDetailController Detail;
    public UnityEngine.UI.Button CloseButton;
    public UnityEngine.Events.UnityAction Action;

    private void Awake()
    {
        this.CloseButton.OnClickAsObservable().Subscribe( _ =>
        {
            this.Action.Invoke();
        } );
    }

    public void SetPop(UserAccessoryData accessory, UnityEngine.Events.UnityAction action)
    {
        this.Detail.SetListMode(AccessoryListController.AccessoryListMode.List);
        this.Detail.SetMulti(accessory, 0L);
        this.Detail.AccessoryActiveObj.SetActive(true);
        this.Detail.UpGradeMode();
        this.Action = action;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
