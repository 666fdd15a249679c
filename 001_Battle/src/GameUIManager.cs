/*
 * Singleton hub for the shared UI canvas and its controllers. Init creates the canvas if needed
 * and binds the fade, popup, loading and shop controllers from a given object, and the Canvas
 * property runs that setup lazily when no tagged canvas exists. Scene transitions go through
 * SceneFadeIO, which shows an animated overlay, toggles the global menu's buttons and publishes
 * isSceneFadeing for loading windows. Other members place popups on the canvas, fill
 * RectTransforms to their parent, convert canvas margins into pixel sizes for a web view, and gate
 * button presses. The fade helpers need Init to have run, since they call through ctrlFade.
 */
using UnityEngine;
using System.Collections;

public class GameUIManager : Singleton<GameUIManager>
{
    private GameObject canvas;
    /// <summary>
    /// Gets the canvas.
    /// </summary>
    /// <value>The canvas.</value>
    public GameObject Canvas
    {
        get
        {
            // Lookup order: the cached field, then a GameObject tagged Canvas, then Init on the
            // GameManager's UIController child, which creates a canvas from resources.
            if (canvas == null)
            {
                canvas = GameObject.FindWithTag("Canvas");
                if (canvas == null)
                    Init(GMSingleton<GameManager>.Instance.transform.FindChild("UIController").gameObject);
            }
            return canvas;
        }
    }

