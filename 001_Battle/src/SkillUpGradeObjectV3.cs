/*
 * Holds prefab references assigned in the Inspector, fields for scene objects such as cameras,
 * canvases, a board, sprites, UI texts and a font, and a list of other cameras. The only behaviour
 * shown is in OnDestroy, which destroys the cameras, canvases, board, collider and UI object it
 * references and then clears those fields. Prefab fields are read-only templates here; only the
 * instance fields are touched at teardown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// スキルの連携リンクのやつ
/// </summary>
public class SkillUpGradeObjectV3 : MonoBehaviour {

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // これらをアサインします
    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region Pre
    public GameObject SkillUpGradeUICanvasPre;
    public GameObject SkillUpGradeUICameraPre;
    public GameObject SkillUpGradeCameraPre;
    public GameObject SkillUpGradeBoardPre;
    public GameObject SkillUpGradeBgCanvasPre;
    public GameObject SkillUpGradeBgCameraPre;

    public GameObject SkillLinePre;

    /// <summary>
    /// Twenty-four icon prefabs are kept as separate fields rather than an array, so each slot must
    /// be assigned one by one in the Inspector.
    /// </summary>
    public GameObject SkillIcon01Pre;
    public GameObject SkillIcon02Pre;
    public GameObject SkillIcon03Pre;
    public GameObject SkillIcon04Pre;
    public GameObject SkillIcon05Pre;
    public GameObject SkillIcon06Pre;
    public GameObject SkillIcon07Pre;
    public GameObject SkillIcon08Pre;
    public GameObject SkillIcon09Pre;
    public GameObject SkillIcon10Pre;
    public GameObject SkillIcon11Pre;
    public GameObject SkillIcon12Pre;
    public GameObject SkillIcon13Pre;
    public GameObject SkillIcon14Pre;
    public GameObject SkillIcon15Pre;
    public GameObject SkillIcon16Pre;
    public GameObject SkillIcon17Pre;
    public GameObject SkillIcon18Pre;
    public GameObject SkillIcon19Pre;
    public GameObject SkillIcon20Pre;
    public GameObject SkillIcon21Pre;
    public GameObject SkillIcon22Pre;
    public GameObject SkillIcon23Pre;
    public GameObject SkillIcon24Pre;
    public GameObject ColliderPre;
    public GameObject SkillUpgradeUIPre;
    public GameObject SkillListPre;
    public GameObject SkillListDetailPre;
    public GameObject UnitStrengthCanvasPre; // ユニット強さのもとのキャンバス
    public GameObject LineOpenEffPre;
    public GameObject IconOpenEffPre;
    public GameObject NextLineOpenEffPre;
    public GameObject NextIconOpenEffPre;
    public GameObject SkillIconPopupV2Pre;

    public GameObject SkillIconInfoPre;
    public GameObject SkillChangeInfoPre;
    public GameObject SkillChangePopupPre;
    #endregion

    ///////////////////////////////////////////////////////////////////////////////////////////////
    // シーン中の物
    ///////////////////////////////////////////////////////////////////////////////////////////////
    #region インスタンス
    public GameObject Root;
    public GameObject BackGround = null;
    public GameObject SkillUpGradeUICanvas;
    public GameObject SkillUpGradeUICamera;
    public GameObject SkillUpGradeCamera;
    public GameObject SkillUpGradeBoard;
    public GameObject SkillUpGradeBgCanvas;
    public GameObject SkillUpGradeBgCamera;
    public GameObject SkillUpgradeUI;
    public GameObject Collider;
    public GameObject CurrentFocus;
    public GameObject UnitStrengthCanvas; // ユニット強さ用のキャンバス
    public GameObject SkillList;
    public GameObject SkillDetail;
    public Sprite AtkSkillLine;
    public Sprite SpSkillLine;
    public Sprite NewSkillLine;
    public Material IconMat;
    public Button SkillListButton;
    public Text TotalValueText;
    public Text AddValueText;
    public Font ChiaroB;
    #endregion

    /// <summary>
    /// Starts as an empty list so it is not null before anything adds to it; as a public serialized
    /// field, Inspector data can replace it.
    /// </summary>
    public List<Camera> OtherCameraList = new List<Camera>();

    /// <summary>
    /// Unity calls this when the component or its GameObject is destroyed, including when its scene
    /// unloads. Destroy is deferred to the end of the frame, so each field is also set to null at
    /// once to stop later code in the same frame from using the doomed object.
    /// </summary>
    private void OnDestroy()
    {
        // このシーンで使われなくなる物はDestroyする
        if (SkillUpGradeCamera != null)
        {
            Destroy(SkillUpGradeCamera);
            SkillUpGradeCamera = null;
        }
        if (SkillUpGradeBgCanvas != null)
        {
            Destroy(SkillUpGradeBgCanvas);
            SkillUpGradeBgCanvas = null;
        }
        if (SkillUpGradeBgCamera != null)
        {
            Destroy(SkillUpGradeBgCamera);
            SkillUpGradeBgCamera = null;
        }

        // 上計三つはそのまま引き継いで使いたかったのでRemove
        // シーンが重複してしまうので
        if (SkillUpGradeUICanvas != null)
        {
            Destroy(SkillUpGradeUICanvas);
            SkillUpGradeUICanvas = null;
        }
        if (SkillUpGradeUICamera != null)
        {
            Destroy(SkillUpGradeUICamera);
            SkillUpGradeUICamera = null;
        }
        // The same check-destroy-clear pattern repeats for the collider, the UI object and the
        // board, so a field left unassigned is skipped without error.
        if (Collider != null)
        {
            Destroy(Collider);
            Collider = null;
        }
        if (SkillUpgradeUI != null)
        {
            Destroy(SkillUpgradeUI);
            SkillUpgradeUI = null;
        }
        if (SkillUpGradeBoard != null)
        {
            Destroy(SkillUpGradeBoard);
            SkillUpGradeBoard = null;
        }
    }

}
