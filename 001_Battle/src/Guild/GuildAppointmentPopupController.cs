/*
 * Lets the user pick a role for a guild member in a popup and send the appointment. Init keeps the
 * member row controller, starts with the appoint button disabled and wires the three role buttons,
 * each of which shows only its own focus marker. The appoint button starts the Appointment
 * coroutine, which waits for the server response and rebuilds the member list through the row
 * controller's action popup. On success it opens a completion popup whose OK or back key closes
 * both popups. On error it destroys this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LitJson;
using System.Collections;
using System.Collections.Generic;

namespace Guild
{
	/// <summary>
	/// ギルドメンバー 役職任命ポップコントローラクラス.
	/// </summary>
	public class GuildAppointmentPopupController : MonoBehaviourCustom {
		/// <summary>URL 定数.</summary>
		private const string appointmentURL = "";

		/// <summary>アイコン.</summary>
		public RawImage IconImage;
		/// <summary>名前テキスト.</summary>
		public Text NameText;
		/// <summary>Mr テキスト.</summary>
		public Text MRText;
		/// <summary>サービテキスト.</summary>
		public Text ServicesText;
		/// <summary>ログインテキスト.</summary>
		public Text LoginText;
		/// <summary>詳細テキスト.</summary>
		public Text DetailText;

		/// <summary>ギルド長ボタン.</summary>
		public Button GuildMasterBtn;
		/// <summary>副ギルド長ボタン.</summary>
		public Button SubMasterBtn;
		/// <summary>メンバボタン.</summary>
		public Button MemberBtn;

		/// <summary>ギルド長フォーカス.</summary>
		public GameObject GuildMasterFocusObj;
		/// <summary>副ギルド長フォーカス.</summary>
		public GameObject SubMasterFocusObj;
		/// <summary>メンバフォーカス.</summary>
		public GameObject MemberFocusObj;

		/// <summary>閉じるボタン.</summary>
		public Button CancelBtn;
		/// <summary>任命ボタン.</summary>
		public Button AppointmentBtn;

		/// <summary>リスト基本コントローラ.</summary>
		private GuildMemberListBaseController ListBaseCtrl;
		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="ctrl">コントローラ.</param>
		public void Init(GuildMemberListBaseController ctrl) {
			// 参照を保存.
			this.ListBaseCtrl = ctrl;

			// Starts disabled. The role buttons below change only the focus markers, not this
			// button.
			AppointmentBtn.interactable = false;

			//ギルド長ボタンを押したとき.
			GuildMasterBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					// After any role press, exactly one of the three focus objects is active.
					GuildMasterFocusObj.SetActive(true);
					SubMasterFocusObj.SetActive(false);
					MemberFocusObj.SetActive(false);
				}).AddTo(this);
			//副ギルド長ボタンを押したとき.
			SubMasterBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					GuildMasterFocusObj.SetActive(false);
					SubMasterFocusObj.SetActive(true);
					MemberFocusObj.SetActive(false);
				}).AddTo(this);
			//メンバボタンを押したとき.
			MemberBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					GuildMasterFocusObj.SetActive(false);
					SubMasterFocusObj.SetActive(false);
					MemberFocusObj.SetActive(true);
				}).AddTo(this);

			//任命ボタンを押したとき.
			AppointmentBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					StartCoroutine(this.Appointment());
				}).AddTo(this);

			//バツボタンを押したとき.
			CancelBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					// Removes the back event registered below before the popup is destroyed.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy(this.gameObject);
				}).AddTo(this);

			//バックボタンを押したとき.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
				// The back key destroys the popup at once, without a close animation.
				Destroy(this.gameObject);
			});
		}

		/// <summary>
		/// 任命.
		/// </summary>
		/// <returns>The appoint.</returns>
		private IEnumerator Appointment() {
			// ボタンを押させない処理.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			// This popup's back event is removed before the request, so the completion popup can
			// register its own.
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();

			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

			using (NetworkManager.NetworkResponse nr =
                Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + string.Empty, null, true, true))
            {
				while (!nr.IsDone)
				{
					//ダウンロード完了まで待つ
					yield return 0;
				}

				//リストを作る
				this.ListBaseCtrl.actionPopCtrl.MakeList(GuildMemberListType.Appointment);

				//完了ポップ作成
				// Only a request without error gets the completion popup; on error this popup,
				// whose back handler is already removed, closes with no message.
				if (nr.Error == null)
				{
					// The completion popup destroys this controller's object when it closes.
					this.MakeEndPopup("役職任命完了", string.Empty);
				}
				else
				{
					Destroy(this.gameObject);
				}

				//ボタンを押させるようにする
				Singleton<BackButtonManager>.Instance.SetEneble(true);

				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// 終了ポップ作成.
		/// </summary>
		/// <param name="titleText">タイトルテキスト.</param>
		/// <param name="detailText">詳細テキスト.</param>
		public void MakeEndPopup(string titleText, string detailText) {
			//ポップアップ生成
			GameObject pop = (GameObject)GameObject.Instantiate(Resources.Load("Popup01Midium"));
			// Unlike the list popups, this one loads Popup01Midium and is parented under the
			// canvas UIController's content layer.
			pop.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
			PopupObjects com = pop.GetComponent<PopupObjects> ();
			com.titleText.text = titleText;
			com.detailText.text = detailText;

			//OKボタンを押したとき
			com.positiveBtn.OnClickAsObservable().
				Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {

					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent ();

                    com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
						Destroy(pop);
						// Closing the completion popup also destroys the appointment popup that
						// opened it.
						Destroy(this.gameObject);

						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});

				}).AddTo(this);

			//バックボタンを押したとき
			Singleton<BackButtonManager>.Instance.SetEvent (this, () => {
				// The back key runs the same close sequence as the OK button.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy (pop);
					Destroy (this.gameObject);

					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}
	}
}
