/*
 * Holds the solo screen's scene objects and prefabs in one singleton, most of them assigned in the
 * inspector. SoloManager fills the runtime fields, such as Root, QuestListContent, World, LineObj,
 * PositionRoot and ColliderScreen, as it builds the screen. OnDestroy unloads each listed texture
 * and material, destroys any screen collider that remains, and then hands over to the base
 * singleton teardown.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoloObject : Singleton<SoloObject>
{
    public GameObject SoloUICanvas ;		//ソロ全体
    public GameObject CurrentUI ;
    public GameObject CurrentPopUp ;
    /// <summary>
    /// The array is created with four slots, but a size set in the inspector replaces this default.
    /// </summary>
    public GameObject[] UnitShadows = new GameObject[4];
    public GameObject Player ;
    public GameObject PlayerUnit ;
    /// <summary>
    /// Replaced each time SoloManager.LoadWorld runs. The previous map is destroyed first, and the
    /// field stays null if the new load returns nothing.
    /// </summary>
    public GameObject World;
    public GameObject Root ;
    public GameObject QuestListContent ;
    public GameObject QuestListTabBackButton;
    /// <summary>
    /// Set from the position prefab once it loads. It keeps its previous value when that asset is
    /// missing.
    /// </summary>
    public Transform PositionRoot ;
    public GameObject BgCanvas ;
    public GameObject UnitLoadObj ;
    public GameObject NextNewIcon ;
    /// <summary>
    /// Holds at most one full-screen collider, created by SoloManager.CreateCollider and cleared by
    /// DestroyCollider or by OnDestroy.
    /// </summary>
    public GameObject ColliderScreen ;
    public GameObject DramRoll ;
    public GameObject SarchErrorObject ;

    public GameObject SoloEventBannerList;
    public GameObject EventPage;

    /// <summary>
    /// Two slots by default, which the inspector can resize.
    /// </summary>
    public Sprite[] PageSprite = new Sprite[2];

    public GameObject GetTresureItem ;
    public GameObject SoloEventIcon;
    public GameObject SoloExpIcon;
    public GameObject SoloEventNewIcon;
	public GameObject RocationInfo ;
    public GameObject LineObj;

	//Tutorial
    public GameObject TutorialCanvas;

    public GameObject TutorialBattleButtonObj;

    public GameObject TutorialCursol;
    public GameObject TutorialQuestCanvas;
	public GameObject TutorialParty01 ;
	public GameObject TutorialParty02 ;
    public GameObject TutorialGuide;
	public GameObject TutorialBattleStep ;	//戦闘終了
	public GameObject TutorialTresureStep ;	//探索完了

	public GameObject DropDetailPopup;

    //Solo
    public GameObject SoloPre;							//ソロ表示統括
    public GameObject SelectStoryPre;					//派生ストーリー選択
    public GameObject SelectQuestPre;					//クエスト選択
    public GameObject SelectExpQuestPre; 				//EXPクエスト選択
    public GameObject PreparationQuestPre; 			    //出撃準備(キョリを使う)
    public GameObject QuestNameBasePre;
    public GameObject StoryNameBasePre;
    public GameObject PlayerSymbolPre;                   //プレイヤーシンボル
    public GameObject NextStoryPre;                      //次のイベント(NEW)
    public GameObject NewStoryPre;						//新規series解放
    public GameObject CompletePre;						//series クリアー

    public GameObject RareMonsterBalloonPre;			//レアモンスター吹き出し
    public GameObject RefineQuestPopupPre;               //強化クエスト
    public GameObject QuestPopupPre;                    //クエスト確認(スタミナ消費表示)
    public GameObject UnityPartyPre;						//出撃準備型
    public GameObject QuestPopupStaminaEmrtyPre;         //クエスト確認(スタミナ不足)
    public GameObject LocationNamePre;                   //ステップ名前
    public GameObject StepBattlePre;                     //ステップ戦闘可
    public GameObject StepClearedPre;                   //ステップ 攻略済み
    public GameObject StepDontPlacePre;                 //ステップ移動不可
    public GameObject StepTreasurePre;                  //ステップ開封前
    public GameObject StepUnknownPre;                   //ステップ 未知

    public GameObject SoloScreenColliderPre;
    public GameObject PreparationBattleStepPre;

    public GameObject DramRollBasePre;					//ガチャ風演出
    public GameObject DegreeDramRollPre;				//ガチャ風演出:ノーマルorハード
    public GameObject RecommendLvDramRollPre;			//ガチャ風演出:推奨LV
	
    public GameObject SoloLinePre;						//演出用線
    public GameObject LineObjectsPre;					//ライン表示消し用

	public GameObject TipsPopupPre;						//ポップアップ
    public GameObject SoloEventBannerBasePre;
    public GameObject PageIconPre;

    public GameObject EventAdvNameBasePre;
    public GameObject EventQuestBasePre;

    public GameObject EventMissionPre;                  //ミッション菩提樹表示
    public GameObject RocationInfoPre;                  //座標

    public GameObject AddItemSelectPopupV2Pre;	//アイテム詰忘れ

    /// <summary>
    /// Each entry in these two lists is passed to Resources.UnloadAsset on destroy, and the lists
    /// are then cleared, so only assets meant to be unloaded with this screen should be added.
    /// </summary>
    public List<Material> SoloMaterial = new List<Material>();
    public List<Texture> SoloTexture = new List<Texture>();

    public GameObject HintPopupPre;

	//Tutorial
    public GameObject TutorialCanvasPre;

	public GameObject TutorialNextPre ;
    
    public GameObject TutorialQuestCanvasPre;
    public GameObject TutorialBackGround;
	public GameObject TutorialPopupPre ;		//テキスト表示
	public GameObject TutorialImagePopup ;		//ガイド画像
	public GameObject TutorialGuidePopupPre ;	//ガイド文章

	public GameObject RunePopupPre ;
	public GameObject AccePopupPre ;
	
	

    /// <summary>
    /// Textures are unloaded before materials. Both lists are emptied after unloading, so no
    /// unloaded asset is left in a list.
    /// </summary>
    protected override void OnDestroy ()
    {
        for (int i = 0; i < SoloTexture.Count; i++)
        {
            Resources.UnloadAsset(SoloTexture[i]);
        }
        SoloTexture.Clear();

        for (int i = 0; i < SoloMaterial.Count; i++)
        {
            Resources.UnloadAsset(SoloMaterial[i]);
        }
        SoloMaterial.Clear();

        // The collider sits under the GameUIManager canvas, not under this object, so it is
        // destroyed explicitly.
        if (ColliderScreen != null)
        {
            Destroy(ColliderScreen);
            ColliderScreen = null;
        }

        // base.OnDestroy runs last so the singleton's own cleanup happens after this object's
        // assets are released.
        base.OnDestroy();
    }
}
