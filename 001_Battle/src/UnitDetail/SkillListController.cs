/*
 * Builds the scrollable skill list of a unit detail screen from cached master data and the unit's
 * per-slot ranks held by unitSkillController. Each enable runs SetSkillId, GetSkillData and
 * CreateSkillList in that order: the rank list must be set before rows index it, and the command
 * lists must be filled before rows are made. The list holds one ult row and one job action row,
 * then the normal and special attack rows, each instantiated from the shared row prefab. The
 * content's starting y is saved so shortcut buttons can jump to areas and OnDisable can scroll
 * back; OnDisable also destroys every row and empties the lists.
 */
using System;
using System.Collections.Generic;
using Battle;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnitDetail
{
	public class SkillListController : MonoBehaviour
	{
		public GameObject SkillListObject;

		public GameObject ContentsObject;

		public GameObject AreaUltObject;

		public GameObject AreaJobSpObject;

		public GameObject AreaAtkObject;

		public GameObject AreaSpAtkObject;

		public GameObject[] AreaMainObject;

		public GameObject[] ListAreaFocusPoint;

		public GameObject[] ChangeSkillArea;

		public Button KariButton;

		public Button[] ShortCutButtons;

		public UIAssetLoadController UnitImage;

		public UIAssetLoadController jobIcon;

		public Text UnitName;

		[SerializeField]
		private UnitSkillController unitSkillController;

		/// <summary>
		/// Rank per command slot, indexed by Skill.Index; a rank of 0 or less marks a slot that is
		/// not unlocked yet.
		/// </summary>
		private List<int> skillRankList = new List<int>();

		/// <summary>
		/// Content y captured on enable; MoveFocusPositioin measures from it and OnDisable restores
		/// it.
		/// </summary>
		private float contentsPosY;

		/// <summary>
		/// Skills whose last command is not SpecialAttack, in ascending Index order.
		/// </summary>
		private List<Skill> AttackCommand = new List<Skill>();

		/// <summary>
		/// Skills whose last command is SpecialAttack, in ascending Index order.
		/// </summary>
		private List<Skill> SpAttackCommand = new List<Skill>();

		/// <summary>
		/// Every row object made by CreateSkillList, kept so ResetSkillData can destroy them.
		/// </summary>
		private List<GameObject> skillList = new List<GameObject>();

		private void Start()
		{
			SetButtonEvent();
		}

		private void Update()
		{
		}

		private void OnEnable()
		{
			SetSkillId(unitSkillController.userUnit.unitDM.id);
			GetSkillData();
			unitSkillController.SetUltDetaliData(unitSkillController.userUnit.unitDM.ougi_id);
			CreateSkillList();
			// Captured each enable; because OnDisable puts the content back here, the next enable
			// reads the same start position.
			contentsPosY = ContentsObject.GetComponent<RectTransform>().localPosition.y;

			UnitImage.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;
			UnitAssetPath unitPath = new UnitAssetPath((int)unitSkillController.userUnit.unit_id, 0);
			UnitImage.LoadWithAlpha(GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitPath), GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitPath));

			// D4 pads the job id to four digits, e.g. job 7 gives jo0007_mini_tex.
			string jobIconPath = $"/Image/icon/job_mini/jo{unitSkillController.userUnit.unitDM.job_id:D4}_mini_tex";

			jobIcon.Load(jobIconPath, false, true);

			UnitName.text = unitSkillController.userUnit.unitDM.name;
		}

		private void OnDisable()
		{
			RectTransform component = ContentsObject.GetComponent<RectTransform>();
			component.localPosition = new Vector3(component.localPosition.x, contentsPosY);
			ResetSkillData();
		}

		/// <summary>
		/// Rebuilds the rows without the image, name and ult detail setup that OnEnable does. It
		/// appends to the command lists and to skillList, so a rebuild needs ResetSkillData first
		/// to avoid duplicate rows.
		/// </summary>
		public void SetSkillData()
		{
			SetSkillId(unitSkillController.userUnit.unitDM.id);
			GetSkillData();
			CreateSkillList();
		}

		public void ResetSkillData()
		{
			AttackCommand.Clear();
			SpAttackCommand.Clear();
			foreach (GameObject row in skillList)
			{
				UnityEngine.Object.Destroy(row);
			}
			skillList.Clear();
		}

		public void SetSkillId(int unitId)
		{
			// Assigns the unit's own List reference, so later changes to that list show on the
			// next rebuild.
			skillRankList = unitSkillController.userUnit.commandList;
		}

		private void SetButtonEvent()
		{
			// Buttons 0 to 3 jump to focus points 0 to 3, so both arrays need at least four
			// entries.
			ShortCutButtons[0].OnClickAsObservable().Subscribe(delegate
			{
				MoveFocusPositioin(0);
			});
			ShortCutButtons[1].OnClickAsObservable().Subscribe(delegate
			{
				MoveFocusPositioin(1);
			});
			ShortCutButtons[2].OnClickAsObservable().Subscribe(delegate
			{
				MoveFocusPositioin(2);
			});
			ShortCutButtons[3].OnClickAsObservable().Subscribe(delegate
			{
				MoveFocusPositioin(3);
			});
		}

		private void CreateDetailPopup()
		{
			GameObject detailPopup = UnityEngine.Object.Instantiate(unitSkillController.SkillDetailPopupPrefab);
			detailPopup.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
			RectTransform component = detailPopup.GetComponent<RectTransform>();
			component.localPosition = Vector3.zero;
			component.localScale = Vector3.one;
		}

		public void PushBackButtonProcess()
		{
		}

		private void MoveFocusPositioin(int index)
		{
			RectTransform component = ContentsObject.GetComponent<RectTransform>();
			float y = ListAreaFocusPoint[index].GetComponent<RectTransform>().localPosition.y;
			// The new y works out to contentsPosY minus the focus point's y, whatever the current
			// scroll is. Example: contentsPosY 100 and a focus point at y -400 give y 500, which
			// puts that point where the content origin sat at the start.
			component.localPosition = new Vector3(component.localPosition.x, component.localPosition.y - (component.localPosition.y - contentsPosY + y));
			// Stopping the ScrollRect keeps inertia from carrying the content past the jump
			// target.
			ContentsObject.transform.parent.GetComponent<ScrollRect>().StopMovement();
		}

		private void GetSkillData()
		{
			List<Skill> skills = GetSkills(unitSkillController.userUnit.unitDM.id);
			foreach (Skill item in skills)
			{
				bool isSpecialAttack = false;
				// Only the last command in the skill's sequence decides which list the skill
				// joins.
				if (item.Command[item.Command.Count - 1] == Command.SpecialAttack)
				{
					isSpecialAttack = true;
				}
				else
				{
					isSpecialAttack = false;
				}
				if (isSpecialAttack)
				{
					SpAttackCommand.Add(item);
				}
				else
				{
					AttackCommand.Add(item);
				}
			}
		}

		private void CreateSkillList()
		{
            // The ult row and the job action row are built first, whatever the attack lists hold.
            GameObject gameObject = CreateSkillListBase(AreaUltObject.transform);
            skillList.Add(gameObject);
            SkillListBaseController ultRow = gameObject.GetComponent<SkillListBaseController>();
            ultRow.SetUltData(unitSkillController.userUnit.unitDM.ougi_id);
            ultRow.UltDetailEvent = unitSkillController.SetUltDetaliData;
            gameObject = CreateSkillListBase(AreaJobSpObject.transform);
            skillList.Add(gameObject);
            SkillListBaseController jobActionRow = gameObject.GetComponent<SkillListBaseController>();
            // Uses the job skill at index 0 for the unit's job; the row shows only its root name.
            Skill jobSkill = JobSkillDataModel.GetJobSkill((Job)unitSkillController.userUnit.unitDM.job_id, 0);
            jobActionRow.SetJobActionData(jobSkill.Root.Name);
            jobActionRow.JobActionDetailEvent = unitSkillController.SetJobActionDetaliData;
            foreach (Skill item in AttackCommand)
            {
                gameObject = CreateSkillListBase(AreaAtkObject.transform);
                skillList.Add(gameObject);
                SkillListBaseController skillRow = gameObject.GetComponent<SkillListBaseController>();
                // A rank of 0 or less means the slot is still locked, so the row also shows the
                // level at which it unlocks.
                bool isLocked = skillRankList[item.Index] <= 0;
                if (isLocked)
                {
                    skillRow.SetUnlockLevel(unitSkillController.GetSkillUnlockLv(item.Index));
                }
                skillRow.SetData(item, skillRankList[item.Index]);
                // lockType is true when the level needed to pass the current rank exceeds the
                // unit's level; GetNeedLevel returns 0 when no row allows a higher rank, which
                // makes lockType false. maxType is true when the rank is already at or above the
                // slot's max.
                bool lockType = GetNeedLevel(item.Index, skillRankList[item.Index]) > unitSkillController.userUnit.level;
                bool maxType = unitSkillController.GetSkillMaxRank(item.Index) <= skillRankList[item.Index];
                skillRow.SetBalloon(skillRankList[item.Index], isLocked, lockType, maxType, unitSkillController.GetIsMulti());
                skillRow.SetSkillRank(unitSkillController.GetSkillMaxRank(item.Index), skillRankList[item.Index]);
                skillRow.DetailEvent = unitSkillController.SetDetaliData;
            }
            // Same row setup as the normal attacks, placed under the special attack area.
            foreach (Skill spSkill in SpAttackCommand)
            {
                gameObject = CreateSkillListBase(AreaSpAtkObject.transform);
                skillList.Add(gameObject);
                SkillListBaseController skillRow = gameObject.GetComponent<SkillListBaseController>();
                bool isLocked = skillRankList[spSkill.Index] <= 0;
                if (skillRankList[spSkill.Index] <= 0)
                {
                    skillRow.SetUnlockLevel(unitSkillController.GetSkillUnlockLv(spSkill.Index));
                }
                skillRow.SetData(spSkill, skillRankList[spSkill.Index]);
                bool lockType = GetNeedLevel(spSkill.Index, skillRankList[spSkill.Index]) > unitSkillController.userUnit.level;
                bool maxType = unitSkillController.GetSkillMaxRank(spSkill.Index) <= skillRankList[spSkill.Index];
                skillRow.SetBalloon(skillRankList[spSkill.Index], isLocked, lockType, maxType, unitSkillController.GetIsMulti());
                skillRow.SetSkillRank(unitSkillController.GetSkillMaxRank(spSkill.Index), skillRankList[spSkill.Index]);
                skillRow.DetailEvent = unitSkillController.SetDetaliData;
            }
        }

		/// <summary>
		/// Returns the unit level of the first unlock row, for the unit's rarity, whose cap for
		/// this command slot exceeds rank, scanning in the dictionary's enumeration order. Example:
		/// rank 2 with rows capping slot 0 at 1, 3 and 5 returns the level of the cap-3 row. Slots
		/// outside 0 to 6 never match, and no match returns 0.
		/// </summary>
		private int GetNeedLevel(int commandIndex, int rank)
		{
			Dictionary<string, UnitUnlockDataModel> unlockRows = CacheManager.UnitUnlockMasterData[unitSkillController.userUnit.unitDM.rarity.ToString()];
			UnitUnlockDataModel unitUnlockDataModel = null;
			foreach (UnitUnlockDataModel value in unlockRows.Values)
			{
				bool capAboveRank = false;
				switch (commandIndex)
				{
				case 0:
					if (value.command01 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 1:
					if (value.command02 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 2:
					if (value.command03 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 3:
					if (value.command04 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 4:
					if (value.command05 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 5:
					if (value.command06 > rank)
					{
						capAboveRank = true;
					}
					break;
				case 6:
					if (value.command07 > rank)
					{
						capAboveRank = true;
					}
					break;
				}
				if (capAboveRank)
				{
					unitUnlockDataModel = value;
					break;
				}
			}
			if (unitUnlockDataModel == null)
			{
				return 0;
			}
			return unitUnlockDataModel.lv;
		}

		private GameObject CreateSkillListBase(Transform parent)
		{
			GameObject skillListBase = UnityEngine.Object.Instantiate(unitSkillController.skillListBasePrefab);
			skillListBase.transform.SetParent(parent);
			RectTransform component = skillListBase.GetComponent<RectTransform>();
			component.localPosition = Vector3.zero;
			component.localScale = Vector3.one;
			return skillListBase;
		}

		/// <summary>
		/// Builds one Skill per id from GetSkillIDList, skipping id 0. Each Skill gets its base
		/// params, attack detail rows when SkillAtkMasterData has the id, its command sequence and
		/// Index from SetCommand, and its rank. The result is sorted by Index ascending, e.g.
		/// indices 2, 0, 1 become 0, 1, 2.
		/// </summary>
		private List<Skill> GetSkills(int unitID)
		{
			List<Skill> skills = new List<Skill>();
			Dictionary<string, UnitCommandDataModel> commandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];
			foreach (int skillID in GetSkillIDList(unitID))
			{
				if (skillID == 0)
				{
					continue;
				}
				Skill skill = new Skill();
				skill.SkillID = skillID;
				skill.SkillBaseID = CacheManager.SkillMasterData[skillID.ToString()].base_id;
				skill.Root = new BattleSkillParams(CacheManager.SkillBaseMasterData[skill.SkillBaseID.ToString()], skillID);
				skill.Details = new List<BattleSkillDetail>();
				if (CacheManager.SkillAtkMasterData.ContainsKey(skillID.ToString()))
				{
					Dictionary<string, SkillAtkDataModel> skillAtkRows = CacheManager.SkillAtkMasterData[skillID.ToString()];
					foreach (SkillAtkDataModel value in skillAtkRows.Values)
					{
						skill.Details.Add(new BattleSkillDetail(value));
					}
				}
				SetCommand(skill, commandMaster);
				skill.SkillRank = unitID.GetSkillRank(skill.SkillBaseID);
				skill.SubRole = skill.Root.SubRole;
				skills.Add(skill);
			}
			skills.Sort((Skill s1, Skill s2) => s1.Index - s2.Index);
			return skills;
		}

		/// <summary>
		/// Takes the first command row whose skill_id equals the skill's base id; that row supplies
		/// both the command sequence and the slot Index.
		/// </summary>
		private void SetCommand(Skill skill, Dictionary<string, UnitCommandDataModel> commandMaster)
		{
			skill.Command = new List<Command>();
			string[] commandArgs = null;
			foreach (UnitCommandDataModel value in commandMaster.Values) {
                if (value.skill_id == skill.SkillBaseID)
                {
                    commandArgs = value.command.GetArgs();
                    skill.Index = value.index;
                    break;
                }
            }
			foreach (string s in commandArgs)
			{
				// Command enum values are one higher than the numbers stored in master data, e.g.
				// "0" becomes (Command)1. If no command row matches the skill, commandArgs stays
				// null and this loop throws.
				skill.Command.Add((Command)(s.ToInt32() + 1));
			}
		}

		/// <summary>
		/// Returns one evolved skill id per command slot, from 0 to commandMaster.Count - 1, looked
		/// up by the slot's base skill id and current rank. Rank 0 reads the rank 1 row. Example:
		/// slot 2 at rank 3 reads SkillUpgradeMasterData[base id of slot 2]["3"].skill_evolve.
		/// </summary>
		public List<int> GetSkillIDList(int unitID)
		{
			List<int> skillIDs = new List<int>();
			Dictionary<string, UnitCommandDataModel> commandMaster = CacheManager.UnitCommandMasterData[unitID.ToString()];
			List<int> commandList = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unitID).commandList;
			// commandList needs at least as many entries as commandMaster, whose keys are the slot
			// numbers written as strings.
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
	}
}
