/*
 * Runs the battle HUD as a scene singleton. It keeps one status panel per party member, keyed by
 * Photon view ID, plus a recycled pool of floating damage numbers and several modal popups. HP,
 * break, cooldown, chat, hate and timer updates are passed on to the sub-controllers assigned in
 * the inspector. SetUserData must be called for each party actor before SetPartyUnit, which sorts
 * the actors by player number, gives the local actor slot 0 and fills PlayerStatus; later per-unit
 * calls look panels up there by view ID. The popups pause the game by setting Time.timeScale to 0,
 * share the popButton flag to ignore repeat presses, and register a back-button handler with
 * BackButtonManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;



namespace Battle
{
	/// <summary>
	/// UIの管理用クラス
	/// </summary>
	public class BattleUIController : Singleton<BattleUIController>
	{
		/// <summary>パーティメンバー地情報</summary>
		private Dictionary<int, UnitStatusUI> PlayerStatus = new Dictionary<int, UnitStatusUI>();
        /// <summary>ジョブボタンテクスチャ</summary>
        private Dictionary<int, Texture> JobButtonTexture = new Dictionary<int, Texture>();
        /// <summary>レンジャーの特殊ジョブボタンテクスチャ</summary>
        private Texture RangerSpJobTexture;
        /// <summary>味方プレイヤーのActor一覧</summary>
        private ICollection<Actor> AllPlayerActor;
		/// <summary>ユニットのHP,MPUI</summary>
		public UnitStatusUI[] unitStatusUI;
		/// <summary>ダメージ表示</summary>
		private List<GameObject> Label = new List<GameObject>();

		/// <summary>
		/// Local y position for each panel slot, indexed 0 to 3 with slot 0 for the leader.
		/// SetPartyUnit indexes it by slot, SetChangePlayerUnit by GetPlayerNum and
		/// InitialAllyUIPosition by enumeration order, so the party holds at most four members.
		/// </summary>
		private float[] unitUIPosition = new float[] { 0.0f, -95.0f, -189.0f, -283.0f };

		/// <summary>プレイヤーごとの画面外アイコン種別</summary>
		private OutCameraUIController.SPRITE_TYPE[] OutCamera = new OutCameraUIController.SPRITE_TYPE[]
		{
			OutCameraUIController.SPRITE_TYPE.P1,
			OutCameraUIController.SPRITE_TYPE.P2,
			OutCameraUIController.SPRITE_TYPE.P3,
			OutCameraUIController.SPRITE_TYPE.P4
		};

		/// <summary>カメラ外のターゲットアイコン</summary>
		public GameObject EnemyTargetIconPrefab;
		/// <summary>
		/// Icon placed over the focused ally by SetAllyTargetIcon; SetEnemyTargetIcon uses
		/// EnemyTargetIconPrefab for the same controller call with the enemy flag.
		/// </summary>
		public GameObject AllyTargetIconPrefab;
		/// <summary>ダメージ表示のオブジェクト</summary>
		public GameObject DamageTextPrefab;
		/// <summary>アニメーションのないダメージ表示のオブジェクト</summary>
		public GameObject DamageTextLightPrefab;
		/// <summary>ダメージ表示の親オブジェクト</summary>
		public GameObject DamageLabelsParent;
		/// <summary>アーチャーのターゲットアイコンプレファブ</summary>
		public GameObject ArcherTargetIconPrefab;
		/// <summary>コンティニュー画面のプレファブ</summary>
		public GameObject ContinuPrefab;

		/// <summary>プレイしているユーザー保管用</summary>
		private List<PlayerSet> playerSet = new List<PlayerSet>();

		/// <summary>
		/// Pairs an actor with its zero-based player number. SetUserData creates these entries and
		/// SetPartyUnit sorts them by num.
		/// </summary>
		public struct PlayerSet
		{
			/// <summary>
			/// Zero-based: a PlayerNumbers value of 3 is stored as 2, and that value indexes
			/// OutCamera and names the player in multiplayer.
			/// </summary>
			public int num;
			/// <summary>
			/// Read for view ID, status, UserID (through an AllyActor cast) and ult charge while
			/// SetPartyUnit builds the panels.
			/// </summary>
			public Actor actor;
		}

		/// <summary> バトルパラメータクラス </summary>
		public BattleParams BattleParamsObj;
		/// <summary> 時間管理用オブジェクト </summary>
		public TimeCount TimeCountObj;
		/// <summary> はみ出たキャラアイコンのクラス</summary>
		public OutCameraUIController OutCameraUIControllerObj;
		/// <summary> メニューを開くボタン</summary>
		public Button MenuButton;
		/// <summary> バトルメニュークラス</summary>
		public BattleMenuController BattleMenuObj;
		/// <summary> ユニットのステータスゲージ</summary>
		public StatusGaugeController StatusGaugeObj;
		/// <summary> ボスのステータス管理用</summary>
		public BossUIController BossUIControllerObj;
		/// <summary> クールタイム管理用</summary>
		public CooldownUIController CooldownUIObj;
		/// <summary> 報酬管理用</summary>
		public GetItemInfoController GetItemInfoObj;
		/// <summary> ハート確認管理</summary>
		public CalleNixController CallenixObj;
		/// <summary> チャット管理クラス</summary>
		public QuickChatController QuickChatObj;
		/// <summary> チャット管理クラス</summary>
		public ChatMoveController ChatMoveObj;
		/// <summary> ヘイトアイコン</summary>
		public HateIconController HateIconObj;
		/// <summary> 弱点アイコン</summary>
		public WeakIconController WeakIconObj;
		/// <summary> テロップ</summary>
		public TelopInfoController TelopInfoObj;
		/// <summary> 自動ボタン</summary>
		public AutoBattleButton AutoBattleButtonObj;
		/// <summary> エディターの移動追従クラス</summary>
		public UserMovementEditorInput MoveEditorObj;
		/// <summary> モバイルの移動追従クラス</summary>
		public UserMovementMobileInput MoveMobileObj;
		/// <summary> フェードアウトイメージ</summary>
		public GameObject FadeoutImage;
		/// <summary> UIコントローラー</summary>
		public GameObject UIControllerObj;
		/// <summary> UIの親</summary>
		public GameObject PopupParent;
		/// <summary> エフェクトコントローラ</summary>
		public CanvasGroup EffectObj;
		/// <summary> ターゲット変更ボタン</summary>
		public Button TargetChangeButton;

        /// <summary> 練習場リセットボタン</summary>
        public Button TrainingResetButton;

        /// <summary>敗北時プレイヤー死亡ポップアップ</summary>
        public GameObject LosePOPPrefab;
		/// <summary>カットストーリーポップアップ小</summary>
		public GameObject BtPopup01Small;
		/// <summary>動画ポップアッププレファブ</summary>
		public GameObject JobMoviePOP;
		/// <summary>カットストーリーポップアップ</summary>
		public GameObject BtPopup02Medium;
		/// <summary>チャット用ジョブ</summary>
		private List<Job> tutorialJob = new List<Job>();
		/// <summary>チャット用ジョブ</summary>
		private List<Job> popJob = new List<Job>();
		/// <summary>チャットテキスト</summary>
		private readonly string[] chatText = new string[]{
			"よろしくね！",
			"ありがとう！",
			"了解！",
			"ナイス！",
			"気をつけて！",
			"部位狙おう！",
			"奥義いくよ！",
			"ごめんなさい！",
			"イヤです！",
			"後ろに下がろう！",
			"集まって！",
			"回復おねがい！",
			"援護おねがい！"
		};

		/// <summary>ギミック効果用プレハブ</summary>
		public GameObject GimmickInfoPrefab;
		/// <summary>ギミック効果用フリッパーの親オブジェクト</summary>
		public GameObject GimmickInfoObj;

		/// <summary>火力測定用</summary>
		public bool debugFlag;

		/// <summary> キャラアイコンのオブジェクトのカメラ追従のターゲットを示す用 </summary>
		private TargetIconController targetIconController;
		/// <summary> ターゲット画像切り替え時に一致したら閉じるようにしていた名残</summary>
		private int prevTargetID;

		/// <summary> バトルが終了時（表示系）</summary>
		private bool battleClear;

        /// <summary> プレイヤーが初めて死んだかどうか</summary>
        private bool  firstPlayerDie = false;

		/// <summary> ギミック情報のサイズ確認用</summary>
		private GameObject gimmickSizeCheck;

		/// <summary>
		/// Applied as the localScale of the measuring instance that GetGimmickWidth creates.
		/// </summary>
		private Vector3 gimmickeffectposi = new Vector3(0, -1000, 0);

		/// <summary>情報ウィンドウの表示系</summary>
		private void Awake()
		{
			// Without a menu button the rest of Awake is skipped too: the training reset
			// subscription and the pre-built damage label pool.
			if (MenuButton == null)
			{
				return;
			}

			// Clicks count only with fewer than two touches and Escape not held. First().Repeat()
			// takes one click and then resubscribes, so each accepted click is handled once.
			MenuButton.OnClickAsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
					{
					// CloseMenu sets battleClear, after which menu clicks no longer open the
					// battle menu.
					if (!battleClear)
					{
						BattleMenuObj.OpenMenu();
					}
					});

            // TrainingResetButton must be assigned whenever MenuButton is, because it is
            // subscribed without a null check.
            TrainingResetButton.OnClickAsObservable()
            .Subscribe(_ => {
                // Delegates the reset to the TrainingManager singleton; SetPartyUnit shows this
                // button only in training mode.
                Singleton<TrainingManager>.Instance.ResetPosition();
            });

            // Pre-builds 20 labels, which matches the limit in InstansDamagiLabel. Every later
            // label request therefore recycles the oldest one, and the prefab chosen here
            // (animated or light, by the current preference) is the kind that gets reused.
            for (int i = 0; i < 20; i++)
			{
				// Each pre-built label gets empty text and is placed from the world origin through
				// Camera.main, so a main camera must exist at Awake.
				InstansDamagiLabel(string.Empty, Vector2.zero);
			}
		}

        /// <summary>
        /// ゲームスタート処理
        /// </summary>
        private void Start()
        {
            // Caches the canvas RectTransform; GetCanvasSize fills it lazily if it is called
            // before Start.
            if (UIControllerObj != null)
            {
                canvasRect = UIControllerObj.GetComponent<RectTransform>();
            }
        }

        /// <summary>プレイヤーが初めて死んだかどうか取得</summary>
        public bool GetfirstPlayerDie()
        {
            return firstPlayerDie;
        }

        /// <summary>
        /// True once the job's tutorial movie link has been opened from JobTutorialMoviePOP in this
        /// battle.
        /// </summary>
        public bool GetJobTutorial(Job job)
        {
            return tutorialJob.Contains(job);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes by callers affect GetJobTutorial.
        /// </summary>
        public List<Job> GetJobTutorialList()
        {
            return tutorialJob;
        }

        /// <summary>
        /// Jobs for which the movie popup has already been offered in this battle;
        /// SetChangePlayerUnit uses it to offer each job at most once.
        /// </summary>
        public List<Job> GetJobPopupList()
        {
            return popJob;
        }

        /// <summary>
        /// Canvas root transform; its sizeDelta is used as the canvas size when damage labels and
        /// gimmick info are placed.
        /// </summary>
        private RectTransform canvasRect;

        /// <summary>キャンバスのサイズを取得する</summary>
        public Vector2 GetCanvasSize()
        {
            // Covers calls made before Start, such as the labels built in Awake; UIControllerObj
            // must be assigned.
            if (canvasRect == null)
            {
                canvasRect = UIControllerObj.GetComponent<RectTransform>();
            }

            // sizeDelta, not the rendered rect, is treated as the canvas size in pixels.
            return canvasRect.sizeDelta;
        }
        /// <summary>
        /// 破棄時に保持している参照を解放する
        /// </summary>
        protected override void OnDestroy()
        {
			// Empties the dictionaries and lists and drops the scene references this singleton
			// holds, before the base Singleton teardown.
			PlayerStatus.Clear();
            JobButtonTexture.Clear();
			Label.Clear();

            unitStatusUI = null;
			EnemyTargetIconPrefab = null;
            AllyTargetIconPrefab = null;
			DamageTextPrefab = null;
            DamageTextLightPrefab = null;
			DamageLabelsParent = null;
            ArcherTargetIconPrefab = null;
			ContinuPrefab = null;
			BattleParamsObj = null;
                        TimeCountObj = null;
                        OutCameraUIControllerObj = null;
            MenuButton = null;
                        BattleMenuObj = null;
                        StatusGaugeObj = null;
                        BossUIControllerObj = null;
			CooldownUIObj = null;
                        targetIconController = null;
                        GetItemInfoObj = null;
                        CallenixObj = null;
                        QuickChatObj = null;
                        ChatMoveObj = null;
                        HateIconObj = null;
                        WeakIconObj = null;
                        TelopInfoObj = null;
                        AutoBattleButtonObj = null;
                        MoveEditorObj = null;
                        MoveMobileObj = null;
                        FadeoutImage = null;
                        UIControllerObj = null;
                        PopupParent = null;
                        EffectObj = null;
                        TargetChangeButton = null;
                        TrainingResetButton = null;
                        LosePOPPrefab = null;
                        BtPopup01Small = null;
                        JobMoviePOP = null;
                        BtPopup02Medium = null;
			playerSet.Clear();

			// Runs last so the base class tears down after the references are released.
			base.OnDestroy();
		}

		/// <summary>
		/// ユーザー情報を設定
		/// </summary>
		/// <param name="actor">パーティーメンバーの情報</param>
		public void SetUserData(Actor actor)
		{
			var tempPlayerSet = new PlayerSet();
			// PlayerNumbers maps a view ID to a one-based player number, so player 3 is stored as
			// num 2.
			tempPlayerSet.num = PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[actor.photonView.viewID] - 1;
			tempPlayerSet.actor = actor;

			// Duplicates are not filtered. A second entry for the same non-leader actor makes
			// PlayerStatus.Add in SetPartyUnit throw on the repeated view ID.
			playerSet.Add(tempPlayerSet);
		}

		/// <summary>
		/// パーティーメンバー全員のUIを初期化し状態を入れる
		/// </summary>
		public void SetPartyUnit()
		{
            // Reset per party setup so the unit-ownership popup in SetChangePlayerUnit can appear
            // once in this battle.
            this.firstPlayerDie = false;

            // プレイヤーセットを番号順に並び替え
            playerSet.Sort((a, b) => a.num - b.num);
			// Next free panel slot. The local actor takes slot 0, and the other members take 1, 2,
			// 3 in sorted player-number order.
			int index = 0;

			// Target change and training reset buttons are shown exclusively: one when training,
			// the other otherwise.
			TargetChangeButton.gameObject.SetActive(!PhotonSingleton<BattleManager>.Instance.IsTrainingMode);
            TrainingResetButton.gameObject.SetActive(PhotonSingleton<BattleManager>.Instance.IsTrainingMode);

            // リーダーのパーティ状態設定
            // HPゲージの大きさなどを設定
            unitStatusUI[index].transform.localPosition = new Vector3(unitStatusUI[index].transform.localPosition.x, unitUIPosition[index], 0f);
			// Dictionary.Add throws on a key that is already present, so this setup expects
			// PlayerStatus not to hold these view IDs yet.
			PlayerStatus.Add(PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID, unitStatusUI[index]);
            // In the first tutorial battle the leader panel keeps its default player name.
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle1())
            {
                PlayerStatus[PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID].SetPlayerName(Singleton<GameDataManager>.Instance.userData.UserName);
            }
            
            // The cooldown UI shows the local actor's job icon; SetPlayerCommandCooldownList sets
            // it again later.
            CooldownUIObj.SetJobIconImage((int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job);
			// Focus starts on the local actor itself. SetUnitTargetID compares taps against this
			// value to decide between focusing and clearing.
			PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID = PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID;

            // リーダーユニットのUI生成
            if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
            {
                // Solo battles use the slot index (0 for the leader) to choose the off-screen icon
                // type.
                OutCameraUIControllerObj.makeOutCameraUI(OutCamera[index], PhotonSingleton<BattleManager>.Instance.MyActor);
            }
            else
            {
                // Multiplayer uses the player number instead, so player number 3 gets
                // OutCamera[2], the P3 icon, whatever slot it occupies.
                OutCameraUIControllerObj.makeOutCameraUI(OutCamera[PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID] - 1], PhotonSingleton<BattleManager>.Instance.MyActor);
            }

			// The weapon icon is set only when the actor has a nonzero weapon skill ID.
			if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.WeaponSkillID != 0)
			{
				CooldownUIObj.SetWeaponIcon();
			}
			// Non-local members start at slot 1.
			index++;

            // NPCユニットのパーティ状態設定
            for (int i = 0; i < playerSet.Count; i++)
			{
				// The local actor already owns slot 0. The shared setup after this block still
				// runs for every playerSet entry, so the leader panel gets HP and icons only if
				// SetUserData was called for the local actor too.
				if (this.playerSet[i].actor != PhotonSingleton<BattleManager>.Instance.MyActor)
				{
					// For example, the second non-local member gets slot 2 and y position
					// unitUIPosition[2].
					unitStatusUI[index].transform.localPosition = new Vector3(unitStatusUI[index].transform.localPosition.x, unitUIPosition[index], 0f);
					PlayerStatus.Add(playerSet[i].actor.photonView.viewID, unitStatusUI[index]);
					// The display name is looked up by the zero-based player number, not by view
					// ID.
					PlayerStatus[playerSet[i].actor.photonView.viewID].SetPlayerName(PhotonSingleton<BattleSyncDataManager>.Instance.GetPlayerName(playerSet[i].num));

                    if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
                    {
                        // Solo again keys the off-screen icon by slot; for example, slot 1 gets
                        // P2.
                        OutCameraUIControllerObj.makeOutCameraUI(OutCamera[index], playerSet[i].actor);
                    }
                    else
                    {
                        // Multiplayer keys the icon by player number, which matches the sorted
                        // playerSet order rather than slot count.
                        OutCameraUIControllerObj.makeOutCameraUI(OutCamera[playerSet[i].num], playerSet[i].actor);
                    }
				}

                // Tapping a panel calls SetPlayerUnitTargetID with that panel's view ID.
                PlayerStatus[playerSet[i].actor.photonView.viewID].SetViewID(playerSet[i].actor.photonView.viewID, this.SetPlayerUnitTargetID);

                // Sets the unit name from the actor's status; SetPlayerName above holds the user
                // name shown separately.
                PlayerStatus[playerSet[i].actor.photonView.viewID].SetName(playerSet[i].actor.Status.UnitName);
				
				// Maximum HP is passed as both values to initialise the gauge; the next call then
				// applies the real remaining HP and ratio.
				PlayerStatus[playerSet[i].actor.photonView.viewID].InitHP((int)playerSet[i].actor.Status.HP, (int)playerSet[i].actor.Status.HP);
				PlayerStatus[playerSet[i].actor.photonView.viewID].SetHP((int)playerSet[i].actor.Status.RemainHP, playerSet[i].actor.Status.HpRatio);
				// Initialises the delayed red HP bar that SetHPRed later updates.
				PlayerStatus[playerSet[i].actor.photonView.viewID].InitHPRedSlider();
                // Casting to AllyActor requires every playerSet actor to be one. The flag is true
                // when the actor's UserID equals the logged-in user's ID.
                PlayerStatus[playerSet[i].actor.photonView.viewID].Myunit = (((AllyActor)playerSet[i].actor).UserID == Singleton<GameDataManager>.Instance.userData.Id) ? true : false;
                // Binds the panel's buff and debuff display to this view ID.
                PlayerStatus[playerSet[i].actor.photonView.viewID].SetBuffDebuff(playerSet[i].actor.photonView.viewID);
				// Charge as a whole percentage: 30 of a 120 recast time gives 0.25, which becomes
				// 25.
				PlayerStatus[playerSet[i].actor.photonView.viewID].SetUltGauge((int)((playerSet[i].actor.CurrentUltCharge / (float)playerSet[i].actor.UltRecastTime) * 100f));
				// Runs after the HP and gauge setup above.
				PlayerStatus[playerSet[i].actor.photonView.viewID].SetInit();
                // GetChatLogColor goes through GetPlayerNum, which reads PlayerStatus, so the
                // panel must already be registered, as it is above.
                PlayerStatus[playerSet[i].actor.photonView.viewID].SetNameImageColor(GetChatLogColor(playerSet[i].actor.photonView.viewID));
				// Every member other than the local actor is flagged as a computer-controlled
				// unit.
				PlayerStatus[playerSet[i].actor.photonView.viewID].COMUnit = (playerSet[i].actor == PhotonSingleton<BattleManager>.Instance.MyActor) ? false : true;

                // UIのアイコンセットは時間かかるのでコールーチンで回す
                this.SetPlayerFaceImage(playerSet[i].actor.photonView.viewID, playerSet[i].actor);
                // The job icon image is downloaded per member and filled in when the request
                // finishes.
                this.StartCoroutine(this.SetUnitJobIcon(playerSet[i].actor.photonView.viewID, playerSet[i].actor.Status.Job));
                // Started for each member, but GettJobSkillButtonTex skips jobs already requested,
                // so two members with the same job start one download.
                this.StartCoroutine(this.GettJobSkillButtonTex(playerSet[i].actor.Status.Job));

                // The slot counter only advances for members placed in the loop, because the local
                // actor used slot 0.
                if (playerSet[i].actor != PhotonSingleton<BattleManager>.Instance.MyActor)
                {
                    index++;
                }
			}
			
			// Runs after all panels exist, so SetConnectionImage can find the view IDs of users
			// already disconnected.
			if (PhotonSingleton<BattleManager>.Instance.DisconnectUser.Count != 0)
			{
				for (int i = 0; i < PhotonSingleton<BattleManager>.Instance.DisconnectUser.Count ; i++)
				{
					GetConnectPartyIndex(PhotonSingleton<BattleManager>.Instance.DisconnectUser[i], true);
				}
			}
			// Quick chat is initialised in every mode before its visibility is decided below.
			QuickChatObj.Init();

			// クエストのタイプによってクイックチャット使用オフ
			if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType == 1 ||
			    PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType == 2 ||
			    PhotonSingleton<BattleManager>.Instance.IsTrainingMode ||
                PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
			{
				
				// Quest types 1 and 2, training and solo battles hide both quick chat and the
				// heart display.
				QuickChatObj.gameObject.SetActive(false);
				CallenixObj.gameObject.SetActive(false);
			}
			else
			{
				QuickChatObj.gameObject.SetActive(true);
				CallenixObj.gameObject.SetActive(true);
			// While reconnecting the heart display is shown, but the SetActiveHeart step is
			// skipped.
			if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting)
			{
					CallenixObj.SetActiveHeart();
				}
			}
		}

        /// <summary>ジョブチュートリアルを見たかどうか</summary>
        public bool WatchJobTutorial(Job job)
        {
            // ソードジョブは所持してないのでtrueクエストチュートリアルにしておく
            if (job == Job.Swordman)
            {
                // Swordman has no entry to check, so it is always treated as already watched.
                return true;
            }
            // userJob.Data is keyed by the job's int value.
            if (Singleton<GameDataManager>.Instance.userJob.Data.ContainsKey((int)job))
            {
                // watch_movie equal to 1 means watched; any other value means not watched.
                return Singleton<GameDataManager>.Instance.userJob.Data[(int)job].watch_movie == 1 ? true : false;
            }
            // A job with no record counts as unwatched, so switching to it offers the movie popup.
            return false;
        }

		/// <summary>
		/// リーダーユニットの表示を変更する
		/// </summary>
		public void SetChangePlayerUnit(int newPlayer, int prevPlayer)
		{
            // リーダーユニットの操作権クエストチュートリアル
            if (!firstPlayerDie && Singleton<GameDataManager>.Instance.userData.tutoChangePlayer == 0)
            {
                // The first switch in a battle, while tutoChangePlayer is 0, shows the ownership
                // popup first. Its close handler calls this method again, and with firstPlayerDie
                // now true the call goes on to the branch below.
                firstPlayerDie = true;
                CreatePlayerDiePOP(newPlayer, prevPlayer);
            }
            else
            {
                // 初クエストチュートリアル
                if (!WatchJobTutorial(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job) 
                    && !popJob.Contains(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job))
                {
                    // The job is recorded before the popup opens. When JobTutorialMoviePOP calls
                    // back into this method, the job is found in popJob and the panels are swapped
                    // directly.
                    popJob.Add(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job);
                    JobTutorialMoviePOP(newPlayer, prevPlayer);
                }
                else
                {
                    // 見たことがあればジョブチュートリアル見ずにそのままリーダーユニットを入れ替える
                    PlayerStatus[newPlayer].UnitUIMove(0f);
                    PlayerStatus[newPlayer].ChengeUnitType(UnitStatusUI.UIType.MyUnit);
                    PlayerStatus[newPlayer].CreatePlayerChangeEffect();

                    // The previous leader's panel takes the slot of the new leader's player
                    // number. For example, if GetPlayerNum(newPlayer) is 2, it moves to
                    // unitUIPosition[2].
                    PlayerStatus[prevPlayer].UnitUIMove(unitUIPosition[GetPlayerNum(newPlayer)]);
                    PlayerStatus[prevPlayer].ChengeUnitType(UnitStatusUI.UIType.OtherUnit);
                    PlayerStatus[prevPlayer].CreatePlayerChangeEffect();
                }
            }
		}

		/// <summary>
		/// クエスト開始時にUIを位置を整理する
		/// </summary>
		public void InitialAllyUIPosition()
		{
			// Positions follow the order in which PlayerStatus.Values enumerates. The first panel
			// enumerated takes slot 0 and the MyUnit style, and every other one becomes OtherUnit.
			int index = 0;
			foreach (var unit in PlayerStatus.Values)
			{
				unit.UnitUIMove(unitUIPosition[index]);
				if (index == 0)
				{
					unit.ChengeUnitType(UnitStatusUI.UIType.MyUnit);
				}
				else
				{
					unit.ChengeUnitType(UnitStatusUI.UIType.OtherUnit);
				}
				index++;
			}
		}

        /// <summary>
        /// キャラアイコン用の画像をセット
        /// </summary>
        public void SetPlayerFaceImage(int viewID, Actor actor)
        {
            // Indexed first by unit ID and then by skin ID, and cast to Texture2D; a missing key
            // in either index throws.
            PlayerStatus[viewID].SetFaceImage((Texture2D)Singleton<BattleMasterDataManager>.Instance.UnitIcons[actor.Status.UnitID][actor.Status.SkinID]);
        }

        /// <summary>
        /// キャラアイコン用の画像ジョブ画像をセット
        /// </summary>
        private IEnumerator SetUnitJobIcon(int viewID, Job job)
        {
            // The job value is padded to four digits, so job 7 gives "0007" and the path
            // ".../jo0007_mini_tex".
            var job_id = string.Format("{0:D4}", (int)job);
            // Clears the old image so the panel shows nothing while the new icon loads.
            this.PlayerStatus[viewID].SetJobImage(null);

            // The using block disposes the response once the texture has been handed over.
            using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/icon/job_mini/jo" + job_id + "_mini_tex"))
            {
                // Wait until complete
                while (!response.IsDone)
                {
                    // Yields one frame at a time until the request reports completion.
                    yield return 0;
                }

                // as gives null when the loaded asset is not a Texture2D, which leaves the job
                // image empty.
                this.PlayerStatus[viewID].SetJobImage(response.AssetBundle as Texture2D);
            }
        }

        /// <summary>ジョブスキル画像</summary>
        private IEnumerator GettJobSkillButtonTex(Job job)
        {
            //ダウンロードしてたらいらない
            if (JobButtonTexture.ContainsKey((int)job))
            {
                // A key, even with a null value, means the download was already started.
                yield break;
            }
            // A null placeholder is stored before loading, so a second coroutine for the same job
            // exits above and GetJobButtonTex returns null until the texture arrives.
            JobButtonTexture.Add((int)job, null);

            var job_id = string.Format("{0:D4}", (int)job);

            // Uses the battle-sized job icon path, built the same way as the mini icon path.
            using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/icon/job_battle/jo" + job_id + "_battle_tex"))
            {
                // Wait until complete
                while (!response.IsDone)
                {
                    yield return 0;
                }

                // Replaces the placeholder with the loaded texture, or with null if the asset is
                // not a Texture2D.
                JobButtonTexture[(int)job] = response.AssetBundle as Texture2D;
            }

            // レンジャーは特殊ボタンの画像も取得する
            if (job == Job.Ranger)
            {
                // Ranger also loads a second texture for its special button, started only after
                // the main texture has loaded.
                this.StartCoroutine(this.GetRangerSpJobButtonTex(job));
            }
        }

        /// <summary>レンジャーの特殊ジョブスキル画像</summary>
        private IEnumerator GetRangerSpJobButtonTex(Job job)
        {
            // Uses the same four-digit padding as the other job paths.
            var job_id = string.Format("{0:D4}", (int)job);

            // Same folder as the main button texture, with "_01" before the suffix.
            using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/icon/job_battle/jo" + job_id + "_01_battle_tex"))
            {
                // Wait until complete
                while (!response.IsDone)
                {
                    yield return 0;
                }

                // One shared field, so it holds the most recently loaded special texture.
                RangerSpJobTexture = response.AssetBundle as Texture2D;
            }
        }

        /// <summary>ジョブスキルのテクスチャ取得</summary>
        public Texture GetJobButtonTex(int id)
        {
            // Returns null both for jobs never requested and for jobs still loading.
            if (JobButtonTexture.ContainsKey(id))
            {
                return JobButtonTexture[id];
            }
            return null;
        }

        /// <summary>レンジャーの特殊ジョブスキルのテクスチャ取得</summary>
        public Texture GetRangerSpJobTexture()
        {
            // Null until GetRangerSpJobButtonTex has finished.
            return RangerSpJobTexture;
        }

        /// <summary>KVの情報がきていればtrue</summary>
        public bool GetSetUnitDictionary(int key)
        {
            // True once SetPartyUnit has registered a panel for this view ID.
            return PlayerStatus.ContainsKey(key);
        }

        /// <summary>ULTのフリック待機中かどうか</summary>
        public bool GetUltStandby(int viewID)
        {
            // Unknown view IDs, such as enemies, report no ult standby instead of throwing.
            if (!PlayerStatus.ContainsKey(viewID))
            {
                return false;
            }
            // The panel itself tracks whether an ult flick is pending.
            return PlayerStatus[viewID].GetUltFlick();
        }

        /// <summary> パーティメンバーのUIを削除する </summary>
        private void InitPlayerStatusDictionaty()
        {
            // Removes every panel mapping. SetPartyUnit would need this before running again,
            // because it uses Add.
            PlayerStatus.Clear();
        }

		/// <summary>
		/// パーティメンバーのHPを更新
		/// </summary>
		/// <param name="viewID">HPを更新したユニットのviewID</param>
		/// <param name="HPValue">HPの値</param>
		/// <param name="HPRatio">HPの割合</param>
        public void SetHP(int viewID, int HPValue, float HPRatio = 100f, bool BossBreak = true)
		{
			// Party panels update only for registered view IDs, while the gauge and boss calls
			// below receive every view ID.
			if (PlayerStatus.ContainsKey(viewID))
			{
				PlayerStatus[viewID].SetHP(HPValue, HPRatio);
			}

            // パーティメンバーやボスのHPゲージ更新
			StatusGaugeObj.SetHP(viewID, HPRatio, BossBreak);
			// In damage-measurement mode the raw HP number is also written on the gauge.
			if (debugFlag)
			{
				StatusGaugeObj.SetHPText(viewID, HPValue);
			}
			// Passed to the boss UI as well, with the same view ID and the raw HP value.
			BossUIControllerObj.SetHP(viewID, HPRatio, BossBreak, HPValue);
		}

		/// <summary>
		/// パーティメンバーの赤HPを更新
		/// </summary>
		/// <param name="viewID">HPを更新したユニットのviewID</param>
		public void SetHPRed(int viewID)
		{
			// With the UI root hidden, the red bars are not updated at all.
			if (!UIControllerObj.GetActive())
			{
				return;
			}

			if (PlayerStatus.ContainsKey(viewID))
			{
				// Also sent to the gauge and boss UI with the same view ID, whether or not a party
				// panel exists.
				PlayerStatus[viewID].SetHPRed();
			}
			StatusGaugeObj.SetHPRed(viewID);
			BossUIControllerObj.SetHPRed(viewID);
		}

        /// <summary>
        /// ボスのHPゲージ点滅用
        /// </summary>
        public void BossHPHitActive(int viewID)
		{
			// Sets the boss HP gauge active for this view ID, the same call SetEnemyTargetIcon
			// makes.
			BossUIControllerObj.SetBossHPActive(viewID);
		}

		/// <summary>
		/// ゲージの情報が全部取れているかを調べる
		/// </summary>
		public bool GetEndFlag(int viewID)
		{
			// True when either controller reports its gauge data complete; the boss UI is asked
			// only if the status gauge says no.
			bool endflag = false;
			endflag = StatusGaugeObj.GetEndFlag(viewID);
			if (!endflag)
			{
				endflag = BossUIControllerObj.GetEndFlag(viewID);
			}
			return endflag;
		}

		/// <summary>
		/// ボスのブレイクゲージを更新
		/// </summary>
		/// <param name="viewID">ブレイクゲージを更新したユニットのviewID</param>
		/// <param name="BreakRatio">ブレイクゲージの率</param>
		public void SetBreak(int viewID, float BreakRatio)
		{
			// Break ratio goes to both the status gauge and the boss UI.
			StatusGaugeObj.SetBreak(viewID, BreakRatio);
			BossUIControllerObj.SetBreak(viewID, BreakRatio);
		}

		/// <summary>
		/// 雑魚のブレイクゲージの表示
		/// </summary>
		/// <param name="viewID">表示するユニッドのviewID</param>
		/// <param name="isActeve">表示状態指定</param>
		public void SetZakoBreakGaugeActive(int viewID, bool isActeve)
		{
			// Shows or hides the break gauge of a regular enemy on the status gauge only.
			StatusGaugeObj.SetZakoBreakGaugeActive(viewID, isActeve);
		}

		/// <summary>
		/// ボスのブレイクゲージの表示
		/// </summary>
		/// <param name="viewID">表示するボスのviewID</param>
		/// <param name="flag">表示状態指定</param>
		public void SetBreakGaugeActive(int viewID, bool flag)
		{
			// Sets the boss break gauge visibility on the status gauge controller.
			StatusGaugeObj.SetBreakGaugeActive(viewID, flag);
		}

		/// <summary>
		/// Passes the flag to the status gauge's SetColorClear for this view ID.
		/// </summary>
		public void SetGaugeActive(int viewID, bool flag)
		{
			StatusGaugeObj.SetColorClear(viewID, flag);
		}

		/// <summary>
		/// パーティ―メンバーのULTゲージを更新
		/// </summary>
		/// <param name="viewID">ULTゲージを更新したユニットのviewID</param>
		/// <param name="ultValue">ULTゲージの割合</param>
		public void SetUltSliderValue(int viewID, int ultValue)
		{
			// Skipped for unregistered view IDs and while the UI root is hidden.
			if (PlayerStatus.ContainsKey(viewID) && UIControllerObj.GetActive())
			{
				PlayerStatus[viewID].SetUltGauge(ultValue);
			}
		}

		/// <summary>
		/// 接続しているユーザかどうかでゲージの色を変える
		/// </summary>
		public void ChangeUnitOwner()
		{
			// After the battle has ended, ownership colours are left as they are.
			if (PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
			{
				return;
			}

			// NPCも含めての味方のActorを入れる
			var allActors = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();

			// もらってきたActorのユーザーIDが自分のユーザーIDと同じもしくは切断中でマスタークライアントだったら自分のactorとして更新する
			foreach (var actor in allActors)
			{
                // Actors without a panel are skipped.
                if (PlayerStatus.ContainsKey(actor.photonView.viewID))
                {
                    // A panel counts as the user's own when its UserID matches the logged-in user,
                    // or when that user is disconnected and this client is the master client.
                    PlayerStatus[actor.photonView.viewID].SetMyunit((actor.UserID == Singleton<GameDataManager>.Instance.userData.Id) || ((PhotonSingleton<BattleManager>.Instance.DisconnectUser.Contains(actor.UserID) && PhotonNetwork.isMasterClient) ? true : false));
                }   
            }
		}

		/// <summary>
		/// やられた時のガードクラッシュ時に当たりガードクラのカウントを設定
		/// </summary>
		public void SetRaidBossGC(int GC)
		{
			// Sets the boss UI's guard-crash count to the given value.
			BossUIControllerObj.SetGCCount(GC);
		}

		/// <summary>
		/// 名前の設定
		/// </summary>
		/// <param name="viewID">viewID同じのものに適応</param>
		/// <param name="name">設定する名前</param>
		public void SetName(int viewID, string name)
		{
			// Uses the dictionary indexer, so an unregistered view ID throws KeyNotFoundException,
			// unlike the guarded setters.
			PlayerStatus[viewID].SetName(name);
		}

		/// <summary>
		/// 切断してるかどうを判定
		/// </summary>
		/// <param name="userID">ユーザーID</param>
		/// <param name="flag">切断しているか</param>
		public void GetConnectPartyIndex(long userID, bool flag = true)
		{
			// Zero means no match. The later checks override earlier ones, so if several slots
			// hold the same ID the highest slot wins.
			int playerNumber = 0;
			if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.player1 == userID)
			{
				playerNumber = 1;
			}
			if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.player2 == userID)
			{
				playerNumber = 2;
			}
			if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.player3 == userID)
			{
				playerNumber = 3;
			}
			if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.player4 == userID)
			{
				playerNumber = 4;
			}
			
			// With no match, num 0 looks for player number -1, which no entry has, so nothing
			// changes.
			GetDisconnectViewID(playerNumber, flag);
		}

		/// <summary>
		/// 切断した場合切断表示をする
		/// </summary>
		/// <param name="num">プレイヤーナンバー</param>
		/// <param name="flag">切断しているかどうか</param>
		public void GetDisconnectViewID(int num, bool flag)
		{
			for (int i = 0 ; i < playerSet.Count ; i++ )
			{
				// Converts the one-based player number to the zero-based num stored in PlayerSet.
				if (playerSet[i].num == num - 1)
				{
					// An entry with a null actor still ends the search, leaving the display
					// unchanged.
					if (playerSet[i].actor != null)
					{
						SetConnectionImage(playerSet[i].actor.photonView.viewID, flag);
					}
					// At most one entry is updated per call.
					return;
				}
			}
		}

		/// <summary>
		/// 切断画像をset
		/// </summary>
		public void SetConnectionImage(int viewID, bool flag)
		{
			// Silently ignores view IDs that have no panel.
			if (PlayerStatus.ContainsKey(viewID))
			{
				PlayerStatus[viewID].SetConnectionImage(flag);
			}
		}

		/// <summary>
		/// ボスのゲージ状態を変える
		/// </summary>
		public void SetBossGagueUI(int viewID, bool IsRaidBoss)
		{
			// Configures the boss gauge and the matching hate icon from the same view ID and raid
			// flag.
			BossUIControllerObj.SetBossUI(viewID, IsRaidBoss);

			// ヘイト管理用のアイコンも無いなら見えなくする
			HateIconObj.SetbossHateIcon(viewID, IsRaidBoss);
		}

		/// <summary>
		/// Passes the boss display name to the boss UI for that view ID.
		/// </summary>
		public void SetBossName(int viewID, string name)
		{
			BossUIControllerObj.SetName(viewID, name);
		}

		/// <summary>
		/// ターゲットアイコンを移動させる
		/// </summary>
		public void SetEnemyTargetIcon(Actor actor)
		{
			// true selects the enemy target icon; the boss HP gauge for the same actor is set
			// active as well.
			OutCameraUIControllerObj.SetCameraTarget(EnemyTargetIconPrefab, actor, true);
			BossUIControllerObj.SetBossHPActive(actor.photonView.viewID);
		}

        /// <summary>分岐ターゲットアイコン削除</summary>
        public void RemoveEnemyTargetIcon()
        {
            // true removes the enemy icon and false the ally icon, matching the flags passed to
            // SetCameraTarget.
            OutCameraUIControllerObj.RemoveTargetIcon(true);
        }

        /// <summary>
        /// 味方ターゲットアイコンを移動させる
        /// </summary>
        public void SetAllyTargetIcon(Actor actor)
        {
            // Places the ally icon on the actor; SetUnitTargetID calls this when focus moves.
            OutCameraUIControllerObj.SetCameraTarget(AllyTargetIconPrefab, actor, false);
        }

        /// <summary>分岐ターゲットアイコン削除</summary>
        public void RemoveAllyTargetIcon()
        {
            // Removes the ally target icon; SetUnitTargetID calls this whenever the new target is
            // 0.
            OutCameraUIControllerObj.RemoveTargetIcon(false);
        }

		/// <summary>
		/// ヘイト管理用のアイコンを設定できるか調べてなかったら設定する
		/// </summary>
        public void SetHateIcon(Actor target, int viewID)
        {
            // HateIconObj decides, per target and view ID, whether a hate icon is set.
            HateIconObj.SetHateTarget(target, viewID);
        }

        /// <summary>ヘイトマークがあるかどうか</summary>
		public bool HateIconContainsKey(int viewID)
		{
            // Asks the hate icon controller whether it has an entry for this view ID.
            return HateIconObj.ContainsKey(viewID);
		}

        /// <summary>ヘイト管理用のアイコンが2個出ているのなら隠す</summary>
		public void TowBossHateIconNoActive()
		{
            // Hands hiding the two-boss hate icons to the hate icon controller.
            HateIconObj.TowBossIconNoActive();
		}

        /// <summary>並列レイドのViewIDを3つ返す</summary>
		public List<int> GetBossesViewID()
		{
            // Returns the hate icon controller's list of boss view IDs.
            return HateIconObj.GetBossesViewID();
		}

        // ダメージラベルの内容
        public enum DamageKind
        {
            /// <summary>
            /// Explicit value 0; the rest count up, so None is 6. These values differ from the bit
            /// flags used by SetDamageKind.
            /// </summary>
            DAMAGE = 0,
            /// <summary>
            /// Bit 2 in the element flags read by GetDamageKind.
            /// </summary>
            POISON,
            /// <summary>
            /// Bit 4 in the element flags read by GetDamageKind.
            /// </summary>
            HEAL,
            /// <summary>
            /// SetDamageKind adds no bit for CRITICAL, so GetDamageKind never returns it.
            /// </summary>
            CRITICAL,
            /// <summary>
            /// Like CRITICAL, FUMBLE has no bit and reaches labels only when passed directly to
            /// SetDamageLabelKind.
            /// </summary>
            FUMBLE,
            /// <summary>
            /// Chosen only by direct calls to SetDamageLabelKind; it draws the label in red.
            /// </summary>
            PLAYERDAMAGE,
            /// <summary>
            /// Returned by GetDamageKind when none of bits 1, 2 or 4 is set.
            /// </summary>
            None,
        };
        
        /// <summary>ダメージ設定</summary>
        public short SetDamageKind(short element, DamageKind kind)
		{
			// Only DAMAGE, POISON and HEAL change the value; any other kind returns the element
			// unchanged.
			switch (kind)
			{
				case DamageKind.DAMAGE:
					// The bit is added rather than OR-ed, so 1 with DAMAGE becomes 2, which
					// GetDamageKind reads as POISON. Each kind is therefore applied at most once
					// per value.
					element ++;
					break;
				case DamageKind.POISON:
					// Adding 2 sets bit 2 when it is clear; for example, 0 becomes 2.
					element += 2;
					break;
				case DamageKind.HEAL:
					// Adding 4 sets bit 4 when it is clear; for example, 1 becomes 5.
					element += 4;
					break;
			}
			// The combined value is read back by GetDamageKind.
			return element;
		}

		/// <summary>
		/// ダメージラベルの種類を取ってくる
		/// </summary>
		/// <returns>ダメージの種類</returns>
		public DamageKind GetDamageKind(short element)
		{
            // Bits are tested in priority order, so 5 (1 + 4) is reported as DAMAGE and 6 (2 + 4)
            // as POISON.
            if ((element & 1) != 0)
			    {
				    return DamageKind.DAMAGE;
			    }
			    if ((element & 2) != 0)
			    {
				    return DamageKind.POISON;
			    }
			    if ((element & 4) != 0)
			    {
				    return DamageKind.HEAL;
            }

            // Reached when none of the three bits is set, for example for 0 or 8.
            return DamageKind.None;
        }

		/// <summary>
		/// どのダメージ表示かを分岐
		/// </summary>
		/// <param name="kind">ラベルの種類</param>
		/// <param name="damage">表示するダメージの数値</param>
		/// <param name="position">表示する場所</param>
		public void SetDamageLabelKind(DamageKind kind, int damage, Vector2 position)
		{
			// Kinds without a case, such as None, produce no label.
			switch (kind)
			{
				case DamageKind.DAMAGE:
					SetNomalDamageLabel(damage, position);
					break;
				case DamageKind.POISON:
					SetPoisonDamageLabel(damage, position);
					break;
				case DamageKind.HEAL:
					SetHealDamageLabel(damage, position);
					break;
				case DamageKind.CRITICAL:
					SetCriticalDamageLabel(damage, position);
					break;
				case DamageKind.FUMBLE:
					SetFumbleDamageLabel(damage, position);
					break;
                case DamageKind.PLAYERDAMAGE:
                    SetUserDamageLabel(damage, position);
                    break;
			}
		}

		/// <summary>
		/// ダメージラベルをセットする
		/// </summary>
		/// <param name="damage">表示するダメージ数値</param>
		public void SetNomalDamageLabel(int damage, Vector2 position)
		{
			// Comes from the recycled pool, with text, position and animation state already reset.
			var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
			if (damageLabelScroll.Anima != null)
			{
				// Rewinds the clip so a recycled label replays from the start instead of resuming.
				damageLabelScroll.Anima["DamageText"].time = 0f;
				damageLabelScroll.Anima.Play("DamageText");
			}
			// Colour is set after Play, whether or not the label has an Animation.
			damageLabelScroll.Target.color = Color.white;
		}

        /// <summary>
        /// ダメージラベルをセットする
        /// </summary>
        /// <param name="damage">表示するダメージ数値</param>
        public void SetUserDamageLabel(int damage, Vector2 position)
        {
            // Same steps as the normal label, differing only in colour.
            var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
            if (damageLabelScroll.Anima != null)
            {
                damageLabelScroll.Anima["DamageText"].time = 0f;
                damageLabelScroll.Anima.Play("DamageText");
            }
            // Red marks damage shown through PLAYERDAMAGE.
            damageLabelScroll.Target.color = Color.red;
        }

        /// <summary>
        /// 回復用ラベルをセットする
        /// </summary>
        /// <param name="damage">表示するダメージ数値</param>
        public void SetHealDamageLabel(int damage, Vector2 position)
		{
			// Uses the same "DamageText" clip as normal damage; only the colour differs.
			var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
			if (damageLabelScroll.Anima != null)
			{
				damageLabelScroll.Anima["DamageText"].time = 0f;
				damageLabelScroll.Anima.Play("DamageText");
			}

			// 回復色 薄い緑
			damageLabelScroll.Target.color = new Color(129/255f, 1f, 130/255f);
		}

		/// <summary>
		/// かぶり毒のラベルをセットする
		/// </summary>
        /// <param name="damage">表示するダメージ数値</param>
        public void SetPoisonDamageLabel(int damage, Vector2 position)
		{
			// Uses the same clip as normal damage before the colour change below.
			var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
			if (damageLabelScroll.Anima != null)
			{
				damageLabelScroll.Anima["DamageText"].time = 0f;
				damageLabelScroll.Anima.Play("DamageText");
			}

			// フルーフ　薄い紫色
            damageLabelScroll.Target.color = new Color(222f / 255f, 78f / 255f, 253f / 255f);

		}

		/// <summary>
		/// クリティカルのラベルをセットする
		/// </summary>
        /// <param name="damage">表示するダメージ数値</param>
        public void SetCriticalDamageLabel(int damage, Vector2 position)
		{
			// Critical hits play their own clip when the label is animated.
			var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
			if (damageLabelScroll.Anima != null)
			{
				// The critical clip is rewound to its start, as for the normal clip.
				damageLabelScroll.Anima["DamageTextCritical"].time = 0f;
				damageLabelScroll.Anima.Play("DamageTextCritical");
			}
			else
			{
				// Without an Animation, a critical hit is shown 20% larger in orange (255, 140,
				// 0). InstansDamagiLabel resets the scale to 1 on reuse.
				damageLabelScroll.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
				damageLabelScroll.Target.color = new Color(1.0f, 140f / 255f, 0);
			}
		}

        /// <summary>
        /// グランスのラベルをセットする
        /// </summary>
        /// <param name="damage">表示するダメージ数値</param>
        public void SetFumbleDamageLabel(int damage, Vector2 position)
        {
            // Follows the critical pattern with its own clip.
            var damageLabelScroll = InstansDamagiLabel(damage.ToString(), position);
            if (damageLabelScroll.Anima != null)
            {
                // Rewinds the fumble clip so a reused label restarts it.
                damageLabelScroll.Anima["DamageTextFumble"].time = 0f;
                damageLabelScroll.Anima.Play("DamageTextFumble");
            }
            else
            {
                // Without animation, a fumble label is 10% smaller and blue (0, 160, 255).
                damageLabelScroll.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
                damageLabelScroll.Target.color = new Color(0, 160f / 255f, 1.0f);
            }
        }

		/// <summary>
		/// ダメージラベルの表示
		/// </summary>
		/// <param name="damage">表示数値</param>
		/// <returns>ダメージ表示用のクラス</returns>
		private DamageLabelScroll InstansDamagiLabel(string damage, Vector2 position)
		{
			// Damage labels work as a first-in, first-out pool of 20. Once full, the oldest label
			// is taken from the front and added back at the end, even if it is still on screen.
			GameObject instant = null;
			// 表示限界より多い場合は処理を最初の方のを流用
			if (Label.Count >= 20)
			{
				// ラベルの配列を追加すると、前に押し詰められていくるので、
				// [0]のGameObject取得し、配列から[0]を削除する。
				GameObject ret = Label[0];
				// Removing the front entry and appending it below rotates the pool, so the next
				// call reuses the next-oldest label.
				Label.RemoveAt(0);

				//非アクティブ時だったらアクティブの状態にしてあげる
				if(!ret.GetActive())
				{
					// Reactivates labels that were hidden after finishing.
					ret.SetActive(true);
				}
				instant = ret;
			}
			else if (!Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isAnimationDamageLabel)
			{
				// The light, unanimated prefab is created only while fewer than 20 labels exist,
				// that is, while Awake is building the pool.
				instant = Instantiate(DamageTextLightPrefab) as GameObject;
			}
			else
			{
				instant = Instantiate(DamageTextPrefab) as GameObject;
			}
			// New and recycled labels both go to the end of the list.
			Label.Add(instant);
			// Parent is assigned each time, which also places newly created labels under
			// DamageLabelsParent.
			instant.transform.SetParent(DamageLabelsParent.transform);
			// Scale is reset because the unanimated critical and fumble labels change it.
			instant.transform.localScale = Vector3.one;

			// Both prefabs must carry a DamageLabelScroll component.
			var element = instant.GetComponent<DamageLabelScroll>();

			// ダメージ数値をセット
			element.Target.text = damage;
			// The world position and canvas size are stored on the label.
			element.mWorldPos = position;
			// Uses the same canvas size as the placement below.
			element.CanvasScale = GetCanvasSize();
            
            // ワールド座標→キャンバスの座標に変換
            Vector2 pos = Camera.main.WorldToViewportPoint(position);
			// Viewport coordinates run from 0 to 1, so (0.5, 0.25) on a 1080 by 1920 canvas gives
			// (540, 480).
			instant.transform.localPosition = new Vector3(pos.x * GetCanvasSize().x, pos.y * GetCanvasSize().y, 0f);
			// ダメージが重ならないよう、初期位置を分散する
			instant.transform.localPosition += GetScatterPosition();

			// Animated labels are stopped and recoloured before the caller plays a clip;
			// unanimated ones are switched to their static mode.
			if (element.Anima != null)
			{
				element.Anima.Stop();
				element.SetInitColor();
			}
			else
			{
				element.SetNoAnima();
			}

			return element;
		}

		/// <summary>
		/// 表示位置をずらす
		/// </summary>
		/// <returns>ずらす位置</returns>
		private Vector3 GetScatterPosition()
		{
			// Random.value lies in [0, 1], so each offset is between 0 and 30 units and only
			// shifts the label up and to the right.
			float scatterX = UnityEngine.Random.value * 30f;
			float scatterY = UnityEngine.Random.value * 30f;

			return new Vector3(scatterX, scatterY, 0f);
		}
        #region パラメータの表示と時間計測
        /// <summary>
        /// バトルパラメータを更新する。
        /// コンボと初撃からの経過時間。
        /// </summary>
        public void UpdateBattlePrams()
		{
			// UI無しは処理を飛ばす
			if (!UIControllerObj.GetActive())
			{
				// While the UI root is hidden, hit and damage totals are not pushed to the
				// display.
				return;
			}
			// Reads the hit count, total damage and damage-up text from the HitsCounter singleton.
			BattleParamsObj.Hit(PhotonSingleton<HitsCounter>.Instance.Hits, PhotonSingleton<HitsCounter>.Instance.TotalDamage, PhotonSingleton<HitsCounter>.Instance.DamageUpText);
		}

		/// <summary>
		/// バトルパラメータの表示をリセットする
		/// </summary>
		public void ResetBattlePrams()
		{
			// UI無しは処理を飛ばす
			if (!UIControllerObj.GetActive())
			{
				return;
			}

			// Skipped while the UI root is hidden.
			BattleParamsObj.Reset();
		}

		/// <summary>
		/// ヒットカウントを0にする
		/// </summary>
		public void TrainingHitsCountReset()
		{
			// 0にする
			PhotonSingleton<HitsCounter>.Instance.TrainingReset();

			// Clears the counter first, then the display.
			BattleParamsObj.TrainingReset();

			// ULTチャージ量をリセットする
			for(int i=0;i<unitStatusUI.Length;i++)
			{
				// Stops the ult coroutine on every panel in the array, including slots with no
				// party member.
				unitStatusUI[i].StopUltCoroutine();
			}
		}

		/// <summary>
		/// 経過時間を計算し開始する
		/// </summary>
		/// <param name="time">制限時間</param>
		/// <param name="startTime">減らしていく</param>
		/// <param name="Action">コールバック</param>
		public void CountStart(int time, float startTime = 0, UnityAction Action = null)
		{
			// A scene without a timer ignores timer calls, except GetCountTime and
			// TutorialCountStart, which need TimeCountObj.
			if (TimeCountObj != null)
			{
				// startTime and the callback go straight to the timer.
				TimeCountObj.TimeStart(time, startTime, Action);
			}
		}

		/// <summary>
		/// 経過時間を止める
		/// </summary>
		public void CountStop()
		{
			if (TimeCountObj != null)
			{
				// Pauses the timer; CountResumption continues it.
				TimeCountObj.TimeStop();
			}
		}

		/// <summary>
		/// 止めた時間をまた計算しだす
		/// </summary>
		public void CountResumption()
		{
			if (TimeCountObj != null)
			{
				// Continues the timer stopped by CountStop.
				TimeCountObj.TimeResumption();
			}
		}

		/// <summary>
		/// 経過時間を返してあげる
		/// </summary>
		/// <returns>経過時間</returns>
		public float GetCountTime()
		{
			// Not null-guarded, unlike the timer calls above.
			return TimeCountObj.GetTime();
		}

		/// <summary>
		/// チュートリアルに入った時に制限時間表示を変更
		/// </summary>
		public void TutorialCountStart()
		{
			// Not null-guarded; TimeCountObj must be assigned.
			TimeCountObj.TutorialTimeStart();
		}
        #endregion

		/// <summary>
		/// プレイヤーのユニットのターゲット変更判定
		/// </summary>
		/// <param name="id">ターゲット変更するユニットのviewID</param>
		private void SetPlayerUnitTargetID(int id)
		{
			// Panel taps are ignored in auto mode and while the local actor has the GradeUpBlind
			// ailment.
			if (!PhotonSingleton<BattleManager>.Instance.IsAutoMode && 
			    !PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
			{
				// Only player taps pass through this check; other callers reach SetUnitTargetID
				// directly.
				SetUnitTargetID(id);
			}
		}

		/// <summary>
		/// ジャンプユニットのターゲット変更
		/// 自分の画像をタップすると、自キャラターゲットを解除する。
		/// 他キャラの画像をタップすると、他キャラターゲット消す。
		/// </summary>
		/// <param name="targetID">ターゲット変更するユニットのviewID</param>
		public void SetUnitTargetID(int targetID)
		{
            // A new target, or any call in auto mode, tries to focus that ally. Tapping the
            // already-focused unit outside auto mode goes to the else branch.
            if (PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID != targetID || PhotonSingleton<BattleManager>.Instance.IsAutoMode)
			{
				// The ally is resolved from the view ID; a missing or dead ally clears the focus
				// back to the local actor.
				var setActor = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(targetID);
                // ターゲットを狙っていない場合はhpをチェック
				if (setActor != null && setActor.Status.IsAlive)
				{
                    // The ally icon is shown before focus changes, so the two stay matched.
                    SetAllyTargetIcon(setActor);
                    // Focus is stored on the local actor for other code to read.
                    PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID = targetID;
                }
                else
                {
                    // Falls back to self focus, and target 0 removes the ally icon below.
                    PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID = PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID;
                    // 0 means no target for the panel markers and for the icon removal below.
                    targetID = 0;
                }
			}
			else
			{
				// A repeat tap always returns focus to the local actor.
				PhotonSingleton<BattleManager>.Instance.MyActor.FocusingAllyViewID = PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID;
				// 2タップ目
				if (targetID == PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID && prevTargetID != PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID)
				{
					//味方攻撃ターゲットアイコンを設置
					SetAllyTargetIcon(PhotonSingleton<BattleManager>.Instance.MyActor);
					// Starting from self focus with prevTargetID 0: the first tap on self lands
					// here and marks self. A second tap finds prevTargetID equal to self and
					// clears to 0. Tapping a focused ally again also clears.
					targetID = PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID;
				}
				else
				{
					// 自分以外のアイコンをタップ
					targetID = 0;
				}
			}

			// ターゲットマーカーの位置更新
			for (int i = 0; i < unitStatusUI.Length; i++)
			{
				// Every panel receives the chosen ID, or 0 when nothing is targeted.
				unitStatusUI[i].ActiveTargetIcon(targetID);
			}

			// ターゲットアイコン削除
			if (targetID == 0)
			{
				// A target of 0 removes the ally icon.
				RemoveAllyTargetIcon();
			}

			// Remembered so the next repeat tap on self can toggle the self marker.
			prevTargetID = targetID;
		}

		/// <summary>
		/// 画面外ユニット表示のUIを作る。
		/// </summary>
		/// <param name="type">指定するユニット画像</param>
		/// <param name="target">ターゲットのActor</param>
		public void SetOutUI(OutCameraUIController.SPRITE_TYPE type, Actor target)
		{
            // A null target is ignored rather than passed on.
            if (target == null)
            {
                return;
            }

            // Creates the off-screen icon for this actor.
            OutCameraUIControllerObj.makeOutCameraUI(type, target);
		}

		/// <summary>
		/// ゲージのオブジェクトを生成する
		/// </summary>
		/// <param name="type">ゲージのタイプ　雑魚の場合おなじゲージは出さない</param>
		/// <param name="Target">UIの親になるところ</param>
		/// <param name="viewID">ゲージ情報を見るのに使用</param>
		/// <param name="num">ボスの配列指定</param>
		public void SetStatusGauge(StatusGaugeController.StatusGaugeType type, GameObject Target, int viewID, int num = 0)
		{
			// The type, parent object, view ID and boss index are forwarded unchanged.
			StatusGaugeObj.SetGaugePrefab(type, Target, viewID, num);
		}


        /// <summary>
        /// プレイヤーのコマンドクールタイムを初期化しセットする
        /// </summary>
        /// <param name="unitID">ユニットID</param>
        public void SetPlayerCommandCooldownList(int unitID)
        {
            // The local actor's job icon is refreshed along with the cooldown list.
            CooldownUIObj.SetCooldownList(unitID);
			// Uses the local actor's job, not one derived from unitID.
			CooldownUIObj.SetJobIconImage((int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job);
        }

        /// <summary>
        /// プレイヤーコマンドのクールタイムを表示する
        /// </summary>
        public void SetPlayerCommandCooldown(int skillID, int Time, int recastTime)
        {
            // Shows the recast state of one skill from its elapsed time and recast time.
            CooldownUIObj.PlayerRecast(skillID, Time, recastTime);
		}

		/// <summary>
		/// 待機キャンセルのボタンを出したり出さなかったりする
		/// </summary>
		/// <param name="isWait">待機時間中</param>
		/// <param name="isBranch">分岐待ち</param>
		/// <param name="skillID">スキルID</param>
		public void SetWaitButtonImage(bool isWait, bool isBranch = false, int skillID = 0)
		{
			// The flags and skill ID go to the cooldown UI's wait image.
			CooldownUIObj.SetWaitImage(isWait, isBranch, skillID);
		}

		/// <summary>
		/// ULTボタンが押せるのか、クエストスキップが出来るのかを切り替える
		/// ULTを打てるかどうかは、ULTゲージが満タンであり、ULT使用中で無いことが条件
		/// </summary>
		/// <param name="flag">押せる状態かどうか</param>
		/// <param name="value">ULTゲージの量</param>
		public void SetULTButtonActive(bool flag, int value)
		{
			// The flag and gauge value are forwarded to the cooldown UI.
			CooldownUIObj.SetULTButtonActive(flag, value);
		}

        /// <summary>クールタイム中のリキャスト停止</summary>
        public void StopRecast()
        {
            // Stops the recast display in the cooldown UI.
            CooldownUIObj.StopRecast();
		}

		/// <summary>
		/// 押せるかどうかのボタンボタンスキルUIのボタン制御
		/// </summary>
		public void SetInteractableSpecialAttack(bool interactable, int index = -1)
		{
			// -1, the default, applies the setting to every special attack button.
			if (index == -1)
			{
				CooldownUIObj.InteractableAllSPAttack(interactable);
			}
			else
			{
				// Any other index targets that single special attack button.
				CooldownUIObj.InteractableSPAttack(index, interactable);
			}
		}

        /// <summary>現在使えるコマンド設定</summary>
        public void ResetCommand()
        {
            // Resets the command set shown by the cooldown UI.
            CooldownUIObj.ResetCommand();
        }

        /// <summary>使えるコマンドを更新する</summary>
        public void UpdataCommand(IList<Command> command)
        {
            // The command list is forwarded unchanged.
            CooldownUIObj.UpDateCommand(command);
        }

        /// <summary>ウェポン回数を設定して表示する。</summary>
        public void SetWeaponCount(int num)
        {
            // The weapon use count is forwarded for display.
            CooldownUIObj.SetWeaponCount(num);
        }

        /// <summary>レンジャースタートアップ用</summary>
        public void SetRangerStartUp(bool startup)
        {
            // Toggles the Ranger start-up image on the cooldown UI.
            CooldownUIObj.SetStartUpImage(startup);
        }

        #region フリック中のUI処理
        /// <summary>スキル名エフェクトの表示</summary>
        public void SetSkillNameEffect(long userID, int unitID, int skillID, int viewID)
        {
            if (!UIControllerObj.GetActive())
            {
                return;
            }
        }

		/// <summary>
		/// 移動を追従するクラスを使うPCかモバイルの切り替えして移動を止める
		/// </summary>
		/// <param name="flag">追従させるかフラグ</param>
		public void SetMoveMouse(bool flag)
		{
			// Both the editor and the mobile input get the flag, so the setting holds whichever
			// one is enabled.
			MoveEditorObj.NoMeveflag = flag;
			MoveMobileObj.NoMeveflag = flag;
		}

		/// <summary>
		/// 移動を追従するアイコンを表示しないフラグをセットする
		/// </summary>
		/// <param name="flag">表示フラグ</param>
		public void SetImageActiveMouse(bool flag)
		{
			// Both input components get the flag, as in SetMoveMouse.
			MoveEditorObj.NoImageActive = flag;
			MoveMobileObj.NoImageActive = flag;
		}

		public bool GetMoveMouse()
		{
			// Reads back from the editor input when it is enabled, otherwise from the mobile
			// input.
			if (MoveEditorObj.enabled)
			{
				return MoveEditorObj.NoMeveflag;
			}
			return MoveMobileObj.NoMeveflag;
		}

		public bool GetImageActiveMouse()
		{
			// Uses the same choice of input component as GetMoveMouse.
			if (MoveEditorObj.enabled)
			{
				return MoveEditorObj.NoImageActive;
			}
			return MoveMobileObj.NoImageActive;
		}

        /// <summary>エフェクトのレイキャストブロックを切り替える。</summary>
        public void BlockRaycastEffect(bool flag)
        {
			// A missing effect CanvasGroup makes this a no-op.
			if (EffectObj != null)
			{
				EffectObj.blocksRaycasts = flag;
			}
        }
        #endregion

		/// <summary>
		/// バトルメニューを閉じた時の状態表示
		/// </summary>
		public void CloseMenu()
		{
			// Marks the battle as finished for the UI, so the menu button subscription in Awake
			// stops opening the menu.
			battleClear = true;
			BattleMenuObj.gameObject.SetActive(false);
			// Restores normal speed in case a popup or the menu had paused time.
			Time.timeScale = 1f;
			BattleMenuObj.ResetSkillData();
			// Back-button handling is disabled and its registered events are cleared.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.ButtonListClear();
			// Sub-popups are hidden only if they exist.
			if(BattleMenuObj.RetirePopup != null)
			{
				BattleMenuObj.RetirePopup.SetActive (false);
			}
			if(BattleMenuObj.OptionPopup != null)
			{
				BattleMenuObj.OptionPopup.SetActive (false);
			}
		}

		/// <summary>
		/// クエストのウェーブ情報をメニューに反映する
		/// </summary>
		public void UpdateBattleMenu()
		{
			// Skipped when no menu is assigned.
			if (BattleMenuObj != null)
			{
				BattleMenuObj.UpdateQuestWaveData();
			}
		}

        /// <summary>
        /// 回収したソウルの情報を更新して表示
        /// </summary>
        public void UpdateGetSoulCrystal()
		{
			// Both the menu and the item info must exist, or neither is updated.
			if (BattleMenuObj == null || GetItemInfoObj == null)
			{
				return;
			}
            // The menu is refreshed before the item info display.
            BattleMenuObj.UpdateSoulCrystal();
            GetItemInfoObj.SetGetSoulCrystal();
        }

		/// <summary>
		/// バトル中に回収した強化素材の表示
		/// </summary>
		public void UpdateGetEngram()
		{
			// The cast runs before the null checks below, so the local actor must be an AllyActor
			// even when nothing is shown.
			var allay = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
			if (BattleMenuObj == null || GetItemInfoObj == null)
			{
				return;
			}
			BattleMenuObj.UpdateEngrum();
			// The green, blue and gold counts are read from the local actor.
			GetItemInfoObj.SetGetEngrumCount(allay.GreenEngramNum, allay.BlueEngramNum, allay.GoldEngramNum);
		}

		/// <summary>
		/// バトルメニューが閉じているかどうかを調べる
		/// </summary>
		public bool GetBattleMenuActive()
		{
			// No menu assigned reads as closed.
			if(BattleMenuObj == null)
			{
				return false;
			}
			// Reports whether the menu's own MenuObject is active.
			return BattleMenuObj.MenuObject.GetActive();
		}

        /// <summary>アイテムを取得した情報の座標を返す</summary>
        public GameObject GetUIItemInfoPosition2(DropItemType type)
        {
            // Returns the item info object matched to the drop item type.
            return GetItemInfoObj.ReturnGetItemInfoPosition2(type);
        }

        #region マウスカーソルの置き換え
        /// <summary>ターゲットアイコンを設置してあげる</summary>
        public void CreateTargetIcon(Actor actor)
		{
			// Created without a parent, at world position (0, 0, -1150).
			var icon = Instantiate(ArcherTargetIconPrefab) as GameObject;
			icon.transform.position = new Vector3(0, 0, -1150);
			icon.transform.localScale = Vector3.one;
			icon.transform.localRotation = Quaternion.identity;

			// コントロールがなかったらつける
			if (icon.GetComponent<TargetIconController>() == null)
			{
				// The prefab may lack the controller, so one is added before Init is called.
				icon.AddComponent<TargetIconController>();
			}
			
			var tmp = icon.GetComponent<TargetIconController>();
			// The icon starts following the given actor.
			tmp.Init(actor);

			// Later target icon calls act on this controller.
			targetIconController = tmp;
        }

		/// <summary>
		/// ターゲットアイコンのリセット
		/// </summary>
		/// <param name="actor">allyのactor</param>
		public void ResetTargetIcon(Actor actor)
		{
			// Non-Archer jobs clear an existing icon's actor instead of destroying it.
			if (actor.Status.Job != Job.Archer)
			{
				if (targetIconController != null)
				{
					targetIconController.Init(null);
				}
				return;
			}

			if (targetIconController != null)
			{
				// Archers reuse an existing icon; a new one is created only when none exists.
				targetIconController.Init(actor);
			}
			else
			{
				CreateTargetIcon(actor);
			}
        }

        /// <summary>
        /// アイコンの座標をセットしてあげる
        /// </summary>
        public void SetTargetIconPos(Vector2 pos)
        {
            // Every icon method below does nothing until an icon has been created.
            if (targetIconController == null)
            {
                return;
            }

            // Sets the icon's position.
            targetIconController.SetPosition(pos);
        }

		/// <summary>
		/// ターゲットアイコンの座標を取ってあげる
		/// </summary>
		public Vector2 GetTargetIconPos()
		{
			// Returns zero when no icon exists, which callers cannot tell apart from a real zero
			// position.
			if (targetIconController == null)
			{
				return Vector2.zero;
			}

			// Returns the icon's current position.
			return targetIconController.GetPosition();
		}

        /// <summary>
        /// アイコンの移動用
        /// </summary>
        /// <param name="norVec">ベクトル</param>
        public void MoveTargetIcon(Vector2 norVec)
        {
            // Returns silently when no icon exists.
            if (targetIconController == null)
            {
                return;
            }

            // Moves the icon along the given vector.
            targetIconController.MovePosition(norVec);
        }

        /// <summary>
        /// アイコンの回転用
        /// </summary>
        /// <param name="angle">角度</param>
        public void SetTargetIconRotation(float angle)
        {
            // Returns silently when no icon exists.
            if (targetIconController == null)
            {
                return;
            }

            // Rotates the icon to the given angle.
            targetIconController.SetRotation(angle);
        }

        /// <summary>
        /// 回転用の初期化
        /// </summary>
        public void ResetTargetIconRotation()
        {
            if (targetIconController == null)
            {
                // Returns silently when no icon exists.
                return;
            }

            // Returns the icon to its default rotation.
            targetIconController.ResetRotation();
        }
        #endregion

        #region コンティニューポップアップ

        /// <summary> コンティニューポップアップ</summary>
        private GameObject ContinuPopObj;

        /// <summary>寝落ちやリバイブポイントがだめな時のポップアップ呼び出し</summary>
        public void ContinuePop(bool isMasterClient)
        {
            // Only one continue popup exists at a time; CloseContinuPop clears the reference so
            // another can open.
            if (ContinuPopObj != null)
            {
                return;
            }

            // The UI root is shown first, because the popup is parented under it.
            if (!UIControllerObj.GetActive())
            {
                UIControllerObj.SetActive(true);
            }
            // Created at the origin and placed under PopupParent below.
            ContinuPopObj = (GameObject)Instantiate(ContinuPrefab, Vector3.zero, Quaternion.identity);
            var continuPopRect = ContinuPopObj.GetComponent<RectTransform>();
            // SetParent keeps the world transform by default, so the local values are reset
            // afterwards.
            continuPopRect.SetParent(PopupParent.transform);
            // Zero sizeDelta lets the prefab's anchors decide its size inside PopupParent.
            continuPopRect.sizeDelta = Vector2.zero;
            continuPopRect.localPosition = Vector3.zero;
            continuPopRect.localRotation = Quaternion.identity;
            continuPopRect.localScale = Vector3.one;

            // The popup is told whether this client is the master client.
            ContinuPopObj.GetComponent<ContinuePop>().SetUserisMasterClient(isMasterClient);
		}

        /// <summary>コンティニューポップアップを消す</summary>
        public void CloseContinuPop()
        {
            // The popup closes itself; only the reference is dropped here.
            if (ContinuPopObj != null)
			{
				ContinuPopObj.GetComponent<ContinuePop>().CloseContinuPop();
                // Clearing the reference lets ContinuePop open a new popup.
                ContinuPopObj = null;
            }
        }
        #endregion

		/// <summary>クイックチャットのアニメーションフラグ</summary>
		public bool GetQuickChatAnimaFlag()
		{
			// Passes through the quick chat animation flag.
			return QuickChatObj.GetQuickChatAnimaFlag();
		}

		/// <summary>クイックチャットをセットする</summary>
		public void QuickChatInstance(int viewID, int texnum)
		{
            // Chat from a view ID without a panel is dropped.
            if (!PlayerStatus.ContainsKey(viewID))
            {
                return;
            }
            
			// The colour follows the sender's player number, as on the name plate.
			Color32 col = GetChatLogColor(viewID);
            
			// texnum must be 0 to 12, the 13 entries of chatText; anything else throws.
			ChatMoveObj.InitMoveChat(viewID, col, chatText[texnum]);
            // The same text and colour also appear on the sender's panel.
            PlayerStatus[viewID].SetMessage(chatText[texnum], col);
		}

		/// <summary>ULTのチャット表示の切り替え</summary>
		public void ULTQuickChatActive(int viewID, bool flag)
		{
			// Shows or hides the moving chat for this view ID.
			ChatMoveObj.SetActiveChat(viewID, flag);
		}

		/// <summary>
		/// 色情報を送る
		/// </summary>
		/// <returns>チャットの色</returns>
        public Color32 GetChatLogColor(int id)
        {
            // Player numbers 0 to 3 each get a fixed colour, and anything else is black; for
            // example, 1 gives (0, 115, 230).
            switch (GetPlayerNum(id))
            {
                case 0:
                    return new Color32(240, 25, 25, 255);
                case 1:
                    return new Color32(0, 115, 230, 255);
                case 2:
                    return new Color32(0, 220, 0, 255);
                case 3:
                    return new Color32(230, 195, 0, 255);
                default:
                    return new Color32(0, 0, 0, 255);
            }
        }

		/// <summary>
		/// フレンドフォロワーの色情報を送る
		/// </summary>
		/// <returns>チャットの色</returns>
        public Color32 GetLoadUserColor(int num)
        {
            // Same numbering scheme, but indexed directly and with a separate colour set.
            switch (num)
            {
                case 0:
                    return new Color32(240,   0,   0, 255);
                case 1:
                    return new Color32(0, 145, 215, 255);
                case 2:
                    return new Color32(50, 165,  30, 255);
                case 3:
                    return new Color32(200, 170,   0, 255);
                default:
                    return new Color32(0, 0, 0, 255);
            }
        }

		/// <summary>
		/// プレイヤーナンバーを返す
		/// </summary>
        public int GetPlayerNum(int id)
        {
            // Chat-less modes, which use the same conditions as in SetPartyUnit, number players by
            // panel position instead of by network number.
            if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType == 1 ||
               PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType == 2 ||
               PhotonSingleton<BattleManager>.Instance.IsTrainingMode ||
               PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
                {
                    int num = 0;
                    // Throws for a view ID with no panel.
                    var tmp = PlayerStatus[id];
                    // The result is the index of this panel in unitStatusUI. If it is not found,
                    // the array length is returned (4 for four panels), which GetChatLogColor maps
                    // to black.
                    for (int i = 0; i < unitStatusUI.Length; i++)
                    {
                    if (tmp == unitStatusUI[i])
                    {
                        return num;
                    }
                        else
                        {
                            num++;
                        }
                    }
                    return num;

                }
                else
                {
                    // Multiplayer converts the network player number to zero-based; player 1
                    // returns 0.
                    return PhotonSingleton<BattleSyncDataManager>.Instance.PlayerNumbers[id] - 1;
                }

        }

		/// <summary>ギミック効果のオブジェクトを生成</summary>
		public GameObject SetGimmickInfo(GameObject target, MonsterAbility ability)
        {
			// Each call creates a new info object under GimmickInfoObj.
			GameObject gimmickInfo = Instantiate(GimmickInfoPrefab) as GameObject;
            gimmickInfo.transform.SetParent(GimmickInfoObj.transform);
            gimmickInfo.transform.localScale = Vector3.one;

			// The prefab must carry both GimmickInfoController and GimmickInfoMove.
			var timer = gimmickInfo.GetComponent<GimmickInfoController>();
            timer.SetGimickData(ability);

			var mover = gimmickInfo.GetComponent<GimmickInfoMove>();
            // The mover gets the target and the canvas size used for screen placement.
            mover.Init(target, GetCanvasSize());
			// モンスターの頭上にギミック情報を表示していくため、ゲームオブジェクトを返す
			return gimmickInfo;
		}

		public GimmickInfoController GetGimmickWidth(GameObject target, MonsterAbility ability)
        {
            // Builds the same prefab with the same mover setup, only to return its controller for
            // size checks. The object is not destroyed here, so the caller owns it.
            GameObject fromInfo = Instantiate(GimmickInfoPrefab) as GameObject;
            fromInfo.transform.SetParent(GimmickInfoObj.transform);
			// gimmickeffectposi is used as this instance's scale.
			fromInfo.transform.localScale = gimmickeffectposi;
            var mover = fromInfo.GetComponent<GimmickInfoMove>();
            mover.Init(target, GetCanvasSize());

            var info = fromInfo.GetComponent<GimmickInfoController>();
			// サイズ取得するために、フェードインするまでに消す。
			if(info.InfoTextObj != null)
			{
				// The text child is removed before the data is set.
				Destroy(info.InfoTextObj.gameObject);
			}
            // Data is applied after the text object is removed.
            info.SetGimickData(ability);
            return info;
        }

		/// <summary>
		/// ハートの情報を更新してから表示する
		/// </summary>
		public void UpdateHeartObj()
		{
			// Refreshes the heart display.
			CallenixObj.UpdateHearts();
		}

        /// <summary>ハートを回復させて表示する。</summary>
        public void HeartRecovery()
        {
            // Restores hearts and updates the display.
            CallenixObj.Recovery();
        }

		/// <summary>
		/// 弱点があるものがあったら表示する
		/// </summary>
		/// <param name="target">弱点のあるパーツのtransformのリスト</param>
		/// <param name="size">パーツのサイズ</param>
		public void SetWeakIcon(List<Transform> target, Vector2 size)
		{
			// The weak-point transforms and part size are forwarded unchanged.
			WeakIconObj.SetWeekIcon(target, size);
		}

		/// <summary>
		/// オートバトルボタンのオンオフ切り替え
		/// </summary>
		public void SetActiveAutoBattleButton(bool flag)
		{
			// Shows or hides the auto battle button.
			AutoBattleButtonObj.SetActive(flag);
		}

		/// <summary>
		/// オートボタンを押す
		/// </summary>
		public void SetAutoButtonFlag(bool flag)
		{
			// Sets the auto button to the given state.
			AutoBattleButtonObj.SetAutoButton(flag);
		}

		/// <summary>
		/// バトル開始演出時のアニメーション
		/// </summary>
		public void SetStartAnimation(bool flag)
		{
			// Plays or stops the button's battle-start animation.
			AutoBattleButtonObj.SetStartAnimation(flag);
		}

		/// <summary>
		/// チュートリアル中にオートボタンを押させる。
		/// </summary>
		public void TutorialAutoButton()
		{
			// Has the auto button pressed for the tutorial.
			AutoBattleButtonObj.TutorialAutoButton();
		}

		/// <summary>
		/// テロップの情報をセットする
		/// </summary>
		public void SetTelopInfoText(string text)
		{
			// Sets the telop text.
			TelopInfoObj.SetTelopText(text);
		}

		/// <summary>
		/// 画面遷移時のフェードアウト処理
		/// </summary>
		/// <param name="flag">フェードアウトの状態</param>
		public void SetActiveFadeoutImage(bool flag)
		{
			// The Image component is looked up once and cached.
			if (fadeoutImage == null)
			{
				fadeoutImage = FadeoutImage.GetComponent<Image>();
			}

			if (flag)
			{
				// Black covers the screen and clear reveals it; there is no gradual fade here.
				fadeoutImage.color = Color.black;
			}
			else
			{
				fadeoutImage.color = Color.clear;
			}
		}
        private Image fadeoutImage;

        /// <summary>リトライ連打防止ポップアップの親を取得</summary>
        public Transform GetRetryPopUpParent()
        {
            // PopupParent is returned in every case except one: UI root hidden while the
            // GameUIManager canvas is shown, which returns that canvas.
            if (UIControllerObj.GetActive() && Singleton<GameUIManager>.Instance.Canvas.gameObject.GetActive())
            {
                return PopupParent.transform;
            }
            else if (!UIControllerObj.GetActive() && Singleton<GameUIManager>.Instance.Canvas.gameObject.GetActive())
            {
                return Singleton<GameUIManager>.Instance.Canvas.transform;
            }
            else if (UIControllerObj.GetActive() && !Singleton<GameUIManager>.Instance.Canvas.gameObject.GetActive())
            {
                return PopupParent.transform;
            }
            else
            {
                return PopupParent.transform;
            }
        }

        private bool popButton;

        /// <summary>敗北時ポップアップ作成</summary>
        public void CreateLosePOP(System.Action action)
        {
            // popButton is shared by every popup in this class, so opening one resets the guard
            // for any popup still open.
            popButton = false;
            var popupObj = Instantiate(LosePOPPrefab) as GameObject;
            var popUpRect = popupObj.GetComponent<RectTransform>();
            // Same parent choice and local reset steps as the other popups.
            popUpRect.SetParent(GetRetryPopUpParent());
            popUpRect.localPosition = Vector3.zero;
            popUpRect.localScale = Vector3.one;
            popUpRect.sizeDelta = Vector2.zero;
            popUpRect.localRotation = Quaternion.identity;

            var popUp = popupObj.GetComponent<PopupObjects>();

            // Source of the defeat tips, one of which is picked at random below.
            var FailMasterDataModelDataModel = CacheManager.FailMasterData;

            // マルチの敗因表示制限対応
            List<FailMasterDataModel> FailMasterList;

            // In solo battles, entries with multi_limit equal to 1 are left out; otherwise every
            // entry is eligible.
            if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle)
            {
                FailMasterList = new List<FailMasterDataModel>();
                foreach (var item in FailMasterDataModelDataModel.Values)
                {
                    if (item.multi_limit == 1)
                    {
                        continue;
                    }
                    FailMasterList.Add(item);
                }
            }
            else
            {
                FailMasterList = new List<FailMasterDataModel>(FailMasterDataModelDataModel.Values);
            }
            // Random.Range with int bounds excludes the maximum. At least one eligible entry is
            // needed, or the index below throws.
            var r = UnityEngine.Random.Range(0, FailMasterList.Count);
            var id = FailMasterList[r].id;
            // The chosen entry's ID selects the tip image that is loaded.
            popupObj.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/QuestFailTips/tf" + id.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L128x128);


            // The first press sets popButton, so repeat presses during the close animation are
            // ignored.
            popUp.positiveBtn.OnClickAsObservable().Subscribe(_ =>
            {
                if (popButton)
                {
                    return;
                }
                popButton = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // Removes the back-button event registered below, since the button closed the
                // popup.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // action runs and the popup is destroyed only after the close animation ends.
                popUp.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(popupObj);
                });
            }).AddTo(popupObj);

            // The back button follows the same close path, without calling DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                if (popButton)
                {
                    return;
                }
                popButton = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popUp.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(popupObj);
                });
            });
        }

        /// <summary>操作権が切り替わった時のカットストーリーポップアップ</summary>
        public void CreatePlayerDiePOP(int newPlayer, int prevPlayer)
        {
            // Shown in SetChangePlayerUnit before the first leader switch in a battle.
            popButton = false;
            var popupObj = Instantiate(BtPopup01Small) as GameObject;
            var popUpRect = popupObj.GetComponent<RectTransform>();
            popUpRect.SetParent(GetRetryPopUpParent());
            popUpRect.localPosition = Vector3.zero;
            popUpRect.localScale = Vector3.one;
            popUpRect.sizeDelta = Vector2.zero;
            popUpRect.localRotation = Quaternion.identity;
            

            //バトル停止
            var time = Time.timeScale;
            // The time scale saved just above is restored when the popup closes.
            Time.timeScale = 0;


			var popup = popupObj.GetComponent<PopupObjects>();

			// Title and body are fixed strings set in code.
			popup.titleText.text = "ユニット操作権について";
			popup.detailText.text = "リーダーユニットが敵にやられても\n生き残っているNPCがいる場合は\nプレイヤーユニットとして操作が\n可能となります。";

            // AddTo ties the subscription to the popup object's lifetime.
            popup.positiveBtn.OnClickAsObservable().Subscribe(_ => {
                 if (popButton)
                 {
                     return;
                 }
                popButton = true;
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                
				// Time, the back button and the leader switch are restored only after the close
				// animation ends.
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					//バトル再開
					Time.timeScale = time;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					// Calls SetChangePlayerUnit again. With firstPlayerDie now true, it goes on to
					// the job-movie check or the panel swap.
					SetChangePlayerUnit(newPlayer, prevPlayer);
					// Unity objects that were already destroyed compare equal to null, so Destroy
					// is skipped for them.
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			}).AddTo(popupObj);

			// The back button resumes the switch the same way, without DeleteLastEvent.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					//バトル再開
					Time.timeScale = time;
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					SetChangePlayerUnit(newPlayer, prevPlayer);
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			});
		}

		/// <summary>リーダーユニットが切り替わった時の画像リンク先に飛ぶクエストチュートリアルポップアップ</summary>
		public void JobTutorialMoviePOP(int newPlayer, int prevPlayer, bool diePlayer = true)
		{
			// Also called directly with diePlayer false, so the job is added to popJob here if it
			// is not already there.
			popButton = false;
            if(!popJob.Contains(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job))
            {
                popJob.Add(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job);
            }

            var popupObj = Instantiate(JobMoviePOP) as GameObject;
			var popUpRect = popupObj.GetComponent<RectTransform>();
			popUpRect.SetParent(GetRetryPopUpParent());
			popUpRect.localPosition = Vector3.zero;
			popUpRect.localScale = Vector3.one;
			popUpRect.sizeDelta = Vector2.zero;
			popUpRect.localRotation = Quaternion.identity;
			

			//バトル停止
			var time = Time.timeScale;
			Time.timeScale = 0;


			var popup = popupObj.GetComponent<PopupObjects>();

            // With diePlayer true the body text also says control has passed to the new unit.
            if (diePlayer)
            {
                popup.detailText.text = "初めて使うタイプのユニットに操作権が移りました。\n" + CacheManager.JobMasterData[((int)PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job).ToString()].name + "のチュートリアル動画を見ますか？";
            }
            else
            {
                // With diePlayer false only the question is shown, and no leader switch follows.
                popup.detailText.text = CacheManager.JobMasterData[((int)PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job).ToString()].name + "のチュートリアル動画を見ますか？";
            }

			// ポジティブボタン(◯)
			popup.positiveBtn.OnClickAsObservable().Subscribe(_ => {
				// Accepting opens the movie link after the close animation.
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
            
                popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
                {
					//バトル再開
					Time.timeScale = time;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);

					var url = string.Empty;
					// The link is the job master's tutorial_movie2 field, keyed by the job's int
					// value as a string.
					url = CacheManager.JobMasterData[((int)PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job).ToString()].tutorial_movie2;
					//ジョブダウンロードステータスにjobをadd
                    tutorialJob.Add(PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(newPlayer).Status.Job);
					// The job is added to tutorialJob just above, which makes GetJobTutorial true
					// for it.
					Application.OpenURL(url);

                    // The leader switch resumes only when the popup came from a leader change.
                    if(diePlayer)
                    {
                        SetChangePlayerUnit(newPlayer, prevPlayer);
                    }
					// Destroy is skipped if the popup is already gone.
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			}).AddTo(popupObj);


			// ネガティブボタン(×)
			popup.negativeBtn.OnClickAsObservable().Subscribe(_ => {
				// Declining skips the link but otherwise closes the same way as accepting.
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					//バトル再開
					Time.timeScale = time;
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
                    // The switch resumes only when the popup came from a leader change.
                    if(diePlayer)
                    {
                        SetChangePlayerUnit(newPlayer, prevPlayer);
                    }
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			});

			// The back button behaves like declining, without DeleteLastEvent.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					//バトル再開
					Time.timeScale = time;
					Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (diePlayer)
                    {
                        SetChangePlayerUnit(newPlayer, prevPlayer);
                    }
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			});
		}

        /// <summary>
        /// Offers to reconnect to the room or to return home, without pausing time.
        /// </summary>
        public void ReConnectJoinRoom()
        {
			// The shared guard is reset for this popup.
			popButton = false;
            var popupObj = Instantiate(BtPopup02Medium) as GameObject;
            var popUpRect = popupObj.GetComponent<RectTransform>();
            popUpRect.SetParent(GetRetryPopUpParent());
            popUpRect.localPosition = Vector3.zero;
            popUpRect.localScale = Vector3.one;
            popUpRect.sizeDelta = Vector2.zero;
			popUpRect.localRotation = Quaternion.identity;


            var popup = popupObj.GetComponent<PopupObjects>();
            popup.detailText.text = "ルームへの接続に失敗しました。\n再接続しますか？";

            // The button labels are replaced by finding each button's "Text" child.
            popup.positiveBtn.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "再接続";
            popup.negativeBtn.transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>().text = "ホームへ";

			// ポジティブボタン(◯)
			popup.positiveBtn.OnClickAsObservable().Subscribe(_ => {
				// Reconnecting starts only after the close animation.
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
                
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
                    // Asks BattleManager to join the room again.
                    PhotonSingleton<BattleManager>.Instance.SolobattleJoinRoom();
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			}).AddTo(popupObj);

			// ネガティブボタン(×)
			popup.negativeBtn.OnClickAsObservable().Subscribe(_ => {
				// Declining leaves the battle entirely.
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
                    // Disconnects from Photon before changing to the Mypage scene.
                    PhotonNetwork.Disconnect();
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			}).AddTo(popupObj);

			// The back button behaves like the home button, without DeleteLastEvent.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				if (popButton)
				{
					return;
				}
				popButton = true;
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndAnimaEvent("PopupFlag", false, () =>
				{
					// Back-button handling is re-enabled before disconnecting and changing scene.
					Singleton<BackButtonManager>.Instance.SetEneble(true);
                    PhotonNetwork.Disconnect();
                    Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
					if (popupObj != null)
					{
						Destroy(popupObj);
					}
				});
			});
		}
    }
}
