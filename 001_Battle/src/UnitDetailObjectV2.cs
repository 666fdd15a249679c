/*
 * Keeps the unit detail screen's object references on one singleton. The first group names live
 * screen objects, and the group ending in Pre names the prefabs. There is no logic here; callers
 * reach it through Singleton<UnitDetailObjectV2>.Instance, and the level-up controller reads the
 * Camera depth of UnitDetailCamera from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitDetailObjectV2 : Singleton<UnitDetailObjectV2>
{
    /// <summary>
    /// UnitDetailCamera needs a Camera component, because UnitLvUpControllerV2.Init reads its depth
    /// whenever isDetail is set.
    /// </summary>
    public GameObject UnitDetailCollider;
    public GameObject UnitDetailCanvas;
    public GameObject UnitDetailCamera;
    public GameObject UnitDetailMain;

    public GameObject AbilityPopup;
    public GameObject SkillDetailMain;
    public GameObject SightUnit;
    public GameObject BackStory;
    public GameObject BreakLimit;
    public GameObject AccessoryMain;
    public GameObject UnitLvUpCanvas;
    public GameObject VoiceMain;
    public GameObject UnitStrengthCanvas;
    public GameObject TutorialGuide;
    public GameObject EffectList;
    public GameObject UnitAwakeCanvas;
    public GameObject StackList;

    public GameObject UnitDetailColliderPre;
    public GameObject UnitDetailMainPre;
    public GameObject UnitDetailCameraPre;

    public GameObject AbilityPopupPre;
    public GameObject SkillDetailMainPre;
    public GameObject SightUnitPre;
    public GameObject BackStoryPre;
    public GameObject BreakLimitPre;
    public GameObject AccessoryMainPre;
    public GameObject UnitLvUpCanvasPre;
    public GameObject VoiceMainPre;
    /// <summary>
    /// Some prefabs, such as this one and the later equip and skin entries, have no matching live
    /// field in this class.
    /// </summary>
    public GameObject AcceMultPopV2Pre;
    public GameObject MultiWeaponDetailPre;
    public GameObject TutorialGuidePre;
    public GameObject UnitStrengthCanvasPre;
    public GameObject FavoriteUnitEquipAlertPopupPre;
    public GameObject UnitEquipPre;
    public GameObject EffectListPre;
    public GameObject UnitAwakeCanvasPre;
    public GameObject StackIconPre;
    public GameObject UnitSkinListCanvasPre;
    public GameObject StackListPre;
}
