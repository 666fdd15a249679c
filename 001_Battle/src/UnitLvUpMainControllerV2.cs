using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every unit value this screen reads comes from
/// Singleton&lt;UnitLvUpControllerV2&gt;.Instance.UnitData, which it also replaces after a
/// successful request or a limit break.
/// </summary>
public class UnitLvUpMainControllerV2 : MonoBehaviourCustom
{
    public GameObject BackBg;
    /// <summary>
    /// Its material gets a mask alpha and a cutout texture in Awake, and its sprite starts as null
    /// until AssetLoadBg supplies the downloaded background.
    /// </summary>
    public GameObject MaskBg;
    public GameObject UnitModel;
    public GameObject LvUpEffect;
    public GameObject UnitShadowPre;
    public GameObject LvMaxObj;
    // ユニット合成エフェクト
    public GameObject SynthesisUpEffect;
    /// <summary>
    /// Assigned at runtime by AssetLoadEffect. While it is still null, level-ups that raise the
    /// synthesis value play only the sound and no effect.
    /// </summary>
    public GameObject SynthesisUpEffectProd;

    public Button LvUpButton;
    public Button SimpleLvUpButton;
    public Button LimitOverButton;
    public Slider ExpGauge;

    public Text UnitLvText;
    public Text UnitMaxLvText;
    public Text ExpValueText;
    public Text HpValueText;
    public Text HpAddText;
    public Text AtkValueText;
    public Text AtkAddText;
    public Text AgiValueText;
    public Text AgiAddText;
    public Text SoulCrystalNumText;
    public Text SynthesisValueText;
    public Text SynthesisAddText;
    public Animator Anim;
    /// <summary>
    /// Its onTap starts a hold and its onExit ends it; SetButton adds both listeners.
    /// </summary>
    public LongTap CtrlLongTap;

    /// <summary>
    /// True while a hold is turning crystals into exp. PushLvUp loops only while it is set, and the
    /// tap handler ignores new taps until it clears.
    /// </summary>
    bool isPush;
    /// <summary>
    /// True from the start of LvUpConnectionCoroutine until a successful response. LvUpConnection
    /// returns early while it is set, and the PushLvUp loop stops once it becomes true.
    /// </summary>
    bool isConnect;
    /// <summary>
    /// While true, the tap handler still plays its sound and animation but does not start a new
    /// hold.
    /// </summary>
    bool isWait;
    /// <summary>
    /// Set when PushLvUp gains a level. EndLvUpAction reads it to decide whether the tutorial gets
    /// its level-up action.
    /// </summary>
    bool isLvUp;
    bool isSkillUpGrade;
    /// <summary>
    /// Public so the simple level-up flow can set it. ChackUnlock treats unlock changes differently
    /// while it is true, and SimpleLvupEffect clears it when it finishes.
    /// </summary>
    [NonSerialized]
    public bool isSimpleLvup;

    /// <summary>
    /// Exp inside the current level only. On each level-up it is replaced by the carried-over
    /// surplus instead of growing further.
    /// </summary>
    long CurrentExp;
    int CurrentLv;
    int CurrentAtk;
    int CurrentHp;
    int CurrentAgi;
    int CurrentComprehensivePower;
    /// <summary>
    /// AddAtk, AddHp and AddComprehensivePower hold the increases gathered during a hold. They are
    /// shown in the *AddText labels and counted down by AddStatus.
    /// </summary>
    int AddAtk;
    int AddHp;
    int AddComprehensivePower;
    /// <summary>
    /// Local crystal count that has not been sent yet. Its difference from the user data's
    /// SoulCristal is the amount CreatePostData posts.
    /// </summary>
    [NonSerialized]
    public long CurrentSoulCristal;
    /// <summary>
    /// Number of fixed-update steps in the current hold, capped at 90. It drives the acceleration
    /// in GetLvUpRatio and is reset to zero by InitStatusData.
    /// </summary>
    int CurrentFrame;

    /// <summary>
    /// Nullable playback handles. Exp holds the looping exp sound, and the Set*Voice methods check
    /// the status of the voice handles to decide which voice may interrupt which.
    /// </summary>
    CriAtomExPlayback? Exp;
    CriAtomExPlayback? LvUpVoice;
    CriAtomExPlayback? LvMaxVoice;
    CriAtomExPlayback? SkillUpGradeReleaseVoice;
    CriAtomExPlayback? AbilityReleaseVoice;
    CriAtomExPlayback? SkillReleaseVoice;
    Animation UnitAnim;

    /// <summary>
    /// Unlock row for the level at the last baseline. ChackUnlock compares it with nowUnlockdata
    /// and moves it forward only after queueing popups.
    /// </summary>
    [NonSerialized]
    public UnitUnlockDataModel prevUnlockdata;
    [NonSerialized]
    public UnitUnlockDataModel nowUnlockdata;
    /// <summary>
    /// Cache of evolved skill ids indexed by command slot. It is rebuilt lazily and cleared at the
    /// start and end of each ChackUnlock.
    /// </summary>
    List<int> skillList = new List<int>();
    /// <summary>
    /// Queue of popups still to show; its head is the one on screen. PushLvUp and WaitAnimCoroutine
    /// both wait until it is empty.
    /// </summary>
    List<PopupStatus> PopList = new List<PopupStatus>();
    /// <summary>
    /// Staging list for the popups found by one ChackUnlock call, before they are sorted and
    /// appended to PopList.
    /// </summary>
    List<PopupStatus> popListsub = new List<PopupStatus>();

    public GameObject SkillPOPPre;
    public GameObject AbilltyPOPPre;
    GameObject SkillPOP;
    GameObject AbilltyPOP;
    GameObject TutorialGuideObject;
    Material _UnitBgM;
    Material _UnitLvUpBgM;
    SpriteRenderer BackSr;
    SpriteRenderer MaskSr;

    private UnitAndWeapon unitBundle;
    private PopupObjects LimitPopObj;

    /// <summary>
    /// Seconds waited for the open animation in Init. WaitCloseAnimator splits the same time into
    /// two halves around the screen switch.
    /// </summary>
    float AnimTime = 0.3f;

    /// <summary>
    /// The numeric order of these values is the popup display order, because PopSort subtracts
    /// them.
    /// </summary>
    enum POPKind
    {
        SimpleSkillRelease,
        SkillGrade,
        AbilityRelease,
        SkillRelease,
    }

    /// <summary>
    /// One queued popup. name holds the skill or ability name, and effect is filled only for
    /// abilities.
    /// </summary>
    struct PopupStatus
    {
        public POPKind kind;
        public string name;
        public string effect;
    }

    /// <summary>
    /// Copies the shared background and mask materials before setting textures, so the SetTexture
    /// calls below change only these copies and not the materials held by MemoryCleanManager.
    /// </summary>
    void Awake()
    {
        BackSr = BackBg.GetComponent<SpriteRenderer>();
        MaskSr = MaskBg.GetComponent<SpriteRenderer>();
        BackSr.sprite = SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitBgSP;
        MaskSr.sprite = null;
        _UnitBgM = new Material(SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitBgMat);
        _UnitLvUpBgM = new Material(SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitLvUpBgMat);
        BackSr.material = _UnitBgM;
        MaskSr.material = _UnitLvUpBgM;
        BackSr.material.SetTexture("_MainTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitBgC);
        BackSr.material.SetTexture("_AlphaTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitBgA);
        MaskSr.material.SetTexture("_MainTex", null);
        MaskSr.material.SetTexture("_AlphaTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitTrimingAlpha);
        MaskSr.material.SetTexture("_CutoutTex", SingletonMonoBehaviour<MemoryCleanManager>.Instance.UnitTriming);
    }

    /// <summary>
    /// Clears the texture slots on the renderers' materials so they stop referencing the shared
    /// background textures.
    /// </summary>
    void OnDestroy()
    {
        _UnitBgM = null;
        _UnitLvUpBgM = null;
        BackSr.material.SetTexture("_MainTex", null);
        BackSr.material.SetTexture("_AlphaTex", null);
        MaskSr.material.SetTexture("_MainTex", null);
        MaskSr.material.SetTexture("_AlphaTex", null);
        MaskSr.material.SetTexture("_CutoutTex", null);
    }

    /// <summary>
    /// If the app is paused in the middle of a hold, the crystals consumed so far are sent at once
    /// instead of waiting for the release.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && isPush)
        {
            LvUpConnection();
        }
    }

    /// <summary>
    /// Loads the synthesis effect prefab by asset bundle path and stores it in
    /// SynthesisUpEffectProd. When the response carries no asset, the field keeps its previous
    /// value.
    /// </summary>
    IEnumerator AssetLoadEffect()
    {
        using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0015_pre"))
        {
            // Polls once per frame until the network response reports done.
            while (nm.IsDone == false)
                yield return 0;

            if (nm == null || nm.AssetBundle == null)
            {
                yield break;
            }

            //生成
            SynthesisUpEffectProd = (GameObject)nm.AssetBundle;
        }
        yield break;
    }

    /// <summary>
    /// Needs UnitData to be set on the controller singleton first. Stopping the named coroutine
    /// before starting it by the same name keeps only one loader running if Init is called again.
    /// </summary>
    public IEnumerator Init()
    {
        StopCoroutine("AssetLoadEffect");
        StartCoroutine("AssetLoadEffect");

        // Outside the detail screen, a blocking collider and a disabled back button cover the
        // opening animation. Both are undone after AnimTime further down.
        if (!Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {
            Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
        }
        if (Singleton<UnitLvUpControllerV2>.Instance.isUnitTop)
        {
            Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
            Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false);
        }

        StartCoroutine("AssetLoadBg");

        //アニメーションオフセット
        InitStatusData(true);

        //戻るボタンイベント登録
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                // Back-button handler that blocks input and starts the close sequence.
                // WaitCloseAnimator turns the back button on again when it ends.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());
            }, null);

        //ステートセット
        if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {
            // DetailSceneFlag selects the open animation by origin; WaitCloseAnimator later sets 2
            // or 4 for the matching close.
            Anim.SetInteger("DetailSceneFlag", 1);
        }
        else
        {
            Anim.SetInteger("DetailSceneFlag", 3);
        }
        //各フラグ初期化
        Anim.SetBool("BtnFlag", false);
        Anim.SetBool("TapFlag", false);

        //情報ロード
        UnitLvText.text = CurrentLv.ToString();
        // These labels read the Current* fields, so InitStatusData(true) must have run before
        // them. The add labels start at zero because no increases are pending yet.
        UnitMaxLvText.text = Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv.ToString();
        ExpValueText.text = GetNextExp().ToString();
        HpValueText.text = CurrentHp.ToString();
        HpAddText.text = "0";
        AtkValueText.text = CurrentAtk.ToString();
        AtkAddText.text = "0";
        AgiValueText.text = CurrentAgi.ToString();
        AgiAddText.text = "0";
        SynthesisValueText.text = CurrentComprehensivePower.ToString();
        SynthesisAddText.text = "0";
        SoulCrystalNumText.text = CurrentSoulCristal.ToString();

        //リミブレできるかで表示を変更する
        if (CacheManager.RarityMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.rarity.ToString()].limit_break_value <=
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.limit_over_num)
        {
            // Once limit_over_num has reached the rarity's limit_break_value, no limit break
            // remains, so the button is disabled and the max marker shown. Example: a value of 4
            // and a count of 4 give 4 <= 4, so the button is disabled.
            LimitOverButton.interactable = false;
            LvMaxObj.SetActive(true);
        }

