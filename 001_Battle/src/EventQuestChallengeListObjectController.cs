/*
 * Fills one reward row of the challenge popup and handles claiming it. Init picks one of three
 * states: already received (button hidden, overlay shown), claimable (a click starts Receive), or
 * not reached (button disabled and greyed). Receive calls the server, shows a result popup, and
 * then has the owning EventQuestChallengeController recompute progress and rebuild every row, this
 * one included. GameDataManager.isConnect is set when Receive starts and cleared only on request
 * failure or when the result popup closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class EventQuestChallengeListObjectController : MonoBehaviourCustom
{
  const string receiveUrl = "api/event/reward/receive";

  public Text ItemNameText;
  public RawImage ItemIconImage;
  public Text GetValueText;
  public Text NeedValueText;
  public Button ReceiveBtn;
  public GameObject BlackImage;

  public void Init(int eventID, EventPointDataModel data, EventQuestChallengeController controller)
  {
    //アイテム名
    ItemNameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id);

    //達成パーセント
    NeedValueText.text = data.points.ToString() + "%";

    //取得数
    GetValueText.text = "x" + data.item_value.ToString();

    //アイコン
    GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.ItemIconImage, data.item_type, data.item_id);

    // A reward that has a user record stays claimable while its count is below 1 and counts as
    // received otherwise.
    if (GameDataManager.Instance.userEventRewardData.Data.ContainsKey(data.id) == true)
    {
      //取得数を下回った場合
      if (GameDataManager.Instance.userEventRewardData.Data[data.id].count < 1)
      {
        //報酬を受け取るボタン
        ReceiveBtn.OnClickAsObservable()
        .TakeUntilDestroy(this)    //メモリリーク対策
        .Subscribe(_ =>
        {
          StartCoroutine(Receive(data, controller));
        })
        .AddTo(this);
      }
      else
      {
        //受け取りました表記
        ReceiveBtn.gameObject.SetActive(false);
        BlackImage.SetActive(true);
      }
    }
    else
    {
      //イベントクエストの達成パーセンテージに達しているかを確認
      int Num = 0;
      foreach (KeyValuePair<string, EventMultiQuestDataModel> item in CacheManager.EventMultiQuestMasterData[eventID.ToString()])
      {
        if (GameDataManager.Instance.userEventMultiQuestData.Data.ContainsKey(item.Value.id.ToString()))
        {
          if (GameDataManager.Instance.userEventMultiQuestData.Data[item.Value.id.ToString()].status >= 1)
          {
            Num += 1;
          }
        }
      }

      if (Num > 0)
      {
        // Same cleared-quest ratio as the popup's SetUI, scaled to a percentage; with 2 of 5
        // quests cleared it is 40, so a reward needing 50 stays locked and one needing 40 can be
        // claimed.
        float result = (float)Num / (float)CacheManager.EventMultiQuestMasterData[eventID.ToString()].Count * 100;
        if (result < data.points)
        {
          ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
          // Disabling the Button component stops clicks while the row stays visible, and the grey
          // tint marks the locked state.
          ReceiveBtn.enabled = false;
          ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
        }
        else
        {
          //報酬を受け取るボタン
          ReceiveBtn.OnClickAsObservable()
          .TakeUntilDestroy(this)    //メモリリーク対策
          .Subscribe(_ =>
          {
            StartCoroutine(Receive(data, controller));
          })
          .AddTo(this);
        }
      }
      else
      {
        // With no cleared quest at all, the percentage is never computed and every unrecorded
        // reward is locked.
        ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
        ReceiveBtn.enabled = false;
        ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
      }
    }
  }

  IEnumerator Receive(EventPointDataModel data, EventQuestChallengeController controller)
  {
    //通信中の待機
    GameDataManager.Instance.isConnect = true;

    GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

    Dictionary<string, string> QueryParams = new Dictionary<string, string>();
    // rid names the reward entry, and num asks for a single claim.
    QueryParams.Add("rid", data.id.ToString());
    QueryParams.Add("num", "1");
    using (var nr = Singleton<NetworkManager>.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + receiveUrl, QueryParams))
    {
      while (!nr.IsDone)
      {
        yield return 0;
      }

      // On failure, the loading window and the connection flag are cleared and the whole popup is
      // destroyed rather than refreshed.
      if (nr.Error != null)
      {
        GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
        GameDataManager.Instance.isConnect = false;
        Destroy(controller.gameObject);

        yield break;
      }

      //受取を行い、報酬を受け取りましたのポップアップを表示
      this.MakeReceivePopup((nr.JsonData["data"].KeyExists("receive_title") ? nr.JsonData["data"]["receive_title"].ToString() : "確認"),
        (nr.JsonData["data"].KeyExists("receive_message") ? nr.JsonData["data"]["receive_message"].ToString() : "報酬を受け取りました。"));

      // The scroll position is stored before MakeList destroys the rows, so WaitInstance can
      // restore it after the rebuild.
      controller.now_scroll_value = controller.scroll_bar.value;

      //現在情報を更新
      controller.SetUI(data.event_id);
      //リストを更新
      controller.MakeList(data.event_id, true);

      GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
    }
  }

  public void MakeReceivePopup(string title, string message)
  {
    // The popup prefab is loaded from Resources and centered on the canvas at unit scale; a zero
    // sizeDelta makes its size match its anchors.
    GameObject Popup = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
    RectTransform MessagePopup = Popup.GetComponent<RectTransform>();
    MessagePopup.SetParent(GameUIManager.Instance.Canvas.transform);
    MessagePopup.localPosition = Vector3.zero;
    MessagePopup.localScale = Vector3.one;
    MessagePopup.sizeDelta = Vector2.zero;

    PopupObjects obj = Popup.GetComponent<PopupObjects>();
    obj.titleText.text = title.ToString();
    obj.detailText.text = message.ToString();

    Button btn = obj.positiveBtn;
    btn.transform.FindChild("Text").GetComponent<Text>().text = "OK";
    if (btn != null)
    {
      // First() limits the OK handler to one click, so the close sequence runs once.
      btn.OnClickAsObservable().First().Subscribe(_ =>
      {
        //戻るボタン処理削除
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

        //アニメーションを行い、終了後に自己削除
        obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
          // Closing the result popup is what releases the connection flag that Receive set.
          GameDataManager.Instance.isConnect = false;
          //エフェクトも含め自己削除
          Destroy(Popup);
          Popup = null;
        });
      });
    }
    //戻るボタンイベント設定
    Singleton<BackButtonManager>.Instance.SetEvent(obj, () =>
    {
      //アニメーションを行い、終了後に自己削除
      obj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
      {
        GameDataManager.Instance.isConnect = false;
        //エフェクトも含め自己削除
        Destroy(Popup);
        Popup = null;
      });
    }, SE_NAME.OK_SMALL);
  }

  string GetItemName(int type, int id)
  {

    // Maps an item type code to a display name. Types 1 and 5 use fixed names; 2, 3, 4 and 9 look
    // the id up in item data or master tables; any other type gives an empty string.
    switch (type)
    {
      //ジェム
      case 1:
        return "ジェム";

      //アイテム
      case 2:
        return GameDataManager.Instance.itemData.itemData[id].name;

      //ルーン
      case 3:
        return CacheManager.RuneMasterData[id.ToString()].name;

      //アクセサリ
      case 4:
        return CacheManager.AccessoryUpgradeMasterData["1"][CacheManager.AccessoryMasterData[id.ToString()].id.ToString()].name;

      //ソウルクリスタル
      case 5:
        return "ソウルクリスタル";
      case 9:
        return CacheManager.EventItemMasterData[id.ToString()].name;
    }

    return string.Empty;
  }
}
