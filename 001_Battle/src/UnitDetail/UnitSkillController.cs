/*
 * Handles the skill part of the unit detail window. It forwards detail data to
 * SkillDetailController, switches between the skill list and the upgrade view, and answers unlock
 * questions from the rarity's unlock master rows. Its own state records List or UpGrade. It also
 * updates UnitDetailManager's state and headerNameHistory, so the manager sends back presses here
 * and the header text is restored. The list-based queries treat the master rows' enumeration order
 * as ascending level order: the last row is the cap, and adjacent rows mark unlock steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnitDetail
{
    /// <summary>
    /// ユニットスキルの専門処理クラス
    /// </summary>
    // ＋＋＋＋＋　ユニット詳細スキルパート　＋＋＋＋＋＋＋＋＋＋＋＋＋＋＋＋＋＋＋
    public class UnitSkillController : MonoBehaviour
    {
        /// <summary>
        /// スキルボタンのウインドウ
        /// </summary>
        public GameObject SkillDetailPopupPrefab;

        /// <summary>
        /// ユニットスキル詳細
        /// </summary>
        public GameObject SkillDetailPrefab;

        /// <summary>
        /// ユニットスキル覚醒
        /// </summary>
        public GameObject SkillUpGradePrefab;

        /// <summary>
        /// ルーン使用画面
        /// </summary>
        public GameObject RuneUsePopupPrefab;

        /// <summary>
        /// スキルリストのウインドウ
        /// </summary>
        public GameObject skillListBasePrefab;

        /// <summary>
        /// スキルリストのウインドウ
        /// </summary>
        [SerializeField]
        private SkillListController skillListController;

        /// <summary>
        /// スキル詳細のウインドウ
        /// </summary>
        [SerializeField]
        private SkillDetailController skillDetailController;

        /// <summary>
        /// スキル覚醒のウインドウ
        /// </summary>
        [SerializeField]
        private SkillUpGradeController skillUpGradeController;

        /// <summary>
        /// 表示中のユニット情報
        /// </summary>
        public UserUnitData userUnit;

        /// <summary>
        /// ユニット詳細の処理
        /// </summary>
        private UnitDetailManager UDM;

        /// <summary>
        /// 現在のステータス
        /// </summary>
        private UnitSkillStatus state;

        /// <summary>
        /// スキル習得か強化か
        /// </summary>
        private enum UnitSkillStatus
        {
            /// <summary>
            /// List is the enum's zero value, so state starts as List.
            /// </summary>
            List, UpGrade,
        }

        /// <summary>
        /// Awake時の処理
        /// </summary>
        void Awake()
        {
            // UnitDetailManager must be on the same GameObject.
            UDM = gameObject.GetComponent<UnitDetailManager>();
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// 戻るボタンが押された時の処理
        /// </summary>
        public void PushBackButtonProcess()
        {
            // List closes the skill screen: the header is restored and SkillDetailMainObject is
            // hidden, and the manager's disable handler for that object returns to the main state.
            // UpGrade returns to the list: both state fields go back to the list, the header entry
            // pushed by ChangeUpGrade is popped, and the list is shown and reloaded.
            switch (state)
            {
                case UnitSkillStatus.List:
                    skillListController.PushBackButtonProcess();
                    // Each back press pops one header entry, so an entry must have been pushed for
                    // this screen.
                    SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text = UDM.headerNameHistory.Pop();
                    UDM.SkillDetailMainObject.SetActive(false);

                    break;

                case UnitSkillStatus.UpGrade:
                    UDM.state = DetailState.SkillList;
                    state = UnitSkillStatus.List;
                    SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text = UDM.headerNameHistory.Pop();

                    skillListController.SkillListObject.SetActive(true);
                    skillUpGradeController.PushBackButtonProcess();
                    // Reset and then set reloads the list contents after leaving the upgrade view.
                    skillListController.ResetSkillData();
                    skillListController.SetSkillData();

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 詳細情報の情報を変更する
        /// </summary>
        /// <param name="skillId">スキルのID</param>
        public void SetDetaliData(int skillId,int rank, int commandIndex)
        {
            skillDetailController.SetData(skillId,rank,commandIndex);
        }
        public void SetUltDetaliData(int ultId)
        {
            skillDetailController.SetUltData(ultId);
        }

        public void SetJobActionDetaliData()
        {
            skillDetailController.SetJobActionData();
        }

        /// <summary>
        /// スキル覚醒のウインドウに変更する
        /// </summary>
        /// <param name="skillId"></param>
        public void ChangeUpGrade(int skillId, int rank, int commandIndex)
        {
            // Saves the header before renaming it; the UpGrade back branch pops this entry. Both
            // the manager's state and the local state are set so the next back press comes here
            // and takes the UpGrade branch.
            UDM.headerNameHistory.Push(SingletonMonoBehaviour<HeaderController>.Instance.sceneNameText.text);
            Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Unit_Detail_SkillUpGrade);
            UDM.state = DetailState.SkillUpGrade;
            state = UnitSkillStatus.UpGrade;
            skillListController.SkillListObject.SetActive(false);

            skillUpGradeController.UpGradeObject.SetActive(true);
            skillUpGradeController.SetUpGradeData(skillId, rank, commandIndex);
            skillUpGradeController.CreateUpGradeWindow();
        }


        #region ユニット詳細ウインドウ機能

        /// <summary>
        /// ユニット詳細ウインドウの生成
        /// </summary>
        /// <returns>生成したオブジェクト</returns>
        public GameObject CreateUnitDetailObject(Transform parent)
        {
            // Instantiates SkillDetailPrefab under parent and zeroes local position and sizeDelta
            // with unit scale. The caller owns the returned object.
            GameObject window = null;

            window = Instantiate(SkillDetailPrefab);
            window.transform.SetParent(parent);
            var rect = window.GetComponent<RectTransform>();
            rect.localPosition = Vector2.zero;
            rect.localScale = Vector2.one;
            rect.sizeDelta = Vector2.zero;

            return window;
        }

        #endregion

        /// <summary>
        /// Reloads the unit by id from GameDataManager and passes it through the manager, which
        /// also sets this component's userUnit.
        /// </summary>
        public void UpdateSkillData(long user_unit_id)
        {
            UDM.SetUserUnitData(Singleton<GameDataManager>.Instance.userUnitData.GetData(user_unit_id));
        }

        /// <summary>
        /// Reached through UnitDetailManager.SetSkillUpGradeEnable.
        /// </summary>
        public void SetUpGradeButtonState(bool isInteractable)
        {
            skillDetailController.UpGradeButton.interactable = isInteractable;
        }




        #region データ受け渡し関連

        public bool GetIsMulti()
        {
            return UDM.isMulti;
        }
        /// <summary>
        /// Uses the commandNN value of the last row as the rank cap for slot commandIndex (0 to 6
        /// map to command01 to command07). For example, command02 values 0, 1, 3 with commandIndex
        /// 1 give 3. It returns 0 for an empty table or an index outside 0 to 6.
        /// </summary>
        public int GetSkillMaxRank(int commandIndex)
        {
            int MAX = 0;
            var unlockUnitModel = CacheManager.UnitUnlockMasterData[userUnit.unitDM.rarity.ToString()];

            List<UnitUnlockDataModel> unlockUnitList = new List<UnitUnlockDataModel>(unlockUnitModel.Values);
            if (unlockUnitList.Count > 0)
            {
                switch (commandIndex)
                {
                    case 0:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command01;
                        break;

                    case 1:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command02;
                        break;

                    case 2:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command03;
                        break;

                    case 3:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command04;
                        break;

                    case 4:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command05;
                        break;

                    case 5:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command06;
                        break;

                    case 6:
                        MAX = unlockUnitList[unlockUnitList.Count - 1].command07;
                        break;
                    default:
                        break;
                }
            }
            
            return MAX;
        }
        /// <summary>
        /// Finds the first adjacent pair of rows where the slot's value goes from 0 to 1 and
        /// returns the later row's lv. For example, rows at lv 1, 10, 20 with command03 = 0, 0, 1
        /// and commandIndex 2 give 20. It returns -1 when no such step exists, including when the
        /// first row already has 1 or the index is outside 0 to 6.
        /// </summary>
        public int GetSkillUnlockLv(int commandIndex)
        {
            var model = CacheManager.UnitUnlockMasterData[userUnit.unitDM.rarity.ToString()];
            List<UnitUnlockDataModel> unlockUnitList = new List<UnitUnlockDataModel>(model.Values);
            for (int i = 0; i < unlockUnitList.Count; i++)
            {
                // Stops at the last row, which has no next row, so i + 1 always stays in range.
                if (i + 1 >= unlockUnitList.Count)
                {
                    return -1;
                }
                if (commandIndex == 0 && unlockUnitList[i].command01 == 0 && unlockUnitList[i + 1].command01 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 1 && unlockUnitList[i].command02 == 0 && unlockUnitList[i + 1].command02 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 2 && unlockUnitList[i].command03 == 0 && unlockUnitList[i + 1].command03 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 3 && unlockUnitList[i].command04 == 0 && unlockUnitList[i + 1].command04 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 4 && unlockUnitList[i].command05 == 0 && unlockUnitList[i + 1].command05 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 5 && unlockUnitList[i].command06 == 0 && unlockUnitList[i + 1].command06 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 6 && unlockUnitList[i].command07 == 0 && unlockUnitList[i + 1].command07 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
            }
            return -1;
        }

        /// <summary>
        /// Scans the rows in enumeration order and returns the lv of the first row whose value for
        /// the slot is above rank, which is the level needed for the next rank. For example,
        /// command01 values 1, 2, 3 at lv 1, 10, 20 with rank 2 give 20. It returns 0 when no row
        /// is above rank or the index is outside 0 to 6.
        /// </summary>
        public int GetNeedLevel(int commandIndex,int rank)
        {
            var model = CacheManager.UnitUnlockMasterData[userUnit.unitDM.rarity.ToString()];
            UnitUnlockDataModel unitLockModel = null;
            foreach (var unitData in model)
            {
                bool sw = false;
                switch (commandIndex)
                {
                    case 0:
                        if(unitData.Value.command01 > rank) { sw = true; }
                        break;
                    case 1:
                        if(unitData.Value.command02 > rank) { sw = true; }
                        break;
                    case 2:
                        if(unitData.Value.command03 > rank) { sw = true; }
                        break;
                    case 3:
                        if(unitData.Value.command04 > rank) { sw = true; }
                        break;
                    case 4:
                        if(unitData.Value.command05 > rank) { sw = true; }
                        break;
                    case 5:
                        if(unitData.Value.command06 > rank) { sw = true; }
                        break;
                    case 6:
                        if(unitData.Value.command07 > rank) { sw = true; }
                        break;
                    default:
                        break;
                }
                if (sw)
                {
                    unitLockModel = unitData.Value;
                    break;
                }
            }
            if (unitLockModel == null) { return 0; }
            return unitLockModel.lv;
        }

        /// <summary>
        /// Runs the same 0-to-1 step search as GetSkillUnlockLv, with the same lv and -1 results
        /// for the same inputs.
        /// </summary>
        public int GetSkillUnlockLv_(int commandIndex)
        {
            var model = CacheManager.UnitUnlockMasterData[userUnit.unitDM.rarity.ToString()];
            List<UnitUnlockDataModel> unlockUnitList = new List<UnitUnlockDataModel>(model.Values);
            for (int i = 0; i < unlockUnitList.Count; i++)
            {
                if (i + 1 >= unlockUnitList.Count)
                {
                    return -1;
                }
                if (commandIndex == 0 && unlockUnitList[i].command01 == 0 && unlockUnitList[i + 1].command01 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 1 && unlockUnitList[i].command02 == 0 && unlockUnitList[i + 1].command02 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 2 && unlockUnitList[i].command03 == 0 && unlockUnitList[i + 1].command03 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 3 && unlockUnitList[i].command04 == 0 && unlockUnitList[i + 1].command04 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 4 && unlockUnitList[i].command05 == 0 && unlockUnitList[i + 1].command05 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 5 && unlockUnitList[i].command06 == 0 && unlockUnitList[i + 1].command06 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
                if (commandIndex == 6 && unlockUnitList[i].command07 == 0 && unlockUnitList[i + 1].command07 == 1)
                {
                    return unlockUnitList[i + 1].lv;
                }
            }
            return -1;
        }
        #endregion


    }
}
