/*
 * Fills one row of a skill list with a name, command icons, attack-type and element icons, a
 * status icon and a detail button. The row can show a regular skill, an ultimate built from the
 * ougi master tables, or a job action. Each setter stores the skill's identity in fields, then
 * scans the skill's details for the first non-default attack type, element, debuff and buff, and
 * maps them onto sprites held by the SkillUpGradeControllerV3 singleton. SetData with isUpGrade
 * writes these picks into that singleton's CtrlData as Current values, and SkillUpGradeStatus
 * writes them as Prev values. The detail button, wired through SetButtonEvent, reads the stored
 * fields only when clicked, so the most recent setter call decides what a click reports.
 */
using Battle;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SkillListBaseControllerV2 : MonoBehaviourCustom
{
	/// <summary>
	/// Selects which callback SetButtonEvent attaches to the detail button.
	/// </summary>
	public enum DetailDataType
	{
		Ult,
		JobAction,
		Skill
	}

	/// <summary>
	/// Command icon prefabs indexed by CreateCommandIcon: 0 for Attack, 1 for SpecialAttack, 3 for
	/// a job action and 4 for an ultimate.
	/// </summary>
	public GameObject[] SkillCommandIcons;

	/// <summary>
	/// Slot parents for command icons. Command i of a skill goes under CommandPrace[i], so this
	/// array needs at least as many entries as the longest command list; ult and job action icons
	/// use slot 0.
	/// </summary>
	public GameObject[] CommandPrace;

	/// <summary>
	/// Arrows between slots. ArrawObjects[i - 1] is switched on when slot i is filled, so this
	/// array needs one entry fewer than CommandPrace.
	/// </summary>
	public GameObject[] ArrawObjects;

	/// <summary>
	/// Shown by SetData and SetSkillData when the given rank is 0 or less.
	/// </summary>
	public GameObject UnReleasedObject;

	public GameObject FocusImage;

	public LimitingDistanceClick ViewDetailButton;

	public Image TypeIcon;

	public Image SkillTypeIcon;

	/// <summary>
	/// Tinted by element in SetSkillData, SetUltData and SetJobActionData; SetData and
	/// SkillUpGradeStatus leave its color alone.
	/// </summary>
	public Image SkillNameBase;

	public RawImage StatusIcon;

	public Text NameText;

	public Text LevelText;

	public Text DamageText;

	public UpgradeView Rank;

	public Text UnReleasedText;

	/// <summary>
	/// Raised by Skill rows with the skill ID, rank, command index and skill captured by the last
	/// setter call.
	/// </summary>
	public UnityAction<int, int, int, Battle.Skill> DetailEvent;

	/// <summary>
	/// Raised by ult rows with the ID stored by SetUltData.
	/// </summary>
	public UnityAction<int> UltDetailEvent;

	public UnityAction JobActionDetailEvent;

	public bool isSpAtk;

	/// <summary>
	/// _skillId, _rank, _commandIndex and MySkillData are filled by SetData, SetSkillData and
	/// SkillUpGradeDetail, and are read only when the detail button fires.
	/// </summary>
	private int _skillId;

	private int _rank;

	private int _commandIndex;

	private int _ultId;

	/// <summary>
	/// Master record for the current skill. SetBalloon reads its base_id, so one of the skill
	/// setters must run before SetBalloon.
	/// </summary>
	private SkillDataModel skillData;

	private Battle.Skill MySkillData;

	public GameObject InfoBalloon;

	public UserUnitData UnitData;

	/// <summary>
	/// Fills a regular skill row. With isUpGrade false it also handles the unreleased state and
	/// wires the Skill detail button. With isUpGrade true it skips both and instead publishes the
	/// picked attack type, element and statuses as CtrlData's Current values.
	/// </summary>
	public void SetData(Battle.Skill skill, int rank, bool isUpGrade = false)
	{
		MySkillData = skill;
		_skillId = skill.SkillID;
		_rank = rank;
		_commandIndex = skill.Index;
		// The master record is looked up by the skill ID's string form, and its name fills
		// NameText.
		skillData = CacheManager.SkillMasterData[skill.SkillID.ToString()];
		if (!isUpGrade)
		{
			if (rank > 0)
			{
				((Behaviour)ViewDetailButton).enabled = true;
			}
			else
			{
				// A rank of 0 or below marks the skill as unreleased: the overlay is shown and the
				// detail button is disabled. _rank was stored above, so the detail event still
				// receives the caller's rank.
				UnReleasedObject.SetActive(value: true);
				((Behaviour)ViewDetailButton).enabled = false;
				rank = 1;
			}
			SetButtonEvent(DetailDataType.Skill);
		}
		NameText.text = skillData.name;
		SetCommandData(skill);
		// Without details, all three icons are hidden and the method returns; the name and command
		// icons are already in place.
		if (skill.Details == null)
		{
			SkillTypeIcon.gameObject.SetActive(value: false);
			TypeIcon.gameObject.SetActive(value: false);
			StatusIcon.gameObject.SetActive(value: false);
			return;
		}
		// Each category starts at its default and takes the first detail that differs from it;
		// later details never override. For example, details (Slash, Fire) followed by (Magic,
		// Water) give Magic and Fire. Ailments and changes count only when DebuffStatus or
		// BuffStatus accepts them.
		AtkElement attackElement = AtkElement.Slash;
		Element element = Element.None;
		StatusAilment statusAilment = StatusAilment.None;
		StatusChanges statusChanges = StatusChanges.None;
		foreach (BattleSkillDetail detail in skill.Details)
		{
			if (attackElement == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
			{
				attackElement = detail.AtkElement;
			}
			if (element == Element.None && detail.Element != Element.None)
			{
				element = detail.Element;
			}
			if (statusAilment == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
			{
				statusAilment = detail.StatusAilment;
			}
			if (statusChanges == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
			{
				statusChanges = detail.StatusChange;
			}
		}
		// The upgrade screen's CtrlData receives these as Current values; SkillUpGradeStatus
		// writes the matching Prev values.
		if (isUpGrade)
		{
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentAttackElement = attackElement;
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentElement = element;
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentStatusAilment = statusAilment;
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.CurrentStatusChange = statusChanges;
		}
		// TypeSprite is ordered Slash, Smash, Shot, Magic. Any other attack element leaves the
		// sprite as it was.
		if (attackElement == AtkElement.Slash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
		}
		else if (attackElement == AtkElement.Smash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
		}
		else if (attackElement == AtkElement.Shot)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
		}
		else if (attackElement == AtkElement.Magic)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
		}
		// ElementSprite is ordered None, Fire, Water, Earth, Light, Dark. Any other element leaves
		// the sprite unchanged.
		if (element == Element.None)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
		}
		if (element == Element.Fire)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
		}
		if (element == Element.Water)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
		}
		if (element == Element.Earth)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
		}
		if (element == Element.Light)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
		}
		if (element == Element.Dark)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
		}
		// A debuff wins over a buff when both were found. The icon path uses "id" for ailments and
		// "ib" for changes, followed by the enum's numeric value passed through Complete with 4.
		if (statusAilment != StatusAilment.None)
		{
			StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ZalviNixExtensions.Complete((int)statusAilment, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		}
		else if (statusChanges != StatusChanges.None)
		{
			StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ZalviNixExtensions.Complete((int)statusChanges, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		}
		else
		{
			// With no status to show, the icon object is hidden. Nothing in this class turns it,
			// SkillTypeIcon or TypeIcon back on.
			StatusIcon.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Sets up the row like SetData without isUpGrade, and also fills the damage text and tints the
	/// name base. It does not load the status icon; instead it returns a pair where [0] is 0 for
	/// none, 1 for an ailment or 2 for a status change, and [1] holds that enum's numeric value.
	/// </summary>
	public int[] SetSkillData(Battle.Skill skill, int rank)
	{
		int[] statusPair = new int[2];
		MySkillData = skill;
		_skillId = skill.SkillID;
		_rank = rank;
		_commandIndex = skill.Index;
		skillData = CacheManager.SkillMasterData[skill.SkillID.ToString()];
		if (rank > 0)
		{
			((Behaviour)ViewDetailButton).enabled = true;
		}
		else
		{
			UnReleasedObject.SetActive(value: true);
			((Behaviour)ViewDetailButton).enabled = false;
			rank = 1;
		}
		SetButtonEvent(DetailDataType.Skill);
		if (DamageText != null)
		{
			// Damage comes from _rank, which still holds the caller's rank even when the local
			// rank was reset to 1 above.
			DamageText.text = skill.GetSkillDamage(_rank).ToString();
		}
		NameText.text = skillData.name;
		SetCommandData(skill);
		// Returns {0, 0} when there are no details, after hiding all three icons.
		if (skill.Details == null)
		{
			SkillTypeIcon.gameObject.SetActive(value: false);
			TypeIcon.gameObject.SetActive(value: false);
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
			return statusPair;
		}
		AtkElement attackElement = AtkElement.Slash;
		Element element = Element.None;
		StatusAilment statusAilment = StatusAilment.None;
		StatusChanges statusChanges = StatusChanges.None;
		foreach (BattleSkillDetail detail in skill.Details)
		{
			if (attackElement == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
			{
				attackElement = detail.AtkElement;
			}
			if (element == Element.None && detail.Element != Element.None)
			{
				element = detail.Element;
			}
			if (statusAilment == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
			{
				statusAilment = detail.StatusAilment;
			}
			if (statusChanges == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
			{
				statusChanges = detail.StatusChange;
			}
		}
		if (attackElement == AtkElement.Slash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
		}
		else if (attackElement == AtkElement.Smash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
		}
		else if (attackElement == AtkElement.Shot)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
		}
		else if (attackElement == AtkElement.Magic)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
		}
		if (element == Element.None)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
			// Each element branch sets the element sprite and a matching color for the name base.
			SkillNameBase.color = new Color32(80, 80, 80, byte.MaxValue);
		}
		if (element == Element.Fire)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
			SkillNameBase.color = new Color32(byte.MaxValue, 28, 0, byte.MaxValue);
		}
		if (element == Element.Water)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
			SkillNameBase.color = new Color32(59, 133, 133, byte.MaxValue);
		}
		if (element == Element.Earth)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
			SkillNameBase.color = new Color32(0, 237, 67, byte.MaxValue);
		}
		if (element == Element.Light)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
			SkillNameBase.color = new Color32(byte.MaxValue, 216, 80, byte.MaxValue);
		}
		if (element == Element.Dark)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
			SkillNameBase.color = new Color32(187, 80, byte.MaxValue, byte.MaxValue);
		}
		// Uses the same debuff-before-buff precedence as SetData. For example, if both an ailment
		// and a buff were found, the result is {1, ailment value}.
		if (statusAilment != StatusAilment.None)
		{
			statusPair[0] = 1;
			statusPair[1] = (int)statusAilment;
		}
		else if (statusChanges != StatusChanges.None)
		{
			statusPair[0] = 2;
			statusPair[1] = (int)statusChanges;
		}
		else
		{
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
		}
		return statusPair;
	}

	/// <summary>
	/// Sets only the identity fields, name and command icons for the upgrade screen. It leaves the
	/// detail button, unreleased overlay and type icons untouched; SkillUpGradeStatus fills the
	/// icons.
	/// </summary>
	public void SkillUpGradeDetail(Battle.Skill skill, int rank)
	{
		MySkillData = skill;
		_skillId = skill.SkillID;
		_rank = rank;
		_commandIndex = skill.Index;
		skillData = CacheManager.SkillMasterData[skill.SkillID.ToString()];
		NameText.text = skillData.name;
		SetCommandData(skill);
	}

	/// <summary>
	/// Picks attack type, element, debuff and buff the same first-match way as SetData. It stores
	/// them as CtrlData's Prev values before setting the sprites and loading the status icon.
	/// </summary>
	public void SkillUpGradeStatus(Battle.Skill skill)
	{
		if (skill.Details == null)
		{
			SkillTypeIcon.gameObject.SetActive(value: false);
			TypeIcon.gameObject.SetActive(value: false);
			StatusIcon.gameObject.SetActive(value: false);
			return;
		}
		AtkElement atkElement = AtkElement.Slash;
		Element element = Element.None;
		StatusAilment statusAilment = StatusAilment.None;
		StatusChanges statusChanges = StatusChanges.None;
		foreach (BattleSkillDetail detail in skill.Details)
		{
			if (atkElement == AtkElement.Slash && detail.AtkElement != 0)
			{
				atkElement = detail.AtkElement;
			}
			if (element == Element.None && detail.Element != Element.None)
			{
				element = detail.Element;
			}
			if (statusAilment == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
			{
				statusAilment = detail.StatusAilment;
			}
			if (statusChanges == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
			{
				statusChanges = detail.StatusChange;
			}
		}
		// These Prev values pair with the Current values SetData writes when isUpGrade is true.
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.PrevAttackElement = atkElement;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.PrevElement = element;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.PrevStatusAilment = statusAilment;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.PrevStatusChange = statusChanges;
		if (atkElement == AtkElement.Slash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
		}
		else if (atkElement == AtkElement.Smash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
		}
		else if (atkElement == AtkElement.Shot)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
		}
		else if (atkElement == AtkElement.Magic)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
		}
		if (element == Element.None)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
		}
		if (element == Element.Fire)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
		}
		if (element == Element.Water)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
		}
		if (element == Element.Earth)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
		}
		if (element == Element.Light)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
		}
		if (element == Element.Dark)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
		}
		if (statusAilment != StatusAilment.None)
		{
			StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ZalviNixExtensions.Complete((int)statusAilment, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		}
		else if (statusChanges != StatusChanges.None)
		{
			StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ZalviNixExtensions.Complete((int)statusChanges, 4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
		}
		else
		{
			StatusIcon.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Forwards the values in the order rank, maxRank, which is the reverse of this method's
	/// parameter order.
	/// </summary>
	public void SetSkillRank(int maxRank, int rank)
	{
		if (Rank != null)
		{
			Rank.SetSkillRank(rank, maxRank);
		}
	}

	/// <summary>
	/// Shows the upgrade hint balloon only when every condition holds: not in the skill upgrade
	/// tutorial, the balloon exists, the rank is below max, UnitDetailDataV2 allows an upgrade of
	/// base_id at this rank, neither lock flag is set, the unit-skill balloon preference is on and
	/// IsMyUnit is true. During the tutorial, or with no balloon, its state is left as it was.
	/// </summary>
	public void SetBalloon(int rank, bool isLock, bool isLevelLock, bool isSkillRankMax, bool IsMyUnit)
	{
		if (!Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto && InfoBalloon != null)
		{
			bool canUpgrade = !isSkillRankMax && Singleton<UnitDetailDataV2>.Instance.isUpgradeEnable(skillData.base_id, rank);
			bool isUnitSkill = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
			InfoBalloon.SetActive(canUpgrade && !isLock && !isLevelLock && !isSkillRankMax && isUnitSkill && IsMyUnit);
		}
	}

	/// <summary>
	/// Builds an ultimate as a Battle.Skill, taking its root from OugiMasterData and one detail per
	/// OugiAtkMasterData entry. It then fills the row like SetSkillData but with no command
	/// sequence, level text, rank view or balloon, and returns the same status pair.
	/// </summary>
	public int[] SetUltData(int ultId)
	{
		int[] statusPair = new int[2];
		Battle.Skill ult = new Battle.Skill();
		ult.SkillID = ultId;
		ult.Root = new BattleSkillParams(CacheManager.OugiMasterData[ult.SkillID.ToString()]);
		ult.Details = new System.Collections.Generic.List<BattleSkillDetail>();
		System.Collections.Generic.Dictionary<string, OugiAtkDataModel> dictionary = CacheManager.OugiAtkMasterData[ult.SkillID.ToString()];
		// Detail order follows the enumeration of the dictionary's values, and that order decides
		// which detail wins each first-match pick below.
		foreach (OugiAtkDataModel value in dictionary.Values)
		{
			ult.Details.Add(new BattleSkillDetail(value));
		}
		// Stored for the Ult click handler, which reads it at click time.
		_ultId = ult.SkillID;
		NameText.text = ult.Root.Name;
		LevelText.text = string.Empty;
		if (DamageText != null)
		{
			DamageText.text = ult.GetSkillDamage(-1).ToString();
		}
		// An ult shows a single prefab-4 icon in the first slot, and no arrows are switched on.
		CreateCommandIcon(4, CommandPrace[0].transform);
		SetButtonEvent(DetailDataType.Ult);
		if (Rank != null)
		{
			Rank.gameObject.SetActive(value: false);
		}
		if (InfoBalloon != null)
		{
			InfoBalloon.SetActive(value: false);
		}
		if (ult.Details == null)
		{
			SkillTypeIcon.gameObject.SetActive(value: false);
			TypeIcon.gameObject.SetActive(value: false);
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
			return statusPair;
		}
		AtkElement attackElement = AtkElement.Slash;
		Element element = Element.None;
		StatusAilment statusAilment = StatusAilment.None;
		StatusChanges statusChanges = StatusChanges.None;
		foreach (BattleSkillDetail detail in ult.Details)
		{
			if (attackElement == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
			{
				attackElement = detail.AtkElement;
			}
			if (element == Element.None && detail.Element != Element.None)
			{
				element = detail.Element;
			}
			if (statusAilment == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
			{
				statusAilment = detail.StatusAilment;
			}
			if (statusChanges == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
			{
				statusChanges = detail.StatusChange;
			}
		}
		Sprite typeSprite;
		Sprite elementSprite;
		if (attackElement == AtkElement.Slash)
		{
			Image skillTypeIcon = SkillTypeIcon;
			typeSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
			SkillTypeIcon.sprite = typeSprite;
			skillTypeIcon.sprite = typeSprite;
		}
		else if (attackElement == AtkElement.Smash)
		{
			Image skillTypeIcon2 = SkillTypeIcon;
			typeSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
			SkillTypeIcon.sprite = typeSprite;
			skillTypeIcon2.sprite = typeSprite;
		}
		else if (attackElement == AtkElement.Shot)
		{
			Image skillTypeIcon3 = SkillTypeIcon;
			typeSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
			SkillTypeIcon.sprite = typeSprite;
			skillTypeIcon3.sprite = typeSprite;
		}
		else if (attackElement == AtkElement.Magic)
		{
			Image skillTypeIcon4 = SkillTypeIcon;
			typeSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
			SkillTypeIcon.sprite = typeSprite;
			skillTypeIcon4.sprite = typeSprite;
		}
		if (element == Element.None)
		{
			Image typeIcon = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
			TypeIcon.sprite = elementSprite;
			typeIcon.sprite = elementSprite;
			SkillNameBase.color = new Color32(80, 80, 80, byte.MaxValue);
		}
		if (element == Element.Fire)
		{
			Image typeIcon2 = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
			TypeIcon.sprite = elementSprite;
			typeIcon2.sprite = elementSprite;
			SkillNameBase.color = new Color32(byte.MaxValue, 28, 0, byte.MaxValue);
		}
		if (element == Element.Water)
		{
			Image typeIcon3 = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
			TypeIcon.sprite = elementSprite;
			typeIcon3.sprite = elementSprite;
			SkillNameBase.color = new Color32(59, 133, 133, byte.MaxValue);
		}
		if (element == Element.Earth)
		{
			Image typeIcon4 = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
			TypeIcon.sprite = elementSprite;
			typeIcon4.sprite = elementSprite;
			SkillNameBase.color = new Color32(0, 237, 67, byte.MaxValue);
		}
		if (element == Element.Light)
		{
			Image typeIcon5 = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
			TypeIcon.sprite = elementSprite;
			typeIcon5.sprite = elementSprite;
			SkillNameBase.color = new Color32(byte.MaxValue, 216, 80, byte.MaxValue);
		}
		if (element == Element.Dark)
		{
			Image typeIcon6 = TypeIcon;
			elementSprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
			TypeIcon.sprite = elementSprite;
			typeIcon6.sprite = elementSprite;
			SkillNameBase.color = new Color32(187, 80, byte.MaxValue, byte.MaxValue);
		}
		if (statusAilment != StatusAilment.None)
		{
			statusPair[0] = 1;
			statusPair[1] = (int)statusAilment;
		}
		else if (statusChanges != StatusChanges.None)
		{
			statusPair[0] = 2;
			statusPair[1] = (int)statusChanges;
		}
		else
		{
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
		}
		return statusPair;
	}

	/// <summary>
	/// Fills a job action row from a ready-made skill: name from Root, empty level text, damage box
	/// hidden, prefab 3 in the first slot and a JobAction detail button. Unlike the skill setters
	/// it stores no IDs, since the JobAction handler takes no arguments. Returns the same status
	/// pair as SetSkillData.
	/// </summary>
	public int[] SetJobActionData(Battle.Skill skills)
	{
		int[] statusPair = new int[2];
		NameText.text = skills.Root.Name;
		LevelText.text = string.Empty;
		if (DamageText != null)
		{
			// Hides the damage text's parent object rather than only the text.
			DamageText.transform.parent.gameObject.SetActive(value: false);
		}
		CreateCommandIcon(3, CommandPrace[0].transform);
		SetButtonEvent(DetailDataType.JobAction);
		if (Rank != null)
		{
			Rank.gameObject.SetActive(value: false);
		}
		if (InfoBalloon != null)
		{
			InfoBalloon.SetActive(value: false);
		}
		if (skills.Details == null)
		{
			SkillTypeIcon.gameObject.SetActive(value: false);
			TypeIcon.gameObject.SetActive(value: false);
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
			return statusPair;
		}
		AtkElement attackElement = AtkElement.Slash;
		Element element = Element.None;
		StatusAilment statusAilment = StatusAilment.None;
		StatusChanges statusChanges = StatusChanges.None;
		foreach (BattleSkillDetail detail in skills.Details)
		{
			if (attackElement == AtkElement.Slash && detail.AtkElement != AtkElement.Slash)
			{
				attackElement = detail.AtkElement;
			}
			if (element == Element.None && detail.Element != Element.None)
			{
				element = detail.Element;
			}
			if (statusAilment == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment))
			{
				statusAilment = detail.StatusAilment;
			}
			if (statusChanges == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange))
			{
				statusChanges = detail.StatusChange;
			}
		}
		if (attackElement == AtkElement.Slash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[0];
		}
		else if (attackElement == AtkElement.Smash)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[1];
		}
		else if (attackElement == AtkElement.Shot)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[2];
		}
		else if (attackElement == AtkElement.Magic)
		{
			SkillTypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.TypeSprite[3];
		}
		if (element == Element.None)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[0];
			SkillNameBase.color = new Color32(80, 80, 80, byte.MaxValue);
		}
		if (element == Element.Fire)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[1];
			SkillNameBase.color = new Color32(byte.MaxValue, 28, 0, byte.MaxValue);
		}
		if (element == Element.Water)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[2];
			SkillNameBase.color = new Color32(59, 133, 133, byte.MaxValue);
		}
		if (element == Element.Earth)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[3];
			SkillNameBase.color = new Color32(0, 237, 67, byte.MaxValue);
		}
		if (element == Element.Light)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[4];
			SkillNameBase.color = new Color32(byte.MaxValue, 216, 80, byte.MaxValue);
		}
		if (element == Element.Dark)
		{
			TypeIcon.sprite = Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.ElementSprite[5];
			SkillNameBase.color = new Color32(187, 80, byte.MaxValue, byte.MaxValue);
		}
		if (statusAilment != StatusAilment.None)
		{
			statusPair[0] = 1;
			statusPair[1] = (int)statusAilment;
		}
		else if (statusChanges != StatusChanges.None)
		{
			statusPair[0] = 2;
			statusPair[1] = (int)statusChanges;
		}
		else
		{
			StatusIcon.gameObject.SetActive(value: false);
			statusPair[0] = 0;
		}
		return statusPair;
	}

	/// <summary>
	/// Instantiates the prefab at index, parents it under parent and resets its rect through
	/// GameUIManager with Vector3.one. No caller in this class keeps the returned object.
	/// </summary>
	private GameObject CreateCommandIcon(int index, Transform parent)
	{
		GameObject gameObject = Object.Instantiate(SkillCommandIcons[index]);
		gameObject.transform.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		return gameObject;
	}

	/// <summary>
	/// Lays out the command sequence slot by slot. For example, Attack, SpecialAttack, Attack puts
	/// prefab 0 in slot 0, prefab 1 in slot 1 and prefab 0 in slot 2, and turns on arrows 0 and 1.
	/// A command that is neither Attack nor SpecialAttack still uses a slot and its arrow but gets
	/// no icon. Icons are added, not replaced, so a second call on the same row stacks new icons on
	/// the old ones.
	/// </summary>
	private void SetCommandData(Battle.Skill skill)
	{
		int slot = 0;
		foreach (Command command in skill.Command)
		{
			if (slot > 0)
			{
				ArrawObjects[slot - 1].SetActive(value: true);
			}
			if (command == Command.Attack)
			{
				CreateCommandIcon(0, CommandPrace[slot].transform);
			}
			else if (command == Command.SpecialAttack)
			{
				CreateCommandIcon(1, CommandPrace[slot].transform);
			}
			slot++;
		}
	}

	/// <summary>
	/// Subscribes a click handler for the given type. Clicks are ignored while two or more touches
	/// are down or Escape is held. First().Repeat() resubscribes after each accepted click, so
	/// every accepted click fires the handler once. Each call adds another subscription to the same
	/// button, and none is disposed here.
	/// </summary>
	public void SetButtonEvent(DetailDataType type)
	{
		switch (type)
		{
		case DetailDataType.Ult:
			((UnityEvent)ViewDetailButton.OnClick).AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(delegate
			{
				UltDetailEvent(_ultId);
			});
			break;
		case DetailDataType.JobAction:
			((UnityEvent)ViewDetailButton.OnClick).AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(delegate
			{
				JobActionDetailEvent();
			});
			break;
		case DetailDataType.Skill:
			((UnityEvent)ViewDetailButton.OnClick).AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(delegate
			{
				// During the skill upgrade tutorial, the button's Interactible is turned off
				// before the event is raised.
				if (Singleton<UnitDetailDataV2>.Instance.isSkillUpGradeTuto)
				{
					ViewDetailButton.Interactible = false;
				}
				// These fields are read at click time, so they reflect the most recent SetData,
				// SetSkillData or SkillUpGradeDetail call.
				DetailEvent(_skillId, _rank, _commandIndex, MySkillData);
			});
			break;
		}
	}

	/// <summary>
	/// Writes the given level as text into the unreleased overlay's label.
	/// </summary>
	public void SetUnlockLevel(int level)
	{
		UnReleasedText.text = level.ToString();
	}
}
