/*
 * Drives one battle character, either a mini character or an enemy, in the adventure scene. It
 * gathers the model's materials, registers and plays legacy animation clips, and runs coroutines
 * for fade, move, shake, color, scale, rotation and two-phase scripted acts. Clips are loaded
 * lazily from tables on the AdventureController singleton and cached in per-kind dictionaries
 * keyed by id. The current clip lives in the shared field state, which the playback watchers read
 * every frame. The fade, move, shake, color, scale and rotation coroutines are each started by a
 * Set method that first stops the previous run of the same kind through a stored handle, and they
 * hold while the singleton's stop flag for this character's type is set. Awake supplies AnimObj
 * for SetMaterialData and GetAnimation, and GetAnimation must run before SetAnimation(), which
 * reads anim.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Adventure;
using Battle;
using AnimationEventController = Adventure.AnimationEventController;
using FireballMovement = Adventure.FireballMovement;

public class AdventureMiniCharaController : MonoBehaviourCustom 
{
	/// <summary>
	/// The legacy Animation on the model child, filled by GetAnimation; every clip added by the
	/// Set...Anim methods is registered on it, and its states are what the dictionaries below hold.
	/// </summary>
	public Animation anim;
	/// <summary>
	/// Optional Animator on the model; SetAnimator does nothing when it is null.
	/// </summary>
	public Animator effectAnim;
	/// <summary>
	/// Set in Awake to the same object as UnitModel; the clip components, the sound hook and the
	/// animation-event controller are all looked up or added on it.
	/// </summary>
	protected GameObject AnimObj;
	/// <summary>
	/// The clip currently selected. LoopAnimation, OnceAnimation, LimitAnimation, ActLimitAnimation
	/// and DestroyEffect read this field on every pass rather than a copy, so switching it, for
	/// example in BranchAnimation, redirects any of them still running. It is null until the first
	/// clip is chosen.
	/// </summary>
	protected AnimationState state;

	public bool isEffectSe = true;

	/// <summary>
	/// Key into SaveMiniChara or SaveEnemy, SetMiniChara or SetEnemy, and UnitShadowDic; which
	/// tables apply depends on chara_type.
	/// </summary>
	public int id;

	/// <summary>
	/// Selects the branch table inside SetBranchAnim; ActAnimation sets it to effect_id,
	/// next_effect_id, job_id or trap_id depending on the phase and motion kind.
	/// </summary>
	public int CurrentSkillId;

	/// <summary>
	/// Only MINI_CHARA and ENEMY_CHARA are branched on; any other value gets the defaults (0 or
	/// Job.None) and matches neither stop flag.
	/// </summary>
	public AdventureData.LoadType chara_type;

	// material
	public Material PlayerMat;
	
	// list
	public Dictionary<int,Material> PartsDic = new Dictionary<int,Material>();
	/// <summary>
	/// PartsDic (above) and ParticleDic are filled by SetMaterialData with keys 0, 1, 2 and so on
	/// in hierarchy order. Every PartsDic value is the same PlayerMat instance, so updating only
	/// the first entry, as the color and fade loops do, recolors every body part.
	/// </summary>
	public Dictionary<int,Material> ParticleDic = new Dictionary<int,Material>();
	/// <summary>
	/// Read by the fade-out, color, flash and animation-event color routines, and only through the
	/// _Color property; this class never adds to it.
	/// </summary>
	public Dictionary<int,Material> WeaponDic = new Dictionary<int,Material>();
	/// <summary>
	/// Maps clip name to state for the clips already on the Animation. The basic-motion path looks
	/// up AdventureData.AnimState names here, so an enum name with no matching clip throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<string,AnimationState> AnimDic = new Dictionary<string,AnimationState>();
	/// <summary>
	/// This dictionary and the five after it cache motion kinds 1 to 7 and are filled on first use
	/// by the matching Set...Anim method. Dictionary.Add throws on a repeated key, so every caller
	/// tests ContainsKey with the same key first.
	/// </summary>
	public Dictionary<int,AnimationState> AddAnimDic = new Dictionary<int,AnimationState>();
	public Dictionary<int,AnimationState> JobAnimDic = new Dictionary<int,AnimationState>();
	public Dictionary<int,AnimationState> StoryAnimDic = new Dictionary<int,AnimationState>();
	public Dictionary<int,AnimationState> EmotionAnimDic = new Dictionary<int,AnimationState>();
	public Dictionary<int,AnimationState> CastInAnimDic = new Dictionary<int,AnimationState>();
	public Dictionary<int,AnimationState> CastLoopAnimDic = new Dictionary<int,AnimationState>();
	/// <summary>
	/// Keyed by clip name rather than branch id; BranchAnimation tests the name before
	/// SetBranchAnim adds it, so a clip is registered once even when reached again.
	/// </summary>
	public Dictionary<string,AnimationState> BranchAnimDic = new Dictionary<string,AnimationState>();
	public Dictionary<int,AnimationState> JobSelectAnimDic = new Dictionary<int,AnimationState>();

    // エフェクトのディレイ
    public List<int> InjectionEffectFrame = new List<int>();

	// コルーチン関係
	IEnumerator oldMove,oldScale,oldRot,oldShake,oldColor,oldFlash,oldFadeIn,oldFadeOut,oldActAnim,oldLimitActAnim;
	
	// 位置
	public float StasicPosY,FixModelPosY,ShadowPosY;
	
	// 色
	Color32 PrevColor = new Color32(128,128,128,255);
	/// <summary>
	/// PrevColor (above) holds the last target given to SetCharaColor as 0–255 bytes, and
	/// DefaultColor is the flash's off color. Both start at grey 128 with alpha 255, which is about
	/// 0.502 per channel and 1.0 alpha once divided by 255.
	/// </summary>
	Color32 DefaultColor = new Color32(128,128,128,255);
	/// <summary>
	/// The particle counterparts start at white and feed only the rgb of ParticleDic materials; in
	/// the color and flash routines the particle alpha comes from the character color.
	/// </summary>
	Color32 ParticlePrevColor = new Color32(255,255,255,255);
	Color32 ParticleDefaultColor = new Color32(255,255,255,255);

	/// <summary>
	/// The first child of this object. Direction flips, GetLocalPosition, GetZeroPos and other
	/// controllers' TrackEffect all work on it rather than on the root.
	/// </summary>
	public GameObject UnitModel;
	protected GameObject RotParent;

	public bool isJobSkillEffectSe = false;
	public bool isRengerJobSkill = false;

    // フラグ群
	public bool isAirAnimKey,isMoveAnimKey;
	public bool isRage,isFreez;
	public bool isCharge,isChargeComplete;
	public bool isInjection;
	public bool isFixingShadow;

	// エフェクトの扱い
	public bool isTargetHitAnim;
	public bool isBranch,isDeriveEffect;
	/// <summary>
	/// isZeroPos makes GetZeroPos return the fixed EffectZeroPosY instead of the model's current
	/// world height.
	/// </summary>
	public bool isZeroPos,isFlip;
    /// <summary>
    /// Chooses how skill effects end. When true, DestroySkillEffect removes the effect as soon as
    /// the act clip ends and DestroyEffect exits at once. When false, DestroySkillEffect only drops
    /// the reference and DestroyEffect removes the effect after its own animations and particles
    /// finish.
    /// </summary>
    public bool isDestroyEffect = false;

	public float MovePointX,MovePointY;
	public float TeleportX,TeleportY;
	public float HitEffectX,HitEffectY;
	public float RandomEffectMaxPosX,RandomEffectMinPosX;
	public float EffectZeroPosY;

	public AdventureData.LoadType TargetType;
	public int TargetId;
	public int BranchId;

    public int BranchAnimationFrame = 0;
    public int DeriveEffectCount = 0;
    public int DeriveEffectCompCount = 0;

	public int CurrentTrapId,TrapStartUpFrame;
	/// <summary>
	/// Ranger acts instantiate the trap effect only while this is set; otherwise they just record
	/// CurrentTrapId.
	/// </summary>
	public bool isTrapThrow;

	/// <summary>
	/// The parked ranger trap effect; DestroySkillEffect never destroys an object equal to it.
	/// </summary>
	public GameObject CurrentJobSkillEffect;
	public TurretObjController CtrlTurret;

	public bool isTagetDecoy,isResetBrancFireball;
	public Vector3 DecoyPosition;


	#region 各コントローラ
	/// <summary>
	/// CurrentSkillEffect is the effect of the running act phase. CurrentCastEffect and
	/// CurrentCastEffectSe are owned by SetCastEffect and removed together by
	/// DestroyCurrentCastEffect.
	/// </summary>
	public GameObject CurrentSkillEffect,CurrentCastEffect,CurrentCastEffectSe;
	/// <summary>
	/// These controllers' busy flags (isCharaBattle, isMoveMiniChara, isScaleChara, isRotChara,
	/// isCharaColor, isActChara) are cleared by the matching coroutine here when it finishes. In
	/// most cases that happens only if the flag was already set when the coroutine began.
	/// </summary>
	public AdventureSetController CtrlSet;
	public AdventureDeleteController CtrlDel;
	public AdventureMoveController CtrlMove;
	public AdventureUIController CtrlUI;
	public AdventureChangeController CtrlChange;
	/// <summary>
	/// Added to AnimObj in Awake; BranchAnimation asks it to clear the current skill effect before
	/// switching clips.
	/// </summary>
	public AnimationEventController CtrlAnimEvent;
	#endregion

	#region 各プロパティ
    public List<int> AllyList  = new List<int>();
    public List<int> EnemyList = new List<int>();

    public List<int> ArbitraryBranchId    = new List<int>();
    public List<int> ArbitraryBranchFrame = new List<int>();

	/// <summary>
	/// FIFO queues that pair an effect with the coordinates passed to the coroutine started in the
	/// same call; each coroutine takes the oldest entry.
	/// </summary>
	protected Queue<GameObject> randomEffects = new Queue<GameObject>();
	protected Queue<GameObject> trackEffects = new Queue<GameObject>();

	/// <summary>
	/// Created once in Awake and reused for every act; callers fill its fields before calling
	/// SetActAnimation.
	/// </summary>
	public ActionData actData;

	/// <summary>
	/// Fireballs that receive branch calls through PlayBranchFireball; ResetBrancFireballObj
	/// empties the list.
	/// </summary>
	public List<FireballMovement> BranchFireballList = new List<FireballMovement>();
	#endregion

	/// <summary>
	/// The model is taken to be the first child, and GetChild throws on an object without children.
	/// From here on the AnimationEventController and the ActionData exist, so later calls use them
	/// without checks.
	/// </summary>
	private void Awake()
	{
		UnitModel = this.transform.GetChild(0).gameObject;
		AnimObj = UnitModel;

		CtrlAnimEvent = AnimObj.AddComponent<AnimationEventController>();

		actData = new ActionData();
	}

	private void OnDestroy()
	{
		if(RotParent != null) {
			Destroy(RotParent);
			RotParent = null;
		}
	}

	#region エフェクト削除
	/// <summary>
	/// Destroys the cast effect and its SE object separately; nulling both fields makes a repeat
	/// call do nothing.
	/// </summary>
	public void DestroyCurrentCastEffect()
	{
		if(CurrentCastEffect != null) {
			Destroy(CurrentCastEffect);
			CurrentCastEffect = null;
		}

		if(CurrentCastEffectSe != null) {
			Destroy(CurrentCastEffectSe);
			CurrentCastEffectSe = null;
		}
	}
	#endregion


	#region オブジェクトのパーツからマテリアルの取得
	/// <summary>
	/// Walks every child transform, including inactive ones, in one pass. Dictionary.Add throws on
	/// a repeated key and the dictionaries are never cleared here, so this must run once per
	/// instance.
	/// </summary>
	public void SetMaterialData()
	{
		int Count = 0;
		int CountPa = 0;
		float NowY = 0;
		PlayerMat = null;
		
		Transform[] trans = gameObject.GetComponentsInChildren<Transform>(true);
		foreach(Transform p in trans) {
			// モデルの高さ調整
			if(p.name != "Chara(Clone)") {
				// Records the highest local y among all transforms except one named Chara(Clone).
				// Local y is relative to each transform's own parent, so nested parts are compared
				// in their own frames.
				if(p.localPosition.y > NowY) NowY = p.localPosition.y;
			}

			// ユニークエフェクト
			if(p.name.HasString("UniqueEff") || p.name == "unique_tex") {
				// Unique-effect parts contribute their own material instance from the
				// ParticleSystem's renderer, or from a SpriteRenderer when there is no
				// ParticleSystem; parts with neither are skipped and take no key.
				ParticleSystem Pa = p.GetComponent<ParticleSystem>();
				SpriteRenderer Tex = null;
				if(Pa == null)
					Tex = p.GetComponent<SpriteRenderer>();

				if(Pa == null && Tex == null) continue;

					Material m;
					if(Pa == null)
						m = Tex.material;
					else
						m = Pa.GetComponent<Renderer>().material;
				
				ParticleDic.Add(CountPa,m);
				CountPa ++;
			}
			// ミニキャラ
			else if(p.GetComponent<Renderer>() != null && p.GetComponent<Renderer>().material != null) {
				// The first plain renderer's material instance becomes PlayerMat and is assigned
				// to every later renderer, so all body parts share one material and one color
				// change tints the whole model.
				if(PlayerMat == null) {
					PlayerMat = p.GetComponent<Renderer>().material;
				}
				
				p.GetComponent<Renderer>().material = PlayerMat;
				PartsDic.Add(Count,PlayerMat);
				Count ++;
			}
		}

		// Moves the pivot to half the tallest height. The root goes up by prevRotPos and the model
		// child down by the same amount, so the model stays in place on screen while
		// RotationMiniChara turns the root about that midpoint. Example: a highest part at local y
		// 1.6 gives prevRotPos 0.8, so a root at y 0 moves to 0.8 and the model at y 0 moves to
		// −0.8.
		prevRotPos = NowY / 2;
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,gameObject.transform.localPosition.y + prevRotPos,gameObject.transform.localPosition.z);
		AnimObj.transform.localPosition = new Vector3(AnimObj.transform.localPosition.x,AnimObj.transform.localPosition.y - prevRotPos,AnimObj.transform.localPosition.z);
	}
	#endregion
	
	#region ローカル座標の返却
	/// <summary>
	/// Mixes frames: x and y are the model's world position, while z is the root's local z.
	/// </summary>
	public Vector3 GetLocalPosition()
	{
		return new Vector3(UnitModel.transform.position.x,UnitModel.transform.position.y,transform.localPosition.z);
	}
	#endregion

	#region モデルの高さ調整値返却
	/// <summary>
	/// Half of the tallest part height found by SetMaterialData; zero until that runs.
	/// </summary>
	float prevRotPos;
	public float GetRotPos()
	{
		return prevRotPos;
	}
	#endregion

	#region 短絡処理
	/// <summary>
	/// Stores the root's current local y; MoveMiniChara calls it on each step when isMoveShadow is
	/// set.
	/// </summary>
	public void SetStaticPosY()
	{
		StasicPosY = transform.localPosition.y;
	}
	#endregion

	#region エフェクトの高さ調整値の返却
	/// <summary>
	/// Baseline height for effects: EffectZeroPosY when isZeroPos is set, otherwise the model's
	/// current world y. TrackEffectCoroutine reads it once, at its start.
	/// </summary>
	public float GetZeroPos()
	{
		if(isZeroPos)
			return EffectZeroPosY;
		
		return UnitModel.transform.position.y;
	}
	#endregion

	#region データ参照
	#region SE取得
	/// <summary>
	/// Hands this controller to the sound-event component on the model when it has one; otherwise
	/// nothing happens.
	/// </summary>
	public void GetSoundData()
	{
		// SEの取得
		var ctrlSeHook = AnimObj.GetComponent<Adventure.SoundEventController>();
		if (ctrlSeHook == null)
			return;

		ctrlSeHook.SetType(this);
	}
	#endregion

	#region アジリティ取得
	/// <summary>
	/// Reads agility from the unit or monster master data, keyed by the stringified master id
	/// stored for this id in the save tables. Types other than mini character and enemy get 0.
	/// </summary>
	public int GetAgi()
	{
		// アジリティ
		if(chara_type == AdventureData.LoadType.MINI_CHARA) {
			return CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].agi;
		}
		else if(chara_type == AdventureData.LoadType.ENEMY_CHARA) {
			return CacheManager.MonsterMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveEnemy[id].enemyId.ToString()].agi;
		}

		return 0;
	}
	#endregion

	/// <summary>
	/// Only mini characters have a job; the integer job_id is cast straight to Job, and every other
	/// type returns Job.None.
	/// </summary>
	public Job GetJob()
	{
		if(chara_type == AdventureData.LoadType.MINI_CHARA) {
			return (Job)CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
		}

		return Job.None;
	}

	/// <summary>
	/// trap_id from the unit master data for mini characters; every other type returns 0.
	/// </summary>
	public int GetTrapId()
	{
		if(chara_type == AdventureData.LoadType.MINI_CHARA) {
			return CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].trap_id;
		}

		return 0;
	}
	#endregion



	#region アニメーション
	#region アニメーション取得
	/// <summary>
	/// Both are looked up on the model, not on this root; either may be null.
	/// </summary>
	public void GetAnimation()
	{
		anim = AnimObj.GetComponent<Animation>();
		effectAnim = AnimObj.GetComponent<Animator>();
	}
	#endregion

	#region アニメーションのセット
	/// <summary>
	/// Registers every state already on the Animation by clip name. It must follow GetAnimation and
	/// run once, because a second call repeats names and Dictionary.Add throws.
	/// </summary>
	public void SetAnimation()
	{
		int Count = 0;
		
		foreach(AnimationState p in anim) {
			AnimDic.Add(p.name,p);
			Count ++;
		}
	}
	#endregion

	#region EffectAnimatorのセット
	/// <summary>
	/// animFlg and worldFlg are written to the Animator parameters UniqueEff_off and
	/// WorldSpaceEffect.
	/// </summary>
	public void SetAnimator(bool animFlg, bool worldFlg) {
		if(effectAnim == null)
			return;

		effectAnim.SetBool("UniqueEff_off", animFlg);
		effectAnim.SetBool("WorldSpaceEffect", worldFlg);
	}
	#endregion

	#region アニメーションの追加
	/// <summary>
	/// Adds an attack clip under the asset's own name and caches its state by anim_id. Mini
	/// characters read the shared ATK_MINICHARA table keyed by the id string; any other type reads
	/// SetEnemyAtkAnim for this enemy's master id. The AnimationClip cast throws if the loaded
	/// object is of another type.
	/// </summary>
	public void SetAddAnim(int anim_id,AdventureData.LoadType type)
	{
		string name = string.Empty;
		if(type == AdventureData.LoadType.MINI_CHARA) {
			name = Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.ATK_MINICHARA][anim_id.ToString()].name;
			anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.ATK_MINICHARA][anim_id.ToString()],name);
		}
		else {
			name = Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim[Singleton<AdventureController>.Instance.ctrlData.SaveEnemy[id].enemyId][anim_id].name;
			anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.SetEnemyAtkAnim[Singleton<AdventureController>.Instance.ctrlData.SaveEnemy[id].enemyId][anim_id],name);
		}

		AddAnimDic.Add(anim_id,anim[name]);
	}
	#endregion

	#region ジョブスキルアニメーションの追加
	/// <summary>
	/// The clip and its cache key are both the character's job_id, read from the unit master data;
	/// callers test JobAnimDic with that same job_id.
	/// </summary>
	public void SetJobAnim()
	{
		int job_id = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
		string name = Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.JOB_SKILL][job_id.ToString()].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.JOB_SKILL][job_id.ToString()],name);
		JobAnimDic.Add(job_id,anim[name]);
	}
	#endregion

	#region ストーリーアニメーションの追加
	/// <summary>
	/// Story clips come from the shared STORY table keyed by the id string.
	/// </summary>
	public void SetStoryAnim(int anim_id)
	{
		string name = Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.STORY][anim_id.ToString()].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.STORY][anim_id.ToString()],name);
		StoryAnimDic.Add(anim_id,anim[name]);
	}
	#endregion

	#region エモーションアニメーションの追加
	/// <summary>
	/// Emotion clips are looked up per mini-character master id, then by anim_id.
	/// </summary>
	public void SetEmotionAnim(int anim_id)
	{
		string name = Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId][anim_id].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.SetMiniEmotionAnim[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId][anim_id],name);
		EmotionAnimDic.Add(anim_id,anim[name]);
	}
	#endregion
	
	#region キャストインアニメーションの追加
	/// <summary>
	/// Cast-in clips come from the shared CAST_IN_MINICHARA table keyed by the id string.
	/// </summary>
	public void SetCastInAnim(int anim_id)
	{
		string name = Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.CAST_IN_MINICHARA][anim_id.ToString()].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.CAST_IN_MINICHARA][anim_id.ToString()],name);
		CastInAnimDic.Add(anim_id,anim[name]);
	}
	#endregion
	
	#region キャストループアニメーションの追加
	/// <summary>
	/// Cast-loop clips come from the shared CAST_LOOP_MINICHARA table keyed by the id string.
	/// </summary>
	public void SetCastLoopAnim(int anim_id)
	{
		string name = Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.CAST_LOOP_MINICHARA][anim_id.ToString()].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.CAST_LOOP_MINICHARA][anim_id.ToString()],name);
		CastLoopAnimDic.Add(anim_id,anim[name]);
	}
	#endregion

	#region ジョブ選択アニメーションの追加
	/// <summary>
	/// The clip is read from SetJobAnim for this character's job, but it is cached by anim_id
	/// alone.
	/// </summary>
	public void SetJobSelectAnim(int anim_id)
	{
		int job_id = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
		string name = Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[job_id][anim_id].name;
		anim.AddClip((AnimationClip)Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[job_id][anim_id],name);
		JobSelectAnimDic.Add(anim_id,anim[name]);
	}
	#endregion

	#region 分岐用のアニメーション追加
	/// <summary>
	/// Reads the branch table of CurrentSkillId, so that field must already name the skill whose
	/// branch is wanted; BranchAnimation checks both keys before calling.
	/// </summary>
	public void SetBranchAnim(int branch_id)
	{
		UnityEngine.Object Ano = Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim[CurrentSkillId][branch_id];
		anim.AddClip((AnimationClip)Ano,Ano.name);
		BranchAnimDic.Add(Ano.name,anim[Ano.name]);
	}
	#endregion
	


	#region アニメーションの再生
	/// <summary>
	/// Main entry for playing a motion. animFlg picks the kind: 0 is basic (animId is an
	/// AdventureData.AnimState looked up by its enum name), 1 attack, 2 job skill (animId ignored),
	/// 3 story, 4 emotion, 5 cast-in, 6 cast-loop and 7 job select. Kinds 1 to 7 load and cache the
	/// clip on first use. Any other animFlg leaves state unchanged, so the previous clip plays
	/// again. time is in milliseconds and is used only with isStop.
	/// </summary>
	public void SetAnimation(int animId,bool isLoop,int animFlg = 0,float time = 0f,bool isStop = false,bool isPlay = false)
	{
		// ミニキャラの停止
		if(chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) Singleton<AdventureController>.Instance.ctrlData.isStopMini = false;
		// Playing any motion clears the stop flag for this character's type. That flag lives on
		// the singleton, so this also resumes every other instance of this class of the same type
		// that was holding on it.
		if(chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy) Singleton<AdventureController>.Instance.ctrlData.isStopEnemy = false;

		// 基本モーション
		if(animFlg == 0) {
			state = AnimDic[((AdventureData.AnimState)animId).ToString()];
		}
		// 追加モーション
		else if(animFlg == 1) {
			if(!AddAnimDic.ContainsKey(((JsonData)animId).ToInt32())) {
				SetAddAnim(((JsonData)animId).ToInt32(),chara_type);
			}
			state = AddAnimDic[((JsonData)animId).ToInt32()];
		}
		// ジョブスキルモーション
		else if(animFlg == 2) {
			if(!JobAnimDic.ContainsKey(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id)) {
				SetJobAnim();
			}
			state = JobAnimDic[CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id];
		}
		// ストーリーモーション
		else if(animFlg == 3) {
			int anim_id = ((JsonData)animId).ToInt32();
			if(!StoryAnimDic.ContainsKey(anim_id)) {
				SetStoryAnim(anim_id);
			}
			state = StoryAnimDic[anim_id];
		}
		// エモーションモーション
		else if(animFlg == 4) {
			int anim_id = ((JsonData)animId).ToInt32();
			if(!EmotionAnimDic.ContainsKey(anim_id)) {
				SetEmotionAnim(anim_id);
			}
			state = EmotionAnimDic[anim_id];
		}
		// キャストインモーション
		else if(animFlg == 5) {
			int anim_id = ((JsonData)animId).ToInt32();
			if(!CastInAnimDic.ContainsKey(anim_id)) {
				SetCastInAnim(anim_id);
			}
			state = CastInAnimDic[anim_id];
		}
		// キャストループモーション
		else if(animFlg == 6) {
			int anim_id = ((JsonData)animId).ToInt32();
			if(!CastLoopAnimDic.ContainsKey(anim_id)) {
				SetCastLoopAnim(anim_id);
			}
			state = CastLoopAnimDic[anim_id];
		}
		// ジョブ選択モーション
		else if(animFlg == 7) {
			int anim_id = ((JsonData)animId).ToInt32();
			if(!JobSelectAnimDic.ContainsKey(anim_id)) {
				SetJobSelectAnim(anim_id);
			}
			state = JobSelectAnimDic[anim_id];
		}

		// Stops the loop and limit watchers and any act coroutine before the new clip starts, so
		// none of them keeps steering state. OnceAnimation is stopped further down, only on the
		// path without isStop.
		AllStopAnimation();
		state.speed = 1;

		// With isPlay the clip resumes from its current time instead of restarting, for example
		// after LimitAnimation froze it with speed 0.
		if(!isPlay) {
			state.time = 0;
			anim.Play(state.name);
		}
		else {
			anim[state.name].speed = 1;
		}

		// With isStop the clip is frozen once it passes time/1000 seconds (500 gives 0.5 s), and
		// no loop or once watcher is started.
		if(isStop) {
			StartCoroutine("LimitAnimation",(time / 1000));
			return;
		}
		StopCoroutine("LoopAnimation");
		StopCoroutine("OnceAnimation");
		if(isLoop) {
			StartCoroutine("LoopAnimation");
		}
		else {
			StartCoroutine("OnceAnimation");
		}
	}
	
	/// <summary>
	/// Keeps a clip going by replaying it whenever it stops, which also makes clips without a
	/// looping wrap mode repeat. It never ends by itself and is stopped by name through
	/// StopCoroutine("LoopAnimation").
	/// </summary>
	IEnumerator LoopAnimation()
	{
		while(true) {
			if(!anim.IsPlaying(state.name))
				anim.Play(state.name);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Waits for one pass, then freezes on the last frame with speed 0 and removes the current
	/// skill effect through DestroySkillEffect. It ends when time reaches length, or when time
	/// reads 0 on a later frame because the clip wrapped or was restarted. isFirstOnce keeps the
	/// freshly restarted clip, whose time is 0 on the first frame, from ending it at once.
	/// </summary>
	IEnumerator OnceAnimation()
	{
		bool isFirstOnce = true;
		while(true) {
			bool break_flg = anim[state.name].time >= anim[state.name].length || (anim[state.name].time == 0 && !isFirstOnce);
			if(break_flg) {
				anim[state.name].speed = 0;
				anim[state.name].time = anim[state.name].length;
				anim[state.name].time = anim[state.name].length;
				anim[state.name].time = anim[state.name].length;
				DestroySkillEffect();
				break;
			}
			isFirstOnce = false;
			yield return 0;
		}
	}
	
	/// <summary>
	/// time is in seconds here. The clip is frozen with speed 0 on the first frame its time exceeds
	/// that, so it overshoots by at most one frame.
	/// </summary>
	IEnumerator LimitAnimation(float time)
	{
		while(true) {
			if(anim[state.name].time > time) {
				anim[state.name].speed = 0;
				break;
			}
			yield return 0;
		}
	}
	#endregion



	#region アニメーション再生ストップ
	/// <summary>
	/// Pauses or resumes the current clip in place through its speed; its time is kept.
	/// </summary>
	public void StopAnimation()
	{
		state.speed = 0;
	}

	public void StopOffAnimation()
	{
		state.speed = 1;
	}
	#endregion

	/// <summary>
	/// Stops only the named loop and limit watchers and the act coroutines; fade, move and other
	/// effect coroutines keep running.
	/// </summary>
	void AllStopAnimation()
	{
		StopCoroutine("LoopAnimation");
		StopCoroutine("LimitAnimation");
		if(oldLimitActAnim != null) StopCoroutine(oldLimitActAnim);
		if(oldActAnim != null) StopCoroutine(oldActAnim);
	}

	#region 現在のアニメーション名取得
	/// <summary>
	/// Returns an empty string before any clip has been chosen.
	/// </summary>
	public string GetAnimName()
	{
		if(state == null)
			return string.Empty;

		return state.name;
	}
	#endregion
	#endregion


	#region 演出用
	#region キャラクターフェードイン
	/// <summary>
	/// Both fade handles are stopped so a fade-in and a fade-out never change alpha together; the
	/// new run's handle is kept for the next call.
	/// </summary>
	public void SetFadeIn(float time)
	{
		if(oldFadeIn != null) StopCoroutine(oldFadeIn);
		if(oldFadeOut != null) StopCoroutine(oldFadeOut);
		
		IEnumerator CharaFadeIn = FadeInMiniChara(time);
		StartCoroutine(CharaFadeIn);
		oldFadeIn = CharaFadeIn;
	}
	
	IEnumerator FadeInMiniChara(float time)
	{
		// Snapshots CtrlSet.isCharaBattle at the start; the flag is cleared at the end only if it
		// was set then.
		bool isWait = CtrlSet.isCharaBattle;
		float alpha = 0;
		time = time / 1000;
		
		// Per-step alpha change from a millisecond duration and the target frame rate. Example:
		// 500 ms at 60 fps gives 1 / 0.5 / 60 ≈ 0.0333 per step, about 30 steps. One step is taken
		// per fixed update, so the real duration follows the fixed timestep.
		alpha = (1f / time / Application.targetFrameRate);
		
		float currentAlpha = 0f;
		// Only the first PartsDic entry is set because all entries share PlayerMat.
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			// Particle materials are faded through _TintColor when the shader has it, otherwise
			// through _Color; the rgb is read from material.color.
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0));
			}
		}

		SetShadowAlpha(0f);

		while(true) {
			// While the stop flag for this character's type is set the fade holds, and no steps
			// are counted.
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			currentAlpha = currentAlpha + alpha;
			// The end test runs before applying, so the last partial step is skipped, and the
			// explicit alpha 1 after the loop completes the fade.
			if(currentAlpha >= 1f) break;
			foreach(KeyValuePair<int,Material> o in PartsDic) {
				o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha);
				break;
			}
			
			foreach(KeyValuePair<int,Material> o in ParticleDic) {
				if(o.Value.HasProperty("_TintColor")) {
					o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
				}
				else if(o.Value.HasProperty("_Color")) {
					o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
				}
			}

			SetShadowAlpha(currentAlpha);
			yield return new WaitForFixedUpdate();
		}
		
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1));
			}
		}

		SetShadowAlpha(1f);

		if(isWait) {
			CtrlSet.isCharaBattle = false;
		}
	}
	#endregion
	
	#region フェードアウト
	/// <summary>
	/// delFlg 0 hides the character and restores its materials; any other value destroys it.
	/// </summary>
	public void SetFadeOut(float time,int delFlg)
	{
		if(oldFadeIn != null) StopCoroutine(oldFadeIn);
		if(oldFadeOut != null) StopCoroutine(oldFadeOut);
		
		IEnumerator CharaFadeOut = FadeOutMiniChara(time,delFlg);
		StartCoroutine(CharaFadeOut);
		oldFadeOut = CharaFadeOut;
	}
	
	IEnumerator FadeOutMiniChara(float time,int delFlg)
	{
		// Snapshots CtrlDel.isCharaBattle; it is cleared at the end only if it was set when the
		// fade began.
		bool isWait = CtrlDel.isCharaBattle;
		float alpha = 0;
		time = time / 1000;
		
		alpha = (1f / time / Application.targetFrameRate);
		
		float currentAlpha = 1f;
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
			}
		}

		// Weapon materials fade too, but only through _Color.
		foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
			if(weapon.Value.HasProperty("_Color")) {
				weapon.Value.SetColor("_Color",new Color(weapon.Value.color.r,weapon.Value.color.g,weapon.Value.color.b,currentAlpha));
			}
		}

		SetShadowAlpha(currentAlpha);

		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			currentAlpha = currentAlpha - alpha;
			if(currentAlpha <= 0f) break;
			foreach(KeyValuePair<int,Material> o in PartsDic) {
				o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha);
				break;
			}
			
			foreach(KeyValuePair<int,Material> o in ParticleDic) {
				if(o.Value.HasProperty("_TintColor")) {
					o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
				}
				else if(o.Value.HasProperty("_Color")) {
					o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,currentAlpha));
				}
			}

			foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
				if(weapon.Value.HasProperty("_Color")) {
					weapon.Value.SetColor("_Color",new Color(weapon.Value.color.r,weapon.Value.color.g,weapon.Value.color.b,currentAlpha));
				}
			}

			SetShadowAlpha(currentAlpha);
			
			yield return new WaitForFixedUpdate();
		}
		
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,0));
			}
		}

		foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
			if(weapon.Value.HasProperty("_Color")) {
				weapon.Value.SetColor("_Color",new Color(weapon.Value.color.r,weapon.Value.color.g,weapon.Value.color.b,0));
			}
		}

		SetShadowAlpha(0f);

		if(isWait) {
			CtrlDel.isCharaBattle = false;
		}
		
		// With delFlg 0 the object is deactivated, and its materials and shadow are then set back
		// to alpha 1, so reactivating it shows it fully opaque.
		if(delFlg == 0) {
			gameObject.SetActive(false);
			
			foreach(KeyValuePair<int,Material> o in PartsDic) {
				o.Value.color = new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1);
				break;
			}
			
			foreach(KeyValuePair<int,Material> o in ParticleDic) {
				if(o.Value.HasProperty("_TintColor")) {
					o.Value.SetColor("_TintColor",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1));
				}
				else if(o.Value.HasProperty("_Color")) {
					o.Value.SetColor("_Color",new Color(o.Value.color.r,o.Value.color.g,o.Value.color.b,1));
				}
			}

			foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
				if(weapon.Value.HasProperty("_Color")) {
					weapon.Value.SetColor("_Color",new Color(weapon.Value.color.r,weapon.Value.color.g,weapon.Value.color.b,1));
				}
			}

			SetShadowAlpha(1f);
		}
		else {
			// Otherwise the shadow is destroyed and dropped from UnitShadowDic, the id is removed
			// from SetMiniChara or SetEnemy, and the whole object is destroyed. After this the id
			// no longer resolves in those tables.
			if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
				Destroy(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id]);
				Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].Remove(id);
			}

			if(chara_type == AdventureData.LoadType.MINI_CHARA) {
				Singleton<AdventureController>.Instance.ctrlData.SetMiniChara.Remove(id);
			}
			else if(chara_type == AdventureData.LoadType.ENEMY_CHARA) {
				Singleton<AdventureController>.Instance.ctrlData.SetEnemy.Remove(id);
			}
			Destroy(gameObject);
		}
	}
	#endregion
	#endregion
	
	#region 向きの反転
	/// <summary>
	/// flip −1 keeps the current direction. 0 turns the model 180° about Y with unit scale, and 1
	/// uses no rotation and mirrors with z scale −1. Other values are ignored, and only the model
	/// child changes, not the root.
	/// </summary>
	public void ChangeDir(int flip)
	{
		if(flip == -1)
			return;

		if(flip == 0) {
			UnitModel.transform.localRotation = Quaternion.Euler(new Vector3(0,-180,0));
			UnitModel.transform.localScale = Vector3.one;
		}
		else if(flip == 1) {
			UnitModel.transform.localRotation = Quaternion.identity;
			UnitModel.transform.localScale = new Vector3(1,1,-1);
		}
	}
	#endregion

	#region 移動
	/// <summary>
	/// Replaces any running move; the arguments pass through unchanged to MoveMiniChara.
	/// </summary>
	public void SetMove(Vector3 toPos,float end_time,int ease,bool isWait,int animFlg,int stance,bool loop,float stopTime,int flip,bool isMoveShadow,bool isAnimEffect,bool isWorldEffect)
	{
		if(oldMove != null) StopCoroutine(oldMove);
		
		IEnumerator moveMiniChara = MoveMiniChara(toPos,end_time,ease,isWait,animFlg,stance,loop,stopTime,flip,isMoveShadow,isAnimEffect,isWorldEffect);
		StartCoroutine(moveMiniChara);
		oldMove = moveMiniChara;
	}
	
	/// <summary>
	/// Moves the root from its start position to toPos over end_time ms, using the singleton's
	/// interpolation with the given ease code. Elapsed time accumulates Time.deltaTime while
	/// stepping on WaitForFixedUpdate, and the stop flag holds the move without counting time. At
	/// the end the position snaps to toPos, then the flip, the stance clip and the Animator flags
	/// are applied. An end_time of 0 ends on the first step with a plain snap.
	/// </summary>
	IEnumerator MoveMiniChara(Vector3 toPos,float end_time,int ease,bool isWait,int animFlg,int stance,bool loop,float stopTime,int flip,bool isMoveShadow,bool isAnimEffect,bool isWorldEffect)
	{
		bool isMove = isWait;
		Transform tr = gameObject.transform;
		end_time = end_time / 1000;
		
		// 影用
		GetPrevShadowPos();

		float time = 0f;
		Vector3 CurrentPos = tr.localPosition;
		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			// The shadow's world position is captured before each step. When isMoveShadow is
			// false, SetShadowPos then puts the shadow's y back to the captured value, so a shadow
			// carried along by the root keeps its height and follows only in x and z.
			GetPrevShadowPos();

			time += Time.deltaTime;
			if(time >= end_time) break;

			tr.localPosition = Singleton<AdventureController>.Instance.GetVecInterpolation(time,end_time,CurrentPos,toPos,ease);
			
			if(!isMoveShadow) {
				SetShadowPos();
			}
			else {
				// With isMoveShadow set, the shadow is left alone and StasicPosY tracks the root's
				// current local y.
				SetStaticPosY();
			}

			yield return new WaitForFixedUpdate();
		}
		
		tr.localPosition = new Vector3(toPos.x,toPos.y,toPos.z);

		if(!isMoveShadow) {
			SetShadowPos();
		}
		else {
			SetStaticPosY();
		}

		if(isMove) {
			CtrlMove.isMoveMiniChara = false;
		}

		ChangeDir(flip);
		// stopTime arrives as SetAnimation's time argument, which is ignored there because isStop
		// is false.
		SetAnimation(stance,loop,animFlg,stopTime,false,false);
		SetAnimator(isAnimEffect, isWorldEffect);
	}
	#endregion

	#region シェイク
	/// <summary>
	/// The base position captured by the last shake that actually ran; offsets are added to it, and
	/// it is restored at the end or on a reset call.
	/// </summary>
	Vector3 PrevPos;

	public void SetShake(float power,float time,float max_time)
	{
		IEnumerator shakeMiniChara = ShakeMiniChara(power,time,max_time);
		if(oldShake != null) StopCoroutine(oldShake);
		
		StartCoroutine(shakeMiniChara);
		oldShake = shakeMiniChara;
	}
	
	/// <summary>
	/// power 0 with time 0 is a reset that puts the root back at PrevPos. Otherwise each step adds
	/// r.Next(-5,5) × mainPower, an integer from −5 to 4 times the amplitude, equally to x and y,
	/// so the jitter runs along a diagonal. The generator is reseeded each step from a counter
	/// cycling from 10 to 10000, so every shake repeats the same sequence.
	/// </summary>
	IEnumerator ShakeMiniChara(float power,float time,float max_time)
	{
		Transform tr = gameObject.transform;

		// 初期化コード
		if(time == 0f && power == 0f) {
			tr.localPosition = PrevPos;
			yield break;
		}

		// ゴールの座標
		PrevPos = tr.localPosition;
		float mainPower = 0.01f * power;
		
		// 設定時間
		float timeCount = 0f;
		// Duration in ms becomes a step count; for example 500 ms at 60 fps is 30 steps. A value
		// of 0 means the shake runs until it is replaced.
		float maxTimeCount = (time / 1000) * Application.targetFrameRate;
		
		// 加速率
		float rate = mainPower;
		float maxPower = mainPower;
		// With max_time the amplitude starts small and grows each step by its first value until it
		// reaches power × 0.01. Example: power 10 gives a cap of 0.1, and max_time 500 at 60 fps
		// gives 0.1 / 0.5 / 60 ≈ 0.0033 per step, reaching the cap after about 30 steps. The cap
		// test runs before the add, so the last step can pass the cap by less than one increment.
		if(max_time != 0f) {
			mainPower = (mainPower / (max_time / 1000)) / Application.targetFrameRate;
			rate = mainPower;
		}
		
		int seed = 10;
		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			System.Random r = new System.Random(seed++);
			
			float shakePower = r.Next(-5,5) * mainPower;
			tr.localPosition = new Vector3(PrevPos.x + shakePower,PrevPos.y + shakePower,PrevPos.z);
			
			// The offset is applied before the end test, so the last counted step still shows a
			// jitter before PrevPos is restored after the loop.
			if(maxTimeCount != 0 && timeCount >= maxTimeCount) break;
			timeCount ++;
			
			if(seed > 10000) seed = 10;
			
			if(mainPower < maxPower) mainPower += rate;

			yield return new WaitForFixedUpdate();
		}
		
		tr.localPosition = PrevPos;
		oldShake = null;
	}
	#endregion

	#region カラー
	/// <summary>
	/// Every material is first snapped to the previous targets (PrevColor and ParticlePrevColor).
	/// An interrupted transition therefore jumps to the color it was heading for, and the new one
	/// starts from there. Both coroutines are created and both handles stored, but only one is
	/// started: CharaColor when flash is 0, CharaFlash otherwise.
	/// </summary>
	public void SetCharaColor(Color32 col,Color32 pCol,float time,float flash)
	{
		float prevR = PrevColor.r / 255f;
		float prevG = PrevColor.g / 255f;
		float prevB = PrevColor.b / 255f;
		float prevA = PrevColor.a / 255f;

		float prevParR = ParticlePrevColor.r / 255f;
		float prevParG = ParticlePrevColor.g / 255f;
		float prevParB = ParticlePrevColor.b / 255f;

		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(prevR,prevG,prevB,prevA);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(prevParR,prevParG,prevParB,prevA));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(prevParR,prevParG,prevParB,prevA));
			}
		}

		foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
			if(weapon.Value.HasProperty("_Color")) {
				weapon.Value.SetColor("_Color",new Color(prevR,prevG,prevB,prevA));
			}
		}

		IEnumerator characolor = CharaColor(col,pCol,time);
		IEnumerator charaflash = CharaFlash(col,pCol,flash);
		if(oldColor != null) StopCoroutine(oldColor);
		if(oldFlash != null) StopCoroutine(oldFlash);

		if(flash == 0f)
			StartCoroutine(characolor);
		else
			StartCoroutine(charaflash);
		
		oldColor = characolor;
		oldFlash = charaflash;
	}
	
	IEnumerator CharaColor(Color32 col,Color32 pCol,float time)
	{
		bool isWait = CtrlUI.isCharaColor;

		// 設定時間
		time = time / 1000;
		float f_r,f_g,f_b,f_pr,f_pg,f_pb,f_a,f_count;
		// Color32 channels promote to int, so a darker target gives negative deltas. Example:
		// PrevColor.r 128 to col.r 255 over 1000 ms at 60 fps is 127/255 ≈ 0.498, then ÷ 1 ÷ 60 ≈
		// 0.0083 added per step for 60 steps.
		f_r = (col.r - PrevColor.r) / 255f;
		f_g = (col.g - PrevColor.g) / 255f;
		f_b = (col.b - PrevColor.b) / 255f;
		f_pr = (pCol.r - ParticlePrevColor.r) / 255f;
		f_pg = (pCol.g - ParticlePrevColor.g) / 255f;
		f_pb = (pCol.b - ParticlePrevColor.b) / 255f;
		f_a = (col.a - PrevColor.a) / 255f;
		
		f_r = f_r / time / Application.targetFrameRate;
		f_g = f_g / time / Application.targetFrameRate;
		f_b = f_b / time / Application.targetFrameRate;
		f_pr = f_pr / time / Application.targetFrameRate;
		f_pg = f_pg / time / Application.targetFrameRate;
		f_pb = f_pb / time / Application.targetFrameRate;
		f_a = f_a / time / Application.targetFrameRate;
		
		// The step count is truncated. A time of 0 makes it 0, so the loop ends on its first pass
		// and the snap after it applies the target directly; the infinite per-step deltas are
		// never used.
		int endCount = ((int)(time * Application.targetFrameRate));
		int count = 0;
		
		// PrevColor is updated before stepping, which lets the next SetCharaColor snap straight to
		// this target.
		PrevColor = col;
		ParticlePrevColor = pCol;
		
		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			if(endCount <= count) break;

			foreach(KeyValuePair<int,Material> o in PartsDic) {
				o.Value.color = new Color(o.Value.color.r + f_r,o.Value.color.g + f_g,o.Value.color.b + f_b,o.Value.color.a + f_a);
				break;
			}
			
			foreach(KeyValuePair<int,Material> o in ParticleDic) {
				if(o.Value.HasProperty("_TintColor")) {
					o.Value.SetColor("_TintColor",new Color(o.Value.color.r + f_pr,o.Value.color.g + f_pg,o.Value.color.b + f_pb,o.Value.color.a + f_a));
				}
				else if(o.Value.HasProperty("_Color")) {
					o.Value.SetColor("_Color",new Color(o.Value.color.r + f_pr,o.Value.color.g + f_pg,o.Value.color.b + f_pb,o.Value.color.a + f_a));
				}
			}

			foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
				if(weapon.Value.HasProperty("_Color")) {
					weapon.Value.SetColor("_Color",new Color(weapon.Value.color.r + f_r,weapon.Value.color.g + f_g,weapon.Value.color.b + f_b,weapon.Value.color.a + f_a));
				}
			}

			// The shadow alpha moves by the same per-step alpha delta and is then set to the
			// target alpha at the end.
			SetShadowAddAlpha(f_a);

			count++;
			yield return new WaitForFixedUpdate();
		}
		
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = new Color(col.r/255f,col.g/255f,col.b/255f,col.a/255f);
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",new Color(pCol.r/255f,pCol.g/255f,pCol.b/255f,col.a/255f));
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",new Color(pCol.r/255f,pCol.g/255f,pCol.b/255f,col.a/255f));
			}
		}

		foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
			if(weapon.Value.HasProperty("_Color")) {
				weapon.Value.SetColor("_Color",new Color(col.r/255f,col.g/255f,col.b/255f,col.a/255f));
			}
		}

		SetShadowAlpha(col.a / 255f);

		if(isWait) {
			CtrlUI.isCharaColor = false;
		}
	}

	/// <summary>
	/// Switches between the target colors and the defaults (DefaultColor, ParticleDefaultColor)
	/// every flash ms, starting with the target after the first period. Example: 100 ms at 60 fps
	/// gives 6 steps per phase. It never finishes by itself; the next SetCharaColor stops it. It
	/// does not touch the shadow.
	/// </summary>
	IEnumerator CharaFlash(Color32 col,Color32 pCol,float flash)
	{
		flash = flash / 1000;
		
		float time = (flash) * Application.targetFrameRate;
		
		PrevColor = col;
		ParticlePrevColor = pCol;
		
		int count = 0;
		bool isActive = false;
		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			if(count >= time) {
				if(isActive) {
					float r = (DefaultColor.r / 255f);
					float g = (DefaultColor.g / 255f);
					float b = (DefaultColor.b / 255f);
					float pr = (ParticleDefaultColor.r / 255f);
					float pg = (ParticleDefaultColor.g / 255f);
					float pb = (ParticleDefaultColor.b / 255f);
					float a = (DefaultColor.a / 255f);

					foreach(KeyValuePair<int,Material> o in PartsDic) {
						o.Value.color = new Color(r,g,b,a);
						break;
					}
					
					foreach(KeyValuePair<int,Material> o in ParticleDic) {
						if(o.Value.HasProperty("_TintColor")) {
							o.Value.SetColor("_TintColor",new Color(pr,pg,pb,a));
						}
						else if(o.Value.HasProperty("_Color")) {
							o.Value.SetColor("_Color",new Color(pr,pg,pb,a));
						}
					}

					foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
						if(weapon.Value.HasProperty("_Color")) {
							weapon.Value.SetColor("_Color",new Color(r,g,b,a));
						}
					}

					isActive = false;
				}
				else {
					float r = (col.r / 255f);
					float g = (col.g / 255f);
					float b = (col.b / 255f);
					float pr = (pCol.r / 255f);
					float pg = (pCol.g / 255f);
					float pb = (pCol.b / 255f);
					float a = (col.a / 255f);
					
					foreach(KeyValuePair<int,Material> o in PartsDic) {
						o.Value.color = new Color(r,g,b,a);
						break;
					}
					
					foreach(KeyValuePair<int,Material> o in ParticleDic) {
						if(o.Value.HasProperty("_TintColor")) {
							o.Value.SetColor("_TintColor",new Color(pr,pg,pb,a));
						}
						else if(o.Value.HasProperty("_Color")) {
							o.Value.SetColor("_Color",new Color(pr,pg,pb,a));
						}
					}

					foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
						if(weapon.Value.HasProperty("_Color")) {
							weapon.Value.SetColor("_Color",new Color(r,g,b,a));
						}
					}

					isActive = true;
				}

				// After a switch the loop continues without yielding; the reset count is then
				// below the threshold, so the next pass counts and yields normally.
				count = 0;
				continue;
			}
			
			count++;
			
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion

	#region スケール
	/// <summary>
	/// x and y are percentages of the current scale, so 100 keeps it; z is kept.
	/// </summary>
	public void SetScale(float x,float y,int ease,float time)
	{
		IEnumerator scaleMiniChara = ScaleMiniChara(x,y,ease,time);
		if(oldScale != null) StopCoroutine(oldScale);
		
		StartCoroutine(scaleMiniChara);
		oldScale = scaleMiniChara;
	}
	
	IEnumerator ScaleMiniChara(float x,float y,int ease,float end_time)
	{
		bool isScale = CtrlMove.isScaleChara;
		Transform tr = gameObject.transform;
		// The target comes from the scale when the coroutine starts, so a replaced scale compounds
		// from wherever the previous one stopped. Example: scale 2 with x 50 ends at 1, and a
		// second call with 50 then ends at 0.5.
		Vector3 Scale = new Vector3(tr.localScale.x * (x / 100),tr.localScale.y * (y / 100),tr.localScale.z);
		end_time = end_time / 1000;
		
		float time = 0f;
		Vector3 CurrentScl = tr.localScale;
		while(true) {
			while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
				yield return new WaitForFixedUpdate();
			}

			time += Time.deltaTime;
			if(time >= end_time) break;

			tr.localScale = Singleton<AdventureController>.Instance.GetVecInterpolation(time,end_time,CurrentScl,Scale,ease);
			yield return new WaitForFixedUpdate();
		}
		
		tr.localScale = Scale;

		if(isScale) {
			CtrlMove.isScaleChara = false;
		}
	}
	#endregion
	
	#region 回転
	public void SetRotation(float speed,int ease,float time,bool isLoop)
	{
		IEnumerator rotationAux = RotationMiniChara(speed,ease,time,isLoop);
		if(oldRot != null) StopCoroutine(oldRot);
		
		StartCoroutine(rotationAux);
		oldRot = rotationAux;
	}
	
	/// <summary>
	/// Rotates the root about Z. With end_time 0 and no loop, the Z angle is set to speed directly
	/// and isRotChara is cleared whatever its earlier value. Otherwise speed is degrees per step
	/// and ease shapes it: 0 constant, 1 slowing toward 0, 2 growing from 0, and any other code
	/// growing toward twice speed. Example: speed 6 over 1000 ms at 60 fps gives rate 0.1; ease 0
	/// turns 360° and ease 1 turns 6 + 5.9 + … + 0.1 = 183°.
	/// </summary>
	IEnumerator RotationMiniChara(float speed,int ease,float end_time,bool isLoop)
	{
		bool isRot = CtrlMove.isRotChara;
		Transform tr = gameObject.transform;
		
		if(end_time == 0 && !isLoop) {
			GetPrevShadowPos();
			tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,speed);
			SetShadowRot(speed);
			CtrlMove.isRotChara = false;
			yield break;
		}
		
		end_time = end_time / 1000;
		
		float varS = speed;
		float endCount = (end_time * Application.targetFrameRate);
		int count = 0;
		float rate = 1;
		
		if(end_time != 0) {
			rate = (speed / end_time) / Application.targetFrameRate;
		}
		else {
			rate = 0;
		}
		
		if(ease == 1) {
			rate = rate * -1;
		}
		else if(ease == 2) {
			varS = 0;
		}
		else if(ease == 0) {
			rate = 0;
		}
		
		if(!isLoop) {
			while(end_time != 0) {
				while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
					yield return new WaitForFixedUpdate();
				}

				if(endCount <= count) break;
				
				// SetShadowRotAdd turns the shadow by the same step and puts it back at the
				// position captured here, so it spins in place.
				GetPrevShadowPos();
				tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,tr.localEulerAngles.z + varS);
				SetShadowRotAdd(varS);
				varS = varS + rate;
				
				count ++;
				yield return new WaitForFixedUpdate();
			}
		}
		else {
			// The looping branch has no exit and runs until SetRotation replaces it, so only the
			// non-looping paths clear isRotChara. With isLoop and end_time 0 the rate is 0, so the
			// step stays constant, and it is zero with ease 2.
			while(true) {
				while((chara_type == AdventureData.LoadType.MINI_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopMini) || (chara_type == AdventureData.LoadType.ENEMY_CHARA && Singleton<AdventureController>.Instance.ctrlData.isStopEnemy)) {
					yield return new WaitForFixedUpdate();
				}
				
				GetPrevShadowPos();
				tr.localEulerAngles = new Vector3(tr.localEulerAngles.x,tr.localEulerAngles.y,tr.localEulerAngles.z + varS);
				SetShadowRotAdd(varS);
				varS = varS + rate;
				
				yield return new WaitForFixedUpdate();
			}
		}

		if(isRot) {
			CtrlMove.isRotChara = false;
		}
	}
	#endregion

	#region アニメーション
	/// <summary>
	/// Plays the two-phase sequence described by actData, which must be filled first. Clip watchers
	/// and any previous act are stopped before it starts.
	/// </summary>
	public void SetActAnimation()
	{
		AllStopAnimation();

		IEnumerator actAnim = ActAnimation();
		StartCoroutine(actAnim);
		oldActAnim = actAnim;
	}

	/// <summary>
	/// Phase one applies effect_id as CurrentSkillId, the flip and the Animator flags, selects the
	/// clip by animFlg (codes as in SetAnimation) and spawns its effect. Once that clip stops
	/// playing, phase two removes the skill effect, repeats the same steps with the next_ fields
	/// and starts that clip from time 0. With isStop, phase two is skipped and the clip is frozen
	/// instead. A clip in a looping wrap mode never stops playing, so phase one then never ends.
	/// </summary>
	IEnumerator ActAnimation()
	{
		CurrentSkillId = actData.effect_id;

		// 向き反転
		ChangeDir(actData.flip);
		SetAnimator(actData.isAnimEffect, actData.isWorldEffect);

		// アニメの変更
		// 基本アニメーション
		if(actData.animFlg == 0) {
			state = AnimDic[((AdventureData.AnimState)actData.animId).ToString()];
		}
		// 追加アニメーション
		else if(actData.animFlg == 1) {
			if(!AddAnimDic.ContainsKey(((JsonData)actData.animId).ToInt32())) {
				SetAddAnim(((JsonData)actData.animId).ToInt32(),chara_type);
			}
			state = AddAnimDic[((JsonData)actData.animId).ToInt32()];
		}
		// ジョブスキルアニメーション
		else if(actData.animFlg == 2) {
			if(!JobAnimDic.ContainsKey(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id)) {
				SetJobAnim();
			}
			state = JobAnimDic[CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id];
		}
		// ストーリーモーション
		else if(actData.animFlg == 3) {
			int anim_id = ((JsonData)actData.animId).ToInt32();
			if(!StoryAnimDic.ContainsKey(anim_id)) {
				SetStoryAnim(anim_id);
			}
			state = StoryAnimDic[anim_id];
		}
		// エモーションモーション
		else if(actData.animFlg == 4) {
			int anim_id = ((JsonData)actData.animId).ToInt32();
			if(!EmotionAnimDic.ContainsKey(anim_id)) {
				SetEmotionAnim(anim_id);
			}
			state = EmotionAnimDic[anim_id];
		}
		// キャストインモーション
		else if(actData.animFlg == 5) {
			int anim_id = ((JsonData)actData.animId).ToInt32();
			if(!CastInAnimDic.ContainsKey(anim_id)) {
				SetCastInAnim(anim_id);
			}
			state = CastInAnimDic[anim_id];
		}
		// キャストループモーション
		else if(actData.animFlg == 6) {
			int anim_id = ((JsonData)actData.animId).ToInt32();
			if(!CastLoopAnimDic.ContainsKey(anim_id)) {
				SetCastLoopAnim(anim_id);
			}
			state = CastLoopAnimDic[anim_id];
		}
		// ジョブ選択モーション
		else if(actData.animFlg == 7) {
			int anim_id = ((JsonData)actData.animId).ToInt32();
			if(!JobSelectAnimDic.ContainsKey(anim_id)) {
				SetJobSelectAnim(anim_id);
			}
			state = JobSelectAnimDic[anim_id];
		}

		// エフェクトその他SE
		if(actData.animFlg == 2) {	// JOB
			isEffectSe = actData.is_effect_se;
			CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
			isJobSkillEffectSe = true;
			isRengerJobSkill = false;
		}
		else if(actData.animFlg == 7) {	// JSK 敵などで使用される
			int dir = 1;
			isEffectSe = actData.is_effect_se;
			Transform parent = null;

			if(chara_type == AdventureData.LoadType.MINI_CHARA) {
				parent = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].transform.GetChild(0);
				if(actData.flip == 1) dir = -1;
			}
			else {
				dir = 1;
				parent = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].transform.GetChild(0);
				if(actData.flip == 1) dir = -1;
			}

			// Rangers use trap_id as CurrentSkillId and record effect_id as CurrentTrapId. With
			// isTrapThrow the trap effect is instantiated, parked at 9999 on every axis, its
			// direct children are hidden, and it is scheduled for removal through DestroyEffect.
			// DestroySkillEffect skips it because it is also CurrentJobSkillEffect.
			if(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id == (int)Job.RANGER) {
				CurrentTrapId = 0;
				isRengerJobSkill = true;
				isJobSkillEffectSe = false;
				CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].trap_id;
				if(actData.effect_id != -1) {
					CurrentTrapId = actData.effect_id;
					if(isTrapThrow) {
						CurrentJobSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.EFFECT_TRAP][actData.effect_id.ToString()],parent,Vector3.zero,dir);
						CurrentJobSkillEffect.transform.position = new Vector3(9999,9999,9999);
						CurrentSkillEffect = CurrentJobSkillEffect;
						foreach(Transform children in CurrentJobSkillEffect.transform) {
							children.gameObject.SetActive(false);
						}
						StartCoroutine(DestroyEffect(CurrentSkillEffect));
					}
				}
			}
			else {
				isRengerJobSkill = false;
				isJobSkillEffectSe = true;
				CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
				if(actData.effect_id != -1) {
					CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[LoadObjectType.UNIQUE_EFFECT_JOB][CurrentSkillId][actData.effect_id],parent,Vector3.zero,dir);
					StartCoroutine(DestroyEffect(CurrentSkillEffect));
				}
			}
		}
		else if(actData.effect_type != -1 && actData.effect_id != -1) {	// JSK以外
			isJobSkillEffectSe = false;
			isRengerJobSkill = false;

			isEffectSe = actData.is_effect_se;

			int dir = 1;
			Transform parent = null;
			if(chara_type == AdventureData.LoadType.ENEMY_CHARA) {
				dir = 1;
				parent = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].transform.GetChild(0);
				if(actData.flip == 1) dir = -1;
			}
			else {
				parent = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].transform.GetChild(0);
				if(actData.flip == 1) dir = -1;
			}

			CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveEffect[actData.effect_type][actData.effect_id],parent,Vector3.zero,dir);
			
			// ブランチ子を隠す
			Transform[] children = CurrentSkillEffect.GetComponentsInChildren<Transform>(true);
			// GetComponentsInChildren includes the effect's own transform, so the whole effect,
			// root included, starts inactive; nothing in this method reactivates it.
			foreach(Transform childTr in children) childTr.gameObject.SetActive(false);
			
			StartCoroutine(DestroyEffect(CurrentSkillEffect));
		}
		else {
			isJobSkillEffectSe = false;
			isRengerJobSkill = false;
		}
		
		state.speed = 1;

		// actData.isPlay resumes the clip instead of restarting it, as in SetAnimation.
		if(!actData.isPlay) {
			state.time = 0;
			anim.Play(state.name);
		}
		else {
			anim[state.name].speed = 1;
		}

		// isStop freezes the clip once it passes actData.time ms and ends the sequence; the act
		// flag is cleared at the freeze only when wait is 1 and isWait is set.
		if(actData.isStop) {
			bool flg = false;
			if(actData.wait == 1 && actData.isWait) {
				flg = true;
			}
			IEnumerator actLimit = ActLimitAnimation(actData.time / 1000,flg);
			StartCoroutine(actLimit);
			oldLimitActAnim = actLimit;
			yield break;
		}

		// A castEffectId of 0 means no cast effect for phase one.
		if(actData.castEffectId != 0) SetCastEffect(false);

		// Polls once per frame until the phase-one clip finishes.
		while(anim.IsPlaying(state.name)) {
			yield return 0;
		}

		// エフェクトの削除
		DestroySkillEffect();

		// 今回のアニメーションを追加入力
		CurrentSkillId = actData.next_effect_id;

		// アニメーション切り替え
		ChangeDir(actData.next_flip);
		SetAnimator(actData.isNextAnimEffect, actData.isNextWorldEffect);

		// アニメーション終了と共にバトル終了
		if(actData.wait == 1) {
			// wait 1 reports completion after phase one, before the next clip starts, whether or
			// not isWait is set.
			CtrlChange.isActChara = false;
		}

		// 基本アニメーション
		if(actData.next_anim_flg == 0) {
			state = AnimDic[((AdventureData.AnimState)actData.next_anim_id).ToString()];
		}
		// 追加アニメーション
		else if(actData.next_anim_flg == 1) {
			if(!AddAnimDic.ContainsKey(((JsonData)actData.next_anim_id).ToInt32())) {
				SetAddAnim(((JsonData)actData.next_anim_id).ToInt32(),chara_type);
			}
			state = AddAnimDic[((JsonData)actData.next_anim_id).ToInt32()];
		}
		// ジョブスキルアニメーション
		else if(actData.next_anim_flg == 2) {
			if(!JobAnimDic.ContainsKey(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id)) {
				SetJobAnim();
			}
			state = JobAnimDic[CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id];
		}
		// ストーリーモーション
		else if(actData.next_anim_flg == 3) {
			int anim_id = ((JsonData)actData.next_anim_id).ToInt32();
			if(!StoryAnimDic.ContainsKey(anim_id)) {
				SetStoryAnim(anim_id);
			}
			state = StoryAnimDic[anim_id];
		}
		// エモーションモーション
		else if(actData.next_anim_flg == 4) {
			int anim_id = ((JsonData)actData.next_anim_id).ToInt32();
			if(!EmotionAnimDic.ContainsKey(anim_id)) {
				SetEmotionAnim(anim_id);
			}
			state = EmotionAnimDic[anim_id];
		}
		// キャストインモーション
		else if(actData.next_anim_flg == 5) {
			int anim_id = ((JsonData)actData.next_anim_id).ToInt32();
			if(!CastInAnimDic.ContainsKey(anim_id)) {
				SetCastInAnim(anim_id);
			}
			state = CastInAnimDic[anim_id];
		}
		// キャストループモーション
		else if(actData.next_anim_flg == 6) {
			int anim_id = ((JsonData)actData.next_anim_id).ToInt32();
			if(!CastLoopAnimDic.ContainsKey(anim_id)) {
				SetCastLoopAnim(anim_id);
			}
			state = CastLoopAnimDic[anim_id];
		}
		// ジョブ選択モーション
		else if(actData.next_anim_flg == 7) {
			int anim_id = ((JsonData)actData.next_anim_id).ToInt32();
			if(!JobSelectAnimDic.ContainsKey(anim_id)) {
				SetJobSelectAnim(anim_id);
			}
			state = JobSelectAnimDic[anim_id];
		}

		// A nextCastEffectId of 0 means none; otherwise SetCastEffect replaces the phase-one cast
		// effect.
		if(actData.nextCastEffectId != 0) SetCastEffect(true);

		if(actData.next_anim_flg == 2) {	// JOB
			isEffectSe = actData.is_next_effect_se;
			CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
			isJobSkillEffectSe = true;
			isRengerJobSkill = false;
		}
		else if(actData.next_anim_flg == 7) {	// JSK 敵などで使用される
			int dir = 1;
			isEffectSe = actData.is_next_effect_se;
			Transform parent = null;

			if(chara_type == AdventureData.LoadType.MINI_CHARA) {
				parent = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].transform.GetChild(0);
				if(actData.next_flip == 1) dir = -1;
			}
			else {
				dir = 1;
				parent = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].transform.GetChild(0);
				if(actData.next_flip == 1) dir = -1;
			}

			if(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id == (int)Job.RANGER) {
				CurrentTrapId = 0;
				isRengerJobSkill = true;
				isJobSkillEffectSe = false;
				CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].trap_id;
				if(actData.next_effect_id != -1) {
					CurrentTrapId = actData.next_effect_id;
					if(isTrapThrow) {
						CurrentJobSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[LoadObjectType.EFFECT_TRAP][actData.next_effect_id.ToString()],parent,Vector3.zero,dir);
						CurrentJobSkillEffect.transform.position = new Vector3(9999,9999,9999);
						CurrentSkillEffect = CurrentJobSkillEffect;
						foreach(Transform children in CurrentJobSkillEffect.transform) {
							children.gameObject.SetActive(false);
						}
						StartCoroutine(DestroyEffect(CurrentSkillEffect));
					}
				}
			}
			else {
				isRengerJobSkill = false;
				isJobSkillEffectSe = true;
				CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;
				if(actData.next_effect_id != -1) {
					CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[LoadObjectType.UNIQUE_EFFECT_JOB][CurrentSkillId][actData.next_effect_id],parent,Vector3.zero,dir);
					StartCoroutine(DestroyEffect(CurrentSkillEffect));
				}
			}
		}
		else if(actData.next_effect_type != -1 && actData.next_effect_id != -1) {	// JSK以外
			isEffectSe = actData.is_next_effect_se;
			int dir = 1;
			// The parent is the mini character entry, or the enemy entry for enemies.
			Transform parent = null;
			if(actData.next_flip == 1) dir = -1;

			if(chara_type == AdventureData.LoadType.ENEMY_CHARA) {
				dir = 1;
				parent = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].transform.GetChild(0);
				if(actData.next_flip == 1) dir = -1;
			}
			else {
				parent = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].transform.GetChild(0);
			}

			CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveEffect[actData.next_effect_type][actData.next_effect_id],parent,Vector3.zero,dir);
			StartCoroutine(DestroyEffect(CurrentSkillEffect));
			
			// ブランチ子を隠す
			Transform[] children = CurrentSkillEffect.GetComponentsInChildren<Transform>(true);
			foreach(Transform childTr in children) childTr.gameObject.SetActive(false);
		}
		else {
			isJobSkillEffectSe = false;
			isRengerJobSkill = false;
		}

		// Phase two always restarts from time 0; the next_ fields have no counterpart to isPlay or
		// isStop.
		state.time = 0;
		state.speed = 1;
		anim.Play(state.name);
		
		// isLoop keeps phase two repeating through the named LoopAnimation. wait 3 instead waits
		// for the clip to end and then clears the act flag if isWait is set. With neither, the
		// coroutine ends right after starting the clip.
		if(actData.isLoop) {
			StartCoroutine("LoopAnimation");
		}
		else if(actData.wait == 3) {
			while(anim.IsPlaying(state.name)) {
				yield return 0;
			}
			if(actData.isWait) {
				CtrlChange.isActChara = false;
			}
		}
	}

	/// <summary>
	/// Like LimitAnimation, but polled on fixed updates, and it can clear CtrlChange.isActChara
	/// when the freeze happens.
	/// </summary>
	IEnumerator ActLimitAnimation(float time,bool isWait)
	{
		while(true) {
			if(anim[state.name].time > time) {
				anim[state.name].speed = 0;
				if(isWait) {
					CtrlChange.isActChara = false;
				}
				break;
			}
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion



	#region アクションエフェクト処理
	/// <summary>
	/// The script for one ActAnimation call: fields for the first phase and next_ fields for the
	/// second. animFlg codes match SetAnimation, flip −1 keeps the direction, effect ids or types
	/// of −1 mean no effect, and cast effect ids of 0 mean none. wait 1 and wait 3 choose when
	/// CtrlChange.isActChara is cleared.
	/// </summary>
	public class ActionData
	{
		public int animFlg;
		public int animId;
		public int flip;
		public bool isPlay;
		public bool isStop;
		public float time;
		public int wait;

		public int next_anim_flg;
		public int next_anim_id;
		public int next_flip;
		public bool isLoop;
		public bool isWait;
		
		public int effect_id;
		public int effect_type;

		public int next_effect_id;
		public int next_effect_type;

		public bool is_effect_se;
		public bool is_next_effect_se;

		public int castEffectId;
		public int castEffectType;
		public bool isCastEffectLoop;
		/// <summary>
		/// The cast SE plays only when both the cue sheet and the cue name are non-empty.
		/// </summary>
		public string castEffectCueSheet;
		public string castEffectCue;

		public bool isAnimEffect;
		public bool isWorldEffect;

		public int nextCastEffectId;
		public int nextCastEffectType;
		public bool isNextCastEffectLoop;
		public string nextCastEffectCueSheet;
		public string nextCastEffectCue;

		public bool isNextAnimEffect;
		public bool isNextWorldEffect;
	}
	#endregion

	/// <summary>
	/// Drops the reference to the current skill effect. The object itself is destroyed here only
	/// when isDestroyEffect is set and it is not the parked job-skill effect.
	/// </summary>
	public void DestroySkillEffect()
	{
		if(CurrentSkillEffect != null) {
			if(CurrentSkillEffect != CurrentJobSkillEffect && isDestroyEffect) {
				Destroy(CurrentSkillEffect);
			}
			CurrentSkillEffect = null;
		}
	}

	/// <summary>
	/// Waits until the character's clip name differs from the one current at the start. It then
	/// waits for every legacy Animation and ParticleSystem collected from the effect, inactive ones
	/// included, to finish, destroys the effect and clears CurrentSkillEffect if that still points
	/// at it. Each wait ends early if the effect is destroyed elsewhere. It returns at once when
	/// isDestroyEffect is set, because DestroySkillEffect removes effects in that mode.
	/// </summary>
	public IEnumerator DestroyEffect(GameObject effect)
	{
		if(effect == null || isDestroyEffect) {
			yield break;
		}

		string animName = state.name;

		Animation[] animations = effect.GetComponentsInChildren<Animation>(true);
		ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>(true);

		// Replaying the same clip keeps the same name, so this wait continues across restarts.
		while(effect != null && state.name == animName) {
			yield return Waits.Wait;
		}

		// Legacy系を処理
		foreach(Animation anim in animations) {
			while(effect != null && anim != null && anim.isPlaying) {
				yield return Waits.Wait;
			}
		}

		// パーティクル系を処理
		foreach(ParticleSystem ps in particles) {
			while(effect != null && ps != null && ps.IsAlive()) {
				yield return Waits.Wait;
			}
		}

		// エフェクトの削除
		if(effect != null) {
			if(CurrentSkillEffect == effect) {
				CurrentSkillEffect = null;
			}
			Destroy(effect);
		}
	}

	/// <summary>
	/// Picks the first-phase or next-phase cast fields, removes the previous cast effect and its
	/// SE, and instantiates the new effect under the root's first child. The effect must carry an
	/// AdventureEffectController, which is set to loop or play once.
	/// </summary>
	public void SetCastEffect(bool isNext)
	{
		int effectType = isNext ? actData.nextCastEffectType : actData.castEffectType;
		int effectId   = isNext ? actData.nextCastEffectId : actData.castEffectId;
		bool isLoop    = isNext ? actData.isNextCastEffectLoop : actData.isCastEffectLoop;
		string cue     = isNext ? actData.nextCastEffectCue : actData.castEffectCue;
		string cueName = isNext ? actData.nextCastEffectCueSheet : actData.castEffectCueSheet;

		DestroyCurrentCastEffect();

		UnityEngine.Object castEffectObj = Singleton<AdventureController>.Instance.ctrlData.SaveEffect[effectType][effectId];

		Transform parent = transform.GetChild(0);
		GameObject newEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(castEffectObj,parent,Vector3.zero,1,true,false);
		AdventureEffectController ctrlAec = newEffect.GetComponent<AdventureEffectController>();
		if(isLoop) {
			ctrlAec.SetLoopAnimation();
		}
		else {
			ctrlAec.SetOnceAnimation();
		}

		// AnimationEventを追加
		if(effectType == LoadObjectType.EFFECT_CASTOFF) {
			newEffect.AddComponent<AnimationEventController>();
			// GetComponentInChildren checks the effect's own object first, so for an active effect
			// this is its root transform, and the loop below visits its direct children.
			Transform childTrans = newEffect.GetComponentInChildren<Transform>();

			foreach(Transform childTran in childTrans) {
				childTran.gameObject.AddComponent<AnimationEventController>();
			}
		}

		// The new SE source is stopped right after it is created and handed to an
		// AdventureSeController along with its cue data and CtrlSet.
		if(cue != string.Empty && cueName != string.Empty) {
			CriAtomSource newSource = Singleton<CriSoundManager>.Instance.PlaySeAdv3D(cueName,cue,Vector3.zero,false);
			if(newSource == null) return;
			newSource.StopSound();
			CurrentCastEffectSe = newSource.gameObject;
			AdventureSeController ctrlAsc = CurrentCastEffectSe.AddComponent<AdventureSeController>();
			ctrlAsc.Id = -1000;
			ctrlAsc.CueSheet = cueName;
			ctrlAsc.CueName = cue;
			ctrlAsc.isLoop = false;
			ctrlAsc.isWait = false;
			ctrlAsc.Time = 0f;
			ctrlAsc.CtrlSet = CtrlSet;
			ctrlAsc.Source = newSource;
			ctrlAsc.Init();
		}

		CurrentCastEffect = newEffect;
	}

	#region シャドー制御
	/// <summary>
	/// Each shadow helper does nothing unless UnitShadowDic has an entry for this type and id. This
	/// one adds to the current alpha and forces the rgb to white.
	/// </summary>
	void SetShadowAddAlpha(float alpha)
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.GetComponent<Renderer>().material.color = new Color(1,1,1,(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.GetComponent<Renderer>().material.color.a + alpha));
		}
	}
	/// <summary>
	/// Sets the shadow alpha absolutely, with rgb forced to white.
	/// </summary>
	void SetShadowAlpha(float alpha)
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.GetComponent<Renderer>().material.color = new Color(1,1,1,alpha);
		}
	}

	/// <summary>
	/// Only the shadow's y changes, to the y captured by GetPrevShadowPos; x and z keep their
	/// current values.
	/// </summary>
	public void SetShadowPos()
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position = new Vector3(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position.x,PrevShadowPos.y,Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position.z);
		}
	}

	/// <summary>
	/// Keeps its last value when no shadow exists, so each capture has to be paired with its use in
	/// the same step.
	/// </summary>
	Vector3 PrevShadowPos;
	public void GetPrevShadowPos()
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			PrevShadowPos = Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position;
		}
	}

	/// <summary>
	/// Sets the shadow's Z angle absolutely, then puts the shadow back at the captured world
	/// position.
	/// </summary>
	void SetShadowRot(float rotZ)
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles = new Vector3(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles.x,Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles.y,rotZ);
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position = PrevShadowPos;
		}
	}
	/// <summary>
	/// Adds to the shadow's Z angle, then puts the shadow back at the captured world position.
	/// </summary>
	void SetShadowRotAdd(float rotZ)
	{
		if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(chara_type) && Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type].ContainsKey(id)) {
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles = new Vector3(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles.x,Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles.y,Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.localEulerAngles.z + rotZ);
			Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[chara_type][id].transform.position = PrevShadowPos;
		}
	}
	#endregion


	#region AnimationEvent
	/// <summary>
	/// Applies one color to body, particle and weapon materials at once without touching PrevColor,
	/// so the next SetCharaColor first snaps back to its previous target.
	/// </summary>
	public void SetAnimaEventColor(Color col)
	{
		foreach(KeyValuePair<int,Material> o in PartsDic) {
			o.Value.color = col;
			break;
		}
		
		foreach(KeyValuePair<int,Material> o in ParticleDic) {
			if(o.Value.HasProperty("_TintColor")) {
				o.Value.SetColor("_TintColor",col);
			}
			else if(o.Value.HasProperty("_Color")) {
				o.Value.SetColor("_Color",col);
			}
		}

		foreach(KeyValuePair<int,Material> weapon in WeaponDic) {
			if(weapon.Value.HasProperty("_Color")) {
				weapon.Value.SetColor("_Color",col);
			}
		}
	}
	#endregion

	#region ランダムエフェクト
	/// <summary>
	/// Number of yields the queue coroutines wait for an entry before giving up.
	/// </summary>
	const int MAX_EFFECT_WAIT_TIME = 90;

	/// <summary>
	/// Coordinates travel as hundredths in a short: 1.234 becomes 123 and is applied as 1.23,
	/// truncated toward zero, and only values within about ±327 units fit. angle is added as an
	/// extra Z rotation on top of the effect's current local rotation.
	/// </summary>
	public void SetRandomEffectShot(GameObject effect,float x,float y,int angle)
	{
		randomEffects.Enqueue(effect);
		StartCoroutine(SetRandomEffectShotCoroutine((short)(x * 100f),(short)(y * 100f),angle));
	}

	protected IEnumerator SetRandomEffectShotCoroutine(short x,short y,int angle)
	{
		int time = 0;
		
		// The effect is enqueued before StartCoroutine runs this body, so the queue is normally
		// non-empty on the first pass. If another coroutine emptied it, the wait gives up after 92
		// yields, because 90 < time++ first holds when time is 91.
		while(randomEffects.Count <= 0) {
			yield return Waits.Wait;
			if(MAX_EFFECT_WAIT_TIME < time++) yield break;
		}
		
		GameObject effect = randomEffects.Dequeue();
		if(effect == null) yield break;
		
		Vector3 position = effect.transform.localPosition;
		position.x = x * 0.01f;
		position.y = y * 0.01f;
		
		effect.transform.localPosition = position;
		effect.transform.localRotation = effect.transform.localRotation * Quaternion.Euler(0f,0f,angle);
	}

	/// <summary>
	/// Same hundredths packing as SetRandomEffectShot, but only the local position is set.
	/// </summary>
	public void SetRandomEffectPosition(GameObject effect,float x,float y)
	{
		randomEffects.Enqueue(effect);
		StartCoroutine(SetRandomEffectPositionCoroutine((short)(x * 100f),(short)(y * 100f)));
	}

	protected IEnumerator SetRandomEffectPositionCoroutine(short x,short y)
	{
		int time = 0;
		
		while(randomEffects.Count <= 0) {
			yield return Waits.Wait;
			if(MAX_EFFECT_WAIT_TIME < time++) yield break;
		}
		
		GameObject effect = randomEffects.Dequeue();
		if(effect == null) yield break;
		
		Vector3 position = effect.transform.localPosition;
		position.x = x * 0.01f;
		position.y = y * 0.01f;
		
		effect.transform.localPosition = position;
	}
	#endregion

	#region 分岐アニメーション
	/// <summary>
	/// Does nothing unless SetBranchAnim has this branch under CurrentSkillId. Otherwise it clears
	/// the current skill effect through CtrlAnimEvent, switches state to the branch clip and plays
	/// it from 0. Watchers still running follow the new state.
	/// </summary>
	public void BranchAnimation(int branch_id)
	{
		if(!Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim.ContainsKey(CurrentSkillId) ||
		   !Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim[CurrentSkillId].ContainsKey(branch_id)) {
			return;
		}

		CtrlAnimEvent.ClearEffect(CurrentSkillEffect);
		
		string AnimName = Singleton<AdventureController>.Instance.ctrlData.SetBranchAnim[CurrentSkillId][branch_id].name;
		if(!BranchAnimDic.ContainsKey(AnimName)) {
			SetBranchAnim(branch_id);
		}

		state = BranchAnimDic[AnimName];
		anim[state.name].time = 0;
		anim[state.name].speed = 1;
		anim.Play(state.name);
	}
	#endregion

	#region レンジャー罠のSE再生
	/// <summary>
	/// Plays clip 4 from this job's SetJobAnim table once, left frozen on its last frame by
	/// OnceAnimation, then switches to Idle and loops it. It exits at once if the job has no such
	/// clip. The final yield waits on LoopAnimation, which never ends, so this coroutine ends only
	/// when that watcher is stopped.
	/// </summary>
	public IEnumerator RangerTrapStartUpAnimation()
	{
		int jobId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[id].miniCharaId.ToString()].job_id;

		if(!Singleton<AdventureController>.Instance.ctrlData.SetJobAnim.ContainsKey(jobId) ||
		   !Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[jobId].ContainsKey(4)) {
			yield break;
		}

		string animName = Singleton<AdventureController>.Instance.ctrlData.SetJobAnim[jobId][4].name;

		int animId = 4;
		if(!JobSelectAnimDic.ContainsKey(animId)) {
			SetJobSelectAnim(animId);
		}
		AllStopAnimation();

		state = JobSelectAnimDic[animId];
		anim[state.name].time = 0;
		anim[state.name].speed = 1;
		anim.Play(state.name);

		// OnceAnimation is started by name, so AllStopAnimation does not stop it, but the
		// StopCoroutine("OnceAnimation") in SetAnimation does.
		yield return StartCoroutine("OnceAnimation");

		state = AnimDic[AdventureData.AnimState.Idle.ToString()];
		AllStopAnimation();
		anim[state.name].time = 0;
		anim[state.name].speed = 1;
		anim.Play(state.name);

		yield return StartCoroutine("LoopAnimation");
	}
	#endregion

	#region 指定したエフェクトを指定したトランスフォームに追従させる
	/// <summary>
	/// target must carry an AdventureMiniCharaController; the effect follows that controller's
	/// model. The effect's world z is set to origin.z once here, and origin's x and y are packed as
	/// hundredths like in the random-effect helpers.
	/// </summary>
	public void TrackEffect(GameObject effect,Transform target,Vector3 origin,bool isSyncX)
	{
		trackEffects.Enqueue(effect);
		effect.transform.position = new Vector3(effect.transform.position.x,effect.transform.position.y,origin.z);
		
		short x = (short)(origin.x * 100f);
		short y = (short)(origin.y * 100f);
		
		StartCoroutine(TrackEffectCoroutine(target.GetComponent<AdventureMiniCharaController>().UnitModel.transform,x,y,isSyncX));
	}

	protected IEnumerator TrackEffectCoroutine(Transform target,short x,short y,bool isSyncX)
	{
		int time = 0;
		while(trackEffects.Count <= 0) {
			yield return new WaitForFixedUpdate();
			if(MAX_EFFECT_WAIT_TIME < time++) yield break;
		}
		
		GameObject effect = trackEffects.Dequeue();
		if(effect == null) yield break;

		// The z offset is the effect's local z at start, added to the target's world z on every
		// step.
		Vector3 origin = new Vector3(x / 100f,y / 100f,effect.transform.localPosition.z);
		// Taken once from this controller, not from the target, and applied to y only when isSyncX
		// is set.
		float FixingPos = GetZeroPos();

		// Follows on every fixed update until either the effect or the target is destroyed.
		while(effect != null && target != null) {
			Vector3 nextPosition = target.position;
			nextPosition += origin;

			if(isSyncX) nextPosition.y = FixingPos;
			
			effect.transform.position = nextPosition;
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion

	#region 分岐用の弾道
	public void ResetBrancFireballObj()
	{
		BranchFireballList.Clear();
	}
	public void SetBrancFireballObj(FireballMovement fireball)
	{
		BranchFireballList.Add(fireball);
	}
	/// <summary>
	/// Forwards the branch id to each registered fireball, skipping entries that compare equal to
	/// null, such as destroyed ones.
	/// </summary>
	public void PlayBranchFireball(int branchID)
	{
		for(int i = 0; i < BranchFireballList.Count; i++) {
			if(BranchFireballList[i] == null) continue;
			BranchFireballList[i].BranchAnimation(branchID);
		}
	}
	#endregion
}
