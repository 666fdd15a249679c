/*
 * Handles the scenario script's delete commands. Each public method reads one bracketed tag's
 * parameters from the shared ScenarioText, moving the shared cursor ScenarioConut on the
 * AdventureController singleton, and then destroys, hides or fades out the matching object held in
 * the ctrlData tables. Every parser steps the cursor back one and walks until ']' or the end of
 * the text. All parsers except the voice deletion collect each ',name=' key and let GetInt or
 * GetFloat take its value. The coroutine variants give this instance to the target's controller as
 * CtrlDel, then yield every frame while their wait flag stays true, so a fade-out can hold the
 * script until that flag is cleared. The emotion, voice, sound effect, cover background and cast
 * effect deletions finish within the same call.
 */
using System.Collections;
using Adventure;
using UnityEngine;

public class AdventureDeleteController : MonoBehaviourCustom
{
    /// <summary>
    /// Wait flag for DeleteChara: set by wait=1 while parsing, cleared on the immediate path, and
    /// polled every frame at the end of DeleteChara.
    /// </summary>
    public bool isCharaImage;
    /// <summary>
    /// Same wait flag role for DeleteMiniChara, covering both mini characters and enemies.
    /// </summary>
    public bool isCharaBattle;
    /// <summary>
    /// Same wait flag role for DeleteEffect.
    /// </summary>
    public bool isEffect;

    /// <summary>
    /// Coroutine for a character image delete tag with keys id, del_effect, wait, time and del_flg.
    /// Unknown keys are skipped, a repeated key keeps its last value, and an absent id leaves 0 as
    /// the target. A non-zero del_effect hands the removal to FadeOutSetCharaImage on the image
    /// controller; otherwise the character is hidden or destroyed at once.
    /// </summary>
    public IEnumerator DeleteChara()
    {
        // Step back one character so that a comma just before the cursor is still examined;
        // without this, a first parameter whose comma the cursor has already passed would be
        // missed.
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        var delEffect = 0;
        // Reset so that a flag left true by an earlier tag cannot make this call wait.
        isCharaImage = false;
        var time = 0f;
        var delFlg = 0;
        // Example with ",id=2,wait=1]": each ',' starts a key, 'id' and 'wait' are gathered up to
        // '=', and the loop stops with the cursor on ']'. If ']' is missing, the loop runs to the
        // end of the text.
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            // Any character that is not a comma, such as leftover characters of a value, is
            // stepped over one at a time until the next key starts.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            // Gather the key name up to '='. The cursor is left on '=' when the value readers
            // below are called.
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            // GetInt and GetFloat read the value at the shared cursor. Only wait=1 turns the wait
            // on; any other wait value leaves it off.
            switch (param)
            {
                case "id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "del_effect":
                    delEffect = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "wait":
                    int iWait = Singleton<AdventureController>.Instance.GetInt();
                    if (iWait == 1)
                    {
                        isCharaImage = true;
                    }
                    break;
                case "time":
                    time = Singleton<AdventureController>.Instance.GetFloat();
                    break;
                case "del_flg":
                    delFlg = Singleton<AdventureController>.Instance.GetInt();
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // Precondition: id must be a key of SetChara, because it is indexed without a ContainsKey
        // check, and the object must carry an AdventureImageCharaController.
        GameObject obj = Singleton<AdventureController>.Instance.ctrlData.SetChara[id];
        AdventureImageCharaController ctrlImage = obj.GetComponent<AdventureImageCharaController>();
        // Gives the image controller this instance. On the fade path nothing in this class clears
        // isCharaImage, so the final wait ends only when code holding this reference sets it
        // false.
        ctrlImage.CtrlDel = this;

        // Fade path: time and del_flg are passed on. The feeling effect cleanup in the other
        // branch is not done here.
        if (delEffect != 0)
        {
            StartCoroutine(ctrlImage.FadeOutSetCharaImage(time, delFlg));
        }
        else
        {
            // キャラの感情エフェクトが存在していれば削除
            if(Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.ContainsKey(id)) {
                Destroy(Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect[id]);
                Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.Remove(id);
            }

            // Immediate removal never waits, even when the tag asked for wait=1.
            isCharaImage = false;
            // del_flg=0 only deactivates the object and marks its SaveChara entry inactive, so the
            // id stays in SetChara. Any other value destroys the object and drops the id from
            // SetChara.
            if (delFlg == 0)
            {
                Singleton<AdventureController>.Instance.ctrlData.SaveChara[id].isActive = false;
                obj.SetActive(false);
            }
            else
            {
                Destroy(obj);
                Singleton<AdventureController>.Instance.ctrlData.SetChara.Remove(id);
            }
        }

        // The ST_Dic entry for this id is destroyed on both paths, whether or not a fade was
        // started.
        if (Singleton<AdventureController>.Instance.ctrlData.ST_Dic.ContainsKey(id))
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.ST_Dic[id]);
            Singleton<AdventureController>.Instance.ctrlData.ST_Dic.Remove(id);
        }

