/*
 * Runs the weapon gacha presentation from server draw to teardown, as a chain of coroutines where
 * each phase starts the next. StartGacha calls the draw API and records the drawn weapon ids. On
 * success it loads assets, builds the canvas and 3D stage, plays the door-opening intro, and lets
 * the player break stones before showing weapon details and any over or bonus popups.
 * PhaseEndGacha restores the main gacha UI and destroys the built objects. The stone controllers
 * call back into SetAnimationTrigger and ShowWeaponDetail, and state moves between phases through
 * shared flags such as isAllStoneBroken and isShowDetail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class WeaponGachaController : SingletonMonoBehaviour<WeaponGachaController>
{
    /// <summary>
    /// Set by StartGacha and again by PhaseLoadAsset; supplies the exchange rate, gacha id and draw
    /// type for the request.
    /// </summary>
    private GachaDetailModel data;
    /// <summary>
    /// True for One and PayOne draws; chooses the single-stone layout, gachaType 1 instead of 2,
    /// and how the break and detail phases end.
    /// </summary>
    private bool isSingle;
    /// <summary>
    /// Invoked once at the end of PhaseEndGacha; it is not invoked on the draw-failure path in
    /// PhaseGachaConnect.
    /// </summary>
    private System.Action endAction;
    /// <summary>
    /// Parsed from the draw response's over_flag (any nonzero value is true); when set,
    /// ShowOverPopup shows the title and detail stored below.
    /// </summary>
    private bool overFlag;
    private string overMessageTitle;
    private string overMessageDetail;

    private ButtonControl buttonAll;
    private ButtonControl buttonAllOpen;
    private ButtonControl buttonOK;
    private ButtonControl buttonSkip;
    private ButtonControl buttonAllDetail;

    private GachaMainUIController ctrlMainUI;
    [SerializeField]
    private GameObject preWeaponGachaCanvas;
    [SerializeField]
    private GameObject preWeaponDetailPopup;
    private GameObject canvasShowDatail;
    private GameObject weaponGachaCanvas;
    private GameObject stageSet;
    [SerializeField]
    private Material weaponMaterial;

    private Animator cameraAnimator;
    private Animator backAnimator;
    private Animator canvasRootAnimator;
    private Camera cameraMove;
    private Transform weaponSetUI;

    /// <summary>
    /// Asset ids in response order, so index j is the weapon shown by stone j; cleared and refilled
    /// on each successful draw.
    /// </summary>
    private List<int> drawWeaponId = new List<int>();
    [SerializeField]
    private float waitTimeDoorOpen = 3.1f;
    [SerializeField]
    private List<float> waitTimeOpenOne = new List<float>() { 0.83f, 0.83f, 1.54f, 1.54f };
    [SerializeField]
    private List<float> waitTimeOpenTen = new List<float>() { 0.44f, 1.1f, 1.54f, 1.54f };
    [SerializeField]
    private float waitTimeOpenAll = 0.44f;
    [SerializeField]
    private float waitTimeBlackOut = 0.5f;

    /// <summary>
    /// Index into drawWeaponId of the weapon whose detail popup PhaseShowDetail builds; reset to 0
    /// after the popup is destroyed.
    /// </summary>
    private int detailWeaponIndex;
    /// <summary>
    /// Set by ShowWeaponDetail when a stone is tapped, and consumed by the ten-draw loop in
    /// PhaseBreakStones.
    /// </summary>
    private bool isShowDetail;
    /// <summary>
    /// Set by WaitBreak once every stone with a listener has reached phase 3; PhaseBreakStones
    /// polls it each frame.
    /// </summary>
    private bool isAllStoneBroken;
    private GameObject detail;

    /// <summary>
    /// Reference resolutions whose width/height ratios (1200/900 ≈ 1.333 and 1136/640 = 1.775) are
    /// the end points UpdateScreenRate interpolates between.
    /// </summary>
    [SerializeField]
    private Vector2 aspectMin = new Vector2(1200, 900);
    [SerializeField]
    private Vector2 aspectMax = new Vector2(1136, 640);

    /// <summary>
    /// At t = 0 (narrow screen) the camera uses FieldOfViewMax and the UI uses UIScaleMin and
    /// UIHeightMin. At t = 1 the reverse holds, so a wider screen gets a smaller field of view and
    /// a larger, higher weapon set.
    /// </summary>
    [SerializeField]
    [Range(30, 45)]
    private float FieldOfViewMin = 32;
    [Range(30, 45)]
    [SerializeField]
    private float FieldOfViewMax = 40;

    [SerializeField]
    [Range(0, 2)]
    private float UIScaleMin = 0.79f;
    [SerializeField]
    [Range(0, 2)]
    private float UIScaleMax = 1.0f;

    [SerializeField]
    [Range(150, 300)]
    private float UIHeightMin = 214;
    [Range(150, 300)]
    [SerializeField]
    private float UIHeightMax = 270;

    /// <summary>
    /// Pairs the canvas-side stone controller with the stage-side stone animator under one index,
    /// because SetPrefabData finds them in two separate hierarchies.
    /// </summary>
    public class StoneInfo
    {
        public WeaponGachaStoneController eventListener;
        public Animator animator;
    }
    /// <summary>
    /// Keyed 0 to 9 from object names weapon01 to weapon10; loops walk it with i &lt; stones.Count,
    /// so they rely on the keys being contiguous from 0. Entries are kept between runs and only
    /// their references are nulled at the end.
    /// </summary>
    private Dictionary<int, StoneInfo> stones = new Dictionary<int, StoneInfo>();
    /// <summary>
    /// Holds at most one playback per sound id, so PlaySound cannot layer the same sound twice
    /// until StopSound or StopSoundAll removes it.
    /// </summary>
    protected Dictionary<CriSoundModel.WGachaSE, CriAtomExPlayback?> gachaSe = new Dictionary<CriSoundModel.WGachaSE, CriAtomExPlayback?>();

    /// <summary>
    /// Reports the frame on which the first touch ends when any touch exists; otherwise it reports
    /// a release of the left mouse button. It detects a release, not a press.
    /// </summary>
    private bool IsTouchDown()
    {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(0).phase == TouchPhase.Ended;
        }
        else
        {
            return Input.GetMouseButtonUp(0);
        }
    }

    /// <summary>
    /// ガチャ覚醒開始
    /// </summary>
    /// <param name="_data">Data.</param>
    public void StartGacha(int ticketId, GachaDetailModel _data, System.Action _endAction, bool isTutorial = false)
    {
        // Stored so later phases and the network callback can read the draw settings and the final
        // callback.
        data = _data;
        endAction = _endAction;

        StartCoroutine(PhaseGachaConnect(ticketId, isTutorial));
    }

    /// <summary>
    /// Polls a flag set by the GachaConnect callback instead of yielding on it directly, with
    /// global menu buttons disabled and a small loading window shown for the duration.
    /// </summary>
    private IEnumerator PhaseGachaConnect(int ticketId, bool isTutorial)
    {
        bool isGachaConnectSuccess = false;
        //ガチャ回すAPIを呼び出す
        SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(false);

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

        bool isConnectEnd = false;
        StartCoroutine(GachaConnect(data.exchangeRate, data.gachaId, (int)data.drawType, ticketId,
            (bool success) =>
            {
                isGachaConnectSuccess = success;
                isConnectEnd = true;
            }));

        while (isConnectEnd == false)
        {
            yield return 0;
        }

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        //失敗したらリストに戻る
        if (!isGachaConnectSuccess)
        {

            // On failure the gacha list is fetched again. The main UI is finalized only after any
            // open popup, such as an error dialog, has been closed, and then the IO animation and
            // back button are restored.
            yield return StartCoroutine(GachaConnectController.Instance.GetGachaListConnect(() => { }));

            GachaMainUIController ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
            //モーダルが出てたらファイナライズしない
            while (Singleton<GameUIManager>.Instance.ctrlPopup.NowPopup != null)
            {
                yield return null;
            }
            ctrlMainUI.ProductionEnd();

            Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(true);
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);

            yield break;
        }

        // Success continues into asset loading; this coroutine ends here and PhaseLoadAsset drives
        // the rest.
        StartCoroutine(PhaseLoadAsset(data, isTutorial));
    }

    /// <summary>
    /// Sends the draw request and reports success through endAction only after the response is
    /// parsed. When the user's tutorial value is 38, the tutorial endpoint is used and no gid,
    /// draw_type or item_id parameters are sent.
    /// </summary>
    private IEnumerator GachaConnect(float exchangeRate, int id, int drawType, int itemId, System.Action<bool> endAction)
    {
        var queryParams = new Dictionary<string, string>();
        string baseUrl;
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 38)
        {
            baseUrl = "api/gacha/tutorial/draw";
        }
        else
        {
            baseUrl = "api/gacha/draw";
            queryParams.Add("gid", id.ToString()); //ガチャID
            queryParams.Add("draw_type", drawType.ToString()); //ドロータイプ
            queryParams.Add("item_id", itemId.ToString()); //チケットのID
        }

        var isSuccess = false;
        //ガチャを実行する
        using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download
            (Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl,
                queryParams, true, true, null, true))
        {
            // Polls each frame until the request completes. The using block disposes the response
            // before the callback runs, so everything needed is copied into fields first.
            while (data.IsDone == false)
            {
                yield return null;
            }
            if (data.Error == null)
            {
                // Hands the gacha and draw sections to GachaDataBase; its incentive list later
                // drives ShowOmakePopup.
                SingletonMonoBehaviour<GachaDataBase>.Instance.SetGachaData(data.JsonData["data"]["gacha"]);
                SingletonMonoBehaviour<GachaDataBase>.Instance.SetDrawData(exchangeRate, data.JsonData["data"]);

                drawWeaponId.Clear();
                // Collects each draw_assets entry's asset_id in order; this list decides the
                // texture keys, rarities and stone indices used by every later phase.
                IDictionary<string, JsonData> dic = data.JsonData["data"].GetDictionary();
                IList<JsonData> list = dic["draw_assets"].GetList();
                foreach (JsonData d in list)
                {
                    drawWeaponId.Add(d["asset_id"].ToInt32());
                }

                overFlag = dic["over_flag"].ToInt32() == 0 ? false : true;
                IDictionary<string, JsonData> overMessage = dic["over_message"].GetDictionary();
                overMessageTitle = overMessage["title"].ToString();
                overMessageDetail = overMessage["detail"].ToString();

                isSuccess = true;
            }
        }

        // Also runs when the request failed, so in the tutorial case a loading window is opened
        // before endAction. PhaseGachaConnect's failure path only destroys the loading window
        // before this call.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 38)
        {
            //ガチャ覚醒中のローディング開始
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Singleton<GameDataManager>.Instance.userData.SetTutorial(38);
        }
        // Always called exactly once, with false on any request error.
        endAction(isSuccess);
    }

    // アセットのロードエリア
    public IEnumerator PhaseLoadAsset(GachaDetailModel _data, bool isTutorial)
    {
        data = _data;

        // isSingle must be set before SetPrefabData, which picks object names and animator
        // gachaType values from it.
        isSingle = (data.drawType == GachaDetailType.One || data.drawType == GachaDetailType.PayOne) ? true : false;

        // Clears registered back-button handlers so the main screen's handlers cannot fire during
        // the presentation.
        Singleton<BackButtonManager>.Instance.ButtonListClear();

        Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(false);

        ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();

        Singleton<GameUIManager>.Instance.ctrlLoading.MakeMidlleLoadingWindow();

        // ここでプレハブ＆アセットローダーにリクエストを投げている
        SingletonMonoBehaviour<WeaponGachaAssetLoader>.Instance.AddRequestPrefab();
        // Requests textures for every drawn id; SetPrefabData later reads them from dicTexWeapon.
        SingletonMonoBehaviour<WeaponGachaAssetLoader>.Instance.AddRequestTexDrawWeapon(drawWeaponId);

        // The two loaders run in parallel, and only UpdateAllProgress is awaited, so it must not
        // finish before the loads are done.
        StartCoroutine(WeaponGachaAssetLoader.Instance.LoadAllRequestedAsset());
        StartCoroutine(WeaponGachaAssetLoader.Instance.LoadAllSound());

        yield return StartCoroutine(WeaponGachaAssetLoader.Instance.UpdateAllProgress());

        // Extra half second with the loading window still up before the scene is built.
        yield return new WaitForSeconds(0.5f);

        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        SetPrefabData();

        StartCoroutine(PhaseMoveToRoom());
    }

    /// <summary>
    /// Instantiates the gacha canvas and stage set, then finds the needed parts by exact GameObject
    /// name. Renaming any of these objects in the prefabs leaves the matching field null or the
    /// stone unregistered.
    /// </summary>
    private void SetPrefabData()
    {
        //キャンバスとステージ生成
        weaponGachaCanvas = (GameObject)Instantiate(preWeaponGachaCanvas);
        stageSet = (GameObject)Instantiate(SingletonMonoBehaviour<WeaponGachaAssetLoader>.Instance.prefabWeaponGachaStageSet);

        canvasShowDatail = SingletonMonoBehaviour<GlobalMenuController>.Instance.ctrlUI.gameObject;

        // Renders the gacha canvas through the same camera as the global menu canvas, which also
        // hosts the detail popup.
        weaponGachaCanvas.GetComponent<Canvas>().worldCamera = canvasShowDatail.GetComponent<Canvas>().worldCamera;

        // 1 for a single draw and 2 for a ten draw; written to every animator as gachaType so all
        // of them select the matching layout.
        int gachaType = isSingle ? 1 : 2;

        Transform[] trans = weaponGachaCanvas.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {
            if (trans[i].name == "Root")
            {
                canvasRootAnimator = trans[i].GetComponent<Animator>();
                canvasRootAnimator.SetInteger("gachaType", gachaType);
            }

            if (trans[i].name == "all")
            {
                buttonAll = new ButtonControl(trans[i].gameObject);
            }
            if (trans[i].name == "allOpen")
            {
                buttonAllOpen = new ButtonControl(trans[i].gameObject);
            }
            if (trans[i].name == "OK")
            {
                buttonOK = new ButtonControl(trans[i].gameObject);
            }
            if (trans[i].name == "skip")
            {
                buttonSkip = new ButtonControl(trans[i].gameObject);
            }


            // Only the single-draw layout has weaponName and weapon01_tanki. The name text is
            // filled from master data and the object is left inactive here.
            if (isSingle)
            {
                if (trans[i].name == "weaponName")
                {
                    var img = WeaponGachaAssetLoader.Instance.dicTexWeapon[drawWeaponId[0] * 2];
                    var spr = trans[i].GetComponent<SpriteRenderer>().sprite;
                    spr = Sprite.Create(img, spr.rect, Vector2.zero);

                    var texts = trans[i].GetComponentsInChildren<Transform>();
                    for (byte j = 0; j < texts.Length; j++)
                    {
                        if (texts[j].name == "Text")
                        {
                            texts[j].GetComponent<UnityEngine.UI.Text>().text = CacheManager.WeaponMasterData[drawWeaponId[0].ToString()].name;
                        }
                    }

                    trans[i].gameObject.SetActive(false);
                }

                if (trans[i].name == "weapon01_tanki")
                {
                    if (!stones.ContainsKey(0))
                    {
                        stones[0] = new StoneInfo();
                    }
                    stones[0].eventListener = trans[i].GetComponent<WeaponGachaStoneController>();
                    // The single stone is registered under index 0 without a detail callback; in
                    // single mode PhaseBreakStones opens the detail for index 0 itself.
                    stones[0].eventListener.Init(0, SetAnimationTrigger, null);

                }
            }
            else
            {
                if (trans[i].name == "weapon_set")
                {
                    weaponSetUI = trans[i];
                }

                // Builds names weapon01 to weapon10 with PadLeft, e.g. j = 0 gives "01" and j = 9
                // gives "10". A matching object is registered with its index and both callbacks.
                for (byte j = 0; j < 10; j++)
                {
                    if (trans[i].name == "weapon" + (j + 1).ToString().PadLeft(2, '0'))
                    {
                        if (!stones.ContainsKey(j))
                        {
                            stones[j] = new StoneInfo();
                        }
                        stones[j].eventListener = trans[i].GetComponent<WeaponGachaStoneController>();
                        stones[j].eventListener.Init(j, SetAnimationTrigger, ShowWeaponDetail);
                        continue;
                    }
                }
            }
        }

        // The true argument includes inactive children, so stage objects that start hidden are
        // still found.
        trans = stageSet.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < trans.Length; i++)
        {
            if (trans[i].name == "gacha_set")
            {
                backAnimator = trans[i].GetComponent<Animator>();
                backAnimator.SetInteger("gachaType", gachaType);
            }

            if (trans[i].name == "MoveCamera")
            {
                cameraMove = trans[i].GetComponent<Camera>();
                cameraAnimator = trans[i].GetComponent<Animator>();
                cameraAnimator.SetInteger("gachaType", gachaType);
            }

            for (byte j = 0; j < 10; j++)
            {
                if (trans[i].name == "weapon" + (j + 1).ToString().PadLeft(2, '0'))
                {
                    if (!stones.ContainsKey(j))
                    {
                        stones[j] = new StoneInfo();
                    }
                    stones[j].animator = trans[i].GetComponent<Animator>();
                    stones[j].animator.SetInteger("gachaType", isSingle ? 1 : 2);
                    // Rarity is set only for stones that have a drawn weapon, and is stored as
                    // rarity - 1 to match the other animators.
                    if (j < drawWeaponId.Count)
                    {
                        stones[j].animator.SetInteger("rarity", CacheManager.WeaponMasterData[drawWeaponId[j].ToString()].rarity - 1);
                    }
                    continue;
                }
            }

            // The _C objects show the weapon art. Textures are keyed by id × 2 for the main image
            // and id × 2 + 1 for the alpha image, e.g. id 15 uses keys 30 and 31.
            for (byte j = 0; j < drawWeaponId.Count; j++)
            {
                if (trans[i].name == "weapon" + (j + 1).ToString().PadLeft(2, '0') + "_C")
                {
                    var sprRend = trans[i].GetComponent<SpriteRenderer>();

                    var img = WeaponGachaAssetLoader.Instance.dicTexWeapon[drawWeaponId[j] * 2];

                    var rect = new Rect(0, 0, img.width, img.height);
                    // Pixels per unit is width / 4, so every weapon sprite is 4 units wide; a
                    // 512-pixel texture gives 128 pixels per unit.
                    sprRend.sprite = Sprite.Create(img, rect, new Vector2(0.5f, 0.5f), img.width / 4.0f);
                    // Reading Renderer.material afterwards yields a per-renderer instance, so the
                    // SetTexture calls affect only this stone's sprite and not the shared
                    // weaponMaterial asset.
                    sprRend.material = weaponMaterial;
                    if (sprRend.material != null)
                    {
                        sprRend.material.SetTexture("_MainTex", WeaponGachaAssetLoader.Instance.dicTexWeapon[drawWeaponId[j] * 2]);
                        sprRend.material.SetTexture("_AlphaTex", WeaponGachaAssetLoader.Instance.dicTexWeapon[drawWeaponId[j] * 2 + 1]);
                    }

                    continue;
                }
            }
        }

        UpdateScreenRate();
    }

    /// <summary>
    /// t is the screen's aspect ratio placed linearly between the two reference ratios and clamped
    /// to 0..1. For example, a 16:9 screen (≈ 1.778) exceeds 1.775, so t = 1, giving field of view
    /// 32, UI scale 1.0 and height 270. A 4:3 screen gives t = 0, giving 40, 0.79 and 214.
    /// </summary>
    private void UpdateScreenRate()
    {
        float aspectMaxRate = aspectMax.x / aspectMax.y;
        float aspectMinRate = aspectMin.x / aspectMin.y;

        float screenRate = (float)Screen.width / Screen.height;

        float t = (screenRate - aspectMinRate) / (aspectMaxRate - aspectMinRate);

        if (screenRate < aspectMinRate)
            t = 0;

        if (aspectMaxRate < screenRate)
            t = 1;

        float cameraFOV = FieldOfViewMax * (1 - t) + FieldOfViewMin * (t);
        float weaponSetUIScale = UIScaleMin * (1 - t) + UIScaleMax * (t);
        float weaponSetUIHeight = UIHeightMin * (1 - t) + UIHeightMax * (t);

        // Unity null checks are used because weaponSetUI exists only in the ten-draw layout, and
        // both references are nulled at the end of a run.
        if (cameraMove)
        {
            cameraMove.fieldOfView = cameraFOV;
        }

        if (weaponSetUI)
        {
            weaponSetUI.localScale = new Vector3(weaponSetUIScale, weaponSetUIScale, 1);
            weaponSetUI.localPosition = new Vector3(weaponSetUI.localPosition.x, weaponSetUIHeight, weaponSetUI.localPosition.z);
        }
    }

    /// <summary>
    /// Intro phase: the main gacha room is hidden, phase01 is triggered on every animator and the
    /// BGM starts. The door animation then gets waitTimeDoorOpen seconds, which the skip button
    /// cuts short by triggering skip.
    /// </summary>
    private IEnumerator PhaseMoveToRoom()
    {
        isShowDetail = false;
        isAllStoneBroken = false;

        buttonAllOpen.hide();
        buttonOK.hide();
        buttonSkip.show();


        ctrlMainUI.OutAnimGacha();
        ctrlMainUI.RoomParent.SetActive(false);

        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

        SetAnimationTrigger("phase01");

        PlaySound(CriSoundModel.WGachaSE.BGM);

        float time = 0;
        while (time < waitTimeDoorOpen)
        {
            yield return 0;
            time += Time.deltaTime;
            if (buttonSkip.isPushed)
            {
                SetAnimationTrigger("skip");
                break;
            }
        }

        // Only stones that hold a drawn weapon are switched to phase 1 and become tappable; for a
        // single draw that is stone 0 alone.
        for (int i = 0; i < stones.Count; i++)
        {
            if (i >= drawWeaponId.Count)
                continue;

            stones[i].eventListener.phase = 1;
        }

        buttonSkip.hide();

        StartCoroutine(PhaseBreakStones());
    }

    /// <summary>
    /// Runs one check per frame until the presentation moves on. Single draws wait for the break
    /// and then a tap before opening the detail. Ten draws handle detail requests, the open-all
    /// button and the OK button in a loop.
    /// </summary>
    private IEnumerator PhaseBreakStones()
    {
        PlaySound(CriSoundModel.WGachaSE.Product);

        if (!isSingle)
            buttonAllOpen.show();

        while (true)
        {
            yield return 0;
            if (isSingle)
            {
                if (isAllStoneBroken)
                {
                    // After the last break a further release of the touch or mouse is needed
                    // before the detail opens.
                    while (!IsTouchDown())
                    {
                        yield return 0;
                    }
                    ShowWeaponDetail(0);
                    StartCoroutine(PhaseShowDetail());
                    yield break;
                }
            }
            else
            {
                // Once every stone is open, the open-all button is swapped for OK; the flag is
                // cleared so this runs once.
                if (isAllStoneBroken)
                {
                    isAllStoneBroken = false;
                    buttonAllOpen.hide();
                    buttonOK.show();
                }

                if (isShowDetail)
                {
                    isShowDetail = false;
                    // Awaited, so the loop pauses while a detail popup is open and resumes after
                    // it closes.
                    yield return StartCoroutine(PhaseShowDetail());
                }

                if (buttonAllOpen.isPushed)
                {
                    // Cleared by hand so one press is acted on once.
                    buttonAllOpen.isPushed = false;

                    for (int i = 0; i < stones.Count; i++)
                    {
                        if (i >= drawWeaponId.Count)
                            continue;

                        // Moves every drawn stone to phase 3, the state WaitBreak checks for,
                        // before the allOpen animation and its wait start.
                        stones[i].eventListener.phase = 3;
                    }

                    SetAnimationTrigger("allOpen");

                    buttonAllOpen.hide();
                }
                if (buttonOK.isPushed)
                {
                    buttonOK.isPushed = false;
                    // The over popup, then the bonus popup, each waits for its own confirmation
                    // before the teardown starts.
                    yield return StartCoroutine(ShowOverPopup());
                    yield return StartCoroutine(ShowOmakePopup());
                    StartCoroutine(PhaseEndGacha());
                    yield break;
                }
            }

        }

    }

    /// <summary>
    /// Builds the detail popup for detailWeaponIndex under the global menu canvas, at the parent's
    /// origin with unit scale and zero size delta. It waits for a tap on TapArea or the back
    /// button, then ends the gacha for a single draw or closes the popup for a ten draw.
    /// </summary>
    private IEnumerator PhaseShowDetail()
    {

        detail = (GameObject)Instantiate(preWeaponDetailPopup);

        RectTransform rt = detail.GetComponent<RectTransform>();
        rt.SetParent(canvasShowDatail.transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = Vector2.zero;

        WeaponDetailPopupController com = detail.GetComponent<WeaponDetailPopupController>();

        com.InitNoUserWeapon(CacheManager.WeaponMasterData[drawWeaponId[detailWeaponIndex].ToString()]);


        // Removes the top back-button event before registering this popup's own handler, which
        // marks the tap area pushed so back acts like a tap.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

        Transform[] children = detail.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == "TapArea")
            {
                buttonAllDetail = new ButtonControl(children[i].gameObject);
            }
        }

        // The tap area is shown only after 0.3 seconds, so a tap in the opening instant is not
        // taken as a close.
        yield return new WaitForSeconds(0.3f);

        buttonAllDetail.show();
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                buttonAllDetail.isPushed = true;
            });

        while (!buttonAllDetail.isPushed)
        {
            yield return 0;
        }

        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

        // In single mode the popup is left open; PhaseEndGacha blacks it out and destroys it after
        // the blackout wait.
        if (isSingle)
        {
            yield return StartCoroutine(ShowOverPopup());
            yield return StartCoroutine(ShowOmakePopup());
            StartCoroutine(PhaseEndGacha());
            yield break;
        }
        else
        {
            // Clearing SceneAnimFlag starts the popup's close animation; the 0.3-second wait lets
            // it play before the object is destroyed.
            com.anim.SetBool("SceneAnimFlag", false);
            yield return new WaitForSeconds(0.3f);
            Destroy(detail);
            detail = null;
            detailWeaponIndex = 0;
        }

    }

    /// <summary>
    /// Triggers end on all animators, stops every gacha sound and restores the main gacha UI flags.
    /// After waitTimeBlackOut seconds it drops the built objects and references, then returns
    /// control through endAction.
    /// </summary>
    private IEnumerator PhaseEndGacha()
    {
        SetAnimationTrigger("end");
        StopSoundAll();

        // Only a single-draw run still has a detail popup here; it gets the BlackOut trigger so it
        // fades along with the scene.
        if (detail)
        {
            detail.GetComponent<Animator>().SetTrigger("BlackOut");
        }

        ctrlMainUI.anim.SetBool("TopFlag", true);
        ctrlMainUI.anim.SetBool("BgFlag", true);
        ctrlMainUI.UIRootAnim.SetBool("TopFlag", true);
        ctrlMainUI.SetActivePickup(true);
        ctrlMainUI.RoomParent.SetActive(true);

        yield return new WaitForSeconds(waitTimeBlackOut);

        if (isSingle)
        {
            Destroy(detail);
            detail = null;
            detailWeaponIndex = 0;
        }

        buttonAllOpen.hide();
        buttonOK.hide();
        buttonSkip.hide();
        cameraMove = null;
        weaponSetUI = null;
        // Stone entries are kept, but their references to destroyed objects are nulled; the next
        // SetPrefabData refills the same keys.
        for (int i = 0; i < stones.Count; i++)
        {
            stones[i].eventListener = null;
            stones[i].animator = null;
        }

        Destroy(weaponGachaCanvas);
        Destroy(stageSet);

        Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(true);
        ctrlMainUI.ProductionEnd();
        if (endAction != null)
        {
            endAction();
        }
    }

    /// <summary>
    /// Callback given to the ten-draw stones. It only records the index, sets a flag and plays a
    /// tap sound; PhaseBreakStones opens the popup on its next frame.
    /// </summary>
    private void ShowWeaponDetail(int index)
    {
        detailWeaponIndex = index;
        isShowDetail = true;

        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
    }

    /// <summary>
    /// With a stoneIndex below stones.Count, only that stone is triggered, and the camera, back and
    /// canvas animators get its weapon's rarity - 1. The default of 99 triggers every stone and
    /// leaves rarity at 99. Phase triggers also swap the matching sounds.
    /// </summary>
    public void SetAnimationTrigger(string animName, byte stoneIndex = 99)
    {
        int rarity = 99;
        if (stoneIndex < stones.Count)
        {
            rarity = CacheManager.WeaponMasterData[drawWeaponId[stoneIndex].ToString()].rarity;

            cameraAnimator.SetInteger("rarity", rarity - 1);
            backAnimator.SetInteger("rarity", rarity - 1);
            canvasRootAnimator.SetInteger("rarity", rarity - 1);
            stones[stoneIndex].animator.SetTrigger(animName);
        }
        else
        {
            for (int i=0; i<stones.Count; i++)
            {
                stones[i].animator.SetTrigger(animName);
            }
        }

        cameraAnimator.SetTrigger(animName);
        backAnimator.SetTrigger(animName);
        canvasRootAnimator.SetTrigger(animName);

        if (animName == "phase02")
        {
            // Stops the three enum values starting at StoneTapR, and BreakSSR, so the new tap
            // sound does not overlap earlier ones.
            for (int i = 0; i < 3; i++)
            {
                StopSound((CriSoundModel.WGachaSE)((int)CriSoundModel.WGachaSE.StoneTapR + i));
            }
            StopSound(CriSoundModel.WGachaSE.BreakSSR);

            PlaySound(getTapSE(rarity));
        }
        if (animName == "phase03")
        {
            for (int i = 0; i < 3; i++)
            {
                StopSound((CriSoundModel.WGachaSE)((int)CriSoundModel.WGachaSE.BreakR + i));
            }
            StopSound(CriSoundModel.WGachaSE.StoneTapSSR);

            // The wait is chosen by rarity - 2, e.g. a rarity 4 weapon in a ten draw waits
            // waitTimeOpenTen[2] = 1.54 seconds before WaitBreak checks the stones.
            PlaySound(getBreakSE(rarity));
            StartCoroutine(WaitBreak(isSingle ? waitTimeOpenOne[rarity - 2] : waitTimeOpenTen[rarity - 2]));
        }
        if (animName == "allOpen")
        {
            for (int i = 0; i < 3; i++)
            {
                StopSound((CriSoundModel.WGachaSE)((int)CriSoundModel.WGachaSE.StoneTapR + i));
            }
            StopSound(CriSoundModel.WGachaSE.BreakSSR);

            PlaySound(CriSoundModel.WGachaSE.BreakAll);
            // An open-all uses one fixed wait, waitTimeOpenAll, whatever the rarities.
            StartCoroutine(WaitBreak(waitTimeOpenAll));
        }
    }

    /// <summary>
    /// Maps rarity 2 to 5 onto the tap sounds; any other rarity falls through to the SSR tap sound.
    /// </summary>
    private CriSoundModel.WGachaSE getTapSE(int rarity)
    {
        switch (rarity)
        {
            case 2:
                return CriSoundModel.WGachaSE.StoneTapR;
            case 3:
                return CriSoundModel.WGachaSE.StoneTapHR;
            case 4:
                return CriSoundModel.WGachaSE.StoneTapSR;
            case 5:
                return CriSoundModel.WGachaSE.StoneTapSSR;
        }
        return CriSoundModel.WGachaSE.StoneTapSSR;
    }

    /// <summary>
    /// Maps rarity 2 to 5 onto the break sounds; any other rarity falls through to StoneTapSSR.
    /// </summary>
    private CriSoundModel.WGachaSE getBreakSE(int rarity)
    {
        switch (rarity)
        {
            case 2:
                return CriSoundModel.WGachaSE.BreakR;
            case 3:
                return CriSoundModel.WGachaSE.BreakHR;
            case 4:
                return CriSoundModel.WGachaSE.BreakSR;
            case 5:
                return CriSoundModel.WGachaSE.BreakSSR;
        }
        return CriSoundModel.WGachaSE.StoneTapSSR;
    }

    /// <summary>
    /// Disables the event system for the break wait so no stone can be tapped meanwhile. It then
    /// sets isAllStoneBroken only if every stone with a listener has reached phase 3, and
    /// re-enables input.
    /// </summary>
    private IEnumerator WaitBreak(float seconds)
    {
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        yield return new WaitForSeconds(seconds);
        isAllStoneBroken = true;
        for (int i = 0; i<stones.Count; i++)
        {
            // The scan stops at the first stone without a listener and counts the stones before it
            // as the full set.
            if (stones[i].eventListener == null)
                break;
            if (stones[i].eventListener.phase < 3)
            {
                isAllStoneBroken = false;
                break;
            }
        }
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
    }

    /// <summary>
    /// Shown only when the draw response set over_flag. If the popup cannot be created, it returns
    /// at once instead of waiting for a confirmation that will never arrive.
    /// </summary>
    private IEnumerator ShowOverPopup()
    {
        if (!overFlag)
            yield break;

        var endFlag = false;

        var obj = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(overMessageTitle,
                                   overMessageDetail,
                                    () =>
                                    {
                                        endFlag = true;
                                    }, true);
        if (obj == null)
            yield break;

        while (endFlag == false)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// オマケが出る時にポップアップ表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowOmakePopup()
    {
        // Nothing is shown when the draw gave no bonus items.
        if (SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList.Count <= 0)
            yield break;

        string message = string.Empty;
        // A message from the server takes precedence; otherwise a default text is built with one
        // line per bonus item giving its name and count.
        if (SingletonMonoBehaviour<GachaDataBase>.Instance.IncentiveMessage != string.Empty)
        {
            message = SingletonMonoBehaviour<GachaDataBase>.Instance.IncentiveMessage;
        }
        else
        {
            message += "オマケにより\n";
            foreach (DrawUnit du in SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList)
            {
                message += AssetString.GetAssetName((ASSET_TYPE)du.typeId, du.unitId, 1, true) + "を×" + du.count + "\n";
            }
            message += "プレゼントへ送りました。\n";
            message += "<color=orange>※キャンペーンによりオマケが\nプレゼントへ送られました。</color>";
        }

        bool endFlag = false;

        var obj = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(string.Empty,
                                   message,
                                    () =>
                                    {
                                        endFlag = true;
                                    }, true);
        if (obj == null)
            yield break;

        while (endFlag == false)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Starts a sound only if that id is not already tracked, so calling it again while the sound
    /// is registered has no effect.
    /// </summary>
    private void PlaySound(CriSoundModel.WGachaSE id)
    {
        if (!gachaSe.ContainsKey(id))
        {
            gachaSe.Add(id, Singleton<CriSoundManager>.Instance.PlayGachaSE(id));
        }
    }

    /// <summary>
    /// Stops the stored playback and removes the id so a later PlaySound can start it again.
    /// </summary>
    private void StopSound(CriSoundModel.WGachaSE id)
    {
        if (gachaSe.ContainsKey(id))
        {
            gachaSe[id].Value.Stop();
            gachaSe.Remove(id);
        }
    }

    /// <summary>
    /// Restarts a sound from the beginning by removing and re-adding its playback.
    /// </summary>
    private void StopAndPlaySound(CriSoundModel.WGachaSE id)
    {
        StopSound(id);
        PlaySound(id);
    }

    /// <summary>
    /// Stops every tracked playback that has a value and empties the table; PhaseEndGacha calls it
    /// during teardown.
    /// </summary>
    private void StopSoundAll()
    {
        foreach (var se in gachaSe.Values)
        {
            if (se.HasValue)
            {
                se.Value.Stop();
            }
        }
        gachaSe.Clear();
    }
}
