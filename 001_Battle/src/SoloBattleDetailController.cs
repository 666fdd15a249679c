/*
 * Fills a solo battle-step detail popup from cached master data for the current quest and
 * difficulty, then wires its OK, Cancel and back-button exits. Init reads one difficulty record
 * and writes its text fields and damage modifiers. It then lays out zero, one or two boss targets
 * with their element and debuff icons, and spawns one gimmick icon per gimmick entry. The isButton
 * flag is shared by all three exits, so whichever acts first blocks the others. OK destroys the
 * popup and asks SoloInstance to build the battle step, while Cancel and back restore the camera
 * through the solo control button and destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UniRx;

public class SoloBattleDetailController : MonoBehaviourCustom
{
    public Button OkButton;
    public Button CancelButton;

    public Text TimeLimitText;
    public Text StaminaText;
    public Text WaveText;
    public Text LocationName;

    public Text BattleStepText;

    public Text Target00Text;
    public Text Target01Text;
    public Text Target02Text;

    public Text RecomendLvText;
    public Text ContinueNum;
    public Text ContinueLimitLess;
    public Text ContinueImpossible;

    public Text SynthesisValueText;
    public Text SynthesisAddDmgText;
    public Text SynthesisMinusDmgText;

    /// <summary>
    /// Each array holds two icon slots per target: index 0 for the first value of a record field
    /// pair (use_element1, use_debuff1, weak_element1, weak_debuff1) and index 1 for the second.
    /// The 01 arrays serve the first of two bosses, the 02 arrays the second, and the 00 arrays the
    /// single-boss layout.
    /// </summary>
    public Image[] ElementType01 = new Image[2];
    public RawImage[] StatusType01 = new RawImage[2];
    public Image[] WeakElementType01 = new Image[2];
    public RawImage[] WeakStatusType01 = new RawImage[2];

    public Image[] ElementType02 = new Image[2];
    public RawImage[] StatusType02 = new RawImage[2];
    public Image[] WeakElementType02 = new Image[2];
    public RawImage[] WeakStatusType02 = new RawImage[2];

    public Image[] ElementType00 = new Image[2];
    public RawImage[] StatusType00 = new RawImage[2];
    public Image[] WeakElementType00 = new Image[2];
    public RawImage[] WeakStatusType00 = new RawImage[2];

    public RawImage Target00Image;
    public RawImage Target01Image;
    public RawImage Target02Image;

    public GameObject EmptyLabel;
    /// <summary>
    /// TargetNum01 is the single-target layout (00 fields) and TargetNum02 the two-target layout
    /// (01 and 02 fields); EmptyLabel is shown when no boss is found.
    /// </summary>
    public GameObject TargetNum01;
    public GameObject TargetNum02;

    public GameObject AutoPossible;
    public GameObject AutoImPossible;

    /// <summary>
    /// GimmickObj are parent slots filled in order by the gimmick loop; GimmickIconPre is the
    /// prefab cloned for each entry.
    /// </summary>
    public GameObject[] GimmickObj;
    public GameObject GimmickIconPre;

    public Image ElementIcon01;
    public Image ElementIcon02;

    public Animator PopupAnim;

    /// <summary>
    /// Set by the first accepted OK, Cancel or back action and never cleared, so each click filter
    /// below rejects later clicks while the popup closes.
    /// </summary>
    private bool isButton;

    /// <summary>
    /// Only the boss ids are checked with ContainsKey before use; every other CacheManager lookup
    /// here assumes its string key exists.
    /// </summary>
    public void Init()
    {
        // The record is picked by difficulty cast to int, then by quest id; for example difficulty
        // value 2 and quest 105 read the entry at ["2"]["105"].
        BattleStepDifficultyDataModel data = CacheManager.BattleStepDifficultyMasterData[((int)Singleton<Solo.SoloData>.Instance.QuestDifficulty).ToString()][Singleton<Solo.SoloData>.Instance.CurrentQuestId.ToString()];

        LocationName.text = CacheManager.BgLocationMasterData[data.bg_id.ToString()].name;
        TimeLimitText.text = ZalviNixExtensions.GetDigitalTime(data.timelimit);
        BattleStepText.text = data.name;
        StaminaText.text = data.stamina.ToString();
        // The wave count is the number of entries stored under the current zone id, not a field of
        // the difficulty record.
        WaveText.text = CacheManager.BattleStepWaveMasterData[Singleton<Solo.SoloData>.Instance.CurrentZoneId.ToString()].Count.ToString();
        RecomendLvText.text = data.Recom_lv.ToString();

        // A required_light of 0 displays "-" instead of a number.
        SynthesisValueText.text = data.required_light == 0 ? "-" : data.required_light.ToString();
        // GetBuff receives required_light, the record and 0; indexes 0 and 1 of its result feed
        // the two damage texts after ToRoundDownF with 1.
        var Buff = ComprehensiveExtensions.GetBuff(data.required_light, data, 0d);
        float roundDmg1 = ComprehensiveExtensions.ToRoundDownF(Buff[0], 1);
        float roundDmg2 = ComprehensiveExtensions.ToRoundDownF(Buff[1], 1);
        // Positive values get an explicit plus sign, negatives already print their minus, and
        // exactly zero shows "-%"; for example 12.5 gives "+12.5%" and -3 gives "-3%".
        if (roundDmg1 > 0)
        {
            SynthesisAddDmgText.text = "+" + roundDmg1 + "%";
        }
        else if (roundDmg1 < 0)
        {
            SynthesisAddDmgText.text = roundDmg1 + "%";
        }
        else
        {
            SynthesisAddDmgText.text = "-%";
        }

        // The second modifier follows the same sign rule.
        if (roundDmg2 > 0)
        {
            SynthesisMinusDmgText.text = "+" + roundDmg2 + "%";
        }
        else if (roundDmg2 < 0)
        {
            SynthesisMinusDmgText.text = roundDmg2 + "%";
        }
        else
        {
            SynthesisMinusDmgText.text = "-%";
        }

        // A boss counts as present only if its id is a key in MonsterMasterData; an id that is not
        // a key yields a null enemy below.
        bool IsBoss00 = CacheManager.MonsterMasterData.ContainsKey(data.boss01_id.ToString()) ? true : false;
        bool IsBoss01 = CacheManager.MonsterMasterData.ContainsKey(data.boss02_id.ToString()) ? true : false;

        MonsterDataModel MainEnemey = IsBoss00 ? CacheManager.MonsterMasterData[data.boss01_id.ToString()] : null;
        MonsterDataModel SubEnemy = IsBoss01 ? CacheManager.MonsterMasterData[data.boss02_id.ToString()] : null;
        // With neither boss found, both target layouts are hidden and the empty label is shown.
        if (!IsBoss00 && !IsBoss01)
        {
            TargetNum01.SetActive(false);
            TargetNum02.SetActive(false);
            EmptyLabel.SetActive(true);
        }

        else if (IsBoss00 && IsBoss01)
        {
            TargetNum01.SetActive(false);
            TargetNum02.SetActive(true);
            EmptyLabel.SetActive(false);

            Target01Text.text = CacheManager.MonsterBaseMasterData[MainEnemey.base_id.ToString()].name;
            // The icon id is the monster base record's id, reached by looking boss01_id up again,
            // so it is the same record MainEnemey points to; a new LoadUnitIconController is added
            // to the image on each call.
            Target01Image.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss01_id.ToString()].base_id.ToString()].id;
            // The first attack element icon is set unconditionally; the second appears only when
            // both elements are above zero, so a record with only use_element2 set shows no second
            // icon.
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType01[0], MainEnemey.use_element1);
            if (MainEnemey.use_element1 > 0 && MainEnemey.use_element2 > 0)
            {
                ElementType01[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType01[1], MainEnemey.use_element2);
            }

            // Debuff and weakness values of 0 or less mean none; slots are only switched on here,
            // never off, so an unused slot keeps the state it already had.
            if (MainEnemey.use_debuff1 > 0)
            {
                StatusType01[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType01[0], MainEnemey.use_debuff1);
            }
            if (MainEnemey.use_debuff2 > 0)
            {
                StatusType01[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType01[1], MainEnemey.use_debuff2);
            }


            if (MainEnemey.weak_element1 > 0)
            {
                WeakElementType01[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType01[0], MainEnemey.weak_element1);
            }
            if (MainEnemey.weak_element2 > 0)
            {
                WeakElementType01[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType01[1], MainEnemey.weak_element2);
            }


            if (MainEnemey.weak_debuff1 > 0)
            {
                WeakStatusType01[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType01[0], MainEnemey.weak_debuff1);
            }
            if (MainEnemey.weak_debuff2 > 0)
            {
                WeakStatusType01[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType01[1], MainEnemey.weak_debuff2);
            }

            // The second boss is filled into the 02 fields by the same rules.
            Target02Text.text = CacheManager.MonsterBaseMasterData[SubEnemy.base_id.ToString()].name;
            Target02Image.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[data.boss02_id.ToString()].base_id.ToString()].id;
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType02[0], SubEnemy.use_element1);
            if (SubEnemy.use_element1 > 0 && SubEnemy.use_element2 > 0)
            {
                ElementType02[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType02[1], SubEnemy.use_element2);
            }

            if (SubEnemy.use_debuff1 > 0)
            {
                StatusType02[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType02[0], SubEnemy.use_debuff1);
            }
            if (SubEnemy.use_debuff2 > 0)
            {
                StatusType02[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType02[1], SubEnemy.use_debuff2);
            }

            if (SubEnemy.weak_element1 > 0)
            {
                WeakElementType02[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType02[0], SubEnemy.weak_element1);
            }
            if (SubEnemy.weak_element2 > 0)
            {
                WeakElementType02[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType02[1], SubEnemy.weak_element2);
            }


            if (SubEnemy.weak_debuff1 > 0)
            {
                WeakStatusType02[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType02[0], SubEnemy.weak_debuff1);
            }
            if (SubEnemy.weak_debuff2 > 0)
            {
                WeakStatusType02[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType02[1], SubEnemy.weak_debuff2);
            }
        }
        else
        {
            // Exactly one boss was found, so the single-target layout in the 00 fields is used.
            TargetNum01.SetActive(true);
            TargetNum02.SetActive(false);
            EmptyLabel.SetActive(false);
            // When only boss02_id resolves, that boss is shown in the single slot in place of the
            // missing first boss.
            if (MainEnemey == null) MainEnemey = SubEnemy;

            Target00Text.text = CacheManager.MonsterBaseMasterData[MainEnemey.base_id.ToString()].name;
            // The id comes from MainEnemey directly here, because it may hold the second boss.
            Target00Image.gameObject.AddComponent<LoadUnitIconController>().id = CacheManager.MonsterBaseMasterData[MainEnemey.base_id.ToString()].id;
            GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType00[0], MainEnemey.use_element1);
            if (MainEnemey.use_element1 > 0 && MainEnemey.use_element2 > 0)
            {
                ElementType00[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(ElementType00[1], MainEnemey.use_element2);
            }

            if (MainEnemey.use_debuff1 > 0)
            {
                StatusType00[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType00[0], MainEnemey.use_debuff1);
            }
            if (MainEnemey.use_debuff2 > 0)
            {
                StatusType00[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(StatusType00[1], MainEnemey.use_debuff2);
            }

            if (MainEnemey.weak_element1 > 0)
            {
                WeakElementType00[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType00[0], MainEnemey.weak_element1);
            }
            if (MainEnemey.weak_element2 > 0)
            {
                WeakElementType00[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.SetElementIcon(WeakElementType00[1], MainEnemey.weak_element2);
            }


            if (MainEnemey.weak_debuff1 > 0)
            {
                WeakStatusType00[0].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType00[0], MainEnemey.weak_debuff1);
            }
            if (MainEnemey.weak_debuff2 > 0)
            {
                WeakStatusType00[1].gameObject.SetActive(true);
                GMSingleton<GameManager>.Instance.IconLoader.LoadDebuffIcon(WeakStatusType00[1], MainEnemey.weak_debuff2);
            }
        }


        // An auto_disable of 0 shows the possible marker and 1 the impossible one; any other value
        // hides both.
        AutoPossible.SetActive(data.auto_disable == 0);
        AutoImPossible.SetActive(data.auto_disable == 1);

        // -1 means no bonus element; any other value is used directly as an index into
        // IconLoader.Element.
        if (data.bonus_element_id1 != -1)
        {
            ElementIcon01.gameObject.SetActive(true);
            ElementIcon01.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[data.bonus_element_id1];
        }
        else
        {
            ElementIcon01.gameObject.SetActive(false);
        }

        if (data.bonus_element_id2 != -1)
        {
            ElementIcon02.gameObject.SetActive(true);
            ElementIcon02.sprite = GMSingleton<GameManager>.Instance.IconLoader.Element[data.bonus_element_id2];
        }
        else
        {
            ElementIcon02.gameObject.SetActive(false);
        }

        //ギミックリスト作成
        if (CacheManager.BattleStepGimmickMasterData.ContainsKey(data.id.ToString()))
        {
            // i walks GimmickObj in the enumeration order of this step's gimmick entries, so
            // GimmickObj needs at least as many slots as entries or the indexer throws.
            int i = 0;
            foreach (KeyValuePair<string, BattleStepGimmickDataModel> gimmikData in CacheManager.BattleStepGimmickMasterData[data.id.ToString()])
            {
                GameObject GimmickIcon = Instantiate(GimmickIconPre) as GameObject;
                GimmickIcon.transform.SetParent(GimmickObj[i].transform);
                // The layout is reset after reparenting, with scale one.
                Singleton<GameUIManager>.Instance.InitRectTransform(GimmickIcon, Vector3.one);

                GimmickIconController sGIC = GimmickIcon.GetComponent<GimmickIconController>();
                sGIC.GimmickLv = gimmikData.Value.gimmick_lv;
                sGIC.GimmickId = gimmikData.Value.gimmick_id;
                // GimmickLv and GimmickId must be set before Init is called.
                sGIC.Init();
                i++;
            }
        }
        // A click is accepted only with fewer than two touches, Escape not held and no exit taken
        // yet; First ends the subscription after that one click.
        OkButton.OnClickAsObservable()
                    .Where(__ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isButton; })
                    .First()
                    .Subscribe(_ =>
                      {
                          isButton = true;

                          // The back handler registered below is removed and the back button
                          // re-enabled before the popup goes; Unity destroys the object at frame
                          // end, so CreateBattleStep still runs after Destroy.
                          Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                          Singleton<BackButtonManager>.Instance.SetEneble(true);
                          Destroy(gameObject);
                          Singleton<SoloInstance>.Instance.CreateBattleStep();
                      });

        CancelButton.OnClickAsObservable()
                    .Where(__ => { return Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && !isButton; })
                    .First()
                    .Subscribe(_ =>
                      {
                          isButton = true;

                          // The back button stays disabled while the popup closes; the cleanup
                          // runs only in the callback given to WaitBooleanEndEvent with
                          // "PopupFlag", false and PopupAnim.
                          Singleton<BackButtonManager>.Instance.SetEneble(false);
                          Singleton<SoloInstance>.Instance.WaitBooleanEndEvent("PopupFlag", false, PopupAnim, () =>
                          {
                              Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                              // SetReturnCamera receives CloseEndAction as its follow-up.
                              Singleton<Solo.SoloData>.Instance.ctrlButton.SetReturnCamera(Singleton<Solo.SoloData>.Instance.ctrlButton.CloseEndAction);
                              Destroy(gameObject);
                          });
                      });

        // Unlike Cancel, this back handler closes at once without the animation callback. It
        // registers MypageBackButton with the previous CurrentAction as the next back event, then
        // makes MypageBackButton the current action. The second delegate is empty.
        Singleton<BackButtonManager>.Instance.SetEvent(this,
                    () =>
                    {
                        isButton = true;
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        Singleton<BackButtonManager>.Instance.SetEvent(Singleton<Solo.SoloData>.Instance.ctrlButton, Singleton<Solo.SoloData>.Instance.ctrlButton.MypageBackButton, Singleton<Solo.SoloData>.Instance.CurrentAction);
                        Singleton<Solo.SoloData>.Instance.CurrentAction = Singleton<Solo.SoloData>.Instance.ctrlButton.MypageBackButton;
                        Singleton<Solo.SoloData>.Instance.ctrlButton.SetReturnCamera(Singleton<Solo.SoloData>.Instance.ctrlButton.CloseEndAction);
                        Destroy(gameObject);
                    },
                    () => { });

        // The back button is enabled only after the handler above is registered.
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
}
