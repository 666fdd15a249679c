/*
 * Holds Inspector-assigned references for a lobby room-setting panel: confirm and cancel buttons,
 * room name and password fields, rank-limit controls with long-press triggers, a toggle with
 * animator, and reactive counters.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LobbyRoomSettingController : MonoBehaviourCustom
{
    public UnityEngine.UI.Text limitRankText;
    public UnityEngine.UI.Button positiveBtn;
    public UnityEngine.UI.Button negativeBtn;
    public UnityEngine.UI.Button limitRankUpBtn;
    public UnityEngine.UI.Button limitRankDownBtn;
    public UnityEngine.UI.InputField roomNameInputField;
    public UnityEngine.UI.InputField passwardInputField;
    public UnityEngine.UI.InputField_Fix roomNameInputField_Fix;
    public UnityEngine.UI.InputField_Fix passwardInputField_Fix;
    public MultiLobby.ObservableLongPointerDownTrigger longDownTriggerRankUp;
    public MultiLobby.ObservableLongPointerDownTrigger longDownTriggerRankDown;
    public OnEventWaitAnimator closeAnim;

    public UnityEngine.UI.Toggle LimitRankSwitch;
    public Animator SwitchAnim;

    /// <summary>
    /// Starts at 0, and as a UniRx reactive property it pushes its current value to each new
    /// subscriber.
    /// </summary>
    public IntReactiveProperty limitNum = new IntReactiveProperty();

    public Button[] ColNumUpBtn = new Button[3];
    public Button[] ColNumDownBtn = new Button[3];
    public Text[] ColNumText = new Text[3];
    /// <summary>
    /// The array starts with three null slots, so each needs an IntReactiveProperty assigned before
    /// use.
    /// </summary>
    public IntReactiveProperty[] ColNum = new IntReactiveProperty[3];
}
