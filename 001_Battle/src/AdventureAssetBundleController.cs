/*
 * Coroutines that fetch individual asset bundles through NetworkManager.LoadAssetBundle, building
 * each bundle path from a folder, an id formatted with Complete, and a fixed suffix. Each one
 * polls the response once per frame until it finishes, then hands the bundle, or null, to the
 * caller's callback. The scenario, mini-character, enemy and generic loaders also share the
 * isError, isEnd and isReturnLogo flags. On a failure or timeout those loaders cancel pending
 * AssetBundleManager loads, clear its check list, and may show a timeout popup. The popup offers
 * either a retry through the sibling AdventureLoadController or a return to the logo scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Adventure;
using UnityEngine;
using UnityEngine.UI;

public class AdventureAssetBundleController : MonoBehaviour
{
	/// <summary>
	/// Sibling AdventureLoadController on the same GameObject. It is looked up lazily at the start
	/// of the mini-character, enemy and generic loaders, and is used only in their error paths to
	/// stop its coroutines and to restart loading after a retry.
	/// </summary>
	AdventureLoadController CtrlLoad;
	/// <summary>
	/// Set when a guarded load fails. While it is true, AssetLoadMiniChara, AssetLoadEnemy and
	/// LoadAssetBundleCoroutine return at once without calling back. It is cleared by the popup's
	/// retry action, by Retry, or by a successful LoadAssetBundleCoroutine.
	/// </summary>
	public bool isError;
	/// <summary>
	/// Forced to false just before a timeout popup is shown. Either popup choice sets it back to
	/// true, so it reads false while the player has not yet answered.
	/// </summary>
	public bool isEnd;
	/// <summary>
	/// Becomes true only when the player picks the popup action that starts
	/// GameSceneManager.GoBackLogo.
	/// </summary>
	public bool isReturnLogo;
	/// <summary>
	/// Width handed to Complete when turning numeric ids into the fragments used in bundle paths.
	/// </summary>
	int splitCount = 4;

	/// <summary>
	/// アセットバンドルのロード
	/// </summary>
	/// <returns>The asset bundle coroutine.</returns>
	/// <param name="path">Path.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator AssetLoadScenario (string path, Action<TextAsset> callback)
	{
		// This loader and LoadAssetBundleCoroutine pass false as the second argument and also
		// watch isTimeout. Every other loader here passes true and waits on IsDone alone.
		using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Adventure/Scenario/" + path, false)) {
			// Leaving on either IsDone or isTimeout means a stalled request still reaches the
			// error handling below instead of waiting forever.
			while (!res.IsDone && !res.isTimeout) {
				yield return 0;
			}
			// The Config isFristLoadTimeout flag sends control down the error path even when the
			// response itself reported no error.
			if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout) {
				isError = true;
				Singleton<AssetBundleManager>.Instance.CancelLoad ();
				Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear ();
				// A popup appears only for a timeout. A plain error just leaves isError set, and
				// the callback is never invoked.
				if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout) {
					isEnd = false;
					// The first action clears isError and restarts this same coroutine with the
					// original path and callback. The second action starts the return to the logo
					// scene instead.
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup ("いいえ",
						() => { isError = false; isEnd = true; StartCoroutine (AssetLoadScenario (path, callback)); },
						() => { StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ()); isEnd = true; isReturnLogo = true; }
					);
				}
			} else {
				if (isError) {}
				else {
					// This is a direct cast, so an asset of any other type raises
					// InvalidCastException here rather than passing null to the caller.
					callback ((TextAsset)res.AssetBundle);
				}
			}
		}
	}

    // ADV背景読み込み
    public IEnumerator AssetLoadBg(string path, Action<UnityEngine.Object> callback)
	{
		// The string id is converted with the ToInt32 extension and reformatted with Complete
		// before being spliced between the bb prefix and the _pre suffix.
		path = path.ToInt32 ().Complete (splitCount);

		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Battle_bg/bb" + path + "_pre", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}

            // When the bundle is missing the callback receives null, so callers must handle a null
            // object rather than wait for a second call.
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
	}

	// ADV BGMロード
	public IEnumerator AssetLoadBgm(string path, Action<UnityEngine.Object> callback)
	{
		// The BGM, SE and voice loaders request the same folder with the same suffix. Only the
		// path argument tells their bundles apart.
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Proto/Stage/" + path + "_p", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
			else {
				callback(null);
			}
		}
	}

    // ADV SEロード
    public IEnumerator AssetLoadSe(string path, Action<UnityEngine.Object> callback)
    {
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Proto/Stage/" + path + "_p", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
    }

    // ADV ボイスロード
    public IEnumerator AssetLoadVoice(string path, Action<UnityEngine.Object> callback)
    {
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Proto/Stage/" + path + "_p", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
    }

    // 立ち絵 上半身ロード
    public IEnumerator AssetLoadChara(string path, Action<UnityEngine.Object> callback)
	{
		// Int32.Parse throws FormatException on a non-numeric path before any request is made.
		path = Int32.Parse (path).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/illust/UpperBody_1024/un" + path + "_up_c_tex", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
	}

	// 感情エフェクトロード
	public IEnumerator AssetLoadFeelingEffect(string path, Action<UnityEngine.Object> callback)
	{
		path = Int32.Parse (path).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Adventure/Emotion_eff/ee" + path + "_pre", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm != null && nm.AssetBundle != null)
			{
				callback(nm.AssetBundle);
			}
			else
			{
				callback(null);
			}
		}
	}

    // 立ち絵 アルファロード
    public IEnumerator AssetLoadCharaAlpha(string path, Action<UnityEngine.Object> callback)
	{
		path = Int32.Parse (path).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/illust/UpperBody_1024/un" + path + "_up_a_tex", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
    }

    // （感情なし）別配布立ち絵マテリアルロード
    public IEnumerator AssetLoadCharaMatrial(string path, Action<UnityEngine.Object> callback)
	{
		path = Int32.Parse (path).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Adventure/illust_material/un" + path + "_m", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
            if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else
            {
                callback(null);
            }
        }
    }

    // 感情表現立ち絵ロード
    public IEnumerator AssetLoadEmotionChara(string id, string emo_id, Action<UnityEngine.Object> callback)
	{
		id = Int32.Parse (id).Complete (splitCount);
		// The emotion id is formatted with a literal 4 here, whereas the alpha loader below uses
		// splitCount. With splitCount at 4, both produce the same width.
		emo_id = Int32.Parse (emo_id).Complete (4);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Adventure/illust_emotion/un" + id + "_em" + emo_id + "_c_tex", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm != null && nm.AssetBundle != null)
            {
                callback(nm.AssetBundle);
            }
            else {
                callback(null);
            }
        }
    }

    // 感情表現立ち絵アルファロード
    public IEnumerator AssetLoadEmotionCharaAlpha(string id, string emo_id, Action<UnityEngine.Object> callback)
	{
		id = Int32.Parse (id).Complete (splitCount);
		emo_id = Int32.Parse (emo_id).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Adventure/illust_emotion/un" + id + "_em" + emo_id + "_a_tex", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm != null && nm.AssetBundle != null) {
				callback(nm.AssetBundle);
			}
			else {
				callback(null);
			}
		}
	}

	// ミニキャラ
	public IEnumerator AssetLoadMiniChara (int id, int skin_id, List<int> idList, Action<UnitBundle> callback)
	{
		// Resolved lazily because the timeout handling below needs the controller to stop its
		// coroutines and to restart loading.
		if (CtrlLoad == null) {
			CtrlLoad = this.gameObject.GetComponent<AdventureLoadController> ();
		}
		// If another load has already failed, this one does not start, and the callback is never
		// invoked.
		if (isError) {
			yield break;
		}

		UnitAssetPath unitAsset = new UnitAssetPath (id, skin_id);
		// UnitLoader returns a UnitBundle handle that fills in over time, so completion is polled
		// rather than awaited.
		UnitBundle unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnim (unitAsset, idList);
		while (!unit.IsDone) {
			yield return 0;
		}
		// Checked again after waiting, because a sibling coroutine may have failed and set the
		// flag in the meantime.
		if (isError) {
			yield break;
		}
		// On timeout, coroutines are stopped on this component, on AdventureLoadController and on
		// UnitLoader, so sibling loads halt too. The retry action resets the loaded count and
		// calls WaitLoadComplete rather than restarting just this unit load.
		if (unit.IsTimeout) {
			isError = true;
			Singleton<AssetBundleManager>.Instance.CancelLoad();
			Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
			StopAllCoroutines ();
			CtrlLoad.StopAllCoroutines ();
			Singleton<UnitLoader>.Instance.StopAllCoroutines ();
			isEnd = false;
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup ("いいえ",
				() => { isError = false; isEnd = true; Singleton<AssetBundleManager>.Instance.CancelLoad();Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear(); CtrlLoad.ResetLoadedCount (); CtrlLoad.WaitLoadComplete (); },
				() => { StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ()); isEnd = true; isReturnLogo = true; }
			);
			// The caller receives null right away, without waiting for the player's popup choice.
			callback (null);
			yield break;
		}
		callback (unit);
	}

	// 敵キャラ
	public IEnumerator AssetLoadEnemy (int id, List<int> idList, Action<UnitBundle> callback)
	{
		if (CtrlLoad == null) {
			CtrlLoad = this.gameObject.GetComponent<AdventureLoadController> ();
		}
		if (isError) {
			yield break;
		}
		// Follows the same flow as AssetLoadMiniChara, but enemies are loaded by id alone through
		// LoadMonsterSpecificAnim2.
		UnitBundle unit = Singleton<UnitLoader>.Instance.LoadMonsterSpecificAnim2 (id, idList);
		while (!unit.IsDone) {
			yield return 0;
		}
		if (isError) {
			yield break;
		}
		if (unit.IsTimeout) {
			isError = true;
			Singleton<AssetBundleManager>.Instance.CancelLoad();
			Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
			StopAllCoroutines ();
			CtrlLoad.StopAllCoroutines ();
			Singleton<UnitLoader>.Instance.StopAllCoroutines ();
			isEnd = false;
			Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup ("いいえ",
				() => { isError = false; isEnd = true; Singleton<AssetBundleManager>.Instance.CancelLoad();Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear(); CtrlLoad.ResetLoadedCount (); CtrlLoad.WaitLoadComplete (); },
				() => { StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ()); isEnd = true; isReturnLogo = true; }
			);
			callback (null);
			yield break;
		}
		callback (unit);
	}

	/// <summary>
	/// ミニキャラ感情画像のロード
	/// </summary>
	/// <returns>The asset bundle coroutine.</returns>
	/// <param name="unit_id">Unit id.</param>
	/// <param name="emo_id">Emotion id.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator AssetLoadMiniEmoton (Int32 unit_id, int emo_id, Action<UnityEngine.Object> callback)
	{
		string id = Convert.ToInt32(emo_id).Complete (splitCount);
		// A gender value of 1 in the unit master data maps to m, and any other value maps to f.
		string gender = CacheManager.UnitMasterData [unit_id.ToString ()].gender == 1 ? "m" : "f";
		string job = CacheManager.UnitMasterData [unit_id.ToString ()].job_id.Complete (2);

		// The emotion id decides which parts of the name stay unit-specific. For emo_id 1, both
		// gender and job are kept. For 2, gender becomes c and job is kept. For 3 or 4, gender is
		// kept and job becomes 00. For anything else, such as 5, the name uses c and 00.
		if (emo_id != 1 && emo_id != 3 && emo_id != 4) {
			gender = "c";
		}
		if (emo_id != 1 && emo_id != 2) {
			job = "00";
		}
		string fileName = "/Character/C_Animation/Emotion/ue" + id + gender + job +  "_ani";

		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle (fileName, true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	// エフェクト
	public IEnumerator AssetLoadEffect (string type, string path, Action<UnityEngine.Object> callback)
	{
		path = path.ToInt32 ().Complete (splitCount);
		string fileName = string.Empty;
		// The type string picks the folder, prefix and suffix; for example, type "4" builds a path
		// under Effect/Battle/Hit with the he prefix. Any type outside 0 to 6 leaves fileName
		// empty, and the request is still issued with that empty name.
		if (type == "0") {
			fileName = "/Character/C_Effect/Attack/ua" + path + "_eff";
		} else if (type == "1") {
			fileName = "/Monster/M_Effect/Attack/ma" + path + "_eff";
		} else if (type == "2") {
			fileName = "/Effect/Battlle/States/sa" + path + "_in_eff";
		} else if (type == "3") {
			fileName = "/Effect/Battlle/States/sa" + path + "_loop_eff";
		} else if (type == "4") {
			fileName = "/Effect/Battle/Hit/he" + path + "_eff";
		} else if (type == "5") {
			fileName = "/Effect/Battle/Other/ce" + path + "_eff";
		} else if (type == "6") {
			fileName = "/Adventure/Adventure_eff/ae" + path + "_pre";
		}

		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle (fileName, true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	//敵エフェクトのロード
	public IEnumerator AssetLoadEnemyEffect (int unit_id, int anim_id, Action<UnityEngine.Object> callback)
	{
		// The two formatted ids are joined directly, with no separator between them, to form the
		// name after the ma prefix.
		string path = Convert.ToInt32(unit_id).Complete (splitCount) + Convert.ToInt32(anim_id).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Monster/M_Effect/Attack/ma" + path + "_eff", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	#region ユニークエフェクト
	public IEnumerator AssetLoadUniqEffect(AdventureData.LoadType loadType, int id, int act_id, Action<UnityEngine.Object> callback)
	{
		string path = Convert.ToInt32(id).Complete (splitCount);
		string fileName = string.Empty;
		// Mini characters format act_id with width 2 and use the unique-effect folder. Every other
		// load type formats act_id with splitCount and uses the monster effect folder.
		if (loadType == AdventureData.LoadType.MINI_CHARA) {
			string path2 = Convert.ToInt32(act_id).Complete (2);
			fileName = "/Character/C_Effect/Unique/jo" + path + "_unique" + path2 + "_eff";
		} else {
			string path2 = Convert.ToInt32(act_id).Complete (splitCount);
			fileName = "/Monster/M_Effect/0001/mo" + path + "_ba" + path2 + "_eff";
		}
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle (fileName, true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}
	#endregion

	#region スキル
	public IEnumerator AssetLoadSkill(string path, Action<UnityEngine.Object> callback)
	{
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Proto/Character/999_sordman01_p", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}
	#endregion

	#region 敵スキル
	public IEnumerator AssetLoadEnemySkill(string path, Action<UnityEngine.Object> callback)
	{
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/ProtoCharacter/999_sordman01_p", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}
	#endregion

	#region アニメーションロード
	//アニメロード(スキル)
	public IEnumerator AssetLoadAnimation(string path, Action<UnityEngine.Object> callback)
	{
		// The skill id is parsed and formatted to select the attack animation bundle named with
		// the ua prefix and the _ani suffix.
		path = Int32.Parse (path).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Character/C_Animation/Attack/ua" + path + "_ani", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	// 敵アニメロード(スキル)
	public IEnumerator AssetLoadEnemyAnimation(int unit_id, int anim_id, Action<UnityEngine.Object> callback)
	{
		// The name is built the same way as in AssetLoadEnemyEffect, but it points into the
		// monster animation folder instead of the effect folder.
		string path = Convert.ToInt32(unit_id).Complete (splitCount) + Convert.ToInt32(anim_id).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Monster/M_Animation/Attack/ma" + path + "_ani", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	//アニメロード(ジョブアニメ)
	public IEnumerator AssetLoadJobAnim (string id, Action<UnityEngine.Object> callback)
	{
		// Always requests the unique01 animation for the given job id. No other unique index can
		// be chosen here.
		id = Int32.Parse (id).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Character/C_Animation/Unique/jo" + id + "_unique01_ani", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}

	//アニメロード(ストーリー演出)
	public IEnumerator AssetLoadStoryAnim(string id , Action<UnityEngine.Object> callback)
	{
		// The story animation id is formatted like the other numeric ids and placed between the us
		// prefix and the _ani suffix.
		id = Int32.Parse (id).Complete (splitCount);
		using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle ("/Character/C_Animation/Story/us" + id + "_ani", true)) {
			while (!nm.IsDone) {
				yield return 0;
			}
			if (nm == null || nm.AssetBundle == null) {
				callback (null);
			} else {
				callback (nm.AssetBundle);
			}
		}
	}
	#endregion

	/// <summary>
	/// Takes a complete bundle path, unlike the other loaders, and is the only one here that
	/// reports loading progress.
	/// </summary>
	public IEnumerator LoadAssetBundleCoroutine(string path, Action<UnityEngine.Object> callback)
	{
		if (CtrlLoad == null) {
			CtrlLoad = this.gameObject.GetComponent<AdventureLoadController> ();
		}
		if (isError) {
			yield break;
		}
		using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, false)) {
			while (!res.IsDone && !res.isTimeout) {
				// Each waiting frame adds both progress values onto AllLoadProgress instead of
				// assigning them. The total therefore keeps growing for as long as the request is
				// pending.
				Singleton<AdventureController> .Instance.ctrlData.AllLoadProgress += res.progress;
				Singleton<AdventureController> .Instance.ctrlData.AllLoadProgress += res.commonProgress;
				yield return 0;
			}
			// Checked again after waiting, in case a sibling load failed while this request was
			// pending.
			if (isError) {
				yield break;
			}
			// Follows the same rule as the scenario loader: an explicit error or the Config
			// first-load timeout flag triggers cancellation and stops the related coroutines.
			if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout) {
				isError = true;
				Singleton<AssetBundleManager>.Instance.CancelLoad();
				Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear();
				StopAllCoroutines ();
				CtrlLoad.StopAllCoroutines ();
				Singleton<UnitLoader>.Instance.StopAllCoroutines ();

				if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout) {
					isEnd = false;
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup ("いいえ",
						() => { isError = false; isEnd = true; Singleton<AssetBundleManager>.Instance.CancelLoad();Singleton<AssetBundleManager>.Instance.AssetBundlesListCheck.Clear(); CtrlLoad.ResetLoadedCount (); CtrlLoad.WaitLoadComplete (); },
						() => { StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ()); isEnd = true; isReturnLogo = true; }
					);
				}

				// Any failure passes null to the callback. A timeout additionally shows the
				// retry-or-logo popup first.
				callback (null);
			} else {
				// A successful load clears isError, which lets later guarded loads run again.
				isError = false;
				callback (res.AssetBundle as UnityEngine.Object);
			}
		}
	}

	/// <summary>
	/// Clears the error flag first. Otherwise the guard at the top of LoadAssetBundleCoroutine
	/// would end the restarted load immediately.
	/// </summary>
	void Retry (string path, Action<UnityEngine.Object> callback)
	{
		isError = false;
		StartCoroutine (LoadAssetBundleCoroutine(path,callback));
	}
}
