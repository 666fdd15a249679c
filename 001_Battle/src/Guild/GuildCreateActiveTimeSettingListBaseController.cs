/*
 * Sets up one selectable row for an activity-time list. The row's label and opaque background
 * colour come from the activity master entry keyed by the id's string form. Its toggle reports
 * my_id to the owning popup's callback when the toggle turns on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq.Expressions;
using DG.Tweening;
using DG.Tweening.Core;
using UniRx;

namespace Guild
{
  public class GuildCreateActiveTimeSettingListBaseController : MonoBehaviourCustom
  {
    public Text thisText;
    public Toggle thisToggle;
    public Image BaseImage;
    public int my_id;
    public void Init(int id, System.Action<int> action)
    {
      thisText.text = CacheManager.GuildActivityMasterData[id.ToString()].name;
      Color32 Color;
      Color = new Color32();
      Color.r = (byte)CacheManager.GuildActivityMasterData[id.ToString()].r;
      Color.g = (byte)CacheManager.GuildActivityMasterData[id.ToString()].g;
      Color.b = (byte)CacheManager.GuildActivityMasterData[id.ToString()].b;
      // Alpha is fixed at 255, so the master colour is always drawn fully opaque.
      Color.a = 255;
      BaseImage.color = Color;
      my_id = id;
      thisToggle
        .OnValueChangedAsObservable()
        .Subscribe(a =>
        {
          // A row that turns on locks itself, so only the owner can switch it off again, and then
          // notifies the owner. A row that turns off is unlocked.
          if (a == true)
          {
            thisToggle.interactable = false;
            action.Invoke(my_id);
          }
          else
          {
            thisToggle.interactable = true;
          }
        })
        .AddTo(this);
    }


    /// <summary>
    /// Same setup as Init, except the toggle is never locked and only turning on is reported. The
    /// user can therefore clear the row directly.
    /// </summary>
    public void Init2(int id, System.Action<int> action)
    {
      thisText.text = CacheManager.GuildActivityMasterData[id.ToString()].name;
      Color32 Color;
      Color = new Color32();
      Color.r = (byte)CacheManager.GuildActivityMasterData[id.ToString()].r;
      Color.g = (byte)CacheManager.GuildActivityMasterData[id.ToString()].g;
      Color.b = (byte)CacheManager.GuildActivityMasterData[id.ToString()].b;
      Color.a = 255;
      BaseImage.color = Color;
      my_id = id;
      thisToggle
        .OnValueChangedAsObservable()
        .Subscribe(a =>
        {
          if (a == true)
          {
            action.Invoke(my_id);
          }
        })
        .AddTo(this);
    }
  }
}
