/*
 * Holds GameObject references for a unit detail screen and has no behavior of its own. As public
 * fields of a MonoBehaviour they are serialized, set in the Unity inspector and read by other
 * code. The first group names scene objects such as canvases, a camera and two root objects. The
 * second group repeats most of those names with a Pre suffix and adds several more.
 */
using UnityEngine;

public class OtherUnitDetailObject : MonoBehaviour {
	public GameObject UnitDetailCollider;public GameObject UnitDetailCanvas;public GameObject UnitDetailCamera;public GameObject UnitDetailMain;
	public GameObject AbilityPopup;public GameObject SkillDetailMain;
	public GameObject SightUnit;public GameObject BackStory;public GameObject BreakLimit;
	public GameObject AccessoryMain;public GameObject UnitLvUpCanvas;public GameObject VoiceMain;
	public GameObject UnitStrengthCanvas;
	public GameObject TutorialGuide;public GameObject EffectList;
	public GameObject RootObject;public GameObject PopupRootObject;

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
    public GameObject AcceMultPopV2Pre;
	public GameObject MultiWeaponDetailPre;
	public GameObject TutorialGuidePre;
	public GameObject UnitStrengthCanvasPre;
	public GameObject FavoriteUnitEquipAlertPopupPre;
	public GameObject UnitEquipPre;
	public GameObject EffectListPre;
	public GameObject StackListPre;
	public GameObject StackIconPre;
}