    // campController
    public FadeController ctrlFade { get; private set; }
    public PopupController ctrlPopup { get; private set; }
    public LoadingController ctrlLoading { get; private set; }
    public ShopController ctrlShop { get; private set; }
    public StaminaShopController ctrlStaminaShop { get; private set; }
    /// <summary>
    /// その場でスワイプできるか否かみたいな
    /// </summary>
    /// <value><c>true</c> if is can swipe; otherwise, <c>false</c>.</value>
    public bool isCanSwipe { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is button activ.
    /// </summary>
    /// <value><c>true</c> if this instance is button activ; otherwise, <c>false</c>.</value>
    public bool IsButtonOn { get; set; }
    public bool IsTutoProduct { get; set; }

    public GameObject TapControllerPre;
    private GameObject TapControllerObj;

    public GameObject SceneFade;
    private GameObject SceneFadeObj;

    public GameObject IconDetailPre;
    public GameObject ShopSetPopupPre;

    public  Texture2D RaidIconTex;
    public Material UnitIconMaterial;
    public Material UserIconMaterial;
    public Material IconMaterial;
    public Material halfTexMaterial;

    // Use this for initialization
    void Start()
    {
        // Swipe and buttons start enabled and IsTutoProduct off; Init sets isCanSwipe again.
        isCanSwipe = true;
        IsButtonOn = true;
        IsTutoProduct = false;
    }

    protected override void OnDestroy()
    {
        if (TapControllerObj != null)
        {
            // Deactivated before Destroy, which only takes effect at the end of the frame, so the
            // tap effect stops at once.
            TapControllerObj.SetActive(false);
            Destroy(TapControllerObj);
        }
        TapControllerObj = null;
        base.OnDestroy();
    }

    public void Init(GameObject GameUIControllerObj)
    {
        // The canvas prefab and the PlayIOAnim(false) call happen only when no canvas is cached,
        // so repeated Init calls only rebind controllers and rebuild the tap effect.
        if (canvas == null)
        {
            canvas = (GameObject)Object.Instantiate(Resources.Load("Canvas"));
            Singleton<GameSceneManager>.Instance.PlayIOAnim(false);
        }
        ctrlFade = GameUIControllerObj.GetComponent<FadeController>();
        ctrlPopup = GameUIControllerObj.GetComponent<PopupController>();
        ctrlLoading = GameUIControllerObj.GetComponent<LoadingController>();
        ctrlShop = GameUIControllerObj.GetComponent<ShopController>();
        ctrlStaminaShop = GameUIControllerObj.GetComponent<StaminaShopController>();
        MakeTapController();

        isCanSwipe = true;
    }

    /// <summary>
    /// タップしたエフェクト。
    /// </summary>
    private void MakeTapController()
    {
        // Destroys any earlier tap-effect instance first, so this method leaves one instance
        // alive.
        if (TapControllerObj != null)
        {
            Destroy(TapControllerObj);
            TapControllerObj = null;
        }
        GameObject TapObj = Instantiate(TapControllerPre);
        TapObj.transform.position = Vector3.zero;
        TapObj.transform.localScale = Vector3.one;
        TapControllerObj = TapObj;
    }

    public void DeleteTapController()
    {
        if (TapControllerObj != null)
        {
            Destroy(TapControllerObj);
            TapControllerObj = null;
        }
    }

    public void DestroyCanvas()
    {
        if (canvas != null)
            Destroy(canvas);
        canvas = null;
    }

    /// <summary>
    /// Sets the global menu active.
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    public void SetGlobalMenuActive(bool isActive)
    {
        if (SingletonMonoBehaviour<GlobalMenuController>.Instance != null)
            SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// フェードするコルーチン
    /// </summary>
    /// <returns>The fade.</returns>
    /// <param name="isIn">If set to <c>true</c>入るフェードならtrue.</param>
    public IEnumerator ScreenFadeIO(bool isIn, float time, Sprite sprite = null)
    {
        yield return StartCoroutine(ctrlFade.ScreenFadeIO(isIn, time, sprite));
    }
	public bool isSceneFadeing{get;private set;}
	public bool isFadeUnder{get;set;}

    /// <summary>
    /// フェードするコルーチン
    /// </summary>
    /// <returns>The fade.</returns>
    /// <param name="isIn">If set to <c>true</c>入るフェード(トレーニングルームとアクティイティからバトル行くとき)ならtrue.</param>
    public IEnumerator SceneFadeIO(bool isIn)
    {
        if (SceneFadeObj == null)
            SceneFadeObj = Instantiate(SceneFade) as GameObject;

        // Uses the canvas field, not the Canvas property, so the canvas must already exist.
        SceneFadeObj.transform.SetParent(canvas.transform);

		// With isFadeUnder, the overlay moves to the global menu's sibling index, just before the
		// menu, so the menu renders on top. It is only moved when it currently sits at or after
		// the menu.
		if(isFadeUnder)
		{
			int siblinIndex=SingletonMonoBehaviour<GlobalMenuController>.Instance.gameObject.transform.GetSiblingIndex();
			if(siblinIndex <= SceneFadeObj.transform.GetSiblingIndex())
				SceneFadeObj.transform.SetSiblingIndex(siblinIndex);
		}

        InitRectTransform(SceneFadeObj, Vector3.one);
        SceneFadeObj.transform.localScale = new Vector3(3, 3, 3);

        // Fade-out locks the global menu buttons and, only in under-menu mode, raises
        // isSceneFadeing so loading windows are placed below the menu. Fade-in refreshes the
        // footer locks before the animation starts.
        if (!isIn)
		{
            SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(false);
			if(isFadeUnder)
				isSceneFadeing=true;
		}
		else 
		{
			SingletonMonoBehaviour<FooderController>.Instance.CheckMultiLock ();
			SingletonMonoBehaviour<FooderController>.Instance.CheckGuildLock ();
		}
        SceneFadeObj.GetComponent<Animator>().SetBool("SceneAnimFlag", isIn);
        // Waits a fixed 0.32 seconds for the Animator transition; the clip length is not read
        // here.
        yield return new WaitForSeconds(0.32f);
        // Only a fade-in removes the overlay. After a fade-out it stays on screen until the next
        // fade-in or DeleteSceneFadeObj.
        if (isIn)
        {
            Destroy(SceneFadeObj);
            SceneFadeObj = null;
            if (!Singleton<GameDataManager>.Instance.userData.isTutorial) //メインチュートリアル中は抜ける先をボタン表示条件できないので有効にする
            {
                // Buttons are re-enabled only outside the main tutorial with tutoArtifact 0 or
                // above 4. Under that condition the Solo test tutoArtifact != 1 always holds, so
                // Solo depends only on tutoRoot != 1. For example, tutoArtifact 0 with tutoRoot 1
                // in Solo leaves the buttons locked.
                if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == 0 || Singleton<GameDataManager>.Instance.userData.tutoArtifact > 4)
                {
                    if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Solo)
                    {
                        SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
                    }
                    else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != 1 && Singleton<GameDataManager>.Instance.userData.tutoRoot != 1)
                    {
                        SingletonMonoBehaviour<GlobalMenuController>.Instance.SetButtonInteractable(true);
                    }
                }
            }
            SingletonMonoBehaviour<FooderController>.Instance.ChangeButtonImage(Singleton<GameSceneManager>.Instance.nowSceneName);
            SingletonMonoBehaviour<FooderController>.Instance.CheckMultiLock();
            SingletonMonoBehaviour<FooderController>.Instance.CheckGuildLock();

			// Cleared on every fade-in, whichever mode set it.
			isSceneFadeing=false;
        }
    }

    public void DeleteSceneFadeObj()
    {
        if (SceneFadeObj != null)
            Destroy(SceneFadeObj);
        SceneFadeObj = null;
    }


    /// <summary>
    /// Sequence: fade in over time, hold inWaitTime, fade out over time, deactivate obj, wait
    /// endWaitTime, then invoke callBack if one was given. Both fades tint obj's graphics with
    /// color.
    /// </summary>
    public IEnumerator FadeIOSet(GameObject obj, Color color, float time, float inWaitTime = 0, float endWaitTime = 0, UnityEngine.Events.UnityAction callBack = null)
    {
        yield return StartCoroutine(ctrlFade.ObjectFadeIO(true, obj, time, color));
        yield return new WaitForSeconds(inWaitTime);
        yield return StartCoroutine(ctrlFade.ObjectFadeIO(false, obj, time, color));

        obj.SetActive(false);

        yield return new WaitForSeconds(endWaitTime);

        if (callBack != null)
            callBack();
    }

    public IEnumerator FadeIO(bool isIn, GameObject obj, Color color, float time = 1f)
    {
        yield return StartCoroutine(ctrlFade.ObjectFadeIO(isIn, obj, time, color));
    }

    /// <summary>
    /// 共通で描画するためのカメラセット
    /// </summary>
    public void SetCanvasCamera()
    {
        // Returns quietly when no canvas exists yet; it does not create one through the Canvas
        // property.
        if (canvas == null)
            return;
        Canvas CanvasAt = canvas.GetComponent<Canvas>();
        CanvasAt.worldCamera = Camera.main;
    }
    /// <summary>
    /// 座標、スケール、サイズを調整する
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="scale">Scale.</param>
    public 	void InitRectTransform(GameObject obj, Vector3 scale)
    {
        // Zero offsets and sizeDelta make a stretch-anchored rect fill its parent exactly; the
        // position is reset and the given scale applied.
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.localPosition = Vector3.zero;
        rect.localScale = scale;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.sizeDelta = Vector2.zero;
    }

    public void InitRectTransform(GameObject obj)
    {
        InitRectTransform(obj, Vector3.one);
    }

    public void InstanceIconDetail(int type, int id)
    {
        GameObject obj = Instantiate(IconDetailPre);
        // Uses the Canvas property, so the canvas is created on demand.
        obj.transform.SetParent(Canvas.transform);
        InitRectTransform(obj, Vector3.one);
        obj.GetComponent<IconDetailPopup>().Set(type, id);
    }

    public void InstanceIconDetail(ItemShopGoods data)
    {
        GameObject obj = Instantiate(ShopSetPopupPre);
        obj.transform.SetParent(Canvas.transform);
        InitRectTransform(obj, Vector3.one);
        obj.GetComponent<ShopSetPopupController>().Init(data);
    }

    /// <summary>
    /// UniWebViewの四方の座標に割合を取って融通が効くようにしている
    /// </summary>
    /// <returns>The width size.</returns>
    public int  GetWidthSize(bool isLeft, float webViewAreaSize, float centerPosX)
    {
        RectTransform rect = Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform>();
        return GetWidthSize(isLeft, webViewAreaSize, centerPosX,rect);
    }
    /// <summary>
    /// Pixel distance from the left or right screen edge to the web-view area. Example: canvas
    /// width 1136, area 800, centerPosX 100, isLeft true gives pos 568 and baseSize 400-100=300, so
    /// the ratio is (568-300)/1136≈0.236. With a stored screenWidth of 2272 the result is 536. The
    /// value is truncated toward zero, and Screen.width is used when screenWidth is not stored.
    /// </summary>
    public int  GetWidthSize(bool isLeft, float webViewAreaSize, float centerPosX , RectTransform screenRect)
    {
        float pos = screenRect.sizeDelta.x / 2 ;
        float baseSize = (webViewAreaSize / 2) + (centerPosX * (isLeft? -1 : 1));
        float delSize = (pos - baseSize) / screenRect.sizeDelta.x;

        float size = PlayerPrefs.GetInt("screenWidth", Screen.width) * delSize;
        return (int)size;
    }

    /// <summary>
    /// UniWebViewの四方の座標に割合を取って融通が効くようにしている
    /// </summary>
    /// <returns>The height size.</returns>
    public int  GetHeightSize(bool isTop, float webViewAreaSize, float centerPosY)
    {
        RectTransform rect = Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform>();
        return GetHeightSize(isTop, webViewAreaSize, centerPosY,rect);
    }
    /// <summary>
    /// Same margin on the vertical axis. A positive centerPosY moves the area up, which shrinks the
    /// top margin and widens the bottom one.
    /// </summary>
    public int  GetHeightSize(bool isTop, float webViewAreaSize, float centerPosY, RectTransform screenRect)
    {
        float pos = screenRect.sizeDelta.y / 2 ;
        float baseSize = (webViewAreaSize / 2) + (centerPosY * (isTop ? 1: -1));
        float delSize = (pos - baseSize) / screenRect.sizeDelta.y;

        float size = PlayerPrefs.GetInt("screenHeight", Screen.height) * delSize;
        return (int)size;
    }

    public bool IsButtonPushOk()
    {
        // True only when buttons are enabled, no scene change is in progress, fewer than two
        // touches are down and Escape is not held.
        if (IsButtonOn && !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            return true;
        else
            return false;
    }
}
