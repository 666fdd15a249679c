/*
 * Drives a unit's skill detail screen. Init loads the unit's portrait, job icon, job logo and
 * name, wires the buttons, builds one list row for the ultimate and one for the job action, and
 * shows the tab stored in the SkillDetailMainController singleton. Selecting a row or skill leads
 * into SetUltData, SetJobActionData or SetAtkActionData. Each fills the detail panel and folds the
 * skill's hit details into one set of type, element, status and effect icons through
 * SetStatusIcon. The selected skill, tab, focus and scroll position live in that singleton, so the
 * upgrade coroutine can destroy this screen and LateInitPositoin can later restore the same skill
 * and scroll spot.
 */
using Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Destroying this object, as the upgrade coroutine does, also runs OnDestroy, which removes the
/// help popup tracked in SkillIconPopup.
/// </summary>
public class SkillDetailListController : MonoBehaviourCustom
{
  /// <summary>
  /// Switches the detail panel from the status view to the info view. Its subscription passes
  /// clicks only while SkillInfoStatus is active, so a click on the view already shown does
  /// nothing.
  /// </summary>
  public Button InfoButton01;

  /// <summary>
  /// Mirror of InfoButton01: passes clicks only while SkillInfo is active and switches back to the
  /// status view.
  /// </summary>
  public Button InfoButton02;

  /// <summary>
  /// Shown only for the player's own unit, outside the gacha scenes and below max rank (see
  /// SetButtonState). Its parent also hosts the tutorial arrow.
  /// </summary>
  public Button UpGradeButton;

  public Button SkillHelpButton;

  /// <summary>
  /// Switches to the SKILL_ATTACK tab, which is the tab that shows both the ultimate area and the
  /// job action area.
  /// </summary>
  public Button ShortCutJobSpButton;

  public Button ShortCutAtkButton;

  public Button ShortCutSpButton;

  public Button ItemGachaBackButton;

  /// <summary>
  /// Scrolled content of the skill list. Its world position is saved before the upgrade screen
  /// opens and put back by LateInitPositoin.
  /// </summary>
  public GameObject ContentObject;

  public GameObject ScrollViewObject;

  /// <summary>
  /// AreaUlt and AreaJobSp are shown together on the SKILL_ATTACK tab. AreaAtk and AreaSpAtk each
  /// have a tab of their own.
  /// </summary>
  public GameObject AreaUlt;

  public GameObject AreaJobSp;

  public GameObject AreaAtk;

  public GameObject AreaSpAtk;

  public GameObject SkillLvBase;

  public GameObject SkillStatusInfo;

  /// <summary>
  /// Placeholder shown when a skill has none of the effect flags, so the effect row is never left
  /// blank without a marker.
  /// </summary>
  public GameObject NoIconObj;

  public GameObject AtkInfoBaloon;

  public GameObject SpAtkInfoBaloon;

  /// <summary>
  /// Help popup prefab. InstanceSkillHelp creates it and DestorySkillHelp removes it.
  /// </summary>
  public GameObject SkillIconPopupPre;

  public GameObject SkillListBasePre;

  public GameObject SkillInfo;

  public GameObject SkillInfoStatus;

  /// <summary>
  /// Shown by SetStatus only when all status lines end up empty.
  /// </summary>
  public GameObject EmptyUpgradeText;

  /// <summary>
  /// InitStatus shows this for the ultimate and the job action (isSkill true) and hides it when the
  /// panel is reset.
  /// </summary>
  public GameObject ImpossibleUpgradeText;

  public GameObject InfoText;

  /// <summary>
  /// Tab highlight objects. SetTabFocus keeps exactly one of these three active.
  /// </summary>
  public GameObject ActiveAtk;

  public GameObject ActiveSpAtk;

  public GameObject ActiveJobSpUlt;

  public GameObject ActiveObjLv;

  /// <summary>
  /// ActiveObjMagia and ActiveObjLv are indicators that SetButtonState sets from the
  /// upgrade-material check and the level check.
  /// </summary>
  public GameObject ActiveObjMagia;

  public GameObject BackButton;

  /// <summary>
  /// Effect icon slots. SetStatusIcon packs the active effect flags into the leading slots and
  /// hides the rest. The six slots created here match the six effect icon kinds.
  /// </summary>
  public RawImage[] SkillEfectImage = new RawImage[6];

  public RawImage UnitImage;

  public RawImage JobIcon;

  public RawImage StatusIcon;

  public RawImage TypeLogo;

  public Text UnitNameText;

  /// <summary>
  /// Upgrade status lines. SetStatus and InitStatus write indices 0 to 4 directly, so the array
  /// needs at least five entries.
  /// </summary>
  public Text[] SkillStatusInfoText = new Text[5];

  public Text SkillDetailText;

  public Text SkillNameText;

  public Text UnLockText;

  public Text AtkInfoBaloonText;

  public Text SpAtkInfoBaloonText;

  /// <summary>
  /// Rank pips. SetLevel shows one pip per possible rank, up to four.
  /// </summary>
  public Image[] LvIcon = new Image[4];

  public Image TypeIcon;

  public Image SkillTypeIcon;

  /// <summary>
  /// Seal and Liberation mark locked and reached ranks. MaxSeal and Max replace the last pip when a
  /// skill's max rank is 4.
  /// </summary>
  public Sprite Seal;

  public Sprite Liberation;

  public Sprite MaxSeal;

  public Sprite Max;

  public Scrollbar DetailScrollBar;

  /// <summary>
  /// Its "DetailSceneFlag" integer is set to 3 when the upgrade screen opens.
  /// </summary>
  public Animator SceneAnime;

  /// <summary>
  /// Holds the same list object as the unit data's commandList, not a copy, so changes to either
  /// are seen by both.
  /// </summary>
  private List<int> SkillRankList = new List<int>();

  /// <summary>
  /// Rows created by InstanceSkillList, ultimate first, then job action.
  /// </summary>
  private List<GameObject> SkillList = new List<GameObject>();

  /// <summary>
  /// The upgrade transition waits half of this twice: 0.15 s before building the upgrade screen and
  /// 0.15 s before destroying this one.
  /// </summary>
  private float AnimTime = 0.3f;

