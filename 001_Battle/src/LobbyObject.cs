/*
 * Keeps one scene-wide Singleton holding the prefabs, popups, cameras, textures and materials that
 * lobby scripts reach through Singleton<LobbyObject>.Instance. LobbyMultiBaseObject reads
 * PipiFaceTex and PipiFaceAlphaTex here, and the quest list rows read the popup and detail
 * prefabs. OnDestroy drops the face textures and unloads every asset listed in LobbyTexture and
 * LobbyMaterial before the base Singleton cleanup runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class LobbyObject : Singleton<LobbyObject>
{
    public GameObject MultiBase;
    public GameObject LobbyTop;
    public GameObject SelectQuest;
    public GameObject QuestDetail;
    public GameObject RoomSettingPop;
    public GameObject RoomSelect;
    public GameObject StaminaEmptyPop;
    public GameObject Popup01Mid;
    public GameObject Popup02Mid;
    public GameObject InputPassPop;
    public GameObject SelectClassPop;
    public GameObject nowObject;
    public LobbyMultiBaseObject baseObject;
    public GameObject PhotonView;
    public AudioClip[] clip;
    public GameObject monitoringEvent;
    public GameObject BackImage;
    public GameObject HintPopupPre;
    public GameObject RaidEventPointPopup;
    public GameObject EventQuestRewardPopup;
    public GameObject EventQuestExchangePopup;
    public GameObject EventQuestChallengePopup;
    public CriAtomExPlayback Playback;
    public GameObject AdvListObj;
    public GameObject AccePopup;
    public GameObject RunePopup;
    public GameObject EventItemPopup;
    public GameObject EventMission;

    /// <summary>
    /// Face overlay textures indexed 0 to 3 by LobbyMultiBaseObject. All four share the single
    /// PipiFaceAlphaTex as their alpha.
    /// </summary>
    public Texture[] PipiFaceTex = new Texture[4];
    public Texture PipiFaceAlphaTex;
    public GameObject SearchRoomOption;

    public GameObject LobbyTopV2;
    public GameObject SelectQuestV2;
    public GameObject SearchRoomOptionV2;
    public GameObject TreasureBattlePopup;

    public GameObject SelectQuestV3;
    public GameObject UnityPartyV2Pre;

    public GameObject ScreenColliderPre;

    /// <summary>
    /// Assets added to these lists are unloaded with Resources.UnloadAsset when this object is
    /// destroyed, so only assets that may be unloaded then should be added.
    /// </summary>
    public List<Texture> LobbyTexture = new List<Texture>();
    public List<Material> LobbyMaterial = new List<Material>();

    public CompositeDisposable eventResources = new CompositeDisposable();

    public GameObject CanvasUIRoot;
    public Sprite UnitBgSprite;
    public Camera UICamera;

    public GameObject PreparationCanvasPre;

    public Camera PreparationCamera;

    //共通武器詳細画面
    public GameObject WeaponDetail;

    //バトルタワー
    public GameObject BattleTowerPrefab;
    public GameObject BattleTowerBackGround;
    public GameObject BattleTowerQuestListPrefab;

    //アイテム一覧
    public GameObject ItemPopup;

    //ユニット詳細画面
    public GameObject UnitDetailPopup;
    //ユーザーアイコン詳細画面
    public GameObject UserIconPopup;
    //共通のイベントランキング画面
    public GameObject EventRankingPopup;
    //タワー
    public GameObject TowerCameraObj;
    public GameObject ColliderPre;
    public GameObject Collider;

    //共通ウインドウ
    public GameObject UnitListPre;
    public GameObject UnitList;

    public GameObject AwakeItemPopup;

    protected override void OnDestroy()
    {
        // Nulls the face texture references without unloading them; only the two lists below are
        // unloaded.
        for (int i = 0; i < PipiFaceTex.Length; i++)
        {
            PipiFaceTex[i] = null;
        }
        PipiFaceAlphaTex = null;

        for (int i = 0; i < LobbyTexture.Count; i++)
        {
            Resources.UnloadAsset(LobbyTexture[i]);
        }
        LobbyTexture.Clear();

        for (int i = 0; i < LobbyMaterial.Count; i++)
        {
            Resources.UnloadAsset(LobbyMaterial[i]);
        }
        LobbyMaterial.Clear();

        // Runs the base Singleton cleanup after the assets are released.
        base.OnDestroy();
    }
}
