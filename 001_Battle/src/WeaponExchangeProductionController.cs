/*
 * Plays the weapon-exchange animation and tears the exchange screen down when the player finishes.
 * Init switches the animator to the exchange prefab and creates a camera for the canvas. It then
 * loads the animation prefab, the target's colour and alpha textures and each icon in strict
 * sequence, then fills the prefab's named children with them and starts a two-second timer. The OK
 * button first skips the animation and afterwards runs End, which destroys the camera, the popup
 * and this object and calls BackBase on the material controller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class WeaponExchangeProductionController : MonoBehaviour {

	//演出時間
	private const float production_time = 2f;

	public Button OKBtn;
	public GameObject SkipTextObj;
	public GameObject EndTextObj;

	public GameObject ProductionParent;
	public GameObject ProductionObj;

	GameObject BaseEffect;
	GameObject RarityEffect01;
	GameObject RarityEffect02;
	GameObject RarityEffect03;
	GameObject RarityEffect04;

	GameObject WeaponImage;
	GameObject WeaponName;

	Texture MainWeaponImage;
	Texture AlfaWeaponImage;

	/// <summary>
	/// Holds the loaded prefab asset itself, not its instance; OnDestroy removes it with
	/// DestroyImmediate.
	/// </summary>
	UnityEngine.Object ProducteObj;

	/// <summary>
	/// True while the animation can still be skipped; the timer or a skip press clears it. IsEnd
	/// blocks further OK presses once End has started.
	/// </summary>
	bool IsProduction = true;
	bool IsEnd;

	public Material DummyMat;

	/// <summary>
	/// Puts the screen into the same finished state as a skip once production_time (2 seconds) has
	/// passed, but without stopping the sound or triggering SkipFlag.
	/// </summary>
	private IEnumerator ProductionStatusChange() {
		yield return new WaitForSeconds(production_time);
		BackButtonManager.Instance.SetEneble(true);
		SkipTextObj.SetActive(false);
		EndTextObj.SetActive(true);
		IsProduction = false;
	}

	//演出プレファブを読み込む
	private IEnumerator LoadPre()
	{
		string url = "/Production/UI/pu0004_pre";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			
			// If the bundle is null, ProductionObj keeps its inspector value and ProducteObj stays
			// null.
			if (nr.AssetBundle != null)
			{
				ProductionObj = (GameObject)Instantiate(nr.AssetBundle);
				ProductionObj.transform.SetParent (ProductionParent.transform);
				GameUIManager.Instance.InitRectTransform (ProductionObj, Vector3.one);
				ProducteObj = nr.AssetBundle;
			}
 		}
	}

	IEnumerator LoadMainWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4).ToString() + "_c_tex";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			MainWeaponImage = (Texture2D)nr.AssetBundle;
		}
	}

	IEnumerator LoadAlfaWeaponImage(int id)
	{
		string url = "/Image/illust/Weapon/wt" + id.Complete(4).ToString() + "_a_tex";
		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			AlfaWeaponImage = (Texture2D)nr.AssetBundle;
		}
	}

	public Texture[] MaterialWeaponImage = new Texture[5];
	public Texture BaseWeaponImage;

	/// <summary>
	/// With isBase, the texture goes to BaseWeaponImage and i is ignored; otherwise it goes to
	/// MaterialWeaponImage[i], which has five slots.
	/// </summary>
	IEnumerator LoadWeaponIcon(int id , int i , bool isBase){
		int cnt = i;
		string url = "/Image/icon/Weapon/wi" + id.Complete(4) + "_tex";

		using (var nr = NetworkManager.Instance.LoadAssetBundle(url, true))
		{
			while (!nr.IsDone)
				yield return 0;
			if (isBase) {
				BaseWeaponImage = (Texture2D)nr.AssetBundle;	
			} else {
				MaterialWeaponImage[cnt] = (Texture2D)nr.AssetBundle;
			}
		}
	}

	private void OnDestroy(){
		// Passing true allows the loaded asset itself to be destroyed, which frees the prefab from
		// LoadPre when this screen goes away.
		DestroyImmediate (ProducteObj, true);
	}

	public GameObject StCamera;
	public GameObject stCameraObj;
	public Canvas CanvasObj;
	public Font font;
	
	public GameObject StrengthPre;
	public GameObject ExchangePre;
	public Animator anim;

	public GameObject BaseWeapon;
	public GameObject Weapon01;
	public GameObject Weapon02;
	public GameObject Weapon03;
	public GameObject Weapon04;
	public GameObject Weapon05;


	public IEnumerator Init(SelectWeaponData swData , GameObject pop , WeaponExchangeMaterialController controller){
		
		anim.SetBool("SceneAnimFlag ", true);
		StrengthPre.SetActive (false);
		ExchangePre.SetActive (true);

		stCameraObj = Instantiate (StCamera);
		CanvasObj.worldCamera = stCameraObj.GetComponent<Camera> ();

		// Each load is awaited through yield return StartCoroutine, so the steps run one after
		// another and every texture exists before it is assigned below.
		yield return StartCoroutine(LoadPre());
		yield return StartCoroutine(LoadMainWeaponImage(swData.weaponID));
		yield return StartCoroutine(LoadAlfaWeaponImage(swData.weaponID));

		yield return StartCoroutine(LoadWeaponIcon(swData.weaponID,0 , true));

		// Material icons fill MaterialWeaponImage from index 0, unlike the popup, where slot 0
		// holds the target icon.
		int cnt = 0;

		foreach (KeyValuePair<long, UserWeaponData> weapons in controller.ExchangeWeaponList) {
			int count = cnt;
			yield return StartCoroutine (LoadWeaponIcon (weapons.Value.weapon_id, count , false));
			cnt++;
		}

		CriAtomExPlayback playback = CriSoundManager.Instance.PlaySystemSE (CriSoundModel.SystemSE.WeaponExchange);
		// Includes inactive children. Every child is moved to layer 27, and the named ones are
		// cached by exact name; with duplicate names the last match wins.
		Transform[] child = ProductionObj.transform.GetComponentsInChildren<Transform>(true);
		foreach(var c in child)
		{
			c.gameObject.layer = 27;
			if(c.name == "BaseEffect")
			{
				BaseEffect = c.gameObject;
			}else if(c.name == "RarityEffect01"){
				RarityEffect01 = c.gameObject;
			}else if(c.name == "RarityEffect02"){
				RarityEffect02 = c.gameObject;
			}else if(c.name == "RarityEffect03"){
				RarityEffect03 = c.gameObject;
			}else if(c.name == "RarityEffect04"){
				RarityEffect04 = c.gameObject;
			}else if(c.name == "WeaponImage"){
				WeaponImage = c.gameObject;
			}else if(c.name == "WeaponName"){
				WeaponName = c.gameObject;
			}else if(c.name == "BaseWeapon"){
				BaseWeapon = c.gameObject;
			}else if(c.name == "Weapon01"){
				Weapon01 = c.gameObject;
			}else if(c.name == "Weapon02"){
				Weapon02 = c.gameObject;
			}else if(c.name == "Weapon03"){
				Weapon03 = c.gameObject;
			}else if(c.name == "Weapon04"){
				Weapon04 = c.gameObject;
			}else if(c.name == "Weapon05"){
				Weapon05 = c.gameObject;
			}

		}

		WeaponName.GetComponent<Text>().font = font;
		WeaponName.GetComponent<Text>().text = CacheManager.WeaponMasterData [swData.weaponID.ToString ()].name;

		// new Material copies DummyMat, so setting the main and alpha textures leaves the shared
		// material unchanged.
		Material dummy = new Material (DummyMat);
		dummy.SetTexture ("_MainTex", MainWeaponImage);
		dummy.SetTexture ("_AlphaTex", AlfaWeaponImage);

		// The sprite covers the whole texture, with a centred pivot and 1 pixel per unit.
		WeaponImage.GetComponent<Image> ().sprite = (Sprite.Create ((Texture2D)MainWeaponImage, new Rect (0f, 0f, MainWeaponImage.width, MainWeaponImage.height), new Vector2 (0.5f, 0.5f), 1f));
		WeaponImage.GetComponent<Image>().material = null;
		WeaponImage.GetComponent<Image>().material = dummy;

		BaseWeapon.GetComponent<RawImage> ().texture = BaseWeaponImage;
		Weapon01.GetComponent<RawImage> ().texture = MaterialWeaponImage[0];
		Weapon02.GetComponent<RawImage> ().texture = MaterialWeaponImage[1];
		Weapon03.GetComponent<RawImage> ().texture = MaterialWeaponImage[2];
		Weapon04.GetComponent<RawImage> ().texture = MaterialWeaponImage[3];
		Weapon05.GetComponent<RawImage> ().texture = MaterialWeaponImage[4];

		// Shifts rarity to zero-based for the animator; for example, rarity 3 gives RarityType 2.
		ProductionObj.GetComponent<Animator> ().SetInteger ("RarityType", CacheManager.WeaponMasterData [swData.weaponID.ToString ()].rarity - 1);

		StartCoroutine (ProductionStatusChange ());

		// A press during the animation skips it: it stops the exchange sound, plays the second
		// sound, restores the back button, swaps the texts and triggers SkipFlag on each effect
		// found. Any later press runs End.
		OKBtn.OnClickAsObservable ()
			.Where(x => !IsEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				if(IsProduction){
					IsProduction = false;
					playback.Stop();
					CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.WeaponExchangeB);
					BackButtonManager.Instance.SetEneble(true);
					SkipTextObj.SetActive(false);
					EndTextObj.SetActive(true);
					if(BaseEffect != null) {
						BaseEffect.GetComponent<Animator>().SetTrigger("SkipFlag");		
					}
					if(RarityEffect01 != null) {
						RarityEffect01.GetComponent<Animator>().SetTrigger("SkipFlag");		
					}
					if(RarityEffect02 != null) {
						RarityEffect02.GetComponent<Animator>().SetTrigger("SkipFlag");		
					}
					if(RarityEffect03 != null) {
						RarityEffect03.GetComponent<Animator>().SetTrigger("SkipFlag");		
					}
					if(RarityEffect04 != null) {
						RarityEffect04.GetComponent<Animator>().SetTrigger("SkipFlag");		
					}
				}else{
					StartCoroutine(End(pop , controller));
				}
			}).AddTo(this);
	}

	/// <summary>
	/// Disables the back button and closes the scene animation, then after 0.33 s destroys the
	/// camera, the popup and this object. Destroy is deferred to the end of the frame, so BackBase
	/// still runs afterwards.
	/// </summary>
	IEnumerator End(GameObject pop , WeaponExchangeMaterialController controller){
		IsEnd = true;
		BackButtonManager.Instance.SetPrevData();
		BackButtonManager.Instance.SetEneble (false);
		anim.SetBool("SceneAnimFlag ", false);
		yield return new WaitForSeconds (0.33f);
		if (stCameraObj != null) {
			Destroy (stCameraObj);
		}
		if (pop != null) {
			Destroy (pop);
		}
		Destroy (this.gameObject);
		controller.BackBase ();
	}
}
