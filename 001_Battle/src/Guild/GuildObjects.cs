/*
 * Keeps references to guild UI objects, a UI camera, the guild top base sprite and its materials
 * on one singleton component. When that component is destroyed, it unloads the textures held by
 * those materials and the base sprite, so the assets are released along with the object. None of
 * the other fields are touched during cleanup.
 */
using UnityEngine;
using System.Collections.Generic;

#region usings
 
#endregion 
namespace Guild {
public class GuildObjects : Singleton<GuildObjects> {
    // ギルドのチュートリアルPopup
    public GameObject	GuildTutorial;
    // ギルドのご利用ガイド表示Popup
    public GameObject	GuildSubscribePopup;
    // 部屋の選択画面Popup
    public GameObject   RoomSelect;
    // UIキャンバスオブジェクト
    public GameObject   CanvasUI;
    // UIキャンバスオブジェクトビュー
    public GameObject   CanvasUIRoot;
    // UIキャンバスオブジェクトカメラ
    public Camera        CanvasUICamera;
    // ミッションクリアポップアップ用
    public GameObject   GuildMissionPopup;

	/// <summary>
	/// Unity serializes these public fields, so they can be assigned in the Inspector.
	/// </summary>
	public GameObject	LaboPre;
	public GameObject	GuildTreasurePre;
	public GameObject	MemberBoardPre;
	public GameObject	GuildBasePre;
	public GameObject	QuestRoomPre;
	public GameObject	DestinyPre;
	public GameObject	ExchangePre;
	public GameObject	GuildRequestDetailPre;
	public GameObject	GuildDetailPre;
	public GameObject	CalenderBoardPre;
	public GameObject	RecommendListPre;
	public GameObject	HintPopupPre;
	public GameObject	ApplicantPre;
	public GameObject	GuildIconListPre;
	public GameObject	GuildMessgePre;
	public GameObject	GuildMessagePlansPre;
	public GameObject	GuildMessageNoticePre;
	public GameObject	GuildCreatePre;
	public GameObject	GuildSearchPre;
	public GameObject	GuildMemberDetailPre;
	public GameObject	GuildLaboPre;
	public GameObject	GuildLaboUpdatePre;
	public GameObject	GuildTopPre;
	public GameObject	GuildTopObj;
	public Sprite		GuildTopBaseSprite;
	/// <summary>
	/// These are the only materials whose textures OnDestroy unloads. Each material must expose
	/// _MainTex, because that texture is read without a HasProperty check.
	/// </summary>
	public List<Material> GuildTopMaterials;
	public GameObject	GuildGetTreasureTicketPre;
	public GameObject	QuestRoomJoinPre;
	public GameObject	QuestRoomObj;
	public GameObject Popup01Mid;
	public CriAtomExPlayback Playback;
	public GameObject AccePopup;
	public GameObject RunePopup;
	public GameObject EventItemPopup;
	public GameObject MissionCompEff;
	public GameObject MissionReceivePopup;
	public GameObject MissionDetailPopup;
	public GameObject MissionBasePopup;
	public GameObject ItemPopup;
    public GameObject UnitDetailPopup;
    public GameObject UserIconPopup;
    public GameObject WeaponDetail;
    public GameObject ColliderPre;
    public GameObject Collider;
    public GameObject UnitListPre;
    public GameObject UnitList;
	
	
#region Override from MonoBehaviour
	/// <summary>
	/// Each material goes through the same steps: unload its main texture, then clear that slot,
	/// then unload the alpha and cutout textures only when the shader has them. The list entry is
	/// then nulled, and the list is emptied once the loop ends.
	/// </summary>
	protected override void OnDestroy() {
        if (GuildTopMaterials != null && GuildTopMaterials.Count != 0) {
            for (int i = 0; i < GuildTopMaterials.Count; i++) {
                Resources.UnloadAsset(GuildTopMaterials [i].GetTexture("_MainTex"));
                // Once the texture is unloaded, this clears the material's pointer to it.
                GuildTopMaterials[i].SetTexture ("_MainTex", null);

                if (GuildTopMaterials [i].HasProperty ("_AlphaTex")) {
                    Resources.UnloadAsset(GuildTopMaterials [i].GetTexture("_AlphaTex"));
                }
            
                if (GuildTopMaterials [i].HasProperty ("_CutoutTex")) {
                    Resources.UnloadAsset(GuildTopMaterials[i].GetTexture("_CutoutTex"));
                }

                GuildTopMaterials [i] = null;
			}
			GuildTopMaterials.Clear();
		}
        
		// The sprite is reached through the singleton instance rather than through this. Setting
		// the field to null afterwards makes the null check skip a second unload.
		if (Singleton<GuildObjects>.Instance.GuildTopBaseSprite != null) {
			Resources.UnloadAsset(Singleton<GuildObjects>.Instance.GuildTopBaseSprite);
			Singleton<GuildObjects>.Instance.GuildTopBaseSprite = null;
		}
	}
#endregion // Override from MonoBehaviour
}
}
