/*
 * Coroutines that load map, area icon, background texture and mini unit assets and hand each
 * result to a callback. Each load through NetworkManager polls its response every frame until it
 * is done. On success the asset is instantiated or cast inside the using block and passed on. On
 * an error, or when the first-load timeout flag is set, pending asset bundle loads are cancelled.
 * A timeout then shows a popup that retries the same load or returns to the logo, and the
 * coroutine ends after the choice. Other errors end without calling the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoloAssetBundleController : Singleton<SoloAssetBundleController>
{
	public IEnumerator AssetLoadBG(int path,System.Action<GameObject> callback)
    {
        string filename = path.Complete(4);
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Map/Map_Bg/wm" + filename + "_bg_pre"))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            // isFristLoadTimeout sends the load down the failure path even when the response has
            // no error.
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                        {
                            // The retry runs as a new coroutine on this singleton. A caller
                            // yielding on this coroutine therefore resumes after the choice, and
                            // the callback arrives later from the retry.
                            StartCoroutine(AssetLoadBG(path, callback));
                            isEnd = true;
                        }, () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        }
                    );
                    // Keeps this coroutine waiting until one of the popup handlers has run.
                    while (!isEnd)
                    {
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
				// Instantiated while the response is still open, before the using block disposes
				// it.
				GameObject go = (GameObject)Object.Instantiate(res.AssetBundle);
                callback(go);
            }
        }
    }

    /// <summary>
    /// Same flow as AssetLoadBG, with the position bundle for the id.
    /// </summary>
    public IEnumerator AssetLoadBGPosition(int path, System.Action<GameObject> callback)
    {
        string filename = path.Complete(4);
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Map/Map_Position/wm" + filename + "_position_pre"))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                        {
                            StartCoroutine(AssetLoadBGPosition(path, callback));
                            isEnd = true;
                        }, () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        }
                    );
                    while (!isEnd)
                    {
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
				GameObject go = (GameObject)Object.Instantiate(res.AssetBundle);
                callback(go);
            }
        }
    }

    /// <summary>
    /// Same flow, but path is inserted unformatted after "wl0" and true is passed as the loader's
    /// second argument.
    /// </summary>
    public IEnumerator AssetLoadArea(string path, System.Action<GameObject> callback)
    {
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Map/Map_Icon/wl0" + path + "_pre", true))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                        {
                            StartCoroutine(AssetLoadArea(path, callback));
                            isEnd = true;
                        }, () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        }
                    );
                    while (!isEnd)
                    {
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
                GameObject go = (GameObject)Object.Instantiate(res.AssetBundle);
                callback(go);
            }
        }
    }

    public IEnumerator AssetLoadMiniUnit(int id, int skin_id, System.Action<UnitAndWeapon> callback)
    {
        UnitAssetPath unitAsset = new UnitAssetPath(id, skin_id);

        // If the unit's first main weapon id is nonzero, the weapon_id of that user weapon record
        // is passed; otherwise 0 is passed.
        UnitAndWeapon unit = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndWeapon(unitAsset, Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(id).main_weapon_ids[0] != 0 ? Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(id).main_weapon_ids[0]].weapon_id : 0);
        while (!unit.IsDone)
        {
            yield return 0;
        }
        // A timeout gives the callback null instead of offering a retry popup.
        if (unit == null || unit.IsTimeout)
        {
            callback(null);
            yield break;
        }
        else
        {
            callback(unit);
        }
    }

    public IEnumerator AssetLoadBgUnit(System.Action<Texture2D> callback)
    {
        string filename = "bu0005_tex";
        if (!Singleton<SoloManager>.Instance.IsTutorial())
        {
            filename = "bu0002_tex";
        }
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/" + filename))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ", () =>
                        {
                            // Retries with the same callback in a new coroutine.
                            StartCoroutine(AssetLoadBgUnit(callback));
                            isEnd = true;
                        }, () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        }
                    );
                    while (!isEnd)
                    {
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
				// The as cast yields null when the loaded object is not a Texture2D, and the
				// callback then receives null.
				Texture2D tex = res.AssetBundle as Texture2D;
                callback(tex);
            }
        }
    }
}
