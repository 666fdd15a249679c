/*
 * A scene-wide singleton that holds references to lobby screens, prefabs, generated instances,
 * popups, cameras and canvases. Other lobby code reads these through Instance; for example, the
 * quest list entries take their popups and quest detail from it. Apart from holding fields, it
 * acts only when destroyed: it unloads the textures and materials collected in MultiTexture and
 * MultiMaterial through Resources.UnloadAsset and empties both lists before the base singleton's
 * OnDestroy runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BattleLobby
{
public class BattleLobbyObject : Singleton<BattleLobbyObject>
{
	//基本画面
	public GameObject Main;
	public GameObject QuestDetail;
	public GameObject questDetailObject;				// 生成元
	public GameObject questDetailDecisionObject;		// 生成先
	public GameObject QuestSelect;
	public GameObject questSelectObject;				// 生成元

	public GameObject MultiBase;
	//ポップアップ
	public GameObject SelectClassPop;
	public GameObject PopupMid01;
	public GameObject PopupMid02;
	public GameObject PopupMid02Reversee;
	public GameObject StaminaEmptyPop;
	public GameObject UserUnitUI;
	public GameObject RoomSettingPopup;
	public GameObject TelopBase;
	public GameObject UnitDetail;
	public GameObject UnitList;

	public GameObject unitListObj;
	public GameObject AccessoryList;
	public GameObject accessoryListObj;

	public GameObject BackGround;
	public GameObject ListBackGround;

	public GameObject PlayerObj;
	public GameObject nowRingObj;
	//招待

	public GameObject invitePopupPre;
	public Camera UnitCamera;
	public Camera UnitUICamera;

	//Canvas
	public Canvas UICanvas;
	public Canvas SceneObjectCanvas;

	public GameObject ChatUIObj;
	public GameObject AdvListObj;
	public GameObject ReportPopup;
	public GameObject HintPopupPre;
	public GameObject RaidEventPointPopup;
	public GameObject EventQuestExchangePopup;
	public GameObject EventQuestRewardPopup;
	public GameObject EventQuestChallengePopup;
	public UnityEngine.UI.Button LeaveBtn;
	public GameObject AccePopup;
	public GameObject RunePopup;
	public GameObject EventItemPopup;
	public GameObject SmallPopup;
	public GameObject NowPopup;
	public GameObject EventMission;

	/// <summary>
	/// チャット画面の箇条書きタップできる用のポップアップとリストの背景のGameObject
	/// </summary>
	public UnitDetailObj unitDetailObjectClass = new UnitDetailObj ();
	/// <summary>
	/// Pairs a unit's unique ID with a GameObject; one instance is created along with the singleton
	/// and shared through unitDetailObjectClass.
	/// </summary>
	public class UnitDetailObj
	{
		public long unitUniqueId;
		public GameObject unitDetailObj;
	}

	/// <summary>
	/// Every texture added here is unloaded when this object is destroyed.
	/// </summary>
	public List<Texture>  MultiTexture = new List<Texture>();
	public Camera OtherCamera;
	public Camera HeaderCamera;
	public Sprite UnitListTex;
	/// <summary>
	/// Materials added here are unloaded on destroy in the same way as MultiTexture.
	/// </summary>
	public List<Material>  MultiMaterial = new List<Material>();
	public GameObject WeaponDetail;

	/// <summary>
	/// イベントのポイントショップ
	/// </summary>
	public GameObject EventRankingPopup;

	/// <summary>
	/// イベントのミッションポップアップ
	/// </summary>
	public GameObject MissionReward;

	/// <summary>
	/// イベント用のクエストギミック発動時のポップアップ
	/// </summary>
	public GameObject QuestGimickPopup;

	/// <summary>
	/// クランクエストの募集制クエストの募集要項詳細(GameManagerHavePrefabsに乗ってるやつ)
	/// </summary>
	public GameObject GuildRequestDetailPre;

	/// <summary>
	/// ギミックのポップアップ表示(GameManagerHavePrefabsに乗ってるやつ)
	/// </summary>
	public GameObject GimmickIconPre;

	/// <summary>
	/// イベントクエスト選択時に表示する報酬ポイントを表示するポップアップ
	/// </summary>
	public GameObject EventPointInfoPre;

	/// <summary>
	/// 次元の狭間用演出
	/// </summary>
	public GameObject DimensionRewardPopup;

	/// <summary>
	/// Unloading and clearing happen before base.OnDestroy, and clearing the lists drops the
	/// references to the unloaded assets.
	/// </summary>
	protected override void OnDestroy()
	{
		//マルチで変えているテクスチャをアンロード
		for (int i = 0; i < MultiTexture.Count; i++)
		{
			Resources.UnloadAsset (MultiTexture [i]);
		}
		MultiTexture.Clear ();
		//マルチで変えているマテリアルをアンロード
		for (int i = 0; i < MultiMaterial.Count; i++)
		{
			Resources.UnloadAsset (MultiMaterial [i]);
		}
		MultiMaterial.Clear ();
		base.OnDestroy();
	}
}
}
