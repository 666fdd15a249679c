/*
 * Loads and releases CRI Atom cue sheets for unit and monster voices, BGM, skill sound effects and
 * other battle or scene sounds, and keeps track of which ones are loaded. There are two loading
 * paths. AddCueSheet registers a sheet synchronously and records it in cacheSheetList. Many
 * coroutines instead enqueue requests on CriSheetQueue and finish only when the response delegate
 * fires. Per-category dictionaries map ids to sheets, holding null while a queued request is in
 * flight, and most unload methods walk them and release sheets by name through RemoveCueSheet.
 * InitRegister must run before anything that touches cacheSheetList, and the public
 * isBattleDefaultLoadEnd flag holds back several single-item loaders until
 * BindAndLoadDefaultBattleSE has finished its batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CRIサウンド読み込みクラス
/// </summary>
public class CriSoundLoader : Singleton<CriSoundLoader> {

	/// <summary>
	/// 現在読み込まれているキュー
	/// </summary>
	public List<CriAtomCueSheet> cacheSheetList;

	/// <summary>
	/// バトルデフォルトロード完了
	/// </summary>
	public bool isBattleDefaultLoadEnd = true;

	/// <summary>
	/// 読み込んでいるユニットところのVoice
	/// </summary>
	public Dictionary<int, Dictionary<int, List<CriAtomCueSheet>>> LoadUnitVoiceDic{
		// Keyed by unit id, then by (int)UnitVoiceType. Each list holds only sheets whose acb was
		// non-null when loaded, so a Find by name is how the loaders decide whether a cue still
		// needs loading.
		get;
		private set;
	}

	/// <summary>
	/// 読み込んでいる敵ユニットのVoice
	/// </summary>
	public Dictionary<int, CriAtomCueSheet> LoadEnemyVoiceDic{
		// Keyed by monster base id, not monster id. A null value means a CriSheetQueue request for
		// that base id has been enqueued but its response has not yet stored the sheet.
		get;
		private set;
	}

	/// <summary>
	/// 読み込んでいるBGM
	/// </summary>
	public Dictionary<int, CriAtomCueSheet> LoadBgmDic{
		// Keyed by BGM id. LoadBGM stores null first and replaces it with the queued response's
		// sheet, which is why UnloadBGM skips null values.
		get;
		private set;
	}

	/// <summary>
	/// 読み込んでいるSE
	/// </summary>
	public Dictionary<string, CriAtomCueSheet> LoadSEDic = new Dictionary<string, CriAtomCueSheet>();

	/// <summary>
	/// ダミーユニットID
	/// </summary>
	public readonly int dummyUnitId = 139;

	/// <summary>
	/// ACFファイルが呼ばれているかどうか？
	/// </summary>
	private static bool isRegisterAcf = true;

	/// <summary>
	/// Creates every id dictionary except two: LoadSEDic, which its declaration already creates,
	/// and cacheSheetList, which only InitRegister creates. isBattleDefaultLoadEnd starts true, so
	/// the gated loaders do not wait unless something clears the flag.
	/// </summary>
	void Awake(){
		LoadUnitVoiceDic = new Dictionary<int, Dictionary<int, List<CriAtomCueSheet>>>();
		LoadAllySkillDic = new Dictionary<int, CriAtomCueSheet>();
		LoadEnemySkillDic = new Dictionary<int, CriAtomCueSheet>();
		LoadUltDic = new Dictionary<int, CriAtomCueSheet>();
		LoadWeaponSkillDic = new Dictionary<int, CriAtomCueSheet>();
		LoadJobSkillDic = new Dictionary<Job, CriAtomCueSheet>();
		LoadEnemyVoiceDic = new Dictionary<int, CriAtomCueSheet>();
		LoadBgmDic = new Dictionary<int, CriAtomCueSheet>();
		this.isBattleDefaultLoadEnd = true;
	}

	#region Voice - UnitVoice

	/// <summary>
	/// CPKのFolder Path
	/// </summary>
	/// <param name="unitId"></param>
	/// <returns></returns>
	public string GetUnitCpkFilePath(int unitId){
		// D4 pads the id to four digits, so unit 12 gives "0012Character/". Callers prepend this
		// to the sheet name plus .acb or .awb.
		return String.Format("{0:D4}Character/", unitId);
	}

	/// <summary>
	/// ユニットのvoice(story・battle・ecside)のCuesheet名を取得し、Formatにして返す
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public string GetCueSheetBaseName(UnitVoiceType type){
		// Returns a format string that takes the unit id and a two-digit slot; Battle with unit 12
		// and slot 3 gives "uv0012_bt_03". Any type other than Story, Battle or Etc gets an empty
		// string.
		if (type == UnitVoiceType.Story) {
			return "uv{0:D4}_ad_{1:D2}";
		} else if (type == UnitVoiceType.Battle) {
			return "uv{0:D4}_bt_{1:D2}";
		} else if (type == UnitVoiceType.Etc) {
			return "uv{0:D4}_etc_{1:D2}";
		} else {
			return String.Empty;
		}
	}

	/// <summary>
	/// ユニットVoiceの読み込み
	/// </summary>
	/// <param name="unitId"></param>
	/// <param name="type"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public IEnumerator LoadUnitVoice(int unitId,UnitVoiceType type,List<int> partyUnitIds,UnityEngine.Events.UnityAction callback)
	{
		// ボイスが読み込まれているか？
		if (Singleton<CriSoundInstaller>.Instance.BindUnitDic.ContainsKey (unitId) == false) {
			// Units not yet in the installer's BindUnitDic are skipped: the callback runs at once
			// and no request is enqueued.
			callback();
			yield break;
		}

		// The unit type decides how many numbered sheets are read here and also whether
		// loadUnitSpecialBattleVoice adds anything, since only Rarity3_4 does.
		CriSoundModel.UnitType unitType = CriSoundModel.GetUnitType(unitId);
		int readVoiceCount = CriSoundModel.GetReadVoiceCount(unitType);

		// Both dictionary levels are created before any request is sent, because the response
		// delegates and loadUnitSpecialBattleVoice index into them directly.
		if (LoadUnitVoiceDic.ContainsKey(unitId) == false) {
			LoadUnitVoiceDic.Add (unitId, new Dictionary<int, List<CriAtomCueSheet>>());
		}

		if (LoadUnitVoiceDic [unitId].ContainsKey ((int)type) == false) {
			LoadUnitVoiceDic [unitId].Add ((int)type, new List<CriAtomCueSheet>());
		}

		// ユニットのキュー名を取得
		string cueSheetName = GetCueSheetBaseName (type);

		// パス，負荷の量によって変えれるようにする
		// 読み込む数を設定
		int loadCompCount = 0;
		// loadCount counts only requests actually enqueued; names already in the list are skipped,
		// so the wait below covers just the new ones. If every slot is already loaded, both
		// counters stay 0 and the callback runs without yielding.
		int loadCount = 0; 
		// Slots run from 1 to readVoiceCount, matching the {1:D2} placeholder. A count of 3 for
		// unit 12 with Story yields uv0012_ad_01 through uv0012_ad_03.
		for (int i = 0; i < readVoiceCount; i++) {
			// Cuesheet名取得
			string name = string.Format (cueSheetName, unitId, (i + 1));

			// すでに読み込まれているかチェック
			if (LoadUnitVoiceDic[unitId][(int)type].Find(x => x.name == name) != null)
				continue;

			// キューシートを読み込み
			loadCount++;
			// Each sheet is read from the unit's folder path, so the acb path for uv0012_bt_01 is
			// "0012Character/uv0012_bt_01.acb".
			Singleton<CriSheetQueue>.Instance.Enqueue (new CriSheetQueue.Request (
				name,
				GetUnitCpkFilePath(unitId) + name + ".acb",
				GetUnitCpkFilePath(unitId) + name + ".awb",
				delegate(CriSheetQueue.Response response) {
					// 読み込み完了した
					loadCompCount++;

					// The completion count rises before these guards, so the wait below still ends
					// if an unload removed the unit or type entry while the request was queued. In
					// that case the sheet is not recorded.
					if (LoadUnitVoiceDic.ContainsKey(unitId) == false) return;
					if (LoadUnitVoiceDic[unitId].ContainsKey((int)type) == false) return;

					// A response whose acb is null still counts as finished but is never stored,
					// so a later call will request that name again.
					if (response.sheet.acb != null) {
						LoadUnitVoiceDic[unitId][(int)type].Add(response.sheet);
					}
				}
			));
		}

		// This runs synchronously through AddCueSheet, unlike the queued loop above. It creates
		// the Battle list for this unit when that list does not exist yet.
		loadUnitSpecialBattleVoice (unitId, unitType, partyUnitIds);

		// Polls once per frame until every enqueued response has arrived.
		while (loadCompCount < loadCount) {
			yield return 0;
		}

		callback ();
	}

	/// <summary>
	/// Expects LoadUnitVoiceDic to contain unitId already, which LoadUnitVoice ensures before
	/// calling. A null party list skips all special loading.
	/// </summary>
	private void loadUnitSpecialBattleVoice(int unitId,CriSoundModel.UnitType unitType, List<int> partyUnitIds){
		if(partyUnitIds == null){
			return;
		}

		// パートナー読み込み検証
		if (unitType == CriSoundModel.UnitType.Rarity3_4) {

			// 比較用のパートナーボイスIDを取得
			bool isPartner = false;
			// Reads the unit's base record to get its partner id. The party check below compares
			// each party member's base_id against it.
			int partnerId = CacheManager.UnitBaseMasterData [CacheManager.UnitMasterData [unitId.ToString ()].base_id.ToString ()].partner_id;
			// isPartner ends true when any party member's base id equals the partner id and that
			// id is positive, so a partner id of 0 never matches.
			partyUnitIds.ForEach (x => {
				if (CacheManager.UnitMasterData[x.ToString()].base_id == partnerId
					&& partnerId > 0) {
					isPartner = true;
				}
			});

			if (LoadUnitVoiceDic [unitId].ContainsKey ((int)UnitVoiceType.Battle) == false) {
				LoadUnitVoiceDic [unitId].Add ((int)UnitVoiceType.Battle, new List<CriAtomCueSheet>());
			}

			// CueSheetの書式設定
			string cueSheetName = GetCueSheetBaseName (UnitVoiceType.Battle);

			// 基本Voice部分の読み込み
			for (int i = CriSoundModel.PartnerStart; i <= CriSoundModel.PartnerEnd; i++) {

				// Each slot from PartnerStart to PartnerEnd inclusive is loaded. With the partner
				// in the party the name gets "_p", so a slot such as 12 for unit 12 becomes
				// uv0012_bt_12_p instead of uv0012_bt_12.
				string name = String.Format (cueSheetName, unitId, i);
				name += (isPartner) ? "_p" : string.Empty;

				// すでに読み込まれているかチェック
				if (LoadUnitVoiceDic [unitId][(int)UnitVoiceType.Battle].Find (x => x.name == name) != null)
					continue;

				// AddCueSheet loads synchronously and returns the cached sheet if the name was
				// added before. Unlike the queued loop in LoadUnitVoice, nothing here needs a
				// wait.
				var sheet = AddCueSheet(name, GetUnitCpkFilePath (unitId) + name + ".acb", GetUnitCpkFilePath (unitId) + name + ".awb");
				if (sheet.acb != null) {
					LoadUnitVoiceDic [unitId][(int)UnitVoiceType.Battle].Add (sheet);
				}
			}

			// パートナー部分の読み込み
			if (isPartner) {

				// パートナー戦闘ボイスのcuesheet名を作成
				string name = String.Format (cueSheetName, unitId, 19);
				// Slot 19 with "_p" is loaded only when the partner is present, for example
				// uv0012_bt_19_p for unit 12.
				name += "_p";

				var sheet = AddCueSheet(name, GetUnitCpkFilePath (unitId) + name + ".acb", GetUnitCpkFilePath (unitId) + name + ".awb");
				if (sheet.acb != null) {
					LoadUnitVoiceDic [unitId][(int)UnitVoiceType.Battle].Add (sheet);
				}
			}

			// The unit's weapon cue sheet also goes into the Battle list and is read from the same
			// folder path as the voice sheets.
			if (CacheManager.UnitMasterData.ContainsKey (unitId.ToString ())) {

				// Cue名を取得
				var name = (((UnitDataModel)CacheManager.UnitMasterData [unitId.ToString ()]).weapon_cuesheet);

				// すでに読み込まれているかチェック
				if (LoadUnitVoiceDic [unitId][(int)UnitVoiceType.Battle].Find (x => x.name == name) == null) {

					// キューシートを読み込み
					var sheet = AddCueSheet(name, GetUnitCpkFilePath (unitId) + name + ".acb", GetUnitCpkFilePath (unitId) + name + ".awb");
					if (sheet.acb != null) {
						LoadUnitVoiceDic [unitId][(int)UnitVoiceType.Battle].Add (sheet);
					}
				}
			}
		}
	}

	/// <summary>
	/// 指定したCue名を読み込む
	/// </summary>
	/// <param name="unitId"></param>
	/// <param name="type"></param>
	/// <param name="cueName"></param>
	public void LoadUnitVoice(int unitId,UnitVoiceType type,string cueName){
		// ボイスが読み込まれているか？
		if (Singleton<CriSoundInstaller>.Instance.BindUnitDic.ContainsKey(unitId) == false) {
			// Same guard as the coroutine overload: units that are not bound are ignored without a
			// callback or error.
			return;
		}

		// ディクショナリに追加
		if (LoadUnitVoiceDic.ContainsKey(unitId) == false) {
			LoadUnitVoiceDic.Add (unitId, new Dictionary<int, List<CriAtomCueSheet>>());
		}

		if (LoadUnitVoiceDic [unitId].ContainsKey ((int)type) == false) {
			LoadUnitVoiceDic [unitId].Add ((int)type, new List<CriAtomCueSheet>());
		}

		// すでに読み込まれているかチェック
		if (LoadUnitVoiceDic[unitId][(int)type].Find(x => x.name == cueName) != null)
			return;

		// 読み込む
		var sheet = AddCueSheet(cueName, GetUnitCpkFilePath (unitId) + cueName + ".acb", GetUnitCpkFilePath (unitId) + cueName + ".awb");
		// Loads immediately through AddCueSheet. Only a sheet with a non-null acb is recorded, so
		// the name check above treats a failed load as not loaded.
		if (sheet.acb != null) {
			LoadUnitVoiceDic [unitId][(int)type].Add (sheet);
		}
	}

	/// <summary>
	/// バトルリザルト時のボイスをロードする
	/// </summary>
	/// <param name="unitId"></param>
	/// <param name="cue"></param>
	/// <param name="partyUnitId"></param>
	public void LoadBattleResultVoice(int unitId, int cue,List<int> partyUnitId){

		// ストーリーキャラか？
		bool isStoryChara = Enum.IsDefined(typeof(CriSoundModel.StoryChara), unitId);

		// キュー名生成
		string cueBaseName = string.Format("uv{0:D4}_bt_",unitId);


		// Story characters are unit ids defined in CriSoundModel.StoryChara. Both branches append
		// the raw cue number to "uv{id:D4}_bt_", so unit 12 with cue 5 gives uv0012_bt_5.
		if (isStoryChara) {
			// バトルリザルト時のボイスキュー
			LoadUnitVoice (unitId, UnitVoiceType.Battle,cueBaseName + cue.ToString());
		} else {

			// パートナーボイスは信頼度マイナスでテーブルに入ってるため、プラスに変換して読み込む
			if(cue == -18){			
				// Cue -18 becomes uv0012_bt_18_p for unit 12: the sign is flipped and the partner
				// suffix is added. Any other value, including other negatives, is appended as it
				// is, and loading goes through the synchronous single-cue overload.
				LoadUnitVoice (unitId, UnitVoiceType.Battle,cueBaseName + (-cue).ToString() + "_p");
			}else{
				LoadUnitVoice(unitId, UnitVoiceType.Battle,cueBaseName + cue.ToString());
			}
		}

	}

	/// <summary>
	/// ユニットEtcVoiceをロードする
	/// </summary>
	public void LoadUnitEtcVoice(int unitId, CriSoundModel.EtcVoice type){

		string cueBaseName = string.Empty;

		// Greeting1, Greeting2 and Greeting3 share slot 5, so all three load uv0012_etc_05 for
		// unit 12. Any other EtcVoice uses its enum value as the slot.
		if(type == CriSoundModel.EtcVoice.Greeting1 || type == CriSoundModel.EtcVoice.Greeting2 || type == CriSoundModel.EtcVoice.Greeting3){
			cueBaseName = String.Format(this.GetCueSheetBaseName(UnitVoiceType.Etc),unitId, 5);
		}else{
			cueBaseName = String.Format(this.GetCueSheetBaseName(UnitVoiceType.Etc),unitId, (int)type);
		}

		// Uses the synchronous overload, so the sheet is usable when this returns unless the unit
		// is not bound or the acb failed.
		LoadUnitVoice (unitId, UnitVoiceType.Etc, cueBaseName);

	}

	/// <summary>
	/// 読み込んだユニットのvoiceのUNLOAD(ユニットのタイプ)
	/// </summary>
	/// <param name="unitId"></param>
	/// <param name="type"></param>
	/// <returns></returns>
	public void UnloadUnitTypeVoice(int unitId,UnitVoiceType type) {

		if (LoadUnitVoiceDic.ContainsKey(unitId) == false) {
			return;
		}

		if (LoadUnitVoiceDic [unitId].ContainsKey ((int)type) == false) {
			return;
		}

		// Releases each recorded sheet by name, then clears and removes the type entry. The unit
		// entry stays, possibly with no types left.
		for (int i = 0; i < (LoadUnitVoiceDic [unitId] [(int)type].Count); i++) {
			var cueName = LoadUnitVoiceDic [unitId] [(int)type] [i].name;
			this.RemoveCueSheet (cueName);
		}

		LoadUnitVoiceDic [unitId] [(int)type].Clear ();
		LoadUnitVoiceDic [unitId].Remove ((int)type);
	}

	/// <summary>
	/// 指定したCue名を読み込んだボイスのUNLOAD
	/// </summary>
	/// <param name="unitId"></param>
	/// <param name="type"></param>
	/// <param name="cueName"></param>
	/// <returns></returns>
	public void UnloadUnitVoice(int unitId,UnitVoiceType type,string cueName) {

		if (LoadUnitVoiceDic.ContainsKey(unitId) == false) {
			return;
		}

		if (LoadUnitVoiceDic [unitId].ContainsKey ((int)type) == false) {
			return;
		}
			
		// The sheet object comes from cacheSheetList, not from the unit's list, and is removed
		// from the unit list by reference. If the name is not cached, the unit list keeps its
		// entry.
		var sheet = cacheSheetList.Find(x => x.name == cueName);
		if (sheet != null) {
			LoadUnitVoiceDic [unitId] [(int)type].Remove (sheet);
		}

		// Drops the type key once its list is empty, so this path never leaves an empty type list
		// behind.
		if ((LoadUnitVoiceDic [unitId] [(int)type].Count) <= 0) {
			LoadUnitVoiceDic [unitId].Remove((int)type);
		}

		// Runs after the bookkeeping because RemoveCueSheet deletes the name from cacheSheetList,
		// and the Find above depends on that entry.
		this.RemoveCueSheet(cueName);
	}

	/// <summary>
	/// 現在つんでいるVoice全UNLOAD
	/// </summary>
	public void AllRemoveUnitVoiceSheet () {

		// Only the inner dictionaries change inside this loop, so enumerating the outer dictionary
		// stays valid; the outer one is cleared afterwards.
		foreach (var item in this.LoadUnitVoiceDic) {
			this.UnloadUnitTypeVoice (item.Key, UnitVoiceType.Story);
			this.UnloadUnitTypeVoice (item.Key, UnitVoiceType.Etc);
			this.UnloadUnitTypeVoice (item.Key, UnitVoiceType.Battle);
		}

		this.LoadUnitVoiceDic.Clear ();
	}

	/// <summary>
	/// UnitVoiceの追加をし、読み込むまで
	/// </summary>
	/// <returns>The install and bind unit voice.</returns>
	/// <param name="unitId">Unit identifier.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindUnitVoice(int unitId, UnityEngine.Events.UnityAction callback, UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback = null){

		// ボイスが読み込まれているか？
		if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice () == false) {
			// With voice loading off, nothing is downloaded or bound, and the progress callback,
			// if given, receives null as its only report.
			callback ();
			if (progressCallback != null) {
				progressCallback (null);
			}
			yield break;
		}

		// Each step is awaited in turn, so binding starts only after the download coroutine
		// returns. Whatever error BindAndLoad passes is dropped before callback runs.
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.DownloadUnitVoice (unitId,progressCallback));

		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindAndLoad (unitId, (error) => {
			callback();
		}));
	}

	/// <summary>
	/// UnitVoiceの追加をし、読み込むまで
	/// </summary>
	/// <returns>The install and bind unit voice.</returns>
	/// <param name="unitId">Unit identifier.</param>
	/// <param name="callback">Callback.エラーメッセージが入ってる</param>
	/// <param name="progressCallback"></param>
	public IEnumerator InstallAndBindUnitVoice(int unitId, UnityEngine.Events.UnityAction<string> callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){

		// ボイスが読み込まれているか？
		if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice () == false) {
			// The string callback gets an empty string when voice loading is off or when
			// everything succeeds, and gets the download's error text otherwise.
			callback (string.Empty);
			yield break;
		}

		// Unit 12 downloads "0012CharacterVoice.cpk".
		var filePath = String.Format("{0:D4}CharacterVoice.cpk",unitId);

		bool isLoad = true;
		bool isError = false;
		string errorMessage = string.Empty;
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (filePath, CriInstallManager.InstallType.Sound, (error) => {
			// Any non-null, non-empty string counts as failure. isLoad is cleared in every case so
			// that the wait below ends.
			if (error != string.Empty && error != null) {
				isError = true;
			}
			errorMessage = error;
			isLoad = false;
		}, progressCallback));

		// 処理平等化
		while (isLoad) {
			// Waits until the download callback has reported, whether it fired inside the awaited
			// coroutine or later.
			yield return null;
		}

		if (isError) {
			callback (errorMessage);
			yield break;
		}

		// Bind errors are not passed on: callback receives an empty string once BindAndLoad
		// reports.
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindAndLoad (unitId, (error) => {
			callback(string.Empty);
		}));
	}


	#endregion

	#region Voice - Enemy Voice

	/// <summary>
	/// ダウンロードとkBindとロード同時執行
	/// </summary>
	/// <param name="monsterId"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public IEnumerator InstallAndBindMonsterVoice(int monsterId, UnityEngine.Events.UnityAction callback)
	{

		// ボイスが読み込まれているか？
		if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice () == false) {
			callback ();
			yield break;
		}

	    // Voice files belong to the base monster, so monsters that share a base id share one
	    // download and one sheet.
	    var monsterBaseId = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;

		// Download and bind are awaited in turn by base id. The bind error is dropped and callback
		// runs with no argument.
		yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.DownloadMonsterVoice(monsterBaseId));
		
		yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.MonsterBindAndLoad(monsterBaseId, delegate(string error){
			callback();
		}));
	}

	/// <summary>
	/// 指定したモンスターVoiceを読み込み完了させる
	/// </summary>
	/// <returns>The install and bind monster voice.</returns>
	/// <param name="monsterId">Monster identifier.</param>
	public IEnumerator InstallAndBindMonsterVoice(int monsterId, UnityEngine.Events.UnityAction callback, UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){

        if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice() == false) {
			callback ();
			yield break;
		}

        var monsterBaseId = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;

		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.DownloadMonsterVoice (monsterBaseId));

		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.MonsterBindAndLoad ((monsterBaseId), delegate(string error) {
			callback();
		}));
	}

	/// <summary>
	/// モンスターベースデータに対してのダウンロードとbind，LOADの同時実行処理
	/// </summary>
	/// <returns>The install and bind monster voice.</returns>
	/// <param name="monsterBaseId">Monster base identifier.</param>
	/// <param name="callback">Callback.シーン遷移前提</param>
	public IEnumerator InstallAndBindMonsterVoice(int monsterBaseId, UnityEngine.Events.UnityAction<string> callback, UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){

		// This overload takes a base id directly, so no MonsterMasterData lookup happens; base 34
		// downloads "mv0034.cpk".
		if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice () == false) {
			callback (string.Empty);
			yield break;
		}

		var filePath = String.Format("mv{0:D4}.cpk",monsterBaseId);

		bool isLoad = true;
		bool isError = false;
		string errorMessage = string.Empty;
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (filePath, CriInstallManager.InstallType.Sound, (error) => {
			// As in the unit-voice string overload, a non-empty error is handed to callback and
			// binding is skipped.
			if (error != string.Empty && error != null) {
				isError = true;
			}
			errorMessage = error;
			isLoad = false;
		}, progressCallback));

		while (isLoad) {
			yield return null;
		}

		if (isError) {
			callback (errorMessage);
			yield break;
		}

		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.MonsterBindAndLoad ((monsterBaseId), delegate(string error) {
			callback(string.Empty);
		}));
	}

	/// <summary>
	/// モンスターボイスを読み込む
	/// モンスターベースデータをつかっているので、
	/// 違うモンスターIDでも、ベースが同じの場合
	/// 前に読み込まれているキューシートが使われる
	/// キューシートが変わる場合は、unloadBaseデータをつかって
	/// ベースデータのキューシートをはずす
	/// </summary>
	/// <returns>The enemy voice.</returns>
	/// <param name="monsterId">Monster identifier.</param>
	public IEnumerator LoadMonsterVoice(int monsterId,UnityEngine.Events.UnityAction callback)
	{
	    var monsterBaseId = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;


		// A base id the installer has not bound ends early with the callback. Nothing is recorded,
		// so a later call made after binding can still load it.
		if (Singleton<CriSoundInstaller>.Instance.BindEnemyDic.ContainsKey(monsterBaseId) == false) {
			callback ();
			yield break;
		}

		// Dicにすでに読み込んでるかチェック
		if (LoadEnemyVoiceDic.ContainsKey (monsterBaseId)) {
			// The key exists from the moment a request is enqueued. A caller arriving while the
			// first load is still queued therefore gets its callback at once, while the value is
			// still null.
			callback ();
			yield break;
		}

		// The sheet name and the acb and awb paths have no folder prefix, unlike unit voices: base
		// 34 loads mv0034.acb and mv0034.awb.
		var cueSheet = String.Format("mv{0:D4}",monsterBaseId);

		// 一応初期化
		LoadEnemyVoiceDic.Add (monsterBaseId, null);

		// The coroutine ends right after enqueueing. callback runs later from the queue response,
		// not when this coroutine finishes.
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cueSheet,
			cueSheet + ".acb",
			cueSheet + ".awb",
			delegate(CriSheetQueue.Response response) {
				LoadEnemyVoiceDic[monsterBaseId] = response.sheet;
				callback();
			}
		));
	}

    /// <summary>
    /// モンスターベースデータが読み込まれた一回だけ呼ばれる(引数でベースデータとキューシート指定版)
    /// </summary>
    /// <param name="monsterBaseId"></param>
    /// <param name="cueName"></param>
    public void LoadMonsterVoice(int monsterBaseId, string cueName)
    {

      if (Singleton<CriSoundInstaller>.Instance.BindEnemyDic.ContainsKey(monsterBaseId) == false) {
        return;
      }

      // Dicにすでに読み込んでるかチェック
      if (LoadEnemyVoiceDic.ContainsKey(monsterBaseId) && LoadEnemyVoiceDic[monsterBaseId] != null) {
        // A null placeholder left by the queued overload does not count as loaded here, so this
        // synchronous load can fill it.
        return;
      }

      // 読み込む
      var sheet = AddCueSheet(cueName, cueName + ".acb", cueName + ".awb");
      // Only a sheet with a non-null acb is stored. On failure the entry keeps what it had, which
      // may be the null placeholder or no key at all.
      if (sheet.acb != null) {
        LoadEnemyVoiceDic[monsterBaseId] = sheet;
      }
    }


	/// <summary>
	/// 指定したモンスターボイスを開放する
	/// </summary>
	/// <returns>The enemy voice.</returns>
	/// <param name="monsterId">Monster identifier.</param>
	public void UnloadMonsterVoice(int monsterId)
	{
	    // Converts to the base id first, so unloading any monster releases the sheet for every
	    // monster that shares that base.
	    var monsterBaseId = CacheManager.MonsterMasterData[monsterId.ToString()].base_id;
	    if (LoadEnemyVoiceDic.ContainsKey (monsterBaseId) == false) {
			return;
		}

		// Cue名取得
		var cueSheet = String.Format("mv{0:D4}",monsterBaseId);

		// RemoveCueSheet acts only if the name is in cacheSheetList. The dictionary entry is
		// dropped either way, including a null placeholder.
		this.RemoveCueSheet (cueSheet);
		LoadEnemyVoiceDic.Remove (monsterBaseId);
	}

	/// <summary>
	/// 指定したモンスターベースボイスを開放する
	/// </summary>
	/// <returns>The enemy voice.</returns>
	/// <param name="monsterBaseId">Monster base identifier.</param>
	public void UnloadMonsterBaseVoice(int monsterBaseId)
	{
		// Same as UnloadMonsterVoice, except the caller already supplies the base id.
		if (LoadEnemyVoiceDic.ContainsKey (monsterBaseId) == false) {
			return;
		}

		// Cue名取得
		var cueSheet = String.Format("mv{0:D4}",monsterBaseId);

		this.RemoveCueSheet (cueSheet);
		LoadEnemyVoiceDic.Remove (monsterBaseId);
	}

	#endregion

	#region BGM

	/// <summary>
	/// 指定したBGMを読み込む
	/// </summary>
	/// <param name="bgmId"></param>
	/// <param name="callback"></param>
	public IEnumerator LoadBGM(int bgmId ,UnityEngine.Events.UnityAction callback){

		// 他の分のロードが済んだら実みこむ
		// コレやらないと画面表示のキャッシュに邪魔が入って、
		// ビジーが起こることがある
		while (this.isBattleDefaultLoadEnd == false) {
			// Polls each frame while the batch started by BindAndLoadDefaultBattleSE has not
			// finished.
			yield return null;
		}

		bool isLoad = true;
		// D2 pads to at least two digits: id 7 gives "07_BGM" and id 123 gives "123_BGM".
		var fileName = String.Format("{0:D2}_BGM",bgmId);
		// A missing cpk is not treated as an error: the callback, if any, runs and nothing is
		// recorded.
		if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
			if (callback != null) {
				callback ();
			}
			yield break;
		}

		// すでに読み込まれているかチェック
		if (LoadBgmDic.ContainsKey(bgmId)) {
			// This branch is also taken while an earlier request for the same id is still queued,
			// because the null placeholder already holds the key.
			if (callback != null) {
				callback ();
			}
			yield break;
		}

		// BGMを読み込む
		LoadBgmDic.Add (bgmId, null);	// 一応初期化
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			fileName,
			fileName + ".acb",
			fileName + ".awb",
			delegate(CriSheetQueue.Response response) {
				isLoad = false;
				LoadBgmDic[bgmId] = response.sheet; 
			}
		));

		// WaitWhile re-checks the flag each frame until the response delegate clears it.
		yield return new WaitWhile (() => isLoad);

		if (callback != null) {
			callback ();
		}

		callback = null;

	}

	/// <summary>
	/// 現在読み込んでいるBGMをUNLOADする
	/// </summary>
	public void UnloadBGM(){
		// Placeholders for requests still in the queue have no name to release and are skipped;
		// Clear below drops them too.
		foreach (KeyValuePair<int, CriAtomCueSheet> item in LoadBgmDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadBgmDic.Clear();
	}

	#endregion

	#region SE - システムSE

	/// <summary>
	/// システムSEのロード
	/// </summary>
	public void LoadBattleSystemSE(){
		// Loaded synchronously and tracked in cacheSheetList, so RemoveAllCueSheet releases it as
		// well.
		this.AddCueSheet ("BattleSystemSE", "BattleSystemSE.acb", "BattleSystemSE.awb");
	}

	/// <summary>
	/// システムSEのアンロード
	/// </summary>
	public void UnLoadBattleSystemSE(){
		this.RemoveCueSheet ("BattleSystemSE");
	}

	/// <summary>
	/// ガチャSEのロード
	/// </summary>
	public void LoadGacheSE(){
		// AddCueSheet skips any name already cached, so repeated calls register nothing new.
		this.AddCueSheet ("Gacha1", "Gacha1.acb", "Gacha1.awb");
		this.AddCueSheet ("Gacha10", "Gacha10.acb", "Gacha10.awb");
	}

	/// <summary>
	/// ガチャSEのアンロード
	/// </summary>
	public void UnloadGachaSE(){
		this.RemoveCueSheet ("Gacha1");
		this.RemoveCueSheet ("Gacha10");
	}

	/// <summary>
	/// 武器ガチャSEのロード
	/// </summary>
	public void LoadWeaponGacheSE(){
		this.AddCueSheet ("GachaW", "GachaW.acb", "GachaW.awb");
	}

	/// <summary>
	/// 武器ガチャSEのアンロード
	/// </summary>
	public void UnloadWeaponGachaSE(){
		this.RemoveCueSheet ("GachaW");
	}

	#endregion

	#region DefaultCueSheet

	/// <summary>
	/// デフォルトcuesheet読み込み
	/// </summary>
	public void AddDefaultCueSheet(){
		// These go straight to CriAtom.AddCueSheet with no binder and are not added to
		// cacheSheetList. RemoveCueSheet and RemoveAllCueSheet never see them; only
		// RemoveDefaultCueSheet releases them.
		CriAtom.AddCueSheet ("TapSoundSE", "Sound/TapSoundSE.acb", "Sound/TapSoundSE.awb", null);
		CriAtom.AddCueSheet ("15_NoSound", "Sound/15_NoSound.acb", "Sound/15_NoSound.awb", null);
	}

	/// <summary>
	/// デフォルトcuesheetアンロード
	/// </summary>
	public void RemoveDefaultCueSheet(){
		// TapSoundSE serves as the marker for both default sheets: if it is not registered,
		// 15_NoSound is not removed either.
		var sheet = CriAtom.GetCueSheet ("TapSoundSE");
		if (sheet == null)
			return;

		CriAtom.RemoveCueSheet ("TapSoundSE");
		CriAtom.RemoveCueSheet ("15_NoSound");
	}

	#endregion

	#region TitleCueSheet

	/// <summary>
	/// タイトルcuesheet読み込み
	/// </summary>
	public IEnumerator AddTitleCueSheet(){
		// タイトルBGMは，SE用のCue
		CriAtom.AddCueSheet ("01_TitleBGM", "Sound/01_TitleBGM.acb", "Sound/01_TitleBGM.awb", null);

		// 待てばなんとかなるじゃろ
		// 他に項目あるとROMとホーム開始でコケる
		yield return 0;
		// The two frame yields separate the title BGM registration from the voice-gated tc0001
		// registration that follows.
		yield return 0;

		// 他に項目あるとROMとホーム開始でコケる
		if (Singleton<CriSoundManager>.Instance.GetIsLoadVoice () == false) {
			yield break;
		}

		// Like the title BGM, this is registered directly with CriAtom and kept out of
		// cacheSheetList, so only RemoveTitleCueSheet releases it.
		CriAtom.AddCueSheet ("tc0001", "Sound/tc0001.acb", "Sound/tc0001.awb", null);
	}

	/// <summary>
	/// タイトルcuesheetアンロード
	/// </summary>
	public void RemoveTitleCueSheet(){
		// Removes both names whether or not tc0001 was registered; AddTitleCueSheet skips tc0001
		// when voice loading is off.
		CriAtom.RemoveCueSheet ("01_TitleBGM");
		CriAtom.RemoveCueSheet ("tc0001");
	}

	#endregion
		
	#region Allyskill

	/// <summary>
	/// SE読み込んだ味方Skillデータ
	/// </summary>
	/// <value>The load ally skill dic.</value>
	public Dictionary<int, CriAtomCueSheet> LoadAllySkillDic{
		// Keyed by ally skill id. A null value marks a queued load whose response has not arrived.
		get;
		private set;
	}

	/// <summary>
	/// 味方Skillcueシートの読み込み
	/// </summary>
	/// <returns>The ally skill se.</returns>
	/// <param name="allySkillId">味方SkillID</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadAllySkillSE(int allySkillId,UnityEngine.Events.UnityAction callback){
		// すでに読み込まれているかチェック
		if (LoadAllySkillDic.ContainsKey(allySkillId))
		{
			// Returns at once both for a loaded skill and for one whose request is still queued,
			// since the key exists from enqueue time.
			callback ();
			yield break;
		}

		// Skill 12 maps to "ua0012_se", which is checked as ua0012_se.cpk and loaded from its acb
		// and awb.
		var cue = String.Format("ua{0:D4}_se",allySkillId);

		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		// The placeholder goes in before enqueueing, so a second call in the same frame sees the
		// key and does not enqueue a duplicate.
		LoadAllySkillDic.Add (allySkillId, null);
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				// If UnloadAllySkillSE cleared the dictionary meanwhile, the late sheet is not
				// added back, but the callback still runs.
				if (LoadAllySkillDic.ContainsKey (allySkillId)) {
					LoadAllySkillDic [allySkillId] = response.sheet;
				}
				callback ();
			}
		));
	}

	/// <summary>
	/// 味方Skillcueシートのアンロード(現在読み込んでるもの)
	/// </summary>
	public void UnloadAllySkillSE(){
		// Only non-null entries have a name to release; queued placeholders are discarded by Clear
		// with no release.
		foreach (KeyValuePair<int, CriAtomCueSheet> item in LoadAllySkillDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadAllySkillDic.Clear();
	}
	#endregion

	#region Enemyskill

	/// <summary>
	/// SE読み込んだ敵Skillデータ
	/// </summary>
	/// <value>The load enemy skill dic.</value>
	public Dictionary<int, CriAtomCueSheet> LoadEnemySkillDic{
		// Follows the same placeholder protocol as LoadAllySkillDic, keyed by enemy skill id.
		get;
		private set;
	}

	/// <summary>
	/// 敵Skillcueシートの読み込み
	/// </summary>
	/// <returns>The enemy skill se.</returns>
	/// <param name="enemySkillId">敵SkillID</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadEnemySkillSE(int enemySkillId,UnityEngine.Events.UnityAction callback){
		// すでに読み込まれているかチェック
		if (LoadEnemySkillDic.ContainsKey(enemySkillId))
		{
			callback ();
			yield break;
		}

		// Enemy skill 12 gives "ma0012_se".
		var cue = String.Format("ma{0:D4}_se",enemySkillId);

		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		LoadEnemySkillDic.Add (enemySkillId, null);
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				// Guarded like the ally version, so an unload in between keeps a late sheet out of
				// the dictionary.
				if (LoadEnemySkillDic.ContainsKey (enemySkillId)) {
					LoadEnemySkillDic [enemySkillId] = response.sheet;
				}
				callback ();
			}
		));
	}

	/// <summary>
	/// 敵Skillcueシートのアンロード(現在読み込んでるもの)
	/// </summary>
	public void UnLoadEnemySkillSE(){
		foreach (KeyValuePair<int, CriAtomCueSheet> item in LoadEnemySkillDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadEnemySkillDic.Clear();
	}
	#endregion

	#region Brake

	/// <summary>
	/// SE読み込んだUltデータ
	/// </summary>
	/// <value>The load ult dic.</value>
	public Dictionary<int, CriAtomCueSheet> LoadUltDic{
		// Follows the same placeholder protocol as the skill dictionaries, keyed by ult id.
		get;
		private set;
	}

	/// <summary>
	/// Ult_cueシートの読み込み
	/// </summary>
	/// <returns>The ult se.</returns>
	/// <param name="ultId">UltID</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadUltSE(int ultId,UnityEngine.Events.UnityAction callback){
		// すでに読み込まれているかチェック
		if (LoadUltDic.ContainsKey(ultId))
		{
			callback ();
			yield break;
		}

		// Ult 12 gives "uu0012_se".
		var cue = String.Format("uu{0:D4}_se",ultId);
		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		LoadUltDic.Add (ultId, null);
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				if (LoadUltDic.ContainsKey (ultId)) {
					LoadUltDic [ultId] = response.sheet;
				}
				callback ();
			}
		));
	}

	/// <summary>
	/// Ult_cueシートのアンロード(現在読み込んでるもの)
	/// </summary>
	public void UnLoadUltSE(){
		foreach (KeyValuePair<int, CriAtomCueSheet> item in LoadUltDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadUltDic.Clear();
	}
	#endregion

	#region WeaponSkill

	/// <summary>
	/// SE読み込んだ武器Skillデータ
	/// </summary>
	/// <value>The load weapon skill dic.</value>
	public Dictionary<int, CriAtomCueSheet> LoadWeaponSkillDic{
		// Follows the same placeholder protocol, keyed by weapon skill id.
		get;
		private set;
	}

	/// <summary>
	/// 武器Skillcueシートの読み込み
	/// </summary>
	/// <returns>The weapon skill se.</returns>
	/// <param name="weaponSkillId">武器SkillID</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadWeaponSkillSE(int weaponSkillId,UnityEngine.Events.UnityAction callback){
		// すでに読み込まれているかチェック
		if (LoadWeaponSkillDic.ContainsKey(weaponSkillId))
		{
			callback ();
			yield break;
		}

		// Weapon skill 12 gives "wa0012_se".
		var cue = String.Format("wa{0:D4}_se",weaponSkillId);
		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		LoadWeaponSkillDic.Add (weaponSkillId, null);
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				if (LoadWeaponSkillDic.ContainsKey (weaponSkillId)) {
					LoadWeaponSkillDic [weaponSkillId] = response.sheet;
				}
				callback ();
			}
		));
	}

	/// <summary>
	/// 武器Skillcueシートのアンロード(現在読み込んでるもの)
	/// </summary>
	public void UnloadWeaponSkillSE(){
		foreach (KeyValuePair<int, CriAtomCueSheet> item in LoadWeaponSkillDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadWeaponSkillDic.Clear();
	}

	#endregion

	#region ダウンロード込み読み込み
	/// <summary>
	/// 味方Skillの同時執行
	/// </summary>
	/// <returns>The and bind ally skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindAllySkillSE(int allySkillId,UnityEngine.Events.UnityAction callback){
		// DownloadFile gets null as its result callback, so the download outcome reaches the
		// caller only through what BindAllySkillSE does with callback. The same holds for the
		// enemy, ult, job and weapon variants below.
		var fileName = String.Format("ua{0:D4}_se",allySkillId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindAllySkillSE (allySkillId, callback));
	}
	/// <summary>
	/// 味方Skillの同時執行
	/// </summary>
	/// <returns>The and bind ally skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindAllySkillSE(int allySkillId,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		var fileName = String.Format("ua{0:D4}_se",allySkillId);
		// Same as the overload above, but progressCallback is forwarded to the download.
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindAllySkillSE(allySkillId, callback));
	}

	/// <summary>
	/// 敵Skillの同時執行
	/// </summary>
	/// <returns>The and bind enemy skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindEnemySkillSE(int enemySkillId,UnityEngine.Events.UnityAction callback){
		var fileName = String.Format("ma{0:D4}_se",enemySkillId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindEnemySkillSE (enemySkillId, callback));
	}
	/// <summary>
	/// 敵Skillの同時執行
	/// </summary>
	/// <returns>The and bind enemy skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindEnemySkillSE(int enemySkillId,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		var fileName = String.Format("ma{0:D4}_se",enemySkillId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindEnemySkillSE (enemySkillId, callback));
	}

	/// <summary>
	/// ULTの同時執行
	/// </summary>
	/// <returns>The and bind ult se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindUltSE(int ultId,UnityEngine.Events.UnityAction callback){
		var fileName = String.Format("uu{0:D4}_se",ultId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindUltSE (ultId, callback));
	}
	/// <summary>
	/// ULTの同時執行
	/// </summary>
	/// <returns>The and bind ult se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindUltSE(int ultId,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		var fileName = String.Format("uu{0:D4}_se",ultId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindUltSE (ultId, callback));
	}

	/// <summary>
	/// ジョブスキルの同時執行
	/// </summary>
	/// <returns>The and bind job skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindJobSkillSE(Job job,UnityEngine.Events.UnityAction callback){
		// Job sheets add 10000 to the job's enum value and pad to five digits, so a job value of 3
		// gives "ua10003_se", matching LoadJobSkillSE.
		var fileName = String.Format("ua{0:D5}_se",((int)job + 10000));
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindJobSkillSE (job, callback));
	}
	/// <summary>
	/// ジョブスキルの同時執行
	/// </summary>
	/// <returns>The and bind job skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindJobSkillSE(Job job,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		var fileName = String.Format("ua{0:D5}_se",((int)job + 10000));
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindJobSkillSE (job, callback));
	}


	/// <summary>
	/// 武器Skillの同時執行
	/// </summary>
	/// <returns>The and bind weapon skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindWeaponSkillSE(int weaponSkillId,UnityEngine.Events.UnityAction callback){
		var fileName = String.Format("wa{0:D4}_se",weaponSkillId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindWeaponSkillSE (weaponSkillId, callback));
	}
	/// <summary>
	/// 武器Skillの同時執行
	/// </summary>
	/// <returns>The and bind weapon skill se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindWeaponSkillSE(int weaponSkillId,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		var fileName = String.Format("wa{0:D4}_se",weaponSkillId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindWeaponSkillSE (weaponSkillId, callback));
	}

	/// <summary>
	/// BGMの同時執行
	/// </summary>
	/// <returns>The and bind bgm.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindBGM(int bgmId,UnityEngine.Events.UnityAction callback,UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		// Ids below the length of CriSoundModel.BGMName skip download and bind entirely; with five
		// names, ids 0 through 4 return at once.
		if(bgmId < CriSoundModel.BGMName.Length) {	// バトル基本BGM
			callback();
			callback = null;
			yield break;
		}
		var fileName = String.Format("{0:D2}_BGM",bgmId);
		yield return StartCoroutine (Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound,null,progressCallback));
		// callback is handed to BindBGM. Loading the sheet into LoadBgmDic is left to LoadBGM.
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindBGM(bgmId,callback));
	}

	#endregion

	#region HitEffectSE
	/// <summary>
	/// Hit_EffectSEのロード（無条件）
	/// </summary>
	public IEnumerator LoadHitEffectSE(UnityEngine.Events.UnityAction callback){
		// 読み込む数を設定
		int loadCount = 0;
		int loadCompCount = 0; 
		// Scans he0001 to he0030 and enqueues only the names whose cpk exists. With none present,
		// loadCount stays 0 and the callback runs in the same frame; the sheets are not recorded
		// in any dictionary.
		for (int i = 0; i < 30; i++) {
			var fileName = String.Format("he{0:D4}",(i + 1));

			if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
				continue;
			}

			loadCount++;
			Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
				fileName,
				fileName + ".acb",
				fileName + ".awb",
				delegate(CriSheetQueue.Response response) {
					loadCompCount++;
				}
			));
		}
		while (loadCompCount < loadCount) {
			yield return 0;
		}
		callback ();
	}

	/// <summary>
	///Hit_EffectSEのロード（指定版）
	/// </summary>
	public IEnumerator LoadHitEffectSE(UnityEngine.Events.UnityAction callback,int loadHitEffectId){

		// 他の分のロードが済んだら実行する
		// コレやらないと画面表示のキャッシュに邪魔が入って、
		// ビジーが起こることがある
		while (this.isBattleDefaultLoadEnd == false) {
			yield return null;
		}

		// 同時処理、ダウンロードして，FALSEをとればOKになる
		yield return StartCoroutine (
			Singleton<CriSoundInstaller>.Instance.BindHitEffectSE (
				loadHitEffectId
			)
		);

		// Binding for this id is awaited before the existence check and the queued load.
		bool isLoad = true;

		// Hit effect 7 maps to he0007.
		var fileName = String.Format("he{0:D4}",loadHitEffectId);

		if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
			callback ();
			yield break;
		}

		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			fileName,
			fileName + ".acb",
			fileName + ".awb",
			delegate(CriSheetQueue.Response response) {
				isLoad = false;
			}
		));

		while (isLoad) {
			yield return 0;
		}

		callback ();
	}

	/// <summary>
	/// Hit_EffectSEのアンロード
	/// </summary>
	public void UnLoadHitEffectSE(){

		// Releases all thirty names; RemoveCueSheet ignores any name not in cacheSheetList.
		for (int i = 0; i < 30; i++) {
			var fileName = String.Format("he{0:D4}",(i + 1));
			this.RemoveCueSheet (fileName);
		}
	}
	#endregion

	#region JobSkill

	/// <summary>
	/// SE読み込んだジョブSkillデータ
	/// </summary>
	/// <value>The load job skill dic.</value>
	public Dictionary<Job, CriAtomCueSheet> LoadJobSkillDic{
		get;
		private set;
	}

	/// <summary>
	/// ジョブSkillcueシートの読み込み
	/// </summary>
	/// <returns>The job skill se.</returns>
	/// <param name="job">ジョブ</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadJobSkillSE(Job job,UnityEngine.Events.UnityAction callback){
		// すでに読み込まれているかチェック
		if (LoadJobSkillDic.ContainsKey(job))
		{
			callback ();
			yield break;
		}

		// Uses the same naming as InstallAndBindJobSkillSE, so both agree on the file.
		var cue = String.Format("ua{0:D5}_se",((int)job + 10000));
		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		LoadJobSkillDic.Add (job, null);
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				// As with the other skill dictionaries, the null placeholder marks the job as in
				// flight, so a second call for the same job returns early instead of enqueueing.
				if (LoadJobSkillDic.ContainsKey (job)) {
					LoadJobSkillDic [job] = response.sheet;
				}
				callback ();
			}
		));
	}

	/// <summary>
	/// ジョブSkillcueシートのアンロード(現在読み込んでるもの)
	/// </summary>
	public void UnloadJobSkillSE(){
		// Null values are placeholders whose queue response has not arrived yet.
		foreach (KeyValuePair<Job, CriAtomCueSheet> item in LoadJobSkillDic) {
			if (item.Value != null) {
				RemoveCueSheet (item.Value.name);
			}
		}

		LoadJobSkillDic.Clear();
	}

	#endregion

	#region SummonEnemySE

	/// <summary>
	/// 召喚時に入ってくる敵の読み込み
	/// </summary>
	/// <returns>The summon enemy se.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadSummonEnemySE(UnityEngine.Events.UnityAction callback){

		// 同時処理、ダウンロードして，FALSEをとればOKになる
		yield return StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindSummonEnemySE());

		// Binding is awaited before the existence check. After enqueueing, the callback comes only
		// from the queue response, by which time this coroutine has already ended.
		string cue = "SummonEnemy";

		// 読み込んでるかチェック
		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			callback ();
			yield break;
		}

		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				callback ();
			}
		));
	}

	/// <summary>
	/// 召喚時に入ってくる敵読み込みのアンロード
	/// </summary>
	public void UnloadSummonEnemySE(){
		RemoveCueSheet ("SummonEnemy");
	}

	#endregion

	#region SkillSESoot

	/// <summary>
	/// スキル関係をすべてロードするCue読み込み関数
	/// </summary>
	/// <returns>The skill SE root.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadSkillSERoot(UnityEngine.Events.UnityAction callback){

		// 読み込んでるかチェック
		string cue = string.Format ("Skill_SE_Root");

		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			if (callback != null) {
				callback ();
			}
			yield break;
		}

		// With a single request, loadCount is fixed at 1 and the loop ends when the response
		// raises loadCompCount.
		int loadCount = 1;
		int loadCompCount = 0;

		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				loadCompCount++;
			}
		));

		while (loadCount > loadCompCount) {
			yield return null;
		}

		callback ();
	}

	#endregion

	#region EnemyVoiceRootCue

	/// <summary>
	/// 敵ボイスをすべてロードするCue読み込み関数
	/// </summary>
	/// <returns>The enemy voice root.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadEnemyVoiceRoot(UnityEngine.Events.UnityAction callback){

		// 読み込んでるかチェック
		string cue = string.Format ("Enemy_Voice_Root");

		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			if (callback != null) {
				callback ();
			}
			yield break;
		}

		// Uses the same single-request wait as LoadSkillSERoot, here for the Enemy_Voice_Root
		// sheet.
		int loadCount = 1;
		int loadCompCount = 0;

		// 戦闘関係キュー
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				loadCompCount++;
			}
		));

		while (loadCount > loadCompCount) {
			yield return null;
		}

		callback ();
	}

	#endregion

	#region 劇中
	/// <summary>
	/// Skill関係のデータを，全部UnLoad
	/// </summary>
	public void UnloadSkillRootSE(){
		// Releases the root sheet by name; this has an effect only if cacheSheetList holds that
		// name.
		this.RemoveCueSheet ("Skill_SE_Root");
	}

	/// <summary>
	/// 敵ユニットvoiceのアンロード
	/// </summary>
	public void UnloadEnemyVoiceRootSE(){
		this.RemoveCueSheet ("Enemy_Voice_Root");
	}
	#endregion

	#region EmotionSE

	/// <summary>
	/// EmotionSEのロード（指定版）
	/// </summary>
	public void LoadEmotionSE(string fileName){
		// Unlike the queued overload below, this loads at once through AddCueSheet and does
		// nothing when the cpk is absent.
		if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
			return;
		}

		this.AddCueSheet (fileName, fileName + ".acb", fileName + ".awb");
	}

	/// <summary>
	/// EmotionSEのアンロード
	/// </summary>
	public void UnLoadEmotionSE(){

		// Releases every name in CriSoundModel.EmotionSEName that cacheSheetList holds, whichever
		// load overload was used.
		for (int i = 0; i < CriSoundModel.EmotionSEName.Length; i++) {
			this.RemoveCueSheet (CriSoundModel.EmotionSEName[i]);
		}
	}

	/// <summary>
	/// EmotionSEのロード
	/// </summary>
	/// <returns>The emotion se.</returns>
	public IEnumerator LoadEmotionSE(UnityEngine.Events.UnityAction callback){
		// 読み込む数を設定
		string[] names = CriSoundModel.EmotionSEName;
		int loadCount = 0;
		int loadCompCount = 0; 
		// Enqueues one request per EmotionSEName entry whose cpk exists and waits for all
		// responses; the sheets are not kept in a dictionary.
		foreach (var buf in names) {
			if (Singleton<CriSoundInstaller>.Instance.FileExists(buf + ".cpk") == false) {
				continue;
			}
			loadCount++;
			// 読み込む
			Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
				buf,
				buf + ".acb",
				buf + ".awb",
				delegate(CriSheetQueue.Response response) {
					loadCompCount++;
				}
			));
		}
		while (loadCount > loadCompCount) {
			yield return null;
		}
		callback ();
	}
	#endregion

	#region Buff

	/// <summary>
	/// Buff用SEの読み込み
	/// </summary>
	/// <returns>The buff SE.</returns>
	public IEnumerator LoadBuffSE(UnityEngine.Events.UnityAction callback){
		// 読み込む数を設定
		int loadCount = 0;
		int loadCompCount = 0; 
		// Buff sheets run from sb0001 to sb0022 inclusive, and UnloadBuffSE walks the same range.
		for (int i = 1; i <= 22; i++) {
			var fileName = String.Format("sb{0:D4}",i);

			if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
				continue;
			}
			loadCount++;
			// 読み込む
			Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
				fileName,
				fileName + ".acb",
				fileName + ".awb",
				delegate(CriSheetQueue.Response response) {
					loadCompCount++;
				}
			));
		}
		while (loadCompCount < loadCount) {
			yield return 0;
		}
		callback ();
	}

	/// <summary>
	/// Buff用SE読み込み（指定版）
	/// </summary>
	/// <returns>The buff SE.</returns>
	public IEnumerator LoadBuffSE(UnityEngine.Events.UnityAction callback,int loadBuffId){
		// 他の分のロードが済んだら実行する
		// コレやらないと画面表示のキャッシュに邪魔が入って、
		// ビジーが起こることがある
		while (this.isBattleDefaultLoadEnd == false) {
			yield return null;
		}

		// This overload waits on isBattleDefaultLoadEnd and binds the single id before loading;
		// buff 5 maps to sb0005.
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindBuffSE (loadBuffId));

		bool isLoad = true;
		// 読み込む
		var fileName = String.Format("sb{0:D4}",loadBuffId);

		if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
			callback ();
			yield break;
		}

		// 読み込んでる
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			fileName,
			fileName + ".acb",
			fileName + ".awb",
			delegate(CriSheetQueue.Response response) {
				isLoad = false;
			}
		));
		while (isLoad) {
			yield return 0;
		}

		callback ();
	}

	/// <summary>
	/// Buff用SEのアンロード
	/// </summary>
	public void UnloadBuffSE(){
		for (int i = 1; i <= 22; i++) {					
			var fileName = String.Format("sb{0:D4}",i);

			this.RemoveCueSheet (fileName);
		}
	}

	#endregion

	#region DeBuff

	/// <summary>
	/// DeBuff用SEの読み込み
	/// </summary>
	/// <returns>The debuff SE.</returns>
	public IEnumerator LoadDebuffSE(UnityEngine.Events.UnityAction callback){
		// 読み込む数を設定
		int loadCount = 0;
		int loadCompCount = 0;
		// Debuff sheets span sd0001 to sd0011 inclusive, and UnloadDebuffSE uses the same bounds.
		for (int i = 1; i <= 11; i++) {
			var fileName = String.Format("sd{0:D4}",i);

			if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
				continue;
			}
			// 読み込む
			loadCount++;
			Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
				fileName,
				fileName + ".acb",
				fileName + ".awb",
				delegate(CriSheetQueue.Response response) {
					loadCompCount++;
				}
			));
		}
		while (loadCompCount < loadCount) {
			yield return 0;
		}
		callback ();
	}

	/// <summary>
	/// DeBuff用SE読み込み（指定版）
	/// </summary>
	/// <returns>The debuff SE.</returns>
	public IEnumerator LoadDebuffSE(UnityEngine.Events.UnityAction callback,int loadDebuffId){
		// 他の分のロードが済んだら実行する
		// コレやらないと画面表示のキャッシュに邪魔が入って、
		// ビジーが起こることがある
		while (this.isBattleDefaultLoadEnd == false) {
			yield return null;
		}

		// As in the buff overload, binding this id is awaited before the existence check; debuff 3
		// maps to sd0003.
		yield return StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindDebuffSE (loadDebuffId));

		bool isLoad = true;
		// 読み込む
		var fileName = String.Format("sd{0:D4}",loadDebuffId);

		if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
			callback ();
			yield break;
		}

		// 読み込む
		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			fileName,
			fileName + ".acb",
			fileName + ".awb",
			delegate(CriSheetQueue.Response response) {
				isLoad = false;
			}
		));
		while (isLoad) {
			yield return 0;
		}

		callback ();
	}

	/// <summary>
	/// DeBuff用SEのアンロード
	/// </summary>
	public void UnloadDebuffSE(){
		for (int i = 1; i <= 11; i++) {			
			var fileName = String.Format("sd{0:D4}",i);
			this.RemoveCueSheet (fileName);
		}
	}
	#endregion

	#region status
	/// <summary>
	/// Statusの読み込み
	/// </summary>
	public IEnumerator LoadStatusSE(string fileName){

		bool isLoad = true;
		// Existence is checked for BattleStatusSE.cpk whatever fileName is, while the sheet
		// enqueued is fileName itself. No callback is taken, so callers wait by yielding on this
		// coroutine.
		if (Singleton<CriSoundInstaller>.Instance.FileExists("BattleStatusSE.cpk") == false) {
			yield break;
		}

		Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
			fileName,
			fileName + ".acb",
			fileName + ".awb",
			delegate(CriSheetQueue.Response response) {
				isLoad = false;
			}
		));

		yield return new WaitWhile (() => isLoad);
	}

	/// <summary>
	/// Statusのアンロード
	/// </summary>
	public void UnloadStatusSE(){

		this.RemoveCueSheet ("Buff");
		this.RemoveCueSheet ("DeBuff");
	}

	#endregion

	#region BattleOther

	/// <summary>
	/// Battle用Otherの読み込み
	/// </summary>
	/// <returns>The battle other SE.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator LoadBattleOtherSE(UnityEngine.Events.UnityAction callback){
		// 読み込む数を設定
		int loadCount = 0;
		int loadCompCount = 0; 
		// Battle-other sheets are bs0001 to bs0004, and the unload loop uses the same four.
		for (int i = 1; i <= 4; i++) {				
			var fileName = String.Format("bs{0:D4}",i);

			if (Singleton<CriSoundInstaller>.Instance.FileExists(fileName + ".cpk") == false) {
				continue;
			}

			loadCount++;
			Singleton<CriSheetQueue>.Instance.Enqueue(new CriSheetQueue.Request(
				fileName,
				fileName + ".acb",
				fileName + ".awb",
				delegate(CriSheetQueue.Response response) {
					loadCompCount++;
				}
			));
		}
		while (loadCompCount < loadCount) {
			yield return 0;
		}
		callback ();
	}

	/// <summary>
	/// Battle用Otherのアンロード
	/// </summary>
	public void UnloadBattleOtherSE(){
		for (int i = 1; i <= 4; i++) {
			var fileName = String.Format("bs{0:D4}",i);
			this.RemoveCueSheet (fileName);
		}
	}
	#endregion
	#region Gimmick

	/// <summary>
	/// ギミック用SEの読み込み
	/// </summary>
	/// <returns>The gimmick SE.</returns>
	public IEnumerator LoadGimmickSE(){
		// 読み込む数を設定
		string cue = string.Format ("GimmickEffectSE");

		// There is no callback: callers yield on this coroutine, which ends at once when the cpk
		// is missing or otherwise after the single response.
		if (Singleton<CriSoundInstaller>.Instance.FileExists(cue + ".cpk") == false) {
			yield break;
		}

		// 読み込む数を設定
		int loadCount = 1;
		int loadCompCount = 0;

		Singleton<CriSheetQueue>.Instance.Enqueue (new CriSheetQueue.Request (
			cue,
			cue + ".acb",
			cue + ".awb",
			delegate(CriSheetQueue.Response response) {
				loadCompCount++;
			}
		));

		yield return new WaitWhile (() => loadCount > loadCompCount);
	}

	/// <summary>
	/// Counterpart of LoadGimmickSE; it releases GimmickEffectSE by name if cacheSheetList holds
	/// it.
	/// </summary>
	public void UnloadGimmickSE(){
		this.RemoveCueSheet ("GimmickEffectSE");
	}

	#endregion

	/// <summary>
	/// バトルデフォルト読み込みの同時処理
	/// NowLoadingで読み込まれるもの以外
	/// </summary>
	/// <returns>The and load default battle SE.</returns>
	public IEnumerator BindAndLoadDefaultBattleSE(){

		// Six bind-then-load chains start here without waiting on each other. Each load callback
		// raises loadCompCount, and the loop at the end waits until all six have reported.
		int loadCount = 0;
		int loadCompCount = 0; 

		// Buff
		loadCount++;
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindBuffSE (
			delegate {
				// These chains use the overloads without an id, which do not wait on
				// isBattleDefaultLoadEnd, so they can run while that flag is false.
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadBuffSE (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// Debuff
		loadCount++;
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindDebuffSE (
			delegate {
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadDebuffSE (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// HitEffect
		loadCount++;
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindHitEffectSE (
			delegate {
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadHitEffectSE (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// SkillSERoot
		loadCount++;
		// The SkillSERoot and EnemyVoiceRoot binders take a parameterless delegate. The load
		// coroutines they start check file existence themselves and call back even when the cpk is
		// absent.
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindSkillSERoot (
			delegate () {
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadSkillSERoot (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// EnemyVoiceRoot
		loadCount++;
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindEnemyVoiceRoot (
			delegate () {
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadEnemyVoiceRoot (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// BattleOtherSE
		loadCount++;
		StartCoroutine (Singleton<CriSoundInstaller>.Instance.BindBattleOtherSE (
			delegate {
				StartCoroutine (Singleton<CriSoundLoader>.Instance.LoadBattleOtherSE (
					delegate {
						loadCompCount++;
					}
				));
			}
		));

		// The flag is set only after every chain has finished. Setting it releases the gated
		// LoadBGM, LoadHitEffectSE, LoadBuffSE and LoadDebuffSE overloads.
		while (loadCount > loadCompCount) {
			yield return null;
		}

		// バトルデフォルト読み込み完了
		this.isBattleDefaultLoadEnd = true;
	}

	#region SE

	/// <summary>
	/// キューシート直接読み込み
	/// </summary>
	/// <param name="fileName"></param>
	public void LoadSE(string fileName){
		// A file name already in LoadSEDic is skipped, whatever sheet was stored for it.
		if (LoadSEDic.ContainsKey (fileName)) {
			return;
		}
		// The result is stored without checking acb, unlike the unit voice loaders.
		var sheet = AddCueSheet (fileName, fileName + ".acb", fileName + ".awb");
		LoadSEDic.Add (fileName, sheet);
	}

	/// <summary>
	/// 現在読み込んでるSEの開放
	/// </summary>
	public void UnloadSE(){
		foreach (KeyValuePair<string, CriAtomCueSheet> item in LoadSEDic) {
			if (item.Value != null) {
				// Released by key, which is also the sheet name passed to AddCueSheet.
				RemoveCueSheet (item.Key);
			}
		}

		LoadSEDic.Clear();
	}

	/// <summary>
	/// 指定したSEのダウンロド，読み込みの同時処理
	/// </summary>
	/// <returns>The install and bind se.</returns>
	/// <param name="fileName">File name.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindSE(string fileName,UnityEngine.Events.UnityAction callback){
		bool isLoad = true;
		// The download result is not inspected. BindSceneSE's delegate runs the caller's callback
		// first and then ends the wait.
		yield return StartCoroutine (
			Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, null, null)
		);
		// バインドし、読み込み
		Singleton<CriSoundInstaller>.Instance.BindSceneSE (
			fileName,
			delegate {
				callback();
				isLoad = false;
			}
		);
		while (isLoad) {
			yield return 0;
		}
	}

	/// <summary>
	/// 指定したSEのダウンロド，読み込みの同時処理
	/// </summary>
	/// <returns>The install and bind se.</returns>
	/// <param name="fileName">File name.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator InstallAndBindSE(string fileName,UnityEngine.Events.UnityAction<string> callback, UnityEngine.Events.UnityAction<CriInstallQueue.Response> progressCallback){
		bool isLoad = true;
		bool isError = false;
		string errorMessage = string.Empty;
		yield return StartCoroutine (
			Singleton<CriInstallManager>.Instance.DownloadFile (fileName + ".cpk", CriInstallManager.InstallType.Sound, (error) => {

				// As in the other string-callback installers, a non-empty error goes back to the
				// caller and binding is skipped.
				if (error != string.Empty && error != null) {
					isError = true;
				}

				errorMessage = error;
				isLoad = false;
			}, progressCallback)
		);

		while (isLoad) {
			yield return 0;
		}

        // エラー発生したら処理終了
		if (isError) {
			callback (errorMessage);
			yield break;
		}

		// isLoad is reused for the bind wait, so it must be set again after the download callback
		// cleared it.
		isLoad = true;
		// バインドし、読み込み
		Singleton<CriSoundInstaller>.Instance.BindSceneSE (
			fileName,
			delegate {
				callback(string.Empty);
				isLoad = false;
			}
		);
		while (isLoad) {
			yield return 0;
		}
	}
	#endregion

	/// <summary>
	/// 始まりたてで実行しなければならないこと
	/// </summary>
	public void InitRegister(){
		// Replaces the list, so sheets added earlier are no longer found by RemoveCueSheet or
		// RemoveAllCueSheet. It must run before AddCueSheet, RemoveCueSheet and UnloadUnitVoice,
		// which call Find on the list.
		this.cacheSheetList = new List<CriAtomCueSheet>();
	}
		
	/// <summary>
	/// Cue読み込み
	/// </summary>
	/// <param name="name">Name.</param>
	public CriAtomCueSheet AddCueSheet(string name,string acbPath,string awbPath){

		// 読み込み済みのモノは処理を行わない
		var loadedCue = cacheSheetList.Find (x => x.name == name);
		// Deduplicates by name: a second request for the same name returns the first sheet without
		// registering it again.
		if (loadedCue != null)
			return loadedCue;

		// Cueシート読み込み
		var cue = CriAtom.AddCueSheet (name, acbPath, awbPath, Singleton<BindManager>.Instance.Binder);
		// Registered through BindManager's binder. The returned sheet is cached whether or not its
		// acb loaded, and callers check acb themselves.
		cacheSheetList.Add(cue);

		return cue;
	}

	/// <summary>
	/// Cue開放
	/// </summary>
	/// <param name="name">Name.</param>
	public void RemoveCueSheet(string name){

		// Names not in cacheSheetList are ignored, so sheets registered directly with CriAtom, or
		// never loaded, are left alone.
		var cue = cacheSheetList.Find (x => x.name == name);
		if (cue == null)
			return;

		CriAtom.RemoveCueSheet (name);
		cacheSheetList.Remove (cue);
	}

	/// <summary>
	/// 現在読み込んでいるキューシートの全開放
	/// </summary>
	public void RemoveAllCueSheet(){

		// A null list means InitRegister has not run, so nothing is tracked to release.
		if (cacheSheetList == null)
			return;

		// The cache list is emptied after this loop, so AddCueSheet loads these names again.
		foreach (CriAtomCueSheet item in cacheSheetList) {
			CriAtom.RemoveCueSheet (item.name);
		}
		cacheSheetList.Clear ();
	}

	/// <summary>
	/// RegisterAcf ファイルの読み込み
	/// </summary>
	/// <param name="path">Path.</param>
	public void RegisterAcf(string path){
		// Registers the ACF through the shared binder and marks it as registered for
		// UnRegisterAcf.
		CriAtomEx.RegisterAcf(Singleton<BindManager>.Instance.Binder, path);
		isRegisterAcf = true;
	}

	/// <summary>
	/// RegisterACFファイルの開放
	/// </summary>
	public void UnRegisterAcf(){
		// 実行されたことがただ１回もないなら，登録解除も行わない
		if (!isRegisterAcf)
			return;

		// isRegisterAcf is static and starts true, so the first call unregisters even if
		// RegisterAcf was never called here. After that, calls do nothing until RegisterAcf runs
		// again.
		CriAtomEx.UnregisterAcf();
		isRegisterAcf = false;
	}

	/// <summary>
	/// 現在のだいたいの登録をすべて開放する
	/// </summary>
	public void ClearAllRegister(){
		// Unit voices and the named SE sets are released through RemoveCueSheet first, so
		// LoadUnitVoiceDic is emptied along with the cache. RemoveAllCueSheet then releases
		// whatever the cache still holds, and the ACF is unregistered last. The BGM, skill and
		// monster dictionaries keep their entries unless their own unload methods are called.
		this.AllRemoveUnitVoiceSheet ();
		this.UnLoadEmotionSE ();
		this.UnLoadBattleSystemSE ();
		this.RemoveAllCueSheet ();

		this.UnRegisterAcf ();
	}

	/// <summary>
	/// キューを全キャンセルします
	/// </summary>
	public void ClearAllSoundQueue(){
		// キューをキャンセル
		Singleton<CriInstallQueue>.Instance.CancelAll();
		Singleton<CriBindQueue>.Instance.CancelAll();
		// Coroutines in this class that wait on CriSheetQueue responses finish only when a
		// response arrives.
		Singleton<CriSheetQueue>.Instance.CancelAll();
	}


	/// <summary>
	/// リスト参照時、このボイスは参照することはなくなったので開放
	/// </summary>
	/// <returns>The unit voice list.</returns>
	/// <param name="unitId">Unit identifier.</param>
	/// <param name="manager">プレビュー再生のマネージャー</param>
	public IEnumerator UnloadVoiceList(int unitId, CriSoundManager manager){
		//再生中なら止める
		if (manager != null) {
			// Stops the preview voice and waits frame by frame until the source reports Stop,
			// before releasing any sheet it may be playing.
			manager.Voice2DSource.StopSound();
			while (manager.Voice2DSource.status != CriAtomSource.Status.Stop) {
				yield return null;
			}
		}
		//リストにあるキューを全部開放
		Dictionary<string, UnitVoiceListDataModel> UnitVoice = CacheManager.UnitVoiceListMasterData [unitId.ToString ()];
		Dictionary<int, Dictionary<int, List<CriAtomCueSheet>>> loadDic = LoadUnitVoiceDic;
		List<string> keys = new List<string>(UnitVoice.Keys);

		for(int i = 0; i < keys.Count; i++){
			// Entries with active equal to 0 are skipped, and their sheets stay loaded.
			if (UnitVoice [keys[i]].active == 0)
				continue;
            //ストーリー固有のキューは別で解放されるので、ここでは解放しない
			if (loadDic.ContainsKey (unitId) && loadDic[unitId].ContainsKey ((int)UnitVoiceType.Story) && loadDic[unitId][(int)UnitVoiceType.Story].Find (x => x.name == UnitVoice[keys[i]].cuesheet_name) != null) {
				continue;
			}
			string cueSheet = UnitVoice [keys [i]].cuesheet_name;
			// Each released name is also removed from every voice-type list of this unit, so later
			// loads see it as missing and request it again.
			RemoveCueSheet (cueSheet);
			if (loadDic.ContainsKey (unitId)) {
				foreach (var list in loadDic[unitId].Values) {
					list.RemoveAll (x => x.name == cueSheet);
				}
			}
		}
	}
}
