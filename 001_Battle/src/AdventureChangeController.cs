/*
 * Interprets bracketed scenario commands for the adventure scene, acting on portraits, mini
 * characters, enemies, backgrounds and BGM. Parameters are read as ",name=value" pairs from the
 * shared ctrlData.ScenarioText through the shared cursor ctrlData.ScenarioConut on the
 * AdventureController singleton. Every command method steps the cursor back one and scans until
 * ']' or the end of the text, leaving the cursor on that ']'; values are read by GetInt, GetStr
 * and GetFloat on the same singleton. Background and BGM changes can cross-fade in coroutines and
 * then promote the new object to current. ActionMiniChara and ChanegeBg do not finish until
 * isActChara or isChangeBg is cleared, and ChangeBgAnim raises ctrlData.isWait while its sequence
 * plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Adventure;

/// <summary>
/// The cursor and scenario text live in AdventureController's ctrlData, not here, so the position
/// each method leaves behind is what the next reader of ctrlData sees.
/// </summary>
public class AdventureChangeController : MonoBehaviourCustom {

	/// <summary>
	/// ActionMiniChara keeps yielding while this is true and copies it into actData.isWait. Within
	/// this class it is only ever set to false (when wait is 0 or omitted), so raising and clearing
	/// it is left to other code that holds this controller; it can be reached through the
	/// CtrlChange reference that ActionMiniChara stores on the unit.
	/// </summary>
	public bool isActChara = false;
	/// <summary>
	/// Set only when a background command carries wait=1. ChanegeBg yields until it drops, which
	/// happens when the swap finishes, either immediately or at the end of FadeBg.
	/// </summary>
	public bool isChangeBg = false;
	/// <summary>
	/// Materials of the outgoing background, keyed 0..n-1 in the depth-first order SetMaterialData
	/// visits them; FadeBg drives their alpha from 1 down to 0.
	/// </summary>
	private Dictionary<int, Material> OldBgDic = new Dictionary<int, Material>();
	/// <summary>
	/// Materials of the incoming background, filled the same way and faded from 0 up to 1 in step
	/// with OldBgDic.
	/// </summary>
	private Dictionary<int, Material> NewBgDic = new Dictionary<int, Material>();

	/// <summary>
	/// The last fade coroutine started by ChanegeBg, kept so a following background command can
	/// stop it. It is not reset when the fade ends; by then FadeBg has set NewBgList[1] to null, so
	/// the follow-up Destroy in ChanegeBg is skipped.
	/// </summary>
	private System.Collections.IEnumerator oldBgChange;

	/// <summary>
	/// Running key for the material dictionaries, shared by SetMaterialData and its recursion
	/// ReflexiveMaterial; SetMaterialData resets it to 0 so each dictionary starts at key 0.
	/// </summary>
	private int count = 0;

	/// <summary>
	/// Applies a portrait command to the character slot given by id: name, facing, expression and a
	/// feeling effect, each optional. Parameters it does not recognise are skipped. Every value
	/// starts at a sentinel (-1, an empty name, false "given" flags) so the code below can tell an
	/// omitted parameter from an explicit one; an omitted id targets slot 0.
	/// </summary>
	public void ChangeCharaImage()
	{
		// Steps the shared cursor back one so the scan starts on the character just before the
		// current position; if that is the ',' opening the first parameter, it is handled by the
		// same branch as every later one.
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;

		// Feeling position defaults to 0 and scale to 1; the bPos/bScl flags record which of the
		// four were actually given, so an existing effect can keep the others.
		int iNum = 0;
		string sName = string.Empty;
		int iExpression = -1;
		int iDir = -1;
		int iFeeling = -1;
		int iFeelingDir = -1;
		bool bPosX = false;
		bool bPosY = false;
		bool bSclX = false;
		bool bSclY = false;
		float iPosX = 0;
		float iPosY = 0;
		float iSclX = 1.0f;
		float iSclY = 1.0f;

		// Characters other than ',' are stepped over one at a time, which is how the value of an
		// unrecognised parameter is skipped.
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {

			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				// Leaves the cursor on the ']' that closes the command.
				break;
			}

			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {

				//パラメータ名を取得
				string param = string.Empty;
				// Moves past the ',' so the name starts at its first character.
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				// Collects the name up to '=', so the cursor sits on '=' when GetInt, GetStr or
				// GetFloat is called; a name with no '=' runs this scan to the end of the text.
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {

					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}

					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}

				//パラメータ判定
				switch(param) {
				case "id":
					iNum = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "name":
					sName = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "expression":
					iExpression = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "flip":
					iDir = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "feeling_id":
					iFeeling = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "feeling_flip":
					iFeelingDir = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "feeling_pos_x":
					iPosX = Singleton<AdventureController>.Instance.GetFloat();
					bPosX = true;
					break;
				case "feeling_pos_y":
					iPosY = Singleton<AdventureController>.Instance.GetFloat();
					bPosY = true;
					break;
				case "feeling_scl_x":
					iSclX = Singleton<AdventureController>.Instance.GetFloat();
					bSclX = true;
					break;
				case "feeling_scl_y":
					iSclY = Singleton<AdventureController>.Instance.GetFloat();
					bSclY = true;
					break;
				default:
					break;
				}
			}

			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		// An empty name means the parameter was absent, so the stored name is left as it was.
		if(sName != string.Empty) {
			//名前
			Singleton<AdventureController>.Instance.ctrlData.SaveChara[iNum].name = sName;
		}
		// flip=-1 counts as omitted; any other value is stored in SaveChara first, then ChangeDir,
		// which takes no argument, is called on the slot's AdventureImageCharaController.
		if(iDir != -1) {
			//向き
			Singleton<AdventureController>.Instance.ctrlData.SaveChara[iNum].dir = iDir;
			Singleton<AdventureController>.Instance.ctrlData.SetChara[iNum].GetComponent<AdventureImageCharaController>().ChangeDir();
		}
		// The emotion is built from the slot's stored charaId and skin_id, so it follows the
		// character and skin already saved for that slot.
		if(iExpression != -1) {
			//表情
			Singleton<AdventureController>.Instance.ctrlInstance.InstanceEmotion(iNum, Singleton<AdventureController>.Instance.ctrlData.SaveChara[iNum].charaId, iExpression, Singleton<AdventureController>.Instance.ctrlData.SaveChara[iNum].skin_id);
		}
		// feeling_id picks one of three cases: omitted (-1) adjusts an existing effect in the else
		// branch, 0 removes the current effect, and any other id replaces it with a newly made
		// one.
		if(iFeeling != -1) {
			//エフェクト
			if(Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.ContainsKey(iNum)) {
				// An effect already in the slot is destroyed and its key removed before a new one
				// is added; Dictionary.Add would throw on a key that is still present.
				Destroy(Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect[iNum]);
				Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.Remove(iNum);
			}
			if(iFeeling != 0) {
				// The new effect is parented to the portrait's CharaImage transform with the
				// requested flip, position and scale. Position falls back to 0 and scale to 1 when
				// not given.
				Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.Add(iNum, Singleton<AdventureController>.Instance.ctrlInstance.InstanceFeelingEffect(iFeeling, Singleton<AdventureController>.Instance.ctrlData.SetChara[iNum].GetComponent<AdventureImageCharaController>().CharaImage.transform, iFeelingDir, iPosX, iPosY, iSclX, iSclY));
			}
		}else if(Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect.ContainsKey(iNum) && iFeeling == -1) {
			// With no feeling_id, the existing effect is only moved, rescaled or flipped; if the
			// slot has no effect, nothing happens.
			RectTransform rTrans = Singleton<AdventureController>.Instance.ctrlData.SetFeelingEffect[iNum].GetComponent<RectTransform>();

			// Each of the four values not given in this command is taken from the effect's current
			// transform, so one command can change a single axis.
			if(!bPosX) { iPosX = rTrans.localPosition.x;} 
			if(!bPosY) { iPosY = rTrans.localPosition.y; }
			if(!bSclX) { iSclX = rTrans.localScale.x; }
			if(!bSclY) { iSclY = rTrans.localScale.y; }

			rTrans.localPosition = new Vector3(iPosX, iPosY, 0);
			// feeling_flip changes only the sign of the x scale: 0 makes it positive and any other
			// given value makes it negative. For example, a current x scale of 0.8 with
			// feeling_flip=1 becomes -0.8, and a current -0.8 with feeling_flip=0 becomes 0.8.
			if(iFeelingDir != -1) {
				iSclX = iFeelingDir == 0 ? Mathf.Abs(iSclX) : -Mathf.Abs(iSclX);
			}
			rTrans.localScale = new Vector3(iSclX, iSclY, 1);
		}
	}

	/// <summary>
	/// Applies an animation command to one mini character (type MINI_CHARA) or, for any other type,
	/// to one enemy. It then sets up whichever job skill, trap or plain effect goes with the
	/// animation, followed by cast effect, shadow, weapon, facing and animator settings.
	/// </summary>
	public void ChangeMiniChara(AdventureData.LoadType type)
	{
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;

		// Defaults mean "not given": -1 leaves flip, shadow, effect and weapon untouched below,
		// cast_effect_id 0 skips the cast effect, loop stays on unless loop=0, and animation
		// effects stay on unless anim_effect_flg=1.
		int iNum = 0;
		int iAnimFlg = 0;
		int iStance = 0;
		bool bLoop = true;
		float fTime = 0;
		bool bPlayFlg = false;
		bool bStopFlg = false;
		int iFlip = -1;
		int iShadow = -1;
		int iEffectType = -1;
		int iEffectId = -1;
		bool isEffectSe = false;
		int iCastEffectId = 0;
		int iCastEffectType = -1;
		string sCastEffectCueSheet = string.Empty;
		string sCastEffectCue = string.Empty;
		bool isCastEffectLoop = false;
		bool isAnimEffect = true;
		bool isWorldEffect = false;
		int iWeapon = -1;

		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iNum = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "anim_flg":
					iAnimFlg = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "stance":
					iStance = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "loop":
					int iLoop = Singleton<AdventureController>.Instance.GetInt();
					// Only an explicit 0 turns looping off; any other value keeps it on.
					if(iLoop == 0) {bLoop = false;}
					break;
				case "time":
					fTime = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "flip":
					iFlip = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "play_flg":
					int iPlay = Singleton<AdventureController>.Instance.GetInt();
					// play_flg and stop_flg are set only by a value of exactly 1.
					if(iPlay == 1) { bPlayFlg = true; }
					break;
				case "stop_flg":
					int iStop = Singleton<AdventureController>.Instance.GetInt();
					if(iStop == 1) { bStopFlg = true; }
					break;
				case "shadow_flg":
					iShadow = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "effect_id":
					iEffectId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "is_effect_se":
					isEffectSe = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "cast_effect_id":
					iCastEffectId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "cast_effect_type":
					iCastEffectType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "cast_effect_cue_sheet":
					sCastEffectCueSheet = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "cast_effect_cue":
					sCastEffectCue = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "cast_effect_loop":
					isCastEffectLoop = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "anim_effect_flg":
					// This flag is inverted: anim_effect_flg=1 turns the animation effect off, and
					// any other value keeps it on.
					isAnimEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? false : true;
					break;
				case "world_effect_flg":
					isWorldEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "weapon_id":
					iWeapon = Singleton<AdventureController>.Instance.GetInt();
					break;
				default:
					break;
				}
			}

			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		AdventureMiniCharaController ctrlAnim = null;
		int iCheckType = 0;
		// iCheckType selects the row of SaveEffect used for a plain effect below: 0 for mini
		// characters, 1 for enemies.
		if(type == AdventureData.LoadType.MINI_CHARA) {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[iNum].GetComponent<AdventureMiniCharaController>();
			iCheckType = 0;
		} else {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[iNum].GetComponent<AdventureMiniCharaController>();
			iCheckType = 1;
		}
		// The new animation is set and any skill effect left from the previous one is destroyed
		// before a new effect is created below.
		ctrlAnim.SetAnimation(iStance, bLoop, iAnimFlg, fTime, bStopFlg, bPlayFlg);
		ctrlAnim.DestroySkillEffect();

		//ジョブスキルアニメだったらスキルid代用
		if(iAnimFlg == 2) {
			// anim_flg 2 is a job skill animation. The unit's job_id from UnitMasterData, found
			// through SaveMiniChara[iNum].miniCharaId, stands in as the skill id, and no effect
			// object is made here.
			ctrlAnim.isEffectSe = isEffectSe;
			ctrlAnim.CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[iNum].miniCharaId.ToString()].job_id;
			ctrlAnim.isJobSkillEffectSe = true;
			ctrlAnim.isRengerJobSkill = false;

		}
		//トラップスキルアニメだったらトラップid代用
		else if(iAnimFlg == 7) {
			// For anim_flg 7, effects are parented to the first child of the unit's object, found
			// by ctrlAnim.id and ctrlAnim.chara_type rather than by the command's type, and
			// mirrored with dir -1 when flip=1, otherwise 1.
			int iDir = 1;
			ctrlAnim.isEffectSe = isEffectSe;

			Transform trans = null;
			if(ctrlAnim.chara_type == AdventureData.LoadType.MINI_CHARA) {
				trans = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[ctrlAnim.id].transform.GetChild(0);
				if(iFlip == 1) {
					iDir = -1;
				}
			} else {
				iDir = 1;
				trans = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[ctrlAnim.id].transform.GetChild(0);
				if(iFlip == 1) {
					iDir = -1;
				}
			}
			//罠スキル
			if(CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[iNum].miniCharaId.ToString()].job_id == 8) {
				// For job_id 8, the unit's trap_id is used as the skill id, and CurrentTrapId
				// takes effect_id, or 0 when none is given.
				ctrlAnim.isRengerJobSkill = true;
				ctrlAnim.isJobSkillEffectSe = false;
				ctrlAnim.CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[iNum].miniCharaId.ToString()].trap_id;				
				ctrlAnim.CurrentTrapId = 0;
				if(iEffectId != -1) {
					ctrlAnim.CurrentTrapId = iEffectId;
					// A thrown trap gets its effect from AllLoadObjDic under TRAP_EFFECT, keyed by
					// the effect id as a string, and it is stored as both the job skill effect and
					// the current skill effect. Its position is then overwritten and only its
					// direct children are deactivated, because foreach over a Transform does not
					// recurse.
					if(ctrlAnim.isTrapThrow) {
						ctrlAnim.CurrentJobSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.AllLoadObjDic[(int)AdventureData.LoadType.TRAP_EFFECT][iEffectId.ToString()], trans, Vector3.zero, iDir);
						ctrlAnim.CurrentJobSkillEffect.transform.position = new Vector3(9999,9999,9999);
						ctrlAnim.CurrentSkillEffect = ctrlAnim.CurrentJobSkillEffect;
						foreach(Transform tn in ctrlAnim.CurrentJobSkillEffect.transform) {
							tn.gameObject.SetActive(false);
						}
						// DestroyEffect belongs to the mini character but is started on this
						// component, so the coroutine stops if this object is disabled or
						// destroyed, regardless of the mini character.
						StartCoroutine(ctrlAnim.DestroyEffect(ctrlAnim.CurrentSkillEffect));
					}
				}
			}
			//その他ジョブ
			else {
				// Any other job keeps job_id as the skill id and, when effect_id is given, takes
				// the effect from SaveUniqEffect[7], indexed by job id and then effect id.
				ctrlAnim.isRengerJobSkill = false;
				ctrlAnim.isJobSkillEffectSe = true;
				ctrlAnim.CurrentSkillId = CacheManager.UnitMasterData[Singleton<AdventureController>.Instance.ctrlData.SaveMiniChara[iNum].miniCharaId.ToString()].job_id;
				if(iEffectId != -1) {
					ctrlAnim.CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveUniqEffect[7][ctrlAnim.CurrentSkillId][iEffectId], trans, Vector3.zero, iDir);
					StartCoroutine(ctrlAnim.DestroyEffect(ctrlAnim.CurrentSkillEffect));
				}
			}
		}
		//エフェクトid設定されてたらインスタンス
		else if(iEffectId != -1) {
			// Plain effect: effect_id itself becomes CurrentSkillId, and the prefab comes from
			// SaveEffect[iCheckType][effect_id].
			ctrlAnim.isJobSkillEffectSe = false;
			ctrlAnim.isRengerJobSkill = false;
			int iDir = 1;
			ctrlAnim.isEffectSe = isEffectSe;
			Transform trans = null;
			if(ctrlAnim.chara_type == AdventureData.LoadType.MINI_CHARA) {
				trans = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[ctrlAnim.id].transform.GetChild(0);
				if(iFlip == 1) {
					iDir = -1;
				}
			} else {
				iDir = 1;
				trans = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[ctrlAnim.id].transform.GetChild(0);
				if(iFlip == 1) {
					iDir = -1;
				}
			}
			ctrlAnim.CurrentSkillId = iEffectId;
			ctrlAnim.CurrentSkillEffect = Singleton<AdventureController>.Instance.ctrlInstance.InstanceEffect(Singleton<AdventureController>.Instance.ctrlData.SaveEffect[iCheckType][iEffectId], trans, Vector3.zero, iDir);
			
			StartCoroutine(ctrlAnim.DestroyEffect(ctrlAnim.CurrentSkillEffect));
			// GetComponentsInChildren with true includes inactive objects and the effect's own
			// transform, so the whole effect, root included, is switched off right after it is
			// made.
			Transform[] allChildren = ctrlAnim.CurrentSkillEffect.GetComponentsInChildren<Transform>(true);
			foreach (Transform child in allChildren)
			{
				child.gameObject.SetActive(false);
			}
		}
		else {
			// With neither a skill animation nor an effect id, both skill-effect sound flags are
			// cleared so nothing from a previous command carries over.
			ctrlAnim.isJobSkillEffectSe = false;
			ctrlAnim.isRengerJobSkill = false;
		}

		// The cast effect is set up only when cast_effect_id is non-zero: its values are written
		// into actData and then SetCastEffect(false) is called.
		if(iCastEffectId != 0) {
			ctrlAnim.actData.castEffectId = iCastEffectId;
			ctrlAnim.actData.castEffectType = iCastEffectType;
			ctrlAnim.actData.isCastEffectLoop = isCastEffectLoop;
			ctrlAnim.actData.castEffectCueSheet = sCastEffectCueSheet;
			ctrlAnim.actData.castEffectCue = sCastEffectCue;
			ctrlAnim.SetCastEffect(false);
		}

		// Shadow visibility: 0 hides, 1 shows, and anything else, including the default -1, leaves
		// it as it is. A missing entry for this type or id is skipped instead of failing.
		if(iShadow == 0) {
			if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(type)) {
				if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].ContainsKey(iNum)) {
					Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type][iNum].SetActive(false);
				}
			}
		}
		else if(iShadow == 1) {
			if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic.ContainsKey(type)) {
				if(Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type].ContainsKey(iNum)) {
					Singleton<AdventureController>.Instance.ctrlData.UnitShadowDic[type][iNum].SetActive(true);
				}
			}
		}

		//装備変更
		if(iWeapon > 0) {
			// weapon_id above 0 equips that weapon, 0 restores the unit's initial one, and the
			// default -1 leaves equipment as it is.
			Singleton<AdventureController>.Instance.SetUnitWeapon(ctrlAnim,iWeapon);
		}else if(iWeapon == 0) {
			Singleton<AdventureController>.Instance.SetInitUnitWeapon(ctrlAnim);
		}

		// ChangeDir is always called, receiving -1 when flip was omitted; facing and animator
		// settings are applied last, after any effects above were created.
		ctrlAnim.ChangeDir(iFlip);
		ctrlAnim.SetAnimator(isAnimEffect, isWorldEffect);
	}

	/// <summary>
	/// Sets animation event parameters on one mini character (type 0) or enemy (any other type).
	/// Values are first collected into four dictionaries by kind, because id and type may appear
	/// anywhere in the list and the target is only known once the scan ends; they are then applied
	/// to that unit.
	/// </summary>
	public void ChangeAnimationEventKeyParam() {

		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		// Keys are parameter names, so Dictionary.Add throws ArgumentException if the same
		// parameter appears twice in one command.
		Dictionary<string, float> keyFloat = new Dictionary<string, float>();
		Dictionary<string, bool> keyBool = new Dictionary<string, bool>();
		Dictionary<string, int> keyInt = new Dictionary<string, int>();
		Dictionary<string, string> keyString = new Dictionary<string, string>();

		int iId = 0;
		int iType = 0;

		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iId = Singleton<AdventureController>.Instance.GetInt();
					break;
				
				
				case "type":
					iType = Singleton<AdventureController>.Instance.GetInt();
					break;

				case "move_point_x":
				case "move_point_y":
				case "teleport_x":
				case "teleport_y":
				case "hit_effect_x":
				case "hit_effect_y":
				case "rand_effect_max_pos_x":
				case "rand_effect_min_pos_x":
					// Float parameters are stored under their own names and copied to the matching
					// controller fields after the scan.
					keyFloat.Add(param, Singleton<AdventureController>.Instance.GetFloat());
					break;

				case "move_anim_key":
				case "air_anim_key":
				case "injection_flg":
				case "fixing_shadow_flg":
				case "target_hit_anim_flg":
				case "branch_flg":
				case "derive_effect_flg":
				case "effect_zero_pos_flg":
				case "trap_throw_flg":
				case "flip_flg":
				case "destroy_effect_flg":
				case "target_decoy_flg":
				case "reset_branch_fireball_flg":
					// Bool parameters are true only for a value of exactly 1.
					keyBool.Add(param, Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false);
					break;
				
				case "target_id":
				case "target_type":
				case "branch_id":
				case "branch_frame":
				case "derive_count":
				case "trap_start_up_frame":
				case "target_decoy_id":
					keyInt.Add(param, Singleton<AdventureController>.Instance.GetInt());
					break;

				case "injection_effect_frame":
				case "ally_all":
				case "enemy_all":
				case "arbitrary_branch_id":
				case "arbitrary_branch_frame":
					// These values arrive as strings holding comma-separated integers and are
					// split and parsed after the scan.
					keyString.Add(param, Singleton<AdventureController>.Instance.GetStr());
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		AdventureMiniCharaController ctrlAnim;
		// type 0 selects a mini character and any other value an enemy; an omitted id or type
		// falls back to 0.
		if(iType == 0) {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[iId].GetComponent<AdventureMiniCharaController>();
		} else {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[iId].GetComponent<AdventureMiniCharaController>();
		}
		
		//float
		foreach(KeyValuePair<string, float> par in keyFloat) {
			switch(par.Key) {
			case "move_point_x":
				ctrlAnim.MovePointX = par.Value;
				break;
			case "move_point_y":
				ctrlAnim.MovePointY = par.Value;
				break;
			case "teleport_x":
				ctrlAnim.TeleportX = par.Value;
				break;
			case "teleport_y":
				ctrlAnim.TeleportY = par.Value;
				break;
			case "hit_effect_x":
				ctrlAnim.HitEffectX = par.Value;
				break;
			case "hit_effect_y":
				ctrlAnim.HitEffectY = par.Value;
				break;
			case "rand_effect_max_pos_x":
				ctrlAnim.RandomEffectMaxPosX = par.Value;
				break;
			case "rand_effect_min_pos_x":
				ctrlAnim.RandomEffectMinPosX = par.Value;
				break;
			}
		}

		//bool
		foreach(KeyValuePair<string, bool> par in keyBool) {
			switch(par.Key) {
			case "move_anim_key":
				ctrlAnim.isMoveAnimKey = par.Value;
				break;
			case "air_anim_key":
				ctrlAnim.isAirAnimKey = par.Value;
				break;
			case "injection_flg":
				ctrlAnim.isInjection = par.Value;
				break;
			case "fixing_shadow_flg":
				ctrlAnim.isFixingShadow = par.Value;
				break;
			case "target_hit_anim_flg":
				ctrlAnim.isTargetHitAnim = par.Value;
				break;
			case "branch_flg":
				ctrlAnim.isBranch = par.Value;
				break;
			case "derive_effect_flg":
				ctrlAnim.isDeriveEffect = par.Value;
				break;
			case "effect_zero_pos_flg":
				ctrlAnim.isZeroPos = par.Value;
				// The zero position is the unit model's world y at the moment this command runs.
				if(ctrlAnim.isZeroPos) {
					ctrlAnim.EffectZeroPosY = ctrlAnim.UnitModel.transform.position.y;
				}
				break;
			case "trap_throw_flg":
				ctrlAnim.isTrapThrow = par.Value;
				break;
			case "flip_flg":
				ctrlAnim.isFlip = par.Value;
				break;
			case "destroy_effect_flg":
				ctrlAnim.isDestroyEffect = par.Value;
				break;
			case "target_decoy_flg":
				ctrlAnim.isTagetDecoy = par.Value;
				break;
			case "reset_branch_fireball_flg":
				ctrlAnim.isResetBrancFireball = par.Value;
				// Setting reset_branch_fireball_flg to 1 also resets the branch fireball objects
				// right away.
				if(ctrlAnim.isResetBrancFireball) {
					ctrlAnim.ResetBrancFireballObj();
				}
				break;
			}
		}

		//int
		foreach(KeyValuePair<string, int> par in keyInt) {
			switch(par.Key) {
			case "target_id":
				ctrlAnim.TargetId = par.Value;
				break;
			case "target_type":
				// 0 targets mini characters; any other value targets enemies.
				ctrlAnim.TargetType = (par.Value == 0) ? AdventureData.LoadType.MINI_CHARA : AdventureData.LoadType.ENEMY_CHARA;
				break;
			case "branch_id":
				ctrlAnim.BranchId = par.Value;
				break;
			case "branch_frame":
				ctrlAnim.BranchAnimationFrame = par.Value;
				break;
			case "derive_count":
				ctrlAnim.DeriveEffectCompCount = par.Value;
				break;
			case "trap_start_up_frame":
				ctrlAnim.TrapStartUpFrame = par.Value;
				break;
			case "target_decoy_id":
				// The decoy is always looked up among mini characters, and its position comes from
				// that unit's animation event controller.
				ctrlAnim.DecoyPosition = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[par.Value].GetComponent<AdventureMiniCharaController>().CtrlAnimEvent.GetTrapPosition();
				break;
			}
		}

		//list
		foreach(KeyValuePair<string, string> par in keyString) {
			switch(par.Key) {
			case "injection_effect_frame":
				// Each list is cleared before refilling, so the command replaces it rather than
				// appending; for example "3,5,8" leaves [3, 5, 8]. Convert.ToInt32 throws
				// FormatException on any piece that is not an integer, including an empty one from
				// a doubled or trailing comma.
				ctrlAnim.InjectionEffectFrame.Clear();
				string[] sItem = par.Value.Split(',');
				foreach(string item in sItem) {
					ctrlAnim.InjectionEffectFrame.Add(System.Convert.ToInt32(item));
				}
				break;
			case "ally_all":
				ctrlAnim.AllyList.Clear();
				string[] sAllyAll = par.Value.Split(',');
				foreach(string ally in sAllyAll) {
					ctrlAnim.AllyList.Add(System.Convert.ToInt32(ally));
				}
				break;
			case "enemy_all":
				ctrlAnim.EnemyList.Clear();
				string[] sEnemyAll = par.Value.Split(',');
				foreach(string enemy in sEnemyAll) {
					ctrlAnim.EnemyList.Add(System.Convert.ToInt32(enemy));
				}
				break;
			case "arbitrary_branch_id":
				ctrlAnim.ArbitraryBranchId.Clear();
				string[] sArbitraryBranchId = par.Value.Split(',');
				foreach(string arbitraryBranchId in sArbitraryBranchId) {
					ctrlAnim.ArbitraryBranchId.Add(System.Convert.ToInt32(arbitraryBranchId));
				}
				break;
			case "arbitrary_branch_frame":
				ctrlAnim.ArbitraryBranchFrame.Clear();
				string[] sArbitraryBranchFrame = par.Value.Split(',');
				foreach(string arbitraryBranchFrame in sArbitraryBranchFrame) {
					ctrlAnim.ArbitraryBranchFrame.Add(System.Convert.ToInt32(arbitraryBranchFrame));
				}
				break;
			}
		}
	}

	/// <summary>
	/// Reads id and type (0 for a mini character, anything else for an enemy), with both defaulting
	/// to 0, and hands the trap start to that unit's animation event controller.
	/// </summary>
	public void TrapStartUp() {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int iId = 0;
		int iType = 0;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "type":
					iType = Singleton<AdventureController>.Instance.GetInt();
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		AdventureMiniCharaController ctrlAnim;
		if(iType == 0) {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[iId].GetComponent<AdventureMiniCharaController>();
		} else {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[iId].GetComponent<AdventureMiniCharaController>();
		}

		ctrlAnim.CtrlAnimEvent.TrapStartUp();
	}

	/// <summary>
	/// Uses the same target selection as TrapStartUp, then passes anim_type (0 if omitted) to
	/// ChangeDecoyAnimation on the unit's animation event controller.
	/// </summary>
	public void ChangeDecoyAnimation() {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int iId = 0;
		int iType = 0;
		int iAnimType = 0;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "type":
					iType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "anim_type":
					iAnimType = Singleton<AdventureController>.Instance.GetInt();
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		
		AdventureMiniCharaController ctrlAnim;
		if(iType == 0) {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[iId].GetComponent<AdventureMiniCharaController>();
		} else {
			ctrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[iId].GetComponent<AdventureMiniCharaController>();
		}

		ctrlAnim.CtrlAnimEvent.ChangeDecoyAnimation(iAnimType);
	}

	/// <summary>
	/// Coroutine form of a unit action. It parses the current and "next" animation, effect and cast
	/// effect settings, stores them all in the unit's actData, starts SetActAnimation, and then
	/// waits for as long as isActChara stays true. Unlike ChangeMiniChara, it creates no effect
	/// objects itself.
	/// </summary>
	public IEnumerator ActionMiniChara(AdventureData.LoadType type)
	{
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int iId = 0;
		int iAnimFlg = 0;
		int iStance = 0;
		int iFlip = -1;
		bool bPlay = false;
		bool bStop = false;
		float fTime = 0;
		int iNextAnimFlg = 0;
		int iNextStance = 0;
		int iNextFlip = -1;
		bool bLoop = true;
		int iWait = 0;
		int iEffect = -1;
		int iEffect_type = -1;
		int iEffectNext = -1;
		bool isEffectSe = false;
		bool isNextEffectSe = false;
		int iCastEffectId = 0;
		int iCastEffectType = -1;
		bool isCastEffectLoop = false;
		string sCastEffectCueSheet = string.Empty;
		string sCastEffectCue = string.Empty;
		bool isAnimEffect = true;
		bool isWorldEffect = false;
		int iNextCastEffectId = 0;
		int iNextCastEffectType = -1;
		bool isNextCastEffectLoop = false;
		string sNextCastEffectCueSheet = string.Empty;
		string sNextCastEffectCue = string.Empty;
		bool isNextAnimEffect = true;
		bool isNextWorldEffect = false;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "anim_flg":
					iAnimFlg = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "stance":
					iStance = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "flip":
					iFlip = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "play_flg":
					// As in ChangeMiniChara, the flags here are true only for 1, loop is off only
					// for 0, and both anim_effect flags are inverted.
					bPlay = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "stop_flg":
					bStop = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "time":
					fTime = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "next_anim_flg":
					iNextAnimFlg = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "next_stance":
					iNextStance = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "next_flip":
					iNextFlip = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "loop":
					bLoop = Singleton<AdventureController>.Instance.GetInt() == 0 ? false : true;
					break;
				case "wait":
					iWait = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "effect_id":
					iEffect = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "next_effect_id":
					iEffectNext = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "is_effect_se":
					isEffectSe = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "is_next_effect_se":
					isNextEffectSe = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "cast_effect_id":
					iCastEffectId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "cast_effect_type":
					iCastEffectType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "cast_effect_loop":
					isCastEffectLoop = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "cast_effect_cue_sheet":
					sCastEffectCueSheet = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "cast_effect_cue":
					sCastEffectCue = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "next_cast_effect_id":
					iNextCastEffectId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "next_cast_effect_type":
					iNextCastEffectType = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "next_cast_effect_loop":
					isNextCastEffectLoop = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "next_cast_effect_cue_sheet":
					sNextCastEffectCueSheet = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "next_cast_effect_cue":
					sNextCastEffectCue = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "anim_effect_flg":
					isAnimEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? false : true;
					break;
				case "next_anim_effect_flg":
					isNextAnimEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? false : true;
					break;
				case "world_effect_flg":
					isWorldEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				case "next_world_effect_flg":
					isNextWorldEffect = Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false;
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		// wait=0, also the default, clears isActChara at once so the loop at the end does not
		// block. Any other wait leaves the flag as it was, so the coroutine only waits if
		// something has already set it.
		if(iWait == 0) {
			this.isActChara = false;
		}

		AdventureMiniCharaController CtrlAnim = null;
		if(type == AdventureData.LoadType.MINI_CHARA) {
			// effect_type is 0 for mini characters and 1 for enemies and is used for both the
			// current and the next effect.
			iEffect_type = 0;
			CtrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[iId].GetComponent<AdventureMiniCharaController>();
		} else {
			iEffect_type = 1;
			CtrlAnim = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[iId].GetComponent<AdventureMiniCharaController>();
		}
		// The back-reference to this controller is set only once; a unit that already holds a
		// CtrlChange keeps it.
		if(CtrlAnim.CtrlChange == null) {
			CtrlAnim.CtrlChange = this;
		}

		//効果音読み込みのためここに記述
		CtrlAnim.actData.animFlg = iAnimFlg;
		CtrlAnim.actData.animId = iStance;
		CtrlAnim.actData.flip = iFlip;
		CtrlAnim.actData.isPlay = bPlay;
		CtrlAnim.actData.isStop = bStop;
		CtrlAnim.actData.time = fTime;
		CtrlAnim.actData.wait = iWait;
		CtrlAnim.actData.next_anim_flg = iNextAnimFlg;
		CtrlAnim.actData.next_anim_id = iNextStance;
		CtrlAnim.actData.next_flip = iNextFlip;
		CtrlAnim.actData.isLoop = bLoop;
		// isWait records the flag after the wait=0 check above, which may already have cleared it.
		CtrlAnim.actData.isWait = isActChara;
		CtrlAnim.actData.effect_id = iEffect;
		CtrlAnim.actData.effect_type = iEffect_type;
		CtrlAnim.actData.next_effect_id = iEffectNext;
		CtrlAnim.actData.next_effect_type = iEffect_type;
		CtrlAnim.actData.is_effect_se = isEffectSe;
		CtrlAnim.actData.is_next_effect_se = isNextEffectSe;
		CtrlAnim.actData.castEffectId = iCastEffectId;
		CtrlAnim.actData.castEffectType = iCastEffectType;
		CtrlAnim.actData.isCastEffectLoop = isCastEffectLoop;
		CtrlAnim.actData.castEffectCueSheet = sCastEffectCueSheet;
		CtrlAnim.actData.castEffectCue = sCastEffectCue;
		CtrlAnim.actData.nextCastEffectId = iNextCastEffectId;
		CtrlAnim.actData.nextCastEffectType = iNextCastEffectType;
		CtrlAnim.actData.isNextCastEffectLoop = isNextCastEffectLoop;
		CtrlAnim.actData.nextCastEffectCueSheet = sNextCastEffectCueSheet;
		CtrlAnim.actData.nextCastEffectCue = sNextCastEffectCue;
		CtrlAnim.actData.isAnimEffect = isAnimEffect;
		CtrlAnim.actData.isNextAnimEffect = isNextAnimEffect;
		CtrlAnim.actData.isWorldEffect = isWorldEffect;
		CtrlAnim.actData.isNextWorldEffect = isNextWorldEffect;

		// SetActAnimation is called only after every actData field is filled, since the values
		// reach it through actData and not as arguments.
		CtrlAnim.SetActAnimation();

		// yield return 0 resumes on the next frame, so the flag is polled once per frame.
		while (isActChara) {
			yield return 0;
		}
	}

	/// <summary>
	/// Builds a new background from id with x/y offsets and tiles it into left, centre and right
	/// panels. It then swaps the new background in, either at once or, when change_effect=1, by
	/// cross-fading materials over time milliseconds (default 200). With wait=1 the coroutine does
	/// not finish until the swap is done.
	/// </summary>
	public IEnumerator ChanegeBg() {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int iId = 0;
		float iX = 0;
		float iY = 0;
		float iTime = 200;
		int iEffect = 0;
		
		// Reset before parsing so a previous command's wait setting cannot carry over.
		isChangeBg = false;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					iId = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "x":
					iX = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "y":
					iY = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "time":
					iTime = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "change_effect":
					iEffect = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "wait":
					// Only wait=1 makes the coroutine hold; any other value leaves isChangeBg
					// false.
					int iWait =Singleton<AdventureController>.Instance.GetInt();
					if(iWait == 1) {
						isChangeBg = true;
					}
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		// A fade still running from the previous background command is stopped. The panels it was
		// about to promote are destroyed through the centre panel's parent, which is the root
		// InstanceBg returned for that command.
		if(oldBgChange != null) {
			StopCoroutine(oldBgChange);
			if(Singleton<AdventureController>.Instance.ctrlData.NewBgList[1] != null) {
				Destroy(Singleton<AdventureController>.Instance.ctrlData.NewBgList[1].transform.parent.gameObject);
			}
		}

		//新背景読み込みと設定が色々必要
		GameObject new_bg = Singleton<AdventureController>.Instance.ctrlInstance.InstanceBg(iId);
		new_bg.transform.localPosition = Vector3.zero;
		// FindChild matches direct children by name, so the panel named "1" must sit directly
		// under the new background root.
		GameObject BgClon = new_bg.transform.FindChild("1").gameObject;
		// x and y are added to the panel's existing local position, so they offset it rather than
		// place it, and the copies made below inherit this offset.
		BgClon.transform.localPosition = new Vector3(BgClon.transform.localPosition.x + iX, BgClon.transform.localPosition.y + iY, BgClon.transform.localPosition.z);

		// Layer positions are captured before copying so that each copy's layers can be shifted
		// relative to the centre panel.
		Vector3 vFar = BgClon.transform.FindChild("far01").localPosition;
		Vector3 vMid = BgClon.transform.FindChild("middle01").localPosition;
		Vector3 vNear = BgClon.transform.FindChild("near01").localPosition;
		// Two copies make the left (index 0) and right (index 2) panels, with their far, middle
		// and near layers shifted by BgWidth to either side. For example, a far layer at x 10 with
		// a BgWidth of 100 lands at -90 on the left panel and 110 on the right.
		for(int i = 0; i < 2; i++) {
			GameObject obj = Instantiate(BgClon);
			// Instantiate without a parent creates the copy at the scene root, and SetParent keeps
			// world position by default, so scale and local position are set again to match the
			// centre panel.
			obj.transform.SetParent(new_bg.transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = BgClon.transform.localPosition;
			if(i == 0) {
				obj.transform.FindChild("far01").localPosition = new Vector3(vFar.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, vFar.y, vFar.z);
				obj.transform.FindChild("middle01").localPosition = new Vector3(vMid.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, vMid.y, vMid.z);
				obj.transform.FindChild("near01").localPosition = new Vector3(vNear.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, vNear.y, vNear.z);
                Singleton<AdventureController>.Instance.ctrlData.NewBgList[0] = obj;
			}else{
				obj.transform.FindChild("far01").localPosition = new Vector3(vFar.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, vFar.y, vFar.z);
				obj.transform.FindChild("middle01").localPosition = new Vector3(vMid.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, vMid.y, vMid.z);
				obj.transform.FindChild("near01").localPosition = new Vector3(vNear.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, vNear.y, vNear.z);
                Singleton<AdventureController>.Instance.ctrlData.NewBgList[2] = obj;
			}
		}
        // The original panel takes the centre slot. Until the swap completes, the three panels
        // live in NewBgList while AllBg still points at the old ones.
        Singleton<AdventureController>.Instance.ctrlData.NewBgList[1] = BgClon;
		//背景変更 トランジション設定あるなら処理変更
		if(iEffect == 1) {
			OldBgDic.Clear();
			SetMaterialData(OldBgDic, Singleton<AdventureController>.Instance.ctrlObj.Bg);
			NewBgDic.Clear();
			SetMaterialData(NewBgDic, new_bg);
			System.Collections.IEnumerator bgChange = FadeBg(iTime, new_bg);
			StartCoroutine(bgChange);
			oldBgChange = bgChange;
		}
		else {
			// Without a transition, the old root is destroyed and the three panels move from
			// NewBgList into AllBg. The pending list is emptied so a later command does not
			// destroy them as leftovers.
			Destroy(Singleton<AdventureController>.Instance.ctrlObj.Bg);
			Singleton<AdventureController>.Instance.ctrlObj.Bg = new_bg;
			for(int i = 0; i < 3; ++i) {
				Singleton<AdventureController>.Instance.ctrlObj.AllBg[i] = Singleton<AdventureController>.Instance.ctrlData.NewBgList[i];
                Singleton<AdventureController>.Instance.ctrlData.NewBgList[i] = null;
			}
			// Cleared here so the wait below ends at once after an immediate swap.
			isChangeBg = false;
		}

		// For a fade with wait=1, this holds until FadeBg clears the flag; without wait it ends at
		// once.
		while(isChangeBg) {
			yield return 0;
		}
	}

	/// <summary>
	/// Fills dic with the material of every renderer below bg, depth first, keyed from 0 up; only
	/// descendants are included, not the root's own renderer. Reading Renderer.material gives each
	/// renderer its own material instance, so colour changes on these affect only that renderer.
	/// </summary>
	public void SetMaterialData(Dictionary<int, Material> dic, GameObject bg) {

		count = 0;

		// GetComponentInChildren checks the object itself first, so this is bg's own transform and
		// the loop visits its direct children.
		Transform trans = bg.GetComponentInChildren<Transform>();
		//全ての子を再帰検索
		foreach(Transform children in trans)
		{
			//子のマテリアルを取得
			if(children.GetComponent<Renderer>() != null) {
				if(children.GetComponent<Renderer>().material != null) {
					//シェーダーの取得
					dic.Add(count, children.GetComponent<Renderer>().material);
					count++;
				}
			}
			//次の子のレンダラーを調べる
			ReflexiveMaterial(children, dic);
		}
	}

	/// <summary>
	/// Recursive step of SetMaterialData. It adds each descendant's material under the next count
	/// and then descends into it, so keys follow depth-first pre-order; count must have been reset
	/// by SetMaterialData, or keys would continue from the previous dictionary.
	/// </summary>
	void ReflexiveMaterial(Transform children, Dictionary<int, Material> dic) {
		// 次の子を再帰検索
		foreach(Transform parent in children)
		{
			if(parent.GetComponent<Renderer>() != null) {
				if(parent.GetComponent<Renderer>().material != null) {
					//シェーダーの取得
					dic.Add(count, parent.GetComponent<Renderer>().material);
					count++;
				}
			}

			ReflexiveMaterial(parent, dic);
		}
	}

	/// <summary>
	/// Cross-fades from the current background to new_bg by stepping alpha on OldBgDic down and on
	/// NewBgDic up by the same amount once per fixed update. It then destroys the old root and
	/// promotes the new panels the same way as the immediate path in ChanegeBg.
	/// </summary>
	IEnumerator FadeBg (float time, GameObject new_bg)
	{
		//フェード時間内で実施するフレーム数を算出(フレーム数をフェード時間で割って拡大率を算出(対象: 1))
		float alpha = 1.0f / (time / 1000f) / Application.targetFrameRate;

		float currentAlphaIn = 0.0f;
		float currentAlphaOut = 1.0f;

		// StartCoroutine runs this part at once, inside ChanegeBg, so the starting alphas are
		// applied before the first wait.
		foreach (var item in OldBgDic) {
			var col = item.Value.color;
			item.Value.color = new Color(col.r, col.g, col.b, currentAlphaOut);
		}

		foreach (var item in NewBgDic) {
			var col = item.Value.color;
			item.Value.color = new Color(col.r, col.g, col.b, currentAlphaIn);
		}

		//不透明度部分変更
		while (true)
		{
			currentAlphaOut -= alpha;
			currentAlphaIn += alpha;

			foreach(var item in OldBgDic){
				var col = item.Value.color;
				item.Value.color = new Color(col.r, col.g, col.b, currentAlphaOut);
			}

			foreach(var item in NewBgDic){
				var col = item.Value.color;
				item.Value.color = new Color(col.r, col.g, col.b, currentAlphaIn);
			}

			// Stops when either end is reached; the last step can overshoot slightly past 0 or 1.
			if (currentAlphaOut <= 0.0f || currentAlphaIn >= 1.0f) {
				break;
			} else {
				// Each step waits for the next fixed update.
				yield return new WaitForFixedUpdate ();
			}
		}

		// Clearing NewBgList here is what lets the next background command skip its cleanup
		// Destroy.
		Destroy(Singleton<AdventureController>.Instance.ctrlObj.Bg);
		Singleton<AdventureController>.Instance.ctrlObj.Bg = new_bg;
		for(int i = 0; i < 3; ++i) {
			Singleton<AdventureController>.Instance.ctrlObj.AllBg[i] = Singleton<AdventureController>.Instance.ctrlData.NewBgList[i];
			Singleton<AdventureController>.Instance.ctrlData.NewBgList[i] = null;
		}
		isChangeBg = false;
	}

	/// <summary>
	/// Switches the BGM to the cue given by name, either at once (change_effect=0 or time=0) or
	/// through FadeBgm over time milliseconds (default 200).
	/// </summary>
	public void ChangeBgm() {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		string sName = string.Empty;
		float iTime = 200;
		int iEffect = 0;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "name":
					sName = Singleton<AdventureController>.Instance.GetStr();
					break;
				case "time":
					iTime = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "change_effect":
					iEffect = Singleton<AdventureController>.Instance.GetInt();
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		// A BGM still waiting from an interrupted fade is stopped and destroyed before the new
		// source replaces it in NextBgm.
		if(Singleton<AdventureController>.Instance.ctrlData.NextBgm != null) {
			Singleton<AdventureController>.Instance.ctrlData.NextBgm.StopSound();
			Destroy(Singleton<AdventureController>.Instance.ctrlData.NextBgm.gameObject);
		}
		Singleton<AdventureController>.Instance.ctrlData.NextBgm = Singleton<CriSoundManager>.Instance.CreateBGMSource(sName);
		// The string form of StopCoroutine only stops coroutines started with the string form,
		// which is why FadeBgm is started by name below.
		StopCoroutine("FadeBgm");

		//変更 トランジション設定あるなら処理変更
		if(iEffect == 0 || iTime == 0) {
			// Immediate switch: the current BGM is stopped and destroyed, and the new one takes
			// its place at the sound manager's BGM volume and starts playing. NextBgm is cleared
			// so the next command has nothing to discard.
			Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.StopSound();
			Destroy(Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.gameObject);
			Singleton<AdventureController>.Instance.ctrlData.CurrentBgm = Singleton<AdventureController>.Instance.ctrlData.NextBgm;
			Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.volume= Singleton<CriSoundManager>.Instance.GetBgmVolume();
			Singleton<AdventureController>.Instance.ctrlData.NextBgm = null;
			Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.Play();
		}
		else {
			// The fade coroutine starts the new BGM itself at volume 0.
			StartCoroutine("FadeBgm", iTime);
		}
	}

	/// <summary>
	/// Sets one Animator bool on the current background root: 0 "default", 1 "black", 2 "white", 3
	/// "huge". Other values do nothing, and no bool is set back to false here.
	/// </summary>
	public void ChangeBgColor() {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int iColorType = 0;

		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "color_type":
					iColorType=Singleton<AdventureController>.Instance.GetInt();
					break;
				default:
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		Animator bgAnim = Singleton<AdventureController>.Instance.ctrlObj.Bg.GetComponent<Animator>();
		if(iColorType == 0) {
			bgAnim.SetBool("default", true);
		}else if(iColorType == 1) {
			bgAnim.SetBool("black", true);
		}else if(iColorType == 2) {
			bgAnim.SetBool("white", true);
		}else if(iColorType == 3) {
			bgAnim.SetBool("huge", true);
		}
	}

	/// <summary>
	/// Plays a sequence of background animation states. anim_id and time are comma-separated lists;
	/// each anim id is written to the centre panel's bg_anim integer, and to the side panels' as
	/// well when center_flg is non-zero, with a wait of time[i] milliseconds after each.
	/// ctrlData.isWait stays true while the sequence runs.
	/// </summary>
	public IEnumerator ChangeBgAnim()
	{
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		
		int id = 0;
		List<int> anim_id = new List<int>();
		int center_flg = 0;
		List<float> time = new List<float>();
		string sValue = string.Empty;
		
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
			
			//中断
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
				break;
			}
			
			//パラメータ取得処理
			if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
				
				//パラメータ名を取得
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
					
					//中断
					if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=') {
						break;
					}
					
					//名前取得
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
					
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				
				//パラメータ判定
				switch(param) {
				case "id":
					id = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "anim_id":
					// anim_id is read character by character here because its value is a list: the
					// cursor moves from '=' to the first character, and digits collect in sValue
					// until ',' or ']'.
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					sValue = string.Empty;
					while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
						
						//中断
						if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
							// At ']' the last value is stored and the cursor steps back one, so
							// the outer loop's increment lands on ']' again and ends the command.
							// An empty value, as in "anim_id=]", makes int.Parse throw
							// FormatException.
							anim_id.Add(int.Parse(sValue));
							Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
							break;
						}
						
						if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
							// After a ',' the list continues only if the next character is a
							// digit. Otherwise the cursor steps back so the outer increment
							// returns to this ',', which then starts the next parameter;
							// ",anim_id=1,2,center_flg=1]" yields [1, 2] and then parses
							// center_flg.
							anim_id.Add(int.Parse(sValue));
							sValue = string.Empty;
							if(!char.IsNumber(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut+1])) {
								Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
								break;
							}
						}
						else {
							sValue += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				case "center_flg":
					center_flg = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "time":
					Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					sValue = string.Empty;
					while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length) {
						
						//中断
						if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']') {
							// time values are milliseconds converted to seconds, so "500" becomes
							// 0.5; the list is scanned the same way as anim_id.
							time.Add(float.Parse(sValue)/1000);
							Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
							break;
						}
						
						if(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',') {
							time.Add(float.Parse(sValue)/1000);
							sValue = string.Empty;
							if(!char.IsNumber(Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut+1])) {
								Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
								break;
							}
						}
						else {
							sValue += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
						}
						Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
					}
					break;
				}
			}
			
			//カウントアップ
			Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
		// With no background panels there is nothing to animate. The centre panel AllBg[1] must
		// carry an Animator, or the command ends without touching isWait.
		if(Singleton<AdventureController>.Instance.ctrlObj.AllBg.Length <= 0) {yield break;}
		Animator bgCenter = Singleton<AdventureController>.Instance.ctrlObj.AllBg[1].GetComponent<Animator>();
		if(bgCenter == null) {
			yield break;
		}
		Singleton<AdventureController>.Instance.ctrlData.isWait = true;
		// Each step sets its state and then waits its own time entry; a step with no matching
		// entry moves on without waiting. For anim_id=1,2,3 and time=500,1000, state 3 is set
		// straight after the 1 s wait and isWait clears in the same frame.
		for(int i = 0; i < anim_id.Count; i++) {
			bgCenter.SetInteger("bg_anim", anim_id[i]);
			if(center_flg != 0) {
				// With center_flg set, the left and right panels receive the same state as the
				// centre.
				Singleton<AdventureController>.Instance.ctrlObj.AllBg[0].GetComponent<Animator>().SetInteger("bg_anim", anim_id[i]);
				Singleton<AdventureController>.Instance.ctrlObj.AllBg[2].GetComponent<Animator>().SetInteger("bg_anim", anim_id[i]);
			}
			if(time.Count > i) {
				yield return new WaitForSeconds(time[i]);
			}
		}
		Singleton<AdventureController>.Instance.ctrlData.isWait = false;
	}

	/// <summary>
	/// Cross-fades NextBgm in and CurrentBgm out by the same step each fixed update, then makes
	/// NextBgm current; fade_time arrives in milliseconds.
	/// </summary>
	IEnumerator FadeBgm(float fade_time)
	{
		Singleton<AdventureController>.Instance.ctrlData.NextBgm.volume = 0;
		Singleton<AdventureController>.Instance.ctrlData.NextBgm.Play ();

		//フェード時間内で実施するフレーム数を算出(フレーム数をフェード時間で割って拡大率を算出(対象: 1))
		fade_time = fade_time / 1000;
		// The step per update is the sound manager's BGM volume / seconds / targetFrameRate. For a
		// volume of 1, 200 ms and 60 fps, that is 1 / 0.2 / 60 ≈ 0.083.
		float vol = (Singleton<CriSoundManager>.Instance.GetBgmVolume()) / fade_time / Application.targetFrameRate;
		
		//音量部分変更
		while (true)
		{
			// If either source is gone mid-fade, the coroutine just ends and leaves the volumes
			// where they were.
			if(Singleton<AdventureController>.Instance.ctrlData.NextBgm == null || Singleton<AdventureController>.Instance.ctrlData.CurrentBgm == null) {
				yield break;
			}
			Singleton<AdventureController>.Instance.ctrlData.NextBgm.volume = Singleton<AdventureController>.Instance.ctrlData.NextBgm.volume + vol;
			Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.volume = Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.volume - vol;
			
			// Only the outgoing volume decides the end, and it falls from its current level, not
			// from the full BGM volume.
			if (Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.volume <= 0.0f) {
				break;
			} else {
				yield return new WaitForFixedUpdate ();
			}
		}
		// Final volumes are set exactly, replacing whatever the last step produced.
		Singleton<AdventureController>.Instance.ctrlData.NextBgm.volume = Singleton<CriSoundManager>.Instance.GetBgmVolume ();
		Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.volume = 0;
		Singleton<AdventureController>.Instance.ctrlData.CurrentBgm.StopSound ();
		Destroy (Singleton<AdventureController>.Instance.ctrlData.CurrentBgm);
		Singleton<AdventureController>.Instance.ctrlData.CurrentBgm = Singleton<AdventureController>.Instance.ctrlData.NextBgm;
		Singleton<AdventureController>.Instance.ctrlData.NextBgm = null;
	}
}
