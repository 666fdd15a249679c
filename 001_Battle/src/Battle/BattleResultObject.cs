/*
 * Scene-wide holder of result-screen objects and popup prefabs, assigned in the inspector and
 * reached through Singleton<BattleResultObject>.Instance. It has no behavior; other classes read
 * its fields. For example, BattleResultMultiRankController instantiates FirstClearBonusPopup,
 * ReleaseMultiEventQuest and ReleasePromotion and parents a popup to ResultBase.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// リザルトのオブジェクトを管理する<br/>
    /// もう使ってない気がする処理もあるよ
    /// </summary>
    public class BattleResultObject : Singleton<BattleResultObject>
    {
        /// <summary>
        /// Parent for popups created at result time, such as the multi event quest release popup.
        /// </summary>
        public GameObject ResultBase;
        public GameObject MissionItem_v4;
        public GameObject UnitExp;
        public GameObject JobExp;
        public GameObject MultiRank;
        public GameObject AchievementPopup;
        public GameObject SkillPopup;
        public GameObject RankUpQuestPopup;
        public GameObject UnitModelParent;
        /// <summary>
        /// A separate field from UnitModelParent; the two names differ only in case, so check which
        /// one a caller uses.
        /// </summary>
        public GameObject unitModelParent;
        public GameObject LoadingWindow;
        public GameObject BlackFade;
        public GameObject MidPop02;
        public GameObject BattleResultCamera;
        public GameObject CutinPanel;
        public GameObject SoulCrystalBonusPopup;
        public GameObject DropBonusPopup;
        public GameObject UnitExpBonusPopup;
        public GameObject MRexpBonusPopup;
        public GameObject RoomMasterBonusPopup;
        public GameObject RareMonsterBonusPopup;
        public GameObject FirstClearBonusPopup;
        public GameObject FirstIntroductionBonusPopup;
        public GameObject NoContinueBonusPopup;
        public GameObject SpeedClearBonusPopup;
        public GameObject AccePopup;
        public GameObject RunePopup;
        public GameObject EventItemPopup;
        public GameObject ResultPopupCanvas;
        /// <summary>
        /// A separate field from ResultPopupCanvas; the two names differ only in case.
        /// </summary>
        public GameObject resultPopupCanvas;
        /// <summary>
        /// Prefab whose root carries BattleResultReleasePromotionQuestPopupObject, instantiated by
        /// the promotion release step.
        /// </summary>
        public GameObject ReleasePromotion;
        public GameObject ReleaseMultiEventQuest;
        public GameObject EventCollectSpecialRewardBonusPopup;
        public GameObject FeverTimeBonus;
        public GameObject WeaponDetail;
        public GameObject DimensionMissionItem;
        public GameObject DimensionRewardPopup;
        public GameObject DimensionGetItemPopup;
        public GameObject DimensionTreasureOpenPre;
        public Canvas ResultCanvas;
        public GameObject AwakeItemPopup;
        public GameObject WeaponSpecialRewardBonusPopup;
        public GameObject SkinSpecialRewardBonusPopup;
        public GameObject LaboDimensionRewardBonusPopup;
    }
}