  /// <summary>
  /// Content's local y right after Init. ShortCutPositioin uses it as the reference point when it
  /// jumps to a row.
  /// </summary>
  private float ContentsPosY;

  /// <summary>
  /// Only the most recently opened help popup is held here for OnDestroy to remove.
  /// </summary>
  private GameObject SkillIconPopup;

  private void OnDestroy()
  {
    // If this screen closes while the help popup is open, the popup is removed with it, even when
    // the popup is parented to the shared canvas rather than to this object.
    DestorySkillHelp();
  }

  public void SetInitData()
  {
    // The order matters: Init builds rows and records ContentsPosY, and InitDetail then blanks the
    // detail panel that Init's tab setup leaves untouched (isInit true).
    Init();
    InitDetail();
  }

  private void InitDetail()
  {
    // Resets the detail panel to its no-selection state: hint text on, empty name, a single space
    // as description, status lines cleared with the impossible-upgrade text hidden, upgrade
    // controls hidden, and every icon made fully transparent rather than disabled.
    InfoText.SetActive(true);
    SkillNameText.text = string.Empty;
    SkillDetailText.text = " ";
    InitStatus(false);
    UpGradeButton.interactable = false;
    SkillLvBase.SetActive(false);
    UpGradeButton.gameObject.SetActive(false);
    UnLockText.gameObject.SetActive(false);
    for (int i = 0; i < SkillEfectImage.Length; i++)
    {
      SkillEfectImage[i].gameObject.SetActive(false);
    }
    NoIconObj.SetActive(true);
    TypeIcon.color = new Color(1f, 1f, 1f, 0f);
    SkillTypeIcon.color = new Color(1f, 1f, 1f, 0f);
    StatusIcon.color = new Color(1f, 1f, 1f, 0f);
  }

  public void SetContentObjectPosition()
  {
    StartCoroutine("LateInitPositoin");
  }

  /// <summary>
  /// Waits one frame so the rebuilt layout is in place before the saved position is applied. It
  /// then snaps the content's x back to 0, re-selects the skill stored in the singleton, and stops
  /// any scroll inertia the jump would start.
  /// </summary>
  public IEnumerator LateInitPositoin()
  {
    yield return 0;
    RectTransform rt = ContentObject.GetComponent<RectTransform>();
    ContentObject.transform.position = Singleton<SkillDetailMainController>.Instance.LastPosition;
    rt.anchoredPosition = new Vector3(0f, rt.anchoredPosition.y);
    SetAtkActionData(Singleton<SkillDetailMainController>.Instance.CurrentSkillId, Singleton<SkillDetailMainController>.Instance.CurrentSkillRank, Singleton<SkillDetailMainController>.Instance.CurrentCommandId, Singleton<SkillDetailMainController>.Instance.CurrentSkill);
    ScrollViewObject.GetComponent<ScrollRect>().StopMovement();
  }

  public void Init()
  {
    // SetSkillRankList runs both before and after SetImage and SetButton. The second call assigns
    // the same commandList reference again.
    SetSkillRankList();
    SetImage();
    SetButton();
    SetSkillRankList();
    InstanceSkillList();
    SetTabFocus(Singleton<SkillDetailMainController>.Instance.TabType, true);
    // Read after InstanceSkillList and SetTabFocus so the recorded y reflects the content once the
    // rows exist.
    ContentsPosY = ContentObject.GetComponent<RectTransform>().localPosition.y;
  }

  private void SetTabFocus(SkillDetailMainController.SkillTabType type, bool isInit)
  {
    // ATTACK and SP_ATTACK each show one area. Any other tab value, including SKILL_ATTACK, falls
    // to the else branch, which shows the ultimate and job action areas together.
    if (type == SkillDetailMainController.SkillTabType.ATTACK)
    {
      AreaUlt.SetActive(false);
      AreaJobSp.SetActive(false);
      AreaSpAtk.SetActive(false);
      AreaAtk.SetActive(true);
      ActiveAtk.SetActive(true);
      ActiveJobSpUlt.SetActive(false);
      ActiveSpAtk.SetActive(false);
    }
    else if (type == SkillDetailMainController.SkillTabType.SP_ATTACK)
    {
      AreaUlt.SetActive(false);
      AreaJobSp.SetActive(false);
      AreaSpAtk.SetActive(true);
      AreaAtk.SetActive(false);
      ActiveAtk.SetActive(false);
      ActiveJobSpUlt.SetActive(false);
      ActiveSpAtk.SetActive(true);
    }
    else
    {
      AreaUlt.SetActive(true);
      AreaJobSp.SetActive(true);
      AreaSpAtk.SetActive(false);
      AreaAtk.SetActive(false);
      ActiveAtk.SetActive(false);
      ActiveJobSpUlt.SetActive(true);
      ActiveSpAtk.SetActive(false);
    }
    // On a real tab change, the panel is blanked, the detail scrollbar is set to 1, and the list
    // content is put back at the anchored origin. During Init this is skipped so the current state
    // is kept.
    if (!isInit)
    {
      InitDetail();
      DetailScrollBar.value = 1f;
      RectTransform rectTransform = ContentObject.GetComponent<RectTransform>();
      rectTransform.anchoredPosition = Vector2.zero;
      ScrollViewObject.GetComponent<ScrollRect>().StopMovement();
    }
  }

