/*
 * Tints and animates a battle actor's model materials to show damage, death, rage, status
 * ailments, ult and boss entry, and tracks the model's breakable, hit and weak parts. SetActor
 * must run before SetParts, which fills the material and part dictionaries and caches the model
 * Animator that later color, break and position calls read. Color writes go through SetColor and
 * SetPartsColor, where a non-default AnimationEventController.CurrentColor overrides the requested
 * color, and ResetColor picks the state color by a fixed priority. Damage is broadcast over Photon
 * to all clients, and breaking a part plays its animation once and spawns drops. Gimmick info
 * windows are queued through a shared GimmickInfoManager and stopped when this component is
 * destroyed.
 */
using Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Battle
{
	public class ActorEffects : Photon.MonoBehaviour
	{
		private Actor actor;             // 親のActorクラスの取得
		private Animator breakableAnimator;    // 破壊可能部分のAnimator
		private Color nowColor;           // 現在のColor情報

		// 注視すべきパーツの情報
		private IDictionary<int, Material> materialDictionary = new Dictionary<int, Material>(); // マテリアル辞書
		/// <summary>
		/// Filled only for Boss and MidBoss actors, mapping each part id above 1 to the first
		/// Transform seen with it; PlayPartsBreakAnimation uses its position for the break effect.
		/// </summary>
		private IDictionary<int, Transform> breakablePartsDictionary = new Dictionary<int, Transform>(); // パーツ辞書
		/// <summary>
		/// Maps the digit name of a one-character collider child to the first such Transform;
		/// GetPartsPosition and GetPartsTrans fall back to this object when an id is missing.
		/// </summary>
		private IDictionary<int, Transform> hitPartsDictionary = new Dictionary<int, Transform>(); // パーツ辞書
		/// <summary>
		/// Holds every Transform that shares a hit id, the first one first, so a weak icon can
		/// cover all of them.
		/// </summary>
		private IDictionary<int, List<Transform>> weakPartsDictionary = new Dictionary<int, List<Transform>>();  // 弱点パーツ辞書
		/// <summary>
		/// Ids already broken, so PlayPartsBreakAnimation acts once per part and IsPartsBroken can
		/// answer.
		/// </summary>
		private IList<int> brokenPartsIDs = new List<int>();
		/// <summary>
		/// Last rage phase color written by RageRPC, reused by ResetColor so a reset during rage
		/// keeps the current flash phase.
		/// </summary>
		private Color32 currentRageColor = Colors.RageColor1;
		private bool ultHide = false;       // ウルト時に骸っぽくする
		/// <summary>
		/// Set by SetNoChangeDamageColor and cleared by the parameterless ResetColor; while set,
		/// DamageRPC skips tinting.
		/// </summary>
		private bool noDamageColor = false;   // ダメージカラーを上書きするか

		// ギミック情報のUI
		private GimmickInfoManager gimmickInfoManager;
		/// <summary>
		/// gimmickInfoManager stays null until AddGimmickInfo runs, hence the check before asking
		/// the shared queue to stop entries for this instance.
		/// </summary>
		private void OnDestroy()
		{
			if(gimmickInfoManager != null)
			{
                gimmickInfoManager.GimmickInfoAnimaQueue.Stop(this);
			}
		}

		/// <summary>
		/// ウルト時に骸っぽく染まったかどうか取得
		/// </summary>
		/// <returns></returns>
		public bool GetUltHide()
		{
			return ultHide;
		}

        /// <summary>
        /// 自分を保有するActorをセット
        /// </summary>
        /// <param name="actor"></param>
        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        /// <summary>
        /// マテリアル初期化処理
        /// </summary>
        public void SetParts()
        {
            // Every later Animator use checks for null, so a model without an Animator only loses
            // break, burst and effect flags.
            breakableAnimator = actor.ModelTransform.GetComponent<Animator>();
            // Neutral grey starting value for nowColor, which Raise copies as its base color.
            nowColor = new Color(.5f, .5f, .5f, 1);
            // Passing true includes inactive children, so hidden parts are registered too.
            var children = actor.ModelTransform.GetComponentsInChildren<Transform>(true);

            // マテリアルを取得して辞書に登録
            int id = 1;
            if (children != null)
            {
                Renderer rdr;
                for (int i = 0; i < children.Length; ++i)
                {
                    rdr = children[i].GetComponent<Renderer>();

                    // particleならパス
                    if (children[i].gameObject.name.HasString("UniqueEff") && rdr != null)
                    {
                        continue;
                    }

                    // マテリアルが登録されているかチェック
                    if (rdr != null && rdr.material != null)
                    {
                        // パーツIDを取得                    
                        var key = rdr.material.name;
                        // For UnitID 12 the prefix is "m0012_", so a material named "m0012_3_m
                        // (Instance)" becomes "3" after these three replacements and gives id 3.
                        key = key.Replace("m" + actor.Status.UnitID.ToString().PadLeft(4, '0') + "_", string.Empty);
                        key = key.Replace("_m (Instance)", string.Empty);
                        key = key.Replace("(Instance)", string.Empty);

                        // Names that don't reduce to an integer fall back to id 1, which is never
                        // registered as breakable.
                        if (int.TryParse(key, out id))
                        {
                            id = Convert.ToInt32(key);
                        }
                        else
                        {
                            id = 1;
                        }

                        // 数字が登録されているかチェック
                        if (!materialDictionary.ContainsKey(id))
                        {
                            // The first renderer for an id owns the dictionary material; later
                            // renderers with that id are switched to the same instance, so one
                            // color write tints the whole part.
                            materialDictionary.Add(id, rdr.material);
                        }
                        else
                        {
                            // Objects named shadow or unique_tex, or containing Circle, keep their
                            // own material and so are not tinted with their part.
                            if (children[i].name != "shadow" && children[i].name != "unique_tex" && children[i].name.IndexOf("Circle") == -1)
                            {
                                rdr.material = materialDictionary[id];
                            }
                        }
                    }

                    // ボスキャラの場合
                    if (actor.Status.ActorType == ActorType.Boss || actor.Status.ActorType == ActorType.MidBoss)
                    {
                        // 破壊可能部位の設定
                        if (id > 1 && !breakablePartsDictionary.ContainsKey(id))
                        {
                            // Only the first Transform seen for an id above 1 is kept.
                            breakablePartsDictionary.Add(id, children[i]);
                        }

                        // Colliderを持っているならPartsColliderObserverコンポーネントを設定
                        if (children[i] != actor.ModelTransform && children[i].GetComponent<Collider2D>() != null
                            && children[i].gameObject.name.Length == 1)
                        {
                            // Hit colliders are children other than the model root that have a
                            // Collider2D and a one-character name such as "2"; each gets a
                            // PartsColliderObserver bound to the actor.
                            var partsHit = children[i].GetComponent<PartsColliderObserver>();
                            if (partsHit == null)
                            {
                                partsHit = children[i].gameObject.AddComponent<PartsColliderObserver>();
                            }

                            partsHit.SetActor(actor);

                            int hitIndex;
                            // A non-digit one-character name still gets the observer but no
                            // dictionary entry.
                            bool isNumeric = int.TryParse(children[i].gameObject.name, out hitIndex);
                            // The first child with a given digit becomes the hit part; later ones
                            // with that digit are only appended to its weak-part list.
                            if (isNumeric && !hitPartsDictionary.ContainsKey(hitIndex))
                            {
                                hitPartsDictionary.Add(hitIndex, children[i]);
                                List<Transform> parts = new List<Transform>();
                                parts.Add(children[i]);
                                weakPartsDictionary.Add(hitIndex, parts);
                            }
                            else if (isNumeric && hitPartsDictionary.ContainsKey(hitIndex))
                            {
                                weakPartsDictionary[hitIndex].Add(children[i]);
                            }
                        }
                    }
                }
            }

            // 弱点アイコンを作る
            if (actor.Status.ActorType == ActorType.Boss)
            {
                // Assumes a Boss actor's Status is an EnemyActorStatus; the cast throws otherwise.
                List<int> weakpoints = ((EnemyActorStatus)actor.Status).GetWeakpoints();
                if (weakpoints != null)
                {
                    for (int i = 0; i < weakpoints.Count; ++i)
                    {
                        // Weak point ids with no matching hit collider are skipped.
                        if (!weakPartsDictionary.ContainsKey(weakpoints[i]))
                            continue;

                        List<Transform> partsList = weakPartsDictionary[weakpoints[i]];
                        // The icon offset is the first Transform's BoxCollider2D offset scaled by
                        // UnitSize, so that Transform needs a BoxCollider2D, not just any
                        // Collider2D.
                        Singleton<BattleUIController>.Instance.SetWeakIcon(partsList, partsList[0].GetComponent<BoxCollider2D>().offset * actor.UnitSize);
                    }
                }
            }
        }

		// 武器の場合
		public void SetWeaponMaterial(Transform weaponTransform)
		{
			// Every weapon renderer shares slot 15214 in materialDictionary: the first registers
			// its material and the rest are switched to it, so SetColor tints the weapon with the
			// body.
			var children = weaponTransform.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; ++i)
			{
				var rdr = children[i].GetComponent<Renderer>();
				if (rdr != null && rdr.material != null)
				{
					if (!materialDictionary.ContainsKey(15214))
					{
						materialDictionary.Add(15214, children[i].GetComponent<Renderer>().material);
					}
					else
					{
						rdr.material = materialDictionary[15214];
					}
				}

			}

			// エフェクト受付地点のサイズ調整
			foreach (Transform child in weaponTransform)
			{
				foreach (Transform grandchild in child)
				{
					// Divides x and y scale of each grandchild by UnitSize, e.g. UnitSize 2 turns
					// 1 into 0.5, leaving z alone; a second call on the same weapon divides again.
					grandchild.localScale = new Vector3(grandchild.localScale.x / actor.UnitSize, grandchild.localScale.y / actor.UnitSize, grandchild.localScale.z);
				}
			}
		}

		// マテリアルの色を設定
		void SetColor(Color color)
		{
			// Writes every registered part; nowColor then records what was shown, the
			// animation-event color when one is active, otherwise the requested one.
			foreach (var key in materialDictionary.Keys)
			{
				SetPartsColor(key, color);
			}
			if (actor.AnimationEventController.CurrentColor != Colors.DefaultColor)
            {
                nowColor = actor.AnimationEventController.CurrentColor;
			}
            else
            {
                nowColor = color;
            }
		}

		// 部位ごとのマテリアルの色を設定
		void SetPartsColor(int partsID, Color color)
		{
			// Unknown or destroyed materials are ignored, so callers may pass any part id.
			if (!materialDictionary.ContainsKey(partsID) || materialDictionary[partsID] == null)
			{
				return;
			}

			// A non-default CurrentColor from animation events wins over every state color,
			// including damage red.
			if (actor.AnimationEventController.CurrentColor != Colors.DefaultColor)
			{
				materialDictionary[partsID].color = actor.AnimationEventController.CurrentColor;
			}
			else
			{
				materialDictionary[partsID].color = color;
			}
		}

		// Animation Eventからよばれるマテリアルの色を設定するメソッド
		public void SetAnimaEventColor(Color color)
		{
            SetColor(color);
		}

		// すべての状態異常、ダメージフラグ、UL骸化を解除
		public void ResetColor()
		{
			// Clears the damage-tint suppression and the ult-hide flag first, so later DamageRPC
			// calls tint again.
			SetNoChangeDamageColor(0);
			ultHide = false;

			// Checks run in priority order and the first match wins: death, rage, speed boost,
			// ailments in the listed order, regeneration, then default.
			if (!actor.Status.IsAlive)
			{
				SetColor(Colors.DeathColor);
				return;
			}
			if (actor.Status.State == State.Rage)
			{
                SetColor(currentRageColor);
                return;
			}
			if (actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
                SetColor(Colors.MoveSpeedBoostColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Poison))
            {
                SetColor(Colors.PoisonColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Paralysis))
            {
                SetColor(Colors.ParalysisColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Freeze))
            {
                SetColor(Colors.FreezeColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Burn))
            {
                SetColor(Colors.BurnColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Feather))
            {
                SetColor(Colors.FloatingColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Curse))
            {
                SetColor(Colors.CurseColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Silence))
            {
                SetColor(Colors.SilenceColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Rust))
            {
                SetColor(Colors.CorrosionColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Bind))
            {
                SetColor(Colors.BindColor);
                return;
            }
            // The regeneration tint shows only while HP exceeds RemainHP.
            if (actor.Status.HasStatusChange(StatusChanges.Regenerate) && actor.Status.HP > actor.Status.RemainHP)
            {
                SetColor(Colors.RegenColor);
                return;
            }
            // 通常
            SetColor(Colors.DefaultColor);

            // Only the default branch turns UniqueEff_off back off; every earlier branch returns
            // before this.
            if (breakableAnimator!=null)
                breakableAnimator.SetBool("UniqueEff_off", false);
        }

		/// <summary>
		/// Per-part variant used after part damage: same priority, but it also matches GradeUp
		/// ailments and IsParalysisEffecting, and tints only the given part except on death, which
		/// recolors the whole actor; it leaves noDamageColor and ultHide untouched.
		/// </summary>
		public void ResetColor(int partsID)
		{
			if (!actor.Status.IsAlive)
			{
				SetColor(Colors.DeathColor);
				return;
			}
			if (actor.Status.State == State.Rage)
			{
                SetPartsColor(partsID, currentRageColor);
                return;
			}
			if (actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
                SetPartsColor(partsID, Colors.MoveSpeedBoostColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Poison) || actor.Status.HasStatusAilment(StatusAilment.GradeUpPoison))
            {
                SetPartsColor(partsID, Colors.PoisonColor);
                return;
            }
            if (actor.Status.IsParalysisEffecting())
            {
                SetPartsColor(partsID, Colors.ParalysisColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Freeze) || actor.Status.HasStatusAilment(StatusAilment.GradeUpFreeze))
            {
                SetPartsColor(partsID, Colors.FreezeColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Burn) || actor.Status.HasStatusAilment(StatusAilment.GradeUpBurn))
            {
                SetPartsColor(partsID, Colors.BurnColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Feather) || actor.Status.HasStatusAilment(StatusAilment.GradeUpFeather))
            {
                SetPartsColor(partsID, Colors.FloatingColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Curse) || actor.Status.HasStatusAilment(StatusAilment.GradeUpCurse))
            {
                SetPartsColor(partsID, Colors.CurseColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Silence) || actor.Status.HasStatusAilment(StatusAilment.GradeUpSilence))
            {
                SetPartsColor(partsID, Colors.SilenceColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Rust))
            {
                SetPartsColor(partsID, Colors.CorrosionColor);
                return;
            }
            if (actor.Status.HasStatusAilment(StatusAilment.Bind))
            {
                SetPartsColor(partsID, Colors.BindColor);
                return;
            }
            if (actor.Status.HasStatusChange(StatusChanges.Regenerate) && actor.Status.HP > actor.Status.RemainHP)
            {
                SetPartsColor(partsID, Colors.RegenColor);
                return;
            }
            // 通常
            SetPartsColor(partsID, Colors.DefaultColor);
        }

		/* DAMAGING */
		/// <summary>
		/// ダメージを受けた時キャラクターを赤く染める
		/// </summary>
		public void Damage(int partsID)
		{
			// Broadcasts to every client, this one included; the id is narrowed to short for the
			// RPC, so part ids must fit in a short.
			base.StopCoroutine("DamageRPC");
			photonView.RPC("DamageRPC", PhotonTargets.All, (short)partsID);
		}

		/// <summary>
		/// ダメージ時赤く染めるのをオフにする
		/// </summary>
		public void SetNoChangeDamageColor(int flag)
		{
			// Only 1 enables suppression; any other value clears it.
			noDamageColor = (flag == 1) ? true : false;
		}

		[PunRPC]
		IEnumerator DamageRPC(short partsID)
		{

			// ウルト中でないのに骸だったら解除する
			if (!PhotonSingleton<BattleManager>.Instance.InUlt && ultHide == true)
			{
				// An ultHide left over from an ended ult would otherwise send the end of this
				// flash back to the hidden color.
				ultHide = false;
			}

			if (noDamageColor)
			{
				yield break;
			}

			/* PARTS COLLISION COLOR */
			// ダメージを受けたら色を変える
			if (actor.Status.ActorType == ActorType.Ally)
			{
				// Allies flash the whole model, other actor types only the part that was hit.
				SetColor(Colors.DamageColor);
			}
			else // レイド/ボスなど
			{
				SetPartsColor(partsID, Colors.DamageColor);
			}
			// The red tint holds for three Waits.Wait yields before the color is restored.
			for (var i = 0; i < 3; ++i)
			{
				yield return Waits.Wait;
			}
			// Restores through the matching ResetColor, or returns to the ult hidden look while
			// ultHide is still set.
			if (!ultHide)
			{
				if (actor.Status.ActorType == ActorType.Ally)
				{
					ResetColor();
				}
				else
				{
					ResetColor(partsID);
				}
			}
			else
			{
				UltHideColor();
			}
		}

		/* DEAD */
		/// <summary>
		/// 死んだ時にキャラクターをグレーにする
		/// </summary>
		public void Dead()
		{
			SetColor(Colors.DeathColor);
			return;
		}

		/* RAGE */
		public void RageColor()
		{
			// Each client already runs Rage through the status change, so the flash starts here.
			base.StopCoroutine("RageRPC");
			// Stopping first keeps a single flash loop running when rage is triggered again.
			base.StartCoroutine("RageRPC");
        }
		[PunRPC]
		IEnumerator RageRPC()
		{
			// Alternates RageColor1 and RageColor2 every 15 yields while the actor is alive and in
			// rage; during an ult neither the color nor currentRageColor changes.
			while (actor.Status.IsAlive && actor.Status.State == State.Rage)
			{
				if (!PhotonSingleton<BattleManager>.Instance.InUlt)
				{
                    currentRageColor = Colors.RageColor1;
					SetColor(Colors.RageColor1);
				}
				for (int i = 0; i < 15; i++)
				{
					if (!actor.Status.IsAlive && actor.Status.State != State.Rage)
						break;
					yield return Waits.Wait;
				}
				if (!PhotonSingleton<BattleManager>.Instance.InUlt)
				{
                    currentRageColor = Colors.RageColor2;
                    SetColor(Colors.RageColor2);
				}
				for (int i = 0; i < 15; i++)
				{
					if (!actor.Status.IsAlive && actor.Status.State != State.Rage)
						break;
					yield return Waits.Wait;
				}
			}
			// Restores the state color once the loop ends.
			ResetColor();
		}

		/// <summary>
		/// キャラクターの色を点滅させるCoroutine
		/// </summary>
		/// <param name="color1"></param>
		/// <param name="color2"></param>
		/// <param name="flashingTime"></param>
		/// <param name="isAction"></param>
		/// <returns></returns>
		IEnumerator FlashingColor(Color color1, Color color2, float flashingTime, Func<bool> isAction)
		{
			// Stops at once for a missing predicate or a non-positive period.
			if (isAction == null)
			{
				yield break;
			}
			if (flashingTime <= 0)
			{
				yield break;
			}
			float time = 0f;
			float flashingHalfTime = flashingTime / 2;
			while (isAction())
			{
				// time counts yields and leap is a triangle wave over flashingTime: with
				// flashingTime 10, time 3 gives 0.6, time 5 gives 1, time 7 gives 1 - 2/5 = 0.6,
				// and time 10 wraps to 0.
				var leap = (((time % flashingTime) > flashingHalfTime) ?
					(1f - (((time % flashingTime) - flashingHalfTime) / flashingHalfTime)) :
					((time % flashingTime) / flashingHalfTime));
				SetColor(Color.Lerp(color1, color2, leap));
				yield return Waits.Wait;
				time++;
			}
			ResetColor();
		}

		/* INVINCIBLE */
		public void InvincibleColor()
		{
		}


		/* REGENERATE */
		/// <summary>
		/// キャラクターを緑っぽく染める
		/// </summary>
		public void RegenColor()
		{
			// Does nothing while death, rage, speed boost or any listed ailment applies, so those
			// colors stay; otherwise chooses between the regen tint and default.
			if (!actor.Status.IsAlive)
			{
				return;
			}
			if (actor.Status.State == State.Rage)
			{
				return;
			}
			if (actor.Status.HasStatusChange(StatusChanges.MoveSpeedBoost))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Poison) || actor.Status.HasStatusAilment(StatusAilment.GradeUpPoison))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Paralysis) || actor.Status.HasStatusAilment(StatusAilment.GradeUpParalysis))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Freeze) || actor.Status.HasStatusAilment(StatusAilment.GradeUpFreeze))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Burn) || actor.Status.HasStatusAilment(StatusAilment.GradeUpBurn))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Feather) || actor.Status.HasStatusAilment(StatusAilment.GradeUpFeather))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Curse) || actor.Status.HasStatusAilment(StatusAilment.GradeUpCurse))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Silence) || actor.Status.HasStatusAilment(StatusAilment.GradeUpSilence))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Rust))
			{
				return;
			}
			if (actor.Status.HasStatusAilment(StatusAilment.Bind))
			{
				return;
			}
			if (actor.Status.HasStatusChange(StatusChanges.Regenerate) && actor.Status.HP > actor.Status.RemainHP)
			{
				SetColor(Colors.RegenColor);
			}
			else
			{
				SetColor(Colors.DefaultColor);
			}
		}

		/// <summary>
		/// ウルト中に透明で骨格が表示されている状態
		/// </summary>
		public void UltHideColor()
		{
			// ultHide becomes true only while an ult is in progress; the hidden color is applied
			// either way.
			ultHide = PhotonSingleton<BattleManager>.Instance.InUlt ? true : false;
			SetColor(Colors.UltHideColor);

            // ResetColor's default branch and BossAppear set this flag back to false.
            if (breakableAnimator != null)
                breakableAnimator.SetBool("UniqueEff_off", true);
		}

		public void SetWorldSpaceEffect()
		{
			if(breakableAnimator!=null)
				breakableAnimator.SetBool("WorldSpaceEffect", PhotonSingleton<BattleManager>.Instance.InUlt ? false:true);
		}

		/* STATUS */
		public void StatusColor(StatusAilment status)
		{
			// Maps the given ailment, and its GradeUp variant where one exists, to its color for
			// the whole model; unlisted values leave the color unchanged.
			if (status == StatusAilment.Poison || status == StatusAilment.GradeUpPoison)
			{
				SetColor(Colors.PoisonColor);
			}
			if (status == StatusAilment.Paralysis || status == StatusAilment.GradeUpParalysis)
			{
				SetColor(Colors.ParalysisColor);
			}
			if (status == StatusAilment.Poison || status == StatusAilment.GradeUpPoison)
			{
				SetColor(Colors.PoisonColor);
			}
			if (status == StatusAilment.Freeze || status == StatusAilment.GradeUpFreeze)
			{
				SetColor(Colors.FreezeColor);
			}
			if (status == StatusAilment.Burn || status == StatusAilment.GradeUpBurn)
			{
				SetColor(Colors.BurnColor);
			}
			if (status == StatusAilment.Feather || status == StatusAilment.GradeUpFeather)
			{
				SetColor(Colors.FloatingColor);
			}
			if (status == StatusAilment.Curse || status == StatusAilment.GradeUpCurse)
			{
				SetColor(Colors.CurseColor);
			}
			if (status == StatusAilment.Silence || status == StatusAilment.GradeUpSilence)
			{
				SetColor(Colors.SilenceColor);
			}
			if (status == StatusAilment.Rust)
			{
				SetColor(Colors.CorrosionColor);
			}
			if (status == StatusAilment.Bind)
			{
				SetColor(Colors.BindColor);
			}
		}

		/* RAIZE */
		/// <summary>
		/// 浮遊状態の時キャラクターのマテリアルを変化させる
		/// </summary>
		public IEnumerator Raise()
		{
			// Starts opaque and steps alpha by dlt on each yield, flipping dlt's sign whenever
			// alpha leaves the 0 to 1 range; color is a struct copy, so nowColor's RGB is kept.
			var alpha = 1.0f;
			var dlt = -1.0f;
			var color = nowColor;
			// Blinks for as long as the actor stays in GroundPassive.
			while (actor.GetCurrentAnimName() == UnitAnimName.GroundPassive)
			{
				yield return Waits.Wait;
				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					// An ult ends the effect at once, without ResetColor.
					yield break;
				}

				alpha += dlt;
				if (alpha < 0 || 1 < alpha)
				{
					dlt *= -1;
				}

				color.a = alpha;
				SetColor(color);
			}

			// Once GroundPassive ends, tells the move class the raise is over and blinks 30 more
			// yields.
			actor.GetMoveClass().Raise(false);
			for (int i = 0; i < 30; ++i)
			{
				yield return Waits.Wait;
				if (PhotonSingleton<BattleManager>.Instance.InUlt)
				{
					yield break;
				}

				alpha += dlt;
				if (alpha < 0 || 1 < alpha)
				{
					dlt *= -1;
				}

				color.a = alpha;
				SetColor(color);
			}

			color.a = 1.0f;
			// ResetColor chooses the final color from the actor's state.
			ResetColor();
		}

		/// <summary>
		/// 浮遊状態の時キャラクターのマテリアルを変化させるコルーチンを終了する
		/// </summary>
		public void StopRaise()
		{
			// Name-based StopCoroutine only stops a Raise that was started with StartCoroutine by
			// name.
			StopCoroutine("Raise");
		}

		/* WARNING BOSS */
		/// <summary>
		/// ボス登場の時のキャラクターのマテリアル変化
		/// </summary>
		/// <returns></returns>
		public IEnumerator BossAppear()
		{
			// Clears the ult hidden look first so the entrance starts from the boss-appear color.
			if (breakableAnimator!=null)
				breakableAnimator.SetBool("UniqueEff_off", false);

			ultHide = false;

			var color = Colors.BossAppearColor;
			SetColor(color);
			const int alphaTime = 20;
			// Alpha rises by 1/20 = 0.05 over 20 yields, then holds 25 yields, then R, G and B
			// each rise by 0.5/25 = 0.02 over 25 yields, 0.5 in total.
			var alphaDlt = 1.0f / alphaTime;
			const int WaitingTime = 25;
			const int rbgTime = 25;
			var rbgDlt = 0.5f / rbgTime;
			for (int i = 0; i < alphaTime; i++)
			{
				yield return Waits.Wait;
				color.a += alphaDlt;
				SetColor(color);
			}
			color.a = 1.0f;
			SetColor(color);
			for (int i = 0; i < WaitingTime; i++)
			{
				yield return Waits.Wait;
			}
			for (int i = 0; i < rbgTime; i++)
			{
				yield return Waits.Wait;
				color.r += rbgDlt;
				color.g += rbgDlt;
				color.b += rbgDlt;
				SetColor(color);
			}
			// Ends at grey 0.5 with full alpha whatever BossAppearColor's RGB was.
			color.r = 0.5f;
			color.g = 0.5f;
			color.b = 0.5f;
			SetColor(color);
		}

        /* Animator */
        public void PlayPartsBreakAnimation(int partsID, bool isOnlyAnimation = false)
		{
			// 部位ダメージが入ってきたら
			if (breakableAnimator == null || brokenPartsIDs.Contains(partsID))
			{
				// Runs once per part id, and not at all without an animator; the animator bool
				// named after the id, e.g. "3", starts the break.
				return;
			}
			// 壊した部位IDの記録
			brokenPartsIDs.Add(partsID);

			// 破壊アニメション開始
			breakableAnimator.SetBool(partsID.ToString(), true);

			// イベントで見た目だけ更新する場合はパーティクルとシールドドロップを呼ばない
			if (isOnlyAnimation)
			{
				return;
			}

			// ユニークアーツパーティクル開始
			if (breakablePartsDictionary.ContainsKey(partsID))
			{
				// The break effect plays only for ids registered as breakable parts; drops run
				// either way.
				Singleton<BattleEffectManager>.Instance.PlayPartsBreakEffect(breakablePartsDictionary[partsID].position);
			}
			DropWhenPartsBreak(partsID);
		}

		public bool IsPartsBroken(int partsID)
		{
			return brokenPartsIDs.Contains(partsID);
		}

		// 問答無用でBurst発動させる時はtrue
		public void SetBurst(int num)
		{
			// Writes the "burst" integer parameter; ignored without an animator.
			if (breakableAnimator == null)
			{
				return;
			}
			breakableAnimator.SetInteger("burst", num);
		}

		/* EFFECT */
		/// <summary>
		/// エフェクトを当てるパーツの位置を取得
		/// </summary>
		/// <param name="partsID"></param>
		/// <returns></returns>
		public Vector2 GetPartsPosition(int partsID)
		{
			// Ids without a hit collider fall back to this object's position.
			if (hitPartsDictionary.ContainsKey(partsID))
			{
				return hitPartsDictionary[partsID].position;
			}
			return transform.position;
		}

		/// <summary>
		/// エフェクトを当てるパーツのTransformを取得
		/// </summary>
		/// <param name="partsID"></param>
		/// <returns></returns>
		public Transform GetPartsTrans(int partsID)
		{
			if (hitPartsDictionary.ContainsKey(partsID))
			{
				return hitPartsDictionary[partsID];
			}
			return transform;
		}

		/* DROP */
		// パーツごとのドロップアイテムの処理
		private void DropWhenPartsBreak(int partsID)
		{
			// オーブドロップ
			DropOrb();
			// A raid battle with drop data for this part uses the raid table; any other case, a
			// raid part with no raid entry included, falls through to the per-actor-type tables.
			if (PhotonSingleton<BattleManager>.Instance.IsRaidBattle && Singleton<BattleMasterDataManager>.Instance.RaidBossPartsDropInfos.ContainsKey(partsID))
			{
				// Each entry is a code: 1, 2 and 3 drop one green, blue and gold engram at the
				// part; other codes drop nothing.
				List<int> dropInfo = Singleton<BattleMasterDataManager>.Instance.RaidBossPartsDropInfos[partsID];
				if (dropInfo != null)
				{
					for (int i = 0; i < dropInfo.Count; ++i)
					{
						switch (dropInfo[i])
						{
							case 1:
								Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GreenEngram, GetPartsPosition(partsID), 1);
								break;
							case 2:
								Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.BlueEngram, GetPartsPosition(partsID), 1);
								break;
							case 3:
								Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GoldEngram, GetPartsPosition(partsID), 1);
								break;
						}
					}
				}
			}
			else
			{
				var actorTypeKeyValue = new Dictionary<int, Dictionary<int, List<DropInfo>>>();
				// Actor types other than Minion, MidBoss and Boss return with no item drops, after
				// the orb has already dropped.
				switch (actor.Status.ActorType)
				{
					case ActorType.Minion:
						actorTypeKeyValue = Singleton<BattleMasterDataManager>.Instance.MinionDropInfos;
						break;
					case ActorType.MidBoss:
						actorTypeKeyValue = Singleton<BattleMasterDataManager>.Instance.MidBossDropInfos;
						break;
					case ActorType.Boss:
						actorTypeKeyValue = Singleton<BattleMasterDataManager>.Instance.BossDropInfos;
						break;
					default:
						return;
				}
				// Assumes these actor types are EnemyActor; DropInfoKey selects the row, then the
				// part id selects the drop list.
				var key = ((EnemyActor)actor).DropInfoKey;
				if (actorTypeKeyValue.ContainsKey(key) && actorTypeKeyValue[key].ContainsKey(partsID))
				{
					List<DropInfo> tmp = actorTypeKeyValue[key][partsID];
					for (int i = 0; i < tmp.Count; ++i)
					{
						// Only DropTypeID 3 entries drop an item, with rarity 1 to 3 mapped to
						// green, blue and gold engrams.
						if (tmp[i].DropTypeID == 3)
						{
							switch (tmp[i].DropRarity)
							{
								case 1:
									Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GreenEngram, GetPartsPosition(partsID), 1);
									break;
								case 2:
									Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.BlueEngram, GetPartsPosition(partsID), 1);
									break;
								case 3:
									Singleton<BattleEffectManager>.Instance.DropItem(DropItemType.GoldEngram, GetPartsPosition(partsID), 1);
									break;
							}
						}
					}
				}
			}
		}


		private void DropOrb()
		{
			// Only the owning client drops orbs; the int Range excludes its upper bound, so the
			// count is 3, 4 or 5.
			if (!photonView.isMine)
			{
				return;
			}
			actor.DropOrb((short)UnityEngine.Random.Range(3, 6));
		}

		/// <summary>
		/// ギミック説明ウィンドウを表示
		/// </summary>
		/// <param name="ability"></param>
		/// <returns></returns>
		public IEnumerator PlayGimmickInfoCoroutine(MonsterAbility ability)
		{
			// Unity's overloaded equality makes this true once the component is destroyed before
			// the queue runs this coroutine.
			if (this == null)
				yield break;

			var window = Singleton<BattleUIController>.Instance.SetGimmickInfo(gameObject, ability);

			// The window stays 1.8 seconds, slides up only when another entry follows this one in
			// the queue, and is destroyed one second later.
			yield return new WaitForSeconds(1.8f);

			// 次のギミックが無ければ上に動かす
			if(window != null && !gimmickInfoManager.GimmickInfoAnimaQueue.IsLast(this))
			{
				window.GetComponent<Animator>().SetTrigger("MoveUp");
            }

            Destroy(window, 1.0f);
		}

		/// <summary>
		/// キャラクターに紐づくギミック説明ウィンドウの予約
		/// </summary>
		/// <param name="burst_time"></param>
		public void AddGimmickInfo(int burst_time)
		{
			// Looks up the GimmickInfoManager on the BattleEffectManager object and adds the queue
			// component the first time; OnDestroy depends on this field being set.
			gimmickInfoManager = Singleton<BattleEffectManager>.Instance.gameObject.GetComponent<GimmickInfoManager>();
			if(gimmickInfoManager.GimmickInfoAnimaQueue == null)
			{
				// キューのアタッチ
				gimmickInfoManager.GimmickInfoAnimaQueue = gimmickInfoManager.gameObject.AddComponent<GimmickInfoAnima>();
            }

			// One queued window per ability returned for burst_time; the iterator bodies don't run
			// until the queue advances them.
			List<MonsterAbility> abitilies = actor.BossMonsterAbilityClass.GetAbility(burst_time);
			for(int i = 0; i < abitilies.Count; ++i)
			{
				gimmickInfoManager.GimmickInfoAnimaQueue.Add(this, PlayGimmickInfoCoroutine(abitilies[i]));
			}
		} 
	}
}
