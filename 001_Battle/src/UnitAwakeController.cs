/*
 * Drives entry into the unit awakening screen. Init creates a collider object and a dedicated
 * camera whose depth depends on where the screen was opened from. InitCoroutine then waits until
 * every started sound load has completed; outside the detail view it also shows a loading window
 * and starts the loads itself. It then swaps the header name, keeping the old one, creates the
 * main awakening UI and removes the collider. The camera, the main UI and the collider are each
 * tracked by a field, so their Destroy methods can be called repeatedly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class UnitAwakeController : Singleton<UnitAwakeController>
{
    public UserUnitData UnitData;
    private GameObject UnitAwakeCamera;
    private GameObject UnitAwakeMain;
    [NonSerialized]
    public GameObject AwakeCollider;

    public GameObject UnitAwakeCameraPre;
    public GameObject UnitAwakeMainPre;
    public GameObject AwakeColliderPre;

    [NonSerialized]
    public string PrevHeaderName;

    [NonSerialized]
    public List<Camera> CameraList = new List<Camera>();
    
    public Action EndAction;
    [NonSerialized]
    public bool isDetail;    
    [NonSerialized]
    public bool isUnitTop;

    int LoadingCount;
    int LoadCompCount;

    protected override void OnDestroy()
    {
        DestroyUnitAwakeCamera();
        DestroyCollider();
        base.OnDestroy();
    }

    public void Init()
    {
        InstanceCollider();
        Camera cam = InstanceUnitAwakeCamera().GetComponent<Camera>();
        // From the detail view, the camera draws one level above the detail camera. Otherwise
        // depth is 5 from the unit top screen and -3 elsewhere.
        cam.depth = (isDetail) ? Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera.GetComponent<Camera>().depth + 1 :
            ((isUnitTop) ? 5 : -3);
        GetComponent<Canvas>().worldCamera = cam;
        StartCoroutine(InitCoroutine());
    }

    IEnumerator InitCoroutine()
    {
        //Load画面出す
        if (!isDetail)
        {
             Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

            //ボイスロード
            LoadUnitVoice();
        }

        // When isDetail is set, no load is started, both counts stay 0 and this wait ends at once.
        while (LoadCompCount != LoadingCount)
        {
            yield return 0;
        }
        //もう一回呼ばないとNullぬける
        yield return 0;

        //Loadの時に画面出す時は殺す
        if (!isDetail)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        }


        //封印スタック用に書き換え　前ヘッダーの名前まもっとく
        PrevHeaderName = Singleton<GameSceneManager>.Instance.GetHeaderName();
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Awake);

        UnitAwakeMainController CtrlMain = InstanceUnitAwakeMain().GetComponent<UnitAwakeMainController>();
        StartCoroutine(CtrlMain.Init());
        // The collider is removed as soon as the main controller's Init coroutine has started, not
        // when it finishes.
        DestroyCollider();
    }

    GameObject InstanceUnitAwakeCamera()
    {
        GameObject go = GameObject.Instantiate(UnitAwakeCameraPre) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        UnitAwakeCamera = go;
        return go;
    }

    public void DestroyUnitAwakeCamera()
    {
        if (UnitAwakeCamera == null)
        {
            return;
        }
        Destroy(UnitAwakeCamera);
        UnitAwakeCamera = null;
    }

    public GameObject InstanceUnitAwakeMain()
    {
        GameObject go = GameObject.Instantiate(UnitAwakeMainPre) as GameObject;
        // The main UI goes under this object's first child, so this object needs at least one
        // child.
        go.transform.SetParent(this.transform.GetChild(0));
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        UnitAwakeMain = go;
        return go;
    }

    public void DestroyUnitAwakeMain()
    {
        if (UnitAwakeMain == null)
        {
            return;
        }
        Destroy(UnitAwakeMain);
        UnitAwakeMain = null;
    }

    public GameObject InstanceCollider()
    {
        // Any earlier collider is destroyed first, so at most one tracked collider exists.
        DestroyCollider();
        GameObject go = GameObject.Instantiate(AwakeColliderPre) as GameObject;
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        AwakeCollider = go;
        return go;
    }

    public void DestroyCollider()
    {
        if (AwakeCollider == null)
        {
            return;
        }
        Destroy(AwakeCollider);
        AwakeCollider = null;
    }

    void LoadUnitVoice()
    {
        //前覚醒SE
        LoadingCount++;
        // Each load increments LoadingCount before it starts, and its callback increments
        // LoadCompCount. A callback that never runs therefore keeps InitCoroutine waiting.
        StartCoroutine(Singleton<CriSoundInstaller>.Instance.BindEmotionSE("ue0001", delegate ()
        {
            Singleton<CriSoundLoader>.Instance.LoadEmotionSE("ue0001");
            LoadCompCount++;
        }));

        LoadingCount++;
        StartCoroutine(Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(UnitData.unitDM.id, delegate ()
        {
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(UnitData.unitDM.id, CriSoundModel.EtcVoice.CharaSelect);
            LoadCompCount++;
        }));
    }
}
