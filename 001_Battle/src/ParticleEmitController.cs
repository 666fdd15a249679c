/*
 * Runs a chain of particle stages: each ParticleMoveController in MoveController starts with the
 * target registered at the same index, and when a stage reports back through NextEmit the
 * following stage starts from the reported position. Targets must be registered with SetTargetData
 * before the chain starts. After the last stage a coroutine waits until no stage has a live
 * particle, then clears the stages, runs the end action and destroys the objects unless the flags
 * prevent it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleEmitController : MonoBehaviourCustom
{
    public ParticleMoveController[] MoveController;         //パーティクルを制御するスクリプト
    public bool DebugEmit = false;                          //デバッグ用
    public bool NoDestroy = false;                          //このスクリプト破壊するかどうか
    public bool NoDestroyControllerObj = false;             //コントローラオブジェクトを破壊するかどうか
    public bool DebugMode = false;
    public bool FastforwardFlag = false;                    //早送り用
    bool lastEmit;

    [System.Serializable]
    public struct DebugTarget                               //デバッグ用
    {
        public GameObject targetObj;
        public float targetRange;
        public bool d3dObj;
        public Camera camera;
    }
    public List<DebugTarget> SetDebugTarget;                //デバッグ用


    public class ParticleTarget                             //目的地の情報
    {
        public GameObject targetObj;
        public float targetRange;
        public bool d3dObj;
        public Camera camera;
        public System.Action action;
        //☆目的地の位置取得
        public Vector2 GetTargetPosition(Camera viewCamera)
        {
            // With d3dObj set or no camera the world position is used as is; otherwise it is
            // mapped through camera's viewport into viewCamera's world space, so an object seen by
            // another camera lines up. The Vector2 return drops z.
            if (d3dObj == true || camera == null)                   //2dカメラから見た場合
            {
                return targetObj.transform.position;
            }
            else
            {
                return viewCamera.ViewportToWorldPoint(camera.WorldToViewportPoint(targetObj.transform.position));
            }
        }
        //☆目的地の情報取得
        public Transform GetTargetTransform()
        {
            return targetObj.transform;
        }

    }
    List<ParticleTarget> targetList = new List<ParticleTarget>();

    //☆デバッグ実行
    void Awake()
    {
        // Registers the inspector targets in order, without actions, only when DebugMode is on.
        if (DebugMode)
        {
            if (SetDebugTarget.Count == 0)
            {
                return;
            }
            for (int i = 0; i < SetDebugTarget.Count; i++)
            {
                SetTargetData(SetDebugTarget[i].targetObj, SetDebugTarget[i].targetRange, SetDebugTarget[i].d3dObj, null, SetDebugTarget[i].camera);
            }
        }
    }
    //☆パーティクルエミット生成(デバッグ用)
    private void DebugEdit()
    {
        if (targetList.Count == 0)
        {
            // Only stage 0 starts here; NextEmit carries the chain on.
            MoveController[0].ParticleCustomize(0, transform.position, NextEmit);
        }
        else
        {
            MoveController[0].ParticleCustomize(0, transform.position, NextEmit, targetList[0]);
        }
    }
    //☆Target情報の登録
    public void SetTargetData(GameObject targetObj, float targetRange, bool d3dObj,System.Action action = null, Camera camera = null)
    {
        var tmpData = new ParticleTarget();
        tmpData.targetObj = targetObj;
        tmpData.targetRange = targetRange;
        tmpData.d3dObj = d3dObj;
        tmpData.action = action;
        tmpData.camera = camera;

        // List position matters: the n-th registered target is handed to MoveController[n].
        targetList.Add(tmpData);
    }
    //☆Target情報のクリア
    public void TargetClear()
    {
        targetList.Clear();
    }
    //☆連鎖エミット 初回
    public void firstEmit(int emitNum, Vector3 position)
    {
        // Sets stage 0's emit count, then starts it with the first target, or with none, in which
        // case the stage passes straight on to NextEmit.
        MoveController[0].EmitNum = emitNum;
        MoveController[0].ParticleCustomize(0, position, NextEmit,(targetList.Count > 0)? targetList[0]:null);
    }

    //@エミット生成
    public void ParticleEmit(int MoveControllerNum, Vector3 position)
    {
        // Every stage is reset and moved back under this object, since a 2D stage may have been
        // parented to its target.
        for (int i = 0; i < MoveController.Length; i++)                                                                      //バグ防止
        {
            MoveController[i].Clear();
            MoveController[i].transform.SetParent(transform);
            MoveController[i].transform.localPosition = Vector3.zero;
            MoveController[i].transform.localScale = Vector3.one;
        }

        MoveController[MoveControllerNum].ParticleCustomize(MoveControllerNum, position, NextEmit, (targetList.Count > MoveControllerNum) ? targetList[MoveControllerNum] : null);
    }
    //@連鎖エミット　次のクラスを指定
    public void NextEmit(int ControllerNum, Vector3 position)
    {
        // Past the last stage only the cleanup coroutine starts, once, guarded by
        // DestroyCoroutine. Example: with 3 stages, NextEmit(2, ...) ends the chain.
        if (ControllerNum + 1 >= MoveController.Length)
        {
            if (NoDestroy == false && DestroyCoroutine == null)
            {
                DestroyCoroutine = DestoroyEmitObj();//消滅処理開始
                StartCoroutine(DestroyCoroutine);
                
            }
            return;
        }

        // A stage without a target calls NextEmit at once, so consecutive stages without targets
        // are passed through within this call.
        MoveController[ControllerNum + 1].ParticleCustomize(ControllerNum + 1, position, NextEmit, (targetList.Count > ControllerNum + 1) ? targetList[ControllerNum + 1] : null);
    }

    System.Action endAction;
    //@エミット破壊処理
    IEnumerator DestroyCoroutine = null;
    IEnumerator DestoroyEmitObj()
    {
        while (true)
        {

            // Checked once per wait; the total counts live particles over all stages.
            yield return Waits.Wait;
            int BCount = 0;

            for (int i = 0; i < MoveController.Length; i++)                                                                               //すべてのパーティクルの残数を参照
            {
                BCount += MoveController[i].GetAlivePaticleNum();
            }
            if (BCount == 0)                                                                                                              //全て死んでいたらオブジェクトを破壊
            {

                for (int i = 0; i < MoveController.Length; i++)
                {
                    MoveController[i].Clear();
                    MoveController[i].transform.SetParent(transform);
                    MoveController[i].transform.localPosition = Vector3.zero;
                    MoveController[i].transform.localScale = Vector3.one;
                    if (!NoDestroyControllerObj)
                    {
                        Destroy(MoveController[i].gameObject);
                    }
                }
                
                // Runs after the stages are cleared and before this object is destroyed.
                if (endAction != null)
                {
                    endAction();
                }
                if (!NoDestroyControllerObj)
                {
                    Destroy(gameObject);
                }

                // Reset so the cleanup can start again if this object survives.
                DestroyCoroutine = null;
                yield break;
            }
        }
    }

    //@早送りするか
    public void Fastforward()
    {
        // The stage flag applies to particles emitted later; Fastforward on each stage copies it
        // onto particles already alive.
        FastforwardFlag = true;
        for (int i = 0; i < MoveController.Length; i++)
        {
            MoveController[i].SetFastforwardFlag(true);
            MoveController[i].Fastforward();
        }
    }
    //@アクションの登録
    public void SetEndAction(System.Action action)
    {
        endAction = action;
    }



    void Update()
    {
        // Resets all stages as ParticleEmit does, then starts stage 0 once and clears the flag.
        if (DebugEmit == true)                                       //デバッグ用。シーン上でクリックすると実行される
        {
            for (int i = 0; i < MoveController.Length; i++)                                                                      //バグ防止
            {
                MoveController[i].Clear();
                MoveController[i].transform.SetParent(transform);
                MoveController[i].transform.localPosition = Vector3.zero;
                MoveController[i].transform.localScale = Vector3.one;
            }
            DebugEdit();
            DebugEmit = false;
        }
    }
}
