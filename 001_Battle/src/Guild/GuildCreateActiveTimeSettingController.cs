/*
 * Activity-time picker used while creating a guild. The caller supplies the starting id, and rows
 * are built from the activity master data with single-selection behaviour. The chosen id is
 * delivered to the caller's action after the close animation finishes. There is no cancel button:
 * both OK and the back button report now_id.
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
  public class GuildCreateActiveTimeSettingController : MonoBehaviourCustom
  {
    public GameObject ListBase;
    public GameObject Content;
    public Button OKBtn;
    public PopupObjects popObjs;
    /// <summary>
    /// Starts as the caller's id and follows the most recently selected row.
    /// </summary>
    public int now_id;
    // Use this for initialization
    public void Init(int id, System.Action<int> action)
    {
      now_id = id;
      MakeList();
      OKBtn.OnClickAsObservable()
        .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .Subscribe(_ =>
        {
          Singleton<BackButtonManager>.Instance.SetEneble(false);
          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
          // Check runs only on the OK path, so the back button reports now_id without this
          // fallback.
          Check();
          popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
          {
            // The action runs inside the animation callback, just before the popup is destroyed.
            action.Invoke(now_id);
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
          action.Invoke(now_id);
          Destroy(gameObject);
          Singleton<BackButtonManager>.Instance.SetEneble(true);
        });
      });

    }

    void Check()
    {
      var all_toggle = Content.transform.GetComponentsInChildren<Toggle>();
      var check_cnt = 0;
      foreach (var t in all_toggle)
      {
        if (t.isOn)
        {
          check_cnt++;
        }
      }
      // Falls back to -1 when no toggle is on. Example: a starting id of 7 that matches no row,
      // with no tap from the user, leaves every toggle off, so OK reports -1 instead of 7.
      if(check_cnt == 0)
      {
        now_id = -1;
      }
    }

    void MakeList()
    {
      var all_trans = Content.transform.GetComponentsInChildren<Transform>();
      foreach (var t in all_trans)
      {
        if (t.gameObject.name == "Grid") continue;
        Destroy(t.gameObject);
      }
      foreach (var target in CacheManager.GuildActivityMasterData)
      {
        var obj = (GameObject)Instantiate(ListBase);
        obj.transform.SetParent(Content.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().Init(target.Value.id,(int id) => {
          now_id = id;
          CheckToggle();
        });
        // Pre-selecting this row runs its callback, which sets now_id to the same id and clears
        // any rows built earlier.
        if(obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().my_id == now_id)
        {
          obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
          obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.isOn = true;
        }
      }
    }

    private void CheckToggle()
    {
      var all_toggle = Content.transform.GetComponentsInChildren<GuildCreateActiveTimeSettingListBaseController>();
      foreach (var t in all_toggle)
      {
        if (t.my_id == now_id) continue;
        t.thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
        t.thisToggle.isOn = false;
      }
    }
  }
}
