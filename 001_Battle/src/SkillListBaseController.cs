/*
 * Fills one row of a skill list for a normal skill, an ougi (SetUltData) or a job action
 * (SetJobActionData). Each setter fills the name and damage texts and builds command icons from
 * prefabs into the CommandPrace slots. It scans the skill's details for the first attack element,
 * element, debuff and buff, and uses them to pick the sprites, tint the name base and load a
 * status icon. Unless the battle-menu flag is set, a setter also adds a click listener that
 * reports the row's stored ids to one of the three public callbacks. Outside that mode, the row
 * destroys itself when disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using System;

/// <summary>
/// 基盤コントローラー
/// </summary>
public class SkillListBaseController : MonoBehaviour
{
    //詳細データのタイプ
    public enum DetailDataType
    {
        //オウギ
        Ult , 
        //ジョブアクション
        JobAction , 
        //スキル
        Skill , 
    }

    //スキルコマンド用のアイコン
    public GameObject[] SkillCommandIcons;
    //コマンドの場所
    public GameObject[] CommandPrace;
    //矢印
    public GameObject[] ArrawObjects;
    //未解放のテキストパネル
    public GameObject UnReleasedObject;

    //詳細ボタン
    public LimitingDistanceClick ViewDetailButton;
    //属性のアイコン
    public Image TypeIcon;
    //スキルタイプのアイコン
    public Image SkillTypeIcon;
    /// <summary>
    /// Indexed 0 to 3 in the order checked below, so this array needs at least four sprites.
    /// </summary>
    public Sprite[] AtkElementIcons;
    /// <summary>
    /// Indexed 0 to 5 by element, so this array needs at least six sprites.
    /// </summary>
    public Sprite[] ElementIcons;
    //ステータス変化のアイコン
    public RawImage StatusIcon;

    //名前のテキスト
    public Text NameText;

    //レベルテキスト
    public Text LevelText;
    //スキルランク
    public UpgradeView Rank;
    //未解放のテキスト
    public Text UnReleasedText;
    //ダメージのテキスト
    public Text DamageValueText;

    //詳細のイベント
    public UnityAction<int , int , int> DetailEvent;
    //オウギの場合
    public UnityAction<int> UltDetailEvent;
    //ジョブアクションの場合
    public UnityAction JobActionDetailEvent;

    //スキルID
    private int _skillId;

    //スキルランク
    private int _rank;

    //コマンドインデックス
    private int _commandIndex;

    //オウギID
    private int _ultId;

    //基盤マスターデータ
    private SkillDataModel skillData;
    
    /// <summary>
    /// When true, no click listeners are added and OnDisable keeps the object alive.
    /// SetBattleMenuFlag must therefore be called before any Set*Data method for it to take effect.
    /// </summary>
    private bool isBattleMenu = false;

    public GameObject InfoBalloon;

    /// <summary>
    /// Icon frames that SetJobActionData hides, because a job action row shows no element or status
    /// icons.
    /// </summary>
    public GameObject[] IconBaseObjects;

    public Image SkillNameBaseImage;
    

    // Use this for initialization
    void Start ()
    {
    }


    /// <summary>
    /// A row created for a normal list is disposable: once it is disabled, it is destroyed, so it
    /// cannot be re-enabled later.
    /// </summary>
    void OnDisable()
    {
        if (gameObject == null) return;
        if(isBattleMenu == false)
        {
            //自殺
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update () {

	}

    /// <summary>
    /// セットデータ
    /// </summary>
    public void SetData(Battle.Skill skill , int rank)
    {
        // The displayed damage comes from the skill object itself, using an argument of -1, not
        // from master data.
        DamageValueText.text = skill.GetSkillDamage(-1).ToString();

        //データの初期化
        _skillId = skill.SkillID;
        _rank = rank;
        // The id, rank and command index are kept so the Skill click listener can send them to
        // DetailEvent. The listener reads these fields at click time, so a later SetData changes
        // what it sends.
        _commandIndex = skill.Index;

        //マスターデータの取得
        skillData = CacheManager.SkillMasterData[skill.SkillID.ToString()];

        //ランク判定
        if (rank > 0)
        {
            // A rank above 0 counts as unlocked. Rank 0 shows the unreleased panel and turns off
            // the detail button component.
            ViewDetailButton.enabled = true;
        }
        else
        {
            //未解放ランク状態
            UnReleasedObject.SetActive(true);
            ViewDetailButton.enabled = false;
            rank = 1;
        }

        NameText.text = skillData.name;

        // With no details, all three icons are hidden and the method returns early, so no command
        // icons are built and no click listener is added.
        if(skill.Details == null)
        {
            SkillTypeIcon.gameObject.SetActive(false);
            TypeIcon.gameObject.SetActive(false);
            StatusIcon.gameObject.SetActive(false);

            return;
        }

        AtkElement atkElement = AtkElement.Slash;
        Element elementId = Element.None;
        StatusAilment debuffId = StatusAilment.None;
        StatusChanges buffId = StatusChanges.None;

        // Each field keeps the first detail that sets it. For example, for details with elements
        // None, Fire and Water, elementId ends as Fire. A debuff or buff is only taken if the
        // SkillUpGradeControllerV2 check accepts it.
        foreach (Battle.BattleSkillDetail detail in skill.Details)
        {
            if (atkElement == 0 && detail.AtkElement != 0) atkElement = detail.AtkElement;
            if (elementId == 0 && detail.Element != 0) elementId = detail.Element;
            if (debuffId == 0 && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)) debuffId = detail.StatusAilment;
            if (buffId == 0 && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)) buffId = detail.StatusChange;
        }
        

        //斬
        if(atkElement == 0) SkillTypeIcon.sprite = AtkElementIcons[0];
        //砕
        else if (atkElement == AtkElement.Smash) SkillTypeIcon.sprite = AtkElementIcons[1];
        //射
        else if (atkElement == AtkElement.Shot) SkillTypeIcon.sprite = AtkElementIcons[2];
        //魔
        else if (atkElement == AtkElement.Magic) SkillTypeIcon.sprite = AtkElementIcons[3];

        //属性アイコン
        //無
        if (elementId == 0) TypeIcon.sprite = ElementIcons[0];
        //炎
        if (elementId == Element.Fire) TypeIcon.sprite = ElementIcons[1];
        //水
        if (elementId == Element.Water) TypeIcon.sprite = ElementIcons[2];
        //土
        if (elementId == Element.Earth) TypeIcon.sprite = ElementIcons[3];
        //光
        if (elementId == Element.Light) TypeIcon.sprite = ElementIcons[4];
        //闇
        if (elementId == Element.Dark) TypeIcon.sprite = ElementIcons[5];
        StatusAilment AILMENT = debuffId;
        // Tints the name background by element; None leaves the colour unchanged.
        SetTypeIcon(elementId);

        //ステータス変化
        if (AILMENT != 0 && StatusIcon.gameObject.GetActive())
        {
            // A debuff takes priority over a buff, and either one is loaded only while StatusIcon
            // is active. The icon path is built from a prefix and the id formatted by Complete(4).
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)AILMENT).Complete(4) + "_tex",LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else if (buffId != 0 && StatusIcon.gameObject.GetActive())
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)buffId).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else
        {
            StatusIcon.gameObject.SetActive(false);
        }

        //スキルのコマンド用のアイコン
        SetCommandData(skill);
        


        // A row in battle-menu mode gets its icons but no click handler.
        if(isBattleMenu == false) SetButtonEvent(DetailDataType.Skill);
    }

    /// <summary>
    /// スキルランクの設定
    /// </summary>
    public void SetSkillRank(int maxRank, int rank)
    {
        if (Rank != null)
        {
            // The argument order is swapped here: this method takes (maxRank, rank), while
            // Rank.SetSkillRank takes (rank, maxRank).
            Rank.SetSkillRank(rank, maxRank);
        }
    }
    private bool isUpgradeEnable(int rank)
    {
        // Checks the upgrade cost of the next rank after the stored _rank against the player's
        // runes, up to three of them. A slot whose rune id is 0 is skipped. Otherwise the player
        // must hold the rune with at least the required num; for example, needing 5 while holding
        // 3 returns false, and a rune the player does not hold returns false as well.
        var data = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, _rank + 1);
        if (data.upgrade_rune1 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune1)) return false;
            if (data.upgrade_rune_value1 > Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune1].num) return false;
        }
        if (data.upgrade_rune2 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune2)) return false;
            if (data.upgrade_rune_value2 > Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune2].num) return false;
        }
        if (data.upgrade_rune3 != 0)
        {
            if (!Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(data.upgrade_rune3)) return false;
            if (data.upgrade_rune_value3 > Singleton<GameDataManager>.Instance.runeData.Data[data.upgrade_rune3].num) return false;
        }
        return true;
    }



    public void SetBalloon(int rank,bool isLock, bool isLevelLock, bool isSkillRankMax,bool isMulti)
    {
        if (InfoBalloon != null)
        {
            // When the rank is already maximal, the rune check is skipped.
            var canUpgrade = (!isSkillRankMax ? isUpgradeEnable(rank) : false);
            // The balloon appears only when this preference flag is true and every other condition
            // allows it.
            var isHide = Singleton<GameDataManager>.Instance.prefsData.BalloonPrefs.isUnitSkill;
            //アンロックレベルより開放が進んでいるか・ロックされているか・スキル開放が最大か
            InfoBalloon.SetActive(canUpgrade && !isLock && !isLevelLock && !isSkillRankMax && isHide && !isMulti);
        }
    }

    /// <summary>
    /// オウギのセットデータ
    /// </summary>
    public void SetUltData(int ultId)
    {
        _ultId = ultId;

        // The ougi name comes from the ougi cache, not the skill cache; a row set this way gets no
        // skill id, rank or command index.
        NameText.text = CacheManager.OugiMasterData[ultId.ToString()].name;

        LevelText.text = string.Empty;

        //スキルを作る
        Battle.Skill skill = new Battle.Skill();
        skill.SkillID = ultId;
        skill.Root = new Battle.BattleSkillParams(CacheManager.OugiMasterData[skill.SkillID.ToString()]);

        //詳細データを配列で入れてる
        skill.Details = new System.Collections.Generic.List<Battle.BattleSkillDetail>();
        var ougiAtkMasterDatas = CacheManager.OugiAtkMasterData[skill.SkillID.ToString()];
        foreach (var data in ougiAtkMasterDatas.Values)
        {
            skill.Details.Add(new Battle.BattleSkillDetail(data));
        }

        DamageValueText.text = skill.GetSkillDamage(-1).ToString();


        //オウギ用のコマンドアイコン
        CreateCommandIcon(4 , CommandPrace[0].transform);


        // An ougi row's click sends _ultId to UltDetailEvent.
        if(isBattleMenu == false) SetButtonEvent(DetailDataType.Ult);

        // Ougi rows show neither a rank view nor an upgrade balloon.
        if(Rank != null)
        {
            Rank.gameObject.SetActive(false);
        }
        
        if(InfoBalloon != null)
        {
            InfoBalloon.SetActive(false);
        }

        if(skill.Details == null)
        {
            SkillTypeIcon.gameObject.SetActive(false);
            TypeIcon.gameObject.SetActive(false);
            StatusIcon.gameObject.SetActive(false);

            return;
        }

        AtkElement atkElement = AtkElement.Slash;
        Element elementId = Element.None;
        StatusAilment debuffId = StatusAilment.None;
        StatusChanges buffId= StatusChanges.None;


        foreach (Battle.BattleSkillDetail detail in skill.Details) {
            if (atkElement == 0 && detail.AtkElement != 0) atkElement = detail.AtkElement;
            if (elementId == 0 && detail.Element != 0) elementId = detail.Element;
            if (debuffId == 0 && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)) debuffId = detail.StatusAilment;
            if (buffId == 0 && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)) buffId = detail.StatusChange;
        }

        //斬
        if(atkElement == 0) SkillTypeIcon.sprite = AtkElementIcons[0];
        //砕
        else if (atkElement == AtkElement.Smash) SkillTypeIcon.sprite = AtkElementIcons[1];
        //射
        else if (atkElement == AtkElement.Shot) SkillTypeIcon.sprite = AtkElementIcons[2];
        //魔
        else if (atkElement == AtkElement.Magic) SkillTypeIcon.sprite = AtkElementIcons[3];

        //属性アイコン
        //無
        if (elementId == 0) TypeIcon.sprite = ElementIcons[0];
        //炎
        if (elementId == Element.Fire) TypeIcon.sprite = ElementIcons[1];
        //水
        if (elementId == Element.Water) TypeIcon.sprite = ElementIcons[2];
        //土
        if (elementId == Element.Earth) TypeIcon.sprite = ElementIcons[3];
        //光
        if (elementId == Element.Light) TypeIcon.sprite = ElementIcons[4];
        //闇
        if (elementId == Element.Dark) TypeIcon.sprite = ElementIcons[5];

        StatusAilment AILMENT = debuffId;
        SetTypeIcon(elementId);
        //ステータス変化
        if (AILMENT != 0 && StatusIcon.gameObject.GetActive())
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)AILMENT).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else if (buffId  != 0 && StatusIcon.gameObject.GetActive())
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)buffId).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else
        {
            StatusIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// JobActionのデータを入れる
    /// </summary>
    public void SetJobActionData(string skillName = "" , Battle.Skill skill = null)
    {
        //ダメージ値
        DamageValueText.transform.parent.gameObject.SetActive(false);

        //スキルのアイコンたちは使われないので先に使わないようにしておく
        for (int i = 0; i < IconBaseObjects.Length; ++i)
        {
            IconBaseObjects[i].SetActive(false);
        }

        // An empty name keeps whatever text the row already had.
        if(skillName != string.Empty) NameText.text = skillName;

        LevelText.text = string.Empty;

        if (Rank != null)
        {
            Rank.gameObject.SetActive(false);
        }

        //コマンドが決まってないのでインスタンスして出すデータを指定
        CreateCommandIcon(3 , CommandPrace[0].transform);

        // Without a skill, only the name, empty level and command icon are set, and no click
        // listener is added.
        if (skill == null) return;

        if (skill.Details == null)
        {
            SkillTypeIcon.gameObject.SetActive(false);
            TypeIcon.gameObject.SetActive(false);
            StatusIcon.gameObject.SetActive(false);

            return;
        }

        AtkElement atkElement = AtkElement.Slash;
        Element elementId    = Element.None;
        StatusAilment debuffId = StatusAilment.None;
        StatusChanges buffId = StatusChanges.None;

        foreach (Battle.BattleSkillDetail detail in skill.Details)
        {
            if (atkElement == 0 && detail.AtkElement != 0) atkElement = detail.AtkElement;
            if (elementId == 0 && detail.Element != 0) elementId = detail.Element;
            if (debuffId == 0 && SkillUpGradeControllerV2.DebuffStatus(detail.StatusAilment)) debuffId = detail.StatusAilment;
            if (buffId == 0 && SkillUpGradeControllerV2.BuffStatus(detail.StatusChange)) buffId = detail.StatusChange;
        }

        //斬
        if(atkElement == 0) SkillTypeIcon.sprite = AtkElementIcons[0];
        //砕
        else if (atkElement == AtkElement.Smash) SkillTypeIcon.sprite = AtkElementIcons[1];
        //射
        else if (atkElement == AtkElement.Shot) SkillTypeIcon.sprite = AtkElementIcons[2];
        //魔
        else if (atkElement == AtkElement.Magic) SkillTypeIcon.sprite = AtkElementIcons[3];

        //属性アイコン
        //無
        if (elementId == 0) TypeIcon.sprite = ElementIcons[0];
        //炎
        if (elementId == Element.Fire) TypeIcon.sprite = ElementIcons[1];
        //水
        if (elementId == Element.Water) TypeIcon.sprite = ElementIcons[2];
        //土
        if (elementId == Element.Earth) TypeIcon.sprite = ElementIcons[3];
        //光
        if (elementId == Element.Light) TypeIcon.sprite = ElementIcons[4];
        //闇
        if (elementId == Element.Dark) TypeIcon.sprite = ElementIcons[5];

        // Unlike the other two setters, this one does not call SetTypeIcon, so the name background
        // tint is left as it was.
        StatusAilment AILMENT = debuffId;
        StatusChanges IMPROVEASILMENT = buffId;


        //ステータス変化
        if (AILMENT != 0 && StatusIcon.gameObject.GetActive())
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/id" + ((int)AILMENT).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else if (IMPROVEASILMENT != 0 &&  StatusIcon.gameObject.GetActive())
        {
            StatusIcon.GetComponent<GetRawImageIcon>().LoadImageIcon("/Image/icon/Status/ib" + ((int)IMPROVEASILMENT).Complete(4) + "_tex", LoadingController.LOAD_UI_SIZE.L32x32);
        }
        else
        {
            StatusIcon.gameObject.SetActive(false);
        }


        //スキルのコマンド用のアイコン
        SetCommandData(skill);

        // When not in battle-menu mode, both the Skill and JobAction listeners are added, so one
        // click calls DetailEvent and also JobActionDetailEvent.
        if (isBattleMenu == false) SetButtonEvent(DetailDataType.Skill);
        if (isBattleMenu == false) SetButtonEvent(DetailDataType.JobAction);

        if (Rank != null)
        {
            Rank.gameObject.SetActive(false);
        }

        if(InfoBalloon != null)
        {
            InfoBalloon.SetActive(false);
        }
    }

    /// <summary>
    /// コマンドアイコンの生成
    /// </summary>
    GameObject CreateCommandIcon(int index , Transform parent)
    {
        // Builds a copy of the chosen prefab and places it under the slot. Resetting the local
        // position and scale puts the icon at the slot's origin at unit size, whatever the
        // parent's transform. SkillCommandIcons needs at least five entries, because indices 3 and
        // 4 are used.
        var instance = (GameObject)Instantiate(SkillCommandIcons[index]);
        instance.transform.SetParent(parent);

        var rectTransform = instance.GetComponent<RectTransform>();
        rectTransform.localPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;

        return instance;
    }

    /// <summary>
    /// コマンドのデータセット
    /// </summary>
    void SetCommandData(Battle.Skill skill)
    {
        // Walks the skill's commands in order, filling one CommandPrace slot per command and
        // showing an arrow before every command after the first. Three commands fill slots 0 to 2
        // and show arrows 0 and 1. Only Attack (prefab 0) and SpecialAttack (prefab 1) get an
        // icon; other commands take a slot but leave it empty.
        int count = 0;
        foreach(Command command in skill.Command)
        {
            if (count > 0)
            {
                ArrawObjects[count - 1].SetActive(true);
            }

            if(command == Command.Attack)
            {
                CreateCommandIcon(0 , CommandPrace[count].transform);
            }
            else if(command == Command.SpecialAttack)
            {
                CreateCommandIcon(1 , CommandPrace[count].transform);
            }

            ++count;
        }
    }

    void SetSkillTypeIcon(Battle.Skill skill)
    {
        switch(skill.Details[0].AtkElement)
        {
            case AtkElement.Slash:
                break;
            case AtkElement.Smash:
                break;
            case AtkElement.Shot:
                break;
            case AtkElement.Magic:
                break;
        }
    }

    /// <summary>
    /// Tints the skill name background with a fixed colour per element. None and any element not
    /// listed leave the current colour unchanged.
    /// </summary>
    void SetTypeIcon(Element element)
    {
        switch (element)
        {
            case Element.None:
                break;
            case Element.Fire:
                SkillNameBaseImage.color = new Color(1f, 28f / 255f, 0f);
                break;
            case Element.Water:
                SkillNameBaseImage.color = new Color(59f / 255f, 133f / 255f, 133f / 255f);
                break;
            //緑
            case Element.Earth:
                SkillNameBaseImage.color = new Color(0f, 237f / 255f, 67f / 255f);
                break;
            //黄色
            case Element.Light:
                SkillNameBaseImage.color = new Color(1 , 216f /255f , 80f /255f);
                break;
            //紫
            case Element.Dark:
                SkillNameBaseImage.color = new Color(187f / 255f , 80f / 255f , 1 );
                break;
        }


    }


    /// <summary>
    /// ボタンのイベント
    /// </summary>
    /// <param name="type"></param>
    public void SetButtonEvent(DetailDataType type)
    {
        // AddListener adds to the existing listeners, so setting a row more than once makes a
        // single click call the callback more than once.
        switch(type)
        {
            case DetailDataType.Ult:
                ViewDetailButton.OnClick.AddListener(() =>
                {
                    UltDetailEvent(_ultId);
                });
                break;
            case DetailDataType.JobAction:
                ViewDetailButton.OnClick.AddListener(() =>
                {
                    JobActionDetailEvent();
                });
                break;
            case DetailDataType.Skill:
                ViewDetailButton.OnClick.AddListener(() =>
                {
                    // Sends the fields as they are at click time, not at the moment the listener
                    // was added.
                    DetailEvent(_skillId , _rank , _commandIndex);
                });
                break;
        }
   
    }

    /// <summary>
    /// Must be called before SetData, SetUltData or SetJobActionData, because they check the flag
    /// when they run.
    /// </summary>
    public void SetBattleMenuFlag(bool flag)
    {
        isBattleMenu = flag;
    }

    /// <summary>
    /// 未解放時のテキスト用に代入するメソッド
    /// </summary>
    public void SetUnlockLevel(int level)
    {
        // Only the number is written; any surrounding label comes from the layout.
        UnReleasedText.text = level.ToString();
    }

}
