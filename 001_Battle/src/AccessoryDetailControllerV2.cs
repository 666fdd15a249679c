/*
 * Shows the details of one selected accessory and drives its upgrade, equip, remove,
 * exchange-count and favorite controls. Set fills the view and decides which controls are shown or
 * clickable, then applies overrides for certain tutorial steps. SetListMode switches between the
 * list, change and remove layouts through a stored delegate, then calls UpdateDetail so Set
 * re-applies the per-accessory button state. Clicks wired in Awake go to the list controller
 * (equip, remove, reset) or to coroutines here: the upgrade flow plays closing animations, spawns
 * the upgrade popup and tears the list down, and the favorite flow posts to the server and then
 * refreshes the list and this panel. The field data holds the shown accessory; most handlers read
 * it, so Set, SetMulti or TutorialCoroutineSetAccessory must run first.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AccessoryDetailControllerV2 : MonoBehaviourCustom
{
    public AccessoryViewV2 View;
    public GameObject AccessoryActiveObj;
    public GameObject AccessoryActiveInfo;
    public GameObject CanUpgradeObject;
    public Button GradeUpButton;
    public GameObject GradeUpPop;
    /// <summary>
    /// The upgrade coroutine waits half of this before spawning the popup and the other half after
    /// it, so 0.3 gives 0.15 s plus 0.15 s.
    /// </summary>
    float AnimTime = 0.3f;

    public Text FavoriteText;
    public Text CancelFavoriteText;
    public Toggle FavoriteButton;
    public Button AccessoryEquipButton;
    public Button AcccessoryRemoveButton;
    public Button AccessoryExchangeFixButton;
    public Button AccessoryExchangeResetButton;
    public GameObject AccessoryExchangeValue;
    public AccessoryListControllerV2 controller;
    public GameObject FlavorObj;

    /// <summary>
    /// The accessory being shown. Set, SetMulti and TutorialCoroutineSetAccessory assign it and
    /// SetNull clears it. The equip handler, UpdateDetail, SetUpgradePop and GetAccessoryID read
    /// data.id without a null check; only Setfavorite and SetListMode test it first.
    /// </summary>
    private UserAccessoryData data;
    public Text ExchangeValue;
    /// <summary>
    /// Changed only by SetListMode. SetAccessoryFavorite, SetExchangeButton and the private
    /// SetListMode read it to choose their behaviour.
    /// </summary>
    private AccessoryListControllerV2.AccessoryListMode Mode;


    private void Awake()
    {
        if (GradeUpButton != null)
        {
            // Each click passes only with fewer than two touches and Escape not held.
            // First().Repeat() takes one passing click and then resubscribes, so the handler keeps
            // firing on later clicks. The coroutine is started by its name string.
            GradeUpButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                StartCoroutine("CoroutineSetAccessory");
            });
        }
        if(AccessoryEquipButton != null)
        {
            AccessoryEquipButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                // In the multi-player unit detail view, equipping is dropped when
                // LobbyString.CheckPlayerReady returns true. Otherwise the list controller equips
                // the shown accessory by its id.
                if (AccessoryControllerV2.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
                {
                    LobbyString param = new LobbyString();
                    if (param.CheckPlayerReady()) return;
                }
                controller.SetUserAccessory(data.id);
            });
        }
        if(AccessoryExchangeFixButton != null)
        {
            AccessoryExchangeFixButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                controller.RemoveAccessory();
            });
        }
        if(AccessoryExchangeResetButton != null)
        {
            AccessoryExchangeResetButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                controller.ResetRemove();
                // The counter text is set back to "0" after the list controller resets its
                // selection, so SetExchangeButton disables both exchange buttons again.
                InitExchangeValue();
            });
        }
        if(FavoriteButton != null)
        {
            // The toggle's new value is ignored here because Setfavorite reads FavoriteButton.isOn
            // itself. Changes made by code during Set are stopped there by favoriteChangeEnabled.
            FavoriteButton.onValueChanged.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(favorite =>
            {
                Setfavorite();
            });
        }
    }

    /// <summary>
    /// Blocks taps with a collider and disables the back button, then starts the closing
    /// animations. The popup is spawned halfway through AnimTime. After the full AnimTime the list
    /// and the collider are destroyed. The back button comes back unless the tutorial is at
    /// ARTIFACT_1 or ARTIFACT_2; in those steps an ARTIFACT_3 guide is created instead.
    /// </summary>
    IEnumerator CoroutineSetAccessory()
    {
        //扉のタップできないように
        AccessoryControllerV2.Instance.InstanceAcceCollider();
        //進むボタンを戻るボタンにして
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //矢印削除
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
        {
            Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();
        }
        //カットインを消すアニメーションへ
        if (AccessoryControllerV2.Instance.AcceList != null && AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>() != null)
        {
            AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>().SetInteger("UnitSceneFlag", 3);
        }
        if (AccessoryControllerV2.Instance.UnitEquip != null && AccessoryControllerV2.Instance.UnitEquip.GetComponent<Animator>() != null)
        {
            AccessoryControllerV2.Instance.UnitEquip.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
        }
        //カットイン出る
        yield return new WaitForSeconds(AnimTime / 2);
        SetUpgradePop();
        yield return new WaitForSeconds(AnimTime / 2);


        // These are destroyed only after both waits, so the closing animation has run before the
        // list disappears.
        AccessoryControllerV2.Instance.DestroyAcceList();
        AccessoryControllerV2.Instance.DestroyAcceCollider();

        //ボタン生成
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_1 && Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
        else
        {
            Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide();
            Singleton<UnitDetailObjectV2>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.ARTIFACT_3, null);
        }
    }

    /// <summary>
    /// This tutorial entry takes the accessory from PrevItemAcceData rather than from a user
    /// selection and opens the upgrade popup at once. After 0.5 s it removes the loading and
    /// transition screens. After another 0.5 s it shows the MAGIA guide and removes the collider
    /// that blocked taps.
    /// </summary>
    public IEnumerator TutorialCoroutineSetAccessory()
    {
        //扉のタップできないように
        Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();

        //進むボタンを戻るボタンにして
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //カットインを消すアニメーションへ
        if (AccessoryControllerV2.Instance.AcceList != null && AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>() != null)
        {
            AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>().SetInteger("UnitSceneFlag", 3);
        }
        if (AccessoryControllerV2.Instance.UnitEquip != null && AccessoryControllerV2.Instance.UnitEquip.GetComponent<Animator>() != null)
        {
            AccessoryControllerV2.Instance.UnitEquip.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
        }

        // data has to be assigned before SetUpgradePop, because the popup is given data.id.
        data = AccessoryControllerV2.Instance.PrevItemAcceData;
        SetUpgradePop();

        //画像出現
        yield return new WaitForSeconds(0.5f);
        //IO消す
        Singleton<GameSceneManager>.Instance.PlayIOAnim(true);

        //遷移用CGを消す
        Singleton<UnitV2Instance>.Instance.DestroyBlackWindow();
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

        //すすむボタン消す
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //画面タップ不可解除
        Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);

        //魔装画面ガイド表示
        yield return new WaitForSeconds(0.5f);
        Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.MAGIA, null);

        //画面タップ可能
        Singleton<UnitV2Instance>.Instance.DestroyCollider();
    }

    //型１アクセサリ
    public void Set(UserAccessoryData accessory, long unitEquip_id = 0, int type = 0, bool isList  = false)
    {
        //お気に入りボタンに入っているフラグを防ぐ
        favoriteChangeEnabled = false;

        // Set lowers favoriteChangeEnabled at its start so that writing FavoriteButton.isOn in
        // SetAccessoryFavorite does not post a favorite request. It stores the equipped id used
        // for every equip and remove decision below.
        UnitEquip_id = unitEquip_id;
        data = accessory;
        AccessoryActiveObj.SetActive(true);
        // An id of 0 means no accessory. SetNull hides the panel and returns, and
        // favoriteChangeEnabled stays false.
        if (accessory.id == 0)
        {
            SetNull();
            return;
        }
        View.Set(accessory);
        View.Observe();

        AccessoryActiveInfo.SetActive(false);

        ActiveUpButton(accessory);
        SetAccessoryFavorite(accessory.favorite);
        FavoriteButton.interactable = true;

        //装備可能か？
        if (controller != null)
        {
            // With a unit selected, equip is shown only when this accessory is not the unit's
            // equipped one, and it is clickable only if its job check passes for that unit. Remove
            // is shown and clickable only for the equipped one. When Unit_id is 0 or below, both
            // buttons keep their previous state.
            if (controller.Unit_id > 0)
            {
                AccessoryEquipButton.interactable = data.id != UnitEquip_id && data.isEnableEquipJob(Singleton<GameDataManager>.Instance.userUnitData.GetData(controller.Unit_id));
                AccessoryEquipButton.gameObject.SetActive(data.id != UnitEquip_id);
                if (AcccessoryRemoveButton != null)
                {
                    AcccessoryRemoveButton.interactable = data.id == UnitEquip_id;
                    AcccessoryRemoveButton.gameObject.SetActive(data.id == UnitEquip_id);
                }
            }
        }
        else
        {
            // Without a list controller only the clickable state changes. Equip and remove are
            // still mutually exclusive on data.id == UnitEquip_id.
            AccessoryEquipButton.interactable = !(data.id == UnitEquip_id);
            if (AcccessoryRemoveButton != null)
            {
                AcccessoryRemoveButton.interactable = data.id == UnitEquip_id;
            }
        }

        // Raised only after every control is set, so taps on the favorite toggle from now on reach
        // the server.
        favoriteChangeEnabled = true;

        // These tutorial overrides take effect only when Set is called with a matching type or
        // isList. ARTIFACT_1 with type 1 leaves only upgrade clickable and places a cursor 76
        // units up in the upgrade button's parent. ARTIFACT_2 with type 0 from the list leaves
        // only equip clickable and places the cursor on it. ARTIFACT_1 with type 2 disables all
        // four controls.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 && type == 1)
        {
            GradeUpButton.interactable = true;
            AccessoryEquipButton.interactable = false;
            AcccessoryRemoveButton.interactable = false;
            FavoriteButton.interactable = false;
            Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();
            RectTransform tutorialCursol = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(GradeUpButton.transform.parent, 2).GetComponent<RectTransform>();
            tutorialCursol.localScale  = Vector3.one;
            tutorialCursol.localPosition = new Vector3(0,76,0);
            //強化ポップアップのタップエリアだけ追加する
            AccessoryControllerV2.Instance.TutorialArtifactObj.GetComponent<LimitingDistanceClick>().Interactible = false;
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2 && type == 0 && isList)
        {
            GradeUpButton.interactable = false;
            AccessoryEquipButton.interactable = true;
            AcccessoryRemoveButton.interactable = false;
            FavoriteButton.interactable = false;
            RectTransform tutorialCursol = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialCursol(AccessoryEquipButton.transform, 2).GetComponent<RectTransform>();
            tutorialCursol.localScale = Vector3.one;
            tutorialCursol.localPosition = new Vector3(0, 76, 0);
        }
        else if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 && type == 2)
        {
            GradeUpButton.interactable = false;
            AccessoryEquipButton.interactable = false;
            AcccessoryRemoveButton.interactable = false;
            FavoriteButton.interactable = false;
        }
    }

    /// <summary>
    /// 武器を選択していないとき
    /// </summary>
    public void SetNull()
    {
        // Clearing the guard as well means a toggle change while nothing is shown does nothing.
        data = null;
        favoriteChangeEnabled = false;
        AccessoryActiveObj.SetActive(false);
    }
    /// <summary>
    /// Refreshes only the view. Buttons, the favorite toggle and favoriteChangeEnabled keep their
    /// current state.
    /// </summary>
    public void SetMulti(UserAccessoryData accessory, long unitEquip_id)
    {
        UnitEquip_id = unitEquip_id;
        data = accessory;
        View.Set(accessory);
        View.Observe();
    }

    /// <summary>
    /// Re-reads the accessory by id from GameDataManager and runs Set again with the stored
    /// equipped id. Because Set is then called with type 0 and isList false, none of its tutorial
    /// branches can match. If the id is gone, the panel is left as it is.
    /// </summary>
    public void UpdateDetail()
    {
        if (Singleton<GameDataManager>.Instance.userAccessoryData.Data.ContainsKey(data.id))
        {
            Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.id], UnitEquip_id);
        }
    }

    /// <summary>
    /// アクセサリー強化、装備ボタンの表示を変更
    /// </summary>
    private void ActiveUpButton(UserAccessoryData accessory)
    {
        //レア度以上に上げられない
        if (accessory.upgradeNum >= accessory.accessoryDM.rarity)
        {
            // Upgrade is hidden once upgradeNum reaches the rarity. For example, rarity 3 with
            // upgradeNum 3 hides it, while upgradeNum 2 shows it.
            GradeUpButton.gameObject.SetActive(false);
        }
        else
        {
            GradeUpButton.gameObject.SetActive(true);
        }
        //次の段階へ進むための素材値持っているか
        if (CanUpgradeObject == null) return;
        // The next level is rank + 1, looked up by string keys of accessory id and level. For
        // example, rank 2 looks up "3". If no row exists for that level, the can-upgrade badge is
        // hidden.
        int upgradeNum = accessory.rank + 1;
        if (CacheManager.AccessoryUpgradeMasterData[accessory.accessory_id.ToString()].ContainsKey(upgradeNum.ToString()))
        {
            bool isCan = true;
            AccessoryUpgradeDataModel data = CacheManager.AccessoryUpgradeMasterData[accessory.accessory_id.ToString()][upgradeNum.ToString()];
            // A rune id of 0 means the slot is unused. A rune missing from the owned data hides
            // the badge at once and returns. Owning fewer than the required number only clears
            // isCan, so the other slots are still checked.
            if (data.upgrade_rune1 != 0)
            {
                if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune1))
                {
                    if (Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune1].num < data.upgrade_rune_value1) isCan = false;
                }
                else
                {
                    CanUpgradeObject.SetActive(false);
                    return;
                }
            }
            if (data.upgrade_rune2 != 0)
            {
                if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune2))
                {
                    if (Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune2].num < data.upgrade_rune_value2) isCan = false;
                }
                else
                {
                    CanUpgradeObject.SetActive(false);
                    return;
                }
            }
            if (data.upgrade_rune3 != 0)
            {
                if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune3))
                {
                    if (Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune3].num < data.upgrade_rune_value3) isCan = false;
                }
                else
                {
                    CanUpgradeObject.SetActive(false);
                    return;
                }
            }
            // Shown only when every used slot has enough runes. For example, needing 5 and owning
            // 4 of one rune hides it.
            CanUpgradeObject.SetActive(isCan);
        }
        else
        {
            CanUpgradeObject.SetActive(false);
        }
    }

    //アップグレードポップアップを作る
    private void SetUpgradePop()
    {
        //ページ番号保存
        controller.SavePage();
        // The list page is saved, then the popup is placed under this panel's grandparent and
        // registered as CtrlUpGrade with the accessory id. Its close callback either re-opens the
        // unit equip screen and reloads the list for that unit, or, when there is no equip screen,
        // creates a new accessory list.
        GameObject popup = (GameObject)Instantiate(GradeUpPop, Vector3.zero, Quaternion.identity);
        popup.transform.SetParent(this.transform.parent.parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);

        AccessoryControllerV2.Instance.CtrlUpGrade = popup.GetComponent<AccessoryUpgradePopV2>();
        AccessoryControllerV2.Instance.CtrlUpGrade.SetAccessory(data.id, () =>
        {
            if (AccessoryControllerV2.Instance.UnitEquip != null)
            {
                AccessoryControllerV2.Instance.UnitEquip.GetComponent<Animator>().SetBool("SceneAnimFlag", true);
                controller.SetAccessory(AccessoryControllerV2.Instance.GetUnitid(), AccessoryControllerV2.Instance.GetAction());
            }
            else
            {
                var obj = AccessoryControllerV2.Instance.CreateAcceList(0, null);
                // The new list becomes the controller, because CoroutineSetAccessory destroyed the
                // old list while the popup was open.
                this.controller = obj.GetComponent<AccessoryListControllerV2>();
                controller.gameObject.SetActive(true);
            }
        });
    }

    #region 売るリスト

    //交換のときの交換増減処理
    public void SetExchangeValue(int num)
    {
        // The count lives only in the text. Adding num, which may be negative, turns "2" with -1
        // into "1". The buttons are then re-evaluated.
        int exchangeNum = ExchangeValue.text.ToInt32();
        exchangeNum += num;
        ExchangeValue.text = exchangeNum.ToString();
        SetExchangeButton();
    }
    //交換リセット
    public void InitExchangeValue()
    {
        ExchangeValue.text = "0";
        SetExchangeButton();
    }

    private void SetExchangeButton()
    {
        // The fix button is shown only in Remove mode. Fix and reset are both clickable only while
        // the count is above 0.
        int exchangeNum = ExchangeValue.text.ToInt32();
        if (Mode == AccessoryListControllerV2.AccessoryListMode.Remove)
        {
            AccessoryExchangeFixButton.gameObject.SetActive(true);
        }
        else
        {
            AccessoryExchangeFixButton.gameObject.SetActive(false);
        }
        AccessoryExchangeFixButton.interactable = exchangeNum > 0;
        AccessoryExchangeResetButton.interactable = exchangeNum > 0;
    }

    #endregion

    #region MODE切り替え

    //アクセサリーお気に入り
    private void SetAccessoryFavorite(int Favorite)
    {
        //お気に入りとコストアップはリセットしない
        if (Mode == AccessoryListControllerV2.AccessoryListMode.Remove) return;
        // Any favorite value above 0 counts as on. The two labels swap so only the matching one
        // shows.
        bool boolFavorite = (Favorite > 0);

        FavoriteButton.isOn = boolFavorite;

        if (FavoriteText != null) FavoriteText.gameObject.SetActive(!boolFavorite);
        if (CancelFavoriteText != null) CancelFavoriteText.gameObject.SetActive(boolFavorite);
    }


    public void SetListMode(AccessoryListControllerV2.AccessoryListMode mode)
    {
        // For a mode outside these three cases, setmode keeps its earlier delegate.
        Mode = mode;
        switch (mode)
        {
            case AccessoryListControllerV2.AccessoryListMode.List:
                this.setmode = this.SetListMode;
                break;
            case AccessoryListControllerV2.AccessoryListMode.Change:
                this.setmode = this.SetChangeMode;
                break;
            case AccessoryListControllerV2.AccessoryListMode.Remove:
                this.setmode = this.SetRemoveMode;
                break;
        }
        // The layout is applied before UpdateDetail, so Set's per-accessory equip, remove and
        // favorite states override the layout defaults.
        this.setmode();    
        if(data != null && data.id > 0)
            UpdateDetail();
    }

    delegate void SetMode();

    /// <summary>
    /// Applies the full list layout only when Mode is List; in any other mode it just hides the
    /// favorite toggle. Upgrade is shown in every case. SetChangeMode and SetRemoveMode call this
    /// first and then override parts of it.
    /// </summary>
    private void SetListMode()
    {
        if (Mode == AccessoryListControllerV2.AccessoryListMode.List)
        {
            InitExchangeValue();
            FavoriteButton.gameObject.SetActive(true);
            AccessoryExchangeFixButton.gameObject.SetActive(false);
            AccessoryEquipButton.gameObject.SetActive(false);
            AccessoryExchangeValue.SetActive(false);
            AccessoryActiveObj.SetActive(true);
            if(AccessoryActiveInfo != null)
                AccessoryActiveInfo.SetActive(true);
             if(controller != null)
            {
                controller.ExchangeModeDetail.gameObject.SetActive(false);
                controller.ExchangeModeInfo.SetActive(false);
            }
        }else{   
            FavoriteButton.gameObject.SetActive(false);
        }
        GradeUpButton.gameObject.SetActive(true);
    }

    private void SetChangeMode()
    {
        SetListMode();
        //装備ボタンも出す
        AccessoryEquipButton.gameObject.SetActive(true);
        // Equip starts disabled here; Set enables it later if the accessory can be equipped.
        AccessoryEquipButton.interactable = false;
        FavoriteButton.gameObject.SetActive(true);
        if (AccessoryExchangeFixButton != null)
        {
            AccessoryExchangeFixButton.gameObject.SetActive(false);
        }
        if (AccessoryExchangeValue != null)
        {
            AccessoryExchangeValue.SetActive(false);
        }
        AccessoryActiveObj.SetActive(true);
        AccessoryActiveInfo.SetActive(true);
        if(controller != null)
         {
            if(controller.ExchangeModeDetail != null)
                controller.ExchangeModeDetail.gameObject.SetActive(false);
            if(controller.ExchangeModeInfo != null)
                controller.ExchangeModeInfo.SetActive(false);
         }
    }

    private void SetRemoveMode ()
    {
        SetListMode();

        AccessoryEquipButton.gameObject.SetActive(false);
        // The fix and reset buttons follow the current count text, which is not reset when
        // entering this mode.
        SetExchangeButton();
        AccessoryExchangeValue.SetActive(true);
         GradeUpButton.gameObject.SetActive(false);

         // Hides the detail panels and shows the list's exchange panels instead.
         AccessoryActiveObj.SetActive(false);
        AccessoryActiveInfo.SetActive(false);
        if(controller != null)
         {
            controller.ExchangeModeDetail.gameObject.SetActive(true);
            controller.ExchangeModeInfo.SetActive(true);
         }
    }

    #endregion

    #region お気に入り設定
    private void Setfavorite()
    {
        // Skips the request when nothing is shown or while Set is updating the toggle. The tap
        // sound plays before the multi-player ready check, so a blocked change still makes a
        // sound.
        if (data == null) return;
        //お気に入りの変更がガードされているならスキップ
        if (!favoriteChangeEnabled) return;

        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
        if (AccessoryControllerV2.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
        {
            LobbyString param = new LobbyString();
            if (param.CheckPlayerReady()) return;
        }

        // The toggle's current state is sent as the new favorite value.
        StartCoroutine(SetfavoriteCoroutine(FavoriteButton.isOn));
    }

    /// <summary>
    /// お気に入りON、OFF
    /// </summary>
    IEnumerator SetfavoriteCoroutine(bool favorite)
    {
        //ボタン押せないように
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // Input is blocked during the request and restored whatever the result. On success the
        // list and this panel are refreshed. The loading window is removed after the response has
        // been disposed.
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        //ローディング
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        string url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/accessory/favorite");
        using (var response = Singleton<NetworkManager>.Instance.Download(url, SetfavoritePass(favorite),true,true,null,true))
        {
            while(!response.IsDone){
                yield return 0;
            }
            //ボタン押せるように
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            if (response.Error == null)
            {
                controller.ViewUpdate(-1);
                UpdateDetail();
            }
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

    }
    private Dictionary<string, string> SetfavoritePass(bool favorite)
    {
        Dictionary<string, string> parames = new Dictionary<string, string>();
        // The server receives uaid as the accessory id and val as "1" for favorite or "0" for not.
        parames.Add("uaid", data.id.ToString());
        if (favorite)
        {
            parames.Add("val", "1");
        }
        else
        {
            parames.Add("val", "0");
        }
        return parames;
    }
    #endregion

    #region 強化ボタン（チュートリアル）
    public long GetAccessoryID()
    {
        return data.id;
    }
    public void UpGradeMode()
    {
        // Hides every action control while the upgrade view is in use.
        GradeUpButton.gameObject.SetActive(false);
        FavoriteButton.gameObject.SetActive(false);
        AccessoryEquipButton.gameObject.SetActive(false);
        AccessoryExchangeFixButton.gameObject.SetActive(false);
        AccessoryExchangeValue.gameObject.SetActive(false);
    }
    #endregion

    #region Flavor切り替え
    public void ChangeFlavorOrBuf(bool isToggle)
    {
        // True shows the flavor panel and false shows the magic panel. ChangeBuf and ChangeFlavor
        // below act only when turned on, so turning a toggle off changes nothing.
        View.Magic.gameObject.SetActive(!isToggle);
        FlavorObj.gameObject.SetActive(isToggle);
    }

    public void ChangeBuf(bool isToggle)
    {
        if (isToggle == true)
        {
            View.Magic.gameObject.SetActive(true);
            FlavorObj.gameObject.SetActive(false);
        }
    }

    public void ChangeFlavor(bool isToggle)
    {
        if (isToggle == true)
        {
            View.Magic.gameObject.SetActive(false);
            FlavorObj.gameObject.SetActive(true);
        }
    }
    #endregion

    /// <summary>
    /// 現在のアクセサリーのモード取得
    /// </summary>
    public AccessoryListControllerV2.AccessoryListMode GetAccessoryMode()
    {
        return this.Mode;
    }

    /// <summary>
    /// チュートリアル用にボタンを復活させる
    /// </summary>
    public void SetTuotorialAfterButton()
    {
        // Makes upgrade clickable again. The equip screen's tutorial button is restored only when
        // that screen exists.
        GradeUpButton.interactable = true;

        if(AccessoryControllerV2.Instance.UnitEquip != null)
        {
            AccessoryControllerV2.Instance.CtrlEquip.SetTutorialButton(true);
        }
    }

    #region 変数

    /// <summary>
    /// Id of the accessory the unit already has equipped; 0 by default. Set compares it with
    /// data.id to choose between equip and remove.
    /// </summary>
    private long UnitEquip_id;
    /// <summary>
    /// Holds the layout method last chosen by SetListMode.
    /// </summary>
    private SetMode setmode;
    /// <summary>
    /// Set keeps it false while it updates the controls so the toggle does not post to the server;
    /// SetNull also clears it.
    /// </summary>
    private bool favoriteChangeEnabled;

    #endregion
}
