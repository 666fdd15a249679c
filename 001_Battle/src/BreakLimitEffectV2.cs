/*
 * Plays the limit-break result effect, reading unit data and BreakNum from BreakLimitControllerV3.
 * Init downloads the unit's upper-body texture and its alpha texture, and it counts the shown
 * level up from the old cap to the new one. The tap area works in two stages: a tap before the
 * animation ends skips to the final state, and a later tap closes everything. The closing tap
 * removes the controller's voice, strength object and popup together with this effect and clears
 * GameDataManager.isConnect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

public class BreakLimitEffectV2 : MonoBehaviour {
	public UIAssetLoadController unitProxy;
	public RawImage UnitImage;
	public Text LimitLevelText;
	public Text Label;
	public Text BreakLimitLevelText;
	public Button NexTapAriea;
	public Animator Anim;
	private int Unit_id;
	private int limitvalue;
	/// <summary>
	/// Counts finished texture downloads; SetMaterial applies the material only after both have
	/// arrived.
	/// </summary>
	private int textureCount = 0;
	/// <summary>
	/// Set by WaitTime after 4.9 s or by the first tap; decides whether a tap skips the animation
	/// or closes the effect.
	/// </summary>
	private bool isEndAnim;
	private CriAtomExPlayback? BreakLimit = null;
	/// <summary>
	/// Per-instance copy of the image material, so the two textures are set without changing the
	/// shared one; destroyed in OnDestroy.
	/// </summary>
	Material mate;

	//アセットのURLが変わったら更新
	private string[] AssetUrl = {
		"_up_c_tex",
		"_up_a_tex",
	};

	void OnDestroy() {
		Destroy(mate);
		mate = null;

		//再生中ならストップ
		if(BreakLimit != null) {
            BreakLimit.Value.Stop();
        }
		BreakLimit = null;
	}

	void Awake() {
		mate = new Material(this.UnitImage.material);
	}

	void Start() {
		//限界突破音楽をならす
		BreakLimit = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.BreakLimit);

		//限界突破TapAreaClickイベント
		this.NexTapAriea.OnClickAsObservable()
		.Where(
		_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
		)
		.First()
		.Repeat()
		.Subscribe(_ => {
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			//アニメが終了したときは突破詳細を戻す
			if(this.isEndAnim) {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				//詳細
				if(Singleton<BreakLimitControllerV3>.Instance.Type == BreakLimitControllerV3.LimitBreakType.UNIT_DETAIL && Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain != null){
					Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain.GetComponent<UnitDetailMainControllerV2>().InitFromBreakLimit();
				}

				//妖精ボイス、各強化画像を消す
				Singleton<BreakLimitControllerV3>.Instance.DestroyUnitVoice();
				Singleton<BreakLimitControllerV3>.Instance.DestroyUnitStrength();

				//限界突破CanvasとEffectを破壊
				DestroyImmediate(Singleton<BreakLimitControllerV3>.Instance.gameObject);
				Destroy(gameObject);
                Singleton<GameDataManager>.Instance.isConnect = false;

				return;
			} else {
				//アニメを終ー了する
				isEndAnim = true;
				// Skip stage. StopCoroutine with a string stops these two coroutines because Init
				// started both by name.
				Anim.SetBool("TapSkipFlag", true);

				//コルーチン停止
				StopCoroutine("BreakEffectStart");
				StopCoroutine("WaitTime");

				//温がおわていた場合通常レベルのテキストにする
				LimitLevelText.text = this.limitvalue.ToString();
				BreakLimitLevelText.gameObject.SetActive(false);
				Label.gameObject.SetActive(false);

				//再生中のやつを止める
				BreakLimit.Value.Stop();
				BreakLimit = null;
			}
		});
	}

	public void Init() {
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		this.Unit_id = Singleton<BreakLimitControllerV3>.Instance.Data.unitDM.id;
		string unitID = string.Format("{0:D4}", Unit_id);
		unitProxy.MakeAssetLoadingObj(unitProxy.LoadUIsize, unitProxy.transform, null);
		StartCoroutine(Download(false, this.Unit_id, Singleton<BreakLimitControllerV3>.Instance.Data.skin_id));
		StartCoroutine(Download(true, this.Unit_id, Singleton<BreakLimitControllerV3>.Instance.Data.skin_id));

		// Five levels per break; BreakNum 2 gives 10.
		int breaklimitLevel = Singleton<BreakLimitControllerV3>.Instance.BreakNum * 5;
		//数値上げるコルーチン
		StartCoroutine("BreakEffectStart", Singleton<BreakLimitControllerV3>.Instance.BreakNum);
		StartCoroutine("WaitTime");

		//レベルのセット
		//①与えられたLVから
		limitvalue = Singleton<BreakLimitControllerV3>.Instance.Data.max_lv;
		this.BreakLimitLevelText.text = breaklimitLevel.ToString();
		this.LimitLevelText.text = (limitvalue - breaklimitLevel).ToString();
	}

	private IEnumerator Download(bool Alpha, int unit_id, int skin_id) {
		// The image stays hidden until SetMaterial has both textures, whichever download finishes
		// last.
		this.UnitImage.color = Color.clear;

        UnitAssetPath unitAsset = new UnitAssetPath(unit_id,skin_id);
        string url = string.Empty;
		if(Alpha) {
			
            url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);
        } else {
			
            url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset);
        }
		using(NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true, false, 0, string.Empty)) {
			while(!response.IsDone) {
				yield return 0;
			}

			//画像の準備終了
			if(!Alpha)
			{
				UnitImage.texture = response.AssetBundle as Texture2D;
				mate.SetTexture("_MainTex", response.AssetBundle as Texture2D);
			} else {
				mate.SetTexture("_AlphaTex", response.AssetBundle as Texture2D);
			}
			this.textureCount++;

			SetMaterial();
		}
	}

	private void SetMaterial(){
		if( textureCount < 2 ){
			return;
		}
		unitProxy.DestroyAssetLoadParentObj();
		this.UnitImage.material = mate;
		this.UnitImage.color = Color.white;
	}

	private IEnumerator BreakEffectStart(int level) {
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		yield return new WaitForSeconds(4.2f);

		// Starts after 4.2 s and steps five times, 0.07 s apart. With cap 70 and level 2 the texts
		// go 60/10, 62/8, 64/6, 66/4 and 68/2, then settle on 70.
		int i = 5;

		while(i >= 1)
		{
			LimitLevelText.text = (limitvalue - level * i).ToString();
			this.BreakLimitLevelText.text = (level * i).ToString();

			yield return new WaitForSeconds(0.07f);
			--i;
		}

		//終わった時だけセットする(アニメーション終了時に呼ばれるからとかで呼ぶと一致しない場合がある)
		this.LimitLevelText.text = limitvalue.ToString();
		this.BreakLimitLevelText.gameObject.SetActive(false);
		this.Label.gameObject.SetActive(false);
	}

	private IEnumerator WaitTime(){
		yield return new WaitForSeconds(4.9f);
        this.isEndAnim = true;
	}
}
