/*
 * Shows a battle popup describing one skill: its name, tips text, damage, upgrade status lines, an
 * attack-type icon, an element icon, an ailment or buff icon, and up to six effect icons. SetData,
 * SetUltData and SetJobActionData are the three ways to fill it. Each one reduces the skill's
 * detail list to a single attack type, element, ailment and buff, plus one flag per effect, and
 * passes them to SetStatusIcon. Closing goes through BackButtonManager to PushCloseButton, which
 * starts the close animation. The DestroyPopObj coroutine then waits out the animation with input
 * disabled, destroys the popup and turns input back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Battle;

namespace Battle
{
    /// <summary>
    /// Inspector-wired popup component; one instance per opened popup, destroyed on close.
    /// </summary>
    public class BattleSkillPopupController : MonoBehaviour
    {
        /// <summary>
        /// Only its first click is observed; see Awake.
        /// </summary>
        [SerializeField]
        private Button CloseButton;
        /// <summary>
        /// Its Animator's PopupFlag is cleared to play the close animation, and its time value sets
        /// how long DestroyPopObj waits before destroying the popup.
        /// </summary>
        [SerializeField]
        private OnEventWaitAnimator closeAnim;
        
        /// <summary>
        /// Shown by SetData when rank is 1 or lower, hidden when rank is above 1.
        /// </summary>
        public GameObject NoUpgradeObj;
        /// <summary>
        /// Turned on by SetUltData and SetJobActionData, which show no upgrade status lines.
        /// </summary>
        public GameObject CantUpgradeObj;
        public GameObject NoIconObj;

        public Image TypeIcon;
        public Image SkillTypeIcon;
        /// <summary>
        /// Effect icon slots that SetStatusIcon fills front to back, one slot per raised effect
        /// flag; unused slots are hidden.
        /// </summary>
        public RawImage[] SkillEfectImage = new RawImage[6];

        /// <summary>
        /// Indexed 0 to 3 for Slash, Smash, Shot and Magic, so it needs at least four sprites.
        /// </summary>
        public Sprite[] AtkElementIcons;
        /// <summary>
        /// Indexed 0 to 5 for None, Fire, Water, Earth, Light and Dark, so it needs at least six
        /// sprites.
        /// </summary>
        public Sprite[] ElementIcons;

        public RawImage StatusIcon;

        public Text NameText;
        /// <summary>
        /// SetStatus writes only entries 0 to 2 and blanks 3 and 4; InitStatus touches indices 0 to
        /// 4, so the array needs at least five entries.
        /// </summary>
        public Text[] SkillStatusInfoText = new Text[5];
        public Text SkillDetailText;

        public UpgradeView Rank;
        public Image SkillNameBaseImage;
        // ダメージ表示UI
        public GameObject DamageBaseObj;
        public GameObject DamageTextBaseObj;
        public Text DamageValueText;

        /// <summary>
        /// Seconds counted so far by DestroyPopObj; both it and limitTime are set back to 0 after
        /// the destroy.
        /// </summary>
        float destTimeCount = 0f;
        /// <summary>
        /// Close animation length copied from closeAnim.time in PushCloseButton.
        /// </summary>
        float limitTime = 0f;

        EventSystem current;

        /// <summary>
        /// The skill id and rank are stored before SetStatus runs, because SetStatus reads _rank to
        /// choose the upgrade data.
        /// </summary>
        private Int32 _skillId;
        private Int32 _rank;
        private SkillDataModel skillData;

        private void Awake()
        {
            // First() ends the stream after one click, so repeated taps cannot queue several
            // closes. The click is routed through BackButtonManager, so the button and the back
            // action take the same path into PushCloseButton. AddTo ties the subscription's
            // lifetime to this component.
            this.CloseButton.OnClickAsObservable().First().Subscribe(_ => { Singleton<BackButtonManager>.Instance.PushBackButton(); })
                .AddTo(this);
        }

        void Start()
        {
        }

        private void OnEnable()
        {
            // Registers PushCloseButton as the back handler each time the popup is enabled.
            Singleton<BackButtonManager>.Instance.SetEvent(this, PushCloseButton, null);
        }

        /// <summary>
        /// Turns off the EventSystem and the back button for the whole close animation, so nothing
        /// can be pressed while the popup is being torn down. It adds GetRealDeltaTime from the
        /// battle menu each frame until the total reaches limitTime. For example, with limitTime
        /// 0.5 and frames of about 0.016 it waits roughly 32 frames.
        /// </summary>
        IEnumerator DestroyPopObj()
        {
            GameSceneManager gsm = Singleton<GameSceneManager>.Instance;
            gsm.SetEventSystemEneble(false);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            while (destTimeCount < limitTime)
            {
                destTimeCount += Singleton<BattleUIController>.Instance.BattleMenuObj.GetRealDeltaTime();
                yield return null;
            }
            // Unity only destroys the object at the end of the frame, so the lines below still run
            // in this pass and turn input back on.
            Destroy(this.gameObject);
            destTimeCount = 0f;
            limitTime = 0f;
            gsm.SetEventSystemEneble(true);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
        }

        private void PushCloseButton()
        {
            // Battle preferences are saved before the popup starts closing.
            Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.Save();
            // Clearing PopupFlag starts the close animation; limitTime must be set before the
            // coroutine starts, because the loop compares against it from the first frame.
            closeAnim.gameObject.GetComponent<Animator>().SetBool("PopupFlag", false);
            limitTime = closeAnim.time;
            // The coroutine is started by name, so this string must match the method name
            // DestroyPopObj.
            StartCoroutine("DestroyPopObj");
        }

        //ゲージボタンモードの時のセットデータ
        public void SetData(Skill skill, int rank)
        {
            // Damage is shown from GetSkillDamage(-1) before any other lookup.
            DamageValueText.text = skill.GetSkillDamage(-1).ToString();
            _skillId = skill.SkillID;
            _rank = rank;
            // Master data is looked up by the skill id in string form; both the name and the tips
            // come from this table.
            skillData = CacheManager.SkillMasterData[skill.SkillID.ToString()];

            // Ranks above 1 show the status lines and hide NoUpgradeObj. Afterwards SetStatus sets
            // each line's visibility again from whether its text is empty.
            if (rank > 1)
            {
                NoUpgradeObj.SetActive(false);

                for (int i = 0; i < SkillStatusInfoText.Length; i++)
                {
                    SkillStatusInfoText[i].gameObject.SetActive(true);
                }
            }
            else
            {
                NoUpgradeObj.SetActive(true);

                for (int i = 0; i < SkillStatusInfoText.Length; i++)
                {
                    SkillStatusInfoText[i].gameObject.SetActive(false);
                }
            }

            NameText.text = skillData.name;
            SkillDetailText.text = CacheManager.SkillMasterData[_skillId.ToString()].skill_tips;
            // InitStatus blanks all five lines first, then SetStatus fills them from the upgrade
            // data for _rank.
            InitStatus();
            SetStatus(skill);

            // With no details, the type, element and status icons are hidden and each effect slot
            // is made transparent and stops loading. The method then returns before any icon is
            // chosen.
            if (skill.Details == null)
            {
                SkillTypeIcon.gameObject.SetActive(false);
                TypeIcon.gameObject.SetActive(false);
                StatusIcon.gameObject.SetActive(false);

                for (int i = 0; i < SkillEfectImage.Length; i++)
                {
                    SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
                }
                NoIconObj.SetActive(false);
                return;
            }
            // Each value starts at its default and takes the first detail that differs from it.
            // For example, details with types Slash, Magic, Smash give Magic, and elements None,
            // Fire, Water give Fire. With an empty list everything stays Slash and None, and every
            // flag stays 0.
            AtkElement atkType = AtkElement.Slash;
            Element atkElement = Element.None;
            StatusAilment status = StatusAilment.None;
            StatusChanges buff = StatusChanges.None;

            int isAir = 0;
            int isDownAtk = 0;
            int isBoundAtk = 0;
            int isDaisyarinAtk = 0;
            int isKirimomiAtk = 0;
            int isHarituke = 0;
            int isHugeknockback = 0;

            List<BattleSkillDetail> skillDetails = skill.Details;

            for (int i = 0; i < skillDetails.Count; i++)
            {
                if (atkType == AtkElement.Slash && skillDetails[i].AtkElement != AtkElement.Slash)
                {
                    atkType = skillDetails[i].AtkElement;
                }
                if (atkElement == Element.None && skillDetails[i].Element != Element.None)
                {
                    atkElement = skillDetails[i].Element;
                }
                // The ailment counts only when DebuffStatus accepts it, and likewise the buff only
                // when BuffStatus accepts it; the first accepted detail wins.
                if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(skillDetails[i].StatusAilment))
                {
                    status = skillDetails[i].StatusAilment;
                }
                if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(skillDetails[i].StatusChange))
                {
                    buff = skillDetails[i].StatusChange;
                }
                // Each effect flag is an int set to 1 once any detail has that effect;
                // SetStatusIcon adds the flags together and clears each one after placing its
                // icon.
                if (isAir == 0 && skillDetails[i].IsAirAtk == true)
                {
                    isAir = 1;
                }
                if (isDownAtk == 0 && skillDetails[i].IsDownAtk == true)
                {
                    isDownAtk = 1;
                }
                if (isBoundAtk == 0 && skillDetails[i].IsBoundAtk == true)
                {
                    isBoundAtk = 1;
                }
                if (isDaisyarinAtk == 0 && skillDetails[i].IsDaisharinAtk == true)
                {
                    isDaisyarinAtk = 1;
                }
                if (isKirimomiAtk == 0 && skillDetails[i].IsKirimomiAtk == true)
                {
                    isKirimomiAtk = 1;
                }
                if (isHarituke == 0 && skillDetails[i].IsHaritsukeAtk == true)
                {
                    isHarituke = 1;
                }
                // Any nonzero ForceKnockbackPower, negative values included, counts as a large
                // knockback.
                if (isHugeknockback == 0 && skillDetails[i].ForceKnockbackPower != 0)
                {
                    isHugeknockback = 1;
                }
            }
            // Kirimomi is passed before daisharin here, which matches SetStatusIcon's parameter
            // order.
            SetStatusIcon(atkType, atkElement, status, buff, isAir, isDownAtk, isBoundAtk, isKirimomiAtk, isDaisyarinAtk, isHarituke, isHugeknockback);
        }

        //スキルランクを見て星を光らせる処理
        public void SetSkillRank(int maxRank, int rank)
        {
            // Rank is optional; when it is unset, nothing happens. Rank.SetSkillRank takes the
            // current rank first and the maximum second.
            if (null != Rank)
            {
                Rank.SetSkillRank(rank, maxRank);
            }
        }

        //必殺技ボタンを押したときにポップアップに必殺技の情報をセットする関数
        public void SetUltData(int ultId)
        {
            //表示する必殺技のIDをセット
            NameText.text = CacheManager.OugiMasterData[ultId.ToString()].name;
            // Builds a temporary Skill from the ougi master data so the same aggregation and
            // damage code can run. The details come from the ougi attack table's values, in that
            // dictionary's enumeration order.
            Skill ultSkill = new Skill();
            ultSkill.SkillID = ultId;
            ultSkill.Root = new BattleSkillParams(CacheManager.OugiMasterData[ultSkill.SkillID.ToString()]);
            ultSkill.Details = new List<BattleSkillDetail>();

            Dictionary<string, OugiAtkDataModel> atkdic = CacheManager.OugiAtkMasterData[ultSkill.SkillID.ToString()];
            foreach (OugiAtkDataModel atk in atkdic.Values)
            {
                ultSkill.Details.Add(new BattleSkillDetail(atk));
            }

            SkillDetailText.text = CacheManager.OugiMasterData[ultSkill.SkillID.ToString()].ougi_tips;
            // Ultimates show no rank stars and no upgrade lines; CantUpgradeObj takes their place.
            if (null != Rank)
            {
                Rank.gameObject.SetActive(false);
            }
            InitStatus();
            CantUpgradeObj.SetActive(true);

            for (int i = 0; i < SkillStatusInfoText.Length; i++)
            {
                SkillStatusInfoText[i].gameObject.SetActive(false);
            }

            //攻撃を受けていなかったらスキル効果画像を空欄にセットする
            if (ultSkill.Details == null)
            {
                SkillTypeIcon.gameObject.SetActive(false);
                TypeIcon.gameObject.SetActive(false);
                StatusIcon.gameObject.SetActive(false);

                for (int i = 0; i < SkillEfectImage.Length; i++)
                {
                    SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
                }
                NoIconObj.SetActive(false);
                return;
            }

            // Here the damage text is set only after the detail list is built, because
            // GetSkillDamage works on the temporary Skill.
            DamageValueText.text = ultSkill.GetSkillDamage(-1).ToString();
            AtkElement atkType = AtkElement.Slash;
            Element atkElement = Element.None;
            StatusAilment status = StatusAilment.None;
            StatusChanges buff = StatusChanges.None;

            int isAir = 0;
            int isDownAtk = 0;
            int isBoundAtk = 0;
            int isDaisyarinAtk = 0;
            int isKirimomiAtk = 0;
            int isHarituke = 0;
            int isHugeknockback = 0;

            List<BattleSkillDetail> skillDetails = ultSkill.Details;

            // Same reduction as in SetData: the first non-default type, element, ailment and buff
            // win, and each effect flag is raised by any detail.
            for (int i = 0; i < skillDetails.Count; i++)
            {
                if (atkType == AtkElement.Slash && skillDetails[i].AtkElement != AtkElement.Slash)
                {
                    atkType = skillDetails[i].AtkElement;
                }
                if (atkElement == Element.None && skillDetails[i].Element != Element.None)
                {
                    atkElement = skillDetails[i].Element;
                }
                if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(skillDetails[i].StatusAilment))
                {
                    status = skillDetails[i].StatusAilment;
                }
                if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(skillDetails[i].StatusChange))
                {
                    buff = skillDetails[i].StatusChange;
                }
                if (isAir == 0 && skillDetails[i].IsAirAtk == true)
                {
                    isAir = 1;
                }
                if (isDownAtk == 0 && skillDetails[i].IsDownAtk == true)
                {
                    isDownAtk = 1;
                }
                if (isBoundAtk == 0 && skillDetails[i].IsBoundAtk == true)
                {
                    isBoundAtk = 1;
                }
                if (isDaisyarinAtk == 0 && skillDetails[i].IsDaisharinAtk == true)
                {
                    isDaisyarinAtk = 1;
                }
                if (isKirimomiAtk == 0 && skillDetails[i].IsKirimomiAtk == true)
                {
                    isKirimomiAtk = 1;
                }
                if (isHarituke == 0 && skillDetails[i].IsHaritsukeAtk == true)
                {
                    isHarituke = 1;
                }
                if (isHugeknockback == 0 && skillDetails[i].ForceKnockbackPower != 0)
                {
                    isHugeknockback = 1;
                }
            }
            //攻撃アイコンをセットする
            SetStatusIcon(atkType, atkElement, status, buff, isAir, isDownAtk, isBoundAtk, isKirimomiAtk, isDaisyarinAtk, isHarituke, isHugeknockback);
        }

        /// <summary>
        /// Hides the whole damage display. The job comes from the local player's actor status and
        /// picks the tips source. An empty skillName leaves NameText as it was, and a null skill
        /// clears the icons the same way as missing details.
        /// </summary>
        public void SetJobActionData(string skillName = "", Skill skill = null)
        {
            DamageBaseObj.SetActive(false);
            DamageTextBaseObj.SetActive(false);
            DamageValueText.gameObject.SetActive(false);
            int JobID = (int)PhotonSingleton<BattleManager>.Instance.MyActor.Status.Job;
            JobDataModel jobdata = CacheManager.JobMasterData[JobID.ToString()];
            if (skillName != string.Empty)
            {
                NameText.text = skillName;
            }
            // For job id 8, the tips come from the trap skill table, found through the unit's
            // trap_id; for every other job they come from the job's special_tips.
            if (JobID == 8)
            {
                SkillDetailText.text = CacheManager.TrapSkillMasterData[CacheManager.UnitMasterData[PhotonSingleton<BattleManager>.Instance.MyActor.Status.UnitID.ToString()].trap_id.ToString()].tips;
            }
            else
            {
                SkillDetailText.text = jobdata.special_tips;
            }
            if (null != Rank)
            {
                Rank.gameObject.SetActive(false);
            }
            InitStatus();
            CantUpgradeObj.SetActive(true);

            for (int i = 0; i < SkillStatusInfoText.Length; i++)
            {
                SkillStatusInfoText[i].gameObject.SetActive(false);
            }

            //攻撃を受けていなかったらスキル効果画像を空欄にセットする
            if (skill == null || skill.Details == null)
            {
                SkillTypeIcon.gameObject.SetActive(false);
                TypeIcon.gameObject.SetActive(false);
                StatusIcon.gameObject.SetActive(false);

                for (int i = 0; i < SkillEfectImage.Length; i++)
                {
                    SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();
                }
                NoIconObj.SetActive(false);
                return;
            }
            AtkElement atkType = AtkElement.Slash;
            Element atkElement = Element.None;
            StatusAilment status = StatusAilment.None;
            StatusChanges buff = StatusChanges.None;

            int isAir = 0;
            int isDownAtk = 0;
            int isBoundAtk = 0;
            int isDaisyarinAtk = 0;
            int isKirimomiAtk = 0;
            int isHarituke = 0;
            int isHugeknockback = 0;


            List<BattleSkillDetail> skillDetails = skill.Details;

            // Same reduction as in SetData and SetUltData, applied to the skill passed in.
            for (int i = 0; i < skillDetails.Count; i++)
            {
                if (atkType == AtkElement.Slash && skillDetails[i].AtkElement != AtkElement.Slash)
                {
                    atkType = skillDetails[i].AtkElement;
                }
                if (atkElement == Element.None && skillDetails[i].Element != Element.None)
                {
                    atkElement = skillDetails[i].Element;
                }
                if (status == StatusAilment.None && SkillUpGradeControllerV2.DebuffStatus(skillDetails[i].StatusAilment))
                {
                    status = skillDetails[i].StatusAilment;
                }
                if (buff == StatusChanges.None && SkillUpGradeControllerV2.BuffStatus(skillDetails[i].StatusChange))
                {
                    buff = skillDetails[i].StatusChange;
                }
                if (isAir == 0 && skillDetails[i].IsAirAtk == true)
                {
                    isAir = 1;
                }
                if (isDownAtk == 0 && skillDetails[i].IsDownAtk == true)
                {
                    isDownAtk = 1;
                }
                if (isBoundAtk == 0 && skillDetails[i].IsBoundAtk == true)
                {
                    isBoundAtk = 1;
                }
                if (isDaisyarinAtk == 0 && skillDetails[i].IsDaisharinAtk == true)
                {
                    isDaisyarinAtk = 1;
                }
                if (isKirimomiAtk == 0 && skillDetails[i].IsKirimomiAtk == true)
                {
                    isKirimomiAtk = 1;
                }
                if (isHarituke == 0 && skillDetails[i].IsHaritsukeAtk == true)
                {
                    isHarituke = 1;
                }
                if (isHugeknockback == 0 && skillDetails[i].ForceKnockbackPower != 0)
                {
                    isHugeknockback = 1;
                }
            }
            SetStatusIcon(atkType, atkElement, status, buff, isAir, isDownAtk, isBoundAtk, isKirimomiAtk, isDaisyarinAtk, isHarituke, isHugeknockback);

            if (null != Rank)
            {
                Rank.gameObject.SetActive(false);
            }
        }

        //SetDataで呼ばれるアイコンをセットする処理
        private void SetStatusIcon(AtkElement atk_type, Element atk_element, StatusAilment status, StatusChanges buff, 
            int air, int down_atk, int g_bound, int kirimomi, int daishrin, int harituke, int huge_knockback)
        {
            // Restores full opacity, since the empty-detail paths and the no-status branch below
            // set alpha to 0.
            SkillTypeIcon.color = new Color(1f, 1f, 1f, 1f);
            TypeIcon.color = new Color(1f, 1f, 1f, 1f);
            StatusIcon.color = new Color(1f, 1f, 1f, 1f);


            // An attack type outside these four leaves the previous sprite in place.
            if (atk_type == AtkElement.Slash)
            {
                SkillTypeIcon.sprite = AtkElementIcons[0];
            }
            else if (atk_type == AtkElement.Smash)
            {
                SkillTypeIcon.sprite = AtkElementIcons[1];
            }
            else if (atk_type == AtkElement.Shot)
            {
                SkillTypeIcon.sprite = AtkElementIcons[2];
            }
            else if (atk_type == AtkElement.Magic)
            {
                SkillTypeIcon.sprite = AtkElementIcons[3];
            }


            // The element picks its sprite by index; an element not listed keeps the previous
            // sprite.
            if (atk_element == Element.None)
            {
                TypeIcon.sprite = ElementIcons[0];
            }
            if (atk_element == Element.Fire)
            {
                TypeIcon.sprite = ElementIcons[1];
            }
            if (atk_element == Element.Water)
            {
                TypeIcon.sprite = ElementIcons[2];
            }
            if (atk_element == Element.Earth)
            {
                TypeIcon.sprite = ElementIcons[3];
            }
            if (atk_element == Element.Light)
            {
                TypeIcon.sprite = ElementIcons[4];
            }
            if (atk_element == Element.Dark)
            {
                TypeIcon.sprite = ElementIcons[5];
            }
            // Also tints the name background to match the element.
            SetTypeIcon(atk_element);

            // An ailment takes precedence over a buff. The icon path uses the prefix id for
            // ailments or ib for buffs, followed by the enum's integer run through Complete(4).
            // With neither, the icon goes transparent and stops loading.
            if (status != StatusAilment.None)
            {
                StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)status).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
            }
            else if (buff != StatusChanges.None)
            {
                StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)buff).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
            }
            else
            {
                StatusIcon.color = new Color(1f, 1f, 1f, 0);
                StatusIcon.GetComponent<GetRawImageIcon>().StopLoadImageIcon();
            }

            if (air + down_atk + g_bound + kirimomi + daishrin + harituke + huge_knockback != 0)
            {
                NoIconObj.SetActive(false);
            }
            else
            {
                NoIconObj.SetActive(false);
            }

            // Every slot is first cleared and hidden. It then takes the first flag still set, in
            // the order air, down, bound, kirimomi or daisharin, harituke, knockback, and that
            // flag is zeroed so the next slot moves on. For example, air, bound and knockback set
            // give slot 0 the is…1 icon, slot 1 the is…3 icon and slot 2 the is…6 icon, and slots
            // 3 to 5 stay hidden.
            for (int i = 0; i < SkillEfectImage.Length; i++)
            {
                SkillEfectImage[i].color = new Color(1f, 1f, 1f, 0);
                SkillEfectImage[i].GetComponent<GetRawImageIcon>().StopLoadImageIcon();

                SkillEfectImage[i].gameObject.SetActive(false);

                if (air == 1)
                {
                    //空中攻撃
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 1.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    air = 0;
                }
                else if (down_atk == 1)
                {
                    //ダウン攻撃
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 2.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    down_atk = 0;
                }
                else if (g_bound == 1)
                {
                    //グランドバウンド
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 3.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    g_bound = 0;
                }
                else if (kirimomi == 1 || daishrin == 1)
                {
                    //切り揉み
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 4.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    kirimomi = 0;
                    daishrin = 0;
                }
                else if (harituke == 1)
                {
                    //磔
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 5.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    harituke = 0;
                }
                else if (huge_knockback == 1)
                {
                    //強制ノックバック
                    SkillEfectImage[i].gameObject.SetActive(true);
                    SkillEfectImage[i].GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/is" + 6.Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
                    huge_knockback = 0;
                }
            }
        }

        private void SetStatus(Skill skill)
        {
            // Fetches the upgrade row for this skill's base at _rank, so _rank must already be
            // set.
            var skillupgradedata = skill.SkillBaseID.GetSkillUpgradeDataModel(_rank);

            // The flag is true when the base skill's skill_type equals 3, and it changes how
            // DrawStatus formats each line.
            bool IsBuff = (CacheManager.SkillBaseMasterData[(skillupgradedata.base_id).ToString()].skill_type == 3);

            //スキルアップによるステータス文字列の作成
            SkillStatusInfoText[0].text = SkillUpGradeControllerV2.DrawStatus(skillupgradedata.upgrade_type1, skillupgradedata.upgrade_value1, IsBuff);
            SkillStatusInfoText[1].text = SkillUpGradeControllerV2.DrawStatus(skillupgradedata.upgrade_type2, skillupgradedata.upgrade_value2, IsBuff);
            SkillStatusInfoText[2].text = SkillUpGradeControllerV2.DrawStatus(skillupgradedata.upgrade_type3, skillupgradedata.upgrade_value3, IsBuff);
            SkillStatusInfoText[3].text = string.Empty;
            SkillStatusInfoText[4].text = string.Empty;

            for (int i = 0; i < SkillStatusInfoText.Length; i++)
            {
                // A line is shown only when its text is non-empty, which replaces any visibility
                // set earlier by the caller.
                SkillStatusInfoText[i].gameObject.SetActive(!string.IsNullOrEmpty(SkillStatusInfoText[i].text));
            }
        }

        //ポップアップ起動時に呼び出す、ステータス欄初期化処理
        private void InitStatus()
        {
            SkillStatusInfoText[0].text = string.Empty;
            SkillStatusInfoText[1].text = string.Empty;
            SkillStatusInfoText[2].text = string.Empty;
            SkillStatusInfoText[3].text = string.Empty;
            SkillStatusInfoText[4].text = string.Empty;
        }

        //スキルの属性によってBaseImageの色を変える
        private void SetTypeIcon(Element element)
        {
            switch (element)
            {
                case Element.None:
                    break;

                case Element.Fire:
                    SkillNameBaseImage.color = new Color(255f / 255f, 28f / 255f, 0f / 255f);
                    break;

                case Element.Water:
                    SkillNameBaseImage.color = new Color(59f / 255f, 133f / 255f, 133f / 255f);
                    break;

                case Element.Earth:
                    SkillNameBaseImage.color = new Color(0f / 255f, 237f / 255f, 67f / 255f);
                    break;

                case Element.Light:
                    SkillNameBaseImage.color = new Color(255f / 255f, 216f / 255f, 80f / 255f);
                    break;

                case Element.Dark:
                    SkillNameBaseImage.color = new Color(187f / 255f, 80f / 255f, 255f / 255f);
                    break;

                default:
                    break;
            }
        }
    }
}
