/*
 * Spawns skill effect objects from a template object in answer to string-argument animation
 * events, and sends them off as projectiles. SetAssets must run before any firing method, because
 * those read the character controller and the template. Each shot flows through a parser that
 * turns the comma-style args into FireballParams, then GetEffect, which takes or clones a child of
 * the template. SetEffectRotation then mirrors the shot to the character's facing, and Fire
 * attaches sound, movement and dummy components before handing the params to FireballMovement.
 * BulletSpeed_EaseIn and BulletSpeed_EaseOut store speed curves per effect name, and Fire applies
 * them to each later shot with that name.
 */
using System;
using System.Collections.Generic;
using Battle;
using UnityEngine;

namespace Adventure
{
	public class EffectEventController : MonoBehaviourCustom
	{
		/// <summary>
		/// Root object whose children are the effect sources; while it is null, every firing method
		/// returns at once. Fire also uses it as the key in the character's SkillEffects.
		/// </summary>
		GameObject currentEffect;
		AdventureMiniCharaController CtrlAnim;
		public static readonly string FireballCopyName = "fireballs";
		int skilSEID;
		/// <summary>
		/// Keyed by effect name; Fire applies each list in the order it was added, to every later
		/// shot whose effectName matches.
		/// </summary>
		Dictionary<string, List<BulletSpeedParams>> easeInDict = new Dictionary<string, List<BulletSpeedParams>>();
		Dictionary<string, List<BulletSpeedParams>> easeOutDict = new Dictionary<string, List<BulletSpeedParams>>();


		public void SetAssets(AdventureMiniCharaController anim, GameObject currentEffect)
		{
			this.currentEffect = currentEffect;
			CtrlAnim = anim;
		}

		public void SetSkillSEID(int skillID)
		{
			skilSEID = skillID;
		}

		/// <summary>
		/// Fires one plain projectile from the 14-value argument layout read by GetFireballParams.
		/// </summary>
		public void Shashutsu(string args)
		{
			// Shots are only spawned while the character is in its injection state; otherwise the
			// event is dropped.
			if(!CtrlAnim.isInjection)
			{
				return;
			}
			if(currentEffect == null)
			{
				return;
			}
			ShashutsuActual(GetFireballParams(args));
		}

		public void ShakeCamera(string args)
		{
		}

		public void ShashutsuPositionOffset(string args)
		{
			if(!CtrlAnim.isInjection)
			{
				return;
			}
			if(currentEffect == null)
			{
				return;
			}
			// The offsets are in tenths of a unit: xPosOffset 5 moves the spawn 0.5 to the right,
			// or 0.5 to the left when the character faces left.
			FireballParams p = GetPosOffsetFireballParams(args);
			GameObject effect = GetEffect(p.effectName);
			if(effect == null)
			{
				return;
			}
			effect.SetActive(true);
			Vector3 position = transform.position;
			if (CtrlAnim.CtrlAnimEvent.IsFacingLeft())
			{
				position.x -= p.xPosOffset * 0.1f;
			}
			else
			{
				position.x += p.xPosOffset * 0.1f;
			}
			position.y += p.yPosOffset * 0.1f;
			effect.transform.position = position;
			// Orientation is set after the position, so mirroring flips the effect in place rather
			// than moving it.
			SetEffectRotation(effect);
			Fire(effect, p);
		}

		public void ShashutsuCluster(string args)
		{
			if(!CtrlAnim.isInjection)
			{
				return;
			}
			if(currentEffect == null)
			{
				return;
			}
			ShashutsuActual(GetClusterParams(args));
		}

		/// <summary>
		/// Uses the cluster argument layout, so the args need at least 17 values.
		/// </summary>
		public void Shashutsu_SimpleTarget(string args)
		{
			if(currentEffect == null || !CtrlAnim.isInjection)
			{
				return;
			}
			FireballParams p = GetClusterParams(args);
			p.IsSimpleTarget = true;
			ShashutsuActual(p);
		}

