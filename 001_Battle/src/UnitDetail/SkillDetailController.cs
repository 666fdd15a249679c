/*
 * Extends the skill detail panel for the unit detail screen: the upgrade button sends the shown
 * skill id, rank and command index to unitSkillController, and a help button opens an icon guide
 * popup. SetData asks that controller for the command's max rank, then enables upgrading only
 * outside multiplayer, below the max rank and at a sufficient unit level. SetUltData and
 * SetJobActionData fill the name and a fixed level of 1, and hide all upgrade controls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UnitDetail
{
    public class SkillDetailController : SkillDetailObjectController
    {
        public GameObject SkillDetailObject;
        public GameObject SkillIconPopupPre;
        public Button UpGradeButton;
        public Button SkillHelpButton;
        public Text[] skillStatusTexts;
        public Text UnlockUpgradeText;
        [SerializeField] private UnitSkillController unitSkillController;


        //コマンドのインデックス
        private int _commandIndex;
        
        void Start()
        {
            // The handler reads the fields at click time, so it always reports the skill most
            // recently passed to SetData.
            UpGradeButton.OnClickAsObservable()
                .Subscribe(_ =>{
                        unitSkillController.ChangeUpGrade(_skillId , _rank , _commandIndex);
                    });
            
            //ヘルプボタン
            SkillHelpButton.OnClickAsObservable()
                .Subscribe(_ =>{
                        CreateSkillIconPopup();
                    });
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Here the third argument is a command index, not a max rank. The max rank is looked up
        /// from it before the base class runs.
        /// </summary>
        public override void SetData(int skillId, int rank , int commandIndex)
        {
            base.SetData(skillId , rank , unitSkillController.GetSkillMaxRank(commandIndex));
            // _commandIndex must be stored before SetButtonState, which reads it for the max rank
            // and needed level.
            this._commandIndex = commandIndex;
            SetButtonState();

            UpgradeRank.gameObject.SetActive(true);
            this._rank = rank;
            UpGradeButton.gameObject.SetActive(true);
        }

        public void SetUltData(int ultID)
        {
            SkillNameText.text = CacheManager.OugiMasterData[ultID.ToString()].name;
            SkillLvText.text = "1";
            UpGradeButton.interactable = false;
            UpgradeRank.gameObject.SetActive(false);
            UpGradeButton.gameObject.SetActive(false);
            UnlockUpgradeText.gameObject.SetActive(false);
        }

        /// <summary>
        /// 職業アクションのデータをセット
        /// </summary>
        public void SetJobActionData()
        {
            // The job action is looked up from the unit's job_id, with the second argument fixed
            // at 0.
            Battle.Skill skill = Battle.JobSkillDataModel.GetJobSkill((Job)unitSkillController.userUnit.unitDM.job_id , 0);
            SkillNameText.text = skill.Root.Name;
            SkillLvText.text = "1";
            UpGradeButton.interactable = false;
            UpgradeRank.gameObject.SetActive(false);
            UpGradeButton.gameObject.SetActive(false);
            UnlockUpgradeText.gameObject.SetActive(false);
        }

        /// <summary>
        /// ボタンのステータス変更
        /// </summary>
        void SetButtonState()
        {
            //マルチだったら
            if(unitSkillController.GetIsMulti())
            {
                // In multiplayer the button is disabled and the method returns before touching
                // UnlockUpgradeText, so that text keeps its previous state.
                UpGradeButton.interactable = false;
                return;
            }

            int skillMaxRank = unitSkillController.GetSkillMaxRank(_commandIndex);
            // For example, at rank 2 of 5 with a needed level of 30, a level 25 unit gets a
            // disabled button and a "LV 30で解放" text. At level 30 or above, the button is enabled
            // and the text is hidden.
            bool isLevelUpgrade = unitSkillController.GetNeedLevel(_commandIndex , _rank) <= unitSkillController.userUnit.level;
            UpGradeButton.interactable = _rank < skillMaxRank && isLevelUpgrade;
            UnlockUpgradeText.gameObject.SetActive(!isLevelUpgrade);

            if(!isLevelUpgrade)
            {
                UnlockUpgradeText.text = "LV " + unitSkillController.GetNeedLevel(_commandIndex,_rank)+"で解放";
            }

        }

        void CreateSkillIconPopup()
        {
            // The popup is placed under the UI manager's canvas and its rect transform is reset at
            // unit scale.
            var popup = Instantiate(SkillIconPopupPre);
            popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(popup , Vector3.one);
        }
        

    }
}
