using System.Collections;
using Adventure;
using UnityEngine;

/// <summary>
/// Runs the scenario commands that put things on stage: a character image, a mini character or an enemy, an effect, a sound
/// effect and a voice. Each reads its bracketed command as the change and delete commands do, makes its object, registers it
/// in the tables that those commands read, and with wait=1 holds the scenario on its flag until the object's controller
/// clears it.
/// </summary>
public class AdventureSetController : MonoBehaviourCustom
{
	public bool isCharaImage;
	public bool isCharaBattle;
	public bool isEffect;
	public bool isSe;
	public bool isMultipleVoice;

	/// <summary>
	/// Steps back onto the ',' after the command name, hands each parameter name to read (which reads its value with the
	/// controller's Get* calls), and leaves the cursor on the closing ']'.
	/// </summary>
	void ReadParams(System.Action<string> read)
	{
		AdventureData data = Singleton<AdventureController>.Instance.ctrlData;
		data.ScenarioConut--;
		while (data.ScenarioConut < data.ScenarioText.Length && data.ScenarioText[data.ScenarioConut] != ']')
		{
			if (data.ScenarioText[data.ScenarioConut] == ',')
			{
				string param = string.Empty;
				data.ScenarioConut++;
				while (data.ScenarioConut < data.ScenarioText.Length && data.ScenarioText[data.ScenarioConut] != '=')
				{
					param += data.ScenarioText[data.ScenarioConut++];
				}
				read(param);
			}
			data.ScenarioConut++;
		}
	}

