/*
 * Drives one reward row: item name, required points, quantity and icon, plus the state of its
 * receive button. The button is wired when the reward has no user record and the user's points
 * reach the requirement, or when a record exists with status below 1. A status of 1 or more hides
 * the button and shows BlackImage. Otherwise the button is greyed and labelled as not achieved.
 * Receive sends the reward ID with num=1 to the reward endpoint. On success it shows a result
 * popup and has the parent controller refresh the points and rebuild its list, keeping the scroll
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SubjugationPointListObjectController : MonoBehaviourCustom
{

	private const string receiveUrl = "api/event/raid/reward/receive";

	public Text ItemNameText;

	public Text SubjugationPointText;

	public Text GetValueText;

	public Button ReceiveBtn;

	public RawImage ItemIconImage;

	public GameObject BlackImage;

	public void Init(int eventID, RaidEventPointDataModel data, SubjugationPointController controller)
	{
        this.ItemNameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName(data.item_type, data.item_id);
        this.SubjugationPointText.text = string.Format("{0:#,#}\r", data.points);
		this.GetValueText.text = "x" + data.item_value;
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.ItemIconImage, data.item_type, data.item_id, false);
        // Example: with 900 event points and a reward needing 1000, and no reward record, the
        // button is greyed and disabled.
        if (!Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data.ContainsKey(data.id))
        {
            if (Singleton<GameDataManager>.Instance.userRaidEventData.Data.ContainsKey(eventID.ToString()))
            {
                if (Singleton<GameDataManager>.Instance.userRaidEventData.Data[eventID.ToString()].point >= data.points)
                {
                    this.ReceiveBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
                            base.StartCoroutine(this.Receive(data, controller));
                    }).AddTo(this);
                }
                else
                {
                    this.ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
                    // Disabling the Button component stops clicks, so the grey colour is set by
                    // hand on its Image.
                    this.ReceiveBtn.enabled = false;
                    this.ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
                }
            }
            else
            {
                this.ReceiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "未達成";
                this.ReceiveBtn.enabled = false;
                this.ReceiveBtn.GetComponent<Image>().color = new Color32(100, 100, 100, 255);
            }
        }
        else
        {
            // A record with status below 1 still counts as claimable, whatever the current point
            // total is.
            if (Singleton<GameDataManager>.Instance.userRaidEventRewardData.Data[data.id].status < 1)
            {
                this.ReceiveBtn.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ => {
                        base.StartCoroutine(this.Receive(data ,controller));
                }).AddTo(this);
            }
            else
            {
                this.ReceiveBtn.gameObject.SetActive(false);
                this.BlackImage.SetActive(true);
            }
        }
    }

    private IEnumerator Receive(RaidEventPointDataModel data, SubjugationPointController controller)
    {
        // isConnect stays true until the result popup is closed through OK or the back button.
        Singleton<GameDataManager>.Instance.isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Dictionary<string, string> QueryParams = new Dictionary<string, string>();
        QueryParams.Add("rid", Convert.ToString(data.id));
        QueryParams.Add("num", "1");
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + receiveUrl, QueryParams, true, true, null, true))
        {
            // The response is polled once per frame; the using block disposes it when the
            // coroutine leaves the block.
            while (nr.IsDone == false)
            {
                yield return 0;
            }
            if (nr.Error != null)
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                // On an error the whole reward list popup is destroyed, not just this row.
                GameObject.Destroy(controller.gameObject);
            }
            else
            {
                // Falls back to a fixed title and message when the response data lacks
                // receive_title or receive_message.
                this.MakeReceivePopup(nr.JsonData["data"].KeyExists("receive_title") ? nr.JsonData["data"]["receive_title"].ToString() : "確認", nr.JsonData["data"].KeyExists("receive_message") ? nr.JsonData["data"]["receive_message"].ToString() : "報酬を受け取りました。");
                // The scroll position is saved before the rebuild so the controller's WaitInstance
                // can restore it.
                controller.now_scroll_value = controller.scroll_bar.value;

                controller.SetUI(data.event_id);
                // isUpdate true makes the controller show its own loading window and restore the
                // scroll after rebuilding.
                controller.MakeList(data.event_id,true);//update

                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }
    }

    public void MakeReceivePopup(string title, string message)
    {
        PopupObjects comp = null;
        // The popup prefab is loaded from Resources by name and attached to the game UI canvas,
        // centred and at unit scale.
        GameObject popup = (GameObject)MonoBehaviourCustom.Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = popup.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;
        comp = popup.GetComponent<PopupObjects>();

        comp.titleText.text = title.ToString();
        comp.detailText.text = message.ToString();

        Button positive = comp.positiveBtn;
        positive.transform.FindChild("Text").GetComponent<Text>().text = "OK";

        if (positive != null)
        {
            // First() handles only the first OK click, so the close animation cannot be started
            // twice from this button.
            positive.OnClickAsObservable().First().Subscribe(_ => {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                comp.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                {
                    Singleton<GameDataManager>.Instance.isConnect = false;
                    MonoBehaviourCustom.Destroy(popup);
                    popup = null;
                });
            });
        }

        // The back button closes the popup the same way OK does, also clearing isConnect when the
        // animation ends.
        Singleton<BackButtonManager>.Instance.SetEvent(comp, delegate
        {
            comp.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
            {
                Singleton<GameDataManager>.Instance.isConnect = false;
                MonoBehaviourCustom.Destroy(popup);
                popup = null;
            });
        }, SE_NAME.OK_SMALL, null);
    }

    //とる名前
    private string GetItemName(int type, int id)
    {
        // Type codes 1 and 5 return fixed labels. Type 4 finds the accessory by ID and reads its
        // entry in upgrade group "1". Unlisted codes give an empty string.
        switch (type)
        {
            case 1:
                return "ジェム";
            case 2:
                return Singleton<GameDataManager>.Instance.itemData.itemData[id].name;
            case 3:
                return CacheManager.RuneMasterData[id.ToString()].name;
            case 4:
                return CacheManager.AccessoryUpgradeMasterData["1"][CacheManager.AccessoryMasterData[id.ToString()].id.ToString()].name;
            case 5:
                return "ソウルクリスタル";
            case 9:
                return CacheManager.EventItemMasterData[id.ToString()].name;
            default:
                return string.Empty;
        }
    }
}