  private void SetImage()
  {
    // Gives this RawImage its own copy of the material so later changes to it do not reach the
    // shared material asset.
    UnitImage.material = new Material(UnitImage.material);
    UIAssetLoadController loader = UnitImage.GetComponent<UIAssetLoadController>();
    loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
    UnitAssetPath unitPath = new UnitAssetPath((int) Singleton<UnitDetailDataV2>.Instance.Data.unit_id, 0);
    loader.LoadWithAlpha(GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitPath), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitPath));
    // The job id is formatted with D4, so job_id 8 gives "jo0008" in the path.
    string jobIconPath = $"/Image/icon/job_medium/jo{Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id:D4}_medium_tex";
    JobIcon.GetComponent<UIAssetLoadController>().Load(jobIconPath, false, true);
    TypeLogo.material = new Material(TypeLogo.material);
    string jobLogoPath = $"/Image/icon/job_logo/jo{Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id:D4}_logo_tex";
    TypeLogo.GetComponent<UIAssetLoadController>().Load(jobLogoPath, false, true);
    UnitNameText.text = Singleton<UnitDetailDataV2>.Instance.Data.unitDM.name;
  }

  private void SetButton()
  {
    // Every button below uses the same filter: clicks are ignored during a multi-touch or while
    // Escape is held. First().Repeat() takes one click and then subscribes again, so each click is
    // handled on its own.
    UpGradeButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe((Action<Unit>) (__ =>
    {
      // When the skill-upgrade tutorial condition holds but the unit data is not in tutorial mode,
      // a guide prompting the player to finish the tutorial is shown instead of opening the
      // upgrade screen.
      if (IsSkillUpGradeTutorial() && !Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
      {
        Singleton<UnitDetailInstanceV2>.Instance.InstanceTutorialGuide().GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_INCOMPLETE, null);
      }
      else
      {
        StartCoroutine("SkillUpGradeButtonCoroutine");
      }
    }));
    SkillHelpButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe((Action<Unit>) (__ => InstanceSkillHelp()));
    ShortCutJobSpButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe((Action<Unit>) (__ =>
    {
      // Each shortcut acts only when its tab is not already current. It clears the singleton's
      // Focus object, stores the new tab, and refreshes with isInit false, which blanks the detail
      // panel.
      if (Singleton<SkillDetailMainController>.Instance.TabType != SkillDetailMainController.SkillTabType.SKILL_ATTACK)
      {
        if (Singleton<SkillDetailMainController>.Instance.Focus != null)
        {
          Singleton<SkillDetailMainController>.Instance.Focus.SetActive(false);
          Singleton<SkillDetailMainController>.Instance.Focus = null;
        }
        Singleton<SkillDetailMainController>.Instance.TabType = SkillDetailMainController.SkillTabType.SKILL_ATTACK;
        SetTabFocus(Singleton<SkillDetailMainController>.Instance.TabType, isInit: false);
      }
    }));
    ShortCutAtkButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe((Action<Unit>) (__ =>
    {
      if (Singleton<SkillDetailMainController>.Instance.TabType != SkillDetailMainController.SkillTabType.ATTACK)
      {
        if (Singleton<SkillDetailMainController>.Instance.Focus != null)
        {
          Singleton<SkillDetailMainController>.Instance.Focus.SetActive(false);
          Singleton<SkillDetailMainController>.Instance.Focus = null;
        }
        Singleton<SkillDetailMainController>.Instance.TabType = SkillDetailMainController.SkillTabType.ATTACK;
        SetTabFocus(Singleton<SkillDetailMainController>.Instance.TabType, isInit: false);
      }
    }));
    ShortCutSpButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe((Action<Unit>) (__ =>
    {
      if (Singleton<SkillDetailMainController>.Instance.TabType != SkillDetailMainController.SkillTabType.SP_ATTACK)
      {
        if (Singleton<SkillDetailMainController>.Instance.Focus != null)
        {
          Singleton<SkillDetailMainController>.Instance.Focus.SetActive(false);
          Singleton<SkillDetailMainController>.Instance.Focus = null;
        }
        Singleton<SkillDetailMainController>.Instance.TabType = SkillDetailMainController.SkillTabType.SP_ATTACK;
        SetTabFocus(Singleton<SkillDetailMainController>.Instance.TabType, isInit: false);
      }
    }));
    InfoButton01.OnClickAsObservable().Where((Func<Unit, bool>) ((Unit _) => SkillInfoStatus.activeSelf)).First().Repeat().Subscribe((Action<Unit>) delegate
    {
      Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
      SkillInfoStatus.SetActive(false);
      SkillInfo.SetActive(true);
      DetailScrollBar.value = 1f;
    });
    InfoButton02.OnClickAsObservable().Where((Func<Unit, bool>) ((Unit _) => SkillInfo.activeSelf)).First().Repeat().Subscribe((Action<Unit>) delegate
    {
      DetailScrollBar.value = 1f;
      Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
      SkillInfoStatus.SetActive(true);
      SkillInfo.SetActive(false);
    });
    // In the upgrade tutorial every button here except UpGradeButton is disabled, so the only way
    // forward is the upgrade.
    if (Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
    {
      SkillHelpButton.interactable = false;
      ShortCutJobSpButton.interactable = false;
      ShortCutAtkButton.interactable = false;
      ShortCutSpButton.interactable = false;
      InfoButton01.interactable = false;
      InfoButton02.interactable = false;
    }
  }

  private IEnumerator SkillUpGradeButtonCoroutine()
  {
    // The content position is stored before this screen is destroyed, so LateInitPositoin can put
    // the list back where the player left it.
    Singleton<SkillDetailMainController>.Instance.LastPosition = ContentObject.transform.position;
    // A blocking collider and a disabled back button keep input out during the transition. Both
    // are restored after the second wait.
    Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(false);
    SceneAnime.SetInteger("DetailSceneFlag", 3);
    yield return new WaitForSeconds(AnimTime / 2f);
    GameObject skillUpgrade = Singleton<SkillDetailMainController>.Instance.InstanceSkillUpgrade();
    SkillUpGradeControllerV2 grade = skillUpgrade.GetComponentInChildren<SkillUpGradeControllerV2>();
    grade.SetUpGradeData();
    grade.CreateUpGradeWindow();
    grade.SceneAnim.SetBool("SceneAnimFlag", value: true);
    yield return new WaitForSeconds(AnimTime / 2f);
    // Unity destroys objects only at the end of the frame, so the statements after this still run
    // in this step.
    Destroy(base.gameObject);
    Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();
    Singleton<BackButtonManager>.Instance.SetEneble(true);
    if (Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
    {
      // In the tutorial a new collider is created and placed at sibling index 2, then the guide
      // advances to its upgrade-start step.
      GameObject col = Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();
      col.transform.SetSiblingIndex(2);
      Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UPGRADE_START, null);
    }
  }

  /// <summary>
  /// maxRank is the number of ranks the command can reach. For example, maxRank 3 and current rank
  /// 2 give two Liberation pips, one Seal pip, and the fourth pip hidden. With maxRank 0 every pip
  /// is hidden and the final override is skipped.
  /// </summary>
  public void SetLevel(int maxRank)
  {
    for (int i = 0; i < LvIcon.Length; i++)
    {
      LvIcon[i].gameObject.SetActive(i < maxRank);
      LvIcon[i].sprite = ((i < Singleton<SkillDetailMainController>.Instance.CurrentSkillRank) ? Liberation : Seal);
      LvIcon[i].SetNativeSize();
    }
    // The last visible pip is redrawn from an exact match with maxRank. With maxRank 4 it uses the
    // Max/MaxSeal pair, so rank 4 of 4 shows three Liberation pips followed by Max.
    if (maxRank - 1 >= 0)
    {
      if (maxRank == 4)
      {
        LvIcon[maxRank - 1].sprite = ((Singleton<SkillDetailMainController>.Instance.CurrentSkillRank == maxRank) ? Max : MaxSeal);
      }
      else
      {
        LvIcon[maxRank - 1].sprite = ((Singleton<SkillDetailMainController>.Instance.CurrentSkillRank == maxRank) ? Liberation : Seal);
      }
      LvIcon[maxRank - 1].SetNativeSize();
    }
  }

  private void SetSkillRankList()
  {
    // Reference assignment: SkillRankList and the unit data's commandList become the same list.
    SkillRankList = Singleton<UnitDetailDataV2>.Instance.Data.commandList;
  }

  private void SetUltData(int ultID)
  {
    // Builds the ultimate's Skill from the ougi master row plus every attack row stored under the
    // same id. Both dictionaries are keyed by the id as a string.
    Skill skill = new Skill();
    skill.SkillID = ultID;
    skill.Root = new BattleSkillParams(CacheManager.OugiMasterData[skill.SkillID.ToString()]);
    skill.Details = new List<BattleSkillDetail>();
    Dictionary<string, OugiAtkDataModel> details = CacheManager.OugiAtkMasterData[skill.SkillID.ToString()];
    foreach (OugiAtkDataModel value in details.Values)
    {
      skill.Details.Add(new BattleSkillDetail(value));
    }
    SkillNameText.text = skill.Root.Name;
    SkillDetailText.text = CacheManager.OugiMasterData[skill.SkillID.ToString()].ougi_tips;
    UpGradeButton.interactable = false;
    SkillLvBase.SetActive(false);
    UpGradeButton.gameObject.SetActive(false);
    UnLockText.gameObject.SetActive(false);
    // Ultimates are not upgradable here: the upgrade controls are hidden and InitStatus(true)
    // shows the impossible-upgrade text.
    InitStatus(true);
    InfoText.SetActive(false);
    if (skill.Details == null)
    {
      SkillTypeIcon.color = new Color(1f, 1f, 1f, 0f);
      TypeIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      for (int i = 0; i < SkillEfectImage.Length; i++)
      {
        SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0f);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      }
      NoIconObj.SetActive(true);
    }
    else
    {
      AtkElement atk_type = AtkElement.Slash;
      Element atk_element = Element.None;
      StatusAilment status = StatusAilment.None;
      StatusChanges buff = StatusChanges.None;
      int air = 0;
      int down_atk = 0;
      int g_bound = 0;
      int daishrin = 0;
      int kirimomi = 0;
      int harituke = 0;
      int huge_knockback = 0;
      // Each value keeps the first non-default it meets. For example, details with AtkElement
      // Slash, Magic, Shot give Magic, and if every detail is Slash the result stays Slash. Status
      // and buff take the first detail accepted by DebuffStatus and BuffStatus. Each effect flag
      // becomes 1 once any detail has it.
      foreach (BattleSkillDetail detail in skill.Details)
      {
        if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
        {
          atk_type = detail.AtkElement;
        }
        if (atk_element == Element.None && detail.Element != 0)
        {
          atk_element = detail.Element;
        }
        if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
        {
          status = detail.StatusAilment;
        }
        if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
        {
          buff = detail.StatusChange;
        }
        if (air == 0 && detail.IsAirAtk)
        {
          air = 1;
        }
        if (down_atk == 0 && detail.IsDownAtk)
        {
          down_atk = 1;
        }
        if (g_bound == 0 && detail.IsBoundAtk)
        {
          g_bound = 1;
        }
        if (daishrin == 0 && detail.IsDaisharinAtk)
        {
          daishrin = 1;
        }
        if (kirimomi == 0 && detail.IsKirimomiAtk)
        {
          kirimomi = 1;
        }
        if (harituke == 0 && detail.IsHaritsukeAtk)
        {
          harituke = 1;
        }
        if (huge_knockback == 0 && detail.ForceKnockbackPower != 0)
        {
          huge_knockback = 1;
        }
      }
      SetStatusIcon(atk_type, atk_element, status, buff, air, down_atk, g_bound, kirimomi, daishrin, harituke, huge_knockback);
      // Here and in SetJobActionData the scrollbar's size is set, while SetAtkActionData sets its
      // value instead.
      DetailScrollBar.size = 1f;
    }
  }

  private void SetJobActionData()
  {
    // Same skill lookup as the job action row built in InstanceSkillList, so the row and the panel
    // describe the same Skill object data.
    Skill jobSkill = JobSkillDataModel.GetJobSkill((Job) Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id, Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id);
    SkillNameText.text = jobSkill.Root.Name;
    // The Ranger (job id 8) takes its description from the trap skill table using trap_id. Every
    // other job uses the job table's special_tips.
    if (Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id == (int)Job.Ranger)
    {
      SkillDetailText.text = CacheManager.TrapSkillMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unitDM.trap_id.ToString()].tips;
    }
    else
    {
      SkillDetailText.text = CacheManager.JobMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id.ToString()].special_tips;
    }
    UpGradeButton.interactable = false;
    SkillLvBase.SetActive(false);
    UpGradeButton.gameObject.SetActive(false);
    UnLockText.gameObject.SetActive(false);
    InitStatus(true);
    InfoText.SetActive(false);
    // The aggregation below follows the same first-non-default rules as SetUltData.
    if (jobSkill.Details == null)
    {
      SkillTypeIcon.color = new Color(1f, 1f, 1f, 0f);
      TypeIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      for (int i = 0; i < SkillEfectImage.Length; i++)
      {
        SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0f);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      }
      NoIconObj.SetActive(true);
    }
    else
    {
      AtkElement atk_type = AtkElement.Slash;
      Element atk_element = Element.None;
      StatusAilment status = StatusAilment.None;
      StatusChanges buff = StatusChanges.None;
      int air = 0;
      int down_atk = 0;
      int g_bound = 0;
      int daishrin = 0;
      int kirimomi = 0;
      int harituke = 0;
      int huge_knockback = 0;
      foreach (BattleSkillDetail detail in jobSkill.Details)
      {
        if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
        {
          atk_type = detail.AtkElement;
        }
        if (atk_element == Element.None && detail.Element != 0)
        {
          atk_element = detail.Element;
        }
        if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
        {
          status = detail.StatusAilment;
        }
        if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
        {
          buff = detail.StatusChange;
        }
        if (air == 0 && detail.IsAirAtk)
        {
          air = 1;
        }
        if (down_atk == 0 && detail.IsDownAtk)
        {
          down_atk = 1;
        }
        if (g_bound == 0 && detail.IsBoundAtk)
        {
          g_bound = 1;
        }
        if (daishrin == 0 && detail.IsDaisharinAtk)
        {
          daishrin = 1;
        }
        if (kirimomi == 0 && detail.IsKirimomiAtk)
        {
          kirimomi = 1;
        }
        if (harituke == 0 && detail.IsHaritsukeAtk)
        {
          harituke = 1;
        }
        if (huge_knockback == 0 && detail.ForceKnockbackPower != 0)
        {
          huge_knockback = 1;
        }
      }
      SetStatusIcon(atk_type, atk_element, status, buff, air, down_atk, g_bound, kirimomi, daishrin, harituke, huge_knockback);
      DetailScrollBar.size = 1f;
    }
  }

  private void SetAtkActionData(int skillId, int rank, int commandIndex, Skill skill)
  {
    // The selection is written to the singleton first. SetButtonState, SetLevel and SetStatus read
    // it back from there, and LateInitPositoin uses it to restore this skill after returning from
    // the upgrade screen.
    Singleton<SkillDetailMainController>.Instance.CurrentSkillId = skillId;
    Singleton<SkillDetailMainController>.Instance.CurrentSkillRank = rank;
    Singleton<SkillDetailMainController>.Instance.CurrentCommandId = commandIndex;
    Singleton<SkillDetailMainController>.Instance.CurrentSkill = skill;
    Singleton<SkillDetailMainController>.Instance.CurrentSkillBaseId = skill.SkillBaseID;
    SetButtonState();
    if (Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
    {
      // Only one tutorial arrow exists at a time: the old one is destroyed and a new one is placed
      // 80 units above the origin of the upgrade button's parent, at unit scale.
      if (Singleton<SkillDetailMainController>.Instance.TutorialArrow != null)
      {
        Destroy(Singleton<SkillDetailMainController>.Instance.TutorialArrow);
      }
      Singleton<SkillDetailMainController>.Instance.TutorialArrow = null;
      Singleton<SkillDetailMainController>.Instance.TutorialArrow = Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().InstanceArrow(2);
      Singleton<SkillDetailMainController>.Instance.TutorialArrow.transform.SetParent(UpGradeButton.gameObject.transform.parent);
      RectTransform component = Singleton<SkillDetailMainController>.Instance.TutorialArrow.GetComponent<RectTransform>();
      component.localPosition = new Vector3(0f, 80f, 0f);
      component.localScale = Vector3.one;
    }
    SkillLvBase.gameObject.SetActive(true);
    InfoText.SetActive(false);
    SkillNameText.text = CacheManager.SkillMasterData[skillId.ToString()].name;
    SkillDetailText.text = CacheManager.SkillMasterData[skillId.ToString()].skill_tips;
    // The max rank comes from the command index, not from the skill id, so skills in the same
    // command slot share a pip count.
    SetLevel(Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(Singleton<SkillDetailMainController>.Instance.CurrentCommandId));
    SetStatus();
    if (skill.Details == null)
    {
      SkillTypeIcon.color = new Color(1f, 1f, 1f, 0f);
      TypeIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      for (int i = 0; i < SkillEfectImage.Length; i++)
      {
        SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0f);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      }
      NoIconObj.SetActive(true);
    }
    else
    {
      AtkElement atk_type = AtkElement.Slash;
      Element atk_element = Element.None;
      StatusAilment status = StatusAilment.None;
      StatusChanges buff = StatusChanges.None;
      int air = 0;
      int down_atk = 0;
      int g_bound = 0;
      int daishrin = 0;
      int kirimomi = 0;
      int harituke = 0;
      int huge_knockback = 0;
      // Same first-non-default aggregation as in SetUltData.
      foreach (BattleSkillDetail detail in skill.Details)
      {
        if (atk_type == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
        {
          atk_type = detail.AtkElement;
        }
        if (atk_element == Element.None && detail.Element != 0)
        {
          atk_element = detail.Element;
        }
        if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
        {
          status = detail.StatusAilment;
        }
        if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
        {
          buff = detail.StatusChange;
        }
        if (air == 0 && detail.IsAirAtk)
        {
          air = 1;
        }
        if (down_atk == 0 && detail.IsDownAtk)
        {
          down_atk = 1;
        }
        if (g_bound == 0 && detail.IsBoundAtk)
        {
          g_bound = 1;
        }
        if (daishrin == 0 && detail.IsDaisharinAtk)
        {
          daishrin = 1;
        }
        if (kirimomi == 0 && detail.IsKirimomiAtk)
        {
          kirimomi = 1;
        }
        if (harituke == 0 && detail.IsHaritsukeAtk)
        {
          harituke = 1;
        }
        if (huge_knockback == 0 && detail.ForceKnockbackPower != 0)
        {
          huge_knockback = 1;
        }
      }
      SetStatusIcon(atk_type, atk_element, status, buff, air, down_atk, g_bound, kirimomi, daishrin, harituke, huge_knockback);
      DetailScrollBar.value = 1f;
    }
  }

  private void SetButtonState()
  {
    // Other players' units and both gacha scenes never show the upgrade button, whatever the rank.
    if (!Singleton<UnitDetailDataV2>.Instance.IsMyUnit || Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha || Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem)
    {
      UpGradeButton.gameObject.SetActive(false);
      return;
    }
    // At or above max rank the button is hidden and the indicators keep whatever state they had
    // before.
    bool isMaxRank = Singleton<SkillDetailMainController>.Instance.CurrentSkillRank >= Singleton<UnitDetailControllerV2>.Instance.GetSkillMaxRank(Singleton<SkillDetailMainController>.Instance.CurrentCommandId);
    if (isMaxRank)
    {
      UpGradeButton.gameObject.SetActive(false);
      return;
    }
    UpGradeButton.gameObject.SetActive(true);
    UpGradeButton.interactable = !isMaxRank;
    // Past the early returns isMaxRank is always false here. The two checks reduce to material
    // availability for the base skill at its current rank, and the current level reaching the
    // needed level. For example, a need of 30 with the unit at level 30 turns ActiveObjLv on.
    bool enble = !isMaxRank && Singleton<UnitDetailDataV2>.Instance.isUpgradeEnable(Singleton<SkillDetailMainController>.Instance.CurrentSkill.SkillBaseID, Singleton<SkillDetailMainController>.Instance.CurrentSkillRank);
    bool levelReached = !isMaxRank && Singleton<UnitDetailDataV2>.Instance.GetNeedLevel(Singleton<SkillDetailMainController>.Instance.CurrentCommandId, Singleton<SkillDetailMainController>.Instance.CurrentSkillRank) <= Singleton<UnitDetailDataV2>.Instance.Data.level;
    ActiveObjMagia.SetActive(enble && !isMaxRank);
    ActiveObjLv.SetActive(levelReached && !isMaxRank);
  }

  private void SetStatusIcon(AtkElement atk_type, Element atk_element, StatusAilment status, StatusChanges buff, int air, int down_atk, int g_bound, int kirimomi, int daishrin, int harituke, int huge_knockback)
  {
    // All three icons are made opaque first. A type value other than the four handled keeps the
    // previous sprite, as does an element value other than the six handled.
    SkillTypeIcon.color = new Color(1f, 1f, 1f, 1f);
    TypeIcon.color = new Color(1f, 1f, 1f, 1f);
    StatusIcon.color = new Color(1f, 1f, 1f, 1f);
    if (atk_type == AtkElement.Slash)
    {
      SkillTypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.TypeSprite[0];
    }
    else if (atk_type == AtkElement.Smash)
    {
      SkillTypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.TypeSprite[1];
    }
    else if (atk_type == AtkElement.Shot)
    {
      SkillTypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.TypeSprite[2];
    }
    else if (atk_type == AtkElement.Magic)
    {
      SkillTypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.TypeSprite[3];
    }
    if (atk_element == Element.None)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[0];
    }
    if (atk_element == Element.Fire)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[1];
    }
    if (atk_element == Element.Water)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[2];
    }
    if (atk_element == Element.Earth)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[3];
    }
    if (atk_element == Element.Light)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[4];
    }
    if (atk_element == Element.Dark)
    {
      TypeIcon.sprite = Singleton<SkillDetailMainController>.Instance.ElementSprite[5];
    }
    // A debuff wins over a buff. The path is built from "id" or "ib" plus the enum's numeric value
    // passed through Complete(4). With neither present the status icon goes transparent and any
    // pending load is stopped.
    if (status != 0)
    {
      StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int) status).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
    }
    else if (buff != 0)
    {
      StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int) buff).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
    }
    else
    {
      StatusIcon.color = new Color(1f, 1f, 1f, 0f);
      StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
    }
    if (air + down_atk + g_bound + kirimomi + daishrin + harituke + huge_knockback != 0)
    {
      NoIconObj.SetActive(false);
    }
    else
    {
      NoIconObj.SetActive(true);
    }
    // Each slot is cleared, then takes the first flag still set in the fixed order air, down,
    // bound, kirimomi or daishrin (which share icon 4), harituke, knockback, and clears it. With
    // only down_atk and harituke set, slot 0 gets icon 2, slot 1 gets icon 5, and slots 2 to 5
    // stay hidden. The flags are value parameters, so clearing them does not touch the caller.
    for (int i = 0; i < SkillEfectImage.Length; i++)
    {
      SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0f);
      SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
      SkillEfectImage[i].gameObject.SetActive(false);
      if (air == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 1.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        air = 0;
      }
      else if (down_atk == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 2.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        down_atk = 0;
      }
      else if (g_bound == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 3.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        g_bound = 0;
      }
      else if (kirimomi == 1 || daishrin == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 4.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        kirimomi = 0;
        daishrin = 0;
      }
      else if (harituke == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 5.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        harituke = 0;
      }
      else if (huge_knockback == 1)
      {
        SkillEfectImage[i].gameObject.SetActive(true);
        SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 6.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        huge_knockback = 0;
      }
    }
  }

  private void SetCommand(Skill skill, Dictionary<string, UnitCommandDataModel> commandMaster)
  {
    // Takes the first command row whose skill_id equals the skill's base id, copies its index, and
    // turns each argument into a Command shifted up by one. Arguments "0" and "2" become Command
    // values 1 and 3.
    skill.Command = new List<Command>();
    string[] commandArgs = null;
    foreach (UnitCommandDataModel value in commandMaster.Values)
    {
      if (value.skill_id == skill.SkillBaseID)
      {
        commandArgs = value.command.GetArgs();
        skill.Index = value.index;
        break;
      }
    }
    foreach (string text in commandArgs)
    {
      skill.Command.Add((Command) (text.ToInt32() + 1));
    }
  }

  private List<int> GetSkillIDList(int unitID)
  {
    List<int> skillIDs = new List<int>();
    Dictionary<string, UnitCommandDataModel> commandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];
    List<int> commandList = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID).commandList;
    // The master table is read by string keys "0", "1" and so on up to its count, in step with
    // commandList positions. A stored rank of 0 is looked up as rank "1". For example, commandList
    // [0, 3] reads the rows for ranks 1 and 3.
    for (int i = 0; i < commandMaster.Count; i++)
    {
      if (commandList[i] == 0)
      {
        skillIDs.Add(CacheManager.SkillUpgradeMasterData[commandMaster[i.ToString()].skill_id.ToString()][1.ToString()].skill_evolve);
      }
      else
      {
        skillIDs.Add(CacheManager.SkillUpgradeMasterData[commandMaster[i.ToString()].skill_id.ToString()][commandList[i].ToString()].skill_evolve);
      }
    }
    return skillIDs;
  }

  private int GetSkillUnlockLv(int commandIndex)
  {
    // The unlock rows for the unit's rarity are taken in the order the dictionary yields them.
    Dictionary<string, UnitUnlockDataModel> unitUnlockDictionary = CacheManager.UnitUnlockMasterData[Singleton<UnitDetailDataV2>.Instance.Data.unitDM.rarity.ToString()];
    List<UnitUnlockDataModel> unlockRows = new List<UnitUnlockDataModel>(unitUnlockDictionary.Values);
    // Looks for the first adjacent pair of rows where the command's flag goes from 0 to 1 and
    // returns the later row's lv. For example, command03 at 0 in a lv 1 row and 1 in the following
    // lv 10 row gives 10 for index 2. Reaching the last row, or an index outside 0 to 6, gives -1.
    for (int i = 0; i < unlockRows.Count; i++)
    {
      if (i + 1 >= unlockRows.Count)
      {
        return -1;
      }
      if (commandIndex == 0 && unlockRows[i].command01 == 0 && unlockRows[i + 1].command01 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 1 && unlockRows[i].command02 == 0 && unlockRows[i + 1].command02 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 2 && unlockRows[i].command03 == 0 && unlockRows[i + 1].command03 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 3 && unlockRows[i].command04 == 0 && unlockRows[i + 1].command04 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 4 && unlockRows[i].command05 == 0 && unlockRows[i + 1].command05 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 5 && unlockRows[i].command06 == 0 && unlockRows[i + 1].command06 == 1)
      {
        return unlockRows[i + 1].lv;
      }
      if (commandIndex == 6 && unlockRows[i].command07 == 0 && unlockRows[i + 1].command07 == 1)
      {
        return unlockRows[i + 1].lv;
      }
    }
    return -1;
  }

  private void ShortCutPositioin(GameObject obj)
  {
    RectTransform rectTransform = ContentObject.GetComponent<RectTransform>();
    float y = obj.GetComponent<RectTransform>().localPosition.y;
    // The expression reduces to ContentsPosY minus the row's local y. With ContentsPosY 100 and a
    // row at -250, the content moves to 350, pulling that row up to where the list started.
    rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y - (rectTransform.localPosition.y - ContentsPosY + y));
    ScrollViewObject.GetComponent<ScrollRect>().StopMovement();
  }

  private GameObject InstanceSkillHelp()
  {
    GameObject gameObject = UnityEngine.Object.Instantiate(SkillIconPopupPre);
    // In the GachaItem scene the popup is parented to this screen, so it goes away with it.
    // Elsewhere it goes on the shared UI canvas and relies on DestorySkillHelp.
    gameObject.transform.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.GachaItem) ? Singleton<GameUIManager>.Instance.Canvas.transform : base.transform);
    Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
    SkillIconPopup = gameObject;
    return gameObject;
  }

  private void DestorySkillHelp()
  {
    if (!(SkillIconPopup == null))
    {
      Destroy(SkillIconPopup);
      SkillIconPopup = null;
    }
  }

  private GameObject InstanceSkillListBase(Transform parent)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate(SkillListBasePre);
    gameObject.transform.SetParent(parent);
    // Normalises the new row's RectTransform to unit scale after reparenting.
    Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
    return gameObject;
  }

  private void InstanceSkillList()
  {
    GameObject ultObject = InstanceSkillListBase(AreaUlt.transform);
    SkillList.Add(ultObject);
    SkillListBaseControllerV2 ultList = ultObject.GetComponent<SkillListBaseControllerV2>();
    // The returned array's first entry selects the icon: 1 for a debuff ("id" path), 2 for a buff
    // ("ib" path), anything else for no status icon. The second entry is the status id.
    int[] ultStatus = ultList.SetUltData(Singleton<UnitDetailDataV2>.Instance.Data.unitDM.ougi_id);
    if (ultStatus[0] == 1 || ultStatus[0] == 2)
    {
      // A loader component is added when missing so a loading placeholder can sit on the icon
      // until SetStatusCoroutine removes it.
      UIAssetLoadController statusLoader = ultList.StatusIcon.GetComponent<UIAssetLoadController>();
      if (statusLoader == null)
      {
        statusLoader = ultList.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
      }
      statusLoader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, ultList.StatusIcon.transform, null);
      StartCoroutine(SetStatusCoroutine(ultList, (ultStatus[0] == 1) ? ("/Image/icon/Status/id" + ultStatus[1].Complete(4) + "_tex") : ("/Image/icon/Status/ib" + ultStatus[1].Complete(4) + "_tex")));
    }
    // The row keeps this controller's SetUltData as its event, so selecting the ultimate row fills
    // this panel.
    ultList.UltDetailEvent = SetUltData;
    GameObject jobActionObject = InstanceSkillListBase(AreaJobSp.transform);
    SkillList.Add(jobActionObject);
    SkillListBaseControllerV2 jobActionList = jobActionObject.GetComponent<SkillListBaseControllerV2>();
    Skill jobSkill = JobSkillDataModel.GetJobSkill((Job) Singleton<UnitDetailDataV2>.Instance.Data.unitDM.job_id, Singleton<UnitDetailDataV2>.Instance.Data.unitDM.id);
    int[] jobActionStatus = jobActionList.SetJobActionData(jobSkill);
    if (jobActionStatus[0] == 1 || jobActionStatus[0] == 2)
    {
      UIAssetLoadController statusLoader = jobActionList.StatusIcon.GetComponent<UIAssetLoadController>();
      if (statusLoader == null)
      {
        statusLoader = jobActionList.StatusIcon.gameObject.AddComponent<UIAssetLoadController>();
      }
      statusLoader.MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, jobActionList.StatusIcon.transform, null);
      StartCoroutine(SetStatusCoroutine(jobActionList, (jobActionStatus[0] == 1) ? ("/Image/icon/Status/id" + jobActionStatus[1].Complete(4) + "_tex") : ("/Image/icon/Status/ib" + jobActionStatus[1].Complete(4) + "_tex")));
    }
    // Likewise, the job action row is given SetJobActionData.
    jobActionList.JobActionDetailEvent = SetJobActionData;
    Singleton<SkillDetailMainController>.Instance.BaloonCount = 0;
    if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha && Singleton<UnitDetailDataV2>.Instance.IsMyUnit && Singleton<SkillDetailMainController>.Instance.BaloonCount != 0)
    {
      AtkInfoBaloon.SetActive(true);
      AtkInfoBaloonText.text = Singleton<SkillDetailMainController>.Instance.BaloonCount.ToString();
      Singleton<SkillDetailMainController>.Instance.BaloonCount = 0;
    }
    if (Singleton<GameSceneManager>.Instance.nowSceneName != SCENE_NAME.Gacha && Singleton<UnitDetailDataV2>.Instance.IsMyUnit && Singleton<SkillDetailMainController>.Instance.BaloonCount != 0)
    {
      SpAtkInfoBaloon.SetActive(true);
      SpAtkInfoBaloonText.text = Singleton<SkillDetailMainController>.Instance.BaloonCount.ToString();
      Singleton<SkillDetailMainController>.Instance.BaloonCount = 0;
    }
  }

  private void SetStatus()
  {
    EmptyUpgradeText.SetActive(false);
    ImpossibleUpgradeText.SetActive(false);
    // The rank and base id pick one upgrade row. A base skill of skill_type 3 is drawn with
    // attackFlag set.
    SkillUpgradeDataModel skillUpgradeDataModel = Singleton<SkillDetailMainController>.Instance.CurrentSkill.SkillBaseID.GetSkillUpgradeDataModel(Singleton<SkillDetailMainController>.Instance.CurrentSkillRank);
    bool attackFlag = CacheManager.SkillBaseMasterData[skillUpgradeDataModel.base_id.ToString()].skill_type == 3;
    SkillStatusInfoText[0].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeDataModel.upgrade_type1, skillUpgradeDataModel.upgrade_value1, attackFlag);
    SkillStatusInfoText[1].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeDataModel.upgrade_type2, skillUpgradeDataModel.upgrade_value2, attackFlag);
    SkillStatusInfoText[2].text = SkillUpGradeControllerV2.DrawStatus(skillUpgradeDataModel.upgrade_type3, skillUpgradeDataModel.upgrade_value3, attackFlag);
    SkillStatusInfoText[3].text = string.Empty;
    SkillStatusInfoText[4].text = string.Empty;
    // Only the first three lines can get text. Each empty line is hidden, and when all five are
    // empty the empty-upgrade text is shown.
    int blankCount = 0;
    for (int i = 0; i < SkillStatusInfoText.Length; i++)
    {
      if (SkillStatusInfoText[i].text == string.Empty)
      {
        SkillStatusInfoText[i].gameObject.SetActive(false);
        blankCount++;
      }
      else
      {
        SkillStatusInfoText[i].gameObject.SetActive(true);
      }
    }
    if (blankCount == SkillStatusInfoText.Length)
    {
      EmptyUpgradeText.SetActive(true);
    }
  }

  /// <summary>
  /// Clears and hides all five lines. isSkill true is passed for the ultimate and job action, false
  /// when the panel is reset.
  /// </summary>
  private void InitStatus(bool isSkill)
  {
    SkillStatusInfoText[0].text = string.Empty;
    SkillStatusInfoText[1].text = string.Empty;
    SkillStatusInfoText[2].text = string.Empty;
    SkillStatusInfoText[3].text = string.Empty;
    SkillStatusInfoText[4].text = string.Empty;
    int num = 0;
    while (num < SkillStatusInfoText.Length)
    {
      SkillStatusInfoText[num].gameObject.SetActive(false);
      num++;
    }
    EmptyUpgradeText.SetActive(false);
    ImpossibleUpgradeText.SetActive(isSkill);
  }

  private bool IsSkillUpGradeTutorial()
  {
    // The preference key is the user id followed by "SkillUpGradeTuto". The method returns false
    // when the user's tutorial flag is off or when the key exists with a value other than 1. With
    // the flag on and the key set to 1, it returns true.
    if (!Singleton<GameDataManager>.Instance.userData.isSkillUpGradeTuto || (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto") && PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto") != 1))
    {
      return false;
    }
    if (!PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.userData.Id + "SkillUpGradeTuto"))
    {
      int num = 0;
      foreach (KeyValuePair<long, UserUnitData> datum in Singleton<GameDataManager>.Instance.userUnitData.Data)
      {
      }
      if (num == 1)
      {
        return true;
      }
      return false;
    }
    return true;
  }

  private IEnumerator SetStatusCoroutine(SkillListBaseControllerV2 ctr, string path)
  {
    // The response is disposed when the block exits. The loop polls once per frame until the asset
    // bundle request finishes.
    using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
    {
      while (!response.IsDone)
      {
        yield return null;
      }
      // On success the bundle asset is applied as a Texture2D, which is null if it is not a
      // texture, and the loading placeholder is removed. On error neither the texture nor the
      // placeholder is touched.
      if (response.Error == null)
      {
        RawImage tex = ctr.StatusIcon;
        if (tex != null)
        {
          tex.texture = response.AssetBundle as Texture2D;
        }
        ctr.StatusIcon.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
      }
    }
  }
}
