/*
 * Runs the guild active-time settings popup. Init must be called first: it wires the cancel and
 * change buttons and registers a back-button handler with BackButtonManager. Cancel and back both
 * disable the back button and wait for the popup's close animation to report PopupFlag false, then
 * destroy this object and re-enable the back button. Change starts the ChangeAndSave coroutine,
 * which shows a small connecting window and calls the active-time endpoint. Once the call finishes
 * it shows a completion popup and closes the same way.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UniRx;

namespace Guild
{
	/// <summary>ギルド活動時間設定画面コントローラ</summary>
	public class GuildActiveTimeSettingController : MonoBehaviourCustom
	{
		//---プロパティ---
		const string url = "api/guild/set/active_time";

		//---変数---
		/// <summary>リストを表示するベースのプレファブ</summary>
		public GameObject ListBase;
		/// <summary>コンテンツを乗せるゲームオブジェクト</summary>
		public GameObject Content;
		/// <summary>キャンセルボタン</summary>
		public Button CancelBtn;
		/// <summary>変更するボタン</summary>
		public Button ChangeBtn;
		/// <summary>ポップアップオブジェクト</summary>
		public PopupObjects popupObjects;
		/// <summary>ギルドベースポップアップコントローラ</summary>
		private GuildBasePopupController CtrlGuildBase;

		//---メソッド---
		/// <summary>初期化処理</summary>
		public void Init(GuildBasePopupController ctrlGuildBase)
		{
			this.CtrlGuildBase = ctrlGuildBase;
			// Clicks are ignored during multi-touch or while the Escape key is held.
			this.CancelBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					//バックボタンを無効化
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// Removes the most recently registered back-button event, which at this point
					// is the one Init registers below, before the popup closes.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					popupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag" , false , () => {
						Destroy(this.gameObject);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			//変更ボタン処理
			this.ChangeBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					StartCoroutine(this.ChangeAndSave());
				}).AddTo(this);
			
			//バックボタン＠ポップアップ
			Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
				//バックボタンを無効化
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag" , false , () => {
					Destroy(this.gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}, null);
		}

		///<summary>リスト内の子オブジェクトを削除する</summary>
		void MakeList()
		{
			// Every Transform found under Content is destroyed, except objects named Grid.
			Transform[] trans = this.Content.transform.GetComponentsInChildren<Transform>();
			foreach(Transform tran in trans) {
				if (tran.gameObject.name == "Grid") {
					continue;
				}
				Destroy(tran.gameObject);
			}
		}

		// 〜活動時間変更処理〜 //

		/// <summary>活動時間変更処理</summary>
		private IEnumerator ChangeAndSave()
		{
			// The back button stays disabled, with its last event removed, for the whole request.
			// Only the close-animation callback re-enables it.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			//小さいロードを読み込む
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, null, true, true, null, true)) {
				// Polls once per frame until the download reports done.
				while (!(nr.IsDone)) {
					yield return 0;
				}

				//変更完了ポップアップを表示
				this.CtrlGuildBase.Make01MidPopup("変更完了", "活動時間を変更しました。", null);
				popupObjects.closeAnim.WaitBooleanEndEvent("PopupFlag" , false , () => {
					Destroy(this.gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
				
				//ロード画面を閉じる
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}
	}
}