	/// <summary>
	/// Puts the loaded upper body of unit chara_id (skin skin_id) on stage as character id at x/y, facing flip, with its
	/// name and expression. set_effect=1 fades it in over time ms. An id hidden by delete_chara is shown again.
	/// </summary>
	public IEnumerator SetCharaImage()
	{
		AdventureController adv = Singleton<AdventureController>.Instance;
		int id = 0, charaId = 0, skinId = 0, dir = 0, expression = 0, setEffect = 0;
		float x = 0, y = 0, time = 0;
		string name = string.Empty;
		isCharaImage = false;
		ReadParams(param =>
		{
			switch (param)
			{
			case "id": id = adv.GetInt(); break;
			case "chara_id": charaId = adv.GetInt(); break;
			case "skin_id": skinId = adv.GetInt(); break;
			case "name": name = adv.GetStr(); break;
			case "x": x = adv.GetFloat(); break;
			case "y": y = adv.GetFloat(); break;
			case "flip": dir = adv.GetInt(); break;
			case "expression": expression = adv.GetInt(); break;
			case "set_effect": setEffect = adv.GetInt(); break;
			case "time": time = adv.GetFloat(); break;
			case "wait": isCharaImage = adv.GetInt() == 1; break;
			}
		});

		AdventureData data = adv.ctrlData;
		AdventureData.CharaData chara = new AdventureData.CharaData { id = id, charaId = charaId, skin_id = skinId, name = name, dir = dir };
		chara.tex = (Texture2D)data.UnitTexDic[charaId][skinId];
		chara.alpha_tex = (Texture2D)data.UnitTexAlphaDic[charaId][skinId];
		chara.mat = (Material)data.UnitTexMatDic[charaId][skinId];
		chara.mat.SetTexture("_MainTex", chara.tex);
		chara.mat.SetTexture("_AlphaTex", chara.alpha_tex);
		data.SaveChara[id] = chara;
		GameObject obj;
		if (!data.SetChara.TryGetValue(id, out obj))
		{
			obj = Instantiate(adv.ctrlObj.CharaImagePre);
			obj.transform.SetParent(adv.ctrlObj.CharaImageContent.transform, false);
			data.SetChara.Add(id, obj);
		}
		obj.SetActive(true);
		obj.transform.localPosition = new Vector3(x, y, 0);
		AdventureImageCharaController ctrlImage = obj.GetComponent<AdventureImageCharaController>();
		ctrlImage.id = id;
		ctrlImage.chara_id = charaId;
		ctrlImage.CtrlSet = this;
		ctrlImage.image.material = chara.mat;
		ctrlImage.ChangeDir();
		adv.ctrlInstance.InstanceEmotion(id, charaId, expression, skinId);

		if (setEffect != 0)
		{
			StartCoroutine(ctrlImage.FadeInSetCharaImage(time));
		}
		else
		{
			isCharaImage = false;
		}
		while (isCharaImage)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Puts the loaded mini character chara_id (skin skin_id), or for any other type the loaded enemy chara_id, on stage as
	/// id at x/y/z, facing flip, playing basic motion stance (looping unless loop=0); shadow_flg=0 hides its shadow.
	/// set_effect=1 fades it in over time ms. An id hidden by its delete command is shown again.
	/// </summary>
	public IEnumerator SetMiniChara(AdventureData.LoadType type)
	{
		AdventureController adv = Singleton<AdventureController>.Instance;
		int id = 0, charaId = 0, skinId = 0, flip = 0, stance = 0, shadow = 1, setEffect = 0;
		float x = 0, y = 0, z = 0, time = 0;
		bool loop = true;
		isCharaBattle = false;
		ReadParams(param =>
		{
			switch (param)
			{
			case "id": id = adv.GetInt(); break;
			case "chara_id": charaId = adv.GetInt(); break;
			case "skin_id": skinId = adv.GetInt(); break;
			case "x": x = adv.GetFloat(); break;
			case "y": y = adv.GetFloat(); break;
			case "z": z = adv.GetFloat(); break;
			case "flip": flip = adv.GetInt(); break;
			case "stance": stance = adv.GetInt(); break;
			case "loop": loop = adv.GetInt() != 0; break;
			case "shadow_flg": shadow = adv.GetInt(); break;
			case "set_effect": setEffect = adv.GetInt(); break;
			case "time": time = adv.GetFloat(); break;
			case "wait": isCharaBattle = adv.GetInt() == 1; break;
			}
		});

		AdventureData data = adv.ctrlData;
		GameObject obj;
		if (type == AdventureData.LoadType.MINI_CHARA)
		{
			data.SaveMiniChara[id] = new AdventureData.MiniCharaData { id = id, miniCharaId = charaId, skin_id = skinId, dir = flip, type = AdventureData.UnitType.PLAYER, unit = data.UnitBundleDic[charaId][skinId] };
			data.SetMiniChara.TryGetValue(id, out obj);
		}
		else
		{
			data.SaveEnemy[id] = new AdventureData.MiniCharaData { id = id, enemyId = charaId, dir = flip, type = AdventureData.UnitType.ENEMY, unit = data.AllLoadUnitDic[(int)AdventureData.LoadType.ENEMY_CHARA][charaId.ToString()] };
			data.SetEnemy.TryGetValue(id, out obj);
		}
		if (obj == null)
		{
			obj = adv.ctrlInstance.InstanceMiniChara(type, id, new Vector3(x, y, z), flip, Vector3.zero, Vector3.one, shadow == 0, y);
		}
		obj.SetActive(true);
		obj.transform.localPosition = new Vector3(x, y, z);
		AdventureMiniCharaController ctrlMini = obj.GetComponent<AdventureMiniCharaController>();
		ctrlMini.CtrlSet = this;
		ctrlMini.ChangeDir(flip);
		ctrlMini.SetAnimation(stance, loop);

		if (setEffect != 0)
		{
			ctrlMini.SetFadeIn(time);
		}
		else
		{
			isCharaBattle = false;
		}
		while (isCharaBattle)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Puts the loaded effect effect_id of effect_type on stage as id at x/y/z, facing forward with flip=1 (the default);
	/// type 16 (the UI effects) goes on the UI effect canvas. loop=0 plays it once. wait=1 holds the scenario until its
	/// animation ends.
	/// </summary>
	public IEnumerator SetEffect()
	{
		AdventureController adv = Singleton<AdventureController>.Instance;
		int id = 0, effectType = 0, effectId = 0, flip = 1, loop = 1;
		float x = 0, y = 0, z = 0;
		isEffect = false;
		ReadParams(param =>
		{
			switch (param)
			{
			case "id": id = adv.GetInt(); break;
			case "effect_type": effectType = adv.GetInt(); break;
			case "effect_id": effectId = adv.GetInt(); break;
			case "x": x = adv.GetFloat(); break;
			case "y": y = adv.GetFloat(); break;
			case "z": z = adv.GetFloat(); break;
			case "flip": flip = adv.GetInt(); break;
			case "loop": loop = adv.GetInt(); break;
			case "wait": isEffect = adv.GetInt() == 1; break;
			}
		});

		bool isUI = effectType == 16;
		Transform parent = (isUI ? adv.ctrlObj.UIEffectCanvas : adv.ctrlObj.UIMiniCharaManager).transform;
		GameObject obj = adv.ctrlInstance.InstanceEffect(adv.ctrlData.SaveEffect[effectType][effectId], parent, new Vector3(x, y, z), flip, true, isUI);
		adv.ctrlData.SetEffect.Add(id, obj);
		AdventureEffectController ctrlEffect = obj.GetComponent<AdventureEffectController>();
		ctrlEffect.id = id;
		ctrlEffect.CtrlSet = this;
		if (loop == 0)
		{
			ctrlEffect.SetOnceAnimation();
		}
		else
		{
			ctrlEffect.SetLoopAnimation();
		}

		if (isEffect)
		{
			StartCoroutine(ctrlEffect.WaitEffectAnim());
		}
		while (isEffect)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Plays cue of the loaded cue_sheet as sound effect id, fading in over time ms, looping with loop=1. wait=1 holds the
	/// scenario until it ends. A cue sheet that is not loaded plays nothing.
	/// </summary>
	public IEnumerator SetSe()
	{
		AdventureController adv = Singleton<AdventureController>.Instance;
		int id = 0;
		string cueSheet = string.Empty, cue = string.Empty;
		float time = 0;
		bool loop = false;
		isSe = false;
		ReadParams(param =>
		{
			switch (param)
			{
			case "id": id = adv.GetInt(); break;
			case "cue_sheet": cueSheet = adv.GetStr(); break;
			case "cue": cue = adv.GetStr(); break;
			case "time": time = adv.GetFloat(); break;
			case "loop": loop = adv.GetInt() == 1; break;
			case "wait": isSe = adv.GetInt() == 1; break;
			}
		});

		CriAtomSource source = Singleton<CriSoundManager>.Instance.PlaySeAdv3D(cueSheet, cue, Vector3.zero, loop);
		if (source == null)
		{
			isSe = false;
			yield break;
		}
		// Stopped at once: the controller plays it, with its fade.
		source.StopSound();
		AdventureSeController ctrlSe = source.gameObject.AddComponent<AdventureSeController>();
		ctrlSe.Id = id;
		ctrlSe.CueSheet = cueSheet;
		ctrlSe.CueName = cue;
		ctrlSe.Time = time;
		ctrlSe.isLoop = loop;
		ctrlSe.isWait = isSe;
		ctrlSe.CtrlSet = this;
		ctrlSe.Source = source;
		adv.ctrlData.SeDic.Add(id, source.gameObject);
		ctrlSe.Init();
		while (isSe)
		{
			yield return 0;
		}
	}

	/// <summary>
	/// Plays the story voice cue_name of unit voice_id (voice_type, Story by default) as voice id, after start_time ms and
	/// fading in over fade_time ms; it is released when every voice has ended. wait=1 holds the scenario until then.
	/// </summary>
	public IEnumerator SetVoice()
	{
		AdventureController adv = Singleton<AdventureController>.Instance;
		AdventureData.VoiceData voice = new AdventureData.VoiceData { voice_type = UnitVoiceType.Story, cue_name = string.Empty };
		int id = 0;
		isMultipleVoice = false;
		ReadParams(param =>
		{
			switch (param)
			{
			case "id": id = adv.GetInt(); break;
			case "voice_id": voice.voice_id = adv.GetInt(); break;
			case "voice_type": voice.voice_type = (UnitVoiceType)adv.GetInt(); break;
			case "cue_name": voice.cue_name = adv.GetStr(); break;
			case "start_time": voice.start_time = adv.GetFloat(); break;
			case "fade_time": voice.fade_time = adv.GetFloat(); break;
			case "wait": isMultipleVoice = adv.GetInt() == 1; break;
			}
		});

		// A unit voice's cue sheet and cue share one name.
		Singleton<CriSoundLoader>.Instance.LoadUnitVoice(voice.voice_id, voice.voice_type, voice.cue_name);
		voice.source = Singleton<CriSoundManager>.Instance.PlayVoiceAdv3D(voice.cue_name, voice.cue_name, Vector3.zero);
		if (voice.source == null)
		{
			isMultipleVoice = false;
			yield break;
		}
		adv.ctrlData.MultipleVoiceData[id] = voice;
		adv.ctrlData.MultipleCurrentCriAtom[id] = voice.source;
		AdventureVoiceController ctrlVoice = voice.source.gameObject.AddComponent<AdventureVoiceController>();
		ctrlVoice.id = id;
		ctrlVoice.SetAdventureSetController(this);
		ctrlVoice.StartCoroutine(ctrlVoice.SetVoiceCoroutine());
		adv.ctrlSound.SetDestroyMultipleVoice();
		while (isMultipleVoice)
		{
			yield return 0;
		}
	}
}
