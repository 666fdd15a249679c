/*
 * Shows a skill's upgrade from its current rank to the next and decides whether the upgrade button
 * can be pressed. SetData stores the levels and looks up the skill master data, then the upgrade
 * rows for rank and rank + 1. It then draws and sets the button state last. Drawing fills the
 * before and after effect lines from the two rows. For each of up to three runes the next rank
 * needs, it shows the required and owned counts and starts icon loads. The button check reads the
 * owned counts back from those texts, so it must run after the rune drawing, and the upgrade
 * action itself comes from the caller through SetButtonEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class SkillUpGradeObjectController : MonoBehaviourCustom
{
    public GameObject BeforeSkillDetail;
    public GameObject AfterSkillDetail;
    public Button UpGradeButton;
    public RawImage[] RuneImage;
    public Text NeedLevel;
    public Text[] NeedNumTexts;
    public Text[] HaveNumTexts;

    public Text[] BeforeStatusTexts;
    public Text[] AfterStatusTexts;

    public Button[] RuneButton;
    public GameObject RunePopup;

    int _rank;
    int needLv;
    int nowLv;
    SkillDataModel skillData;
    /// <summary>
    /// Row for the current rank; nextUpGradeData is the row for rank + 1 and drives the after
    /// texts, the rune requirements and the rune popups.
    /// </summary>
    SkillUpgradeDataModel upGradeData;
    SkillUpgradeDataModel nextUpGradeData;

    /// <summary>
    /// Each rune button opens the popup for the matching rune slot of the next rank, looked up in
    /// the rune master data by the id as a string; SetData must have run before a tap.
    /// </summary>
    void Start()
      {
        // ルーンタップ時のポップアップ
        RuneButton[0].OnClickAsObservable().Subscribe(_ => 
        {
          RuneExtension.OpenRunePopup(RunePopup, CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune1.ToString()]);
        });
        RuneButton[1].OnClickAsObservable().Subscribe(_ => 
        {
          RuneExtension.OpenRunePopup(RunePopup, CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune2.ToString()]);
        });
        RuneButton[2].OnClickAsObservable().Subscribe(_ => 
        {
          RuneExtension.OpenRunePopup(RunePopup, CacheManager.RuneMasterData[nextUpGradeData.upgrade_rune3.ToString()]);
        });
      }

    void Update()
    {

    }

    // 初期化
    public void SetData(int skillId, int rank, int needLevel, int nowLevel)
    {
        _rank = rank;
        needLv = needLevel;
        nowLv = nowLevel;
        // Skill master data is keyed by the id as a string, and base_id plus a rank selects each
        // upgrade row.
        skillData = CacheManager.SkillMasterData[skillId.ToString()];
        upGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, rank);
        nextUpGradeData = ComboExtensions.GetSkillUpgradeDataModel(skillData.base_id, this._rank + 1);

        // DrawData starts a coroutine, and Unity runs a coroutine synchronously up to its first
        // yield, so the rune texts are filled before ChangeButtonState reads them.
        DrawData();
        ChangeButtonState();
    }

    // 表示
    void DrawData()
    {
        StartCoroutine(DrawDataCoroutine());
    }

    IEnumerator DrawDataCoroutine()
    {
        NeedLevel.text = needLv.ToString();


        // Every status line is reactivated first, including lines that will get an empty string
        // for effect type 0.
        foreach (Text tex in BeforeStatusTexts)
        {
            tex.gameObject.SetActive(true);

        }

        foreach (Text tex in AfterStatusTexts)
        {
            tex.gameObject.SetActive(true);
        }

        BeforeStatusTexts[0].text = DrawStatus(upGradeData.upgrade_type1, upGradeData.upgrade_value1);
        BeforeStatusTexts[1].text = DrawStatus(upGradeData.upgrade_type2, upGradeData.upgrade_value2);
        BeforeStatusTexts[2].text = DrawStatus(upGradeData.upgrade_type3, upGradeData.upgrade_value3);

        AfterStatusTexts[0].text = DrawStatus(nextUpGradeData.upgrade_type1, nextUpGradeData.upgrade_value1);
        AfterStatusTexts[1].text = DrawStatus(nextUpGradeData.upgrade_type2, nextUpGradeData.upgrade_value2);
        AfterStatusTexts[2].text = DrawStatus(nextUpGradeData.upgrade_type3, nextUpGradeData.upgrade_value3);

        DrawRuneData();

        // The yield comes after all the work, so the whole draw happens inside the StartCoroutine
        // call itself.
        yield return 0;

    }

    // ボタンのリスナー設定
    public void SetButtonEvent(UnityEngine.Events.UnityAction action)
    {
        // Each call adds another subscription, so calling it twice runs the action twice per
        // click.
        UpGradeButton.OnClickAsObservable().Subscribe(_ =>
            {
                action.Invoke();
            });
    }

    // 強化内容の選別
    string DrawStatus(int type, int value)
    {
        string tex = string.Empty;
        // Values are percentages around 100: 120 gives a = 20 and 80 also gives a = 20, so whether
        // it rises or falls comes from the type's wording, not from the value.
        int a = Mathf.Abs(value - 100);
        switch(type)
        {
            // Type 0 and any unknown type give an empty line; type 1 reads as a damage increase
            // and type 2 as a cooldown reduction, so type 2 with value 85 shows 15.
            case 0:
                tex = string.Empty;
                break;

            case 1:
                tex = ZalviNixExtensions.Composite("・ダメージ", a.ToString(), "%上昇");
                break;

            case 2:
                tex = ZalviNixExtensions.Composite("・クールダウン", a.ToString(), "%低減");
                break;
        }

        return tex;
    }

    // ルーンの表示
    void DrawRuneData()
    {
        // A rune id of 0 marks an unused slot: its icon is hidden and its need and have texts keep
        // whatever they showed before.
        if (nextUpGradeData.upgrade_rune1 != 0)
        {
            RuneImage[0].gameObject.SetActive(true);
            NeedNumTexts[0].text = nextUpGradeData.upgrade_rune_value1.ToString();
            // Runes the player has never obtained are absent from the owned dictionary and show 0.
            if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune1))
            {
                HaveNumTexts[0].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune1].num.ToString();
            }
            else
            {
                HaveNumTexts[0].text = "0";
            }
        }
        else
        {
            RuneImage[0].gameObject.SetActive(false);
        }

        if (nextUpGradeData.upgrade_rune2 != 0)
        {
            RuneImage[1].gameObject.SetActive(true);
            NeedNumTexts[1].text = nextUpGradeData.upgrade_rune_value2.ToString();
            if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune2))
                HaveNumTexts[1].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune2].num.ToString();
            else
                HaveNumTexts[1].text = "0";
        }
        else
        {
            RuneImage[1].gameObject.SetActive(false);
        }


        if (nextUpGradeData.upgrade_rune3 != 0)
        {
            RuneImage[2].gameObject.SetActive(true);
            NeedNumTexts[2].text = nextUpGradeData.upgrade_rune_value3.ToString();
            if (Singleton<GameDataManager>.Instance.runeData.Data.ContainsKey(nextUpGradeData.upgrade_rune3))
                HaveNumTexts[2].text = Singleton<GameDataManager>.Instance.runeData.Data[nextUpGradeData.upgrade_rune3].num.ToString();
            else
                HaveNumTexts[2].text = "0";
        }
        else
        {
            RuneImage[2].gameObject.SetActive(false);
        }

        // Icons load after the active flags are set, because the loader picks images by those
        // flags.
        StartCoroutine(LoadRuneTexture());

    }

    IEnumerator LoadRuneTexture()
    {
        // Paths are built only for nonzero runes, in slot order; the id is zero-padded to four
        // digits, so rune 7 becomes ru0007.
        List<string> urls = new List<string>();

        if (nextUpGradeData.upgrade_rune1 != 0)
        {
            urls.Add(string.Format("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune1));
        }

        if (nextUpGradeData.upgrade_rune2 != 0)
        {
            urls.Add(string.Format("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune2));
        }

        if (nextUpGradeData.upgrade_rune3 != 0)
        {
            urls.Add(string.Format("/Image/icon/Rune/ru{0:D4}_tex", nextUpGradeData.upgrade_rune3));
        }

        // u walks the path list: slots are enabled by the same nonzero checks in the same order,
        // so the k-th active image gets the k-th path.
        int u = 0;
        for (int i = 0; i < RuneImage.Length; i++)
        {
            UIAssetLoadController loader = RuneImage[i].gameObject.GetComponent<UIAssetLoadController>();

            // The load size is set on every image, active or not.
            loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
            if (RuneImage[i].gameObject.GetActive())
            {
                loader.Load(urls[u++], false, true);
            }
        }


        yield return 0;
    }

    // 前提条件を満たしていなければ変更ボタンを消す
    void ChangeButtonState()
    {
        // A required level of 0 or less, or one above the current level, blocks the upgrade before
        // runes are checked; need 30 with current 25 disables the button.
        if (needLv > nowLv || needLv <= 0)
        {
            UpGradeButton.interactable = false;
            return;
        }
        /// ルーンの条件
        if (RuneImage[0].gameObject.GetActive() && HaveNumTexts[0].text.ToInt32() < nextUpGradeData.upgrade_rune_value1)
        {
            UpGradeButton.interactable = false;
            return;
        }

        if (RuneImage[1].gameObject.GetActive() && HaveNumTexts[1].text.ToInt32() < nextUpGradeData.upgrade_rune_value2)
        {
            UpGradeButton.interactable = false;
            return;
        }

        if (RuneImage[2].gameObject.GetActive() && HaveNumTexts[2].text.ToInt32() < nextUpGradeData.upgrade_rune_value3)
        {
            UpGradeButton.interactable = false;
            return;
        }

        // Reached only when the level and every active rune requirement are met.
        UpGradeButton.interactable = true;
        return;
    }
}
