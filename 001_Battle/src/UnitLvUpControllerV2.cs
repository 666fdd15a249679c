/*
 * Sets up the unit level-up screen as a singleton. Init creates a collider object and a camera.
 * InitCoroutine then waits for sound loading, switches the header and creates the main panel,
 * starting that panel's Init coroutine before removing the collider. The other methods create and
 * destroy the screen's parts, each tracked by a field so that its Destroy method can null-check
 * it. isDetail decides both the camera depth and whether any sound is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitLvUpControllerV2 : Singleton<UnitLvUpControllerV2>
{
    public UserUnitData UnitData;
    public List<Camera> CameraList = new List<Camera>();
    public System.Action EndAction;	//終了時に実行するコールバック


    /// <summary>
    /// Read by Init: isDetail puts the camera one step above the unit detail camera and skips sound
    /// loading. Otherwise isUnitTop gives depth 5, and -3 is used when neither is set.
    /// </summary>
    public bool isDetail;
    public bool isUnitTop;

    public GameObject UnitLvUpCamera;
    public GameObject UnitLvUpMain;
    public GameObject LvUpCollider;
    public GameObject SimpleLvup;
    public GameObject LimitBreak;

    public GameObject BlackWindowPre;

    public GameObject UnitLvUpCameraPre;
    public GameObject UnitLvUpMainPre;
    public GameObject LvUpColliderPre;
    public GameObject SimpleLvupPre;
    public GameObject LimitBreakPre;

    public GameObject BlackWindow;

    /// <summary>
    /// Header text saved before InitCoroutine switches the header to Unit_LvUp.
    /// </summary>
    public string PrevHeaderName;

    /// <summary>
    /// LoadingCount rises once per load started and LoadCompCount once per load finished;
    /// InitCoroutine proceeds only when they match.
    /// </summary>
    private int LoadingCount = 0;
    private int LoadCompCount = 0;

    protected override void OnDestroy()
    {
        // The camera is instantiated at the scene root, and the collider and black window go under
        // GameUIManager's canvas. They sit outside this object's hierarchy, so they must be
        // destroyed here.
        DestroyUnitLvUpCamera();
        DestroyBlackWindow();
        DestroyCollider();
        base.OnDestroy();
    }

    public void Init()
    {
        InstanceCollider();
        UnitLvUpCamera = InstanceUnitLvUpCamera();
        Camera camera = UnitLvUpCamera.GetComponent<Camera>();
        // Example: a detail camera at depth 2 gives depth 3 here.
        camera.depth = isDetail ? (Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>().depth + 1) : isUnitTop ? 5 : -3;
        GetComponent<Canvas>().worldCamera = camera;
        StartCoroutine(InitCoroutine());
    }

    IEnumerator InitCoroutine()
    {
        if (!isDetail)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
            LoadUnitVoice();
        }
        // With isDetail set, both counters stay 0 and the loop exits at once. Otherwise it waits
        // for both LoadUnitVoice callbacks, and keeps waiting if one never runs.
        while (LoadCompCount != LoadingCount)
        {
            yield return 0;
        }
        // One extra frame passes before the loading window is removed.
        yield return 0;
        if (!isDetail)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_LvUp);
        GameObject UnitLvUpMainObj = InstanceUnitLvUpMain();
        UnitLvUpMainControllerV2 CtrlMain = UnitLvUpMainObj.GetComponent<UnitLvUpMainControllerV2>();
        StartCoroutine(CtrlMain.Init());
        // The collider stays until the main panel's Init has been started.
        DestroyCollider();
    }
    #region Instance and Destroy GameObject Functions
    GameObject InstanceUnitLvUpCamera()
    {
        GameObject retobj = Instantiate(UnitLvUpCameraPre);
        retobj.transform.localPosition = Vector3.zero;
        retobj.transform.localScale = Vector3.one;
        UnitLvUpCamera = retobj;
        return retobj;
    }
    public void DestroyUnitLvUpCamera()
    {
        if (UnitLvUpCamera == null)
        {
            return;
        }
        Destroy(UnitLvUpCamera);
        UnitLvUpCamera = null;
    }

    public GameObject InstanceUnitLvUpMain()
    {
        GameObject retobj = Instantiate(UnitLvUpMainPre);
        // Parented to this object's first child, which must exist.
        retobj.transform.SetParent(transform.GetChild(0));
        Singleton<GameUIManager>.Instance.InitRectTransform(retobj, Vector3.one);
        UnitLvUpMain = retobj;
        return retobj;
    }
    public void DestroyUnitLvUpMain()
    {
        if (UnitLvUpMain == null)
        {
            return;
        }
        Destroy(UnitLvUpMain);
        UnitLvUpMain = null;
    }

    public GameObject InstanceCollider()
    {
        // Destroying any earlier collider first keeps only one tracked.
        DestroyCollider();
        GameObject retobj = Instantiate(LvUpColliderPre);
        retobj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(retobj, Vector3.one);
        LvUpCollider = retobj;
        return retobj;
    }
    public void DestroyCollider()
    {
        if (LvUpCollider == null)
        {
            return;
        }
        Destroy(LvUpCollider);
        LvUpCollider = null;
    }

    public GameObject InstanceSimpleLvup()
    {
        // An earlier instance is destroyed first, so each call leaves one tracked SimpleLvup;
        // InstanceLimitBreak does the same.
        if (SimpleLvup != null)
        {
            Destroy(SimpleLvup);
            SimpleLvup = null;
        }
        GameObject retobj = Instantiate(SimpleLvupPre);
        retobj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(retobj, Vector3.one);
        SimpleLvup = retobj;
        return retobj;
    }
    public GameObject InstanceLimitBreak()
    {
        if (LimitBreak != null)
        {
            Destroy(LimitBreak);
            LimitBreak = null;
        }
        GameObject retobj = Instantiate(LimitBreakPre);
        retobj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(retobj, Vector3.one);
        LimitBreak = retobj;
        return retobj;
    }
    #endregion

    void LoadUnitVoice()
    {
        // Both loads are counted before they start. Each callback loads its sound, then raises
        // LoadCompCount.
        LoadingCount++;
        StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEmotionSE("ue0001", () =>
         {
             Singleton<CriSoundLoader>.Instance.LoadEmotionSE("ue0001");
             LoadCompCount++;
         }));
        LoadingCount++;
        StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(UnitData.unitDM.id, () =>
        {
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.CharaSelect);
            LoadCompCount++;
        }, null));
    }

    public GameObject InstanceBlackWindow()
    {
        GameObject obj = Instantiate(BlackWindowPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        BlackWindow = obj;
        return obj;
    }
    public void DestroyBlackWindow()
    {
        if (BlackWindow == null) return;
        Destroy(BlackWindow);
        BlackWindow = null;
    }
}
