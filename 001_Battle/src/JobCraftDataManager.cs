/*
 * Holds job-craft board state shared across the scene: the selected board and job type, the icon
 * data dictionary, the keys of the icons at each edge, and tutorial progress. SetMinScale uses
 * icon positions to set the swipe range, and CheckAddOpenJobType links job types so that icons
 * open to one type also open to the next.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class JcTutorial{
	public bool isTutorial = false;
	public TUTORIAL_FLG flgNum{get;private set;}
	/// <summary>
	/// Advances the tutorial step by one and stays at End once it is reached.
	/// </summary>
	public void Next(){
		if (flgNum != TUTORIAL_FLG.End) {
			flgNum++;
		}
	}
}

/// <summary>
/// JobCraft manager.
/// </summary>
public class JobcraftDataManager : SingletonMonoBehaviour<JobcraftDataManager> {
	public float maxCamSize = 20.00f;//スワイプの範囲
	public float minCamSize = 5.00f;

	//----PropertyData----//
	public bool IsStarted{ get; set; }//Awakeに初期化がでけない。起動フラグ
	public bool isCanSwipe { get; set; }
	public bool isSelectJobType{ get; set; }//jobtypeが選択されたか
	public bool isBoardMaking { get; set; }//ボードの再構築中か?

	//----  ジョブクラフトオブジェクト
	public int selectBoartType{ get; private set; }
	public void SetSelectBoardType(int val){selectBoartType = val;	SaveCraftBoardData ();}//セーブデータを更新する。

	public int selectJobType{ get; private set; }
	/// <summary>
	/// Like SetSelectBoardType, this saves both values to storage on every call.
	/// </summary>
	public void SetSelectJobType(int val){selectJobType = val;	SaveCraftBoardData ();}

	public Dictionary<int, CraftJobData> craftJobDataDic = new Dictionary<int, CraftJobData> ();//アイコンのデータ

	public int highObjKey{ get; set; }
	public int lowObjKey{ get; set; }
	public int rightObjKey{ get; set; }
	public int leftObjKey{ get; set; }
	/// <summary>
	/// Sets maxCamSize to the greatest distance from the start icon (the last icon found with a
	/// non-zero startType) to any icon; icons 3, 7 and 5 away give 7, and an empty dictionary gives
	/// 0.
	/// </summary>
	public void SetMinScale(){
		//カメラの表示範囲のスケールを更新
		GameObject StartIconObj = null;//スタートアイコンのオブジェクト
		foreach (var jobAttr in craftJobDataDic.Values) {
			if (jobAttr.startType != 0) {
				StartIconObj = jobAttr.iconObj;
			}
		}
		float distance = 0;

		foreach (var jobAttr in craftJobDataDic.Values) {
			float objDistance = Vector2.Distance (StartIconObj.transform.position, jobAttr.iconObj.transform.position);

			if (distance < objDistance) {
				distance = objDistance;
			}
		}
		maxCamSize = distance;
	}
	public float GetUnreleaseScale(){
		//未解放のアイコン状態においてスケールが枠に収まってるか確認する。
		float xScale = 1;
		float yScale = 1;

		float maxPosY = float.MinValue;
		float minPosY = float.MaxValue;
		float maxPosX = float.MinValue;
		float minPosX = float.MaxValue;

		foreach (CraftJobData jobAttr in craftJobDataDic.Values) {
			if (!jobAttr.canOpenJobTypeList.Contains (selectJobType)) {
				continue;
			}

			if (jobAttr.status != CraftJobData.ICON_STATUS.UNDER_STATUS) {
				continue;
			}
			if (maxPosY < jobAttr.iconObj.transform.position.y) {
				maxPosY = jobAttr.iconObj.transform.position.y;
			}
			if (minPosY > jobAttr.iconObj.transform.position.y) {
				minPosY = jobAttr.iconObj.transform.position.y;
			}
			if (maxPosX < jobAttr.iconObj.transform.position.x) {
				maxPosX = jobAttr.iconObj.transform.position.x;
			}
			if (minPosX > jobAttr.iconObj.transform.position.x) {
				minPosX = jobAttr.iconObj.transform.position.x;
			}
		}

		return (xScale > yScale) ? yScale : xScale;
	}

	/// <summary>
	/// ボード削除
	/// </summary>
	public void DeleteCraftIcon(){
		// Each icon's GameObject is destroyed and its reference cleared before the dictionary is
		// emptied.
		foreach(int key in craftJobDataDic.Keys){
			Destroy (craftJobDataDic [key].iconObj); 
			craftJobDataDic [key].iconObj = null;
		}
		craftJobDataDic.Clear ();
	}
	public Dictionary<int, RimitRingData> breakRingData = new Dictionary<int, RimitRingData> ();//破壊したリングの保持
	public void DeleteRingData(){
		foreach(int key in breakRingData.Keys){
			Destroy (breakRingData [key].obj); 
			breakRingData [key].obj = null;
		}
		breakRingData.Clear ();
	}
	/// <summary>
	/// 開いてるジョブタイプにつなげられる処理
	/// 開き直ししたときに再度通さないと開かれない問題対策
	/// </summary>
	public void CheckAddOpenJobType(List<int>OpenJobList){
		// Pairs each job type with the next, wrapping the last back to the first, so [2,5,9] gives
		// (2,5), (5,9) and (9,2). The pairs run in order: an icon holding only 2 gains 5 and then
		// 9 in one call, while an icon holding only 9 gains just 2. A one-item list pairs a type
		// with itself and adds nothing.
		for (int i = 0; i < OpenJobList.Count; i++) {
			int next = (i + 1) % OpenJobList.Count;
			AddCanOpenJobTypeList (OpenJobList [i], OpenJobList [next]);
		}
	}

	/// <summary>
	/// つなげる処理
	/// </summary>
	void AddCanOpenJobTypeList(int checkType,int addType){
		foreach (var key in craftJobDataDic.Keys) {
			// The second Contains check keeps a type from being added twice.
			if (craftJobDataDic [key].canOpenJobTypeList.Contains (checkType) && !craftJobDataDic [key].canOpenJobTypeList.Contains (addType)) {
				craftJobDataDic [key].canOpenJobTypeList.Add (addType);
			}
		}
	}

	//--------FileControll--------//

	public void SaveCraftBoardData(){
		CraftBoardData Savedata = new CraftBoardData{ 
			lastBoardType = this.selectBoartType,
			lastSelectJob = this.selectJobType,
		};
		Storage.Save (Savedata, "CraftBoardData");
	}


	//-----TUTOLIAL-----//
	public JcTutorial tutoData = new JcTutorial();

	public CraftBoardData LoadCraftBoardData(){
		CraftBoardData Loaddata = new CraftBoardData();

		Storage.Load(Loaddata, "CraftBoardData");

		// A stored 0 is treated as no saved choice and becomes 1.
		if (Loaddata.lastBoardType == 0) {//初回時用適当な初期化
			Loaddata.lastBoardType = 1;
		}
		if (Loaddata.lastSelectJob == 0) {
			Loaddata.lastSelectJob = 1;
		}
		// The properties are set directly, so loading does not write the data back to storage.
		selectBoartType = Loaddata.lastBoardType;
		selectJobType = Loaddata.lastSelectJob;

		return Loaddata;
	}
}
