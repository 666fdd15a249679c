/*
 * Builds and removes the objects that make up the adventure scene: emotion overlays on character
 * materials, screens, conversation rows, popups, effects, mini characters with shadows,
 * backgrounds, cursors and tutorial focus effects. Each method instantiates a prefab or an already
 * loaded asset, parents it under a container held in
 * Singleton<AdventureController>.Instance.ctrlObj and resets its transform. Several methods also
 * record what they create in dictionaries on ctrlData (SetEmotion, SetMiniChara, SetEnemy,
 * UnitShadowDic), and the Instance/Destroy pairs for the adventure collider and the soul crystal
 * store the new object in ctrlObj so the next call can replace it. The lookups assume the matching
 * assets were loaded into ctrlData beforehand; a missing key throws instead of returning null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Adventure;

/// <summary>
/// A MonoBehaviour so it can use the inherited Instantiate and Destroy; all scene state it touches
/// lives on the AdventureController singleton, not on this component.
/// </summary>
public class AdventureInstance : MonoBehaviour {
    public AdventureInstance()
    {
    }

    /// <summary>
    /// キャラクターの表情生成.
    /// </summary>
    /// <param name="id">ID.</param>
    /// <param name="charaId">Chara identifier.</param>
    /// <param name="emoId">Emo identifier.</param>
    /// <param name="skin_id">Skin_id.</param>
    public void InstanceEmotion(int id, int charaId, int emoId, int skin_id)
    {
        // The character slot id must already exist in SetChara. Clearing and setting textures on
        // this material changes how that slot is drawn.
        Material Mat = Singleton<AdventureController>.Instance.ctrlData.SetChara[id].GetComponent<AdventureImageCharaController>().image.material;
        // 表情有り->表情画像削除
        if (Singleton<AdventureController>.Instance.ctrlData.SetEmotion.ContainsKey(AdventureData.LoadType.CHARA_EMOTION) &&
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION].ContainsKey(id))
        {
            // Removing the id from SetEmotion marks the slot as having no emotion. The add logic
            // further down depends on that.
            Mat.SetTexture("_OverTex", null);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION][id] = null;
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION].Remove(id);
        }
        // The alpha overlay is tracked in its own inner dictionary, so it is cleared separately
        // and either entry can exist without the other.
        if (Singleton<AdventureController>.Instance.ctrlData.SetEmotion.ContainsKey(AdventureData.LoadType.CHARA_EMOTION_ALPHA) &&
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA].ContainsKey(id))
        {
            Mat.SetTexture("_OverAlphaTex", null);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA][id] = null;
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA].Remove(id);
        }
        // Deactivating and then reactivating the character makes Unity run its OnDisable and
        // OnEnable before the new overlay is applied.
        Singleton<AdventureController>.Instance.ctrlData.SetChara[id].SetActive(false);
        Singleton<AdventureController>.Instance.ctrlData.SetChara[id].SetActive(true);
        // 表情再読込み
        if (emoId == 0 ) {
            return;
        }
        // Nested lookup by character, then skin, then emotion. All three keys must exist in both
        // SaveEmotion and SaveEmotionAlpha.
        Texture2D Tex   = (Texture2D)Singleton<AdventureController>.Instance.ctrlData.SaveEmotion[charaId][skin_id][emoId];
        Texture2D TexA  = (Texture2D)Singleton<AdventureController>.Instance.ctrlData.SaveEmotionAlpha[charaId][skin_id][emoId];
        Mat.SetTexture("_OverTex", Tex);
        Mat.SetTexture("_OverAlphaTex", TexA);
        // The inner dictionary is created lazily on first use. Because the id was removed above,
        // the Add normally runs, and the ContainsKey check only keeps Add from throwing on a
        // duplicate key.
        if (!Singleton<AdventureController>.Instance.ctrlData.SetEmotion.ContainsKey(AdventureData.LoadType.CHARA_EMOTION))
        {
            Dictionary<int, Texture2D> EmotionDic = new Dictionary<int, Texture2D>();
            EmotionDic.Add(id, Tex);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion.Add(AdventureData.LoadType.CHARA_EMOTION, EmotionDic);
        }
        else {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION].ContainsKey(id))
            {
                Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION].Add(id, Tex);
            }
        }
        if (!Singleton<AdventureController>.Instance.ctrlData.SetEmotion.ContainsKey(AdventureData.LoadType.CHARA_EMOTION_ALPHA))
        {
            Dictionary<int, Texture2D> EmotionDicA = new Dictionary<int, Texture2D>();
            EmotionDicA.Add(id, TexA);
            Singleton<AdventureController>.Instance.ctrlData.SetEmotion.Add(AdventureData.LoadType.CHARA_EMOTION_ALPHA, EmotionDicA);
        }
        else {
            if (!Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA].ContainsKey(id))
            {
                Singleton<AdventureController>.Instance.ctrlData.SetEmotion[AdventureData.LoadType.CHARA_EMOTION_ALPHA].Add(id, TexA);
            }
        }
    }

    /// <summary>
    /// シーンインスタンス.
    /// </summary>
    /// <param name="id">ID.</param>
    public GameObject InstanceScreen(int id)
    {
        // Screen id 0 goes on the top UI canvas, and any other id goes inside the conversation
        // content. The skip popup later treats SaveScreen key 0 as choices being shown.
        GameObject obj = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.DirectionPre);
        if (id != 0) {
            obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.ConversationContent.transform);

        } else {
            obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.UICanvas.transform);
        }
        // Placing the object last makes it draw above the siblings that were already there.
        obj.transform.SetAsLastSibling();
        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.localPosition  = Vector3.zero;
        rect.localScale     = Vector3.one;
        // When the prefab's anchors stretch, a zero sizeDelta makes the screen exactly match its
        // parent.
        rect.sizeDelta      = Vector2.zero;

        return obj;
    }

    /// <summary>
    /// 会話インスタンス.
    /// </summary>
    /// <returns>The conversation.</returns>
    /// <param name="parent">Parent.</param>
    public GameObject InstanceConversation(Transform parent)
    {
        GameObject obj = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.ConversationPre);
        // SetParent keeps the world position here, so the caller is responsible for any layout of
        // the new row.
        obj.transform.SetParent(parent);

        return obj;
    }

    /// <summary>
    /// スキップ選択ポップアップインスタンス.
    /// </summary>
    public GameObject InstanceSkipPopup()
    {
        // The prefab is loaded by name from Resources on every call.
        GameObject obj = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
        // During a tutorial skip, the popup goes on the tutorial canvas instead of the adventure
        // UI canvas.
        if (Singleton<AdventureController>.Instance.ctrlData.isTutoAdvSkip)
        {
            obj.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
        }
        else
        {
            obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.UICanvas.transform);
        }

        if (!Singleton<AdventureController>.Instance.ctrlData.SaveScreen.ContainsKey(0))
        {
            // 選択肢が表示されていないとき
            obj.transform.SetAsLastSibling();
        }
        else {
            // 選択肢が表示されているとき
            obj.transform.SetSiblingIndex(obj.transform.GetSiblingIndex() - 1);
        }
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

        return obj;
    }

    //--------- エフェクトマネージャー

    public GameObject InstanceEffect(UnityEngine.Object asset, Transform parent, Vector3 pos, int flip, bool isEffect = false, bool isUIEffect = false)
    {
        // There are three modes. A plain prefab gets its rotation reset. An effect is rotated by
        // flip. A UI effect is wrapped in a new empty object that carries the rect and flip.
        GameObject parentObj = null;

        if (isUIEffect)
        {
            parentObj   = new GameObject();
        }
        else
        {
            parentObj   = (GameObject)Instantiate(asset);
        }
        parentObj.transform.SetParent(parent);
        if (!isUIEffect)
        {
            parentObj.transform.localPosition = pos;
            if (!isEffect) {
                parentObj.transform.localEulerAngles    = Vector3.zero;
                parentObj.transform.localScale          = Vector3.one;
            }
            else {
                // A flip of 1 leaves the effect unrotated, and any other value turns it 180
                // degrees about Y to mirror it.
                parentObj.transform.localEulerAngles    = new Vector3(0,(flip == 1)? 0 : 180,0);
                parentObj.transform.localScale          = Vector3.one;
            }

        }
        else
        {
            parentObj.name = "effect";
            RectTransform rect      = parentObj.AddComponent<RectTransform>();
            // The wrapper gets a fixed 1136 by 640 rect. The position and flip go on the wrapper,
            // and the asset itself is initialised as a child.
            rect.sizeDelta          = new Vector2(1136, 640);
            rect.localScale         = Vector3.one;
            rect.localEulerAngles   = new Vector3(0,(flip == 1)? 0 : 180,0);
            rect.localPosition      = pos;

            GameObject obj  = (GameObject)Instantiate(asset);
            obj.transform.SetParent(parentObj.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj
                , Vector3.one);
        }

        // The controller always sits on the returned object, which is the wrapper in UI mode. It
        // reads animations first and then material data.
        AdventureEffectController effCtrl   = parentObj.AddComponent<AdventureEffectController>();
        effCtrl.GetAnimation();
        effCtrl.SetMaterialData();

        return parentObj;
    }

    /// <summary>
    /// ミニキャラクターインスタンス.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="vPos">V position.</param>
    /// <param name="flip">Flip.</param>
    /// <param name="shadowPos">Shadow position.</param>
    /// <param name="shadowScl">Shadow S cl.</param>
    /// <param name="isShadow">If set to <c>true</c> is shadow.</param>
    /// <param name="static_pos_y">Static position y.</param>
    public GameObject InstanceMiniChara(AdventureData.LoadType type, int id, Vector3 vPos, int flip,
        Vector3 shadowPos, Vector3 shadowScl, bool isShadow, float static_pos_y)
    {
        GameObject chara    = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.RotCharaPre) as GameObject;

        // Only MINI_CHARA uses the ally parent and ally master data. Every other type is treated
        // as an enemy and must exist in SaveEnemy.
        Transform parentObj = (type == AdventureData.LoadType.MINI_CHARA)
            ? Singleton<AdventureController>.Instance.ctrlObj.CharaParent.transform
            : Singleton<AdventureController>.Instance.ctrlObj.EnemyCharaParent.transform;
        // The size comes from master data keyed by the id's string form. It scales only X and Y,
        // so depth is left at 1.
        float size          = (type == AdventureData.LoadType.MINI_CHARA)
            ? CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].size.ToSingle()
            : CacheManager.MonsterBaseMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveEnemy[id].enemyId.ToString()].size.ToSingle();
        chara.transform.SetParent(parentObj);
        chara.transform.localPosition   = vPos;
        chara.transform.localScale      = new Vector3(size, size, 1);

        GameObject model    = (type == AdventureData.LoadType.MINI_CHARA)
            ? Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].unit.InstantiateModel(true)
            : Singleton<AdventureController>.Instance.ctrlData.SaveEnemy[id].unit.InstantiateAdventureMonsterModel();
        model.transform.SetParent(chara.transform);
        model.name                  = id.ToString();
        model.transform.localPosition   = Vector3.zero;
        // A flip of 0 turns the model -180 degrees about Y. Any other value keeps its rotation and
        // mirrors it by negating the Z scale.
        model.transform.localRotation   = (flip == 0) ? Quaternion.Euler(new Vector3(0,-180,0)) : Quaternion.identity;
        model.transform.localScale      = (flip == 0) ? Vector3.one : new Vector3(1,1,-1);

        AdventureMiniCharaController miniCharaController    = chara.AddComponent<AdventureMiniCharaController>();
        miniCharaController.SetMaterialData();
        chara.transform.localPosition   = vPos;
        if (type == AdventureData.LoadType.MINI_CHARA) {
            // Dictionary.Add throws if the id is already registered, so each id can be created
            // only once until its entry is removed.
            Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.Add(id, chara);
        } else {
            Singleton<AdventureController>.Instance.ctrlData.SetEnemy.Add(id, chara);
        }

        // The controller's id, type and positions are set before GetAnimation and SetAnimation
        // run, so those calls see the final values.
        miniCharaController.id              = id;
        miniCharaController.chara_type      = type;
        miniCharaController.StasicPosY      = static_pos_y;
        miniCharaController.ShadowPosY      = shadowPos.y;
        miniCharaController.GetAnimation();
        miniCharaController.SetAnimation();
        // 移動時に鳴らす効果音取得
        miniCharaController.GetSoundData();

        GameObject shadowObj            = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.UnitShadowPre) as GameObject;
        // The shadow is parented to the model, so it follows the model's position and flip.
        shadowObj.transform.SetParent(model.transform);
        shadowObj.transform.localScale      = shadowScl;
        shadowObj.transform.localPosition   = shadowPos;

        AdventureShadowController shadowController  = shadowObj.AddComponent<AdventureShadowController>();
        shadowController.MyUnit             = chara;
        shadowController.CtrlMini           = miniCharaController;
        // The original shadow scale is kept on the controller, presumably as a base for later
        // resizing.
        shadowController.defaultScaleX      = shadowScl.x;
        shadowController.defaultScaleY      = shadowScl.y;
        // If a shadow is already recorded for this type and id, the new shadow is still created
        // but is not recorded, so the dictionary keeps pointing at the earlier one.
        if (!Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(type))
        {
            Dictionary<int, GameObject> ShadowDic   = new Dictionary<int, GameObject>();
            ShadowDic.Add(id, shadowObj);
            Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.Add(type, ShadowDic);
        }
        else {
            if (Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].ContainsKey(id)) {
                // 既に影オブジェクトがある場合は何もしない
            } else {
                Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].Add(id, shadowObj);
            }
        }

        // When isShadow is true, the shadow is created and registered but starts inactive.
        if (isShadow)
        {
            shadowObj.SetActive(false);
        }
        return chara;
    }

    /// <summary>
    /// 背景インスタンス.
    /// </summary>
    /// <returns>The background.</returns>
    /// <param name="key">シーンデータ用のKEY.</param>
    public GameObject InstanceBg(int key)
    {
        // Loaded objects are grouped by the LoadType's integer value and then by a string key, so
        // key 12 looks up "12".
        GameObject bgObj    = Instantiate(Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.BG][key.ToString()]) as GameObject;

        return bgObj;
    }

    /// <summary>
    /// 会話が終了したことを示すタップカーソルインスタンス
    /// </summary>
    /// <returns>The tap cursol.</returns>
    public GameObject InstanceTapCursol()
    {
        // Any cursor stored in ctrlObj.TapCursol is destroyed first. This method does not store
        // the new cursor, so the caller must assign it for the next destroy to find it.
        DestroyTapCursol();

        // 会話時のカーソル作成
        if (!Singleton<AdventureController>.Instance.ctrlData.isStWindow) {
            // ノベルじゃない場合
            if (Singleton<AdventureController>.Instance.ctrlObj.Conversation == null) {
                // If there is no conversation to attach to, the call returns null after the old
                // cursor has already been removed.
                return null;
            }

            GameObject cursol   = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TapCursolPre) as GameObject;
            cursol.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.Conversation.transform);
            RectTransform rect  = cursol.GetComponent<RectTransform>();
            // The cursor sits 40 units right of the widest line at the current line's Y, with Z
            // left at 0. For example, defaultPosX 100 and MaxWidthSize 500 give X = 640.
            rect.localPosition  = new Vector3(Singleton<AdventureController>.Instance.ctrlData.defaultPosX + Singleton<AdventureController>.Instance.ctrlData.MaxWidthSize + 40,
                                              Singleton<AdventureController>.Instance.ctrlData.currentPosY);
            rect.localScale     = Vector3.one;

            return cursol;
        } else {
            // ノベルの場合
            if (Singleton<AdventureController>.Instance.ctrlObj.AdventureContent == null) {
                return null;
            }

            // Novel mode uses a different prefab and places it with the shared rect initialiser
            // instead of a computed position.
            GameObject cursol   = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TapNextPre) as GameObject;
            cursol.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.AdventureContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(cursol, Vector3.one);
            return cursol;
        }
    }

    /// <summary>
    /// タップカーソル削除
    /// </summary>
    public void DestroyTapCursol()
    {
        if (Singleton<AdventureController>.Instance.ctrlObj.TapCursol == null) {
            return;
        }
        // Unity's Destroy takes effect at the end of the frame. The field is cleared immediately,
        // so repeated calls in the same frame do nothing.
        Destroy(Singleton<AdventureController>.Instance.ctrlObj.TapCursol);
        Singleton<AdventureController>.Instance.ctrlObj.TapCursol = null;
    }

    /// <summary>
    /// フィーリングエフェクトの生成
    /// </summary>
    /// <returns>The feeling effect.</returns>
    /// <param name="id">ID.</param>
    /// <param name="parent">Parent.</param>
    /// <param name="flip">Flip.</param>
    /// <param name="posX">Position x.</param>
    /// <param name="posY">Position y.</param>
    /// <param name="sclX">SC lx.</param>
    /// <param name="sclY">SC ly.</param>
    public GameObject InstanceFeelingEffect(int id, Transform parent, int flip, float posX, float posY, float sclX, float sclY)
    {
        // Feeling effects come from the preloaded EFFECT group, keyed by the id's string form.
        GameObject obj      = Instantiate(Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.EFFECT][id.ToString()]) as GameObject;
        obj.transform.SetParent(parent);

        RectTransform rect  = obj.GetComponent<RectTransform>();
        rect.localPosition  = new Vector3(posX, posY);
        // Here a flip of 1 mirrors the effect by negating the X scale. InstanceEffect uses the
        // opposite meaning, where a flip of 1 leaves the effect unrotated.
        rect.localScale     = (flip == 1) ? new Vector3(-sclX, sclY, 1) : new Vector3(sclX, sclY, 1);
        rect.sizeDelta      = Vector2.zero;
        // The object is activated whatever active state the stored asset had.
        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// カバー背景色アイテムインスタンス.
    /// </summary>
    /// <param name="z">The z coordinate.</param>
    public GameObject InstanceCoverBgColor(float z)
    {
        GameObject obj      = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.CoverBgColorPre) as GameObject;
        obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.UIMiniCharaManager.transform);
        // A 1000 by 1000 scale lets the cover extend well past the visible area. It is centred on
        // the camera's local X and Y, and the caller picks the Z depth.
        obj.transform.localScale    = new Vector3(1000, 1000, 1);
        obj.transform.localPosition = new Vector3(Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.transform.localPosition.x,
                                                  Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.transform.localPosition.y,
                                                  z);
        
        return obj;
    }

    /// <summary>
    /// 移動選択カーソルインスタンス.
    /// </summary>
    /// <returns>The adv collider.</returns>
    public GameObject InstanceAdvCollider()
    {
        // The previous collider is removed first, and the new one is stored in
        // ctrlObj.AdvCollider, so at most one is tracked at a time.
        DestroyAdvCollider();
        GameObject obj  = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.AdvColliderPre) as GameObject;
        obj.transform.SetParent(Singleton<AdventureController>.Instance.ctrlObj.UICanvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Singleton<AdventureController>.Instance.ctrlObj.AdvCollider    = obj;

        return obj;
    }

    /// <summary>
    /// 移動選択カーソルオブジェクトを削除
    /// </summary>
    public void DestroyAdvCollider()
    {
        if (Singleton<AdventureController>.Instance.ctrlObj.AdvCollider == null)
        {
            return;
        }
        // Clearing the reference after Destroy lets the null check above turn later calls into
        // no-ops.
        Destroy(Singleton<AdventureController>.Instance.ctrlObj.AdvCollider);
        Singleton<AdventureController>.Instance.ctrlObj.AdvCollider    = null;
    }


    /// <summary>
    /// ソウルグリフの周りに出るエフェクト
    /// </summary>
    /// <returns>The soul crystal.</returns>
    public GameObject InstanceSoulCrystal()
    {
        // This follows the same replace-then-store pattern, but the effect is parented to the
        // tutorial canvas, so the TutorialController singleton must exist.
        DestroySoulCrystal();

        GameObject obj  = Instantiate(Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocusPre) as GameObject;
        obj.transform.SetParent(Singleton<TutorialController>.Instance.TutorialCanvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus    = obj;

        return obj;
    }

    /// <summary>
    /// ソウルグリフの周りに出るエフェクトを削除
    /// </summary>
    public void DestroySoulCrystal()
    {
        if (Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus == null)
        {
            return;
        }
        Destroy(Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus);
        // The cleared reference is what makes the next InstanceSoulCrystal skip straight to
        // creating a new effect.
        Singleton<AdventureController>.Instance.ctrlObj.TutorialCrystalFocus = null;
    }
}