        SetExpGauge();

        // The model loads in parallel. SetUnitModel sets UnitAnim when it finishes, and
        // SetUnitMotion waits for that.
        StartCoroutine(SetUnitModel());

        SetButton();

        if (!Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {
            // On the non-detail path, input comes back only after the opening animation time has
            // passed.
            yield return new WaitForSeconds(AnimTime);
            Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        
        foreach (Camera cam in Singleton<UnitLvUpControllerV2>.Instance.CameraList)
        {
            // The controller's listed cameras stay off while this screen is shown;
            // WaitCloseAnimator turns them back on.
            cam.enabled = false;
        }
       
        StartCoroutine(TutorialInit());
    }

    /// <summary>
    /// Loads the same background texture as AssetLoadBg, but through the loader component's own
    /// Load. It reuses an existing loader on MaskBg or adds one.
    /// </summary>
    void SetBg()
    {
        UIAssetLoadController loader = MaskBg.GetComponent<UIAssetLoadController>();
        if (loader == null)
        {
            loader = MaskBg.AddComponent<UIAssetLoadController>();
        }
        loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
        loader.Load("/Image/Ui_bg/bu0003_tex", false, true);
    }

    //背景テクスチャロード
    public IEnumerator AssetLoadBg()
    {
        // Reuses or adds a loader on MaskBg, shows its loading indicator there, then turns the
        // downloaded texture into the mask sprite.
        UIAssetLoadController loader = MaskBg.GetComponent<UIAssetLoadController>();
        if (loader == null)
        {
            loader = MaskBg.AddComponent<UIAssetLoadController>();
        }
        loader.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, MaskBg.transform);
        using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0003_tex"))
        {
            while (nm.IsDone == false)
                yield return 0;

            if (nm == null || nm.AssetBundle == null)
            {
                yield break;
            }
            SpriteRenderer Sr = MaskBg.GetComponent<SpriteRenderer>();
            Texture2D texture = (Texture2D)nm.AssetBundle;
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // The sprite rectangle covers the whole texture and uses a centred pivot. The
            // indicator is removed only after the sprite has been set.
            Sprite sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
            Sr.sprite = sp;
            loader.DestroyAssetLoadParentObj();
        }
    }

