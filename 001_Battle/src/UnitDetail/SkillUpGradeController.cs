/*
 * Drives the skill upgrade window. It shows the current and next rank of one command slot side by
 * side, asks for confirmation with the rune costs, posts the upgrade to the server, then redraws.
 * Callers set the slot with SetUpGradeData before calling CreateUpGradeWindow. The confirm popup's
 * positive button calls Transmission, whose coroutine refreshes the unit's skill data, reloads
 * this window's state from the new rank and shows a result popup; closing that popup runs Result,
 * which redraws the views. PushBackButtonProcess hides the window, destroys both views and returns
 * to the skill detail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UnitDetail
{
	public class SkillUpGradeController : MonoBehaviour
	{
		public GameObject UpGradeObject;

		[SerializeField]
		private UnitSkillController unitSkillController;

		public GameObject resultPopupObject { get; private set; }

		private GameObject beforeDetail;

		private GameObject AfterDetail;

		/// <summary>
		/// Fetched in Awake so that Start can bind the panel's confirm button to
		/// CreateRuneUsePopup.
		/// </summary>
		private SkillUpGradeObjectController SUGOC;

		private int _skillId;

		private int _rank;

		private int _commandIndex;

		private SkillDataModel skillData;

		private SkillUpgradeDataModel upGradeData;

		/// <summary>
		/// Upgrade row for _rank + 1, set by CreateDetail and read by the rune popup for its costs.
		/// </summary>
		private SkillUpgradeDataModel nextUpGradeData;

		private void Awake()
		{
			SUGOC = UpGradeObject.GetComponent<SkillUpGradeObjectController>();
		}

		private void Start()
		{
			SUGOC.SetButtonEvent(CreateRuneUsePopup);
		}

		private void Update()
		{
		}

		public void SetUpGradeData(int skillId, int rank, int commandIndex)
		{
			_skillId = skillId;
			_rank = rank;
			_commandIndex = commandIndex;
			skillData = CacheManager.SkillMasterData[skillId.ToString()];
			upGradeData = skillData.base_id.GetSkillUpgradeDataModel(rank);
		}

		public void CreateUpGradeWindow()
		{
			CreateDetail();
		}

		private void CreateDetail()
		{
			// The views are made once and reused. After PushBackButtonProcess destroys them,
			// Unity's == null is true for the destroyed objects, so the next call makes new ones.
			if (beforeDetail == null)
			{
				beforeDetail = unitSkillController.CreateUnitDetailObject(SUGOC.BeforeSkillDetail.transform);
			}
			SkillDetailObjectController beforeView = beforeDetail.GetComponent<SkillDetailObjectController>();
			int skillMaxRank = unitSkillController.GetSkillMaxRank(_commandIndex);
			beforeView.SetData(_skillId, _rank, skillMaxRank);
			if (AfterDetail == null)
			{
				AfterDetail = unitSkillController.CreateUnitDetailObject(SUGOC.AfterSkillDetail.transform);
			}
			SkillDetailObjectController afterView = AfterDetail.GetComponent<SkillDetailObjectController>();
			int needLevel = GetNeedLevel();
			// 0 means no unlock row for the unit's rarity caps this slot above _rank, so no
			// further rank can be reached. In that case _skillId moves to this rank's evolved
			// skill and the window closes through the back button instead of showing a next rank.
			if (needLevel <= 0)
			{
				skillData = CacheManager.SkillMasterData[_skillId.ToString()];
				_skillId = skillData.base_id.GetSkillUpgradeDataModel(_rank).skill_evolve;
				Singleton<BackButtonManager>.Instance.PushBackButton();
				return;
			}
			// Example: at rank 2, the after view shows the evolved skill of the rank 3 row.
			nextUpGradeData = skillData.base_id.GetSkillUpgradeDataModel(_rank + 1);
			afterView.SetData(nextUpGradeData.skill_evolve, _rank + 1, skillMaxRank);
			SUGOC.SetData(_skillId, _rank, needLevel, unitSkillController.userUnit.level);
		}

		private void CreateRuneUsePopup()
		{
			// Only one popup exists at a time; NegativeAction destroys it, after which a new one
			// can open.
			if (!(resultPopupObject != null))
			{
				resultPopupObject = UnityEngine.Object.Instantiate(unitSkillController.RuneUsePopupPrefab);
				resultPopupObject.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
				RectTransform popupRect = resultPopupObject.GetComponent<RectTransform>();
				popupRect.localPosition = Vector3.zero;
				popupRect.localScale = Vector3.one;
				popupRect.sizeDelta = Vector2.zero;
				PopupObjects popup = resultPopupObject.GetComponent<PopupObjects>();
				popup.detailText.text = "ルーンを消費してアップグレードしますか？";
				Singleton<BackButtonManager>.Instance.SetEvent(this, NegativeAction);
				popup.positiveBtn.OnClickAsObservable().Subscribe(delegate
				{
					PositiveAction();
				});
				popup.negativeBtn.OnClickAsObservable().Subscribe(delegate
				{
					Singleton<BackButtonManager>.Instance.PushBackButton();
				});
				RuneUsePopupController runeUsePopup = resultPopupObject.GetComponent<RuneUsePopupController>();
				List<string> list = new List<string>();
				// Zero rune ids are skipped; D4 pads the id, e.g. 12 gives ru0012_tex.
				if (nextUpGradeData.upgrade_rune1 != 0)
				{
					list.Add($"/Image/icon/Rune/ru{nextUpGradeData.upgrade_rune1:D4}_tex");
				}
				if (nextUpGradeData.upgrade_rune2 != 0)
				{
					list.Add($"/Image/icon/Rune/ru{nextUpGradeData.upgrade_rune2:D4}_tex");
				}
				if (nextUpGradeData.upgrade_rune3 != 0)
				{
					list.Add($"/Image/icon/Rune/ru{nextUpGradeData.upgrade_rune3:D4}_tex");
				}
				runeUsePopup.SetDataSkillUpGrade(list, SUGOC.NeedNumTexts, SUGOC.HaveNumTexts, nextUpGradeData);
			}
		}

		public void PushBackButtonProcess()
		{
			UpGradeObject.SetActive(false);
			if (beforeDetail != null)
			{
				UnityEngine.Object.Destroy(beforeDetail);
			}
			if (AfterDetail != null)
			{
				UnityEngine.Object.Destroy(AfterDetail);
			}
			// Reopens the skill detail with _skillId and _rank, which CreateDetail or the upgrade
			// may have advanced.
			unitSkillController.SetDetaliData(_skillId, _rank, _commandIndex);
		}

		/// <summary>
		/// Same lookup as SkillListController.GetNeedLevel, using this window's _commandIndex and
		/// _rank: returns the level of the first matching unlock row, or 0.
		/// </summary>
		private int GetNeedLevel()
		{
			Dictionary<string, UnitUnlockDataModel> dictionary = CacheManager.UnitUnlockMasterData[unitSkillController.userUnit.unitDM.rarity.ToString()];
			UnitUnlockDataModel unitUnlockDataModel = null;
			foreach (UnitUnlockDataModel value in dictionary.Values)
			{
				bool capAboveRank = false;
				switch (_commandIndex)
				{
				case 0:
					if (value.command01 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 1:
					if (value.command02 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 2:
					if (value.command03 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 3:
					if (value.command04 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 4:
					if (value.command05 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 5:
					if (value.command06 > _rank)
					{
						capAboveRank = true;
					}
					break;
				case 6:
					if (value.command07 > _rank)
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

		private void Transmission()
		{
			StartCoroutine(TransmissionCoroutine());
		}

		private IEnumerator TransmissionCoroutine()
		{
			// Read before the request, so the refresh afterwards uses the same unit id.
			long user_unit_id = unitSkillController.userUnit.id;
			string url = GetURL();
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(url, CreatePostData(), true, true, null, true))
			{
				while (!response.IsDone)
				{
					yield return 0;
				}
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				// Runs on success and on error alike, so the unit's data is refreshed either way;
				// only success goes on to the result popup.
				unitSkillController.UpdateSkillData(user_unit_id);
				if (response.Error == null)
				{
					// The new rank is read back from the refreshed commandList, and the evolved
					// skill for that rank becomes _skillId.
					SetUpGradeData(skillData.base_id.GetSkillUpgradeDataModel(unitSkillController.userUnit.commandList[_commandIndex]).skill_evolve, unitSkillController.userUnit.commandList[_commandIndex], _commandIndex);
					// Registering Result means that closing the OK popup through PushBackButton
					// redraws the window at the new rank.
					Singleton<BackButtonManager>.Instance.SetEvent(this, Result);
					UnitDetailPopupController.CreateOnlyOkPopup("結果", "アップグレードしました", Singleton<BackButtonManager>.Instance.PushBackButton);
				}
			}
			yield return 0;
		}

		private void Result()
		{
			StartCoroutine(ResultCoroutine());
		}

		private IEnumerator ResultCoroutine()
		{
			// Destroy takes effect at the end of the frame, so the one-frame wait lets the popup
			// go before the views are rebuilt.
			UnitDetailPopupController.DestroyOnlyOkPopup();
			yield return 0;
			CreateDetail();
		}

		private string GetURL()
		{
			string url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/skill/upgrade", null, true);
			return url;
		}

		private Dictionary<string, string> CreatePostData()
		{
			// The request carries only the unit id and the slot index as cidx; the target rank is
			// not sent.
			return new Dictionary<string, string>
			{
				{
					"user_unit_id",
					unitSkillController.userUnit.id.ToString()
				},
				{
					"cidx",
					_commandIndex.ToString()
				}
			};
		}

		private void PositiveAction()
		{
			Singleton<BackButtonManager>.Instance.PushBackButton();
			Transmission();
		}

		private void NegativeAction()
		{
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			if (resultPopupObject != null)
			{
				UnityEngine.Object.Destroy(resultPopupObject);
			}
		}

		private void PushRuneIconButtonProcess()
		{
			// The back button stays disabled while this hint popup is open and is re-enabled by
			// the popup's OK callback.
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			UnitDetailPopupController.CreateOnlyOkPopup("取得ヒント", "～～～～～～～～～～～～\n～～～～～～～～～～～～\n", delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		}
	}
}
