/*
 * Fills a popup with a guild raid quest's name, its unlock conditions and the points still needed,
 * read once from the shared game data and raid controller when Init runs. The close button and the
 * back button both play the close animation and then destroy the popup.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ギルドレイド解放条件ポップアップコントローラ
/// </summary>
public class GuildRaidReleaseConditionPopupController : MonoBehaviour {
	//クエスト名
	public Text LevelNameText;
	//攻略条件
	public Text ConditionsText;
	//あと
	public Text RemainingValueText;
	//ポイントゲージ
	public Slider PointGaugeSlider;
	//OKボタン
	public Button CloseBtn;
	//クローズアニメ
	public OnEventWaitAnimator CloseAnim;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(GuildRaidData.GuildRaidRewardData data)
	{
		//クエスト名
		LevelNameText.text = data.quest_name;
		//攻略条件
		ConditionsText.text = Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditionsAll(Singleton<GuildRaidController>.Instance.CtrlData.GuildRaidId, data.id);
		//あと
		RemainingValueText.text = data.point < Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint ? "0" : (data.point - Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint).ToString();
		//ポイントゲージ
		if(data.point < Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint) {
			// When points are already past the requirement, the gauge is full; e.g. point 500 and
			// current 600 show remaining "0" and gauge 1.
			PointGaugeSlider.value = 1;
		} else {
			// Otherwise the gauge is current divided by required: point 500 and current 320 give
			// remaining 180 and 0.64, and equal values also land here and give 1.
			PointGaugeSlider.value = System.Convert.ToSingle(Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint) / System.Convert.ToSingle(data.point);
		}
		//クローズボタン処理
		CloseBtn.OnClickAsObservable().First().Subscribe(_ => {
			// Back button input stays off while the close animation plays and is turned back on
			// just before the popup is destroyed.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(this.gameObject);
			});
		});
		// BackButtonManager
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(this.gameObject);
			});
		});
	}
}
