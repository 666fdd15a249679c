/*
 * Shows one skill's detail panel from a skill id and rank. SetData stores the id and rank, then
 * looks up the skill, its upgrade entry for that rank and its base entry from the caches. It then
 * sets the rank view and starts a coroutine that writes the name and level texts. Subclasses
 * override SetData and read the protected fields it fills. SetSkillEffeIconActive is called on its
 * own to show a leading run of effect icons.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections;

public class SkillDetailObjectController : MonoBehaviourCustom
{
    //エフェクトのアイコン配列
    public Image[] SkillEffectIcons;

    //属性アイコン
    public Image TypeIcon;

    //スキルタイプのアイコン
    public Image SkillTypeIcon;

    //ステータスのアイコン
    public RawImage StatusIcon;

    //スキル名
    public Text SkillNameText;

    //スキル説明文
    public Text SkillDetailText;

    //アイコンがないというテキストパネル
    public Text NoIconText;

    //スキルレベルテキスト
    public Text SkillLvText;

    //ランクの処理担当
    public UpgradeView UpgradeRank;

    //スキルID
    protected int _skillId;

    //スキルランク
    protected int _rank;


    //マスターデータ
    protected SkillDataModel skillData;
    protected SkillUpgradeDataModel upGradeData;
    protected SkillBaseDataModel skillBaseData;



    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// セットデータ
    /// </summary>
    public virtual void SetData(int skillId, int rank , int maxRank)
    {
        //データの初期化
        _skillId = skillId;
        _rank = rank;

        //マスターデータの取得
        skillData = CacheManager.SkillMasterData[skillId.ToString()];
        // The skill entry must be fetched first, because both of these lookups are keyed by its
        // base_id.
        upGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, rank);
        skillBaseData = CacheManager.SkillBaseMasterData[skillData.base_id.ToString()];


        UpgradeRank.Set(rank , maxRank);

        // The texts are written last, after every field they read has been filled.
        DrawData();
    }

    /// <summary>
    /// DrawData
    /// </summary>
    void DrawData()
    {
        StartCoroutine(DrawDataCoroutine());
    }

    IEnumerator DrawDataCoroutine()
    {
        //スキル名
        SkillNameText.text = skillData.name;
        //スキルレベル
        SkillLvText.text =  _rank.ToString();

        // The texts are already set before this yield, so the yield only ends the coroutine one
        // frame later.
        yield return 0;
    }

    //エフェクトの選択
    public void SetSkillEffeIconActive(int activeNum)
    {
        // Shows the first activeNum icons and hides the rest. For example, with 4 icons and
        // activeNum 2, icons 0 and 1 are shown and 2 and 3 are hidden. A value of 0 or less hides
        // all of them, and one at or above Length shows all of them.
        for(int i = 0; i < SkillEffectIcons.Length; ++i)
        {
            if(i < activeNum)
            {
                SkillEffectIcons[i].gameObject.SetActive(true);
                continue;
            }

            SkillEffectIcons[i].gameObject.SetActive(false);
        }
    }
}
