/*
 * Drives the guild screen: at start it fetches guild settings from the server, loads a background
 * asset bundle (retrying through a timeout popup), builds the guild top UI, and then either
 * initialises it for a guild member or shows recommended guilds to a player whose guild id is 0.
 * Most network steps share one pattern: disable the back button, show a loading window, poll a
 * NetworkResponse one frame at a time until IsDone, then restore both. The remaining public
 * members are helpers used by other guild screens: confirmation popups that play a close animation
 * before running a callback, Photon player property setup, zero-padded ID strings, a mission
 * download, and unit selection for the current guild quest room. Unit selection fills the shared
 * UnitListDataV2 singleton from cached master data. The collider and unit list objects are kept
 * one at a time through references held on the GuildObjects singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

namespace Guild
{
    public partial class GuildManager : Singleton<GuildManager>
    {
        /// <summary>
        /// Asset bundle path for the guild background. LoadBackGround and LoadInstanceBackGround
        /// both load it: the first only to confirm the download succeeds, the second to instantiate
        /// it under the guild top.
        /// </summary>
        private const string BackGroundURL = "/Image/Ui_bg/bu0015_pre";
        /// <summary>
        /// Relative endpoint that GetData appends to the server program path; its response supplies
        /// the applicant flag, rename cost, sub-master limit and initial messages.
        /// </summary>
        private const string GetDataURL = "api/guild/init";
        private const string GetMissionDataURL = "api/guild/get/mission";

        public bool IsReceivedRoomListUpdate = false;
        public bool isDisconnect = false;
        public bool IsFailedConnect = false;
        public bool IsApplicant = false;
        /// <summary>
        /// Rename cost read from guild_change_name_use_num in GetData; it stays 0 until that
        /// request finishes.
        /// </summary>
        public int ChangeNameUseJem = 0;
        /// <summary>
        /// Filled by GetData from the guild_message array. It is cleared first, so it holds only
        /// the latest response and stays empty when that array is missing or not an array.
        /// </summary>
        public List<GuildMessageData> FirstMessageDatas = new List<GuildMessageData>();
        public long RaidBossHealthPer1Gauge = 100000L;
        /// <summary>
        /// Default of 2, which GetData overwrites with guild_sub_master_max once the init response
        /// arrives.
        /// </summary>
        public int SubMasterMAX = 2;
        /// <summary>
        /// Room whose quest type, event type, quest id and difficulty id SetUnitSelect reads. It
        /// must be set before that method runs, because it is dereferenced without a null check.
        /// </summary>
        public GuildQuestRoomData nowGuildQuestRoomData = null;

        /// <summary>
        /// Set to true only when LoadBackGround finishes without a timeout. Start polls it, so a
        /// retry started from the timeout popup still holds Start at that point until a later
        /// attempt succeeds.
        /// </summary>
        private bool endLoadBackGround = false;

        /// <summary>
        /// The order matters. Server data comes first, then background confirmation, then the top
        /// UI; LoadInstanceBackGround runs after MakeTop because it parents the background under
        /// the top's BackGround object.
        /// </summary>
        private IEnumerator Start()
        {
            yield return StartCoroutine(GetData());
            // Started without yielding on it, because a timeout restarts LoadBackGround as a new
            // coroutine from the popup. Waiting on this first run alone would resume Start even
            // when the load failed; the flag loop below waits for whichever attempt succeeds.
            StartCoroutine(LoadBackGround());

            while (!endLoadBackGround)
            {
                yield return 0;
            }

            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Guild);
            // The back button stays off while the top and background are built, and is re-enabled
            // at the end of Start.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            
            // MakeTop's return value is stored here at once, so LoadInstanceBackGround on the next
            // line can find the top's GuildTopController. ChildAdd stores the same object again
            // one frame later.
            Singleton<GuildObjects>.Instance.GuildTopObj = MakeTop();
            yield return StartCoroutine(LoadInstanceBackGround());

            // A guild id of 0 marks a player with no guild. Members get the full top
            // initialisation; others get the balloon check and the recommended guild list popup.
            if (Singleton<GameDataManager>.Instance.userGuildData.Data.id != 0)
            {
                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Init();
            }
            else
            {
                Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().CheckBalloon();
                MakeRecommendGuildList();
            }
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        /// <summary>
        /// Sends a query with value set to 1 to the guild release endpoint and waits for completion
        /// without reading the response. It disables the back button and drops its last registered
        /// event before the request, and re-enables it afterwards.
        /// </summary>
        IEnumerator DebugReleaseGuild()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            QueryParams.Add("value", "1");
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/release", QueryParams, true, true, null))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Same flow as DebugReleaseGuild, but it calls the leave-request endpoint with no query
        /// parameters and does not read the response.
        /// </summary>
        IEnumerator DebugLeaveGuild()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/guild/request/leave", null, true, true, null))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Requests the guild init data and copies the fields listed on GuildManager from its data
        /// object. The loading window and back button are restored only after parsing, so the UI
        /// stays blocked until all fields are set.
        /// </summary>
        private IEnumerator GetData()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + GetDataURL, null, true, true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                FirstMessageDatas.Clear();
                // Any nonzero guild_join_request_flg counts as applicant; for example 2 gives true
                // and 0 gives false.
                IsApplicant = nr.JsonData["data"]["guild_join_request_flg"].ToInt32() == 0 ? false : true;
                ChangeNameUseJem = nr.JsonData["data"]["guild_change_name_use_num"].ToInt32();
                SubMasterMAX = nr.JsonData["data"]["guild_sub_master_max"].ToInt32();

                // The message list is optional in the response. Each element is wrapped in a new
                // GuildMessageData through Set and appended in server order.
                if (nr.JsonData["data"]["guild_message"] != null && nr.JsonData["data"]["guild_message"].IsArray)
                {
                    for (int i = 0; i < nr.JsonData["data"]["guild_message"].Count; ++i)
                    {
                        GuildMessageData _data = new GuildMessageData();
                        _data.Set(nr.JsonData["data"]["guild_message"][i]);
                        FirstMessageDatas.Add(_data);
                    }
                }
                
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Checks that the background bundle can be loaded, opening its own Load-type loading
        /// window for the duration. It only sets endLoadBackGround; nothing is instantiated here.
        /// </summary>
        private IEnumerator LoadBackGround()
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(BackGroundURL))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                if (!nr.isTimeout)
                {
                    endLoadBackGround = true;
                }
                else
                {
                    // On timeout the popup offers two callbacks: one restarts this coroutine,
                    // which opens a fresh loading window, and the other sends the player back to
                    // the logo through GoBackLogo.
                    Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () => { StartCoroutine(LoadBackGround()); }, GoBackLogo);
                }

                // Runs on success and on timeout alike, so every attempt closes the loading window
                // it opened.
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            }
        }

        /// <summary>
        /// Loads the background bundle again and instantiates it under the top's BackGround object
        /// with scale one. It has no timeout branch, so it relies on LoadBackGround having already
        /// succeeded.
        /// </summary>
        IEnumerator LoadInstanceBackGround()
        {
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(BackGroundURL))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                GameObject back = (GameObject)Instantiate(nr.AssetBundle);
                back.transform.SetParent(Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().BackGround.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(back, Vector3.one);

                // Passing true includes inactive children, so every transform in the instantiated
                // background, including the root, gets layer 8.
                Transform[] child = back.transform.GetComponentsInChildren<Transform>(true);
                foreach (var c in child)
                {
                    c.gameObject.layer = 8;
                }
            }
        }

        /// <summary>
        /// Used as the exit option of the timeout popup; the scene manager's GoBackLogo coroutine
        /// runs on this component.
        /// </summary>
        private void GoBackLogo()
        {
            StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
        }

        /// <summary>
        /// Instantiates the recommended-guild popup on the canvas content layer and starts its
        /// GuildRequestPopupController.Init coroutine on this manager, so that coroutine stops if
        /// this manager is destroyed.
        /// </summary>
        public void MakeRecommendGuildList()
        {
            GameObject request = GameObject.Instantiate(Singleton<GuildObjects>.Instance.RecommendListPre);
            request.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(request, Vector3.one);
            StartCoroutine(request.GetComponent<GuildRequestPopupController>().Init());
        }

        /// <summary>
        /// Places the guild tutorial prefab on the canvas content layer at scale one. It adds no
        /// handlers; the prefab itself is left to handle closing.
        /// </summary>
        void MakeGuildTutrial()
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.GuildTutorial);
            pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
        }

        /// <summary> ギルドTOPを生成する。 </summary>
        public GameObject MakeTop()
        {
            // The top is parented to CanvasUIRoot, not the content layer that holds the popups.
            // Material setup is deferred to ChildAdd, so the returned object has not had its
            // materials replaced yet when the caller receives it.
            GameObject guildTop = Instantiate(Singleton<GuildObjects>.Instance.GuildTopPre);
            guildTop.transform.SetParent(Singleton<GuildObjects>.Instance.CanvasUIRoot.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(guildTop, Vector3.one);
            StartCoroutine(ChildAdd(guildTop));
            return guildTop;
        }

        /// <summary>
        /// Waits one frame, then records the top and replaces every non-null SpriteRenderer and
        /// ParticleSystemRenderer material with its own copy. GuildTopMaterials is rebuilt as a new
        /// list, so it holds only the copies made for this top.
        /// </summary>
        IEnumerator ChildAdd(GameObject obj)
        {
            yield return 0;
            Singleton<GuildObjects>.Instance.GuildTopObj = obj;
            SpriteRenderer[] child = obj.transform.GetComponentsInChildren<SpriteRenderer>(true);
            Singleton<GuildObjects>.Instance.GuildTopMaterials = new List<Material>();


            foreach (SpriteRenderer c in child)
            {
                // A child named Base has its sprite stored as GuildTopBaseSprite on GuildObjects.
                if (c.name == "Base")
                {
                    Singleton<GuildObjects>.Instance.GuildTopBaseSprite = c.sprite;
                    c.sprite = Singleton<GuildObjects>.Instance.GuildTopBaseSprite;
                }

                if (c.material != null)
                {
                    // Copying the material and assigning the copy back means the entries in
                    // GuildTopMaterials are exactly the materials this top's renderers draw with.
                    Material mat = new Material(c.material);
                    Singleton<GuildObjects>.Instance.GuildTopMaterials.Add(mat);
                    c.material = mat;
                }
            }

            ParticleSystemRenderer[] pChild = obj.transform.GetComponentsInChildren<ParticleSystemRenderer>(true);

            foreach (ParticleSystemRenderer c in pChild)
            {
                if (c.material != null)
                {
                    Material mat = new Material(c.material);
                    Singleton<GuildObjects>.Instance.GuildTopMaterials.Add(mat);
                    c.material = mat;
                }
            }
        }

        /// <summary>
        /// Sets the Photon player name from the user name in every case, including id 0. Party data
        /// is sent as custom properties only for a nonzero unit id, which is looked up in
        /// userUnitData.Data.
        /// </summary>
        public void InitPlayer(long id, GameDataManager.EventType eventType)
        {
            PhotonNetwork.playerName = Singleton<UserDataController>.Instance.UserName;

            if (id == 0)
            {
                return;
            }

            // Guild raids publish the unit through SetDimensionPlayerHash; every other event type
            // uses SetSelectLeaderUnitPlayerHash.
            if (eventType == GameDataManager.EventType.GuildRaid)
            {
                //自分の現在の編成データを送る
                PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetDimensionPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
            }
            else
            {
                //自分の現在の編成データを送る
                PhotonNetwork.SetPlayerCustomProperties(Singleton<MultiPropertyManager>.Instance.SetSelectLeaderUnitPlayerHash(Singleton<GameDataManager>.Instance.userUnitData.Data[id]));
            }
        }

        /// <summary>
        /// Shows a fixed confirmation popup for an ended event. It can be closed through its
        /// positive button or the back button; both run the close animation, re-enable the back
        /// button, invoke the optional action and destroy the popup.
        /// </summary>
        public void MakeEventEndPopup(Action action = null)
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.Popup01Mid);
            RectTransform popTr = pop.GetComponent<RectTransform>();
            popTr.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popTr.localScale = Vector3.one;
            popTr.localPosition = Vector3.zero;
            popTr.sizeDelta = Vector2.zero;
            PopupObjects popObjects = pop.GetComponent<PopupObjects>();

            popObjects.titleText.text = "確認";
            popObjects.detailText.text = "イベントが終了しました。";

            // First handles only one click. TakeUntilDestroy(this) ends the stream if the manager
            // is destroyed, and AddTo(pop) disposes the subscription when the popup is destroyed.
            popObjects.positiveBtn.OnClickAsObservable()
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                    {
                        // This removes the back-button event registered below, since the button
                        // click closes the popup without going through the back button.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        // The back button stays disabled until the callback passed with PopupFlag
                        // and false runs. Only then is the action invoked and the popup destroyed,
                        // so the action runs after the closing animation.
                        popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            if (action != null)
                            {
                                action();
                            }

                            Destroy(pop);
                        }
                            );
                    }
                ).AddTo(pop);

            // Registers the back button as a second way to close. Unlike the click path it does
            // not call DeleteLastEvent; the back button passes this object and the OK_SMALL sound
            // name to SetEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }

                    Destroy(pop);
                }
                    );
            }, SE_NAME.OK_SMALL, null);
        }

        /// <summary>
        /// Same close flow as MakeEventEndPopup; only the detail text differs, here stating that no
        /// raid boss is present.
        /// </summary>
        public void MakeRaidEventEndPopup(Action action = null)
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.Popup01Mid);
            RectTransform popTr = pop.GetComponent<RectTransform>();
            popTr.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popTr.localScale = Vector3.one;
            popTr.localPosition = Vector3.zero;
            popTr.sizeDelta = Vector2.zero;
            PopupObjects popObjects = pop.GetComponent<PopupObjects>();

            popObjects.titleText.text = "確認";
            popObjects.detailText.text = "現在レイドボスは出現しておりません。";

            popObjects.positiveBtn.OnClickAsObservable()
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                    {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            if (action != null)
                            {
                                action();
                            }

                            Destroy(pop);
                        });
                    }
                ).AddTo(pop);

            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }

                    Destroy(pop);
                });
            }, SE_NAME.OK_SMALL, null);
        }

        /// <summary>
        /// Same close flow as MakeEventEndPopup, with a detail text about no raid being present.
        /// </summary>
        public void MakeSmallRaidEventEndPopup(Action action = null)
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.Popup01Mid);
            RectTransform popTr = pop.GetComponent<RectTransform>();
            popTr.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popTr.localScale = Vector3.one;
            popTr.localPosition = Vector3.zero;
            popTr.sizeDelta = Vector2.zero;
            PopupObjects popObjects = pop.GetComponent<PopupObjects>();

            popObjects.titleText.text = "確認";
            popObjects.detailText.text = "現在レイドは出現しておりません。";

            popObjects.positiveBtn.OnClickAsObservable()
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                    {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            if (action != null)
                            {
                                action();
                            }

                            Destroy(pop);
                        });
                    }
                ).AddTo(pop);

            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }

                    Destroy(pop);
                }
                    );
            }, SE_NAME.OK_SMALL, null);
        }

        /// <summary>
        /// Same text and close flow as MakeEventEndPopup, but it places the popup with
        /// InitRectTransform instead of setting scale, position and sizeDelta one by one.
        /// </summary>
        public void InstanceEventEndPopup(Action action = null)
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.Popup01Mid);
            RectTransform popTr = pop.GetComponent<RectTransform>();
            popTr.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
            PopupObjects popObjects = pop.GetComponent<PopupObjects>();

            popObjects.titleText.text = "確認";
            popObjects.detailText.text = "イベントが終了しました。";

            popObjects.positiveBtn.OnClickAsObservable()
                .First()
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                    {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            if (action != null)
                            {
                                action();
                            }

                            Destroy(pop);
                        });
                    }
                ).AddTo(pop);

            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate ()
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                popObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }

                    Destroy(pop);
                });
            }, SE_NAME.OK_SMALL, null);
        }

        /// <summary>
        /// Builds a popup with the caller's title and detail and labels the positive button's Text
        /// child as OK. It wires no click or back-button handler, so the caller must attach those
        /// and destroy the returned object.
        /// </summary>
        public GameObject MakeNotJoinPopup(string title, string detail)
        {
            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.Popup01Mid);
            RectTransform popTr = pop.GetComponent<RectTransform>();
            popTr.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popTr.localPosition = Vector3.zero;
            popTr.localScale = Vector3.one;
            popTr.sizeDelta = Vector2.zero;
            PopupObjects popObjects = pop.GetComponent<PopupObjects>();
            popObjects.titleText.text = title;
            popObjects.detailText.text = detail;

            popObjects.positiveBtn.transform.FindChild("Text").GetComponent<Text>().text = "OK";

            return pop;
        }

        /// <summary>
        /// Starts a load on the UIAssetLoadController attached to the image's GameObject and
        /// finishes after one frame. It does not wait for the load to complete; the component must
        /// be present or the Load call dereferences null.
        /// </summary>
        public IEnumerator GetSpriteAssetBundle(string url, RawImage image)
        {
            UIAssetLoadController loader = image.GetComponent<UIAssetLoadController>();

            loader.Load(url, false, true);
            yield return 0;
        }

        /// <summary>
        /// Pads ids to four digits: 7 gives 0007, 42 gives 0042 and 123 gives 0123. Values of 1000
        /// or more are returned unpadded, so 12345 gives 12345; 0 gives 0000.
        /// </summary>
        public string ConvertID(int id)
        {
            string id_st = "0001";

            // A negative id falls back to the default string 0001 instead of being padded.
            if (id < 0)
            {
                return id_st;
            }
            if (id < 10)
            {
                id_st = "000" + id;
            }
            else if (id < 100)
            {
                id_st = "00" + id;
            }
            else if (id < 1000)
            {
                id_st = "0" + id;
            }
            else { id_st = id.ToString(); }

            return id_st;
        }

        #region Mission
        /// <summary>
        /// Runs the mission download on this manager, then calls endAction, which must not be null
        /// because it is invoked without a check.
        /// </summary>
        public void StartConnect(Action endAction)
        {
            StartCoroutine(StartConnectCoroutine(endAction));
        }

        IEnumerator StartConnectCoroutine(Action endAction)
        {
            yield return StartCoroutine(downLoadMission());
            endAction();
        }

        /// <summary>
        /// Waits for the mission endpoint with the back button disabled but without a loading
        /// window. The response is not read here.
        /// </summary>
        private IEnumerator downLoadMission()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + GetMissionDataURL, null, true, true))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
        #endregion

        /// <summary>
        /// Opens the sortie unit list for nowGuildQuestRoomData. It loads the quest's gimmicks and
        /// light settings from cached master data into UnitListDataV2, configures the list
        /// controller, and stores act as the guild raid sortie callback. The collider and disabled
        /// back button remain until the 0.3 second wait at the end.
        /// </summary>
        public IEnumerator SetUnitSelect(Action<long> act)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            InstanceCollider();
            InstanceUnitList();

            // The request pairs all owned units with the current party. GetPartyNum converts
            // CurrentPartyId into the index used on partyData.Data.
            UnitListControllerV2.Request request = new UnitListControllerV2.Request(
                Singleton<GameDataManager>.Instance.userUnitData.Data,
                Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)]);

            // Both the confirm and back callbacks end the unit list through UnitListEndAction.
            // Only the back path also clears UnitMainV2Data.isUnitInit.
            request.ChangeCallback += delegate (UnitListControllerV2.Response response)
            {
                //決定ボタンコールバック
                Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
            };

            request.RemoveCallback += delegate (UnitListControllerV2.Response response)
            {
                Singleton<UnitMainV2Data>.Instance.isUnitInit = false;
                //戻るボタンコールバック
                Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
            };

            // Gimmicks are appended to the shared QuestGimmickList as it stands. Each lookup is
            // guarded by ContainsKey, so a quest with no gimmick entry adds nothing.
            switch (nowGuildQuestRoomData.questType)
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    if (CacheManager.MultiQuestGimmickMasterData.ContainsKey(nowGuildQuestRoomData.quest_id + ""))
                    {
                        foreach (var gim in CacheManager.MultiQuestGimmickMasterData[nowGuildQuestRoomData.quest_id + ""])
                        {
                            QuestGimmickClass gimData = new QuestGimmickClass();
                            gimData.id = gim.Value.gimmick_id;
                            gimData.level = gim.Value.gimmick_lv;
                            Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                        }
                    }
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (nowGuildQuestRoomData.eventType)
                    {
                        // Raid rooms add no gimmicks and, in the next switch, no light data.
                        case GameDataManager.EventType.Raid:
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            // Guild raid gimmicks are keyed by quest id, while other event quests
                            // below are keyed by difficulty id.
                            if (CacheManager.DimensionGimmickMasterData.ContainsKey(nowGuildQuestRoomData.quest_id + ""))
                            {
                                foreach (var gim in CacheManager.DimensionGimmickMasterData[nowGuildQuestRoomData.quest_id + ""])
                                {
                                    QuestGimmickClass gimData = new QuestGimmickClass();
                                    gimData.id = gim.Value.gimmick_id;
                                    gimData.level = gim.Value.gimmick_lv;
                                    Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                                }
                            }
                            break;
                        default:
                            if (CacheManager.EventQuestGimmickMasterData.ContainsKey(nowGuildQuestRoomData.difficulty_id + ""))
                            {
                                foreach (var gim in CacheManager.EventQuestGimmickMasterData[nowGuildQuestRoomData.difficulty_id + ""])
                                {
                                    QuestGimmickClass gimData = new QuestGimmickClass();
                                    gimData.id = gim.Value.gimmick_id;
                                    gimData.level = gim.Value.gimmick_lv;
                                    Singleton<UnitListDataV2>.Instance.QuestGimmickList.Add(gimData);
                                }
                            }
                            break;
                    }
                    break;
            }

            Singleton<UnitListDataV2>.Instance.QuestComprehensionData = null;
            // A fresh instance is created on every call, so values from a previous room do not
            // carry over. For Raid rooms, or quest types matching no case, it stays at its
            // defaults.
            Singleton<UnitListDataV2>.Instance.QuestComprehensionData = new QuestComprehensionClass();

            switch (nowGuildQuestRoomData.questType)
            {
                case GameDataManager.QuestType.MULTIQUEST:
                    // Multi quests are looked up by difficulty id, then quest id. Here
                    // enchant_value_2 receives the difficulty id and enchant_value_3 the quest id.
                    MultiQuestDataModel mulltiData = CacheManager.MultiQuestMasterData[nowGuildQuestRoomData.difficulty_id + ""][nowGuildQuestRoomData.quest_id + ""];
                    if (mulltiData != null)
                    {
                        // A bonus of 0 leaves element_ids and bonus_value at their defaults.
                        // Otherwise both bonus element ids are listed, in the order id1 then id2.
                        if (mulltiData.light_element_bonus != 0)
                        {
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id1);
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(mulltiData.bonus_element_id2);
                            Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = mulltiData.light_element_bonus;
                        }
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = mulltiData.required_light;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = mulltiData.minnimum_light;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = mulltiData.light_curve_coefficient;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = mulltiData.light_base_coefficient;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = mulltiData.light_atk_enchant_value;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = mulltiData.light_def_enchant_value;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowGuildQuestRoomData.difficulty_id;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowGuildQuestRoomData.quest_id;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowGuildQuestRoomData.questType;
                        Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowGuildQuestRoomData.eventType;
                    }
                    break;
                case GameDataManager.QuestType.EVENTMULTIQUEST:
                    switch (nowGuildQuestRoomData.eventType)
                    {
                        case GameDataManager.EventType.Raid:
                            break;
                        case GameDataManager.EventType.GuildRaid:
                            // Guild raid data uses the same difficulty-then-quest key order and
                            // field mapping as multi quests, but reads it from the dimension
                            // tables.
                            DimensionQuestDataModel guildData = CacheManager.DimensionQuestMasterData[nowGuildQuestRoomData.difficulty_id + ""][nowGuildQuestRoomData.quest_id + ""];
                            if (guildData != null)
                            {
                                if (guildData.light_element_bonus != 0)
                                {
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id1);
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(guildData.bonus_element_id2);
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = guildData.light_element_bonus;
                                }
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = guildData.required_light;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = guildData.minnimum_light;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = guildData.light_curve_coefficient;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = guildData.light_base_coefficient;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = guildData.light_atk_enchant_value;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = guildData.light_def_enchant_value;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowGuildQuestRoomData.difficulty_id;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowGuildQuestRoomData.quest_id;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowGuildQuestRoomData.questType;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowGuildQuestRoomData.eventType;
                            }
                            break;
                        default:
                            // Other event quests use the reverse key order, quest id then
                            // difficulty id, and enchant_value_2 and enchant_value_3 are swapped
                            // to match: the quest id goes in value 2 and the difficulty id in
                            // value 3.
                            EventMultiQuestDataModel eventData = CacheManager.EventMultiQuestMasterData[nowGuildQuestRoomData.quest_id + ""][nowGuildQuestRoomData.difficulty_id + ""];
                            if (eventData != null)
                            {
                                if (eventData.light_element_bonus != 0)
                                {
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids = new List<int>();
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id1);
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.element_ids.Add(eventData.bonus_element_id2);
                                    Singleton<UnitListDataV2>.Instance.QuestComprehensionData.bonus_value = eventData.light_element_bonus;
                                }
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.required_light = eventData.required_light;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.minnimum_light = eventData.minnimum_light;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_curve_coefficient = eventData.light_curve_coefficient;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_base_coefficient = eventData.light_base_coefficient;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_atk_enchant_value = eventData.light_atk_enchant_value;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.light_def_enchant_value = eventData.light_def_enchant_value;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_2 = nowGuildQuestRoomData.quest_id;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.enchant_value_3 = nowGuildQuestRoomData.difficulty_id;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.quest_type = nowGuildQuestRoomData.questType;
                                Singleton<UnitListDataV2>.Instance.QuestComprehensionData.event_type = nowGuildQuestRoomData.eventType;
                            }
                            break;
                    }
                    break;
            }

            // These steps set up the list controller after the quest data is filled. The list is
            // configured for SORTIE, given the request, and built.
            Singleton<UnitListDataV2>.Instance.isSelectUnitLobby = true;
            UnitSortV2.DeleteQuestComprehensionClass();

            Singleton<UnitListControllerV2>.Instance.type = UnitListControllerV2.ListType.SORTIE;
            Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
            Singleton<UnitListControllerV2>.Instance.SetUnitList(true);

            // The guild raid end action and the act callback are set after SetUnitList, so they
            // take effect for this list.
            Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.QuestRoomGuildRaidUnitListEndAction;
            Singleton<UnitListControllerV2>.Instance.SortieGuildRaid = act;

            Singleton<UnitListDataV2>.Instance.CurrentPartyData = Singleton<GameDataManager>.Instance.partyData.Data[Singleton<GameDataManager>.Instance.partyData.GetPartyNum(Singleton<GameDataManager>.Instance.userData.CurrentPartyId)];

            // The back button stays disabled and the collider stays in place until this wait
            // passes, then both are undone.
            yield return new WaitForSeconds(0.3f);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            DestroyCollider();
        }

        #region 有無
        /// <summary>
        /// Destroys any existing collider first, so at most one tracked collider exists. The new
        /// one is placed on the canvas at scale one, recorded on GuildObjects and returned.
        /// </summary>
        public GameObject InstanceCollider()
        {
            DestroyCollider();

            GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.ColliderPre);
            obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            Singleton<GuildObjects>.Instance.Collider = obj;

            return obj;
        }

        /// <summary>
        /// A no-op when no collider is tracked. Clearing the reference after Destroy lets
        /// InstanceCollider and later calls treat it as absent.
        /// </summary>
        public void DestroyCollider()
        {
            if (Singleton<GuildObjects>.Instance.Collider == null)
            {
                return;
            }
            
            Destroy(Singleton<GuildObjects>.Instance.Collider);
            Singleton<GuildObjects>.Instance.Collider = null;
        }

        /// <summary>
        /// Replaces any tracked unit list with a new instance under CanvasUIRoot. SetSortName is
        /// called on the list controller before the reference is stored.
        /// </summary>
        public GameObject InstanceUnitList()
        {
            DestroyUnitList();

            GameObject obj = Instantiate(Singleton<GuildObjects>.Instance.UnitListPre);
            obj.transform.SetParent(Singleton<GuildObjects>.Instance.CanvasUIRoot.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            Singleton<UnitListControllerV2>.Instance.SetSortName();
            Singleton<GuildObjects>.Instance.UnitList = obj;
            return obj;
        }

        /// <summary>
        /// A no-op when no unit list is tracked; otherwise it destroys the list and clears the
        /// reference, matching DestroyCollider.
        /// </summary>
        public void DestroyUnitList()
        {
            if (Singleton<GuildObjects>.Instance.UnitList == null)
            {
                return;
            }
            
            Destroy(Singleton<GuildObjects>.Instance.UnitList);
            Singleton<GuildObjects>.Instance.UnitList = null;
        }
		#endregion
	}
}
