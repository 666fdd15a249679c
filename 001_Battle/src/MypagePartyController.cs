/*
 * Shows the current favorite unit, or the current party's leader when no favorite is set, on the
 * my-page screen, along with its background, a speech balloon and voice lines. Init builds the
 * character image and background, then starts SetStartComment, which loads the unit's voices,
 * waits for several screen states to clear, and writes a greeting chosen by raid state or time of
 * day. Only after that greeting does isStartCommentEnd allow taps on the character to play one of
 * three random tap lines, and Update to re-run the greeting when the time band changes. Each new
 * line stops the previous voice held in voice, and VoiceEnd hides the balloon once the voice
 * length has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class MypagePartyController : MonoBehaviourCustom {
	#region field

	[SerializeField]
	private GameObject MainChara;
	[SerializeField]
	private Image MainCharaImg;
	[SerializeField]
	private GameObject BackGround;
	[SerializeField]
	private Text commentText;
	[SerializeField]
	private Animator commentAnim;
	[SerializeField]
	private Animator charaAnim;
	[SerializeField]
	private Sprite whiteTex;
	[SerializeField]
	private GameObject Balloon01;
	[SerializeField]
	private GameObject Balloon02;
	[SerializeField]
	private GameObject Balloon03;

	/// <summary>
	/// Holds the instantiated background so a later SetBackGroundObj call can destroy it before
	/// creating a new one.
	/// </summary>
	private GameObject BackGroundObj = null;

	private List<GameObject> charaObjList = new List<GameObject>();
	/// <summary>
	/// Tap subscription created by SetCharaButton; it stays null in the Apple app path and is
	/// disposed in OnDestroy.
	/// </summary>
	private System.IDisposable charaButtonDis;

	/// <summary>
	/// Set by GetUnitId when both the unit's master data and the user's copy are super-awakened.
	/// MakeCharaObj compares the skin against it, and the value 0 never counts as a match.
	/// </summary>
	private int SuperAwakeSkinId = 0;

	/// <summary>
	/// Set inside the voice install callback. SetComment does nothing until it is true, so taps
	/// made before the voices load produce no line.
	/// </summary>
	private bool isUnitVoiceLoadEnd = false;

	/// <summary>
	/// Handle of the last voice played; each comment getter stops it before starting the next one.
	/// </summary>
	private CriAtomExPlayback? voice;
	/// <summary>
	/// Greeting category last chosen. Update compares it with GetUnitWordsType to detect a change
	/// of time band.
	/// </summary>
	private UnitWordsType commentTimeType;
	/// <summary>
	/// Gate that stays false while the start greeting is pending. Taps, StartCharaButton and Update
	/// all wait on it.
	/// </summary>
	private bool isStartCommentEnd = false;

	/// <summary>
	/// Number (1–3) of the last tap line. It starts at 0, so the first tap may pick any line.
	/// </summary>
	private int beforeCommentNum = 0;

	#endregion

	public void Init() {
		InitObj();
	}

	private void InitObj() {
		// Cleared before MakeChara so the StartCharaButton coroutine it starts waits for the new
		// greeting instead of binding at once on a repeated Init.
		if (isStartCommentEnd) {
			isStartCommentEnd = false;
		}
		// MakeChara runs first so GetUnitId fills SuperAwakeSkinId before MakeCharaObj compares
		// against it.
		MakeChara(MainChara);
		SetBackGroundObj(BackGround.transform);
		StartCoroutine(SetStartComment());
	}

	/// <summary>
	/// 背景画像対応
	/// </summary>
	/// <returns>The background image.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="img">Image.</param>
	private IEnumerator SetBackGroundImage(Transform parent, Image img) {
		// Shows a loading indicator under parent, then polls MypageAssetLoader once per frame
		// until it returns a sprite, then removes the indicator; if no sprite ever arrives, the
		// loop never ends.
		UIAssetLoadController mainLoader = parent.gameObject.AddComponent<UIAssetLoadController>();
		mainLoader.MakeAssetLoadingObj (LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, parent, null);
		img.sprite = SingletonMonoBehaviour<MypageAssetLoader>.Instance.GetBackgroundSprite();
		while (img.sprite == null) {
			yield return 0;
			img.sprite = SingletonMonoBehaviour<MypageAssetLoader>.Instance.GetBackgroundSprite();
		}
		mainLoader.DestroyAssetLoadParentObj ();
	}

	/// <summary>
	/// 背景KV対応
	/// </summary>
	/// <param name="parent">親</param>
	private void SetBackGroundObj(Transform parent) {
		if (BackGroundObj != null) {
			Destroy(BackGroundObj);
			BackGroundObj = null;
		}

		// Creates a fresh copy of the loader's background object and fits it to parent at unit
		// scale.
		var backGround = Instantiate(SingletonMonoBehaviour<MypageAssetLoader>.Instance.GetBackgroundObj());
		backGround.transform.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(backGround, Vector3.one);

		// 背景には触れないように変更
		Transform[] transList = parent.GetComponentsInChildren<Transform>(true);
		// Covers every transform under parent, including inactive ones and any children that were
		// already there, not just the new background.
		foreach (var trans in transList) {
			trans.gameObject.layer = 8;
		}

		BackGroundObj = backGround;
		// The same object is also published to MypageObject for other my-page code.
		SingletonMonoBehaviour<MypageObject>.Instance.BackGroundObj = BackGroundObj;
	}

	/// <summary>
	/// ユニットIDを返す（お気に入り＆ユニットチェンジ対応）
	/// </summary>
	/// <returns>The object identifier.</returns>
	private long GetUnitId() {
		// A favorite id of 0 means no favorite, so the unit is taken from the current party's
		// leader. leaderIndex 1–4 selects unit01–unit04; any other value leaves uniqueId at 0, and
		// 0 is then the key looked up.
		long uniqueId = Singleton<UserDataController>.Instance.FavoriteUnitId;
		if (uniqueId == 0) {
			// ユニットチェンジしているIDを検索
			var party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId);
			long leaderIdx = party.leaderIndex;

			switch (leaderIdx) {
			case 1:
				uniqueId = party.unit01_id;
				break;
			case 2:
				uniqueId = party.unit02_id;
				break;
			case 3:
				uniqueId = party.unit03_id;
				break;
			case 4:
				uniqueId = party.unit04_id;
				break;
			}
		}
        // ユニットIDを確保
        var id = Singleton<GameDataManager>.Instance.userUnitData.Data [uniqueId].unit_id;

		// Master data is keyed by the unit id as a string. The method returns this master unit_id,
		// not the user's unique id.
		UnitDataModel curUnit = CacheManager.UnitMasterData [id.ToString ()];
		//開花遺伝子が設定されたスキンを取得します
		if (curUnit.awakening_flag == 1
			&& curUnit.super_awakening_flag == 1
			&& Singleton<GameDataManager>.Instance.userUnitData.Data [uniqueId].AwakeDM != null
			&& Singleton<GameDataManager>.Instance.userUnitData.Data [uniqueId].AwakeDM.super_awakening_flag == 1) {
			// Takes the first awakening entry, in the collection's enumeration order, that has
			// super_awakening_flag set and a nonzero get_skin_id.
			foreach (var dt in CacheManager.UnitAwakeningMasterData[id.ToString()]) {
				if (dt.Value.super_awakening_flag == 0 || dt.Value.get_skin_id == 0) {
					continue;
				}

				SuperAwakeSkinId = dt.Value.get_skin_id;
				break;
			}
		}

		return id;
	}

	/// <summary>
	/// スキンIDを返す（お気に入り＆ユニットチェンジ対応）
	/// </summary>
	/// <returns>The skin identifier.</returns>
	private int GetSkinId() {
		// Resolves the same unit as GetUnitId (favorite first, then party leader) but returns the
		// skin_id of the user's copy.
		long uniqueId = Singleton<UserDataController>.Instance.FavoriteUnitId;
		if (uniqueId == 0) {
			// ユニットチェンジしているIDを検索
			var party = Singleton<GameDataManager>.Instance.partyData.GetData(Singleton<UserDataController>.Instance.CurrentPartyId);
			long leaderIdx = party.leaderIndex;

			switch (leaderIdx) {
			case 1:
				uniqueId = party.unit01_id;
				break;
			case 2:
				uniqueId = party.unit02_id;
				break;
			case 3:
				uniqueId = party.unit03_id;
				break;
			case 4:
				uniqueId = party.unit04_id;
				break;
			}
		}

		return Singleton<GameDataManager>.Instance.userUnitData.Data [uniqueId].skin_id;
	}

	/// <summary>
	/// キャラクター画像を作る
	/// </summary>
	/// <param name="parent">親となるオブジェクト</param>
	private void MakeChara(GameObject parent) {
		// ユニット表示
		long id = GetUnitId();
		// ユニットのスキン
		int skin_id = GetSkinId();

		// The unit id and the skin id are resolved separately from the same user data.
		MakeCharaObj(id, skin_id, parent);
	}

	/// <summary>
	/// キャラ1つの生成
	/// </summary>
	/// <param name="id">ユニットID</param>
	/// <param name="skin_id">スキンID</param>
	/// <param name="parent">親となるオブジェクト</param>
	private void MakeCharaObj(long id, int skin_id, GameObject parent) {
		// 開花スキンだった場合はApplyActionを無効にします
		if (skin_id == SuperAwakeSkinId && skin_id != 0) {
			// Turns off the character Animator when the chosen skin equals the super-awakening
			// skin found by GetUnitId.
			charaAnim.enabled = false;
		}
		UnitAssetPath path = new UnitAssetPath((int)id,skin_id);

		string picture = GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath (path);
		string alfaPicture = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath (path);

		// Adds a new loader component on each call and loads the upper-body image together with
		// its separate alpha image.
		UIAssetLoadController controller = MainCharaImg.gameObject.AddComponent<UIAssetLoadController>();
		controller.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
		controller.LoadWithAlpha (picture, alfaPicture);

		// The tap binding waits until this load has produced a sprite.
		StartCoroutine(StartCharaButton(MainCharaImg.gameObject.GetComponent<Image>(), MainCharaImg.gameObject));

		this.charaObjList.Add(MainCharaImg.gameObject);
	}

	/// <summary>
	/// キャラクター画像にタップ出来る様に
	/// </summary>
	/// <returns>The chara button.</returns>
	/// <param name="img">Image.</param>
	/// <param name="obj">Object.</param>
	private IEnumerator StartCharaButton(Image img, GameObject obj) {
		// Polled each frame; both the loaded sprite and the finished start greeting are required,
		// so the button is bound only once per coroutine.
		while(img.sprite == null || !isStartCommentEnd) {
			yield return 0;
		}
		SetCharaButton(obj);
	}

	/// <summary>
	/// キャラクター画像をタップ出来る様に
	/// </summary>
	/// <returns>The button.</returns>
	/// <param name="obj">Object.</param>
	private void SetCharaButton(GameObject obj) {
		var btn = obj.GetComponent<Button>();

		// AppleAPPは処理を行なわない
		bool ret = Singleton<Config>.Instance.IsAppleAPP;
		// In the Apple app no tap subscription is made. SetStartComment also exits early there, so
		// this coroutine never reaches this point.
		if (ret) {
			// 何もない
			return;
		}
		// Each tap passes only when the global button gate is open and the start greeting has
		// finished; it then restarts SetComment.
		charaButtonDis = btn.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk() && isStartCommentEnd)
			.Subscribe(_ => { 
				StopCoroutine(SetComment());
				StartCoroutine(SetComment());
			});
	}

	private void DebugComment(long unitId) {
	}

	/// <summary>
	/// 起動時コメント設定
	/// </summary>
	/// <returns>The comment.</returns>
	private IEnumerator SetStartComment() {
		// コメント開始停止設定
		isStartCommentEnd = false;
		// The balloon is closed first so the previous text is not shown while the waits below run.
		if(commentAnim != null)
		{
			commentAnim.SetBool("TextBalloonFlag", false);
		}
		// Voiceロード
		bool isAppleAPP = Singleton<Config>.Instance.IsAppleAPP;
		if (isAppleAPP) {
			yield break;
		}

		int unitId = (int)GetUnitId();
		// Waits for the unit's voices to install. The callback loads the nine extra voices used by
		// the raid, start-up and tap lines, then sets isUnitVoiceLoadEnd.
		yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(unitId, () =>
			{
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.RaidAnnounce);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.RaidAppear);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.StartupMorning);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.StartupNoon);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.StartupNight);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.StartupMidNight);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting1);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting2);
				Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting3);
				isUnitVoiceLoadEnd = true;
			}, null));

		while (!Singleton <GameUIManager>.Instance.IsButtonOn) {
			yield return 0;
		}

		while (!SingletonMonoBehaviour<MypageData>.Instance.isInfoEnd) {
			yield return 0;
		}

		// The tutorial check repeats after the 0.3 s pause, so a tutorial sequence that starts
		// during the pause also holds back the greeting.
		while (Singleton <GameUIManager>.Instance.IsTutoProduct) {
			yield return 0;
		}

		yield return new WaitForSeconds (0.3f);

		while (Singleton <GameUIManager>.Instance.IsTutoProduct) {
			yield return 0;
		}

		//ムービー以降に	
		while (Singleton<GameDataManager>.Instance.userMovieData.GachaMovieIds.Count != 0) {
			yield return 0;
		}

		//イベントストーリー解放抑止
		while (Singleton<GameDataManager>.Instance.EventStoryData.IdsList.Count != 0) {
			yield return 0;
		}

		//イベントヒントグループ解放抑止
		while (Singleton<GameDataManager>.Instance.EventHintGroupIds.Count != 0) {
			yield return 0;
		}

		if(commentText != null)
		{
			// GetMypageStartComment also plays the voice and may open the balloon.
			// isStartCommentEnd below is set even when commentText is null.
			commentText.text = GetMypageStartComment();
		}

		// コメント開始停止設定
		isStartCommentEnd = true;
	}

	/// <summary>
	/// コメントを書き込む
	/// </summary>
	private IEnumerator SetComment() {
		if(!isUnitVoiceLoadEnd) {
			yield break;
		}

		commentText.text = string.Empty;
		// The balloon is hidden, and after a 0.3 s pause the new line is written.
		commentAnim.SetBool("TextBalloonFlag", false);

		yield return new WaitForSeconds(0.3f);

		if(commentText != null)
		{
			commentText.text = GetMypageComment();
		}

		// The balloon is shown only for non-empty text after SetCommentWindow strips a marker; for
		// example, a line of only "[think]" leaves it hidden.
		if(commentAnim != null && !string.IsNullOrEmpty(commentText.text))
		{
			commentAnim.SetBool("TextBalloonFlag", true);
		}
	}

	private void SetCommentAnim(bool isTrue) {
		commentAnim.SetBool("TextBalloonFlag", isTrue);
	}

	private void OnDestroy() {
		// Points the image, and both the main and alpha textures of its material, at whiteTex
		// before detaching the material.
		MainCharaImg.sprite = null;
		MainCharaImg.sprite = whiteTex;
		MainCharaImg.material.SetTexture("_MainTex", whiteTex.texture);
		MainCharaImg.material.SetTexture ("_AlphaTex", whiteTex.texture);
		MainCharaImg.material = null;

		if(charaButtonDis != null) {
			charaButtonDis.Dispose();
		}
	}

	private bool IsStartVoiceOn() {
		MypageManager manager = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();

		// True when the previous scene is Title, Unknown, Loading or Movie, or is Adventure not
		// entered from the event list. For example, Adventure with isPrevEventListAdv true gives
		// false, and no time-of-day greeting is played.
		if (Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Title ||
			Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Unknown ||
			Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Loading ||
			Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Movie ||
			(Singleton<GameSceneManager>.Instance.preSceneName == SCENE_NAME.Adventure && manager.isPrevEventListAdv == false)) {
			return true;
		}
		return false;
	}

	private string GetMypageStartComment() {
		string comment = string.Empty;
		System.DateTime dt = System.DateTime.Now;

		if (voice != null) {
			voice.Value.Stop();
		}

		int unitId = (int)GetUnitId();
		float voiceSeconds = 0f;

		// Uses the string form so it matches the StartCoroutine("VoiceEnd", ...) calls. This
		// cancels a pending hide timer so it cannot close the new balloon early.
		StopCoroutine("VoiceEnd");

		// Priority order is raid, then raid herald, then the time-of-day greeting. Both raid
		// branches also need multi play unlocked and open, and a multi rank at or above
		// EventMRLimit.
		if (SingletonMonoBehaviour<MypageData>.Instance.CheckReid() &&
			Singleton<Config>.Instance.serverConfig.unlockMultiFlg &&
			Singleton<UserDataController>.Instance.isMultiOpening &&
			Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit) {
			//レイド開催中挨拶
			commentTimeType = UnitWordsType.Raid;
			comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Raid);
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.RaidAppear);
			voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.RaidAppear);
			if(commentAnim != null && !string.IsNullOrEmpty(comment))
			{
				commentAnim.SetBool("TextBalloonFlag", true);
			}
		}
		else if (SingletonMonoBehaviour<MypageData>.Instance.CheckReidHerald() &&
			Singleton<Config>.Instance.serverConfig.unlockMultiFlg &&
			Singleton<UserDataController>.Instance.isMultiOpening &&
			Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit) {
			//予告中挨拶
			commentTimeType = UnitWordsType.RaidBefore;
			comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.RaidBefore);
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.RaidAnnounce);
			voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.RaidAnnounce);
			if(commentAnim != null && !string.IsNullOrEmpty(comment))
			{
				commentAnim.SetBool("TextBalloonFlag", true);
			}
		}
		else if (IsStartVoiceOn()) {
			// 時間によって、セリフを変更
			if (5 <= dt.Hour && dt.Hour < 12) {
				//朝挨拶
				commentTimeType = UnitWordsType.Morning;
				comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Morning);
				voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.StartupMorning);
				voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.StartupMorning);
			} else if (12 <= dt.Hour && dt.Hour < 18) {
				//昼挨拶
				commentTimeType = UnitWordsType.Noon;
				comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Noon);
				voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.StartupNoon);
				voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.StartupNoon);
			} else if (18 <= dt.Hour && dt.Hour < 24) {
				//夜挨拶
				commentTimeType = UnitWordsType.Night;
				comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Night);
				voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.StartupNight);
				voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.StartupNight);
			} else if (0 <= dt.Hour && dt.Hour < 5) {
				//深夜挨拶
				commentTimeType = UnitWordsType.MidNight;
				comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.MidNight);
				voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.StartupMidNight);
				voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.StartupMidNight);
			}

			// 設定されているボイスが存在しない場合はコメントを非表示とする
			if (commentAnim != null && !string.IsNullOrEmpty(comment)) {
				commentAnim.SetBool("TextBalloonFlag", true);
			}
		}
		// If no branch matched, comment stays empty, voiceSeconds stays 0 and commentTimeType is
		// unchanged.
		StartCoroutine("VoiceEnd", voiceSeconds);

        //テーブルにない場合は空白に変更
        comment = SetCommentWindow(comment);

        return comment;
	}

	private IEnumerator VoiceEnd(float time) {
		// With a length of 2.5 the balloon closes after 2.5 s. With 0, an extra 3 s wait keeps a
		// line with no voice length visible.
		yield return new WaitForSeconds(time);
		if (time == 0f) {
			yield return new WaitForSeconds(3f);
		}
		if(commentAnim != null)
		{
			commentAnim.SetBool("TextBalloonFlag", false);
		}
	}

	private string GetMypageComment() {
		string comment = string.Empty;

		if (voice != null) {
			voice.Value.Stop();
		}

		int unitId = (int)GetUnitId();
		float voiceSeconds = 0f;

		StopCoroutine("VoiceEnd");

		// Random.Range with int arguments excludes the upper bound, so commentNum is 1, 2 or 3; the
		// FloorToInt has no effect on an int.
		int commentNum = Mathf.FloorToInt(Random.Range(1, 4));
		// Re-rolls until the number differs from the last tap. For example, after 2 only 1 or 3
		// can follow.
		while (beforeCommentNum == commentNum) {
			commentNum = Mathf.FloorToInt(Random.Range(1, 4));
		}

		// Numbers 1, 2 and 3 map to Tap1–3 text with Greeting1–3 voices. commentTimeType is not
		// changed here.
		switch (commentNum) {
			case 1:
			comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Tap1);
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting1);
			voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.Greeting1);
				break;

			case 2:
			comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Tap2);
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting2);
			voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.Greeting2);
				break;

			case 3:
			comment = Singleton<GameDataManager>.Instance.unitWords.GetComment((int)GetUnitId(), UnitWordsType.Tap3);
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.Greeting3);
			voiceSeconds = Singleton<CriSoundManager>.Instance.GetEtcVoiceSeconds(unitId, CriSoundModel.EtcVoice.Greeting3);
				break;
		}
		beforeCommentNum = commentNum;
		StartCoroutine("VoiceEnd", voiceSeconds);

        //テーブルにない場合は空白に変更
        comment = SetCommentWindow(comment);
        
        return comment;
	}

	/// <summary>
	/// Applies the same raid and hour rules as GetMypageStartComment, but without the
	/// IsStartVoiceOn check and without playing anything.
	/// </summary>
	private UnitWordsType GetUnitWordsType() {
		System.DateTime dt = System.DateTime.Now;

		if (SingletonMonoBehaviour<MypageData>.Instance.CheckReid() &&
			Singleton<Config>.Instance.serverConfig.unlockMultiFlg &&
			Singleton<UserDataController>.Instance.isMultiOpening &&
			Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit) {
			return UnitWordsType.Raid;
		}

		if (SingletonMonoBehaviour<MypageData>.Instance.CheckReidHerald() &&
			Singleton<Config>.Instance.serverConfig.unlockMultiFlg &&
			Singleton<UserDataController>.Instance.isMultiOpening &&
			Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit) {
			return UnitWordsType.RaidBefore;
		}

		if (5 <= dt.Hour && dt.Hour < 12) {
			return UnitWordsType.Morning;
		} else if (12 <= dt.Hour && dt.Hour < 18) {
			return UnitWordsType.Noon;
		} else if (18 <= dt.Hour && dt.Hour < 24) {
			return UnitWordsType.Night;
		} else if (0 <= dt.Hour && dt.Hour < 5) {
			return UnitWordsType.MidNight;
		}
		return UnitWordsType.Morning;
	}

	private void Update() {
		if (isStartCommentEnd == false) {
			return;
		}
		if (commentTimeType == GetUnitWordsType()) {
			return;
		}
		// Once a raid or raid-herald greeting is shown, Update never replaces it.
		if (commentTimeType == UnitWordsType.RaidBefore || commentTimeType == UnitWordsType.Raid) {
			return;
		}
		// Stored here as well because GetMypageStartComment leaves the type unchanged when
		// IsStartVoiceOn is false; otherwise the greeting would restart again once it finished.
		// For example, moving from Noon at 17:59 to 18:00 yields Night and restarts the full
		// greeting sequence.
		commentTimeType = GetUnitWordsType();

		StartCoroutine(SetStartComment());
	}

    private string SetCommentWindow(string comment)
    {
        // "[think]" is checked before "[suprise]", so a line containing both gets the third
        // balloon and only "[think]" removed. Replace removes every occurrence; for example,
        // "[think]Hmm" becomes "Hmm".
        if (string.IsNullOrEmpty(comment) == false && comment.HasString("[think]"))
        {
            comment = comment.Replace("[think]", string.Empty);
            Balloon01.SetActive(false);
            Balloon02.SetActive(false);
            Balloon03.SetActive(true);
        }
        else if (string.IsNullOrEmpty(comment) == false && comment.HasString("[suprise]"))
        {
            comment = comment.Replace("[suprise]", string.Empty);
            Balloon01.SetActive(false);
            Balloon02.SetActive(true);
            Balloon03.SetActive(false);
        }
        else
        {
            // Null, empty or unmarked text selects the first balloon.
            Balloon01.SetActive(true);
            Balloon02.SetActive(false);
            Balloon03.SetActive(false);
        }

        return comment;
    }
}
