/*
 * Manages a single loading overlay held in LoadingWindow. The Make methods instantiate a small
 * connecting or loading prefab, or a medium loading prefab, fit it to its parent and disable the
 * back button. DestroyLoadingWindow removes the overlay and re-enables the back button. The
 * remaining methods forward progress and per-user loading state to the window's
 * LoadingMediumController.
 */
using UnityEngine;
using System;
using UniRx;
using UnityEngine.UI;
using Battle;

public class LoadingController : MonoBehaviourCustom
{
    /// <summary>
    /// ロード画像で多いサイズ
    /// </summary>
    public enum LOAD_UI_SIZE
    {
        L32x32,
        L48x48,
        L48x48BC,
        L64x64,
        L64x64B256x512,
        L64x64B512x512,
        L128x128,
        L128x128B1136x1136
    }

    /// <summary>
    /// Selects the prefab: Connect uses ConnectingSmall, Load uses LoadingSmall, and None creates
    /// nothing.
    /// </summary>
    public enum LoadType
    {
        None,
        Connect,
        Load
    }

    /// <summary>
    /// Only one window exists at a time; each Make method returns without effect while this is set.
    /// </summary>
    private GameObject LoadingWindow;
    //PrefabのリストRaidから抜き出して使うリソース参照がキモいからリスト化
    public UnityEngine.Object[] loadPrefabs;

    public void MakeSmallLoadingWindow(LoadType type = LoadType.Connect)
    {
        if (LoadingWindow != null)
            return;

        RectTransform rect = new RectTransform();
        switch (type)
        {
            case LoadType.Connect:
                LoadingWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ConnectingSmall"));
                rect = LoadingWindow.GetComponent<RectTransform>();
                //戦闘関連だと座標系が全く異なるのでその場合は戦闘のポップアップを使う
                rect.SetParent(Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Battle ? Singleton<BattleUIController>.Instance.GetRetryPopUpParent() : Singleton<GameUIManager>.Instance.Canvas.transform);
                // Taking the menu's sibling index inserts the window just before the menu when
                // they share a parent. The menu then still renders above it, while a scene-fade
                // overlay moved earlier stays behind it.
                if (Singleton<GameUIManager>.Instance.isSceneFadeing)
                {
                    int siblingIndex = SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.transform.GetSiblingIndex();
                    LoadingWindow.transform.SetSiblingIndex(siblingIndex);
                }
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;
                rect.sizeDelta = Vector2.zero;
                break;
            case LoadType.Load:
                LoadingWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LoadingSmall"));
                rect = LoadingWindow.GetComponent<RectTransform>();
                rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                if (Singleton<GameUIManager>.Instance.isSceneFadeing)
                {
                    int siblingIndex = SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.transform.GetSiblingIndex();
                    LoadingWindow.transform.SetSiblingIndex(siblingIndex);
                }
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;
                rect.sizeDelta = Vector2.zero;
                break;
            default:
                break;
        }
        // Runs for every type, including None, which creates no window.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
    }

    /// <summary>
    /// Same as MakeSmallLoadingWindow, but the window is parented under the given object for both
    /// types, the Battle scene included.
    /// </summary>
    public void MakeDesignationParentSmallLoadingWindow(GameObject parent, LoadType type = LoadType.Connect)
    {
        if (LoadingWindow != null)
            return;

        RectTransform rect = new RectTransform();
        switch (type)
        {
            case LoadType.Connect:
                LoadingWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ConnectingSmall"));
                rect = LoadingWindow.GetComponent<RectTransform>();
                rect.SetParent(parent.transform);
                if (Singleton<GameUIManager>.Instance.isSceneFadeing)
                {
                    int siblingIndex = SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.transform.GetSiblingIndex();
                    LoadingWindow.transform.SetSiblingIndex(siblingIndex);
                }
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;
                rect.sizeDelta = Vector2.zero;
                break;
            case LoadType.Load:
                LoadingWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LoadingSmall"));
                rect = LoadingWindow.GetComponent<RectTransform>();
                rect.SetParent(parent.transform);
                if (Singleton<GameUIManager>.Instance.isSceneFadeing)
                {
                    int siblingIndex = SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.transform.GetSiblingIndex();
                    LoadingWindow.transform.SetSiblingIndex(siblingIndex);
                }
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;
                rect.sizeDelta = Vector2.zero;
                break;
            default:
                break;
        }
        Singleton<BackButtonManager>.Instance.SetEneble(false);
    }

    /// <summary>
    /// Always parented to the shared canvas, and ignores isSceneFadeing, unlike the small windows.
    /// </summary>
    public void MakeMidlleLoadingWindow()
    {
        if (LoadingWindow != null)
            return;
        LoadingWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("LoadingMedium"));
        RectTransform rect = LoadingWindow.GetComponent<RectTransform>();
        rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
        rect.sizeDelta = Vector2.zero;
        Singleton<BackButtonManager>.Instance.SetEneble(false);
    }


    public void DestroyLoadingWindow()
    {
        if (LoadingWindow != null)
        {
            Destroy(LoadingWindow);
            LoadingWindow = null;
        }
        // Unloading unused assets and re-enabling the back button run even when no window was
        // shown.
        Resources.UnloadUnusedAssets();
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    public void SetLoadingMediumPopupView(float parcent)
    {
        if (LoadingWindow == null)
            return;

        var LoadingMediumController = LoadingWindow.GetComponent<LoadingMediumController>();
        // Does nothing when the current window has no LoadingMediumController, for example a small
        // window.
        if (LoadingMediumController != null)
        {
            LoadingMediumController.SetPercent(parcent);
        }
    }

    public void CreateLoadingUserUI(Int64 userID, LoadingMediumController.BattlePlayerLoad data)
    {
        // Expects the current window to be the medium one; unlike SetLoadingMediumPopupView, there
        // is no component check here.
        if (LoadingWindow == null)
            return;
        Battle.LoadingMediumController controller = LoadingWindow.GetComponent<Battle.LoadingMediumController>();
        controller.CreateBattlePlayerLoad(userID, data);
    }
    public void SetLoadingUserUpdate(Int64 userID, float load)
    {
        if (LoadingWindow == null)
            return;
        var controller = LoadingWindow.GetComponent<LoadingMediumController>();
        controller.PlayerLoad(userID, load);
    }

    public void SetLoadingUserDisconnect(Int64 userID)
    {
        if (LoadingWindow == null)
            return;
        var LoadingMediumController = LoadingWindow.GetComponent<LoadingMediumController>();
        if (LoadingMediumController != null)
        {
            LoadingMediumController.PlayerisDisconnect(userID, true);
        }
    }
}