		public void Shashutsu_Homing(string args)
		{
			if(currentEffect == null || !CtrlAnim.isInjection)
			{
				return;
			}
			FireballParams p = GetFireballParams(args);
			p.IsHoming = true;
			ShashutsuActual(p);
		}

		public void ShashutsuCluster_Homing(string args)
		{
			if(currentEffect == null || !CtrlAnim.isInjection)
			{
				return;
			}
			FireballParams p = GetClusterParams(args);
			p.IsHoming = true;
			ShashutsuActual(p);
		}

		public void Shashutsu_SimpleTarget_Homing(string args)
		{
			if(currentEffect == null || !CtrlAnim.isInjection)
			{
				return;
			}
			FireballParams p = GetClusterParams(args);
			p.IsSimpleTarget = true;
			p.IsHoming = true;
			ShashutsuActual(p);
		}

		// 追従弾表示
		public void Shashutsu_Tsuiju(string args)
		{
			if(!CtrlAnim.isInjection)
			{
				return;
			}
			if(currentEffect == null)
			{
				return;
			}
			ShashutsuActual(GetFireballTsuijuParams(args));
		}

		/// <summary>
		/// Prefers a ready copy under the "fireballs" child and detaches it; otherwise it clones
		/// the template child of that name. A name ending in "_c" with no match is retried with
		/// "_c" removed, so "bolt_c" falls back to "bolt".
		/// </summary>
		GameObject GetEffect(string effectName)
		{
			GameObject newEffect = null;
			Transform t;
			Transform fireballs = currentEffect.transform.Find(FireballCopyName);
			if(fireballs != null && fireballs.Find(effectName) != null)
			{
				t = fireballs.Find(effectName);
				// Detaching means the next search no longer finds this copy and falls through to
				// another copy or a clone, and the shot stops following the template's transform.
				t.parent = null;
				newEffect = t.gameObject;
			}
			else
			{
				t = currentEffect.transform.Find(effectName);
				if(t == null)
				{
					if(effectName.Right(2) == "_c")
					{
						return GetEffect(effectName.Replace("_c", string.Empty));
					}
					return null;
				}
				newEffect = GameObject.Instantiate(t.gameObject);
			}

			// Gives every renderer in the result its own material copied from the source renderer
			// at the same index; this relies on both hierarchies listing their renderers in the
			// same order and count.
			List<Material> newMat = new List<Material>();

			Renderer[] defRenderers = t.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer r in defRenderers)
			{
				newMat.Add(r.material);
			}
			Renderer[] originRenderers = newEffect.GetComponentsInChildren<Renderer>(true);
			int i = 0;
			foreach(Renderer r in originRenderers)
			{
				r.material = new Material(newMat[i]);
				i++;
			}

			// Registered with the adventure controller so the spawned object can be reached
			// outside this component.
			Singleton<AdventureController>.Instance.ctrlData.AnimEffectList.Add(newEffect);

			return newEffect;
		}

		void ShashutsuActual(FireballParams p)
		{
			GameObject effect = GetEffect(p.effectName);
			if(effect == null)
			{
				return;
			}
			effect.SetActive(true);
			// Spawns at this controller's own position, unlike ShashutsuPositionOffset.
			effect.transform.position = transform.position;
			SetEffectRotation(effect);
			Fire(effect, p);
		}

