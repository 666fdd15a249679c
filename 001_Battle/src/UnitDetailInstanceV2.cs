/*
 * Creates and removes the unit detail screen's popups, canvases, camera and model copies as a
 * singleton. Most creators clone a prefab held by UnitDetailObjectV2, parent it under a UI canvas
 * or another root, reset its RectTransform through GameUIManager.InitRectTransform and store it in
 * the matching UnitDetailObjectV2 field. The paired destroy method destroys that stored object and
 * nulls the field, doing nothing when it is already null. Some creators destroy or keep an
 * existing instance first, while others just overwrite the stored reference. UnitDetailObjectV2
 * therefore holds the shared references, and OnDestroy releases seven of them.
 */
using UnityEngine;

public class UnitDetailInstanceV2 : Singleton<UnitDetailInstanceV2>
{

	/// <summary>
	/// Releases only the skill detail, camera, sight unit, back story, collider, ability popup and
	/// effect list; main, break limit, accessory main, level-up, strength, voice list, tutorial
	/// guide, awake and stack list objects need their own destroy calls.
	/// </summary>
	protected override void OnDestroy()
	{
		DestroySkillDetail();
		DestroyUnitDetailCamera();
		DestroySightUnit();
		DestroyBackStory();
		DestroyUnitDetailCollider();
		DestroyAbilityPopup();
		DestroyEffectList();

		base.OnDestroy();
	}

