using UnityEngine;

/// <summary>
/// Holds the scene objects and assets that the adventure parts reach through ctrlObj. When Build
/// has to add this component, every field is null.
/// </summary>
public class AdventureObject : MonoBehaviourCustom
{
	public GameObject UICanvas;
	public GameObject UIEffectCanvas;
	public GameObject UIMiniCharaManager;
	public GameObject AdventureContent;
	public GameObject UIScreen;
	public Camera DynamicCamera;
	public GameObject CharaParent;
	public GameObject EnemyCharaParent;
	public GameObject CharaImageContent;
	public GameObject ConversationContent;
	public GameObject TutoScreen;
	public GameObject TutoRoot;

	public GameObject Bg;
	/// <summary>
	/// Any serialized value replaces this initializer, so the length at run time need not be 3.
	/// </summary>
	public GameObject[] AllBg = new GameObject[3];
	public GameObject Conversation;
	public GameObject StConversation;
	public GameObject CurrentWindow;
	public GameObject TapCursol;
	public GameObject AdvCollider;
	public GameObject SkipPopup;
	public GameObject SkipScreen;
	public GameObject TutorialCrystalFocus;
	public GameObject TutorialMovei;
	public Sprite NormalSprite;

	public GameObject TextPre;
	public GameObject CharaNamePre;
	public GameObject ConversationPre;
	public GameObject TextBalloon01Pre;
	public GameObject TextBalloon02Pre;
	public GameObject TextBalloon03Pre;
	public GameObject TextBalloon04Pre;
	public GameObject TextBalloon05Pre;
	public GameObject TextBalloon06Pre;
	public GameObject DirectionPre;
	public GameObject CharaImagePre;
	public GameObject RotCharaPre;
	public GameObject UnitShadowPre;
	public GameObject TapCursolPre;
	public GameObject TapNextPre;
	public GameObject CoverBgColorPre;
	public GameObject AdvColliderPre;
	public GameObject TutorialCrystalFocusPre;
	public GameObject TutorialMoveiPre;
	public GameObject TutorialPopup01;
	public GameObject TutorialPopup02;
}
