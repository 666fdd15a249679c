/*
 * Runs the tutorial's single-draw gacha presentation as a chain of Unity coroutines that share one
 * tap flag. SetStart loads assets and resets the animators. StartProduction wires the tap button,
 * then plays the opening fairy animation, a run of cut-in panels that show decoy pickup units and
 * end on the drawn unit, the door sound, and the drawn unit's model, voice and text. Most waiting
 * phases clear isNext and then poll it each frame, so a tap on nextTapArea shortens only the phase
 * that is waiting. Sound handles are kept in the inherited gachaSe dictionary so that later phases
 * can stop earlier sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// チュートリアルガチャ演出
/// </summary>
public class TutoGachaController : GachaControllerBase
{
	#region 演出に使用するオブジェクト
	/// <summary>
	/// Set by MakeSingleObj from the child named "RightCutPre". Cut panels with an even index are
	/// parented here, and odd ones go under LeftCutObj.
	/// </summary>
	private GameObject RightCutObj;
	private GameObject LeftCutObj;
	/// <summary>
	/// Holds the background instance built by MakeGachaBack, so that ProductionEndCoroutine can
	/// destroy it.
	/// </summary>
	private GameObject backObj;
	/// <summary>
	/// Holds the stage instance built by MakeSingleObj, which ProductionEndCoroutine destroys.
	/// </summary>
	private GameObject ensyutuObj;
	private GameObject unitLoadObj;
	#endregion

	#region 演出に必須な変数
	private GachaDetailModel data;
	/// <summary>
	/// Shared tap flag. The nextTapArea subscription sets it to true, and each waiting phase resets
	/// it to false before polling, so a tap from an earlier phase does not carry over.
	/// </summary>
	private bool isNext;

	private Gacha10Controller ctrlGacha10;

	/// <summary>
	/// Handle from the SoundLess system sound started in ProductionStart. It is kept here so
	/// GachaProductionEnd can stop it once the cut-in sequence ends or is skipped.
	/// </summary>
	private CriAtomExPlayback? Se0023;

	/// <summary>
	/// Subscription for the all-skip button. CtrlAllSkipButton disposes it, and nothing in this
	/// class sets it again.
	/// </summary>
	private IDisposable allSkipDis = null;
	//演出に２番目に出る５目当て用
	private bool rarity4ProEnd = false;

	/// <summary>
	/// EntryUnit sets this to true to end EntryUnitSkip's polling loop once the entry phase is
	/// over.
	/// </summary>
	private bool isSkipEnd = false;
	/// <summary>
	/// Set by UnitWords when the full line is shown and the voice wait is done. EntryUnit polls it
	/// before moving on to the scenario wait.
	/// </summary>
	private bool isWordsEnd = false;

	/// <summary>
	/// Voice playback from UnitWords. EntryUnit stops it during cleanup.
	/// </summary>
	private CriAtomExPlayback? voice = null;

	/// <summary>
	/// Tap-button subscription. CtrlNextTapButton disposes the old one first, so taps never raise
	/// more than one handler.
	/// </summary>
	private IDisposable dis = null;

	#endregion

	//排出数用
	//cutObj制御用
	private int productionNum = SingleGachaProNum;
	/// <summary>
	/// Decoy unit ids, one for each non-final cut, so it holds productionNum - 1 entries. Cut i
	/// reads index i. The last cut shows the drawn unit instead, so it never reads past the end.
	/// </summary>
	private List<int> productionUnitIdList = new List<int>();

	/// <summary>
	/// Every cut panel created by MakeCutObj. EntryUnit destroys them in bulk, so any that the
	/// timed DestroyProductionParts has not yet removed are still cleaned up.
	/// </summary>
	private List<GameObject> cutObjList = new List<GameObject>();
	#region 演出初期化

	/// <summary>
	/// 全スキップボタン制御
	/// </summary>
	private void CtrlAllSkipButton()
	{
		// Disposes the old subscription before clearing the field, so the handler cannot fire
		// after the button is hidden.
		if (allSkipDis != null) allSkipDis.Dispose();
		allSkipDis = null;

		AllSkipButton.gameObject.SetActive(false);
	}


	/// <summary>
	/// ガチャの初期化関数
	/// 必要なテクスチャなどのロード
	/// </summary>
	/// <returns>ロード終わりまで待ってほしいのでIEnumerator</returns>
	public IEnumerator SetStart()
	{
		// Reset for each run, so the forced Pickup cut in MakeCutObj can appear again.
		rarity4ProEnd = false;

		StopAllGachaSe();

		// Waits for the base loader before SetAnimator and the animator flags below run, because
		// those touch objects that the load provides.
		yield return StartCoroutine(LoadAsset(true, false));

		SetAnimator();

		CtrlAllSkipButton();

		TopFlag.SetBool("TopFlag", false);
		// The background animator depends on BgFlag too, so both flags are cleared together.
		TopFlag.SetBool("BgFlag", false); //背景のフラグがない時は演出が聞かない
		MainUIRootAnimator.SetBool("TopFlag", false);

		//ガチャMainUIのアニメーション制御
		var ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		if (ctrlMainUI != null)
		{
			ctrlMainUI.SetActivePickup(false);
			ctrlMainUI.TopRootAnim.SetBool("TopFlag", false);
		}
		//BG
		//Ensyutsu
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 1);
		BackAnim.SetInteger(BackAnimParams.GachaTypeFlag.ToString(), 1);

		// Leaves a one-second margin for the background animation before the loading window is
		// removed and the scene fades in.
		yield return new WaitForSeconds(1.0f);

		//ロードが終わったら
		Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

		//フェアリーの設定
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(false, GetDrawUnitMaxRaritiy(), FairyModelObject);
		// SetStart finishes only after the fade-in ends, so a caller that yields on it gets a
		// scene that is fully visible.
		yield return StartCoroutine(Singleton<GameUIManager>.Instance.SceneFadeIO(true));

	}
	#endregion

	#region 演出

	/// <summary>
	/// 演出開始の関数
	/// </summary>
	public void StartProduction()
	{
		// Returns at once. The whole presentation then runs as coroutines on this component.
		StartCoroutine(StartProductionCoroutine());
	}

	/// <summary>
	/// 演出開始の関数
	/// </summary>
	/// <returns>The procuction coroutine.</returns>
	private IEnumerator StartProductionCoroutine()
	{
		// Yields one frame before wiring the button.
		yield return 0;

		//始めに次へのタップボタンの制御
		CtrlNextTapButton();

		StartCoroutine(StartSingleProductionCoroutine());

	}


	/// <summary>
	/// Picks the cut count and the decoy units. Random.Range with int arguments excludes the upper
	/// bound, so productionNum is 2, 3 or 4. The loop then draws productionNum - 1 pickup ids from
	/// the first gacha entry, and draws again whenever it hits the actually drawn unit. Repeats
	/// among the decoys are allowed. For example, productionNum 3 gives two decoy ids for cuts 0
	/// and 1.
	/// </summary>
	protected void GetProductUnitList()
	{
		productionNum = Mathf.FloorToInt(UnityEngine.Random.Range(2, 5));

		// Takes the pickups of the first entry that the gachaData dictionary enumerates. The
		// predicate matches every entry.
		var productData = SingletonMonoBehaviour<GachaDataBase>.Instance.gachaData.First(x => true).Value.pickups;
		List<int> icons = new List<int>();
		for (var i = 0; i < productData.Count; i++)
		{
			icons.Add(productData[i].id);
		}

		var dropUnitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;
		// Cleared first, so that a second call replaces the list rather than appending to it.
		productionUnitIdList.Clear();
		while (productionUnitIdList.Count < productionNum - 1)
		{
			// Random.Range(0, icons.Count) gives a valid index from 0 to Count - 1.
			var pickIndex = Mathf.FloorToInt(UnityEngine.Random.Range(0, icons.Count));
			// ドロップ対象と排出アイテムが同じなら再抽選
			if (icons[pickIndex] == dropUnitId) continue;
            productionUnitIdList.Add(icons[pickIndex]);
		}

	}

	/// <summary>
	/// Base-class hook. It re-rolls the decoys and passes their ids to the asset loader, so the
	/// loader knows which textures to fetch.
	/// </summary>
	protected override void SetProductUnitList()
	{
		GetProductUnitList();
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetProductUnitTexPath(productionUnitIdList);
    }
    
	/// <summary>
	/// Base-class hook. It re-rolls the decoys, then loads their textures and calls endAction when
	/// loading is done.
	/// </summary>
	protected override void GetProductUnit(Action endAction)
	{
		GetProductUnitList();

        StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadProductUnitTex(productionUnitIdList, endAction));
    }

	/// <summary>
	/// 単発演出
	/// </summary>
	/// <returns></returns>
	private IEnumerator StartSingleProductionCoroutine()
	{
		//チュートリアルはずっと有効にしておく
		nextTapArea.SetActive(true);

		// Resets the same animator state that SetStart set, before the tap-gated opening begins.
		TopFlag.SetBool("TopFlag", false);
		MainUIRootAnimator.SetBool("TopFlag", false);
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 1);
		BackAnim.SetInteger(BackAnimParams.GachaTypeFlag.ToString(), 1);

		// Order matters. The opening builds the stage and the cut anchors that GachaProduction
		// needs, the cut sequence must finish before the door phase, and EntryUnit destroys the
		// cuts before it shows the drawn unit.
		yield return StartCoroutine(ProductionStart());

		//演出の終わり（エフェクト消滅までを含めたもの)と排出の終わりが被る可能性があり、
		//カーテンを閉めずキャラクターを演出で表示する可能性があるので
		yield return StartCoroutine(GachaProductionEnd());

		//ここでキャラクター表示する
		yield return StartCoroutine(EntryUnit());

		// Stops any sound still playing once the entry phase and the Mypage handoff are underway.
		StopAllGachaSe();
	}

	/// <summary>
	/// 演出が始まるまでの演出
	/// 
	/// 1片目タップ可能
	/// </summary>
	/// <returns></returns>
	private IEnumerator ProductionStart()
	{
		// Hides the item, ticket and ten-draw objects so that only the single-draw stage is
		// visible.
		ItemObject.SetActive(false);
		TicketObject.SetActive(false);

		ItemObject10.SetActive(false);

		//初期化
		isNext = false;

		//タップ可能の状態でまたせる
		while (!isNext)
		{
			yield return 0;
		}

		//カーテンを閉める
		//残りの演出まで始める
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 2);

		//演出音をならす
		gachaSe.Add(CriSoundModel.GachaSe.ga0001, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0001));
		Se0023 = CriSoundManager.Instance.PlaySystemSE(CriSoundModel.SystemSE.SoundLess);

		//鳴らしたらすぐ
		yield return StartCoroutine(ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType.Tutorial));


		//フェアリーのアニメーションが終わったら次へ
		//カーテンを完全に閉めて
		//一応0.5秒の余白をおく
		yield return new WaitForSeconds(0.5f);

		// Hidden again, in case anything turned these objects on during the fairy animation.
		ItemObject.SetActive(false);
		TicketObject.SetActive(false);

		//背景オブジェクトを作成する
		MakeGachaBack();

		//エンシュツを作成
		MakeSingleObj();

	}

	/// <summary>
	/// Plays the named clip on the fairy model and polls at fixed-update steps until the clip's
	/// length in seconds has passed, or until a tap arrives. A tap swaps ga0001 for ga0002 and
	/// fires the background's tap-skip trigger. Both paths then destroy the fairy object.
	/// </summary>
	private IEnumerator ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType type)
	{

		// With no fairy model there is nothing to wait on, so the method only cleans up and
		// returns at once.
		if (SingletonMonoBehaviour<GachaAssetLoader>.Instance.FairyObj == null)
		{
			//フェアリーのアニメーションを止める
			SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
			yield break;
		}

		Animation anim = SingletonMonoBehaviour<GachaAssetLoader>.Instance.FairyObj.GetComponent<Animation>();
		anim.Play(type.ToString());

		isNext = false;

		float time = 0;
		float startTime = Time.time;

		// The elapsed time is measured from Time.time at the start. For a 2-second clip, the loop
		// ends on the first fixed step at which time reaches 2.0.
		while (anim[type.ToString()].length > time)
		{
			yield return new WaitForFixedUpdate();
			time = Time.time - startTime;
			if (isNext)
			{
				//カーテンが閉まる例の音を鳴らす
                
				if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0001))
				{
					gachaSe[CriSoundModel.GachaSe.ga0001].Value.Stop();
				}

				// Stored under ga0002, so that GachaProductionEnd can stop it if the player taps
				// during the cut sequence.
				gachaSe.Add(CriSoundModel.GachaSe.ga0002, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0002));

				BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 2);
				BackAnim.SetTrigger(BackAnimParams.TapSkipFlag.ToString());
				break;
			}
		}

		//フェアリーのアニメーションを止める
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
	}
	/// <summary>
	/// 単発ガチャの中にあるカットオブジェクトに出すユニットの画像
	/// </summary>
	private Texture2D GetCutUnit(int invitNum, int invitFlag)
	{
		//uniqueは特殊なので
		if (invitFlag == 2)
		{
			// Flag 2 shows the drawn unit's select portrait. All other flags show a decoy texture
			// that GetProductUnit loaded.
			return SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitTex(SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId, (int)UnitTextureSuffix.SelPortrait);
		}

		// invitNum indexes productionUnitIdList, which holds productionNum - 1 entries. This
		// branch is reached only for non-final cuts.
		return SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetProductUnitTex(productionUnitIdList[invitNum]);
	}


	/// <summary>
	/// 召喚演出
	/// Productionもまとめる
	/// </summary>
	/// <returns></returns>
	private IEnumerator GachaProduction(Action endAction)
	{
		// Creates one cut every 1.5 seconds. For productionNum 3, cuts appear at 1.5, 3.0 and 4.5
		// seconds, and the last one is flagged as final.
		for (int i = 0; i < productionNum; i++)
		{
			yield return new WaitForSeconds(1.5f);
			MakeCutObj(i, (i == productionNum - 1));
		}

		//1.5s+2.5sの猶予
		yield return new WaitForSeconds(2.5f);
		endAction();
	}

	/// <summary>
	/// Builds one cut-in panel. It chooses the invitation flag, then fills the prefab's named
	/// children: the unit image, the fairy, and the background variant for the cut's rarity.
	/// </summary>
	private void MakeCutObj(int i, bool isLast)
	{
		//とりあえず最初に出てくるやつ
		var unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;
		// The drawn unit's rarity controls both the flag choice and the door sound that plays
		// after the last cut.
		var rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;
		var cutObj = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionCut) as GameObject;

		// Alternates sides: with three cuts, index 0 goes right, 1 goes left and 2 goes right.
		cutObj.transform.SetParent(i % 2 == 0 ? RightCutObj.transform : LeftCutObj.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(cutObj, Vector3.one);

		// Random.Range(1, 4) with ints gives 1, 2 or 3.
		int invitFlag = Mathf.FloorToInt(UnityEngine.Random.Range(1, 4));

		if (isLast)
		{
			invitFlag = (int)InvitationType.Unique;
		}
		else
		{
			//ランダム
			while (invitFlag == ((int)InvitationType.Unique))
			{
				invitFlag = Mathf.FloorToInt(UnityEngine.Random.Range(1, 4));
			}
			// Rarity 4 is the only case in which a Pickup cut can appear. For any other rarity
			// every non-final cut is Rare.
			if (rarity != 4)
			{
				//★5でなければ
				invitFlag = ((int)InvitationType.Rare);
			}
			else
			{
				if (rarity4ProEnd)
				{
					//既になってたら
					invitFlag = ((int)InvitationType.Rare);
				}
				else
				{
					//最後の一つ前だったらまだ出していないので
					if (i == productionNum - 2) invitFlag = ((int)InvitationType.Pickup);

					// Records the Pickup, whether it was drawn or forced, so the remaining
					// non-final cuts become Rare.
					if (invitFlag == ((int)InvitationType.Pickup)) rarity4ProEnd = true;

				}
			}

		}

		Animator anim = cutObj.GetComponent<Animator>();
		anim.SetInteger("InvitationFlag", invitFlag);

		// Non-final cuts take their background rarity from their decoy unit. The final cut uses
		// the drawn unit's rarity.
		var cutrarity = (invitFlag != (int)InvitationType.Unique) ? CacheManager.UnitMasterData[productionUnitIdList[i].ToString()].rarity : rarity;

		//キャラ立ち絵いじり
		var cutComponents = cutObj.GetComponentsInChildren<Transform>(true);
		foreach (var cutComponent in cutComponents)
		{
			if (cutComponent.name == "UnitImage")
			{
				if (cutComponent == null) return;

				var rawImage = cutComponent.GetComponent<RawImage>();
				rawImage.color = Color.black;
				// Copies the material, so the textures set below affect this cut only and not the
				// shared material asset.
				rawImage.material = new Material(rawImage.material);
				rawImage.texture = GetCutUnit(i, invitFlag);
				rawImage.material.SetTexture("_MainTex", rawImage.texture);
				rawImage.material.SetTexture("_AlphaTex", rawImage.texture);

				// OnDestroyImage is attached to the image object, so it is present when the cut is
				// destroyed.
				cutComponent.gameObject.AddComponent<OnDestroyImage>();
			}
			else if (cutComponent.name == "FairyPre")
			{
				//フェアリー表示するやつ
				if (cutComponent == null) return;

				var obj = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionFairy) as GameObject;
				obj.transform.SetParent(cutComponent);

				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

				//フェアリーのアニメーション
				Animator objanim = obj.GetComponent<Animator>();
				// Gives the cut's fairy the same flag as the cut itself, so the two animations
				// match.
				objanim.SetInteger("InvitationFlag", invitFlag);

			}
			else if (cutComponent.name == "BgImage01")
			{
				// ★2ならそれを
				if (cutrarity == 2) cutComponent.gameObject.SetActive(true);
				else cutComponent.gameObject.SetActive(false);
			}
			else if (cutComponent.name == "BgImage02")
			{
				// ★3ならそれを
				if (cutrarity == 3) cutComponent.gameObject.SetActive(true);
				else cutComponent.gameObject.SetActive(false);
			}
			else if (cutComponent.name == "BgImage03")
			{
				// ★4ならそれを
				if (cutrarity == 4) cutComponent.gameObject.SetActive(true);
				else cutComponent.gameObject.SetActive(false);
			}
		}

		//timeもらって消去までやる
		cutObjList.Add(cutObj);
		// The cut is recorded before the timed destroy starts, so EntryUnit can still remove it if
		// it outlives the timer.
		StartCoroutine(DestroyProductionParts(isLast, rarity, cutObj));
	}

	/// <summary>
	/// Destroys one cut 2.5 seconds after it was made. After the last cut, it also plays the door
	/// sound for the drawn rarity: 2 gives ga0003, 3 gives ga0004, anything else ga0005.
	/// </summary>
	private IEnumerator DestroyProductionParts(bool isLast, int rarity, GameObject obj)
	{
		//カットオブジェクト削除
		yield return new WaitForSeconds(2.5f);
		UnityEngine.Object.Destroy(obj);

		obj = null;

		//削除したら
		if (isLast)
		{
			//ドアが開く音を鳴らす
			if (rarity == 2)
			{
				// The ContainsKey guard keeps this from adding a second door sound if a tap in
				// GachaProductionEnd already played one.
				if (!gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0003)) gachaSe.Add(CriSoundModel.GachaSe.ga0003, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0003));
			}
			else if (rarity == 3)
			{
				if (!gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0004)) gachaSe.Add(CriSoundModel.GachaSe.ga0004, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0004));
			}
			else
			{
				if (!gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0005)) gachaSe.Add(CriSoundModel.GachaSe.ga0005, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0005));
			}
		}
	}

	/// <summary>
	/// 召喚演出終了
	/// GachaProduction、と
	/// ドアアニメーション終了
	/// </summary>
	/// <returns></returns>
	private IEnumerator GachaProductionEnd()
	{

		//コールバック変数
		bool isProEnd = false;
		// GachaProduction calls this callback when its timed sequence ends, which lets the loop
		// below end without a tap.
		Action del = () =>
		{
			isProEnd = true;
		};

		// Started by name, so that the StopCoroutine("GachaProduction") call below can stop it
		// after a tap.
		StartCoroutine("GachaProduction", del);

		//一通り演出が終わればの処理
		int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;
		var rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;

		//最後出現したタイミングでタップで演出略
		isNext = false;

		while (!isProEnd)
		{
			// A tap skips the rest of the cut sequence. It stops the opening sounds and plays the
			// door sound for the drawn rarity at once.
			if (isNext)
			{
				//入手表示出た時の音に変更
				if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0001))
				{
					gachaSe[CriSoundModel.GachaSe.ga0001].Value.Stop();
				}
				if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0002))
				{
					gachaSe[CriSoundModel.GachaSe.ga0002].Value.Stop();
				}

				if (rarity == 2)
				{
					gachaSe.Add(CriSoundModel.GachaSe.ga0003, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0003));
				}
				else if (rarity == 3)
				{
					gachaSe.Add(CriSoundModel.GachaSe.ga0004, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0004));
				}
				else
				{
					gachaSe.Add(CriSoundModel.GachaSe.ga0005, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0005));
				}

				break;
			}

			yield return 0;
		}

		//実行中のコルーチンを止める
		StopCoroutine("GachaProduction");

		//排出演出の終わり
		//ドアの色の設定
		ChangeDoorTex(rarity);

		// 排出演出をスキップすると単発のｚｚｚが鳴りっぱなしになるので
		if (Se0023.HasValue) Se0023.Value.Stop();

		// Phase 3 starts the background's door and entry stage.
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 3);

	}

	/// <summary>
	/// トップ、もしくはタップ時のSE停止
	/// トップだとこれを入れないと前のSEが鳴りっぱなしになる
	/// </summary>
	/// <param name="rarity">登場時のレア度</param>
	private void SkipEntrySE(int rarity)
	{
		//出てる時になった奴を止める
		if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0003))
		{
			gachaSe[CriSoundModel.GachaSe.ga0003].Value.Stop();
		}

		if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0004))
		{
			gachaSe[CriSoundModel.GachaSe.ga0004].Value.Stop();
		}

		if (gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0005))
		{
			gachaSe[CriSoundModel.GachaSe.ga0005].Value.Stop();
		}

		//出現時のSE
		if (rarity == 2)
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0006, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0006));
		}
		else if (rarity == 3)
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0007, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0007));
		}
		else
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0008, CriSoundManager.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0008));
		}
	}


	/// <summary>
	/// ユニット登場演出中のタップスキップ
	/// </summary>
	/// <returns>The unit.</returns>
	private IEnumerator EntryUnitSkip()
	{
		//初期化
		isNext = false;

		while (!isSkipEnd)
		{
			yield return 0;
			if (isNext)
			{
				//スキップ可能
				BackAnim.SetTrigger(BackAnimParams.TapSkipFlag.ToString());
				// Waits one more frame after the trigger before the coroutine ends.
				yield return 0;
				break;
			}
		}
	}

	/// <summary>
	/// Shows drawn unit i's get line with a typewriter effect, one character every 0.05 seconds.
	/// The voice and the line depend on whether addUnit[i] is a Transfer (a new unit) or a
	/// duplicate. A tap jumps to the full text. The method sets isWordsEnd at the end.
	/// </summary>
	private IEnumerator UnitWords(int i)
	{
		isNext = false;
		isWordsEnd = false;

		//unit
		var unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;

		SetCVText(unitId);

		string words = String.Empty;
		SingleUnitWords.SetActive(true);
		Text wordsText = SingleUnitWords.GetComponent<Text>();
		wordsText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
		wordsText.text = String.Empty;

		//音が鳴ってから
		yield return new WaitForSeconds(0.25f);

		// Transfer picks the new-get voice and comment. Any other type id picks the duplicate
		// voice and the add-get comment.
		if (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[i].typeId == (int)AddItemType.Transfer)
		{
			voice = CriSoundManager.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.NewGet);
			words = Singleton<GameDataManager>.Instance.unitWords.GetComment(unitId, UnitWordsType.NewGet);
		}
		else
		{
			voice = CriSoundManager.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.DuplicateGet);
			words = Singleton<GameDataManager>.Instance.unitWords.GetComment(unitId, UnitWordsType.AddGet);
		}

		int count = 0;

		float waitTime = 0.05f;

		while (true)
		{
			// 言葉の英語対応で切れ目が文字化けしてた対策


			string wordParts = ChatString.SubstringLength(words, count);

			wordsText.text = wordParts;

			// Checked before incrementing, so the full text is shown once before the loop stops.
			if (isNext || words.Length <= count) break;
			count++;
			yield return new WaitForSeconds(waitTime);
		}

		//最後だけ改行跳ねするようになってた
		wordsText.text += "\n";

		// Polls frame by frame while the voice status is Removed and no tap has come.
		while (voice.Value.status == CriAtomExPlayback.Status.Removed && !isNext)
		{
			yield return 0;
		}

		// Sets the full line again, so a tap during typing still leaves the complete text.
		wordsText.text = words + "\n";

		isWordsEnd = true;
	}

	/// <summary>
	/// Types out the text already in FairyText with the same per-character timing as UnitWords. It
	/// reads the text first, because the label is cleared for the effect.
	/// </summary>
	private IEnumerator FairyWords()
	{
		FairyText.SetActive(true);
		Text fWordsText = FairyText.GetComponent<Text>();
		string words = fWordsText.text;
		fWordsText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
		fWordsText.text = String.Empty;

		//音が鳴ってから
		yield return new WaitForSeconds(0.25f);

		int count = 0;

		while (true)
		{
			// 言葉の英語対応で切れ目が文字化けしてた対策


			string wordParts = ChatString.SubstringLength(words, count);

			fWordsText.text = wordParts;

			// Shares isNext with UnitWords, so one tap completes both lines.
			if (isNext || words.Length <= count) break;
			count++;
			yield return new WaitForSeconds(0.05f);
		}

		fWordsText.text = words;

	}


	/// <summary>
	/// Final phase. It clears the cuts, shows the drawn unit's model and rarity effects, which can
	/// be skipped by a tap, plays the words, and waits for the tutorial scenario. Then it tears
	/// everything down and hands the player to the Mypage step.
	/// </summary>
	private IEnumerator EntryUnit()
	{
		// ここで cutObj 消滅させることにした
		for (int i = 0; i < cutObjList.Count; i++) {
			UnityEngine.Object.Destroy(cutObjList[i]);
		}

		cutObjList.Clear();

		FairyText.SetActive(false);
		SingleUnitWords.SetActive(false);


		// A 0.5-second wait before the header and model changes.
		yield return new WaitForSeconds(0.5f); //0.5 = 画面の白が延ばしていない状態のタイミングで大丈夫

		//ヘッダー表記
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.GachaResult);

		//粉ふき演出用エフェクト
		GameObject tearObj = null;


		//フェアリーのオブジェクト
		//ユニットの登場演出開始　
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(false, GetDrawUnitMaxRaritiy(), FairyModelObject);

        //演出Skip用コルーチン
        isSkipEnd = false;
        // EntryUnitSkip is started by name, because the same name is used to stop it below.
        StartCoroutine("EntryUnitSkip");


        int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;

		// MakeUnit waits 0.5 seconds before it instantiates the model. MakeUnitModelNotChangeColor
		// covers the case where it is stopped before that.
		StartCoroutine("MakeUnit", unitId);

        var img = SingleUnitObj.GetComponent<RawImage>();

        // 白で演出入って黒になるので黒テクスチャで良いと思うのだけれど…
        // マテリアル色えんしゅつが白で演出する時黒に書き換わるから黒になっちゃうのかな
        // まーーー いったんテクスチャ白ならやってみようかな
        // 結局当初のテクスチャ白を差し込む方法になりました
        img.texture = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitTex(unitId, (int)UnitTextureSuffix.Normal);
        img.material.SetTexture("_AlphaTex", null);
        // The alpha texture is cleared first, then set to the drawn unit's select portrait, while
        // the main texture uses the normal texture.
        img.material.SetTexture("_AlphaTex", SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitTex(SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId, (int)UnitTextureSuffix.SelPortrait));

        //★Ｒ初登場時のムービーが終わる時間より長くすることと、
        //フラグと、フレーム ここまでできめていく
        int frame = 0;

        bool isRarityStart = false;
        // Frame-counted timing. At a target of 60 fps, rarity effects start after frame 150 (2.5
        // seconds) and the loop ends at frame 198 (3.3 seconds).
        var rarityFrame = (int)(Application.targetFrameRate * 2.5f);

        while (frame < Application.targetFrameRate * 3.3f)
        {
			// A tap ends the entry wait early. If the rarity effects have not started, they start
			// now, together with the entry sound for the drawn rarity.
			if (isNext)
			{
				//Rarity演出も終わったか
				if (!isRarityStart)
				{
					//タップして演出キャンセルされた時のSE処理
					SkipEntrySE(CacheManager.UnitMasterData[unitId.ToString()].rarity);

					SetRarityObjActive(
						CacheManager.UnitMasterData[unitId.ToString()].rarity,
                        (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].typeId == (int)AddItemType.Transfer)
					);

					isRarityStart = true;
				}

				break;
			}

            //それより早くが始まるように
            if (frame > rarityFrame && !isRarityStart)
            {
                SetRarityObjActive(
                    CacheManager.UnitMasterData[unitId.ToString()].rarity,
                    (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].typeId == (int)AddItemType.Transfer)
                );

                isRarityStart = true;
            }

		    yield return 0;
		    frame++;
        }

        // Tells EntryUnitSkip to finish and then stops it, so later taps no longer fire the skip
        // trigger.
        isSkipEnd = true;
        StopCoroutine("EntryUnitSkip");

        yield return 0;
        // Builds the model without the fade if MakeUnit has not built it yet. Then MakeUnit is
        // stopped, so the fade cannot start after this point.
        MakeUnitModelNotChangeColor(unitId);

        StopCoroutine("MakeUnit");

        //Skipされた時のために、
        StartCoroutine(SkipUnitModelColor());


        StartCoroutine("FairyWords");

		//勝手に流れるように初期化
		StartCoroutine("UnitWords", 0);

		while (!isWordsEnd)
		{
			yield return 0;
		}

		// Keeps the line on screen for 3 seconds. Then it releases the tutorial scenario by
		// clearing isTutoWait and waits for isScenarioEnd.
		yield return new WaitForSeconds(3.0f);

        Singleton<AdventureController>.Instance.ctrlData.isTutoWait = false;

		while (!Singleton<AdventureController>.Instance.ctrlData.isScenarioEnd)
		{
			yield return 0;
		}
		yield return 0;

		StopCoroutine("UnitWords");
		if (voice != null) voice.Value.Stop();

		// StopAllGachaSe also stops the entry sound.
		StopAllGachaSe(); // Stop ついでに出現時の音もならなくする


		StopCoroutine("MakeUnit");

		if (unitLoadObj != null)
		{
			UnityEngine.Object.Destroy(unitLoadObj);
		}
		unitLoadObj = null;
		UnityEngine.Object.Destroy(unitModel);
		unitModel = null;

		if (tearObj != null)
		{
			UnityEngine.Object.Destroy(tearObj);
		}
		tearObj = null;

		//レアリティ演出が初見演出途中で外断するのと、
		//TOPで消さないとダメな気がして移動
		RarityObjOff();

		// Phase 4 moves the background animator into its closing state before ProductionEnd
		// destroys the stage.
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 4);


		//詳細ボタン 役割はもとに戻すボタンの制御
		ProductionEnd();

		//チュートリアル要素
		StartCoroutine("TutorialFocusMypage");
	}

	/// <summary>
	/// Covers the canvas with the tutorial collider, then places a working copy of the footer's
	/// home button at the same screen position. The copy gets opaque white images and an animated
	/// cursor above it. Clicking the copy changes the scene to Mypage, records the tutorial
	/// milestone and removes the overlay.
	/// </summary>
	private IEnumerator TutorialFocusMypage()
	{
		//お面を被って
		var collider = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.TutorialCollider) as GameObject;
		// Parented to the canvas, so the collider is drawn above the gacha UI.
		collider.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(collider, Vector3.one);

		yield return new WaitForSeconds(0.5f);

		//ホームボタンをコピーして、
		var homeBtn = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<FooderController>.Instance.homeButton.gameObject) as GameObject;
		homeBtn.transform.SetParent(collider.transform);

		var rt = homeBtn.GetComponent<RectTransform>();

		// Copies the world position of the real button, so the clone lines up with it exactly.
		rt.position = SingletonMonoBehaviour<FooderController>.Instance.homeButton.GetComponent<RectTransform>().position;
		rt.localScale = Vector3.one;

		Transform[] childs = homeBtn.GetComponentsInChildren<Transform>();

		//カラーの値戻しは、もし他に変更点があればちゃんと調整します 今回は１でよし

		foreach (var child in childs)
		{
			Image img = child.GetComponent<Image>();
			if (img != null)
			{
				// Every Image in the clone is reset to opaque white.
				img.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
		}

		//カーソルを制御して、
		var cursol = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.TutorialCursol) as GameObject;
		cursol.transform.SetParent(homeBtn.transform);

		var curRT = cursol.GetComponent<RectTransform>();
		curRT.localScale = Vector3.one;
        // Places the cursor 72 units above the button's center.
        curRT.localPosition = new Vector3(0, 72, 0);
        cursol.GetComponent<Animator>().SetInteger("TutorialArrowFlag", 2);

        //ボタンタップまで
        Button button = homeBtn.GetComponent<Button>();

		button.interactable = true;

		// First() ends the stream after one click, and Repeat() subscribes again, so every click
		// reaches the handler.
		button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
		{
			SingletonMonoBehaviour<FooderController>.Instance.ChangeScene(button, SCENE_NAME.Mypage, () =>
			{
				//排出シーンからだと離脱扱いになってしまうので
				FoxPlugin.sendLtvWithParameter(6864, 6862, "tutorial", "17");
				//フラグ
				Singleton<GameDataManager>.Instance.userData.SetTutorial((int)TutorialMilestone.Tutorial18);
				UnityEngine.Object.Destroy(collider);
				collider = null;
			});
		});
	}




	/// <summary>
	/// シングル時はもとのユニットを表示する
	/// 
	/// 生成出来るものが妖精の涙含めて1個のみ
	/// </summary>
	/// <returns>The unit detail.</returns>
	private IEnumerator SingleUnitDetail()
	{
		// Shows the result detail for the drawn unit. For a Transfer it hides the stage, swaps the
		// camera to depth-only clearing and waits until the detail object is destroyed. Otherwise
		// it shows a popup with the item count, and a campaign rate line when exchangeRateFlg is
		// set. If there are incentives, it then waits for that popup as well.
		Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(true);
		SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

		RarityObjOff();

		ChangeDoorTex((int)Rarity.SR);


		if (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].typeId == (int)AddItemType.Transfer)
		{
			nextTapArea.SetActive(false);

			//BGと演出泥を消す
			RoomParent.SetActive(false);
			EnsyutsuParent.SetActive(false);
			BackgroundParent.SetActive(false);

            // Depth-only clearing at depth -2 lets the detail view render over the hidden stage.
            // Both settings are restored to Skybox and -5 afterwards.
            SingletonMonoBehaviour<GachaObject>.Instance.uicamera.clearFlags = CameraClearFlags.Depth;
            SingletonMonoBehaviour<GachaObject>.Instance.uicamera.depth = -2f;
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

            var detail = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.UnitDetail) as GameObject;

			//Detailにはユニットの状態が必要なので、
			var unit = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId);

			Singleton<UnitDetailControllerV2>.Instance.Init(unit);

			isNext = false;
			// Unity's overloaded equality treats a destroyed object as null, so this loop ends
			// when the detail object is destroyed elsewhere.
			while (detail != null)
			{
				yield return 0;
			}

			//途中で間が入る可能性
			if (detail != null) UnityEngine.Object.Destroy(detail);
			detail = null;

			nextTapArea.SetActive(true);
			RoomParent.SetActive(true);
			EnsyutsuParent.SetActive(true);
			BackgroundParent.SetActive(true);

			SingletonMonoBehaviour<GachaObject>.Instance.uicamera.clearFlags = CameraClearFlags.Skybox;
            SingletonMonoBehaviour<GachaObject>.Instance.uicamera.depth = -5f;
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(true);

            //フェードを待つ
            yield return new WaitForSeconds(0.3f);
		}
		else
		{
			// Built as rich text: the size and color tags wrap the optional campaign line and the
			// explanatory line.
			string message = "妖精の涙を" + SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[0].count + "個手に入れました";
			message += "<size=24><color=orange>";

			//日付で変更箇所があるところがある
			if (SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRateFlg)
			{
				message += "\n※キャンペーンにより取得量が" + SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRate + "倍になっています！";
			}
			message += "\n(妖精の涙はユニットを限界突破させるアイテムです。)";

			message += "</color></size>";

			bool isPopEnd = false;
			GachaPopupController ctrlPopup = SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();
			ctrlPopup.MakeOraclePopup(message, () => { isPopEnd = true; });

			while (!isPopEnd)
			{
				yield return 0;
			}
		}

		// The incentive popup appears only when incentiveList has entries, and the coroutine waits
		// for its callback before it ends.
		if (SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList.Count > 0)
		{
			bool isOmakeEnd = false;
			MakeOmakePopup(() => { isOmakeEnd = true; });

			while (!isOmakeEnd)
			{
				yield return 0;
			}
		}
	}

	#endregion

	/// <summary>
	/// 召喚したユニット生成
	/// </summary>
	/// <returns>The program.</returns>
	private IEnumerator MakeUnit(int unitId)
	{
		// Spawns the drawn unit's model under UnitModelObject, rotated 180 degrees to face the
		// camera and scaled by the master size. It then holds every renderer material black for
		// 1.5 seconds and fades it to 0.5 gray over half a second's worth of frames.
		yield return new WaitForSeconds(0.5f);

		var list = new List<Material>();
		var unitLoadObj = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitBundle(unitId);

		unitModel = unitLoadObj.InstantiateModel(true);

		unitModel.transform.SetParent(UnitModelObject.transform);
		unitModel.transform.localPosition = new Vector3(0, 0, 0);
		unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);

		// The master size scales x and y. z stays at 1.
		float size = (CacheManager.UnitMasterData[unitId.ToString()].size).ToSingle();
		unitModel.transform.localScale = new Vector3(size, size, 1.0f);

		Transform[] unitComponents = unitModel.GetComponentsInChildren<Transform>(true);

		foreach (var uc in unitComponents)
		{
			// Every child object is moved to layer 0.
			uc.gameObject.layer = 0;

			//UniqueEffは色を変えない
			if (uc.name.HasString("UniqueEff"))
			{
				continue;
			}

			// In Unity, reading Renderer.material gives the renderer its own instance, so the tint
			// below affects only this model.
			if (uc.GetComponent<Renderer>() != null && uc.GetComponent<Renderer>().material != null)
			{
				list.Add(uc.GetComponent<Renderer>().material);
			}
		}

		//徐々に黒状態を消す演出
		foreach (Material mat in list)
		{
			mat.color = Color.black;
		}

		yield return new WaitForSeconds(1.5f);

		// At 60 fps this is 30 frames. The step is (0.5,0.5,0.5,1) minus black (0,0,0,1), divided
		// by 30, which is about 0.0167 per channel per frame, with alpha held at 1.
		int time = Mathf.FloorToInt(Application.targetFrameRate * 0.5f);

		Vector4 colorDiff = new Vector4(0.5f, 0.5f, 0.5f, 1.0f) - (Vector4)Color.black;

		colorDiff = colorDiff / time;

		Vector4 colorVec = Vector4.zero;

		colorVec.w = 1;

		for (int i = 0; i < time; i++)
		{
			foreach (Material mat in list)
			{
				mat.color = colorVec;
			}
			colorVec += colorDiff;
			yield return 0;
		}

		// Sets the exact end color at the end, so the final value is exactly 0.5.
		colorVec = new Vector4(0.5f, 0.5f, 0.5f, 1.0f);

		foreach (Material mat in list)
		{
			mat.color = colorVec;
		}
	}

	/// <summary>
	/// 召喚したユニットがまだ生成されていなければ色演出なしで生成
	/// </summary>
	private void MakeUnitModelNotChangeColor(int unitId)
	{
		// Returns at once if MakeUnit has already built the model.
		if (unitModel != null) return;

		var bundle = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitBundle(unitId);
		unitModel = bundle.InstantiateModel(true);

		unitModel.transform.SetParent(UnitModelObject.transform);
		unitModel.transform.localPosition = new Vector3(0, 0, 0);
		unitModel.transform.localRotation = Quaternion.Euler(0, 180, 0);
		unitModel.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		Transform[] unitComponents = unitModel.GetComponentsInChildren<Transform>(true);

		foreach (var uc in unitComponents)
		{
			uc.gameObject.layer = 0;

			if (uc.name.HasString("UniqueEff"))
			{
				continue;
			}
		}
	}

	#region 演出に必須なオブジェクトの生成(背景、エンシュツ等）

	/// <summary>
	/// 召喚演出の背景オブジェクトの生成
	/// </summary>
	private void MakeGachaBack()
	{
		// Instantiates the background prefab under BackgroundParent and places the fairy model in
		// its "FairyModelObject" child. The fairy then switches to the Search animation.
		var back = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionBack) as GameObject;

		back.transform.SetParent(BackgroundParent.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(back, Vector3.one);
		Transform[] backComponents = back.GetComponentsInChildren<Transform>();
		foreach (var backComponent in backComponents)
		{
			if (backComponent.name == "FairyModelObject")
			{
				SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(true, GetDrawUnitMaxRaritiy(), backComponent.gameObject);
			}
		}
		// ChangeFairyAnim runs after the loop, so the fairy placed in the background's
		// "FairyModelObject" child is switched to Search.
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.ChangeFairyAnim(GachaAssetLoader.FairyAnimType.Search);

		backObj = back;
	}

	/// <summary>
	/// 召喚デモステージの生成
	/// </summary>
	private void MakeSingleObj()
	{
		// Instantiates the stage prefab and finds the right and left cut anchors by name. The
		// search includes inactive children, so it finds the anchors even while they are hidden.
		var ensyutuParent = UnityEngine.Object.Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.production) as GameObject;

		ensyutuParent.transform.SetParent(EnsyutsuParent.transform);

		Singleton<GameUIManager>.Instance.InitRectTransform(ensyutuParent, Vector3.one);
		Transform[] ensyutsuComponents = ensyutuParent.GetComponentsInChildren<Transform>(true);
		foreach (var ensyutsuComponent in ensyutsuComponents)
		{
			if (ensyutsuComponent.name == "RightCutPre")
			{
				RightCutObj = ensyutsuComponent.gameObject;
			}
			else if (ensyutsuComponent.name == "LeftCutPre")
			{
				LeftCutObj = ensyutsuComponent.gameObject;
			}
		}

		ensyutuObj = ensyutuParent;
	}
	#endregion

	//演出中ボタン制御用関数（詳細用ボタン-ホーム
	public void ProductionEnd()
	{
		StartCoroutine(ProductionEndCoroutine());
	}


	/// <summary>
	/// ガチャ演出の後片付けをしてガチャメインシーンに遷移
	/// </summary>
	/// <returns></returns>
	private IEnumerator ProductionEndCoroutine()
	{
		// Destroys the stage first and hides the tap area, so no more taps reach isNext. After 0.1
		// seconds it removes the fairy and starts the scene's exit animation.
		UnityEngine.Object.Destroy(backObj);
		backObj = null;

		UnityEngine.Object.Destroy(ensyutuObj);
		ensyutuObj = null;

		nextTapArea.SetActive(false);

		//0.1s
		yield return new WaitForSeconds(0.1f);
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();

		//前のシーンに戻るアニメーションに切り替え
		Singleton<GameSceneManager>.Instance.GachaPlayIOAnim(true);
        Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Shop);
	}


	/// <summary>
	/// Subscribes the tap area's click to isNext. AddTo(this) ends the subscription when this
	/// component is destroyed.
	/// </summary>
	private void CtrlNextTapButton()
	{
		if (dis != null) dis.Dispose();
		dis = null;

		Button b = nextTapArea.GetComponent<Button>();
		dis = b.OnClickAsObservable().Subscribe(_ =>
		{
			isNext = true;
		}).AddTo(this);
	}
	#region こんぱくと
	/// <summary>
	/// Starting cut count, used until GetProductUnitList re-rolls productionNum.
	/// </summary>
	private const int SingleGachaProNum = 2;
    #endregion
}
