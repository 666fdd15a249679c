/*
 * Runs one skill icon on a skill-upgrade board. Start gives every icon image one shared material
 * kept on MemoryCleanManager, then wires the tap stream. The board calls the setters to pick a
 * connector line, show the locked state and set the checkmarks. A tap that passes the filters
 * plays a sound, moves the board to this icon, moves the single focus marker held by
 * SkillUpGradeControllerV3 here, then hands this skill's data to its UI and starts the open
 * animation.
 */
using Battle;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SkillIconController : MonoBehaviour
{
	public GameObject DisableLine;

	public GameObject SkillLine01;

	public GameObject SkillLine02;

	public GameObject SkillLine03;

	public GameObject SkillLine04;

	public GameObject SkillLine05;

	public GameObject SkillLine06;

	public GameObject SkillLine07;

	public bool isLine;

	public List<GameObject> SkillLineObjectList = new List<GameObject>();

	public GameObject Focus;

	public GameObject DisableIcon;

	public GameObject Info;

	public GameObject LvCheckmark;

	public GameObject ItemCheckmark;

	public Text LvText;

	public int SkillIconSpriteIndex;

	public int LineReleaseRank;

	public int CurrentRank;

	public int CommandIndex;

	public int CommandIndexSkillRank;

	public int SkillIndex;

	public int MaxRank;

	public Skill CurrentSkill;

	public LimitingDistanceClick LimitClick;

	public Image SkillIcon;
	/// <summary>
	/// Set once the tutorial tap has been taken, so this icon takes no further taps while the
	/// tutorial runs.
	/// </summary>
	private bool isTutorialTap;

	private void Start()
	{
		// The first icon to start copies the material of whichever image it has, in the order
		// SkillIcon, Focus, DisableIcon; later icons reuse that copy.
		if (SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat == null)
		{
			if (SkillIcon != null)
			{
				SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat = new Material(SkillIcon.material);
			}
			else if (Focus != null)
			{
				SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat = new Material(Focus.GetComponent<Image>().material);
			}
			else if (DisableIcon != null)
			{
				SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat = new Material(DisableIcon.GetComponent<Image>().material);
			}
		}
		if (SkillIcon != null)
		{
			SkillIcon.material = SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat;
		}
		if (Focus != null)
		{
			Focus.GetComponent<Image>().material = SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat;
		}
		if (DisableIcon != null)
		{
			DisableIcon.GetComponent<Image>().material = SingletonMonoBehaviour<MemoryCleanManager>.Instance.SkillMat;
		}
		if (LimitClick == null)
		{
			return;
		}
		if (LimitClick.OnClick == null)
		{
			LimitClick.OnClick = new LimitingDistanceClick.LimitClick();
		}
		// Taps with two or more touches, or while Escape is held, or that the tutorial rejects are
		// dropped; First then Repeat takes one tap at a time and subscribes again after it.
		LimitClick.OnClick.AsObservable()
			.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && CheckTutorial())
			.First()
			.Repeat()
			.Subscribe(delegate
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				// The board is moved to this icon's position before the focus and panel data
				// change.
				Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.PointPosition = base.transform.position;
				Singleton<SkillUpGradeControllerV3>.Instance.MoveBoard();
				SetFocusIcon();
				Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.SetData(CurrentSkill.SkillID, CurrentRank, CommandIndexSkillRank, MaxRank, CurrentSkill, false, SkillIndex);
				StartCoroutine(Singleton<SkillUpGradeControllerV3>.Instance.CtrlUI.OpenAnimation(CommandIndexSkillRank, CurrentRank));
			});
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Outside the tutorial every tap passes; in it only the icon with CommandIndex 0 and
	/// CommandIndexSkillRank 2 passes, once, and removing the cursor goes with that tap.
	/// </summary>
	private bool CheckTutorial()
	{
		if (!Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isTutorial)
		{
			return true;
		}
		if (CommandIndex == 0 && CommandIndexSkillRank == 2 && !isTutorialTap)
		{
			Singleton<UnitMainV2Instance>.Instance.DestroyTutorialCursol();
			isTutorialTap = true;
			return true;
		}
		return false;
	}

	public void SetDefaultLine(int currentRank)
	{
		if (currentRank == 0)
		{
			DisableLine.SetActive(true);
		}
	}

	/// <summary>
	/// Exactly one line shows after InitLine. Example with LineReleaseRank 3 and maxRank 5:
	/// currentRank 2 shows SkillLine01 or 06, currentRank 3 or more shows 02 or 07, currentRank 1
	/// shows 05. If maxRank is below currentRank + 1, the first case fails and 05 shows.
	/// </summary>
	public void SetAtkLine(int currentRank, int maxRank, int skill_index)
	{
		InitLine();
		if (LineReleaseRank == currentRank + 1 && maxRank >= currentRank + 1)
		{
			if (skill_index == 0)
			{
				SkillLine01.SetActive(true);
			}
			else
			{
				SkillLine06.SetActive(true);
			}
		}
		else if (LineReleaseRank <= currentRank)
		{
			if (skill_index == 0)
			{
				SkillLine02.SetActive(true);
			}
			else
			{
				SkillLine07.SetActive(true);
			}
		}
		else
		{
			SkillLine05.SetActive(true);
		}
	}

	/// <summary>
	/// Same rules as SetAtkLine, but skill_index 0 uses SkillLine03 and SkillLine04.
	/// </summary>
	public void SetSpAtkLine(int currentRank, int maxRank, int skill_index)
	{
		InitLine();
		if (LineReleaseRank == currentRank + 1 && maxRank >= currentRank + 1)
		{
			if (skill_index == 0)
			{
				SkillLine03.SetActive(true);
			}
			else
			{
				SkillLine06.SetActive(true);
			}
		}
		else if (LineReleaseRank <= currentRank)
		{
			if (skill_index == 0)
			{
				SkillLine04.SetActive(true);
			}
			else
			{
				SkillLine07.SetActive(true);
			}
		}
		else
		{
			SkillLine05.SetActive(true);
		}
	}

	private void InitLine()
	{
		SkillLine01.SetActive(false);
		SkillLine02.SetActive(false);
		SkillLine03.SetActive(false);
		SkillLine04.SetActive(false);
		SkillLine05.SetActive(false);
		SkillLine06.SetActive(false);
		SkillLine07.SetActive(false);
	}

	/// <summary>
	/// Rank 0 marks the icon locked with CommandIndexSkillRank 0 and shows the level label, for
	/// example lv 10 gives "Lv10" and the rest of the text; any other rank sets 1 and leaves
	/// DisableIcon as it is.
	/// </summary>
	public void SetDefaultIcon(int currentRank, int lv)
	{
		if (currentRank != 0)
		{
			CommandIndexSkillRank = 1;
			return;
		}
		CommandIndexSkillRank = 0;
		DisableIcon.SetActive(true);
		LvText.text = "Lv" + lv + "で\n開放";
	}

	public void SetNotOpenIcon(bool isLv, bool isMat)
	{
		if (LvCheckmark != null)
		{
			LvCheckmark.SetActive(isLv);
		}
		if (ItemCheckmark != null)
		{
			ItemCheckmark.SetActive(isMat);
		}
	}

	/// <summary>
	/// Hides the focus held by the controller, then stores and shows this one, so only one focus is
	/// visible at a time.
	/// </summary>
	private void SetFocusIcon()
	{
		if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.CurrentFocus != null)
		{
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.CurrentFocus.SetActive(false);
		}
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.CurrentFocus = Focus;
		if (Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.CurrentFocus != null)
		{
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.CurrentFocus.SetActive(true);
		}
	}

	public void CheckSkillUpdate()
	{
		// isLv is true when the needed level is above the unit's level; it is passed negated, so
		// LvCheckmark shows once the level is reached.
		bool isLv = Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.GetNeedLevel(CommandIndex, CurrentRank) > Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.UnitData.level;
		bool isMaxRank = MaxRank <= CurrentRank;
		// At max rank the material check is skipped, so ItemCheckmark is hidden.
		bool isMat = (!isMaxRank && Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isUpgradeEnable(CacheManager.SkillMasterData[CurrentSkill.SkillID.ToString()].base_id, CurrentRank));
		SetNotOpenIcon(!isLv, isMat);
	}
}
