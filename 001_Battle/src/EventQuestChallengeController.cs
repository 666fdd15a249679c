/*
 * Shows an event's point-reward challenge popup. SetUI turns the user's cleared multi-quests into
 * a progress ratio. MakeList rebuilds the reward rows through the base class's InstanceImage
 * coroutine. SetData hands each row this controller, so a row can refresh the popup after a claim.
 * The cancel button and the back button both play the close animation and then destroy the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;
using UniRx.Triggers;

public class EventQuestChallengeController : ScrollVirtualObjLineUpBase
{
  public Text HaveValueText;
  public Text ResetText;
  public Button CancelBtn;
  public OnEventWaitAnimator CloseAnim;
  public Slider AchievementLevel;
  public Text AchievementPer;

  private int eventID;

  public Scrollbar scroll_bar;

  /// <summary>
  /// Scroll bar value that a row saves before a refresh and that WaitInstance restores once the
  /// rows are rebuilt.
  /// </summary>
  public float now_scroll_value = 0.0f;

  List<EventPointDataModel> raiddata = new List<EventPointDataModel>();

  //初期化
  public void Init(int eventID)
  {
    this.SetUI(eventID);

    this.MakeList(eventID);

    //キャンセルボタン
    CancelBtn.OnClickAsObservable()
    .TakeUntilDestroy(this)    //メモリリーク対策
    .Subscribe(_ =>
    {
      //戻るボタン処理削除
      Singleton<BackButtonManager>.Instance.DeleteLastEvent();

      //アニメーションを行い、終了後に自己削除
      CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
      {
        //エフェクトも含め自己削除
        Destroy(this.gameObject);
      });
    })
    .AddTo(this);

    //戻るボタンイベント設定
    Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
    {
      //アニメーションを行い、終了後に自己削除
      CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
      {
        //エフェクトも含め自己削除
        Destroy(this.gameObject);
      });
    });
  }


  public void SetUI(int eventID)
  {

    //文字設定

    //現持っている報酬数取得
    int Num = 0;
    foreach (KeyValuePair<string, EventMultiQuestDataModel> item in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
    {
      if (GameDataManager.Instance.userEventMultiQuestData.Data.ContainsKey(item.Value.id.ToString()))
      {
        // A quest counts as cleared when its user status is at least 1; quests with no user record
        // are not counted.
        if (GameDataManager.Instance.userEventMultiQuestData.Data[item.Value.id.ToString()].status >= 1)
        {
          Num += 1;
        }
      }
    }

    if (Num > 0)
    {
      // Ratio of cleared quests to all of the event's quests in the master data; for example, 3 of
      // 4 gives 0.75 and the label reads 75.
      float value = (float)Num / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count;
      this.AchievementLevel.value = value;

      // The clamp happens after the slider is assigned, so only the percentage text is limited to
      // 100.
      if (value > 1)
      {
        value = 1;
      }

      this.AchievementPer.text = Math.Round(value * 100, 1, MidpointRounding.ToEven).ToString("0") + "％";
    }
    else
    {
      this.AchievementLevel.value = 0.0f;
      this.AchievementPer.text = "0%";
    }
  }

  public void MakeList(int eventID, bool isUpdate = false)
  {
    //表示する情報を更新
    raiddata.Clear();
    raiddata = new List<EventPointDataModel>(CacheManager.EventPointMasterData[eventID.ToString()].Values);

    //表示するイベントを指定
    this.eventID = eventID;

    //現在あるobjectを削除
    this.DestroyAllObjectList();

    //生成するオブジェクト数を指定
    maxImageNum = raiddata.Count;

    // StopCoroutine by name only stops a coroutine that was started by name, which is why both
    // calls pass the string.
    if (isUpdate == false)
    {
      //生成開始
      StopCoroutine("InstanceImage");
      StartCoroutine("InstanceImage");
    }

    else
    {
      // On refresh, a loading window opens here and WaitInstance closes it after instanceflag
      // turns true, so the scroll position is restored only once the rows exist.
      GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

      //生成開始
      StopCoroutine("InstanceImage");
      StartCoroutine("InstanceImage");
      StartCoroutine("WaitInstance");
    }
  }

  IEnumerator WaitInstance()
  {
    while (instanceflag == false)
    {
      yield return 0;
    }

    this.scroll_bar.value = this.now_scroll_value;
    GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
  }

  protected override void SetData(int num, GameObject obj)
  {
    EventQuestChallengeListObjectController controller = obj.GetComponent<EventQuestChallengeListObjectController>();
    controller.Init(eventID, raiddata[num], this);
  }

  protected override int GetDataCount()
  {
    return raiddata.Count;
  }

}
