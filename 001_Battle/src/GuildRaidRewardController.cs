/*
 * Drives a virtually scrolled list of guild raid point rewards and floor entries, with a header
 * showing current and maximum points, remaining time and a point gauge. Rows come from
 * CtrlTop.PointList: the base class asks GetDataCount for the count, GetImagePre for each row's
 * prefab and SetData to fill the row, which hands the entry to
 * GuildRaidRewardListObjectController. After a row receives its reward, it calls SetUI and
 * MakeList with isUpdate, and WaitInstance restores the saved scroll position once the rows exist
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ギルドレイド報酬コントローラ
/// </summary>
public class GuildRaidRewardController : ScrollVirtualObjLineUpBase {
    //リセット日テキストオブジェクト
    public GameObject ResetInfoText;
    //キャンセルボタン
    public Button CancelBtn;
    //現在の討伐数
    public Text ValueText;
    //試練必要討伐数
    public Text MaxValueText;
    //残り時間
    public Text RemainTimeText;
    //残り時間ユニット
    public Text UnitText;
    //討伐数ゲージ
    public Slider PointGaugeSlider;
    //クローズアニメ
    public OnEventWaitAnimator CloseAnim;
    //Pointアイコンプレハブ
    public GameObject PointItemIcon;

    public float now_scroll_value;
    public Scrollbar scroll_bar;

    private int eventID;
    private GuildRaidTopController CtrlTop;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(int eventID, GuildRaidTopController ctrlTop)
    {
        // Must be set before MakeList, because the row count, the prefab choice and the row data
        // all read CtrlTop.PointList.
        CtrlTop = ctrlTop;
        //討伐数アイコン取得
        GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(PointItemIcon.GetComponent<RawImage>(), 14, CacheManager.DimensionCategoryMasterData[Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidId.ToString()].unlockitem_id);
		//UI設定
		SetUI(eventID);
		//リスト設定
		MakeList(eventID);

        Scroll.OnValueChangedAsObservable().Subscribe(_ => {});

        //クローズボタン
        CancelBtn.OnClickAsObservable().TakeUntilDestroy(this)
			.Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					MonoBehaviourCustom.Destroy(this.gameObject);
				});
			})
			.AddTo(this);
		// BackButtonManager
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(this.gameObject);
			});
		});
	}

    /// <summary>
    /// UI設定
    /// </summary>
    public void SetUI(int eventID)
    {
        //現在の討伐数
        ValueText.text = Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint.ToString();
        //最大の討伐数
        MaxValueText.text = Singleton<GuildRaidController>.Instance.CtrlData.MaxPoint.ToString();
        //残り時間
        EventTimeManager.SetRaidEventTimeEventList(eventID, GameDataManager.EventType.GuildRaid, ResetInfoText, RemainTimeText, UnitText);
        //討伐数ゲージ
        PointGaugeSlider.value = System.Convert.ToSingle(Singleton<GuildRaidController>.Instance.CtrlData.MaxPoint < Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint ? Singleton<GuildRaidController>.Instance.CtrlData.MaxPoint : Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint) / System.Convert.ToSingle(Singleton<GuildRaidController>.Instance.CtrlData.MaxPoint);
    }

    /// <summary>
    /// リスト設定
    /// </summary>
    public void MakeList(int eventID, bool isUpdate = false)
	{
		// Kept for SetData, which passes it to every row so that a row can refresh this list after
		// receiving.
		this.eventID = eventID;
		//イメージ全削除
		DestroyAllObjectList();

		maxImageNum = CtrlTop.PointList.Count;
		isImageV2 = true;
        // Stopping by name before starting keeps only one InstanceImage running, because
        // StopCoroutine with a string only stops coroutines started by that name.
        if(!isUpdate) {
    	    //イメージ個別生成
    		StopCoroutine ("InstanceImage");
    	    StartCoroutine ("InstanceImage");
        } else {
            // The update path shows a loading window and starts WaitInstance, which closes the
            // window and restores the scroll position once the rows are built.
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
    		StopCoroutine ("InstanceImage");
    	    StartCoroutine ("InstanceImage");
    		StartCoroutine ("WaitInstance");
        }
    }

	System.Collections.IEnumerator WaitInstance ()
	{
		// Polls once a frame until the base class's instanceflag is true; the caller must save
		// now_scroll_value before MakeList, as Receive does.
		while (!instanceflag) {
			yield return 0;
		}
		scroll_bar.value = now_scroll_value;
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
	}

    protected override void SetData(int num, GameObject obj)
	{
		//挑戦したクエストのクエストIDをセット
		GuildRaidRewardListObjectController listObj = obj.GetComponent<GuildRaidRewardListObjectController>();
		// num indexes PointList directly, so it must stay below GetDataCount.
		listObj.Init(eventID, CtrlTop.PointList[num], this);
	}

	/// <summary>
	/// 本体が持つプレハブのパスを返す。
	/// </summary>
	/// <returns>The image pre path.</returns>
	/// <param name="idx">Index.</param>
	protected override GameObject GetImagePre(int idx)
	{
		// Floor entries use ImagePreV2 and item rewards use ImagePre, matching the two branches in
		// the row controller's Init.
		if(CtrlTop.PointList[idx].isFloor)
		{
			return ImagePreV2;
		}
		else
		{
			return ImagePre;
		}
	}

	/// <summary>
	/// 最大表示数設定
	/// </summary>
	protected override int GetDataCount ()
	{
		return CtrlTop.PointList.Count;
	}

	/// <summary>
	/// スクロールバーのアイコン更新
	/// </summary>
	public void UpdateScrollIcon()
	{
		// CtrlTop is null until Init runs, so a call made before that does nothing.
		if(CtrlTop == null)
		{
			return;
		}
		CtrlTop.UpdateScrollIcon();
	}
}
