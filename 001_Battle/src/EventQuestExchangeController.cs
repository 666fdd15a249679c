/*
 * Shows an event's item exchange popup. Init loads the icon of the event's exchange currency, and
 * SetUI shows how much of it the user holds. MakeList rebuilds the exchange rows through the base
 * class's InstanceImage coroutine, and SetData passes each row this controller so it can refresh
 * the popup. Cancel and back both play the close animation and then destroy the popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using UniRx;
using UniRx.Triggers;
using UnityEngine.Assertions;

public class EventQuestExchangeController : ScrollVirtualObjLineUpBase
{
  public Text HaveValueText;
  public Text ResetText;
  public Button CancelBtn;
  public OnEventWaitAnimator CloseAnim;
  public GameObject EventItemIcon;

  private int eventID;

  public Scrollbar scroll_bar;

  public float now_scroll_value = 0.0f;

  List<EventPointDataModel> raiddata = new List<EventPointDataModel>();

  //初期化
  public void Init(int eventID)
  {
    // Only the first entry of the event's point table, in enumeration order, is read for the
    // currency item; if the table is empty the default 1 is used.
    int request_item = 1;
    foreach (KeyValuePair<string, EventPointDataModel> item in CacheManager.EventPointMasterData[eventID.ToString()])
    {
      request_item = item.Value.request_item_id;
      break;
    }

    UIAssetLoadController assetloader = EventItemIcon.GetComponent<UIAssetLoadController>();
    assetloader.Load("/Image/icon/EventItem/ei" + CacheManager.EventItemMasterData[request_item.ToString()].id.Complete(4) + "_tex");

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
    int request_item = 0;
    foreach (KeyValuePair<string, EventPointDataModel> item in CacheManager.EventPointMasterData[eventID.ToString()])
    {
      request_item = item.Value.request_item_id;
      break;
    }
    // Stays 0 when the user has no item record for this event or none for the currency item.
    long ItemNum = 0;
    if (GameDataManager.Instance.userEventItemData.Data.ContainsKey(eventID))
    {
      if (GameDataManager.Instance.userEventItemData.Data[eventID].ContainsKey(request_item))
      {
        ItemNum = GameDataManager.Instance.userEventItemData.Data[eventID][request_item].num;
      }else{
        ItemNum = 0;
      }
    }

    // The #,# format renders zero as an empty string, so zero is written as "0" directly; for
    // example, 12345 shows as 12,345 followed by a line break.
    if (ItemNum != 0)
    {
      this.HaveValueText.text = string.Format("{0:#,#}\r\n", ItemNum);
    }
    else
    {
      this.HaveValueText.text = "0";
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

    if (isUpdate == false)
    {
      //生成開始
      StopCoroutine("InstanceImage");
      StartCoroutine("InstanceImage");
    }

    else
    {
      GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

      //生成開始
      StopCoroutine("InstanceImage");
      StartCoroutine("InstanceImage");
      // WaitInstance waits for instanceflag, then restores the saved scroll position and closes
      // the loading window opened here.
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
    EventQuestExchangeListObjectController controller = obj.GetComponent<EventQuestExchangeListObjectController>();
    // Each row gets the event id, its point entry and this controller, so it can call SetUI and
    // MakeList back after an exchange.
    controller.Init(eventID, raiddata[num], this);
  }

  protected override int GetDataCount()
  {
    return raiddata.Count;
  }

}
