/*
 * Runs the in-battle pause menu. OpenMenu first checks that a menu may open. It then saves the
 * time scale, pauses time and sound effects when CheckIsMulti is true, and halves all volume. Next
 * it fills the quest, mission or training panels, the tabbed skill list and the unit info from
 * cached master data and the user's unit data. CloseMenu reverses this: it destroys list rows and
 * any retire popup, writes training toggles back to TrainingManager, and restores the time scale
 * and volume. The back button goes through BackButtonManager, whose handler switches between
 * CloseMenu and the retire popup's NegativeAction. Update measures unscaled time so the popup
 * close delay and the countdown text keep running while Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	/// <summary>
	/// Each popup is created on demand as a child of MenuObject. Opening the same kind again
	/// destroys the old instance first, so at most one of each kind exists at a time.
	/// </summary>
	public class BattleMenuController : MonoBehaviour
	{
		// 各ポップアップの参照
		public GameObject RetirePopup { get; private set; }
		public GameObject OptionPopup { get; private set; }
		public GameObject SkillDetailPopup { get; private set; }

		//画像孫
		public GameObject MenuObject;
		[SerializeField] public GameObject OptionPopupPrefab;
		[SerializeField] private GameObject RetirePopupPrefab;
		[SerializeField] private GameObject SkillDetailPrefab;
		public Button CloseButton;
		public Button RetireButton;
		public Button OptionButton;
		//クエスト情報
		[SerializeField] private GameObject QuestInfoMainObject;
		[SerializeField] private Text LocationNameText;
		[SerializeField] private Text QuestNameText;
		[SerializeField] private Text WaveValueText;
		[SerializeField] private Text WaveMaxText;
		public Text GreenEngramNum;
		public Text BlueEngramNum;
		public Text GoldEngramNum;
		public Text TimeText;
		//魂結晶情報	
		[SerializeField] private Text SoulCrystalValueText;
		//スキルリスト
		[SerializeField] private GameObject SkillListBasePrefab;
		/// <summary>
		/// Indexed by list area. Area 0 holds normal attacks, 1 holds special attacks, 2 the job
		/// skill and 3 the ultimate. ChangTabFrame shows area 3 together with area 2, so tab 2
		/// displays both.
		/// </summary>
		[SerializeField] private GameObject[] ListAreaMainObjects;
		/// <summary>
		/// Read only by MoveFocusPosition, which takes the local y of the chosen point to decide
		/// how far to scroll the content.
		/// </summary>
		[SerializeField] private GameObject[] ListAreaFocusPoint;
		/// <summary>
		/// Its Length drives the loop in ChangTabFrame, so ListAreaMainObjects must have at least
		/// this many entries.
		/// </summary>
		[SerializeField] private GameObject[] ListTabFrameObects;
		[SerializeField] private GameObject ContentsObject;
		/// <summary>
		/// Must hold at least three buttons. SetCommandButtonEvent wires them to tabs 0, 1 and 2 by
		/// fixed index.
		/// </summary>
		[SerializeField] private Button[] ShortCutButtons;
		//ミッションリスト
		[SerializeField] private GameObject MissionMainObject;
		public GameObject MissionEmptyText;
		public GameObject MissionBaseObj;
		/// <summary>
		/// Parallel to MissionTexts. SetMissionData and UpdateMissionCheck loop over this array's
		/// length and index MissionTexts and the mission lists with the same i.
		/// </summary>
		[SerializeField] private GameObject[] MissionCheckIcons;
		[SerializeField] private Text[] MissionTexts;
		public Image MissionIcon;
		/// <summary>
		/// SetMissionData picks sprites by fixed index from 0 to 7, so the array needs at least
		/// eight entries.
		/// </summary>
		public Sprite[] MissionIconImage;
		//ユニット情報
		[SerializeField] private GameObject JobLogoObject;
		[SerializeField] private RawImage UnitIconImage;
		[SerializeField] private Text UnitNameText;
		[SerializeField] private Text UnitLevelText;
		[SerializeField] private UIAssetLoadController ClassNameImage;
		[SerializeField] private GameObject TrainingMainObject;
		[SerializeField] Toggle CoolDownToggle;
		[SerializeField] Toggle UltGaugeToggle;
		[SerializeField] Toggle BreakGaugeToggle;
		[SerializeField] Toggle PartyToggle;
		/// <summary>
		/// The toggle index equals the TrainingManager.InitialPositions value. SetTrainingSetting
		/// and SaveTrainingSetting convert between them by casting.
		/// </summary>
		[SerializeField] Toggle[] ResetPositionToggles;
		/// <summary>
		/// Index 0 stands for ThroughEnemy being true and index 1 for false.
		/// </summary>
		[SerializeField] Toggle[] EnemyPassToggles;
		[SerializeField] Animator CoolDownAnim;
		[SerializeField] Animator UltGaugeAnim;
		[SerializeField] Animator BreakGaugeAnim;
		[SerializeField] Animator PartyAnim;
		//スキル情報
		private UnitDataModel unitDM;
		private UserUnitData userUnit;
		/// <summary>
		/// AttackData and SpAttackData are filled by GetSkillData from the same skill list. A skill
		/// goes to SpAttackData when its last command is SpecialAttack, otherwise to AttackData.
		/// </summary>
		private List<Skill> AttackData = new List<Skill>();
		private List<Skill> SpAttackData = new List<Skill>();
		/// <summary>
		/// Holds every skill row instantiated by CreateSkillListBase, so ResetSkillData and
		/// ChangeTabEvent can destroy them all before rebuilding.
		/// </summary>
		private List<GameObject> ListObj = new List<GameObject>();
		/// <summary>
		/// The time scale in effect when the menu was opened. CloseMenu restores it in solo,
		/// offline and training play, then sets it back to 1.
		/// </summary>
		float prevTimeScale = 1f;
		/// <summary>
		/// Resting y of the scroll content, recorded in Awake before any rows exist. ResetSkillData
		/// and MoveFocusPosition scroll relative to it.
		/// </summary>
		private float contentsPosY;
		/// <summary>
		/// The tab shown in the skill list. CloseMenu resets it to 0, so a fresh open always starts
		/// on the normal-attack tab.
		/// </summary>
		private int currentIndex;
		/// <summary>
		/// oldInitialPositionIndex and oldThroughEnemyIndex remember the last selected toggle in
		/// each group. The switch sound then plays only when the selection actually changes.
		/// </summary>
		private int oldInitialPositionIndex;
		private int oldThroughEnemyIndex;

		//ポップアップdestrou用
		private float destTimeCount;
		/// <summary>
		/// Set to the length of the retire popup's close animation. DestroyRetirePopup counts
		/// destTimeCount up to this value in real time before destroying the popup.
		/// </summary>
		private float limitTime;
		/// <summary>
		/// Set when the menu opens during an ultimate. CloseMenu uses it to decide whether to force
		/// time back to 1 instead of restoring a saved zero.
		/// </summary>
		private bool isOpenInUlt = false;

		/// <summary>
		/// Captured on every OpenMenu. Timelimit also reads it each frame for the countdown.
		/// </summary>
		private GameDataManager.QuestData questData;
		private float timeLimit;

		//ミッション
		Color missionClearColor = new Color(1.0f, 1.0f, 1.0f);

		/// <summary>
		/// Unscaled seconds since the previous frame, computed by CalcRealDeltaTime from
		/// Time.realtimeSinceStartup. It stays meaningful while Time.timeScale is 0.
		/// </summary>
		float realDeltaTime;
		float lastRealTime;

		/// <summary>
		/// Button subscriptions and engram and crystal texts are set up once here. InitTexValue
		/// casts BattleManager.MyActor to AllyActor, so the battle manager and the player's actor
		/// must already exist when this object awakes.
		/// </summary>
		void Awake()
		{
			SetMainButtonEvent();
			SetCommandButtonEvent();
			InitTexValue();
			// Recorded before any rows are added, so it is the scroll position that the list is
			// reset to.
			contentsPosY = ContentsObject.GetComponent<RectTransform>().localPosition.y;

		}

		private void Start()
		{
			// The toggle groups only exist in training mode, so they are subscribed only there.
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				for (int i = 0; i < this.ResetPositionToggles.Length; i++)
				{
					// Copies the loop variable so each closure keeps its own toggle index rather
					// than the final value of i.
					int index = i;
					this.ResetPositionToggles[i].OnValueChangedAsObservable().Subscribe(a =>
					{
						if (a)
						{
							// A toggle group raises true for the newly selected toggle. Comparing
							// with the stored index keeps the sound from replaying when the same
							// option is confirmed again.
							if (index != oldInitialPositionIndex)
							{
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
								oldInitialPositionIndex = index;
							}
						}
					}).AddTo(this);
				}

				// Same pattern as the position toggles, tracked through oldThroughEnemyIndex.
				for (int i = 0; i < this.EnemyPassToggles.Length; i++)
				{
					int index = i;
					this.EnemyPassToggles[i].OnValueChangedAsObservable().Subscribe(a =>
					{
						if (a)
						{
							if (index != oldThroughEnemyIndex)
							{
								Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
								oldThroughEnemyIndex = index;
							}

						}
					}).AddTo(this);
				}
			}
		}

		//ゲーム開始前に行う初期化関数
		private void InitTexValue()
		{
			// The cast throws if the player's actor is not an AllyActor.
			AllyActor ally = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
			GreenEngramNum.text = ally.GreenEngramNum.ToString();
			BlueEngramNum.text = ally.BlueEngramNum.ToString();
			GoldEngramNum.text = ally.GoldEngramNum.ToString();
			SoulCrystalValueText.text = ally.GetSoulCrystalNum.ToString();
		}

		/// <summary>
		/// Real delta time must be computed before anything else reads it in the same frame.
		/// </summary>
		private void Update()
		{
			//リアルタイム取得
			CalcRealDeltaTime();
			Timelimit();
		}

		/// <summary>
		/// Counts real time rather than scaled time, because the menu may have set Time.timeScale
		/// to 0 and a scaled wait would never finish. Input is blocked until the close animation
		/// has had limitTime seconds to play.
		/// </summary>
		IEnumerator DestroyRetirePopup()
		{
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			while (this.destTimeCount < this.limitTime)
			{
				this.destTimeCount += this.realDeltaTime;
				yield return null;
			}
			// After the popup is destroyed, both counters are cleared so the next popup starts
			// from zero.
			Destroy(RetirePopup);
			this.destTimeCount = 0;
			this.limitTime = 0;
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}

		private void OnEnable()
		{
			StartCoroutine(CloseEventSetCoroutine());
		}

		/// <summary>
		/// Disables the back button and the event system for one frame, then registers CloseMenu as
		/// the back action. This keeps the press or tap that opened the menu from also closing it
		/// in the same frame.
		/// </summary>
		private IEnumerator CloseEventSetCoroutine()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			// Yielding 0 waits one frame, just like yielding null.
			yield return 0;
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
			Singleton<BackButtonManager>.Instance.SetEvent((MonoBehaviour)this, CloseMenu);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
		}

		/// <summary>
		/// Shows the pause menu and fills every panel for the current battle state.
		/// </summary>
		public void OpenMenu()
		{
			// Refuses to open while master data is still loading, while the parent is hidden,
			// after the battle has ended or been lost, or while another popup is already under
			// BattleUIController.PopupParent.
			if (!Singleton<BattleMasterDataManager>.Instance.IsLoaded ||
			   !this.gameObject.transform.parent.gameObject.GetActive() ||
			   PhotonSingleton<BattleManager>.Instance.IsBattleEnd ||
			   PhotonSingleton<BattleManager>.Instance.InLose ||
			   Singleton<BattleUIController>.Instance.PopupParent.transform.childCount != 0)
			{
				return;
			}

			// チュートリアル中の場合
			if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
			{
				// For tutorial values 4, 20 and 29, opening is blocked while the tutorial root is
				// active. For 4 and 29 it is also blocked while a tutorial movie object exists.
				if (Singleton<AdventureController>.Instance.ctrlObj.TutoRoot.GetActive())
				{
					return;
				}
				if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
				{
					if (Singleton<AdventureController>.Instance.ctrlObj.TutorialMovei != null)
					{
						return;
					}
				}
			}

			// The scale and ult flag are saved only on the first open. A repeated call while the
			// menu is visible would otherwise save the 0 that this method itself set.
			if (!this.MenuObject.GetActive())
			{
				prevTimeScale = Time.timeScale;
				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					isOpenInUlt = true;
				}
			}

			// Time is frozen only when CheckIsMulti returns true, which covers training, solo and
			// offline battles. In online play the battle keeps running behind the menu.
			if (CheckIsMulti())
			{
				Time.timeScale = 0;
				Singleton<CriSoundManager>.Instance.PauseSE(true);
			}

			// SE、BGM共にボリュームを落とす
			Singleton<CriSoundManager>.Instance.SetAllVolume(0.5f);
			// 戻るボタンを有効
			Singleton<BackButtonManager>.Instance.SetEneble(true);

			// During these tutorials the menu is moved onto the tutorial canvas and layer, and its
			// sorting order is raised so it draws there.
			if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
			{
				this.MenuObject.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
				this.MenuObject.layer = LayerMask.NameToLayer("AvdentureUI");
				Singleton<GameUIManager>.Instance.InitRectTransform(this.MenuObject);
				this.gameObject.GetComponent<Canvas>().sortingOrder = 52;
			}
			this.MenuObject.SetActive(true);
			this.questData = PhotonSingleton<BattleManager>.Instance.CurrentQuestData;

			ResetScrollMove();

			// userUnit and unitDM must be set before SetCommandList and SetUnitData, since rows
			// and unit info read them.
			userUnit = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(PhotonSingleton<BattleManager>.Instance.MyUnitID);
			unitDM = CacheManager.UnitMasterData[PhotonSingleton<BattleManager>.Instance.MyUnitID.ToString()];

			// Clears the rows left from a previous open, so the list is not built twice.
			ResetSkillData();
			SetCommandList();

			if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				this.QuestInfoMainObject.SetActive(true);
				this.MissionMainObject.SetActive(true);
				this.TrainingMainObject.SetActive(false);

				SetQuestData();
				// At tutorial value 4 the mission panel shows its empty text instead of mission
				// data.
				if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4)
				{
					MissionEmptyText.SetActive(true);
					MissionBaseObj.SetActive(false);
				}
				else
				{
					SetMissionData();
				}
			}
			else
			{
				// In training mode the retire button's first child text is relabeled, and the
				// popup built by CreateRetirePopup also uses its training wording.
				this.RetireButton.transform.GetChild(0).GetComponent<Text>().text = "退出";
				this.QuestInfoMainObject.SetActive(false);
				this.MissionMainObject.SetActive(false);
				this.TrainingMainObject.SetActive(true);
				SetTrainingSetting();
			}

			SetUnitData();

			// Retiring is disabled during the same tutorial values that OpenMenu treats specially.
			if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
			{
				this.RetireButton.interactable = false;
			}
			else
			{
				this.RetireButton.interactable = true;
			}
			OptionButton.interactable = true;
		}

		/// <summary>
		/// Closes the menu and restores the state that OpenMenu changed. It is the back-button
		/// handler set in CloseEventSetCoroutine.
		/// </summary>
		public void CloseMenu()
		{
			ResetSkillData();

			// ポップアップが表示されている場合は削除
			if (RetirePopup != null)
			{
				// The destroy counters are cleared as well, so a later DestroyRetirePopup starts
				// from zero.
				Destroy(RetirePopup);
				destTimeCount = 0;
				limitTime = 0;
			}

			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				SaveTrainingSetting();
			}

			this.MenuObject.SetActive(false);
			Singleton<BackButtonManager>.Instance.SetEneble(true);

			// Three cases restore time. At tutorial value 29, in the RolanUlt state with a system
			// window active, time stays frozen. If the menu was opened during an ult while time
			// was already 0, and something has set a nonzero scale meanwhile, time is forced to 1
			// rather than back to the saved 0. Otherwise the saved scale is restored.
			if (CheckIsMulti())
			{
				if (Singleton<GameDataManager>.Instance.userData.Tutorial == 29 && Singleton<BattleTutorialManager>.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.RolanUlt && Singleton<BattleTutorialManager>.Instance.IsActiveSystemWindow())
				{
					Time.timeScale = 0f;
				}
				else if (Time.timeScale != 0 && prevTimeScale == 0 && isOpenInUlt)
				{
					Time.timeScale = 1f;
				}
				else
				{
					Time.timeScale = prevTimeScale;
				}

				// Resetting to 1 means a stale zero cannot leak into a later open.
				prevTimeScale = 1f;
			}

			isOpenInUlt = false;
			currentIndex = 0;
			// Undoes OpenMenu's sound changes in every mode, even though only solo, offline and
			// training paused effects.
			Singleton<CriSoundManager>.Instance.PauseSE(false);
			Singleton<CriSoundManager>.Instance.SetAllVolume(1);
		}

		public void SetActive(bool isActive)
		{
			this.MenuObject.SetActive(isActive);
		}

		/// <summary>
		/// Returns true for training, solo or offline battles. These are the modes in which the
		/// menu may freeze Time.timeScale.
		/// </summary>
		bool CheckIsMulti()
		{
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				return true;
			}
			if (PhotonSingleton<BattleManager>.Instance.IsSoloBattle || PhotonNetwork.offlineMode)
			{
				return true;
			}

			return false;
		}

		private void SetMainButtonEvent()
		{
			// Subscriptions are tied to this component with AddTo, so they are disposed when it is
			// destroyed.
			this.CloseButton.onClick.AsObservable().Subscribe(_ => PushCloseButton()).AddTo(this);
			this.RetireButton.onClick.AsObservable().Subscribe(_ => PushRetireButton()).AddTo(this);
			this.OptionButton.onClick.AsObservable().Subscribe(_ => PushOptionButton()).AddTo(this);

			// In training mode each toggle drives the SwitchFlag of its own switch animator.
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				this.CoolDownToggle.OnValueChangedAsObservable().Subscribe(a => this.CoolDownAnim.SetBool("SwitchFlag", a)).AddTo(this);
				this.UltGaugeToggle.OnValueChangedAsObservable().Subscribe(a => this.UltGaugeAnim.SetBool("SwitchFlag", a)).AddTo(this);
				this.BreakGaugeToggle.OnValueChangedAsObservable().Subscribe(a => this.BreakGaugeAnim.SetBool("SwitchFlag", a)).AddTo(this);
				this.PartyToggle.OnValueChangedAsObservable().Subscribe(a => this.PartyAnim.SetBool("SwitchFlag", a)).AddTo(this);
			}
		}

		/// <summary>
		/// Re-registers itself as the back action, so each back press both keeps this handler in
		/// place and opens the menu, unless the battle is lost.
		/// </summary>
		public void SetBackButtonEvent()
		{
			Singleton<BackButtonManager>.Instance.SetEvent(this, SetBackButtonEvent);
			if (!PhotonSingleton<BattleManager>.Instance.InLose)
			{
				this.OpenMenu();
			}
		}

		/// <summary>
		/// Goes through BackButtonManager, so the close button runs whatever handler is currently
		/// registered, just as a device back press would. That handler is CloseMenu or
		/// NegativeAction.
		/// </summary>
		private void PushCloseButton()
		{
			Singleton<BackButtonManager>.Instance.PushBackButton();
		}

		private void PushRetireButton()
		{
			CreateRetirePopup();
		}

		private void PushOptionButton()
		{
			CreateOptionPopup();
		}

		/// <summary>
		/// Builds a confirmation popup under the menu and swaps the back action to NegativeAction
		/// until the popup closes.
		/// </summary>
		private void CreateRetirePopup()
		{
			if (RetirePopup != null)
			{
				Destroy(RetirePopup);
			}
			RetirePopup = Instantiate(this.RetirePopupPrefab);
			RetirePopup.transform.SetParent(this.MenuObject.transform);
			RectTransform rect = RetirePopup.GetComponent<RectTransform>();
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			// A zero size delta makes the rect match its anchors. SetAsLastSibling draws it above
			// the menu contents.
			rect.sizeDelta = Vector2.zero;
			RetirePopup.transform.SetAsLastSibling();

			var popupParam = RetirePopup.GetComponent<PopupObjects>();

			// Training mode uses exit wording, while a quest warns that experience and items
			// gained will be lost.
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				popupParam.titleText.text = "退出確認";
				popupParam.detailText.text = "トレーニングモードから退出します。\nよろしいですか？";
			}
			else
			{
				popupParam.titleText.text = "リタイアしますか？";
				popupParam.detailText.text = "リタイアするとクエスト中に入手した\nEXPとアイテムは失われます";
			}
			// First() limits each button to one response per popup instance.
			popupParam.positiveBtn.OnClickAsObservable().First().Subscribe(_ =>
			{
				PositiveButton();
			}).AddTo(popupParam);
			Singleton<BackButtonManager>.Instance.SetEvent(this, NegativeAction);
			// The negative button presses the back button, so it runs NegativeAction through the
			// same path as a device back press.
			popupParam.negativeBtn.OnClickAsObservable().First().Subscribe(_ =>
			{
				Singleton<BackButtonManager>.Instance.PushBackButton();
			}).AddTo(popupParam);
			// Stores the close animation's time so the destroy coroutine knows how long to wait.
			limitTime = popupParam.closeAnim.time;
		}

		/// <summary>
		/// Confirms the retire. Back input is disabled, normal time and sound are restored, and
		/// BattleManager.Retire is called. In training mode the current toggle settings are saved
		/// as well.
		/// </summary>
		void PositiveButton()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Time.timeScale = 1;
			PhotonSingleton<BattleManager>.Instance.Retire(true, false, false);
			Singleton<CriSoundManager>.Instance.PauseSE(false);
			Singleton<CriSoundManager>.Instance.SetAllVolume(1);
			if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
			{
				SaveTrainingSetting();
			}
		}

		/// <summary>
		/// Starts the popup's close animation by clearing PopupFlag, then starts DestroyRetirePopup
		/// by name to remove it after limitTime seconds.
		/// </summary>
		void NegativeAction()
		{
			this.RetirePopup.GetComponent<PopupObjects>().closeAnim.gameObject.GetComponent<Animator>().SetBool("PopupFlag", false);
			StartCoroutine("DestroyRetirePopup");
		}

		private void CreateOptionPopup()
		{
			if (OptionPopup != null)
			{
				Destroy(OptionPopup);
			}
			OptionPopup = Instantiate(this.OptionPopupPrefab);
			OptionPopup.transform.SetParent(this.MenuObject.transform);
			RectTransform rect = OptionPopup.GetComponent<RectTransform>();
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			rect.sizeDelta = Vector2.zero;
			OptionPopup.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Rebuilt on every detail-button click, and filled with data by the listener that calls
		/// it.
		/// </summary>
		private void CreateSkillDetailPopup()
		{
			if (SkillDetailPopup != null)
			{
				Destroy(SkillDetailPopup);
			}
			this.SkillDetailPopup = Instantiate(this.SkillDetailPrefab);
			SkillDetailPopup.transform.SetParent(this.MenuObject.transform);
			RectTransform rect = this.SkillDetailPopup.GetComponent<RectTransform>();
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			rect.sizeDelta = Vector2.zero;
			SkillDetailPopup.transform.SetAsLastSibling();
		}

		/// <summary>
		/// For BATTLESTEP quests the name is read from BattleStepDifficultyMasterData by difficulty
		/// and quest id. Other types use questData.questName.
		/// </summary>
		private void SetQuestData()
		{
			if (this.questData.questType == (int)GameDataManager.QuestType.BATTLESTEP)
			{
				var battleStepDifficultyDataModel = CacheManager.BattleStepDifficultyMasterData[this.questData.difficulty.ToString()][this.questData.questId.ToString()];
				this.QuestNameText.text = battleStepDifficultyDataModel.name;
			}
			else
			{
				this.QuestNameText.text = this.questData.questName;
			}

			// The current wave is written only while it does not exceed the wave count. Past the
			// last wave the text keeps its previous value.
			if (PhotonSingleton<BattleManager>.Instance.CurrentWave <= Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count)
			{
				this.WaveValueText.text = PhotonSingleton<BattleManager>.Instance.CurrentWave.ToString();
			}
			this.WaveMaxText.text = Singleton<BattleMasterDataManager>.Instance.Wave.Waves.Count.ToString();
			SetLocationName();
		}

		/// <summary>
		/// ウェーブのUI更新
		/// </summary>
		public void UpdateQuestWaveData()
		{
			WaveValueText.text = PhotonSingleton<BattleManager>.Instance.CurrentWave.ToString();
		}

		/// <summary>
		/// Plain quests use questData.locationName, and the four listed types look up the
		/// background location master by bgId. Any other quest type leaves the text unchanged.
		/// </summary>
		private void SetLocationName()
		{
			switch ((GameDataManager.QuestType)this.questData.questType)
			{
				case GameDataManager.QuestType.QUEST:
					this.LocationNameText.text = this.questData.locationName;
					break;
				case GameDataManager.QuestType.BATTLESTEP:
				case GameDataManager.QuestType.MULTIQUEST:
				case GameDataManager.QuestType.EVENTMULTIQUEST:
				case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
					this.LocationNameText.text = CacheManager.BgLocationMasterData[this.questData.bgId.ToString()].name;
					break;
			}
		}

		private void ResetScrollMove()
		{
			if (this.ContentsObject == null)
			{
				return;
			}

			// Stops inertial scrolling on the parent ScrollRect, so a leftover fling does not move
			// a freshly rebuilt list.
			ScrollRect scrollRect = ContentsObject.transform.parent.GetComponent<ScrollRect>();

			if (scrollRect != null)
			{
				scrollRect.StopMovement();
			}
		}

		/// <summary>
		/// Skill data must be gathered before the frame and rows for currentIndex are built from
		/// it.
		/// </summary>
		private void SetCommandList()
		{
			this.GetSkillData();
			this.ChangTabFrame(currentIndex);
			CreateCommandList(this.currentIndex);
		}

		/// <summary>
		/// Clears both skill lists, destroys every row and returns the content to its recorded
		/// resting y.
		/// </summary>
		public void ResetSkillData()
		{
			this.AttackData.Clear();
			this.SpAttackData.Clear();

			for (int i = 0; i < ListObj.Count; i++)
			{
				Destroy(ListObj[i]);
			}
			ListObj.Clear();
			RectTransform rectTransform = this.ContentsObject.GetComponent<RectTransform>();
			rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, contentsPosY);
		}

		private void SetCommandButtonEvent()
		{
			this.ShortCutButtons[0].OnClickAsObservable().Subscribe(_ => ChangeTabEvent(0)).AddTo(this);
			this.ShortCutButtons[1].OnClickAsObservable().Subscribe(_ => ChangeTabEvent(1)).AddTo(this);
			this.ShortCutButtons[2].OnClickAsObservable().Subscribe(_ => ChangeTabEvent(2)).AddTo(this);
		}

		/// <summary>
		/// The new y is contentsPosY minus the focus point's y. For example, with contentsPosY 0
		/// and a focus point at -300, the content moves to 300.
		/// </summary>
		private void MoveFocusPosition(int index)
		{
			RectTransform rect = ContentsObject.GetComponent<RectTransform>();
			float t = ListAreaFocusPoint[index].GetComponent<RectTransform>().localPosition.y;
			rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y - (rect.localPosition.y - contentsPosY + t));
			ContentsObject.transform.parent.GetComponent<ScrollRect>().StopMovement();
		}

		/// <summary>
		/// Clears only the rows, not AttackData or SpAttackData, so switching tabs reuses the
		/// skills gathered on open.
		/// </summary>
		private void ChangeTabEvent(int index)
		{
			ResetScrollMove();

			for (int i = 0; i < ListObj.Count; i++)
			{
				Destroy(ListObj[i]);
			}
			ListObj.Clear();

			ChangTabFrame(index);
			CreateCommandList(index);
			this.currentIndex = index;
		}

		/// <summary>
		/// Shows only the area and frame matching the index.
		/// </summary>
		private void ChangTabFrame(int index)
		{
			for (int i = 0; i < this.ListTabFrameObects.Length; i++)
			{
				bool isSelected = index == i;
				this.ListAreaMainObjects[i].SetActive(isSelected);
				this.ListTabFrameObects[i].SetActive(isSelected);

				// Area 3, the ultimate, has no tab frame of its own, so it follows tab 2's
				// visibility.
				if (i == 2 && i + 1 < this.ListAreaMainObjects.Length)
				{
					this.ListAreaMainObjects[i + 1].SetActive(isSelected);
				}
			}
		}

		/// <summary>
		/// Each skill needs at least one command, because the last entry of Command decides which
		/// list it joins.
		/// </summary>
		private void GetSkillData()
		{
			var skills = this.GetSkills(PhotonSingleton<BattleManager>.Instance.MyUnitID);

			for (int i = 0; i < skills.Count; i++)
			{
				bool isSpcialAttack = false;
				if (skills[i].Command[skills[i].Command.Count - 1] == Command.SpecialAttack)
				{
					isSpcialAttack = true;
				}
				else
				{
					isSpcialAttack = false;
				}

				if (isSpcialAttack)
				{
					this.SpAttackData.Add(skills[i]);
				}
				else
				{
					this.AttackData.Add(skills[i]);
				}
			}
		}

		/// <summary>
		/// Tabs 0 and 1 build one row per skill. Tab 2 builds a single job-skill row in area 2 and
		/// a single ultimate row in area 3. Any other index builds nothing.
		/// </summary>
		private void CreateCommandList(int index)
		{
			switch (index)
			{
				case 0:
					for (int i = 0; i < this.AttackData.Count; i++)
					{
						this.SetSkillData(this.AttackData[i], 0);
					}
					break;
				case 1:
					for (int i = 0; i < this.SpAttackData.Count; i++)
					{
						this.SetSkillData(this.SpAttackData[i], 1);
					}
					break;
				case 2:
					this.SetJobSkillData(2);
					this.SetUltSkillData(3);
					break;
			}
		}

		/// <summary>
		/// Every row is registered in ListObj so it can be destroyed later.
		/// </summary>
		private GameObject CreateSkillListBase(Transform parent)
		{
			var skillListBaseObj = Instantiate(this.SkillListBasePrefab);
			skillListBaseObj.transform.SetParent(parent);
			var rect = skillListBaseObj.GetComponent<RectTransform>();
			rect.localPosition = Vector3.zero;
			rect.localScale = Vector3.one;
			ListObj.Add(skillListBaseObj);
			return skillListBaseObj;
		}

		/// <summary>
		/// A command rank of 0 or less marks the skill as still locked, so the row also shows the
		/// level at which it unlocks.
		/// </summary>
		private void SetSkillData(Skill skillData, int areaIndex)
		{
			var skillList = this.CreateSkillListBase(this.ListAreaMainObjects[areaIndex].transform);

			var skillListBase = skillList.GetComponent<SkillListBaseController>();
			skillListBase.SetBattleMenuFlag(true);
			if (userUnit.commandList[skillData.Index] <= 0)
			{
				skillListBase.SetUnlockLevel(GetSkillUnlockLv(skillData.Index));
			}
			skillListBase.SetData(skillData, userUnit.commandList[skillData.Index]);
			skillListBase.SetSkillRank(GetSkillMaxRank(skillData.Index), userUnit.commandList[skillData.Index]);
			// The listener reads the unit's command list at click time, so the popup shows the
			// rank as it is then.
			skillListBase.ViewDetailButton.OnClick.AddListener(() =>
			{
				CreateSkillDetailPopup();
				var popupControlelr = SkillDetailPopup.GetComponent<BattleSkillPopupController>();
				popupControlelr.SetData(skillData, userUnit.commandList[skillData.Index]);
				popupControlelr.SetSkillRank(GetSkillMaxRank(skillData.Index), userUnit.commandList[skillData.Index]);
			});
		}

		/// <summary>
		/// The ultimate row and its detail popup are both filled from unitDM.ougi_id.
		/// </summary>
		private void SetUltSkillData(int areaIndex)
		{
			var skillList = this.CreateSkillListBase(this.ListAreaMainObjects[areaIndex].transform);

			var skillListBase = skillList.GetComponent<SkillListBaseController>();
			skillListBase.SetBattleMenuFlag(true);
			skillListBase.SetUltData(unitDM.ougi_id);
			skillListBase.ViewDetailButton.OnClick.AddListener(() =>
			{
				CreateSkillDetailPopup();
				var popupControlelr = SkillDetailPopup.GetComponent<BattleSkillPopupController>();
				popupControlelr.SetUltData(unitDM.ougi_id);
			});
		}

		/// <summary>
		/// The job skill id is the job enum value plus BattleModulus.JobSkillID. A Ranger whose
		/// TrapID is in the ranger dictionary uses that entry first. Otherwise the general
		/// job-skill dictionary is tried. If neither has an entry, the row gets an empty name and
		/// null data, and no detail listener is added.
		/// </summary>
		private void SetJobSkillData(int areaIndex)
		{
			var skillList = this.CreateSkillListBase(this.ListAreaMainObjects[areaIndex].transform);

			var skillListBase = skillList.GetComponent<SkillListBaseController>();
			skillListBase.SetBattleMenuFlag(true);
			int Jobskill_id = (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job + BattleModulus.JobSkillID;
			if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job == Job.Ranger &&
			   Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary.ContainsKey(PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID))
			{
				skillListBase.SetJobActionData(Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID].Root.Name, Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID]);
				skillListBase.ViewDetailButton.OnClick.AddListener(() =>
				{
					CreateSkillDetailPopup();
					var popupControlelr = SkillDetailPopup.GetComponent<BattleSkillPopupController>();
					popupControlelr.SetJobActionData(Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID].Root.Name, Singleton<BattleMasterDataManager>.Instance.RangerJobSkillDictionary[PhotonSingleton<BattleManager>.Instance.MyActor.Status.TrapID]);
				});
			}
			else if (Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary.ContainsKey(Jobskill_id))
			{
				skillListBase.SetJobActionData(Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[Jobskill_id].Root.Name, Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[Jobskill_id]);
				skillListBase.ViewDetailButton.OnClick.AddListener(() =>
				{
					CreateSkillDetailPopup();
					var popupControlelr = SkillDetailPopup.GetComponent<BattleSkillPopupController>();
					popupControlelr.SetJobActionData(Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[Jobskill_id].Root.Name, Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[Jobskill_id]);
				});
			}
			else
			{
				skillListBase.SetJobActionData(string.Empty, null);
			}
		}

		/// <summary>
		/// Walks the rarity's unlock rows in dictionary order, looking for the first pair where
		/// this command's column goes from 0 to 1, and returns the later row's level. For example,
		/// rows at lv 1 with command03 = 0 and lv 20 with command03 = 1 give 20 for index 2. It
		/// returns 200 when no such pair exists, when there are fewer than two rows, or when the
		/// index is above 6.
		/// </summary>
		private int GetSkillUnlockLv(int commandIndex)
		{
			Dictionary<string, UnitUnlockDataModel> unlockData = CacheManager.UnitUnlockMasterData[unitDM.rarity.ToString()];
			List<UnitUnlockDataModel> dataList = new List<UnitUnlockDataModel>(unlockData.Values);

			for (int i = 0; i < dataList.Count; i++)
			{
				// エラー防止
				if (i + 1 >= dataList.Count)
				{
					return 200;
				}

				if (commandIndex == 0)
				{
					if (dataList[i].command01 == 0 && dataList[(i + 1)].command01 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 1)
				{
					if (dataList[i].command02 == 0 && dataList[(i + 1)].command02 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 2)
				{
					if (dataList[i].command03 == 0 && dataList[(i + 1)].command03 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 3)
				{
					if (dataList[i].command04 == 0 && dataList[(i + 1)].command04 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 4)
				{
					if (dataList[i].command05 == 0 && dataList[(i + 1)].command05 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 5)
				{
					if (dataList[i].command06 == 0 && dataList[(i + 1)].command06 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
				else if (commandIndex == 6)
				{
					if (dataList[i].command07 == 0 && dataList[(i + 1)].command07 == 1)
					{
						return dataList[(i + 1)].lv;
					}
				}
			}
			return 200;
		}

		/// <summary>
		/// Builds one Skill per nonzero id from GetSkillIDList. The slot index i is kept as Index,
		/// so ranks and command lookups still match their slot even when earlier slots are skipped.
		/// </summary>
		private List<Skill> GetSkills(int unitID)
		{
			var skillList = new List<Skill>();
			var skillIDList = this.GetSkillIDList(unitID);
			var unitCommandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];
			var commandList = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID).commandList;
			for (int i = 0; i < skillIDList.Count; i++)
			{
				if (skillIDList[i] == 0)
					continue;
				var skill = new Skill();
				skill.SkillID = skillIDList[i];
				skill.SkillBaseID = CacheManager.SkillMasterData[skillIDList[i].ToString()].base_id;
				skill.SkillRank = commandList[i];
				skill.Index = i;
				skill.Root = new BattleSkillParams(CacheManager.SkillBaseMasterData[skill.SkillBaseID.ToString()], skillIDList[i]);
				skill.Details = new List<BattleSkillDetail>();

				var details = CacheManager.SkillAtkMasterData[skillIDList[i].ToString()];
				foreach (var detail in details.Values)
				{
					skill.Details.Add(new BattleSkillDetail(detail));
				}

				skill.Command = new List<Command>();
				string[] commands = unitCommandMaster[skill.Index.ToString()].command.GetArgs();
				foreach (var command in commands)
				{
					// Each master command value is shifted by one when cast, so master value 0
					// maps to Command value 1.
					skill.Command.Add((Command)(command.ToInt32() + 1));
				}
				skill.SubRole = skill.Root.SubRole;

				// Upgrade data comes from the skill base id at the current rank. When there is
				// none, no upgrades are applied.
				var data = skill.SkillBaseID.GetSkillUpgradeDataModel(skill.SkillRank);
				if (data != null)
				{
					skill.SetUpgrade(data.upgrade_type1, data.upgrade_value1);
					skill.SetUpgrade(data.upgrade_type2, data.upgrade_value2);
					skill.SetUpgrade(data.upgrade_type3, data.upgrade_value3);
				}
				skillList.Add(skill);
			}

			skillList.Sort((s1, s2) =>
			{
				return s1.Index - s2.Index;
			});
			return skillList;
		}

		/// <summary>
		/// Takes the commands and index from the first command master row whose skill_id equals the
		/// skill's base id.
		/// </summary>
		private void SetCommand(Skill skill, Dictionary<string, UnitCommandDataModel> commandMaster)
		{
			skill.Command = new List<Command>();
			string[] commands = null;
			foreach (var data in commandMaster.Values)
			{
				if (data.skill_id == skill.SkillBaseID)
				{
					commands = data.command.GetArgs();
					skill.Index = data.index;
					break;
				}
			}
			for (int i = 0; i < commands.Length; i++)
			{
				skill.Command.Add((Command)(commands[i].ToInt32() + 1));
			}
		}

		/// <summary>
		/// 適用されるスキルIDを全て取得する関数。BattleManagerInitializeと複製。
		/// </summary>
		/// <returns>The skill identifier list.</returns>
		/// <param name="unitID">Unit identifier.</param>
		public List<int> GetSkillIDList(int unitID)
		{
			// One id per command slot in the unit's command master, and each result is a
			// skill_evolve value from SkillUpgradeMasterData. A slot whose commandIndexList entry
			// is 0 uses the master's skill id, and a rank of 0 there is looked up as rank "1".
			// Other slots use GetCurrentSkillId at the slot's rank.
			List<int> skillIDList = new List<int>();

			var unitCommandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];
			var userUnitDataModel = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID);
			var commandList = userUnitDataModel.commandList;
			for (int i = 0; i < unitCommandMaster.Count; i++)
			{
				if (userUnitDataModel.commandIndexList[i] == 0)
				{
					// もしコマンドの順番が初期化状態だった場合
					if (commandList[i] == 0)
					{
						skillIDList.Add(CacheManager.SkillUpgradeMasterData[unitCommandMaster[i.ToString()].skill_id.ToString()]["1"].skill_evolve);
					}
					else
					{
						skillIDList.Add(CacheManager.SkillUpgradeMasterData[unitCommandMaster[i.ToString()].skill_id.ToString()][commandList[i].ToString()].skill_evolve);
					}
				}
				else
				{
					skillIDList.Add(CacheManager.SkillUpgradeMasterData[userUnitDataModel.GetCurrentSkillId(i, userUnitDataModel.unitDM).ToString()][commandList[i].ToString()].skill_evolve);
				}
			}

			return skillIDList;
		}

		/// <summary>
		/// The maximum rank is the command's column in the last unlock row for the unit's rarity.
		/// It is 0 when the table is empty or the index is above 6.
		/// </summary>
		private int GetSkillMaxRank(int commandIndex)
		{
			int skillMaxRank = 0;

			Dictionary<string, UnitUnlockDataModel> unlockData = CacheManager.UnitUnlockMasterData[this.userUnit.unitDM.rarity.ToString()];
			List<UnitUnlockDataModel> dataList = new List<UnitUnlockDataModel>(unlockData.Values);
			if (dataList.Count > 0)
			{
				switch (commandIndex)
				{
					case 0:
						skillMaxRank = dataList[dataList.Count - 1].command01;
						break;
					case 1:
						skillMaxRank = dataList[dataList.Count - 1].command02;
						break;
					case 2:
						skillMaxRank = dataList[dataList.Count - 1].command03;
						break;
					case 3:
						skillMaxRank = dataList[dataList.Count - 1].command04;
						break;
					case 4:
						skillMaxRank = dataList[dataList.Count - 1].command05;
						break;
					case 5:
						skillMaxRank = dataList[dataList.Count - 1].command06;
						break;
					case 6:
						skillMaxRank = dataList[dataList.Count - 1].command07;
						break;
				}
			}

			return skillMaxRank;
		}

		/// <summary>
		/// Picks the mission icon by quest type first, then fills the mission texts and check marks
		/// from the user's mission progress for that quest.
		/// </summary>
		private void SetMissionData()
		{
			switch ((GameDataManager.QuestType)this.questData.questType)
			{
				case GameDataManager.QuestType.QUEST:
					// These stay 1 when no quest or story entry matches, and a storyType of 1
					// selects icon 0.
					int storyId = 1;
					int storyType = 1;
					foreach (var questData in CacheManager.QuestMasterData.Values)
					{
						if (questData.ContainsKey(this.questData.questId.ToString()))
						{
							storyId = questData[this.questData.questId.ToString()].story_id;
							break;
						}
					}

					foreach (var storyData in CacheManager.StoryMasterData.Values)
					{
						if (storyData.ContainsKey(storyId.ToString()))
						{
							storyType = storyData[storyId.ToString()].type;
							break;
						}
					}

					this.MissionIcon.sprite = (storyType == 1) ? MissionIconImage[0] : MissionIconImage[1];
					break;
				case GameDataManager.QuestType.BATTLESTEP:
					this.MissionIcon.sprite = MissionIconImage[4];
					break;
				case GameDataManager.QuestType.MULTIQUEST:
					this.MissionIcon.sprite = this.MissionIconImage[2];
					break;
				case GameDataManager.QuestType.EVENTMULTIQUEST:
					if (questData.eventType == 4 || questData.eventType == 1000)
					{
						this.MissionIcon.sprite = MissionIconImage[5];
					}
					else if (questData.eventType == 9)
					{
						this.MissionIcon.sprite = MissionIconImage[6];
					}
					else if (questData.eventType == 2000)
					{
						this.MissionIcon.sprite = MissionIconImage[7];
					}
					else
					{
						this.MissionIcon.sprite = this.MissionIconImage[3];
					}
					break;
				case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
					this.MissionIcon.sprite = this.MissionIconImage[3];
					break;
			}

			// BATTLESTEP quests have no missions, so the empty text is shown instead.
			if (this.questData.questType == (int)GameDataManager.QuestType.BATTLESTEP)
			{
				MissionEmptyText.SetActive(true);
				MissionBaseObj.SetActive(false);
			}
			else
			{
				MissionEmptyText.SetActive(false);
				MissionBaseObj.SetActive(true);
				ZoneDataModel zoneData;
				Dictionary<string, ZoneMissionDataModel> zoneMissionData;
				MultiQuestDataModel multiQuestData;
				Dictionary<string, MultiQuestMissionDataModel> multiQuestMissionData;
				EventMultiQuestDataModel eventMultiQuestData;
				Dictionary<string, EventQuestMissionDataModel> eventMultiQuestMissionData;
				List<ZoneMissionDataModel> zoneMissionList = new List<ZoneMissionDataModel>();
				List<MultiQuestMissionDataModel> multiQuestMissionList = new List<MultiQuestMissionDataModel>();
				List<EventQuestMissionDataModel> eventMissionList = new List<EventQuestMissionDataModel>();

				ExperienceZoneDataModel experienceZoneData;
				Dictionary<string, ExperienceZoneMissionDataModel> experienceMissionData;
				List<ExperienceZoneMissionDataModel> experienceMissionList = new List<ExperienceZoneMissionDataModel>();

				DimensionQuestDataModel dimensionQuestData;
				Dictionary<string, DimensionMissionDataModel> dimensionMissionData;
				List<DimensionMissionDataModel> dimensionMissionList = new List<DimensionMissionDataModel>();

				switch ((GameDataManager.QuestType)this.questData.questType)
				{
					case GameDataManager.QuestType.QUEST:
						zoneData = CacheManager.ZoneMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
						zoneMissionData = CacheManager.ZoneMissionMasterData[zoneData.id.ToString()];
						zoneMissionList = new List<ZoneMissionDataModel>(zoneMissionData.Values);
						break;
					case GameDataManager.QuestType.MULTIQUEST:
						multiQuestData = CacheManager.MultiQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
						multiQuestMissionData = CacheManager.MultiQuestMissionMasterData[multiQuestData.id.ToString()];
						multiQuestMissionList = new List<MultiQuestMissionDataModel>(multiQuestMissionData.Values);
						break;
					case GameDataManager.QuestType.EVENTMULTIQUEST:
						if (questData.eventType == 2000)
						{
							dimensionQuestData = CacheManager.DimensionQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
							dimensionMissionData = CacheManager.DimensionMissionMasterData[dimensionQuestData.id.ToString()];
							dimensionMissionList = new List<DimensionMissionDataModel>(dimensionMissionData.Values);
						}
						else if (!PhotonSingleton<BattleManager>.Instance.IsRaidBattle && questData.eventType != 9)
						{
							eventMultiQuestData = CacheManager.EventMultiQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()];
							eventMultiQuestMissionData = CacheManager.EventQuestMissionMasterData[eventMultiQuestData.id.ToString()];
							eventMissionList = new List<EventQuestMissionDataModel>(eventMultiQuestMissionData.Values);
						}
						else
						{
							MissionEmptyText.SetActive(true);
							MissionBaseObj.SetActive(false);
							return;
						}
						break;
					case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
						experienceZoneData = CacheManager.ExperienceZoneMasterData[questData.questId.ToString()];
						experienceMissionData = CacheManager.ExperienceZoneMissionMasterData[questData.questId.ToString()];
						experienceMissionList = new List<ExperienceZoneMissionDataModel>(experienceMissionData.Values);
						break;
				}

				// Each mission list read below must have at least as many entries as there are
				// check icons, or indexing throws.
				for (int i = 0; i < MissionCheckIcons.Length; i++)
				{
					var flags = 0;
					switch ((GameDataManager.QuestType)this.questData.questType)
					{
						case GameDataManager.QuestType.QUEST:
							this.MissionTexts[i].text = zoneMissionList[i].summery;
							zoneData = CacheManager.ZoneMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
							if (Singleton<GameDataManager>.Instance.userZoneMissionData.missionData.ContainsKey(zoneData.id.ToString()))
							{
								flags = Singleton<GameDataManager>.Instance.userZoneMissionData.missionData[zoneData.id.ToString()][i];
							}
							break;
						case GameDataManager.QuestType.MULTIQUEST:
							this.MissionTexts[i].text = multiQuestMissionList[i].summery;
							multiQuestData = CacheManager.MultiQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
							if (Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData.ContainsKey(multiQuestData.id.ToString()))
							{
								flags = Singleton<GameDataManager>.Instance.userMultiQuestMissionData.missionData[multiQuestData.id.ToString()][i];
							}
							break;
						case GameDataManager.QuestType.EVENTMULTIQUEST:
							if (questData.eventType == 2000)
							{
								this.MissionTexts[i].text = dimensionMissionList[i].summery;
								dimensionQuestData = CacheManager.DimensionQuestMasterData[questData.difficulty.ToString()][questData.questId.ToString()];
								if (Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData.ContainsKey(dimensionQuestData.id.ToString()))
								{
									flags = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.missionData[dimensionQuestData.id.ToString()][i];
								}
							}
							else
							{
								this.MissionTexts[i].text = eventMissionList[i].summery;
								eventMultiQuestData = CacheManager.EventMultiQuestMasterData[questData.questId.ToString()][questData.difficulty.ToString()];
								if (Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData.ContainsKey(eventMultiQuestData.id.ToString()))
								{
									flags = Singleton<GameDataManager>.Instance.userEventMultiQuestMissionData.missionData[eventMultiQuestData.id.ToString()][i];
								}
							}
							break;
						case GameDataManager.QuestType.SOLOEXPERIENCEQUEST:
							this.MissionTexts[i].text = experienceMissionList[i].summery;
							experienceZoneData = CacheManager.ExperienceZoneMasterData[questData.questId.ToString()];
							if (Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData.ContainsKey(experienceZoneData.id.ToString()))
							{
								flags = Singleton<GameDataManager>.Instance.userExperienceZoneMissionData.missionData[experienceZoneData.id.ToString()][i];
							}
							break;
					}

					// A stored flag of 1 marks the mission as cleared. A missing progress entry
					// leaves flags at 0, which hides the check.
					if (flags == 1)
					{
						MissionCheckIcons[i].SetActive(true);
					}
					else
					{
						MissionCheckIcons[i].SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Hides every check icon and sets every mission text to missionClearColor, which is white.
		/// </summary>
		public void UpdateMissionCheck()
		{
			for (int i = 0; i < this.MissionCheckIcons.Length; i++)
			{
				this.MissionCheckIcons[i].SetActive(false);
				this.MissionTexts[i].color = missionClearColor;
			}
		}

		private void SetUnitData()
		{
			SetUnitTextData();
			LoadUnitInfoImage();
		}

		private void SetUnitTextData()
		{
			this.UnitNameText.text = this.unitDM.name;
			this.UnitLevelText.text = this.userUnit.level.ToString();
		}

		/// <summary>
		/// The job id is zero-padded to four digits in the logo path, so job 12 becomes jo0012.
		/// </summary>
		private void LoadUnitInfoImage()
		{
			this.ClassNameImage.Load("/Image/icon/job_logo/jo" + string.Format("{0:D4}", this.unitDM.job_id) + "_logo_tex");
			this.LoadJobLogoImage();
			this.LoadUnitIconImage();
		}

		private void LoadJobLogoImage()
		{
			// Adds the loader component if the object lacks one, so the following GetComponent
			// always finds it.
			if (this.JobLogoObject.GetComponent<UIAssetLoadController>() == null)
			{
				this.JobLogoObject.AddComponent<UIAssetLoadController>();
			}
			var uiAssetLoadController = this.JobLogoObject.GetComponent<UIAssetLoadController>();
			uiAssetLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
			string id = UnitStatusView.ConvertID(this.unitDM.job_id);
			uiAssetLoadController.Load("/Image/icon/job_medium/jo" + id + "_medium_tex");
		}

		private void LoadUnitIconImage()
		{
			// The unit icon reuses the ultimate cut-in illustrations, keyed by unit id and then
			// skin id. The color texture goes to both the RawImage and the material's _MainTex,
			// and the alpha texture goes to _AlphaTex.
			var colorTex = (Texture2D)Singleton<BattleEffectManager>.Instance.UltCutInColorIllusts[PhotonSingleton<BattleManager>.Instance.MyUnitID][PhotonSingleton<BattleManager>.Instance.MyActor.Status.SkinID];
			this.UnitIconImage.texture = colorTex;
			this.UnitIconImage.material.SetTexture("_MainTex", colorTex);

			var alphaTex = (Texture2D)Singleton<BattleEffectManager>.Instance.UltCutInAlphaIllusts[PhotonSingleton<BattleManager>.Instance.MyUnitID][PhotonSingleton<BattleManager>.Instance.MyActor.Status.SkinID];
			this.UnitIconImage.material.SetTexture("_AlphaTex", alphaTex);
		}


		public void UpdateSoulCrystal()
		{
			AllyActor ally = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
			SoulCrystalValueText.text = ally.GetSoulCrystalNum.ToString();
		}

		/// <summary>
		/// UI更新
		/// </summary>
		public void UpdateEngrum()
		{
			// Same refresh as InitTexValue, for the engram counts only.
			AllyActor ally = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
			GreenEngramNum.text = ally.GreenEngramNum.ToString();
			BlueEngramNum.text = ally.BlueEngramNum.ToString();
			GoldEngramNum.text = ally.GoldEngramNum.ToString();
		}

		/// <summary>
		/// Loads TrainingManager's values into the toggles. Each animator is jumped straight to its
		/// on or off loop state, so the switches show the right position without playing a
		/// transition.
		/// </summary>
		private void SetTrainingSetting()
		{
			this.CoolDownToggle.isOn = Singleton<TrainingManager>.Instance.EnableRecast;
			this.UltGaugeToggle.isOn = Singleton<TrainingManager>.Instance.FullUltGauge;
			this.BreakGaugeToggle.isOn = Singleton<TrainingManager>.Instance.EnableBreak;
			this.PartyToggle.isOn = Singleton<TrainingManager>.Instance.ActiveAllyAI;

			this.CoolDownAnim.SetBool("SwitchFlag", this.CoolDownToggle.isOn);
			this.CoolDownAnim.Play(CoolDownToggle.isOn ? "Switch_On_Loop" : "Switch_Off_Loop");

			this.UltGaugeAnim.SetBool("SwitchFlag", this.UltGaugeToggle.isOn);
			this.UltGaugeAnim.Play(UltGaugeToggle.isOn ? "Switch_On_Loop" : "Switch_Off_Loop");

			this.BreakGaugeAnim.SetBool("SwitchFlag", this.BreakGaugeToggle.isOn);
			this.BreakGaugeAnim.Play(BreakGaugeToggle.isOn ? "Switch_On_Loop" : "Switch_Off_Loop");

			this.PartyAnim.SetBool("SwitchFlag", this.PartyToggle.isOn);
			this.PartyAnim.Play(PartyToggle.isOn ? "Switch_On_Loop" : "Switch_Off_Loop");

			for (int i = 0; i < this.ResetPositionToggles.Length; i++)
			{
				this.ResetPositionToggles[i].isOn = false;
			}
			// Clearing the group first, then setting one toggle, leaves exactly one position
			// selected. The cast requires InitialPosition to be a valid index.
			this.ResetPositionToggles[(int)Singleton<TrainingManager>.Instance.InitialPosition].isOn = true;

			for (int i = 0; i < this.EnemyPassToggles.Length; i++)
			{
				this.EnemyPassToggles[i].isOn = false;
			}
			var passIndex = Singleton<TrainingManager>.Instance.ThroughEnemy ? 0 : 1;
			this.EnemyPassToggles[passIndex].isOn = true;

			// Records the loaded selections as the last chosen ones for the change-sound checks in
			// Start.
			this.oldInitialPositionIndex = (int)Singleton<TrainingManager>.Instance.InitialPosition;
			this.oldThroughEnemyIndex = passIndex;
		}

		/// <summary>
		/// Writes the toggles back to TrainingManager, applies them to every ally and enemy actor,
		/// and then persists them.
		/// </summary>
		private void SaveTrainingSetting()
		{
			Singleton<TrainingManager>.Instance.EnableRecast = this.CoolDownToggle.isOn;
			Singleton<TrainingManager>.Instance.FullUltGauge = this.UltGaugeToggle.isOn;
			Singleton<TrainingManager>.Instance.EnableBreak = BreakGaugeToggle.isOn;
			Singleton<TrainingManager>.Instance.ActiveAllyAI = PartyToggle.isOn;

			for (int i = 0; i < this.ResetPositionToggles.Length; i++)
			{
				// The first toggle found on decides the position. If none is on, the previous
				// value is kept.
				if (this.ResetPositionToggles[i].isOn)
				{
					Singleton<TrainingManager>.Instance.InitialPosition = (TrainingManager.InitialPositions)i;
					break;
				}
			}
			Singleton<TrainingManager>.Instance.ThroughEnemy = this.EnemyPassToggles[0].isOn;

			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
			{
				actor.ReflectTrainingSettings();
			}

			foreach (var actor in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
			{
				actor.ReflectTrainingSettings();
			}

			Singleton<TrainingManager>.Instance.SaveTrainingSetting();
		}

		/// <summary>
		/// On the first frame lastRealTime is 0, so it is seeded first and the delta comes out as
		/// 0. For example, readings of 10.00 and then 10.02 give 0.02.
		/// </summary>
		void CalcRealDeltaTime()
		{
			if (this.lastRealTime == 0)
			{
				this.lastRealTime = Time.realtimeSinceStartup;
			}
			this.realDeltaTime = Time.realtimeSinceStartup - this.lastRealTime;
			this.lastRealTime = Time.realtimeSinceStartup;
		}

		public float GetRealDeltaTime()
		{
			return realDeltaTime;
		}

		/// <summary>
		/// Remaining time is the quest limit minus BattleUIController's counted time, shown as
		/// minutes and two-digit seconds. For example, 125.7 seconds truncates to 125 and displays
		/// 2:05. During tutorial values 4, 20 and 29 a fixed 99:99 is shown instead.
		/// </summary>
		void Timelimit()
		{
			timeLimit = Singleton<BattleUIController>.Instance.GetCountTime();
			timeLimit = questData.timeLimit - timeLimit;

			if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
			{
				TimeText.text = "99:99";
			}
			else
			{
				TimeText.text = ((int)timeLimit / 60) + ":" + ((int)timeLimit % 60).ToString().PadLeft(2, '0');
			}
		}
	}
}
