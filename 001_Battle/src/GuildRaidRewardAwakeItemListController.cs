/*
 * Builds a popup list of awakening-material icons for one dimension quest and handles closing it.
 * Init first creates one GuildRaidRewardAwakeItemController per reward entry stored under the
 * quest's id in the shared reward data. It then wires the cancel button and the back button to
 * play popupObj's close animation and destroy the popup.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ギルドレイド報酬覚醒素材アイテム一覧コントローラ
/// </summary>
public class GuildRaidRewardAwakeItemListController : MonoBehaviour
{
    //覚醒素材アイコン
    public GameObject ItemIconPre;
    //コンテンツ
	public GameObject Content;
	//OKボタン
	public Button CancelBtn;

    public PopupObjects popupObj;

	public class ItemData
	{
		public int item_type;
		public int item_id;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(DimensionQuestDataModel dataModel)
	{
        MakeItemList(dataModel);

		//クローズボタン処理
        CancelBtn.OnClickAsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				// The back button is disabled and its last registered event removed before the
				// animation, then re-enabled after destroying; AddTo ties this subscription's
				// disposal to this object.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo(this);
		// BackButtonManager
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			popupObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});
	}

	/// <summary>
	/// 素材アイテム一覧実体化
	/// </summary>
    void MakeItemList(DimensionQuestDataModel dataModel)
    {
        // If no reward data is loaded, or there is no entry for this quest id, the list stays
        // empty.
        if(Singleton<GameDataManager>.Instance.dimensionRewardData.Data == null)
        {
            return;
        }
		//覚醒素材アイコン実体化
		if(Singleton<GameDataManager>.Instance.dimensionRewardData.Data.ContainsKey(dataModel.id))
		{
			foreach(DimensionRewardData data in Singleton<GameDataManager>.Instance.dimensionRewardData.Data[dataModel.id])
			{
				GameObject listObj = Instantiate(ItemIconPre) as GameObject;
				listObj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(listObj, Vector3.one);
				listObj.GetComponent<GuildRaidRewardAwakeItemController>().Init(data.asset_type_id, data.asset_id);
			}
		}
	}
}
