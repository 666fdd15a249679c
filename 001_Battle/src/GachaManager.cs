/*
 * Runs the gacha scene start-up. Start waits for GameManager to start and any scene change to
 * finish, shows a small loading window and asks GachaConnectController for the gacha list with
 * Init as callback. Init takes the tutorial path when the user's tutorial value is 38 and the
 * normal path otherwise; both load gacha assets and build the scene UI through MakeUI. OnDestroy
 * unloads gacha sound effects once Start has fetched the sound loader.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class GachaManager : MonoBehaviourCustom
{
    private IEnumerator Start()
    {
        GMSingleton<GameManager>.Instantiate();
        // The back button stays disabled until InitCoroutine re-enables it 0.3 seconds after
        // building the UI; the tutorial path does not re-enable it here.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        while (!GMSingleton<GameManager>.Instance.IsStarted)
        {
            yield return 0;
        }

        while (Singleton<GameSceneManager>.Instance.isChanging)
        {
            yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        criLoader = Singleton<CriSoundLoader>.Instance;
        ctrlConnect = SingletonMonoBehaviour<GachaConnectController>.Instance;
        StartCoroutine(ctrlConnect.GetGachaListConnect(Init));
    }

    private void Init()
    {
        if (Singleton<GameDataManager>.Instance.userData.Tutorial != 38)
        {
            StartCoroutine(InitCoroutine());
        }
        else
        {
            StartCoroutine(InitTutorialCoroutine());
        }
    }

    private IEnumerator InitCoroutine()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        yield return StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.Init());
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
        // Back now leads to the Mypage scene.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => { Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage); });
        MakeUI();
        yield return new WaitForSeconds(0.3f);
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
    }

    private IEnumerator InitTutorialCoroutine()
    {
        Singleton<BackButtonManager>.Instance.ButtonListClear();
        yield return StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.Init());
        MakeUI();
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        var isGachaEnd = false;
        // Plays the draw production for the "default" option under key "1" of the first gacha the
        // dictionary enumerates, and the coroutine stays alive until the callback sets isGachaEnd.
        SingletonMonoBehaviour<GachaController>.Instance.StartProduction(0, SingletonMonoBehaviour<GachaDataBase>.Instance.gachaData.First(x => true).Value.details["1"]["default"], () => { isGachaEnd = true; }, true);

        while (!isGachaEnd)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Moves the scene prefab under parent, resets its transform and stores it as
    /// GachaObject.SceneObj before Initialize runs on its GachaMainUIController.
    /// </summary>
    private void MakeUI()
    {
        var pref = SingletonMonoBehaviour<GachaObject>.Instance.ScenePref;
        pref.SetActive(true);
        pref.transform.SetParent(parent.transform);
        pref.SetActive(true);
        pref.AddComponent<DestroySceneObject>();
        Singleton<GameUIManager>.Instance.InitRectTransform(pref, Vector3.one);
        pref.transform.localPosition = Vector3.zero;
        SingletonMonoBehaviour<GachaObject>.Instance.SceneObj = pref;

        //シーンスクリプト開始
        var ctrlScene = pref.GetComponent<GachaMainUIController>();
        ctrlScene.Initialize();
    }

    void OnDestroy()
    {
        // criLoader is null if the object is destroyed before Start assigned it.
        if (criLoader != null)
        {
            criLoader.UnloadGachaSE();
            criLoader.UnloadWeaponGachaSE();
        }
    }

    public GameObject parent;
    private GachaConnectController ctrlConnect;
    private CriSoundLoader criLoader;
}
