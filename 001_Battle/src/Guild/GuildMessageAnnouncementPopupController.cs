/*
 * Shows a guild's messages as a paged scroll list of up to 20 rows per page and lets a member post
 * a new message. Init stores the list, wires the page, close and create buttons and a back-button
 * event, then calls MakeList, which redraws the page at nowPageNum from the shared messages list.
 * Posting opens an input popup. Its OK button rejects empty or NG-word text, then starts the
 * CreateMessage coroutine, which sends the text, replaces messages with the server's returned
 * list, refreshes the guild top screen and redraws the page. Every popup here closes the same way:
 * disable the back button, wait for the close animation, destroy the object, then re-enable the
 * back button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UniRx;

namespace Guild
{
	public class GuildMessageAnnouncementPopupController : MonoBehaviourCustom
	{
		/// <summary>
		/// Number of rows shown per page in MakeList. CheckMessageDetail also passes it to
		/// IsTextConfig.
		/// </summary>
		const int maxNum = 20;

		//ギルドメッセージのリスト
		public GameObject ListBase;
		/// <summary>
		/// MakeList, CreateMessage and UpdateMessage all read or replace this list. Init assigns
		/// the caller's list reference rather than a copy, so clearing it also clears the caller's
		/// list.
		/// </summary>
		List<GuildMessageData> messages = new List<GuildMessageData>();

		//ボタン関係
		public Button CancelBtn;
		public Button CreateGuildMessageBtn;
		public Button RightBtn;
		public Button LeftBtn;
		public Text ListNumText;

		//全体を囲う表示領域
		public Scrollbar scroll_bar;
		/// <summary>
		/// Zero-based page index. MakeList clamps it down to the last page, and the Left button is
		/// disabled on page 0, so the buttons never take it below zero.
		/// </summary>
		public int nowPageNum = 0;
		public GameObject Content;

		//スクロール表示領域
		public Text CareText;
		public OnEventWaitAnimator closeAnim;
		public GameObject EmptyObj;


		private int Count;

		//ギルドのメッセージ作成用プレハブ
		public GameObject GuildCreateMessagePre;
		/// <summary>
		/// Input field of the create-message popup that is currently open. MakeCreateMessagePop
		/// sets it before CheckMessageDetail subscribes to it.
		/// </summary>
		private InputField_Fix IF;

		public void Init (List<GuildMessageData> list, string info)
		{
			messages = list;
			CareText.text = info;

			//総帥ではないなら新規ギルドメッセージ作成不可
			if (Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData ().role == 0) {
				CreateGuildMessageBtn.interactable = false;
			}

			MakeList ();

			//ギルドメッセージ作成ボタン
			CreateGuildMessageBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				MakeCreateMessagePop ();
			}).AddTo (this);

			//次へボタン
			RightBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				// There is no bounds check here. MakeList disables Right on the last page and
				// clamps any overshoot.
				nowPageNum++;
				MakeList ();
			}).AddTo (this);

			//前へボタン
			LeftBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				nowPageNum--;
				MakeList ();
			}).AddTo (this);

			//閉じるボタン
			CancelBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				// The back button stays disabled until the animation ends and the popup is
				// destroyed.
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
		}

		/// <summary>
		/// Posts the message, then redraws from the server's reply. It is started from the input
		/// popup's OK handler.
		/// </summary>
		private IEnumerator CreateMessage (string message)
		{
			Singleton<BackButtonManager>.Instance.SetEneble (false);
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow (LoadingController.LoadType.Connect);

			var QueryParams = new Dictionary<string, string> ();
			QueryParams.Add ("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString ());
			QueryParams.Add ("message", message);

			// IsDone is polled once per frame. The using block disposes the response only after
			// the list and UI have been updated.
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download (Singleton<GameDataManager>.Instance.GetServerProgramPath () + "api/guild/message/post", QueryParams, true, true, null, true)) {
				while (!nr.IsDone) {
					yield return 0;
				}
				// The list is cleared before parsing. If guild_message is missing or is not an
				// array, the list stays empty and MakeList shows EmptyObj.
				messages.Clear ();
				if (nr.JsonData ["data"] ["guild_message"] != null) {
					if (nr.JsonData ["data"] ["guild_message"].IsArray) {
						for (int i = 0; i < nr.JsonData ["data"] ["guild_message"].Count; i++) {
							GuildMessageData data = new GuildMessageData ();
							data.Set (nr.JsonData ["data"] ["guild_message"] [i]);
							messages.Add (data);
						}
					}
				}
				// The list is replaced and redrawn even when Error is set. Only the "sent" popup
				// depends on success.
				if (nr.Error == null) {
					MakeCreateEndPopup ();
				}
				//top画面のuiを更新
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController> ().Set ();
				MakeList ();
				// Re-enables the back button that the input popup's OK handler disabled before
				// starting this coroutine.
				Singleton<BackButtonManager>.Instance.SetEneble (true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow ();
			}
		}

		/// <summary>
		/// Replaces messages without redrawing, so the caller must call MakeList afterwards to show
		/// the new data.
		/// </summary>
		public void UpdateMessage (LitJson.JsonData jsonData)
		{
			//メッセージデータを入れ替える
			messages.Clear ();
			if (jsonData ["data"] ["guild_message"] != null) {
				if (jsonData ["data"] ["guild_message"].IsArray) {
					for (int i = 0; i < jsonData ["data"] ["guild_message"].Count; i++) {
						GuildMessageData data = new GuildMessageData ();
						data.Set (jsonData ["data"] ["guild_message"] [i]);
						messages.Add (data);
					}
				}
			}
		}

		public void MakeList ()
		{
			//生成されているオブジェクトを全削除する
			Transform[] AllObj = Content.GetComponentsInChildren<Transform>();
			foreach (Transform ob in AllObj) {
				if (ob.name == "Content")
					continue;

				Destroy (ob.gameObject);
			}

			//スクロールの位置を最上部にする
			scroll_bar.value = 1;

			//いくつページが存在するかを調べる
			int lastPage = 1;
			// Example: 45 messages gives 45 % 20 = 5, so 3 pages. 40 messages gives 2 pages. 0
			// messages gives 1 page, so an empty list shows "1/1".
			if (messages.Count % maxNum > 0 || messages.Count < maxNum)
				lastPage = messages.Count / maxNum + 1;
			else
				lastPage = messages.Count / maxNum;

			//最終ページが25ページだったとして、26ページ目の中身が0なら25ページ目に合わせる
			//それ以上のページも
			if (nowPageNum >= lastPage) {
				// Example: if the list shrinks from 45 to 15 messages while on index 2, lastPage
				// becomes 1 and the index drops to 0.
				nowPageNum = lastPage - 1;
			}

			//現在のページ数/全体のページ数を表示
			ListNumText.text = (nowPageNum + 1).ToString () + "/" + lastPage;
			
			//ページ数が１つ以上存在するならボタンを表示する
			if (messages.Count > maxNum) {
				if (nowPageNum == 0) {
					LeftBtn.interactable = false;
					RightBtn.interactable = true;
				} else if (nowPageNum + 1 == lastPage) {
					LeftBtn.interactable = true;
					RightBtn.interactable = false;
				} else {
					LeftBtn.interactable = true;
					RightBtn.interactable = true;
				}
			} else {
				LeftBtn.interactable = false;
				RightBtn.interactable = false;
			}

			if (messages.Count > 0) {
				EmptyObj.SetActive (false);
			} else {
				EmptyObj.SetActive (true);
			}

			//1ページ20個ずつで表示
			int num = 0;
			// The first row is nowPageNum * 20. With 45 messages on index 2, rows 40 to 44 are
			// built and the loop ends at the list's end.
			for (int i = nowPageNum * maxNum; i < messages.Count; i++) {
				if (num >= maxNum) {
					break;
				}
				GameObject obj = Instantiate (ListBase);
				//スクロールに組み込み
				obj.transform.SetParent (Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);

				// Each row gets this controller and its own message.
				obj.GetComponent<GuildMessageListBaseController> ().Init (this, messages [i]);
				num++;
			}
		}

		private void MakeCreateMessagePop ()
		{
			// The popup is parented to the shared Canvas, not to this popup, so it draws
			// independently of the list.
			GameObject pop = (GameObject)Instantiate (GuildCreateMessagePre);
			pop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects> ();

			com.titleText.text = "メッセージ作成";
			IF = com.inputFieldFix;

			// Must run after IF is assigned, because it subscribes to IF.
			CheckMessageDetail ();

			//ポジティブボタン
			com.positiveBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				// Trim is used only for the emptiness check. The untrimmed text is what gets sent.
				if (!string.IsNullOrEmpty (com.inputFieldFix.text.Trim ())) {
					// On an NG word the input popup stays open, so the text can be edited and sent
					// again.
					if (com.inputFieldFix.SetNgWord (false)) {
						MakeNGWordPopup (com.inputFieldFix);
						return;
					}
					// The back button is not re-enabled when this popup closes. CreateMessage
					// re-enables it after the request. The coroutine runs on this controller, so
					// destroying pop does not stop it.
					Singleton<BackButtonManager>.Instance.SetEneble (false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();

					StartCoroutine (CreateMessage (com.inputFieldFix.text));
					com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
						Destroy (pop);
					});
				} else {
					// Whitespace-only input lands here as well.
					MakeNonMessagePopup ();
				}
			}).AddTo (this);

			//ネガティブボタン
			com.negativeBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
		}

		private GameObject MakeNonMessagePopup ()
		{
			// Loads the Popup01Medium resource by name on each call. Every confirmation popup in
			// this class uses the same layout.
			GameObject obj = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
			obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
			PopupObjects com = obj.GetComponent<PopupObjects> ();

			com.titleText.text = "確認";
			com.detailText.text = "メッセージが入力されていません。";

			//ポジティブボタン
			com.positiveBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (obj);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (obj);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
			
			return obj;
		}

		private GameObject MakeNGWordPopup (InputField_Fix input)
		{
			GameObject obj = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
			obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
			PopupObjects com = obj.GetComponent<PopupObjects> ();

			com.titleText.text = "確認";
			com.detailText.text = "メッセージに禁止ワードが含まれています。";

			//ポジティブボタン
			com.positiveBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				// Calls SetNgWord(true) on the same input field before closing. The back-button
				// path below does the same.
				input.SetNgWord (true);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (obj);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				input.SetNgWord (true);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (obj);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
			
			return obj;
		}

		public void MakeEndPopup (String detailText)
		{
			GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
			pop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects> ();

			com.titleText.text = "確認";
			// Appends a fixed suffix to the caller's text.
			com.detailText.text = detailText + "で返信しました。";

			//ポジティブボタン
			com.positiveBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				//戻るイベントを解除
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
		}

		/// <summary>
		/// CreateMessage calls this only when the request reported no error.
		/// </summary>
		public void MakeCreateEndPopup ()
		{
			GameObject pop = (GameObject)Instantiate (Resources.Load ("Popup01Medium"));
			pop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform (pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects> ();

			com.titleText.text = "確認";
			com.detailText.text = "メッセージを送信しました。";

			//ポジティブボタン
			com.positiveBtn.OnClickAsObservable ().Where ((_) => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe ((_) => {
				//戻るイベントを解除
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent ();
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			}).AddTo (this);

			//戻るボタン
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble (false);
				com.closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy (pop);
					Singleton<BackButtonManager>.Instance.SetEneble (true);
				});
			});
		}

		private void CheckMessageDetail ()
		{
			string prevStr = string.Empty;
			// prevStr, captured by the closure, holds the last accepted text. Whenever
			// IsTextConfig, called with maxNum and 4, rejects the new text, the field is reset to
			// prevStr.
			IF.onValueChange.AsObservable ().Subscribe (_ => {
				if (!ZalviNixExtensions.IsTextConfig (IF.text, maxNum, 4)) {
					IF.text = prevStr;
				} 
				prevStr = IF.text;
			});
		}
	}
}