	/// <summary>
	/// UnitDetail用当たり判定用スプライト生成
	/// </summary>
	public GameObject InstanceUnitDetailCollider()
	{
		// Removes any earlier collider first, so at most one stays referenced.
		DestroyUnitDetailCollider();
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitDetailColliderPre) as GameObject;
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailCollider = RetObj;
		return RetObj;
	}

	/// <summary>
	/// UnitDetail用当たり判定用スプライト破壊
	/// </summary>
	public void DestroyUnitDetailCollider()
	{
		// Unity's overloaded null check also treats an already destroyed object as null, so
		// repeated calls are harmless. Destroy takes effect at the end of the frame, but the field
		// is cleared at once, so a new instance can be created right away.
		if (Singleton<UnitDetailObjectV2>.Instance.UnitDetailCollider == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCollider);
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailCollider = null;
	}

	/// <summary>
	/// UnitDetail用カメラ生成
	/// </summary>
	public GameObject InstanceUnitDetailCamera()
	{
		// Not parented, so the local position and scale set here are world values; an earlier
		// camera is not destroyed, only its reference replaced.
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCameraPre) as GameObject;
		RetObj.transform.localPosition = Vector3.zero;
		RetObj.transform.localScale = Vector3.one;
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera = RetObj;
		return RetObj;
	}

	/// <summary>
	/// UnitDetail用カメラ破壊
	/// </summary>
	public void DestroyUnitDetailCamera()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera);
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailCamera = null;
	}

	/// <summary>
	/// UnitDetail用メイン生成
	/// </summary>
	public GameObject InstanceUnitDetailMain()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitDetailMainPre) as GameObject;
		// Parented under the UnitDetailObjectV2 object itself rather than the shared canvas, so it
		// is destroyed with that object.
		RetObj.transform.SetParent(Singleton<UnitDetailObjectV2>.Instance.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain = RetObj;
		return RetObj;
	}

	/// <summary>
	/// UnitDetail用メイン破壊
	/// </summary>
	public void DestroyUnitDetailMain()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain);
		Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain = null;
	}

	/// <summary>
	/// アビリティのポップアップ生成
	/// </summary>
	public GameObject InstanceAbilityPopup()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.AbilityPopupPre) as GameObject;
		// In the GachaItem scene the popup goes under this object's transform; in every other
		// scene it goes under the shared canvas.
		RetObj.transform.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem) ? transform : Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.AbilityPopup = RetObj;
		return RetObj;
	}

	/// <summary>
	/// アビリティのポップアップ破壊
	/// </summary>
	public void DestroyAbilityPopup()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.AbilityPopup == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.AbilityPopup);
		Singleton<UnitDetailObjectV2>.Instance.AbilityPopup = null;
	}

	/// <summary>
	/// スキル詳細のポップアップ生成
	/// </summary>
	public GameObject InstanceSkillDetail()
	{
		// Left unparented at the prefab's own position.
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.SkillDetailMainPre) as GameObject;
		Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain = RetObj;
		return RetObj;
	}

	/// <summary>
	/// スキル詳細のポップアップ破壊
	/// </summary>
	public void DestroySkillDetail()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain);
		Singleton<UnitDetailObjectV2>.Instance.SkillDetailMain = null;
	}

	/// <summary>
	/// 中ポップアップ生成
	/// </summary>
	public GameObject InstancePopup01()
	{
		// Loaded by resource name on each call and not stored, so the caller owns it and must
		// destroy it.
		GameObject RetObj = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		return RetObj;
	}

	/// <summary>
	/// 中ポップアップ生成
	/// </summary>
	public GameObject InstancePopup02()
	{
		GameObject RetObj = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		return RetObj;
	}

	/// <summary>
	/// 表示しているユニットのコピー生成
	/// </summary>
	public void InstanceSightUnit()
	{
		// Placed at the world origin with no rotation and no parent.
		GameObject RetObj = (GameObject)GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.SightUnitPre, Vector3.zero, Quaternion.identity);
		Singleton<UnitDetailObjectV2>.Instance.SightUnit = RetObj;
	}

	/// <summary>
	/// 表示しているユニットのコピー破棄
	/// </summary>
	public void DestroySightUnit()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.SightUnit == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.SightUnit);
		Singleton<UnitDetailObjectV2>.Instance.SightUnit = null;
	}
	/// <summary>
	/// ユニット伝記のポップアップ生成
	/// </summary>
	public void InstanceBackStory()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.BackStoryPre) as GameObject;
		// In the GachaItem scene it goes under this object; otherwise under the root of
		// FooderController's hierarchy.
		RetObj.transform.SetParent((Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.GachaItem) ? transform : SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.BackStory = RetObj;
	}

	/// <summary>
	/// ユニット伝記のポップアップ破壊
	/// </summary>
	public void DestroyBackStory()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.BackStory == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.BackStory);
		Singleton<UnitDetailObjectV2>.Instance.BackStory = null;
	}

	/// <summary>
	/// 限界突破の生成
	/// </summary>
	public void InstanceBreakLimit()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.BreakLimitPre) as GameObject;
		// Always goes under the root of FooderController's hierarchy, whatever the scene.
		RetObj.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.root);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.BreakLimit = RetObj;
	}

	/// <summary>
	/// 限界突破の破棄
	/// </summary>
	public void DestroyBreakLimit()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.BreakLimit == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.BreakLimit);
		Singleton<UnitDetailObjectV2>.Instance.BreakLimit = null;
	}

	/// <summary>
	/// アクセサリーメインの生成
	/// </summary>
	public void InstanceAccessoryMain()
	{
		// Keeps an existing accessory screen instead of making a second one; DestroyAccessoryMain
		// must run before a fresh copy can be built.
		if (Singleton<UnitDetailObjectV2>.Instance.AccessoryMain != null) return;
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.AccessoryMainPre) as GameObject;
		RetObj.transform.SetParent(Singleton<UnitDetailObjectV2>.Instance.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.AccessoryMain = RetObj;
	}

	/// <summary>
	/// アクセサリーメインの破棄
	/// </summary>
	public void DestroyAccessoryMain()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.AccessoryMain == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.AccessoryMain);
		Singleton<UnitDetailObjectV2>.Instance.AccessoryMain = null;
	}

	/// <summary>
	/// ユニットレベルアップキャンバスの生成
	/// </summary>
	public GameObject InstanceUnitLvUp()
	{
		// Left unparented; the canvas prefab is expected to render on its own.
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitLvUpCanvasPre) as GameObject;
		Singleton<UnitDetailObjectV2>.Instance.UnitLvUpCanvas = RetObj;
		return RetObj;
	}

	/// <summary>
	/// ユニットレベルアップキャンバスの破棄
	/// </summary>
	public void DestroyUnitLvUp()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.UnitLvUpCanvas == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitLvUpCanvas);
		Singleton<UnitDetailObjectV2>.Instance.UnitLvUpCanvas = null;
	}

	/// <summary>
	/// ユニット強化キャンバスの生成
	/// </summary>
	public GameObject InstanceUnitStrengthCanvas()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitStrengthCanvasPre) as GameObject;
		Singleton<UnitDetailObjectV2>.Instance.UnitStrengthCanvas = RetObj;
		return RetObj;
	}

	/// <summary>
	/// ユニット強化キャンバスの破棄
	/// </summary>
	public void DestroyUnitStrengthCanvas()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.UnitStrengthCanvas == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitStrengthCanvas);
		Singleton<UnitDetailObjectV2>.Instance.UnitStrengthCanvas = null;
	}

	/// <summary>
	/// ボイスリストの生成
	/// </summary>
	public GameObject InstanceVoiceList()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.VoiceMainPre) as GameObject;
		// Parented under UnitDetailMain, so InstanceUnitDetailMain must run first. Destroying the
		// main object also destroys this child, after which DestroyVoiceList sees the reference as
		// null and returns.
		RetObj.transform.SetParent(Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.VoiceMain = RetObj;
		return RetObj;
	}

	/// <summary>
	/// ボイスリストの破棄
	/// </summary>
	public void DestroyVoiceList()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.VoiceMain == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.VoiceMain);
		Singleton<UnitDetailObjectV2>.Instance.VoiceMain = null;
	}

	/// <summary>
	/// チュートリアルガイドの生成
	/// </summary>
	public GameObject InstanceTutorialGuide()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.TutorialGuidePre) as GameObject;
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = RetObj;
		return RetObj;
	}

	/// <summary>
	/// チュートリアルガイドの破棄
	/// </summary>
	public void DestroyTutorialGuide()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.TutorialGuide == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.TutorialGuide);
		Singleton<UnitDetailObjectV2>.Instance.TutorialGuide = null;
	}

	/// <summary>
	/// エフェクトリストの生成
	/// </summary>
	public GameObject InstanceEffectList()
	{
		// Clears the earlier list first so only one stays referenced.
		DestroyEffectList();
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.EffectListPre) as GameObject;
		// Goes under the content layer of the canvas's UIController, not the canvas root.
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.EffectList = RetObj;
		return RetObj;
	}

	/// <summary>
	/// エフェクトリストの破棄
	/// </summary>
	public void DestroyEffectList()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.EffectList == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.EffectList);
		Singleton<UnitDetailObjectV2>.Instance.EffectList = null;
	}

	/// <summary>
	/// ユニット覚醒キャンバスの生成
	/// </summary>
	public GameObject InstanceUnitAwake()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitAwakeCanvasPre) as GameObject;
		Singleton<UnitDetailObjectV2>.Instance.UnitAwakeCanvas = RetObj;
		return RetObj;
	}

	/// <summary>
	/// ユニット覚醒キャンバスの破棄
	/// </summary>
	public void DestroyUnitAwake()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.UnitAwakeCanvas == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.UnitAwakeCanvas);
		Singleton<UnitDetailObjectV2>.Instance.UnitAwakeCanvas = null;
	}

	/// <summary>
	/// スタックアイコンの生成
	/// </summary>
	public GameObject InstanceStackIcon(Transform parent)
	{
		// Parented to the caller's transform and not stored; it goes away with that parent or by
		// the caller's own Destroy.
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.StackIconPre) as GameObject;
		RetObj.transform.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		return RetObj;
	}

	/// <summary>
	/// ユニットスキンのキャンバスの生成
	/// </summary>
	public GameObject InstanceUnitSkin()
	{
		// Returned as is, with no parent and no stored reference, so the caller owns it.
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.UnitSkinListCanvasPre) as GameObject;
		return RetObj;
	}

	/// <summary>
	/// スタックリストの生成
	/// </summary>
	public GameObject InstanceStackList()
	{
		GameObject RetObj = GameObject.Instantiate(Singleton<UnitDetailObjectV2>.Instance.StackListPre) as GameObject;
		// An earlier stack list is not destroyed here; only its reference is replaced.
		RetObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(RetObj, Vector3.one);
		Singleton<UnitDetailObjectV2>.Instance.StackList = RetObj;
		return RetObj;
	}

	/// <summary>
	/// スタックリストの破棄
	/// </summary>
	public void DestroyStackList()
	{
		if (Singleton<UnitDetailObjectV2>.Instance.StackList == null) return;
		Destroy(Singleton<UnitDetailObjectV2>.Instance.StackList);
		Singleton<UnitDetailObjectV2>.Instance.StackList = null;
	}

}