        // Without wait=1 this loop ends at once, so the script moves on while a fade may still be
        // running.
        while (isCharaImage)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Removes the emotion objects of one character, named by chara_id, from both the CHARA_EMOTION
    /// and CHARA_EMOTION_ALPHA tables of SetEmotion. A missing table or id is skipped, and without
    /// chara_id the entry 0 is targeted. The method runs to completion in one call.
    /// </summary>
    public void DeleteCharaEmotion()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            switch (param)
            {
                case "chara_id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // The outer table is checked first so that a load type with no table does not throw on the
        // inner lookup.
        if (Singleton<AdventureController>.Instance.ctrlData.SetEmotion
                .ContainsKey(AdventureData.LoadType.CHARA_EMOTION)
            && Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION]
                .ContainsKey(id))
        {
            Object.Destroy(
                Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION][id]);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION][id] =
                null;
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION]
                .Remove(id);
        }

        if (Singleton<AdventureController>.Instance.ctrlData.SetEmotion.ContainsKey(
                AdventureData.LoadType.CHARA_EMOTION_ALPHA)
            && Singleton<AdventureController>.Instance.ctrlData.SetEmotion[
                AdventureData.LoadType.CHARA_EMOTION_ALPHA]
                .ContainsKey(id))
        {
            Object.Destroy(
                Singleton<AdventureController>.Instance.ctrlData.SetEmotion[
                    AdventureData.LoadType.CHARA_EMOTION_ALPHA][id]);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA]
                [id] = null;
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA]
                .Remove(id);
        }
    }

    /// <summary>
    /// Coroutine for deleting a mini character or, for any other type, an enemy, using the same
    /// keys as DeleteChara. The fade path calls SetFadeOut directly instead of starting a coroutine
    /// here. Only the immediate path with a non-zero del_flg also clears the unit shadow.
    /// </summary>
    public IEnumerator DeleteMiniChara(AdventureData.LoadType type)
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        var delEffect = 0;
        isCharaBattle = false;
        float time = 0;
        var delFlg = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            switch (param)
            {
                case "id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "del_effect":
                    delEffect = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "wait":
                    int iWait = Singleton<AdventureController>.Instance.GetInt();
                    if (iWait == 1)
                    {
                        isCharaBattle = true;
                    }
                    break;
                case "del_flg":
                    delFlg = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "time":
                    time = Singleton<AdventureController>.Instance.GetFloat();
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        GameObject obj = null;
        // MINI_CHARA reads SetMiniChara and every other type reads SetEnemy. The chosen table is
        // indexed directly afterwards, so id must be one of its keys.
        if (type == AdventureData.LoadType.MINI_CHARA)
        {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.ContainsKey(id))
            {
                //異常
            }

            obj = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id];
        }
        else
        {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemy.ContainsKey(id))
            {
                //異常
            }

            obj = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id];
        }

        // The selected object must carry an AdventureMiniCharaController. As with the image
        // controller, only code holding this CtrlDel reference can clear isCharaBattle on the fade
        // path.
        AdventureMiniCharaController ctrlMini = obj.GetComponent<AdventureMiniCharaController>();
        ctrlMini.CtrlDel = this;

        if (delEffect != 0)
        {
            ctrlMini.SetFadeOut(time, delFlg);
        }
        else
        {
            isCharaBattle = false;
            // del_flg=0 only deactivates the object. Unlike DeleteChara, no save entry is touched
            // and the shadow is kept.
            if (delFlg == 0)
            {
                obj.SetActive(false);
            }
            else
            {
                // 削除の場合
                if (Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(type)
                    && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].ContainsKey(id))
                {
                    Destroy(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type][id]);
                    Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].Remove(id);
                }

                Destroy(obj);
                // Only MINI_CHARA and ENEMY_CHARA entries are removed from their tables here.
                if (type == AdventureData.LoadType.MINI_CHARA)
                {
                    Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.Remove(id);
                }
                else if (type == AdventureData.LoadType.ENEMY_CHARA)
                {
                    Singleton<AdventureController>.Instance.ctrlData.SetEnemy.Remove(id);
                }
            }
        }

        while (isCharaBattle)
        {
            yield return 0;
        }
    }
    
    /// <summary>
    /// Coroutine for an effect delete tag with keys id, del_effect, wait and time. There is no
    /// del_flg, so the immediate path always destroys the object and removes it from SetEffect.
    /// </summary>
    public IEnumerator DeleteEffect()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        var delEffect = 0;
        isEffect = false;
        float time = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            // This loop puts the key handling inside the comma test and advances once per pass,
            // which gives the same walk as the other parsers.
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] ==
                ',')
            {
                var param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                       Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] ==
                        '=')
                    {
                        break;
                    }

                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }

                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "del_effect":
                        delEffect = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "wait":
                        int iWait = Singleton<AdventureController>.Instance.GetInt();
                        if (iWait == 1)
                        {
                            isEffect = true;
                        }
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    default:
                        break;
                }
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // Precondition: id must be a key of SetEffect, and its object must carry an
        // AdventureEffectController.
        GameObject obj = Singleton<AdventureController>.Instance.ctrlData.SetEffect[id];
        AdventureEffectController ctrlEffect = obj.GetComponent<AdventureEffectController>();
        ctrlEffect.CtrlDel = this;

        // A non-zero del_effect starts FadeOutEffect with the given time, and this method leaves
        // the SetEffect entry in place.
        if (delEffect != 0)
        {
            StartCoroutine(ctrlEffect.FadeOutEffect(time));
        }
        else
        {
            isEffect = false;
            Destroy(obj);
            Singleton<AdventureController>.Instance.ctrlData.SetEffect.Remove(id);
        }

        // Waits only when wait=1 was given and the fade path was taken.
        while (isEffect)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Stops all voices. The tag's parameters are skipped without being read. Then the unit voice,
    /// the enemy voice and every multiple voice source that is present are destroyed and their
    /// loaded data released. StopDestroyMultipleVoice on the sound controller is called in every
    /// case.
    /// </summary>
    public void DeleteVoice()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // Setting the field to null after Destroy lets a later delete tag find null and skip this
        // step.
        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom.gameObject);
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtom = null;
            Singleton<AdventureController>.Instance.UnLoadUnitVoice();
        }

        if (Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy != null)
        {
            Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy.gameObject);
            Singleton<AdventureController>.Instance.ctrlData.CurrentCriAtomEnemy = null;
            Singleton<AdventureController>.Instance.UnLoadEnemyVoice();
        }

        if (Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom != null)
        {
            // Each key of MultipleCurrentCriAtom must also be a key of MultipleVoiceData, which
            // supplies the voice_id, voice_type and cue_name used to unload that voice.
            foreach (var data in Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom)
            {
                Destroy(Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom[data.Key].gameObject);
                Singleton<AdventureController>.Instance.OneUnLoadUnitVoice(
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[data.Key].voice_id,
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[data.Key].voice_type,
                    Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData[data.Key].cue_name);
            }

            // Both tables are cleared after the loop, because removing entries from a Dictionary
            // while a foreach enumerates it throws InvalidOperationException.
            Singleton<AdventureController>.Instance.ctrlData.MultipleVoiceData.Clear();
            Singleton<AdventureController>.Instance.ctrlData.MultipleCurrentCriAtom.Clear();
        }

        Singleton<AdventureController>.Instance.ctrlSound.StopDestroyMultipleVoice();
    }

    /// <summary>
    /// Destroys the sound effect object stored in SeDic under the tag's id. An id not in SeDic,
    /// including the default 0 when id is absent, makes the call return with nothing changed.
    /// </summary>
    public void DeleteSe()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            switch (param)
            {
                case "id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        if (!Singleton<AdventureController>.Instance.ctrlData.SeDic.ContainsKey(id))
        {
            return;
        }

        Destroy(Singleton<AdventureController>.Instance.ctrlData.SeDic[id]);
        Singleton<AdventureController>.Instance.ctrlData.SeDic.Remove(id);
    }

    /// <summary>
    /// Works the same way as DeleteSe, but for the cover background table CoverBgDic.
    /// </summary>
    public void DeleteCoverBg()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
            {
                break;
            }

            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] != ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            switch (param)
            {
                case "id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        if (!Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.ContainsKey(id))
        {
            return;
        }

        Destroy(Singleton<AdventureController>.Instance.ctrlData.CoverBgDic[id]);
        Singleton<AdventureController>.Instance.ctrlData.CoverBgDic.Remove(id);
    }

    /// <summary>
    /// Ends the current cast effect on a mini character or enemy. is_enemy=1 selects SetEnemy, and
    /// any other value or no is_enemy selects SetMiniChara. The object's
    /// AdventureMiniCharaController does the removal, and this method itself destroys nothing and
    /// removes nothing from the tables.
    /// </summary>
    public void DeleteCastEffect()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        var id = 0;
        var isEnemy = false;
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
               Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] ==
                ']')
            {
                break;
            }

            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] !=
                ',')
            {
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                continue;
            }

            var param = string.Empty;
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <
                   Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
            {
                if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                {
                    break;
                }

                param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
            }

            switch (param)
            {
                case "id":
                    id = Singleton<AdventureController>.Instance.GetInt();
                    break;
                case "is_enemy":
                    isEnemy = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
                    break;
                default:
                    break;
            }

            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        GameObject obj = null;
        // The chosen table is indexed directly afterwards, so id must be one of its keys and the
        // object must carry an AdventureMiniCharaController.
        if (isEnemy == false)
        {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.ContainsKey(id))
            {
                //異常
            }

            obj = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id];
        }
        else
        {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetEnemy.ContainsKey(id))
            {
                //異常
            }

            obj = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id];
        }

        AdventureMiniCharaController miniCon = obj.GetComponent<AdventureMiniCharaController>();
        miniCon.DestroyCurrentCastEffect();
    }
}
