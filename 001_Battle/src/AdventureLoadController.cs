/*
 * Preloads the assets a scenario needs before it plays: asset bundles, CRI sound cue sheets and
 * movie CPK files, chosen by scanning tag parameters out of the shared scenario text. Loading runs
 * in two phases. First the public GetLoad* and PreLoad* methods run while the text is parsed, with
 * ctrlData.ScenarioConut as the shared cursor; they fill path lists and dictionaries and add to
 * the planned counts. Then WaitLoadComplete runs AllLoadCoroutine, which starts all bundle loaders
 * together and, once every bundle is counted, the sound and movie loaders. Each loader walks its
 * items one at a time through a *Check coroutine and a per-category flag, and each finished item
 * calls SetLoadedCount. A failed download or bind stops every coroutine, clears the CRI queues and
 * shows a popup whose callbacks either restart the whole load or return to the logo scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Adventure;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// All loaders run as coroutines on this one component, so the StopAllCoroutines call in
/// CriCancelLoad halts every category at once. WaitLoadComplete and AllLoadCoroutine are started by
/// name so that WaitLoadComplete can stop a running instance by name before starting a new one.
/// </summary>
public class AdventureLoadController : MonoBehaviourCustom
{
	/// <summary>
	/// Most of these flags are a handshake between a loader loop and its check coroutine. The loop
	/// clears the flag, starts the check, and yields every frame until the check sets the flag
	/// after storing the asset. Each loop waits only on its own flag, so categories run in parallel
	/// while the items inside one category run strictly one after another.
	/// </summary>
	private bool isBgLoad { get; set; }

	private bool isVoiceLoad { get; set; }

	private bool isEnemyVoiceLoad { get; set; }

	private bool isCharaLoad { get; set; }

	private bool isCharaAlphaLoad { get; set; }

	private bool isCharaEmotion { get; set; }

	private bool isMCharaLoad { get; set; }

	private bool isUniqEffectLoad { get; set; }

	private bool isECharaLoad { get; set; }

	private bool isEffectLoad { get; set; }

	private bool isEnemyEffectLoad { get; set; }

	private bool isSkillLoad { get; set; }

	private bool isESkillLoad { get; set; }

	private bool isAnimLoad { get; set; }

	private bool isCharaMatLoad { get; set; }

	private bool isCharaEmotionAlpha { get; set; }

	private bool isJobAnim { get; set; }

	private bool isEAnimLoad { get; set; }

	private bool isFeelingEffectLoad { get; set; }

	private bool isBattleEffectLoad { get; set; }

	private bool isStoryAnim { get; set; }

	private bool isMiniEmotion { get; set; }

	private bool isMovieLoad { get; set; }

	/// <summary>
	/// Inverted compared with most flags: LoadSe sets it true before each sound effect and waits
	/// until it drops back to false.
	/// </summary>
	private bool isSeLoad { get; set; }

	/// <summary>
	/// Set true by GetLoadSkillSeOrigin to request the root sheet, and it stays true while the load
	/// runs. LoadSkillSeOrigin does nothing when it is false and clears it once the sheet is loaded
	/// and counted.
	/// </summary>
	private bool isSkillSeLoad { get; set; }

	private bool isCastInAnim { get; set; }

	private bool isCastLoopAnim { get; set; }

	private bool isMiniEmoEffect { get; set; }

	/// <summary>
	/// Works like isSkillSeLoad: set true by GetLoadEnemyVoiceOrigin as the request, kept true
	/// while loading, and cleared by the load callback after the item is counted.
	/// </summary>
	private bool isEnemyVoiceOriginLoad { get; set; }

	private bool isWeaponLoad { get; set; }

	private bool isBranchAnim { get; set; }

	private bool isJobSelectAnim { get; set; }

	private bool isTrapLoad { get; set; }
	private bool isBGMLoad { get; set; }

	private bool isLoadLibera { get; set; }

	/// <summary>
	/// Planned total, loadAssetCount plus loadCpkCount, fixed at the start of
	/// WaitLoadCompleteCoroutine. It is the denominator of the progress bar and the target that
	/// ends the wait.
	/// </summary>
	private int loadCount { get; set; }

	/// <summary>
	/// Planned number of asset bundle items, raised by every bundle GetLoad* method.
	/// AllLoadCoroutine starts the sound and movie phase only when loadCompCount equals it.
	/// </summary>
	private int loadAssetCount { get; set; }

	/// <summary>
	/// Planned number of CRI items: movies, unit and enemy voices, sound effects, BGM, and the two
	/// root cue sheets. They are part of loadCount but are loaded only after the bundle phase.
	/// </summary>
	private int loadCpkCount { get; set; }

	/// <summary>
	/// Finished items, raised by SetLoadedCount and reset to zero each time
	/// WaitLoadCompleteCoroutine starts, so a restart counts from the first item again.
	/// </summary>
	private int loadCompCount { get; set; }

	/// <summary>
	/// Set only by WaitLoadCompleteCoroutine, once all items are counted and no logo return was
	/// requested; nothing in this class clears it.
	/// </summary>
	public bool LoadComplete;

	/// <summary>
	/// chara id → skin id → emotion ids, filled by PreLoadCharaEmotion. It is read twice: once for
	/// the emotion textures and once for their alpha versions.
	/// </summary>
	public Dictionary<int, Dictionary<int, List<int>>> PreLoadCharaEmoDic = new Dictionary<int, Dictionary<int, List<int>>>();

	/// <summary>
	/// effect type → id text → the same text. The inner dictionary serves as a set of ids per type;
	/// PreLoadEffect fills it.
	/// </summary>
	public Dictionary<int, Dictionary<string, string>> PreLoadEffectDic = new Dictionary<int, Dictionary<string, string>>();

	/// <summary>
	/// enemy id → attack animation ids, filled by PreLoadEnemyAnimation and read by
	/// LoadEnemyAnimation.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadEnemyAtkAnimDic = new Dictionary<int, List<int>>();

	/// <summary>
	/// LoadType (MINI_CHARA or ENEMY_CHARA) → target id → act id mapped to itself, filled by
	/// PreLoadUniqEffect.
	/// </summary>
	public Dictionary<AdventureData.LoadType, Dictionary<int, Dictionary<int, int>>> PreLoadUniqEffectDic = new Dictionary<AdventureData.LoadType, Dictionary<int, Dictionary<int, int>>>();

	/// <summary>
	/// chara id → skin id → basic ids, filled by PreLoadMiniChara with MINI_CHARA. Each skin's
	/// whole list goes to the loader as one request.
	/// </summary>
	public Dictionary<int, Dictionary<int, List<int>>> PreLoadMiniCharaDic = new Dictionary<int, Dictionary<int, List<int>>>();

	/// <summary>
	/// enemy id → basic ids, filled by PreLoadMiniChara for any type other than MINI_CHARA. Each
	/// entry is one bundle item.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadEnemyDic = new Dictionary<int, List<int>>();

	/// <summary>
	/// unit id → mini emotion ids. PreLoadMiniEmotion keeps only the first list it reads for a
	/// unit.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadMiniEmoAnim = new Dictionary<int, List<int>>();

	/// <summary>
	/// unit id → mini emotion effect ids. PreLoadMiniEmotionEffect keeps only the first list it
	/// reads for a unit.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadMiniEfeectAnim = new Dictionary<int, List<int>>();

	public Dictionary<int, List<int>> PreLoadEnemyEffect = new Dictionary<int, List<int>>();

	/// <summary>
	/// skill id → branch ids; only the first list read for a skill is kept.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadBranchAnim = new Dictionary<int, List<int>>();

	/// <summary>
	/// job id → base ids; only the first list read for a job is kept.
	/// </summary>
	public Dictionary<int, List<int>> PreLoadSelectJobAnim = new Dictionary<int, List<int>>();

	/// <summary>
	/// chara id → skin ids whose upper-body texture, alpha texture and material are loaded.
	/// GetLoadUnitSkin adds explicit skins and GetLoadChara adds skin 0 for each plain chara id.
	/// Keys must be unique, because Dictionary.Add throws on a repeated chara id.
	/// </summary>
	private Dictionary<int, List<int>> PreLoadUnitSkin = new Dictionary<int, List<int>>();

	/// <summary>
	/// The path lists hold raw text items read from the scenario by LoadFilePath or
	/// LoadFilePathIds. Id items are turned into bundle paths only inside the check coroutines, and
	/// the same raw text is used as the storage key.
	/// </summary>
	private List<string> BgPathList = new List<string>();

	private List<string> MoviePathList = new List<string>();

	private List<string> BGMPathList = new List<string>();

	/// <summary>
	/// Public int ids of unit voices. LoadFilePathIds converts the text items with ToInt32 before
	/// adding them.
	/// </summary>
	public List<int> VoicePathList = new List<int>();

	public List<int> EnemyVoicePathList = new List<int>();

	public List<string> SePathList = new List<string>();

	private List<string> CharaPathList = new List<string>();

	private List<string> MiniCharaPathList = new List<string>();

	private List<string> EnemyCharaPathList = new List<string>();

	private List<string> EffectPathList = new List<string>();

	private List<string> SkillPathList = new List<string>();

	private List<string> EnemySkillPathList = new List<string>();

	private List<string> AnimationPathList = new List<string>();

	private List<string> EAnimationPathList = new List<string>();

	private List<string> JobPathList = new List<string>();

	private List<string> StoryPathList = new List<string>();

	private List<string> FeelingEffectPathList = new List<string>();

	private List<string> CastAnimInPathList = new List<string>();

	private List<string> CastAnimLoopPathList = new List<string>();

	private List<string> WeaponPathList = new List<string>();

	private List<string> TrapPathList = new List<string>();

	private List<string> LiberaPathList = new List<string>();

	/// <summary>
	/// Reads the quoted movie names at the cursor. Each name counts as one CRI item, because movies
	/// are fetched in the second phase together with sound.
	/// </summary>
	public void GetLoadMovie()
	{
        MoviePathList.Clear();
		LoadFilePath(AdventureData.LoadType.MOVIE);
		loadCpkCount += MoviePathList.Count;
	}

	/// <summary>
	/// Passes the list index along with the name so the check can store the binder under the
	/// movie's position in MoviePathList.
	/// </summary>
	private IEnumerator LoadMovie()
	{
		int i = 0;
		while (i < MoviePathList.Count)
		{
			isMovieLoad = false;
			StartCoroutine(LoadMovieCheck(MoviePathList[i], i));
			while (!isMovieLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadMovieCheck(string filePath, int count)
	{
		Path.Combine(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/", filePath);
		Path.Combine(Singleton<GameDataManager>.Instance.GetMovieAssetPath(), filePath);
		// Downloads the CPK into persistent storage first. The bind below reads the file from the
		// persistent Movie folder.
		yield return StartCoroutine(Singleton<CriInstallManager>.Instance.DownloadFile(filePath, CriInstallManager.InstallType.Movie, null, null));
		CriFsBinder binder = new CriFsBinder();
		string localCpkPath = Path.Combine(Singleton<GameDataManager>.Instance.GetPersistentDataPath() + "/Movie/", filePath);
		// Binds the downloaded CPK to a fresh CriFsBinder and waits for the request. A non-null
		// request.error marks a failed bind.
		CriFsBindRequest request = CriFsUtility.BindCpk(binder, localCpkPath);
		yield return request.WaitForDone(this);
		// The failure popup opens only while no error is already being handled, that is, while
		// ctrlAsset.isError is still false.
		if (request.error != null && !Singleton<AdventureController>.Instance.ctrlAsset.isError)
		{
			// CriCancelLoad stops every coroutine on this component and empties the CRI queues
			// before the popup appears, so no other category keeps loading behind it.
			CriCancelLoad();
			// Both callbacks dispose the binder and null it. The first restarts the whole load
			// through ReStartLoad; the second returns to the logo. Each sets ctrlAsset.isEnd,
			// which ends the wait below.
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
				{
					if (binder != null)
					{
						binder.Dispose();
					}
					binder = null;
					ReStartLoad();
				}, delegate
				{
					if (binder != null)
					{
						binder.Dispose();
					}
					binder = null;
					ReturnLogo();
				});
			// CriCancelLoad set isEnd to false, so this loop holds until one of the popup
			// callbacks sets it true again.
			while (!Singleton<AdventureController>.Instance.ctrlAsset.isEnd)
			{
				yield return 0;
			}
		}
		else
		{
			// On success the bind id and the live binder are kept in ctrlData, the binder under
			// the list index. It is not disposed here, so the CPK stays bound after loading.
			Singleton<AdventureController>.Instance.ctrlData.BindId.Add(request.bindId);
			Singleton<AdventureController>.Instance.ctrlData.MovieBinder.Add(count, binder);
			isMovieLoad = true;
		}
	}

	/// <summary>
	/// Reads the comma-separated background ids after the tag's '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadBg()
	{
        BgPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.BG);
        loadAssetCount += BgPathList.Count;
    }

	private IEnumerator LoadBg()
	{
		int i = 0;
		while (i < BgPathList.Count)
		{
			isBgLoad = false;
			StartCoroutine(LoadBgCheck(i));
			while (!isBgLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	/// <summary>
	/// Builds the bundle path from the id text under /Battle_bg/, with a "bb" prefix and a "_pre"
	/// suffix. The loaded object is stored in AllLoadObjDic under the BG load type, keyed by the
	/// original id text, not by the path.
	/// </summary>
	private IEnumerator LoadBgCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Battle_bg/bb" + BgPathList[count].ToInt32().Complete(4) + "_pre", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			// A null object leaves isBgLoad false, so LoadBg keeps waiting on this item.
			if (!(asset == null))
			{
				// The ContainsKey guards turn a second store of the same key into a no-op. An id
				// listed twice, or a reload after a restart, therefore never throws here. Every
				// other store in this class follows the same pattern.
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.BG))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { BgPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.BG, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.BG].ContainsKey(BgPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.BG].Add(BgPathList[count], asset);
				}
				isBgLoad = true;
			}
		}));
	}

	/// <summary>
	/// Reads the quoted BGM cue sheet names at the cursor. Each name is one CRI item.
	/// </summary>
	public void GetLoadBGM()
	{
        BGMPathList.Clear();
		LoadFilePath(AdventureData.LoadType.BGM);
		loadCpkCount += BGMPathList.Count;
	}

	private IEnumerator LoadBGM()
	{
		int i = 0;
		while (i < BGMPathList.Count)
		{
			isBGMLoad = false;
			// Started by name with a single argument; Unity's string overload of StartCoroutine
			// accepts one parameter.
			StartCoroutine("LoadBGMCheck", BGMPathList[i]);
			while (!isBGMLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadBGMCheck(string path)
	{
		// The title BGM is registered straight from the local Sound/ acb and awb files through
		// CriAtom.AddCueSheet, with no install step, and counts as done at once.
		if (path == "01_TitleBGM")
		{
			CriAtom.AddCueSheet("01_TitleBGM", "Sound/01_TitleBGM.acb", "Sound/01_TitleBGM.awb", null);
			isBGMLoad = true;
		}
		else
		{
			string mes = string.Empty;
			// While an install is below 1, records its fractional progress under "BGM_" plus the
			// name so WaitLoadCompleteCoroutine can add it to the bar. Finished installs are
			// counted through SetLoadedCount instead.
			UnityAction<CriInstallQueue.Response> loadCountAction = delegate(CriInstallQueue.Response response)
			{
				if (response != null && response.request.Progress < 1f)
				{
					if (!Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("BGM_" + path))
					{
						Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Add("BGM_" + path, response.request.Progress);
					}
					else
					{
						Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress["BGM_" + path] = response.request.Progress;
					}
				}
			};
			// InstallAndBindSE reports a message through the callback on failure. An empty message
			// means success.
			yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindSE(path, delegate(string str)
			{
				mes = str;
			}, loadCountAction));
			// Unlike the voice checks, this branch does not wait on isEnd afterwards; the popup
			// callbacks alone decide what happens next.
			if (mes != string.Empty)
			{
				CriCancelLoad();
				Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
					{
						ReStartLoad();
					}, delegate
					{
						ReturnLogo();
					});
			}
			else
			{
				// Drops the partial progress entry before the item is counted, so the bar never
				// adds both the fraction and the finished count for one sheet.
				if (Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("BGM_" + path))
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Remove("BGM_" + path);
				}
				Singleton<CriSoundLoader>.Instance.LoadSE(path);
				isBGMLoad = true;
			}
		}
	}

	/// <summary>
	/// Reads the voice ids after '='; LoadFilePathIds turns each one into an int. Each id is one
	/// CRI item.
	/// </summary>
	public void GetLoadVoice()
	{
		VoicePathList.Clear();
		LoadFilePathIds(AdventureData.LoadType.VOICE);
		loadCpkCount += VoicePathList.Count;
	}

	private IEnumerator LoadVoice()
	{
		int i = 0;
		while (i < VoicePathList.Count)
		{
			isVoiceLoad = false;
			StartCoroutine("LoadVoiceCheck", VoicePathList[i]);
			while (!isVoiceLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	/// <summary>
	/// Same flow as LoadBGMCheck, but keyed "VOICE_" plus the id, and on failure it waits for a
	/// popup callback before ending.
	/// </summary>
	private IEnumerator LoadVoiceCheck(int id)
	{
		string mes = string.Empty;
		float prevProgress = 0f;
		UnityAction<CriInstallQueue.Response> loadCountAction = delegate(CriInstallQueue.Response response)
		{
			if (response != null && response.request.Progress < 1f)
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("VOICE_" + id))
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Add("VOICE_" + id, response.request.Progress);
				}
				else
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress["VOICE_" + id] = response.request.Progress;
				}
			}
		};

        // Installs and binds the unit voice sheet for this id. A non-empty message in mes marks
        // failure.
        yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(id, delegate(string str)
        {
            mes = str;
        }, loadCountAction));
		if (mes != string.Empty)
		{
			CriCancelLoad();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
				{
					ReStartLoad();
				}, delegate
				{
					ReturnLogo();
				});
			while (!Singleton<AdventureController>.Instance.ctrlAsset.isEnd)
			{
				yield return 0;
			}
		}
		else
		{
			if (Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("VOICE_" + id))
			{
				Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Remove("VOICE_" + id);
			}
			Singleton<AdventureController>.Instance.ctrlData.AllLoadProgress -= prevProgress;
			isVoiceLoad = true;
		}
	}

	/// <summary>
	/// Reads the enemy voice ids after '='. Each id is one CRI item, loaded through
	/// InstallAndBindMonsterVoice.
	/// </summary>
	public void GetLoadEnemyVoice()
	{
		EnemyVoicePathList.Clear();
		LoadFilePathIds(AdventureData.LoadType.ENEMY_VOICE);
		loadCpkCount += EnemyVoicePathList.Count;
	}

	private IEnumerator LoadEnemyVoice()
	{
		int i = 0;
		while (i < EnemyVoicePathList.Count)
		{
			isEnemyVoiceLoad = false;
			StartCoroutine("LoadEnemyVoiceCheck", EnemyVoicePathList[i]);
			while (!isEnemyVoiceLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	/// <summary>
	/// Progress entries use the "ENEMY_VOICE_" prefix, so they never collide with unit voice keys
	/// for the same number.
	/// </summary>
	private IEnumerator LoadEnemyVoiceCheck(int id)
	{
		string mes = string.Empty;

		UnityAction<CriInstallQueue.Response> loadCountAction = delegate(CriInstallQueue.Response response)
		{
			if (response != null && response.request.Progress < 1f)
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("ENEMY_VOICE_" + id))
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Add("ENEMY_VOICE_" + id, response.request.Progress);
				}
				else
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress["ENEMY_VOICE_" + id] = response.request.Progress;
				}
			}
		};

        yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindMonsterVoice(id, str => mes = str, loadCountAction));
		if (mes != string.Empty)
		{
			CriCancelLoad();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
				{
					ReStartLoad();
				}, delegate
				{
					ReturnLogo();
				});
			while (!Singleton<AdventureController>.Instance.ctrlAsset.isEnd)
			{
				yield return 0;
			}
		}
		else
		{
			if (Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("ENEMY_VOICE_" + id))
			{
				Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Remove("ENEMY_VOICE_" + id);
			}
			isEnemyVoiceLoad = true;
		}
	}

	/// <summary>
	/// Requests the single enemy voice root sheet. It counts as exactly one CRI item, whatever the
	/// scenario contains.
	/// </summary>
	public void GetLoadEnemyVoiceOrigin()
	{
		isEnemyVoiceOriginLoad = true;
		loadCpkCount++;
	}

	/// <summary>
	/// Binds the root cue sheet and then loads it. The bind callback either starts the retry popup
	/// or chains the load. SetLoadedCount and clearing the flag happen only in the load callback,
	/// so the flag loop below ends only after a full success.
	/// </summary>
	private IEnumerator LoadEnemyVoiceOrigin()
	{
		if (!isEnemyVoiceOriginLoad)
		{
			yield break;
		}
		string mes = string.Empty;

		// The bind runs as a separate coroutine that is not yielded on; this method relies on the
		// flag loop below instead.
		StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEnemyVoiceRoot(delegate(string str)
		{
			mes = str;
			if (mes != string.Empty)
			{
				StartCoroutine("EnemyVoiceOriginRetry");
			}
			else
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadEnemyVoiceRoot(delegate
				{
					SetLoadedCount();
					isEnemyVoiceOriginLoad = false;
				}));
			}
		}));
		while (isEnemyVoiceOriginLoad)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Started by name from the bind callback. It cancels all loading, shows the retry popup, and
	/// waits until a callback sets isEnd.
	/// </summary>
	private IEnumerator EnemyVoiceOriginRetry()
	{
		CriCancelLoad();
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
			{
				ReStartLoad();
			}, delegate
			{
				ReturnLogo();
			});
		while (!Singleton<AdventureController>.Instance.ctrlAsset.isEnd)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Reads the quoted sound effect sheet names at the cursor. Each name is one CRI item.
	/// </summary>
	public void GetLoadSe()
	{
		SePathList.Clear();
		LoadFilePath(AdventureData.LoadType.SE);
		loadCpkCount += SePathList.Count;
	}

	/// <summary>
	/// For ["BattleSystemSE","X"], the first name is loaded locally through LoadBattleSystemSE and
	/// counted at once. "X" goes through LoadSeCheck, which installs it, counts it and clears
	/// isSeLoad on success. The flag is raised before each item, and the inner loop waits for it to
	/// drop.
	/// </summary>
	private IEnumerator LoadSe()
	{
		isSeLoad = false;
		foreach (string se in SePathList)
		{
			isSeLoad = true;
			if (se == "BattleSystemSE")
			{
				Singleton<CriSoundLoader>.Instance.LoadBattleSystemSE();
				SetLoadedCount();
				isSeLoad = false;
			}
			else
			{
				// Yielding on the check means the wait below normally ends at once. On failure the
				// check calls CriCancelLoad, which stops all coroutines, this loop included.
				yield return StartCoroutine("LoadSeCheck", se);
			}
			while (isSeLoad)
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Progress is recorded under "SE_" plus the name. On success this check counts the item itself
	/// and clears isSeLoad, which LoadSe is waiting on.
	/// </summary>
	private IEnumerator LoadSeCheck(string path)
	{
		string mes = string.Empty;

		UnityAction<CriInstallQueue.Response> loadCountAction = delegate(CriInstallQueue.Response response)
		{
			if (response != null && response.request.Progress < 1f)
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("SE_" + path))
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Add("SE_" + path, response.request.Progress);
				}
				else
				{
					Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress["SE_" + path] = response.request.Progress;
				}
			}
		};

        yield return StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindSE(path, str => mes = str, loadCountAction));
		if (mes != string.Empty)
		{
			CriCancelLoad();
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
			{
				ReStartLoad();
			}, delegate
			{
				ReturnLogo();
			});
		}
		else
		{
			if (Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.ContainsKey("SE_" + path))
			{
				Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Remove("SE_" + path);
			}
			Singleton<CriSoundLoader>.Instance.LoadSE(path);
			SetLoadedCount();
			isSeLoad = false;
		}
	}

	/// <summary>
	/// Requests the single skill sound root sheet, counted as one CRI item.
	/// </summary>
	public void GetLoadSkillSeOrigin()
	{
		isSkillSeLoad = true;
		loadCpkCount++;
	}

	/// <summary>
	/// Same shape as LoadEnemyVoiceOrigin: bind, then either start the retry popup or load the
	/// sheet. The flag clears only in the load callback.
	/// </summary>
	private IEnumerator LoadSkillSeOrigin()
	{
		if (!isSkillSeLoad)
		{
			yield break;
		}
		string mes = string.Empty;
		StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindSkillSERoot(delegate(string str)
		{
			mes = str;
			if (mes != string.Empty)
			{
				StartCoroutine("SkillSeOriginRetry");
			}
			else
			{
				StartCoroutine(Singleton<CriSoundLoader>.Instance.LoadSkillSERoot(delegate
				{
					SetLoadedCount();
					isSkillSeLoad = false;
				}));
			}
		}));
		while (isSkillSeLoad)
		{
			yield return 0;
		}
	}

	private IEnumerator SkillSeOriginRetry()
	{
		CriCancelLoad();
		Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", delegate
			{
				ReStartLoad();
			}, delegate
			{
				ReturnLogo();
			});
		while (!Singleton<AdventureController>.Instance.ctrlAsset.isEnd)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Parses one tag of the form ",chara_id=N,skin_id=a,b]" and records the chara with its skin
	/// list in PreLoadUnitSkin, leaving the cursor on the closing ']'. It adds nothing to
	/// loadAssetCount; these skins are counted later by GetLoadChara, GetLoadCharaAlpha and
	/// GetLoadCharaMaterial.
	/// </summary>
	public void GetLoadUnitSkin()
	{
		int charaId = 0;
		List<int> skinList = new List<int>();
		// Steps back one character before scanning. Parameters are recognised only right after a
		// ',', so this lets the loop see a comma that sits just before the cursor.
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				// Collects the parameter name up to '=' and leaves the cursor on the '='.
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "chara_id":
					charaId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "skin_id":
					// Skips the '=' and reads every remaining item up to ']' as a skin id, so
					// skin_id must be the last parameter. For "skin_id=1,3]" the list gets 1 and
					// then 3, and the cursor stops on ']'. int.Parse throws on an empty item, as
					// in "skin_id=]".
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string skinText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							skinList.Add(int.Parse(skinText));
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							skinText = string.Empty;
						}
						else
						{
							skinText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			// A list value leaves the cursor on ']'; this check ends the tag there instead of
			// stepping past it.
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		// Throws if the same chara_id was already added, either by an earlier skin tag or by
		// GetLoadChara.
		PreLoadUnitSkin.Add(charaId, skinList);
	}

	/// <summary>
	/// Adds skin 0 for each plain chara id, then counts every skin in PreLoadUnitSkin, including
	/// those from earlier GetLoadUnitSkin calls. Example: a skin tag for chara 101 with skins 1,2,
	/// then chara ids 102,103, gives {101:[1,2], 102:[0], 103:[0]} and adds 4 to loadAssetCount.
	/// Skin tags must therefore be parsed before this runs.
	/// </summary>
	public void GetLoadChara()
	{
        CharaPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.CHARA);
        foreach (string charaPath in CharaPathList)
		{
			// Convert.ToInt32 throws a FormatException on non-numeric text. A chara id that
			// already has a skin entry makes Dictionary.Add throw.
			PreLoadUnitSkin.Add(Convert.ToInt32(charaPath), new List<int> { 0 });
		}
		foreach (KeyValuePair<int, List<int>> item in PreLoadUnitSkin)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	/// <summary>
	/// Loads the upper-body texture of every unit/skin pair in PreLoadUnitSkin, one pair at a time.
	/// </summary>
	private IEnumerator LoadChara()
	{
		foreach (KeyValuePair<int, List<int>> unit in PreLoadUnitSkin)
		{
			foreach (int skin in unit.Value)
			{
				isCharaLoad = false;
				StartCoroutine(LoadCharaCheck(unit.Key, skin));
				while (!isCharaLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
			}
		}
	}

	/// <summary>
	/// UnitAssetPath and the IconLoader build the bundle path. The texture is stored in UnitTexDic
	/// as unit id → skin id.
	/// </summary>
	private IEnumerator LoadCharaCheck(int unit_id, int skin_id)
	{
		UnityEngine.Object asset = null;
		UnitAssetPath unitAsset = new UnitAssetPath(unit_id, skin_id);
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset), delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexDic.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { skin_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.UnitTexDic.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexDic[unit_id].ContainsKey(skin_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.UnitTexDic[unit_id].Add(skin_id, asset);
				}
				isCharaLoad = true;
			}
		}));
	}

	/// <summary>
	/// Counts the same unit/skin pairs again, for the alpha textures. It must run after
	/// GetLoadChara so that the skin-0 entries it adds are included.
	/// </summary>
	public void GetLoadCharaAlpha()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadUnitSkin)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	/// <summary>
	/// Second pass over PreLoadUnitSkin, for the alpha textures. Its item count matches the count
	/// added by GetLoadCharaAlpha.
	/// </summary>
	private IEnumerator LoadCharaAlpha()
	{
		foreach (KeyValuePair<int, List<int>> unit in PreLoadUnitSkin)
		{
			foreach (int skin in unit.Value)
			{
				isCharaAlphaLoad = false;
				StartCoroutine(LoadCharaAlphaCheck(unit.Key, skin));
				while (!isCharaAlphaLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
			}
		}
	}

	/// <summary>
	/// Same as LoadCharaCheck, but uses the alpha upper-body path and stores into UnitTexAlphaDic.
	/// </summary>
	private IEnumerator LoadCharaAlphaCheck(int unit_id, int skin_id)
	{
		UnityEngine.Object asset = null;
		UnitAssetPath unitAsset = new UnitAssetPath(unit_id, skin_id);
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset), delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexAlphaDic.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { skin_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.UnitTexAlphaDic.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexAlphaDic[unit_id].ContainsKey(skin_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.UnitTexAlphaDic[unit_id].Add(skin_id, asset);
				}
				isCharaAlphaLoad = true;
			}
		}));
	}

	/// <summary>
	/// A third count of the same unit/skin pairs, for the materials. The same ordering rule applies
	/// as for GetLoadCharaAlpha.
	/// </summary>
	public void GetLoadCharaMaterial()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadUnitSkin)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadCharaMaterial()
	{
		foreach (KeyValuePair<int, List<int>> unit in PreLoadUnitSkin)
		{
			foreach (int skin in unit.Value)
			{
				isCharaMatLoad = false;
				StartCoroutine(LoadCharaMatCheck(unit.Key, skin));
				while (!isCharaMatLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
			}
		}
	}

	/// <summary>
	/// Loads the unit material bundle for one pair and stores it in UnitTexMatDic as unit id → skin
	/// id.
	/// </summary>
	private IEnumerator LoadCharaMatCheck(int unit_id, int skin_id)
	{
		UnityEngine.Object asset = null;
		UnitAssetPath unitAsset = new UnitAssetPath(unit_id, skin_id);
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetUnitMaterialAssetPath(unitAsset), delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexMatDic.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { skin_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.UnitTexMatDic.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.UnitTexMatDic[unit_id].ContainsKey(skin_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.UnitTexMatDic[unit_id].Add(skin_id, asset);
				}
				isCharaMatLoad = true;
			}
		}));
	}

	/// <summary>
	/// Parses ",chara_id=101,skin_id=2,emo_id=1,4]" into PreLoadCharaEmoDic[101][2] = [1,4].
	/// skin_id defaults to 0 when absent. emo_id must come last, because its list runs to ']'.
	/// Nothing is counted here; GetLoadCharaEmotion counts later.
	/// </summary>
	public void PreLoadCharaEmotion()
	{
		int charaId = 0;
		List<int> emoList = new List<int>();
		int skinId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "chara_id":
					charaId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "skin_id":
					skinId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "emo_id":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string emoText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							emoList.Add(int.Parse(emoText));
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							emoText = string.Empty;
						}
						else
						{
							emoText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		if (!PreLoadCharaEmoDic.ContainsKey(charaId))
		{
			Dictionary<int, List<int>> value = new Dictionary<int, List<int>> { { skinId, emoList } };
			PreLoadCharaEmoDic.Add(charaId, value);
		}
		else
		{
			// Adding a second emotion list for the same chara and skin makes Dictionary.Add throw.
			PreLoadCharaEmoDic[charaId].Add(skinId, emoList);
		}
	}

	/// <summary>
	/// Counts one item per emotion id over all charas and skins. For {101:{0:[1,2], 2:[3]}} that
	/// adds 3.
	/// </summary>
	public void GetLoadCharaEmotion()
	{
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> chara in PreLoadCharaEmoDic)
		{
			foreach (KeyValuePair<int, List<int>> skin in chara.Value)
			{
				loadAssetCount += skin.Value.Count;
			}
		}
	}

	/// <summary>
	/// Three nested loops give one item per (chara, skin, emotion), which matches the count from
	/// GetLoadCharaEmotion.
	/// </summary>
	private IEnumerator LoadCharaEmotion()
	{
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> unit in PreLoadCharaEmoDic)
		{
			foreach (KeyValuePair<int, List<int>> skin in unit.Value)
			{
				foreach (int emo in skin.Value)
				{
					isCharaEmotion = false;
					StartCoroutine(LoadCharaEmotionCheck(unit.Key, skin.Key, emo));
					while (!isCharaEmotion)
					{
						yield return 0;
					}
					SetLoadedCount();
				}
			}
		}
	}

	/// <summary>
	/// Stores into SaveEmotion as chara → skin → emotion. Whichever outer level is missing is
	/// created together with the levels below it.
	/// </summary>
	private IEnumerator LoadCharaEmotionCheck(int id, int skin_id, int emo_id)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetUnitEmotionAssetPath(id, skin_id, emo_id), delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotion.ContainsKey(id))
				{
					Dictionary<int, UnityEngine.Object> emotionDic = new Dictionary<int, UnityEngine.Object> { { emo_id, asset } };
					Dictionary<int, Dictionary<int, UnityEngine.Object>> skinDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>> { 
					{
						skin_id,
						emotionDic
					} };
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotion.Add(id, skinDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotion[id].ContainsKey(skin_id))
				{
					Dictionary<int, UnityEngine.Object> emotionDic = new Dictionary<int, UnityEngine.Object> { { emo_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotion[id].Add(skin_id, emotionDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotion[id][skin_id].ContainsKey(emo_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotion[id][skin_id].Add(emo_id, asset);
				}
				isCharaEmotion = true;
			}
		}));
	}

	/// <summary>
	/// Counts the same emotion ids again, for the alpha variants.
	/// </summary>
	public void GetLoadCharaEmotionAlpha()
	{
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> chara in PreLoadCharaEmoDic)
		{
			foreach (KeyValuePair<int, List<int>> skin in chara.Value)
			{
				loadAssetCount += skin.Value.Count;
			}
		}
	}

	private IEnumerator LoadCharaEmotionAlpha()
	{
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> unit in PreLoadCharaEmoDic)
		{
			foreach (KeyValuePair<int, List<int>> skin in unit.Value)
			{
				foreach (int emo in skin.Value)
				{
					isCharaEmotionAlpha = false;
					StartCoroutine(LoadCharaEmotionAlphaCheck(unit.Key, skin.Key, emo));
					while (!isCharaEmotionAlpha)
					{
						yield return 0;
					}
					SetLoadedCount();
				}
			}
		}
	}

	/// <summary>
	/// Same as LoadCharaEmotionCheck, but uses the alpha emotion path and stores into
	/// SaveEmotionAlpha.
	/// </summary>
	private IEnumerator LoadCharaEmotionAlphaCheck(int id, int skin_id, int emo_id)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(GMSingleton<GameManager>.Instance.IconLoader.GetUnitEmotionAlphaAssetPath(id, skin_id, emo_id), delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha.ContainsKey(id))
				{
					Dictionary<int, UnityEngine.Object> emotionDic = new Dictionary<int, UnityEngine.Object> { { emo_id, asset } };
					Dictionary<int, Dictionary<int, UnityEngine.Object>> skinDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>> { 
					{
						skin_id,
						emotionDic
					} };
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha.Add(id, skinDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha[id].ContainsKey(skin_id))
				{
					Dictionary<int, UnityEngine.Object> emotionDic = new Dictionary<int, UnityEngine.Object> { { emo_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha[id].Add(skin_id, emotionDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha[id][skin_id].ContainsKey(emo_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha[id][skin_id].Add(emo_id, asset);
				}
				isCharaEmotionAlpha = true;
			}
		}));
	}

	/// <summary>
	/// Reads the feeling effect ids after '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadFeelingEffect()
	{
        FeelingEffectPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.FEELING_EFFECT);
        loadAssetCount += FeelingEffectPathList.Count;
    }

	private IEnumerator LoadFeelingEffect()
	{
		int i = 0;
		while (i < FeelingEffectPathList.Count)
		{
			isFeelingEffectLoad = false;
			StartCoroutine(LoadFeelingEffectCheck(i));
			while (!isFeelingEffectLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadFeelingEffectCheck(int count)
	{
		UnityEngine.Object asset = null;
		// Path "/Adventure/Emotion_eff/ee" + id + "_pre". int.Parse throws if the id text is not
		// numeric. The object is stored under FEELING_EFFECT, keyed by the raw id text.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Adventure/Emotion_eff/ee" + int.Parse(FeelingEffectPathList[count]).Complete(4) + "_pre", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.FEELING_EFFECT))
				{
					if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.FEELING_EFFECT].ContainsKey(FeelingEffectPathList[count]))
					{
						Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.FEELING_EFFECT].Add(FeelingEffectPathList[count], asset);
					}
				}
				else
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { FeelingEffectPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.FEELING_EFFECT, value);
				}
				isFeelingEffectLoad = true;
			}
		}));
	}

	/// <summary>
	/// Shared parser for mini characters and enemies, reading id, skin_id and a trailing basic_id
	/// list. For MINI_CHARA the list goes to PreLoadMiniCharaDic under id and skin. For any other
	/// type it goes to PreLoadEnemyDic under id alone, and skin_id is ignored. A repeated key makes
	/// Dictionary.Add throw in either case.
	/// </summary>
	public void PreLoadMiniChara(AdventureData.LoadType type)
	{
		int charaId = 0;
		int skinId = 0;
		List<int> basicIdList = new List<int>();
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "id":
					charaId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "skin_id":
					skinId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "basic_id":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string basicText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							basicIdList.Add(basicText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							basicText = string.Empty;
						}
						else
						{
							basicText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		if (type == AdventureData.LoadType.MINI_CHARA)
		{
			if (PreLoadMiniCharaDic.ContainsKey(charaId))
			{
				PreLoadMiniCharaDic[charaId].Add(skinId, basicIdList);
			}
			else
			{
				Dictionary<int, List<int>> value = new Dictionary<int, List<int>> { { skinId, basicIdList } };
				PreLoadMiniCharaDic.Add(charaId, value);
			}
		}
		else
		{
			PreLoadEnemyDic.Add(charaId, basicIdList);
		}
	}

	/// <summary>
	/// Counts one item per chara/skin pair, not per basic id, because LoadMiniCharaCheck loads a
	/// whole skin's basic id list as one UnitBundle. {10:{0:[1,2,3], 1:[1]}} adds 2.
	/// </summary>
	public void GetLoadMiniChara()
	{
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> item in PreLoadMiniCharaDic)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadMiniChara()
	{
		// PreData refers to the same dictionary object, not a copy.
		Dictionary<int, Dictionary<int, List<int>>> PreData = PreLoadMiniCharaDic;
		foreach (KeyValuePair<int, Dictionary<int, List<int>>> chara in PreData)
		{
			foreach (KeyValuePair<int, List<int>> skin in chara.Value)
			{
				isMCharaLoad = false;
				StartCoroutine(LoadMiniCharaCheck(chara.Key, skin.Key, skin.Value));
				while (!isMCharaLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
			}
		}
	}

	/// <summary>
	/// UnitBundleDic keeps an existing skin entry, so a second load of the same chara and skin,
	/// such as on retry, does not throw.
	/// </summary>
	private IEnumerator LoadMiniCharaCheck(int id, int skin_id, List<int> idList)
	{
		UnitBundle asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.AssetLoadMiniChara(id, skin_id, idList, delegate(UnitBundle obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.UnitBundleDic.ContainsKey(id))
				{
					Dictionary<int, UnitBundle> value = new Dictionary<int, UnitBundle> { { skin_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.UnitBundleDic.Add(id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.UnitBundleDic[id].ContainsKey(skin_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.UnitBundleDic[id].Add(skin_id, asset);
				}
				isMCharaLoad = true;
			}
		}));
	}

	/// <summary>
	/// Adds one item per enemy id. Each enemy's basic id list loads as one UnitBundle.
	/// </summary>
	public void GetLoadEnemyChara()
	{
		loadAssetCount += PreLoadEnemyDic.Count;
	}

	private IEnumerator LoadEnemyChara()
	{
		Dictionary<int, List<int>> PreData = PreLoadEnemyDic;
		foreach (KeyValuePair<int, List<int>> chara in PreData)
		{
			isECharaLoad = false;
			StartCoroutine(LoadEnemyCharaCheck(chara.Key, chara.Value));
			while (!isECharaLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
		}
	}

	/// <summary>
	/// Stores the bundle in AllLoadUnitDic under ENEMY_CHARA, keyed by the enemy id as a string.
	/// </summary>
	private IEnumerator LoadEnemyCharaCheck(int id, List<int> idList)
	{
		UnitBundle asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.AssetLoadEnemy(id, idList, delegate(UnitBundle obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadUnitDic.ContainsKey((int)AdventureData.LoadType.ENEMY_CHARA))
				{
					Dictionary<string, UnitBundle> value = new Dictionary<string, UnitBundle> { { id.ToString(), asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadUnitDic.Add((int)AdventureData.LoadType.ENEMY_CHARA, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadUnitDic[(int)AdventureData.LoadType.ENEMY_CHARA].ContainsKey(id.ToString()))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadUnitDic[(int)AdventureData.LoadType.ENEMY_CHARA].Add(id.ToString(), asset);
				}
				isECharaLoad = true;
			}
		}));
	}

	/// <summary>
	/// Reads the weapon ids after '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadWeapon()
	{
        WeaponPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.WEAPON);
		loadAssetCount += WeaponPathList.Count;
	}

	private IEnumerator LoadWeapon()
	{
		int i = 0;
		while (i < WeaponPathList.Count)
		{
			isWeaponLoad = false;
			StartCoroutine(LoadWeaponCheck(i));
			while (!isWeaponLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadWeaponCheck(int count)
	{
		UnityEngine.Object asset = null;
		// Path "/Weapon/W_Model/uw" + id + "_pre", stored under WEAPON and keyed by the raw id
		// text.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Weapon/W_Model/uw" + WeaponPathList[count].ToInt32().Complete(4) + "_pre", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.WEAPON))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { WeaponPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.WEAPON, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.WEAPON].ContainsKey(WeaponPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.WEAPON].Add(WeaponPathList[count], asset);
				}
				isWeaponLoad = true;
			}
		}));
	}

	/// <summary>
	/// Reads unit_id and a trailing emo_id list. The list is stored as soon as it is read, using
	/// the current unitId, so unit_id must come first or the list lands under unit 0. Only the
	/// first list per unit is kept.
	/// </summary>
	public void PreLoadMiniEmotion()
	{
		int unitId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "unit_id":
					unitId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "emo_id":
					List<int> emoList = new List<int>();
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string emoText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							emoList.Add(emoText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							emoText = string.Empty;
						}
						else
						{
							emoText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					if (!PreLoadMiniEmoAnim.ContainsKey(unitId))
					{
						PreLoadMiniEmoAnim.Add(unitId, emoList);
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// One item per emotion id across all units.
	/// </summary>
	public void GetLoadMiniEmotion()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadMiniEmoAnim)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadMiniEmotion()
	{
		foreach (KeyValuePair<int, List<int>> unit in PreLoadMiniEmoAnim)
		{
			int i = 0;
			while (i < unit.Value.Count)
			{
				isMiniEmotion = false;
				StartCoroutine(LoadMiniEmotionCheck(unit.Key, unit.Value[i]));
				while (!isMiniEmotion)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	/// <summary>
	/// Builds the path "/Character/C_Animation/Emotion/ue" + emotion id + gender letter + job text
	/// + "_ani". The gender and job parts come from the unit and job master data, then are
	/// overridden according to the emotion id.
	/// </summary>
	private IEnumerator LoadMiniEmotionCheck(int unit_id, int emo_id)
	{
		UnityEngine.Object asset = null;
		string emotionType = emo_id.Complete(4);
		// A master gender of 1 gives "m"; any other value gives "f".
		string gender = ((CacheManager.UnitMasterData[unit_id.ToString()].gender != 1) ? "f" : "m");
		string job = CacheManager.JobMasterData[CacheManager.UnitMasterData[unit_id.ToString()].job_id.ToString()].job_category_id.Complete(2);
		// Only emotion ids 1, 3 and 4 keep the unit's gender letter; every other id uses "c".
		if (emo_id != 1 && emo_id != 3 && emo_id != 4)
		{
			gender = "c";
		}
		// Only ids 1 and 2 keep the job category text; the rest use "00". For a gender-1 unit: id
		// 1 gives "m" plus the job category, id 3 gives "m00", id 2 gives "c" plus the job
		// category, and id 5 gives "c00".
		if (emo_id != 1 && emo_id != 2)
		{
			job = "00";
		}
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Emotion/ue" + emotionType + gender + job + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { emo_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim[unit_id].ContainsKey(emo_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim[unit_id].Add(emo_id, asset);
				}
				isMiniEmotion = true;
			}
		}));
	}

	/// <summary>
	/// Same parsing as PreLoadMiniEmotion, with the parameters unit_id and effect_id. The same
	/// order rule applies, and only the first list per unit is kept.
	/// </summary>
	public void PreLoadMiniEmotionEffect()
	{
		int unitId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "unit_id":
					unitId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "effect_id":
					List<int> effectList = new List<int>();
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string effectText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							effectList.Add(effectText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							effectText = string.Empty;
						}
						else
						{
							effectText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					if (!PreLoadMiniEfeectAnim.ContainsKey(unitId))
					{
						PreLoadMiniEfeectAnim.Add(unitId, effectList);
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// One item per effect id across all units.
	/// </summary>
	public void GetLoadMiniEmotionEffect()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadMiniEfeectAnim)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadMiniEmotionEffect()
	{
		foreach (KeyValuePair<int, List<int>> unit in PreLoadMiniEfeectAnim)
		{
			int i = 0;
			while (i < unit.Value.Count)
			{
				isMiniEmoEffect = false;
				StartCoroutine(LoadMiniEmotionEffectCheck(unit.Key, unit.Value[i]));
				while (!isMiniEmoEffect)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	/// <summary>
	/// Uses the same gender and job suffix rules as LoadMiniEmotionCheck, but builds the path under
	/// C_Effect/Emotion with an "_eff" suffix and stores into SetMiniEmoEffectAnim.
	/// </summary>
	private IEnumerator LoadMiniEmotionEffectCheck(int unit_id, int effect_id)
	{
		UnityEngine.Object asset = null;
		string emotionType = effect_id.Complete(4);
		string gender = ((CacheManager.UnitMasterData[unit_id.ToString()].gender != 1) ? "f" : "m");
		string job = CacheManager.JobMasterData[CacheManager.UnitMasterData[unit_id.ToString()].job_id.ToString()].job_category_id.Complete(2);
		if (effect_id != 1 && effect_id != 3 && effect_id != 4)
		{
			gender = "c";
		}
		if (effect_id != 1 && effect_id != 2)
		{
			job = "00";
		}
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Effect/Emotion/ue" + emotionType + gender + job + "_eff", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniEmoEffectAnim.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { effect_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SetMiniEmoEffectAnim.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniEmoEffectAnim[unit_id].ContainsKey(effect_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SetMiniEmoEffectAnim[unit_id].Add(effect_id, asset);
				}
				isMiniEmoEffect = true;
			}
		}));
	}

	/// <summary>
	/// Each id is added under whatever effectType is current when it is read, 0 if none has been
	/// seen yet. ",effect_type=4,id=12,15]" adds "12" and "15" under type 4. A repeated id within
	/// one type makes Dictionary.Add throw. Nothing is counted here.
	/// </summary>
	public void PreLoadEffect()
	{
		int effectType = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "effect_type":
					effectType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "id":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string idText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							if (!PreLoadEffectDic.ContainsKey(effectType))
							{
								Dictionary<string, string> value = new Dictionary<string, string> { { idText, idText } };
								PreLoadEffectDic.Add(effectType, value);
							}
							else
							{
								PreLoadEffectDic[effectType].Add(idText, idText);
							}
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							idText = string.Empty;
						}
						else
						{
							idText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// One item per distinct id per type.
	/// </summary>
	public void GetLoadEffect()
	{
		foreach (KeyValuePair<int, Dictionary<string, string>> item in PreLoadEffectDic)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	/// <summary>
	/// Passes the type and id as text; LoadEffectCheck chooses the bundle folder from the type
	/// text.
	/// </summary>
	private IEnumerator LoadEffect()
	{
		foreach (KeyValuePair<int, Dictionary<string, string>> typePair in PreLoadEffectDic)
		{
			foreach (KeyValuePair<string, string> idPair in typePair.Value)
			{
				isEffectLoad = false;
				StartCoroutine(LoadEffectCheck(typePair.Key.ToString(), idPair.Value.ToString()));
				while (!isEffectLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
			}
		}
	}

	/// <summary>
	/// Maps the type text to a bundle folder and name pattern. Types 0 to 6, 9 to 14, and 16 have a
	/// mapping; any other type leaves fileName empty. The object is stored in SaveEffect as type →
	/// id, both parsed back to int.
	/// </summary>
	private IEnumerator LoadEffectCheck(string type, string name)
	{
		UnityEngine.Object asset = null;
		string fileName = string.Empty;
		if (type == "0")
		{
			fileName = "/Character/C_Effect/Attack/ua" + name.ToInt32().Complete(4) + "_eff";
		}
		else if (type == "1")
		{
			fileName = "/Monster/M_Effect/Attack/ma" + name.ToInt32().Complete(4) + "_eff";
		}
		else if (type == "2")
		{
			fileName = "/Effect/Battlle/States/Buff/sb" + name.ToInt32().Complete(4) + "_in_eff";
		}
		else if (type == "3")
		{
			fileName = "/Effect/Battlle/States/Buff/sb" + name.ToInt32().Complete(4) + "_loop_eff";
		}
		else if (type == "4")
		{
			fileName = "/Effect/Battle/Hit/he" + name.ToInt32().Complete(4) + "_eff";
		}
		else if (type == "5")
		{
			fileName = "/Effect/Battle/Other/ce" + name.ToInt32().Complete(4) + "_eff";
		}
		else if (type == "6")
		{
			fileName = "/Adventure/Adventure_eff/ae" + name.ToInt32().Complete(4) + "_pre";
		}
		else if (type == "9")
		{
			fileName = "/Effect/Battlle/States/DeBuff/sd" + name.ToInt32().Complete(4) + "_in_eff";
		}
		else if (type == "10")
		{
			fileName = "/Effect/Battlle/States/DeBuff/sd" + name.ToInt32().Complete(4) + "_loop_eff";
		}
		else if (type == "11")
		{
			// Types 11, 12 and 13 share the Cast folder and differ only in the 0001, 0002 or 0003
			// suffix after the id.
			fileName = "/Character/C_Effect/Cast/um" + name.ToInt32().Complete(4) + "0001_eff";
		}
		else if (type == "12")
		{
			fileName = "/Character/C_Effect/Cast/um" + name.ToInt32().Complete(4) + "0002_eff";
		}
		else if (type == "13")
		{
			fileName = "/Character/C_Effect/Cast/um" + name.ToInt32().Complete(4) + "0003_eff";
		}
		else if (type == "14")
		{
			// Type 14 formats the id with Complete(3), while all the other types use Complete(4).
			fileName = "/Character/C_Effect/Cast_unique/ua" + name.ToInt32().Complete(3) + "_unique";
		}
		else if (type == "16")
		{
			fileName = "/Adventure/Adventure_UIeff/au" + name.ToInt32().Complete(4) + "_pre";
		}
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(fileName, delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				int typeKey = type.ToInt32();
				int idKey = name.ToInt32();
				if (!Singleton<AdventureController>.Instance.ctrlData.SaveEffect.ContainsKey(typeKey))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { idKey, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SaveEffect.Add(typeKey, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveEffect[typeKey].ContainsKey(idKey))
				{
					Singleton<AdventureController>.Instance.ctrlData.SaveEffect[typeKey].Add(idKey, asset);
				}
				isEffectLoad = true;
			}
		}));
	}

	/// <summary>
	/// Walks PreLoadEnemyEffect as enemy id → anim ids, one item at a time, storing each result in
	/// SetEnemyEffect.
	/// </summary>
	private IEnumerator LoadEnemyEffect()
	{
		foreach (KeyValuePair<int, List<int>> enemy in PreLoadEnemyEffect)
		{
			int i = 0;
			while (i < enemy.Value.Count)
			{
				isEnemyEffectLoad = false;
				StartCoroutine(LoadEnemyEffectCheck(enemy.Key, enemy.Value[i]));
				while (!isEnemyEffectLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	/// <summary>
	/// The flag is set after the load coroutine returns, not inside the callback; the result is the
	/// same, since it still waits for a non-null asset.
	/// </summary>
	private IEnumerator LoadEnemyEffectCheck(int unit_id, int anim_id)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.AssetLoadEnemyEffect(unit_id, anim_id, delegate(UnityEngine.Object obj)
		{
			asset = obj;
		}));
		if (!(asset == null))
		{
			if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemyEffect.ContainsKey(unit_id))
			{
				Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { anim_id, asset } };
				Singleton<AdventureController>.Instance.ctrlData.SetEnemyEffect.Add(unit_id, value);
			}
			else if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemyEffect[unit_id].ContainsKey(anim_id))
			{
				Singleton<AdventureController>.Instance.ctrlData.SetEnemyEffect[unit_id].Add(anim_id, asset);
			}
			isEnemyEffectLoad = true;
		}
	}

	/// <summary>
	/// Reads type, id and a trailing act_id list. type 1 selects ENEMY_CHARA and any other value
	/// selects MINI_CHARA, decided for each act id from the current uniqType, so type and id must
	/// come first. ",type=1,id=7,act_id=2,3]" gives PreLoadUniqEffectDic[ENEMY_CHARA][7] = {2:2,
	/// 3:3}. A repeated act id for the same target throws.
	/// </summary>
	public void PreLoadUniqEffect()
	{
		int uniqType = 0;
		int targetId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "type":
					uniqType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "id":
					targetId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "act_id":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string actText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							AdventureData.LoadType loadType = AdventureData.LoadType.MINI_CHARA;
							if (uniqType == 1)
							{
								loadType = AdventureData.LoadType.ENEMY_CHARA;
							}
							if (!PreLoadUniqEffectDic.ContainsKey(loadType))
							{
								Dictionary<int, int> actDic = new Dictionary<int, int> { { actText.ToInt32(), actText.ToInt32() } };
								Dictionary<int, Dictionary<int, int>> targetDic = new Dictionary<int, Dictionary<int, int>> { 
								{
									targetId,
									actDic
								} };
								PreLoadUniqEffectDic.Add(loadType, targetDic);
							}
							else if (!PreLoadUniqEffectDic[loadType].ContainsKey(targetId))
							{
								Dictionary<int, int> actDic = new Dictionary<int, int> { { actText.ToInt32(), actText.ToInt32() } };
								PreLoadUniqEffectDic[loadType].Add(targetId, actDic);
							}
							else
							{
								PreLoadUniqEffectDic[loadType][targetId].Add(actText.ToInt32(), actText.ToInt32());
							}
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							actText = string.Empty;
						}
						else
						{
							actText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// One item per act id, summed over both load types and all targets.
	/// </summary>
	public void GetLoadUniqEffect()
	{
		foreach (KeyValuePair<AdventureData.LoadType, Dictionary<int, Dictionary<int, int>>> typePair in PreLoadUniqEffectDic)
		{
			foreach (KeyValuePair<int, Dictionary<int, int>> idPair in typePair.Value)
			{
				loadAssetCount += idPair.Value.Count;
			}
		}
	}

	private IEnumerator LoadUniqEffect()
	{
		foreach (KeyValuePair<AdventureData.LoadType, Dictionary<int, Dictionary<int, int>>> typePair in PreLoadUniqEffectDic)
		{
			foreach (KeyValuePair<int, Dictionary<int, int>> idPair in typePair.Value)
			{
				foreach (KeyValuePair<int, int> actPair in idPair.Value)
				{
					isUniqEffectLoad = false;
					StartCoroutine(LoadUniqEffectCheck(typePair.Key, idPair.Key, actPair.Value));
					while (!isUniqEffectLoad)
					{
						yield return 0;
					}
					SetLoadedCount();
				}
			}
		}
	}

	/// <summary>
	/// MINI_CHARA builds a job-unique effect path with a two-place act id. Anything else builds a
	/// monster path with a four-place act id. Results go into SaveUniqEffect under key 7 for
	/// MINI_CHARA and 8 otherwise, then target id, then act id.
	/// </summary>
	private IEnumerator LoadUniqEffectCheck(AdventureData.LoadType loadType, int id, int act_id)
	{
		UnityEngine.Object asset = null;
		string path = id.Complete(4);
		string fileName = string.Empty;
		if (loadType == AdventureData.LoadType.MINI_CHARA)
		{
			string path2 = act_id.Complete(2);
			fileName = "/Character/C_Effect/Unique/jo" + path + "_unique" + path2 + "_eff";
		}
		else
		{
			string path2 = act_id.Complete(4);
			fileName = "/Monster/M_Effect/0001/mo" + path + "_ba" + path2 + "_eff";
		}
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(fileName, delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				int key = ((loadType == AdventureData.LoadType.MINI_CHARA) ? 7 : 8);
				if (!Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect.ContainsKey(key))
				{
					Dictionary<int, UnityEngine.Object> actDic = new Dictionary<int, UnityEngine.Object> { { act_id, asset } };
					Dictionary<int, Dictionary<int, UnityEngine.Object>> idDic = new Dictionary<int, Dictionary<int, UnityEngine.Object>> { 
					{
						id,
						actDic
					} };
					Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect.Add(key, idDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[key].ContainsKey(id))
				{
					Dictionary<int, UnityEngine.Object> actDic = new Dictionary<int, UnityEngine.Object> { { act_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[key].Add(id, actDic);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[key][id].ContainsKey(act_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[key][id].Add(act_id, asset);
				}
				isUniqEffectLoad = true;
			}
		}));
	}

	/// <summary>
	/// Skill entries are quoted strings read by LoadFilePath, not ids after '='. The raw text is
	/// handed to AssetLoadSkill.
	/// </summary>
	public void GetLoadSkill()
	{
        SkillPathList.Clear();
        LoadFilePath(AdventureData.LoadType.SKILL);
        loadAssetCount += SkillPathList.Count;
    }

	private IEnumerator LoadSkill()
	{
		int i = 0;
		while (i < SkillPathList.Count)
		{
			isSkillLoad = false;
			StartCoroutine(LoadSkillCheck(i));
			while (!isSkillLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	/// <summary>
	/// AssetLoadSkill resolves the text itself. The result is stored under SKILL, keyed by the same
	/// text.
	/// </summary>
	private IEnumerator LoadSkillCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.AssetLoadSkill(SkillPathList[count], delegate(UnityEngine.Object obj)
		{
			asset = obj;
		}));
		if (!(asset == null))
		{
			if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.SKILL))
			{
				Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { SkillPathList[count], asset } };
				Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.SKILL, value);
			}
			else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.SKILL].ContainsKey(SkillPathList[count]))
			{
				Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.SKILL].Add(SkillPathList[count], asset);
			}
			isSkillLoad = true;
		}
	}

	/// <summary>
	/// Enemy skills are also quoted strings, loaded through AssetLoadEnemySkill.
	/// </summary>
	public void GetLoadEnemySkill()
	{
        EnemySkillPathList.Clear();
        LoadFilePath(AdventureData.LoadType.ENEMY_SKILL);
		loadAssetCount += EnemySkillPathList.Count;
	}

	private IEnumerator LoadEnemySkill()
	{
		int i = 0;
		while (i < EnemySkillPathList.Count)
		{
			isESkillLoad = false;
			StartCoroutine(LoadEnemySkillCheck(i));
			while (!isESkillLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadEnemySkillCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.AssetLoadEnemySkill(EnemySkillPathList[count], delegate(UnityEngine.Object obj)
		{
			asset = obj;
		}));
		if (!(asset == null))
		{
			if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.ENEMY_SKILL))
			{
				Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { EnemySkillPathList[count], asset } };
				Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.ENEMY_SKILL, value);
			}
			else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.ENEMY_SKILL].ContainsKey(EnemySkillPathList[count]))
			{
				Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.ENEMY_SKILL].Add(EnemySkillPathList[count], asset);
			}
			isESkillLoad = true;
		}
	}

	/// <summary>
	/// Reads the attack animation ids after '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadAnimation()
	{
        AnimationPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.ANIMATION);
		loadAssetCount += AnimationPathList.Count;
	}

	private IEnumerator LoadAnimation()
	{
		int i = 0;
		while (i < AnimationPathList.Count)
		{
			isAnimLoad = false;
			StartCoroutine(LoadAnimationCheck(i));
			while (!isAnimLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadAnimationCheck(int count)
	{
		UnityEngine.Object asset = null;
		// Path "/Character/C_Animation/Attack/ua" + id + "_ani", stored under ANIMATION and keyed
		// by the raw id text.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Attack/ua" + int.Parse(AnimationPathList[count]).Complete(4) + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.ANIMATION))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { AnimationPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.ANIMATION, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.ANIMATION].ContainsKey(AnimationPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.ANIMATION].Add(AnimationPathList[count], asset);
				}
				isAnimLoad = true;
			}
		}));
	}

	/// <summary>
	/// Reads id and a trailing anim_id list into PreLoadEnemyAtkAnimDic. A second tag for the same
	/// enemy id makes Dictionary.Add throw.
	/// </summary>
	public void PreLoadEnemyAnimation()
	{
		int enemyId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "id":
					enemyId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "anim_id":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string animText = string.Empty;
					List<int> value = new List<int>();
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							value.Add(animText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							animText = string.Empty;
						}
						else
						{
							animText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					PreLoadEnemyAtkAnimDic.Add(enemyId, value);
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	public void GetLoadEnemyAnimation()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadEnemyAtkAnimDic)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadEnemyAnimation()
	{
		foreach (KeyValuePair<int, List<int>> enemy in PreLoadEnemyAtkAnimDic)
		{
			int i = 0;
			while (i < enemy.Value.Count)
			{
				isEAnimLoad = false;
				StartCoroutine(LoadEnemyAnimationCheck(enemy.Key, enemy.Value[i]));
				while (!isEAnimLoad)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	/// <summary>
	/// The monster path joins the unit id and anim id, each formatted to four places, with no
	/// separator. Results are stored in SetEnemyAtkAnim as unit → anim.
	/// </summary>
	private IEnumerator LoadEnemyAnimationCheck(int unit_id, int anim_id)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Monster/M_Animation/Attack/ma" + ZalviNixExtensions.Complete(unit_id, 4) + ZalviNixExtensions.Complete(anim_id, 4) + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim.ContainsKey(unit_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { anim_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim.Add(unit_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim[unit_id].ContainsKey(anim_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim[unit_id].Add(anim_id, asset);
				}
				isEAnimLoad = true;
			}
		}));
	}

	/// <summary>
	/// Reads the job ids after '='. Each id loads only its "_unique01" animation.
	/// </summary>
	public void GetLoadJobAnimation()
	{
        JobPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.JOB);
        loadAssetCount += JobPathList.Count;
    }

	private IEnumerator LoadJobAnimation()
	{
		int i = 0;
		while (i < JobPathList.Count)
		{
			isJobAnim = false;
			StartCoroutine(LoadJobAnimationCheck(i));
			while (!isJobAnim)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	/// <summary>
	/// Stored under JOB and keyed by the raw id text. LoadSelectJobAnimCheck covers the other
	/// unique numbers separately.
	/// </summary>
	private IEnumerator LoadJobAnimationCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Unique/jo" + int.Parse(JobPathList[count]).Complete(4) + "_unique01_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.JOB))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { JobPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.JOB, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.JOB].ContainsKey(JobPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.JOB].Add(JobPathList[count], asset);
				}
				isJobAnim = true;
			}
		}));
	}

	/// <summary>
	/// Reads the story animation ids after '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadStoryAnimation()
	{
        StoryPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.STORY_ANIMATION);
        loadAssetCount += StoryPathList.Count;
    }

	private IEnumerator LoadStoryAnimation()
	{
		int i = 0;
		while (i < StoryPathList.Count)
		{
			isStoryAnim = false;
			StartCoroutine(LoadStoryAnimationCheck(i));
			while (!isStoryAnim)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadStoryAnimationCheck(int count)
	{
		UnityEngine.Object asset = null;
		// Path "/Character/C_Animation/Story/us" + id + "_ani", stored under STORY_ANIMATION.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Story/us" + int.Parse(StoryPathList[count]).Complete(4) + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.STORY_ANIMATION))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { StoryPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.STORY_ANIMATION, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.STORY_ANIMATION].ContainsKey(StoryPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.STORY_ANIMATION].Add(StoryPathList[count], asset);
				}
				isStoryAnim = true;
			}
		}));
	}

	/// <summary>
	/// Reads the cast animation ids after '='. Their bundle names end in 0001.
	/// </summary>
	public void GetLoadCastInAnimation()
	{
        CastAnimInPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.CAST_IN_ANIMATION);
        loadAssetCount += CastAnimInPathList.Count;
    }

	private IEnumerator LoadCastInAnimation()
	{
		int i = 0;
		while (i < CastAnimInPathList.Count)
		{
			isCastInAnim = false;
			StartCoroutine(LoadCastInAnimationCheck(i));
			while (!isCastInAnim)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadCastInAnimationCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Cast/uc" + int.Parse(CastAnimInPathList[count]).Complete(4) + "0001_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.CAST_IN_ANIMATION))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { CastAnimInPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.CAST_IN_ANIMATION, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.CAST_IN_ANIMATION].ContainsKey(CastAnimInPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.CAST_IN_ANIMATION].Add(CastAnimInPathList[count], asset);
				}
				isCastInAnim = true;
			}
		}));
	}

	/// <summary>
	/// Same ids as the cast-in list but in a separate list. Their bundle names end in 0002.
	/// </summary>
	public void GetLoadCastLoopAnimation()
	{
        CastAnimLoopPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.CAST_LOOP_ANIMATION);
        loadAssetCount += CastAnimLoopPathList.Count;
    }

	private IEnumerator LoadCastLoopAnimation()
	{
		int i = 0;
		while (i < CastAnimLoopPathList.Count)
		{
			isCastLoopAnim = false;
			StartCoroutine(LoadCastLoopAnimationCheck(i));
			while (!isCastLoopAnim)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadCastLoopAnimationCheck(int count)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Cast/uc" + int.Parse(CastAnimLoopPathList[count]).Complete(4) + "0002_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.CAST_LOOP_ANIMATION))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { CastAnimLoopPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.CAST_LOOP_ANIMATION, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.CAST_LOOP_ANIMATION].ContainsKey(CastAnimLoopPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.CAST_LOOP_ANIMATION].Add(CastAnimLoopPathList[count], asset);
				}
				isCastLoopAnim = true;
			}
		}));
	}

	/// <summary>
	/// Reads skill_id and a trailing branch_id list. Only the first list per skill is kept, and
	/// skill_id must come first.
	/// </summary>
	public void PreLoadBranchAnimation()
	{
		int skillId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "skill_id":
					skillId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "branch_id":
					List<int> branchList = new List<int>();
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string branchText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							branchList.Add(branchText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							branchText = string.Empty;
						}
						else
						{
							branchText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					if (!PreLoadBranchAnim.ContainsKey(skillId))
					{
						PreLoadBranchAnim.Add(skillId, branchList);
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	public void GetLoadBranchAnimation()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadBranchAnim)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadBranchAnimation()
	{
		foreach (KeyValuePair<int, List<int>> skill in PreLoadBranchAnim)
		{
			int i = 0;
			while (i < skill.Value.Count)
			{
				isBranchAnim = false;
				StartCoroutine(LoadBranchAnimCheck(skill.Key, skill.Value[i]));
				while (!isBranchAnim)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	/// <summary>
	/// The bundle id joins the skill id and branch id with "_", for example skill 12 and branch 3
	/// formatted as four and two places.
	/// </summary>
	private IEnumerator LoadBranchAnimCheck(int skill_id, int branch_id)
	{
		UnityEngine.Object asset = null;
		string id = skill_id.Complete(4) + "_" + branch_id.Complete(2);
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Attack/ua" + id + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim.ContainsKey(skill_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { branch_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim.Add(skill_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim[skill_id].ContainsKey(branch_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim[skill_id].Add(branch_id, asset);
				}
				isBranchAnim = true;
			}
		}));
	}

	/// <summary>
	/// Reads job_id and a trailing base_id list. Only the first list per job is kept, and job_id
	/// must come first.
	/// </summary>
	public void PreLoadSelectJobAnimation()
	{
		int jobId = 0;
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string paramName = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length && Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != '=')
				{
					paramName += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (paramName)
				{
				case "job_id":
					jobId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "base_id":
					List<int> baseList = new List<int>();
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					string baseText = string.Empty;
					while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
					{
						if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
						{
							baseList.Add(baseText.ToInt32());
							if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
							{
								break;
							}
							baseText = string.Empty;
						}
						else
						{
							baseText += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					if (!PreLoadSelectJobAnim.ContainsKey(jobId))
					{
						PreLoadSelectJobAnim.Add(jobId, baseList);
					}
					break;
				}
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	public void GetLoadSelectJobAnimation()
	{
		foreach (KeyValuePair<int, List<int>> item in PreLoadSelectJobAnim)
		{
			loadAssetCount += item.Value.Count;
		}
	}

	private IEnumerator LoadSelectJobAnimation()
	{
		foreach (KeyValuePair<int, List<int>> job in PreLoadSelectJobAnim)
		{
			int i = 0;
			while (i < job.Value.Count)
			{
				isJobSelectAnim = false;
				StartCoroutine(LoadSelectJobAnimCheck(job.Key, job.Value[i]));
				while (!isJobSelectAnim)
				{
					yield return 0;
				}
				SetLoadedCount();
				i++;
			}
		}
	}

	private IEnumerator LoadSelectJobAnimCheck(int job_id, int base_id)
	{
		UnityEngine.Object asset = null;
		// Path "/Character/C_Animation/Unique/jo" + job id + "_unique" + base id + "_ani", stored
		// in SetJobAnim as job → base.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Animation/Unique/jo" + job_id.Complete(4) + "_unique" + base_id.Complete(2) + "_ani", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.SetJobAnim.ContainsKey(job_id))
				{
					Dictionary<int, UnityEngine.Object> value = new Dictionary<int, UnityEngine.Object> { { base_id, asset } };
					Singleton<AdventureController>.Instance.ctrlData.SetJobAnim.Add(job_id, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[job_id].ContainsKey(base_id))
				{
					Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[job_id].Add(base_id, asset);
				}
				isJobSelectAnim = true;
			}
		}));
	}

	/// <summary>
	/// Queues two fixed background object bundles that do not depend on the scenario text, counted
	/// as two bundle items.
	/// </summary>
	public void GetLoadLibera()
	{
        LiberaPathList.Add("/Image/Ui_bg/Object/bo0008_pre");
        LiberaPathList.Add("/Image/Ui_bg/Object/bo0009_pre");
		loadAssetCount += LiberaPathList.Count;
	}

	private IEnumerator LoadLibera()
	{
		foreach (string path in LiberaPathList)
		{
			isLoadLibera = false;
			StartCoroutine(LoadLiberaCheck(path));
			while (!isLoadLibera)
			{
				yield return 0;
			}
			SetLoadedCount();
		}
	}

	/// <summary>
	/// Appends the object to ctrlData.LiberaObject. Items load one at a time, so the list order
	/// follows LiberaPathList.
	/// </summary>
	private IEnumerator LoadLiberaCheck(string path)
	{
		UnityEngine.Object asset = null;
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine(path, delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				Singleton<AdventureController>.Instance.ctrlData.LiberaObject.Add(asset);
				isLoadLibera = true;
			}
		}));
	}

	/// <summary>
	/// Reads the trap effect ids after '='. Each id is one bundle item.
	/// </summary>
	public void GetLoadTrapEffect()
	{
        TrapPathList.Clear();
        LoadFilePathIds(AdventureData.LoadType.TRAP_EFFECT);
        loadAssetCount += TrapPathList.Count;
    }

	private IEnumerator LoadTrapEffect()
	{
		int i = 0;
		while (i < TrapPathList.Count)
		{
			isTrapLoad = false;
			StartCoroutine(LoadTrapEffectCheck(i));
			while (!isTrapLoad)
			{
				yield return 0;
			}
			SetLoadedCount();
			i++;
		}
	}

	private IEnumerator LoadTrapEffectCheck(int count)
	{
		UnityEngine.Object asset = null;
		// Path "/Character/C_Effect/RangerJobEff/jr" + id + "_eff", stored under TRAP_EFFECT.
		yield return StartCoroutine(Singleton<AdventureController>.Instance.ctrlAsset.LoadAssetBundleCoroutine("/Character/C_Effect/RangerJobEff/jr" + TrapPathList[count].ToInt32().Complete(4) + "_eff", delegate(UnityEngine.Object obj)
		{
			asset = obj;
			if (!(asset == null))
			{
				if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.ContainsKey((int)AdventureData.LoadType.TRAP_EFFECT))
				{
					Dictionary<string, UnityEngine.Object> value = new Dictionary<string, UnityEngine.Object> { { TrapPathList[count], asset } };
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic.Add((int)AdventureData.LoadType.TRAP_EFFECT, value);
				}
				else if (!Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.TRAP_EFFECT].ContainsKey(TrapPathList[count]))
				{
					Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.TRAP_EFFECT].Add(TrapPathList[count], asset);
				}
				isTrapLoad = true;
			}
		}));
	}

	/// <summary>
	/// Collects every double-quoted string from the cursor up to the next ']'. For ["a","b"] it
	/// adds "a" and "b" to the list for the given type. Types without a case here are scanned but
	/// dropped. The cursor ends on the ']'.
	/// </summary>
	private void LoadFilePath(AdventureData.LoadType type)
	{
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				break;
			}
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '"')
			{
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				string text = string.Empty;
				while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
				{
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '"')
					{
						switch (type)
						{
						case AdventureData.LoadType.BG:
							BgPathList.Add(text);
							break;
						case AdventureData.LoadType.CHARA:
							CharaPathList.Add(text);
							break;
						case AdventureData.LoadType.MINI_CHARA:
							MiniCharaPathList.Add(text);
							break;
						case AdventureData.LoadType.EFFECT:
							EffectPathList.Add(text);
							break;
						case AdventureData.LoadType.ENEMY_CHARA:
							EnemyCharaPathList.Add(text);
							break;
						case AdventureData.LoadType.SKILL:
							SkillPathList.Add(text);
							break;
						case AdventureData.LoadType.ENEMY_SKILL:
							EnemySkillPathList.Add(text);
							break;
						case AdventureData.LoadType.ANIMATION:
							AnimationPathList.Add(text);
							break;
						case AdventureData.LoadType.BGM:
							BGMPathList.Add(text);
							break;
						case AdventureData.LoadType.MOVIE:
							// Movie names have the substring "ios" replaced by "and" before they
							// are stored.
							text = text.Replace("ios", "and");
							MoviePathList.Add(text);
							break;
						case AdventureData.LoadType.SE:
							SePathList.Add(text);
							break;
						}
						// Leaves the cursor on the closing quote. The outer increment then steps
						// past it, so the next item's opening quote is found fresh.
						break;
					}
					text += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// Skips to the first '=' and then splits the text up to ']' on commas. "bg=3,12]" adds "3" and
	/// "12". The cursor ends on the ']'. VOICE and ENEMY_VOICE items are converted to int, and
	/// types without a case are dropped.
	/// </summary>
	private void LoadFilePathIds(AdventureData.LoadType type)
	{
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
			{
				break;
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		// Steps past the '='. If no '=' was found, the cursor is already at the end of the text,
		// and the loop below does not run.
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		string text = string.Empty;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',' || Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
			{
				switch (type)
				{
				case AdventureData.LoadType.BG:
					BgPathList.Add(text);
					break;
				case AdventureData.LoadType.CHARA:
					CharaPathList.Add(text);
					break;
				case AdventureData.LoadType.MINI_CHARA:
					MiniCharaPathList.Add(text);
					break;
				case AdventureData.LoadType.EFFECT:
					EffectPathList.Add(text);
					break;
				case AdventureData.LoadType.ENEMY_CHARA:
					EnemyCharaPathList.Add(text);
					break;
				case AdventureData.LoadType.SKILL:
					SkillPathList.Add(text);
					break;
				case AdventureData.LoadType.ENEMY_SKILL:
					EnemySkillPathList.Add(text);
					break;
				case AdventureData.LoadType.ANIMATION:
					AnimationPathList.Add(text);
					break;
				case AdventureData.LoadType.ENEMY_ANIMATION:
					EAnimationPathList.Add(text);
					break;
				case AdventureData.LoadType.JOB:
					JobPathList.Add(text);
					break;
				case AdventureData.LoadType.STORY_ANIMATION:
					StoryPathList.Add(text);
					break;
				case AdventureData.LoadType.FEELING_EFFECT:
					FeelingEffectPathList.Add(text);
					break;
				case AdventureData.LoadType.VOICE:
					VoicePathList.Add(text.ToInt32());
					break;
				case AdventureData.LoadType.ENEMY_VOICE:
					EnemyVoicePathList.Add(text.ToInt32());
					break;
				case AdventureData.LoadType.CAST_IN_ANIMATION:
					CastAnimInPathList.Add(text);
					break;
				case AdventureData.LoadType.CAST_LOOP_ANIMATION:
					CastAnimLoopPathList.Add(text);
					break;
				case AdventureData.LoadType.WEAPON:
					WeaponPathList.Add(text);
					break;
				case AdventureData.LoadType.TRAP_EFFECT:
					TrapPathList.Add(text);
					break;
				}
				if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
				{
					break;
				}
				text = string.Empty;
			}
			else
			{
				text += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
			}
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
	}

	/// <summary>
	/// Stops any running waiter before starting a new one, so only one completion loop runs. The
	/// string overloads are used because StopCoroutine(string) matches only coroutines started by
	/// name.
	/// </summary>
	public void WaitLoadComplete()
	{
		StopCoroutine("WaitLoadCompleteCoroutine");
		StartCoroutine("WaitLoadCompleteCoroutine");
	}

	/// <summary>
	/// Every GetLoad* and PreLoad* call must come before this starts, because loadCount is fixed
	/// from the planned counts here.
	/// </summary>
	public IEnumerator WaitLoadCompleteCoroutine()
	{
		loadCompCount = 0;
		Singleton<AdventureController>.Instance.ctrlData.AllLoadProgress = 0f;
		loadCount = loadAssetCount + loadCpkCount;
		StopCoroutine("AllLoadCoroutine");
		StartCoroutine("AllLoadCoroutine");
		// Polls once per frame until all planned items are counted, or until a logo return is
		// requested.
		while (!Singleton<AdventureController>.Instance.ctrlAsset.isReturnLogo)
		{
			// Pauses while a failure is being handled; the progress bar is left unchanged during
			// the pause.
			while (Singleton<AdventureController>.Instance.ctrlAsset.isError)
			{
				yield return 0;
			}
			// Adds up the partial progress of the CRI installs still in flight, as fractions
			// between 0 and 1.
			foreach (KeyValuePair<string, float> cpkProgress in Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress)
			{
				Singleton<AdventureController>.Instance.ctrlData.AllLoadProgress += cpkProgress.Value;
			}
			if (!Singleton<AdventureController>.Instance.ctrlData.isNotActiveLoader)
			{
				// Progress is (finished + partial) / planned. With loadCount 10, six items
				// finished and two installs at 0.5 and 0.25, the bar shows (6 + 0.75) / 10 =
				// 0.675.
				Singleton<GameUIManager>.Instance.ctrlLoading.SetLoadingMediumPopupView(((float)loadCompCount + Singleton<AdventureController>.Instance.ctrlData.AllLoadProgress) / (float)loadCount);
			}
			// Cleared every frame so the next pass sums the current fractions instead of adding to
			// the old total.
			Singleton<AdventureController>.Instance.ctrlData.AllLoadProgress = 0f;
			if (loadCount == loadCompCount)
			{
				break;
			}
			yield return 0;
		}
		// LoadComplete becomes true three frames after the counts match, and not at all if a logo
		// return was requested in the meantime.
		yield return 0;
		yield return 0;
		yield return 0;
		if (!Singleton<AdventureController>.Instance.ctrlAsset.isReturnLogo)
		{
			LoadComplete = true;
		}
	}

	/// <summary>
	/// Starts every bundle loader at once, then waits until all bundle items are counted before
	/// starting the CRI loaders. With loadAssetCount 20 and loadCpkCount 5, sound and movies start
	/// when loadCompCount reaches 20, and loading completes at 25.
	/// </summary>
	private IEnumerator AllLoadCoroutine()
	{
		StartCoroutine("LoadBg");
		StartCoroutine("LoadChara");
		StartCoroutine("LoadCharaAlpha");
		StartCoroutine("LoadCharaMaterial");
		StartCoroutine("LoadCharaEmotion");
		StartCoroutine("LoadCharaEmotionAlpha");
		StartCoroutine("LoadMiniChara");
		StartCoroutine("LoadEnemyChara");
		StartCoroutine("LoadEffect");
		StartCoroutine("LoadUniqEffect");
		StartCoroutine("LoadSkill");
		StartCoroutine("LoadEnemySkill");
		StartCoroutine("LoadAnimation");
		StartCoroutine("LoadEnemyAnimation");
		StartCoroutine("LoadJobAnimation");
		StartCoroutine("LoadStoryAnimation");
		StartCoroutine("LoadFeelingEffect");
		StartCoroutine("LoadMiniEmotion");
		StartCoroutine("LoadMiniEmotionEffect");
		StartCoroutine("LoadCastInAnimation");
		StartCoroutine("LoadCastLoopAnimation");
		StartCoroutine("LoadWeapon");
		StartCoroutine("LoadBranchAnimation");
		StartCoroutine("LoadSelectJobAnimation");
		StartCoroutine("LoadTrapEffect");
		StartCoroutine("LoadLibera");
		// This barrier holds only because no CRI item can be counted before this point, so
		// loadCompCount equals loadAssetCount exactly when every bundle is done.
		while (true)
		{
			if (loadAssetCount == loadCompCount)
			{
				break;
			}
			yield return 0;
		}
		// The CRI loaders run in parallel with each other; each one still handles its own items
		// one at a time.
		StartCoroutine("LoadMovie");
		StartCoroutine("LoadSkillSeOrigin");
		StartCoroutine("LoadEnemyVoiceOrigin");
		StartCoroutine("LoadVoice");
		StartCoroutine("LoadEnemyVoice");
		StartCoroutine("LoadSe");
		StartCoroutine("LoadBGM");
	}

	/// <summary>
	/// Called once per finished item by every loader. When the user's Tutorial value is 4, 20 or
	/// 29, it also forwards the count to BattleMasterDataManager.
	/// </summary>
	private void SetLoadedCount()
	{
		loadCompCount++;
		if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
		{
			Singleton<Battle.BattleMasterDataManager>.Instance.AddLoadedCount();
		}
	}

	/// <summary>
	/// Hands the current finished count to BattleMasterDataManager under the same Tutorial
	/// condition. ReStartLoad calls this before WaitLoadComplete zeroes loadCompCount, so the value
	/// passed is the count reached before the failure.
	/// </summary>
	public void ResetLoadedCount()
	{
		if (Singleton<GameDataManager>.Instance.userData.Tutorial == 4 || Singleton<GameDataManager>.Instance.userData.Tutorial == 20 || Singleton<GameDataManager>.Instance.userData.Tutorial == 29)
		{
			Singleton<Battle.BattleMasterDataManager>.Instance.ResetLoadedCount(loadCompCount);
		}
	}

	/// <summary>
	/// The planned total of bundle and CRI items, the same sum that becomes loadCount.
	/// </summary>
	public int GetLoadingCount()
	{
		return loadAssetCount + loadCpkCount;
	}

	/// <summary>
	/// Error path shared by every CRI failure: halt everything, mark the error, clear progress,
	/// then cancel and empty the install, bind and sheet queues, and unload the partly loaded
	/// sheets so that a restart starts clean.
	/// </summary>
	private void CriCancelLoad()
	{
		// Stops every coroutine started on this component, including all loaders and the
		// completion waiter.
		StopAllCoroutines();
		// isError blocks further failure popups in LoadMovieCheck. isEnd is set to false so that
		// the checks waiting on it hold until a popup callback runs.
		Singleton<AdventureController>.Instance.ctrlAsset.isError = true;
		Singleton<AdventureController>.Instance.ctrlAsset.isEnd = false;
		Singleton<AdventureController>.Instance.ctrlData.CpkLoadProgress.Clear();
		// Each queue is cancelled before it is cleared, so requests in flight are stopped as well
		// as dropped.
		Singleton<CriInstallQueue>.Instance.CancelAll();
		Singleton<CriInstallQueue>.Instance.ClearAll();
		Singleton<CriBindQueue>.Instance.CancelAll();
		Singleton<CriBindQueue>.Instance.ClearAll();
		Singleton<CriSheetQueue>.Instance.CancelAll();
		Singleton<CriSheetQueue>.Instance.ClearAll();
		Singleton<CriInstallManager>.Instance.ClearDownloadingDic();
		Singleton<CriSoundInstaller>.Instance.ClearBindCache();
		// Unloads the sound effect sheets and both root sheets, so a restart loads them again from
		// the beginning.
		Singleton<CriSoundLoader>.Instance.UnloadSE();
		Singleton<CriSoundLoader>.Instance.UnloadSkillRootSE();
		Singleton<CriSoundLoader>.Instance.UnloadEnemyVoiceRootSE();
	}

	/// <summary>
	/// Clears the error, releases any wait on isEnd, passes the old count to the battle manager,
	/// and reruns the whole load. Loaders start again from their first item, and the ContainsKey
	/// guards skip objects that are already stored.
	/// </summary>
	private void ReStartLoad()
	{
		Singleton<AdventureController>.Instance.ctrlAsset.isError = false;
		Singleton<AdventureController>.Instance.ctrlAsset.isEnd = true;
		ResetLoadedCount();
		WaitLoadComplete();
	}

	/// <summary>
	/// Starts the scene change back to the logo. isReturnLogo makes a running
	/// WaitLoadCompleteCoroutine exit without setting LoadComplete, and isEnd releases the checks
	/// waiting on it.
	/// </summary>
	private void ReturnLogo()
	{
		StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
		Singleton<AdventureController>.Instance.ctrlAsset.isEnd = true;
		Singleton<AdventureController>.Instance.ctrlAsset.isReturnLogo = true;
	}
}
