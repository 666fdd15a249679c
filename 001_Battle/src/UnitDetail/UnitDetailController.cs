/*
 * Drives the unit detail screen: it wires its buttons to the UnitDetailManager on the same
 * GameObject and swaps the status and back-story panels. That manager owns the sub-panels, the
 * header history and the unit data. Awake fetches the manager, hides the big image's graphics and
 * builds the full-image view and the back-story view once, as separate objects. SetButtonEvent
 * must be called before the buttons do anything. DrawUnitData waits for the manager's unit data
 * before refreshing the status and ability icons. Both views close through BackButtonManager
 * events registered when they open, and OnDestroy removes both instances.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

namespace UnitDetail
{
    public class UnitDetailController : MonoBehaviour
    {
        public GameObject UnitStatusObject;
        public GameObject BackStoryObject;
        public GameObject BigUnitImageObject;
        public GameObject[] AcceChangeIconObject = new GameObject[2];
        public GameObject UnitImageButtonObject;
        public GameObject UnitInfoMainObject;
        public GameObject[] AbilityLockIocnObjects;
        public GameObject[] AbilityIocnObjects;
        public GameObject AcceEquipIcon;
        public Button BreakLimitButton;
        public Button SkillButton;
        public Button[] AccessoryButton = new Button[2];
        public Button[] AbilityButton;
        public Button LvUpButton;
        public Button ImageChangeButton;
        public Button ImageZoomButton;
        public Button LeftChangeButton;
        public Button RightChangeButton;
        /// <summary>
        /// Filled from UDM by DrawUnitDataCroutine while still null; ability clicks read it at
        /// click time.
        /// </summary>
        public UserUnitData userUnit;
		public UnitDetailStatusView unitDetailStatusView;
        public Button BackStoryButton;
        public GameObject BackStoryPrefab;
        /// <summary>
        /// Fetched in Awake from this GameObject; button handlers and drawing call it without null
        /// checks.
        /// </summary>
        private UnitDetailManager UDM;
        public GameObject SightUnitPrefab;
        /// <summary>
        /// Created by Instantiate and not placed under this object, so OnDestroy destroys it
        /// explicitly, as it does backStoryInstance.
        /// </summary>
        private GameObject sightInstance;
        private SightUnitObjects sightObjects;
        private GameObject backStoryInstance;
        private BackStoryController backStoryController;

        void Awake()
        {
            UDM = this.gameObject.GetComponent<UnitDetailManager>();
            // The big image object stays active while its Image and the child RawImage are
            // switched off, so nothing of it is drawn yet.
            BigUnitImageObject.SetActive(true);
            BigUnitImageObject.GetComponent<Image>().enabled = false;
            BigUnitImageObject.transform.FindChild("Image").GetComponent<RawImage>().enabled = false;

            // Both helpers return early when their instance already exists, so repeated calls
            // build nothing new.
            initSight();

            initBackStory();
        }

        void Start()
        {
         
        }

        void Update()
        {

        }

        public void CloseBigUnitImage()
        {
            // Only when the big image was showing does this hide it and re-enable the back button.
            if (BigUnitImageObject.GetActive())
            {
                BigUnitImageObject.SetActive(false);
                BackButtonManager.Instance.SetEneble(true);
            }
        }

        public void Init()
        {
            // Puts the back-story panel before the status panel among siblings; a later sibling
            // draws on top, so the status panel ends up in front, and an existing order like that
            // is left alone.
            int storyindex = BackStoryObject.transform.GetSiblingIndex();
            int statusindex = UnitStatusObject.transform.GetSiblingIndex();

            if (storyindex > statusindex)
            {
                BackStoryObject.transform.SetSiblingIndex(statusindex);
                UnitStatusObject.transform.SetSiblingIndex(storyindex);
            }
        }

        public void SetMultiModeButton()
        {
            // Multi mode blocks limit break, level up and skill upgrade; the other buttons stay
            // usable.
            BreakLimitButton.interactable = false;
            LvUpButton.interactable = false;
            UDM.SetSkillUpGradeEnable(false);
        }

        public void SetButtonEvent()
        {
            // Tapping the big image acts as a back press.
            BigUnitImageObject.GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
                {
                    BackButtonManager.Instance.PushBackButton();
                });
            AccessoryButton[0].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAccessaryButtonProcess_SlotOne();
                });
            AccessoryButton[1].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAccessaryButtonProcess_SlotTwo();
                });
            SkillButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushSkillButtonProcess();
                });
            LvUpButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushLvUpButtonProcess();
                });
            // The ability lambdas read userUnit.unitDM when clicked, not now, and pass a 1-based
            // slot index, so userUnit must be set by then.
            AbilityButton[0].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAbilityButtonProcess(userUnit.unitDM.ability01, 1);
                });
            AbilityButton[1].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAbilityButtonProcess(userUnit.unitDM.ability02, 2);
                });
            AbilityButton[2].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAbilityButtonProcess(userUnit.unitDM.ability03, 3);
                });
            AbilityButton[3].OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushAbilityButtonProcess(userUnit.unitDM.ability04, 4);
                });
            BreakLimitButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushBreakLimitButtonProcess();
                });
            ImageZoomButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PushUnitImageProcess();
                });
            // Both arrows call the same swap, because with two panels either direction brings up
            // the other one.
            LeftChangeButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PanelChangeProcess();
                });
            RightChangeButton.OnClickAsObservable().Subscribe(_ =>
                {
                    this.PanelChangeProcess();
                });
            BackStoryButton.OnClickAsObservable().Subscribe(_ =>
                {
                    backStoryEnable();
                });

        }

        void PushUnitImageProcess()
        {
            sightEnable();
        }

        void PushAccessaryButtonProcess_SlotOne()
        {
            UDM.SetEnableAccessaryProcess(1);
        }

        void PushAccessaryButtonProcess_SlotTwo()
        {
            UDM.SetEnableAccessaryProcess(2);
        }

        void PushSkillButtonProcess()
        {
            // The current header text is saved on UDM's history stack before the header is
            // renamed.
            UDM.SkillDetailMainObject.SetActive(true);
            UDM.headerNameHistory.Push(HeaderController.Instance.sceneNameText.text);
            GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillList);
        }

        void PushLvUpButtonProcess()
        {
            // Ignored unless the detail panel is showing; opening the level-up panel hides the
            // image button and the info panel.
            if (!UDM.DetailMainObject.GetActive()) return;

            UDM.LvUpMainObject.SetActive(true);
            SetActiveDetailButton(false);
        }

        void PushAbilityButtonProcess(int abilityID, int abilityIndex)
        {
            UDM.CreateAbilityPopup(abilityID, abilityIndex);
            UDM.AbilityMainObject.SetActive(true);
        }

        void PushBreakLimitButtonProcess()
        {
            // Same guard as level up; the header text is pushed before the rename and the detail
            // buttons are hidden once the panel opens.
            if (!UDM.DetailMainObject.GetActive()) return;

            UDM.headerNameHistory.Push(HeaderController.Instance.sceneNameText.text);
            GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_BreakLimit);
            UDM.BreakLimitMainObject.SetActive(true);
            SetActiveDetailButton(false);
        }

        public void TestDownload()
        {
            unitDetailStatusView.ImageLoad();
        }

        public void DrawUnitData()
        {
            StartCoroutine(DrawUnitDataCroutine());
        }

        IEnumerator DrawUnitDataCroutine()
        {
            // Polls UDM once per frame and gives up after 1001 tries, skipping the status and
            // ability refresh; once userUnit is set, it is never re-read from UDM.
            int timeOut = 1000;
            int count = 0;

            while (userUnit == null)
            {
                userUnit = UDM.userUnitData;
                count += 1;

                if (count > timeOut) yield break; 

                yield return 0;
            }
            

            unitDetailStatusView.UpdateUnitStatus();

            CheckAbilityLock();

            yield return 0;
        }
      
        public void PanelChangeProcess()
        {
            int storyindex = BackStoryObject.transform.GetSiblingIndex();
            int statusindex = UnitStatusObject.transform.GetSiblingIndex();

            // Each call swaps the two sibling positions, so successive calls alternate which panel
            // is in front; a flick in UnitDetailInputManager also lands here.
            BackStoryObject.transform.SetSiblingIndex(statusindex);
            UnitStatusObject.transform.SetSiblingIndex(storyindex);
        }

        public void SetActiveDetailButton(bool isActive)
        {
            // Both objects are optional, and null ones are skipped.
            if (UnitImageButtonObject != null)
                UnitImageButtonObject.SetActive(isActive);

            if (UnitInfoMainObject != null)
                UnitInfoMainObject.SetActive(isActive);
        }

        public void PushBackButtonProcess()
        {
            this.gameObject.SetActive(false);
        }

        public void CheckAbilityLock()
        {
            // The unlock model decides the icons: a nonzero ability slot shows the normal icon,
            // zero shows the lock; afterwards buttons for abilities the unit does not have are
            // hidden.
            UnitUnlockDataModel uu = UDM.GetUnitUnlock();

            if (uu.ability01 != 0)
                SetAbilityButton(0, true);
            else 
                SetAbilityButton(0, false);

            if (uu.ability02 != 0)
                SetAbilityButton(1, true);
            else
                SetAbilityButton(1, false);

            if (uu.ability03 != 0)
                SetAbilityButton(2, true);
            else
                SetAbilityButton(2, false);

            if (uu.ability04 != 0)
                SetAbilityButton(3, true);
            else
                SetAbilityButton(3, false);

            CheckHaveAbility();
        }

        void CheckHaveAbility()
        {
            // A unit ability id of 0 means that slot has no ability, and its button is hidden
            // whatever its lock state.
            if (userUnit.unitDM.ability01 != 0)
                AbilityButton[0].gameObject.SetActive(true);
            else
                AbilityButton[0].gameObject.SetActive(false);

            if (userUnit.unitDM.ability02 != 0)
                AbilityButton[1].gameObject.SetActive(true);
            else
                AbilityButton[1].gameObject.SetActive(false);

            if (userUnit.unitDM.ability03 != 0)
                AbilityButton[2].gameObject.SetActive(true);
            else
                AbilityButton[2].gameObject.SetActive(false);

            if (userUnit.unitDM.ability04 != 0)
                AbilityButton[3].gameObject.SetActive(true);
            else
                AbilityButton[3].gameObject.SetActive(false);
        }

        /// <summary>
        /// The lock icon and the normal icon are always set opposite to each other.
        /// </summary>
        void SetAbilityButton(int index, bool intaractable)
        {
            AbilityLockIocnObjects[index].SetActive(!intaractable);
            AbilityIocnObjects[index].SetActive(intaractable);
        }

        void SetNoAbility(int index)
        {
            // Disables the slot's button and hides both of its icons.
            AbilityButton[index].interactable = false;
            AbilityLockIocnObjects[index].SetActive(false);
            AbilityIocnObjects[index].SetActive(false);
        }

        void initSight()
        {
            if (sightInstance!=null) return;

            // The full-image view starts hidden; its own back button goes through
            // BackButtonManager, so the event registered in sightEnable does the closing.
            sightInstance = Instantiate(SightUnitPrefab);
            sightObjects = sightInstance.GetComponent<SightUnitObjects>();
            sightInstance.SetActive(false);

            sightObjects.BackButton.OnClickAsObservable().Subscribe(x =>
                {
                    sightDisable();
                });
        }

        IEnumerator SetImage()
        {
            // Waits frame by frame until the status view's big image has a texture, then copies
            // the texture of the big image object's Image child.
            while (unitDetailStatusView.BigImage.texture == null)
            {
                yield return 0;
            }
            sightObjects.UnitColorImage.texture = BigUnitImageObject.transform.FindChild("Image").GetComponent<RawImage>().texture;

        }

        void sightEnable()
        {
            sightInstance.SetActive(true);

            string unitId = string.Format("{0:D4}", userUnit.unit_id);

            // Loads the unit's full picture and its alpha picture at the 128x128 size, both paths
            // built from the unit id.
            sightObjects.AssetLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128;
            UnitAssetPath path = new UnitAssetPath((int)userUnit.unit_id, 0);
            sightObjects.AssetLoad.LoadWithAlpha(GMSingleton<GameManager>.Instance.IconLoader.GetUnitFullAssetPath(path), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitFullAssetPath(path));
            
            // The back event hides the view and, in the BattleLobby scene, sets the main camera
            // depth back to 100.
            BackButtonManager.Instance.SetEvent(this, () =>
                {
                    sightInstance.SetActive(false);

                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleLobby")
                    {
                        Camera.main.depth = 100;
                    }

                });
            // While the view is open in BattleLobby the main camera drops to depth 90; the back
            // event restores 100.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleLobby")
            {
                Camera.main.depth = 90;
            }
        }

        void sightDisable()
        {
            // Closing goes through the back button, so the registered event hides the view and
            // restores the camera.
            BackButtonManager.Instance.PushBackButton();
        }

        void OnDestroy()
        {
            // Neither instance is a child of this object, so without these calls they would
            // outlive it.
            if (sightInstance != null)
                Destroy(sightInstance);

            if (backStoryInstance != null)
                Destroy(backStoryInstance);

            
        }

        void initBackStory()
        {
            if (backStoryInstance!= null) return;
            // The back-story view is put under the root of the footer's hierarchy, its rect is
            // reset with unit scale, and its size delta is zeroed so its size comes from its
            // anchors alone.
            backStoryInstance = Instantiate(BackStoryPrefab);

            RectTransform rt = backStoryInstance.GetComponent<RectTransform>();
            backStoryInstance.transform.SetParent(FooderController.Instance.transform.root);

            GameUIManager.Instance.InitRectTransform(backStoryInstance, Vector3.one);

            rt.sizeDelta = Vector2.zero;

            backStoryController = backStoryInstance.GetComponent<BackStoryController>();

            backStoryInstance.SetActive(false);

            // Its back button is also a back press, which runs the hiding event set in
            // backStoryEnable.
            backStoryController.BackButton.OnClickAsObservable().Subscribe(x =>
                {
                    BackButtonManager.Instance.PushBackButton();
                });
        }

        void backStoryEnable()
        {
            BackStoryController.Request request = new BackStoryController.Request();
            request.userUnit = userUnit;

            // The back event is registered before the view is shown; then the request carrying the
            // current unit is passed to Set, and Observe is called after it.
            BackButtonManager.Instance.SetEvent(this, () =>
                {
                    backStoryInstance.SetActive(false);
                });
            backStoryInstance.SetActive(true);

            backStoryController.Set(request);
            backStoryController.Observe();
        }
    }
}
