/*
 * Sets up one render camera per party slot and places the current party's unit models so that each
 * camera sees only its own model. Awake builds four cameras with stacked depths and gives each one
 * a single layer. Init then reads the chosen party, links the slot movers to their cameras,
 * creates a model for every occupied slot and stores it in the shared UnitModels array, which the
 * fade methods walk later. Init needs Awake to have run first, because it looks up cameras by slot
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitChangeModelControllerV2 : Singleton<UnitChangeModelControllerV2>
{
    /// <summary>
    /// Unity layer numbers, one per party slot. A model on one of these layers is drawn only by the
    /// camera whose culling mask holds that bit.
    /// </summary>
    public enum ModelLayer
    {
        UNIT_1 = 10,
        UNIT_2 = 16,
        UNIT_3 = 17,
        UNIT_4 = 18,
    }

    public GameObject UnitCameraPre;
    public List<Camera> UnitCamera;
    /// <summary>
    /// Keeps the four cameras created in Awake, so InitUnitModelCamera can put them back into
    /// UnitCamera if its entries were replaced.
    /// </summary>
    private List<Camera> SaveUnitCamera;
    public int cameraDepth;
    private void Awake()
    {
        UnitCamera = new List<Camera>();
        SaveUnitCamera = new List<Camera>();

        for (int i = 0; i < 4; i++)
        {
            UnitCamera.Add(Instantiate(UnitCameraPre).GetComponent<Camera>());
            SaveUnitCamera.Add(UnitCamera[i]);
            UnitCamera[i].transform.localPosition = new Vector3(0, 1, 0);

            // The base depth depends on the scene. In any other scene, cameraDepth keeps whatever
            // value it already had, such as one set in the Inspector.
            if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Solo)
            {
                cameraDepth = 70;
            }
            else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
            {
                cameraDepth = -5;
            }
            else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.MultiLoby)
            {
                cameraDepth = 10;
            }
            else if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Mypage)
            {
                cameraDepth = 25;
            }

            // Slot 0 gets the highest depth, so it is drawn last. In Solo the four depths are 73,
            // 72, 71 and 70.
            UnitCamera[i].depth = cameraDepth + (3 - i);

            // Each camera renders exactly one layer. For example, camera 0 gets mask 1 << 10 =
            // 1024.
            if (i == 0) UnitCamera[i].cullingMask = 1 << (int)ModelLayer.UNIT_1;
            if (i == 1) UnitCamera[i].cullingMask = 1 << (int)ModelLayer.UNIT_2;
            if (i == 2) UnitCamera[i].cullingMask = 1 << (int)ModelLayer.UNIT_3;
            if (i == 3) UnitCamera[i].cullingMask = 1 << (int)ModelLayer.UNIT_4;
        }
    }

    protected override void OnDestroy()
    {
        for (int i = 0; i < 4; i++)
        {
            // Skips cameras that are already gone, for instance destroyed along with the scene.
            if (UnitCamera[i] == null) continue;

            Destroy(UnitCamera[i].gameObject);
            UnitCamera[i] = null;
        }

        // After this the list is null, so Init and InitUnitModelCamera cannot run again on this
        // instance.
        UnitCamera = null;

        base.OnDestroy();
    }



    public void Init()
    {
        int modelCnt = 0;
        // Starts from a fresh four-slot array, so slots the party leaves empty stay null and the
        // fade methods skip them.
        Singleton<UnitChangeV2Data>.Instance.UnitModels = null;
        Singleton<UnitChangeV2Data>.Instance.UnitModels = new UnitModelV2[4];
        Singleton<UnitChangeV2Object>.Instance.UnitModelRoot = this.gameObject;
        var pd = Singleton<UnitMainV2Data>.Instance.CloneData[Singleton<UnitMainV2Data>.Instance.CurrentPartyNum];

        // UnitMove must have at most four entries, because each index also picks a camera from
        // UnitCamera.
        for (int i = 0; i < Singleton<UnitChangeControllerV2>.Instance.UnitMove.Length; i++)
        {
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].SetRectTransformPosition(Singleton<UnitMainV2Data>.Instance.UnitMovePositionList[i]);
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitIndex = i;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UniqUnitIndex = i;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModelCamera = UnitCamera[i].gameObject;
        }

        // An id of 0 marks an empty slot: no model is created, and the mover gets no model or unit
        // id here.
        if (pd.unit01_id != 0)
        {
            var mBase = Singleton<UnitChangeV2Instance>.Instance.InstanceUnitModelBase(0);
            UnitModelV2 model = mBase.GetComponent<UnitModelV2>();
            Singleton<UnitChangeV2Data>.Instance.UnitModels[0] = model;
            model.id = pd.unit01_id;
            // leaderIndex is 1-based, so a value of 1 means slot 0.
            model.isLeader = (pd.leaderIndex == 1) ? true : false;
            // waitFrameCount is the number of models created before this one. With slots 0 and 2
            // filled, they get 0 and 1.
            model.waitFrameCount = modelCnt;
            // The slot's layer ties this model to camera 0 through that camera's culling mask.
            model.layer = (int)ModelLayer.UNIT_1;
            modelCnt++;

            Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].UnitModel = mBase;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[0].UnitId = pd.unit01_id;
        }

        if (pd.unit02_id != 0)
        {
            var mBase = Singleton<UnitChangeV2Instance>.Instance.InstanceUnitModelBase(1);
            UnitModelV2 model = mBase.GetComponent<UnitModelV2>();
            Singleton<UnitChangeV2Data>.Instance.UnitModels[1] = model;
            model.id = pd.unit02_id;
            model.isLeader = (pd.leaderIndex == 2) ? true : false;
            model.waitFrameCount = modelCnt;
            model.layer = (int)ModelLayer.UNIT_2;
            modelCnt++;

            Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].UnitModel = mBase;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[1].UnitId = pd.unit02_id;
        }

        if (pd.unit03_id != 0)
        {
            var mBase = Singleton<UnitChangeV2Instance>.Instance.InstanceUnitModelBase(2);
            UnitModelV2 model = mBase.GetComponent<UnitModelV2>();
            Singleton<UnitChangeV2Data>.Instance.UnitModels[2] = model;
            model.id = pd.unit03_id;
            model.isLeader = (pd.leaderIndex == 3) ? true : false;
            model.waitFrameCount = modelCnt;
            model.layer = (int)ModelLayer.UNIT_3;
            modelCnt++;

            Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].UnitModel = mBase;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[2].UnitId = pd.unit03_id;
        }

        if (pd.unit04_id != 0)
        {
            var mBase = Singleton<UnitChangeV2Instance>.Instance.InstanceUnitModelBase(3);
            UnitModelV2 model = mBase.GetComponent<UnitModelV2>();
            Singleton<UnitChangeV2Data>.Instance.UnitModels[3] = model;
            model.id = pd.unit04_id;
            model.isLeader = (pd.leaderIndex == 4) ? true : false;
            model.waitFrameCount = modelCnt;
            model.layer = (int)ModelLayer.UNIT_4;
            modelCnt++;

            Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].UnitModel = mBase;
            Singleton<UnitChangeControllerV2>.Instance.UnitMove[3].UnitId = pd.unit04_id;
        }
    }


    public void InitUnitModelCamera()
    {
        for (int i = 0; i < 4; i++)
        {
            // Restores each slot's original camera, then resets its position and orthographic size
            // to the values set in Awake.
            UnitCamera[i] = SaveUnitCamera[i];
            UnitCamera[i].transform.localPosition = new Vector3(0, 1, 0);
            UnitCamera[i].orthographicSize = 5f;
        }
    }

    public void UnitModelFadeOut()
    {
        for (int i = 0; i < Singleton<UnitChangeV2Data>.Instance.UnitModels.Length; i++)
        {
            if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i] == null) continue;
            // The coroutines run on this component, so Unity stops them if this object is disabled
            // or destroyed.
            StartCoroutine(Singleton<UnitChangeV2Data>.Instance.UnitModels[i].SetFadeOut());
        }
    }

    public void UnitModelFadeIn()
    {
        for (int i = 0; i < Singleton<UnitChangeV2Data>.Instance.UnitModels.Length; i++)
        {
            if (Singleton<UnitChangeV2Data>.Instance.UnitModels[i] == null) continue;
            StartCoroutine(Singleton<UnitChangeV2Data>.Instance.UnitModels[i].SetFadeIn());
        }
    }

    public void DestroyAllModel()
    {
        // Unity defers Destroy until the end of the frame, so the children stay in the transform
        // while this loop runs. The UnitModels array is not cleared here.
        foreach (Transform child in this.gameObject.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
