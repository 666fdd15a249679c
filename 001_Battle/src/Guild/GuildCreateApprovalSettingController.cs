/*
 * Approval-mode picker used while creating a guild. An id of 1 starts with approval selected; any
 * other id starts with automatic selected. The two toggles are kept mutually exclusive. Both OK
 * and the back button pass now_id to the action before the close animation, and there is no cancel
 * button.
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


namespace Guild{
  public class GuildCreateApprovalSettingController : MonoBehaviourCustom
  {
    public Toggle ApprovalSystemToggle;
    public Toggle AutoSubscriptionToggle;
    public Button OKBtn;
    public PopupObjects popObjs;
    /// <summary>
    /// Set only by the toggle handlers: 1 for approval and 0 for automatic. If both toggles end up
    /// off, it keeps its previous value.
    /// </summary>
    public int now_id;
    // Use this for initialization
    public void Init(int id, System.Action<int> action)
    {
      ApprovalSystemToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
      AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
      // The starting toggle is locked, so the user changes the selection by tapping the other
      // toggle.
      if (id == 1)
      {
        ApprovalSystemToggle.isOn = true;
        AutoSubscriptionToggle.isOn = false;
        ApprovalSystemToggle.interactable = false;
        AutoSubscriptionToggle.interactable = true;
      }
      else {
        ApprovalSystemToggle.isOn = false;
        AutoSubscriptionToggle.isOn = true;
        AutoSubscriptionToggle.interactable = false;
        ApprovalSystemToggle.interactable = true;
      }
      // Turning approval on clears automatic, which re-enters the automatic handler. After both
      // handlers run, now_id is 1.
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
          else
          {
            ApprovalSystemToggle.interactable = true;
          }

          if (ApprovalSystemToggle.isOn)
          {
            now_id = 1;
          }
          else if (AutoSubscriptionToggle.isOn)
          {
            now_id = 0;
          }
        })
        .AddTo(this);
      // Turning automatic on clears approval, which re-enters the approval handler and unlocks
      // approval. After both handlers run, now_id is 0.
      AutoSubscriptionToggle
        .OnValueChangedAsObservable()
        .Subscribe(_ =>
        {
          if (AutoSubscriptionToggle.isOn)
          {
            AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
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
        })
        .AddTo(this);


      OKBtn.OnClickAsObservable()
        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .Subscribe(_ =>
        {
          Singleton<BackButtonManager>.Instance.SetEneble(false);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          action.Invoke(now_id);
          popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
          {
            Destroy(gameObject);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
          });
        })
        .AddTo(this);


      // The back button commits the current choice the same way OK does, but it does not call
      // DeleteLastEvent.
      Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
      {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        action.Invoke(now_id);
        popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
          Destroy(gameObject);
          Singleton<BackButtonManager>.Instance.SetEneble(true);
        });
      });

    }
  }
}
