/*
 * Fetches battle data from the server in a coroutine and keeps parts of the response in properties
 * that battle code reads through the singleton. LoadFromServer clears the JSON properties, starts
 * a download and polls until it completes. On success it copies each key that is present into the
 * matching property. The optional callback receives the response on both success and error, while
 * the response is still inside its using block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
	
/// <summary>
/// サーバーから渡された情報を入れるための変数一覧
/// </summary>
public class BattleConnectData : Singleton<BattleConnectData> {
	
	// クリスタルの増減値
	public int Crystal{get; private set;}
	
	// ユーザのバトル時に選択しているパーティ種別
	public int roomId{get; private set;}
	
	//--------------------------------------
	// 踏破レイドで追加
	//--------------------------------------
	public int raidInstanceId{get; private set;}
	public int TimeLimit{get; private set;}
	
	//本番データ
	public JsonData DropInfoJson {get; private set;}						//取得したアイテムのJson
	public JsonData PartyMemberJson {get; private set;}						//パーティメンバーの情報
	public JsonData RaidJson {get; private set;}							//レイドの情報
	public JsonData RaidPartsJson {get; private set;}						//破壊可能レイドのIDリスト
	public JsonData RareEnemyJson {get; private set;}						//ご機嫌ボスのID
	public int Shard_Index {get; private set;}
	
	/// <summary>
	/// Because this is an IEnumerator, it has to run as a coroutine; the JSON properties stay null
	/// until the download finishes and the data is copied.
	/// </summary>
	public IEnumerator LoadFromServer(string baseUrl, Dictionary<string, string> QueryParams, bool isRetry = true, UnityEngine.Events.UnityAction<NetworkManager.NetworkResponse> action = null,bool isTrialRomOnlyRoran = false) {
		// Only the five JSON properties are reset. Crystal, Shard_Index, raidInstanceId and
		// TimeLimit are not reset, so when a key is absent they keep the value from an earlier
		// call.
		DropInfoJson = null;
		PartyMemberJson = null;
		RaidJson = null;
		RaidPartsJson = null;
		RareEnemyJson = null;
		using (NetworkManager.NetworkResponse res = NetworkManager.Instance.Download(GameDataManager.Instance.GetServerProgramPath() + baseUrl, QueryParams,isRetry, true, (UnityEngine.Events.UnityAction) null, true)) {
			
			// Polls once per fixed update until the request reports done, then checks Error.
			while (!res.IsDone) {
				yield return new WaitForFixedUpdate();
			}
			
			if (res.Error == null) {
				// A room_id sent by the server takes precedence; without it, the room comes from
				// the quest data held by GameDataManager.
				if(res.JsonData["data"].KeyExists("room_id")) {
					roomId = res.JsonData["data"]["room_id"].ToInt32();
				} else {
					GameDataManager.QuestData questData = GameDataManager.Instance.GetQuestData();
					roomId = questData.roomId;
				}

				if (res.JsonData["data"].KeyExists("shard_index")) {
					Shard_Index = res.JsonData["data"]["shard_index"].ToInt32();
				}					
				if (res.JsonData["data"].KeyExists("crystal")) {
					this.Crystal = res.JsonData["data"]["crystal"].ToInt32();
				}
				//メンバーを更新
				PartyMemberJson = res.JsonData["data"]["party_members"];
				
				//レスポンスにアイテムのデータがある場合制御する
				if (res.JsonData["data"].KeyExists("drop_items")) {
					DropInfoJson = res.JsonData["data"]["drop_items"];
				}
				
				if (res.JsonData["data"].KeyExists("raid_instance_id")) {
					raidInstanceId = res.JsonData["data"]["raid_instance_id"].ToInt32();
				}
				if (res.JsonData["data"].KeyExists("raid_parts")) {
					RaidPartsJson = res.JsonData["data"]["raid_parts"];
				}
				if (res.JsonData["data"].KeyExists("rare_monster")) {
					RareEnemyJson = res.JsonData["data"]["rare_monster"];
				}
				
				if (res.JsonData["data"].KeyExists("time_limit")) {
					TimeLimit = res.JsonData["data"]["time_limit"].ToInt32();
				}
			
		
				
				//渡された引数に返答できるアクションが規定されていれば実行する
				if (action != null) {
					// The callback runs before the using block disposes the response, so it should
					// read whatever it needs from res during the call.
					action.Invoke(res);
				}
			}  else {
				// On error the callback still gets the response, and the JSON properties stay null
				// from the reset above.
				if (action != null) {
					action.Invoke(res);
				}
			}

			
		}
	}
	
}
