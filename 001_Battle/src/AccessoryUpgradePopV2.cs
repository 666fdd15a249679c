/*
 * Drives the artifact upgrade screen by showing the accessory before and after its next upgrade,
 * listing the runes that upgrade needs and enabling the upgrade button only when every needed rune
 * is held in sufficient number. A click opens a rune confirmation popup; confirming posts the
 * upgrade to the server, and a rank increase triggers the upgrade effect and then a result popup.
 * The Status field records which layer is open, and SetBuckEvent and CoroutineBackEvent read it to
 * decide whether the back action closes the whole screen, is ignored, or dismisses the result
 * popup. The artifact tutorial steps switch off cancel, rune and back buttons along the way.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class AccessoryUpgradePopV2 : MonoBehaviourCustom
{
    //-------------------------------------------------------------------------------------------
    #region 変数宣言

    public GameObject Accedata01, Accedata02, RunePrefab;

    private GameObject m_RunePopup;
    public Button UpGrade;

    private UserAccessoryData data;
    private List<RuneExtension.NeedJobRuneModel> NeedJobRunes;

    public GameObject AccessorDetailPrefab;

    public GameObject RunePopup;
    public Text[] Need;
    public RuneItem[] Runes;

    private UnityEngine.Events.UnityAction Action;

    /// <summary>
    /// Which layer the back action acts on: SET is the bare screen, RUNE_POP the confirmation
    /// popup, UP_POP the result popup after an upgrade, and MAX_UP the result popup after the final
    /// allowed upgrade.
    /// </summary>
    private enum Status
    {
        SET,
        RUNE_POP,
        UP_POP,
        MAX_UP
    }
    private Status status = Status.SET;

    /// <summary>
    /// Length of the screen's exit animation; CoroutineBackEvent waits half of it, 0.15 s, before
    /// and again after running the close action.
    /// </summary>
    private float AnimTime = 0.3f;

    #endregion

    //-------------------------------------------------------------------------------------------
    #region Unity側関数

    //初期化
    private void Awake()
    {
        //------------------------
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory_Strong);

        //------------------------
        //オブジェクトクリック処理
        UpGrade.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                // In detail view during multiplayer, the click is dropped when CheckPlayerReady
                // returns true, so the upgrade cannot start at that moment.
                if (AccessoryControllerV2.Instance.isDetail && Singleton<UnitDetailDataV2>.Instance.IsMulti)
                {
                    LobbyString st = new LobbyString();
                    if (st.CheckPlayerReady())
                    {
                        return;
                    }
                }
                // The click stream only passes single-touch clicks made while Escape is not held;
                // First().Repeat() takes one click and then subscribes again for the next.
                SetRunePop();
            }
        );

        // Registers the screen's own back handler; the confirmation popup later pushes its own
        // handler over it.
        Singleton<BackButtonManager>.Instance.SetEvent(this, SetBuckEvent);

        NeedJobRunes = new List<RuneExtension.NeedJobRuneModel>();
    }

    private GameObject Target;
    private GameObject obj01, obj02;

    //------------------------
    // アクセサリを設定する
    public void SetAccessory(long id, UnityEngine.Events.UnityAction action = null)
    {
        // Action is the caller's callback, run when the screen closes; it is passed through again
        // when the screen rebuilds itself after an upgrade.
        Action = action;

        data = Singleton<GameDataManager>.Instance.userAccessoryData.Data[id];

        // Both preview instances are destroyed and rebuilt on every call, so calling this again
        // after an upgrade shows fresh data and does not add duplicate previews.
        if (obj01 != null)
        {
            Destroy(obj01);
            obj01 = null;
        }
        obj01 = Instantiate(AccessorDetailPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        obj01.transform.SetParent(Accedata01.transform);
        obj01.transform.localPosition = Vector3.zero;
        obj01.transform.localScale = Vector3.one;

        obj01.name = "01";
        AccessoryDetailControllerV2 acessdetail1 = obj01.GetComponent<AccessoryDetailControllerV2>();
        acessdetail1.Set(data);
        acessdetail1.AccessoryActiveObj.SetActive(true);
        acessdetail1.UpGradeMode();
        // Second preview shows the data returned by GetUpgrade, the accessory as it will be after
        // this upgrade.
        UserAccessoryData data02 = data.GetUpgrade();
        if (obj02 != null)
        {
            Destroy(obj02);
            obj02 = null;
        }
        obj02 = Instantiate(AccessorDetailPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        obj02.transform.SetParent(Accedata02.transform);
        obj02.transform.localPosition = Vector3.zero;
        obj02.transform.localScale = Vector3.one;

        obj02.name = "02";
        acessdetail1 = obj02.GetComponent<AccessoryDetailControllerV2>();
        acessdetail1.Set(data02);
        acessdetail1.AccessoryActiveObj.SetActive(true);
        acessdetail1.UpGradeMode();
        // Slot index upgradeNum is the effect this upgrade unlocks: with upgradeNum 1, slot 1 of
        // the after-preview turns cyan and its lock icon is hidden.
        acessdetail1.View.Magic.MagicObjects[data.upgradeNum].MagicText.color = Color.cyan;
        acessdetail1.View.Magic.MagicObjects[data.upgradeNum].KeyLocks.SetActive(false);

        // The master table is keyed by accessory id and then by target rank as strings, so an
        // accessory at rank 2 reads the requirements under key "3". Status is reset to SET because
        // the screen is rebuilt here.
        SetNeedRune(CacheManager.AccessoryUpgradeMasterData[data.accessory_id.ToString()][(data.rank + 1).ToString()]);
        status = Status.SET;
    }

    /// <summary>
    /// Fills the three rune slots from the upgrade row and decides whether the upgrade button is
    /// usable.
    /// </summary>
    private void SetNeedRune(AccessoryUpgradeDataModel updatemodel)
    {
        int[] runeIds = { updatemodel.upgrade_rune1, updatemodel.upgrade_rune2, updatemodel.upgrade_rune3 };
        int[] runeNeedNums = { updatemodel.upgrade_rune_value1, updatemodel.upgrade_rune_value2, updatemodel.upgrade_rune_value3 };
        // NeedJobRunes always gets one entry per slot, three in all, so it lines up index for
        // index with Runes and Need and is handed to the confirmation popup as it stands.
        NeedJobRunes.Clear();

        bool canUpgrade = true;

        for (int i = 0; i < runeIds.Length; i++)
        {
            bool flg = runeIds[i] > 0;
            Runes[i].gameObject.SetActive(flg);

            if (runeIds[i] == 0)
            {
                // An id of 0 marks an unused slot; it is hidden and gets a placeholder entry with
                // no rune and a need of 0.
                NeedJobRunes.Add(new RuneExtension.NeedJobRuneModel(null, 0, 0));
            }
            else
            {
                bool isHave = Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(runeIds[i]);
                UserJobRuneData rune = isHave ? Singleton<GameDataManager>.Instance.runeData.Data[runeIds[i]] : getNullRune(runeIds[i]);
                RuneItem.Request runeRequest = new RuneItem.Request(rune, (response) =>
                {
                    RunePopup.OpenRunePopup(response.request.model);
                });
                Runes[i].Set(runeRequest);
                // Count shown black when enough is held and red when short; with 5 held and 8
                // needed it turns red and canUpgrade becomes false, which leaves the upgrade
                // button disabled.
                Runes[i].numText.color = rune.num >= runeNeedNums[i] ? Color.black : Color.red;
                if (rune.num < runeNeedNums[i])
                    canUpgrade = false;

                NeedJobRunes.Add(new RuneExtension.NeedJobRuneModel(rune, runeIds[i], runeNeedNums[i]));
                Need[i].text = runeNeedNums[i].ToString();

                // アーティファクトチュートリアル時はルーンのボタンを無効化
                if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1 ||
                    Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
                {
                    Runes[i].GetComponent<Button>().enabled = false;
                }
            }

        }
        UpGrade.interactable = canUpgrade;
    }

    /// <summary>
    /// Builds a rune record for a rune the player does not hold; only rune_id is set and every
    /// other member keeps its default.
    /// </summary>
    private UserJobRuneData getNullRune(int rune_id)
    {
        return new UserJobRuneData
        {
            rune_id = rune_id
        };
    }

    /// <summary>
    /// Opens the confirmation popup on the UI canvas and wires its positive, negative and back
    /// actions; status RUNE_POP makes the screen's own back handler ignore presses while it is
    /// open.
    /// </summary>
    private void SetRunePop()
    {
        m_RunePopup = Instantiate(RunePrefab, Vector3.zero, Quaternion.identity) as GameObject;
        m_RunePopup.GetComponent<RuneUsePopupController>().SetAccessoryUpgrade(NeedJobRunes);
        PopupObjects com = m_RunePopup.GetComponent<PopupObjects>();
        com.titleText.text = "強化確認";
        com.detailText.text = "マギアを消費して強化しますか？";
        com.positiveBtn.onClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
            {
                // Back and cancel are disabled first so nothing else can fire while the close
                // animation runs; once it finishes, the popup's back handler is removed, the popup
                // destroyed and the server request started.
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.negativeBtn.enabled = false;

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        Destroy(m_RunePopup);
                        StartCoroutine(SetUpGradeCoroutine());
                    }
                );
            }
        );
        com.negativeBtn.onClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.positiveBtn.enabled = false;

                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(m_RunePopup);
                        status = Status.SET;
                    }
                );
                // The popup's back handler is removed at once, while back stays disabled until the
                // close animation finishes.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }
        );
        // Back while the popup is open acts like cancel, but with both buttons disabled so neither
        // can be pressed during the close animation.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                com.positiveBtn.enabled = false; com.negativeBtn.enabled = false;
                com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        Destroy(m_RunePopup);
                        status = Status.SET;
                    }
                );
            }
        );

        // Parented to the shared canvas rather than this object, which is why OnDestroy destroys
        // it separately.
        m_RunePopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(m_RunePopup, Vector3.one);
        status = Status.RUNE_POP;

        // アーティファクトチュートリアル時はキャンセルボタンの機能を停止
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
        {
            // During the first artifact tutorial step cancel is blocked and the tutorial cursor is
            // moved onto the confirm button, 76 units above its centre.
            com.negativeBtn.interactable = false;

            Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();
            AccessoryControllerV2.Instance.DestroyTutorialCursol();
            GameObject instance = AccessoryControllerV2.Instance.InstanceTutorialCursol(2);
            instance.transform.SetParent(com.positiveBtn.transform);
            RectTransform rectTransform = instance.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = new Vector3(0, 76, 0);
            AccessoryControllerV2.Instance.TutorialArtifactCursol = instance;
        }
    }

    /// <summary>
    /// Sends the upgrade for this accessory and waits for the response. A rank that did not go up
    /// means the upgrade failed, and no upgrade effect is shown.
    /// </summary>
    private IEnumerator SetUpGradeCoroutine()
    {
        // SetCloneDate before the request and SetPrevData after it form a pair around the network
        // call.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow();
        string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/accessory/upgrade");
        Singleton<BackButtonManager>.Instance.SetCloneDate();
        // Rank before the request; the rank read back from the shared userAccessoryData afterwards
        // is compared with it to tell whether the upgrade took effect.
        int prevRank = data.rank;
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, SetUpGradePost()))
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            // One extra frame after the response completes before the result is read.
            yield return 0;

            Singleton<BackButtonManager>.Instance.SetPrevData();
        }

        if (Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.id].rank == prevRank)
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            status = Status.SET;
            yield break;
        }

        AccessoryControllerV2.Instance.returnUpgrade = true;

        // In tutorial step ARTIFACT_1 the tutorial progress is saved as the next step first, and
        // the effect only starts in the save callback; otherwise it starts at once.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_1)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);

            Singleton<TutorialManager>.Instance.SetNum(100); //会話IDはアーティファクト強化を設定
            Singleton<GameDataManager>.Instance.userData.SaveEachTutorial(TutorialController.EachTutorialType.ARTIFACT, Singleton<GameDataManager>.Instance.userData.tutoArtifact + 1, () =>
            {
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                // Number of rune slots in use, one to three, is passed to the upgrade effect,
                // which calls GradeUpPop through its callback.
                int cnt = 0;
                foreach (var item in Runes)
                {
                    if (item.gameObject.GetActive()) cnt++;
                }
                AccessoryControllerV2.Instance.CreateUpgradeProduction(cnt, data, GradeUpPop);
                // 強化で経験値が加算されて値が変わる可能性があるためここ取ってる
                data = Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.id];

                if (AccessoryControllerV2.Instance.GetAction() != null)
                {
                    // The controller's registered action, if any, is invoked with 0 after each
                    // successful upgrade.
                    AccessoryControllerV2.Instance.GetAction().Invoke(0);
                }
            });
        }
        else
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            int cnt = 0;
            foreach (var item in Runes)
            {
                if (item.gameObject.GetActive()) cnt++;
            }
            AccessoryControllerV2.Instance.CreateUpgradeProduction(cnt, data, GradeUpPop);
            // 強化で経験値が加算されて値が変わる可能性があるためここ取ってる
            data = Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.id];

            if (AccessoryControllerV2.Instance.GetAction() != null)
            {
                AccessoryControllerV2.Instance.GetAction().Invoke(0);
            }
        }
    }

    /// <summary>
    /// Builds and shows the result popup: the unlocked effect's text from EnchantMasterData and the
    /// count as upgradeNum/rarity, e.g. "2/3".
    /// </summary>
    private void GradeUpPop()
    {
        string text = "アーティファクトの効果が解放されました。\n";
        text += CacheManager.EnchantMasterData[data.GetMagic(data.upgradeNum).ToString()].enchant_comment + "\n";
        text += "強化回数 " + data.upgradeNum + "/" + data.accessoryDM.rarity;

        status = Status.UP_POP;
        // Reaching the limit, e.g. 3/3 on rarity 3, sets MAX_UP so dismissing the popup closes the
        // screen instead of rebuilding it for another upgrade.
        if (data.upgradeNum == data.accessoryDM.rarity)
        {
            status = Status.MAX_UP;
        }

        Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.AccessoryEnhance);
        Target = Instantiate(AccessoryControllerV2.Instance.AcceUpgradePopPre);
        var com = Target.GetComponent<PopupObjects>();
        com.detailText.text = text;

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // The popup's OK button runs the same path as the back action.
        com.positiveBtn.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
            {
                SetBuckEvent();
            }
        );

        // Add Popup to Canvas
        RectTransform tf = Target.GetComponent<RectTransform>();
        tf.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        tf.localPosition = Vector3.zero;
        tf.localScale = Vector3.one;
        // Zero sizeDelta makes the popup exactly match its anchors on the canvas.
        tf.sizeDelta = Vector2.zero;

        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    /// <summary>
    /// Form body for the upgrade request: the single field "uaid" carrying the user accessory id.
    /// </summary>
    private Dictionary<string, string> SetUpGradePost()
    {
        return new Dictionary<string, string>()
        {
            {"uaid", data.id.ToString()}
        };
    }

    void OnDestroy()
    {
        // The confirmation popup lives under the canvas, not under this object, so it has to be
        // destroyed here if it is still open.
        if (m_RunePopup != null)
        {
            Destroy(m_RunePopup);
            m_RunePopup = null;
        }
    }

    /// <summary>
    /// Back action dispatch by status: SET closes the screen, RUNE_POP does nothing because the
    /// popup handles back itself, and UP_POP or MAX_UP first plays the result popup's close
    /// animation.
    /// </summary>
    private void SetBuckEvent()
    {
        switch (status)
        {
            case Status.SET:
                StartCoroutine("CoroutineBackEvent");
                break;
            case Status.RUNE_POP:
                break;
            case Status.UP_POP:
            case Status.MAX_UP:
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                Target.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    StartCoroutine("CoroutineBackEvent");
                });
                break;
        }
    }

    /// <summary>
    /// Closes the screen or, after a non-final upgrade, rebuilds it. InstanceAcceCollider here is
    /// paired with DestroyAcceCollider on both exit paths.
    /// </summary>
    private IEnumerator CoroutineBackEvent()
    {
        AccessoryControllerV2.Instance.InstanceAcceCollider();
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = false;
            AccessoryControllerV2.Instance.DestroyTutorialCursol();
        }

        // The scene exit animation plays for every status except UP_POP, because UP_POP keeps the
        // screen open.
        if (status != Status.UP_POP)
        {
            GetComponent<Animator>().SetBool("SceneAnimFlag", false);

            yield return new WaitForSeconds(AnimTime / 2f);
        }
        switch (status)
        {
            case Status.SET:
                if (Action != null)
                {
                    Action();
                }
                Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory);

                break;
            case Status.RUNE_POP:
            case Status.UP_POP:
            case Status.MAX_UP:
                if (status == Status.UP_POP)
                {
                    // After a non-final upgrade the screen is rebuilt in place from the refreshed
                    // data, which resets status to SET, and the back handler is registered again
                    // before the coroutine stops.
                    SetAccessory(data.id, Action);
                    DestroyImmediate(Target);
                    Singleton<GameDataManager>.Instance.isConnect = false;
                    Singleton<BackButtonManager>.Instance.SetEvent(this, SetBuckEvent);
                    AccessoryControllerV2.Instance.DestroyAcceCollider();

                    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_2)
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    }
                    else
                    {
                        AccessoryControllerV2.Instance.TutoAccessoryId = 0;
                        UpGrade.interactable = false;
                        Singleton<UnitMainV2Object>.Instance.TutorialGuide = Singleton<UnitMainV2Instance>.Instance.InstanceTutorialUnit();
                        Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.MAGIA);
                    }
                    yield break;
                }
                if (Action != null)
                {
                    Action();
                }
                break;
        }
        // Second half-wait, so both waits together last AnimTime, 0.3 s.
        yield return new WaitForSeconds(AnimTime / 2f);

        if (status == Status.SET)
        {
            // Destroy takes effect at the end of the frame, so the cleanup below still runs.
            Destroy(gameObject);
        }
        else
        {
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Accessory);

            DestroyImmediate(Target);
            Singleton<GameDataManager>.Instance.isConnect = false;
            Destroy(gameObject);
        }

        AccessoryControllerV2.Instance.DestroyAcceCollider();

        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }
    }
    #endregion
}
