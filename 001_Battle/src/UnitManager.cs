/*
 * Builds a unit screen under Canvas: a background, a three-button menu, a rune panel and a
 * unit-change panel, then hides the loading window once the game has started and no scene change
 * is running. Each menu button opens the unit list, the accessory list or the rune panel. Opening
 * a panel hides the party and model views and registers a closing method with BackButtonManager,
 * which shows them again and restarts the model animation. ChangeController, button, runeObj and
 * AccessoryObj are shared across these handlers, and Update keeps the menu matched to the party
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

public class UnitManager : MonoBehaviourCustom {
    public GameObject UnitChangePrefab;
    public Transform Canvas;
    Button Back;
    public GameObject UnitBaseButtonPrefab;
    GameObject button;
    public GameObject RuneObjectPrefab;
    GameObject runeObj;
    public GameObject BackGroundPrefab;
    Image BackGround;
    public Camera SubCamera;
    public GameObject AccessoryListPrefab;
    public GameObject AccessoryObj;
    GameObject Party;
    GameObject UnitChange;
    UnitChangeController ChangeController;
    // Use this for initialization
    IEnumerator Start() {
        // The loading window stays up through the whole setup and the waits below, and is
        // destroyed as the coroutine's last step.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        yield return null;
        // SetBackGround must run before SetBackGroundImage, because it assigns BackGround, which
        // the loader is added to.
        SetBackGround();
        SetBackGroundImage();
        SetBaseButton();
        SetRuneObjec();
        UnitChange = (GameObject)Instantiate(UnitChangePrefab, Vector3.zero, Quaternion.identity);
        UnitChange.transform.SetParent(Canvas.transform);
        ChangeController = UnitChange.GetComponent<UnitChangeController>();
        ChangeController.SetUnitModel(Canvas.GetComponent<Canvas>().worldCamera);
        UnitChange.transform.localScale = Vector3.one;
        UnitChange.transform.localPosition = Vector3.zero;
        UnitChange.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // Party must be set here, since Update only mirrors the menu's visibility once both button
        // and Party exist.
        Party = UnitChange.GetComponent<UnitChangeController>().UnitParty.gameObject;
        while (!GMSingleton<GameManager>.Instance.IsStarted) { yield return null; }
        while (Singleton<GameSceneManager>.Instance.isChanging) { yield return null; }

        // The back button only returns to Mypage once setup is done and no scene change is
        // running; the panels below swap in their own close handler while open.
        Singleton<BackButtonManager>.Instance.SetEvent(this, prevMypage);
        Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }
    void SetBaseButton() {
        button = (GameObject)Instantiate(UnitBaseButtonPrefab, Vector3.zero, Quaternion.identity);
        RectTransform rt = button.GetComponent<RectTransform>();
        rt.SetParent(Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        // With scale one and sizeDelta zero, the rect takes exactly the size its anchors give it
        // within the canvas.
        rt.sizeDelta = Vector2.zero;

        Transform tr = button.transform.FindChild("UnitMainMenuBtn01");
        // Clicks made with two or more touches or while Escape is held are dropped;
        // First().Repeat() completes after each accepted click and resubscribes, so every later
        // click is still handled.
        tr.GetComponent<Button>().OnClickAsObservable()
        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .First()
        .Repeat()
        .Subscribe(value => {
            ChangeController.UnitListOpen();
        });
        Transform tr2 = button.transform.FindChild("UnitMainMenuBtn02");
        tr2.GetComponent<Button>().OnClickAsObservable()
        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .First()
        .Repeat()
        .Subscribe(value => {
            AccessoryListActive();
        });
        Transform tr3 = button.transform.FindChild("UnitMainMenuBtn03");
        tr3.GetComponent<Button>().OnClickAsObservable()
        .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
        .First()
        .Repeat()
        .Subscribe(value => {
            OpenRune();
        });
        
    }
    void SetRuneObjec() {
        runeObj = (GameObject)Instantiate(RuneObjectPrefab, Vector3.zero, Quaternion.identity);
        RectTransform rt = runeObj.GetComponent<RectTransform>();
        rt.SetParent(Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

    }
    void SetBackGroundImage() {
        // BackGround must already be set by SetBackGround, or this throws.
        UIAssetLoadController loadController = BackGround.gameObject.AddComponent<UIAssetLoadController>();
        loadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
        loadController.Load("/Image/Ui_bg/bu0002_tex", false, true);
    }
    void SetBackGround() {
        GameObject back = (GameObject)Instantiate(BackGroundPrefab, Vector3.zero, Quaternion.identity);
        RectTransform rt = back.GetComponent<RectTransform>();
        rt.SetParent(Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        BackGround = back.transform.FindChild("BackGround").GetComponent<Image>();
    }
    public void Unitlist() {
        UnitChange.GetComponent<UnitChangeController>().UnitListOpen();
        // While the list is open, the back button closes the list instead of leaving the screen.
        System.Action e = UnitChange.GetComponent<UnitChangeController>().UnitListClose;
        Singleton<BackButtonManager>.Instance.SetEvent(this, e);
    }
    
    // Update is called once per frame
    void Update() {
        if (button != null && Party != null) {
            // Hiding the party view, as both panels do, also hides the menu on the next frame.
            button.SetActive(Party.GetActive());
        }
    }

    public void AccessoryListActive() {
        ChangeController.UnitParty.gameObject.SetActive(false);
        ChangeController.UnitModelController.gameObject.SetActive(false);

        // The accessory list is created on first open and reused after that; it is parented and
        // reset to fill the canvas on every open.
        if (AccessoryObj == null) {
            AccessoryObj = (GameObject)Instantiate(AccessoryListPrefab, Vector3.zero, Quaternion.identity);
        }
        else {
            AccessoryObj.SetActive(true);
        }

        RectTransform rt = AccessoryObj.GetComponent<RectTransform>();
        rt.SetParent(Canvas.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        AccessoryListController acc = AccessoryObj.GetComponent<AccessoryListController>();
        acc.InitSelectable();
        // The list is reinitialised and sent an index of 0 and a null on every open, so it does
        // not keep its last state.
        acc.SetAccessory(0, null);

        Singleton<BackButtonManager>.Instance.SetEvent(this, AccessoryListNoActive);
    }

    void AccessoryListNoActive() {
        AccessoryObj.SetActive(false);
        ChangeController.UnitParty.gameObject.SetActive(true);
        ChangeController.UnitModelController.gameObject.SetActive(true);
        // Play restarts the model animation, which stopped when its object was hidden.
        ChangeController.UnitModelController.Play();
    }

    public void PushBack() {
        Singleton<BackButtonManager>.Instance.PushBackButton();
    }

    public void prevMypage() {
        // The scene change runs as a coroutine on this component, driven by the unit-change
        // controller.
        StartCoroutine(ChangeController.ChangeSceneAction(null, SCENE_NAME.Mypage));
    }

    public void OpenRune() {
        ChangeController.UnitParty.gameObject.SetActive(false);
        ChangeController.UnitModelController.gameObject.SetActive(false);
        // The menu is hidden at once here rather than waiting for Update to see the hidden party
        // view.
        button.SetActive(false);
        runeObj.SetActive(true);
        Singleton<BackButtonManager>.Instance.SetEvent(this, CloseRune);
    }
    public void CloseRune() {
        button.SetActive(true);
        runeObj.SetActive(false);
        ChangeController.UnitParty.gameObject.SetActive(true);
        ChangeController.UnitModelController.gameObject.SetActive(true);

        ChangeController.UnitModelController.Play();
    }
}
