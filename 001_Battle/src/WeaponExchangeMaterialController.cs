/*
 * Drives the screen for choosing five material weapons to trade in for the weapon in SwData. Init
 * fills the header counts, loads the background asset, shows the target icon, builds page 1 of the
 * candidate list and wires the buttons. MakeList runs as a coroutine tracked in CoroutineList, and
 * every page change or re-sort stops the running one before starting a new one. List rows call
 * IsSelect, GetMyNum, AddSelect and RemoveSelect, which keep ExchangeWeaponList and the five
 * MaterialParent slots in the same order. IsEnd is set while returning to the base screen and
 * blocks every button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class WeaponExchangeMaterialController : MonoBehaviour {
	public const int WeaponMaxPageNum = 20;
	public GameObject WeaponIconObj;
	public GameObject ListObj;
	public GameObject ProductionPreParent;
	public GameObject BaseParent;
	public GameObject EmptyObj;
	public Button ExchangeBtn;
	public Button SortBtn;
	public Button RefineBtn;
	public GameObject Content;
	public GameObject [] MaterialParent = new GameObject [5];
	public bool IsMakeList;
	public int MaxSelectNum = 5;
	public Dictionary <long, UserWeaponData> ExchangeWeaponList = new Dictionary <long, UserWeaponData> ();
	public int NowPageNum;
	public Button RightArrowBtn;
	public Button LeftArrowBtn;
	public SelectWeaponData SwData;
	public Text PageText;
	public GameObject ExchangePopup;
	public Scrollbar ScrollBar;
	public GameObject dramRollPrefab;
	public GameObject refinePrefab;
	private List < WeaponSortData > DataList = new List < WeaponSortData > ();
	public Text SortText;
	public WeaponScene weaponScene = WeaponScene . ExchangeMaterial;
	private Dictionary < WeaponJob, bool > JobSortDic;
	public bool IsDetail;
	public Animator anim;
	public GameObject BaseSelectPre;
	public bool IsEnd;

	public Text AlertText;
	public Text WeaponHaveNumText;
	public Text WeaponMaxNumText;

	private IEnumerator CoroutineList;

	/// <summary>
	/// 生産支援Load
	/// </summary>
	private IEnumerator LoadProductionPre () {
		// Polls the asset-bundle request once per frame until it is done; the using block disposes
		// the request after the instance is parented and its RectTransform reset.
		string url = "/Image/Ui_bg/Object/bo0002_pre";
		
		using ( var nr = Singleton <NetworkManager> . Instance . LoadAssetBundle ( url ) ) {
			while ( !nr . IsDone )
				yield return 0;

			if ( nr . AssetBundle != null ) {
				var pre = Instantiate( nr . AssetBundle ) as GameObject;
				pre . transform . SetParent ( ProductionPreParent . transform );
				Singleton <GameUIManager> . Instance . InitRectTransform ( pre, Vector3 . one );
			}
		}
	}

	public void Init ( SelectWeaponData swData ) {
		SwData = swData;

		//	現在保持している武器数の表示
		WeaponHaveNumText . text = Singleton<GameDataManager>.Instance.userWeaponData.Data.Count . ToString();
		//	武器上限数の表示
		WeaponMaxNumText . text = Singleton <GameDataManager> . Instance . userData . weapon_max . ToString ();

		// Builds the job filter used by MakeList and by the sort and refine dialogs, so it must
		// run before the first MakeList.
		InitJobSortDic ( weaponScene );

		AlertText.text = "同レアリティの\n武器5つで交換可能";

		//	生産支援の読み込み
		StartCoroutine ( LoadProductionPre () );

		//	シーンアニメ
		anim.SetBool("SceneAnimFlag", true);

		GameObject wiObj = Instantiate ( WeaponIconObj ) as GameObject;
		wiObj . transform . SetParent ( BaseParent . transform );

		Singleton <GameUIManager> . Instance . InitRectTransform ( wiObj, Vector3 . one );

		var wic = wiObj . GetComponent <WeaponIconController> ();

		//	武器アイコンにデータをセットしていく
		wic . SetAll ( CacheManager . WeaponMasterData [ SwData . weaponID . ToString ()], null, true, true, true );
		wic . UpdateColor ();

		// Starts page 1 with no sort list, so MakeList builds and sorts the exchangeable weapons
		// itself.
		if ( CoroutineList != null ) StopCoroutine ( CoroutineList );
		CoroutineList = MakeList ( 1 );
		//	武器リスト生成
		StartCoroutine ( CoroutineList );

		//	Updateで終了条件が整っているかどうかを見る
		this.UpdateAsObservable ()
		.Subscribe ( _ => {
			// Checked every frame, so the exchange button follows each AddSelect and RemoveSelect
			// without those methods touching it.
			if ( ExchangeWeaponList.Count >= 5 ) {
				ExchangeBtn . interactable = true;
			}
			else {
				ExchangeBtn . interactable = false;
			}
		})
		.AddTo ( this );

		//	交換ボタンを押したときの処理
		ExchangeBtn.OnClickAsObservable().Where( x => !IsEnd && Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe ( _ => {
			// Repeats the count check so that a click landing before the per-frame update cannot
			// open the popup with fewer than five materials.
			if ( ExchangeWeaponList.Count < 5 ) return;

			GameObject epObj = Instantiate ( ExchangePopup ) as GameObject;
			epObj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
			Singleton<GameUIManager>.Instance.InitRectTransform( epObj, Vector3.one );
			epObj.GetComponent<WeaponExchangePopupController>().Init( SwData, this );
		})
		.AddTo ( this );

		// 右矢印を押した時
		RightArrowBtn.OnClickAsObservable ().Where( x => !IsEnd && Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe(_ => {
			if(CoroutineList != null) StopCoroutine ( CoroutineList );
			CoroutineList = MakeList ( NowPageNum + 1 );
			StartCoroutine(CoroutineList);
		})
		.AddTo(this);

		//	左矢印を押した時
		LeftArrowBtn.OnClickAsObservable().Where( x => !IsEnd && Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe ( _ => {
			if ( CoroutineList != null ) StopCoroutine ( CoroutineList );
			CoroutineList = MakeList ( NowPageNum - 1 );
			StartCoroutine ( CoroutineList );
		} )
		.AddTo ( this );

		//	ソートボタンを押した時
		SortBtn.OnClickAsObservable().Where( x => !IsEnd && Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe ( _ => {
			GameObject dro = Instantiate( dramRollPrefab ) as GameObject;
			dro.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform( dro, Vector3.one );

			// Places the scroll area of the drum-roll dialog at a fixed anchored position inside
			// the canvas.
			var scrollArea = dro.transform.FindChild( "DramRollScrollArea" ).gameObject;
			var scRect = scrollArea.GetComponent<RectTransform>();
			scRect.localPosition = Vector3.zero;
			scRect.anchoredPosition = new Vector3(398,-32,0);
			scRect.localScale = Vector3.one;
			// 現在のソート順でアサイン
			DataList = new  List < WeaponSortData > ( WeaponSort.GetExchangeWeaponDataList ( CacheManager.WeaponMasterData[SwData.weaponID.ToString()] ) );
			var request = new WeaponDramRollController.Request(IsDetail, weaponScene, DataList, JobSortDic, response => {
				SortUpdate(response.result);
			});
			// コンテンツのアクティブを切っておく
			var sdc = dro.GetComponent<ScrollDramRollController>();
			// Adds the scroll component when the prefab lacks one, so the next line can hide its
			// first content entry.
			if ( sdc == null ) {
				sdc = dro.AddComponent<ScrollDramRollController>();
			}
			sdc.ContentsList[ 0 ].gameObject.SetActive( false );
			var drc = dro.GetComponent<WeaponDramRollController>();
			drc.Set(request);
			drc.Init();
		})
		.AddTo ( this );

		RefineBtn.OnClickAsObservable().Where( x => !IsEnd && Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ).Subscribe ( _ => {
			// 精錬画面への遷移
			var refine = Instantiate( refinePrefab ) as GameObject;
			refine.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform( refine, Vector3.one );
			var refineScript = refine.GetComponent<WeaponRefineController>();
			// Same candidate list and callback as the sort button; the refine screen hands back a
			// sorted result that SortUpdate shows from page 1.
			DataList = new  List < WeaponSortData > ( WeaponSort.GetExchangeWeaponDataList ( CacheManager.WeaponMasterData[SwData.weaponID.ToString()] ) );
			var request = new WeaponRefineController.Request(weaponScene, DataList, JobSortDic, response => {
				SortUpdate(response.result);
			});
			refineScript.Set( request );
			refineScript.Init();
		})
		.AddTo ( this );

		// Registers the hardware back action with the same steps as BackBase.
		Singleton <BackButtonManager> . Instance . SetEvent ( this, () => {
			if ( CoroutineList != null ) StopCoroutine ( CoroutineList );
			CoroutineList = BackBaseCoroutine ();
			StartCoroutine ( BackBaseCoroutine () );
		} );
	}

	/// <summary>
	/// Backのイベントから呼ばれても大丈夫にしているだけ
	/// </summary>
	public void BackBase() {
		if (CoroutineList != null) StopCoroutine(CoroutineList);
		CoroutineList = BackBaseCoroutine();
		StartCoroutine(BackBaseCoroutine());
	}

	/// <summary>
	/// 基礎画面へかえる
	/// </summary>
	private IEnumerator BackBaseCoroutine () {
		// Setting IsEnd first stops every button handler, and the back button stays disabled until
		// the base screen exists.
		IsEnd = true;
		Singleton <BackButtonManager> . Instance . SetEneble ( false );
		anim . SetBool ( "SceneAnimFlag", false );
		// Waits out the closing scene animation before swapping screens.
		yield return new WaitForSeconds ( 0.333f );


		GameObject mat = Instantiate ( BaseSelectPre ) as GameObject;
		mat . transform . SetParent ( Singleton <GameUIManager> . Instance. Canvas . GetComponent <UIController> () . contentLayer . transform );
		Singleton <GameUIManager> . Instance . InitRectTransform ( mat, Vector3 . one );

		var com = mat . GetComponent <WeaponExchangeController> ();
		com . Init ();

		// Destroy takes effect at the end of the frame, so the next line still runs and re-enables
		// the back button.
		Destroy(gameObject);

		Singleton <BackButtonManager> . Instance . SetEneble ( true );
	}

	/// <summary>
	/// ずらっと並んでる武器リストを生成する
	/// </summary>
	private IEnumerator MakeList ( int NowPage, Dictionary <long, UserWeaponData> sortList = null ) {
		// Builds the requested page of the candidate list; sortList, when given, replaces the
		// default sort and filter.
		IsMakeList = true;
		SortText . text = WeaponSort.GetSortName( WeaponSort.LoadSortDefaultType ( weaponScene ) );

		//	一旦削除
		Transform [] child = Content . transform . GetComponentsInChildren<Transform>();

		var dataList = new Dictionary<long, UserWeaponData>();
		if ( sortList == null ) {
			//	交換できる武器データリスト
			var GetExchangeWeapon = new List<WeaponSortData>( WeaponSort.GetExchangeWeaponDataList ( CacheManager.WeaponMasterData [ SwData . weaponID . ToString() ] ) );
			var result = GetExchangeWeapon.ConvertAll( x => new WeaponSort.Result( x ) );
			// Sorts with the saved default sort type and the job filter, then turns the result
			// into an id-keyed dictionary whose enumeration order is the display order.
			result = WeaponSort.CommonSort( WeaponSort.LoadSortDefaultType ( weaponScene ), JobSortDic, ref result );
			dataList = WeaponSort.returnUserWeaponSortData( result );
		} else {
			dataList = sortList;
		}

		// Provisional arrow state; the max_page check below sets the final state.
		if ( dataList . Count <= WeaponMaxPageNum ) {
			RightArrowBtn . interactable = false;
			LeftArrowBtn . interactable = false;
		}
		else {
			RightArrowBtn . interactable = true;
			LeftArrowBtn . interactable = true;
		}
		
		//	一番上のスクロール位置を調整
		ScrollBar.value = 1;

		for(int i = 0; i < child.Length; i++) {
			if( child[i].name == "Content") {continue;}
			Destroy( child[i].gameObject  );
		}

		//	今いるページを記録しておく
		NowPageNum = NowPage;
		int max_page = 1;


		if ( dataList.Count > 0 ) {
			// Rounds the page count up. For example, 45 weapons gives 45 % 20 = 5, so max_page = 2
			// + 1 = 3, and 40 gives exactly 2.
			if ( dataList . Count % WeaponMaxPageNum > 0 ) {
				max_page = dataList . Count / WeaponMaxPageNum + 1;
			}
			else {
				max_page = dataList . Count / WeaponMaxPageNum;
			}
			PageText . text = NowPage + "/" + max_page . ToString ();
		}
		else {
			PageText . text = "1/1";
		}

		if ( dataList.Count > 0) {
			EmptyObj.SetActive(false);
		}
		else {
			EmptyObj.SetActive(true);
		}
		
		if ( max_page > 1 ) {
			LeftArrowBtn . gameObject . SetActive ( true );
			RightArrowBtn . gameObject . SetActive ( true );
			// The first page disables only the left arrow, the last page only the right arrow, and
			// middle pages enable both.
			if ( NowPage > 1 ) {
				if ( max_page <=  NowPage ) {
					RightArrowBtn.interactable = false;
					LeftArrowBtn.interactable = true;
				}
				else {
					RightArrowBtn . interactable = true;
					LeftArrowBtn . interactable = true;
				}
			}
			else {
				RightArrowBtn.interactable = true;
				LeftArrowBtn.interactable = false;
			}
		}
		else {
			LeftArrowBtn . interactable = false;
			RightArrowBtn . interactable = false;
		}

		int instanceCnt = 0;

		var WeaponDataList = new List< UserWeaponData>();
		foreach  ( var dic in dataList ) {
			WeaponDataList.Add( dic.Value );
		}
		//	指定したページ分でリストを作る
		var startIdx = ( NowPage - 1 ) * WeaponMaxPageNum;
		// Pages before the last show 20 rows from startIdx, and the last page runs to the end of
		// the list. With 45 weapons, page 3 covers indexes 40 to 44.
		for ( int i = startIdx; i < ( NowPage >= max_page ? WeaponDataList . Count : startIdx + WeaponMaxPageNum ); i ++ ) {
			// Instantiates six rows and then yields one frame, which spreads a 20-row page over
			// four frames.
			if ( instanceCnt > 5 ) {
				yield return 0;
				instanceCnt = 0;
			}
			GameObject obj = Instantiate ( ListObj ) as GameObject;
			RectTransform rt = obj . GetComponent <RectTransform> ();
			rt . SetParent ( Content . transform );
			rt . localScale = Vector3 . one;
			rt . localPosition = Vector3 . zero;
			rt . sizeDelta = Vector2 . zero;

			var com = obj . GetComponent <WeaponExchangeListObjectController> ();
			
			com . Init ( WeaponDataList [ i ], this );

			instanceCnt ++;
		}

		IsMakeList = false;
	}
	//	選択中の武器か
	public bool IsSelect ( UserWeaponData uwData ) {
		// Matches by weapon id, so a different object with the same id still counts as selected.
		foreach ( KeyValuePair <long, UserWeaponData> key in ExchangeWeaponList ) {
			if ( uwData . id == key . Value . id )
				return true;
		}

		return false;
	}

	//	何番目に選択されたかを返す
	public int GetMyNum ( UserWeaponData uwData ) {
		// Returns the 1-based position in ExchangeWeaponList's enumeration order, which is the
		// slot order. If the weapon is not selected, the result is Count + 1.
		int position = 1;
		foreach ( KeyValuePair <long, UserWeaponData> key in ExchangeWeaponList ) {
			if ( uwData . id == key . Value . id )
				return position;
			position ++;
		}

		return position;
	}
	//	指定した一番左にあいている子供の場所を返す
	public int GetEmptyChildIndex () {
		// Returns the first slot with no icon; if all five slots are filled it returns 0.
		int ret = 0;
		for ( int i = 0; i < MaterialParent.Length; i ++ ) {
			if ( MaterialParent[i].transform.childCount < 1 ) {
				ret = i;
				break;
			}
		}
		
		return ret;
	}
	//	素材を選択した時
	public void AddSelect ( UserWeaponData uwData ) {
		//	素材武器リストに追加
		ExchangeWeaponList . Add ( uwData.id, uwData );

		//	スロットに追加
		GameObject wiObj = Instantiate ( WeaponIconObj ) as GameObject;
		// Puts the icon in the leftmost empty slot, which after compaction in RemoveSelect is the
		// slot after the last selected one.
		wiObj . transform . SetParent ( MaterialParent [ GetEmptyChildIndex () ] . transform );
		Singleton <GameUIManager> . Instance . InitRectTransform ( wiObj, Vector3 . one );

		wiObj . GetComponent <WeaponIconController> () . SetAll ( CacheManager . WeaponMasterData [ uwData . weapon_id . ToString () ], uwData, true, true, true );

		wiObj . GetComponent <WeaponIconController> () . UpdateColor ();
	}

	//	素材武器を外した時
	public void RemoveSelect ( UserWeaponData uwData ) {

		//	記録したスロットの場所を元に削除
		int slotIndex = GetMyNum ( uwData ) - 1;

		//	辞書から削除
		ExchangeWeaponList . Remove ( uwData . id );

		//	辞書を一度コピー
		Dictionary <long, UserWeaponData> exchangeDic = new Dictionary <long, UserWeaponData> ();
		// Rebuilding the dictionary from the remaining entries leaves its enumeration holding them
		// in order with no gap, so GetMyNum positions still match the compacted slots.
		foreach ( KeyValuePair <long, UserWeaponData> key in ExchangeWeaponList ) {
			exchangeDic . Add ( key . Key, key . Value );
		}

		//	辞書の中身を空に
		ExchangeWeaponList . Clear ();

		//	コピーしたものを辞書へ追加
		foreach ( KeyValuePair <long, UserWeaponData> key in exchangeDic ) {
			ExchangeWeaponList . Add ( key . Key, key . Value );
		}

		//	素材武器の中で場所を詰める
		if ( MaterialParent [ slotIndex ] . transform . childCount != 0 ) {
			// DestroyImmediate makes the slot's childCount 0 at once, which the compaction loop
			// below depends on; a deferred Destroy would leave the icon counted until the end of
			// the frame.
			DestroyImmediate ( MaterialParent [ slotIndex ] . transform . GetChild ( 0 ) . gameObject );
		}

		var array = Content . GetComponentsInChildren <WeaponExchangeListObjectController> ();

		foreach ( var obj in array ) {
			// Renumbers every visible row, because each selection after the removed one moves up
			// by one.
			obj.SelectNumText.text = GetMyNum ( obj.my_weapon_data ).ToString ();
		}

		//	スロットを空いているスロットが無くなるまで前へ詰める
		for ( int i = 0; i < MaterialParent.Length; i ++ ) {
			if ( i + 1 >= MaterialParent.Length ) continue;

			// One pass closes the single gap. For example, A B _ D E becomes A B D _ E at i = 2,
			// then A B D E _ at i = 3.
			if ( MaterialParent [ i ] . transform . childCount == 0 && MaterialParent [ i + 1 ] . transform . childCount != 0 ) {
				MaterialParent [ i + 1 ] . transform . GetChild ( 0 ) . SetParent ( MaterialParent [ i ] . transform );
				
				Singleton <GameUIManager> . Instance . InitRectTransform ( MaterialParent [ i ] . transform . GetChild ( 0 ) . gameObject, Vector3 . one );
			}
		}
	}

	public void InitJobSortDic(WeaponScene weaponScene){
		// Runs only once per controller, so later calls keep the filter already built.
		if(JobSortDic != null) {return;}

		JobSortDic = new Dictionary<WeaponJob, bool>();
		
		var jobSortString = WeaponSort.LoadJobSort(weaponScene);
		// With nothing saved, every job is shown.
		if (jobSortString == string.Empty) {
			// 保存されていないので、全てtrueに
			var jobs = Enum.GetNames( typeof( WeaponJob ) );
			foreach (string job in jobs) {
				JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), job), true);
			}
		}
		else {
			// 保存されているので、拡張してセット
			var jobStrings = jobSortString.Split(',');
			var bools = new List<bool>();
			foreach (var jobString in jobStrings) {
				bools.Add(System.Convert.ToBoolean(jobString));
			}
			var jobs = Enum.GetNames( typeof( WeaponJob ) );
			int i = 0;
			foreach (string job in jobs) {
				JobSortDic.Add((WeaponJob)Enum.Parse(typeof(WeaponJob), job), i < bools.Count ? bools[i] : true);
				i++;
			}
		}
	}
	/// <summary>
	/// Converts the sorted result to the id-keyed dictionary and redraws from the given page, page
	/// 1 by default, stopping any list build still running.
	/// </summary>
	private void SortUpdate(List<WeaponSort.Result> sortResult, int page = 1) {
		var userWeaponSortData = WeaponSort.returnUserWeaponSortData(sortResult);
		if (CoroutineList != null) StopCoroutine(CoroutineList);
		CoroutineList = MakeList(page, userWeaponSortData);
		StartCoroutine(CoroutineList);
	}
}
