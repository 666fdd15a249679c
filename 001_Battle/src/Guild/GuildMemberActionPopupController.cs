/*
 * Builds a popup that lists guild members as rows so one can be picked for expulsion or
 * appointment, and handles closing it. Init stores the parent popup, builds the rows and sets the
 * title from the list type. It then wires both the cancel button and the back button to play a
 * close animation and destroy the popup. MakeList can be called again, as the check popup does
 * after a server change, to rebuild the rows from the cached guild data.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Guild
{
	public class GuildMemberActionPopupController : MonoBehaviourCustom
	{
		public GameObject ListBase;
		
		public GameObject Content;
		public UnityEngine.UI.Button CancelBtn;
		public UnityEngine.UI.Text GuildNumberOfPeopleText;
		public UnityEngine.UI.Scrollbar scroll_bar;
		public UnityEngine.UI.Text TitleText;
		public GameObject EmptyObj;
		public OnEventWaitAnimator closeAnim;

		/// <summary>
		/// The check popup reaches the parent through this field, to rebuild the roster and to show
		/// result popups.
		/// </summary>
		public GuildMemberPopupController CtrlPop;

		public void Init( GuildMemberPopupController ctrlPop, GuildMemberListType type )
		{
			//引数を格納する。
			CtrlPop = ctrlPop;

			//リストを作成する。
			MakeList( type );

			//タイトルを設定する。
			switch( type )
			{
			case GuildMemberListType.Expulsion:
				TitleText.text = "メンバー除名";
				break;
			case GuildMemberListType.Appointment:
				TitleText.text = "メンバー任命";
				break;
			}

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
						// The destroy runs only once the animator reports PopupFlag false, and
						// back presses stay disabled until then, so a second back press cannot
						// start another close.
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

		public void MakeList( GuildMemberListType type )
		{
			// The header comes from user_num and user_max in the cached guild data, for example
			// "<name>人数 12/30", and not from the number of rows built below.
			GuildNumberOfPeopleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "人数 " + Singleton<GameDataManager>.Instance.userGuildData.Data.user_num+"/"+Singleton<GameDataManager>.Instance.userGuildData.Data.user_max;
			//前のリストを削除する。
			Transform[] childs = Content.GetComponentsInChildren<Transform>();
			// GetComponentsInChildren also returns Content's own transform and any nested
			// descendants, so the name check keeps the container. Destroy is deferred to the end
			// of the frame, so old rows still exist while new ones are added.
			foreach( Transform child in childs )
			{
				//原本以外なら削除する。
				if( child.name == "Content" )
				{
					continue;
				}
				Destroy( child.gameObject );
			}

			//スクロールバーの位置を先頭に戻す。
			scroll_bar.value = 1.0f;

			//メンバー名、位置、MR、貢献ポイント、活躍時間を設定してそれを追加していく。
			int viewCnt = 0;
			for( int i=0; i<Singleton<GameDataManager>.Instance.userGuildData.Data.member.Count; i++ )
			{
				// Members with role 1 get no row, so they can never be chosen here.
				if( Singleton<GameDataManager>.Instance.userGuildData.Data.member[i].role == 1 )
				{
					continue;
				}
				GameObject list = Instantiate( ListBase ) as GameObject;
				list.transform.SetParent( Content.transform );
				Singleton<GameUIManager>.Instance.InitRectTransform( list, new Vector3(1,1,1) );

				//ギルドメンバー操作のリストクラスの処理を取得して設定する。
				GuildMemberListBaseController ctrlList = list.GetComponent<GuildMemberListBaseController>();
				ctrlList.Init( this, 
				              Singleton<GameDataManager>.Instance.userGuildData.Data.member[i], 
				              type );

				// viewCnt counts the rows made; if every cached member has role 1 it stays 0 and
				// EmptyObj is shown.
				viewCnt++;
			}

			//誰も表示しない場合はメンバー存在しない場合の表記を行う。
			if( viewCnt == 0 )
			{
				EmptyObj.SetActive(true);
			}
			else
			{
				EmptyObj.SetActive(false);
			}
		}
	}
}
