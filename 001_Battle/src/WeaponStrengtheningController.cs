/*
 * Runs a two-stage weapon strengthening screen: the player first picks a base weapon from a paged
 * list, then picks material weapons to consume, while a preview shows the resulting level,
 * awakening, stats, weapon points and stack icons. Init wires the buttons, the back key and a
 * per-frame check that enables the strengthen button. MakeWeaponList is a coroutine stored in
 * CoroutineList, and each caller stops the running one before starting another. The focus type
 * passed to MakeWeaponList sets NowFocusType, nowFocus and weaponScene, which the sort and refine
 * callbacks read back later. Selected materials sit in StrengtheningList with their icons in
 * MaterialWeaponList; adding or removing one refreshes the preview and the exp gauge, which come
 * from TotalExp, GetLevelUpValue and SetExpValue.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;

public class WeaponStrengtheningController : MonoBehaviour
{
	// 1ページの表示数
	public const int WeaponMaxPageNum = 20;

	public WeaponIconController weaponIconController;

	// 解放個数表示オブジェクト
	public GameObject[] AwakeObjs = new GameObject[4];
	/// <summary>
	/// Markers for awakening steps the selected materials would add, lit from the current awakening
	/// up to the previewed total.
	/// </summary>
	public GameObject[] newAwakeObjs = new GameObject[4];

	// 武器情報
	public Text WeaponNameText;
	public Text NowLvText, MaxLvText;
	public Text HpValueText, HpUpValueText;
	public Text AtkValueText, AtkUpValueText;
	public Text AgiValueText, AgiUpValueText;
	public Text MainSkillNameText, SubSkillNameText;
	public Button BaseChangeBtn;
	public Button StrengthBtn;
	public Text LightLvValueText;
	public Text LightLvUpValueText;

	public Text StackNameText;
	/// <summary>
	/// Current stack icons. On each refresh every descendant not named Stack01 to Stack05 is
	/// destroyed before icons are reloaded.
	/// </summary>
	public RawImage[] StackIcons = new RawImage[5];
	/// <summary>
	/// Markers for stacks gained by the preview, covering indexes from the current stack count up
	/// to the previewed count.
	/// </summary>
	public GameObject[] newStackIcons = new GameObject[5];

	/// <summary>
	/// Chosen material weapons keyed by user weapon id. Enumeration order is used as selection
	/// order by SelectNum, and the count picks the icon slot in AddWeaponIcon.
	/// </summary>
	public Dictionary<long, UserWeaponData> StrengtheningList = new Dictionary<long, UserWeaponData>();

	public int MaxSelectNum = 6;
	/// <summary>
	/// 1-based current page. The arrow buttons pass NowPageNum ± 1, and MakeWeaponList disables
	/// whichever arrow would leave the range 1 to max page.
	/// </summary>
	public int NowPageNum = 1;

	// 強化武器欄
	public GameObject[] MaterialParents = new GameObject[6];
	public Text PageText;
	public Button LeftArrowBtn;
	public Button RightArrowBtn;

	public GameObject WeaponContent;
	public GameObject WeaponListObject;

	public GameObject WeaponMaterialIcon;
	/// <summary>
	/// True while the MakeWeaponList coroutine is still adding rows.
	/// </summary>
	public bool IsMakeList;

	public Action MultiAction;

	public Scrollbar ScrollBar;

	public Slider ExpSlider;

	/// <summary>
	/// Green used for any value the preview raises: awakening text, weapon points and HP/ATK/AGI.
	/// </summary>
	public Color32 UpColor = new Color32(0, 255, 60, 255);
	public Color32 expDefColor = new Color32(40, 255, 255, 255);
	/// <summary>
	/// Gauge fill color used when the materials add exp and the base is still below its rarity's
	/// max level; expDefColor is used otherwise.
	/// </summary>
	public Color32 expUpColor = new Color32(40, 255, 120, 255);

	// ソートボタン
	public Button SortBtn;
	// 錬成ボタン
	public Button RefineBtn;

	/// <summary>
	/// The "StrengthFlag" bool is set true when the material list opens and false when returning to
	/// base selection.
	/// </summary>
	public Animator anim;

	// 強化武器シーンの威力状態
	public WeaponScene weaponScene = WeaponScene.Strength;

	// 消費甲冑欄
	public GameObject[] materialWeapon = new GameObject[6];
	/// <summary>
	/// Icon object per selected material id. It must hold the same keys as StrengtheningList,
	/// because RemoveWeaponIcon indexes it directly.
	/// </summary>
	public Dictionary<long, GameObject> MaterialWeaponList = new Dictionary<long, GameObject>();

	// 選択フォーカスタイプ
	public WeaponStrengthFocusType NowFocusType;

	// 経験値割合
	public Text ExpPercentText;


	// 強化武器プレビューポップアップ
	public GameObject StrengthPopup;
	// 選択中の武器データ
	public UserWeaponData select_weapon_data;

	public GameObject EmptyTextObj;

	// ソート名テキスト
	public Text SortText;
	/// <summary>
	/// Candidate list handed to the sort and refine popups. It is rebuilt from the current focus
	/// each time one opens.
	/// </summary>
	private List<WeaponSortData> DataList = new List<WeaponSortData>();

	//ダイスロール
	public GameObject dramRollPrefab;
	//錬成
	public GameObject refinePrefab;

	/// <summary>
	/// Per-job filter flags for the current weaponScene. They are rebuilt by InitJobSortDic
	/// whenever the scene changes, and CommonSort and the popups read them.
	/// </summary>
	Dictionary <WeaponJob, bool> JobSortDic;

	public bool IsDetail = false;

	/// <summary>
	/// Integer copy of the focus type set by MakeWeaponList. The popups branch on 0, whose branch
	/// draws from the base-weapon list, and the sort callbacks cast it back to pick the split.
	/// </summary>
	private int nowFocus;

	/// <summary>
	/// Set by a sort or refine callback so the next MakeWeaponList uses the list it is given
	/// instead of re-sorting. MakeWeaponList clears it after use.
	/// </summary>
	public bool IsSort;

	public WeaponDetailController weaponDetailController;

	public Action EndAction;

	public Text WeaponHaveNumText;
	public Text WeaponMaxNumText;

	/// <summary>
	/// Handle of the running list-building coroutine, kept so it can be stopped before a new build
	/// starts.
	/// </summary>
	private IEnumerator CoroutineList;

	// 初期化処理
	public void Init(Action multiAction)
	{

		// Init needs the multi-action callback, which is forwarded to the strengthening popup when
		// the strengthen button is pressed.
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Weapon_Strengthening);

		MultiAction = multiAction;

		// データ数更新
		WeaponHaveNumText.text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count.ToString();
		WeaponMaxNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString ();

		// 常時判定処理
		this.UpdateAsObservable().Subscribe(_ => 
		{
			// Runs every frame: the strengthen button is interactable only while at least one
			// material is selected.
			if (StrengtheningList.Count > 0) 
			{
				StrengthBtn.interactable = true;
			}
			else
			{
				// 強化ボタン未操作
				StrengthBtn.interactable = false;
			}
		});

		// Job flags are loaded before sorting because CommonSort inside InitStrengSortData reads
		// JobSortDic.
		InitJobSortDic(weaponScene);
		Dictionary<long, UserWeaponData> SortedData = InitStrengSortData();

		// 表示数調整
		int MaxPage = 0;
		// Page label for the first screen, using round-up division; MakeWeaponList recomputes it
		// from the list it actually shows.
		if(SortedData.Count != 0)
		{
			EmptyTextObj.SetActive(false);
			if (SortedData.Count % WeaponMaxPageNum > 0) 
			{
				MaxPage = SortedData.Count / WeaponMaxPageNum + 1;
			} 
			else 
			{
				MaxPage = SortedData.Count / WeaponMaxPageNum;
			}
			PageText.text = "1/" + MaxPage.ToString ();
		}
		else
		{
			EmptyTextObj.SetActive(true);
			PageText.text = "1/1";
		}



		// Stops any earlier build first so two coroutines never clear and fill WeaponContent at
		// the same time.
		if (CoroutineList != null)
			StopCoroutine(CoroutineList);
		CoroutineList = MakeWeaponList (1,WeaponStrengthFocusType.Base);
		StartCoroutine (CoroutineList);

		// 強化武器選択ボタン押下
		BaseChangeBtn
			.OnClickAsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
		{
			// Like every button handler here, this only fires with fewer than two touches and
			// Escape not held. It drops all selections and returns to base selection.
			ChangeSelectBase ();
		}).AddTo(this);

		// 強化実行ボタン押下
		StrengthBtn
			.OnClickAsObservable ()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
		{
			// プレビューポップアップ生成
			GameObject obj = Instantiate(StrengthPopup);
			// The popup is parented to the UI canvas and its RectTransform reset, then it receives
			// the selected base, this controller and the Init callback.
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one);
			WeaponStrengtheningDetailController com = obj.GetComponent<WeaponStrengtheningDetailController>();
			com.Init(select_weapon_data, this , multiAction);
		}).AddTo(this);


		// ページ送り用左ボタン押下
		LeftArrowBtn
			.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
			{
				// Only reachable while the left arrow is interactable, which MakeWeaponList allows
				// only above page 1.
				if (CoroutineList != null)
					StopCoroutine(CoroutineList);
				CoroutineList = MakeWeaponList (NowPageNum - 1,NowFocusType);	
				StartCoroutine (CoroutineList);
			}
		).AddTo(this);


		// ページ送り用右ボタン押下
		RightArrowBtn
			.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
			{

				if (CoroutineList != null)
					StopCoroutine(CoroutineList);
				// Only reachable while the right arrow is interactable, which MakeWeaponList
				// allows only below the last page.
				CoroutineList = MakeWeaponList (NowPageNum + 1,NowFocusType);
				StartCoroutine (CoroutineList);

			}
		).AddTo(this);

		// ソートボタン押下
		SortBtn
			.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
			{
				// Opens the sort popup on the canvas and moves its scroll area to a fixed anchored
				// position.
				GameObject obj = Instantiate(dramRollPrefab);
				obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one);

				GameObject ScrollArea = obj.transform.FindChild("DramRollScrollArea").gameObject;

				RectTransform rect = ScrollArea.GetComponent<RectTransform>();
				rect.localPosition = Vector3.zero;
				rect.anchoredPosition = new Vector3(398f, -32f, 0);
				rect.localScale = Vector3.one;

				WeaponDramRollController.Request request;
				// With focus 0 the candidates are all base weapons. Otherwise they are the
				// material candidates, which exclude the selected base.
				if(nowFocus ==  0)
				{
					DataList = new List<WeaponSortData> (WeaponSort.GetStrengBaseWeaponSortData());

					// The callback sets IsSort, reapplies the focus split to the popup's result,
					// and rebuilds the list from page 1 with that order.
					request = new WeaponDramRollController.Request ( IsDetail, weaponScene, DataList, JobSortDic, response => {

						IsSort = true;

						response.result = WeaponSort.returnDevideWeaponDataSortDataList(response.result, (WeaponStrengthFocusType)nowFocus);

						// 並び替え処理
						SortUpdate(response.result);
					});



					ScrollDramRollController scrollCom = obj.GetComponent<ScrollDramRollController>();

					if(scrollCom == null)
					{
						scrollCom = obj.AddComponent<ScrollDramRollController>();
					}

					// The first popup entry is hidden when choosing a base and shown when choosing
					// materials. The second entry's "UnitSortText" label differs per mode.
					scrollCom.ContentsList[0].gameObject.SetActive(false);

					Text TypeName = scrollCom.ContentsList[1].transform.FindChild("UnitSortText").GetComponent<Text>();
					TypeName.text = "レア度";

					WeaponDramRollController com = obj.GetComponent<WeaponDramRollController>();
					com.Set(request);
					com.Init();
				}
				else
				{
					// Material mode needs select_weapon_data set, since that weapon is excluded
					// from the candidates.
					DataList = new List<WeaponSortData> (WeaponSort.GetExceptMyWeaponDataList(select_weapon_data));

					request = new WeaponDramRollController.Request ( IsDetail, weaponScene, DataList, JobSortDic, response => {

						IsSort = true;

						response.result = WeaponSort.returnDevideWeaponDataSortDataList(response.result, (WeaponStrengthFocusType)nowFocus);

						// 並び替え処理
						SortUpdate(response.result);
					});

					ScrollDramRollController scrollCom = obj.GetComponent<ScrollDramRollController>();

					if(scrollCom == null)
					{
						scrollCom = obj.AddComponent<ScrollDramRollController>();
					}

					scrollCom.ContentsList[0].gameObject.SetActive(true);

					Text TypeName = scrollCom.ContentsList[1].transform.FindChild("UnitSortText").GetComponent<Text>();
					TypeName.text = "レアリティ降順";

					WeaponDramRollController com = obj.GetComponent<WeaponDramRollController>();
					com.Set(request);
					com.Init();
				}

			}
		).AddTo(this);

		// 錬成ボタン押下
		RefineBtn
			.OnClickAsObservable()
			.Where(x => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape))
			.Subscribe(_ => 
				{
					// Opens the refine popup with the same two candidate sources as the sort
					// popup. Its callback reorders the list in the same way.
					GameObject obj = Instantiate(refinePrefab);
					obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one);

					WeaponRefineController com = obj.GetComponent<WeaponRefineController>();

					WeaponRefineController.Request request;
					if(nowFocus == 0) 
					{
						DataList = new List<WeaponSortData> (WeaponSort.GetStrengBaseWeaponSortData());

						request = new WeaponRefineController.Request ( weaponScene, DataList, JobSortDic, response => {

							IsSort = true;

							response.result = WeaponSort.returnDevideWeaponDataSortDataList(response.result, (WeaponStrengthFocusType)nowFocus);

							// 並び替え処理
							SortUpdate(response.result);
						});

					} 
					else 
					{
						DataList = new List<WeaponSortData> (WeaponSort.GetExceptMyWeaponDataList(select_weapon_data));

						request = new WeaponRefineController.Request ( weaponScene, DataList, JobSortDic, response => {

							IsSort = true;

							response.result = WeaponSort.returnDevideWeaponDataSortDataList(response.result, (WeaponStrengthFocusType)nowFocus);

							// 並び替え処理
							SortUpdate(response.result);
						});
					}

					com.Set(request);
					com.Init();

				}
			).AddTo(this);

		// The back key runs EndAction when one is assigned; otherwise it destroys this screen's
		// GameObject.
		Singleton<BackButtonManager>.Instance.SetEvent(this,() => 
			{
				if( EndAction != null )
				{
					EndAction();
				}
				else
				{
					Destroy(this.gameObject);
				}
			}, null);
	}

	// ソート済み武器リスト取得
	public Dictionary<long, UserWeaponData> InitStrengSortData()
	{
		// Wraps every base candidate in a sort result, sorts it with the stored default sort type
		// and job flags, and splits it by NowFocusType. It returns a dictionary keyed by id whose
		// enumeration order carries the sorted order.
		Dictionary<long, UserWeaponData> SortedData = new Dictionary<long, UserWeaponData> ();

		// ソートするための武器リストを取得
		List<WeaponSortData> WeaponDataList = new List<WeaponSortData> (WeaponSort.GetStrengBaseWeaponSortData ());
		List<WeaponSort.Result> result = WeaponDataList.ConvertAll (x => new WeaponSort.Result (x));

		// ソート実行
		result = WeaponSort.CommonSort (WeaponSort.LoadSortDefaultType(weaponScene), JobSortDic, ref result);
		result = WeaponSort.returnDevideWeaponDataSortDataList (result, NowFocusType);

		// 並び替えた武器データを返す
		SortedData = WeaponSort.returnUserWeaponSortData (result);

		return SortedData;
	}

	// ソート済み武器リスト取得
	public Dictionary<long, UserWeaponData> InitMaterialSortData()
	{
		// Same pipeline as InitStrengSortData, but the source excludes select_weapon_data, so a
		// base must be selected first.
		Dictionary<long, UserWeaponData> SortedData = new Dictionary<long, UserWeaponData> ();

		// ソートするための武器リストを取得
		List<WeaponSortData> WeaponDataList = new List<WeaponSortData> (WeaponSort.GetExceptMyWeaponDataList (select_weapon_data));
		List<WeaponSort.Result> result = WeaponDataList.ConvertAll (x => new WeaponSort.Result (x));

		// ソート実行
		result = WeaponSort.CommonSort (WeaponSort.LoadSortDefaultType(weaponScene), JobSortDic, ref result);

		// 指定した状態で仕分け
		result = WeaponSort.returnDevideWeaponDataSortDataList (result, NowFocusType);

		// 並び替えた武器データを返す
		SortedData = WeaponSort.returnUserWeaponSortData (result);

		return SortedData;
	}


	// 武器情報更新処理
	public void UpdateWeaponDetail( UserWeaponData uwData ,bool isUpdate, bool isEnd)
	{
		// Stores the base before anything else, because GetLevelUpValue and the exp helpers read
		// select_weapon_data.
		select_weapon_data = uwData;

		int levelUpvalue = 0;
		// Awakening gain is the sum of awakening + 1 over selected materials sharing the base's
		// weapon_id. It is clamped to 4 further down.
		int awakeUpValue = UpAwakeNum (uwData);

		// 選択された武器に強化クリックしてる武器を食わせて上がるレベルを取る
		levelUpvalue = GetLevelUpValue (select_weapon_data);

		// レベルが登録できる上限を超えたら上限レベルに変更
		int setLv = 1;

		// Level preview capped at the rarity's maxlv. For example level 18 + 5 gained with maxlv
		// 20 gives setLv 20, while 18 + 1 gives 19.
		if( levelUpvalue + select_weapon_data.level >= CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [uwData.weapon_id.ToString ()].rarity.ToString ()].maxlv) 
		{
			setLv = CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [uwData.weapon_id.ToString ()].rarity.ToString ()].maxlv;
		} 
		else 
		{
			setLv = levelUpvalue + select_weapon_data.level;
		}

		// Clamp so previewed awakening stops at 4. With awakening 2 and a gain of 3, the gain
		// becomes 2.
		if (awakeUpValue != 0) 
		{
			if (uwData.awakening + awakeUpValue >= 4) {
				awakeUpValue = 4 - uwData.awakening;
			}
		}

		// 現在のマスタ参照
		WeaponDataModel weaponData = CacheManager.WeaponMasterData[uwData.weapon_id.ToString()];
		// 強化前の武器データ
		WeaponAllData _weaponAllData = ComboExtensions.GetWeaponAllData( uwData.weapon_id, uwData.level, uwData.awakening );
		// 強化後の武器データ
		WeaponAllData weaponAllData = ComboExtensions.GetWeaponAllData( uwData.weapon_id, setLv, uwData.awakening + awakeUpValue );

		// 武器リストの更新じゃなければ
		if (isUpdate != true) 
		{
			// Only when called without the update flag (a base picked from the list) are the main
			// icon and the exp gauge redrawn from scratch.
			weaponIconController.SetAll( CacheManager.WeaponMasterData[uwData.weapon_id.ToString()] , uwData , true , false , true);
			weaponIconController.UpdateColor (null, false);

			ExpSlider.value = SetExpValue(TotalExp(), select_weapon_data.level);

			ExpPercentText.text = ((int)(ExpSlider.value*100)).ToString() + "%";
		}


		// 武器名
		WeaponNameText.text = weaponData.name;
		NowLvText.text =  setLv.ToString();
		MaxLvText.text = CacheManager.WeaponRarityMasterData [weaponData.rarity.ToString()].maxlv.ToString();

		// 初期化
		for (int i = 0; i < AwakeObjs.Length; i++) 
		{
			// Clears then lights one marker per current awakening step.
			AwakeObjs [i].SetActive (false);
		}

		// 武器強化値（解放数）
		for (int i = 0; i < uwData.awakening; i++) 
		{
			AwakeObjs[i].SetActive(true);
		}


		// 武器強化値（解放数）
		// 強化実行された場合は強化後の値で処理をするため、リストの更新前は初期化しない
		if (isEnd != true)
		{
			// During a preview only markers at or beyond the previewed total are turned off. After
			// a strengthen run all are cleared and the icon's awakening display is reset from the
			// weapon data.
			for(int i = 0; i < newAwakeObjs.Length; i++)
			{
				if( uwData.awakening + awakeUpValue <= i)
				{
					newAwakeObjs[i].SetActive(false);		
				}	
			}
		}
		else
		{
			// 強化後なら選択されている武器数分の初期化 表示上はおかしくなるのでアイコンの初期化関数を呼び出す
			for(int i = 0; i < newAwakeObjs.Length; i++)
			{
					newAwakeObjs[i].SetActive(false);		
			}

			weaponIconController.SetAwakeNum (uwData);
		}


		// 武器の強化数表示
		for (int i = 0; i < uwData.awakening + awakeUpValue; i++)
		{
			// Lights only the gained steps. With awakening 1 and a gain of 2, indexes 1 and 2 turn
			// on.
			if( uwData.awakening <= i)
			{
				newAwakeObjs[i].SetActive(true);

			}
		}

		// 解放値変化状態の時
		if( uwData.awakening < uwData.awakening + awakeUpValue) 
		{
			// Below 4 the icon shows "+n" text; reaching 4 blanks the text and shows the AwakeMax
			// object instead.
			if ( uwData.awakening + awakeUpValue < 4 ) 
			{
				weaponIconController.AwakeNumText.text = "+"+(uwData.awakening + awakeUpValue).ToString();

				// 強化値オブジェクト初期化
				weaponIconController.AwakeMax.SetActive (false);
			} 
			else 
			{
				weaponIconController.AwakeNumText.text = string.Empty;

				// 強化値文字列初期化
				weaponIconController.AwakeMax.SetActive (true);
			}

			// 上がる文字の色を設定
			weaponIconController.AwakeNumText.color = UpColor;
		} 
		else 
		{
			// 強化値文字列
			weaponIconController.SetAwakeNum (uwData);

			// 文字の色を設定
			weaponIconController.AwakeNumText.color = new Color32(255, 255, 60, 255);
		}

		// ステータス表示
		HpValueText.text = "+" + weaponAllData.parameters.HP.ToString ();
		// Totals shown are the previewed stats, not the current ones.
		AtkValueText.text = "+" + weaponAllData.parameters.Atk.ToString ();
		AgiValueText.text = "+" + weaponAllData.parameters.Agi.ToString ();

		// プレビュー上がるステータス表示
		HpUpValueText.text = "+" + (weaponAllData.parameters.HP - _weaponAllData.parameters.HP).ToString ();
		// Increase texts are previewed minus current. With no materials they read "+0".
		AtkUpValueText.text = "+" + (weaponAllData.parameters.Atk - _weaponAllData.parameters.Atk).ToString ();
		AgiUpValueText.text = "+" + (weaponAllData.parameters.Agi - _weaponAllData.parameters.Agi).ToString ();

		// 武器ポイント更新
		LightLvValueText.text = "+" + ComprehensiveExtensions.GetWeaponPoint(uwData.weapon_id, setLv, uwData.awakening + awakeUpValue);
		// Point gain is the previewed level and awakening's weapon point minus the weapon's
		// current point.
		LightLvUpValueText.text = "+" + (ComprehensiveExtensions.GetWeaponPoint (uwData.weapon_id, setLv, uwData.awakening + awakeUpValue) - ComprehensiveExtensions.GetWeaponPoint (uwData)).ToString ();

		for (int i = 0; i < StackIcons.Length; i++) 
		{
			// GetComponentsInChildren also returns inactive objects and the icon's own transform.
			// Destroy takes effect after this frame, so the loop still sees the whole list.
			Transform[] childList = StackIcons [i].transform.GetComponentsInChildren<Transform>(true);

			foreach (Transform obj in childList) 
			{
				if (obj.name == "Stack01" || 
					obj.name == "Stack02" || 
					obj.name == "Stack03" || 
					obj.name == "Stack04" || 
					obj.name == "Stack05") 
				{
					continue;
				}
				Destroy (obj.gameObject);
			}

			StackIcons [i].gameObject.SetActive (false);
		}

		for (int i = 0; i < newStackIcons.Length; i++) 
		{
			newStackIcons [i].gameObject.SetActive (false);
		}

		// 武器にスタックがあったら
		if (weaponData.stack_id != 0) 
		{

			// 名前
			StackNameText.text = CacheManager.StackMasterData[weaponData.stack_id.ToString()].stack_name.ToString();

			// One icon per current active stack, loaded from a path built from the stack ID passed
			// through Complete(4).
			for (int i = 0; i < _weaponAllData.ActiveStackAbility.Stack; i++) 
			{
				// 表示
				StackIcons [i].gameObject.SetActive (true);

				StackIcons[i].GetComponent<UIAssetLoadController>().Load("/Image/icon/Stack/gs" + _weaponAllData.ActiveStackAbility.ID.Complete (4) + "_tex", false, true);
			}

			for(int i = 0; i < weaponAllData.ActiveStackAbility.Stack; i++)
			{
				// Stacks the weapon already has are skipped, so only newly gained stacks get a
				// marker.
				if( i < _weaponAllData.ActiveStackAbility.Stack )
				{
					continue;
				}

				newStackIcons[i].gameObject.SetActive(true);
			}
		}
		else
		{
			StackNameText.text = string.Empty;
		}

		// 価値上がったら色を変化
		if ( ComprehensiveExtensions.GetWeaponPoint (uwData) < ComprehensiveExtensions.GetWeaponPoint (uwData.weapon_id, setLv, uwData.awakening + awakeUpValue)) 
		{
			// The point text turns green only when the previewed weapon point is strictly higher
			// than the current one.
			LightLvValueText.color = UpColor;
		}
		else
		{
			LightLvValueText.color = new Color32 (255, 255, 255, 255);
		}

		// レベルか解放数上がったら ステータス文字に色を加える
		if( levelUpvalue != 0 || awakeUpValue != 0 )
		{
			// Stat totals turn green when either the level or the awakening would rise.
			HpValueText.color = UpColor;
			AtkValueText.color = UpColor;
			AgiValueText.color = UpColor;
		}
		else
		{
			HpValueText.color = new Color32 (255, 255, 255, 255);
			AtkValueText.color = new Color32 (255, 255, 255, 255);
			AgiValueText.color = new Color32 (255, 255, 255, 255);
		}

		// 経験値スライダー調整
		if (TotalExp () > 0 && uwData.level < CacheManager.WeaponRarityMasterData [weaponData.rarity.ToString ()].maxlv) 
		{
			// Green fill only when the materials give exp and the base is below maxlv, because at
			// maxlv extra exp raises nothing.
			ExpSlider.transform.FindChild ("Fill Area/Fill").GetComponent<Image> ().color = expUpColor;
		}
		else 
		{
			ExpSlider.transform.FindChild ("Fill Area/Fill").GetComponent<Image> ().color = expDefColor;
		}

		ExpPercentText.text = ((int)(ExpSlider.value*100)).ToString() + "%";

		// メインスキル名称
		if( weaponData.main_weapon_skill_id != 0)
		{
			// A skill id of 0 means no skill, and the name is blanked.
			MainSkillNameText.text = CacheManager.WeaponMainSkillBaseMasterData[weaponData.main_weapon_skill_id.ToString()].name;
		}
		else
		{
			MainSkillNameText.text = string.Empty;
		}

		// サブスキル名称
		if( weaponData.sub_weapon_skill_id != 0)
		{
			// Sub skill names are looked up by skill id, then by the weapon's upgrade_rank.
			SubSkillNameText.text = CacheManager.WeaponSubSkillMasterData[weaponData.sub_weapon_skill_id.ToString()][ uwData.upgrade_rank.ToString()].name;
		}
		else
		{
			SubSkillNameText.text = string.Empty;
		}
	}


	// 強化武器欄を展開
	public void ChangeSelectMaterial()
	{
		// Handed to each base row as a callback. It opens the material panel and rebuilds the list
		// on page 1 in material focus.
		anim.SetBool ("StrengthFlag", true);

		// リストを生成　強化武器選択用
		if (CoroutineList != null)
			StopCoroutine(CoroutineList);
		CoroutineList = MakeWeaponList (1 , WeaponStrengthFocusType.Material);
		StartCoroutine (CoroutineList);
	}

	// 強化武器選択用表示に
	public void ChangeSelectBase()
	{
		// Selections and icons are cleared before the base is nulled, so nothing reads a stale
		// base during the rebuild.
		StrengtheningList.Clear ();

		// 武器アイコン消去
		ResetWeaponIcon ();

		select_weapon_data = null;

		anim.SetBool ("StrengthFlag", false);

		weaponScene = WeaponScene.Strength;

		InitJobSortDic(weaponScene);

		// リストを生成　強化武器選択用
		if (CoroutineList != null)
			StopCoroutine (CoroutineList);
		CoroutineList = MakeWeaponList (1, WeaponStrengthFocusType.Base);
		StartCoroutine (CoroutineList);
	}
		
	IEnumerator MakeWeaponList(int NowPage , WeaponStrengthFocusType type, Dictionary<long, UserWeaponData> sortList = null)
	{

		// Coroutine that sets the focus, picks or sorts the data, clears old rows, sets up paging
		// and instantiates this page's rows a few per frame.
		IsMakeList = true;

		NowFocusType = type;

		nowFocus = (int)type;

		// Child transforms are captured before any new rows are added, so only previous rows get
		// destroyed.
		Transform[] child = WeaponContent.transform.GetComponentsInChildren<Transform>();

		Dictionary<long, UserWeaponData> dataList = new Dictionary<long, UserWeaponData> ();

		if (type == WeaponStrengthFocusType.Base) 
		{
			weaponScene = WeaponScene.Strength;
			InitJobSortDic(weaponScene);

			// Re-sorts with the stored defaults unless a caller supplied an order. A supplied list
			// is used once, and IsSort is reset.
			if (sortList == null && IsSort != true)
			{
				dataList = InitStrengSortData ();
			} 
			else
			{
				dataList = sortList;
				IsSort = false;
			}

			SortText.text = WeaponSort.GetSortName(WeaponSort.LoadSortDefaultType(weaponScene));

		}
		else
		{
			weaponScene = WeaponScene.StrengthMaterial;

			InitJobSortDic(weaponScene);

			if (sortList == null && IsSort != true)
			{
				dataList = InitMaterialSortData ();
			} 
			else 
			{
				dataList = sortList;
				IsSort = false;
			}

			SortText.text = WeaponSort.GetSortName(WeaponSort.LoadSortDefaultType(weaponScene));

			// For this one stored default sort type the label is replaced with a fixed two-line
			// string.
			if (WeaponSort.LoadSortDefaultType (weaponScene) == 1) 
			{
				SortText.text = "レアリティ\n降順";
			}
		}

		// Every captured transform not named "Content" is destroyed, which includes the old rows
		// and their children.
		foreach(Transform obj in child)
		{
			if (obj.name != "Content") 
			{
				Destroy (obj.gameObject);
			}
		}

		// Moves the scrollbar back to its value 1 end whenever a page is rebuilt.
		ScrollBar.value = 1f;

		NowPageNum = NowPage;

		int max_page = 1;

		if (dataList.Count % WeaponMaxPageNum > 0){
			max_page = dataList.Count / WeaponMaxPageNum + 1;
		} else {
			max_page = dataList.Count / WeaponMaxPageNum;
		}

		// With 3 pages, page 1 enables only the right arrow, page 2 enables both and page 3
		// enables only the left. A single page keeps both visible but disabled.
		if (max_page > 1) 
		{
			LeftArrowBtn.gameObject.SetActive(true);
			RightArrowBtn.gameObject.SetActive(true);
			if (NowPage > 1) 
			{
				if (max_page <= NowPage) 
				{
					RightArrowBtn.interactable = false;	
					LeftArrowBtn.interactable = true;	

				} 
				else 
				{
					RightArrowBtn.interactable = true;	
					LeftArrowBtn.interactable = true;	
				}
			} 
			else 
			{
				RightArrowBtn.interactable = true;	
				LeftArrowBtn.interactable = false;	
			}
		}
		else
		{
			LeftArrowBtn.interactable = false;	
			RightArrowBtn.interactable = false;
		}

		// An empty list shows the empty-text object and the page label "1/1".
		if(dataList.Count != 0)
		{
			EmptyTextObj.SetActive(false);
			PageText.text = NowPage.ToString() +  "/" + max_page.ToString();
		}
		else
		{
			EmptyTextObj.SetActive(true);
			PageText.text = "1/1";
		}

		int instanceCnt = 0;

		List<UserWeaponData> WeaponDataList = new List<UserWeaponData> ();

		foreach (KeyValuePair<long, UserWeaponData> dic in dataList) 
		{
			 WeaponDataList.Add(dic.Value);
		}

		// Page slice bounds. For 45 items, page 2 covers indexes 20 to 39, and the last page, 3,
		// runs to Count, covering 40 to 44.
		int startIdx = (NowPage-1) * WeaponMaxPageNum;

		for (int i = startIdx; i < (NowPage >= max_page ? WeaponDataList.Count : startIdx + WeaponMaxPageNum); i++) 
		{
			// Yields one frame after every six instantiated rows to spread the work across frames.
			if(instanceCnt > 5)
			{
				yield return 0;
				instanceCnt = 0;
			}

			GameObject obj = Instantiate(WeaponListObject);
			RectTransform rt = obj.GetComponent<RectTransform>();

			rt.SetParent(this.WeaponContent.transform);
			rt.localScale = Vector3.one;
			rt.localPosition = Vector3.zero;
			rt.sizeDelta = Vector2.zero;

			// Base rows get callbacks to open the material list and to show the weapon's details.
			// Material rows get this controller so they can add and remove selections.
			if(type == WeaponStrengthFocusType.Base)
			{
				WeaponStrengtheningBaseListObjectController com = obj.GetComponent<WeaponStrengtheningBaseListObjectController>();
				com.Init(WeaponDataList[i], ChangeSelectMaterial , UpdateWeaponDetail);

			}
			else 
			{
				WeaponStrengtheningMaterialListObjectController com = obj.GetComponent<WeaponStrengtheningMaterialListObjectController>();
				com.Init(WeaponDataList[i], this);			

			}
				
			instanceCnt++;
		}

		IsMakeList = false;
	}

	public int TotalExp()
	{
		// Sums rarity material_exp × level over all materials. Two materials with material_exp 100
		// at levels 3 and 5 give 800.
		int total = 0;
		foreach(KeyValuePair<long, UserWeaponData> dic in StrengtheningList)
		{
			total += CacheManager.WeaponRarityMasterData[CacheManager.WeaponMasterData[dic.Value.weapon_id.ToString()].rarity.ToString()].material_exp * dic.Value.level;
		}

		return total;
	}

	// 武器が何番目に選択されて増えたのか
	public int SelectNum(UserWeaponData uwData)
	{
		// Returns the 1-based position in enumeration order, so the third of three selected
		// returns 3. If the id is absent it returns Count, and 0 when the list is empty.
		int position = 0;

		foreach (KeyValuePair<long, UserWeaponData> dic in StrengtheningList) 
		{
			position++;

			if (dic.Value.id == uwData.id) 
			{
				break;
			}
		}

		return position;
	}

	public bool IsSelect(UserWeaponData uwData)
	{
		// Matches on user weapon id, the same value used as the dictionary key.
		foreach(KeyValuePair<long, UserWeaponData> data in StrengtheningList)
		{
			if (data.Value.id == uwData.id) 
			{
				return true;
			}
		}

		return false;
	}

	public bool IsAlert()
	{
		// True if any selected material's rarity is at or above the server-configured alert
		// rarity.
		foreach (KeyValuePair<long, UserWeaponData> data in StrengtheningList) 
		{
			if(CacheManager.WeaponMasterData[data.Value.weapon_id.ToString()].rarity >= Singleton<Config>.Instance.serverConfig.weaponUpgradeAlertRarity)
			{
				return true;
			}
		}
		return false;
	}


	// 強化武器欄に上限値以上が選ばれているか
	public int UpAwakeNum(UserWeaponData uwData)
	{
		// Not clamped here. Two same-id materials with awakening 0 and 2 give 1 + 3 = 4, and
		// UpdateWeaponDetail clamps the total at 4.
		int awakeUpValue = 0;

		// 選ばれてる武器を一匹ずつ調べる
		foreach (KeyValuePair<long, UserWeaponData> dic in StrengtheningList) 
		{
			// 武器の指定が選択されている武器とIDが同じだったら
			if (dic.Value.weapon_id == uwData.weapon_id) 
			{
				awakeUpValue += dic.Value.awakening+1;
			}
		}

		return awakeUpValue;
	}

	public bool IsAlertMaxLv()
	{
		// True only when the base is at maxlv, its awakening is below 4, and at least one material
		// has a different weapon_id, which can then add neither level nor awakening.
		if (select_weapon_data == null)
		{
			return false;
		}

		if( select_weapon_data.level >= CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].maxlv) 
		{
			// 強化値がMaxだったら選ばない
			if (select_weapon_data.awakening < 4) 
			{
				foreach (KeyValuePair<long, UserWeaponData> dic in StrengtheningList) 
				{

					if (dic.Value.weapon_id != select_weapon_data.weapon_id)
					{
						return true;
					}
				}
			}
		}
		return false;
	}


	// 最新の情報に更新
	public void UpdateList()
	{
		// 選択ボックスの初期化
		for(int i = 0; i < MaterialParents.Length; i++)
		{
			if(MaterialParents[i].transform.childCount > 0)
			{
				// DestroyImmediate removes the child at once, so childCount is already updated
				// when slots are filled again.
				DestroyImmediate(MaterialParents[i].transform.GetChild(0).gameObject);
			}
		}

		StrengtheningList.Clear();

		ResetWeaponIcon ();

		// Called with both update and end flags, so the awakening markers and icon reset to the
		// weapon's refreshed values. A base must still be selected.
		UpdateWeaponDetail(select_weapon_data, true, true);

		// リストを生成　強化武器選択用
		if (CoroutineList != null)
			StopCoroutine(CoroutineList);
		CoroutineList = MakeWeaponList (1 ,NowFocusType);
		StartCoroutine (CoroutineList);

		WeaponHaveNumText.text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count.ToString();
		WeaponMaxNumText.text = Singleton<GameDataManager>.Instance.userData.weapon_max.ToString ();
	}

	// 強化武器追加
	public void AddStrengtheningList( UserWeaponData uwData )
	{
		// Repeated selection of the same weapon is ignored.
		if (StrengtheningList.ContainsKey (uwData.id)) 
		{
			return;
		}

		// Added before AddWeaponIcon because the icon slot is Count - 1. The first material goes
		// to slot 0, the second to slot 1.
		StrengtheningList.Add(uwData.id, uwData);

		// 武器アイコン生成
		AddWeaponIcon (uwData);

		UpdateWeaponDetail (select_weapon_data, true, false);
		// Gauge recomputed after the detail refresh, from the new total material exp and the
		// base's current level.
		ExpSlider.value = SetExpValue(TotalExp(), select_weapon_data.level);
		ExpPercentText.text = ((int)(ExpSlider.value*100)).ToString() + "%";
	}

	// 強化武器削除
	public void RemoveStrengtheningList( UserWeaponData uwData )
	{
		if (StrengtheningList.ContainsKey (uwData.id) != true) 
		{
			return;
		}

		StrengtheningList.Remove (uwData.id);

		// Copying the rest into the cleared dictionary keeps enumeration in selection order.
		// Otherwise the Dictionary implementation reuses the removed entry's slot for the next
		// Add, changing what SelectNum reports.
		Dictionary<long,UserWeaponData> list = new Dictionary<long, UserWeaponData> ();

		foreach(KeyValuePair<long, UserWeaponData>dic in StrengtheningList)
		{
			list.Add (dic.Key, dic.Value);
		}

		StrengtheningList.Clear ();

		foreach (KeyValuePair<long, UserWeaponData>dic in list) 
		{
			StrengtheningList.Add (dic.Key, dic.Value);
		}

		// The preview is refreshed before the icon is removed; the icon removal reads only
		// MaterialWeaponList and the slots.
		UpdateWeaponDetail (select_weapon_data, true, false);

		// アイコン削除（詰め直し、状態更新）
		RemoveWeaponIcon (uwData);
		ExpSlider.value = SetExpValue(TotalExp(), select_weapon_data.level);
		ExpPercentText.text = ((int)(ExpSlider.value*100)).ToString() + "%";
	}


	// 武器アイコン生成
	public void AddWeaponIcon(UserWeaponData uwData)
	{
		GameObject obj = Instantiate(WeaponMaterialIcon);
		RectTransform rect = obj.GetComponent<RectTransform>();

		// Places the icon in the slot matching its selection order, which relies on the material
		// already being in StrengtheningList.
		rect.SetParent(materialWeapon[ StrengtheningList.Count - 1].transform);
		Singleton<GameUIManager>.Instance.InitRectTransform( obj , Vector3.one);

		WeaponIconController weaponIconController = obj.GetComponent<WeaponIconController>();

		WeaponDataModel weaponData = CacheManager.WeaponMasterData[uwData.weapon_id.ToString()];
		weaponIconController.SetAll( weaponData, uwData ,true , true, true);
		weaponIconController.UpdateColor (null, false);

		// Keyed by the same id as StrengtheningList so RemoveWeaponIcon can find the icon.
		MaterialWeaponList.Add (uwData.id, obj);
	}

	// 武器削除（選択を解除）
	public void RemoveWeaponIcon(UserWeaponData uwData)
	{
		// Indexing the dictionary throws KeyNotFoundException if the id has no icon.
		GameObject removeObj = MaterialWeaponList [uwData.id];

		MaterialWeaponList.Remove (uwData.id);

		// Immediate destruction empties the slot now, so the shifting loop below sees it as empty.
		DestroyImmediate (removeObj);

		// A single pass fills one gap. Removing slot 1 of four moves 2→1, then 3→2, leaving slot 3
		// empty.
		for (int i = 0; i < materialWeapon.Length - 1; i++) 
		{

			if (materialWeapon [i].transform.childCount == 0) 
			{
				if (materialWeapon [i + 1].transform.childCount != 0) 
				{
					GameObject obj = materialWeapon [i + 1].transform.GetChild (0).gameObject;
					obj.transform.SetParent (materialWeapon [i].transform);

					Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				}
			}

		}

	}

	// 全武器削除
	public void ResetWeaponIcon()
	{
		// Destroys every material icon and forgets them. StrengtheningList itself is not touched.
		foreach (KeyValuePair<long, GameObject> Icon in MaterialWeaponList) 
		{
			DestroyImmediate (Icon.Value);
		}

		MaterialWeaponList.Clear ();

	}

	// 上がったレベルを返す用関数
	public int GetLevelUpValue( UserWeaponData uwData )
	{

		int levelUpValue = 0;

		// Each level costs a flat next_exp for the rarity. With exp 30, material total 250 and
		// next_exp 100, (250 + 30) / 100 = 2 levels.
		levelUpValue = (TotalExp () + uwData.exp) / CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [uwData.weapon_id.ToString ()].rarity.ToString ()].next_exp ;

		// 最大レベルが可能レベルを超えていたら可能レベルに変更 
		if (uwData.level + levelUpValue >= CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].maxlv) 
		{
			// Clamps so level + gain equals the cap. The cap reads select_weapon_data's rarity, so
			// it must be set.
			levelUpValue = CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].maxlv - uwData.level;
		}



		return levelUpValue;
	}

	// 選択可能かを返す
	public bool NonSelect(UserWeaponData uwData)
	{
		// false 選択可能　true 選択不可能

		// リストに含まれていたら false
		if(IsSelect(uwData))
		{
			// A weapon already selected stays pickable so it can be deselected.
			return false;

		}

		// リスト内にある武器数だけでレベル上限に無っていたら false
		if (GetLevelUpValue (select_weapon_data) + select_weapon_data.level >= CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].maxlv) 
		{
			// Once the current materials already reach max level, new picks help only through
			// awakening. All are blocked if awakening would reach 4; otherwise only the same
			// weapon_id passes.
			if (select_weapon_data.awakening + UpAwakeNum (select_weapon_data) >= 4)
			{
				return true;
			}

			if (select_weapon_data.weapon_id != uwData.weapon_id) 
			{
				return true;
			}
		}

		return false;
	}

	// 上がるレベルを返し、経験値ゲージを更新
	public int ResultStrengthening(UserWeaponData uwData)
	{
		// The gauge uses the exp left after whole levels from the materials alone. A total of 250
		// with next_exp 100 gives 50 / 100 = 0.5; the base's stored exp is not added.
		int upLv = GetLevelUpValue (uwData);

		// 残りマテリアルで上がる経験値
		int MaxExp = TotalExp () % CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [uwData.weapon_id.ToString ()].rarity.ToString ()].next_exp;

		ExpSlider.value = (float)MaxExp / (float)CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [uwData.weapon_id.ToString ()].rarity.ToString ()].next_exp;

		return upLv;
	}

	public void InitJobSortDic(WeaponScene weaponScene)
	{
		// Existing flags are cleared and a new dictionary is built for the given scene.
		if (JobSortDic != null) 
		{
			JobSortDic.Clear ();
		}

		JobSortDic = new Dictionary<WeaponJob, bool>();

		string jobSort = WeaponSort.LoadJobSort(weaponScene);

		// ジョブソートがされていない場合はすべてをTrueで鑑賞
		if (jobSort == string.Empty)
		{
			// With no stored filter, every job declared in WeaponJob is enabled.
			foreach (string x in System.Enum.GetNames (typeof(WeaponJob)))
			{
				JobSortDic.Add ((WeaponJob)System.Enum.Parse (typeof(WeaponJob), x), true);
			}
		}
		else
		{
			string[] Jobs = jobSort.Split (',');

			List<bool> boolFlagList = new List<bool> ();

			foreach (string x in Jobs) 
			{
				// Flags are stored comma separated in WeaponJob declaration order, one per job. A job
				// past the end of a shorter stored list is enabled, and a value that is not "True" or
				// "False" makes Convert.ToBoolean throw.
				boolFlagList.Add (System.Convert.ToBoolean (x));
			}

			int cnt = 0;

			foreach (string x in System.Enum.GetNames (typeof(WeaponJob))) 
			{
				// Flags are paired with job names by position in declaration order.
				JobSortDic.Add ((WeaponJob)System.Enum.Parse (typeof(WeaponJob), x), cnt < boolFlagList.Count ? boolFlagList [cnt] : true);
				cnt++;
			}
		}
	}

	void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1)
	{
		// Turns the sorted results back into an ordered dictionary and rebuilds that page under
		// the current focus. It is called after IsSort is set, so the given list is used.
		Dictionary<long, UserWeaponData> weaponList = WeaponSort.returnUserWeaponSortData (sortResult);

		if (CoroutineList != null)
			StopCoroutine(CoroutineList);
		
		CoroutineList = MakeWeaponList (page, (WeaponStrengthFocusType)nowFocus , weaponList);
		StartCoroutine (CoroutineList);
	}
		
	// 今のレベル操作により、ゲージがどれくらいたまりこむのかの割合
	public float SetExpValue(int totalExp, int level)
	{

		// Fill ratio for the gauge. With exp 30, total 250, next_exp 100, level 5 and maxlv 20: 5
		// + 280 / 100 = 7 < 20, so 280 % 100 = 80 and the result is 0.8.
		int _exp = select_weapon_data.exp + totalExp;

		if (level + _exp / CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].next_exp >= CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].maxlv) 
		{
			// A full bar once the reachable level meets the cap, so leftover exp is not shown.
			return 1f;
		}

		// 余り経験値（ゲージの最大値を超えた余りの経験値の引き出し）
		_exp = _exp % CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].next_exp;

		return (float)_exp / (float)CacheManager.WeaponRarityMasterData [CacheManager.WeaponMasterData [select_weapon_data.weapon_id.ToString ()].rarity.ToString ()].next_exp;
	}
}
