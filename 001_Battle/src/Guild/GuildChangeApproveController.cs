/*
 * Edits the guild's join mode with two mutually exclusive toggles: approval, id 1, and automatic,
 * id 0. The choice is returned through the action on OK. Init first sets the starting toggle state
 * from the stored approve value. It then subscribes handlers that keep at most one toggle on and
 * recompute now_id. Finally it wires OK, cancel and back-button closing, each of which waits for
 * the close animation before destroying the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using System.Linq.Expressions;
using DG.Tweening;
using DG.Tweening.Core;
using UniRx;


namespace Guild
{
  public class GuildChangeApproveController : MonoBehaviourCustom
  {
    public Toggle ApprovalSystemToggle;
    public Toggle AutoSubscriptionToggle;
    public Button OKBtn;
    public Button NonBtn;
    public PopupObjects popObjs;
    /// <summary>
    /// Written only by the two toggle handlers: 1 for approval, 0 for automatic, and -1 when
    /// neither toggle is on.
    /// </summary>
    int now_id;
    // Use this for initialization
    public void Init(System.Action<int> action)
    {
      ApprovalSystemToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
      AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
      // A stored 1 or 0 turns that toggle on and makes it non-interactable, so the user changes
      // mode by tapping the other toggle. Any other value leaves both toggles off and both usable.
      if (Singleton<GameDataManager>.Instance.userGuildData.Data.approve == 1)
      {
        ApprovalSystemToggle.isOn = true;
        AutoSubscriptionToggle.isOn = false;
        ApprovalSystemToggle.interactable = false;
        AutoSubscriptionToggle.interactable = true;
      }
      else if (Singleton<GameDataManager>.Instance.userGuildData.Data.approve == 0)
      {
        ApprovalSystemToggle.isOn = false;
        AutoSubscriptionToggle.isOn = true;
        AutoSubscriptionToggle.interactable = false;
        ApprovalSystemToggle.interactable = true;
      }
      else
      {
        ApprovalSystemToggle.isOn = false;
        AutoSubscriptionToggle.isOn = false;
        AutoSubscriptionToggle.interactable = true;
        ApprovalSystemToggle.interactable = true;
      }
      // Turning approval on switches automatic off, and that change runs the automatic handler
      // synchronously. Both handlers read the two toggles afresh, so now_id ends at 1 whichever
      // handler finishes last.
      ApprovalSystemToggle
        .OnValueChangedAsObservable()
        .Subscribe(_ => 
        {
          if (ApprovalSystemToggle.isOn)
          {
            AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
            AutoSubscriptionToggle.isOn = false;
            ApprovalSystemToggle.interactable = false;
          }
          else {
            ApprovalSystemToggle.interactable = true;
          }

          // Example: approval on gives 1, automatic on gives 0, and both off (reachable from an
          // unknown stored value) gives -1.
          if (ApprovalSystemToggle.isOn)
          {
            now_id = 1;
          }
          else if(AutoSubscriptionToggle.isOn)
          {
            now_id = 0;
          }
          else
          {
            now_id = -1;
          }
        })
        .AddTo(this);
      AutoSubscriptionToggle
        .OnValueChangedAsObservable()
        .Subscribe(_ =>
        {
          // Mirrors the approval handler. The toggle that turns on locks itself and clears the
          // other, and the cleared toggle unlocks in its own handler.
          if (AutoSubscriptionToggle.isOn)
          {
            ApprovalSystemToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
            ApprovalSystemToggle.isOn = false;
            AutoSubscriptionToggle.interactable = false;
          }
          else
          {
            AutoSubscriptionToggle.interactable = true;
          }

          if (ApprovalSystemToggle.isOn)
          {
            now_id = 1;
          }
          else if (AutoSubscriptionToggle.isOn)
          {
            now_id = 0;
          }
          else
          {
            now_id = -1;
          }
        })
        .AddTo(this);


      OKBtn.OnClickAsObservable()
        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .Subscribe(_ =>
        {
          Singleton<BackButtonManager>.Instance.SetEneble(false);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          // Only OK hands now_id to the caller. Cancel and the back button close the popup without
          // invoking the action.
          action.Invoke(now_id);
          popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
          {
            Destroy(gameObject);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
          });
        })
        .AddTo(this);
      NonBtn.OnClickAsObservable()
        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .Subscribe(_ =>
        {
          Singleton<BackButtonManager>.Instance.SetEneble(false);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
          {
            Destroy(gameObject);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
          });
        })
        .AddTo(this);

      Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
      {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
          Destroy(gameObject);
          Singleton<BackButtonManager>.Instance.SetEneble(true);
        });
      });
    }

  }
}
