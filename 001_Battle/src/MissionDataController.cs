/*
 * Keeps the player's mission state from server responses and turns it into completion counts for a
 * badge label and for new-completion checks. Reward missions live in the reactive list Data, while
 * SetMissoinInstance sorts daily, weekly and guild missions into dictionaries and moves one entry
 * of each into a special slot. CountCompleate runs after each data update. It tallies status 1
 * missions per category and adds status 1 or 2 ids to the per-category id lists. CheckMissionComp
 * merges those lists into Storage to detect newly completed missions, while the counts drive the
 * label and callback bound through SetText.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MissionDataController : SuperDataController
{
	/// <summary>
	/// Label and optional callback set by SetText; while text is null, the update methods recompute
	/// counts but leave cnt and any label alone.
	/// </summary>
	private Text	text;
	private Action<int> action;

	// ミッションの達成数
	public int compCount {get; private set;}
	// デイリーミッションの達成数
	public int dailyCompCount {get; private set;}
	// ウィークリーミッションの達成数
	public int weeklyCompCount {get; private set;}
	// リワードミッションの達成数
	public int rewardCompCount {get; private set;}
	// ギルドミッションの達成数
	public int guildCompCount {get; private set;}
	// ボタン数値
	public int cnt {get; private set;}

	// 読み込みミッションId記録用リスト
	//デイリー
	public List<string> dailyCompIdList = new List<string>();
	/// <summary>
	/// Ids of weekly and reward missions with status 1 or 2, kept as strings. Like the daily and
	/// guild lists, CountCompleate only adds to them and this class never removes entries;
	/// CheckMissionComp converts them back to ints.
	/// </summary>
	public List<string> weeklyCompIdList = new List<string>();
	public List<string> rewardCompIdList = new List<string>();
	// ギルド
	public List<string> guildCompIdList = new List<string>();

	// 表示ミッション一覧
	public ReactiveProperty<List<MissionData>> Data { get; private set;}
	// デイリーミッション一覧
	public Dictionary<string,MissionData> DailyData { get; private set; }
	//ウィークリーミッション一覧
	public Dictionary<string,MissionData> WeeklyData { get; private set; }
	// ギルド
	public Dictionary<string,MissionData> GuildMissionData { get; private set; }
	//イベントミッションデータ
	public Dictionary<int,MissionData> eventData { get; private set;}


	// デイリーミッション特別枠
	public MissionData DailySpData {get;private set;}
	// ウイークリーミッション特別枠
	public MissionData WeeklySpData {get;private set;}
	// リワードミッション特別枠
	public MissionData RewardSpData {get;private set;}
	// ギルドミッション特別枠
	public MissionData GuildSpData {get;private set;}

	/// <summary>
	/// Creates every collection the other methods use, so no data method may run before Awake.
	/// </summary>
	private void Awake() {
		Data = new ReactiveProperty<List<MissionData>>  ();
		Data.Value = new List<MissionData> ();
		DailyData = new Dictionary<string, MissionData> ();
		WeeklyData = new Dictionary<string, MissionData> ();
		GuildMissionData = new Dictionary<string, MissionData> ();
		if (text != null) {
			cnt = 0;
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0) {
				cnt = compCount;
			} else {
				cnt = dailyCompCount + weeklyCompCount + rewardCompCount;
			}

			Data.SubscribeToText (text, x => cnt.ToString ());
		}
		eventData = new Dictionary<int, MissionData>();
	}

	//JsonData → List に変換
	private void SetJsonData(JsonData json){
		// Null or non-array input leaves Data untouched; entries are appended, so the caller must
		// clear Data first, as SetData does.
		if(json == null || !json.IsArray) {
			return;
		}
		for (int i = 0; i < json.Count; i++) {
			var mData = new MissionData ();
			mData.Set (json [i]);
			Data.Value.Add (mData);
		}
	}

	/// 完了数取得
	// 構成：MissionMaster（ID（構成：status(ステータス)）
	// .visible_flag : -1ならば完了報酬
	// 0なら常時　1以上は該当IDの完了情報
	private void CountCompleate(){
		// Returns with the previous counts still in place while the master data is not loaded;
		// otherwise every count restarts at zero and is rebuilt from the dictionaries, special
		// slots and Data.
		if (CacheManager.MissionMasterData == null)
			return;
		
		compCount = 0;
		dailyCompCount = 0;
		weeklyCompCount = 0;
		rewardCompCount = 0;
		guildCompCount = 0;

		// ----------- デイリー ------------
		foreach (MissionData mData in DailyData.Values) {
			// Status 1 (achieved, not received) raises the counts, while status 2 only records the
			// id, so received missions still reach the stored lists in CheckMissionComp. The
			// weekly, guild and special-slot blocks below follow the same pattern.
			if (mData.status == 1) {
				dailyCompCount++;
				compCount++;
				if (!dailyCompIdList.Contains (mData.id.ToString ())) {
					dailyCompIdList.Add (mData.id.ToString ());
				}
			}else if(mData.status == 2){
				var id = mData.id.ToString ();
				if (!dailyCompIdList.Contains (id)) {
					dailyCompIdList.Add (mData.id.ToString ());
				}
			}
		}

		// ----------- ウィークリー ------------
		foreach (MissionData mData in WeeklyData.Values) {
			if (mData.status == 1) {
				weeklyCompCount++;
				compCount++;
				if (!weeklyCompIdList.Contains (mData.id.ToString ())) {
					weeklyCompIdList.Add (mData.id.ToString ());
				}
			}else if(mData.status == 2){
				var id = mData.id.ToString ();
				if (!weeklyCompIdList.Contains (id)) {
					weeklyCompIdList.Add (mData.id.ToString ());
				}
			}
		}

		// ギルド
		foreach (MissionData mData in GuildMissionData.Values) {
			if (mData.status == 1) {
				guildCompCount++;
				compCount++;
				if (!guildCompIdList.Contains (mData.id.ToString ())) {
					guildCompIdList.Add (mData.id.ToString ());
				}
			}else if(mData.status == 2){
				var id = mData.id.ToString ();
				if (!guildCompIdList.Contains (id)) {
					guildCompIdList.Add (mData.id.ToString ());
				}
			}
		}


		// 特別枠分
		// ----------- デイリー ------------
		if(DailySpData != null){
			// The special slots were removed from their dictionaries in SetMissoinInstance, so
			// counting them here does not count any mission twice.
			if (DailySpData.status == 1) {
				dailyCompCount++;
				compCount++;
				if (!dailyCompIdList.Contains (DailySpData.id.ToString ())) {
					dailyCompIdList.Add (DailySpData.id.ToString ());
				}
			}else if(DailySpData.status == 2){
				if (!dailyCompIdList.Contains (DailySpData.id.ToString ())) {
					dailyCompIdList.Add (DailySpData.id.ToString ());
				}
			}
		}
		// ----------- ウィークリー ------------
		if(WeeklySpData != null){
			if (WeeklySpData.status == 1) {
				weeklyCompCount++;
				compCount++;
				if (!weeklyCompIdList.Contains (WeeklySpData.id.ToString ())) {
					weeklyCompIdList.Add (WeeklySpData.id.ToString ());
				}
			}else if(WeeklySpData.status == 2){
				if (!weeklyCompIdList.Contains (WeeklySpData.id.ToString ())) {
					weeklyCompIdList.Add (WeeklySpData.id.ToString ());
				}
			}
		}
		// ギルド
		if(GuildSpData != null){
			if (GuildSpData.status == 1) {
				guildCompCount++;
				compCount++;
				if (!guildCompIdList.Contains (GuildSpData.id.ToString ())) {
					guildCompIdList.Add (GuildSpData.id.ToString ());
				}
			}else if(GuildSpData.status == 2){
				if (!guildCompIdList.Contains (GuildSpData.id.ToString ())) {
					guildCompIdList.Add (GuildSpData.id.ToString ());
				}
			}
		}

		// ----------- リワード ------------
		for (int i = 0; i < Data.Value.Count; i++) {
			// A status 1 reward mission counts only if its master entry exists and its
			// visible_flag is -1 or 0, or if the chain of prerequisites it names is satisfied.
			// Status 1 ids without a master entry are neither counted nor recorded, while status 2
			// ids are recorded regardless.
			if (Data.Value [i].status == 1) {
				// マスター情報の状態確認
				var idKey = Data.Value [i].id.ToString();
				if (!CacheManager.MissionMasterData.ContainsKey (idKey)) {
					continue;
				}
				// 完了判定
				if (CacheManager.MissionMasterData [idKey].visible_flag == -1) {
					// 完了
					compCount++;
					rewardCompCount++;
					if (!rewardCompIdList.Contains (idKey)) {
						rewardCompIdList.Add (idKey);
					}
				} else if (CacheManager.MissionMasterData [idKey].visible_flag == 0) {
					// 完了
					compCount++;
					rewardCompCount++;
					if (!rewardCompIdList.Contains (idKey)) {
						rewardCompIdList.Add(idKey);
					}
				} else {
					// 条件部分達成してるか確認
					RecursionCount = 0;
					if (CountCompVisiblleflg (CacheManager.MissionMasterData [idKey].visible_flag)) {
						// 完了
						compCount++;
						rewardCompCount++;
						if (!rewardCompIdList.Contains (idKey)) {
							rewardCompIdList.Add (idKey);
						}
					}
				}
			}else if(Data.Value [i].status == 2){
				var id = Data.Value [i].id.ToString ();
				if (!rewardCompIdList.Contains (id)) {
					rewardCompIdList.Add (id);
				}
			}
		}

	}
	// ミッションが達成済みで、条件が満たされているかをチェック
	private int RecursionCount;
	/// <summary>
	/// Follows visible_flag from mission to mission: the flag is the id of a prerequisite looked up
	/// in Data. A missing or status 0 prerequisite fails, and one whose own flag is -1 or 0
	/// succeeds. Example: mission 10 has flag 5, and mission 5 in Data has status 2 and flag 0, so
	/// mission 10 counts. Prerequisites are read from MissionMasterData without a ContainsKey
	/// check.
	/// </summary>
	private bool CountCompVisiblleflg(int visibleFlg){
		// Gives false after about a hundred steps, so a cycle such as 5 needing 7 and 7 needing 5
		// cannot recurse forever.
		if (RecursionCount++ > 100) {
			return false;
		}
		var mData = GetData (visibleFlg);
		if (mData == null) {
			return false;
		}
		if (mData.status == 0) {
			return false;
		}
		if (CacheManager.MissionMasterData [mData.id.ToString()].visible_flag == -1) {
			return true;
		}
		else if (CacheManager.MissionMasterData [mData.id.ToString()].visible_flag == 0) {
			if (mData.status == 0) {
				return false;
			}
			return true;
		}
		return CountCompVisiblleflg (CacheManager.MissionMasterData [mData.id.ToString()].visible_flag);
	}


	#region オーバーライド
	//ミッションデータセット
	public override void SetData (JsonData json)
	{
		// Rebuilds the reward list from scratch; compCount is zeroed here and recomputed in full
		// by CountCompleate.
		Data.Value.Clear ();

		compCount = 0;

		lock (Data) {
			SetJsonData (json);
		}

		CountCompleate ();
		// Data.Value is changed in place rather than reassigned, so the SubscribeToText binding
		// does not fire and the label is written directly. For guild members cnt is compCount,
		// which includes guild missions; otherwise guild completions are left out. Example: daily
		// 2, weekly 1, reward 3 and guild 4 give 10 in a guild and 6 without one, and anything
		// above 99 shows as "99+".
		if (text != null) {
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0) {
				cnt = compCount;
			} else {
				cnt = dailyCompCount + weeklyCompCount + rewardCompCount;
			}
			if (action != null) {
				action.Invoke (cnt);
			}
			text.text = cnt > 99 ? "99+" : cnt.ToString ();
		}

	}
	#endregion

	//【読込中】デイリー・ウィークリー・リワード・ギルドを仕分けて一時保存
	public void SetMissoinInstance(JsonData json){
		// The dictionaries are cleared even when the input is not an array. The special slots are
		// replaced only when a category has entries, so an empty category keeps its previous
		// special mission.
		DailyData.Clear ();
		WeeklyData.Clear ();
		GuildMissionData.Clear ();
		if(json == null || !json.IsArray) {
			return;
		}
		// データ取得
		for (int i = 0; i < json.Count; i++) {
			MissionData mData = new MissionData ();
			mData.SetDailyWeekly (json [i]);
			// schedule_type 1 is daily, 2 weekly and 3 guild, which is renumbered to 6; other
			// types are dropped, and a repeated id replaces the earlier entry.
			if (mData.type == 1) {
				if (!DailyData.ContainsKey (mData.id.ToString ())) {
					DailyData.Add (mData.id.ToString (), mData);
				} else {
					DailyData [mData.id.ToString ()] = mData;
				}
			} else if (mData.type == 2) {
				if (!WeeklyData.ContainsKey (mData.id.ToString ())) {
					WeeklyData.Add (mData.id.ToString (), mData);
				} else {
					WeeklyData [mData.id.ToString ()] = mData;
				}
			} else if (mData.type == 3) {
				mData.type = 6;
				if (!GuildMissionData.ContainsKey (mData.id.ToString ())) {
					GuildMissionData.Add (mData.id.ToString (), mData);
				} else {
					GuildMissionData [mData.id.ToString ()] = mData;
				}
			}
		}

		// 特別枠代入
		// デイリー
		if(DailyData.Count > 0){
			// Takes the first entry the dictionary enumerates as the special slot. It sets that
			// entry's type to 3 here, 4 for weekly and 7 for guild, and removes it from the
			// dictionary so it is held only in the slot.
			var kv = DailyData.First (x => true);
			DailySpData = kv.Value;
			DailySpData.type = 3;
			DailyData.Remove (kv.Value.id.ToString());
		}
		// ウィークリー
		if(WeeklyData.Count > 0){
			var kv = WeeklyData.First (x => true);
			WeeklySpData = kv.Value;
			WeeklySpData.type = 4;
			WeeklyData.Remove (kv.Value.id.ToString());
		}
		// ギルド
		if (GuildMissionData.Count > 0) {
			var kv = GuildMissionData.First (x => true);
			GuildSpData = kv.Value;
			GuildSpData.type = 7;
			GuildMissionData.Remove (kv.Value.id.ToString());
		}

		CountCompleate ();
		if (text != null) {
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0) {
				cnt = compCount;
			} else {
				cnt = dailyCompCount + weeklyCompCount + rewardCompCount;
			}
			if (action != null) {
				action.Invoke (cnt);
			}
			text.text = cnt > 99 ? "99+" : cnt.ToString ();
		}
	}

	// イベントミッション受信
	public void SetEventMissionData(LitJson.JsonData json){
		if(json == null || !json.IsArray) {
			return;
		}

		// Clears only once the input is known to be an array; Dictionary.Add throws on a repeated
		// mission id, so each id may appear only once in the response.
		eventData.Clear ();

		for (int i = 0; i < json.Count; i++) {
			var mData = new MissionData ();
			mData.Set (json [i]);
			eventData.Add (mData.id,mData);
		}
	}
		
	//表示する吹き出しの数を返す
	public int GetEventMissionBalloonNum(int raidFlg, int eventId){
		// Counts status 1 event missions that have a master entry, match the given raid flag and
		// event id, and pass IsEventMissionAchievement for their visible_flag.
		int returnNum = 0;
		foreach (MissionData data in eventData.Values) {
			if (data.status == 1) {
				if (CacheManager.EventMissionMasterData.ContainsKey (data.id.ToString ())) {
					var emData = CacheManager.EventMissionMasterData [data.id.ToString ()];
					if (IsEventMissionAchievement (emData.visible_flag) && emData.raid_flag == raidFlg && emData.event_id == eventId) {
						returnNum++;
					}
				}
			}
		}
		return returnNum;
	}

	// 表示条件を満たしているか
	private bool IsEventMissionAchievement(int visibleId){
		// クリア報酬未獲得
		if (visibleId == 0 || visibleId == -1) {
			return true;
		}
		// A visibleId other than 0 or -1 names a prerequisite event mission. Status 2 gives true,
		// status 0 gives false, and status 1 defers to that mission's own visible_flag; a
		// prerequisite missing from eventData gives false. Example: flag 30, where mission 30 has
		// status 1 and flag 0, gives true.
		bool _isAchievement = false;
		// ミッション情報を持っていて、かつ状態セットされている
		if (eventData.ContainsKey (visibleId)) {
			// The prerequisite's master entry is read without a ContainsKey check.
			var emData = CacheManager.EventMissionMasterData [visibleId.ToString ()];
			// 表示条件未達成
			if (eventData [visibleId].status == 1) {
				_isAchievement = IsEventMissionAchievement (emData.visible_flag);
			} else if(eventData[visibleId].status == 2){
				// 表示条件達成済み
				return true;
			}else if(eventData[visibleId].status == 0){
				// 未達成
				return false;
			}
		}
		return _isAchievement;
	}
		
	//取得時、ミッションが更新されていれば受け取ったデータで更新
	public void SetReceiveData(LitJson.JsonData json){
		if(json == null) {
			return;
		}
		//達成数リセット
		compCount = 0;
		lock (Data) {
			//ミッションデータ生成
			var mData = new MissionData ();
			// ReceiveSet forces status 2 and reads progress from MissionMasterData, so the
			// received id must be in the master data.
			mData.ReceiveSet (json);
			//保存しているミッション情報に通知が来ている内容が含まれているもしくは、新しいものであれば更新
			//ついでに達成数を取得
			for (int i = 0; i < Data.Value.Count; i++) {
				// Only an existing entry with the same id is updated; a received id not in Data is
				// not added.
				if (Data.Value [i].id == mData.id) {
					Data.Value [i].UpdateData (mData);
				}
				// Counts only status 1 in the reward list; CountCompleate below recomputes the
				// full count including daily, weekly and guild missions.
				if (Data.Value [i].status == 1) {
					compCount++;
				}
			}
		}

		CountCompleate ();

		if (text != null) {
			// This binding reports compCount as recomputed by CountCompleate, including guild
			// missions, rather than the guild-dependent cnt used by SetText. A ReactiveProperty
			// pushes its current value on subscribe, so the label updates at once.
			Data.SubscribeToText (text, x => {
				if (action != null) {
					action.Invoke (compCount);
				}
				return compCount > 99 ? "99+" : compCount.ToString ();
			});
		}
	}

	/// <summary>
	/// Must run after Awake, since it subscribes to Data. The subscription fires at once with the
	/// current counts, and cnt is recomputed inside the lambda on each emission.
	/// </summary>
	public void SetText(Text _text, Action<int> _action = null){
		text = _text;
		action = _action;

		Data.SubscribeToText (text, x => {
			cnt = 0;
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0) {
				cnt = compCount;
			} else {
				cnt = dailyCompCount + weeklyCompCount + rewardCompCount;
			}
			if (action != null) {
				action.Invoke (cnt);
			}
			return cnt > 99 ? "99+" : cnt.ToString ();
		});
	}

	//IDからミッション情報を取得する
	public MissionData GetData(long id)
	{
		// Searches only the reward list in Data and returns the first match or null, so daily,
		// weekly and guild missions are not found here.
		for (int i = 0; i < Data.Value.Count; i++) {
			if (Data.Value [i].id == id) {
				return Data.Value [i];
			}
		}
		return null;
	}

	//すべてのデイリーミッションを、達成・受け取り済みかどうか
	public bool IsDailyAllComplete()
	{
		// True only when no daily mission, the special one included, is at status 0 or 1; with no
		// daily data at all it returns true.
		foreach(MissionData mData in DailyData.Values){
			if (mData.status == 0 || mData.status == 1) {
				return false;
			}
		}
		if(DailySpData != null){
			if (DailySpData.status == 0 || DailySpData.status == 1) {
				return false;
			}
		}
		return true;
	}

	//ミッションが完了しているかをチェック
	public MISSION_TYPE CheckMissionComp(){
		// ------汎用変数設定------
		int spId;
		MISSION_TYPE returnType = MISSION_TYPE.NONE;
		// ------ デイリーミッションチェック ------
		// デイリーストレージ取得
		var dailyData = new DairyMissionStorage ();
		// Stored ids from earlier calls are kept while the special daily mission's endTime equals
		// the stored dateTime, and a different endTime empties the list. Without a special slot
		// the stored list is neither reset nor given a new dateTime.
		Storage.Load (dailyData, "DairyMissionStorage");
		// ストレージの残り時間状態をみて初期化
		if(DailySpData != null){
			if (dailyData.dateTime != DateTimeConvert.FromString (DailySpData.endTime)) {
				dailyData.idList.Clear ();
			}
		}
		// ストレージのデータ数をカウント
		var nowCount = dailyData.idList.Count;
		// ダウンロードしたデータの保存
		for(int i = 0;i < dailyCompIdList.Count;i++){
			// ストレージに保存されていない情報であれば保存
			if (!dailyData.idList.Contains (dailyCompIdList [i].ToInt32 ())) {
				dailyData.idList.Add (dailyCompIdList [i].ToInt32 ());
			}
		}
		// 特別枠のミッションについて(ダウンロードしたデータの後に登録、IDのServerlib参照状態の場合を考慮)
		if (DailySpData != null && DailySpData.status != 0) {
			spId = DailySpData.id;
			if (!dailyData.idList.Contains (spId)) {
				dailyData.idList.Add (spId);
			}
		}
		// ストレージのデータ数をカウント
		var newCount = dailyData.idList.Count;
		// ストレージにリセット時間をセット
		if(DailySpData != null){
			// The merged list is saved, so a second call with the same data finds no growth.
			// Example: stored [101, 102] plus dailyCompIdList "101", "103" give nowCount 2 and
			// newCount 3, so DAILY can be reported this time only.
			dailyData.dateTime = DateTimeConvert.FromString (DailySpData.endTime);
		}
		// 保存
		Storage.Save (dailyData, "DairyMissionStorage");

		// ------ ウィークリーミッションチェック ------
		// ウィークリーストレージ取得
		var weeklyData = new WeeklyMissionStorage ();
		Storage.Load (weeklyData, "WeeklyMissionStorage");
		// ストレージの残り時間状態をみて初期化
		if(WeeklySpData != null){
			if (weeklyData.dateTime != DateTimeConvert.FromString (WeeklySpData.endTime)) {
				weeklyData.idList.Clear ();
			}
		}
		// ストレージのデータ数をカウント
		var weeklyNowCount = weeklyData.idList.Count;
		// ダウンロードしたデータの保存
		for(int i = 0;i < weeklyCompIdList.Count;i++){
			// ストレージに保存されていない情報であれば保存
			if (!weeklyData.idList.Contains (weeklyCompIdList [i].ToInt32 ())) {
				weeklyData.idList.Add (weeklyCompIdList [i].ToInt32 ());
			}
		}
		// 特別枠のミッションについて(ダウンロードしたデータの後に登録、IDのServerlib参照状態の場合を考慮)
		if (WeeklySpData != null && WeeklySpData.status != 0) {
			spId = WeeklySpData.id;
			if (!weeklyData.idList.Contains (spId)) {
				weeklyData.idList.Add (spId);
			}
		}
		// ストレージのデータ数をカウント
		var weeklyNewCount = weeklyData.idList.Count;
		// ストレージにリセット時間をセット
		if(WeeklySpData != null){
			weeklyData.dateTime = DateTimeConvert.FromString (WeeklySpData.endTime);
		}
		// 保存
		Storage.Save (weeklyData, "WeeklyMissionStorage");

		// ------ リワードミッションチェック ------
		// リワードストレージ取得
		var rewardData = new RewardMissionStorage ();
		// Reward ids have no period reset and accumulate in storage across calls.
		Storage.Load (rewardData, "RewardMissionStorage");
		// ストレージのデータ数をカウント
		var rewardNowCount = rewardData.idList.Count;
		// ダウンロードしたデータの保存
		for(int i = 0;i < rewardCompIdList.Count;i++){
			// ストレージに保存されていない情報であれば保存
			if (!rewardData.idList.Contains (rewardCompIdList [i].ToInt32 ())) {
				rewardData.idList.Add (rewardCompIdList [i].ToInt32 ());
			}
		}
		// ストレージのデータ数をカウント
		var rewardNewCount = rewardData.idList.Count;
		// 保存
		Storage.Save (rewardData, "RewardMissionStorage");

		// ------ ギルドミッション ------
		// ギルドストレージ取得
		int guildNowCount = 0;
		int guildNewCount = 0;
		// Guild storage is read and saved only for guild members; otherwise both guild counts stay
		// 0 and GUILD cannot be chosen.
		if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0) {
			var guildData = new GuildMissionStorage ();
			Storage.Load (guildData, "GuildMissionStorage");
			// ストレージの残り時間状態をみて初期化
			if (GuildSpData != null) {
				if (guildData.dateTime != DateTimeConvert.FromString (GuildSpData.endTime)) {
					guildData.idList.Clear ();
				}
			}
			// ストレージのデータ数をカウント
			guildNowCount = guildData.idList.Count;
			// ダウンロードしたデータの保存
			for (int i = 0; i < guildCompIdList.Count; i++) {
				// ストレージに保存されていない情報であれば保存
				if (!guildData.idList.Contains (guildCompIdList [i].ToInt32 ())) {
					guildData.idList.Add (guildCompIdList [i].ToInt32 ());
				}
			}
			// 特別枠のミッションについて(ダウンロードしたデータの後に登録、IDのServerlib参照状態の場合を考慮)
			if (GuildSpData != null && GuildSpData.status != 0) {
				spId = GuildSpData.id;
				if (!guildData.idList.Contains (spId)) {
					guildData.idList.Add (spId);
				}
			}
			// ストレージのデータ数をカウント
			guildNewCount = guildData.idList.Count;
			// ストレージにリセット時間をセット
			if (GuildSpData != null) {
				guildData.dateTime = DateTimeConvert.FromString (GuildSpData.endTime);
			}
			// 保存
			Storage.Save (guildData, "GuildMissionStorage");
		}

		// Priority runs guild, daily, weekly, then reward. Only one category is returned even when
		// several gained ids, although every list was already saved above. A category also needs
		// at least one status 1 mission, so growth from received missions alone returns NONE.
		if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0 && guildCompCount > 0 && guildNowCount < guildNewCount) {
			returnType = MISSION_TYPE.GUILD;
		} else if (dailyCompCount > 0 && nowCount < newCount) {
			returnType = MISSION_TYPE.DAILY;
		} else if (weeklyCompCount > 0 && weeklyNowCount < weeklyNewCount) {
			returnType = MISSION_TYPE.WEEKLY;
		} else if (rewardCompCount > 0 && rewardNowCount < rewardNewCount) {
			returnType = MISSION_TYPE.REWARD;
		}

		return returnType;
	}

	/// <summary>
	/// Repeats only the daily part of CheckMissionComp with the same storage key, so a call to
	/// either method uses up new daily ids for the other.
	/// </summary>
	public MISSION_TYPE CheckDailyMissionComp(){
		// ------汎用変数設定------
		int spId;
		MISSION_TYPE returnType = MISSION_TYPE.NONE;
		// ------ デイリーミッションチェック ------
		// デイリーストレージ取得
		var dailyData = new DairyMissionStorage ();
		Storage.Load (dailyData, "DairyMissionStorage");
		// ストレージの残り時間状態をみて初期化
		if(DailySpData != null){
			if (dailyData.dateTime != DateTimeConvert.FromString (DailySpData.endTime)) {
				dailyData.idList.Clear ();
			}
		}
		// ストレージのデータ数をカウント
		var nowCount = dailyData.idList.Count;
		// ダウンロードしたデータの保存
		for(int i = 0;i < dailyCompIdList.Count;i++){
			// ストレージに保存されていない情報であれば保存
			if (!dailyData.idList.Contains (dailyCompIdList [i].ToInt32 ())) {
				dailyData.idList.Add (dailyCompIdList [i].ToInt32 ());
			}
		}
		// 特別枠のミッションについて(ダウンロードしたデータの後に登録、IDのServerlib参照状態の場合を考慮)
		if (DailySpData != null && DailySpData.status != 0) {
			spId = DailySpData.id;
			if (!dailyData.idList.Contains (spId)) {
				dailyData.idList.Add (spId);
			}
		}
		// ストレージのデータ数をカウント
		var newCount = dailyData.idList.Count;
		// ストレージにリセット時間をセット
		if(DailySpData != null){
			dailyData.dateTime = DateTimeConvert.FromString (DailySpData.endTime);
		}
		// 保存
		Storage.Save (dailyData, "DairyMissionStorage");

		if (dailyCompCount > 0 && nowCount < newCount) {
			returnType = MISSION_TYPE.DAILY;
		}

		return returnType;
	}
}

/// <summary>
/// Holds one mission's progress and status; each of the four setters fills only its own fields, and
/// any field it skips keeps its earlier value.
/// </summary>
public class MissionData : BaseGameData
{
	#region プロパティ
	public int id{ get; private set;}
	// 塗った数とかの総称
	public int num{ get; private set;}
	// ミッションの最大数
	public int maxNum{ get; private set;}
	// 0:未達成 1:達成 2:受け取り済み
	public int status {get; set;}
	public string missionName{ get; private set;}
	public string missionComment{ get; private set;}
	// 達成判定タイプ
	public int AchievementType{ get; private set;}
	// ウィークリーか、デイリーかを分けるステータス WEEKLY DAIRY で仕分けてるため参考まで
	public int type{ get; set;}
	// 表示順
	public int displayOrder{ get; private set;}
	// デイリーの倍率
	public float dairyRate{ get; private set;}
	// 以下追加
	// アセットタイプ
	public int assetType { get; private set; }
	// アセットID
	public int assetId { get; private set; }
	// アセット数
	public int assetCount { get; private set; }
	// 特別枠の終了時間
	public string endTime { get; private set; }
	#endregion

	/// <summary>
	/// Parses mission_id, progress and status through their string form, so the values convert
	/// whether sent as JSON numbers or strings. These three keys are required, while title, comment
	/// and schedule_type are optional and keep earlier values when absent.
	/// </summary>
	public void Set(JsonData json) {
		this.id = System.Convert.ToInt32 (json ["mission_id"].ToString ());
		this.num = System.Convert.ToInt32 (json ["progress"].ToString ());
		this.status = System.Convert.ToInt32 (json ["status"].ToString ());
		if (json.KeyExists ("title")) {
			this.missionName = json ["title"].ToString ();
		}
		if (json.KeyExists ("comment")) {
			this.missionComment = json ["comment"].ToString ();
		}
		if (json.KeyExists ("schedule_type")) {
			this.type = System.Convert.ToInt32 (json ["schedule_type"].ToString ());
		}
	}

	/// <summary>
	/// Requires id, title, comment, progress, progress_max, status and schedule_type, while the
	/// asset fields, rate and expire_time are optional. expire_time becomes endTime, which
	/// CheckMissionComp compares with the stored period.
	/// </summary>
	public void SetDailyWeekly(JsonData json) {
		this.id = json ["id"].ToInt32 ();
		this.missionName = json ["title"].ToString ();
		this.missionComment = json ["comment"].ToString ();
		this.num = System.Convert.ToInt32 (json ["progress"].ToString ());
		this.maxNum = System.Convert.ToInt32 (json ["progress_max"].ToString ());
		this.status = json ["status"].ToInt32 ();

		this.type = System.Convert.ToInt32 (json ["schedule_type"].ToString ());

		// デイリー、ウィークリー特別枠について
		if (json.KeyExists ("asset_type")) {
			this.assetType = System.Convert.ToInt32 (json ["asset_type"].ToString ());
		}
		if (json.KeyExists ("asset_id")) {
			this.assetId = System.Convert.ToInt32 (json ["asset_id"].ToString ());
		}
		if (json.KeyExists ("asset_count")) {
			this.assetCount = json["asset_count"].ToInt32 ();
		}

		if (json.KeyExists ("rate")) {
			this.dairyRate = System.Convert.ToSingle (json ["rate"].ToString ());
		}
		if (json.KeyExists ("expire_time")) {
			this.endTime = json ["expire_time"].ToString ();
		}
	}

	// リワードミッションの場合
	public void ReceiveSet(JsonData json){
		this.id = System.Convert.ToInt32 (json ["id"].ToString ());
		this.num = CacheManager.MissionMasterData [this.id.ToString ()].value.ToInt32();
		this.status = 2;
	}

	public void SetMasterData(MissionDataModel data){
		this.id = data.id;
		this.num = 0;
		this.status = 0;
	}

	//現在のミッションクリア数を更新
	public void UpdateData(MissionData newData){
		// Copies only id, num and status; the name, type and other fields of the existing entry
		// are kept.
		this.id = newData.id;
		this.num = newData.num;
		this.status = newData.status;
	}
}
