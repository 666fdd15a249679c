/*
 * Stages the unit-strengthening effects. Init creates a temporary blocking collider on the UI
 * canvas and a dedicated camera that renders this Canvas. It then starts a coroutine that waits
 * one frame, places the effect for the given type under Root, and removes the collider.
 * InitArtifact only creates the camera. OnDestroy removes the camera and the collider if they
 * still exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット強化時演出のコントローラ
/// </summary>
public class UnitStrengthController : Singleton<UnitStrengthController>
{
    /// <summary>
    /// Chooses which effect InitCoroutine builds. ARTIFACT builds nothing there.
    /// </summary>
    public enum StrengthType
    {
        BREAK_LIMIT,
        ARTIFACT,
        SKILL,
        AWAKE,
        SUPER_AWAKE
    }

    [SerializeField] public GameObject StrengthColliderPre;                         // ユニット強化時演出用の空ける当たり判定のプレハブ
    [SerializeField] public GameObject UnitStrengthCameraPre;                       // ユニット強化時演出用のカメラ
    [SerializeField] public GameObject BreakLimitPre;                               // 限界突破演出のプレハブ
    [SerializeField] public GameObject ArtifactUpGradePre;                          // アーティファクト強化演出のプレハブ
    [SerializeField] public GameObject SkillUpGradePre;                             // スキル強化演出のプレハブ
    /// <summary>
    /// Awake and SuperAwake are existing objects that get reparented, not prefabs that get
    /// instantiated.
    /// </summary>
    [SerializeField] public GameObject Awake;
    [SerializeField] public GameObject SuperAwake;

    /// <summary>
    /// Both instance fields are null while nothing is alive; the Destroy methods reset them to
    /// null.
    /// </summary>
    public GameObject UnitStrengthCamera = null;                                    // ユニット強化演出用のカメラのインスタンス
    public GameObject StrengthCollider = null;                                      // ユニット強化演出用の空ける当たり判定のインスタンス
    public Transform Root;                                                          // 強化演出の親

    public System.Action EndAction = null;

    /// <summary>
    /// 削除
    /// </summary>
    protected override void OnDestroy()
    {
        DestroyUnitStrengthCamera();
        DestroyStrengthCollider();
        base.OnDestroy();
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init(StrengthType type)
    {
        // ユニット強化時演出用の空ける当たり判定のインスタンスを生成
        InstanceStrengthCollider();

        // ユニット強化時演出用のカメラを生成
        Camera camera = InstanceUnitStrengthCamera().GetComponent<Camera>();
        // Depth 100 renders this camera after any camera with a lower depth.
        camera.depth = 100;
        GetComponent<Canvas>().worldCamera = camera;

        // The SKILL, AWAKE and SUPER_AWAKE effects use an orthographic camera; the other types
        // keep the prefab's projection.
        if(type == StrengthType.SKILL || type == StrengthType.AWAKE || type == StrengthType.SUPER_AWAKE)
        {
            camera.orthographic = true;
        }

        StartCoroutine(InitCoroutine(type));
    }

    public void InitArtifact()
    {
        // ユニット強化時演出用のカメラを生成
        Camera camera = InstanceUnitStrengthCamera().GetComponent<Camera>();
        camera.depth = 100;
        GetComponent<Canvas>().worldCamera = camera;
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    private IEnumerator InitCoroutine(StrengthType type)
    {
        // Waits one frame before building the effect, so the new camera and collider exist first.
        yield return 0;

        if(type == StrengthType.ARTIFACT)
        {

        } else if(type == StrengthType.BREAK_LIMIT)
        {
            // 限界突破を生成
            GameObject breakLimit = GameObject.Instantiate(BreakLimitPre);
            breakLimit.transform.SetParent(Root);
            Singleton<GameUIManager>.Instance.InitRectTransform(breakLimit, Vector3.one);
            BreakLimitEffectV2 effect = breakLimit.GetComponent<BreakLimitEffectV2>();
            effect.Init();

        }else if(type == StrengthType.SKILL)
        {
            // スキル強化を生成
            GameObject skillUpGrade = GameObject.Instantiate(SkillUpGradePre);
            skillUpGrade.transform.SetParent(Root);
            // Only the root object takes Root's layer; its children keep their own.
            skillUpGrade.layer = Root.gameObject.layer;
            Singleton<GameUIManager>.Instance.InitRectTransform(skillUpGrade, Vector3.one);
            SkillUpGradeProductionController skill = skillUpGrade.GetComponent<SkillUpGradeProductionController>();
            skill.Init();
        }else if(type == StrengthType.AWAKE)
        {
            Awake.transform.SetParent(Root);
            Singleton<GameUIManager>.Instance.InitRectTransform(Awake, Vector3.one);
            // The true argument includes inactive children, so every descendant is moved to layer
            // 24, along with the root itself.
            Transform[] childlen = Awake.GetComponentsInChildren<Transform>(true);
            foreach (Transform c in childlen)
            {
                c.gameObject.layer = 24;
            }
        }
        else if (type == StrengthType.SUPER_AWAKE)
        {
            SuperAwake.transform.SetParent(Root);
            Singleton<GameUIManager>.Instance.InitRectTransform(SuperAwake, Vector3.one);
            Transform[] childlen = SuperAwake.GetComponentsInChildren<Transform>(true);
            foreach(Transform c in childlen)
            {
                c.gameObject.layer = 24;
            }
        }


        // The collider lives only from Init until the effect is placed one frame later.
        DestroyStrengthCollider();
    }

    /// <summary>
    /// ユニット強化時演出用のカメラを生成
    /// </summary>
    private GameObject InstanceUnitStrengthCamera()
    {
        GameObject instance = GameObject.Instantiate(UnitStrengthCameraPre);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        // Storing the instance lets DestroyUnitStrengthCamera and OnDestroy find it later.
        UnitStrengthCamera = instance;

        return instance;
    }

    /// <summary>
    /// ユニット強化時演出用のカメラを削除
    /// </summary>
    public void DestroyUnitStrengthCamera()
    {
        // The null guard lets OnDestroy call this even when no camera was created.
        if (UnitStrengthCamera == null) return;

        MonoBehaviourCustom.Destroy(UnitStrengthCamera);
        UnitStrengthCamera = null;
    }
    /// <summary>
    /// ユニット強化時演出用の空ける当たり判定を生成
    /// </summary>
    public GameObject InstanceStrengthCollider()
    {
        // 削除
        DestroyStrengthCollider();

        GameObject instance = GameObject.Instantiate(StrengthColliderPre);
        // The collider goes on the shared UI canvas rather than under Root.
        instance.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(instance, Vector3.one);
        StrengthCollider = instance;

        return instance;
    }

    /// <summary>
    /// ユニット強化時演出用の空ける当たり判定を削除
    /// </summary>
    public void DestroyStrengthCollider()
    {
        if (StrengthCollider == null) return;

        MonoBehaviourCustom.Destroy(StrengthCollider);
        StrengthCollider = null;
    }
}
