/*
 * Drives a skill upgrade panel: SetData fills it with a skill's name, damage, element and effect
 * icons, stat bonuses and rune costs for a chosen rank, and publishes the current skill, rank and
 * command into SkillUpGradeControllerV3.Instance.CtrlData, which the other methods read back.
 * Pressing upgrade opens a confirmation popup, and confirming runs TransmissionCoroutine. That
 * coroutine posts the upgrade, reloads the unit, recomputes the current skill and later hands off
 * to ResultCoroutine, which counts down the added power and redraws through CtrlUI.SetData. The
 * change button opens a two-skill popup whose confirm posts a slot switch. OpenAnimation and
 * CloseAnimation toggle two animator flags while a collider and a disabled back button block
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using Battle;

/// <summary>
/// Array fields are used by fixed slot: RuneButton, RuneImage, NeedNumTexts and HaveNumTexts pair
/// up per rune slot 0 to 2, and StatusTexts holds the three upgrade stat lines, so each of these
/// needs at least three entries.
/// </summary>
public class SkillUpGradeUIController : MonoBehaviour
{
	// Balloon
	public GameObject Balloon;

	// Icon
	public GameObject UnitModel;
	public GameObject NoIconObj;
	public GameObject FocusPosition;

	public GameObject RuneUsePopupPre;
	public GameObject RunePopupV2Pre;

	// Animator
	public Animator SkillUpGradeAnim;

	// Button
	public Button CloseButton;
	public Button UpGradeButton;
	public Button[] RuneButton;
	public Button SkillHelpButton;
	public Button SkillChangeButton;

	public Image TypeIcon;
	public Image SkillTypeIcon;
	public Image SkillNameBase;
	public UIAssetLoadController JobIcon;
	public RawImage[] RuneImage;
	public RawImage[] SkillEffIcon;
	public RawImage StatusIcon;
	public Text[] NeedNumTexts;
	public Text[] HaveNumTexts;
	public Text[] StatusTexts;
	public Text SkillNameText;
	public Text SkillDetailText;
	public Text GradeupLvValueText;
	public Text UnLockText;
	public Text DamageText;
	public Text SynthesisValueText;
	
	public UpgradeView UpgradeRank;
	/// <summary>
	/// Indexed 0 for no attack element, then Smash, Shot and Magic at 1 to 3, as chosen in SetData.
	/// </summary>
	public Sprite[] TypeSprite;
	/// <summary>
	/// Indexed 0 for no element, then Fire, Water, Earth, Light and Dark at 1 to 5.
	/// </summary>
	public Sprite[] ElementSprite;
	public Scrollbar SkillInfoScrollBar;

	/// <summary>
	/// Upgrade row for the rank being shown: the target rank when previewing, otherwise the current
	/// rank. DrawRuneData, ChangeButtonState, the rune buttons and the confirm popup all read it.
	/// </summary>
	SkillUpgradeDataModel UpGradeData;
	/// <summary>
	/// Row for the current rank, set only on a fresh preview; SetUpgradeEffect compares it with
	/// UpGradeData to colour changed values.
	/// </summary>
	SkillUpgradeDataModel PrevUpGradeData;
	/// <summary>
	/// skillData is the master row for the skill on display (the evolved skill when previewing),
	/// while SkillData is the battle skill passed in, whose Index is posted as cidx.
	/// </summary>
	SkillDataModel skillData;
	Battle.Skill SkillData;

	/// <summary>
	/// Wires each button once. Every handler is gated by IsButtonPushOk, and First().Repeat()
	/// resubscribes after each click, so the gate is checked again on every press. The change
	/// button starts hidden until SetData decides whether the command has an alternative skill.
	/// </summary>
	public void Start()
	{
		// ----RuneManagement----
		SkillHelpButton.onClick.AsObservable().Where(_ => GameUIManager.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ => {
			SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceSkillIconPopup();
		});

		// Rune ids are read from UpGradeData at click time, so these buttons follow whatever row
		// the last SetData call loaded.
		RuneButton[ 0 ].OnClickAsObservable().Where( _ => GameUIManager.Instance.IsButtonPushOk()).First().Repeat().Subscribe( _ => { 
			RuneExtension.OpenRunePopup(RunePopupV2Pre, CacheManager.RuneMasterData[ UpGradeData.upgrade_rune1.ToString() ] );
		});
		
		RuneButton[ 1 ].OnClickAsObservable().Where( _ => GameUIManager.Instance.IsButtonPushOk()).First().Repeat().Subscribe( _ => { 
			RuneExtension.OpenRunePopup(RunePopupV2Pre, CacheManager.RuneMasterData[ UpGradeData.upgrade_rune2.ToString() ] );
		});
		
		RuneButton[ 2 ].OnClickAsObservable().Where( _ => GameUIManager.Instance.IsButtonPushOk()).First().Repeat().Subscribe( _ => { 
			RuneExtension.OpenRunePopup(RunePopupV2Pre, CacheManager.RuneMasterData[ UpGradeData.upgrade_rune3.ToString() ] );
		});

		UpGradeButton.OnClickAsObservable().Where( _ => GameUIManager.Instance.IsButtonPushOk()).First().Repeat().Subscribe( _ => { 
			// In a multi-unit detail view, the upgrade is abandoned when CheckPlayerReady returns
			// true.
			if( SkillUpGradeControllerV3.Instance.CtrlData.isDetail && UnitDetailDataV2.Instance.IsMulti )
			{
				var lstring = new LobbyString();
				if (lstring.CheckPlayerReady())
					return;
			}
			if( SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
			{
				// The tutorial cursor is removed before the confirm popup creates its own on the
				// confirm button.
				UnitMainV2Instance.Instance.DestroyTutorialCursol();
			}
			CreateRuneUsePopup();
		});
		
		// Drops the latest back-button event before closing, matching the one SetBackButton adds
		// on first open.
		CloseButton.onClick.AsObservable().Where(_ => GameUIManager.Instance.IsButtonPushOk() ).First().Repeat().Subscribe( _ => { 
			BackButtonManager.Instance.DeleteLastEvent();
			StartCoroutine("CloseAnimation");
		});
		
		SkillChangeButton.onClick.AsObservable().Where(_ => GameUIManager.Instance.IsButtonPushOk() ).First().Repeat().Subscribe( _ => { 
			SetSkillChangePopup();
		});
		
		SkillChangeButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the panel for a skill at its current rank or at a preview rank, and rankIdx greater
	/// than rank means preview. For example, rank 2 with rankIdx 3 shows the skill named by rank
	/// 3's skill_evolve, along with rank 3's upgrade row. Rank 2 with rankIdx 2 shows skillId
	/// itself with rank 2's row. When isFromUpgrade is true, neither gain branch below runs, so
	/// SynthesisSkillPower and AddValueText keep their values.
	/// </summary>
	public void SetData(int skillId, int rank, int rankIdx, int maxRank, Battle.Skill skill, bool isFromUpgrade, 
						int skillIndex )
	{
		SkillData = skill;
		bool isUpGrade = rankIdx > rank;

		// Publishes the selection into the shared CtrlData first; TransmissionCoroutine,
		// SetSkillChangePopup and the result redraw read these values back. Command indexes 3 and
		// above count as special attacks.
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillId = skillId;
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank = rank;
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkill = skill;
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId = skill.Index;
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex = skillIndex;
		SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillMaxRank = maxRank;
		SkillUpGradeControllerV3.Instance.CtrlData.isSpAtk = skill.Index >= 3;
		
		// In a preview, the displayed skill is the one that rank rankIdx evolves into, not
		// skillId.
		skillData = CacheManager.SkillMasterData[(( isUpGrade ) ? 
			ComboExtensions.GetSkillUpgradeDataModel( skill.SkillBaseID, rankIdx ).skill_evolve.ToString() : 
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillId.ToString() )];
		UpGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, ((isUpGrade) ? 
			rankIdx : rank ));
		
		SkillBaseDataModel skillBaseData = CacheManager.SkillBaseMasterData[skillData.base_id.ToString()];
		// Rank pips show the preview rank when upgrading, else the current rank, out of maxRank.
		UpgradeRank.SetSkillRank(((isUpGrade) ? rankIdx : rank), maxRank);
		
		// Resets the description scroll position so a new skill does not inherit the previous
		// one's scroll.
		SkillInfoScrollBar.value = 1f;

		SkillNameText.text = skillData.name;
		SkillDetailText.text = skillData.skill_tips;
		DamageText.text = ComboExtensions.GetSkillDamage(skill, ((isUpGrade) ? rankIdx : rank)).ToString();
		// Shows the shown row's light_lv with a leading plus, e.g. light_lv 12 gives +12.
		SynthesisValueText.text = "+" + UpGradeData.light_lv;

		bool isUpDamageText = false;
		// Balloon starts hidden and is shown below only when the other skill in this command can
		// be upgraded.
		Balloon.SetActive(false);
		
		// When the command's entry list has exactly one element, the change button stays hidden.
		// Otherwise the other slot is skillIndex flipped between 0 and 1.
		if( SkillUpGradeControllerV3.Instance.CtrlData.UnitData.GetCommandLvs( SkillUpGradeControllerV3.Instance.CtrlData.UnitData.commandRanks[ skill.Index ] ).Count == 1 )
		{
			SkillChangeButton.gameObject.SetActive(false);
		}
		else
		{
			SkillChangeButton.gameObject.SetActive(true);
			int otherIndex = skillIndex == 0 ? 1 : 0;
			// Special-attack commands (CurrentCommandId 3 and up) keep their alternatives in
			// SpAttackCommandDic, others in AttackCommandDic; both are keyed by command index,
			// then slot 0 or 1.
			Battle.Skill otherSkill = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId >= 3 ? SkillUpGradeControllerV3.Instance.CtrlData.SpAttackCommandDic[ skill.Index ][ otherIndex ] : SkillUpGradeControllerV3.Instance.CtrlData.AttackCommandDic[ skill.Index ][ otherIndex ];
			bool isZero = otherSkill.SkillRank <= 0;
			// isMaster is true when the unit's level is below the level GetNeedLevel gives for the
			// other skill at its rank, which withholds the balloon.
			bool isMaster = SkillUpGradeControllerV3.Instance.CtrlData.GetNeedLevel(otherSkill.Index, otherSkill.SkillRank) > SkillUpGradeControllerV3.Instance.CtrlData.UnitData.level;
			bool islevelMax = SkillUpGradeControllerV3.Instance.CtrlData.GetSkillMaxRank(otherSkill.Index) <= otherSkill.SkillRank;
			// isUpgradeEnable is asked only when the other skill is below its max rank; a maxed
			// skill counts as not upgradeable.
			bool isUpgradeable = !islevelMax ? SkillUpGradeControllerV3.Instance.CtrlData.isUpgradeEnable( CacheManager.SkillMasterData[ otherSkill.SkillID.ToString() ].base_id, otherSkill.SkillRank ) : false;
			
			// The balloon needs all four conditions: upgradeable, rank above zero, level reached
			// and below max rank. For example, rank 0 hides it even if the rest hold.
			if( isUpgradeable && !isZero && !isMaster && !islevelMax )
			{
				Balloon.SetActive(true);
			}
		}
		
		// Fresh preview: compares damage and light_lv between the current and target ranks. With
		// light_lv 12 at rank and 20 at rankIdx, SynthesisSkillPower becomes 8, which
		// ResultCoroutine later counts down.
		if (isUpGrade && !isFromUpgrade)
		{
			// Row for the unchanged current rank, compared field by field in SetUpgradeEffect.
			PrevUpGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, rank);

			if (ComboExtensions.GetSkillDamage(skill, rankIdx) > ComboExtensions.GetSkillDamage(skill, rank))
			{
				isUpDamageText = true;
			}

			SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower = UpGradeData.light_lv - PrevUpGradeData.light_lv;

			// The gain is shown only when this skill is the slot recorded in commandIndexList for
			// its command; previewing the other slot shows 0.
			if( SkillUpGradeControllerV3.Instance.CtrlData.UnitData.commandIndexList[ skill.Index ] == skillIndex )
				SkillUpGradeControllerV3.Instance.CtrlObj.AddValueText.text = SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower.ToString();
			else
				SkillUpGradeControllerV3.Instance.CtrlObj.AddValueText.text = "0";
		}
		else if (!isUpGrade && !isFromUpgrade)
		{
			// A current-rank view that is not a post-upgrade redraw clears the pending gain to 0.
			SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower = 0;
			SkillUpGradeControllerV3.Instance.CtrlObj.AddValueText.text = "0";
		}

		// Damage turns green only when the preview rank's damage exceeds the current rank's. Equal
		// or lower damage, and every non-preview case, stays white.
		if (isUpDamageText)
		{
			DamageText.color = new Color(0, 1f, 0);
		}
		else
		{
			DamageText.color = new Color(1f, 1f, 1f);
		}

		// Without details, every type, element, status and effect icon is made transparent and its
		// loading stopped, and the no-icon marker is shown. The method then returns before
		// SetUpgradeEffect, DrawRuneData and ChangeButtonState run, so the stat texts, rune slots
		// and button keep their previous state.
		if( skill.Details == null )
		{
			SkillTypeIcon.color = new Color( 1f,1f,1f, 0f );
			TypeIcon.color = new Color( 1f, 1f, 1f, 0f );
			StatusIcon.color = new Color( 1f, 1f, 1f, 0f );
			StatusIcon.color = new Color( 1f, 1f, 1f, 0f );
			StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
			
			for(int i = 0; i < SkillEffIcon.Length; i++)
			{
				SkillEffIcon[i].color = new Color( 1f, 1f, 1f, 0f );
				SkillEffIcon[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
			}

			NoIconObj.SetActive( true );
			return;
		}
		else
		{
			// Details are read from a skill rebuilt for the displayed base id and rank, not from
			// the passed skill, so a preview shows the target rank's effects.
			Battle.Skill getSkill = ComboExtensions.GetSkill(SkillUpGradeControllerV3.Instance.CtrlData.UnitData.unitDM.id, skillData.base_id, ((isUpGrade) ? rankIdx : rank), SkillData.Index );
			
			// Each accumulator keeps the first non-zero or flagged value found across the details,
			// so the earliest detail wins; details with Element 0, Fire, Water yield Fire.
			AtkElement atkElement = 0;
			Element element = 0;
			StatusAilment sa = 0;
			StatusChanges scg = 0;
			
			// These flags hold only 0 or 1 and are consumed one by one when filling the effect
			// icon slots.
			int air = 0;
			int dwit = 0;
			int bind = 0;
			int kirimomi = 0;
			int dotuki = 0;
			int haritsuki = 0;
			int appendKnockback = 0;
			
			foreach( Battle.BattleSkillDetail bsDetail in getSkill.Details )
			{
				if( atkElement == 0 && bsDetail.AtkElement != 0 )
					atkElement = bsDetail.AtkElement;
				
				if( element == 0 && bsDetail.Element != 0 )
					element = bsDetail.Element;
				
				// An ailment is kept only if DebuffStatus accepts it, and a change only if
				// BuffStatus accepts it.
				if( sa == 0 && SkillUpGradeControllerV2.DebuffStatus( bsDetail.StatusAilment ) )
					sa = bsDetail.StatusAilment;
				
				if( scg == 0 && SkillUpGradeControllerV2.BuffStatus( bsDetail.StatusChange ) )
					scg = bsDetail.StatusChange;

				if( air == 0 && bsDetail.IsAirAtk )
					air = 1;

				if( dwit == 0 && bsDetail.IsDownAtk)
					dwit = 1;

				if( bind == 0 && bsDetail.IsBoundAtk)
					bind = 1;

				if( dotuki == 0 && bsDetail.IsDaisharinAtk)
					dotuki = 1;
				
				if( kirimomi == 0 && bsDetail.IsKirimomiAtk)
					kirimomi = 1;
				
				if( haritsuki == 0 && bsDetail.IsHaritsukeAtk )
					haritsuki = 1;
				
				if( appendKnockback == 0 && bsDetail.ForceKnockbackPower != 0 )
					appendKnockback = 1;
			}
			
			SkillTypeIcon.color = new Color( 1f, 1f, 1f, 1f );
			TypeIcon.color = new Color( 1f, 1f, 1f, 1f );
			StatusIcon.color = new Color( 1f, 1f, 1f, 1f );
			
			if( atkElement == 0 )
				SkillTypeIcon.sprite = TypeSprite[ 0 ];
			else if( atkElement == AtkElement.Smash )
				SkillTypeIcon.sprite = TypeSprite[ 1 ];
			else if( atkElement == AtkElement.Shot )
				SkillTypeIcon.sprite = TypeSprite[ 2 ];
			else if( atkElement == AtkElement.Magic )
				SkillTypeIcon.sprite = TypeSprite[ 3 ];
			
			if( element == 0 )
			{
				TypeIcon.sprite = ElementSprite[ 0 ];
				// The name plate colour follows the element. These are separate ifs, but at most
				// one matches because element holds a single value.
				SkillNameBase.color = new Color32(80,80,80,255);
			}
			if( element == Element.Fire )
			{
				TypeIcon.sprite = ElementSprite[ 1 ];
				SkillNameBase.color = new Color32(255,28,00,255);
			}
			if( element == Element.Water )
			{
				TypeIcon.sprite = ElementSprite[ 2 ];
				SkillNameBase.color = new Color32(59,133,133,255);
			}
			if( element == Element.Earth )
			{
				TypeIcon.sprite = ElementSprite[ 3 ];
				SkillNameBase.color = new Color32(00,237,67,255);
			}
			if( element == Element.Light )
			{
				TypeIcon.sprite = ElementSprite[ 4 ];
				SkillNameBase.color = new Color32(255,216,80,255);
			}
			if( element == Element.Dark )
			{
				TypeIcon.sprite = ElementSprite[ 5 ];
				SkillNameBase.color = new Color32(187,80,255,255);
			}
			
			// A debuff icon takes precedence over a buff icon. Ailments load with the id prefix
			// and changes with the ib prefix; with neither, the status icon is hidden and its load
			// stopped.
			if( sa != 0 )
			{
				StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)sa).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
			}
			else if( scg != 0 )
			{
				StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)scg).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
			}
			else
			{
				StatusIcon.color = new Color( 1f, 1f, 1f, 0f );
				StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
			}
			
			// The no-icon marker shows only when none of the seven effect flags is set.
			if( air + dwit + bind + dotuki + kirimomi + haritsuki + appendKnockback == 0 )
				NoIconObj.SetActive( true );
			else
				NoIconObj.SetActive( false );

			// Each slot is first cleared and hidden, then takes the highest-priority flag still
			// set and clears it, so the next slot takes the next flag. Order is air, down, bound,
			// kirimomi or dotuki (sharing icon 4), haritsuki, knockback. For example, with down
			// and haritsuki set and three slots, slot 0 gets icon 2, slot 1 icon 5, and slot 2
			// stays hidden. Flags left over once the slots run out are not shown.
			for(int i = 0; i < SkillEffIcon.Length; i++)
			{
				SkillEffIcon[i].color = new Color( 1f, 1f, 1f, 0f );
				SkillEffIcon[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
				SkillEffIcon[i].gameObject.SetActive(false);
				
				if( air == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 1.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					air = 0;
					
				}
				else if( dwit == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 2.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					dwit = 0;
				}
				else if( bind == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 3.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					bind = 0;
				}
				else if( kirimomi == 1 || dotuki == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 4.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					kirimomi = 0;
					dotuki = 0;
				}
				else if( haritsuki == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 5.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					haritsuki = 0;
				}
				else if( appendKnockback == 1 )
				{
					SkillEffIcon[i].gameObject.SetActive(true);
					SkillEffIcon[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 6.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
					appendKnockback = 0;
				}
			}
			
			// Element and status choices are kept in CtrlData for other readers.
			SkillUpGradeControllerV3.Instance.CtrlData.CurrentAttackElement = atkElement;
			SkillUpGradeControllerV3.Instance.CtrlData.CurrentElement = element;
			SkillUpGradeControllerV3.Instance.CtrlData.CurrentStatusAilment = sa;
			SkillUpGradeControllerV3.Instance.CtrlData.CurrentStatusChange = scg;
		}
		// Reached only when the skill has details.
		SetUpgradeEffect( isUpGrade, isFromUpgrade );
		
		// A current-rank view stops here, so rune costs and the upgrade button are refreshed only
		// for previews.
		if( !isUpGrade )
		{
			return;
		}

		DrawRuneData();
		
		// Passes the level CtrlData requires for this command at the current rank.
		ChangeButtonState( SkillUpGradeControllerV3.Instance.CtrlData.GetNeedLevel( skill.Index, rank ) );
	}
	
	/// <summary>
	/// Writes the three upgrade stat lines from UpGradeData through DrawStatus and hides any line
	/// whose text comes back empty. On a fresh preview, lines whose value differs from
	/// PrevUpGradeData turn green; every other case is white. A base skill with skill_type 3 is
	/// passed to DrawStatus as the special flag.
	/// </summary>
	void SetUpgradeEffect( bool isUpGrade, bool isFromUpgrade )
	{
		// Texts are cleared and shown first, so no line from the previous skill survives.
		foreach( var t in StatusTexts )
		{
			t.text = string.Empty;
			t.gameObject.SetActive(true);
		}
		
		bool isSpecialUnique = CacheManager.SkillBaseMasterData[ UpGradeData.base_id.ToString() ].skill_type == 3;
		
		StatusTexts[ 0 ].text = SkillUpGradeControllerV2.DrawStatus( UpGradeData.upgrade_type1, UpGradeData.upgrade_value1,  isSpecialUnique );
		StatusTexts[ 1 ].text = SkillUpGradeControllerV2.DrawStatus( UpGradeData.upgrade_type2, UpGradeData.upgrade_value2,  isSpecialUnique );
		StatusTexts[ 2 ].text = SkillUpGradeControllerV2.DrawStatus( UpGradeData.upgrade_type3, UpGradeData.upgrade_value3,  isSpecialUnique );
		
		bool isUpStatus = false;
		
		// PrevUpGradeData is assigned only under this same condition in SetData, so the comparison
		// always uses the row set just before.
		if( isUpGrade && !isFromUpgrade )
		{
			isUpStatus = true;
			
			if( PrevUpGradeData.upgrade_value1 != UpGradeData.upgrade_value1 )
			{
				StatusTexts[ 0 ].color = new Color( 0, 1f, 0);
			}
			else
			{
				StatusTexts[ 0 ].color = new Color( 1f, 1f, 1f);
			}
			
			if( PrevUpGradeData.upgrade_value2 != UpGradeData.upgrade_value2 )
			{
				StatusTexts[ 1 ].color = new Color( 0, 1f, 0);
			}
			else
			{
				StatusTexts[ 1 ].color = new Color( 1f, 1f, 1f);
			}
			
			if( PrevUpGradeData.upgrade_value3 != UpGradeData.upgrade_value3 )
			{
				StatusTexts[ 2 ].color = new Color( 0, 1f, 0);
			}
			else
			{
				StatusTexts[ 2 ].color = new Color( 1f, 1f, 1f);
			}
		}
		
		// When isUpStatus is false, white is forced, so green from an earlier preview does not
		// carry over.
		for( int i = 0; i < StatusTexts.Length; i++ )
		{
			if( !isUpStatus )
			{
				StatusTexts[ i ].color = new Color( 1f, 1f, 1f);
			}
			
			if( StatusTexts[ i ].text == string.Empty )
			{
				StatusTexts[ i ].gameObject.SetActive(false);
			}
			else
			{
				StatusTexts[ i ].gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// For each of the three rune slots, a zero rune id hides the slot. Otherwise the slot shows
	/// the needed count and the owned count from runeData, displayed as 9999+ above 9999. The owned
	/// count is red when short or not owned at all, black otherwise. For example, need 5 with 3
	/// owned shows 3 in red, and 12000 owned shows 9999+ in black. Slot visibility set here is what
	/// LoadRuneTexture and ChangeButtonState read.
	/// </summary>
	void DrawRuneData()
	{
		if( UpGradeData.upgrade_rune1 != 0 )
		{
			RuneImage[ 0 ].gameObject.SetActive( true );
			NeedNumTexts[ 0 ].text = UpGradeData.upgrade_rune_value1.ToString();
			
			if( GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune1) )
			{
				HaveNumTexts[ 0 ].text = GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune1].num > 9999 ? "9999+" :
					GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune1].num.ToString();
				if( UpGradeData.upgrade_rune_value1 > GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune1].num )
				{
					HaveNumTexts[ 0 ].color = new Color( 1f, 0, 0, 1f );
				}
				else
				{
					HaveNumTexts[ 0 ].color = new Color( 0, 0, 0, 1f );
				}
			}
			else
			{
				HaveNumTexts[ 0 ].text = "0";
				HaveNumTexts[ 0 ].color = new Color( 1f, 0, 0, 1f );
			}
		}
		else
		{
			RuneImage[ 0 ].gameObject.SetActive( false );
		}

		if( UpGradeData.upgrade_rune2 != 0 )
		{
			RuneImage[ 1 ].gameObject.SetActive( true );
			NeedNumTexts[ 1 ].text = UpGradeData.upgrade_rune_value2.ToString();
			
			if( GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune2) )
			{
				HaveNumTexts[ 1 ].text = GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune2].num > 9999 ? "9999+" :
					GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune2].num.ToString();
				
				if( UpGradeData.upgrade_rune_value2 > GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune2].num )
				{
					HaveNumTexts[ 1 ].color = new Color( 1f, 0, 0, 1f );
				}
				else
				{
					HaveNumTexts[ 1 ].color = new Color( 0, 0, 0, 1f );
				}
			}
			else
			{
				HaveNumTexts[ 1 ].text = "0";
				HaveNumTexts[ 1 ].color = new Color( 1f, 0, 0, 1f );
			}
		}
		else
		{
			RuneImage[ 1 ].gameObject.SetActive( false );
		}

		if( UpGradeData.upgrade_rune3 != 0 )
		{
			RuneImage[ 2 ].gameObject.SetActive( true );
			NeedNumTexts[ 2 ].text = UpGradeData.upgrade_rune_value3.ToString();
			
			if( GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune3) )
			{
				HaveNumTexts[ 2 ].text = GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune3].num > 9999 ? "9999+" :
					GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune3].num.ToString();
				
				if( UpGradeData.upgrade_rune_value3 > GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune3].num )
				{
					HaveNumTexts[ 2 ].color = new Color( 1f, 0, 0, 1f );
				}
				else
				{
					HaveNumTexts[ 2 ].color = new Color( 0, 0, 0, 1f );
				}
			}
			else
			{
				HaveNumTexts[ 2 ].text = "0";
				HaveNumTexts[ 2 ].color = new Color( 1f, 0, 0, 1f );
			}
		}
		else
		{
			RuneImage[ 2 ].gameObject.SetActive( false );
		}
		
		LoadRuneTexture();
	}
	
	/// <summary>
	/// Builds icon paths for the non-zero rune ids, zero-padded to four digits (id 12 gives
	/// ru0012), and loads them at 48x48 into the active RuneImage slots.
	/// </summary>
	void LoadRuneTexture()
	{
		List<string> textureList = new List<string>();
		if( UpGradeData.upgrade_rune1 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune1.ToString("D4") + "_tex" );
		}
		if( UpGradeData.upgrade_rune2 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune2.ToString("D4") + "_tex" );
		}
		if( UpGradeData.upgrade_rune3 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune3.ToString("D4") + "_tex" );
		}

		// textureList leaves out zero ids, so entries are taken in order by the shown slots only.
		int texIdx = 0;
		for( int i = 0; i < RuneImage.Length; i++ )
		{
			var Load = RuneImage[i].gameObject.GetComponent<UIAssetLoadController>();
			// The load size is set on every slot, active or not.
			Load.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
			
			if( RuneImage[i].gameObject.GetActive() )
			{
				Load.Load( textureList[texIdx++] );
			}
		}
	}
	
	/// <summary>
	/// Decides whether the upgrade button is pressable. In the UnitV2 tutorial it is always enabled
	/// and the checks are skipped. Otherwise a need level above the unit's level, or zero or below,
	/// disables it and shows the unlock text. Each visible rune slot then disables it when that
	/// rune is unowned or short. For example, need level 20 at unit level 18 locks it, while need
	/// level 10 with 5 runes needed and 5 owned leaves it enabled.
	/// </summary>
	void ChangeButtonState( int needLv )
	{
		GradeupLvValueText.text = needLv.ToString();
		// Starts enabled with the unlock text hidden, so each call resets the state left by the
		// previous skill.
		UnLockText.gameObject.SetActive(false);
		UpGradeButton.interactable = true;
		
		if( GameSceneManager.Instance.nowSceneName == SCENE_NAME.UnitV2 && SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
		{
			UpGradeButton.interactable = true;
			return;
		}
		
		if( needLv > SkillUpGradeControllerV3.Instance.CtrlData.UnitData.level || needLv <= 0 )
		{
			UpGradeButton.interactable = false;
			UnLockText.gameObject.SetActive(true);
			UnLockText.text = "LV " + needLv.ToString() + "で解放";
			return;
		}

		// Only slots that DrawRuneData made visible are checked, so a zero rune id never blocks
		// the button.
		if( RuneImage[0].gameObject.GetActive() )
		{
			if(!GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune1))
			{
				UpGradeButton.interactable = false;
			}
			else if(GameDataManager.Instance.runeData.Data[UpGradeData.upgrade_rune1].num < UpGradeData.upgrade_rune_value1)
				UpGradeButton.interactable = false;
		}

		if( RuneImage[1].gameObject.GetActive() )
		{
			if(!GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune2))
			{
				UpGradeButton.interactable = false;
			}
			else if( GameDataManager.Instance.runeData.Data[ UpGradeData.upgrade_rune2 ].num < UpGradeData.upgrade_rune_value2 )
				UpGradeButton.interactable = false;
		}

		if( RuneImage[2].gameObject.GetActive() )
		{
			if(!GameDataManager.Instance.runeData.Data.ContainsKey(UpGradeData.upgrade_rune3))
			{
				UpGradeButton.interactable = false;
			}
			else if( GameDataManager.Instance.runeData.Data[ UpGradeData.upgrade_rune3 ].num < UpGradeData.upgrade_rune_value3 )
				UpGradeButton.interactable = false;
		}
	}

	/// <summary>
	/// Instantiates the confirmation popup, passes it the rune icons plus the same need and have
	/// texts, and wires three exits. Confirm waits for the close animation, then destroys the popup
	/// and starts Transmission. Cancel and the back key wait the same way, then destroy it and
	/// re-enable the back button. In the UnitV2 tutorial, cancel and back are disabled and a cursor
	/// points at confirm.
	/// </summary>
	void CreateRuneUsePopup()
	{
		var resultPopupObject = GameObject.Instantiate(RuneUsePopupPre);
		// Reparented under the header's parent. SetParent keeps the world transform by default, so
		// local position, scale and size delta are reset next.
		resultPopupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
		var rect = resultPopupObject.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;
		
		// ポップアップの表示
		var popupData = resultPopupObject.GetComponent<PopupObjects>();

		// 詳細テキストを設定
		popupData.detailText.text = "マギアを消費してアップグレードしますか？";
		
		// ポップアップ内アンドボタンのイベント設定
		// AND
		popupData.positiveBtn.OnClickAsObservable().Where(_ =>
			Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			if( GameSceneManager.Instance.nowSceneName == SCENE_NAME.UnitV2 && SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
			{
				UnitMainV2Instance.Instance.DestroyTutorialCursol();
			}
			// Back input is suspended while the popup closes. This confirm subscription accepts
			// only a single-touch press without escape held, and ends after one press.
			BackButtonManager.Instance.SetEneble(false);
			popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				// The popup's back event is removed before Transmission starts.
				BackButtonManager.Instance.DeleteLastEvent();
				GameObject.Destroy(resultPopupObject);
				resultPopupObject = null;
				// Transmission begins only after the close animation reports PopupFlag false.
				Transmission();
			});
		});
		// OR
		popupData.negativeBtn.OnClickAsObservable().Where(_ =>
			Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
		{
			BackButtonManager.Instance.SetEneble(false);
			// Disabling confirm keeps it from firing during the cancel close animation.
			popupData.positiveBtn.enabled = false;
			popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				BackButtonManager.Instance.DeleteLastEvent();
				GameObject.Destroy(resultPopupObject);
				resultPopupObject = null;
				// 処理終了表示
				BackButtonManager.Instance.SetEneble(true);
			});
		});
		// The back key behaves like cancel, but does not call DeleteLastEvent inside its own
		// handler.
		BackButtonManager.Instance.SetEvent(this, () => 
		{
			BackButtonManager.Instance.SetEneble(false);
			popupData.positiveBtn.enabled = false;
			popupData.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				GameObject.Destroy(resultPopupObject);
				resultPopupObject = null;
				// 処理終了表示
				BackButtonManager.Instance.SetEneble(true);
			});
		});
		
		// Rune icon paths are built the same way as in LoadRuneTexture, skipping zero ids, so the
		// list order matches the visible slots.
		var ctrlRune = resultPopupObject.GetComponent<RuneUsePopupController>();
		var textureList = new List<string>();
		if( UpGradeData.upgrade_rune1 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune1.ToString("D4") + "_tex" );
		}
		if( UpGradeData.upgrade_rune2 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune2.ToString("D4") + "_tex" );
		}
		if( UpGradeData.upgrade_rune3 != 0 )
		{
			textureList.Add( "/Image/icon/Rune/ru" + UpGradeData.upgrade_rune3.ToString("D4") + "_tex" );
		}
		
		ctrlRune.SetDataSkillUpGrade( textureList,  NeedNumTexts, HaveNumTexts, UpGradeData );
		
		if( GameSceneManager.Instance.nowSceneName == SCENE_NAME.UnitV2 && SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
		{
			ctrlRune.TutorialText.SetActive( true );
			popupData.negativeBtn.interactable = false;
			BackButtonManager.Instance.SetEneble(false);
			// The cursor is attached to the confirm button with a fixed offset, unit scale and a
			// 325 degree tilt.
			var newCursol = UnitMainV2Instance.Instance.InstanceTutorialCursol( popupData.positiveBtn.transform, 2 );
			var cursolPos = newCursol.GetComponent<RectTransform>();
			cursolPos.anchoredPosition = new Vector3( 50, 80, 0 );
			cursolPos.localScale = Vector3.one;
			cursolPos.localEulerAngles = new Vector3( 0, 0, 325f );
		}
	}
	
	void Transmission()
	{
		StartCoroutine( TransmissionCoroutine() );
	}
	
	/// <summary>
	/// Posts the unit id, command index and selected slot to the upgrade endpoint, adding
	/// tutorial=1 during the tutorial, with swipes blocked and a loading window shown. After the
	/// response it reloads the unit data. On success it shifts Current values into Prev, reloads
	/// the skill at the new rank, starts the upgrade product and strength display, and sets Result
	/// as that display's end action. On error it removes the collider and restores back button,
	/// swipe and connection flags.
	/// </summary>
	IEnumerator TransmissionCoroutine()
	{
		GameUIManager.Instance.isCanSwipe = false;
		
		var user_unit_id = SkillUpGradeControllerV3.Instance.CtrlData.UnitData.id;

		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("user_unit_id", SkillUpGradeControllerV3.Instance.CtrlData.UnitData.id.ToString());
		post.Add("cidx", SkillData.Index.ToString() );
		post.Add("select_skill", SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex.ToString() );
	
		if( SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
		{
			post.Add("tutorial", "1");
		}
		
		GameDataManager.Instance.isConnect = true;
		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

		// SetCloneDate is paired with SetPrevData after the response arrives.
		BackButtonManager.Instance.SetCloneDate();

		using(var response = NetworkManager.Instance.Download(NetworkManager.Instance.GetUrl(GameDataManager.Instance.GetServerProgramPath() + "api/unit/skill/upgrade"), post))
		{
			while(!response.IsDone) yield return 0;

			// ローディング表示終了
			GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
			
			// This input-blocking collider stays up through the success path until ResultCoroutine
			// removes it.
			SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceCollider();
			BackButtonManager.Instance.SetEneble(false);


			// 他ユニットのデータを書きかえた可能性があるので、
			// 順序的にこの位置で更新する必要がある
			SkillUpGradeControllerV3.Instance.CtrlData.UnitData = 
				GameDataManager.Instance.userUnitData.GetData( user_unit_id );
			// Waits one frame between reloading the unit data and SetPrevData.
			yield return 0;
			BackButtonManager.Instance.SetPrevData();
			
			if (response.Error == null)
			{
				if( SkillUpGradeControllerV3.Instance.CtrlData.isDetail && UnitDetailDataV2.Instance.IsMulti )
				{
					UnitDetailDataV2.Instance.MaltiUnitUpdata();
				}
				SkillUpGradeControllerV3.Instance.CtrlData.PrevSkillRank = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank;
				// The new rank comes from the reloaded unit's commandList at the current command
				// index; the old rank stays in PrevSkillRank for ResultCoroutine's redraw.
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank = SkillUpGradeControllerV3.Instance.CtrlData.UnitData.commandList[ SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId ];
				
				skillData = CacheManager.SkillMasterData[ SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillId.ToString() ];
				// UpGradeData now holds the new rank's row, and that row's skill_evolve becomes
				// CurrentSkillId.
				UpGradeData = ComboExtensions.GetSkillUpgradeDataModel( skillData.base_id, SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank );
				
				SkillUpGradeControllerV3.Instance.CtrlData.PrevSkillId = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillId;
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillId = UpGradeData.skill_evolve;
				SkillUpGradeControllerV3.Instance.CtrlData.PrevCommandId = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId;
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId;

				// Skills are rebuilt from the reloaded unit, so CurrentSkill reflects the new rank
				// at the same command and slot.
				var skillIDs = ComboExtensions.GetSkillIDDic( SkillUpGradeControllerV3.Instance.CtrlData.UnitData );
				var skillRanks = ComboExtensions.GetSkillRankDic( SkillUpGradeControllerV3.Instance.CtrlData.UnitData );

				var skills = ComboExtensions.GetSkills( SkillUpGradeControllerV3.Instance.CtrlData.UnitData.unitDM.id, skillIDs, skillRanks );
				SkillUpGradeControllerV3.Instance.CtrlData.PrevSkill = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkill;
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkill = skills[ SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId ][ SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex ];

				SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceSkillUpGradeProduct();
				
				UnitStrengthController.Instance.Init(UnitStrengthController.StrengthType.SKILL);
				if( SkillUpGradeControllerV3.Instance.CtrlData.isDetail )
				{
					UnitDetailControllerV2.Instance.SetUserUnitData();
				}
				// The countdown and redraw run only when the strength display calls EndAction.
				UnitStrengthController.Instance.EndAction = () => Result();

			}
			else
			{
				// On error these flags are restored here; on success ResultCoroutine restores
				// them.
				SkillUpGradeControllerV3.Instance.CtrlInstance.DestroyCollider();
				BackButtonManager.Instance.SetEneble(true);
				GameUIManager.Instance.isCanSwipe = true;
				GameDataManager.Instance.isConnect = false;
			}
		}
	}

	void Result()
	{
		StartCoroutine("ResultCoroutine");
	}
	
	/// <summary>
	/// Counts SynthesisSkillPower down to zero, one step per frame, showing it in AddValueText,
	/// then refreshes the skill board and redraws the panel. The step is a tenth of the gain, or 1
	/// when that tenth is zero; a gain of 30 steps by 3 over 10 frames. When the count reaches
	/// zero, the unit's total point is recomputed into AllSynthesisSkillPower.
	/// </summary>
	IEnumerator ResultCoroutine()
	{
		var rate = SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower / 10 == 0 ? 1 : SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower / 10;
		// A gain of 0 or less skips the loop, leaving AllSynthesisSkillPower and TotalValueText
		// untouched.
		while( SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower > 0 )
		{
			SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower -= rate;
			
			if( SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower <= 0 )
			{
				SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower = 0;
				SkillUpGradeControllerV3.Instance.CtrlData.AllSynthesisSkillPower = SkillUpGradeControllerV3.Instance.CtrlData.UnitData.GetUnitPoint( ComprehensiveExtensions.UnitPointOption.ALL );
			}
			
			SkillUpGradeControllerV3.Instance.CtrlObj.AddValueText.text = SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower.ToString();
			SkillUpGradeControllerV3.Instance.CtrlObj.TotalValueText.text =  SkillUpGradeControllerV3.Instance.CtrlData.AllSynthesisSkillPower.ToString();
			yield return 0;
		}

		yield return new WaitForSeconds( 0.125f );
		
		// Ends the tutorial in both the shared data and UnitV2Data, then shows the end guide.
		if( SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
		{
			SkillUpGradeControllerV3.Instance.CtrlData.isTutorial = false;
			UnitV2.UnitV2Data.Instance.isSkillUpGradeTutorial = false;
			UnitMainV2Object.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UPGRADE_END);
		}
		
		SkillUpGradeAnim.SetBool( "SkillItemFlag", false );
		SkillUpGradeControllerV3.Instance.UpdateSkillBoard();
		
		// At max rank the redraw shows the new current skill with rank equal to rankIdx, a
		// non-preview view. Otherwise it passes the previous skill and rank with the new rank as
		// rankIdx, so SetData takes its preview path. isFromUpgrade true keeps the counted-down
		// gain.
		bool isMaxRank = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank == SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillMaxRank;
		
		SkillUpGradeControllerV3.Instance.CtrlUI.SetData( ( isMaxRank ) ? 
			                 SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkill.SkillID : 
				             SkillUpGradeControllerV3.Instance.CtrlData.PrevSkill.SkillID,
						 ( isMaxRank ) ? 
					     SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank :
						 SkillUpGradeControllerV3.Instance.CtrlData.PrevSkillRank,
						 SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillRank,
						 SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillMaxRank,
						 ( isMaxRank ) ?
						 SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkill :
					     SkillUpGradeControllerV3.Instance.CtrlData.PrevSkill, true, SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex );
		
		SkillUpGradeControllerV3.Instance.CtrlData.GetSkillData();
		
		yield return new WaitForSeconds(0.333f);

		// Input blocking from TransmissionCoroutine is lifted only after the redraw and a further
		// wait; isConnect clears one frame later.
		SkillUpGradeControllerV3.Instance.CtrlInstance.DestroyCollider();
		BackButtonManager.Instance.SetEneble(true);
		GameUIManager.Instance.isCanSwipe = true;

		yield return 0;
		GameDataManager.Instance.isConnect = false;
	}

	/// <summary>
	/// rankIdx at or below rank opens the detail view; above it opens the upgrade view. Both set
	/// SkillDetailFlag; the upgrade view also sets SkillItemFlag, and the detail view clears it. It
	/// returns at once when the requested view is already showing, e.g. detail requested with
	/// detail on and item off. The back-button close event is added only when both flags were off,
	/// so switching views adds no second event.
	/// </summary>
	public IEnumerator OpenAnimation( int rankIdx, int rank )
	{
		bool isDetail = rankIdx <= rank;
		
		var detailAnim = SkillUpGradeAnim.GetBool( "SkillDetailFlag" );
		var itemAnim = SkillUpGradeAnim.GetBool( "SkillItemFlag" );
		var isFirst = detailAnim == false && itemAnim == false;

		if( isDetail && detailAnim && itemAnim == false || isDetail == false && detailAnim && itemAnim )
		{
			yield break;
		}
		
		SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceCollider();
		BackButtonManager.Instance.SetEneble(false);
		
		if( isDetail )
		{
			SkillUpGradeAnim.SetBool( "SkillDetailFlag", true );
			
			if( itemAnim )
			{
				SkillUpGradeAnim.SetBool( "SkillItemFlag", false );
			}
		}
		else
		{
			SkillUpGradeAnim.SetBool( "SkillItemFlag", true );
			SkillUpGradeAnim.SetBool( "SkillDetailFlag", true );
		}
		
		yield return new WaitForSeconds(0.333f);

		SkillUpGradeControllerV3.Instance.CtrlInstance.DestroyCollider();
		BackButtonManager.Instance.SetEneble(true);
		
		if( isFirst )
		{
			SetBackButton();
		}
	}
	
	/// <summary>
	/// Clears both flags, blocks input for the same 0.333 seconds, then hides the current focus
	/// object if there is one.
	/// </summary>
	IEnumerator CloseAnimation()
	{
		SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceCollider();
		BackButtonManager.Instance.SetEneble(false);
		
		SkillUpGradeAnim.SetBool( "SkillItemFlag", false );
		SkillUpGradeAnim.SetBool( "SkillDetailFlag", false );
		
		yield return new WaitForSeconds(0.333f);

		if(SkillUpGradeControllerV3.Instance.CtrlObj.CurrentFocus != null)
			SkillUpGradeControllerV3.Instance.CtrlObj.CurrentFocus.SetActive(false);
		
		SkillUpGradeControllerV3.Instance.CtrlInstance.DestroyCollider();
		BackButtonManager.Instance.SetEneble(true);
	}

	/// <summary>
	/// The back key plays the close animation; in the tutorial the start guide is shown when the
	/// panel first opens.
	/// </summary>
	void SetBackButton()
	{
		BackButtonManager.Instance.SetEvent(this, () => 
		{
			StartCoroutine( "CloseAnimation" );
		});
		if( SkillUpGradeControllerV3.Instance.CtrlData.isTutorial )
		{
			UnitMainV2Object.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UPGRADE_START);
		}
	}
	
	/// <summary>
	/// Opens the change popup and fills SkillDetail01 with the current slot's skill and
	/// SkillDetail02 with the other slot's, both against the current command's max rank. Confirm
	/// runs SkillChangeCoroutine and closes the popup only when the request succeeds; cancel and
	/// back close it without a request. Confirm and cancel use First().Repeat(), so they can fire
	/// again while the popup stays open, e.g. after a failed request.
	/// </summary>
	void SetSkillChangePopup()
	{
		var popObject = SkillUpGradeControllerV3.Instance.CtrlInstance.InstanceSkillChangePopup();
		// Children are matched by name across the whole hierarchy, and every match of each name is
		// filled.
		var trfs = popObject.GetComponentsInChildren<Transform>();
		var unit = SkillUpGradeControllerV3.Instance.CtrlData.UnitData;

		var commandId = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId;
		var maxRank = SkillUpGradeControllerV3.Instance.CtrlData.GetSkillMaxRank( commandId );
		var skillIndex = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex;
		var otherIndex = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex == 0 ? 1 : 0;
		var skill = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId >= 3 ? SkillUpGradeControllerV3.Instance.CtrlData.SpAttackCommandDic[ commandId ][ skillIndex ] : SkillUpGradeControllerV3.Instance.CtrlData.AttackCommandDic[ commandId ][ skillIndex ];
		var otherSkill = SkillUpGradeControllerV3.Instance.CtrlData.CurrentCommandId >= 3 ? SkillUpGradeControllerV3.Instance.CtrlData.SpAttackCommandDic[ commandId ][ otherIndex ] : SkillUpGradeControllerV3.Instance.CtrlData.AttackCommandDic[ commandId ][ otherIndex ];

		foreach( var t in trfs )
		{
			if( t.name == "SkillDetail01" )
			{
				var sCtrl = t.GetComponent<SkillDetailPageController>();
				sCtrl.SetData(skill.SkillID, skill.SkillRank, maxRank, skill );
			}
			if( t.name == "SkillDetail02" )
			{
				var sCtrl2 = t.GetComponent<SkillDetailPageController>();
				sCtrl2.SetData(otherSkill.SkillID, otherSkill.SkillRank, maxRank, otherSkill );
			}
		}
		PopupObjects pop = popObject.GetComponent<PopupObjects>();
		
		pop.positiveBtn.OnClickAsObservable().Where(x =>
			Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			StartCoroutine( SkillChangeCoroutine( ( ) => {
				BackButtonManager.Instance.SetEneble(false);
				// Together with the DeleteLastEvent in SkillChangeCoroutine, two back events are
				// removed on success.
				BackButtonManager.Instance.DeleteLastEvent();
				pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					BackButtonManager.Instance.SetEneble(true);
					GameObject.Destroy(popObject);
				});
			} ) );
		});
		// OR
		pop.negativeBtn.OnClickAsObservable().Where(x =>
			Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			BackButtonManager.Instance.SetEneble(false);
			BackButtonManager.Instance.DeleteLastEvent();
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble(true);
				GameObject.Destroy(popObject);
				popObject = null;
			});
		});
		BackButtonManager.Instance.SetEvent(this, () => 
		{
			BackButtonManager.Instance.SetEneble(false);
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble(true);
				GameObject.Destroy(popObject);
				popObject = null;
			});
		});
	}
	
	/// <summary>
	/// Posts the unit id, command index and other slot index to the change endpoint. On success it
	/// plays a sound, reloads the unit, switches CurrentSkillIndex, refreshes detail views and the
	/// skill board, and recomputes the total point. It then zeroes the pending gain, starts the
	/// close animation and calls EndAction. On error it clears the loading state and re-allows
	/// swiping, leaving the popup open.
	/// </summary>
	IEnumerator SkillChangeCoroutine( System.Action EndAction )
	{
		GameUIManager.Instance.isCanSwipe = false;
		var user_unit_id = SkillUpGradeControllerV3.Instance.CtrlData.UnitData.id;
		// The new slot is the flip of the current one: 0 becomes 1, and any other value becomes 0.
		var select_skill_index = SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex == 0 ? 1 : 0;
		
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("user_unit_id", user_unit_id.ToString());
		post.Add("cidx", SkillData.Index.ToString() );
		post.Add("select_skill", select_skill_index.ToString() );

		GameDataManager.Instance.isConnect = true;
		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		
		using(var response = NetworkManager.Instance.Download(NetworkManager.Instance.GetUrl(GameDataManager.Instance.GetServerProgramPath() + "api/unit/skill/change"), post))
		{
			while(!response.IsDone) yield return 0;
			
			// 他ユニットのデータを書きかえた可能性があるので、
			// 順序的にこの位置で更新する必要がある
			if (response.Error == null)
			{
				CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillChange);
				
				// isConnect and the loading window are cleared here on success.
				GameDataManager.Instance.isConnect = false;
				// ローディング表示終了
				GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
				
				// Unit data is reloaded only after a successful response.
				SkillUpGradeControllerV3.Instance.CtrlData.UnitData = 
					GameDataManager.Instance.userUnitData.GetData( user_unit_id );
				
				SkillUpGradeControllerV3.Instance.CtrlData.CurrentSkillIndex = select_skill_index;
				if( SkillUpGradeControllerV3.Instance.CtrlData.isDetail )
				{
					UnitDetailControllerV2.Instance.SetUserUnitData();
					if( UnitDetailDataV2.Instance.IsMulti )
					{
						UnitDetailDataV2.Instance.MaltiUnitUpdata();
					}
				}
				

				SkillUpGradeControllerV3.Instance.UpdateChangeSkillBoard();
				
				SkillUpGradeControllerV3.Instance.CtrlData.AllSynthesisSkillPower= SkillUpGradeControllerV3.Instance.CtrlData.UnitData.GetUnitPoint( ComprehensiveExtensions.UnitPointOption.ALL ) ;
				
				SkillUpGradeControllerV3.Instance.CtrlObj.TotalValueText.text = SkillUpGradeControllerV3.Instance.CtrlData.AllSynthesisSkillPower.ToString();
				SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower = 0;

				SkillUpGradeControllerV3.Instance.CtrlObj.AddValueText.text = SkillUpGradeControllerV3.Instance.CtrlData.SynthesisSkillPower.ToString();
				
				BackButtonManager.Instance.DeleteLastEvent();

				StartCoroutine("CloseAnimation");

				// EndAction is optional; a null value skips closing the popup.
				if(EndAction!=null) EndAction();
			}
			else
			{
				// On error only the connection flag, loading window and swipe are restored.
				GameDataManager.Instance.isConnect = false;
				GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
				GameUIManager.Instance.isCanSwipe = true;
			}
		}
	}
}
