/*
 * Builds the weekly mission list and its countdown. Init sets up the special mission panel from
 * WeeklySpData, starts a coroutine that rebuilds one popup row per weekly mission, and reads the
 * special mission end time. SetReward turns each MissionData into a MissionUIData, orders them
 * through SortList and instantiates rows under rewardContent, tracking them by mission id in
 * baseObjDic. Update then shows the time left each frame and, once it runs out, disables the
 * reward buttons on the special panel and on every tracked row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class WeeklyMissionUIController : MonoBehaviourCustom {
	/// <summary>
	/// Rows keyed by mission id; DestroyList, SetReward and Update all walk this dictionary, so a
	/// row not stored here is not reached by them.
	/// </summary>
	private Dictionary<long, GameObject> baseObjDic = new Dictionary<long, GameObject>();
	private bool isSetUpEnd = false;
	private bool isSetRewarded;

	public Text LimitText;
	public GameObject SpMissionBase;
	public GameObject rewardContent;
	
	private MissionUIController ctrlMissionUI;
	private 	List<MissionUIData> rewardDataList = new List<MissionUIData>();
	
	// ミッションの終了時間
	private DateTime endTime;
	
	//Missionロードが終わったかどうか
	bool isTimeSetEnd = false;

	/// <summary>
	/// The special panel is set up at once, while the row build waits 0.2 seconds and runs over
	/// later frames; SetEndTime runs right after the coroutine starts, so the countdown can tick
	/// before any rows exist.
	/// </summary>
	public void Init(MissionUIController _ctrlMissionUI){
		ctrlMissionUI = _ctrlMissionUI;
		SetSpMissionBase (GetMissionInstanceData (Singleton<GameDataManager>.Instance.missionData.WeeklySpData));
		StartCoroutine (SetupCoroutine ());
		SetEndTime();
	}
	
	public void DestroyList(){
		foreach(GameObject obj in baseObjDic.Values){
			MonoBehaviour.Destroy(obj);
		}
		
		baseObjDic.Clear();
		
	}

	/// <summary>
	/// Update shows nothing until this finds WeeklySpData; with no data the limit text is cleared
	/// and the countdown stays off.
	/// </summary>
	public void SetEndTime(){
		
		isTimeSetEnd = false;
		if (Singleton<GameDataManager>.Instance.missionData.WeeklySpData != null) {
			endTime = DateTimeConvert.FromString (Singleton<GameDataManager>.Instance.missionData.WeeklySpData.endTime);
			isTimeSetEnd = 	true;

		} else {
			LimitText.text = string.Empty;
		}
	}

	private void SetSpMissionBase(MissionUIData data){
		TotalMissionBaseUI baseUI = SpMissionBase.GetComponent<TotalMissionBaseUI>();
		baseUI.Setup (ctrlMissionUI,data,false);
	}

	/// <summary>
	/// The back button stays disabled for the wait and the whole row build, and is re-enabled once
	/// SetReward ends, including when it stops early.
	/// </summary>
	IEnumerator SetupCoroutine(){
		Singleton<BackButtonManager>.Instance.SetEneble (false);
		yield return new WaitForSeconds (0.2f);
		yield return StartCoroutine (SetReward ());
		isSetUpEnd = true;
		Singleton<BackButtonManager>.Instance.SetEneble (true);
		yield break;

	}

	/// <summary>
	/// Throws KeyNotFoundException when no row was built for data.id.
	/// </summary>
	void CheckIconImage(MissionUIData data){
		MissionBaseUIController baseCtrl = baseObjDic[data.id].GetComponent<MissionBaseUIController>();
		baseCtrl.SetIcon(data);
	}
	
	/// <summary>
	/// Existing rows are destroyed before rebuilding, so calling this again replaces the list
	/// instead of appending; null missions and negative statuses are skipped.
	/// </summary>
	public IEnumerator SetReward(){
		isSetRewarded = false;
		foreach(GameObject obj in baseObjDic.Values){
			MonoBehaviour.Destroy(obj);
		}
		
		baseObjDic.Clear();
		
		rewardDataList.Clear ();

		Dictionary<string,MissionData> dailyDic =  Singleton<GameDataManager>.Instance.missionData.WeeklyData;
		foreach (MissionData dd in dailyDic.Values) {
			
			if (dd == null) {

			} else {
				MissionUIData uiData = GetMissionInstanceData (dd);
				if (uiData != null) {
					rewardDataList.Add (uiData);
				}
			}
					
		}
		
		List<MissionUIData> drawList = SortList (rewardDataList);

		List<MissionUIData> allList = drawList;

		
		for (int i = 0; i < allList.Count; i++) {
			MissionUIData data = allList[i];
			
			// Stops building if the content parent is gone; rows already made stay and
			// isSetRewarded stays false.
			if(rewardContent == null){
				yield break;
			}
			GameObject obj = GameObject.Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionBasePopup) as GameObject;
			// Names rows by the dictionary count before insertion, giving 0, 1, 2 and so on unless
			// a duplicate id left the count unchanged.
			obj.name = baseObjDic.Count.ToString();
			obj.transform.SetParent (rewardContent.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			// With a duplicate id the new row is still created and set up, but only the first row
			// is kept in the dictionary.
			if(!baseObjDic.ContainsKey(data.id)){
				baseObjDic.Add(data.id,obj);
			}
			MissionBaseUIController ctrlBase = obj.GetComponent<MissionBaseUIController>();
			ctrlBase.Setup (ctrlMissionUI, data ,false);
			
			// Yields one frame after the rows at indices 0, 5, 10 and so on, spreading
			// instantiation over frames; 12 missions take three yields inside the loop.
			if (i % 5 == 0) {
				yield return 0;
			}
		}	
		
		yield return 0;
		isSetRewarded = true;
		yield break;
	}
	
	/// <summary>
	/// Orders missions in two passes, then regroups them into buckets; LINQ ordering is stable, so
	/// each later step keeps the earlier order among ties.
	/// </summary>
	private List<MissionUIData> SortList(List<MissionUIData> list){
		
		// Drops entries with id 0 and sorts by ascending id, which becomes the tiebreak for the
		// progress sort.
		List<MissionUIData> sortList1 = list.Where (x => x.id != 0).Select (d => new XElement<MissionUIData> (d)).OrderBy (x => x.element.id).Select (x => x.element).ToList ();
		
		// Descending progress key: raw num when maxNum is empty or "0" or the type is TWITTER,
		// TUTORIAL2BTN or TUTORIAL; -1 for status 2; otherwise num divided by maxNum, so 3 of 5
		// gives 0.6 and ranks above 1 of 5 at 0.2.
		List<MissionUIData> sortList2 = sortList1.Select (d => new XElement<MissionUIData> (d)).OrderByDescending (x => {
			if(string.IsNullOrEmpty(x.element.maxNum) || x.element.maxNum == "0" || x.element.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER || x.element.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN || x.element.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL){
				return System.Convert.ToSingle(x.element.num);
			}else{
				if(x.element.status == 2){
					return -1.0f;
				}
				if(x.element.maxNum != "0"){
					return System.Convert.ToSingle(x.element.num) / System.Convert.ToSingle(x.element.maxNum);
				}

				return 1.0f;
				
			}
			
		})
			.Select (x => x.element).ToList ();
		
		
		
		
		List<MissionUIData> minusOrderList = new List<MissionUIData> ();
		List<MissionUIData> minusOrderNarrow = new List<MissionUIData> ();
		List<MissionUIData> performedList = new List<MissionUIData> ();
		List<MissionUIData> performedListCustomOrder = new List<MissionUIData> ();
		List<MissionUIData> performedListDefaultOrder = new List<MissionUIData> ();
		List<MissionUIData> notPerformedList = new List<MissionUIData> ();
		List<MissionUIData> notPerformedListDefaultOrder = new List<MissionUIData> ();
		List<MissionUIData> notPerformedListCustomOrder = new List<MissionUIData> ();
		List<MissionUIData> rewardedList = new List<MissionUIData> ();
		
		
		
		
		// First matching test wins: status 1 and status 2 are bucketed before displayOrder is
		// checked, and a nonzero num or the SUZUKI_TALK type counts as performed.
		for (int i = 0; i < sortList2.Count; i++) {
			
			if (sortList2 [i].status == 1) {
				rewardedList.Add (sortList2 [i]);
			} else if (sortList2 [i].status == 2) {
				minusOrderNarrow.Add (sortList2 [i]);
			} else if (sortList2 [i].displayOrder == -1) {
				minusOrderList.Add (sortList2 [i]);
			} else if ((!string.IsNullOrEmpty (sortList2 [i].num) && sortList2 [i].num != "0") || sortList2 [i].AchievementType == (int)ACHIEVEMENT_TYPE.SUZUKI_TALK) {
				performedList.Add (sortList2 [i]);
			} else {
				notPerformedList.Add (sortList2 [i]);
			}
			
		}
		
		
		// displayOrder 0 means default placement; any other value goes to the custom list, which
		// is output ahead of it.
		for (int i = 0; i < performedList.Count; i++) {
			
			if (performedList [i].displayOrder == 0) {
				performedListDefaultOrder.Add (performedList [i]);
			} else {
				performedListCustomOrder.Add (performedList [i]);
			}
		}
		
		//未実績
		for (int i = 0; i < notPerformedList.Count; i++) {
			
			if (notPerformedList [i].displayOrder == 0) {
				notPerformedListDefaultOrder.Add (notPerformedList [i]);
			} else {
				notPerformedListCustomOrder.Add (notPerformedList [i]);
			}
		}
		
		
		// Final order: status 1, displayOrder -1, performed custom, performed default, not
		// performed custom, not performed default, then status 2 last; each bucket keeps the
		// progress order.
		List<MissionUIData> outputList = new List<MissionUIData>();
		for (int i = 0; i < rewardedList.Count; i++) {
			outputList.Add(rewardedList[i]);
		}

		for (int i = 0; i < minusOrderList.Count; i++) {
			outputList.Add(minusOrderList[i]);
		}
		
		for (int i = 0; i < performedListCustomOrder.Count; i++) {
			outputList.Add(performedListCustomOrder[i]);
		}
		
		for (int i = 0; i < performedListDefaultOrder.Count; i++) {
			outputList.Add(performedListDefaultOrder[i]);
		}
		
		for (int i = 0; i < notPerformedListCustomOrder.Count; i++) {
			outputList.Add(notPerformedListCustomOrder[i]);
		}
		
		for (int i = 0; i < notPerformedListDefaultOrder.Count; i++) {
			outputList.Add(notPerformedListDefaultOrder[i]);
		}
		
		for (int i = 0; i < minusOrderNarrow.Count; i++) {
			outputList.Add(minusOrderNarrow[i]);
		}
		return outputList;
	}
	
	/// <summary>
	/// Returns null for missing data or a negative status, which callers skip; num and maxNum
	/// become strings, which is why SortList compares maxNum with "0".
	/// </summary>
	private MissionUIData GetMissionInstanceData(MissionData data){
		if (data == null)
			return null;
		
		if(data.status < 0)
			return null;
		
		return new MissionUIData(){
			id = data.id,
			MissionType = data.type,
			missionName = data.missionName,
			missionDescription = data.missionComment,
			dairyRate = data.dairyRate,
			status = data.status,
			AchievementType = data.AchievementType,
			num = data.num.ToString(),
			maxNum = data.maxNum.ToString()
		};
	}
	
	/// <summary>
	/// Shows only the largest non-zero unit, so 2 days 5 hours left gives あと2日 and 0 days 0 hours
	/// 40 minutes gives あと40分. At or past the end time it shows あと0秒 and disables the reward
	/// buttons again on every frame.
	/// </summary>
	void Update(){
		
		if (!isTimeSetEnd) {
			return;
		}
		
		TimeSpan span = endTime.Subtract( Singleton<GameDataManager>.Instance.GetCurrentDateTime ());
		string timestr = string.Empty;
		if(span.Days >  0){
			timestr = "あと" + span.Days.ToString() + "日";
		}else if(span.Hours > 0){
			timestr="あと" + span.Hours.ToString() + "時間";
		}else if(span.Minutes > 0){
			timestr = "あと" + span.Minutes.ToString() + "分";
		}else if(span.Seconds > 0){
			timestr = "あと" + span.Seconds.ToString() + "秒";
		}else{
			timestr = "あと0秒";
			TotalMissionBaseUI spMissionBaseUI = SpMissionBase.GetComponent<TotalMissionBaseUI> ();
			if(spMissionBaseUI != null ){
				spMissionBaseUI.getRewardButton.interactable = false;
			}

			foreach (KeyValuePair<long, GameObject> item in baseObjDic) {
				MissionBaseUIController baseUI = item.Value.GetComponent<MissionBaseUIController>();
				if (baseUI != null) {
					baseUI.getRewardButton.Interactible = false;
				}
			}
		}
		LimitText.text = timestr;
	}
}
