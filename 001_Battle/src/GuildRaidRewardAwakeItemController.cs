/*
 * Shows one awakening-material reward icon and opens a detail popup for it under the UI canvas
 * when tapped. Init loads the icon and keeps a click stream alive, and each accepted click plays a
 * tap sound and calls InstanceAwakeItemPopup with the item id only.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ギルドレイド報酬覚醒素材アイテムコントローラ
/// </summary>
public class GuildRaidRewardAwakeItemController : MonoBehaviour {
	//アイコン
	public RawImage IconImage;
	//数量
	public Text ValueText;
	//クリック
	public LimitingDistanceClick thisClick;
	//アイテム詳細ポップアッププレハブ
	public GameObject AwakeItemPopupPre;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(int itemType, int itemId) {
		//アイコン取得
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, itemType, itemId);
		//詳細表示ボタン処理
		thisClick.OnClick.AsObservable()
			.Where(x => Input.touchCount < 2)
			.Where(x => !Input.GetKey(KeyCode.Escape))
			.First()
			.Repeat()
			.Subscribe(_ => {
				// First().Repeat() resubscribes after each click, so taps with two or more
				// touches, or taps while Escape is held, are dropped without ending the stream.
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				InstanceAwakeItemPopup(itemId);
			});
	}

	/// <summary>
	/// アイテム詳細表示
	/// </summary>
	void InstanceAwakeItemPopup(int id) {
		GameObject popup = Instantiate(AwakeItemPopupPre) as GameObject;
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		AwakeItemPopup script = popup.GetComponent<AwakeItemPopup>();
		script.SetData(id);
	}
}
