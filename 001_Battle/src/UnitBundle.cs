/*
 * Keeps one unit's loaded model asset together with the animation clips gathered for it, and turns
 * them into ready-to-play GameObjects. Loading code fills the fields and raises loadedCount and
 * loadingCount, and IsDone reports when every started load has finished. Each Instantiate method
 * clones UnitAsset, sets its rotation to 180 degrees about Y, makes sure an Animation component
 * exists and registers clips by name before returning the clone. The variants differ in where the
 * clips come from: the stored dictionaries, the asset's own clips renamed by filename pattern, or
 * the clips of another object passed in for allies.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// ユニットアセットバンドルクラス
/// </summary>
public class UnitBundle
{
	public int UnitID;                                                // ユニットID
	/// <summary>
	/// UnitBaseID keys MonsterBaseMasterData in the monster and adventure scaling paths, while
	/// UnitID keys UnitMasterData when InstantiateModel builds a unit.
	/// </summary>
	public int UnitBaseID;
	public int SkinID;                                                // スキンID
	public bool IsTimeout;                                            // タイムアウトフラグ
	public Object UnitAsset;                                          // ユニットアセット
	/// <summary>
	/// Motion names, as UnitAnimName strings, that InstantiateAdventureMonsterModel puts back after
	/// renaming the asset's built-in clips; null or empty leaves the clone's clips untouched.
	/// </summary>
	public List<string> AdventureMonsterAnimNames = null;             // 冒険の雑魚敵アニメーション
	/// <summary>
	/// Only read here by IsDone, which compares it with loadingCount.
	/// </summary>
	public int loadedCount = 0;                                       // ロード完了したアセット数
	public int loadingCount = 0;                                      // ロードしたアセット数
	/// <summary>
	/// Clips in these dictionaries are registered with AddClip under their key's ToString(), so
	/// UnitAnimName.Idle becomes the state name "Idle" that the Instantiate methods play.
	/// </summary>
	public IDictionary<UnitAnimName, AnimationClip> AnimClipDictionary = new Dictionary<UnitAnimName, AnimationClip>();  // モーション名とアニメーションが入った辞書
	public IDictionary<string, AnimationClip> SkillAnimClipDictionary = new Dictionary<string, AnimationClip>();        // スキルIDとアニメーションが入った辞書	
	public IDictionary<string, AnimationClip> CastInAnimClipDictionary = new Dictionary<string, AnimationClip>();        // スキルIDとインカンテーションアニメーションが入った辞書
	public IDictionary<string, AnimationClip> CastLoopAnimClipDictionary = new Dictionary<string, AnimationClip>();      // スキルIDとループアニメーションが入った辞書
	public IDictionary<UnitAnimName, Object> EmotionEffectDictionary = new Dictionary<UnitAnimName, Object>();			// アニメーション名と表情アニメーションが入った辞書
	public IDictionary<UnitAnimName, string> EmotionSEDictionary = new Dictionary<UnitAnimName, string>();				// アニメーション名と表情アニメーションのSE名が入った辞書

    /// <summary>
    /// ロード完了を確認
    /// </summary>
    public bool IsDone
    {
        get
        {
            // Both checks are needed: with nothing started (0 of 0) the counts are equal but the
            // result is false; with 2 of 3 loaded it is false, and with 3 of 3 it becomes true.
            return this.loadedCount != 0 && this.loadedCount == this.loadingCount;
        }
    }

    /// <summary>
    /// ユニット生成
    /// </summary>
    /// <returns></returns>
	public GameObject InstantiateModel(bool isUnit = true)
    {
        // The explicit cast requires UnitAsset to be a GameObject; any other Object type makes it
        // throw InvalidCastException.
        var unit = (GameObject)Object.Instantiate(this.UnitAsset);

        // オブジェクトの向きを調整
        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

		//エフェクトサイズ
		var size = isUnit ? CacheManager.UnitMasterData [UnitID.ToString ()].size.ToSingle () : CacheManager.MonsterBaseMasterData [UnitBaseID.ToString()].size.ToSingle ();
        // isUnit picks the size source: UnitMasterData by UnitID for units, MonsterBaseMasterData
        // by UnitBaseID otherwise. X and Y take the size and Z stays 1, so a size of 1.5 gives
        // localScale (1.5, 1.5, 1).
        unit.transform.localScale = new Vector3(size, size, 1);

        // モーションを登録
        Animation animation = unit.GetComponent<Animation>();
        if (animation == null)
        {
            // Assets without their own Animation component get an empty one, so clips can still be
            // registered on the clone.
            animation = unit.AddComponent<Animation>();
        }
        // With animatePhysics on, the Animation component advances in the physics loop rather than
        // every rendered frame.
        animation.animatePhysics = true;

        // 通常アニメーションを入れる
        foreach (var anim in (AnimClipDictionary))
        {
            // AddClip replaces a clip that already has the same name, so the four loops run in a
            // fixed order and a later dictionary wins on a clash: skill, cast-in and cast-loop
            // keys override normal motions of the same name.
            animation.AddClip(anim.Value, anim.Key.ToString());
        }

		// スキル発動アニメーションを入れる
		foreach (var anim in (SkillAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// スキルインカンテーションアニメーションを入れる
		foreach (var anim in (CastInAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// スキルループアニメーションを入れる
		foreach (var anim in (CastLoopAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

        // アイドリングアニメーションを再生
        animation.Play(UnitAnimName.Idle.ToString());

        return unit;
    }

    /// <summary>
    /// 冒険モードの雑魚敵アニメーション生成
    /// </summary>
    public GameObject InstantiateAdventureMonsterModel()
    {
        // Unlike InstantiateModel, this path adds nothing from the dictionaries, only renames the
        // asset's own clips and never starts playback.
        GameObject unit = (GameObject)Object.Instantiate(this.UnitAsset);

        // オブジェクトの向きを調整
        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

        // Scale comes from MonsterBaseMasterData keyed by UnitBaseID, with Z fixed at 1 as in
        // InstantiateModel.
        var size = CacheManager.MonsterBaseMasterData[UnitBaseID.ToString()].size.ToSingle();
        unit.transform.localScale = new Vector3(size, size, 1);

        // モーションを登録
        Animation animation = unit.GetComponent<Animation>();
        if (animation == null)
        {
            animation = unit.AddComponent<Animation>();
        }
        animation.animatePhysics = true;

        // 更新前に用意されていたモーションを入れる
        if (AdventureMonsterAnimNames != null && 0 < AdventureMonsterAnimNames.Count)
        {
            // Holds the name picked for the current clip; each pass either overwrites it or skips
            // the clip.
            string animName = null;

            // 置き換え対象のモーション名の辞書
            var basedClipDictionary = new Dictionary<string, AnimationClip>();

            // Clips are matched by substring of their clip name: 0001_ani to 0020_ani map to fixed
            // UnitAnimName motions and _idle_ani to Idle, tested in order so the first match wins;
            // a clip matching none is left registered as it is.
            foreach (AnimationState clip in animation)
            {
                // ファイル名からアニメーション名を抽出
                if (clip.clip.name.Contains("0001_ani"))
                {
                    animName = UnitAnimName.Walk.ToString();
                }
                else if (clip.clip.name.Contains("0002_ani"))
                {
                    animName = UnitAnimName.Run.ToString();
                }
                else if (clip.clip.name.Contains("0003_ani"))
                {
                    animName = UnitAnimName.GroundDamageIn.ToString();
                }
                else if (clip.clip.name.Contains("0004_ani"))
                {
                    animName = UnitAnimName.GroundDamageOut.ToString();
                }
                else if (clip.clip.name.Contains("0005_ani"))
                {
                    animName = UnitAnimName.AirDamageIn.ToString();
                }
                else if (clip.clip.name.Contains("0006_ani"))
                {
                    animName = UnitAnimName.AirDamageJoint.ToString();
                }
                else if (clip.clip.name.Contains("0007_ani"))
                {
                    animName = UnitAnimName.AirDamageOut.ToString();
                }
                else if (clip.clip.name.Contains("0008_ani"))
                {
                    animName = UnitAnimName.Kirimomi.ToString();
                }
                else if (clip.clip.name.Contains("0009_ani"))
                {
                    animName = UnitAnimName.Daisharin.ToString();
                }
                else if (clip.clip.name.Contains("0010_ani"))
                {
                    animName = UnitAnimName.Float.ToString();
                }
                else if (clip.clip.name.Contains("0011_ani"))
                {
                    animName = UnitAnimName.Landing.ToString();
                }
                else if (clip.clip.name.Contains("0012_ani"))
                {
                    animName = UnitAnimName.GroundPassive.ToString();
                }
                else if (clip.clip.name.Contains("0013_ani"))
                {
                    animName = UnitAnimName.AirPassive.ToString();
                }
                else if (clip.clip.name.Contains("0014_ani"))
                {
                    animName = UnitAnimName.Bound.ToString();
                }
                else if (clip.clip.name.Contains("0015_ani"))
                {
                    animName = UnitAnimName.Down.ToString();
                }
                else if (clip.clip.name.Contains("0016_ani"))
                {
                    animName = UnitAnimName.Fall.ToString();
                }
                else if (clip.clip.name.Contains("0017_ani"))
                {
                    animName = UnitAnimName.Step.ToString();
                }
                else if (clip.clip.name.Contains("0018_ani"))
                {
                    animName = UnitAnimName.Backstep.ToString();
                }
                else if (clip.clip.name.Contains("0019_ani"))
                {
                    animName = UnitAnimName.Summoned.ToString();
                }
                else if (clip.clip.name.Contains("0020_ani"))
                {
                    animName = UnitAnimName.Paralysis.ToString();
                }
                else if (clip.clip.name.Contains("_idle_ani"))
                {
                    animName = UnitAnimName.Idle.ToString();
                }
                else
                {
                    continue;
                }

                // Dictionary.Add throws on a duplicate key, so at most one clip in the asset may
                // map to each motion name.
                basedClipDictionary.Add(animName, clip.clip);
            }

            // 同名のアニメーションをいったん削除
            foreach (var clipName in basedClipDictionary.Values)
            {
                // Removal runs only after the enumeration above has finished, so the states being
                // iterated are not changed mid-loop; removing by clip drops every state that uses
                // that clip.
                animation.RemoveClip(clipName);
            }

            // 登場アニメーションがないので通常アニメーションに戻しておく
            foreach (var basedClip in basedClipDictionary)
            {
                // Only motions listed in AdventureMonsterAnimNames come back, now under their
                // UnitAnimName name; for example a clip named with 0003_ani returns as
                // GroundDamageIn only if that string is in the list, otherwise it is gone from the
                // clone.
                if (AdventureMonsterAnimNames.Contains(basedClip.Key))
                {
                    animation.AddClip(basedClip.Value, basedClip.Key);
                }
            }

        }

        return unit;
    }

    /// <summary>
    /// ディスインテグレートなし
    /// </summary>
    /// <returns></returns>
    public GameObject InstantiateModelInBattle()
    {
        // Same steps as InstantiateModel, except that localScale is left as it comes from the
        // asset.
        var unit = (GameObject)Object.Instantiate(this.UnitAsset);

		// オブジェクトの向きを調整
        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

		// モーションを登録
		Animation animation = unit.GetComponent<Animation>();
		if (animation == null)
		{
			animation = unit.AddComponent<Animation>();
		}
		animation.animatePhysics = true;

        // 通常アニメーションを入れる
        foreach (var anim in (AnimClipDictionary))
        {
            animation.AddClip(anim.Value, anim.Key.ToString());
        }

		// スキル発動アニメーションを入れる
		foreach (var anim in (SkillAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// スキルインカンテーションアニメーションを入れる
		foreach (var anim in (CastInAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// スキルループアニメーションを入れる
		foreach (var anim in (CastLoopAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// アイドリングアニメーションを再生
		animation.Play(UnitAnimName.Idle.ToString());

        return unit;
    }

    /// <summary>
    /// 味方モデル (戦闘時)
    /// </summary>
    /// <param name="baseAnimations"></param>
    /// <returns></returns>
    public GameObject InstantiateAllyModelInBattle(GameObject baseAnimations)
    {
        // Body motions come from baseAnimations rather than from this asset, while Idle, Ult,
        // GutsPose and skill clips come from this bundle's dictionaries; the asset's own clips
        // stay registered under their original names.
        GameObject unit = (GameObject)Object.Instantiate(this.UnitAsset);

        // オブジェクトの向きを調整
        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

        // モーションを登録
        Animation animation = unit.GetComponent<Animation>();
        if (animation == null)
        {
            animation = unit.AddComponent<Animation>();
        }
        animation.animatePhysics = true;

		// アニメーター取得
		Animator animator = unit.GetComponent<Animator>();
		// The WorldSpaceEffect parameter is only set when the clone carries an Animator.
		if (animator != null)
		{
			// エフェクトの打つ位置をアニメーションの座標に合わせる
			animator.SetBool("WorldSpaceEffect", true);
		}

		// baseAnimations must carry an Animation component; without one GetComponent returns null
		// and the foreach below throws.
		Animation baseAnimation = baseAnimations.GetComponent<Animation>();
        string anim = null;
        // This mapping has no entry for 0013_ani, 0019_ani or _idle_ani, so those clips of the
        // base object are not copied; each mapped clip is added under its motion name without
        // removing anything.
        foreach (AnimationState clip in baseAnimation)
        {
            // ファイル名からアニメーション名を抽出
            if (clip.clip.name.Contains("0001_ani"))
            {
                anim = UnitAnimName.Walk.ToString();
            }
            else if (clip.clip.name.Contains("0002_ani"))
            {
                anim = UnitAnimName.Run.ToString();
            }
            else if (clip.clip.name.Contains("0003_ani"))
            {
                anim = UnitAnimName.GroundDamageIn.ToString();
            }
            else if (clip.clip.name.Contains("0004_ani"))
            {
                anim = UnitAnimName.GroundDamageOut.ToString();
            }
            else if (clip.clip.name.Contains("0005_ani"))
            {
                anim = UnitAnimName.AirDamageIn.ToString();
            }
            else if (clip.clip.name.Contains("0006_ani"))
            {
                anim = UnitAnimName.AirDamageJoint.ToString();
            }
            else if (clip.clip.name.Contains("0007_ani"))
            {
                anim = UnitAnimName.AirDamageOut.ToString();
            }
            else if (clip.clip.name.Contains("0008_ani"))
            {
                anim = UnitAnimName.Kirimomi.ToString();
            }
            else if (clip.clip.name.Contains("0009_ani"))
            {
                anim = UnitAnimName.Daisharin.ToString();
            }
            else if (clip.clip.name.Contains("0010_ani"))
            {
                anim = UnitAnimName.Float.ToString();
            }
            else if (clip.clip.name.Contains("0011_ani"))
            {
                anim = UnitAnimName.Landing.ToString();
            }
            else if (clip.clip.name.Contains("0012_ani"))
            {
                anim = UnitAnimName.GroundPassive.ToString();
            }
            else if (clip.clip.name.Contains("0014_ani"))
            {
                anim = UnitAnimName.Bound.ToString();
            }
            else if (clip.clip.name.Contains("0015_ani"))
            {
                anim = UnitAnimName.Down.ToString();
            }
            else if (clip.clip.name.Contains("0016_ani"))
            {
                anim = UnitAnimName.Fall.ToString();
            }
            else if (clip.clip.name.Contains("0017_ani"))
            {
                anim = UnitAnimName.Step.ToString();
            }
            else if (clip.clip.name.Contains("0018_ani"))
            {
                anim = UnitAnimName.Backstep.ToString();
            }
            else if (clip.clip.name.Contains("0020_ani"))
            {
                anim = UnitAnimName.Paralysis.ToString();
            }
            else
            {
                continue;
            }

            animation.AddClip(clip.clip, anim);
        }

        // The indexer throws KeyNotFoundException when AnimClipDictionary has no Idle entry, so
        // Idle is required here, while Ult and GutsPose below are added only if present.
        animation.AddClip(this.AnimClipDictionary[UnitAnimName.Idle], UnitAnimName.Idle.ToString());                // アイドリング

        if (this.AnimClipDictionary.ContainsKey(UnitAnimName.Ult))
        {
            animation.AddClip(this.AnimClipDictionary[UnitAnimName.Ult], UnitAnimName.Ult.ToString());              // オーバーキル
        }

        if (this.AnimClipDictionary.ContainsKey(UnitAnimName.GutsPose))   
        {
            animation.AddClip(this.AnimClipDictionary[UnitAnimName.GutsPose], UnitAnimName.GutsPose.ToString());    // 根性
        }

		// スキルアニメーションを入れる
		foreach (var i in this.SkillAnimClipDictionary)
		{
			animation.AddClip(i.Value, i.Key.ToString());
		}

		// スキルインカンテーションアニメーションを入れる
		foreach (var castIn in (CastInAnimClipDictionary))
		{
			animation.AddClip(castIn.Value, castIn.Key.ToString());
		}

		// スキルループアニメーションを入れる
		foreach (var castLoop in (CastLoopAnimClipDictionary))
		{
			animation.AddClip(castLoop.Value, castLoop.Key.ToString());
		}

		// アイドリングアニメーションを再生
		animation.Play(UnitAnimName.Idle.ToString());

		return unit;

    }

    /// <summary>
    /// 敵モデル (戦闘時)
    /// </summary>
    /// <returns></returns>
    public GameObject InstantiateEnemyModelInBattle()
    {
        // The asset's built-in clips are renamed first and the dictionaries are added after them,
        // so for any shared name the dictionary clip replaces the renamed one, and
        // AnimClipDictionary, added last, wins over everything.
        var unit = (GameObject)Object.Instantiate(this.UnitAsset);

        // オブジェクトの向きを調整
        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

        // モーションを登録
        Animation animation = unit.GetComponent<Animation>();
        if (animation == null)
        {
            animation = unit.AddComponent<Animation>();
        }
        animation.animatePhysics = true;

		// アニメーター取得
		Animator animator = unit.GetComponent<Animator>();
		if (animator != null)
		{
			// エフェクトの打つ位置をアニメーションの座標に合わせる
			animator.SetBool("WorldSpaceEffect", true);
		}

        // This mapping lacks 0013_ani, 0017_ani and 0018_ani, so clips with those patterns keep
        // their original names.
        string animName = null;

        // 置き換え対象のモーション名の辞書
        var basedClipDictionary = new Dictionary<string, AnimationClip>();

		// 元々用意されているモーションを入れる
		foreach (AnimationState clip in animation)
		{
            // ファイル名からアニメーション名を抽出
            if (clip.clip.name.Contains("0001_ani"))
            {
                animName = UnitAnimName.Walk.ToString();
            }
            else if (clip.clip.name.Contains("0002_ani"))
            {
                animName = UnitAnimName.Run.ToString();
            }
            else if (clip.clip.name.Contains("0003_ani"))
            {
                animName = UnitAnimName.GroundDamageIn.ToString();
            }
            else if (clip.clip.name.Contains("0004_ani"))
            {
                animName = UnitAnimName.GroundDamageOut.ToString();
            }
            else if (clip.clip.name.Contains("0005_ani"))
            {
                animName = UnitAnimName.AirDamageIn.ToString();
            }
            else if (clip.clip.name.Contains("0006_ani"))
            {
                animName = UnitAnimName.AirDamageJoint.ToString();
            }
            else if (clip.clip.name.Contains("0007_ani"))
            {
                animName = UnitAnimName.AirDamageOut.ToString();
            }
            else if (clip.clip.name.Contains("0008_ani"))
            {
                animName = UnitAnimName.Kirimomi.ToString();
            }
            else if (clip.clip.name.Contains("0009_ani"))
            {
                animName = UnitAnimName.Daisharin.ToString();
            }
            else if (clip.clip.name.Contains("0010_ani"))
            {
                animName = UnitAnimName.Float.ToString();
            }
            else if (clip.clip.name.Contains("0011_ani"))
            {
                animName = UnitAnimName.Landing.ToString();
            }
            else if (clip.clip.name.Contains("0012_ani"))
            {
                animName = UnitAnimName.GroundPassive.ToString();
            }
            else if (clip.clip.name.Contains("0014_ani"))
            {
                animName = UnitAnimName.Bound.ToString();
            }
            else if (clip.clip.name.Contains("0015_ani"))
            {
                animName = UnitAnimName.Down.ToString();
            }
            else if (clip.clip.name.Contains("0016_ani"))
            {
                animName = UnitAnimName.Fall.ToString();
            }
            else if (clip.clip.name.Contains("0019_ani"))
            {
                animName = UnitAnimName.Summoned.ToString();
            }
            else if (clip.clip.name.Contains("0020_ani"))
            {
                animName = UnitAnimName.Paralysis.ToString();
            }
            else if (clip.clip.name.Contains("_idle_ani"))
            {
                animName = UnitAnimName.Idle.ToString();
            }
            else
            {
                continue;
            }

            // As in the adventure path, two clips mapping to one name make Add throw.
            basedClipDictionary.Add(animName, clip.clip);
        }

        // 同名のアニメーションをいったん削除
        foreach (var clipName in basedClipDictionary.Values)
        {
            // Removing by clip after the loop clears the original-name states before the renamed
            // ones are added back.
            animation.RemoveClip(clipName);
        }

        // 登場アニメーションがないので通常アニメーションに戻しておく
        foreach (var basedClip in basedClipDictionary)
        {
            // Unlike the adventure path, every collected clip is re-added, so the clone keeps all
            // mapped motions under their new names.
            animation.AddClip(basedClip.Value, basedClip.Key);
        }

        // スキル発動アニメーションを入れる
        foreach (var anim in (SkillAnimClipDictionary))
        {
            animation.AddClip(anim.Value, anim.Key.ToString());
        }

		// スキルインカンテーションアニメーションを入れる
		foreach (var anim in (CastInAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// スキルループアニメーションを入れる
		foreach (var anim in (CastLoopAnimClipDictionary))
		{
			animation.AddClip(anim.Value, anim.Key.ToString());
		}

		// 通常アニメーションを入れる
		foreach (var anim in (AnimClipDictionary))
        {
            animation.AddClip(anim.Value, anim.Key.ToString());
        }

        // アイドリングアニメーションを再生
        animation.Play(UnitAnimName.Idle.ToString());

        return unit;
    }
}
