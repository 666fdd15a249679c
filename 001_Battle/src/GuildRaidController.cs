/*
 * Drives the guild raid top screen. InitCoroutine first fetches the raid state and fills CtrlData,
 * then builds the top screen. It then loads three asset bundles in turn and waits until every one
 * has loaded. After that it shows the screen, plays the floor and hard-mode productions if they
 * are due, and finally lets the back button return to the guild scene. loadingCount and
 * loadedCount are shared by the asset coroutines so that retries still end with the counts equal.
 * Other methods post production flags to the server and set up the unit list for a sortie.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CriWare;
using System;
using UniRx;

public class GuildRaidController : Singleton<GuildRaidController>
{
    public GuildRaidData CtrlData;
    public GuildRaidInstance CtrlInstance;
    public GuildRaidObject CtrlObj;
    public GuildRaidTopController CtrlTop;
    public GuildRaidManager CtrlManager;
    public enum RaidRoomStatus
    {
        NONE,
        CREATE,
        SEARCH
    }
    public GuildRaidController.RaidRoomStatus raidRoomStatus;

    /// <summary>
    /// Each asset coroutine adds one to loadingCount on entry and one to loadedCount on success. A
    /// retry subtracts one before restarting, so each asset counts once. For example, with three
    /// assets where one fails once, loadingCount goes 3, 2, 3 and loadedCount ends at 3.
    /// </summary>
    int loadingCount;
    int loadedCount;

    public bool IsReceivedRoomListUpdate = false;

    void Start()
    {
        Init();
    }

    public void Init()
    {
        StartCoroutine("InitCoroutine");
    }

    IEnumerator InitCoroutine()
    {

        loadedCount = 0;
        loadingCount = 0;

        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.GuildRaid);
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        // GetDataCoroutine must finish first, because GuildRaidId and the other CtrlData values
        // used below are set there.
        yield return StartCoroutine("GetDataCoroutine");

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        // CtrlTop must exist before the raid background is loaded, because that coroutine stores
        // the instantiated map on CtrlTop.BackGrond.
        CtrlTop = CtrlInstance.InstanceGuildRaid().GetComponent<GuildRaidTopController>();
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
        // A retried load runs in a separate coroutine that is not awaited here. The loop below is
        // what actually waits for every asset to arrive.
        yield return StartCoroutine("AssetLoadBgUnitCoroutine");
        yield return StartCoroutine("AssetLoadBgGuildRaidCoroutine");
        yield return StartCoroutine("AssetLoadMissionRewardCoroutine");

        while(loadedCount != loadingCount){
            yield return 0;
        }

        CtrlTop.Init();
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
        CtrlInstance.InstanceCollider();
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

        // The productions start only after the scene fade has finished.
        while (Singleton<GameUIManager>.Instance.isSceneFadeing)
        {
            yield return 0;
        }

        if(CtrlData.isFloorProduct){
            yield return StartCoroutine(CtrlTop.FloorProductCoroutine());
        }

        // The hard-mode production is only considered while the server-side flag for this raid is
        // still unset.
        if(!(Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[CtrlData.GuildRaidId].dimension_quest_hard_production_flag)){
            
            bool isProd = false;
            // Takes the first quest marked hard on floor 1. The production is shown when
            // RequiredConditions returns an empty string for it. HardProdId is recorded even when
            // it is not, and if no such quest exists, isProd stays false.
            foreach(var dim in CacheManager.DimensionQuestMasterData[CtrlData.GuildRaidId.ToString()]){
                if(dim.Value.hard_flag == 1 && dim.Value.floor == 1){
                    isProd =  Singleton<GameDataManager>.Instance.userGuildRaidQuestData.RequiredConditions(CtrlData.GuildRaidId,dim.Value.id) == string.Empty;
                    CtrlData.HardProdId = dim.Value.id;
                    break;
                }
            }

            if(isProd){
                yield return StartCoroutine(CtrlTop.HardProductCoroutine());
            }

        }

        // The back event is registered only after all productions, so back cannot leave the scene
        // part-way through them.
        Singleton<BackButtonManager>.Instance.SetEvent(this,() => {
			Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
		});
        CtrlInstance.DestroyCollider();
      
    }

    IEnumerator GetDataCoroutine()
    {
        // isConnect stays true for the duration of the request.
        Singleton<GameDataManager>.Instance.isConnect = true;

        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/dimension/init"))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            if (nr.Error == null)
            {
                // The current dimension entry gives the raid id, which then keys the guild's
                // delivery points. The reward bar range from the category master is converted to
                // an int and used as MaxSize.
                if (Singleton<GameDataManager>.Instance.guildRaidData.IsOpenGuildRaid())
                {
                    CtrlData.GuildRaidId = Singleton<GameDataManager>.Instance.guildRaidData.dimensionData[Singleton<GameDataManager>.Instance.guildRaidData.dimensionId].dimension_id;
                    CtrlData.CurrentPoint = Singleton<GameDataManager>.Instance.userGuildData.Data.delivery_point[CtrlData.GuildRaidId];
                    CtrlData.GuildMemberNum = Singleton<GameDataManager>.Instance.userGuildData.Data.user_num;
                    CtrlData.MaxSize = Convert.ToInt32(CacheManager.DimensionCategoryMasterData[CtrlData.GuildRaidId.ToString()].reward_bar_range);
                }
                else
                {
                    // When the raid is closed, the popup's callback returns to the guild scene.
                    // The endless wait keeps this coroutine, and the InitCoroutine awaiting it,
                    // from running the rest of the setup.
                    CtrlInstance.InstanceEventEndPopup(() =>
                    {
                        Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Guild);
                    });
                    while (true)
                    {
                        yield return 0;
                    }
                }
            }
            else
            {
                // On error the request is retried in a new coroutine, and this call waits for the
                // retry to finish.
                yield return StartCoroutine("GetDataCoroutine");
            }

            Singleton<GameDataManager>.Instance.isConnect = false;
        }

    }

    public IEnumerator AssetLoadBgUnitCoroutine()
    {

        loadingCount++;
        string filename = "bu0002_tex";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/" + filename, false))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            // The isFristLoadTimeout setting sends the load down the failure path even when the
            // response has no error.
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                // Timeouts and other errors show the retry popup.
                if (res.Error != null || res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    // The first callback retries the load after undoing this attempt's count. The
                    // second returns to the logo. Both release the wait below.
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ",
                        () =>
                        {
                            loadingCount--;
                            StartCoroutine("AssetLoadBgUnitCoroutine");
                            isEnd = true;
                        },
                        () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        });
                    while(!isEnd){
                        yield return 0;
                    }
                    // This attempt ends without adding to loadedCount, whichever choice was made.
                    yield break;
                }
            }
            else
            {
                Texture2D tex = res.AssetBundle as Texture2D;
                // The sprite covers the whole texture with a centred pivot.
                CtrlData.UnitBGSprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height),new Vector2(0.5f,0.5f));
                loadedCount++;
            }
        }

    }

    public IEnumerator AssetLoadBgGuildRaidCoroutine()
    {
        loadingCount++;
        // The bundle path combines the raid id formatted with Complete(4) and the mode as an int,
        // NORMAL being 0 and HARD 1. A hard raid therefore ends in "_1_pre".
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/GuildRaid/gr" + CtrlData.GuildRaidId.Complete(4) + "_" + ((int)CtrlData.Mode).ToString() + "_pre", false))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.Error != null || res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ",
                        () =>
                        {
                            loadingCount--;
                            StartCoroutine("AssetLoadBgGuildRaidCoroutine");
                            isEnd = true;
                        },
                        () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        });
                    while(!isEnd){
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
                CtrlObj.GuildRaidMap = res.AssetBundle as GameObject;
                // The raw prefab is kept on CtrlObj, and a live instance of it becomes the top
                // screen's background.
                CtrlTop.BackGrond = Instantiate(CtrlObj.GuildRaidMap) as GameObject;
                loadedCount++;
            }
        }

    }

    public IEnumerator AssetLoadMissionRewardCoroutine()
    {
        loadingCount++;
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/Object/bo0005_pre", false))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            if (res.Error != null || Singleton<Config>.Instance.isFristLoadTimeout)
            {
                Singleton<AssetBundleManager>.Instance.CancelLoad();
                if (res.Error != null || res.isTimeout || Singleton<Config>.Instance.isFristLoadTimeout)
                {
                    bool isEnd = false;
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("いいえ",
                        () =>
                        {
                            loadingCount--;
                            StartCoroutine("AssetLoadMissionRewardCoroutine");
                            isEnd = true;
                        },
                        () =>
                        {
                            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
                            isEnd = true;
                        });
                    while(!isEnd){
                        yield return 0;
                    }
                    yield break;
                }
            }
            else
            {
                // Only the prefab is stored, and nothing here instantiates it.
                CtrlObj.MissionReward = res.AssetBundle as GameObject;
                loadedCount++;
            }
        }
    }

    /// <summary>
    /// Each id is posted under an indexed key, so ids [101, 205] become qids[0]=101 and
    /// qids[1]=205. The response is awaited but not inspected.
    /// </summary>
    public IEnumerator SetProductDataCoroutine(List<int> ids){

        Dictionary<string, string> post = new Dictionary<string, string>();
        for(int i = 0; i < ids.Count; ++i){
            post.Add("qids["+ i.ToString() + "]", ids[i].ToString());
        }
        Singleton<GameDataManager>.Instance.isConnect = true;
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/dimension/production/set", post, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
        }
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    public IEnumerator SetHardProductDataCoroutine(){
        
        Dictionary<string, string> post = new Dictionary<string, string>();
        // The server flag is set per raid, keyed by the current GuildRaidId.
        post.Add("dimension_id", CtrlData.GuildRaidId.ToString());
        Singleton<GameDataManager>.Instance.isConnect = true;
        using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(
            Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/dimension/production/hardflag/set", post, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
        }
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    /// <summary>
    /// Opens the unit list in sortie mode, loaded with the current party and this quest's gimmicks,
    /// bonuses and light values. act is handed to the list as SortieGuildRaid. The back button
    /// stays locked and the collider stays up until the closing delay ends.
    /// </summary>
    public IEnumerator SetUnitSelect(Action<long> act)
    {

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		CtrlInstance.InstanceCollider();
		CtrlInstance.InstanceUnitList();
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(Singleton<GameDataManager>.Instance.userUnitData.Data, Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)]);
		request.ChangeCallback += delegate(UnitListControllerV2.Response response) {
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};
		request.RemoveCallback += delegate(UnitListControllerV2.Response response) {
			Singleton<UnitMainV2Data>.Instance.isUnitInit = false;
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};

        // Gimmicks for the quest are appended to QuestGimmickList, and the list is not cleared
        // here.
        if(CacheManager.DimensionGimmickMasterData.ContainsKey(CtrlData.GuildRaidQuestId.ToString())){
            foreach(var gim in CacheManager.DimensionGimmickMasterData[CtrlData.GuildRaidQuestId.ToString()]){
                QuestGimmickClass gimData = new QuestGimmickClass();
                gimData.id = gim.Value.gimmick_id;
                gimData.level = gim.Value.gimmick_lv;
                Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
            }
        }

		Singleton<UnitListDataV2>.Instance.QuestComprehensionData = null;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();
		DimensionQuestDataModel questData = CacheManager.DimensionQuestMasterData[CtrlData.GuildRaidId.ToString()][CtrlData.GuildRaidQuestId.ToString()];
		// Element ids and the bonus value are set only when light_element_bonus is nonzero.
		// Otherwise they keep the new object's defaults.
		if (questData.light_element_bonus != 0) {
			Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int> ();
			Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add (questData.bonus_element_id1);
			Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add (questData.bonus_element_id2);
			Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = questData.light_element_bonus;
		}
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = questData.required_light;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = questData.minnimum_light;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = questData.light_curve_coefficient;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = questData.light_base_coefficient;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = questData.light_atk_enchant_value;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = questData.light_def_enchant_value;
		// The raid id and the quest id are carried in the two enchant value fields.
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = CtrlData.GuildRaidId;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = CtrlData.GuildRaidQuestId;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = GameDataManager.QuestType.EVENTMULTIQUEST;
		Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = GameDataManager.EventType.GuildRaid;
		Singleton<UnitListDataV2>.Instance.isSelectUnitLobby = true;
		UnitSortV2.DeleteQuestComprehensionClass();
		Singleton<UnitListControllerV2>.Instance.type = UnitListControllerV2.ListType.SORTIE;
		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(true);
		Singleton<UnitListControllerV2>.Instance.EndAction = new System.Action(Singleton<UnitListControllerV2>.Instance.GuildRaidUnitListEndAction);
		Singleton<UnitListControllerV2>.Instance.SortieGuildRaid = act;
		Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)];
		// The back button is unlocked and the collider removed only after a 0.3 second delay.
		yield return new WaitForSeconds(0.3f);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        CtrlInstance.DestroyCollider();
    }
}
