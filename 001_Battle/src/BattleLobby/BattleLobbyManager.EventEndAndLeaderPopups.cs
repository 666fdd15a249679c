/*
 * Builds the lobby's modal notice popups from the PopupMid01 and PopupMid02 prefabs under the UI
 * canvas, plus a confirmation popup that hands the room master role to another player. Each popup
 * wires its positive button through a UniRx click subscription and registers a back-button handler
 * with BackButtonManager, so either path closes it. Both paths follow one order: set
 * LobbyButtonManager.isDown in most of them, disable the back button, run the teardown inside the
 * close animation's PopupFlag callback, then re-enable, run the caller's callback and destroy the
 * popup. The quest-change popup is also kept in BattleLobbyObject.NowPopup and qPop so its back
 * handler can find it later, and the profile camera is switched off while some of these popups are
 * showing.
 */
using UnityEngine;
using System.Collections;
using UniRx;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

namespace BattleLobby
{
	/// <summary>
	/// ロビーの操作用クラス
	/// </summary>
	public partial class BattleLobbyManager : PhotonSingleton<BattleLobbyManager>
	{
		/// <summary>
		/// ロビーのイベント終了時の処理
		/// </summary>
		public void MakeEventEndPopup (System.Action action = null)
		{
			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid01,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			// The prefab is expected to carry PopupObjects, which supplies the texts, buttons and
			// close animator used below.
			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			com.detailText.text = "イベントが終了しました。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					// isDown is raised for the whole close animation; the Where filters in
					// MakeAppointmentLeaderPopup show that lobby buttons ignore clicks while it is
					// true.
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					//バックボタンの処理を削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					// All teardown is deferred into this callback, so the back button stays
					// disabled and isDown stays true until the close animation reports PopupFlag
					// as false.
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						// With the default null nothing extra runs; a given callback runs before
						// Destroy, while the popup object still exists.
						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					// The back-button path repeats the positive path's close sequence but does not
					// call DeleteLastEvent.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}, SE_NAME.OK_SMALL, null
			);
		}


		/// <summary>
		/// イベントの状態が変化したときに表示するポップアップ
		/// </summary>
		public IEnumerator MakeChangeQuestPopupCoroutine()
		{
			// Polls once per frame (yield return 0 resumes on the next frame) until neither a
			// charge restore nor a server call is running; if either flag never clears, the popup
			// is never shown.
			while (GMSingleton<GameManager> .Instance.isRunningCharge ||
			       Singleton<GameDataManager> .Instance.isConnect) {
				//課金復元中、サーバ通信中は待機
				yield return 0;
			}

			MakeChangeQuestPopup ();
		}
		/// <summary>
		/// Replaces any popup held in NowPopup with a quest-change notice; its back handler is the
		/// named method MakeChangeQuestPopupAction so it can be removed by reference.
		/// </summary>
		public void MakeChangeQuestPopup()
		{
			// Only one popup is kept in NowPopup; the previous one is destroyed before the new one
			// is stored at the end of this method.
			if (Singleton<BattleLobbyObject> .Instance.NowPopup != null) {
				//既にポップアップが生成されているならそちらを非表示にする
				Destroy (Singleton<BattleLobbyObject> .Instance.NowPopup);
			}

			//タッチの全停止
			mobileInput.OnPointerUp(null);
			// Sends a pointer-up with no event data to both input handlers so that a touch or drag
			// in progress does not carry on under the popup.
			editorInput.OnPointerUp (null);

			// FindChild returns null when the profile popup is absent, so this check keeps the
			// second lookup from running; only the popup's presence is tested, not the
			// Root/ProfielCamera path.
			if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
			    .FindChild ("UserProfilePopup(Clone)")) {
				Singleton<GameUIManager> .Instance .Canvas.transform
				                                        .FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
				                                        .GetComponent<Camera> ().enabled = false;
			}


			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid01,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "クエスト変更";
			com.detailText.text = "ルームマスターによりクエストが変更されました。\n出撃の準備完了状態が解除されます。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					Singleton<LobbyButtonManager>.Instance.isDown = true;
					// Removes this popup's own back handler by passing the same method that
					// SetEvent registers below, rather than dropping whatever was pushed last.
					Singleton<BackButtonManager>.Instance.DeleteEvent (MakeChangeQuestPopupAction);
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						Destroy (pop);

