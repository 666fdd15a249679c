/*
 * Fills one row of the guild join-request list from a GuildRequestData and routes its buttons to
 * the owning GuildApplicantListController. Init loads the user and job icons and shows the rank
 * and name. It turns the time since last login into Japanese relative text through
 * CheckElapsedTime. The approve and reject buttons call the list directly with no popup argument.
 * The detail button opens the user's profile in guild-invite mode, with callbacks that call the
 * same list methods and pass the profile popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Guild
{
	/// <summary>ギルド参加申請リスト用ベースコントローラ</summary>
	public class GuildApplicantListBaseController : MonoBehaviourCustom
	{
		//---変数---
		/// <summary>ユーザーアイコン</summary>
		public RawImage UserIcon;
		/// <summary>MR表示用テキスト</summary>
		public Text MRText;
		/// <summary>ジョブアイコン</summary>
		public RawImage JobIcon;
		/// <summary>ユーザー名</summary>
		public Text UserNameText;
		/// <summary>最終ログイン</summary>
		public Text LoginText;
		/// <summary>詳細ボタン</summary>
		public LimitingDistanceClick DetailBtn;
		/// <summary>承認ボタン</summary>
		public LimitingDistanceClick ApprovalBtn;
		/// <summary>却下ボタン</summary>
		public LimitingDistanceClick DiscardBtn;

		//---メソッド---
		/// <summary>初期化処理</summary>
		public void Init(GuildApplicantListController ctrlApplicantList , GuildRequestData data)
		{
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.UserIcon.GetComponent<RawImage>(), 10, data.user_data.icon_id, false);
			// favorite_type is zero-padded to four digits, so a value of 12 builds the path ending
			// jo0012_mini_tex.
			this.JobIcon.GetComponent<UIAssetLoadController>().Load("/Image/icon/job_mini/jo" + string.Format("{0:D4}" , data.user_data.favorite_type) + "_mini_tex",false,true);
			this.MRText.text = data.user_data.multi_rank.ToString();
			this.UserNameText.text = data.user_data.user_name;
			// Elapsed seconds are GameDataManager's current time minus the parsed last_login_time.
			CheckElapsedTime(this.LoginText, (Singleton<GameDataManager>.Instance.GetCurrentDateTime() - DateTimeConvert.FromString(data.user_data.last_login_time)).TotalSeconds);

			//詳細ボタン処理
			this.DetailBtn.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					//*** ギルド参加申請から用は特殊処理 ***
					var eventData = new UserDetailController.GuildInviteEvent(
						//承認ボタン処理
						(ctrlPop)=>{
							// The profile popup is handed to the list method here, unlike the
							// row's own approve button, and its camera depth is then set to -50.
							ctrlApplicantList.MakeApprovePopup(data ,ctrlPop);
							//深度変更
							ctrlPop.unitCamera.depth = -50;
						} ,
						//却下ボタン処理
						(ctrlPop)=>{
							ctrlApplicantList.MakeNonApprovePopup(data ,ctrlPop);
							//深度変更
							ctrlPop.unitCamera.depth = -50;
						}
					);
					//プロフィールを表示
					Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(data.user_id , PROFIEL_TYPE.GUILD_INVITE , eventData);
				}).AddTo(this);

			//承認ボタン処理
			this.ApprovalBtn.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					ctrlApplicantList.MakeApprovePopup(data , null);
				}).AddTo(this);
			
			//却下ボタン処理
			this.DiscardBtn.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					ctrlApplicantList.MakeNonApprovePopup(data , null);
				}).AddTo(this);
		}

		/// <summary>経過時間を日本語で表現する関数</summary>
		/// <param name="text">表示したいテキスト</param>
		/// <param name="subTime">経過時間</param>
		private void CheckElapsedTime(Text text, double subTime)
		{
			string elapsedTime = string.Empty;
			// With no Text target the method returns without computing anything.
			if(text == null){
				return;
			}
			// A zero or negative difference, such as a login time later than the current time,
			// shows 0分前.
			if(subTime <= 0d) {
				elapsedTime = "0分前";
			}
			else if(subTime < 3600d) {
				// Each band truncates toward zero. For example, 150 s gives 2分前, 7200 s gives 2時間前
				// and 259200 s gives 3日前.
				int MinuteInt = (int)(subTime / 60d);
				elapsedTime = MinuteInt.ToString() + "分前";
			}
			else if(3600d <= subTime && subTime < 86400d) {
				int HourInt = (int)(subTime / 3600d);
				elapsedTime = HourInt.ToString() + "時間前";
			}
			else if(86400d <= subTime) {
				int DateInt = (int)(subTime / 86400d);
				// From 7 days on (604800 s) the text is fixed at 一週間以上前.
				if(DateInt < 7) {
					elapsedTime = DateInt.ToString() + "日前";
				}
				else {
					elapsedTime = "一週間以上前";
				}
			}

			if (text != null) {
				text.text = elapsedTime;
			}
		}
	}
}
