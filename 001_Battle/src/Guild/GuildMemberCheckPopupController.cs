/*
 * Shows a confirmation popup for one guild member, either to choose a new role or to confirm
 * expulsion, and sends the chosen action to the server. Init fills in the member's details and
 * sets the role toggles, including a sub-master limit check against GuildManager. It then wires
 * the OK, cancel and back handlers. OK starts the Appointment or Expulsion coroutine, which sends
 * the query, waits for the response, refreshes the guild top view and the parent lists, shows a
 * result popup on success and destroys this popup. nowRole is written by the toggles and read by
 * Appointment when it builds the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using StateExtentions = System.Collections.Generic.Dictionary<string, System.Delegate>;
using UniRx;
using UnityEngine.UI;
using System;

namespace Guild
{
	public class GuildMemberCheckPopupController : MonoBehaviourCustom
	{
		//ギルドメンバー任命時に使うアドレス。
		private readonly string appointmentUrl = "api/guild/role/set";
		//ギルドメンバー除名時に使うアドレス。
		private readonly string expulsionUrl = "api/guild/kick/user";

		//メンバーアイコン。
		public UnityEngine.UI.RawImage UserIcon;
		//職アイコン。
		public UnityEngine.UI.RawImage JobIcon;
		//メンバーランク。
		public UnityEngine.UI.Text MRText;
		//メンバー名。
		public UnityEngine.UI.Text UserNameText;
		//貢献ポイント。
		public UnityEngine.UI.Text ServicesPointText;
		//ログインしてからどれくらい経っているか。
		public UnityEngine.UI.Text LoginText;

		//タイトルテキスト。
		public UnityEngine.UI.Text TitleText;
		//確認テキスト。
		public UnityEngine.UI.Text ActiveText;
		
		//任命オブジェクト。
		public GameObject AppointmentObj;
		//ギルドマスター選択中に表示するトグル。
		public Toggle MasterToggle;
		//サブマスター選択中に表示するトグル。
		public Toggle SubMasterToggle;
		//メンバー選択中に表示するトグル。
		public Toggle MemberToggle;
		//ギルドマスター選択中に表示する枠。
		public GameObject MasterObj;
		//サブマスター選択中に表示する枠。
		public GameObject SubMasterObj;

		//OKボタン。
		public UnityEngine.UI.Button OKBtn;
		//キャンセルボタン。
		public UnityEngine.UI.Button CancelBtn;

		//ポップアップ閉じるアニメーション
		public OnEventWaitAnimator closeAnim;
		//選択しているメンバーの現在の役職。
		public GuildRole nowRole;

		public void Init( GuildMemberActionPopupController ctrlActionPop, GuildMemberData data, GuildMemberListType type )
		{
			//アイコンを設定する。
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage( UserIcon.GetComponent<RawImage>(), 
			                                                             10, 
			                                                             data.icon_id, 
			                                                             false );
			// D4 pads favorite_type to four digits, so 12 gives
			// "/Image/icon/job_mini/jo0012_mini_tex".
			JobIcon.GetComponent<UIAssetLoadController>().Load( "/Image/icon/job_mini/jo" + string.Format( "{0:D4}", data.favorite_type ) + "_mini_tex", false, true );

			//各種情報を設定する。
			//MRを表示する。
			MRText.text = data.multi_rank.ToString();

			//ユーザー名を設定する。
			UserNameText.text = data.user_name;

			//ログインしてからどれだけ時間がたっているかを設定する。
			//自分自身なら0分前と表示する。
			if( data.user_id == Singleton<GameDataManager>.Instance.userData.Id )
			{
				// The player's own row skips parsing last_login_time and shows zero minutes
				// directly.
				LoginText.text = "0分前";
			}
			//自分以外なら経過時間を考慮して表示する。
			else
			{
				// The elapsed seconds are server current time minus last login; for example, 5400
				// seconds becomes "1時間前".
				CheckElapsedTime( LoginText, Singleton<GameDataManager>.Instance.GetCurrentDateTime().Subtract( DateTimeConvert.FromString( data.last_login_time ) ).TotalSeconds );
			}

			//貢献ポイントを設定する。
			ServicesPointText.text = data.contribute_point.ToString();

			//現在の役職を取得してそれを元に枠とトグルを表示する、不可能にする。
			nowRole = (GuildRole)(data.role);
			// Only roles 1 and 2 switch on a highlight frame; any other value leaves both frames
			// as they are.
			if( data.role == 1 )
			{
				MasterObj.SetActive(true);
			}
			else if( data.role == 2 )
			{
				SubMasterObj.SetActive(true);
			}

			//メンバー任命なら引数のデータを元に任命役職選択パネルを表示して確定したら押下関数へ。
			//メンバー除名なら確認パネルを表示する。
			switch( type )
			{
			case GuildMemberListType.Appointment:
				TitleText.text = "役職任命";
				ActiveText.text = "どの役職に任命しますか？";
				AppointmentObj.SetActive(true);

				// The toggle for the member's current role is made non-interactive. nowRole starts
				// at that role, so pressing OK without turning on another toggle sends the
				// unchanged role.
				switch( nowRole )
				{
				case GuildRole.Master:
					MasterToggle.interactable = false;
					break;
				case GuildRole.SubMaster:
					SubMasterToggle.interactable = false;
					break;
				case GuildRole.Member:
					MemberToggle.interactable = false;
					break;
				}

				//サブマスターの任命数を取得して最大数なら選択不可にする。
				int cnt = 0;
				// Every cached member with role 2 is counted, the selected member included.
				for( int i=0; i<Singleton<GameDataManager>.Instance.userGuildData.Data.member.Count; i++ )
				{
					if( Singleton<GameDataManager>.Instance.userGuildData.Data.member[i].role == 2 )
					{
						cnt++;
					}
				}
				// For example, with a limit of 2 and two current sub-masters, the sub-master
				// toggle is disabled.
				if( cnt >= Singleton<GuildManager>.Instance.SubMasterMAX )
				{
					SubMasterToggle.interactable = false;
				}
				
				//トグルが変ったらそのボタンを光らせる処理とそのフラグを変更する。
				MasterToggle.OnValueChangedAsObservable()
					.Subscribe( _ =>
					{
						// UniRx emits the current isOn value when the subscription starts. The
						// nowRole check stops the sound and the assignment when the toggle already
						// matches the stored role, and turning a toggle off never changes nowRole.
						if( MasterToggle.isOn && nowRole != GuildRole.Master )
						{
							Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", 
							                                                 CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );
							nowRole = GuildRole.Master;
						}
					} )
					.AddTo(this);

				SubMasterToggle.OnValueChangedAsObservable()
					.Subscribe( _ =>
					{
						if( SubMasterToggle.isOn && nowRole != GuildRole.SubMaster )
						{
							Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", 
							                                                 CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );
							nowRole = GuildRole.SubMaster;
						}
					} )
						.AddTo(this);

				MemberToggle.OnValueChangedAsObservable()
					.Subscribe( _ =>
					{
						if( MemberToggle.isOn && nowRole != GuildRole.Member )
						{
							Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", 
							                                                 CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );
							nowRole = GuildRole.Member;
						}
					} )
						.AddTo(this);
				break;
			case GuildMemberListType.Expulsion:
				TitleText.text = "除名確認";
				ActiveText.text = "上記のメンバーを除名しますか？";
				break;
			}

			//OKボタンを押したときの処理を設定する。
			OKBtn.OnClickAsObservable()
				.Where( _ => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )
				.Subscribe( _ =>
				{
					// type is captured from Init, so the button always runs the action this popup
					// was opened for.
					switch( type )
					{
					case GuildMemberListType.Appointment:
						StartCoroutine( Appointment( ctrlActionPop, data ) );
						break;
					case GuildMemberListType.Expulsion:
						StartCoroutine( Expulsion( ctrlActionPop, data ) );
						break;
					}
				} )
				.AddTo(this);

			//キャンセルボタンを押したときの処理を設定する。
			CancelBtn.OnClickAsObservable()
				.Where( _ => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )
				.Subscribe( _ =>
				{
					//バックボタンを押せない状態にする。
					Singleton<BackButtonManager>.Instance.SetEneble( false );

					//バックボタン管理から削除
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					
					//ポップアップを閉じるアニメーションを開始
					closeAnim.WaitBooleanEndEvent( "PopupFlag", false,
					                              delegate 	{
						Destroy( gameObject );

						//バックボタンを押せる状態に戻す。
						Singleton<BackButtonManager>.Instance.SetEneble( true ); 
					} );
				} )
				.AddTo(this);

			//バック管理に追加。
			Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
			{
				//バックボタンを押せない状態にする。
				Singleton<BackButtonManager>.Instance.SetEneble( false );

				//ポップアップを閉じるアニメーションを開始
				closeAnim.WaitBooleanEndEvent( "PopupFlag", false,
				                              delegate 	{
					Destroy( gameObject );

					//バックボタンを押せる状態に戻す。
					Singleton<BackButtonManager>.Instance.SetEneble( true ); 
				} );
			} );
		}

		//メンバーを任命する処理を行う。
		private IEnumerator Appointment( GuildMemberActionPopupController ctrlActionPop, GuildMemberData data )
		{
			//バックボタンを押せない状態にする。
			Singleton<BackButtonManager>.Instance.SetEneble( false );

			//バックボタン管理から削除
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			
			//通信中ローディングを表示する。
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
			//指定したユーザーの役職を変更する。
			Dictionary<string,string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add( "guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() );
			QueryParams.Add( "set_user_id", data.user_id.ToString() );
			// The role is sent as the integer value of nowRole as it stands when OK is pressed.
			QueryParams.Add( "role", ((int)nowRole).ToString() );
			
			//通信
			using( NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download( Singleton<GameDataManager>.Instance.GetServerProgramPath() + appointmentUrl, QueryParams ) )
			{
				// The coroutine polls once per frame until the request finishes; nr is disposed
				// when the using block ends, after all the follow-up steps below.
				while( !nr.IsDone )
				{
					yield return 0;
				}
				
				//ギルド自分データの更新。
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				
				//自分がマスターだったら
				if( Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 1 )
				{
					//名簿を更新する。
					ctrlActionPop.CtrlPop.MakeList();

					//ギルド役職変更ポップアップの内容を更新する。
					yield return 0;
					// If the caller's own cached record still has role 1, the action list stays
					// open and is rebuilt one frame after the roster; otherwise the action popup
					// is destroyed.
					ctrlActionPop.MakeList( GuildMemberListType.Appointment );
				}
				else
				{
					//名簿を更新する。
					ctrlActionPop.CtrlPop.MakeList();

					//ギルド役職変更ポップアップを閉じる。
					Destroy( ctrlActionPop.gameObject );
				}
				
				//表記を格納する変数を用意する。
				string roleName = string.Empty;
				// For a role outside these three cases, roleName stays empty in the message.
				switch( nowRole )
				{
				case GuildRole.Master:
					roleName = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "マスター";
					break;
				case GuildRole.SubMaster:
					roleName = "サブマスター";
					break;
				case GuildRole.Member:
					roleName = "メンバー";
					break;
				}
				
				//終了ポップアップを表示する。
				if( nr.Error == null )
				{
					// A result popup appears only when Error is null; on an error the lists are
					// still refreshed and this popup still closes, with no message shown here.
					ctrlActionPop.CtrlPop.MakeEndPopup( "役職任命完了", data.user_name + "を" + roleName + "に任命しました。" );
				}
				
				//ギルドメンバー操作確認のポップアップを閉じる。
				Destroy( gameObject );

				//バックボタンを押せる状態に戻す。
				Singleton<BackButtonManager>.Instance.SetEneble( true );
				
				//ローディングを削除する。
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		//メンバーの除名を行う処理を行う。
		private IEnumerator Expulsion( GuildMemberActionPopupController ctrlActionPop, GuildMemberData data )
		{
			//バックボタンを押せない状態にする。
			Singleton<BackButtonManager>.Instance.SetEneble( false );

			//バックボタン管理から削除
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			
			//通信中ローディングを表示する。
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow( LoadingController.LoadType.Connect );
			//指定したユーザーを除名する。
			Dictionary<string,string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add( "guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString() );
			QueryParams.Add( "kick_user_id", data.user_id.ToString() );
			
			//通信
			using( NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download( Singleton<GameDataManager>.Instance.GetServerProgramPath() + expulsionUrl, QueryParams ) )
			{
				// The same per-frame wait as in Appointment, then the same refresh order: the top
				// view first, then the roster, then the action list.
				while( !nr.IsDone )
				{
					yield return 0;
				}
				
				//ギルド自分データの更新。
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				
				//自分がマスターだったら
				if( Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == 1 )
				{
					//名簿を更新する。
					ctrlActionPop.CtrlPop.MakeList();

					//ギルドメンバー除名ポップアップの内容を更新する。
					yield return 0;
					// Rebuilding with Expulsion keeps the open list in sync, so a removed member's
					// row disappears when the server data no longer includes them.
					ctrlActionPop.MakeList( GuildMemberListType.Expulsion );
				}
				else
				{
					//名簿を更新する。
					ctrlActionPop.CtrlPop.MakeList();

					//ギルドメンバー除名ポップアップを閉じる。
					Destroy( ctrlActionPop.gameObject );
				}
							
				//終了ポップアップを表示する。
				if( nr.Error == null )
				{
					// The message uses the user_name captured before the request, so it still
					// names the removed member after the refresh.
					ctrlActionPop.CtrlPop.MakeEndPopup( "除名完了", data.user_name + "を除名しました。" );
				}
				
				//ギルドメンバー操作確認のポップアップを閉じる。
				Destroy( gameObject );

				//バックボタンを押せる状態に戻す。
				Singleton<BackButtonManager>.Instance.SetEneble( true );
				
				//ローディングを削除する。
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		//時間経過を示すテキストを作成する(ほかのシーンには相互接続防止で使えないためコピペ)
		private void CheckElapsedTime( Text text,  double subTime )
		{
			string msg = string.Empty;
			if( text == null )
			{
				//テキストがnullの場合終了
				return;
			}
			
			// Zero or negative differences, such as a login time later than the server clock, show
			// "0分前".
			if(subTime <= 0)
			{
				msg = "0分前";
			}
			else if (subTime < 3600)
			{
				// Division truncates: 90 seconds gives "1分前" and 3599 gives "59分前".
				msg = ((int)(subTime/60)).ToString()+"分前";
			}
			else if (3600 <= subTime && subTime < 86400)
			{
				// 86399 seconds gives "23時間前".
				msg = ((int)(subTime/3600)).ToString()+"時間前";
			}
			else if( 86400 <= subTime)
			{
				// Whole days are truncated: 6.9 days gives "6日前", and 691200 seconds (8 days)
				// gives "一週間以上前".
				int value = (int)(subTime / 86400);
				if( value < 7 )
				{
					msg = value + "日前";
				}
				else
				{
					msg = "一週間以上前";
				}
			}
			
			if( text != null )
			{
				text.text = msg;
			}
		}
	}
}