						// Re-enables the profile camera that was switched off when this popup
						// opened, once the popup is gone.
						if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
							.FindChild ("UserProfilePopup(Clone)")) {
							Singleton<GameUIManager> .Instance .Canvas.transform
								.FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
								.GetComponent<Camera> ().enabled = true;
						}
					});
				}).AddTo (pop);

			// Both fields point at the same popup; MakeChangeQuestPopupAction tries NowPopup first
			// and falls back to qPop.
			Singleton<BattleLobbyObject> .Instance.NowPopup = pop;
			qPop = pop;

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				new Action(MakeChangeQuestPopupAction),SE_NAME.OK_SMALL, null
			);
		}
		/// <summary>
		/// Back-button handler for the quest-change popup: it closes NowPopup if set, otherwise
		/// qPop, otherwise only resets the flags.
		/// </summary>
		private void MakeChangeQuestPopupAction () {
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			//バックボタンの処理を停止
			Singleton<BackButtonManager>.Instance.SetEneble (false);
			if (Singleton<BattleLobbyObject> .Instance.NowPopup != null) {
				Singleton<BattleLobbyObject> .Instance.NowPopup.GetComponent<PopupObjects> ().closeAnim
					.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						// Checked again because the popup may have been destroyed while the
						// animation ran; Unity's overloaded == treats a destroyed object as null.
						if (Singleton<BattleLobbyObject> .Instance.NowPopup != null) {
							Destroy (Singleton<BattleLobbyObject> .Instance.NowPopup);
						}
					});
			} else if (qPop != null) {
				qPop.GetComponent<PopupObjects> ().closeAnim
					.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (qPop != null) {
							Destroy (qPop);
						}
					});
			} else {
				// With nothing to close, the flags are restored at once so the lobby does not stay
				// locked with isDown true and the back button disabled.
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				Singleton<BackButtonManager>.Instance.SetEneble (true);
			}
		}


		/// <summary>
		/// ロビーのイベント終了時の処理
		/// </summary>
		public void MakeRaidEventEndPopup (System.Action action = null)
		{
			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid01,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			// Same notice flow as MakeEventEndPopup; only the message differs.
			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			com.detailText.text = "現在レイドボスは出現しておりません。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					// Blocks other lobby buttons until the close animation completes.
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					//バックボタンの処理を削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					// Teardown waits for the close animation; the callback then runs before the
					// popup is destroyed.
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					// The back path closes the popup the same way but leaves the handler list
					// untouched.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}, SE_NAME.OK_SMALL, null
			);
		}


		/// <summary>
		/// ロビーのイベント終了時の処理
		/// </summary>
		public void MakeSmallRaidEventEndPopup (System.Action action = null)
		{
			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid01,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			// Same notice flow again, with a shorter message.
			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			com.detailText.text = "現在レイドは出現しておりません。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					// Blocks other lobby buttons until the close animation completes.
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					//バックボタンの処理を削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					// The back path matches the button path apart from removing the last back
					// event.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}, SE_NAME.OK_SMALL, null
			);
		}



		/// <summary>
		/// ギルドレイドのイベント終了時の処理
		/// </summary>
		public void MakeGuildRaidEventEndPopup (System.Action action = null)
		{
			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid01,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			// Guild raid version of the same notice; the text is the same as
			// MakeRaidEventEndPopup's.
			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			com.detailText.text = "現在レイドボスは出現しておりません。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					// Blocks other lobby buttons until the close animation completes.
					Singleton<LobbyButtonManager>.Instance.isDown = true;

					//バックボタンの処理を削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					// The back path matches the button path apart from removing the last back
					// event.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}, SE_NAME.OK_SMALL, null
			);
		}

		/// <summary>
		/// ガチャでイベントが終了時の処理
		/// </summary>
		public void InstanceEventEndPopup (System.Action action = null)
		{
			//ポップアップオブジェクトの生成
			var pop = Instantiate (Singleton<BattleLobbyObject> .Instance.PopupMid01);

			// Instantiates the prefab directly instead of going through MakePopupObject, so
			// parenting to the canvas and resetting the RectTransform at scale one are done here
			// by hand.
			var rRect = pop.GetComponent<RectTransform> ();
			rRect.SetParent (Singleton<GameUIManager> .Instance .Canvas.transform);

			Singleton<GameUIManager>.Instance.InitRectTransform (pop, Vector3.one);

			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			com.detailText.text = "イベントが終了しました。";

			//ポジティブボタンを押した時の処理
			com.positiveBtn
				.OnClickAsObservable ()
				.First ()
				.TakeUntilDestroy (this)
				.Subscribe (_ => {

					//バックボタンの処理を削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					// Unlike the other notices, this one never touches LobbyButtonManager.isDown,
					// so lobby buttons are not blocked during the close animation.
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					//バックボタンの処理を停止
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					// The back path mirrors the button path without removing the last back event.
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);

						if (action != null) {
							action.Invoke ();
						}

						Destroy (pop);
					});
				}, SE_NAME.OK_SMALL, null
			);
		}

		/// <summary>
		/// ポジティブボタンを押したらルームマスターを切り替えるポップアップ生成
		/// </summary>
		public GameObject MakeAppointmentLeaderPopup (long uId,System.Action action)
		{
			// Resolves the user id to a PhotonPlayer in the current room; null sends the method
			// into the "user not in room" branch below.
			var player = Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer_UserId (uId);

			// The profile camera is switched off before either popup is built; only the
			// confirmation popup's close paths switch it back on.
			if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
				.FindChild ("UserProfilePopup(Clone)")) {
				Singleton<GameUIManager> .Instance .Canvas.transform
					.FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
					.GetComponent<Camera> ().enabled = false;
			}


			// In this branch the caller's action runs right away, before the notice is dismissed,
			// and the notice object is returned in place of a confirmation popup.
			if (player == null) {
				//プレイヤーが見つからない場合は指定したユーザーはいませんのポップアップを出す
				var not = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
					          Singleton<BattleLobbyObject>.Instance.PopupMid01,
					          Singleton<GameUIManager>.Instance.Canvas.transform);

				var nCom = not.GetComponent<PopupObjects> ();

				//タイトル、テキストの設定
				nCom.titleText.text = "確認";
				nCom.detailText.text = "指定したユーザーはルームにいません。";

				// The Where filter drops clicks while isDown is set, while two or more touches are
				// down, or while Escape is held; First then ends the subscription after one
				// accepted click.
				nCom.positiveBtn
					.OnClickAsObservable ()
					.Where (x => !Singleton<LobbyButtonManager>.Instance.isDown &&
						Input.touchCount < 2 &&
						!Input.GetKey (KeyCode.Escape))
					.First ()
					.TakeUntilDestroy (not)
					.Subscribe (_ => {
					
					//バックボタンの処理を無効に
						Singleton<BackButtonManager>.Instance.SetEneble (false);
					//いなかった時のためにバックボタンは全部クリアしておく
						Singleton<BackButtonManager>.Instance.ButtonListClear ();
						// ButtonListClear empties the whole back-button list rather than only the
						// last entry.
						Singleton<LobbyButtonManager>.Instance.isDown = true;

						nCom.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {

							Singleton<BackButtonManager>.Instance.SetEneble (true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;

							Destroy (not);
						});
					}).AddTo (not);

			//バックボタンが押された時のイベント
				Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
	
					//バックボタンの処理を無効に
						Singleton<BackButtonManager>.Instance.SetEneble (false);
					//いなかった時のためにバックボタンは全部クリアしておく
						Singleton<BackButtonManager>.Instance.ButtonListClear ();
						// The back path clears the list and blocks buttons exactly as the positive
						// path does.
						Singleton<LobbyButtonManager>.Instance.isDown = true;

						nCom.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
							Singleton<BackButtonManager>.Instance.SetEneble (true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;

							Destroy (not);
						});
			
				},SE_NAME.OK_SMALL,null);

				// Runs immediately, not after the notice closes.
				action.Invoke ();

				return not;
			}

			//ポップアップオブジェクトの生成
			var pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject (
				          Singleton<BattleLobbyObject>.Instance.PopupMid02,
				          Singleton<GameUIManager>.Instance.Canvas.transform);

			var com = pop.GetComponent<PopupObjects> ();

			//タイトル、テキストの設定
			com.titleText.text = "確認";
			// The chosen player's name is put into the question text.
			com.detailText.text = player.name + "さんを\nルームマスターに任命しますか？";

			// There is no First here; repeat clicks are held off by the Where filter, because
			// isDown stays true from the first accepted click until the popup is destroyed.
			com.positiveBtn
				.OnClickAsObservable ()
				.Where (x => !Singleton<LobbyButtonManager>.Instance.isDown &&
					Input.touchCount < 2 &&
					!Input.GetKey (KeyCode.Escape))
				.TakeUntilDestroy (com)
				.Subscribe (_ => {
					
						Singleton<LobbyButtonManager>.Instance.isDown = true;
						Singleton<BackButtonManager>.Instance.ButtonListClear ();
						
					//バックボタンの処理を無効に
						Singleton<BackButtonManager>.Instance.SetEneble (false);
					
						// The handoff happens at once, before the close animation starts, so it is
						// not delayed by the animation.
						AppointmentLeader (player);

						com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {

							Singleton<BackButtonManager>.Instance.SetEneble (true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;


							Destroy (pop);

							if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
								.FindChild ("UserProfilePopup(Clone)")) {
								Singleton<GameUIManager> .Instance .Canvas.transform
									.FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
									.GetComponent<Camera> ().enabled = true;
							}


							// The caller's action runs last, after the popup is destroyed and the
							// camera is restored.
							action.Invoke ();
						});
				}).AddTo (pop);

			//ネガティブボタンが押された時の処理
			com.negativeBtn
				.OnClickAsObservable ()
				.Where (x => !Singleton<LobbyButtonManager>.Instance.isDown &&
					Input.touchCount < 2 &&
					!Input.GetKey (KeyCode.Escape))
				.TakeUntilDestroy (com)
				.Subscribe (_ => {
					
						// Cancelling removes only the last back-button entry, which is the handler
						// registered at the end of this method if nothing has been pushed since.
						Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの最後尾を削除
						Singleton<BackButtonManager>.Instance.DeleteLastEvent ();

						//バックボタンの処理を無効に
						Singleton<BackButtonManager>.Instance.SetEneble (false);

						com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
							Singleton<BackButtonManager>.Instance.SetEneble (true);
							Singleton<LobbyButtonManager>.Instance.isDown = false;

							if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
								.FindChild ("UserProfilePopup(Clone)")) {
								Singleton<GameUIManager> .Instance .Canvas.transform
									.FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
									.GetComponent<Camera> ().enabled = true;
							}
						
							Destroy (pop);
						});
				}).AddTo (pop);

			//バックボタンが押された時のイベント
			Singleton<BackButtonManager>.Instance.SetEvent (
				this,
				delegate {
					// The back path closes without appointing anyone, the same as the negative
					// button.
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					//バックボタンの処理を無効に
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble (true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						if (Singleton<GameUIManager> .Instance.Canvas != null && Singleton<GameUIManager> .Instance .Canvas .transform
							.FindChild ("UserProfilePopup(Clone)")) {
							Singleton<GameUIManager> .Instance .Canvas.transform
								.FindChild ("UserProfilePopup(Clone)/Root/ProfielCamera")
								.GetComponent<Camera> ().enabled = true;
						}
						Destroy (pop);
					});
				}, () => {
					
				}
			);

			// Returns the confirmation popup so the caller can keep a reference to it.
			return pop;
		}


		/// <summary>
		/// ルームマスター権限与える
		/// </summary>
		private void AppointmentLeader (PhotonPlayer player)
		{
			// Checks again that the player is still in the room; if not, nothing is changed, while
			// the popup still closes and the action still runs.
			if (PhotonPlayer.Find (player.ID) == null) {
				return;
			}

			// Stores AppointmentLeader in the manager's shared field before the master client
			// changes.
			PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.AppointmentLeader;

			// NPC units are removed, ready states are reset and the other players' buttons are
			// reset before the handoff, and SetMasterClient is called last.
			PhotonSingleton<BattleLobbyManager>.Instance.RemoveAllNPCUnit ();
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.ResetPlayerReady (false);
			PhotonSingleton<BattleLobbyManager>.Instance.battleLobbyController.OtherPlayerBtnInit ();


			//新しいroomMasterのIDをセット
			PhotonNetwork.SetMasterClient (player);
		}
	}
}