		void Fire(GameObject fireball, FireballParams fireballParams)
		{
			// Components already on a reused copy are kept; they are added only when missing.
			SoundEventController sound = fireball.GetComponent<SoundEventController>();
			if(sound == null)
			{
				sound = fireball.AddComponent<SoundEventController>();
			}
			sound.SetType(CtrlAnim);

			// A skill id of 0 is treated as no skill, so the sound component keeps no skill id.
			if(CtrlAnim.CurrentSkillId != 0)
			{
				sound.SetSkillId(CtrlAnim.CurrentSkillId, CtrlAnim.chara_type == AdventureData.LoadType.ENEMY_CHARA);
			}

			// Only shots with isRemain 0 are listed under the template in SkillEffects; other
			// values leave the shot untracked there.
			if(fireballParams.isRemain == 0)
			{
				if(!CtrlAnim.CtrlAnimEvent.SkillEffects.ContainsKey(currentEffect))
				{
					CtrlAnim.CtrlAnimEvent.SkillEffects.Add(currentEffect, new List<GameObject>());
				}
				CtrlAnim.CtrlAnimEvent.SkillEffects[currentEffect].Add(fireball);
			}
			FireballMovement fireballMovement = fireball.GetComponent<FireballMovement>();
			if(fireballMovement == null)
			{
				fireballMovement = fireball.AddComponent<FireballMovement>();
			}
			DummySkillCollider dummyCollider = fireball.GetComponent<DummySkillCollider>();
			if(dummyCollider == null)
			{
				dummyCollider = fireball.AddComponent<DummySkillCollider>();
			}

			// The ease curves must be registered before the shot fires, because they are copied to
			// the movement before FireballMovement.Fire runs.
			if(easeInDict.ContainsKey(fireballParams.effectName))
			{
				foreach(var eiParams in easeInDict[fireballParams.effectName])
				{
					fireballMovement.EaseIn(eiParams);
				}
			}
			if(easeOutDict.ContainsKey(fireballParams.effectName))
			{
				foreach(var eoParams in easeOutDict[fireballParams.effectName])
				{
					fireballMovement.EaseOut(eoParams);
				}
			}

			fireballMovement.Fire(fireballParams, CtrlAnim, transform);
		}

		/// <summary>
		/// Mini characters use unit scale; other types copy the model's x and y scale with z set to
		/// 1. Facing left turns the effect to y -180 and sets z scale to -1, so a model scaled
		/// (0.8, 0.8) gives the effect (0.8, 0.8, -1).
		/// </summary>
		void SetEffectRotation(GameObject effect)
		{
			Vector3 rotation = transform.localRotation.eulerAngles;
			Vector3 scale;

			if (CtrlAnim.chara_type == AdventureData.LoadType.MINI_CHARA)
			{
				scale = Vector3.one;
			}
			else
			{
				scale = new Vector3(CtrlAnim.UnitModel.transform.localScale.x, CtrlAnim.UnitModel.transform.localScale.y, 1f);
			}

			if (CtrlAnim.CtrlAnimEvent.IsFacingLeft())
			{
				rotation.y = -180f;
				scale.z = -1f;
			}
			else
			{
				rotation.y = 0f;
			}

			effect.transform.localRotation = Quaternion.Euler(rotation);
			effect.transform.localScale = scale;
		}

		/// <summary>
		/// Needs at least 14 values, read in the order the fields are listed; any fields not set
		/// here keep their defaults.
		/// </summary>
		FireballParams GetFireballParams(string args)
		{
			var values = args.GetArgs();
			FireballParams _fireballParams = new FireballParams
			{
				effectName = values[0]
				, speed = values[1].ToSingle()
				, angleModulus = values[2].ToSingle()
				, gravityScale = values[3].ToInt32()
				, faceTarget = values[4].ToInt32()
				, startAt = values[5].ToInt32()
				, endAt = values[6].ToInt32()
				, time = values[7].ToInt32()
				, turnRate = values[8].ToInt32()
				, canRepel = values[9].ToInt32()
				, isRemain = values[10].ToInt32()
				, isPenetrative = values[11].ToInt32()
				, hitNum = values[12].ToInt32()
				, groundHit = values[13].ToInt32()
			};

			return _fireballParams;
		}

