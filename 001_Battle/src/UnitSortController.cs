/*
 * Drives the sort popup for the unit list: job buttons toggle bits in PriorityJobFlag, and sort
 * buttons set SortFlag. Awake restores the saved sort type, numbers the job buttons and turns on
 * the matching sort button. SortUserUnit splits the units into prioritized jobs and the rest,
 * sorts each group by SortFlag and returns the prioritized units first. Active shows the popup and
 * registers a back-button handler; the confirm button sorts, saves the type and closes the popup
 * with an animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

public class UnitSortController : MonoBehaviourCustom {

	//ボタンを持つGameObject
	public GameObject[] jobButton;
	
	public UnitSortButton PARTY;
	public UnitSortButton RANK;
	public UnitSortButton LEVEL;
	public UnitSortButton HP;
	public UnitSortButton ATK;
	public UnitSortButton AGL;
	public UnitSortButton GET;

	//親スクリプト
	public UnitListController controller;
	
	public Color ONcolor;
	public Color OFFcolor;

	//有効なボタンを示すフラグ
	bool Flag;

	//ソートの基準
	int PriorityJobFlag;

	//ソートのタイプ
	UnitSort.SortType SortFlag;

	//ソートボタンのアニメーター
	public OnEventWaitAnimator CloseAnim;

	//起動時
	void Awake ()
	{
		PriorityJobFlag = 0;
		// All bits are set, so every job starts out prioritized before any job button is toggled.
		PriorityJobFlag = ~PriorityJobFlag;

		int defaultSortType = UnitSort.LoadSortDefaultType();
		// The stored int is turned back into a SortType through its decimal string, so 0 gives
		// PARTY.
		SortFlag = (UnitSort.SortType)Enum.Parse(typeof(UnitSort.SortType), defaultSortType.ToString());
		
		InitJobButton();
		InitSortButton();
		
		InitDefaultType();


	}

	//ソートの初期化
	void InitJobButton ()
	{
		int count = 0;
		foreach(GameObject obj in jobButton) {
			UnitJobButton script = obj.GetComponent<UnitJobButton>();
			// Job buttons get 0-based ids in array order, and SortUserUnit matches bit i to job_id
			// i + 1.
			script.JobId = count;
			script.Controller = this;
			script.Init();
			count ++;
		}
	}

	//ソートの初期化
	void InitSortButton ()
	{
		PARTY.type = UnitSort.SortType.PARTY;
		PARTY.Init();
		RANK.type = UnitSort.SortType.RANK;
		RANK.Init();
		LEVEL.type = UnitSort.SortType.LEVEL;
		LEVEL.Init();
		HP.type = UnitSort.SortType.HP;
		HP.Init();
		ATK.type = UnitSort.SortType.ATK;
		ATK.Init();
		AGL.type = UnitSort.SortType.AGL;
		AGL.Init();
		GET.type = UnitSort.SortType.GET;
		GET.Init();
	}

	void InitDefaultType()
	{
		if(SortFlag == UnitSort.SortType.PARTY)
			PARTY.On ();
		if(SortFlag == UnitSort.SortType.RANK)
			RANK.On ();
		if(SortFlag == UnitSort.SortType.LEVEL)
			LEVEL.On ();
		if(SortFlag ==UnitSort.SortType.HP )
			HP.On ();
		if(SortFlag == UnitSort.SortType.ATK)
			ATK.On ();
		if(SortFlag == UnitSort.SortType.AGL)
			AGL.On ();
		if(SortFlag == UnitSort.SortType.GET)
			GET.On ();
	}

	//優先するジョブを設定,num：ビットシフトで使う
	public void SetPriortyJobFlag(int num,string name)
	{
		// XOR toggles the job's bit: with num 2, the value 4 is cleared on the first press and
		// restored on the second.
		PriorityJobFlag ^= (1<<num);
	}

	//ソートのタイプを設定
	public void SetSortType(UnitSort.SortType type)
	{
		SortFlag = type;

		// This only switches the other buttons off and leaves the chosen button's own state alone.
		if(SortFlag != UnitSort.SortType.PARTY)
			PARTY.Off ();
		if(SortFlag != UnitSort.SortType.RANK)
			RANK.Off ();
		if(SortFlag != UnitSort.SortType.LEVEL)
			LEVEL.Off ();
		if(SortFlag !=UnitSort.SortType.HP )
			HP.Off ();
		if(SortFlag != UnitSort.SortType.ATK)
			ATK.Off ();
		if(SortFlag != UnitSort.SortType.AGL)
			AGL.Off ();
		if(SortFlag != UnitSort.SortType.GET)
			GET.Off ();
	}

	//UnitListControllerから呼ばれる、ユニットリストのソート
	public List<UnitSort.Result> SortUserUnit(PartyData party, Dictionary<long, UserUnitData> UnitDic)
	{
		//リターン用のユニットリスト
		List<UnitSort.Result> returnUnits = new List<UnitSort.Result>();
		List<UnitSort.Result> results = new List<UnitSort.Result>();

		//辞書を配列に
		List<UserUnitData> dataAry = new List<UserUnitData>(UnitDic.Values);
		
		//ユニットデータを検査データに
		foreach(UserUnitData data in dataAry)
		{
			returnUnits.Add(new UnitSort.Result(data));
		}
		
		//職業でソート
		for(int i = 0; i < jobButton.Length; i++)
		{
			
			int bit = 1 << i;
			int jobflag = PriorityJobFlag & bit;

			if(bit == jobflag)
			{
				// Job button i covers job_id i + 1, so with only bits 0 and 2 set, jobs 1 and 3
				// move to results and all other jobs stay in returnUnits.
				results.AddRange(returnUnits.FindAll(x => x.unitDM.job_id == i + 1));
				returnUnits.RemoveAll(x => x.unitDM.job_id == i + 1);
			}
		}
		
		// Prioritized units are sorted on their own and marked isOutJob false. The casts back to
		// Result hold because every element was built as a Result above.
		if(results.Count != 0){
			
			
			//UserUnitDataに変換
			List<UserUnitData> tmpResults = results.ConvertAll(x => (UserUnitData)x);
			
			//ソート
			UnitSort.Sort(SortFlag,tmpResults,party.Clone());
			
			//検査データ変換
			results = tmpResults.ConvertAll(x => (UnitSort.Result)x);
			
			//ソート範囲外フラグ
			results.ForEach(x=>x.isOutJob = false);
			
		}
		
		// The remaining units are sorted the same way, marked isOutJob true and appended after the
		// prioritized ones.
		if(returnUnits.Count != 0)
		{

			//UserUnitData型のリストに変換
			List<UserUnitData> tmpReturnUnits = returnUnits.ConvertAll(x => (UserUnitData)x);

			//ソート
			UnitSort.Sort(SortFlag,tmpReturnUnits,party.Clone());

			//検査データ変換
			returnUnits = tmpReturnUnits.ConvertAll(x => (UnitSort.Result)x);

			//ソート範囲外フラグ
			returnUnits.ForEach(x=>x.isOutJob = true);
			
			//上に足し算
			results.AddRange(returnUnits);
		}
		return results;
	}

	//ソートのフラグ切り替えボタンのアクション
	public void UnitSortButton()
	{
		// Back-button and EventSystem input stay disabled until the close animation's callback
		// runs. That callback also moves the popup back under controller and removes the last
		// back-button event.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		EventSystem es = EventSystem.current;
		es.enabled = false;
		controller.UnitListSort();
		UnitSort.SaveSortDefaultType(SortFlag);
		//閉じジャイメーション
		CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
			gameObject.transform.SetParent(controller.transform);
			gameObject.SetActive(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			es.enabled = true;
		});
	}

	//ソートボタンを開く
	public void Active()
	{
	
		gameObject.SetActive(true);
		// While open, the popup sits under the footer controller's parent, and it returns to
		// controller when closed.
		gameObject.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);
		//ポップアップ戻るボタン処理登録
		Singleton<BackButtonManager>.Instance.SetEvent(this,
	                                               delegate() {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			EventSystem es = EventSystem.current;
			es.enabled = false;
			//閉じジャイメーション
			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, ()=> {
				gameObject.transform.SetParent(controller.transform);
				gameObject.SetActive(false);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				es.enabled = true;
			});
                                               	},
	                                               null);
	}

	//起動中、[戻る]ボタンが押された時
	public void NoActive()
	{
		Singleton<BackButtonManager>.Instance.PushBackButton();
	}
}
