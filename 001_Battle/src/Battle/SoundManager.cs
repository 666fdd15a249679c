/*
 * Plays battle audio. A coroutine started in Awake chains an intro clip into a loop clip that
 * alternates between two sources. One-shot methods instantiate a prefab and set its AudioSource
 * clip and seVolume. Attack voices are picked by job and command from clip arrays filled in the
 * inspector. Effect sources are registered in dicEffectSe, with volumes rebalanced on add and
 * remove, and waitBgmVolume ducks the BGM while BattleManager reports InUlt.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Battle{
public class SoundManager : Singleton<SoundManager> {
	
	public GameObject				SePre;
	public GameObject				ButtonSePre;
	public GameObject				EffectSePre;
	/// <summary>
	/// Index 0 plays the intro clip and later the loop clip, and index 1 plays the loop clip. Both
	/// must be assigned before Awake, because the coroutine reads them immediately.
	/// </summary>
	public AudioSource[]			audioBGM = new AudioSource[2];	
	
	private Dictionary<int, AudioSource>	dicPlayingSe = new Dictionary<int, AudioSource>();	//それぞれののSE
	/// <summary>
	/// Holds effect sources keyed by the smallest free int at registration; the same key is also
	/// written to the source's PlayEffectSe component.
	/// </summary>
	private Dictionary<int, AudioSource>	dicEffectSe = new Dictionary<int, AudioSource>();	//それぞれののSE

	/// <summary>
	/// Target BGM volume, applied at start and restored after ducking.
	/// </summary>
	public float					bgmVolume = 1.0f;				//背景音楽の音量
	public float					seVolume = 1.0f;				//ＳＥの音量
	void Awake()
	{
		// StartCoroutine runs the body up to its first yield at once, so the clips are assigned
		// and the intro starts during Awake.
		StartCoroutine(setBattleBGM());							//バトルの音楽をLoopするシステムを作動
	}
	
	/// <summary>
	/// バトルの音楽
	/// </summary>
	/// <returns>バトルの音楽のＢＧＭ用のIEnumerator</returns>
	private IEnumerator setBattleBGM()
	{
		/* ２種類のBＧＭのオディオを１つのバトルに流し込む */
		audioBGM[0].clip = BGMClip[0];
		audioBGM[1].clip = BGMClip[1];
		
		/* 音量の調整 */
		audioBGM[0].volume = bgmVolume;
		audioBGM[1].volume = bgmVolume;
		
		/* １つ目のオディオの音楽を流し始める */
		audioBGM[0].Play();										//毎フレーム時間を調べ
		// Polls once per frame. Once the intro passes 3.56 s, source 1 starts the loop clip while
		// source 0 keeps playing the rest of the intro.
		while(audioBGM[0].time <= 3.56f)
		{
			yield return 0;
		}
		
		/* ２つ目のオディオと一つ目のオディオをLoopする */
		while(true)
		{
			// Each pass hands the loop clip back and forth: source 1 plays it to 63.242 s, then
			// source 0 plays it to 63.242 s. Each handoff starts a fresh copy while the previous
			// one is still playing.
			audioBGM[1].Play();
			/* ２つ目のオディオの音楽が止まる前に一つ目のオディオが再生される */
			while(audioBGM[1].time <= 63.242f)
			{
				yield return 0;
			}
			
			// From the first pass on, source 0 holds the loop clip and never returns to the intro.
			audioBGM[0].clip = BGMClip[1];
			audioBGM[0].Play();
			while(audioBGM[0].time <= 63.242f)
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Set when button sound index 7 plays, and consumed by the toggle overload, which then
	/// silences one off-sound for a "Button" toggle.
	/// </summary>
	public bool isChat = false;
	
	/// <summary>
	/// ボタンを押した時の音源の再生
	/// </summary>
	/// <param name="idx">音の種類を分別する</param>
	public void PlayButtonSe(int idx)
	{
		// Each call creates a new prefab instance and keeps no reference to it; only clip and
		// volume are set on its AudioSource.
		GameObject	obj = Instantiate(ButtonSePre) as GameObject;		//音を出すためのプレハブを呼び出す
		AudioSource	audio = obj.GetComponent<AudioSource>();
		audio.clip = ButtonSE[idx];										//ボタンの音を再生
		audio.volume = seVolume;										//調整された音量を再生
		if(idx == 7)
		{
			isChat = true;
		}
	}

	/// <summary>
	/// Chooses a clip from the GameObject's name and its Toggle's isOn state. "Toggle" uses index 8
	/// for on and 9 for off, "Button" uses 1 for on and 2 for off, and any other name plays
	/// nothing.
	/// </summary>
	public virtual void PlayButtonSe(GameObject toggleObj)
	{
		bool	isOn = toggleObj.GetComponent<UnityEngine.UI.Toggle>().isOn;
		
		AudioClip ac = null;
		if(toggleObj.name == "Toggle")
		{
			if(isOn == true)
			{
				ac = ButtonSE[8];
			}
			else
			{
				ac = ButtonSE[9];
			}
		}
		else if(toggleObj.name == "Button")
		{
			if(isOn == true)
			{
				ac = ButtonSE[1];
			}
			else if(isOn == false && !isChat)
			{
				ac = ButtonSE[2];
			}
			else if(isChat)
			{
				// For a "Button" toggle turned off while isChat is set, the flag is cleared and ac
				// stays null. That off is silent, and the next one uses index 2.
				isChat = false;
			}
		}
		
		// Returns without instantiating for unmatched names or the silenced case.
		if(ac == null)
		{
			return;
		}

		GameObject	obj = Instantiate(ButtonSePre) as GameObject;
		AudioSource	audio = obj.GetComponent<AudioSource>();
		audio.volume = seVolume;
		audio.clip = ac;
	}
	/// <summary>
	/// 特筆効果音を流す関数
	/// </summary>
	/// <param name="effect">スキルエフェクトの種類</param>
	public void PlayEffectSe(Effects effect)
	{
		AudioClip	ac = null;
		// The enum's int value is the array index, so GET_GOLD reads slot 0 and HIT_EFFECT reads
		// slot 1.
		ac = EffectSE[(int)effect];
			
		if(ac == null)
		{
			return;
		}
		
		GameObject	obj = Instantiate(EffectSePre) as GameObject;
		AudioSource	audio = obj.GetComponent<AudioSource>();
		audio.clip = ac;
		audio.volume = seVolume;
	}

	public enum Effects
	{
		GET_GOLD,	//ゴールドを手に入れる時のSE
		HIT_EFFECT,	//攻撃パターンにより出してくれる効果音
	};


	/// <summary>
	/// 声を再生する
	/// </summary>
	/// <param name="param">Unitの情報</param>
	/// <param name="state">状態</param>
	/// <param name="isAttack">攻撃の声を再生する場合true</param>
	/// <param name="command">攻撃の種類</param>
	public void PlayUserSe(ActorStatus param, string state, bool isAttack = false, int command = 0)
	{
		AudioClip	ac = null;
		string		pointJob = string.Empty;

		if(!isAttack)
		{
			ac = GetJobVoice(param);			//UnitｎからＳｅの種類を検領
			pointJob = GetJob(param);
		}
		else
		{
			// Attack path: the clip comes from the job's attack arrays, and pointJob holds the
			// command's label.
			ac = GetAttackVoice(param, command);
			pointJob = GetAttackJob(command);
		}

		/* そのＳＥをもらわなかったら, 戻る */
		if(ac == null)
		{
			return;
		}

		GameObject obj = Instantiate(SePre) as GameObject;				// SE 출력용 프리팹
		AudioSource audio = obj.GetComponent<AudioSource>();
		audio.clip = ac;												// 출력하려는 사운드
		audio.volume = seVolume;
		
		if(pointJob == "Ult")
		{
			setUltBgmVolume(bgmVolume / 2);
		}
	}

	private AudioClip GetJobVoice(ActorStatus param)
	{
		return null;
	}

	//Init
	private void initDamageSe(int viewId)
	{
		List<int> keyList = new List<int>();
		foreach(int key in keyList)	//その相手のData クリア
		{
			Destroy(dicPlayingSe[key].gameObject);
			dicPlayingSe.Remove(key);
		}
		float vol = seVolume / dicPlayingSe.Count;
		foreach(KeyValuePair<int, AudioSource> kvp in dicPlayingSe)
		{
			kvp.Value.volume = vol;									//再度音量を初期化させる
		}
	}
	
	public AudioClip[]				ButtonSE = new AudioClip[10];				//ボタンの音
	public AudioClip[]				EffectSE = new AudioClip[10];				//スキルの音

	public AudioClip[]				SwordTypeMotion = new AudioClip[4];
	public AudioClip[]				WarriorTypeMotion = new AudioClip[4];
	public AudioClip[]				TankTypeMotion = new AudioClip[4];
	public AudioClip[]				ArcherTypeMotion = new AudioClip[4];
	public AudioClip[]				MagicianTypeMotion = new AudioClip[4];

	public AudioClip[]				BGMClip = new AudioClip[2];					//ＢＧＭ（進行中の曲と戦闘中の曲）
	public AudioClip[]				SwordmanAttackAc = new AudioClip[1];		//剣士
	public AudioClip[]				SwordmanSpecialAttackAc = new AudioClip[1];	//剣士
	public AudioClip[]				SwordmanUltAc = new AudioClip[1];			//剣士
	public AudioClip[]				SwordmanDamageAc = new AudioClip[1];		//剣士
	public AudioClip[]				SwordmanDeathAc = new AudioClip[1];			//剣士
	
	public AudioClip[]				TankerAttackAc = new AudioClip[1];			//騎士
	public AudioClip[]				TankerSpecialAttackAc = new AudioClip[1];	//騎士
	public AudioClip[]				TankerUltAc = new AudioClip[1];				//騎士
	public AudioClip[]				TankerDamageAc = new AudioClip[1];			//騎士
	public AudioClip[]				TankerDeathAc = new AudioClip[1];			//騎士

	public AudioClip[]				ArcherAttackAc = new AudioClip[1];			//射手
	public AudioClip[]				ArcherSpecialAttackAc = new AudioClip[1];	//射手
	public AudioClip[]				ArcherUltAc = new AudioClip[1];				//射手
	public AudioClip[]				ArcherDamageAc = new AudioClip[1];			//射手
	public AudioClip[]				ArcherDeathAc = new AudioClip[1];			//射手

	public AudioClip[]				ShielderAttackAc = new AudioClip[1];		//守護士
	public AudioClip[]				ShielderSpecialAttackAc = new AudioClip[1];	//守護士
	public AudioClip[]				ShielderUltAc = new AudioClip[1];			//守護士
	public AudioClip[]				ShielderDamageAc = new AudioClip[1];		//守護士
	public AudioClip[]				ShielderDeathAc = new AudioClip[1];			//守護士

	public AudioClip[]				magicianAttackAc = new AudioClip[1];		//魔道
	public AudioClip[]				magicianUltAc = new AudioClip[1];			//魔道
	public AudioClip[]				magicianSpecialAttackAc = new AudioClip[1];	//魔道
	public AudioClip[]				magicianDamageAc = new AudioClip[1];		//魔道
	public AudioClip[]				magicianDeathAc = new AudioClip[1];			//魔道

	public AudioClip[]				HealerAttackAc = new AudioClip[1];			//司祭
	public AudioClip[]				HealerSpecialAttackAc = new AudioClip[1];	//司祭
	public AudioClip[]				HealerUltAc = new AudioClip[1];				//司祭
	public AudioClip[]				HealerDamageAc = new AudioClip[1];			//司祭
	public AudioClip[]				HealerDeathAc = new AudioClip[1];			//司祭

	public AudioClip[]				WarriorAttackAc = new AudioClip[1];			//戦士
	public AudioClip[]				WarriorSpecialAttackAc = new AudioClip[1];	//戦士
	public AudioClip[]				WarriorUltAc = new AudioClip[1];			//戦士
	public AudioClip[]				WarriorDamageAc = new AudioClip[1];			//戦士
	public AudioClip[]				WarriorDeathAc = new AudioClip[1];			//戦士

	public AudioClip[]				BerserkerAttackAc = new AudioClip[1];		//狂戦士
	public AudioClip[]				BerserkerSpecialAttackAc = new AudioClip[1];//狂戦士
	public AudioClip[]				BerserkerUltAc = new AudioClip[1];			//狂戦士
	public AudioClip[]				BerserkerDamageAc = new AudioClip[1];		//狂戦士
	public AudioClip[]				BerserkerDeathAc = new AudioClip[1];		//狂戦士

	public AudioClip[]				RengerAttackAc = new AudioClip[1];			//レンジャー
	public AudioClip[]				RengerSpecialAttackAc = new AudioClip[1];	//レンジャー
	public AudioClip[]				RengerUltAc = new AudioClip[1];				//レンジャー
	public AudioClip[]				RengerDamageAc = new AudioClip[1];			//レンジャー
	public AudioClip[]				RengerDeathAc = new AudioClip[1];			//レンジャー

	public AudioClip[]				ThiefAttackAc = new AudioClip[1];			//盗賊
	public AudioClip[]				ThiefSpecialAttackAc = new AudioClip[1];	//盗賊
	public AudioClip[]				ThiefUltAc = new AudioClip[1];				//盗賊
	public AudioClip[]				ThiefDamageAc = new AudioClip[1];			//盗賊
	public AudioClip[]				ThiefDeathAc = new AudioClip[1];			//盗賊

	/// <summary>
	/// 基本攻撃に応じて音を設定
	/// </summary>
	/// <param name="param">Unitの情報</param>
	/// <returns>そのUnitによるSEのデータ</returns>
	private AudioClip GetAttackVoice(ActorStatus param, int command)
	{
		// Command 1 picks from the job's normal-attack array, and commands 2 and 3 pick from its
		// special-attack array. Any other command, or a job without a branch, returns null, so
		// PlayUserSe returns silently.
		if (param.Job == Job.Archer)
		{
			if (command == 1)
			{
				// Random.Range with int bounds excludes the upper bound, so the index runs from 0
				// to Length-1. With the default length of 1 it is always 0, and an empty array
				// would throw.
				return ArcherAttackAc[UnityEngine.Random.Range(0, ArcherAttackAc.Length)];
			}
			else if (command == 3 || command == 2)
			{
				return ArcherSpecialAttackAc[ UnityEngine.Random.Range(0, ArcherSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Berserker)
		{
			if (command == 1)
			{
				return BerserkerAttackAc[ UnityEngine.Random.Range(0, BerserkerAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return BerserkerSpecialAttackAc[ UnityEngine.Random.Range(0, BerserkerSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Healer)
		{
			if (command == 1)
			{
				return HealerAttackAc[ UnityEngine.Random.Range(0, HealerAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return HealerSpecialAttackAc[ UnityEngine.Random.Range(0, HealerSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Magician)
		{
			if (command == 1)
			{
				return magicianAttackAc[ UnityEngine.Random.Range(0, magicianAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return magicianSpecialAttackAc[ UnityEngine.Random.Range(0, magicianSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Ranger)
		{
			if (command == 1)
			{
				return RengerAttackAc[ UnityEngine.Random.Range(0, RengerAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return RengerSpecialAttackAc[ UnityEngine.Random.Range(0, RengerSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Shielder)
		{
			if (command == 1)
			{
				return ShielderAttackAc[ UnityEngine.Random.Range(0, ShielderAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return ShielderSpecialAttackAc[ UnityEngine.Random.Range(0, ShielderSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Swordman)
		{
			if (command == 1)
			{
				return SwordmanAttackAc[ UnityEngine.Random.Range(0, SwordmanAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return SwordmanSpecialAttackAc[ UnityEngine.Random.Range(0, SwordmanSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Tanker)
		{
			if (command == 1)
			{
				return TankerAttackAc[ UnityEngine.Random.Range(0, TankerAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return TankerSpecialAttackAc[ UnityEngine.Random.Range(0, TankerSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Thief)
		{
			if (command == 1)
			{
				return ThiefAttackAc[ UnityEngine.Random.Range(0, ThiefAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return ThiefSpecialAttackAc[ UnityEngine.Random.Range(0, ThiefSpecialAttackAc.Length) ];
			}
		}
		else if (param.Job == Job.Warrior)
		{
			if (command == 1)
			{
				return WarriorAttackAc[ UnityEngine.Random.Range(0, WarriorAttackAc.Length) ];
			}
			else if (command == 3 || command == 2)
			{
				return WarriorSpecialAttackAc[ UnityEngine.Random.Range(0, WarriorSpecialAttackAc.Length) ];
			}
		}

		return null;
	}

	/// <summary>
	/// 使い時に何の声を出すのかを識別するための関数
	/// </summary>
	/// <param name="param">Unitの情報</param>
	/// <returns>そのSEを初期化してあげる文字</returns>
	private string GetJob(ActorStatus param)
	{
		return string.Empty;
	}

	/// <summary>
	/// 基本攻撃に応じて音を設定
	/// </summary>
	/// <param name="command">攻撃の種類</param>
	/// <returns>どんな基本攻撃しているのかを分別するための文字</returns>
	private string GetAttackJob(int command)
	{
		// Command 3 is labelled "JobAttack" and command 2 "SpecialAttack", although GetAttackVoice
		// gives both the same clips.
		if(command == 1)
			return "Attack";
		else if(command == 3)
			return "JobAttack";
		else if(command == 2)
			return "SpecialAttack";

		return string.Empty;
	}

	public void voiceVolumeUnification(int viewID)
	{
	}

	public void deleteDicPlayingSe(int key, int viewID)
	{
	}

	/// <summary>
	/// EffectSEをListに挿入したとき音量を調整
	/// </summary>
	public void effectVolumeUnification(AudioSource audioSource)
	{
		// Scans keys 0 through Count. At most Count of these can be taken, so one is always free
		// and the smallest unused key is used. Example: with keys {0, 2}, Count is 2; 0 is taken
		// and 1 is free, so the new source gets key 1.
		float vol = 1f;
		for(int i =0; i< dicEffectSe.Count + 1; i++)
		{
			if( dicEffectSe.ContainsKey(i) )
			{	continue;	}

			dicEffectSe.Add(i, audioSource);
			audioSource.GetComponent<PlayEffectSe>().key = i;
			break;
		}
		int j= 1;
		// Volumes shrink cumulatively in enumeration order: the first live source gets 1, the
		// second 1/2, the third 1/6 and the fourth 1/24, independent of seVolume.
		foreach(KeyValuePair<int, AudioSource> kvp in dicEffectSe)
		{
			// Null entries are skipped without advancing j, so they do not reduce later volumes.
			if(kvp.Value == null)
			{
				continue;
			}
			
			vol = vol / j;
			j++;
			kvp.Value.volume = vol;
		}
	}

	/// <summary>
	/// アクティブが切れた時
	/// </summary>
	public void deleteDicEffectSe(int key)
	{

		// Removing a missing key does nothing. The remaining sources are rebalanced with the same
		// cumulative division as in effectVolumeUnification.
		dicEffectSe.Remove(key);

		if(dicEffectSe.Count == 0)
		{
			dicEffectSe.Clear();
			return;
		}

		float vol = 1f;

		int i = 1;
		foreach(KeyValuePair<int, AudioSource> kvp in dicEffectSe)
		{
			if(kvp.Value == null)
			{
				continue;
			}
			
			vol = vol / i;
			i++;
			kvp.Value.volume = vol;
		}
	}

	private void setUltBgmVolume(float volume)
	{
		StartCoroutine(waitBgmVolume(volume));
	}

	//ウルトのBgmVolume
	private IEnumerator waitBgmVolume(float volume)
	{
		// Lowers both sources by 0.01 per frame but checks only source 0. For example, fading from
		// 1.0 to 0.5 takes about 50 frames, after which both are set to the target.
		while(true)
		{
			audioBGM[0].volume = audioBGM[0].volume - 0.01f;
			audioBGM[1].volume = audioBGM[1].volume - 0.01f;
			if(audioBGM[0].volume <= volume)
			{
				audioBGM[0].volume = volume;
				audioBGM[1].volume = volume;
				break;
			}
			yield return 0;
		}

		// Holds the ducked level while BattleManager reports InUlt.
		while(PhotonSingleton<BattleManager>.Instance.InUlt)
		{
			yield return 0;
		}
		
		// Raises the volume toward bgmVolume at the same rate, but stops at the partial level if
		// InUlt becomes true again.
		while(true)
		{
			audioBGM[0].volume = audioBGM[0].volume + 0.01f;
			audioBGM[1].volume = audioBGM[1].volume + 0.01f;
			if(audioBGM[0].volume >= bgmVolume)
			{
				audioBGM[0].volume = bgmVolume;
				audioBGM[1].volume = bgmVolume;
				break;
			}
			if(PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				break;	
			}
			yield return 0;
		}
	}
}
}
