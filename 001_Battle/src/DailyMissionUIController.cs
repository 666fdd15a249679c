/*
 * Shows the daily mission list and a limited-time mission panel with a countdown. Init sets up
 * SpMissionBase from DailySpData, starts SetupCoroutine and sets the end time. SetupCoroutine
 * turns the back button off, waits 0.2 s, builds the list with SetReward, then turns the back
 * button on again. SetReward destroys the old rows and converts DailyData entries, ordered by
 * SortList, into instantiated rows. Update rewrites the countdown each frame. At expiry it
 * disables the reward buttons, reconnects through MypageManager and stops counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class DailyMissionUIController : MonoBehaviourCustom
{
	private MissionUIController			ctrlMissionUI;

	/// <summary>
	/// Rows keyed by mission id. If an id repeats, only its first row goes in, and the later row is
	/// instantiated but never tracked here.
	/// </summary>
	private Dictionary<long,GameObject>	baseObjDic = new Dictionary<long, GameObject>();
	
	public Text			LimitText;
	
	// ログインデータのセットアップ終了
	private bool		isSetUpEnd;
	// ログイン情報のセット終了
	private bool		isSetRewarded;

	public GameObject	SpMissionBase;
	public GameObject 	rewardContent;
	
	//日替わり報酬の生成情報とマスターデータを保持するリスト
	private List<MissionUIData>	rewardDataList = new List<MissionUIData>();

	private DateTime	endTime;
	// 終了時間のセットが終了しているかどうか
	private bool		isTimeSetEnd;
	// 時間押しているかどうか
	private bool		isOverTime;

	/// <summary>
	/// ミッションシーンのコントローラーからデータを持ってくる
	/// </summary>
	/// <param name="_ctrlMissionUI"> Ctrl mission U. </param>
	public void Init(MissionUIController _ctrlMissionUI)
	{
		ctrlMissionUI = _ctrlMissionUI;
		
		// GetMissionInstanceData returns null when DailySpData is null, and Setup receives that
		// null as it is.
		SetSpMissionBase(GetMissionInstanceData(Singleton<GameDataManager>.Instance.missionData.DailySpData));
		
		StartCoroutine(SetupCoroutine());

		// Runs right away; the list keeps building over later frames.
		SetEndTime();
	}

	/// <summary>
	/// Daies the mission リスト破棄.
	/// </summary>
	public void DestroyList()
	{
		//リストに格納されているオブジェクトをすべて消す
		foreach (var item in baseObjDic.Values)
		{
			Destroy(item);
		}
		
		baseObjDic.Clear();
	}
	
	/// <summary>
	/// ミッションの終了時間セットする
	/// </summary>
	public void SetEndTime()
	{
		// Update does nothing while this is false. With no limited-time data the limit text is
		// blanked and the countdown never starts.
		isTimeSetEnd = false;
		if (Singleton<GameDataManager>.Instance.missionData.DailySpData != null)
		{
			// 終了期間
			string et = Singleton<GameDataManager>.Instance.missionData.DailySpData.endTime;

			endTime = DateTimeConvert.FromString(et);
			isTimeSetEnd = true;
			isOverTime = false;
		}
		else
		{
			LimitText.text = string.Empty;
		}
	}
	
	/// <summary>
	/// 期間限定ミッションをセットする
	/// </summary>
	/// <param name="data"> Data. </param>
	private void SetSpMissionBase(MissionUIData data)
	{
		TotalMissionBaseUI ctrl = SpMissionBase.GetComponent<TotalMissionBaseUI>();

        ctrl.Setup(ctrlMissionUI, data, false);
	}
	
	/// <summary>
	/// ミッションのセットアップ
	/// </summary>
	private IEnumerator SetupCoroutine()
	{
		//バックボタン無効
		Singleton<BackButtonManager>.Instance.SetEneble(false);

        yield return new WaitForSeconds(0.2f);
		//日替わり報酬リストの作成
		yield return StartCoroutine(SetReward());
		
		isSetUpEnd = true;

		//バックボタン有効
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
	
	/// <summary>
	/// アイコンの画像をチェックしてなかったら取ってくる
	/// </summary>
	/// <param name="data"> 日替わり報酬の情報を持ってくる. </param>
	private void CheckIconImage(MissionUIData data)
	{
		MissionBaseUIController ctrlBase = baseObjDic[data.id].GetComponent<MissionBaseUIController>();
		
		ctrlBase.SetIcon(data);
	}
	
	
	/// <summary>
	/// 日替わり報酬リスト.
	/// </summary>
	public IEnumerator SetReward()
	{
		// 日替わり報酬セット開始
		isSetRewarded = false;

		// Old rows are destroyed before rebuilding, so calling SetReward again does not duplicate
		// them.
		foreach (GameObject obj in baseObjDic.Values)
		{
			Destroy(obj);
		}
		
		baseObjDic.Clear();
		rewardDataList.Clear();

		Dictionary<string,MissionData> dailyDic = Singleton<GameDataManager>.Instance.missionData.DailyData;
		
		foreach (MissionData dd in dailyDic.Values)
		{
			// Entries that are null or have a negative status come back null and are skipped.
			MissionUIData uiData = GetMissionInstanceData(dd);
			if (uiData == null)
			{
				continue;
			}

			rewardDataList.Add(uiData);
		}

		//リスト並び変え作業
		List<MissionUIData> drawList = SortList(rewardDataList);

		List<MissionUIData>allList = drawList;
		
		for (int i = 0; i < allList.Count; i++)
		{
			MissionUIData data = allList[i];

			// Stops if rewardContent is gone, and isSetRewarded then stays false.
			if (this.rewardContent == null)
			{
				yield break;
			}

			GameObject obj = Instantiate(SingletonMonoBehaviour<MypageObject>.Instance.MissionBasePopup) as GameObject;
			// iD名変更
			obj.name = this.baseObjDic.Count.ToString();
			obj.transform.SetParent(rewardContent.transform);
			
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			if (!baseObjDic.ContainsKey(data.id))
			{
				baseObjDic.Add(data.id, obj);
			}
			
			MissionBaseUIController ctrlBase = obj.GetComponent<MissionBaseUIController>();
			
			ctrlBase.Setup(ctrlMissionUI, data, false);

			// Yields after rows 0, 5, 10 and so on, which spreads instantiation over frames.
			if (i % 5 == 0)
			{
				yield return 0;
			}
		}

		yield return 0;
		
		isSetRewarded = true;
	}

	/// <summary>
	///アイコン表示を並び順よく表示する
	/// </summary>
	/// <returns> 並び順リスト</returns>
	/// <param name="list"> キャラデータ構造体を受け取ってリストにしてある</param>
	private List<MissionUIData> SortList(List<MissionUIData> list)
	{
		//IDの並び変え
		List<MissionUIData> l1 = list.Where(x => x.id != 0).Select(d => new{d}).OrderBy(x => x.d.id).Select(x => x.d).ToList();
		
		//ステータスによって並び変えていく
		List<MissionUIData> l2 = l1.Select(d=> new{d}).OrderByDescending(x =>
		{
			// For these cases the score is the raw num. Otherwise, for status other than 2, it is
			// progress num/maxNum; for example num "3" and maxNum "5" give 0.6. OrderByDescending
			// is stable, so ties keep the id order from l1.
			if (string.IsNullOrEmpty(x.d.maxNum) || x.d.maxNum == "0" || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN || x.d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL)
			{
				return Convert.ToSingle(x.d.num);
			}
			// Status 2 scores −1, the lowest score.
			if (x.d.status == 2)
			{
				// Status 2 is sent to the end of this ordering, though achievedList then regroups these
				// by status anyway.
				return -1f;
			}
			if (x.d.maxNum != "0")
			{
				return Convert.ToSingle(x.d.num) / Convert.ToSingle(x.d.maxNum);
			}
			return 1f;
		}).Select(x => x.d).ToList();
		
		List<MissionUIData> achievedList = new List<MissionUIData>();
		
		List<MissionUIData> notPerformedList = new List<MissionUIData>();
		
		List<MissionUIData> performedList = new List<MissionUIData>();
		
		List<MissionUIData> minusOrderList = new List<MissionUIData>();
		
		List<MissionUIData> rewardedList = new List<MissionUIData>();

		//情報リストを取得する
		foreach (MissionUIData m in l2)
		{
			//受け取り済み
			if (m.status == 1)
			{
				rewardedList.Add(m);
			}
			//受け取れる
			else if (m.status == 2)
			{
				achievedList.Add (m);
			}
			else if ( m.displayOrder == -1)
			{
				minusOrderList.Add(m);
			}
			else
			{
				// A num that is empty or "0" counts as not started, except for SUZUKI_TALK, which
				// always goes to performedList.
				if (string.IsNullOrEmpty(m.num) || m.num == "0")
				{
					if (m.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
					{
						notPerformedList.Add (m);
						continue;
					}
				}
				
				performedList.Add (m);
			}
		}

		//リスト再作成
		List<MissionUIData> listT1 = new List<MissionUIData>();

		List<MissionUIData> listT2 = new List<MissionUIData>();

		foreach (MissionUIData m in performedList)
		{
			if (m.displayOrder == 0)
			{
				listT1.Add(m);
				continue;
			}
			
			listT2.Add(m);
		}

		List<MissionUIData> listN1 = new List<MissionUIData>();

		List<MissionUIData> listN2 = new List<MissionUIData>();

		foreach (MissionUIData m in notPerformedList)
		{
			if (m.displayOrder == 0)
			{
				listN1.Add(m);
				continue;
			}
			
			listN2.Add(m);
		}

		// リスト作成
		List<MissionUIData> sortedList = new List<MissionUIData>();

		// Final order: status 1, displayOrder −1, started with nonzero displayOrder, started with
		// displayOrder 0, the same two groups for not started, and status 2 last.
		for (int i = 0; i < rewardedList.Count; i++)
		{
			sortedList.Add(rewardedList[i]);
		}
		
		for (int i = 0; i < minusOrderList.Count; i++)
		{
			sortedList.Add(minusOrderList[i]);
		}
		
		for (int i = 0; i < listT2.Count; i++)
		{
			sortedList.Add(listT2[i]);
		}

		for (int i = 0; i < listT1.Count; i++)
		{
			sortedList.Add(listT1[i]);
		}

		for (int i = 0; i < listN2.Count; i++)
		{
			sortedList.Add(listN2[i]);
		}
		
		for (int i = 0; i < listN1.Count; i++)
		{
			sortedList.Add(listN1[i]);
		}

		for (int i = 0; i < achievedList.Count; i++)
		{
			sortedList.Add(achievedList[i]);
		}

		return sortedList;
	}
	
	/// <summary>
	/// ミッションデータ構造体を代入してデータを作り直す
	/// </summary>
	/// <returns> ミッション情報を作り直した新しい情報</returns>
	/// <param name="data"> ミッションマスターデータ構造体 </param>
	private MissionUIData GetMissionInstanceData(MissionData data)
	{
		if(data == null) return null;

		// A negative status drops the mission; a null return is skipped by the callers' loops.
		if(data.status < 0 ) return null;

		return new MissionUIData()
		{
			id = data.id,
			MissionType = data.type,
			missionName = data.missionName,
			missionDescription = data.missionComment,
			dairyRate = data.dairyRate,
			status = data.status,
			AchievementType = data.AchievementType,
			num = data.num.ToString(),
			maxNum = data.maxNum.ToString(),
		};
	}

	void Update()
	{
		if (!isTimeSetEnd || isOverTime)
		{
			return;
		}

		// The remaining time is measured against GameDataManager's clock, not the device clock.
		TimeSpan span = endTime - Singleton<GameDataManager>.Instance.GetCurrentDateTime();
		
		string t = string.Empty;
		
		// Shows only the largest nonzero unit. Example: 1 day 5 hours shows "あと1日", and 0 days 3
		// hours shows "あと3時間". A negative span falls through to expiry.
		if (span.Days > 0)
		{
			t = "あと" +span.Days.ToString() + "日";
		}
		else if (span.Hours > 0)
		{
			t = "あと" +span.Hours.ToString() + "時間";
		}
		else if (span.Minutes > 0)
		{
			t = "あと" +span.Minutes.ToString() + "分";
		}
		else if (span.Seconds > 0)
		{
			t = "あと" +span.Seconds.ToString() + "秒";
		}
		else
		{
			// The expiry branch runs once, because isOverTime set below makes Update return early
			// from then on.
			t = "あと0秒";
			
			// 期間限定ミッションのボタン制御
			TotalMissionBaseUI spctrl = SpMissionBase.GetComponent<TotalMissionBaseUI>();
			
			if (spctrl != null)
			{
				spctrl.getRewardButton.interactable = false;
			}
			
			//リストに格納されているオブジェクトを下記の処理を回す
			foreach (KeyValuePair<long,GameObject> s in baseObjDic)
			{
				MissionBaseUIController ctrl = s.Value.GetComponent<MissionBaseUIController>();
				
				if (ctrl != null)
				{
					ctrl.getRewardButton.Interactible = false;
				}
			}
			
			MypageManager mypageManager = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();
			// Once the connection finishes, ctrlMissionUI.UpdateUI redraws the missions.
			mypageManager.StartConnect(() =>
			                           {
				ctrlMissionUI.UpdateUI();
			}, false);
			
			isOverTime = true;
		}

		LimitText.text = t;
	}
}
