/*
 * Runs the unit detail window. Awake caches the sibling controllers. The CreateUnitDetailWindow
 * overloads activate the object and fill one UnitDetailStatusView.Request, taking accessories
 * either from the unit's own ids or from an array the caller passes. SetUserUnitData then hands
 * that unit to all six controllers. Sub-screens are switched only by toggling the *MainObject
 * GameObjects: Start subscribes to their enable and disable events, and those handlers set state
 * and restore the main view. PushBackButtonProcess routes the back button by state to the matching
 * controller, and OnEnable/OnDisable push and pop the header text and move the large unit image
 * out and back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace UnitDetail
{
    /// <summary>
    /// ユニット情報を表示するウインドウの管理をする
    /// </summary>
    public class UnitDetailManager : MonoBehaviour
    {
        //ウインドウの遷移管理
        public GameObject UnitBaseInfoObject;
        /// <summary>
        /// Its parent is where RecaptureObject puts the large unit image and the level-up result
        /// popups back. The break-limit and level-up screens hide it when they open and show it
        /// again when they close.
        /// </summary>
        public GameObject DetailMainObject;
        public GameObject BreakLimitMainObject;
        public GameObject LvUpMainObject;
        /// <summary>
        /// While this is active, SetEnableDetailMainProcess leaves state and the main view
        /// untouched.
        /// </summary>
        public GameObject SkillDetailMainObject;
        public GameObject AccessaryMainObject;
        public GameObject AbilityMainObject;

        /// <summary>
        /// Both create paths turn this on only after the status view has been given its data.
        /// </summary>
        public GameObject Root;
        private const string headerName = "ユニット詳細";
        /// <summary>
        /// Header texts saved before a header change. The manager's OnEnable and
        /// UnitSkillController.ChangeUpGrade push entries; OnDisable and UnitSkillController's back
        /// handling pop them. Pushes and pops must stay paired, or the restored header text is
        /// wrong, or Pop on an empty Stack throws InvalidOperationException.
        /// </summary>
        public Stack<string> headerNameHistory = new Stack<string>();

        public Image BackgroundImage;

        /// <summary>
        /// 現在の管理ウインドウ
        /// </summary>
        public DetailState state;

        /// <summary>
        /// Set true by createMultiDetail, and by create when an accessory callback is passed. Reset
        /// to false in OnDisable. UnitSkillController reads it through GetIsMulti.
        /// </summary>
        public bool isMulti { get; private set; }
        /// <summary>
        /// ユニット詳細に必要な情報
        /// </summary>
        public UserUnitData userUnitData;
        public UnityAction<long> addAcceAction{ get; private set;}

        /// <summary>
        /// 各インスペクター付けのコントローラー
        /// </summary>
        private UnitDetailController UDC;
        private BreakLimitController BLC;
        private LvUpController LUC;
        private UnitSkillController USC;
        private AccessaryAttachController AAC;
        private AbilityDetailController ADC;
        /// <summary>
        /// Callback passed to a create call. It runs once and is cleared when back is pressed in
        /// the DetailMain state. A later create with no callback leaves the previous one in place.
        /// </summary>
        private UnityAction AddDisableAction;

        private bool previousCameraFlag;

        /// <summary>
        /// ステータス表示のリクエスト
        /// </summary> 
        private UnitDetailStatusView.Request viewRequest;

        /// <summary>
        /// Awake時の処理
        /// </summary>
        private void Awake()
        {
            // All six controllers must be on this same GameObject; otherwise GetComponent returns
            // null and later calls through these fields fail.
            UDC = gameObject.GetComponent<UnitDetailController>();
            BLC = gameObject.GetComponent<BreakLimitController>();
            LUC = gameObject.GetComponent<LvUpController>();
            USC = gameObject.GetComponent<UnitSkillController>();
            AAC = gameObject.GetComponent<AccessaryAttachController>();
            ADC = gameObject.GetComponent<AbilityDetailController>();
        }

        // Use this for initialization
        private IEnumerator Start()
        {
            // Waits one frame before subscribing and wiring buttons. OnEnable, and so the first
            // Init, runs before Start, so the SetActive calls in that first Init reach no
            // subscription yet.
            yield return 0;
            SetWindowChengedProcess();
            UDC.SetButtonEvent();
        }

        // Update is called once per frame
        private void Update()
        {
        }

        /// <summary>
        /// Registers the back handler and saves the current header text so OnDisable can restore
        /// it. It then resets to the main view through Init and moves the large unit image to the
        /// origin with unit scale.
        /// </summary>
        void OnEnable()
        {
            //ボタン遷移
            Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);

            // The push only happens when a HeaderController exists. OnDisable pops under the same
            // check, which keeps the stack balanced across one enable/disable cycle.
            if (SingletonMonoBehaviour<HeaderController>.Instance != null)
            { 
                headerNameHistory.Push(SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text);
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail);
            }

            //初期化
            Init();
            // Without a header the image keeps its current parent but is still recentred and
            // rescaled below.
            if (SingletonMonoBehaviour<HeaderController>.Instance != null)
                UDC.BigUnitImageObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
            UDC.BigUnitImageObject.transform.localPosition = Vector3.zero;
            UDC.BigUnitImageObject.transform.localScale = Vector3.one;

            LUC.MoveCanvas();
        }

        /// <summary>
        /// Undoes OnEnable. The image and popups return under DetailMainObject's parent, any
        /// ability popup is destroyed, the saved header text is restored and isMulti is cleared.
        /// </summary>
        void OnDisable()
        {
            //大画像の親を元の子に変更する
            RecaptureObject();

            if (ADC.PopupObject != null)
            {
                Destroy(ADC.PopupObject);
            }

            if (SingletonMonoBehaviour<HeaderController>.Instance != null)
            { 
                SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text = headerNameHistory.Pop();
            }
            isMulti = false;
        }


        /// <summary>
        /// Returns early, leaving the image where it is, when the image's current parent object is
        /// inactive.
        /// </summary>
        private void RecaptureObject()
        {
            //ユニット詳細が非表示なら修正を行わない
            if (!UDC.BigUnitImageObject.transform.parent.gameObject.GetActive()) return;

            if (UDC.BigUnitImageObject != null)
                UDC.BigUnitImageObject.transform.SetParent(DetailMainObject.transform.parent);

            // The image and each result popup go under the same parent as DetailMainObject; popups
            // that are null are skipped.
            if (LUC.ResultPopupSkill != null)
                LUC.ResultPopupSkill.transform.SetParent(DetailMainObject.transform.parent);

            if (LUC.ResultPopupAbility != null)
                LUC.ResultPopupAbility.transform.SetParent(DetailMainObject.transform.parent);
        }
        /// <summary>
        /// Returns to the main view: base info and detail are shown and every sub-screen is hidden.
        /// After Start has subscribed, hiding a break-limit, level-up or skill screen that was
        /// active runs its disable handler, which shows DetailMainObject again and refreshes the
        /// status view.
        /// </summary>
        public void Init()
        {
            UnitBaseInfoObject.SetActive(true);
            DetailMainObject.SetActive(true);
            BreakLimitMainObject.SetActive(false);
            LvUpMainObject.SetActive(false);
            SkillDetailMainObject.SetActive(false);
            AccessaryMainObject.SetActive(false);
            AbilityMainObject.SetActive(false);

            UDC.Init();
        }
        /// <summary>
        /// ユニット詳細ウインドウを生成する
        /// </summary>
        /// <param name="newUserUnitData">再取得してくるデータ</param>
        public void CreateUnitDetailWindow(
            UserUnitData newUserUnitData, UnityEngine.Events.UnityAction addAction = null, UnityEngine.Events.UnityAction<long> acceAction = null)
        {
            // If the object was inactive, activating it runs OnEnable (and so Init) before any
            // data is filled in.
            if (!gameObject.GetActive())
            {
                gameObject.SetActive(true);
            }

            create(newUserUnitData, addAction, acceAction);
        }

        private void create(UserUnitData newUserUnitData, UnityEngine.Events.UnityAction addAction = null, UnityEngine.Events.UnityAction<long> acceAction = null)
        {
            // An id of 0 stands for an empty slot and gives null. Any other id is looked up in
            // GameDataManager's accessory data.
            UserAccessoryData acce1 = newUserUnitData.accessories_id != 0 ? 
                                      Singleton<GameDataManager>.Instance.userAccessoryData.Data[newUserUnitData.accessories_id] : null;
            UserAccessoryData acce2 = newUserUnitData.accessories_id_2 != 0 ? Singleton<GameDataManager>.Instance.userAccessoryData.Data[newUserUnitData.accessories_id_2] : null;

            var request = new UnitDetailStatusView.Request(newUserUnitData, acce1, acce2);
            request.isMulti = false;
            // Must be stored before SetUserUnitData, because that method writes into viewRequest
            // and passes it to SetData.
            viewRequest = request;

            SetUserUnitData(newUserUnitData);
            UDC.unitDetailStatusView.SetData(request);
            Root.SetActive(true);
            
            LoadBackgroundImage();
            UDC.unitDetailStatusView.ImageLoad();

            //マルチで無い時はタブを表示する。
            UDC.unitDetailStatusView.SetActiveMultiDisableObjects(true);

            UDC.DrawUnitData();
            // Single mode shows both accessory change icons; createMultiDetail hides them.
            UDC.AcceChangeIconObject[0].SetActive(true);
            UDC.AcceChangeIconObject[1].SetActive(true);

            // A non-null accessory callback puts the window into multi mode. The request itself
            // stays non-multi, so accessories are still read from the unit's ids.
            if (acceAction != null)
            {
                AAC.Action = acceAction;
                UDC.SetMultiModeButton();
                isMulti = true;

            }
            else
            {
                isMulti = false;
            }

            // A null addAction keeps any AddDisableAction that was set earlier.
            if (addAction != null)
            {
                AddDisableAction = addAction;
            }

        }

        /// <summary>
        /// Multi overload: the caller supplies the accessories instead of having them looked up
        /// from the unit's ids.
        /// </summary>
        public void CreateUnitDetailWindow(UserUnitData newUserUnitData, UserAccessoryData[] accessaryData, UnityEngine.Events.UnityAction addAction = null)
        {
            if (!gameObject.GetActive())
            {
                gameObject.SetActive(true);
            }

            createMultiDetail(newUserUnitData, accessaryData, addAction);
        }

        private void createMultiDetail(UserUnitData newUserUnitData, 
            UserAccessoryData[] accessaryData,
            UnityEngine.Events.UnityAction addAction = null)
        {
            // The length checks give null for slots the array does not cover.
            UserAccessoryData acce1 = accessaryData.Length > 0 ? accessaryData[0] : null;
            UserAccessoryData acce2 = accessaryData.Length > 1 ? accessaryData[1] : null;

            var request = new UnitDetailStatusView.Request(newUserUnitData, acce1, acce2);
            // isMulti on the request makes SetUserUnitData keep these supplied accessories instead
            // of recomputing them from ids.
            request.isMulti = true;
            viewRequest = request;

            SetUserUnitData(newUserUnitData);
            UDC.unitDetailStatusView.SetData(request);
            Root.SetActive(true);
            
            LoadBackgroundImage();
            UDC.unitDetailStatusView.ImageLoad();
            // Index 0 and 1 are read directly here, so the array needs at least two entries.
            UDC.unitDetailStatusView.SetAccessoryMulti(0, accessaryData[0]);
            UDC.unitDetailStatusView.SetAccessoryMulti(1, accessaryData[1]);

            UDC.DrawUnitData();
            UDC.AcceChangeIconObject[0].SetActive(false);
            UDC.AcceChangeIconObject[1].SetActive(false);
            UDC.SetMultiModeButton();
            // SetEnableAccessaryProcess reads this array for units that are not in the player's
            // own unit data.
            AAC.Accessory = accessaryData;

            isMulti = true;



            if(addAction != null)
            {
                AddDisableAction = addAction;
            }
        }

        /// <summary>
        /// Swaps the shown unit. It updates viewRequest, recomputes accessories from the unit's ids
        /// only in single mode, redraws the status view, and gives the same unit to all six
        /// controllers. A create call must already have set viewRequest, because it is dereferenced
        /// here.
        /// </summary>
        public void SetUserUnitData(UserUnitData newUserUnitData)
        {
            userUnitData = newUserUnitData;

            viewRequest.userUnit = newUserUnitData;
            if(!viewRequest.isMulti)
            {
                SetRequestAccessory(viewRequest);
            }
            UDC.unitDetailStatusView.SetData(viewRequest);

            UDC.userUnit = userUnitData;

            BLC.userUnit = userUnitData;

            LUC.userUnit = userUnitData;

            USC.userUnit = userUnitData;

            AAC.userUnit = userUnitData;

            ADC.userUnit = userUnitData;
        }
        /// <summary>
        /// Uses the same rule as create, applied to the unit now in the request: a zero id gives
        /// null, any other id is looked up.
        /// </summary>
        private void SetRequestAccessory(UnitDetailStatusView.Request request)
        {
            request.userAccessory01 = request.userUnit.accessories_id != 0 ?
                                      Singleton<GameDataManager>.Instance.userAccessoryData.Data[request.userUnit.accessories_id] : null;
            request.userAccessory02 = request.userUnit.accessories_id_2 != 0 ? 
                                      Singleton<GameDataManager>.Instance.userAccessoryData.Data[request.userUnit.accessories_id_2] : null;
        }

        /// <summary>
        /// ウインドウ変更時の処理
        /// </summary>
        private void SetWindowChengedProcess()
        {
            // These hooks keep state in step with whichever sub-screen GameObject is active, so
            // callers switch screens just by calling SetActive. AccessaryMainObject has no hooks;
            // its transitions go through SetEnableAccessaryProcess and SetDisableAccessaryProcess
            // instead.
            DetailMainObject.OnEnableAsObservable().Subscribe(_ => SetEnableDetailMainProcess());
            DetailMainObject.OnDestroyAsObservable().Subscribe(_ => { });

            BreakLimitMainObject.OnEnableAsObservable().Subscribe(_ => SetEnableBreakLimitProcess());
            BreakLimitMainObject.OnDisableAsObservable().Subscribe(_ => SetDisableBreakLimitProcess());

            LvUpMainObject.OnEnableAsObservable().Subscribe(_ => SetEnableLvUpProcess());
            LvUpMainObject.OnDisableAsObservable().Subscribe(_ => SetDisableLvUpProcess());

            SkillDetailMainObject.OnEnableAsObservable().Subscribe(_ => SetEnableUnitSkillProcess());
            SkillDetailMainObject.OnDisableAsObservable().Subscribe(_ => SetDisableUnitSkillProcess());

            AbilityMainObject.OnEnableAsObservable().Subscribe(_ => SetEnableAbilityDetailProcess());
            AbilityMainObject.OnDisableAsObservable().Subscribe(_ => { });
        }

        private void SetEnableDetailMainProcess()
        {
            // When the skill screen is active, showing the detail view again does not reset state
            // or the status view.
            if (!SkillDetailMainObject.GetActive()) 
            {
                state = DetailState.DetailMain;
                UDC.Init();

                UDC.unitDetailStatusView.UpdateUnitStatus();
                UDC.CheckAbilityLock();
                UDC.SetActiveDetailButton(true);
            }

            // In AAC multi mode the status is refreshed even when the block above was skipped.
            if (AAC.multiflag)
            {
                UDC.unitDetailStatusView.UpdateUnitStatus();
            }
        }

        private void SetDisableDetailMain()
        {
        }

        public void SetEnableBreakLimitProcess()
        {
            state = DetailState.BreakLimit;
            // Hidden while this screen is up; SetDisableBreakLimitProcess shows it again.
            DetailMainObject.SetActive(false);
            BLC.UpdateBreakLimitInfo();
        }

        private void SetDisableBreakLimitProcess()
        {
            // Any break-limit popup still open is destroyed when the screen closes.
            if (BLC.PopupObject != null) Destroy(BLC.PopupObject);

            DetailMainObject.SetActive(true);
            UDC.unitDetailStatusView.UpdateUnitStatus();
            UDC.unitDetailStatusView.ImageLoad();
        }

        private void SetEnableLvUpProcess()
        {
            state = DetailState.LvUp;
            DetailMainObject.SetActive(false);
            LUC.UpdateLvUpInfo();
            LUC.ButtonReset();
        }

        private void SetDisableLvUpProcess()
        {
            DetailMainObject.SetActive(true);
            UDC.unitDetailStatusView.UpdateUnitStatus();
            UDC.unitDetailStatusView.ImageLoad();
        }

        private void SetEnableUnitSkillProcess()
        {
            state = DetailState.SkillList;
            // The skill screen also hides the base info. Break-limit and level-up hide only the
            // detail view.
            UnitBaseInfoObject.SetActive(false);
            DetailMainObject.SetActive(false);
        }

        private void SetDisableUnitSkillProcess()
        {
            state = DetailState.DetailMain;
            UnitBaseInfoObject.SetActive(true);
            DetailMainObject.SetActive(true);
            UDC.unitDetailStatusView.ImageLoad();
        }

        /// <summary>
        /// slotType is 1-based, so slot 2 reads AAC.Accessory[1]. A unit found in the player's unit
        /// data always opens the normal change popup. Any other unit opens the multi popup only
        /// when that slot holds an accessory whose accessory_id is above 0; otherwise nothing
        /// changes.
        /// </summary>
        public void SetEnableAccessaryProcess(int slotType)
        {
            //状態遷移を変更する
            if (Singleton<GameDataManager>.Instance.userUnitData.Data.ContainsKey(userUnitData.id)) 
            {
                state = DetailState.AccessaryAttach;
                UnitBaseInfoObject.SetActive(false);
                DetailMainObject.SetActive(false);

                AAC.CreateIsChangePopup(slotType);
            }
            else
            {
                if(AAC.Accessory[slotType - 1] == null) { return; }
                if(AAC.Accessory[slotType- 1].accessory_id > 0)
                {
                    state = DetailState.AccessaryAttach;
                    UnitBaseInfoObject.SetActive(false);
                    DetailMainObject.SetActive(false);

                    AAC.CreateIsChangeMultiPopup(slotType);
                }
            }

        }

        /// <summary>
        /// Called directly by other code, since AccessaryMainObject has no disable subscription. It
        /// restores the main state and the base info.
        /// </summary>
        public void SetDisableAccessaryProcess()
        {
            state = DetailState.DetailMain;
            UnitBaseInfoObject.SetActive(true);
            DetailMainObject.SetActive(true);
            UDC.unitDetailStatusView.ImageLoad();
        }
        private void SetEnableAbilityDetailProcess()
        {
            state = DetailState.AbilityDetail;
        }

        /// <summary>
        /// 戻るボタンが押された時の処理
        /// </summary>
        private void PushBackButtonProcess()
        {
            // In every state except DetailMain, the controller handles back and this handler is
            // registered again afterwards. In DetailMain it is not re-registered, and the add
            // callback runs once and is then cleared. States not listed fall through to default
            // and do nothing.
            switch (state)
            {
                case DetailState.DetailMain:
                    UDC.PushBackButtonProcess();
                    if(AddDisableAction != null)
                    {
                        AddDisableAction();
                    }
                    AddDisableAction = null;
                    break;

                case DetailState.BreakLimit:
                    BLC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                case DetailState.LvUp:
                    LUC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                case DetailState.SkillList:
                    USC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                // The upgrade state goes to the same skill controller, which checks its own
                // List/UpGrade state.
                case DetailState.SkillUpGrade:
                    USC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                case DetailState.AccessaryAttach:
                    AAC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                case DetailState.AbilityDetail:
                    ADC.PushBackButtonProcess();
                    Singleton<BackButtonManager>.Instance.SetEvent(this, PushBackButtonProcess);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 表示を更新する
        /// </summary>
        public void ViewUpdate()
        {
            UDC.unitDetailStatusView.UpdateUnitStatus();
            UDC.CheckAbilityLock();
        }

        /// <summary>
        /// アビリティの詳細ウインドウの変更
        /// </summary>
        /// <param name="ability_id">アビリティID</param>
        /// <param name="abilityIndex">アビリティのスロット番号</param>
        public void CreateAbilityPopup(int ability_id, int abilityIndex)
        {
            ADC.CreateAbilityDetailWindow(ability_id, abilityIndex);
        }

        #region データ取得周り

        /// <summary>
        /// スキル習得のボタンの挙動変更
        /// </summary>
        /// <param name="isInteractable"></param>
        public void SetSkillUpGradeEnable(bool isInteractable)
        {
            USC.SetUpGradeButtonState(isInteractable);
        }

        /// <summary>
        /// 限界突破の最大値を取得する
        /// </summary>
        /// <returns></returns>
        public int GetBreakLimitMaxNum()
        {
            // The -1 is overwritten at once. The result is the rarity master row's
            // limit_break_value, keyed by the rarity's ToString().
            int MAX = -1;

            //今現在のレアリティから最大限界値を取得しています
            MAX = CacheManager.RarityMasterData[userUnitData.unitDM.rarity.ToString()].limit_break_value;

            return MAX;
        }
        
        /// <summary>
        /// ユニットロック情報を返す
        /// </summary>
        /// <returns></returns>
        public UnitUnlockDataModel GetUnitUnlock()
        {
            // Walks down from the unit's level to the nearest level that has an unlock row. For
            // example, level 23 with rows keyed "1", "10", "20" and "30" returns row "20". It
            // returns null when no row exists at level 1 or above, including when the level is 0
            // or less.
            UnitUnlockDataModel unitUnlock = null;

            //今現在の解放したスキル情報
            var model = CacheManager.UnitUnlockMasterData[userUnitData.unitDM.rarity.ToString()];

            for (int i = userUnitData.level; i > 0; i--)
            {
                if (!model.ContainsKey(i.ToString()))
                {
                    continue;
                }
                unitUnlock = model[i.ToString()];
                break;
            }

            return unitUnlock;
        }

        /// <summary>
        /// Same downward search, starting from the given level instead of the unit's own level.
        /// </summary>
        public UnitUnlockDataModel GetUnitUnlock(int level)
        {
            UnitUnlockDataModel unitUnlock = null;

            //今現在の解放したスキル情報
            var model = CacheManager.UnitUnlockMasterData[userUnitData.unitDM.rarity.ToString()];

            for (int i = level; i > 0; i--)
            {
                if (!model.ContainsKey(i.ToString()))
                {
                    continue;
                }

                unitUnlock = model[i.ToString()];
                break;
            }

            return unitUnlock;
        }
        #endregion

        private void LoadBackgroundImage()
        {
            // The BackgroundImage object must carry a UIAssetLoadController. Both create paths
            // reload the background on every open.
            var uiAssetLoadController = BackgroundImage.gameObject.GetComponent<UIAssetLoadController>();
            uiAssetLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
            uiAssetLoadController.Load("/Image/Ui_bg/bu0003_tex", false, true);
        }

        public void Log(object message)
        {
        }

    }
}