		/// <summary>
		/// Needs 17 values. An 18th sets clusterHitNum and a 19th sets BranchNum; with exactly 17
		/// values they default to 1 and 0.
		/// </summary>
		FireballParams GetClusterParams(string args)
		{
			var values = args.GetArgs();
			FireballParams _fireballParams = new FireballParams
			{
				effectName = values[0]
				, speed = values[1].ToSingle()
				, angleModulus = values[2].ToSingle()
				, gravityScale = values[3].ToInt32()
				, faceTarget = values[4].ToInt32()
				, startAt = values[5].ToInt32()
				, endAt = values[6].ToInt32()
				, time = values[7].ToInt32()
				, turnRate = values[8].ToInt32()
				, canRepel = values[9].ToInt32()
				, isRemain = values[10].ToInt32()
				, isPenetrative = values[11].ToInt32()
				, hitNum = values[12].ToInt32()
				, groundHit = values[13].ToInt32()
				, clusterName = values[14]
				, clusterTiming = values[15].ToInt32()
				, clusterPoint = values[16].ToInt32(),
			};
			if (18 <= values.Length)
			{
				_fireballParams.clusterHitNum = values[17].ToInt32();
			}
			else
			{
				_fireballParams.clusterHitNum = 1;
			}

			if (19 <= values.Length)
			{
				_fireballParams.BranchNum = values[18].ToInt32();
			}
			else
			{
				_fireballParams.BranchNum = 0;
			}

			// A template named with "_c" appends "_c" to both names; GetEffect strips it again
			// when no such child exists.
			if(currentEffect.name.HasString("_c"))
			{
				_fireballParams.effectName += "_c";
				_fireballParams.clusterName += "_c";
			}

			return _fireballParams;
		}

		// 追従弾パラメータ取得
		FireballParams GetFireballTsuijuParams(string args)
		{
			var values = args.GetArgs();
			FireballParams _fireballParams = new FireballParams
			{
				effectName = values[0]
				, time = values[1].ToInt32()
				, canRepel = values[2].ToInt32()
				, isPenetrative = values[3].ToInt32()
				, isRemain = values[4].ToInt32()
				, hitNum = values[5].ToInt32()
			};

			if(currentEffect.name.HasString("_c"))
			{
				_fireballParams.effectName += "_c";
			}
			_fireballParams.IsTsuiju = true;            // 追従で出すフラグ

			return _fireballParams;
		}

		// 発射Pos指定付弾かパラメータ取得
		FireballParams GetPosOffsetFireballParams(string args)
		{
			var values = args.GetArgs();
			FireballParams _fireballParams = new FireballParams
			{
				effectName = values[0]
				, speed = values[1].ToSingle()
				, angleModulus = values[2].ToSingle()
				, gravityScale = values[3].ToInt32()
				, faceTarget = values[4].ToInt32()
				, startAt = values[5].ToInt32()
				, endAt = values[6].ToInt32()
				, time = values[7].ToInt32()
				, turnRate = values[8].ToInt32()
				, canRepel = values[9].ToInt32()
				, isRemain = values[10].ToInt32()
				, isPenetrative = values[11].ToInt32()
				, hitNum = values[12].ToInt32()
				, groundHit = values[13].ToInt32()
				, xPosOffset = values[14].ToSingle()
				, yPosOffset = values[15].ToSingle()
			};

			if(currentEffect.name.HasString("_c"))
			{
				_fireballParams.effectName += "_c";
			}

			return _fireballParams;
		}

