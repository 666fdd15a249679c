/*
 * Runs the pre-quest lobby screen of a Photon room. Awake wires every button, chat field and popup
 * through UniRx streams, and starts one per-frame subscription that redraws the rare-monster
 * bonus, drop-chance, start-blocking and warning displays from room and player custom properties.
 * Readiness lives in each player's READY custom property as "1" or "0", and the leader's start
 * button unlocks only when every other player holds "1". Most handlers first check the shared
 * LobbyButtonManager isDown flag, then raise it while they act and lower it when done. Starting a
 * quest goes through MakeBattleStartWindow and then the BattleStart coroutine, which rechecks
 * readiness, stamina, quest release and event time before marking the room as in battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace BattleLobby
{
	//クエストに行く前のロビーの管理クラス
	//主にボタンの制御を担う
	public class BattleLobbyController : MonoBehaviour
	{
		public Button BattleStartBtn;						//クエスト開始ボタンの参照
		public Button ReadyBtn;								//準備完了ボタンの参照
		public Button LeaveBtn;								//ロビーから抜けるボタンの参照
		public Button QuestDetailBtn;						//クエスト情報を開くボタンの参照
		public Button BuyHelpItemBtn;						//補助アイテムを購入するボタンの参照
		public Button InvitationBtn;   						//マルチ用の招待ボタンの参照
		public BattleLobbyQuestDetailObject questDetailObject; 
		public GameObject OtherUserDetail;					//ユーザ情報の表示Window	
		public GameObject TelopParent;						//テロップを表示する親要素
		/// <summary>
		/// Set by the per-frame readiness count and read by the start button's click filter, so
		/// start clicks are dropped while any other player is not ready.
		/// </summary>
		private bool IsGOBattle;							//クエスト出撃ボタンが押せる条件を満たしているかどうかのフラグ
		/// <summary>
		/// Created in Awake before any other use; every custom property read or write in this class
		/// goes through its key and getter helpers.
		/// </summary>
		private LobbyString lobbyStr;						//photonのカスタムプロパティのキー参照コンストラクタ
		public Text RoomNameText; 							//ルーム画面ルーム名表示テキスト
		public Text MRLimitText; 							//ルーム画面MR制限表示テキスト
		public Text PasswardText; 							//ルーム画面パスワード表示テキスト
		public Text QuestNameText; 							//クエスト画面クエスト表示テキスト
		public Text EventRemainTimeText;					//イベントクエストの残り時間を記録するText
		public GameObject EventRemainTimeObj;				//イベントクエストの残り時間を制御するObject
		public GameObject PasswardObj;						//ルーム画面パスワード表示用オブジェクト
		public Image QuestBaseImage;						//クエスト画面背景
		public GameObject MultiObj;							//通常クエスト画面
		public GameObject EventObj;							//イベントクエスト画面
		public GameObject RaidObj;							//レイドクエスト画面
		public GameObject GuildRaidObj;						//ユニオンレイドクエスト画面
		/// <summary>
		/// Thirty-three emotion buttons; EmotionBtnInit maps button i to the animation value i
		/// steps after UnitAnimName.Appeal.
		/// </summary>
		public LimitingDistanceClick[]	EmotionBtn = new LimitingDistanceClick[33];		//感情表現用ボタン
		public Button RoomSettingBtn;												//ルーム設定から抜けるボタンの参照
		public Button RemarkBtn;													//チャット欄への入力を促すボタンの参照
		public Button ChatLogBtn;													//チャットログ表示・非表示ボタンの参照
		public Scrollbar ChatScrollbar;												//チャット欄用スクロールバー
		public ScrollRect ChatScrollRect;											//チャット欄用ScrollRectコンポーネント
		public InputField ChatInputField;											//既存入力フィールドバー
		public InputField_Fix ChatInputField_Fix;									//チャット入力フィールド
		public GameObject ChatBase;													//チャットバーの参照
		public GameObject SystemChatBase;											//システムチャットバーの参照
		public GameObject ChatContent;												//チャットバーのコンテンツオブジェクト
		public CanvasGroup ChatCanvasGroup;											//自動書記タップしないようのCanvasGroup
		public Button RecBtn01;										// ボイス再生ボタン01
		public Button RecBtn02;										// ボイス再生ボタン02
		public Button RecBtn03;										// ボイス再生ボタン03
		public Button SupportItemBtn01;								//補助アイテムを使うボタンの管理
		public Button SupportItemBtn02;								//補助アイテムを使うボタンの管理
		public Button SupportItemBtn03;								//補助アイテムを使うボタンの管理
		/// <summary>
		/// Four slots; SetUserInfoCoroutine fills one per joined player and the remaining ones with
		/// the master client's other party units.
		/// </summary>
		public BattleLobbyUserInfoController[]	userInfoController = new BattleLobbyUserInfoController[4];	//各プレイヤー用のLobbyInfoの管理クラス

		public BattleLobbyHeartController heartController;			//ハート表示のスクリプト

		public GameObject NotGoQuestObj;							//クエスト出撃不可ボタン

		public Animator FooterAnim;		 							//フッターアニメーション
		public Button EmotionFooterBtn;
		/// <summary>
		/// True for DelayTime seconds after SetPlayerReady; while set, the ready button's click
		/// filter drops taps, so a player cannot cancel straight after readying.
		/// </summary>
		private bool IsReadyDelay;									//準備完了が即座に解除されないように1秒だけ動かないようにするフラグ
		/// <summary>
		/// Lock length in seconds used by the Delay coroutine; with 3.0, a ready taken at time t
		/// can be cancelled from about t + 3.
		/// </summary>
		private float DelayTime = 3.0f;							//ディレイの秒数
		public GameObject DropChanceObj;							//レアモンスター出現倍率を表示するオブジェクト
		public Animator DropChanceAnim;							//レアモンスター出現倍率の演出に使われるアニメーション
		/// <summary>
		/// Index 0, 1 and 2 are the two-, three- and four-player markers; which one is active also
		/// tells the per-frame update the previous count when it picks the up or down animation.
		/// </summary>
		public GameObject[] DropChances = new GameObject[3];		//レアモンスター出現倍率用の演出
		public GameObject FeverTimeInfo;							//フィーバータイム表示中の説明オブジェクト(商店街でのレア率２倍のときに表示)
		public GameObject RemainngInfo;								//フィーバータイム表示中の残り時間説明欄
		public GameObject FeverLogoObj;								//フィーバータイム表示時のロゴ
		public Text FeverTimeRemainNumText;							//フィーバータイム表示中の残り時間
		public Text RareMonsterRateText;							//フィーバータイム表示中の倍率
		public GameObject RareMonsterMaxRateObj;					//レアモンスター最大倍率表記
		public GameObject RareMonsterRateObj;						//レアモンスター出現時の倍率表記
		public GameObject RareMobInfo;								//フィーバータイム外でのレア率２倍時に表示する説明オブジェクト
		public Text RareMobText;									//フィーバータイム外でのレア率２倍倍率表記
		public Button TestWeaponBtn;												//テスト用ボタン
		public GameObject WarningObj;												//戦闘中注意の字幕参照
		/// <summary>
		/// Player count at the last readiness recount; a difference from the current list forces a
		/// recount even without a property change, for example when a player leaves.
		/// </summary>
		private int prevPlayerCnt;													//参加人数の変化を検知するプロパティー
		/// <summary>
		/// Filled in Awake from the local player's properties, and the event type below from the
		/// room's properties, as they were when the lobby opened.
		/// </summary>
		public long storageLeaderUnit;												//リーダーのユニットID格納用
		public GameDataManager.EventType storageEventType = GameDataManager.EventType.None; //イベントタイプ格納用
		/// <summary>
		/// Scroll speed in units per second; each frame moves speed divided by
		/// Application.targetFrameRate.
		/// </summary>
		private float speed = 20f;													//クエスト名の動く速度
		/// <summary>
		/// Quest names longer than this many characters scroll; room names use a fixed limit of
		/// seven instead.
		/// </summary>
		private int maxLength = 8;													//クエスト名の文字数上限
		/// <summary>
		/// Extra distance past the text width that the scrolling name travels before it wraps back
		/// to its start.
		/// </summary>
		private float extra = 10f;													//クエスト名の伸縮係数
		/// <summary>
		/// Seconds to pause before scrolling starts and again after each wrap.
		/// </summary>
		private float delay = 2f;													//クエスト名の待ち時間
		/// <summary>
		/// Raised when a mission reward load starts; a retry after timeout lowers it first, so each
		/// load counts once.
		/// </summary>
		private int loadingCount;													//ミッション報酬の読み込みカウント
		/// <summary>
		/// Raised only when the reward asset bundle arrives without error, so it lags loadingCount
		/// while a load is pending or has failed.
		/// </summary>
		private int loadedCount;													//ミッション報酬の読み込み数
		public Text SynthesisValueText;												//所持合成値表記

		public Button lobbyGimmickBtn;						//ギミック表示ボタン
		/// <summary>
		/// Four parent slots for gimmick icons; SetGimmickIcon puts the n-th gimmick of the quest
		/// into slot n.
		/// </summary>
		public GameObject[] lobbyGimmickObjs = new GameObject[4];				//ギミック表示参照

		public GameObject EventPointInfoContent;					//イベントポイント表示情報オブジェクト接地先
		public GameObject GuildSolicitationChatBase;				//ユニオン勧誘用チャットベース基底
		public Button GuildSolicitationBtn;								//ユニオン勧誘ボタン
		public GameObject GuildSolicitationLockObj;								//ユニオン勧誘不可用ロックオブジェクト

		/// <summary>
		/// Checked on every pass by both name-scrolling coroutines; when true the loop ends and the
		/// text stays where it is.
		/// </summary>
		private bool IsStop;														//クエスト名が動くか止まるかのフラグ
		/// <summary>
		/// Wires the whole lobby in one pass: one-time display setup, the per-frame update stream,
		/// every button subscription, then the leader or member buttons and the emotion buttons. It
		/// reads PhotonNetwork.room directly, so the client must already be in a room when this
		/// runs.
		/// </summary>
		void Awake ()
		{
			// プレビューとApple審査用に、ボイス有りのアセット削除。
			if ( Singleton<Config>.Instance.IsAppleAPP )
			{
				RecBtn01.gameObject.SetActive(false);
				RecBtn02.gameObject.SetActive(false);
				RecBtn03.gameObject.SetActive(false);
			}

			// Must exist before any property lookup below. The rare rate text is then seeded with
			// the bonus rate times the player count; the per-frame loop overwrites it with the
			// fever rate while a bonus event runs.
			lobbyStr = new LobbyString();
			//フィーバータイムの残りXX％を表示する処理
			RareMonsterRateText.text = (EventTimeManager.GetRareMonsterBonusRate() * PhotonNetwork.room.playerCount).ToString();
			WarningObj.SetActive(false);
			NotGoQuestObj.SetActive(false);
			// Stored on the component so other code can read the leader unit and event type
			// captured at lobby start.
			storageLeaderUnit = lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties);
			storageEventType = lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties);
			// The gimmick check mode is switched to LOBBY before CheckGimmickBreak runs, so the
			// manager evaluates breaks for the lobby.
			PhotonSingleton<BattleLobbyManager>.Instance.checkGimmickStatus = BattleLobbyManager.CheckGimmickStatus.LOBBY;
			// SetGimmickIcon runs first as an argument, so old icons are cleared and new ones
			// created before the manager receives the list.
			PhotonSingleton<BattleLobbyManager>.Instance.CheckGimmickBreak(
				SetGimmickIcon(),
				lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties),
				lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties),
				0
			);
			// The event-point panel is set up once here; the mission reward bundle load continues
			// in a coroutine after Awake returns.
			CheckCollectionQuest();
			LoadMissoinReward();
			// Per-frame stream tied to this component's lifetime. The start-blocking and warning
			// scan runs only after the manager flags a room property change, and the readiness
			// recount only after a player property change or a player count change; the other
			// displays refresh every frame.
			this.UpdateAsObservable().TakeUntilDestroy(this).Subscribe(_ =>{	
				// The bonus, drop-chance and start-blocking blocks need a room; the guild lock,
				// readiness and leader checks after this block run every frame regardless.
				if(PhotonNetwork.room != null)
				{
					//現在の参加人数
					int playerCnt = PhotonNetwork.room.playerCount;
					//レアモンスター出現率の倍率アップをするイベント中かどうか
					if(EventTimeManager.CheckRareMonsterEventTime() && EventTimeManager.CheckRareMonsterBonusFlag() && lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.Raid && lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.GuildRaid)
					{
						//フィーバー出現率
						if(EventTimeManager.GetFeverRate() * playerCnt >= 100)
						{
							// Reached during a rare-monster bonus event in a room that is neither
							// Raid nor GuildRaid, when the fever rate times the player count is
							// 100 or more; if the rate were 30, four players give 120 and the
							// maximum badge replaces the numeric rate.
							RareMonsterMaxRateObj.SetActive(true);
							RareMonsterRateObj.SetActive(false);
						}
						else
						{
							// Below 100 the numeric rate object is shown instead; with a rate of
							// 30 and two players the text set below reads 60.
							RareMonsterMaxRateObj.SetActive(false);
							RareMonsterRateObj.SetActive(true);
						}
						// 商店街フィーバー時
						RareMonsterRateText.text = (EventTimeManager.GetFeverRate() * playerCnt).ToString();
						//フィーバー時
						if( lobbyStr.GetRoomFeverTime(PhotonNetwork.room.customProperties) > 0 )
						{
							//２倍時表示非表示
							RareMobInfo.SetActive(false);
							//フィーバーのときにレア確定処理
							FeverLogoObj.SetActive(true);
							//残時間処理
							FeverTimeRemainNumText.text = lobbyStr.GetRoomFeverTime(PhotonNetwork.room.customProperties).ToString();
							//表示中は非表示に
							RemainngInfo.SetActive(true);
							// Fever state comes from the room's fever time property; any positive
							// value shows the fever logo and its remaining count and hides the
							// plain multiplier notice.
							FeverTimeInfo.SetActive(true);
						}
						// 通常のレア２倍時
						else
						{
							//２倍率代入
							if(playerCnt > 1)
							{
								// Without fever, the multiplier notice shows the raw player count
								// and appears only with two or more players.
								RareMobText.text = playerCnt.ToString();
								RareMobInfo.SetActive(true);
							}
							else
							{
								RareMobInfo.SetActive(false);
							}
							//フィーバーを通常に
							FeverLogoObj.SetActive(false);
							//残時間非表示
							RemainngInfo.SetActive(false);
							FeverTimeInfo.SetActive(false);
						}
					}
					else
					{
						// Outside a bonus event, or in Raid and GuildRaid rooms, every bonus
						// notice is hidden.
						RareMobInfo.SetActive(false);
						FeverTimeInfo.SetActive(false);
						FeverLogoObj.SetActive(false);
						RemainngInfo.SetActive(false);
					}
					if(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST &&
					   lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
					{
						// Guild raid event rooms never show the drop-chance badge, whatever the
						// player count.
						DropChanceObj.SetActive(false);
					}
					else if(PhotonNetwork.room.playerCount > 1)
					{
						// Player counts 2, 3 and 4 show DropChances index 0, 1 and 2; the index
						// that was active before decides whether ValueUp or ValueDown is set on
						// the animator.
						DropChanceObj.SetActive(true);
						switch(PhotonNetwork.room.playerCount)
						{
						case 2:
							// Coming from three or four players (index 1 or 2 active) plays the
							// down animation; staying at two sets neither flag; with no marker
							// active, as on first reaching two players, it plays up.
							if(DropChances[1].activeSelf || DropChances[2].activeSelf)
							{
								DropChanceAnim.SetBool("ValueUp", false);
								DropChanceAnim.SetBool("ValueDown", true);
							}
							else if(DropChances[0].activeSelf)
							{
								DropChanceAnim.SetBool("ValueUp", false);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							else
							{
								DropChanceAnim.SetBool("ValueUp", true);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							DropChances[0].SetActive(true);
							DropChances[1].SetActive(false);
							DropChances[2].SetActive(false);
							break;
						case 3:
							// Coming from four players (index 2 active) plays down; coming from
							// two (index 0 active) plays up; staying at three sets neither flag.
							if(DropChances[2].activeSelf)
							{
								DropChanceAnim.SetBool("ValueUp", false);
								DropChanceAnim.SetBool("ValueDown", true);
							}
							else if(DropChances[0].activeSelf ||
								(!DropChances[0].activeSelf && DropChances[1].activeSelf && DropChances[2].activeSelf))
							{
								DropChanceAnim.SetBool("ValueUp", true);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							else
							{
								DropChanceAnim.SetBool("ValueUp", false);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							DropChances[0].SetActive(false);
							DropChances[1].SetActive(true);
							DropChances[2].SetActive(false);
							break;
						case 4:
							// Staying at four sets neither flag; any other previous state plays
							// up.
							if(DropChances[2].activeSelf)
							{
								DropChanceAnim.SetBool("ValueUp", false);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							else
							{
								DropChanceAnim.SetBool("ValueUp", true);
								DropChanceAnim.SetBool("ValueDown", false);
							}
							DropChances[0].SetActive(false);
							DropChances[1].SetActive(false);
							DropChances[2].SetActive(true);
							break;
						default:
							// More than four players hides every marker and leaves the animator
							// flags unchanged.
							DropChances[0].SetActive(false);
							DropChances[1].SetActive(false);
							DropChances[2].SetActive(false);
							break;
						}
					}
					else
					{
						// A single-player room hides the badge but leaves the markers as they
						// were, so the next count change still compares against the last shown
						// marker.
						DropChanceObj.SetActive(false);
					}
					//クエスト出撃ボタンを状態変化した時のみ呼ぶ
					if (PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged && !PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart) {
						// The flag is cleared at once so the scan below runs once per room
						// property change rather than every frame; it is skipped entirely after
						// battle start.
						PhotonSingleton<BattleLobbyManager>.Instance.isRoomPropertiesChanged = false;
						//勧誘ボタンを押せるかどうか
						bool isSolicitation = false;
						//クエストを出撃できるかどうか
						bool isWarning = false;
						//出撃できないときをできるようにする
						bool isGuildRaidJoin = false;
						//参加できないユーザーを記録する
						string failString = string.Empty;
						// Every player is checked for quest release, the warning property and
						// guild raid membership; failing names are joined with commas, so players
						// A and B give "A,B".
						foreach(PhotonPlayer player in PhotonNetwork.playerList)
						{
							//解放されていないユーザーだったら
							if (!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuestOther(player.customProperties))
							{
								if(failString.Length < 1)
								{
									failString += player.name;
								}
								else
								{
									failString += "," + player.name;
								}
								// Once any player fails the release check this stays true for the
								// rest of the scan.
								isSolicitation = true;
							}
							//カスタムプロパティのお知らせが1だったら
							if(lobbyStr.GetPlayerWarning(player.customProperties) == 1)
							{
								// A warning property equal to 1 on any player arms the ranking
								// warning check further down.
								isWarning = true;
							}
							if( !lobbyStr.GetPlayerGuildRaidJoin(player.customProperties) )
							{
								// A player missing guild raid membership is named only while no
								// player so far has failed the release check, so a player failing
								// both checks appears once.
								if( !isSolicitation )
								{
									if(failString.Length < 1)
									{
										failString += player.name;
									}
									else
									{
										failString += "," + player.name;
									}
								}
								isGuildRaidJoin = true;
							}
						}

						// Release failures take priority over guild raid membership when choosing
						// the blocking message.
						if(isSolicitation)
						{
							// ユニオンレイドイベント
							if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.GuildRaid)
							{
								// Guild raid rooms explain the block as a union membership problem
								// and list the failing names.
								var str = string.Empty;
								str += "ユニオンに所属していないユーザーがいる為\n出撃することができません。\nユーザー名 : " + failString;
								NotGoQuestObj.GetComponent<BattleLobbyNotGoQuestObj>().Text.text = str;
							}
							else
							{
								// Other rooms list the names in parentheses followed by the
								// quest's release conditions text.
								NotGoQuestObj.GetComponent<BattleLobbyNotGoQuestObj>().Text.text = "クエストの条件を満たしていないユーザーがいます。\n(" + failString + ")\n" + Singleton<BattleLobbyDataManager>.Instance.GetQuestReleaseConditions();
							}
							NotGoQuestObj.SetActive(true);
						}
						else if(isGuildRaidJoin)
						{
							// A membership-only failure blocks the start only when the quest has a
							// non-empty release conditions text; otherwise the blocking object is
							// hidden.
							if(Singleton<BattleLobbyDataManager>.Instance.GetQuestReleaseConditions() != string.Empty)
								{
							NotGoQuestObj.GetComponent<BattleLobbyNotGoQuestObj>().Text.text = "クエストの条件を満たしていないユーザーがいます。\n(" + failString + ")\n" + Singleton<BattleLobbyDataManager>.Instance.GetQuestReleaseConditions();
								NotGoQuestObj.SetActive(true);
							}
							else
							{
								NotGoQuestObj.SetActive(false);
							}
						}
						else
						{
							NotGoQuestObj.SetActive(false);
						}
						// The ranking warning applies only to event multi quests that are neither
						// Raid nor GuildRaid and whose collect event data has ranking_flag above
						// zero; every other case hides it.
						if(isWarning)
						{
							//マルチイベントか、それ以外か
							if(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
							{
								//レイドか、それ以外か
								if(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.Raid && lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) != GameDataManager.EventType.GuildRaid)
								{
									//回収ポイントのランキング報酬が付与されているか
									if (Singleton<GameDataManager>.Instance.eventData.collectEventData.ContainsKey(lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)) &&
									   Singleton<GameDataManager>.Instance.eventData.collectEventData[lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)].ranking_flag > 0) {
										// The quest's difficulties are sorted by ascending
										// priority and ranking_flag is used as a 1-based position:
										// ranking_flag 2 selects the second entry, and the warning
										// shows if that entry's id equals the room's difficulty
										// id.
										var list = new List<EventMultiQuestDataModel>();
										foreach (KeyValuePair<string, EventMultiQuestDataModel> kvp in CacheManager.EventMultiQuestMasterData[lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties).ToString()]) {
											list.Add(kvp.Value);
										}
										list.Sort(SortPriorityEventMultiQuest);
									
										// The count check keeps the 1-based position inside the
										// list, so a ranking_flag larger than the list count hides
										// the warning instead of indexing past the end.
										if (list.Count >= Singleton<GameDataManager>.Instance.eventData.collectEventData[lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)].ranking_flag && list[Singleton<GameDataManager>.Instance.eventData.collectEventData[lobbyStr.GetRoomQuestID(PhotonNetwork.room.customProperties)].ranking_flag - 1].id == lobbyStr.GetRoomDifficultID(PhotonNetwork.room.customProperties)) {
											// The warning wording comes from the server config
											// held by GameManager.
											WarningObj.GetComponent<BattleLobbyNotGoQuestObj>().Text.text = GMSingleton<GameManager>.Instance.Config.serverConfig.warningStr.ToString();
											WarningObj.SetActive(true);
										} else {
											WarningObj.SetActive(false);
										}
										list.Clear();
									} else {
										WarningObj.SetActive(false);
									}
								}
								else
								{
									WarningObj.SetActive(false);
								}
							}
							else
							{
								WarningObj.SetActive(false);
							}

						}
						else
						{
							WarningObj.SetActive(false);
						}
					}
				}
					//ユニオン勧誘不可用オブジェクトの表示処理
					if (!PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart)
					{
						// Union solicitation stays locked while the user has no guild data or a
						// guild id of 0; once the battle starts the lock is no longer updated.
						if (Singleton<GameDataManager>.Instance.userGuildData.Data == null ||
							(Singleton<GameDataManager>.Instance.userGuildData.Data != null &&
								Singleton<GameDataManager>.Instance.userGuildData.Data.id == 0 ) )
						{
							this.GuildSolicitationLockObj.SetActive(true);
						}
						else
						{
							this.GuildSolicitationLockObj.SetActive(false);
						}
					}	
				//準備完了処理の更新
				if(PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged || prevPlayerCnt != PhotonNetwork.playerList.Length)
				{
					// Recount runs on a player property change or when the player count differs
					// from prevPlayerCnt.
					PhotonSingleton<BattleLobbyManager>.Instance.isPlayerPropertiesChanged = false;
					int readyCnt = 0;
					// Only otherPlayers are counted, so on the master client the leader itself is
					// never required to be ready; a READY value equal to the string "1" counts, a
					// missing or different value does not.
					foreach(PhotonPlayer player in PhotonNetwork.otherPlayers)
					{
						//準備完了ならカウント
						if(player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] != null && player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)].ToString() == "1")
						{
							++readyCnt;
						}
					}
					//リーダー以外のプレイヤー数よりも準備完了したプレイヤー数が以上であればクエスト出撃ボタンを押せる用にする
					if(readyCnt >= PhotonNetwork.otherPlayers.Length)
					{
						// With no other players 0 >= 0 enables the start button; with three others
						// of whom two are ready it stays disabled.
						IsGOBattle = true;
						BattleStartBtn.interactable = true;
					}
					else
					{
						IsGOBattle = false;
						BattleStartBtn.interactable = false;
					}
					//部屋の参加人数を更新
					prevPlayerCnt = PhotonNetwork.playerList.Length;
				}
				// Checked every frame so a client that becomes master after the lobby opened gets
				// the leader buttons; each init runs only while its button is hidden, so it is not
				// repeated every frame.
				if(PhotonNetwork.isMasterClient)
				{
					RoomSettingBtn.interactable = true;
					if( !BattleStartBtn.gameObject.activeSelf )
					{
						LeaderBtnInit();
					}
				}
				else
				{
					RoomSettingBtn.interactable = false;
					if( !ReadyBtn.gameObject.activeSelf )
					{
						OtherPlayerBtnInit();
					}
				}
			}).AddTo(gameObject);
			// Called after the update stream is set up; it restarts its coroutine so only one fill
			// pass runs at a time.
			SetUserInfo();

			// The leave button is taken from the shared BattleLobbyObject instance, replacing any
			// inspector value before subscribing. Like most buttons here, First().Repeat()
			// resubscribes after each click.
			this.LeaveBtn = Singleton<BattleLobbyObject>.Instance.LeaveBtn;
			//部屋退出ボタン
			this.LeaveBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				//準備完了中だったら退出できない
				if(lobbyStr.CheckPlayerReady())
				{
					// A ready player cannot leave; the flag is lowered again so other buttons keep
					// working.
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					return;
				}
				//自動再生中だったらクエストリングを削除
				if(Singleton<BattleLobbyObject>.Instance.nowRingObj != null)
				{
					Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
				}
				// Leaving is handed to the manager's MakeLeaveRoomPopup; this handler lowers the
				// flag as soon as that call returns.
				PhotonSingleton<BattleLobbyManager>.Instance.MakeLeaveRoomPopup();
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(gameObject);
			//クエスト情報表示ボタン
			QuestDetailBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).Subscribe(_ => {
				// The detail screen opens in a coroutine because a raid quest may first wait for
				// an event list download; OpenQuestDetail raises and lowers isDown itself.
				StartCoroutine(OpenQuestDetail());
			}).AddTo(gameObject);
			//部屋設定ボタン
			RoomSettingBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.IsReady || (!Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)) && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				//部屋設定のポップアップを出す
				RoomSettingProcess(lobbyStr.GetRoomLimitRank(PhotonNetwork.room.customProperties));
		// The flag is lowered as soon as RoomSettingProcess returns; the popup's own buttons raise
		// and lower it again when they close it.
		Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(this);
			//チャット欄備考ボタン
			RemarkBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				// Only moves input focus to the chat field; sending happens in the onEndEdit
				// handler below.
				ChatInputField_Fix.Select();
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(this);
			// The gimmick button reacts only when the room's quest has at least one gimmick; the
			// same data is fetched again to fill the popup together with the list of broken
			// gimmick ids.
			lobbyGimmickBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && Singleton<BattleLobbyDataManager>.Instance.GetGimmickData(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties),
				lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties),
				0).Count != 0).Subscribe(_ => {
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				var obj = Instantiate(Singleton<BattleLobbyObject>.Instance.QuestGimickPopup);
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				var com = obj.GetComponent<QuestGimmickInfoPopupController>();
				com.Init(Singleton<BattleLobbyDataManager>.Instance.GetGimmickData(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties),
				lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties),
				0),Singleton<BattleLobbyDataManager>.Instance.QuestBreakGimmickIdList);
			});
			// Runs when editing ends; whitespace-only text is ignored and left in the field.
			ChatInputField_Fix.onEndEdit.AsObservable().Subscribe(_ => {
				if(ChatInputField_Fix.text.Trim().Length < 1)
					return;
				// The chat goes out under the manager's view id unless the local unit exists, in
				// which case the unit's Actor view id is used.
				int ViewId = PhotonSingleton<BattleLobbyManager>.Instance.photonView.viewID;
				if(PhotonSingleton<BattleLobbyManager>.Instance.MyUnit != null)
				{
					ViewId = PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>().photonView.viewID;
				}		
				PhotonSingleton<BattleLobbyManager>.Instance.SendChat(ChatInputField_Fix.text, false, ViewId);
				ChatInputField_Fix.text = string.Empty;
			}).AddTo(this);
			//チャットログ表示・非表示ボタン
			ChatLogBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				//表情一覧が選択中だったら閉じる
				if(FooterAnim.GetBool("EmoFlag"))
				{
					FooterAnim.SetBool("EmoFlag", false);
				}
				// LogFlag toggles, while the emotion panel is always closed first, so at most one
				// of the two footer panels is open.
				if(FooterAnim.GetBool("LogFlag"))
				{
			 		FooterAnim.SetBool("LogFlag", false);
				}
				else
				{
					FooterAnim.SetBool("LogFlag", true);
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(this);
			// Unlike most buttons here this stream has no First().Repeat(); it toggles EmoFlag and
			// always closes the log, mirroring the log button.
			EmotionFooterBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				//開いている時に押したら閉じる
				if(FooterAnim.GetBool("EmoFlag"))
				{
					FooterAnim.SetBool("EmoFlag", false);
				}
				else
				{
			 		FooterAnim.SetBool("EmoFlag", true);
				}
				//チャットを開いていたなら閉じる
				if(FooterAnim.GetBool("LogFlag"))
				{
			 		FooterAnim.SetBool("LogFlag", false);
				}
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(this);

			// Initial button set for the current role; the per-frame check switches it later if
			// the master client changes.
			if(PhotonNetwork.isMasterClient)
			{
				LeaderBtnInit();
			}
			else
			{
				OtherPlayerBtnInit();
			}	
			// Each index goes through EmotionBtnInit so every click handler captures its own copy
			// of the index rather than the loop variable.
			for(int i = 0;i < EmotionBtn.Length;i++)
			{
				EmotionBtnInit(i);
			}
			//ユニオン勧誘ボタン
			GuildSolicitationBtn.OnClickAsObservable().Where(x => !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(this).Subscribe(_ => {
				//多重反応しないようにするフラグ
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				// Solicitation is delegated to the manager's MakeGuildSolicitation; the flag is
				// lowered right after the call returns.
				PhotonSingleton<BattleLobbyManager>.Instance.MakeGuildSolicitation();
				Singleton<LobbyButtonManager>.Instance.isDown = false;
			}).AddTo(this);
		}
		/// <summary>
		/// Comparison for List.Sort giving ascending priority, so lower priority values come first
		/// in the ranking warning list.
		/// </summary>
		private int SortPriorityEventMultiQuest(EventMultiQuestDataModel key1, EventMultiQuestDataModel key2) {
			return key1.priority - key2.priority;
		}
		//ギミック表示処理
		public List<GimmickIconController> SetGimmickIcon()
		{
			// Returns an empty list and leaves existing icons untouched when the client is not in
			// a room or the room lacks the quest type or event type property.
			var gimmickicon = new List<GimmickIconController>();
			if (!PhotonNetwork.inRoom ||
			    PhotonNetwork.room == null ||
			    !PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) ||
			    !PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE))) {
				return gimmickicon;
			}
			//表示消去処理
			foreach (var obj in lobbyGimmickObjs){
			// GetComponentsInChildren includes the slot itself and all descendants; everything not
			// named Gimmick01 to Gimmick04 is destroyed, which removes previous icons but keeps
			// the named slot objects. Destroy takes effect at the end of the frame, so old and new
			// icons coexist briefly.
			var tmp = obj.GetComponentsInChildren<Transform>();
			foreach (var t in tmp){
					if(t.name == "Gimmick01" 
						|| t.name == "Gimmick02" 
						|| t.name == "Gimmick03" 
						|| t.name == "Gimmick04"){
					}else{
						Destroy(t.gameObject);
					}
				}
			}
			var min = 0;
			// One icon per gimmick of the room's quest, placed in slot min, so the n-th gimmick
			// lands in lobbyGimmickObjs[n]; name and debuff texts are hidden in the lobby.
			foreach( var data in Singleton<BattleLobbyDataManager>.Instance.GetGimmickData(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties),lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties),0)){
				GameObject obj = Instantiate(Singleton<BattleLobbyObject>.Instance.GimmickIconPre);
				obj.transform.SetParent (lobbyGimmickObjs[min].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, UnityEngine.Vector3.one);
				GimmickIconController com = obj.GetComponent<GimmickIconController>();
				com.GimmickId = data.id;
				com.GimmickLv = data.level;
				// GimmickId and GimmickLv are assigned before Init so Init sees them.
				com.Init();
				gimmickicon.Add(com);
				com.NameText.gameObject.SetActive(false);
				com.DebuffText.gameObject.SetActive(false);
				min++;
			}
			return gimmickicon;
		}
		/// <summary>
		/// Handles the event-point info panel under EventPointInfoContent: for CollectionChange and
		/// CollectionAchievement event multi quests it creates the panel when none exists and
		/// otherwise re-runs Init on the first child; for any other quest it removes every child.
		/// </summary>
		public void CheckCollectionQuest() {
			if (!PhotonNetwork.inRoom ||
				PhotonNetwork.room == null ||
				!PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) ||
				!PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
			{
				// Without a room or the two type properties nothing changes, including panels
				// already present.
				return;
			}
			if (lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST) {
				if (lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.CollectionChange ||
					lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.CollectionAchievement) {
					if (EventPointInfoContent.transform.childCount == 0) {
						GameObject obj = Instantiate(Singleton<BattleLobbyObject>.Instance.EventPointInfoPre);
						obj.transform.SetParent (EventPointInfoContent.transform);
						Singleton<GameUIManager>.Instance.InitRectTransform(obj, UnityEngine.Vector3.one);
						var com = obj.GetComponent<EventPointInfoController>();
						com.Init();
					} else {
						var com = EventPointInfoContent.transform.GetChild(0).GetComponent<EventPointInfoController>();
						if (com != null) {
							com.Init();
						}
					}
					return;
				}
			}
			if (EventPointInfoContent.transform.childCount != 0) {
				// Children are destroyed from the last index down to 0.
				for (int i = EventPointInfoContent.transform.childCount - 1; i >= 0; --i) {
					Destroy(EventPointInfoContent.transform.GetChild(i).gameObject);
				}
			}
		}
		/// <summary>
		/// Starts the mission reward load by name; LoadMissionRewardProcess only waits for
		/// LoadMissionRewardCoroutine to finish.
		/// </summary>
		public void LoadMissoinReward(){
			StartCoroutine("LoadMissionRewardProcess");
		}
		private IEnumerator LoadMissionRewardProcess(){
			yield return StartCoroutine("LoadMissionRewardCoroutine");
		}
		private IEnumerator LoadMissionRewardCoroutine(){
			// Counts this attempt before the request is made.
			loadingCount++;
			// The response is disposed when the using block ends, including after the timeout
			// popup path.
			using(NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/Object/bo0005_pre", false)){
				while(!res.IsDone){
					yield return 0;
				}
				//タイムアウト
				if(res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout){
					Singleton<AssetBundleManager>.Instance.CancelLoad();
					// Only a timeout shows the retry popup; any other error ends the coroutine
					// without setting the reward object.
					if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout) {
						bool isEnd = false;
						// One callback retries by lowering loadingCount, so the new attempt counts
						// once, and starting a fresh coroutine; the other starts
						// GameSceneManager.GoBackLogo. The coroutine waits for either, then ends.
						Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", 
							() => {
								loadingCount--;
								StartCoroutine("LoadMissionRewardCoroutine");
								isEnd = true;
							},
							() => {
								//ロゴに戻る
								StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
								isEnd = true;
							}
						);
						while(!isEnd){
							yield return 0;
						}
						yield break;
					}
				}
				else{
					// On success the bundle's asset becomes the shared mission reward object; the
					// as cast yields null if the asset is not a GameObject.
					Singleton<BattleLobbyObject>.Instance.MissionReward = res.AssetBundle as GameObject;
					loadedCount++;
				}
			}
		}
		/// <summary>
		/// Sends an equip request for the manager's unit and weapon ids with slot 1, waiting in
		/// fixed-update steps; on success the local player's unit hash is rebuilt through
		/// MultiPropertyManager.
		/// </summary>
		private IEnumerator TestWeaponChange()
		{
			Dictionary<string,string> QueryParams = new Dictionary<string,string>();
			QueryParams.Add("user_unit_id",PhotonSingleton<BattleLobbyManager>.Instance.unit_unique_id.ToString());
			QueryParams.Add("uwid",PhotonSingleton<BattleLobbyManager>.Instance.weapon_unique_id.ToString());
			QueryParams.Add("slot","1");
			using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/weapon/equip", QueryParams)) {
				while (!res.IsDone) {
					yield return new WaitForFixedUpdate();
				}
				if(res.Error == null)
				{
					Singleton<MultiPropertyManager>.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,PhotonSingleton<BattleLobbyManager>.Instance.party_type,PhotonSingleton<BattleLobbyManager>.Instance.unit_unique_id);
				}
			}
		}
		/// <summary>
		/// クエストの詳細情報を表示する
		/// </summary>
		IEnumerator OpenQuestDetail(){
			// isDown stays raised for the whole coroutine, including any event list download, and
			// is lowered at the end.
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			// For a Raid room whose event is inside its time window but has no entry in
			// raidEventData, the event list is loaded before the detail screen opens.
			if(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties) == GameDataManager.EventType.Raid && 
				EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid) &&
				!Singleton<GameDataManager>.Instance.eventData.raidEventData.ContainsKey(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id)){
				yield return StartCoroutine(LoadEventData());
			}
			//情報画面を生成する
			Singleton<BattleLobbyObject>.Instance.questDetailObject = PhotonSingleton<BattleLobbyManager>.Instance.MakeObject(Singleton<BattleLobbyObject>.Instance.QuestDetail);
			// The detail object is stored on BattleLobbyObject before Init runs on its controller.
			BattleLobbyQuestDetailController com = Singleton<BattleLobbyObject>.Instance.questDetailObject.GetComponent<BattleLobbyQuestDetailController>();
			com.Init();
			//情報ボタンを押して情報表示中は自動再生を停止する
			if(Singleton<BattleLobbyObject>.Instance.nowRingObj != null){
				Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
			}		
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}
		/// <summary>
		/// ダンジョンの詳細情報を表示する際に呼び出すイベントデータ読み込み処理
		/// </summary>
		/// <returns>The event data.</returns>
		IEnumerator LoadEventData(){
			//ローディング画面開始
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			// A small loading window covers the event list request and is closed when the request
			// finishes; the response body is not read here.
			using(NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/event/list")){
				while(!nr.IsDone){
					yield return 0;
				}
				//ローディング画面終了
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}
		/// <summary>
		/// 感情表現ボタンの初期化処理
		/// </summary>
		/// <returns>The emotion button init.</returns>
		/// <param name="i">0 ~ 32 Emotion Button number</param>
		private void EmotionBtnInit(int i){
			// The click event is created on demand when the component has none.
			if(EmotionBtn[i].OnClick == null) {
				EmotionBtn[i].OnClick = new LimitingDistanceClick.LimitClick();
			}
			// First().Repeat() resubscribes after every click; because i is this method's
			// parameter, each subscription keeps its own value, so button 3 plays the animation
			// three steps after Appeal.
			EmotionBtn[i].OnClick.AsObservable().First().Repeat().Subscribe(_ => {
				Emotion(UnitAnimName.Appeal+i);	
			}).AddTo(this);
		}
		/// <summary>
		/// ユーザ情報を更新する
		/// </summary>
		public void SetUserInfo()
		{
			// Stopping by name first means a call during a running fill restarts it instead of
			// running two fills side by side.
			StopCoroutine("SetUserInfoCoroutine");
			StartCoroutine("SetUserInfoCoroutine");

		}
		/// <summary>
		/// 各プレイヤーのユーザ情報をセットするコルーチン
		/// </summary>
		public IEnumerator SetUserInfoCoroutine()
		{
			//非同期処理にするために１フレーム待機
			yield return 0;
			// Slots 0 up to the player count get the players from AddPlayer as leader units; the
			// remaining slots up to 3 get the master client with PartyType 1, 2 and so on. With
			// two players, slots 2 and 3 show the master client's PartyType 1 and 2.
			int playerCnt = PhotonNetwork.playerList.Length;
			List<PhotonPlayer> list = Singleton<BattleLobbyDataManager>.Instance.AddPlayer();
			for(int i = 0;i < list.Count;i++)
			{
				userInfoController[i].Init(list[i], PartyType.LeaderUnit);
			}
			int cnt = 1;
			for(int i = playerCnt;i < 4;i++)
			{
				userInfoController[i].Init(PhotonNetwork.masterClient, (PartyType)cnt);
				cnt++;
			}

		}

		//ユーザ情報のボタンの状態を変更する
		public void SetUserInfoNpcButtonInteractable(bool isBool)
		{
			// Sets the NPC add button of every user info slot to the same state.
			int length = userInfoController.Length;
			for(int i = 0;i < length;i++)
			{
				userInfoController[i].AddNPCBtn.interactable = isBool;
			}

		}
		//チャット欄をスクロールさせる処理
		public IEnumerator ScrollbarZero()
		{
			// Scrolls the chat to the bottom unless the user is looking at older messages.
			bool isDrag = false;
			//タップ中かどうか
			LimitingDistanceClick[] child = ChatContent.transform.GetComponentsInChildren<LimitingDistanceClick>();
			// The early exit needs both a scrollbar away from the bottom and either a chat entry
			// being dragged or the manager's IsChatScroll flag; at the bottom the jump always
			// runs.
			foreach(LimitingDistanceClick c in child)
			{
				if(c.IsDrag)
				{
					isDrag = true;
					break;
				}
			}
			//スクロールされているかどうか
			if(ChatScrollRect.verticalScrollbar.value != 0 && ( isDrag || PhotonSingleton<BattleLobbyManager>.Instance.IsChatScroll ) )
				yield break;
			//次のフレームにするために待機
			yield return 0;
			//スクロールを待機
			yield return 0;
			// A vertical scrollbar value of 0 is the bottom of a ScrollRect; the two frame waits
			// above let a newly added message be laid out before the jump.
			ChatScrollRect.verticalScrollbar.value = 0;

		}
		//チャット欄にメッセージバーを生成する
		public GameObject MakeMessageObject(string message, bool isSystem, PhotonMessageInfo mi)
		{
			// Builds one chat row under ChatContent and returns it; BBS messages are checked
			// first, then player messages, then system messages.
			if(Singleton<BattleLobbyDataManager>.Instance.IsBBS(message))
			{
				GameObject newBase = Instantiate(ChatBase);
				ChatBaseObjects chatCom = newBase.GetComponent<ChatBaseObjects>();
				var url = ChatString.GetBBSUrl(message);

				// A BBS message without a URL falls back to a plain player row with report
				// handling.
				if(string.IsNullOrEmpty(url))
				{
					chatCom.UserNameText.text = mi.sender.name;
					chatCom.MessageText.text = message.Trim();
					chatCom.MyuuId = lobbyStr.GetPlayerUserID(mi.sender.customProperties);
					chatCom.ImageColor.color = Singleton<BattleLobbyDataManager>.Instance.GetChatLogColor(mi.sender.ID);
					RectTransform nRect = newBase.GetComponent<RectTransform>();
					nRect.SetParent(ChatContent.transform);
					nRect.localScale = Vector3.one;
					nRect.localPosition = Vector2.zero;
					LimitingDistanceClick com = newBase.GetComponent<LimitingDistanceClick>();
					if(com.OnClick == null) {
						com.OnClick = new LimitingDistanceClick.LimitClick();
					}
					// Tapping a row opens its report option only for messages from other users and
					// only with fewer than two touches; the subscription ends with the row.
					com.OnClick.AsObservable().TakeUntilDestroy(newBase).Where(x => chatCom.MyuuId != Singleton<UserDataController>.Instance.Id && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
						chatCom.ActiveReportObj();
					}).AddTo(newBase);
					return newBase;
				}
				chatCom.UserNameText.text = mi.sender.name;
				// A BBS link row shows a label built from the quest data: the quest type, a colon
				// unless it is a free battle, then the quest name; an unknown quest shows only the
				// not-found name.
				chatCom.MessageText.supportRichText = true;
				chatCom.message = message;
				chatCom.MyuuId = lobbyStr.GetPlayerUserID(mi.sender.customProperties);
				chatCom.ImageColor.color = Singleton<BattleLobbyDataManager>.Instance.GetChatLogColor(mi.sender.ID);
				var data = Singleton<BBSInstance>.Instance.GetBBSQuestData(url);
				var mes = "BBSリンク＠" + ChatString.GetBBSQuestType(data) + (data.isFreeBattle ? string.Empty : ":") + data.questName;
				if(data.questName == BBSLinkQuestInfo.NotFoundName)
				{
					mes = "BBSリンク＠" + BBSLinkQuestInfo.NotFoundName;
				}
				chatCom.MessageText.text = mes;
				// A click component is added to the row for the link and its handler opens the
				// BBS; the report handler used on plain rows is not attached here.
				LimitingDistanceClick linkCom = newBase.AddComponent<LimitingDistanceClick>();
				if(linkCom.OnClick == null) {
					linkCom.OnClick = new LimitingDistanceClick.LimitClick();
				}
				linkCom.OnClick.AsObservable().TakeUntilDestroy(newBase).Subscribe(_ => {
					chatCom.OpenBBS();
				}).AddTo(newBase);
				RectTransform rect = newBase.GetComponent<RectTransform>();
				rect.SetParent(ChatContent.transform);
				rect.localScale = Vector3.one;
				rect.localPosition = Vector2.zero;
				return newBase;

			}
			// Player rows get the sender name, trimmed text, the sender's user id and a per-sender
			// log colour.
			if(!isSystem)
			{
				//チャット欄にテキストをセットできるBarを生成する
				GameObject chatBase = Instantiate(ChatBase);
				ChatBaseObjects chatCom = chatBase.GetComponent<ChatBaseObjects>();
				chatCom.UserNameText.text = mi.sender.name;
				chatCom.MessageText.text = message.Trim();
				chatCom.MyuuId = lobbyStr.GetPlayerUserID(mi.sender.customProperties);
				chatCom.ImageColor.color = Singleton<BattleLobbyDataManager>.Instance.GetChatLogColor(mi.sender.ID);
				RectTransform nRect = chatBase.GetComponent<RectTransform>();
				nRect.SetParent(ChatContent.transform);
				nRect.localScale = Vector3.one;
				nRect.localPosition = Vector2.zero;
				LimitingDistanceClick com = chatBase.GetComponent<LimitingDistanceClick>();
				if(com.OnClick == null) {
					com.OnClick = new LimitingDistanceClick.LimitClick();
				}
				com.OnClick.AsObservable().TakeUntilDestroy(chatBase).Where(x => chatCom.MyuuId != Singleton<UserDataController>.Instance.Id && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ => {
					chatCom.ActiveReportObj();
				}).AddTo(chatBase);
				return chatBase;
			}
			else
			{
				//とりあえずシステムのチャットはそのまま表示
				if(!Singleton<BattleLobbyDataManager>.Instance.IsSolicitationGuild(message))
				{
					// Plain system messages use the system row with the trimmed text; guild
					// solicitation messages use their own row with a fixed notice naming the
					// sender.
					GameObject chatBase = Instantiate(SystemChatBase);
					ChatBaseObjects chatCom = chatBase.GetComponent<ChatBaseObjects>();
					chatCom.MessageText.text = message.Trim();
					chatCom.MyuuId = lobbyStr.GetPlayerUserID(mi.sender.customProperties);
					RectTransform nRect = chatBase.GetComponent<RectTransform>();
					nRect.SetParent(ChatContent.transform);
					nRect.localScale = Vector3.one;
					nRect.localPosition = Vector2.zero;
					return chatBase;
				} 
				else
				{
					GameObject chatBase = Instantiate(GuildSolicitationChatBase);
					ChatBaseObjects chatCom = chatBase.GetComponent<ChatBaseObjects>();
					chatCom.MessageText.text = mi.sender.name + "さんが\n所属ユニオンへの勧誘リンクを送りました。";
					chatCom.MyuuId = lobbyStr.GetPlayerUserID(mi.sender.customProperties);
					RectTransform nRect = chatBase.GetComponent<RectTransform>();
					nRect.SetParent(ChatContent.transform);
					nRect.localScale = Vector3.one;
					nRect.localPosition = Vector2.zero;
					return chatBase;
				}
			}
		}
		/// <summary>
		/// Opens the room settings popup prefilled from room properties and wires its controls;
		/// minLv is the room's current limit rank, used only when no saved default exists.
		/// </summary>
		private void RoomSettingProcess(int minLv){
			GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakeRoomSettingPopup();
			LobbyRoomSettingController com = pop.GetComponent<LobbyRoomSettingController>();
			// The placeholder's original colour is kept so it can be restored after an empty-name
			// warning turns it red.
			Color def = com.roomNameInputField_Fix.placeholder.color;
			com.roomNameInputField_Fix.text = lobbyStr.GetRoomName(PhotonNetwork.room.customProperties);
			com.passwardInputField_Fix.text = lobbyStr.GetRoomPassward(PhotonNetwork.room.customProperties);

			//課題解消処理
			com.roomNameInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(this).Subscribe(_ => {
				// Names are trimmed on every end of edit, and a red empty-name placeholder returns
				// to its original colour.
				com.roomNameInputField_Fix.text = com.roomNameInputField_Fix.text.Trim();
				com.roomNameInputField_Fix.placeholder.color = def;
			}).AddTo(this);

			bool isLimitRank = lobbyStr.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties);
			com.LimitRankSwitch.isOn = isLimitRank;
			string limit = string.Empty;
			// The saved default is keyed by the login id plus a fixed suffix; without it the
			// room's limit is zero-padded to three digits, so 5 becomes 005.
			if(PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef"))
			{
				limit = PlayerPrefs.GetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef");
			}
			else
			{
				limit = string.Format("{0:D3}",minLv);
			}
			// Each character of the limit string drives one digit column, left to right, and each
			// column's value is bound to its text.
			com.limitNum.Value = Convert.ToInt32(limit);
			for(int i = 0;i < limit.ToString().Length;i++)
			{
				char	c = limit.ToString()[i];
				com.ColNum[i].SubscribeToText(com.ColNumText[i]).AddTo(this);
				com.ColNum[i].Value = c.ToInt32();
			}

			// Up and down buttons wrap a column between 0 and 9; a result of 000 becomes 001 by
			// setting the last column, so pressing up on the first column of 900 gives 001.
			com.ColNumUpBtn[0].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[0].Value += 1;
				if(com.ColNum[0].Value > 9)
				{
					com.ColNum[0].Value = 0;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0)
				{
					//000だったら001を入れておく
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			com.ColNumUpBtn[1].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[1].Value += 1;
				if(com.ColNum[1].Value > 9)
				{
					com.ColNum[1].Value = 0;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0)
				{
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			com.ColNumUpBtn[2].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[2].Value += 1;
				if(com.ColNum[2].Value > 9)
				{
					com.ColNum[2].Value = 0;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0){
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			// With the same wrap and floor, pressing down on the last column of 001 gives 000 and
			// is set back to 001, so the limit cannot drop below 1.
			com.ColNumDownBtn[0].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[0].Value -= 1;
				if(com.ColNum[0].Value < 0)
				{
					com.ColNum[0].Value = 9;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0)
				{
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			com.ColNumDownBtn[1].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[1].Value -= 1;
				if(com.ColNum[1].Value < 0)
				{
					com.ColNum[1].Value = 9;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0)
				{
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			com.ColNumDownBtn[2].OnClickAsObservable().Subscribe(_ => {
				com.ColNum[2].Value -= 1;
				if(com.ColNum[2].Value < 0)
				{
					com.ColNum[2].Value = 9;
				}
				if(com.ColNum[0].Value == 0 && com.ColNum[1].Value == 0 && com.ColNum[2].Value == 0)
				{
					com.ColNum[2].Value = 1;
				}
			}).AddTo(pop);
			// isLimitRank is captured by the confirm handler, so the switch state at confirm time
			// is what gets saved.
			com.LimitRankSwitch.OnValueChangedAsObservable().Subscribe(value => {
				isLimitRank = value;
				com.SwitchAnim.SetBool("SwitchFlag",value);
			}).AddTo(pop);
			// Passwords of at least four characters that are all digits are kept as typed; longer
			// all-digit strings are accepted too.
			com.passwardInputField_Fix.onEndEdit.AsObservable().TakeUntilDestroy(com).Subscribe(pass => {
				int Num;
				//数字かどうか
				bool isNumic = true;
				//PassInt変数
				int passTmpInt;
				for(passTmpInt = 0; passTmpInt < pass.Length; passTmpInt++){
					char tmpPass = pass[passTmpInt];
					if(!int.TryParse(tmpPass.ToString(),out Num)){
						isNumic = false;
						break;
					}
				}
				//4桁かどうか
				if(pass.Length < 4 || !isNumic){
					// Empty input clears the field with no error; other failures are checked again
					// after ConvertToHankaku, and only a converted string that is still shorter
					// than four or not all digits raises the error popup and clears the field.
					if(pass.Length < 1){
						com.passwardInputField_Fix.text = string.Empty;
					}
					else{
						var convertedStr = pass.ConvertToHankaku();
						isNumic = true;
						//PassInt変数
						for(passTmpInt = 0; passTmpInt < convertedStr.Length; passTmpInt++){
							char tmpPass = convertedStr[passTmpInt];
							if(!int.TryParse(tmpPass.ToString(),out Num)){
								isNumic = false;
								break;
							}
						}
						if(convertedStr.Length < 4 || !isNumic){
							//エラーポップアップを発生させる
							GameObject errorPop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid01,Singleton<GameUIManager>.Instance.Canvas.transform);
							PopupObjects ePopCom = errorPop.GetComponent<PopupObjects>();
							ePopCom.titleText.text = "確認";
							ePopCom.detailText.text = "４桁の数字を入力してください。";
							// Closing the error popup removes its back-button event and blocks the
							// back button and other taps until the close animation ends, then
							// destroys the popup.
							ePopCom.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ => {
								//選択中は他のボタン選択できないようにする
								Singleton<LobbyButtonManager>.Instance.isDown = true;
								Singleton<BackButtonManager>.Instance.DeleteLastEvent();
								Singleton<BackButtonManager>.Instance.SetEneble(false);

								ePopCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
									//バックしたのでバックを許可する
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									//選択中フラグを解除して選択できるようにする
									Singleton<LobbyButtonManager>.Instance.isDown = false;
									//オブジェクトを削除
									Destroy(errorPop);
								});
							}).AddTo(errorPop);
							// The back button closes the error popup the same way as its confirm
							// button.
							Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
								//選択中は他のボタン選択できないようにする
								Singleton<LobbyButtonManager>.Instance.isDown = true;
								Singleton<BackButtonManager>.Instance.SetEneble(false);

								ePopCom.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
									//バックしたのでバックを許可する
									Singleton<BackButtonManager>.Instance.SetEneble(true);
									//選択中フラグを解除して選択できるようにする
									Singleton<LobbyButtonManager>.Instance.isDown = false;
									//オブジェクトを削除
									Destroy(errorPop);
								});
							},SE_NAME.OK_SMALL);
							com.passwardInputField_Fix.text = string.Empty;
						}
						else{
							com.passwardInputField_Fix.text = convertedStr.ToString();
						}
					}
				}
				else{
					com.passwardInputField_Fix.text = pass.ToString();
				}
			}).AddTo(pop);
			// Confirm reads isDown at click time and ignores the click while it is raised; an
			// empty trimmed name turns the placeholder red and keeps the popup open.
			com.positiveBtn.OnClickAsObservable().Select(x => Singleton<LobbyButtonManager>.Instance.isDown).Where(x => !x && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(com).Subscribe(x =>{
					com.roomNameInputField_Fix.text = com.roomNameInputField_Fix.text.Trim();
					if(com.roomNameInputField_Fix.text == string.Empty)
					{
						com.roomNameInputField_Fix.placeholder.color = (com.roomNameInputField_Fix.text == string.Empty) ? Color.red : def;
						return;
					}
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// The info type is set to room setting change before the properties are sent.
					PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType = SendInfomationType.ChangeRoomSetting;
					string limitString = string.Empty;
					// The three columns are concatenated and parsed, so columns 0, 1 and 5 give
					// "015" and a limit of 15; the zero-padded form is saved as the next default.
					for(int i = 0;i < 3;i++)
					{
						limitString += com.ColNum[i].Value.ToString();
					}
					int num = Convert.ToInt32(limitString);
					//初期値として保存
					PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId().ToString() + "LimitRankDef",string.Format("{0:D3}",num));
					string roomName = com.roomNameInputField_Fix.text;
					string password = com.passwardInputField_Fix.text;
					// Name, limit rank, password and limit switch are written into the room's
					// property table and sent together; the popup is destroyed after its close
					// animation, which also re-enables back and taps.
					Hashtable hash = PhotonNetwork.room.customProperties;
					hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.ROOM_NAME)] = roomName;
					hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK)] = num;
					hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.PASSWORD)] = password;
					hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.LIMIT_RANK_SWITCH)] = isLimitRank;
					PhotonNetwork.room.SetCustomProperties(hash);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						Destroy(pop);
					});
				}).AddTo(pop);
			// Cancel closes the popup without touching room properties or the saved default.
			com.negativeBtn.OnClickAsObservable().Select(x => Singleton<LobbyButtonManager>.Instance.isDown).Where(x => !x && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).TakeUntilDestroy(com).Subscribe(x => {
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					Destroy(pop);
				});
			}).AddTo(pop);
			// Registers the back button to close the popup like cancel; the second callback does
			// nothing.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					Destroy(pop);
				});
			}, () => {
				return;
			});
			// Lowers the flag raised by the room setting button so the new popup's controls accept
			// taps.
			Singleton<LobbyButtonManager>.Instance.isDown = false;

		}
		/// <summary>
		/// Plays an emotion on the local unit; nothing happens when the unit does not exist yet,
		/// and a value outside the listed cases falls into default and plays nothing.
		/// </summary>
		public void Emotion(UnitAnimName anim)
		{
			if(PhotonSingleton<BattleLobbyManager>.Instance.MyUnit == null )
			{
				return;
			}
			ActorAnimation _act = PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<ActorAnimation>();
			// Each listed value is passed unchanged to ActorAnimation.Emotion.
			switch (anim)
			{
			case UnitAnimName.Appeal:
				_act.Emotion(UnitAnimName.Appeal);
				break;
			case UnitAnimName.DieOnce:
				_act.Emotion(UnitAnimName.DieOnce);
				break;
			case UnitAnimName.Rejoice:
				_act.Emotion(UnitAnimName.Rejoice);
				break;
			case UnitAnimName.GutsPose:
				_act.Emotion(UnitAnimName.GutsPose);
				break;
			case UnitAnimName.JidandaAngry:
				_act.Emotion(UnitAnimName.JidandaAngry);
				break;
			case UnitAnimName.StretchAngry:
				_act.Emotion(UnitAnimName.StretchAngry);
				break;
			case UnitAnimName.HandOnHipAngry:
				_act.Emotion(UnitAnimName.HandOnHipAngry);
				break;
			case UnitAnimName.Orz:
				_act.Emotion(UnitAnimName.Orz);
				break;
			case UnitAnimName.Surprised:
				_act.Emotion(UnitAnimName.Surprised);
				break;
			case UnitAnimName.Smile:
				_act.Emotion(UnitAnimName.Smile);
				break;
			case UnitAnimName.ExcitingLaugh:
				_act.Emotion(UnitAnimName.ExcitingLaugh);
				break;
			case UnitAnimName.ModestLaugh:
				_act.Emotion(UnitAnimName.ModestLaugh);
				break;
			case UnitAnimName.ShakeTheHand:
				_act.Emotion(UnitAnimName.ShakeTheHand);
				break;
			case UnitAnimName.ArmsFolded:
				_act.Emotion(UnitAnimName.ArmsFolded);
				break;
			case UnitAnimName.ShakeTheNeck:
				_act.Emotion(UnitAnimName.ShakeTheNeck);
				break;
			case UnitAnimName.Sit:
				_act.Emotion(UnitAnimName.Sit);
				break;
			case UnitAnimName.Bow:
				_act.Emotion(UnitAnimName.Bow);
				break;
			case UnitAnimName.Cly:
				_act.Emotion(UnitAnimName.Cly);
				break;
			case UnitAnimName.FightingPose:
				_act.Emotion(UnitAnimName.FightingPose);
				break;
			case UnitAnimName.Whine:
				_act.Emotion(UnitAnimName.Whine);
				break;
			case UnitAnimName.Humility:
				_act.Emotion(UnitAnimName.Humility);
				break;
			case UnitAnimName.Question:
				_act.Emotion(UnitAnimName.Question);
				break;
			case UnitAnimName.Stagger:
				_act.Emotion(UnitAnimName.Stagger);
				break;
			case UnitAnimName.Flash:
				_act.Emotion(UnitAnimName.Flash);
				break;
			case UnitAnimName.FeelSad:
				_act.Emotion(UnitAnimName.FeelSad);
				break;
			case UnitAnimName.Heart:
				_act.Emotion(UnitAnimName.Heart);
				break;
			case UnitAnimName.Silence:
				_act.Emotion(UnitAnimName.Silence);
				break;
			case UnitAnimName.Gakuburu:
				_act.Emotion(UnitAnimName.Gakuburu);
				break;
			case UnitAnimName.Applause:
				_act.Emotion(UnitAnimName.Applause);
				break;
			case UnitAnimName.Peal:
				_act.Emotion(UnitAnimName.Peal);
				break;
			case UnitAnimName.Dance_One:
				_act.Emotion(UnitAnimName.Dance_One);
				break;
			case UnitAnimName.Dance_Second:
				_act.Emotion(UnitAnimName.Dance_Second);
				break;
			case UnitAnimName.KneelingDownOnTheGround:
				_act.Emotion(UnitAnimName.KneelingDownOnTheGround);
				break;
			default:
				break;
			}
		}
		//招待ボタンを押すと、招待メニューを出す
		public void MakeInvitePopup()
		{
			// The invite prefab may carry a GroupInvateController; it is destroyed so only
			// BattleInviteMenuPopup, initialised with the room name, drives the popup.
			GameObject obj = Instantiate(Singleton<BattleLobbyObject>.Instance.invitePopupPre);
			obj.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
			var Com = obj.GetComponent<GroupInvateController>();
			if(Com != null)
			{
				Destroy (Com);
				Com = null;
			}
			var BattleCom = obj.GetComponent<BattleInviteMenuPopup>();
			BattleCom.Init(lobbyStr.GetRoomName(PhotonNetwork.room.customProperties));
		}
				//子プレイヤーの参加ボタンの初期化処理
		public void OtherPlayerBtnInit()
		{
			// Toggling the ready button off and on ends any earlier subscription bound by
			// TakeUntilDisable, so calling this again does not stack handlers; hiding the start
			// button likewise ends the leader's subscription.
			ReadyBtn.gameObject.SetActive(false);
			ReadyBtn.gameObject.SetActive(true);
			BattleStartBtn.gameObject.SetActive(false);
			//準備完了ボタン
			ReadyBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.waitStart && !PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart && !IsReadyDelay && !Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(ReadyBtn).Subscribe(_ => {
				//自動再生中だったらクエストリングを削除
				if(Singleton<BattleLobbyObject>.Instance.nowRingObj != null){
					Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
				}
				// isDown stays raised until SetReady finishes; every exit of SetReady lowers it.
				Singleton<LobbyButtonManager>.Instance.isDown = true;
				StartCoroutine("SetReady");
			}).AddTo(gameObject);
		}

		//親プレイヤーの参加ボタンの初期化処理
		public void LeaderBtnInit()
		{
			// Same off-and-on toggle as the member init, so each call leaves a single start
			// handler; the ready button is hidden.
			BattleStartBtn.gameObject.SetActive(false);
			BattleStartBtn.gameObject.SetActive(true);
			ReadyBtn.gameObject.SetActive(false);
			//クエスト開始ボタン
			BattleStartBtn.OnClickAsObservable().Where(x => !PhotonSingleton<BattleLobbyManager>.Instance.waitStart && !PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart || (!Singleton<LobbyButtonManager>.Instance.isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)) && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Where(x => IsGOBattle).First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(BattleStartBtn).Subscribe(_ => {
				//自動再生中だったらクエストリングを削除
				if(Singleton<BattleLobbyObject>.Instance.nowRingObj != null){
					Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
				}
				// Clicks reach this only while IsGOBattle is true, which the update loop sets from
				// the readiness count.
				MakeBattleStartWindow();
			}).AddTo(gameObject);
		}
		/// <summary>
		/// クエスト開始ウィンドウを立ち上げる
		/// </summary>
		private void MakeBattleStartWindow()
		{
			//クエスト条件を満たしていない
			if(!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuest())
			{
				// Checks run in order: quest release, bonus item use, event time for event multi
				// quests, then stamina; the first failure shows its telop or popup and stops, and
				// only passing all opens the confirmation popup.
				MakeTelopBase("クエストの条件を満たしていません。");
				return;
			}
			else if(!Singleton<BattleLobbyDataManager>.Instance.CheckUseBonusItem())
			{
				// A bonus item that cannot be used shows a red telop and passes the data manager's
				// lock flag to the assist item controller.
				MakeTelopBase(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemCancelString(),true);
				Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemLockFlag());
				return;
			}
			if(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties) == GameDataManager.QuestType.EVENTMULTIQUEST)
			{
				switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
				{
				// GuildRaid and Raid rooms check the raid time window first and then the event
				// time; SmallRaid does the same with the event multi quest's event id; other event
				// types check only the event time.
				case GameDataManager.EventType.GuildRaid:
						//最後に出撃して出来るかチェック
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							return;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
							PhotonSingleton<BattleLobbyManager>.Instance.MakeGuildRaidEventEndPopup();
							return ;
						}
						break;
					case GameDataManager.EventType.Raid:
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							return;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
							PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup();
							return ;
						}
						break;
					case GameDataManager.EventType.SmallRaid:
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							return;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
							PhotonSingleton<BattleLobbyManager>.Instance.MakeSmallRaidEventEndPopup();
							return ;
						}
						break;
					default:
						//最後に出撃して出来るかチェック
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							return;
						}
						break;
				}
			}
			// The stamina cost shown in the shortage popup comes from the quest model matching the
			// room's quest and event type; other quest types leave it at 0.
			if(PhotonSingleton<BattleLobbyManager>.Instance.StaminaEmpty())
			{
				int stamina = 0;

				switch(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties)){
				case GameDataManager.QuestType.MULTIQUEST:
					stamina = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().stamina;
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)){
					case GameDataManager.EventType.GuildRaid:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().stamina;
						break;
					case GameDataManager.EventType.Raid:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().stamina;
						break;
					default:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().stamina;
						break;
					}
					break;
				}
				//スタミナ不足ポップアップ
				PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(() =>{return;},stamina);
			}
			else
			{
				//ポップアップ生成
				GameObject pop = PhotonSingleton<BattleLobbyManager>.Instance.MakePopupObject(Singleton<BattleLobbyObject>.Instance.PopupMid02,Singleton<GameUIManager>.Instance.Canvas.transform);
				PopupObjects com = pop.GetComponent<PopupObjects>();
				com.titleText.text = "確認";
				com.detailText.text = "クエストを開始しますか？";
				//ポジティブボタン
				com.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(pop).Subscribe(_ => {
					//選択中は他のボタン選択できないようにする
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					//自動再生中だったらクエストリングを削除
					if(Singleton<BattleLobbyObject>.Instance.nowRingObj != null){
						Destroy(Singleton<BattleLobbyObject>.Instance.nowRingObj);
					}
					// Confirm starts BattleStart by name and destroys the popup after its close
					// animation; isDown stays raised here and BattleStart lowers it.
					StartCoroutine("BattleStart");
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						//オブジェクトを削除
						Destroy(pop);
					});
				}).AddTo(pop);
				//ネガティブボタン
				com.negativeBtn.OnClickAsObservable().First().TakeUntilDestroy(pop).Subscribe(_ => {
					//選択中は他のボタン選択できないようにする
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					// Cancel and back both remove the back event, block the back button during the
					// close animation and lower isDown afterwards.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						//バックしたのでバックを許可する
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						//選択中フラグを解除して選択できるようにする
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						//オブジェクトを削除
						Destroy(pop);
					});
				}).AddTo(pop);
				//バックボタン処理
				Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
					//選択中は他のボタン選択できないようにする
					Singleton<LobbyButtonManager>.Instance.isDown = true;
					Singleton<BackButtonManager>.Instance.SetEneble(false);

					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
						//バックしたのでバックを許可する
						Singleton<BackButtonManager>.Instance.SetEneble(true);
						//選択中フラグを解除して選択できるようにする
						Singleton<LobbyButtonManager>.Instance.isDown = false;
						//オブジェクトを削除
						Destroy(pop);
					});
				});
			}
		}

		/// <summary>
		/// Repeats the lobby checks at the moment of start because room state can change while the
		/// confirmation popup is open, then marks the room as in battle and sends the game start.
		/// </summary>
		public IEnumerator BattleStart()
		{
			int cnt = 0;
			foreach(PhotonPlayer p in PhotonNetwork.otherPlayers)
			{
				// Same rule as the update loop: every other player must have READY equal to the
				// string "1".
				if(p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] != null && p.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)].ToString() == "1")
				{
					++cnt;
				}
			}
			//リーダー以外の準備完了した人数から、準備完了したプレイヤーを引いた数を確認
			if(cnt < PhotonNetwork.otherPlayers.Length)
			{
				Singleton<LobbyButtonManager>.Instance.isDown = false;
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeSmallOneButtonPopup("確認",
					"準備完了ではないユーザーがいます。",
					() => {},false);
				yield break;
			}
			Hashtable roomHash =  PhotonNetwork.room.customProperties;
			// The flag is lowered before the remaining checks so a failure leaves the lobby
			// usable; it is raised again only when the start goes ahead.
			Singleton<LobbyButtonManager>.Instance.isDown = false;
			//スタミナが減るのでスタミナのチェック
			if(PhotonSingleton<BattleLobbyManager>.Instance.StaminaEmpty())
			{
				int stamina = 0;

				switch(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties)){
				case GameDataManager.QuestType.MULTIQUEST:
					stamina = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().stamina;
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties)){
					case GameDataManager.EventType.GuildRaid:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().stamina;
						break;
					case GameDataManager.EventType.Raid:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().stamina;
						break;
					default:
						stamina = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().stamina;
						break;
					}
					break;
				}
				PhotonSingleton<BattleLobbyManager>.Instance.MakeStaminaEmptyPopup(() =>{return;},stamina);
				yield break;
			}
			if(!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuest())
			{
				MakeTelopBase("クエストの条件を満たしていません。");
				yield break;
			}
			// GuildRaid failures here use InstanceEventEndPopup for both checks, while the other
			// types use the same popups as MakeBattleStartWindow.
			if(lobbyStr.GetRoomQuestType(roomHash) == GameDataManager.QuestType.EVENTMULTIQUEST)
			{

				switch(lobbyStr.GetRoomEventType(roomHash))
				{
				case GameDataManager.EventType.GuildRaid:
						//最後に出撃して出来るかチェック
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.InstanceEventEndPopup();
							yield break;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
							PhotonSingleton<BattleLobbyManager>.Instance.InstanceEventEndPopup();
							yield break;
						}
						break;
					case GameDataManager.EventType.Raid:
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							yield break;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
							PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup();
							yield break;
						}
						break;
					case GameDataManager.EventType.SmallRaid:
						if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							yield break;
						}
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
							PhotonSingleton<BattleLobbyManager>.Instance.MakeSmallRaidEventEndPopup();
							yield break;
						}
						break;
					default:
						//最後に出撃して出来るかチェック
						if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))){
							//時間終了のポップアップを出す
							PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
							yield break;
						}
						break;
					}
			}
			//ここまで来たらローディングを起動
			Singleton<LobbyButtonManager>.Instance.isDown = true;
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			// Unit movement is stopped and the room STATUS property set to Battle before the game
			// start is sent.
			PhotonSingleton<BattleLobbyManager>.Instance.notMoveUnit = true;
			PhotonSingleton<BattleLobbyManager>.Instance.isMovePlayer = false;
			Hashtable hash =  PhotonNetwork.room.customProperties;
			hash[lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.STATUS)] = RoomStatus.Battle;
			PhotonNetwork.room.SetCustomProperties(hash);
			//カスタムプロパティのデータを更新させる為に若干待機
			yield return new WaitForSeconds(2);
			// Sent only after the two-second wait, so the status property change has time to reach
			// the other clients first.
			PhotonSingleton<BattleLobbyManager>.Instance.SendGameStart();
		}
		public IEnumerator SetReady()
		{
			// Waits one frame, then toggles: a READY of "0" runs the ready checks and
			// SetPlayerReady, and any other value cancels with ResetPlayerReady(true).
			yield return 0;
			Hashtable roomHash =  PhotonNetwork.room.customProperties;
			if(PhotonNetwork.player.customProperties[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)].ToString() == "0")
			{
				// The checks match MakeBattleStartWindow without stamina; each failure lowers
				// isDown before leaving.
				if(!Singleton<BattleLobbyDataManager>.Instance.CheckUseBonusItem())
				{
					MakeTelopBase(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemCancelString(),true);
					Singleton<QuestAssistItemController>.Instance.SetLockItemFlag(Singleton<BattleLobbyDataManager>.Instance.GetBonusItemLockFlag());
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					yield break;
				}
				if(!Singleton<BattleLobbyDataManager>.Instance.CheckReleaseQuest())
				{
					MakeTelopBase("クエストの条件を満たしていません。");
					Singleton<LobbyButtonManager>.Instance.isDown = false;
					yield break;
				}
				if(lobbyStr.GetRoomQuestType(roomHash) == GameDataManager.QuestType.EVENTMULTIQUEST)
				{
					switch(lobbyStr.GetRoomEventType(roomHash))
					{
						case GameDataManager.EventType.GuildRaid:
							//最後に出撃して出来るかチェック
							if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
								//時間終了のポップアップを出す
								PhotonSingleton<BattleLobbyManager>.Instance.InstanceEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
								PhotonSingleton<BattleLobbyManager>.Instance.InstanceEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							break;
						case GameDataManager.EventType.Raid:
							if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
								//時間終了のポップアップを出す
								PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
								PhotonSingleton<BattleLobbyManager>.Instance.MakeRaidEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							break;
						case GameDataManager.EventType.SmallRaid:
							if(!EventTimeManager.CheckRaidEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
								//時間終了のポップアップを出す
								PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
								PhotonSingleton<BattleLobbyManager>.Instance.MakeSmallRaidEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							break;
						default:
							//最後に出撃して出来るかチェック
							if(!EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))){
								//時間終了のポップアップを出す
								PhotonSingleton<BattleLobbyManager>.Instance.MakeEventEndPopup();
								Singleton<LobbyButtonManager>.Instance.isDown = false;
								yield break;
							}
							break;
						}
				}
				SetPlayerReady();
			}
			else
			{
				ResetPlayerReady(true);
			}
			// Reached after ready or cancel to release the flag set by the ready button.
			Singleton<LobbyButtonManager>.Instance.isDown = false;
		}
		//テロップを生成する処理
		public void MakeTelopBase(string telop,bool isRed = false){
			GameObject telopBase = Instantiate(Singleton<BattleLobbyObject>.Instance.TelopBase);
			RectTransform rect = telopBase.GetComponent<RectTransform>();
			// Sibling index 0 is applied again after parenting, so the new telop becomes the first
			// child of TelopParent; it is also added to the shared TelopList.
			rect.SetSiblingIndex(0);
			rect.SetParent(TelopParent.transform);
			rect.localScale = Vector3.one;
			rect.localPosition = Vector3.zero;
			rect.sizeDelta = Vector2.zero;
			rect.SetSiblingIndex(0);
			TelopBaseController com = telopBase.GetComponent<TelopBaseController>();
			com.TelopText.text = telop;
			// Init runs as a coroutine on this component, so it stops if this lobby object is
			// destroyed.
			StartCoroutine( com.Init());
			if(isRed)
			{
				com.TelopText.color = Color.red;
			}
			Singleton<BattleLobbyDataManager>.Instance.TelopList.Add(telopBase);

		}
				//参加する時の処理
		public void SetPlayerReady()
		{
			// Locks the ready button for DelayTime seconds, marks ready in the manager, sends the
			// ready message and writes READY "1" into the local player's properties.
			IsReadyDelay = true;
			StartCoroutine ("Delay");
			PhotonSingleton<BattleLobbyManager>.Instance.IsReady = true;
			PhotonSingleton<BattleLobbyManager>.Instance.SendReady(true);
			Hashtable hash = PhotonNetwork.player.customProperties;
			hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] = "1";
			PhotonNetwork.player.SetCustomProperties(hash);
			// The button label switches to the cancel text; ResetPlayerReady switches it back.
			ReadyBtn.transform.FindChild("Text").GetComponent<Text>().text = "準備解除";
		}
		//備備の解除までに一定時間ロックする
		private IEnumerator Delay()
		{
			yield return new WaitForSeconds(DelayTime);
			IsReadyDelay = false;
		}		
		//参加解除の処理
		public void ResetPlayerReady (bool isSE)
		{
			// isSE controls only the ready message; the READY property is set to "0" and the label
			// reset in every case.
			if(isSE){
				PhotonSingleton<BattleLobbyManager>.Instance.SendReady(false);
			}
			Hashtable hash =  PhotonNetwork.player.customProperties;
			hash[lobbyStr.GetPlayerPropaty(LobbyString.PLAYER_PROPATY.READY)] = "0";
			PhotonNetwork.player.SetCustomProperties(hash);
			ReadyBtn.transform.FindChild("Text").GetComponent<Text>().text = "準備完了";
			PhotonSingleton<BattleLobbyManager>.Instance.IsReady = false;
		}
		//ルーム情報を表示する
		public void SetRoomInfo()
		{
			// The room name scrolls when longer than seven characters; the limit text shows the
			// rank only when the limit switch is on, and the password text reports only whether
			// one is set.
			if(!PhotonNetwork.inRoom)
			{
				return;
			}
			SetRoomNameText(lobbyStr.GetRoomName(PhotonNetwork.room.customProperties));
			if(lobbyStr.GetRoomLimitRankSwitch(PhotonNetwork.room.customProperties))
			{
				MRLimitText.text = lobbyStr.GetRoomLimitRank(PhotonNetwork.room.customProperties).ToString();
			}
			else
			{
				MRLimitText.text = "なし";
			}
			if(lobbyStr.GetRoomPassward(PhotonNetwork.room.customProperties) != string.Empty)
			{
				PasswardText.text = "有";
			}
			else
			{
				PasswardText.text = "無";
			}
		}
		//クエスト情報を表示する
		public void SetQuestInfo()
		{
			if(!PhotonNetwork.inRoom)
			{
				return;
			}
			// Each quest type selects its panel, background colour, remaining-time text and
			// required light value; a required_light of 0 shows "-".
			switch(lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties))
			{
				case GameDataManager.QuestType.MULTIQUEST:
					MultiObj.SetActive(true);
					EventObj.SetActive(false);
					GuildRaidObj.SetActive(false);
					// Regular multi quests have no time limit: any EventTimeController and UniRx
					// update or destroy trigger components on the remaining-time object are
					// removed before the unlimited text is written.
					EventRemainTimeObj.SetActive(false);
					EventRemainTimeObj.SetActive(true);
					if(EventRemainTimeObj.GetComponent<EventTimeController>()){
						Destroy(EventRemainTimeObj.GetComponent<EventTimeController>());
					}
					if(EventRemainTimeObj.GetComponent<ObservableUpdateTrigger>()){
						Destroy(EventRemainTimeObj.GetComponent<ObservableUpdateTrigger>());
					}
					if(EventRemainTimeObj.GetComponent<ObservableDestroyTrigger>()){
						Destroy(EventRemainTimeObj.GetComponent<ObservableDestroyTrigger>());
					}
					EventRemainTimeText.text = "無制限";
					SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().name);
					QuestBaseImage.color = new Color32(200, 140, 70, 255);
				if(Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_light != 0){
					SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetMultiQuestDataModel().required_light.ToString();
				}else{
					SynthesisValueText.text = "-";
				}
					break;
					
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					switch(lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties))
					{
						case GameDataManager.EventType.GuildRaid:
							// The remaining-time object is turned off and on before SetTime is
							// called; an event outside its time window shows zero seconds instead.
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(false);
							RaidObj.SetActive(false);
							GuildRaidObj.SetActive(true);
							QuestBaseImage.color = new Color32(130, 40, 40, 255);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().dimension_id,GameDataManager.EventType.GuildRaid, EventRemainTimeObj, EventRemainTimeText);
							}
							else{
									EventRemainTimeText.text = "0秒";
							}
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().name);
							if(Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetDimensionQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
						case GameDataManager.EventType.Raid:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(false);
							RaidObj.SetActive(true);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(130, 40, 40, 255);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().event_id,GameDataManager.EventType.Raid, EventRemainTimeObj, EventRemainTimeText);
							}
							else{
								EventRemainTimeText.text = "0秒";
							}
							// Raid rooms set the quest name but leave SynthesisValueText as it
							// was.
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetRaidMultiQuestDataModel().name);
							break;
						case GameDataManager.EventType.Normal:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(true);
							RaidObj.SetActive(false);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(120, 60, 160, 255);
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.Normal)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.Normal,EventRemainTimeObj, EventRemainTimeText);
							}
							else{
								EventRemainTimeText.text = "0秒";
							}
							if(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
						case GameDataManager.EventType.CollectionAchievement:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(true);
							RaidObj.SetActive(false);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(120, 60, 160, 255);
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.CollectionAchievement)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.CollectionAchievement,EventRemainTimeObj, EventRemainTimeText);
							}
							else{
									EventRemainTimeText.text = "0秒";
							}
							if(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
						case GameDataManager.EventType.CollectionChange:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(true);
							RaidObj.SetActive(false);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(120, 60, 160, 255);
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.CollectionChange)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.CollectionChange,EventRemainTimeObj, EventRemainTimeText);
							}
							else{
								EventRemainTimeText.text = "0秒";
							}
							if(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
						case GameDataManager.EventType.Challenge:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(true);
							RaidObj.SetActive(false);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(120, 60, 160, 255);
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.Challenge)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.Challenge, EventRemainTimeObj, EventRemainTimeText);
							}
							else{
									EventRemainTimeText.text = "0秒";
							}
							if(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
						case GameDataManager.EventType.SmallRaid:
							EventRemainTimeObj.SetActive(false);
							EventRemainTimeObj.SetActive(true);
							MultiObj.SetActive(false);
							EventObj.SetActive(false);
							RaidObj.SetActive(true);
							GuildRaidObj.SetActive(false);
							QuestBaseImage.color = new Color32(130, 40, 40, 255);
							// クエスト残り時間表示
							if(EventTimeManager.CheckEventTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid)){
								EventTimeManager.SetTime(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().event_id,GameDataManager.EventType.SmallRaid, EventRemainTimeObj, EventRemainTimeText);
							}
							else{
									EventRemainTimeText.text = "0秒";
							}
							SetQuestNameText(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().name);
							if(Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light != 0){
								SynthesisValueText.text = Singleton<BattleLobbyDataManager>.Instance.GetEventMultiQuestDataModel().required_light.ToString();
							}else{
								SynthesisValueText.text = "-";
							}
							break;
					}
					break;
			}
		}
		private void SetQuestNameText(string Text)
		{
			// An unchanged name leaves a running scroll as it is; a new name stops the scroll,
			// resets the position to x 10 and scrolls only past maxLength characters, so a
			// nine-character name scrolls and an eight-character one does not.
			if(QuestNameText.text == Text)
			{
				QuestNameText.text = Text;
			}
			else
			{
				StopCoroutine("TextMoveCoroutine");
				QuestNameText.text = Text;
				QuestNameText.transform.localPosition = new Vector3(10, -9, 0);
				if(QuestNameText.text.Length > maxLength)
				{
					StartCoroutine("TextMoveCoroutine");	
				}
			}
		}
		private IEnumerator TextMoveCoroutine()
		{
			// After the first delay the text moves left each frame by speed divided by the target
			// frame rate; at 30 frames that is about 0.67 units. Past the negative of 10 + text
			// width + extra, such as -220 for a 200-wide text, it jumps back to x 10 and waits
			// again.
			yield return new WaitForSeconds(delay);
			float def = 10;
			float total = (def + QuestNameText.GetComponent<RectTransform>().sizeDelta.x + extra) * -1;
			while(true)
			{
				if (IsStop)
				{
					break;
				}
				if(QuestNameText.transform.localPosition.x <= total)
				{
					QuestNameText.transform.localPosition = new Vector3(def, QuestNameText.transform.localPosition.y, 0);
					yield return new WaitForSeconds(delay);
					continue;
				}
				QuestNameText.transform.localPosition = new Vector3(QuestNameText.transform.localPosition.x - speed/Application.targetFrameRate, QuestNameText.transform.localPosition.y, 0);
				yield return 0;
			}
		}
		private void SetRoomNameText(string Text)
		{
			// Same as SetQuestNameText, with a fixed limit of seven characters and
			// RoomNameTextMoveCoroutine.
			if(RoomNameText.text == Text)
			{
				RoomNameText.text = Text;
			}
			else
			{
				StopCoroutine("RoomNameTextMoveCoroutine");
				RoomNameText.text = Text;
				RoomNameText.transform.localPosition = new Vector3(10, -9, 0);
				if(RoomNameText.text.Length > 7)
				{
					StartCoroutine("RoomNameTextMoveCoroutine");	
				}
			}
		}
		private IEnumerator RoomNameTextMoveCoroutine()
		{
			// Same scrolling loop as TextMoveCoroutine, applied to the room name text.
			yield return new WaitForSeconds(delay);
			float def = 10;
			float total = (def + RoomNameText.GetComponent<RectTransform>().sizeDelta.x + extra) * -1;
			while(true)
			{
				if (IsStop)
				{
					break;
				}
				if(RoomNameText.transform.localPosition.x <= total)
				{
					RoomNameText.transform.localPosition = new Vector3(def, RoomNameText.transform.localPosition.y, 0);
					yield return new WaitForSeconds(delay);
					continue;
				}
				RoomNameText.transform.localPosition = new Vector3(RoomNameText.transform.localPosition.x - speed/Application.targetFrameRate, RoomNameText.transform.localPosition.y, 0);
				yield return 0;
			}
		}
		/// <summary>
		/// Publishes the user ids of the room's players as one comma-separated string under
		/// USER_IDS; the table sent holds only that key.
		/// </summary>
		public void SetRoomInUserIds(){
			if (!PhotonNetwork.inRoom ||
				PhotonNetwork.room == null ||
				!PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.QUEST_TYPE)) ||
				!PhotonNetwork.room.customProperties.ContainsKey (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.EVENT_TYPE)))
			{
				return;
			}
			string sendUserIds = string.Empty;
			List<int> plist = Singleton<BattleLobbyDataManager>.Instance.AddPlayerID();
			for (int i = 0; i < plist.Count; i++) {
				// Ids with no PhotonPlayer are skipped; entry 0 is written without a separator and
				// later ones with a leading comma, so user ids 10, 20 and 30 give "10,20,30".
				if (Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(plist [i]) == null) {
					continue;
				}
				if (i == 0) {
					sendUserIds = lobbyStr.GetPlayerUserID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(plist [i]).customProperties).ToString();
				} else {
					sendUserIds += "," + lobbyStr.GetPlayerUserID(Singleton<BattleLobbyDataManager>.Instance.GetPhotonPlayer(plist [i]).customProperties);
				}
			}
			Hashtable hash = new Hashtable ();
			hash.Add (lobbyStr.GetRoomPropaty(LobbyString.ROOM_PROPATY.USER_IDS), sendUserIds);
			PhotonNetwork.room.SetCustomProperties (hash);
		}
	}
}
