/*
 * Fetches character, monster, weapon and weapon-aura assets as asset bundles through
 * NetworkManager, building each bundle path from ids and rows read from CacheManager master data.
 * Each public Load method creates a bundle object, starts one coroutine per asset and returns the
 * object at once, before any asset has arrived. Every coroutine increments loadingCount when it
 * starts and loadedCount when its response finishes, then either sets IsTimeout or stores the
 * model, clip or effect on the shared bundle. Callers poll IsDone, as LoadUnitAndWeapon and
 * SetWeaponModelCoroutine do, before they touch the assets. The weapon variants then instantiate
 * the unit model and replace its default weapon parts with the loaded weapon.
 */
using Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitLoader : Singleton<UnitLoader>
{
    private const int idOfDigits = 4;

    private const string modelFilePath = "/Character/C_Model/";

    private const string idleAnimFilePath = "/Character/C_Animation/idle/";

    private const string baseAnimFilePath = "/Character/C_Animation/Base/";

    private const string atkAnimFilePath = "/Character/C_Animation/Attack/";

    private const string jobSkillAnimFilePath = "/Character/C_Animation/Unique/";

    private const string ultAnimFilePath = "/Character/C_Animation/Ult/";

    private const string castAnimFilePath = "/Character/C_Animation/Cast/";

    private const string emotionAnimFilePath = "/Character/C_Animation/Emotion/";

    private const string emotionEffFilePath = "/Character/C_Effect/Emotion/";

    private const string monsterModelFilePath = "/Monster/M_Model/";

    private const string monsterModelSetFilePath = "/Monster/M_Model_Set/";

    private const string monsterAnimFilePath = "/Monster/M_Animation/Base/";

    private const string monsterAtkAnimFilePath = "/Monster/M_Animation/Attack/";

    private const string weaponModelPath = "/Weapon/W_Model/";

    private const string weaponSkillAnimPath = "/Weapon/W_Animation/Attack/";

    private const string weaponAuraModelPath = "/Weapon/W_Effect/WeaponEff/";

    private const string tutorialBattle3EnemyAnimPath = "/Character/C_Animation/Story/";

    public Shader UnitShader;

    /// <summary>
    /// Objects cached under string keys. ClearCache sets each entry to null and then empties the
    /// dictionary.
    /// </summary>
    public IDictionary<string, UnityEngine.Object> UnitAnimEffects = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Maps a unit's job_id to the job folder under the base-animation path. For example, job 7
    /// resolves to "G_archer/". A job_id outside 1–10 makes the indexer throw KeyNotFoundException
    /// wherever base clips are requested.
    /// </summary>
    private static readonly IDictionary<int, string> animPathDictionary = new Dictionary<int, string>
    {
        {
            1,
            "A_swordman/"
        },
        {
            2,
            "B_thief/"
        },
        {
            3,
            "C_warrior/"
        },
        {
            4,
            "D_berserker/"
        },
        {
            5,
            "E_tanker/"
        },
        {
            6,
            "F_shielder/"
        },
        {
            7,
            "G_archer/"
        },
        {
            8,
            "H_ranger/"
        },
        {
            9,
            "I_magician/"
        },
        {
            10,
            "J_healer/"
        }
    };

    /// <summary>
    /// Maps UnitDataModel.gender to the gender letter used in emotion file names: 1 gives "m" and 2
    /// gives "f". Any other value throws when an emotion needs the unit's own gender.
    /// </summary>
    private static readonly IDictionary<int, string> genderPathDictionary = new Dictionary<int, string>
    {
        {
            1,
            "m"
        },
        {
            2,
            "f"
        }
    };

    /// <summary>
    /// Emotion ids, counted after the 1000 offset is removed, whose clip and effect files use the
    /// shared gender segment "c" instead of the unit's "m"/"f". Ids 1, 3 and 4, and anything above
    /// 33, fall back to genderPathDictionary.
    /// </summary>
    private static readonly IDictionary<int, string> CommonGenderEmotionIDDictionary = new Dictionary<int, string>
    {
        {
            2,
            "c"
        },
        {
            5,
            "c"
        },
        {
            6,
            "c"
        },
        {
            7,
            "c"
        },
        {
            8,
            "c"
        },
        {
            9,
            "c"
        },
        {
            10,
            "c"
        },
        {
            11,
            "c"
        },
        {
            12,
            "c"
        },
        {
            13,
            "c"
        },
        {
            14,
            "c"
        },
        {
            15,
            "c"
        },
        {
            16,
            "c"
        },
        {
            17,
            "c"
        },
        {
            18,
            "c"
        },
        {
            19,
            "c"
        },
        {
            20,
            "c"
        },
        {
            21,
            "c"
        },
        {
            22,
            "c"
        },
        {
            23,
            "c"
        },
        {
            24,
            "c"
        },
        {
            25,
            "c"
        },
        {
            26,
            "c"
        },
        {
            27,
            "c"
        },
        {
            28,
            "c"
        },
        {
            29,
            "c"
        },
        {
            30,
            "c"
        },
        {
            31,
            "c"
        },
        {
            32,
            "c"
        },
        {
            33,
            "c"
        }
    };

    /// <summary>
    /// Emotion ids (offset removed) whose files use the shared job segment "00". Ids 1 and 2, and
    /// anything outside 3–33, take the job segment from the job's job_category_id instead.
    /// </summary>
    private static readonly IDictionary<int, string> CommonJobEmotionIDDictionary = new Dictionary<int, string>
    {
        {
            3,
            "00"
        },
        {
            4,
            "00"
        },
        {
            5,
            "00"
        },
        {
            6,
            "00"
        },
        {
            7,
            "00"
        },
        {
            8,
            "00"
        },
        {
            9,
            "00"
        },
        {
            10,
            "00"
        },
        {
            11,
            "00"
        },
        {
            12,
            "00"
        },
        {
            13,
            "00"
        },
        {
            14,
            "00"
        },
        {
            15,
            "00"
        },
        {
            16,
            "00"
        },
        {
            17,
            "00"
        },
        {
            18,
            "00"
        },
        {
            19,
            "00"
        },
        {
            20,
            "00"
        },
        {
            21,
            "00"
        },
        {
            22,
            "00"
        },
        {
            23,
            "00"
        },
        {
            24,
            "00"
        },
        {
            25,
            "00"
        },
        {
            26,
            "00"
        },
        {
            27,
            "00"
        },
        {
            28,
            "00"
        },
        {
            29,
            "00"
        },
        {
            30,
            "00"
        },
        {
            31,
            "00"
        },
        {
            32,
            "00"
        },
        {
            33,
            "00"
        }
    };

    /// <summary>
    /// Emotion ids (offset removed) that also have an effect bundle. Only ContainsKey is consulted,
    /// so the bool values themselves are never read. Ids 4, 13–17, 19 and 20 within 1–33 get a clip
    /// but no effect.
    /// </summary>
    private static readonly IDictionary<int, bool> EmotionEffectDictionary = new Dictionary<int, bool>
    {
        {
            3,
            true
        },
        {
            5,
            true
        },
        {
            6,
            true
        },
        {
            7,
            true
        },
        {
            8,
            true
        },
        {
            9,
            true
        },
        {
            10,
            true
        },
        {
            11,
            true
        },
        {
            12,
            true
        },
        {
            18,
            true
        },
        {
            21,
            true
        },
        {
            22,
            true
        },
        {
            23,
            true
        },
        {
            24,
            true
        },
        {
            25,
            true
        },
        {
            26,
            true
        },
        {
            27,
            true
        },
        {
            28,
            true
        },
        {
            29,
            true
        },
        {
            30,
            true
        },
        {
            31,
            true
        },
        {
            32,
            true
        },
        {
            33,
            true
        }
    };

    /// <summary>
    /// Starts loads for an ally unit's model, its idle clip and all 19 job base clips, then returns
    /// the bundle while those loads are still running. Each base clip is stored under
    /// (UnitAnimName)i, so enum values 1–19 must line up with the "_ba" file numbers.
    /// </summary>
    public UnitBundle Load(UnitAssetPath unitAsssetPath, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitAsssetPath.unit_id;
        unitBundle.SkinID = unitAsssetPath.skin_id;
        // Supplies job_id, which selects the base-animation folder and file prefix.
        UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitBundle.UnitID.ToString()];
        // StartCoroutine runs each coroutine up to its first yield right away, so every
        // loadingCount increment has happened by the time this method returns.
        StartCoroutine(LoadAllyUnitAsset(unitBundle, isRetry));
        // Skin 0 means the default appearance and takes the plain idle file. Any other skin
        // inserts "_s" plus the skin id, the same rule LoadAllyUnitAsset applies to the model.
        if (unitBundle.SkinID == 0)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        else
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_s" + unitBundle.SkinID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        // For a job_id of 7 and i = 3, the request is "/Character/C_Animation/Base/G_archer/jo" +
        // 7.Complete(4) + "_ba" + 3.Complete(4) + "_ani", stored under (UnitAnimName)3.
        for (int i = 1; i <= 19; i++)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Base/" + animPathDictionary[unitDataModel.job_id] + "jo" + unitDataModel.job_id.Complete(4) + "_ba" + i.Complete(4) + "_ani", (UnitAnimName)i, 0, isRetry));
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads the model and idle clip like Load, but only the base clips listed in basicIds. Each id
    /// serves both as the "_ba" file number and as the UnitAnimName key.
    /// </summary>
    public UnitBundle LoadUnitSpecificAnim(UnitAssetPath unitAssetPath, List<int> basicIds = null, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitAssetPath.unit_id;
        unitBundle.SkinID = unitAssetPath.skin_id;
        UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadAllyUnitAsset(unitBundle, isRetry));
        if (unitBundle.SkinID == 0)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        else
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_s" + unitBundle.SkinID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        // With no list, the bundle holds just the model and idle clip. loadingCount is already 2,
        // so IsDone depends only on those two loads.
        if (basicIds == null)
        {
            return unitBundle;
        }
        for (int i = 0; i < basicIds.Count; i++)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Base/" + animPathDictionary[unitDataModel.job_id] + "jo" + unitDataModel.job_id.Complete(4) + "_ba" + basicIds[i].Complete(4) + "_ani", (UnitAnimName)basicIds[i], 0, isRetry));
        }
        return unitBundle;
    }

    /// <summary>
    /// Extends LoadUnitSpecificAnim with emotion clips. Emotion ids arrive offset by 1000: the
    /// offset is removed to build file names, while the raw id becomes the UnitAnimName key.
    /// </summary>
    public UnitBundle LoadUnitSpecificAnimAndEmotion(UnitAssetPath unitAsset, List<int> basicIds = null, List<int> emotionIds = null, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitAsset.unit_id;
        unitBundle.SkinID = unitAsset.skin_id;
        UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadAllyUnitAsset(unitBundle, isRetry));
        if (unitBundle.SkinID == 0)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        else
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_s" + unitBundle.SkinID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        }
        // Returns early when neither list is given, leaving only the model and idle clip pending.
        if (basicIds == null && emotionIds == null)
        {
            return unitBundle;
        }
        if (basicIds != null)
        {
            for (int i = 0; i < basicIds.Count; i++)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Base/" + animPathDictionary[unitDataModel.job_id] + "jo" + unitDataModel.job_id.Complete(4) + "_ba" + basicIds[i].Complete(4) + "_ani", (UnitAnimName)basicIds[i], 0, isRetry));
            }
        }
        if (emotionIds != null)
        {
            for (int j = 0; j < emotionIds.Count; j++)
            {
                string genderPart = string.Empty;
                // Each emotion's file name is "ue" + id + gender segment + job segment. For
                // example, 1005 becomes id 5, which is in both shared tables, so it gives gender
                // "c" and job "00".
                if (CommonGenderEmotionIDDictionary.ContainsKey(emotionIds[j] - 1000))
                {
                    genderPart = CommonGenderEmotionIDDictionary[emotionIds[j] - 1000];
                }
                else
                {
                    // For an id with no shared gender entry, the unit's own gender supplies the
                    // segment. For example, 1003 with gender 2 uses "f".
                    genderPart = genderPathDictionary[unitDataModel.gender];
                }
                string jobPart = string.Empty;
                if (CommonJobEmotionIDDictionary.ContainsKey(emotionIds[j] - 1000))
                {
                    jobPart = CommonJobEmotionIDDictionary[emotionIds[j] - 1000];
                }
                else
                {
                    // For an id with no shared job entry, the segment is the job's category id
                    // formatted with Complete(2). For example, 1002 takes this branch.
                    jobPart = CacheManager.JobMasterData[unitDataModel.job_id.ToString()].job_category_id.Complete(2);
                }
                // The clip is keyed by the raw id, such as (UnitAnimName)1005, so the enum needs
                // values in that offset range.
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Emotion/" + "ue" + (emotionIds[j] - 1000).Complete(4) + genderPart + jobPart + "_ani", (UnitAnimName)emotionIds[j], 0, isRetry));
                // The effect request reuses the same gender and job segments with an "_eff" suffix
                // and goes through the effect folder instead of the animation folder.
                if (EmotionEffectDictionary.ContainsKey(emotionIds[j] - 1000))
                {
                    StartCoroutine(LoadEmotionEff(unitBundle, "/Character/C_Effect/Emotion/" + "ue" + (emotionIds[j] - 1000).Complete(4) + genderPart + jobPart + "_eff", (UnitAnimName)emotionIds[j], isRetry));
                }
            }
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads what a gacha result shows for an ally unit: the model, the idle clip, the fixed
    /// emotion 4 stored as GutsPose, and one attack clip per non-zero skill id. Nearly every
    /// request passes isRetry false and don't-destroy type 3.
    /// </summary>
    public UnitBundle LoadUnitGachaItem(UnitAssetPath unitAsset, List<int> skillIDs)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitAsset.unit_id;
        unitBundle.SkinID = unitAsset.skin_id;
        UnitDataModel unitDataModel = CacheManager.UnitMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadAllyUnitAsset(unitBundle, false, 3));
        if (unitBundle.SkinID == 0)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, false, 3));
        }
        else
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + unitBundle.UnitID.Complete(4) + "_s" + unitBundle.SkinID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, false, 3));
        }
        // Emotion 4 is not in CommonGenderEmotionIDDictionary, so the gender letter comes from the
        // unit; it is in CommonJobEmotionIDDictionary, so the job part is "00". A gender-2 unit
        // therefore requests "ue" + 4.Complete(4) + "f00_ani".
        string genderPart = string.Empty;
        if (CommonGenderEmotionIDDictionary.ContainsKey(4))
        {
            genderPart = CommonGenderEmotionIDDictionary[4];
        }
        else
        {
            genderPart = genderPathDictionary[unitDataModel.gender];
        }
        string jobPart = string.Empty;
        if (CommonJobEmotionIDDictionary.ContainsKey(4))
        {
            jobPart = CommonJobEmotionIDDictionary[4];
        }
        else
        {
            jobPart = CacheManager.JobMasterData[unitDataModel.job_id.ToString()].job_category_id.Complete(2);
        }
        // This request passes no don't-destroy type, so LoadAnimClip uses its default of 0 rather
        // than the 3 given to the other requests here.
        StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Emotion/" + "ue" + 4.Complete(4) + genderPart + jobPart + "_ani", UnitAnimName.GutsPose, 0, false));
        foreach (int skillID in skillIDs)
        {
            // A skill id of 0 marks an empty slot and is skipped. Each real id is stored in
            // SkillAnimClipDictionary under GetSkillAnimName.
            if (skillID != 0)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Attack/" + "ua" + skillID.Complete(4) + "_ani", UnitAnimName.Action, skillID, false, 3));
            }
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads everything a unit needs in battle: the model, the skin-aware idle clip, cast, attack
    /// and branch clips for each skill, the job's unique clips, the ult clip and, when
    /// weaponSkillID is positive, the weapon skill's clips. skin and userunitId pick skin-specific
    /// file segments for the idle, skill and ult paths.
    /// </summary>
    public UnitBundle LoadUnitInBattle2(UnitAssetPath unitAsset, List<Skill> skillIDs, int weaponSkillID, bool isRetry, BattleSkinData skin, long userunitId)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitAsset.unit_id;
        unitBundle.SkinID = unitAsset.skin_id;
        UnitDataModel unit = CacheManager.UnitMasterData[unitBundle.UnitID.ToString()];
        // Cast clips are stored by cast animation id rather than by skill. This list makes sure
        // each cast id is requested and added only once, even when several skills or the weapon
        // skill share it.
        List<int> castAnimID = new List<int>();
        StartCoroutine(LoadAllyUnitAsset(unitBundle, isRetry, 3));
        // GetSkinPass turns the padded unit id into the idle file segment for this user unit's
        // skin, so the skin rule here lives in BattleSkinData rather than in SkinID.
        StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/idle/" + "un" + skin.GetSkinPass(unitBundle.UnitID.Complete(4), userunitId) + "_idle_ani", UnitAnimName.Idle, 0, isRetry, 3));
        foreach (Skill skill in skillIDs)
        {
            if (skill.SkillID != 0)
            {
                SkillDataModel skillDataModel = CacheManager.SkillMasterData[skill.SkillID.ToString()];
                // cast_anim_id of 0 or less means the skill has no cast animation, and only the
                // attack clip is requested.
                int castAnim = CacheManager.SkillBaseMasterData[skillDataModel.base_id.ToString()].cast_anim_id;
                if (0 < castAnim && !castAnimID.Contains(castAnim))
                {
                    castAnimID.Add(castAnim);
                    // Each cast id needs two clips: segment "0001" stored as CastIn and "0002"
                    // stored as CastLoop. Both pass through GetSkillPass, so a skin can swap them
                    // per skill slot (skill.Index).
                    StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Cast/" + "uc" + castAnim.Complete(4) + skin.GetSkillPass("0001", userunitId, skill.Index) + "_ani", UnitAnimName.CastIn, castAnim, isRetry, 3));
                    StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Cast/" + "uc" + castAnim.Complete(4) + skin.GetSkillPass("0002", userunitId, skill.Index) + "_ani", UnitAnimName.CastLoop, castAnim, isRetry, 3));
                }
                // The attack clip is keyed by skill.SkillID through GetSkillAnimName, while the
                // file segment comes from GetSkillPass.
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Attack/" + "ua" + skin.GetSkillPass(skill.SkillID.Complete(4), userunitId, skill.Index) + "_ani", UnitAnimName.Action, skill.SkillID, isRetry, 3));
                SkillBaseDataModel skillBaseMaster = CacheManager.SkillBaseMasterData[skillDataModel.base_id.ToString()];
                // The branch count adds the base data's skill_branch to the skill's ButtonBranch.
                // For example, 1 + 1 = 2 requests "_01" and "_02".
                int branchCount = skillBaseMaster.skill_branch + skill.ButtonBranch;
                if (skillBaseMaster != null && 1 <= branchCount)
                {
                    for (int j = 1; j <= branchCount; j++)
                    {
                        // Branch clips go into SkillAnimClipDictionary under GetSkillAnimName() +
                        // "_" + j. For skill 123 with two branches, that gives the skill's name
                        // plus "_1" and "_2".
                        StartCoroutine(LoadBranchAnimClip(unitBundle, "/Character/C_Animation/Attack/" + "ua" + skill.SkillID.Complete(4) + "_0" + j + skin.GetSkillPass(string.Empty, userunitId, skill.Index) + "_ani", skill.SkillID, j, isRetry, 3));
                    }
                }
            }
        }
        // Each listed job loads a fixed set of "_uniqueNN" clips as Action clips, each under the
        // fixed id passed as anyAnimID. Anything that plays them must look them up by those same
        // ids.
        if (unit.job_id == (int)Job.Archer)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10107, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique02_ani", UnitAnimName.Action, 10108, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique03_ani", UnitAnimName.Action, 10109, isRetry, 3));
        }
        else if (unit.job_id == (int)Job.Warrior)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10203, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique02_ani", UnitAnimName.Action, 10204, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique03_ani", UnitAnimName.Action, 10205, isRetry, 3));
        }
        else if (unit.job_id == (int)Job.Thief)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10302, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique02_ani", UnitAnimName.Action, 10303, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique03_ani", UnitAnimName.Action, 10304, isRetry, 3));
        }
        else if (unit.job_id == (int)Job.Shielder)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10406, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique02_ani", UnitAnimName.Action, 10407, isRetry, 3));
        }
        else if (unit.job_id == (int)Job.Ranger)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10508, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique02_ani", UnitAnimName.Action, 10509, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique03_ani", UnitAnimName.Action, 10510, isRetry, 3));
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique04_ani", UnitAnimName.Action, 10511, isRetry, 3));
        }
        else
        {
            // Jobs not listed above load one unique clip keyed by 10000 + job_id. For example, job
            // 9 uses id 10009.
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Unique/" + "jo" + unit.job_id.Complete(4) + "_unique01_ani", UnitAnimName.Action, 10000 + unit.job_id, isRetry, 3));
        }
        // The ult clip is chosen from the unit's ougi_id through GetUltPassUserunitID and stored
        // as UnitAnimName.Ult.
        StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Ult/" + "uu" + skin.GetUltPassUserunitID(unit.ougi_id.Complete(4), userunitId) + "_ani", UnitAnimName.Ult, 0, isRetry, 3));
        if (weaponSkillID > 0)
        {
            WeaponMainSkillBaseDataModel weaponMainSkillBaseDataModel = null;
            int weaponCastAnim = 0;
            // If the weapon skill has no base row, weaponCastAnim stays 0 and no cast or branch
            // clips are requested, but the weapon attack clip is still requested below.
            if (CacheManager.WeaponMainSkillBaseMasterData.ContainsKey(weaponSkillID.ToString()))
            {
                weaponMainSkillBaseDataModel = CacheManager.WeaponMainSkillBaseMasterData[weaponSkillID.ToString()];
            }
            if (weaponMainSkillBaseDataModel != null)
            {
                weaponCastAnim = weaponMainSkillBaseDataModel.cast_anim_id;
            }
            // Skips the cast clips when a unit skill has already requested the same cast id, since
            // both would add the same CastIn and CastLoop keys.
            if (0 < weaponCastAnim && !castAnimID.Contains(weaponCastAnim))
            {
                castAnimID.Add(weaponCastAnim);
                // Weapon cast files use the fixed "0001"/"0002" segments with no skin lookup,
                // unlike the unit skill cast clips above.
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Cast/" + "uc" + weaponCastAnim.Complete(4) + "0001_ani", UnitAnimName.CastIn, weaponCastAnim, isRetry, 3));
                StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Cast/" + "uc" + weaponCastAnim.Complete(4) + "0002_ani", UnitAnimName.CastLoop, weaponCastAnim, isRetry, 3));
            }
            // The weapon attack clip is keyed by weaponSkillID + 100000, so weapon skill 12 is
            // stored under the name for 100012 rather than under 12.
            StartCoroutine(LoadAnimClip(unitBundle, "/Weapon/W_Animation/Attack/" + "wa" + weaponSkillID.Complete(4) + "_ani", UnitAnimName.Action, weaponSkillID + 100000, isRetry, 3));
            if (weaponMainSkillBaseDataModel != null && 1 <= weaponMainSkillBaseDataModel.skill_branch)
            {
                for (int i = 1; i <= weaponMainSkillBaseDataModel.skill_branch; i++)
                {
                    // Weapon branches use the same offset id. For example, weapon skill 12 with
                    // skill_branch 2 stores its clips under the name for 100012 plus "_1" and
                    // "_2".
                    StartCoroutine(LoadBranchAnimClip(unitBundle, "/Weapon/W_Animation/Attack/" + "wa" + weaponSkillID.Complete(4) + "_0" + i + "_ani", weaponSkillID + 100000, i, isRetry, 3));
                }
            }
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads a monster's model, idle clip, base clips, optional summon clip and one attack clip per
    /// command skill. The monster id is mapped to its base_id, which names every file here.
    /// </summary>
    public UnitBundle LoadMonster(int id, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = id;
        unitBundle.UnitBaseID = CacheManager.MonsterMasterData[id.ToString()].base_id;
        // The command table is read before any coroutine starts. Its values list the skills whose
        // attack clips are loaded below.
        Dictionary<string, MonsterCommandDataModel> monsterCommands = CacheManager.MonsterCommandMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadMonsterUnitAsset(unitBundle, isRetry));
        StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        // Base numbers 13, 17, 18 and 19 are skipped, so the loop requests 16 clips: 1–12, 14–16
        // and 20.
        for (int i = 1; i <= 20; i++)
        {
            if (i != 13 && i != 17 && i != 18 && i != 19)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_ba" + i.Complete(4) + "_ani", (UnitAnimName)i, 0, isRetry));
            }
        }
        // Base clip 19 is loaded only when the base monster's summon_anim is positive, and it is
        // stored as UnitAnimName.Summoned rather than as (UnitAnimName)19.
        if (0 < CacheManager.MonsterBaseMasterData[unitBundle.UnitBaseID.ToString()].summon_anim)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_ba" + 19.Complete(4) + "_ani", UnitAnimName.Summoned, 0, isRetry));
        }
        foreach (MonsterCommandDataModel value in monsterCommands.Values)
        {
            // Attack file names join the padded base id and the padded skill id with no separator.
            // Each clip is keyed by skill_id.
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + value.skill_id.Complete(4) + "_ani", UnitAnimName.Action, value.skill_id, isRetry));
            MonsterSkillDataModel monsterSkillDataModel = CacheManager.MonsterSkillMasterData[value.skill_id.ToString()];
            // A skill with break_parts and a positive change_skillid also needs the clip for the
            // replacement skill, keyed by that id.
            if (0 < monsterSkillDataModel.break_parts && 0 < monsterSkillDataModel.change_skillid)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + monsterSkillDataModel.change_skillid.Complete(4) + "_ani", UnitAnimName.Action, monsterSkillDataModel.change_skillid, isRetry));
            }
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads the monster from the M_Model_Set bundle and requests only the command attack clips. No
    /// idle or base clips are requested here.
    /// </summary>
    public UnitBundle LoadMonster2(int id, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = id;
        unitBundle.UnitBaseID = CacheManager.MonsterMasterData[id.ToString()].base_id;
        Dictionary<string, MonsterCommandDataModel> monsterCommands = CacheManager.MonsterCommandMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadMonsterUnitAsset2(unitBundle, isRetry));
        foreach (MonsterCommandDataModel value in monsterCommands.Values)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + value.skill_id.Complete(4) + "_ani", UnitAnimName.Action, value.skill_id, isRetry));
            MonsterSkillDataModel monsterSkillDataModel = CacheManager.MonsterSkillMasterData[value.skill_id.ToString()];
            if (0 < monsterSkillDataModel.break_parts && 0 < monsterSkillDataModel.change_skillid)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + monsterSkillDataModel.change_skillid.Complete(4) + "_ani", UnitAnimName.Action, monsterSkillDataModel.change_skillid, isRetry));
            }
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads only the monster's M_Model_Set bundle, with retries off. The returned bundle has no
    /// clips from this class.
    /// </summary>
    public UnitBundle LoadMonsterGachaItem(int unitID)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitID;
        unitBundle.UnitBaseID = CacheManager.MonsterMasterData[unitID.ToString()].base_id;
        StartCoroutine(LoadMonsterUnitAsset2(unitBundle, false));
        return unitBundle;
    }

    /// <summary>
    /// Same as LoadMonster minus the summon and break-part clips. It also loads the three story
    /// clips "us5000_ani" to "us5002_ani" from the character story folder.
    /// </summary>
    public UnitBundle LoadTutorialBattle3Monster(int id, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = id;
        unitBundle.UnitBaseID = CacheManager.MonsterMasterData[id.ToString()].base_id;
        Dictionary<string, MonsterCommandDataModel> monsterCommands = CacheManager.MonsterCommandMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadMonsterUnitAsset(unitBundle, isRetry));
        StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        for (int i = 1; i <= 20; i++)
        {
            if (i != 13 && i != 17 && i != 18 && i != 19)
            {
                StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_ba" + i.Complete(4) + "_ani", (UnitAnimName)i, 0, isRetry));
            }
        }
        foreach (MonsterCommandDataModel value in monsterCommands.Values)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + value.skill_id.Complete(4) + "_ani", UnitAnimName.Action, value.skill_id, isRetry));
        }
        for (int j = 5000; j <= 5002; j++)
        {
            // The number here is the raw loop value, not Complete-formatted. Each clip is stored
            // under (UnitAnimName)j for 5000–5002.
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Story/" + "us" + j + "_ani", (UnitAnimName)j, 0, isRetry));
        }
        return unitBundle;
    }

    /// <summary>
    /// M_Model_Set counterpart of LoadTutorialBattle3Monster: it loads the set bundle, the command
    /// attack clips and the three story clips, but no idle or base clips.
    /// </summary>
    public UnitBundle LoadTutorialBattle3Monster2(int id, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = id;
        unitBundle.UnitBaseID = CacheManager.MonsterMasterData[id.ToString()].base_id;
        Dictionary<string, MonsterCommandDataModel> monsterCommands = CacheManager.MonsterCommandMasterData[unitBundle.UnitID.ToString()];
        StartCoroutine(LoadMonsterUnitAsset2(unitBundle, isRetry));
        foreach (MonsterCommandDataModel value in monsterCommands.Values)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Attack/" + "ma" + unitBundle.UnitBaseID.Complete(4) + value.skill_id.Complete(4) + "_ani", UnitAnimName.Action, value.skill_id, isRetry));
        }
        for (int i = 5000; i <= 5002; i++)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Character/C_Animation/Story/" + "us" + i + "_ani", (UnitAnimName)i, 0, isRetry));
        }
        return unitBundle;
    }

    /// <summary>
    /// Takes a monster base id directly, with no master-data lookup, and loads the model, the idle
    /// clip and the listed base clips. Callers must pass the id that appears in the file names.
    /// </summary>
    public UnitBundle LoadMonsterSpecificAnim(int unitID, List<int> basicIds = null, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitID;
        unitBundle.UnitBaseID = unitID;
        StartCoroutine(LoadMonsterUnitAsset(unitBundle, isRetry));
        StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_idle_ani", UnitAnimName.Idle, 0, isRetry));
        // With no list, only the model and idle clip are pending.
        if (basicIds == null)
        {
            return unitBundle;
        }
        for (int i = 0; i < basicIds.Count; i++)
        {
            StartCoroutine(LoadAnimClip(unitBundle, "/Monster/M_Animation/Base/" + unitBundle.UnitBaseID.Complete(4) + "/mo" + unitBundle.UnitBaseID.Complete(4) + "_ba" + basicIds[i].Complete(4) + "_ani", (UnitAnimName)basicIds[i], 0, isRetry));
        }
        return unitBundle;
    }

    /// <summary>
    /// Loads only the M_Model_Set bundle. Instead of requesting clips, it records the enum names of
    /// the wanted animations in AdventureMonsterAnimNames, with Idle always first, for whoever
    /// plays them.
    /// </summary>
    public UnitBundle LoadMonsterSpecificAnim2(int unitID, List<int> basicIds = null, bool isRetry = true)
    {
        UnitBundle unitBundle = new UnitBundle();
        unitBundle.UnitID = unitID;
        unitBundle.UnitBaseID = unitID;
        StartCoroutine(LoadMonsterUnitAsset2(unitBundle, isRetry));
        unitBundle.AdventureMonsterAnimNames = new List<string>();
        unitBundle.AdventureMonsterAnimNames.Add(UnitAnimName.Idle.ToString());
        if (basicIds == null)
        {
            return unitBundle;
        }
        for (int i = 0; i < basicIds.Count; i++)
        {
            // Each id is converted to its UnitAnimName name. For example, the list [3] adds Idle
            // followed by ((UnitAnimName)3).ToString().
            unitBundle.AdventureMonsterAnimNames.Add(((UnitAnimName)basicIds[i]).ToString());
        }
        return unitBundle;
    }

    /// <summary>
    /// The weapon id doubles as WeaponBaseID, which names the "uw" file that LoadWeaponAsset
    /// requests.
    /// </summary>
    public WeaponBundle LoadWeapon(int weaponID)
    {
        WeaponBundle weaponBundle = new WeaponBundle();
        weaponBundle.WeaponID = weaponID;
        weaponBundle.WeaponBaseID = weaponID;
        StartCoroutine(LoadWeaponAsset(weaponBundle));
        return weaponBundle;
    }

    /// <summary>
    /// The aura id doubles as WeaponAuraBaseID, which names the "we" file that LoadWeaponAuraAsset
    /// requests.
    /// </summary>
    public WeaponAuraBundle LoadWeaponAura(int auraID)
    {
        WeaponAuraBundle weaponAuraBundle = new WeaponAuraBundle();
        weaponAuraBundle.WeaponAuraID = auraID;
        weaponAuraBundle.WeaponAuraBaseID = auraID;
        StartCoroutine(LoadWeaponAuraAsset(weaponAuraBundle));
        return weaponAuraBundle;
    }

    /// <summary>
    /// Finds the owning user's first main weapon for unit_id and swaps it onto Obj. A missing unit,
    /// or a first slot of 0, gives weaponId 0, and the coroutine then does nothing.
    /// </summary>
    public void SetWeapon(GameObject Obj, int unit_id, int layer_id)
    {
        int weaponId = 0;
        if (Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unit_id) != null)
        {
            // main_weapon_ids[0] is a user-weapon key into userWeaponData. Its row's weapon_id is
            // the master weapon id that LoadWeapon needs.
            weaponId = ((Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unit_id).main_weapon_ids[0] != 0L) ? Singleton<GameDataManager>.Instance.userWeaponData.Data[Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unit_id).main_weapon_ids[0]].weapon_id : 0);
        }
        StartCoroutine(SetWeaponModelCoroutine(Obj, unit_id, weaponId, layer_id));
    }

    /// <summary>
    /// Waits for the weapon bundle, then replaces Obj's "weapon" and "sub_weapon" children with the
    /// loaded model's parts, puts every new part on layer_id and adjusts renderer scale for the
    /// unit's size.
    /// </summary>
    private IEnumerator SetWeaponModelCoroutine(GameObject Obj, int unit_id, int weapon_id, int layer_id)
    {
        if (weapon_id > 0)
        {
            WeaponBundle weapon = Singleton<UnitLoader>.Instance.LoadWeapon(weapon_id);
            while (!weapon.IsDone)
            {
                // Yields one frame per check until the bundle's loads have finished.
                yield return 0;
            }
            // The defaults are hidden and renamed first, so that once the new parts are moved
            // under Obj, only the new parts carry the names "weapon" and "sub_weapon".
            Transform[] componentsInChildren = Obj.transform.GetComponentsInChildren<Transform>(true);
            Transform def_main_weapon = null;
            Transform def_sub_weapon = null;
            foreach (Transform transform in componentsInChildren)
            {
                if (transform.name == "weapon")
                {
                    def_main_weapon = transform;
                    transform.gameObject.SetActive(false);
                    transform.gameObject.name = "weapon_def";
                }
                if (transform.name == "sub_weapon")
                {
                    def_sub_weapon = transform;
                    transform.gameObject.SetActive(false);
                    transform.gameObject.name = "sub_weapon_def";
                }
            }
            GameObject weaponModel = Instantiate(weapon.WeaponAsset) as GameObject;
            weaponModel.transform.SetParent(Obj.transform);
            componentsInChildren = null;
            componentsInChildren = weaponModel.transform.GetComponentsInChildren<Transform>(true);
            Transform sub_weapon = null;
            Transform main_Weapon = null;
            foreach (Transform weaponPart in componentsInChildren)
            {
                // Every transform of the new model moves to layer_id, including the parts that are
                // later moved to Obj.
                weaponPart.gameObject.layer = layer_id;
                if (weaponPart.name == "sub_weapon")
                {
                    sub_weapon = weaponPart;
                }
                if (weaponPart.name == "weapon")
                {
                    main_Weapon = weaponPart;
                }
            }
            // The parts move out of the instantiated root so that it can be destroyed below
            // without taking them with it.
            sub_weapon.SetParent(Obj.transform);
            main_Weapon.SetParent(Obj.transform);
            MeshRenderer[] childs = sub_weapon.GetComponentsInChildren<MeshRenderer>(true);
            MeshRenderer[] childs2 = main_Weapon.GetComponentsInChildren<MeshRenderer>(true);
            MeshRenderer[] subWeaponRenderers = childs;
            // Each renderer's x and y scale is divided by the unit's size. For example, with size
            // 2 a scale of 1 becomes 0.5.
            for (int j = 0; j < subWeaponRenderers.Length; j++)
            {
                subWeaponRenderers[j].transform.localScale = new Vector2(subWeaponRenderers[j].transform.localScale.x / (float)CacheManager.UnitMasterData[unit_id.ToString()].size, subWeaponRenderers[j].transform.localScale.y / (float)CacheManager.UnitMasterData[unit_id.ToString()].size);
            }
            MeshRenderer[] mainWeaponRenderers = childs2;
            for (int j = 0; j < mainWeaponRenderers.Length; j++)
            {
                mainWeaponRenderers[j].transform.localScale = new Vector2(mainWeaponRenderers[j].transform.localScale.x / (float)CacheManager.UnitMasterData[unit_id.ToString()].size, mainWeaponRenderers[j].transform.localScale.y / (float)CacheManager.UnitMasterData[unit_id.ToString()].size);
            }
            // The old parts are moved up to Obj's parent before being destroyed, so they leave
            // Obj's hierarchy at once. The now-empty weapon root is destroyed as well.
            def_main_weapon.SetParent(Obj.transform.parent);
            def_sub_weapon.SetParent(Obj.transform.parent);
            MonoBehaviourCustom.Destroy(def_main_weapon.gameObject);
            MonoBehaviourCustom.Destroy(def_sub_weapon.gameObject);
            MonoBehaviourCustom.Destroy(weaponModel);
        }
    }

    /// <summary>
    /// Starts the unit load and an optional weapon load, then returns a UnitAndWeapon that
    /// LoadUnitAndWeapon fills with the instantiated model. weapon_id 0 means no weapon, and the
    /// model keeps its default parts.
    /// </summary>
    public UnitAndWeapon LoadUnitSpecificAnimAndWeapon(UnitAssetPath unitAsset, int weapon_id = 0, List<int> basicIds = null, bool isRetry = true, bool isCheckParent = false, GameObject parentObj = null)
    {
        UnitBundle load_Mobj = null;
        WeaponBundle load_wepon = null;
        UnitAndWeapon unwp = new UnitAndWeapon();
        load_Mobj = LoadUnitSpecificAnim(unitAsset, basicIds, isRetry);
        if (weapon_id != 0)
        {
            load_wepon = Singleton<UnitLoader>.Instance.LoadWeapon(weapon_id);
        }
        // isCheckParent and parentObj let the caller abandon instantiation if the parent object is
        // gone by the time loading finishes.
        StartCoroutine(LoadUnitAndWeapon(unitAsset, unwp, load_Mobj, load_wepon, isCheckParent, parentObj));
        return unwp;
    }

    /// <summary>
    /// Same as LoadUnitSpecificAnimAndWeapon, except that the unit load also requests emotion clips
    /// through LoadUnitSpecificAnimAndEmotion.
    /// </summary>
    public UnitAndWeapon LoadUnitSpecificAnimAndEmotionAndWeapon(UnitAssetPath unitAsset, int weapon_id = 0, List<int> basicIds = null, List<int> emotionIds = null, bool isRetry = true, bool isCheckParent = false, GameObject parentObj = null)
    {
        UnitBundle load_Mobj = null;
        WeaponBundle load_wepon = null;
        UnitAndWeapon unwp = new UnitAndWeapon();
        load_Mobj = LoadUnitSpecificAnimAndEmotion(unitAsset, basicIds, emotionIds, isRetry);
        if (weapon_id != 0)
        {
            load_wepon = Singleton<UnitLoader>.Instance.LoadWeapon(weapon_id);
        }
        StartCoroutine(LoadUnitAndWeapon(unitAsset, unwp, load_Mobj, load_wepon, isCheckParent, parentObj));
        return unwp;
    }

    /// <summary>
    /// Waits for the unit, then the weapon, instantiates the model, and fills load.UnitObj before
    /// setting load.IsDone. On a timeout or an abandoned parent, IsDone is never set, so callers
    /// must also watch IsTimeout.
    /// </summary>
    private IEnumerator LoadUnitAndWeapon(UnitAssetPath unitAsset, UnitAndWeapon load, UnitBundle unit, WeaponBundle weapon, bool isCheckParent = false, GameObject parentObj = null)
    {
        while (!unit.IsDone)
        {
            yield return 0;
        }
        // A unit timeout ends the routine without waiting for the weapon or creating anything.
        if (unit.IsTimeout)
        {
            load.IsTimeout = true;
        }
        else
        {
            if (weapon != null)
            {
                while (!weapon.IsDone)
                {
                    yield return 0;
                }
                if (weapon.IsTimeout)
                {
                    load.IsTimeout = true;
                    yield break;
                }
            }
            // Unity's == treats a destroyed GameObject as null. A parent that was torn down during
            // loading therefore stops the routine before a model is created.
            if (isCheckParent && parentObj == null)
            {
                unit = null;
                yield break;
            }
            GameObject model = unit.InstantiateModel(true);
            // The model is turned 180° around Y and scaled uniformly in x and y by the unit's
            // master size. For example, size 1.5 gives a scale of (1.5, 1.5, 1).
            model.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            double size = CacheManager.UnitMasterData[unitAsset.unit_id.ToString()].size;
            model.transform.localScale = new Vector3((float)size, (float)size, 1f);
            if (weapon != null)
            {
                // Hides and renames the model's default weapon parts, as in
                // SetWeaponModelCoroutine, so only the new parts keep the lookup names.
                Transform[] componentsInChildren = model.transform.GetComponentsInChildren<Transform>(true);
                Transform def_main_weapon = null;
                Transform def_sub_weapon = null;
                foreach (Transform transform in componentsInChildren)
                {
                    if (transform.name == "weapon")
                    {
                        def_main_weapon = transform;
                        transform.gameObject.SetActive(false);
                        transform.gameObject.name = "weapon_def";
                    }
                    if (transform.name == "sub_weapon")
                    {
                        def_sub_weapon = transform;
                        transform.gameObject.SetActive(false);
                        transform.gameObject.name = "sub_weapon_def";
                    }
                }
                GameObject weaponModel = Instantiate(weapon.WeaponAsset) as GameObject;
                weaponModel.transform.SetParent(model.transform);
                componentsInChildren = null;
                componentsInChildren = weaponModel.transform.GetComponentsInChildren<Transform>(true);
                Transform sub_weapon = null;
                Transform main_Weapon = null;
                foreach (Transform weaponPart in componentsInChildren)
                {
                    if (weaponPart.name == "sub_weapon")
                    {
                        sub_weapon = weaponPart;
                    }
                    if (weaponPart.name == "weapon")
                    {
                        main_Weapon = weaponPart;
                    }
                }
                sub_weapon.SetParent(model.transform);
                main_Weapon.SetParent(model.transform);
                // Only the grandchildren of each weapon part are rescaled, dividing x and y by the
                // model's scale. With size 1.5, a scale of 1 becomes about 0.667.
                foreach (Transform subChild in sub_weapon)
                {
                    foreach (Transform child in subChild)
                    {
                        child.localScale = new Vector2(child.localScale.x / model.transform.localScale.x, child.localScale.y / model.transform.localScale.y);
                    }
                }
                foreach (Transform subChild in main_Weapon)
                {
                    foreach (Transform child in subChild)
                    {
                        child.localScale = new Vector2(child.localScale.x / model.transform.localScale.x, child.localScale.y / model.transform.localScale.y);
                    }
                }
                // The default parts are moved up to the model's parent and destroyed, and so is
                // the emptied weapon root.
                def_main_weapon.SetParent(model.transform.parent);
                def_sub_weapon.SetParent(model.transform.parent);
                MonoBehaviourCustom.Destroy(def_main_weapon.gameObject);
                MonoBehaviourCustom.Destroy(def_sub_weapon.gameObject);
                MonoBehaviourCustom.Destroy(weaponModel);
            }
            // UnitObj is set before IsDone, so a caller that sees IsDone can use UnitObj at once.
            load.UnitObj = model;
            load.IsDone = true;
        }
    }

    /// <summary>
    /// Requests the weapon model bundle "uw" + base id + "_pre" and stores it in WeaponAsset unless
    /// the response timed out.
    /// </summary>
    private IEnumerator LoadWeaponAsset(WeaponBundle weapon, bool isRetry = true)
    {
        weapon.loadingCount++;
        string url = "/Weapon/W_Model/" + "uw" + weapon.WeaponBaseID.Complete(4) + "_pre";
        // The using block disposes the response once the asset reference has been taken.
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry))
        {
            // The loop exits on completion or on timeout, whichever comes first.
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            // loadedCount rises on both success and timeout, so the loaded and loading counts
            // match even when a load fails.
            weapon.loadedCount++;
            if (res.isTimeout)
            {
                weapon.IsTimeout = true;
            }
            else
            {
                weapon.WeaponAsset = res.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Same pattern as LoadWeaponAsset, for the aura bundle "we" + base id + "_pre" from the weapon
    /// effect folder.
    /// </summary>
    private IEnumerator LoadWeaponAuraAsset(WeaponAuraBundle aura, bool isRetry = true)
    {
        aura.loadingCount++;
        string url = "/Weapon/W_Effect/WeaponEff/" + "we" + aura.WeaponAuraBaseID.Complete(4) + "_pre";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            aura.loadedCount++;
            if (res.isTimeout)
            {
                aura.IsTimeout = true;
            }
            else
            {
                aura.WeaponAuraAsset = res.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Requests the ally model bundle and stores it in UnitAsset. intDontDestroyType is passed
    /// through to LoadAssetBundle, and the battle and gacha loads pass 3.
    /// </summary>
    private IEnumerator LoadAllyUnitAsset(UnitBundle unit, bool isRetry = true, int intDontDestroyType = 0)
    {
        unit.loadingCount++;
        string url = string.Empty;
        // Skin 0 gives "un" + id + "_pre". For example, skin 2 gives "un" + id + "_s" +
        // 2.Complete(4) + "_pre".
        url = ((unit.SkinID != 0) ? ("/Character/C_Model/" + "un" + unit.UnitID.Complete(4) + "_s" + unit.SkinID.Complete(4) + "_pre") : ("/Character/C_Model/" + "un" + unit.UnitID.Complete(4) + "_pre"));
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry, false, intDontDestroyType))
        {
            // The loop ends on IsDone, and isTimeout is then read from the finished response.
            while (!res.IsDone)
            {
                yield return 0;
            }
            unit.loadedCount++;
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
            }
            else
            {
                unit.UnitAsset = res.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Requests the monster model "mo" + base id + "_pre" from M_Model.
    /// </summary>
    private IEnumerator LoadMonsterUnitAsset(UnitBundle unit, bool isRetry = true)
    {
        unit.loadingCount++;
        string url = "/Monster/M_Model/" + "mo" + unit.UnitBaseID.Complete(4) + "_pre";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            unit.loadedCount++;
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
            }
            else
            {
                unit.UnitAsset = res.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Requests the model set "mk" + base id + "_pre" from M_Model_Set. This is the asset used by
    /// the Load...2 and gacha monster methods.
    /// </summary>
    private IEnumerator LoadMonsterUnitAsset2(UnitBundle unit, bool isRetry = true)
    {
        unit.loadingCount++;
        string url = "/Monster/M_Model_Set/" + "mk" + unit.UnitBaseID.Complete(4) + "_pre";
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            unit.loadedCount++;
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
            }
            else
            {
                unit.UnitAsset = res.AssetBundle;
            }
        }
    }

    /// <summary>
    /// Loads one clip and files it by kind. Action, CastIn and CastLoop clips are keyed by names
    /// derived from anyAnimID, and every other kind is keyed by animName itself, with anyAnimID
    /// ignored.
    /// </summary>
    private IEnumerator LoadAnimClip(UnitBundle unit, string url, UnitAnimName animName, int anyAnimID, bool isRetry = true, int intDontDestroyType = 0)
    {
        unit.loadingCount++;
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry, false, intDontDestroyType))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            unit.loadedCount++;
            // On a timeout, nothing is added, and the whole bundle is marked as timed out.
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
            }
            else if (animName == UnitAnimName.Action)
            {
                // anyAnimID identifies the skill, unique action or weapon skill (already offset by
                // 100000), and GetSkillAnimName turns it into the dictionary key.
                unit.SkillAnimClipDictionary.Add(anyAnimID.GetSkillAnimName(), (AnimationClip)res.AssetBundle);
            }
            else if (animName == UnitAnimName.CastIn)
            {
                unit.CastInAnimClipDictionary.Add(anyAnimID.GetCastInAnimName(), (AnimationClip)res.AssetBundle);
            }
            else if (animName == UnitAnimName.CastLoop)
            {
                unit.CastLoopAnimClipDictionary.Add(anyAnimID.GetCastLoopAnimName(), (AnimationClip)res.AssetBundle);
            }
            else
            {
                // Idle, base, summon, emotion and story clips all land here, so two requests with
                // the same animName on one bundle would share a key.
                unit.AnimClipDictionary.Add(animName, (AnimationClip)res.AssetBundle);
            }
        }
    }

    /// <summary>
    /// Loads one branch of a skill and stores it under the skill's name plus "_" and the branch
    /// number, alongside the main clip in SkillAnimClipDictionary.
    /// </summary>
    private IEnumerator LoadBranchAnimClip(UnitBundle unit, string url, int skillID, int branchID, bool isRetry = true, int intDontDestroyType = 0)
    {
        unit.loadingCount++;
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry, false, intDontDestroyType))
        {
            while (!res.IsDone)
            {
                yield return 0;
            }
            unit.loadedCount++;
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
                // Leaves before the add on a timeout, so a failed branch never creates an entry.
                yield break;
            }
            // For branch 3 of skill 45, the key is 45.GetSkillAnimName() + "_3".
            unit.SkillAnimClipDictionary.Add(skillID.GetSkillAnimName() + "_" + branchID, (AnimationClip)res.AssetBundle);
        }
    }

    /// <summary>
    /// Loads one emotion effect and stores the asset as-is, without a cast, under the raw emotion
    /// id's UnitAnimName.
    /// </summary>
    private IEnumerator LoadEmotionEff(UnitBundle unit, string url, UnitAnimName animName, bool isRetry = true)
    {
        unit.loadingCount++;
        // The explicit 0 and empty string are passed to LoadAssetBundle's extra parameters.
        using (NetworkManager.NetworkResponse res = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, isRetry, false, 0, string.Empty))
        {
            while (!res.IsDone && !res.isTimeout)
            {
                yield return 0;
            }
            unit.loadedCount++;
            if (res.isTimeout)
            {
                unit.IsTimeout = true;
            }
            else
            {
                unit.EmotionEffectDictionary.Add(animName, res.AssetBundle);
            }
        }
    }

    /// <summary>
    /// Empties the shared UnitAnimEffects cache, setting each entry to null before clearing.
    /// </summary>
    public void ClearCache()
    {
        List<string> keys = new List<string>();
        // Keys are copied into a list first because writing values while enumerating Keys can
        // invalidate the enumerator.
        foreach (string key in UnitAnimEffects.Keys)
        {
            keys.Add(key);
        }
        foreach (string item in keys)
        {
            UnitAnimEffects[item] = null;
        }
        UnitAnimEffects.Clear();
    }
}