		/// <summary>
		/// Picks a random offset within whole hundredths of a unit. Since the int Random.Range
		/// excludes its maximum, values[0] = 20 gives posX 0 to 19, which is 0 to 0.19 units from
		/// this object.
		/// </summary>
		public void SetRandomShot(string args)
		{
			var values = args.GetArgs();
			int posX = 0;
			int posY = 0;
			int rotZ = 0;

			posX = UnityEngine.Random.Range(0, values[0].ToInt32());
			posY = UnityEngine.Random.Range(0, values[1].ToInt32());
			if(values[2].ToInt32() != 0)
			{
				// The rotation range is half the given value, so 30 gives 0 to 14 degrees.
				rotZ = UnityEngine.Random.Range(0, values[2].ToInt32() / 2);
				// The int range 1 to 49 has 25 values at or above 25, so the rotation is negated
				// in 25 of 49 cases.
				rotZ = UnityEngine.Random.Range(1, 50) >= 25 ? -rotZ : rotZ;
			}
			if (CtrlAnim != null)
			{
                if (CtrlAnim.CtrlAnimEvent.IsFacingLeft())
				{
					posX = -posX;
				}
				// The offset is added to this object's position, whereas SetWorldRandomShot passes
				// the random values on as they are.
				CtrlAnim.SetRandomEffectShot(gameObject, gameObject.transform.position.x + posX * 0.01f, gameObject.transform.position.y + posY * 0.01f, rotZ);
			}
		}

		public void SetWorldRandomShot(string args)
		{
			if(CtrlAnim == null)
			{
				return;
			}

			var values = args.GetArgs();
			float posX = 0.0f;
			float posY = 0.0f;
			int rotZ = 0;

			// values[0] and values[1] are percentages of the controller's max and min X bounds, so
			// 50 halves a bound. The Y values are hundredths of a unit.
			posX = UnityEngine.Random.Range(CtrlAnim.RandomEffectMaxPosX * values[0].ToSingle() * 0.01f, CtrlAnim.RandomEffectMinPosX * values[1].ToSingle() * 0.01f);
			posY = UnityEngine.Random.Range(values[2].ToSingle() * 0.01f, values[3].ToSingle() * 0.01f);
			if(values[4].ToInt32() != 0)
			{
				rotZ = UnityEngine.Random.Range(0, values[4].ToInt32() / 2);
				rotZ = UnityEngine.Random.Range(1, 50) >= 25 ? -rotZ : rotZ;
			}
			if (CtrlAnim.CtrlAnimEvent.IsFacingLeft())
			{
				posX = -posX;
			}

			CtrlAnim.SetRandomEffectShot(gameObject, posX, posY, rotZ);
		}

		/// <summary>
		/// Only stores the curve; it affects shots fired after this call that use the same effect
		/// name.
		/// </summary>
		public void BulletSpeed_EaseIn(string args)
		{
			BulletSpeedParams p = GetBulletSpeedParams(args);

			if(!easeInDict.ContainsKey(p.effectName))
			{
				easeInDict.Add(p.effectName, new List<BulletSpeedParams>());
			}
			easeInDict[p.effectName].Add(p);
		}

		public void BulletSpeed_EaseOut(string args)
		{
			BulletSpeedParams p = GetBulletSpeedParams(args);

			if(!easeOutDict.ContainsKey(p.effectName))
			{
				easeOutDict.Add(p.effectName, new List<BulletSpeedParams>());
			}
			easeOutDict[p.effectName].Add(p);
		}

		/// <summary>
		/// Reads 4 values: name, speed, start time and duration.
		/// </summary>
		BulletSpeedParams GetBulletSpeedParams(string args)
		{
			var values = args.GetArgs();
			BulletSpeedParams _fireballParams = new BulletSpeedParams
			{
				effectName = values[0]
				, speed = values[1].ToSingle()
				, startAt = values[2].ToInt32()
				, time = values[3].ToInt32()
			};

			return _fireballParams;
		}

		/// <summary>
		/// Unlike the other firing methods, this one does not check isInjection and only needs a
		/// template.
		/// </summary>
		public void Shashutsu_RangerJobEffect(string args)
		{
			if (currentEffect == null)
			{
				return;
			}

			var _fireballParams = GetFireballParams(args);
			_fireballParams.IsTurret = true;
			ShashutsuActual(_fireballParams);
		}
	}
}
