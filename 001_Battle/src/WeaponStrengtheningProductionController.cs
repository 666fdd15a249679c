/*
 * Plays the weapon strengthening result sequence, then shows the weapon's updated detail panel
 * with what changed marked. Init runs as a coroutine: it creates a camera for the canvas and loads
 * the effect prefab and the weapon's colour and alpha textures one after another. It then binds
 * the named effect children, picks an animation type and sound from the server's upgrade values,
 * and colours raised stats and new stack and awakening icons. A 3-second timer, or an OK tap
 * during the sequence, switches to the end prompt. An OK tap after the timer runs End, which plays
 * the return animation and destroys the camera, the passed detail object and this object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LitJson;
public class WeaponStrengtheningProductionController : MonoBehaviour {
	const float production_time = 3.0f;
	public WeaponDetailController detailController;
	public GameObject DetailBase;
	public Button OKBtn;
	public GameObject SkipTextObj, EndTextObj;
	public GameObject ProductionParent,DetailParent;
	public GameObject ProductionObj;
	private GameObject BaseEffect,LvUpEffect,LimitOvereffect;
	private GameObject WeaponImage,WeaponImage02;
	private Texture MainWeaponImage;
	private Texture AlfaWeaponImage;
	public Material DummyMat;
	public GameObject StCamera,stCameraObj;
	public Canvas CanvasObj;
	public Animator anim;

	public Color32 UpColor = new Color32(0, 255, 60, 255);
	private Color32 UpPointTextColor = new Color32(0, 255, 100, 255);
	private Color32 UpPointOutlineColor = new Color32(0, 80, 0, 255);

	/// <summary>
	/// Only IsProduction starts true; IsEnd defaults to false. IsProduction becomes false only when
	/// the timer coroutine finishes, and IsEnd becomes true only in End.
	/// </summary>
	bool IsEnd, IsProduction = true;

	/// <summary>
	/// 演出終了
	/// </summary>
	IEnumerator ProductionStatusChange(){
		// This coroutine is started at the end of Init, so the 3 seconds count from when setup
		// finishes, not from when loading began.
		yield return new WaitForSeconds(production_time);
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		SkipTextObj.SetActive(false);
		EndTextObj.SetActive(true);
		IsProduction = false;
	}

	IEnumerator LoadPre(){ //Load production prefab
		string url = "/Production/UI/pu0003_pre";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
			url, true, false)) {
			while(!nr.IsDone){
				yield return 0;
			}
			// ProductionObj is replaced only when the bundle loads; otherwise it keeps whatever
			// reference it already had.
			if(nr.AssetBundle != null){
				ProductionObj = (GameObject)Instantiate(nr.AssetBundle);
				ProductionObj.transform.SetParent(ProductionParent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(ProductionObj, Vector3.one);
			}
		}
	}
	IEnumerator LoadMainWeaponImage(int id){
		// Complete(4) is applied to the weapon id to build the path. The _c_tex and _a_tex bundles
		// are loaded into separate fields, one for the colour texture and one for the alpha
		// texture.
		string url = "/Image/illust/Weapon/wt" + id.Complete(4) + "_c_tex";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
			url, true, false)) {
			while(!nr.IsDone){
				yield return 0;
			}
			// The loaded result is cast to Texture2D here, and Init casts it again to build the
			// sprites.
			MainWeaponImage = (Texture2D)nr.AssetBundle;
		}
	}
	IEnumerator LoadAlfaWeaponImage(int id){
		string url = "/Image/illust/Weapon/wt" + id.Complete(4) + "_a_tex";
		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
			url, true, false)) {
			while(!nr.IsDone){
				yield return 0;
			}
			AlfaWeaponImage = (Texture2D)nr.AssetBundle;
		}
	}
	public IEnumerator Init(UserWeaponData before_uwData,UserWeaponData after_uwData, GameObject detailObj, JsonData json){
		anim.SetBool("SceneAnimFlag ", true);
		stCameraObj =  Instantiate(StCamera) as GameObject;
		CanvasObj.worldCamera = stCameraObj.GetComponent<Camera>();
		// Each load is awaited before the next starts, so all three are finished before the
		// children are searched.
		yield return StartCoroutine(LoadPre());
		yield return StartCoroutine(LoadMainWeaponImage(after_uwData.weapon_id));
		yield return StartCoroutine(LoadAlfaWeaponImage(after_uwData.weapon_id));
		// Inactive children are included. Every child is moved to layer 27, and the five known
		// names are stored; if a name repeats, the last match wins.
		Transform[] child = ProductionObj.transform.GetComponentsInChildren<Transform>(true);
		foreach(Transform c in child){
			c.gameObject.layer = 27;//change layer 27:UI3D only
			switch(c.name){
			case "BaseEffect":BaseEffect = c.gameObject;break;
			case "LvUpEffect":LvUpEffect = c.gameObject;break;
			case "LimitOvereffect":LimitOvereffect = c.gameObject;break;
			case "WeaponImage":WeaponImage = c.gameObject;break;
			case "WeaponImage02":WeaponImage02 = c.gameObject;break;
			}
		}
		// A new Material copies DummyMat, so setting the two textures does not change the shared
		// asset.
		Material dummy = new Material(DummyMat);
		dummy.SetTexture("_MainTex", MainWeaponImage);
		dummy.SetTexture("_AlphaTex", AlfaWeaponImage);
		// The sprite covers the whole texture, with a centred pivot and 1 pixel per unit.
		// WeaponImage is required, while WeaponImage02 is optional.
		WeaponImage.GetComponent<Image>().sprite = Sprite.Create((Texture2D)MainWeaponImage, new Rect( 0, 0, MainWeaponImage.width,  MainWeaponImage.height ), new Vector2( 0.5f,0.5f ), 1.0f);
		WeaponImage.GetComponent<Image>().material = null;
		WeaponImage.GetComponent<Image>().material = dummy;
		if(WeaponImage02 != null){
			WeaponImage02.GetComponent<Image>().sprite = Sprite.Create((Texture2D)MainWeaponImage, new Rect( 0, 0, MainWeaponImage.width,  MainWeaponImage.height ), new Vector2( 0.5f,0.5f ), 1.0f);
			WeaponImage02.GetComponent<Image>().material = null;
			WeaponImage02.GetComponent<Image>().material = dummy;
		}
		//Production type
		if(json["data"]["upgrade_value"]["level"].ToInt32() > 0 && json["data"]["upgrade_value"]["awakening"].ToInt32() > 0){
			// StrengthType is 4 when both level and awakening are above 0, 2 for level only, 3 for
			// awakening only, and 1 for neither. For example, level 1 with awakening 0 selects 2
			// and the level-up sound.
			ProductionObj.GetComponent<Animator>().SetInteger("StrengthType", 4);
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.WeaponStrengthLevelAndAwake);

		}else if(json["data"]["upgrade_value"]["level"].ToInt32() > 0){
			ProductionObj.GetComponent<Animator>().SetInteger("StrengthType", 2);
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.WeaponStrengthLevel);
		}else if(json["data"]["upgrade_value"]["awakening"].ToInt32() > 0){
			ProductionObj.GetComponent<Animator>().SetInteger("StrengthType", 3);
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.WeaponStrengthAwake);
		}else{
			ProductionObj.GetComponent<Animator>().SetInteger("StrengthType", 1);
			Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.WeaponExpUp);//経験値増加のSE
		}
		//Get Detail UI
		GameObject detail = Instantiate(DetailBase);
		// The detail panel shows the after-state. The comparisons below only recolour or toggle
		// its parts.
		detail.transform.SetParent(DetailParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(detail, Vector3.one);
		detailController = detail.GetComponent<WeaponDetailController>();
		detailController.InitUserWeapon(after_uwData, false, false);
		WeaponAllData param = ComboExtensions.GetWeaponAllData(after_uwData.weapon_id, after_uwData.level, after_uwData.awakening);
		WeaponDataModel dataModel = CacheManager.WeaponMasterData[after_uwData.weapon_id.ToString()];
		// HP, Atk, Agi and the point text are compared only when the level rose. An awakening-only
		// upgrade skips these checks.
		if (before_uwData.level < after_uwData.level) {//レベルアップしていたら上昇表記
			WeaponAllData b_param = ComboExtensions.GetWeaponAllData(before_uwData.weapon_id, before_uwData.level, before_uwData.awakening);
			if (b_param.parameters.HP < param.parameters.HP) {
				detailController.HpValueText.color = UpColor;
			}
			if (b_param.parameters.Atk < param.parameters.Atk) {
				detailController.AtkValueText.color = UpColor;
			}
			if (b_param.parameters.Agi < param.parameters.Agi) {
				detailController.AgiValueText.color = UpColor;
			}
			if (before_uwData.GetWeaponPoint() < after_uwData.GetWeaponPoint()) {
				detailController.LightLvText.color = UpPointTextColor;
				detailController.LightLvText.GetComponent<Outline>().effectColor = UpPointOutlineColor;
			}
		}
		// Applies only to weapons with a stack ability. With a before stack of 1 and an after
		// stack of 3, indices 1 and 2 swap the normal icon for the new one, and index 0 is
		// untouched.
		if(dataModel.stack_id != 0){
			if (ComboExtensions.GetWeaponAllData(before_uwData.weapon_id, before_uwData.level, before_uwData.awakening).ActiveStackAbility.Stack < param.ActiveStackAbility.Stack) {
				for (var i = 0; i < param.ActiveStackAbility.Stack; i++) {
					if (i < ComboExtensions.GetWeaponAllData(before_uwData.weapon_id, before_uwData.level, before_uwData.awakening).ActiveStackAbility.Stack) {
						continue;
					}
					detailController.StackIcons[i].gameObject.SetActive(false);
					detailController.NewStackIcons[i].gameObject.SetActive(true);
				}
			}
		}
		// The same pattern applies to awakening: going from 1 to 3 turns on NewAwakeObjs[1] and
		// NewAwakeObjs[2].
		for (var i = 0; i < after_uwData.awakening; i++) {
			if (i < before_uwData.awakening) {
				continue;
			}
			detailController.NewAwakeObjs[i].SetActive(true);
		}

		if (dataModel.main_weapon_skill_id != 0 && before_uwData.awakening < after_uwData.awakening) {//メイン武器
			detailController.weaponIconController.AwakeNumText.color = UpColor;
			detailController.MainWeaponSkillDamageText.color = UpColor;
			// At awakening 4 or more, the main skill's available-use count is also written and
			// highlighted.
			if (after_uwData.awakening >= 4) {
				detailController.MainWeaponSkillUseValueText.text = param.parameters.MainSkillAvailableNum.ToString();
				detailController.MainWeaponSkillUseValueText.color = UpColor;
			}
		}
		if (dataModel.sub_weapon_skill_id != 0 && before_uwData.awakening < after_uwData.awakening) {//サブ武器
			detailController.SubWeaponSkillTipsText.color = Color.green;
		}
		
		StartCoroutine(ProductionStatusChange());
		//OK Button
		OKBtn.OnClickAsObservable().Where(x => !IsEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>{
			// Skipping triggers SkipFlag on each effect that exists but leaves IsProduction true,
			// so End is reached only after the timer clears it.
			if(IsProduction){ //OKボタンを押した際、演出を終了する
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				SkipTextObj.SetActive(false);
				EndTextObj.SetActive(true);
				if(BaseEffect != null){
					BaseEffect.GetComponent<Animator>().SetTrigger("SkipFlag");
				}
				if(LvUpEffect != null){
					LvUpEffect.GetComponent<Animator>().SetTrigger("SkipFlag");
				}
				if(LimitOvereffect != null){
					LimitOvereffect.GetComponent<Animator>().SetTrigger("SkipFlag");
				}
			}else{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				StartCoroutine(this.End(detailObj));
			}
		}).AddTo(this);
	}
	IEnumerator End(GameObject detailObj){
		// Set first so the OK handler stops reacting during the exit delay.
		IsEnd = true;
		Singleton<BackButtonManager>.Instance.SetPrevData();
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		//前のシーンに戻るアニメ
		anim.SetBool("SceneAnimFlag ", false);
		// The wait gives the reverse scene animation time to play before the objects are
		// destroyed.
		yield return new WaitForSeconds(0.33f);
		if(stCameraObj != null){
			Destroy(stCameraObj);
		}
		if(detailObj != null){
			Destroy(detailObj);
		}
		//残gameObject削除
		Destroy(this.gameObject);
		// Destroy takes effect at the end of the frame, so this line still runs after this object
		// is destroyed.
		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}
}
