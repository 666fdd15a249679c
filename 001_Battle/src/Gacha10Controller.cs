/*
 * Runs the staged reveal for a multi-unit gacha draw. StartProduction stores the draw, wires the
 * all-skip button and starts StartElevenProductionCoroutine, which runs the opening, door,
 * per-unit reveal, result popup and teardown coroutines in that order. Two shared flags steer
 * every wait: isNext is set by the tap area (and by the back button on the result popup), and
 * isAllSkip is latched by the skip button. Most waits clear isNext before polling it, so an
 * earlier tap cannot end them. Per-unit data is read from GachaDataBase.drawUnit and addUnit at
 * the same index; typeId 7 marks a new unit, and any other type is counted by its count field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class Gacha10Controller : GachaControllerBase
{
	/// <summary>
	/// Prefab that MakeResultPopup instantiates under the UI content layer to list the drawn units
	/// as icons.
	/// </summary>
	public GameObject GachaResultPre;

	private GameObject RightCutObj;
	private GameObject LeftCutObj;
	/// <summary>
	/// Background instance built by MakeGachaBack; destroyed in ProductionEnd.
	/// </summary>
	private GameObject backObj;
	/// <summary>
	/// Production object built by MakeElevenObj. DestroyEnsyutu, MakeResultPopup and ProductionEnd
	/// each destroy it if it is still present and then null the field.
	/// </summary>
	private GameObject ensyutuObj;
	private GameObject unitLoadObj;
	/// <summary>
	/// Item object returned by SideFairy for a duplicate unit, or null for a new one; destroyed in
	/// EntryUnitEnd and MakeResultPopup.
	/// </summary>
	private GameObject tearObj;

	private GachaDetailModel data;
	private GachaDataModel gachaData;

	/// <summary>
	/// Playback handle filled two seconds into SeWaitTwoSecond. It stays null before then, so each
	/// Stop call on it is guarded.
	/// </summary>
	private CriAtomExPlayback? Se0023 = null;
	/// <summary>
	/// Set to true by the tap-area subscription and by the result popup's back button. Each wait
	/// loop resets it first, so a tap only ends the wait that was running when it came.
	/// </summary>
	private bool isNext = false;
	/// <summary>
	/// Latched by the skip button and reset only in StartProduction. Every reveal coroutine polls
	/// it and leaves early when it is true.
	/// </summary>
	private bool isAllSkip = false;
	private System.IDisposable allSkipDis;

	/// <summary>
	/// Set by EntryUnit once EntryRarity returns, so that the EntryUnitSkip loop ends without a
	/// tap.
	/// </summary>
	private bool isSkipEnd = false;
	/// <summary>
	/// Set by UnitWords as its last step; EntryUnitWords polls it to learn that the line is fully
	/// shown.
	/// </summary>
	private bool isWordsEnd = false;
	private Text wordsText;

	/// <summary>
	/// Voice of the unit being revealed. It is stopped and cleared by EntryUnitWords, EntryUnitEnd
	/// and StopVoiceResult.
	/// </summary>
	private CriAtomExPlayback? voice = null;

	/// <summary>
	/// Tracks whether a duplicate fairy has already been shown in this run. SideFairy uses it to
	/// pick DuplicationFlag 1 for the first duplicate and 2 for later ones.
	/// </summary>
	private bool isFirstTear = false;
	/// <summary>
	/// True while a unit detail screen opened from a result icon is showing. It stops the popup's
	/// back button from setting isNext and keeps GachaResult waiting.
	/// </summary>
	private bool isDetail = false;

	/// <summary>
	/// Subscription to the tap-area button; replaced on each CtrlNextTapButton call.
	/// </summary>
	private IDisposable dis;

	/// <summary>
	/// Disposes any earlier subscription first, so calling StartProduction again does not stack
	/// click handlers. The click stops the opening sounds, latches isAllSkip, clears the rarity
	/// objects, unit model and fairy, and moves the back animator to phase 4 with its tap-skip
	/// trigger. It then hides the button, so each showing can be clicked once.
	/// </summary>
	private void CtrlAllSkipButton()
	{
		if(allSkipDis != null)
		{
			allSkipDis.Dispose();
		}
		allSkipDis = null;

		AllSkipButton.gameObject.SetActive(true);

		allSkipDis = AllSkipButton.OnClickAsObservable().Subscribe(_ => {
			// Checked first so that ga0007 is stopped only when it is present and still playing.
			if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0007))
			{
				if(gachaSe[CriSoundModel.GachaSe.ga0007].Value.status == CriAtomExPlayback.Status.Playing)
				{
					gachaSe[CriSoundModel.GachaSe.ga0007].Value.Stop();
				}
			}
			if(Se0023 != null) Se0023.Value.Stop();
			StopAllGachaSe();
			isAllSkip = true;

			RarityObjOff();

			DeleteUnitModel();
			SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();

			BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 4);
			BackAnim.SetTrigger(BackAnimParams.TapSkipFlag.ToString());

			AllSkipButton.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// isAllSkip is cleared before the skip button is wired, so a skip left over from an earlier
	/// run cannot cut this one short. endAction is handed on to the main coroutine.
	/// </summary>
	public void StartProduction(GachaDataModel gacha, GachaDetailModel _data, Action endAction)
	{
		isAllSkip = false;

		data = _data;
		gachaData = gacha;
		SetAnimator();
		CtrlAllSkipButton();

		StartCoroutine(StartElevenProductionCoroutine(endAction));
	}

	/// <summary>
	/// Builds a new, empty list on every call; both overrides below pass it to the asset loader as
	/// it is.
	/// </summary>
	private List<int> GetProductUnitList()
	{
		List<int> unitIdList = new List<int>();

		return unitIdList;
	}

	protected override void SetProductUnitList()
	{
		SingletonMonoBehaviour<GachaAssetLoader>.Instance.SetProductUnitTexPath(GetProductUnitList());
	}

	protected override void GetProductUnit(Action endAction)
	{
		List<int>  unitIdList = GetProductUnitList();

		StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.LoadProductUnitTex(unitIdList, endAction));
	}

	/// <summary>
	/// Clears and disables the back button for the whole run. The three reveal phases are each
	/// guarded by isAllSkip, but GachaResult and ProductionEnd always run, so a skip still ends on
	/// the result popup and the normal teardown. The back button is re-enabled only at the very
	/// end.
	/// </summary>
	public IEnumerator StartElevenProductionCoroutine(Action endAction)
	{
		Singleton<BackButtonManager>.Instance.ButtonListClear();

		StopAllGachaSe();

		// Assets must finish loading before the tap button is wired and any phase touches the
		// production prefabs.
		yield return StartCoroutine(LoadAsset(false, false));

		CtrlNextTapButton();
		Singleton<BackButtonManager>.Instance.SetEneble (false);

		nextTapArea.SetActive(true);

		// Not awaited; the top UI hides while the back animator is already entering phase 1.
		StartCoroutine(outUIAnim());

		// The back animator's PhaseFlag advances through this run: 1 here, 2 after the first tap,
		// 3 once the door is set, and 4 when the reveals finish or are skipped.
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 1);
		BackAnim.SetInteger(BackAnimParams.GachaTypeFlag.ToString(), 2);

		if (!isAllSkip)
		{
			yield return StartCoroutine(ProductionStart());
		}

		if (!isAllSkip)
		{
			yield return StartCoroutine(GachaProductionEnd());
		}

		if (!isAllSkip)
		{
			yield return StartCoroutine(EntryUnit());
		}

		yield return StartCoroutine(GachaResult());

		yield return StartCoroutine(ProductionEnd());

		Singleton<BackButtonManager>.Instance.SetEneble (true);
	}

	/// <summary>
	/// Turns the event system off for 0.3 s while the top and main UI animators switch off, so taps
	/// made during the transition are dropped.
	/// </summary>
	private IEnumerator outUIAnim()
	{
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

		TopFlag.SetBool("TopFlag", false);
		TopFlag.SetBool("BgFlag", false);
		MainUIRootAnimator.SetBool("TopFlag", false);

		GachaMainUIController ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		// The pickup display is toggled only when the scene object has a GachaMainUIController.
		if(ctrlMainUI != null)
		{
			ctrlMainUI.SetActivePickup(false);
		}

		yield return new WaitForSeconds(0.3f);

		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
	}

	/// <summary>
	/// Started without being awaited by ProductionStart. It registers ga0009 and ga0023 in gachaSe
	/// and, after two seconds, starts a system sound into Se0023.
	/// </summary>
	private IEnumerator SeWaitTwoSecond()
	{
		gachaSe.Add(CriSoundModel.GachaSe.ga0009, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0009));
		gachaSe.Add(CriSoundModel.GachaSe.ga0023, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0023));

		yield return new WaitForSeconds(2f);

		Se0023 = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SoundLess);

		// A skip during the two-second wait ran before Se0023 existed, so the sound that was just
		// started is stopped here instead.
		if(isAllSkip)
		{
			if(Se0023 != null) Se0023.Value.Stop();
		}
	}

	/// <summary>
	/// Hides the item objects, spawns the fairy at the product rarity, then waits for the first
	/// tap. After the tap it plays the fairy's TenStart clip, pauses 0.5 s, hides the items and
	/// builds the background and production objects. A skip at any wait returns before those
	/// objects are built.
	/// </summary>
	private IEnumerator ProductionStart()
	{
		ItemObject.SetActive(false);
		TicketObject.SetActive(false);
		ItemObject10.SetActive(false);

		SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(false, GetProductRarity(), FairyModelObject);

		isNext = false;
		while(!isNext)
		{
			if (isAllSkip)
			{
				yield break;
			}
			yield return 0;
		}

		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 2);

		StartCoroutine(SeWaitTwoSecond());

		ItemObject10.SetActive(true);
		yield return StartCoroutine(ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType.TenStart));

		// The pause is measured in seconds from Time.time and polled on each fixed step, so a skip
		// can end it early.
		float startTime = Time.time;
		while (0.5f > (Time.time - startTime))
		{
			if (isAllSkip)
			{
				yield break;
			}

			yield return new WaitForFixedUpdate();
		}

		ItemObject.SetActive(false);
		TicketObject.SetActive(false);
		ItemObject10.SetActive(false);

		// Built only after the pause. MakeElevenObj fills ensyutuObj, which EntryUnit later
		// destroys through DestroyEnsyutu.
		MakeGachaBack();
		MakeElevenObj();
	}

	/// <summary>
	/// Spawns the start item. If no fairy exists, it cleans up and returns at once. Otherwise it
	/// plays the named clip and waits on fixed steps until the clip length has passed, a skip
	/// happens or a tap comes. Every path destroys the fairy and the item.
	/// </summary>
	private IEnumerator ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType type)
	{
		GameObject ItemObj = MakeStartItem(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionItem);

		if (SingletonMonoBehaviour<GachaAssetLoader>.Instance.FairyObj == null)
		{
			SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
			Destroy(ItemObj);
			ItemObj = null;

			yield break;
		}
		Animation anim = SingletonMonoBehaviour<GachaAssetLoader>.Instance.FairyObj.GetComponent<Animation>();
		anim.Play(type.ToString());

		// Cleared so that the tap which ended ProductionStart's first wait does not cut this clip
		// short at once.
		isNext = false;
		float time = 0;
		float startTime = Time.time;

		// Compares the clip length in seconds with the time elapsed; for a 3 s clip, the loop ends
		// after about 3 s of fixed steps.
		while(isAllSkip == false && anim[type.ToString()].length > time)
		{
				yield return new WaitForFixedUpdate();
				time = Time.time - startTime;

				// A tap swaps the opening sounds for ga0010 and sends the back animator its
				// tap-skip trigger in phase 2, then leaves the loop early.
				if(isNext == true)
				{
						if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0009) == true)
						{
								gachaSe[CriSoundModel.GachaSe.ga0009].Value.Stop();
						}

						if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0023) == true)
						{
								gachaSe[CriSoundModel.GachaSe.ga0023].Value.Stop();
						}

						gachaSe.Add(CriSoundModel.GachaSe.ga0010, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0010));

						BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 2);
						BackAnim.SetTrigger(BackAnimParams.TapSkipFlag.ToString());
						break;
				}
		}

		SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
		Destroy(ItemObj);
		ItemObj = null;
	}

	/// <summary>
	/// Waits for a tap or a frame limit, then sets the door texture from drawUnit[0]'s master
	/// rarity and moves the back animator to phase 3.
	/// </summary>
	private IEnumerator GachaProductionEnd()
	{
		int frame = 0;

		isNext = false;
		// The limit counts fixed steps against targetFrameRate × 6.1; at 30 this is 183 steps.
		// With a targetFrameRate of zero or less, the limit is not positive and the wait ends at
		// once.
		while(!isNext && (frame < Application.targetFrameRate * 6.1))
		{
			if(isAllSkip == true)
			{
				yield break;
			}

			yield return new WaitForFixedUpdate();
			++frame;
		}

		// 11名中の最高レアリティ
		int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;
		int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;

		ChangeDoorTex(rarity);

		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 3);
	}

	/// <summary>
	/// Started by name for each unit so that EntryUnit can stop it by name. The first tap fires the
	/// back animator's tap-skip trigger once and ends the loop; otherwise the loop ends when
	/// isSkipEnd is set.
	/// </summary>
	private IEnumerator EntryUnitSkip()
	{
		isSkipEnd = false;
		isNext = false;

		while(!isSkipEnd)
		{
			if(isNext == true)
			{
				BackAnim.SetTrigger(BackAnimParams.TapSkipFlag.ToString());
				yield return 0;
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Clears the line, waits 0.5 s, then picks the voice and comment by addUnit[i].typeId: 7 gives
	/// the new-unit pair and any other type the duplicate pair. It sizes the font, types the line
	/// out, waits for the voice, writes the full line and sets isWordsEnd.
	/// </summary>
	private IEnumerator UnitWords(int i)
	{
		isNext = false;
		isWordsEnd = false;

		int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;

		string words = string.Empty;

		// The Text component is fetched once and kept in the field for later units.
		wordsText = wordsText ?? SingleUnitWords.GetComponent<Text>();

		wordsText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
		wordsText.text = string.Empty;

		yield return new WaitForSeconds(0.5f);

		// 新規獲得セリフ
		if(SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[i].typeId == 7)
		{
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.NewGet);
			words = Singleton<GameDataManager>.Instance.unitWords.GetComment (unitId, UnitWordsType.NewGet);
		}
		// 重複獲得セリフ
		else
		{
			voice = Singleton<CriSoundManager>.Instance.PlayEtcVoice(unitId, CriSoundModel.EtcVoice.DuplicateGet);
			words = Singleton<GameDataManager>.Instance.unitWords.GetComment (unitId, UnitWordsType.AddGet);
		}

		// The best-fit size is worked out once with a TextGenerator between sizes 10 and 21.
		// Auto-fit is then turned off, so the size stays fixed while the text grows. The trailing
		// newline matches the final text.
		Canvas canvas = this.wordsText.transform.root.gameObject.GetComponent<Canvas>();
		if (canvas != null)
		{
			TextGenerationSettings setting = wordsText.GetGenerationSettings(this.wordsText.rectTransform.rect.size);
			setting.resizeTextForBestFit = true;
			setting.resizeTextMinSize = 10;
			setting.resizeTextMaxSize = 21;
			TextGenerator generator = new TextGenerator();
			bool success = generator.Populate(words + "\n", setting);

			this.wordsText.resizeTextForBestFit = false;
			// fontSizeUsedForBestFit is in scaled pixels, so it is divided by the canvas scale and
			// rounded up; for example, 30 at scale 2 gives 15.
			this.wordsText.fontSize = (int)Mathf.Ceil(generator.fontSizeUsedForBestFit / canvas.scaleFactor);
		}

		// Shows ChatString.SubstringLength(words, count) for count 0 up to words.Length, one step
		// every 0.05 s. A 20-character line takes 21 steps, about 1 s. A tap jumps straight to the
		// end.
		int count = 0;
		float waitTime = 0.05f;

		while(true)
		{
			string wordParts = ChatString.SubstringLength(words, count);

			this.wordsText.text = wordParts;

			if(isNext || words.Length <= count)
			{
				break;
			}

			++count;
			yield return new WaitForSeconds(waitTime);
		}

		// isNext can still be set from ending the typing early, so one tap skips both the typing
		// and the wait for the voice.
		this.wordsText.text += "\n";
		while(voice != null && voice.Value.status == CriAtomExPlayback.Status.Playing && !isNext)
		{
			yield return 0;
		}

		// Rewritten in full, so an early exit always leaves the complete line visible.
		this.wordsText.text = words + "\n";
		yield return 0;
		isWordsEnd = true;
	}

	/// <summary>
	/// Uses the text already set on FairyText as the line to type out. It is started without being
	/// awaited and sets no completion flag, so EntryUnitWords waits only on UnitWords.
	/// </summary>
	private IEnumerator FairyWords()
	{
		FairyText.SetActive(true);

		Text fWordsText = FairyText.GetComponent<Text>();
		string words = fWordsText.text;

		fWordsText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
		fWordsText.text = string.Empty;

		// Half of UnitWords' delay.
		yield return new WaitForSeconds(0.25f);

		int count = 0;

		while(true)
		{
			string wordParts = ChatString.SubstringLength(words, count);

			fWordsText.text = wordParts;

			if(isNext || words.Length <= count)
			{
				break;
			}

			++count;
			yield return new WaitForSeconds(0.05f);
		}

		// The full string is restored even when a tap ended the typing early.
		fWordsText.text = words;
	}

	/// <summary>
	/// Picks one of three cues by rarity (2, 3, or anything else) from a set chosen by position.
	/// Index 0 uses the first set, the middle indices use the second, and the last index stops
	/// Se0023 and uses the third. With 10 drawn units, 0 → first, 1 to 8 → middle, 9 → last.
	/// </summary>
	private void EntrySE(int rarity, int loopIndex)
	{
		if(loopIndex == 0)
		{
			if (rarity == 2)
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0011,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0011));
			}
			else if (rarity == 3)
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0012,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0012));
			}
			else
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0013,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0013));
			}
		}
		else if(loopIndex < SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count - 1)
		{
			if (rarity == 2)
			{
				if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0014))
				{
					gachaSe.Remove(CriSoundModel.GachaSe.ga0014);
				}
				gachaSe.Add(CriSoundModel.GachaSe.ga0014,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0014));
			}
			else if(rarity == 3)
			{
				if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0015))
				{
					gachaSe.Remove(CriSoundModel.GachaSe.ga0015);
				}
				gachaSe.Add(CriSoundModel.GachaSe.ga0015,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0015));
			}
			else
			{
				if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0016))
				{
					gachaSe.Remove(CriSoundModel.GachaSe.ga0016);
				}
				gachaSe.Add(CriSoundModel.GachaSe.ga0016,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0016));
			}
		}
		else
		{
			if(Se0023 != null) Se0023.Value.Stop();

			if(rarity == 2)
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0017, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0017));
			}
			else if (rarity == 3)
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0018, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0018));
			}
			else
			{
				gachaSe.Add(CriSoundModel.GachaSe.ga0019, Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0019));
			}
		}
	}

	/// <summary>
	/// Stops every entry cue present in gachaSe, leaving the entries in place, then plays one of
	/// three skip cues by rarity.
	/// </summary>
	private void SkipEntrySE(int rarity)
	{
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0011))
		{
			gachaSe[CriSoundModel.GachaSe.ga0011].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0012))
		{
			gachaSe[CriSoundModel.GachaSe.ga0012].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0013))
		{
			gachaSe[CriSoundModel.GachaSe.ga0013].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0014))
		{
			gachaSe[CriSoundModel.GachaSe.ga0014].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0015))
		{
			gachaSe[CriSoundModel.GachaSe.ga0015].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0016))
		{
			gachaSe[CriSoundModel.GachaSe.ga0016].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0017))
		{
			gachaSe[CriSoundModel.GachaSe.ga0017].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0018))
		{
			gachaSe[CriSoundModel.GachaSe.ga0018].Value.Stop();
		}
		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0019))
		{
			gachaSe[CriSoundModel.GachaSe.ga0019].Value.Stop();
		}

		if (rarity == 2)
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0020,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0020));
		}
		else if (rarity == 3)
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0021,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0021));
		}
		else
		{
			gachaSe.Add(CriSoundModel.GachaSe.ga0022,Singleton<CriSoundManager>.Instance.PlayGachaSE(CriSoundModel.GachaSe.ga0022));
		}
	}

	/// <summary>
	/// Spawns the fairy at the given rarity. A new unit (typeId 7) gets the Idle clip and
	/// DuplicationFlag 0 and returns null. Any other unit spawns the tear item, plays the Result
	/// clip and returns the item, which EntryUnit stores in tearObj.
	/// </summary>
	private GameObject SideFairy(int loopIndex, int rarity)
	{
		GameObject ItemObj = null;

		SingletonMonoBehaviour<GachaAssetLoader>.Instance.InstantiateFairyModel(false, rarity, FairyModelObject);

		if(SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[loopIndex].typeId == 7)
		{
			StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType.Idle, null));

			BackAnim.SetInteger(BackAnimParams.DuplicationFlag.ToString(), 0);
		}
		else
		{
			ItemObj = MakeStartItem(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionTear);

			StartCoroutine(SingletonMonoBehaviour<GachaAssetLoader>.Instance.ChangeFairyAnimEndWait(GachaAssetLoader.FairyAnimType.Result, null));

			// The first duplicate of the run sets flag 1; every later one sets flag 2.
			if(!isFirstTear)
			{
				BackAnim.SetInteger(BackAnimParams.DuplicationFlag.ToString(), 1);
			}
			else
			{
				BackAnim.SetInteger(BackAnimParams.DuplicationFlag.ToString(), 2);
			}

			isFirstTear = true;
		}

		return ItemObj;
	}

	/// <summary>
	/// Waits up to targetFrameRate × 3.3 frames. The rarity objects appear on their own after
	/// rarityFrame, or at once when a tap comes; the tap also switches to the skip cue and ends the
	/// wait. At 60 fps the limit is 198 frames, and the first unit's reveal comes after frame 120
	/// (60 for later units).
	/// </summary>
	private IEnumerator EntryRarity(int loopIndex, int rarity)
	{
		int frame = 0;
		bool isRarityStart = false;
		// The first unit gets two seconds' worth of frames before its rarity shows; every later
		// unit gets one.
		int rarityFrame = loopIndex == 0 ? (int)(Application.targetFrameRate * 2.0f) : (int)(Application.targetFrameRate * 1.0f);

		while(frame < (Application.targetFrameRate * 3.3f))
		{
			if(isAllSkip == true)
			{
				EntryUnitEnd();
				yield break;
			}

			// タップされたら開封SE停止後演出開始
			if(isNext == true)
			{
				if(isRarityStart == false)
				{
					SkipEntrySE(rarity);
					SetRarityObjActive(rarity, SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[loopIndex].typeId == 7);
					isRarityStart = true;
				}
				break;
			}

			// isRarityStart keeps the rarity objects from being turned on a second time in this
			// loop.
			if(frame > rarityFrame && isRarityStart == false)
			{
				SetRarityObjActive(rarity, SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[loopIndex].typeId == 7);
				isRarityStart = true;
			}

			yield return 0;
			++frame;
		}
	}

	/// <summary>
	/// Starts both typing coroutines by name and waits for UnitWords to finish. It then stops the
	/// voice, clears isNext and waits for a fresh tap before EntryUnit moves on. A skip during
	/// either wait tears the unit down through EntryUnitEnd.
	/// </summary>
	private IEnumerator EntryUnitWords(int loopIndex)
	{
		StartCoroutine("FairyWords");
		StartCoroutine("UnitWords", loopIndex);

		while(!isWordsEnd)
		{
			if(isAllSkip)
			{
				EntryUnitEnd();
				yield break;
			}

			yield return 0;
		}

		StopCoroutine("UnitWords");
		if(voice != null) voice.Value.Stop();
		voice = null;

		isNext = false;
		while(!isNext)
		{
			if(isAllSkip)
			{
				EntryUnitEnd();
				yield break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Fires the back animator's next-tap trigger and sets the door texture for the following
	/// unit's rarity. It reads drawUnit[loopIndex+1], so EntryUnit calls it only when the unit is
	/// not the last one.
	/// </summary>
	private IEnumerator EntryNext(int loopIndex)
	{
		BackAnim.SetTrigger(BackAnimParams.NextTapFlag.ToString());

		int nextUnitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[loopIndex+1].unitId;
		int nextRarity = CacheManager.UnitMasterData[nextUnitId.ToString()].rarity;

		ChangeDoorTex(nextRarity);

		if(isAllSkip)
		{
			EntryUnitEnd();
			yield break;
		}
	}

	/// <summary>
	/// The half-second delay keeps the production object visible while the first side fairy
	/// appears.
	/// </summary>
	private IEnumerator DestroyEnsyutu()
	{
		yield return new WaitForSeconds(0.5f);
		if(ensyutuObj != null)
		{
			Destroy(ensyutuObj);
		}
		ensyutuObj = null;
	}

	/// <summary>
	/// For each drawn unit: play the entry cue, start EntryUnitSkip and MakeUnit, show the unit
	/// texture, await EntryRarity, end the skip watcher, make sure a model exists, start the colour
	/// skip, await the words, and tear the unit down. Unless this is the last unit, it then
	/// advances the door and side fairy. A skip at any check tears the current unit down and leaves
	/// the loop.
	/// </summary>
	private IEnumerator EntryUnit()
	{
		isFirstTear = false;

		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.GachaResult);

		if(gachaSe.ContainsKey(CriSoundModel.GachaSe.ga0007))
		{
			gachaSe[CriSoundModel.GachaSe.ga0007].Value.Stop();
		}

		FairyText.SetActive(false);

		int firstUnitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[0].unitId;
		int firstRarity = CacheManager.UnitMasterData[firstUnitId.ToString()].rarity;
		// The first side fairy is set up before the loop; each later one is set up at the end of
		// the previous iteration, after EntryNext.
		tearObj = SideFairy(0, firstRarity);

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(DestroyEnsyutu());

		for (int i=0; i<SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count; i++)
		{
			if(isAllSkip == true)
			{
				yield break;
			}

			int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;
			int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;

			SetCVText(unitId);

			FairyText.SetActive(false);

			wordsText = wordsText ?? SingleUnitWords.GetComponent<Text>();
			wordsText.font = SingletonMonoBehaviour<GachaObject>.Instance.FontObj;
			wordsText.text = string.Empty;

			isNext = false;

			EntrySE(rarity, i);

			// ユニットセリフ部テキスト初期化
			if(wordsText != null)
			{
				wordsText.text = string.Empty;
			}

			// 開封演出はスキップ毎に複数再生されてしまうため、コルーチン化
			StartCoroutine("EntryUnitSkip");
			StartCoroutine("MakeUnit",i);

			// The unit's main texture and its alpha texture are taken from the loader by unit id
			// and given to SingleUnitObj's material.
			RawImage img = SingleUnitObj.GetComponent<RawImage>();

			img.texture = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitTex(unitId, (int)GameDefine.UnitAssets.ID);
			img.material.SetTexture("_AlphaTex", null);
			img.material.SetTexture("_AlphaTex", SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitTex(unitId, (int)GameDefine.UnitAssets.ALPHA));

			isNext = false;

			yield return StartCoroutine(EntryRarity(i , rarity));

			// The flag ends EntryUnitSkip's loop, and the StopCoroutine call below ends it
			// outright if it is paused.
			isSkipEnd = true;

			StopCoroutine("EntryUnitSkip");

			yield return 0;

			// If a tap ended EntryRarity before MakeUnit's 0.5 s delay, no model exists yet, and
			// this builds one without the fade. MakeUnit is stopped right after, so a second model
			// is never spawned.
			MakeUnitModelNotChangeColor(i);

			StopCoroutine("MakeUnit");
			StartCoroutine("SkipUnitModelColor");

			// Words start only after the model exists, so the voice plays over the visible unit.
			yield return StartCoroutine(EntryUnitWords(i));

			if(isAllSkip)
			{
				EntryUnitEnd();
				yield break;
			}

			isNext = false;
			yield return 0;
			EntryUnitEnd();

			// The last unit has no next door or side fairy; the loop simply ends.
			if(i != (SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit.Count - 1))
			{
				int nextUnitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i+1].unitId;
				int nextRarity = CacheManager.UnitMasterData[nextUnitId.ToString()].rarity;

				yield return StartCoroutine(EntryNext(i));

				tearObj = SideFairy(i+1, nextRarity);

				yield return new WaitForSeconds(0.3f);

				if(isAllSkip)
				{
					EntryUnitEnd();
					yield break;
				}
			}

			isNext = false;
		}

		// Reached only when the loop ran to its end without a skip.
		StopAllGachaSe();

		SingletonMonoBehaviour<GachaAssetLoader>.Instance.DestroyFairyObj();
		BackAnim.SetInteger(BackAnimParams.PhaseFlag.ToString(), 4);
	}

	/// <summary>
	/// Per-unit teardown, used at the normal end of each unit and on every skip exit. It stops the
	/// sounds, the voice and the three named coroutines, then destroys the unit model and tear item
	/// and clears the rarity objects.
	/// </summary>
	private void EntryUnitEnd()
	{
		StopAllGachaSe();

		if(voice != null) voice.Value.Stop();
		voice = null;
		StopCoroutine("MakeUnit");
		StopCoroutine("EntryUnitSkip");
		StopCoroutine("SkipUnitModelColor");

		if (unitLoadObj != null)
		{
			Destroy(unitLoadObj);
		}
		unitLoadObj = null;

		Destroy(unitModel);
		unitModel = null;

		if(tearObj != null)
		{
			Destroy(tearObj);
		}
		tearObj = null;

		RarityObjOff();
	}

	/// <summary>
	/// Clears any reveal objects left over, for example after a skip, and instantiates the result
	/// prefab under the UI content layer. It fills each active "UnitIcon" in hierarchy order from
	/// drawUnit[i] and addUnit[i]. The back button sets isNext unless a detail screen is open.
	/// </summary>
	private GameObject MakeResultPopup()
	{
		Destroy(unitModel);
		unitModel = null;

		if(tearObj != null)
		{
			Destroy(tearObj);
		}
		tearObj = null;

		if(ensyutuObj != null)
		{
			Destroy(ensyutuObj);
		}
		ensyutuObj = null;

		RarityObjOff();

		GameObject canvas = Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer;

		GameObject ResutlIconPopup = Instantiate(GachaResultPre) as GameObject;
		ResutlIconPopup.transform.SetParent(canvas.transform);
		ResutlIconPopup.transform.localPosition = Vector3.zero;
		ResutlIconPopup.transform.localScale = Vector3.one;

		BackButtonTarget resultPopupTarget = ResutlIconPopup.AddComponent<BackButtonTarget>();

		int i = 0;

		Transform[] transformList = ResutlIconPopup.GetComponentsInChildren<Transform>();
		foreach (Transform t in transformList)
		{
			if (t.name == "UnitIcon")
			{
				// Icons beyond the number of addUnit entries are hidden.
				if(i >= SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count)
				{
					t.gameObject.SetActive(false);
					continue;
				}

				int id = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;
				// New units (typeId 7) show no tear count; any other unit shows its addUnit count.
				int oracleCount = SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[i].typeId == 7 ? 0 : SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit[i].count;
				ResultIcon(ResutlIconPopup, t.gameObject, id, oracleCount);

				i++;
			}
		}

		Singleton<BackButtonManager>.Instance.SetEvent(resultPopupTarget,
		(()=> {
			if(isDetail == false)
			{
				isNext = true;
			}
		}), null);

		return ResutlIconPopup;
	}

	/// <summary>
	/// Pairs a unit id with its icon image so that ResultIconCheck can reload an icon that never
	/// received a texture.
	/// </summary>
	private struct ResultIconImg
	{
		public int id;
		public RawImage img;
	}
	/// <summary>
	/// One entry is added per icon set up by ResultIcon.
	/// </summary>
	private List<ResultIconImg> iconImgList = new List<ResultIconImg>();

	/// <summary>
	/// Searches obj and every descendant, inactive ones included. GetComponentsInChildren includes
	/// obj itself, so the "UnitIcon" passed in is matched here too. A matched icon starts a 48x48
	/// icon load after removing the loader's old load object, is recorded and gets a click handler.
	/// The tear icon shows only for a non-zero count, and the number text shows the count.
	/// </summary>
	private void ResultIcon(GameObject popup, GameObject obj, int id, int oracleCount)
	{
		Transform[] transformList = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transformList)
		{
			if(t.name == "UnitIcon")
			{
				UnitAssetPath assetPath = new UnitAssetPath(id, 0);
				string path = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(assetPath);

				UIAssetLoadController ctrlAssetLoad = t.gameObject.GetComponent<UIAssetLoadController>();
				if (ctrlAssetLoad == null) ctrlAssetLoad = t.gameObject.AddComponent<UIAssetLoadController>();
				ctrlAssetLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
				ctrlAssetLoad.DestroyAssetLoadParentObj();

				ctrlAssetLoad.Load(path, false, true);

				ResultIconImg img = new ResultIconImg();
				img.id = id;
				img.img = t.GetComponent<RawImage>();

				iconImgList.Add(img);

				Button button = t.GetComponent<Button>();
				CtrlResultIconButton(popup, button, id);
			}
			else if(t.name == "OracleIcon")
			{
				if(oracleCount == 0)
				{
					t.gameObject.SetActive(false);
				}
				else
				{
					t.gameObject.SetActive(true);
				}
			}
			else if(t.name == "NumText")
			{
				t.GetComponent<Text>().text = oracleCount.ToString();
			}
		}
	}

	/// <summary>
	/// Runs after a detail screen closes. It reloads each recorded icon whose image still exists
	/// but has no texture; destroyed images and loaded ones are skipped.
	/// </summary>
	private void ResultIconCheck()
	{
		for(int i=0; i<iconImgList.Count; ++i)
		{
			if(iconImgList[i].img == null)
			{
				continue;
			}

			if(iconImgList[i].img.texture != null)
			{
				continue;
			}

			UnitAssetPath assetPath = new UnitAssetPath(iconImgList[i].id, 0);
			string path = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(assetPath);

			UIAssetLoadController ctrlAssetLoad = iconImgList[i].img.gameObject.GetComponent<UIAssetLoadController>();
			if (ctrlAssetLoad == null) ctrlAssetLoad = iconImgList[i].img.gameObject.AddComponent<UIAssetLoadController>();
			ctrlAssetLoad.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
			ctrlAssetLoad.DestroyAssetLoadParentObj();

			ctrlAssetLoad.Load(path, false, true);
		}
	}

	/// <summary>
	/// AddTo(this) ties the subscription to this component's lifetime; each click opens that unit's
	/// detail screen.
	/// </summary>
	private void CtrlResultIconButton(GameObject popup, Button button, int id)
	{
		button.OnClickAsObservable().Subscribe(
			_ => {
				StartCoroutine(ResultIconButton(popup, id));
		}).AddTo(this);
	}

	/// <summary>
	/// Hides the popup and gacha scene parts, sets the UI camera to clear depth only at depth -2,
	/// opens the unit detail screen for the user's copy of the unit, and waits until that object is
	/// destroyed elsewhere. It then restores the scene, the SolidColor clear and depth -5, shows
	/// the popup again and reloads any missing icons.
	/// </summary>
	private IEnumerator ResultIconButton(GameObject ResutlIconPopup, int id)
	{
		isDetail = true;

		nextTapArea.SetActive(false);
		ItemObject10.SetActive(false);

		ResutlIconPopup.SetActive(false);
		RoomParent.SetActive(false);
		EnsyutsuParent.SetActive(false);
		BackgroundParent.SetActive(false);

		SingletonMonoBehaviour<GachaObject>.Instance.uicamera.clearFlags = CameraClearFlags.Depth;
		SingletonMonoBehaviour<GachaObject>.Instance.uicamera.depth = -2.0f;

		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
		GameObject detail = Instantiate(SingletonMonoBehaviour<GachaObject>.Instance.UnitDetail) as GameObject;

		UserUnitData unit = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(id);
		Singleton<UnitDetailControllerV2>.Instance.Init(unit);

		DestroySceneObject dsObj = detail.AddComponent<DestroySceneObject>();

		// Cleared so that taps made while the detail screen is open do not end GachaResult's wait
		// after it closes.
		isNext = false;
		while(detail != null)
		{
			yield return 0;
		}

		isNext = false;
		if(detail != null)
		{
			Destroy(detail);
		}
		detail = null;

		nextTapArea.SetActive(true);
		RoomParent.SetActive(true);
		EnsyutsuParent.SetActive(true);
		BackgroundParent.SetActive(true);

		SingletonMonoBehaviour<GachaObject>.Instance.uicamera.clearFlags = CameraClearFlags.SolidColor;
		SingletonMonoBehaviour<GachaObject>.Instance.uicamera.depth = -5.0f;

		ResutlIconPopup.SetActive(true);

		ResultIconCheck();

		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.GachaResult);

		isDetail = false;
	}

	/// <summary>
	/// Stops any voice still playing half a second after the result popup appears.
	/// </summary>
	private IEnumerator StopVoiceResult()
	{
		yield return new WaitForSeconds(0.5f);

		if(voice != null) voice.Value.Stop();
		voice = null;
	}

	/// <summary>
	/// Shows the result popup and waits for a tap with no detail screen open, then removes it. It
	/// counts typeId 7 entries as new units and adds up the count of all other entries, then builds
	/// the summary message. It waits for that popup, then for the optional incentive popup, and
	/// finally brings the top UI back.
	/// </summary>
	private IEnumerator GachaResult()
	{
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);

		// 結果表示コンテンツ
		GameObject popup = MakeResultPopup();

		// 結果表示画面ヘッダー追加
		Singleton<GameSceneManager>.Instance.OnlyPlayIOHeaderAnim(true);
		SingletonMonoBehaviour<GlobalMenuController>.Instance.HeaderBaseImageOnOff(true);

        StartCoroutine(StopVoiceResult());

		// ボタン押下待ち
		isNext = false;
		// Both conditions are needed: a tap counts only while no detail screen is open.
		while(!isNext || isDetail)
		{
			yield return 0;
		}

		ChangeDoorTex(2);

		// 結果表示コンテンツ削除
		Destroy( popup );
		popup = null;

		// 新規獲得や妖精の涙重複
		int newUnitNum = 0;
		int oracleNum = 0;
		// Example: 10 entries, 3 with typeId 7 and 7 others with count 5 each, give newUnitNum 3
		// and oracleNum 35. The message then reports 3 new units and 10 - 3 = 7 units getting 35
		// tears in total.
		foreach(DrawUnit addData in SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit)
		{
			if(addData.typeId == 7)
			{
				++newUnitNum;
			}
			else
			{
				oracleNum += addData.count;
			}
		}

		string message = string.Empty;
		// With no new units, the tear lines are written even when oracleNum is 0.
		if(newUnitNum != 0)
		{
			message += "新たに" + newUnitNum + "人が仲間に加わりました！\n";

			if(oracleNum != 0)
			{
				message += (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count - newUnitNum) + "人の仲間が妖精の涙を\n";
				message += "合計"+ oracleNum +"個手に入れました！\n";
			}
		}
		else
		{
			message += (SingletonMonoBehaviour<GachaDataBase>.Instance.addUnit.Count - newUnitNum) + "人の仲間が妖精の涙を\n";
			message += "合計"+ oracleNum +"個手に入れました！\n";
		}

		message += "<color=orange>";
		// The campaign line shows exchangeRate only when exchangeRateFlg is set.
		if(SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRateFlg)
		{
			message += "\n※キャンペーンにより取得量が" + SingletonMonoBehaviour<GachaDataBase>.Instance.exchangeRate + "倍になっています！";
		}
		message += "\n※妖精の涙はユニットを\n限界突破させるアイテムです。";
		message += "</color>";

		//// 所持個数ダイアログ
		bool isPopEnd = false;
		GachaPopupController ctrlPopup = SingletonMonoBehaviour<GachaObject>.Instance.gameObject.GetComponent<GachaPopupController>();
		GameObject oraclePopup = ctrlPopup.MakeOraclePopup(message, () => {
			isPopEnd = true;
		});

		// Waits until the close callback has run and the popup object is also gone.
		while(!isPopEnd || oraclePopup != null)
		{
			yield return 0;
		}

		// おまけ
		if(SingletonMonoBehaviour<GachaDataBase>.Instance.incentiveList.Count > 0)
		{
			bool isOmakeEnd = false;
			GameObject omakePopup = MakeOmakePopup(() => {
				isOmakeEnd = true;
			});

			// Same two-part wait as the tear popup.
			while(!isOmakeEnd || omakePopup != null)
			{
				yield return 0;
			}
		}

		// 結果表示ヘッダー削除
		TopFlag.SetBool("TopFlag", true);
		TopFlag.SetBool("BgFlag", true);
		MainUIRootAnimator.SetBool("TopFlag", true);

		GachaMainUIController ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		if(ctrlMainUI != null)
		{
			ctrlMainUI.SetActivePickup(true);
		}
	}


	/// <summary>
	/// After 0.5 s, spawns the unit model under UnitModelObject, turned 180° about Y and scaled on
	/// X and Y by the master size. It blacks out each collected material, waits 1.5 s for the first
	/// unit or 1.0 s for others, and fades the materials to grey over half a second's worth of
	/// frames.
	/// </summary>
	private IEnumerator MakeUnit(int i)
	{
		yield return new WaitForSeconds(0.5f);

		int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;
		UnitBundle bundle = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitBundle(unitId);

		unitModel = bundle.InstantiateModel(true);
		unitModel.transform.SetParent(UnitModelObject.transform);
		unitModel.transform.localPosition = new Vector3(0f, 0f, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		float size = CacheManager.UnitMasterData[unitId.ToString()].size.ToSingle();
		unitModel.transform.localScale = new Vector3(size, size, 1);

		Transform[] trList = unitModel.GetComponentsInChildren<Transform>(true);
		List<Material> noColorMats = new List<Material>();

		foreach(Transform tr in trList)
		{
			// The layer is set before the name check, so transforms skipped for colouring still
			// move to layer 0.
			tr.gameObject.layer = 0 ;

			if(tr.name.HasString("UniqueEff"))
			{
				continue;
			}

			// Renderer.material gives this renderer its own material instance, so recolouring does
			// not affect other users of the shared material.
			if(tr.GetComponent<Renderer>() != null && tr.GetComponent<Renderer>().material != null)
			{
				noColorMats.Add( tr.GetComponent<Renderer>().material );
			}
		}

		foreach(Material mat in noColorMats){
			mat.color = Color.black;
		}

		float wait = (i == 0) ? 1.5f : 1.0f;
		yield return new WaitForSeconds(wait);

		// At 60 fps setFrame is 30, so each colour channel rises by 0.5 / 30 ≈ 0.0167 per frame.
		// If setFrame is 0, the loop never runs and only the final assignment applies.
		int setFrame = Mathf.FloorToInt(Application.targetFrameRate * 0.5f);
		Vector4 setColorVec = (new Vector4(0.5f, 0.5f, 0.5f, 1f) - (Vector4)Color.black) / (float)setFrame;
		Vector4 calcColorVec = Vector4.zero;
		calcColorVec.w = 1.0f;

		for (int frame = 0; frame < setFrame; ++frame){
			foreach(Material mat in noColorMats){
				mat.color = calcColorVec;
			}
			calcColorVec += setColorVec;
			yield return 0;
		}

		// Set exactly at the end so that rounding in the per-frame steps leaves no drift.
		calcColorVec = new Vector4(0.5f, 0.5f, 0.5f, 1.0f);
		foreach(Material mat in noColorMats){
			mat.color = calcColorVec;
		}
	}

	/// <summary>
	/// Returns at once when a model already exists. Otherwise it spawns one at unit scale, with no
	/// master size and no colour fade, and sets every transform to layer 0.
	/// </summary>
	private void MakeUnitModelNotChangeColor(int i)
	{
		if(unitModel != null)
		{
			return;
		}

		int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i].unitId;
		UnitBundle bundle = SingletonMonoBehaviour<GachaAssetLoader>.Instance.GetUnitBundle(unitId);

		unitModel = bundle.InstantiateModel(true);
		unitModel.transform.SetParent(UnitModelObject.transform);
		unitModel.transform.localPosition = new Vector3(0f, 0f, 0f);
		unitModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		unitModel.transform.localScale = new Vector3(1f, 1f, 1f);

		Transform[] trList = unitModel.GetComponentsInChildren<Transform>(true);

		foreach(Transform tr in trList)
		{
			tr.gameObject.layer = 0 ;

			if(tr.name.HasString("UniqueEff"))
			{
				continue;
			}
		}
	}

	/// <summary>
	/// The local variable shadows the field until the last line stores it. Only active
	/// "FairyEmotion" transforms are found and hidden, since the search excludes inactive ones.
	/// </summary>
	private void MakeGachaBack()
	{
		GameObject backObj = Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.productionBack) as GameObject;
		backObj.transform.SetParent(BackgroundParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(backObj, Vector3.one);

		Transform[] trList = backObj.GetComponentsInChildren<Transform>();
		foreach(Transform tr in trList)
		{
			if(tr.name == "FairyEmotion")
			{
				tr.gameObject.SetActive(false);
			}
		}

		this.backObj = backObj;
	}

	/// <summary>
	/// Instantiates the production prefab and walks all of its descendants, inactive ones included.
	/// It picks a random cut-in, collects the fairy images, turns on the rarity variants of the fly
	/// fairies and line effects, and finally assigns each fairy image a texture and material.
	/// </summary>
	private void MakeElevenObj()
	{
		GameObject ensyutuObj = Instantiate(SingletonMonoBehaviour<GachaAssetLoader>.Instance.production) as GameObject;
		ensyutuObj.transform.SetParent (EnsyutsuParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(ensyutuObj, Vector3.one);

		Dictionary<int, GameObject> fairyImgDic = new Dictionary<int, GameObject>();
		int cnt = 0;

		Transform[] trList = ensyutuObj.GetComponentsInChildren<Transform>(true);
		foreach(Transform parent_tr in trList)
		{
			if(parent_tr.name == "Root")
			{
				Animator ensyutuAnim = parent_tr.GetComponent<Animator>();

				// Random.Range with int arguments excludes the maximum, so the flag is 1 or 2.
				ensyutuAnim.SetInteger("GachaCutinFlag", Mathf.FloorToInt(UnityEngine.Random.Range(1,3)));
			}
			else if(parent_tr.name == "FairyGroupForward")
			{
				// Each image name may appear only once across the groups, since Dictionary.Add
				// rejects a repeated key.
				Transform[] forwardList = parent_tr.gameObject.GetComponentsInChildren<Transform>(true);
				foreach(Transform tr in forwardList)
				{
					if(tr.name == "FairyImage01")
					{
						fairyImgDic.Add(1, tr.gameObject);
					}
					else if(tr.name == "FairyImage02")
					{
						fairyImgDic.Add(2, tr.gameObject);
					}
					else if(tr.name == "FairyImage03")
					{
						fairyImgDic.Add(3, tr.gameObject);
					}
				}
			}
			else if(parent_tr.name == "FairyGroupMiddle")
			{
				Transform[] forwardList = parent_tr.gameObject.GetComponentsInChildren<Transform>(true);
				foreach(Transform tr in forwardList)
				{
					if(tr.name == "FairyImage04")
					{
						fairyImgDic.Add(4, tr.gameObject);
					}
					else if(tr.name == "FairyImage05")
					{
						fairyImgDic.Add(5, tr.gameObject);
					}
					else if(tr.name == "FairyImage06")
					{
						fairyImgDic.Add(6, tr.gameObject);
					}
				}
			}
			else if(parent_tr.name == "FairyGroupBack")
			{
				Transform[] forwardList = parent_tr.gameObject.GetComponentsInChildren<Transform>(true);
				foreach(Transform tr in forwardList)
				{
					if(tr.name == "FairyImage07")
					{
						fairyImgDic.Add(7, tr.gameObject);
					}
					else if(tr.name == "FairyImage08")
					{
						fairyImgDic.Add(8, tr.gameObject);
					}
					else if(tr.name == "FairyImage09")
					{
						fairyImgDic.Add(9, tr.gameObject);
					}
					else if(tr.name == "FairyImage10")
					{
						fairyImgDic.Add(10, tr.gameObject);
					}
				}
			}
			else if(parent_tr.name == ("FlyFairy" + (cnt+1).ToString().PadLeft(2, '0')))
			{
				// Fly fairies are matched in traversal order: only the name for the next cnt is
				// accepted, so "FlyFairy02" is skipped unless "FlyFairy01" was met first. Each
				// match reads drawUnit[cnt].
				int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[cnt].unitId;
				int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;

				Transform[] flyFairyList = parent_tr.gameObject.GetComponentsInChildren<Transform>(true);
				foreach(Transform tr in flyFairyList)
				{
					// Exactly one image stays active for rarity 2, 3 or 4; for any other rarity
					// all three are off.
					if(tr.name == "FairyImage01")
					{
						if(rarity == 2)
						{
							tr.gameObject.SetActive(true);
						}
						else
						{
							tr.gameObject.SetActive(false);
						}
					}
					else if(tr.name == "FairyImage02")
					{
						if(rarity == 3)
						{
							tr.gameObject.SetActive(true);
						}
						else
						{
							tr.gameObject.SetActive(false);
						}
					}
					else if(tr.name == "FairyImage03")
					{
						if(rarity == 4)
						{
							tr.gameObject.SetActive(true);
						}
						else
						{
							tr.gameObject.SetActive(false);
						}
					}
				}
				cnt++;
			}
			else if(parent_tr.name == "LineEff")
			{
				// Reads drawUnit[0] to drawUnit[9], so at least ten drawn units must be present.
				// Each index finds the child named "01" to "10" and keeps only the line effect for
				// that unit's rarity.
				for(int i=1; i<=10; ++i)
				{
					int unitId = SingletonMonoBehaviour<GachaDataBase>.Instance.drawUnit[i-1].unitId;
					int rarity = CacheManager.UnitMasterData[unitId.ToString()].rarity;

					Transform[] lineEffList = parent_tr.GetComponentsInChildren<Transform>(true);
					foreach(Transform tr in lineEffList)
					{
						if(tr.name == i.ToString().PadLeft(2, '0'))
						{
							Transform[] lineList = tr.gameObject.GetComponentsInChildren<Transform>(true);

							foreach(Transform line_tr in lineList)
							{
								if(line_tr.name == "LineEff01")
								{
									if(rarity == 2)
									{
										line_tr.gameObject.SetActive(true);
									}
									else
									{
										line_tr.gameObject.SetActive(false);
									}
								}
								if(line_tr.name == "LineEff02")
								{
									if(rarity == 3)
									{
										line_tr.gameObject.SetActive(true);
									}
									else
									{
										line_tr.gameObject.SetActive(false);
									}
								}
								if(line_tr.name == "LineEff03")
								{
									if(rarity == 4)
									{
										line_tr.gameObject.SetActive(true);
									}
									else
									{
										line_tr.gameObject.SetActive(false);
									}
								}
							}
							break;
						}
					}
				}
			}
		}

		List<int> rarityIdList = GetSortRarity();

		foreach(int key in fairyImgDic.Keys)
		{
			// The sorted rarity at key - 1 maps 2 → "1", 3 → "2", anything else → "3". Key 4 with
			// rarity 3 gives the texture key "0102_04".
			string rar = (rarityIdList[key-1] == 2) ? "1" : ((rarityIdList[key-1] == 3) ? "2" : "3");
			string fi = "010" + rar + "_" + key.ToString().PadLeft(2, '0');

			SpriteRenderer spriteRenderer = fairyImgDic[key].GetComponent<SpriteRenderer>();

			// Images without a loaded texture keep the sprite and material they came with.
			if(SingletonMonoBehaviour<GachaAssetLoader>.Instance.ensyutuFairyTexDic.ContainsKey(fi))
			{
				Texture2D tex = SingletonMonoBehaviour<GachaAssetLoader>.Instance.ensyutuFairyTexDic[fi];
				// The material is chosen by key - 1, and the sprite covers the whole texture with
				// its pivot at the centre.
				spriteRenderer.material = SingletonMonoBehaviour<GachaAssetLoader>.Instance.fairyMatDic[key-1];
				spriteRenderer.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
		}

		this.ensyutuObj = ensyutuObj;
	}

	/// <summary>
	/// Stops all sounds, hides the tap area, notifies the main UI and drops input for 0.1 s. It
	/// then destroys the background and production objects, plays the gacha IO animation and turns
	/// the UI back button on, with the back button manager disabled around that step.
	/// </summary>
	private IEnumerator ProductionEnd()
	{
		StopAllGachaSe();

		nextTapArea.SetActive(false);

		GachaMainUIController ctrlMainUI = SingletonMonoBehaviour<GachaObject>.Instance.SceneObj.GetComponent<GachaMainUIController>();
		ctrlMainUI.ProductionEnd();
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
		yield return new WaitForSeconds(0.1f);
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

		if(backObj != null)
		{
			Destroy(backObj);
		}
		backObj = null;

		if(ensyutuObj != null)
		{
			Destroy(ensyutuObj);
		}
		ensyutuObj = null;

		Singleton<BackButtonManager>.Instance.SetEneble (false);
		Singleton<GameSceneManager>.Instance.GachaPlayIOAnim (true);
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff (true);

		Singleton<BackButtonManager>.Instance.SetEneble (true);
	}

	/// <summary>
	/// Disposes the old subscription before subscribing again, so repeated runs keep a single
	/// handler; AddTo(this) also ends it with this component.
	/// </summary>
	private void CtrlNextTapButton()
	{
		if(dis != null)
		{
			dis.Dispose();
		}
		dis = null;

		Button nextTapButton = nextTapArea.GetComponent<Button>();
		dis = nextTapButton.OnClickAsObservable().Subscribe(_ => {isNext = true;}).AddTo(this);
	}
}