    //キャラクターのステータスを取得
    void InitStatusData(bool isInit)
    {
        // Resets the hold baseline from the unit data. Exp, level, step counter, crystal count and
        // unlock baseline are reset on every call. Stats and pending increases are reset only when
        // isInit is true, so a false call leaves the displayed stats and their add values alone.
        CurrentExp = Singleton<UnitLvUpControllerV2>.Instance.UnitData.exp;
        CurrentLv = Singleton<UnitLvUpControllerV2>.Instance.UnitData.level;
        if (isInit)
        {
            CurrentAtk = Singleton<UnitLvUpControllerV2>.Instance.UnitData.atk;
            CurrentHp = Singleton<UnitLvUpControllerV2>.Instance.UnitData.hp;
            CurrentAgi = Singleton<UnitLvUpControllerV2>.Instance.UnitData.agi;
            CurrentComprehensivePower = Singleton<UnitLvUpControllerV2>.Instance.UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL);
            AddAtk = 0;
            AddHp = 0;
            AddComprehensivePower = 0;
        }
        CurrentFrame = 0;
        CurrentSoulCristal = Singleton<GameDataManager>.Instance.userData.SoulCristal;
        // Uses the CurrentLv just read, so later level-ups are compared with the unlock row of the
        // stored level.
        prevUnlockdata = GetUnitUnlock();
    }

    /// <summary>
    /// Returns the exp still needed: the master threshold for CurrentLv minus CurrentExp, or 0 at
    /// max level. Example: a threshold of 1000 and CurrentExp 750 give 250. An overshoot to 1030
    /// gives -30, which PushLvUp uses as the carry.
    /// </summary>
    public long GetNextExp()
    {
        return CurrentLv >= Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv ?
            0 : CacheManager.UnitExpMasterData[CurrentLv.ToString()].exp - CurrentExp;
    }

    int GetLvUpRatio()
    {
        // Exp gained per step: the threshold times 1.044 to the power of the step count, divided
        // by 1000, and a flat 5 percent of the threshold from step 90 on. Example with threshold
        // 1000: step 0 gives 1, step 50 gives 8, step 89 gives 46, and step 90 and later give 50.
        int ratio = CurrentFrame >= 90 ?
            (int)(CacheManager.UnitExpMasterData[CurrentLv.ToString()].exp * 0.05f) :
            (int)(CacheManager.UnitExpMasterData[CurrentLv.ToString()].exp * (float)Math.Pow(1.044f, CurrentFrame) / 1000f);
        // A zero result is raised to 1, so each step adds at least one exp and costs at least one
        // crystal. Example: a threshold of 500 at step 0 gives 0.5, which truncates to 0 and
        // becomes 1.
        return ratio == 0 ? 1 : ratio;
    }

    void SetExpGauge()
    {
        // Fill fraction of the current level, full at max level. Example: 750 of 1000 gives 0.75.
        ExpGauge.value = CurrentLv >= Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv ?
            1.0f : (float)CurrentExp / CacheManager.UnitExpMasterData[CurrentLv.ToString()].exp;
    }

    // ユニットモデルのセット
    IEnumerator SetUnitModel()
    {
        // Adds a new loader component on every call. Its indicator is placed in front of the model
        // spot and scaled up to UI units.
        UIAssetLoadController load = this.UnitModel.AddComponent<UIAssetLoadController>();
        load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48BC;
        GameObject otherobj = load.MakeAssetLoadingObj(load.LoadUIsize, this.UnitModel.transform);
        otherobj.transform.localPosition += new Vector3(0, 1, 5);
        otherobj.transform.localScale = new Vector3(120, 120, 1);

        Transform[] ContainerChilds = otherobj.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in ContainerChilds)
        {
            // Every child of the indicator, inactive ones included, is moved to layer 27. The
            // model's children get the same layer further down.
            child.gameObject.layer = 27;
        }

        // ユニットオブジェクトを読み込み、表示
        List<int> emotionIds = new List<int> { 1001 };
        // The unit asset is picked by unit id and skin. The weapon passed is the weapon_id of the
        // first main weapon slot, or 0 when that slot holds 0.
        UnitAssetPath unitAsset = new UnitAssetPath(
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id,
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.skin_id);
        unitBundle = Singleton<UnitLoader>.Instance.LoadUnitSpecificAnimAndEmotionAndWeapon(
            unitAsset,
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.main_weapon_ids[0] != 0 ?
                Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<UnitLvUpControllerV2>.Instance.UnitData.main_weapon_ids[0]].weapon_id : 0,
            null, emotionIds, true, true, gameObject);

        // ユニットオブジェクトの取得を待つ
        while (unitBundle.IsDone == false)
        {
            yield return 0;
        }

        // On timeout the coroutine ends without a model, so UnitAnim stays null and SetUnitMotion
        // keeps waiting for it.
        if (unitBundle.IsTimeout)
        {
            yield break;
        }

        GameObject unitModel = unitBundle.UnitObj;
        // ユニットのサイズを取得
        float size = CacheManager.UnitMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id.ToString()].size.ToSingle();
        unitModel.transform.SetParent(UnitModel.transform);
        // The model is parked far away at (1000, 1000) until one frame has passed, then moved to
        // its display position at the end of this method.
        unitModel.transform.localPosition = new Vector3(1000, 1000, 5);
        unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
        unitModel.transform.localScale = new Vector3(120 * size, 120 * size, 1);
        UnitAnim = unitModel.GetComponent<Animation>();

        // 影オブジェクトのセット
        GameObject shadow = (GameObject)Instantiate(UnitShadowPre);
        shadow.transform.SetParent(unitModel.transform);
        shadow.transform.localPosition = new Vector3(0, 0, -1);
        shadow.transform.localScale = Vector3.one;

        // ワールド仕様の表情か判定する(ユニットの通常表情と同様にUIのViewに描画するがUIカメラではなくメインカメラで描画する)
        Animator anim = unitModel.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetBool("WorldSpaceEffect", false);
            anim.SetBool("UniqueEff_off", true);
        }

        //パーティクルなどのレイヤー変更
        Transform[] ContainerChilds2 = unitModel.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in ContainerChilds2)
        {
            child.gameObject.layer = 27;
        }

        yield return 0;
        unitModel.transform.localPosition = new Vector3(0, -82, 5);
        load.DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// 戻るボタンクリック時の処理
    /// </summary>
    IEnumerator WaitCloseAnimator()
    {
        // Close sequence shared by the back button, both max-level popups and SetChangeDetail. It
        // first turns back on the cameras that Init turned off.
        foreach (Camera cam in Singleton<UnitLvUpControllerV2>.Instance.CameraList)
        {
            cam.enabled = true;
        }

        if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {
            //ユニット詳細
            Singleton<UnitDetailDataV2>.Instance.Data = Singleton<UnitLvUpControllerV2>.Instance.UnitData;
            // A detail origin also writes the current unit back into UnitDetailDataV2 before the
            // close animation starts.
            Anim.SetInteger("DetailSceneFlag", 2);
        }
        else
        {
            //ユニット一覧
            Anim.SetInteger("DetailSceneFlag", 4);
        }
        //ヘッダを居場所名に戻す
        yield return new WaitForSeconds(AnimTime / 2);
        // Halfway through AnimTime, the header goes back to the name the controller stored. Then
        // the detail screen is rebuilt, or the controller's EndAction runs.
        Singleton<GameSceneManager>.Instance.SetHeaderName(Singleton<UnitLvUpControllerV2>.Instance.PrevHeaderName);

        if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {  // ユニット詳細に遷移

            Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
            Singleton<UnitDetailMainControllerV2>.Instance.Init();
            Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);
        }
        else if (Singleton<UnitLvUpControllerV2>.Instance.isUnitTop)
        {
            Singleton<UnitMainV2Data>.Instance.UnitData = Singleton<UnitLvUpControllerV2>.Instance.UnitData;
            // For the unit top and list origins, all unit voice sheets are removed before
            // EndAction runs.
            Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
            Singleton<UnitLvUpControllerV2>.Instance.EndAction();
        }
        else
        {
            Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
            Singleton<UnitLvUpControllerV2>.Instance.EndAction();
        }

        // After the second half, the controller object is destroyed. Destroy takes effect at the
        // end of the frame, so DestroyCollider on the same singleton still runs.
        yield return new WaitForSeconds(AnimTime / 2);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Destroy(Singleton<UnitLvUpControllerV2>.Instance.gameObject);
        Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
    }

    /// <summary>
    /// ボタン処理
    /// </summary>
    void SetButton()
    {
        // A tap starts a hold. Taps are ignored while a hold is active or when two or more fingers
        // touch. In a multi detail context, a positive lobby ready check also blocks them.
        CtrlLongTap.onTap.AddListener((pos) =>
        {
            if (isPush || Input.touchCount >= 2) return;

            // ユニット強化画面が詳細画面から来ているか判定する
            if (Singleton<UnitLvUpControllerV2>.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
            {
                //ロビー接続チェック
                LobbyString Ls = new LobbyString();
                if (Ls.CheckPlayerReady())
                    return;
            }

            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            
            // The button animation and sound play even with no crystals left or a send pending.
            // Only the hold itself is refused in those cases.
            Anim.SetBool("BtnFlag", true);
            if (CurrentSoulCristal <= 0 || isWait)
                return;
            Anim.SetBool("TapFlag", true);
            isPush = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // Stopping by name first keeps a single PushLvUp loop running.
            StopCoroutine("PushLvUp");
            StartCoroutine("PushLvUp");
        });

        // Releasing ends the hold and stops the exp sound. If a request is in flight, or
        // WaitAnimCoroutine is already running, that path does the send. Otherwise the send waits
        // for the popup queue first.
        CtrlLongTap.onExit.AddListener(() =>
        {
            Anim.SetBool("TapFlag", false);
            Anim.SetBool("BtnFlag", false);
            if (!isPush)
                return;
            isPush = false;
            StopExpSe();
            if (isConnect || isWait)
                return;
            StartCoroutine("WaitAnimCoroutine", true);
        });

        //強化ボタン
        LvUpButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                // The click filter skips multi-touch and clicks made while Escape is held, and
                // First().Repeat() subscribes again after each click. The body matches onExit, so
                // whichever fires first after a hold does the work and the other finds isPush
                // false.
                Anim.SetBool("TapFlag", false);
                Anim.SetBool("BtnFlag", false);
                if (!isPush)
                    return;
                isPush = false;
                StopExpSe();
                if (isConnect || isWait)
                    return;

                StartCoroutine("WaitAnimCoroutine", true);
            });

        //簡易強化ボタン
        SimpleLvUpButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                // Creates the simple level-up view through the controller and hands it this
                // screen, so that view can call back into this controller.
                Singleton<UnitLvUpControllerV2>.Instance.InstanceSimpleLvup();
                SimpleLvupController ctrl = Singleton<UnitLvUpControllerV2>.Instance.SimpleLvup.GetComponent<SimpleLvupController>();

                ctrl.LvupCtrl = this;
                ctrl.Init(Singleton<UnitLvUpControllerV2>.Instance.UnitData);
            });

        // リミットオーバーボタンクリック
        LimitOverButton.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                // The limit-break screen is told its origin: detail, unit top, or otherwise the
                // level-up list. LvStatusAction refreshes this screen's labels after a limit
                // break.
                Singleton<UnitLvUpControllerV2>.Instance.InstanceLimitBreak();
                BreakLimitControllerV3 ctrl = Singleton<UnitLvUpControllerV2>.Instance.LimitBreak.GetComponent<BreakLimitControllerV3>();
                if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
                {
                    ctrl.Type = BreakLimitControllerV3.LimitBreakType.UNIT_DETAIL;
                } else if (Singleton<UnitLvUpControllerV2>.Instance.isUnitTop)
                {
                    ctrl.Type = BreakLimitControllerV3.LimitBreakType.UNIT_TOP;
                }
                else
                {
                    ctrl.Type = BreakLimitControllerV3.LimitBreakType.UNIT_LV_UP;
                }
                ctrl.Init(Singleton<UnitLvUpControllerV2>.Instance.UnitData);
                ctrl.LvStatusAction = SetLimitBreakStatus;
            });
    }

    IEnumerator WaitAnimCoroutine(bool button)
    {
        // isWait blocks new holds in the tap handler until the send path finishes. It is cleared
        // by the early return below or when the request completes.
        isWait = true;
        // Popups must finish before the send. When called from a release (button true) and a new
        // hold has started in the meantime, this send is dropped; the next release posts the
        // larger total, because the amount is the whole difference from user data.
        while (PopList.Count != 0)
        {
            yield return 0;
        }
        if (isPush && button)
        {
            isWait = false;
            yield break;
        }
        LvUpConnection();
    }

    void PlayExpSe()
    {
        Exp = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.ExpGet);
    }

    void StopExpSe()
    {
        if (!Exp.HasValue)
            return;
        Exp.Value.Stop();
    }

    IEnumerator PushLvUp()
    {
        // Hold loop that runs one iteration per fixed update. At the start it sets the shared
        // GameDataManager.isConnect flag, which AddStatus or EndLvUpAction clears. The loop ends
        // when the hold is released, a request starts, crystals run out or max level is reached.
        PlayExpSe();

        //フッダーボタンを押せ無くする
        SetEnebleFooderButton(false);
        var isEmptyCrystal = false;
        if (isPush && !isConnect)
            Singleton<GameDataManager>.Instance.isConnect = true;
        while (isPush && !isConnect)
        {
            // No exp is added while popups are showing.
            while (PopList.Count != 0)
            {
                yield return new WaitForFixedUpdate();
            }
            // Both GetLvUpRatio calls return the same value, because neither the level nor the
            // step count changes between them.
            CurrentExp += GetLvUpRatio();
            // ソウルクリスタル減算
            CurrentSoulCristal -= GetLvUpRatio();
            // ソウルクリスタルが0になったら、残った値をEXPに加算する
            if (CurrentSoulCristal <= 0)
            {
                // The overshoot is taken back from exp. Example: 3 crystals left and a ratio of 5
                // add 5 exp and leave -2 crystals. The -2 is then added to exp, so the net gain
                // equals the 3 crystals spent.
                long dis = CurrentSoulCristal;
                CurrentSoulCristal = 0;
                CurrentExp += dis;
                isEmptyCrystal = true;
            }
            SoulCrystalNumText.text = CurrentSoulCristal.ToString();
            SingletonMonoBehaviour<HeaderController>.Instance.goldText.text = SoulCrystalNumText.text;
            nowUnlockdata = GetUnitUnlock();
            if (GetNextExp() <= 0)
            {
                isLvUp = true;
                // Carries the surplus into the new level. Example: a threshold of 1000 and exp of
                // 1030 give GetNextExp -30, so the new level starts at 30. Only one level is
                // gained per step; a surplus above the next threshold levels up again on the next
                // step.
                CurrentExp = GetNextExp() * -1;
                CurrentLv++;
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.LevelUp);
                if (CurrentLv >= Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv)
                {
                    // Reaching max level blocks input with the collider and plays the max voice
                    // instead of the level-up voice. The crystal label then shows the remaining
                    // crystals plus the surplus exp.
                    Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                    Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.LevelMax);
                    SetLvMaxVoice(CriSoundModel.EtcVoice.LevelMax);
                    SoulCrystalNumText.text = (CurrentSoulCristal + CurrentExp).ToString();
                    SingletonMonoBehaviour<HeaderController>.Instance.goldText.text = SoulCrystalNumText.text;
                }
                else
                {
                    Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.LevelUp);
                    SetLvUpVoice(CriSoundModel.EtcVoice.LevelUp);
                }
                UnitLvText.text = CurrentLv.ToString();
                SetExpGauge();
                ExpValueText.text = GetNextExp().ToString();
                // グレードアップ上昇率の取得
                double growRatio = 0;
                // Takes the grow rate of the first stage whose level range contains the level just
                // left (CurrentLv - 1). With no match the rate stays 0 and no stats are added.
                foreach (var data in CacheManager.GrowStageMasterData)
                {
                    if (CurrentLv - 1 >= data.Value.min_lv && CurrentLv - 1 <= data.Value.max_lv)
                    {
                        growRatio = data.Value.grow_rate;
                        break;
                    }
                }

                // Gains are truncated to int at each level. Example: atk_grow 25 and a rate of 1.2
                // add 30 attack. Agility is not raised here.
                AddAtk += (int)(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.atk_grow * growRatio);
                AddHp += (int)(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.hp_grow * growRatio);
                // The exp row of the level just left gives the synthesis value gain. A non-zero
                // gain adds a sound and, once the prefab has loaded, an effect.
                int light = CacheManager.UnitExpMasterData[(CurrentLv - 1).ToString()].add_light_lv;
                AddComprehensivePower += light;
                HpAddText.text = AddHp.ToString();
                AtkAddText.text = AddAtk.ToString();
                SynthesisAddText.text = AddComprehensivePower.ToString();

                // レベルアップ時に合成強化の場合エフェクト追加(表示ミスがあるため見た目上弱強化)
                if (light != 0)
                {
                    Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.LvUpComprehensive);
                    if (SynthesisUpEffectProd != null)
                    {
                        InstanceSynthesisUpEffectProd();
                    }
                }

                // Deactivating before restarting lets a quick second level-up replay the effect
                // from the start.
                LvUpEffect.SetActive(false);
                StopCoroutine("SetLvUpEffect");
                StartCoroutine("SetLvUpEffect");

                //解放チェック
                nowUnlockdata = GetUnitUnlock();
                // ChackUnlock queues popups into PopList. A popup coroutine starts only if the
                // queue was empty before, because a running one also drains entries appended now.
                int Count = PopList.Count;
                if (ChackUnlock() && Count == 0)
                {
                    StartCoroutine("ReleaseAndUpGradCoroutine");
                }

                // ポップアップの描画が終わるまで待機
                while (PopList.Count != 0)
                {
                    yield return new WaitForFixedUpdate();
                }

                // EXPが最大に達していたら、レベルアップ演出を終わりにする
                if (CurrentLv >= Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv)
                {
                    // At max level the hold ends here, and the send starts with button false, so
                    // it goes ahead whatever the hold state.
                    Anim.SetBool("TapFlag", false);
                    Anim.SetBool("BtnFlag", false);
                    isPush = false;
                    StartCoroutine("WaitAnimCoroutine", false);
                    break;
                }
                //チュートリアル中はタップを離さなくてもイベント進行できるように修正
                if (Singleton<GameDataManager>.Instance.userData.Tutorial == 24 && Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.UnitV2)
                {
                    // LvUpConnection sets isConnect, which ends this loop once the current
                    // iteration finishes.
                    LvUpConnection();
                }

            }
            SetExpGauge();
            ExpValueText.text = GetNextExp().ToString();
            // When crystals are exhausted, the label is refreshed and the send starts at once.
            if (isEmptyCrystal)
            {
                SoulCrystalNumText.text = CurrentSoulCristal.ToString();
                SingletonMonoBehaviour<HeaderController>.Instance.goldText.text = SoulCrystalNumText.text;
                StartCoroutine("WaitAnimCoroutine", false);
                break;
            }
            CurrentFrame++;
            // Past 90 steps the counter stays at 90, so GetLvUpRatio keeps its flat 5 percent
            // rate.
            if (CurrentFrame >= 90)
            {
                CurrentFrame = 90;
            }
            yield return new WaitForFixedUpdate();
        }
        //フッダーボタンを押せるようにする
        SetEnebleFooderButton(true);
        // On every exit through the loop condition or a break, the footer buttons come back just
        // above and the exp sound stops here.
        StopExpSe();
    }

    GameObject InstanceSynthesisUpEffectProd()
    {
        // Spawns one copy of the loaded effect under SynthesisUpEffect, fits its RectTransform and
        // moves all its children to the same layer as the model.
        GameObject effect = (GameObject)Instantiate(SynthesisUpEffectProd);
        effect.transform.SetParent(SynthesisUpEffect.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(effect, Vector3.one);

        Transform[] effectChilds = effect.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in effectChilds)
        {
            child.gameObject.layer = 27;
        }

        // エフェクトが再生終了後に破棄オブジェクトを付けて4秒後に破棄する
        effect.AddComponent<TimeDestroyObject>().Init(4f);

        return effect;
    }

    // アニメーション終了まで表示
    IEnumerator SetLvUpEffect()
    {
        // Restarts the unit motion and shows the level-up effect for one second. Callers restart
        // this coroutine by name, so only the latest call hides the effect.
        StopCoroutine("SetUnitMotion");
        StartCoroutine("SetUnitMotion");
        LvUpEffect.SetActive(true);
        yield return new WaitForSeconds(1);
        LvUpEffect.SetActive(false);

    }

    IEnumerator SetUnitMotion()
    {
        // ユニットのロードが終わって、アニメーション情報を取れるようになるまで待機
        while (UnitAnim == null)
        {
            yield return 0;
        }

        // Plays Appeal from time 0 at normal speed, then returns to Idle after four seconds.
        // Because it is restarted by name, each level-up resets that four-second timer.
        UnitAnim["Appeal"].speed = 1f;
        UnitAnim["Appeal"].time = 0f;
        UnitAnim.Play("Appeal");

        if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
        {
            // ユニット詳細画面ではユニットの会話がループ再生しっぱなしなため、止める
            if (Singleton<UnitDetailDataV2>.Instance.UnitVoice != null)
            {
                // Clearing the handle after Stop keeps later checks from stopping the same voice
                // again.
                Singleton<UnitDetailDataV2>.Instance.UnitVoice.Value.Stop();
                Singleton<UnitDetailDataV2>.Instance.UnitVoice = null;
            }
        }

        //ハートアニメーションアペアール時の鳴き声再生(パーツチェックあり)(周りで鳴いてるとき1回のみ)
        if (CriSoundModel.EmotionSEName.Length > 0)
        {
            // Only the first emotion sound name is used, and only when the array is not empty.
            Singleton<CriSoundManager>.Instance.PlayEmotionSE(CriSoundModel.EmotionSEName[0], UnitAnim.gameObject);
        }
        yield return new WaitForSeconds(4);
        UnitAnim["Idle"].speed = 1f;
        UnitAnim["Idle"].time = 0f;
        UnitAnim.Play("Idle");
    }

    IEnumerator AddStatus()
    {
        // Counts the displayed attack and HP up to their targets, one fixed update per step, with
        // input blocked meanwhile. The step is the pending amount divided by 0.5 and by
        // targetFrameRate. Example: AddAtk 120 at a rate of 60 gives 4 per step, over 30 steps.
        Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        int addAtkRatio = (int)(AddAtk / 0.5f / Application.targetFrameRate);
        int addHpRatio = (int)(AddHp / 0.5f / Application.targetFrameRate);
        // A non-zero amount smaller than one per tick still moves by 1 per step.
        if (addAtkRatio == 0 && AddAtk != 0)
            addAtkRatio = 1;
        if (addHpRatio == 0 && AddHp != 0)
            addHpRatio = 1;
        int MaxAtk = CurrentAtk + AddAtk;
        int MaxHp = CurrentHp + AddHp;
        while (true)
        {
            CurrentAtk += addAtkRatio;
            CurrentHp += addHpRatio;
            AddAtk -= addAtkRatio;
            AddHp -= addHpRatio;
            if (AddAtk < 0)
                AddAtk = 0;
            if (AddHp < 0)
                AddHp = 0;
            // Clamping stops the last step from passing the target when the amount is not a
            // multiple of the step.
            if (CurrentAtk > MaxAtk)
                CurrentAtk = MaxAtk;
            if (CurrentHp > MaxHp)
                CurrentHp = MaxHp;
            HpValueText.text = CurrentHp.ToString();
            HpAddText.text = AddHp.ToString();
            AtkValueText.text = CurrentAtk.ToString();
            AtkAddText.text = AddAtk.ToString();
            // The loop ends only when both remaining amounts are zero.
            if (AddHp == 0 && AddAtk == 0)
                break;
            yield return new WaitForFixedUpdate();
        }
        // The final labels show the exact targets computed before the loop.
        HpValueText.text = MaxHp.ToString();
        HpAddText.text = AddHp.ToString();
        AtkValueText.text = MaxAtk.ToString();
        AtkAddText.text = AddAtk.ToString();

        Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        // Resets the baseline without touching the displayed stats, then picks a max-level popup
        // if needed.
        InitStatusData(false);

        if (Singleton<UnitLvUpControllerV2>.Instance.UnitData.level >= Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv)
        {
            // At max level, the popup depends on whether any limit break remains. With none left,
            // the close-only popup appears; otherwise the popup offering a limit break appears.
            if (CacheManager.RarityMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.rarity.ToString()].limit_break_value <=
                Singleton<UnitLvUpControllerV2>.Instance.UnitData.limit_over_num)
            {
                InstanceNotLimitOverPopup();
            }
            else
            {
                InstanceLimitOverPopup();
            }
        }

        // Clears the shared flag that PushLvUp set at the start of the hold.
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    void EndLvUpAction()
    {
        // Runs after a successful response, with UnitData already reloaded, so
        // InitStatusData(false) takes the server's level, exp and crystal count as the new
        // baseline.
        InitStatusData(false);

        // In the two tutorial steps, if a level was gained, the back-button list is cleared and
        // the tutorial gets TutorialLvUpAction as its next action. Outside the tutorial, the back
        // button's previous data is restored.
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 25 || Singleton<GameDataManager>.Instance.userData.Tutorial == 24)
        {

            if (isLvUp)
            {
                Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
                Singleton<AdventureController>.Instance.ctrlData.PlayAction = TutorialLvUpAction;
                Singleton<BackButtonManager>.Instance.ButtonListClear();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            }
        }
        else
        {
            Singleton<BackButtonManager>.Instance.SetPrevData();
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        // Uses the same max-level popup choice as AddStatus.
        if (Singleton<UnitLvUpControllerV2>.Instance.UnitData.level >=
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv)
        {
            if (CacheManager.RarityMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.rarity.ToString()].limit_break_value <=
                Singleton<UnitLvUpControllerV2>.Instance.UnitData.limit_over_num)
            {
                InstanceNotLimitOverPopup();
            }
            else
            {
                InstanceLimitOverPopup();
            }
        }

        // Finally removes the input-blocking collider placed by LvUpConnection and clears the
        // shared flag set by PushLvUp.
        Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
        Singleton<GameDataManager>.Instance.isConnect = false;
    }

    void SimpleSkillOpen(int num)
    {
        // Queues a SimpleSkillRelease popup for command slot num and fills skillList on first use.
        // A slot beyond the list is skipped. Example: num 6 needs at least 7 entries.
        if (skillList.Count == 0)
        {//なかったら初期化
            skillList = GetSkillIDList(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id);
        }
        if (skillList.Count < (num + 1)) return;
        PopupStatus status = new PopupStatus();
        status.kind = POPKind.SimpleSkillRelease;
        status.name = CacheManager.SkillMasterData[skillList[num].ToString()].name;
        popListsub.Add(status);
    }
    #region サーバ処理
    //ソウルクリスタル消費処理を送信
    public void LvUpConnection()
    {
        // Always blocks input and resets the button animation, even when a request is already
        // running. While isConnect is set, no second request coroutine starts.
        Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
        Anim.SetBool("TapFlag", false);
        Anim.SetBool("BtnFlag", false);
        if (isConnect)
            return;
        StartCoroutine(LvUpConnectionCoroutine());
    }

    IEnumerator LvUpConnectionCoroutine()
    {
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 25 || Singleton<GameDataManager>.Instance.userData.Tutorial == 24)
        {
            FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "10");
        }
        // isConnect is set before the request, so a second call to LvUpConnection, for example
        // from OnApplicationPause, returns early.
        isConnect = true;
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();
        // Posts the user unit id and the consumed crystal count, both built by CreatePostData at
        // this moment.
        using (NetworkManager.NetworkResponse lvUp = Singleton<NetworkManager>.Instance.request("unitlvup", "use", CreatePostData()))
        {
            while (lvUp.IsDone == false)
                yield return 0;

            // The back button stays disabled here. On success, EndLvUpAction decides when it comes
            // back.
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            //マルチのユニット詳細ならユニットの情報を送る
            if (Singleton<UnitLvUpControllerV2>.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
                Singleton<UnitDetailDataV2>.Instance.MaltiUnitUpdata();

            // On success both flags clear, which lets new holds start, and the unit is fetched
            // again by id from the user unit data.
            if (lvUp.Error == null)
            {
                //コネクション終了
                isConnect = false;
                isWait = false;

                Singleton<UnitLvUpControllerV2>.Instance.UnitData = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitLvUpControllerV2>.Instance.UnitData.id);

                // The screen this one was opened from is updated. Only the list origin runs
                // EndAction here.
                if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
                {
                    // 詳細画面を更新する
                    Singleton<UnitDetailControllerV2>.Instance.SetUserUnitData();
                }
                else if (Singleton<UnitLvUpControllerV2>.Instance.isUnitTop)
                {
                    // ユニットTOPタブを更新する
                    Singleton<UnitMainV2Data>.Instance.UnitData = Singleton<UnitLvUpControllerV2>.Instance.UnitData;
                }
                else
                {
                    // 一覧画面を更新する
                    Singleton<UnitLvUpControllerV2>.Instance.EndAction();
                }
                // Reading the crystal count again makes the local count equal the user data, so
                // the next send starts from zero.
                CurrentSoulCristal = Singleton<GameDataManager>.Instance.userData.SoulCristal;
                SoulCrystalNumText.text = CurrentSoulCristal.ToString();
                EndLvUpAction();
            }
        }
    }
    /// <summary>
    /// 送信するデータ
    /// </summary>
    Dictionary<string, string> CreatePostData()
    {
        // num is the user data's crystal count minus the local count, that is, everything consumed
        // since the last sync. Example: 5000 in user data and 4200 locally posts 800.
        return new Dictionary<string, string>
        {
            { "user_unit_id",Singleton<UnitLvUpControllerV2>.Instance.UnitData.id.ToString() },
            { "num",(Singleton<GameDataManager>.Instance.userData.SoulCristal - CurrentSoulCristal).ToString() }
        };
    }
    #endregion
    #region 簡易レベルアップ用処理

    IEnumerator SimpleLvupEffect()
    {
        // Shows the result of a simple level-up whose data is already in UnitData. The old
        // Current* values stay in the value labels, and the differences to UnitData go into the
        // add labels. Example: old attack 300 and new attack 345 show 300 and 45.
        LvUpEffect.SetActive(false);
        UnitLvText.text = Singleton<UnitLvUpControllerV2>.Instance.UnitData.level.ToString();

        HpValueText.text = CurrentHp.ToString();
        HpAddText.text = (Singleton<UnitLvUpControllerV2>.Instance.UnitData.hp - CurrentHp).ToString();
        AtkValueText.text = CurrentAtk.ToString();
        AtkAddText.text = (Singleton<UnitLvUpControllerV2>.Instance.UnitData.atk - CurrentAtk).ToString();
        AgiValueText.text = CurrentAgi.ToString();
        AgiAddText.text = (Singleton<UnitLvUpControllerV2>.Instance.UnitData.agi - CurrentAgi).ToString();
        SynthesisValueText.text = CurrentComprehensivePower.ToString();
        SynthesisAddText.text = (Singleton<UnitLvUpControllerV2>.Instance.UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL) -
            CurrentComprehensivePower).ToString();
        SoulCrystalNumText.text = Singleton<GameDataManager>.Instance.userData.SoulCristal.ToString();
        // Exp, level and crystal count then move to the new values, so GetNextExp and SetExpGauge
        // below use the new level.
        CurrentExp = Singleton<UnitLvUpControllerV2>.Instance.UnitData.exp;
        CurrentLv = Singleton<UnitLvUpControllerV2>.Instance.UnitData.level;
        CurrentSoulCristal = Singleton<GameDataManager>.Instance.userData.SoulCristal;

        AddAtk = Singleton<UnitLvUpControllerV2>.Instance.UnitData.atk - CurrentAtk;
        AddHp = Singleton<UnitLvUpControllerV2>.Instance.UnitData.hp - CurrentHp;
        AddComprehensivePower = Singleton<UnitLvUpControllerV2>.Instance.UnitData.GetUnitPoint(ComprehensiveExtensions.UnitPointOption.ALL) -
            CurrentComprehensivePower;
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.LevelUp);

        // レベルMAXのときは別の会話が再生される
        if (CurrentLv < Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv)
        {
            // Both branches go through SetLvUpVoice, so in this path the max-level voice also
            // yields to playing skill or ability voices.
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.LevelUp);
            SetLvUpVoice(CriSoundModel.EtcVoice.LevelUp);
        }
        else
        {
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.LevelMax);
            SetLvUpVoice(CriSoundModel.EtcVoice.LevelMax);
        }

        // レベルアップ時に合成強化の場合エフェクト追加(表示ミスがあるため見た目上弱強化)
        if (AddComprehensivePower != 0)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.LvUpComprehensive);
            if (SynthesisUpEffectProd != null)
            {
                InstanceSynthesisUpEffectProd();
            }
        }

        ExpValueText.text = GetNextExp().ToString();
        //レベルアップポップアップ再生再生
        SetExpGauge();
        StopCoroutine("SetLvUpEffect");
        // Waits for the full one-second effect before checking unlocks.
        yield return StartCoroutine("SetLvUpEffect");
        //解放チェック
        int Count = PopList.Count;
        // ChackUnlock compares the public prevUnlockdata and nowUnlockdata, and this method does
        // not refresh nowUnlockdata itself. The result is ignored, and popups play here only if
        // the queue was empty before.
        ChackUnlock();
        if (Count == 0)
        {
            yield return StartCoroutine("ReleaseAndUpGradCoroutine");
        }

        // Cleared only after the effect and any popups have finished, so the ChackUnlock call
        // above still runs in simple mode.
        isSimpleLvup = false;
    }
    #endregion
    #region スキル、アビリティ解放処理
    public UnitUnlockDataModel GetUnitUnlock()
    {
        // Takes the unlock table for the unit's rarity, keyed by level as text, and keeps the last
        // entry whose key is at or below CurrentLv, or null if there is none. The last match is
        // the highest threshold only when the table enumerates keys in ascending order. Example:
        // keys 1, 10 and 20 with level 15 give the entry for 10.
        UnitUnlockDataModel data = null;
        Dictionary<string, UnitUnlockDataModel> unlockdatas = CacheManager.UnitUnlockMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.rarity.ToString()];
        foreach (var unlockdata in unlockdatas)
        {
            if (unlockdata.Key.ToInt32() <= CurrentLv)
            {
                data = unlockdata.Value;
            }
        }
        return data;
    }

    //解放チェック 解放しているときdata.commandの値=1
    //アニメーションは1回だけ再生させる ポップアップのみ個数分あるように表示
    bool ChackUnlock()
    {
        // Returns true if any command value changed, or if an ability flag changed for a non-zero
        // ability id. Both lists are cleared first, so each call queues only its own findings.
        bool ret = false;
        skillList.Clear();
        popListsub.Clear();
        if (isSimpleLvup)
        {
            //スキルがロックされていた場合はスキル解放扱いに(2),(6)
            if ((prevUnlockdata.command03 != nowUnlockdata.command03) && (prevUnlockdata.command03 == 0 && nowUnlockdata.command03 != 1))
            {
                // In simple mode, slot 2 or slot 6 changing from 0 to a value other than 1 also
                // queues a SimpleSkillRelease. The general checks below still add their own popup
                // for the same change.
                SimpleSkillOpen(2);
            }
            if ((prevUnlockdata.command07 != nowUnlockdata.command07) && (prevUnlockdata.command07 == 0 && nowUnlockdata.command07 != 1))
            {
                SimpleSkillOpen(6);
            }
        }
        // Each commandNN maps to skill slot NN-1. The new value is passed on so
        // SetUpGradeSkillPopUp can tell a release (1) from an upgrade.
        if (prevUnlockdata.command01 != nowUnlockdata.command01)
        {
            //スキルグレードアップ解放
            SetUpGradeSkillPopUp(0, nowUnlockdata.command01);
            ret = true;
        }
        if (prevUnlockdata.command02 != nowUnlockdata.command02)
        {
            SetUpGradeSkillPopUp(1, nowUnlockdata.command02);
            ret = true;
        }
        if (prevUnlockdata.command03 != nowUnlockdata.command03)
        {
            SetUpGradeSkillPopUp(2, nowUnlockdata.command03);
            ret = true;
        }
        if (prevUnlockdata.command04 != nowUnlockdata.command04)
        {
            SetUpGradeSkillPopUp(3, nowUnlockdata.command04);
            ret = true;
        }
        if (prevUnlockdata.command05 != nowUnlockdata.command05)
        {
            SetUpGradeSkillPopUp(4, nowUnlockdata.command05);
            ret = true;
        }
        if (prevUnlockdata.command06 != nowUnlockdata.command06)
        {
            SetUpGradeSkillPopUp(5, nowUnlockdata.command06);
            ret = true;
        }
        if (prevUnlockdata.command07 != nowUnlockdata.command07)
        {
            SetUpGradeSkillPopUp(6, nowUnlockdata.command07);
            ret = true;
        }
        // An ability flag change queues a popup only for a non-zero ability id, and only then does
        // it make the result true.
        if (prevUnlockdata.ability01 != nowUnlockdata.ability01)
        {
            //アビリティ解放
            SetAbilityReleasePop(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability01);
            ret = Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability01 > 0 ? true : ret;
        }
        if (prevUnlockdata.ability02 != nowUnlockdata.ability02)
        {
            SetAbilityReleasePop(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability02);
            ret = Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability02 > 0 ? true : ret;
        }
        if (prevUnlockdata.ability03 != nowUnlockdata.ability03)
        {
            SetAbilityReleasePop(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability03);
            ret = Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability03 > 0 ? true : ret;
        }
        if (prevUnlockdata.ability04 != nowUnlockdata.ability04)
        {
            SetAbilityReleasePop(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability04);
            ret = Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.ability04 > 0 ? true : ret;
        }
        skillList.Clear();
        if (popListsub.Count > 0)
        {        // ソートする（順番：スキル解放→スキル強化→アビリティ）
            // Outside simple mode, popups are sorted by POPKind value: SimpleSkillRelease,
            // SkillGrade, AbilityRelease, then SkillRelease. List.Sort is not stable, so entries
            // of the same kind may change order.
            if (!isSimpleLvup)
                popListsub.Sort((a, b) => PopSort(a, b));
            // The baseline moves forward only when something was queued. A change that queued
            // nothing is compared again on the next call.
            PopList.AddRange(popListsub);
            // 次回判定のために現在状態を保持する
            prevUnlockdata = GetUnitUnlock();
        }

        return ret;
    }

    void SetUpGradeSkillPopUp(int num, int runk)
    {
        // Queues a popup for skill slot num. A new value of 1 means a release; any other value
        // means an upgrade and also sets isSkillUpGrade. Slots beyond the skill list are skipped.
        if (skillList.Count == 0)
        {//なかったら初期化
            skillList = GetSkillIDList(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id);
        }

        if (skillList.Count < (num + 1)) return;

        PopupStatus status = new PopupStatus();
        if (runk == 1)
        {
            status.kind = POPKind.SkillRelease;
        }
        else
        {
            status.kind = POPKind.SkillGrade;
            isSkillUpGrade = true;
        }
        status.name = CacheManager.SkillMasterData[skillList[num].ToString()].name;
        popListsub.Add(status);
    }

    public List<int> GetSkillIDList(int unitID)
    {
        // For each command slot i of the unit, looks up that slot's skill in the upgrade table at
        // the user's level for the slot and returns its evolved skill id. A level of 0 reads row
        // 1. The result is indexed like the command slots.
        List<int> skillList = new List<int>();

        var commandDatas = CacheManager.UnitCommandMasterData[unitID.ToString()];
        var commandList = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID).commandList;
        for (int i = 0; i < commandDatas.Count; i++)
        {
            skillList.Add(CacheManager.SkillUpgradeMasterData[commandDatas[i.ToString()].skill_id.ToString()][commandList[i] == 0 ? "1" : commandList[i].ToString()].skill_evolve);
        }
        return skillList;
    }

    void SetAbilityReleasePop(int abillty_id)
    {
        // Ability id 0 queues nothing. Line breaks are removed from the name, and the ability
        // comment becomes the popup's effect text.
        if (abillty_id == 0) { return; }
        PopupStatus status = new PopupStatus();
        status.kind = POPKind.AbilityRelease;
        status.name = CacheManager.AbilityMasterData[abillty_id.ToString()].name.Replace("\n", string.Empty);
        status.effect = CacheManager.AbilityMasterData[abillty_id.ToString()].comment;
        popListsub.Add(status);
    }

    int PopSort(PopupStatus a, PopupStatus b)
    {
        // Negative when a's kind has the smaller enum value, which gives ascending order by kind.
        return (int)a.kind - (int)b.kind;
    }

    IEnumerator ReleaseAndUpGradCoroutine()
    {
        // Shows the queue head, waits one second, hides it, removes it and repeats. Example with
        // [A, B]: A is shown and removed, then B is shown and removed. The final call below then
        // finds the queue empty and destroys both popup objects, and PushLvUp resumes.
        while (PopList.Count != 0)
        {
            ReleaseAndUpGradePOP();
            // 次の表示のための時間を作る
            yield return new WaitForSeconds(1.0f);

            if (PopList.Count == 0)
            {
                break;
            }
            if (SkillPOP != null)
            {
                SkillPOP.SetActive(false);
            }
            if (AbilltyPOP != null)
            {
                AbilltyPOP.SetActive(false);
            }

            PopupStatus a = PopList[0];
            // Remove finds the first equal struct, which is the head taken just above.
            PopList.Remove(a);

            yield return new WaitForFixedUpdate();
        }
        ReleaseAndUpGradePOP();
        yield break;
    }
    public void ReleaseAndUpGradePOP()
    {
        // An empty queue destroys the popup objects; otherwise the head is shown with the skill or
        // ability popup.
        if (PopList.Count == 0)
        {
            DestroyPop();
            return;
        }
        switch (PopList[0].kind)
        {
            case POPKind.SimpleSkillRelease:
            case POPKind.SkillGrade:
            case POPKind.SkillRelease:
                SetSkillPopup(PopList[0]);
                break;
            case POPKind.AbilityRelease:
                SetAbilityPopup(PopList[0]);
                break;
        }
    }

    void SetAbilityPopup(PopupStatus status)
    {
        // Each popup object is created once and reused. Only one is visible at a time, because
        // each setter hides the other.
        if (AbilltyPOP == null)
        {
            InitAbillityPop();
        }
        if (SkillPOP != null)
        {
            SkillPOP.SetActive(false);
        }

        AbilltyPOP.GetComponent<UpGradePop>().SetText("アビリティが解放されました", status.name, status.effect);
        // The ability voice is loaded and then played through SetAbilityVoice, which may skip it
        // while a voice with higher priority plays.
        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewAbility);
        Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.AbilityRelease);
        SetAbilityVoice(CriSoundModel.EtcVoice.AbilityRelease);
        AbilltyPOP.SetActive(true);
    }
    void InitAbillityPop()
    {
        // Parents the popup next to the footer, under the footer's parent, then resets size delta,
        // position and scale after reparenting.
        AbilltyPOP = (GameObject)Instantiate(AbilltyPOPPre);
        AbilltyPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform rect = AbilltyPOP.GetComponent<RectTransform>();
        rect.sizeDelta = Vector2.zero;
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
    }
    void SetSkillPopup(PopupStatus status)
    {
        if (SkillPOP == null)
        {
            InitSkillPop();
        }
        if (AbilltyPOP != null)
        {
            AbilltyPOP.SetActive(false);
        }

        // SkillGrade shows the upgrade text. Both release kinds share the release text, sound and
        // voice.
        SkillPOP.GetComponent<UpGradePop>().SetText(status.kind == POPKind.SkillGrade ? "スキルアップグレードが可能になりました" : "新たなスキルが解放されました", status.name);
        if (status.kind == POPKind.SkillRelease || status.kind == POPKind.SimpleSkillRelease)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.NewSkill);
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.SkillRelease);
            SetSkillVoice(CriSoundModel.EtcVoice.SkillRelease);
        }
        else
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillUpgradeRelease);
            // Upgrades reuse the unit's level-up voice, but play it through the upgrade slot so
            // the upgrade priority rules apply.
            Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, CriSoundModel.EtcVoice.LevelUp);
            SetSkillUpGradeVoice(CriSoundModel.EtcVoice.LevelUp);
        }
        SkillPOP.SetActive(true);
    }

    void InitSkillPop()
    {
        SkillPOP = (GameObject)Instantiate(SkillPOPPre);
        SkillPOP.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.gameObject.transform.parent);
        RectTransform rect = SkillPOP.GetComponent<RectTransform>();
        rect.sizeDelta = Vector2.zero;
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;
    }

    void DestroyPop()
    {
        if (AbilltyPOP != null)
        {
            Destroy(AbilltyPOP);
        }
        if (SkillPOP != null)
        {
            Destroy(SkillPOP);
        }
        // Nulling the fields makes the next popup setter create fresh objects.
        AbilltyPOP = null;
        SkillPOP = null;
    }
    #endregion
    #region リミットオーバーによるポップアップ
    /// <summary>
    /// リミットオーバーが行えないときのポップアップ
    /// </summary>
    void InstanceNotLimitOverPopup()
    {
        // Loads a popup prefab from Resources, puts it under the UI canvas and fills the title and
        // text. The text names the screen being returned to, chosen by the same detail, top or
        // list origin flags.
        GameObject ınst = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rect = ınst.GetComponent<RectTransform>();
        rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(ınst, Vector3.one);

        PopupObjects script = ınst.GetComponent<PopupObjects>();
        script.titleText.text = "レベルMAX到達";
        script.detailText.text = Singleton<UnitLvUpControllerV2>.Instance.isDetail ? "レベルがMAXになりました\nユニット詳細へ戻ります。" :
            Singleton<UnitLvUpControllerV2>.Instance.isUnitTop ? "レベルがMAXになりました\nユニット画面へ戻ります。" :
            "レベルがMAXになりました\nユニット一覧へ戻ります。";

        Button ok = script.positiveBtn;

        // OK fires once. After the popup's close animation, two back-button events are removed
        // before the screen closes, while the back-button handler below removes only one.
        ok.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // バックボタン戻る分とレベルアップ画面を消す
            script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());
                Destroy(ınst);
            });
        });

        // Registers a back-button event for the popup. Its action closes the popup and the screen
        // in the same way as OK.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // 戻るが消えたあとのオブジェクトを消す
                script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                    StartCoroutine(WaitCloseAnimator());
                    Destroy(ınst);
                });
            }, () =>
            {
                return;
            });
    }

    /// <summary>
    /// リミットオーバーが行えるときのポップアップ
    /// </summary>
    void InstanceLimitOverPopup()
    {
        // Same setup with a two-button prefab. The PopupObjects is kept in LimitPopObj so the
        // limit-break callbacks can close it later.
        GameObject ınst = (GameObject)Instantiate(Resources.Load("Popup02Medium"));
        RectTransform rect = ınst.GetComponent<RectTransform>();
        rect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(ınst, Vector3.one);

        PopupObjects script = ınst.GetComponent<PopupObjects>();
        LimitPopObj = script;
        script.titleText.text = "レベルMAX到達";
        script.detailText.text = "レベルがMAXになりました\n限界突破することができます\n<color=red>（限界突破することで解放される\nスキル強化があります）</color>";

        Button ok = script.positiveBtn;
        Button cancel = script.negativeBtn;

        ok.transform.FindChild("Text").GetComponent<Text>().text = "限界突破へ";
        cancel.transform.FindChild("Text").GetComponent<Text>().text = "キャンセル";

        // The OK subscription repeats, so the popup can open the limit-break screen again after
        // returning from it. Only the detail and level-up origins are passed here, unlike the
        // limit-over button in SetButton.
        ok.OnClickAsObservable()
            .First()
            .Repeat()
            .Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<UnitLvUpControllerV2>.Instance.InstanceLimitBreak();
            BreakLimitControllerV3 ctrl = Singleton<UnitLvUpControllerV2>.Instance.LimitBreak.GetComponent<BreakLimitControllerV3>();
            if (Singleton<UnitLvUpControllerV2>.Instance.isDetail)
            {
                ctrl.Type = BreakLimitControllerV3.LimitBreakType.UNIT_DETAIL;
            } else
            {
                ctrl.Type = BreakLimitControllerV3.LimitBreakType.UNIT_LV_UP;
            }
            ctrl.Init(Singleton<UnitLvUpControllerV2>.Instance.UnitData);
            // These callbacks let the limit-break screen close this popup (SetChangeLvUp), refresh
            // the labels (SetLimitBreakStatus) or close the whole screen (SetChangeDetail).
            ctrl.deleteSw = true;
            ctrl.LvUpAction = SetChangeLvUp;
            ctrl.LvStatusAction = SetLimitBreakStatus;
            ctrl.DetailAction = SetChangeDetail;
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        });

        // Cancel fires once and closes in the same way as the OK of the close-only popup.
        cancel.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // バックボタン戻る分とレベルアップ画面を消す
            script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                StartCoroutine(WaitCloseAnimator());
                Destroy(ınst);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this,
            () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                // 戻るが消えたあとのオブジェクトを消す
                script.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                    StartCoroutine(WaitCloseAnimator());
                    Destroy(ınst);
                });
            }, null);
    }
    
    void SetChangeLvUp()
    {
        // Waits for the stored popup's close animation, then destroys it. Input stays blocked
        // here.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        LimitPopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Destroy(LimitPopObj.gameObject);
        });
    }

    void SetChangeDetail()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // Starts closing this screen at once and shortens the popup's close animation time to 0.3
        // before destroying the popup.
        Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
        StartCoroutine(WaitCloseAnimator());
        LimitPopObj.closeAnim.time = 0.3f;
        LimitPopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Destroy(LimitPopObj.gameObject);
        });
    }

    void SetLimitBreakStatus()
    {
        // After a limit break, resets the baseline and refreshes the labels. The unit is fetched
        // again by id before the max level, remaining exp, gauge and limit-over button state are
        // recomputed.
        InitStatusData(false);

        UnitLvText.text = CurrentLv.ToString();
        Singleton<UnitLvUpControllerV2>.Instance.UnitData = Singleton<GameDataManager>.Instance.userUnitData.GetData(Singleton<UnitLvUpControllerV2>.Instance.UnitData.id);
        UnitMaxLvText.text = Singleton<UnitLvUpControllerV2>.Instance.UnitData.max_lv.ToString();
        ExpValueText.text = GetNextExp().ToString();
        SoulCrystalNumText.text = CurrentSoulCristal.ToString();

        SetExpGauge();

        //リミブレできるかで表示を変更する
        if (CacheManager.RarityMasterData[Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.rarity.ToString()].limit_break_value <=
            Singleton<UnitLvUpControllerV2>.Instance.UnitData.limit_over_num)
        {
            LimitOverButton.interactable = false;
            LvMaxObj.SetActive(true);
        }
    }
    #endregion
    #region フッダーボタン関連
    /// <summary>
    /// Toggles every footer button except the one for the current scene, which keeps its state;
    /// during the two tutorial steps nothing changes. PushLvUp disables the buttons for a hold and
    /// enables them afterwards.
    /// </summary>
    void SetEnebleFooderButton(bool isEnable)
    {
        // チュートリアルの場合はスキップ
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 25
            || Singleton<GameDataManager>.Instance.userData.Tutorial == 24)
            return;
        // ホーム
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Mypage)
            SingletonMonoBehaviour<FooderController>.Instance.homeButton.interactable = isEnable;
        // ストーリー
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Solo)
            SingletonMonoBehaviour<FooderController>.Instance.storyButton.interactable = isEnable;
        // マルチ
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.MultiLoby)
            SingletonMonoBehaviour<FooderController>.Instance.multiButton.interactable = isEnable;
        // ユニット
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.UnitV2)
            SingletonMonoBehaviour<FooderController>.Instance.unitButton.interactable = isEnable;
        // ガチャ
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha)
            SingletonMonoBehaviour<FooderController>.Instance.gachaButton.interactable = isEnable;
        // その他
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Other)
            SingletonMonoBehaviour<FooderController>.Instance.otherButton.interactable = isEnable;
        // ギルド
        if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Guild)
            SingletonMonoBehaviour<FooderController>.Instance.guildButton.interactable = isEnable;
    }

    /// <summary>
    /// レベルアップボイスを切り替えて再生(優先度：基本>別>引用)
    /// </summary>
    void SetLvUpVoice(CriSoundModel.EtcVoice type)
    {
        // The level-up voice has the lowest priority. It is skipped while the skill release,
        // ability or upgrade voice is playing, or while the max voice is playing or preparing.
        // Otherwise the previous level-up voice is stopped and a new one starts.
        if (SkillReleaseVoice != null)
        {
            if (SkillReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (AbilityReleaseVoice != null)
        {
            if (AbilityReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (SkillUpGradeReleaseVoice != null)
        {
            if (SkillUpGradeReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (LvMaxVoice != null)
        {
            if (LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing ||
                LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Prep)
                return;
        }
        if (LvUpVoice != null)
        {
            LvUpVoice.Value.Stop();
        }
        LvUpVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, type);
    }

    /// <summary>
    /// スキルアップグレードボイスを切り替えて再生(優先度：スキルレベルアップ別、引用>別)
    /// </summary>
    void SetSkillUpGradeVoice(CriSoundModel.EtcVoice type)
    {
        // Yields to a playing skill release or ability voice and to the max voice. Otherwise it
        // stops the level-up voice and its own previous playback.
        if (SkillReleaseVoice != null)
        {
            if (SkillReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (AbilityReleaseVoice != null)
        {
            if (AbilityReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (LvMaxVoice != null)
        {
            if (LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing ||
                LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Prep)
                return;
        }
        if (LvUpVoice != null)
        {
            LvUpVoice.Value.Stop();
        }
        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }
        SkillUpGradeReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, type);
    }

    /// <summary>
    /// アビリティリリースングボイスを切り替えて再生(優先度：スキルリリース>基本>レベルマックス>別>引用)
    /// </summary>
    void SetAbilityVoice(CriSoundModel.EtcVoice type)
    {
        // Yields when the skill release voice is playing, when a skill release handle exists while
        // the max voice is preparing, or when the max voice is playing. Otherwise it stops the
        // level-up, upgrade and previous ability voices.
        if (SkillReleaseVoice != null &&
            (SkillReleaseVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing ||
            (LvMaxVoice != null && LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Prep)))
            return;
        if (LvMaxVoice != null)
        {
            if (LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing)
                return;
        }
        if (LvUpVoice != null)
        {
            LvUpVoice.Value.Stop();
        }
        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }
        if (AbilityReleaseVoice != null)
        {
            AbilityReleaseVoice.Value.Stop();
        }
        AbilityReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, type);
    }

    /// <summary>
    /// スキルリリースングボイスを切り替えて再生(優先度：スキルリリース>基本>レベルマックス>別>引用)
    /// </summary>
    void SetSkillVoice(CriSoundModel.EtcVoice type)
    {
        // Yields only to the max voice. Otherwise it stops all the other tracked voices, including
        // its own previous playback.
        if (LvMaxVoice != null)
        {
            if (LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Playing ||
                LvMaxVoice.Value.GetStatus() == CriAtomExPlayback.Status.Prep)
                return;
        }
        if (LvUpVoice != null)
        {
            LvUpVoice.Value.Stop();
        }
        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }
        if (AbilityReleaseVoice != null)
        {
            AbilityReleaseVoice.Value.Stop();
        }
        if (SkillReleaseVoice != null)
        {
            SkillReleaseVoice.Value.Stop();
        }
        SkillReleaseVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, type);
    }

    /// <summary>
    /// レベルマックスボイスを切り替えて再生(優先度：基本>別>引用>スキルリリース)
    /// </summary>
    void SetLvMaxVoice(CriSoundModel.EtcVoice type)
    {
        // Never yields: it stops every tracked voice and starts the max voice. Together the five
        // setters give the order max, skill release, ability, upgrade, level-up.
        if (LvUpVoice != null)
        {
            LvUpVoice.Value.Stop();
        }
        if (SkillUpGradeReleaseVoice != null)
        {
            SkillUpGradeReleaseVoice.Value.Stop();
        }
        if (AbilityReleaseVoice != null)
        {
            AbilityReleaseVoice.Value.Stop();
        }
        if (SkillReleaseVoice != null)
        {
            SkillReleaseVoice.Value.Stop();
        }
        if (LvMaxVoice != null)
        {
            LvMaxVoice.Value.Stop();
        }
        LvMaxVoice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.id, type);
    }

    #endregion
    #region チュートリアル
    IEnumerator TutorialInit()
    {
        // チュートリアル演出
        if (Singleton<GameDataManager>.Instance.userData.Tutorial == 24)
        {
            // At tutorial step 24, input is blocked for half a second. Then a SOUL_CRYSTAL_2 guide
            // is spawned and kept in TutorialGuideObject.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
            yield return new WaitForSeconds(0.5f);
            Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
            GameObject obj = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
            obj.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SOUL_CRYSTAL_2, null);
            TutorialGuideObject = obj;
        }
        else if (Singleton<GameDataManager>.Instance.userData.Tutorial == 25)
        {
            // At step 25, the stats are wound back by one level's growth, the scene transition
            // plays, and the tutorial gets TutorialLvUpAction.
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            // ストーリー
            Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
            TutorialStatusInit();
            yield return new WaitForSeconds(0.3f);
            Singleton<GameSceneManager>.Instance.PlayIOAnim(true);
            Singleton<UnitLvUpControllerV2>.Instance.DestroyBlackWindow();
            yield return new WaitForSeconds(0.5f);
            Singleton<UnitLvUpControllerV2>.Instance.DestroyCollider();
            Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;
            Singleton<AdventureController>.Instance.ctrlData.PlayAction = TutorialLvUpAction;
        }
    }

    // チュートリアルでのステータスリセット(実データでの表示を見せない対策)
    void TutorialStatusInit()
    {
        // グレードアップ上昇率の取得
        double growRatio = 0;
        // Uses the same grow-rate lookup as PushLvUp for the level just left, then moves those
        // gains from the value labels into the add labels. Example: attack 300, atk_grow 20 and a
        // rate of 1.5 give an add of 30, so the labels show 270 and 30.
        foreach (var data in CacheManager.GrowStageMasterData)
        {
            if (CurrentLv - 1 >= data.Value.min_lv && CurrentLv - 1 <= data.Value.max_lv)
            {
                growRatio = data.Value.grow_rate;
                break;
            }
        }

        AddAtk += (int)(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.atk_grow * growRatio);
        AddHp += (int)(Singleton<UnitLvUpControllerV2>.Instance.UnitData.unitDM.hp_grow * growRatio);
        AddComprehensivePower += CacheManager.UnitExpMasterData[(CurrentLv - 1).ToString()].add_light_lv;

        CurrentAtk -= AddAtk;
        CurrentHp -= AddHp;
        CurrentComprehensivePower -= AddComprehensivePower;

        AtkValueText.text = CurrentAtk.ToString();
        AtkAddText.text = AddAtk.ToString();
        HpValueText.text = CurrentHp.ToString();
        HpAddText.text = AddHp.ToString();
        SynthesisValueText.text = CurrentComprehensivePower.ToString();
        SynthesisAddText.text = AddComprehensivePower.ToString();
    }

    void TutorialLvUpAction()
    {
        // Spawns the level-up guide. TutorialInit and EndLvUpAction hand this method to
        // AdventureController as its PlayAction.
        GameObject obj = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
        obj.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.LV_UP, null);
        TutorialGuideObject = obj;
    }

    //チュートリアル
    public void EndLvUpTutorial()
    {
        // Public entry point that starts the story-button tutorial step.
        TutorialStoryAction();
    }

    //ストーリーボタンのチュートリアル
    void TutorialStoryAction()
    {
        // Clones the footer story button onto a black overlay at the same screen position, makes
        // all its images fully opaque and adds a guide arrow 72 units above it.
        GameObject obj = Singleton<UnitLvUpControllerV2>.Instance.InstanceBlackWindow();
        GameObject storyButton = (GameObject)Instantiate(SingletonMonoBehaviour<FooderController>.Instance.storyButton.gameObject);
        storyButton.transform.SetParent(obj.transform);
        RectTransform rect = storyButton.GetComponent<RectTransform>();
        rect.position = SingletonMonoBehaviour<FooderController>.Instance.storyButton.GetComponent<RectTransform>().position;
        rect.localScale = Vector3.one;

        Transform[] childs = storyButton.GetComponentsInChildren<Transform>();
        foreach (Transform child in childs)
        {
            Image img = child.GetComponent<Image>();
            if (img != null)
            {
                img.color = new Color(1, 1, 1, 1);
            }
        }

        GameObject arrow = Singleton<TutorialController>.Instance.InstanceTutorialArrow();
        arrow.transform.SetParent(storyButton.transform);
        RectTransform arrowRect = arrow.GetComponent<RectTransform>();
        arrowRect.localScale = Vector3.one;
        arrowRect.localPosition = new Vector3(0, 72, 0);

        Button button = storyButton.GetComponent<Button>();
        button.interactable = true;
        // On click, tutorial progress is saved first. Only in that save's callback does the scene
        // change to Solo, after which the overlay is destroyed and the unit buttons are enabled
        // again.
        button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            Singleton<BackButtonManager>.Instance.ButtonListClear();
            Singleton<GameDataManager>.Instance.userData.SaveUserTutorialData(TutorialController.TutorialType.WORLD_2, () =>
            {
                FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "11");
                SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.Solo, () =>
                {
                    Destroy(obj);
                    obj = null;
                    Singleton<UnitLvUpControllerV2>.Instance.InstanceCollider();
                    Singleton<UnitV2Manager>.Instance.EnableButton(true);
                });
            });
        });
    }
    #endregion
}
