/*
 * Builds the on-screen boss gimmick information. GimmickInfoController fills one panel with icon,
 * level frame, category, level and, for GradeUpDebuff, a colored debuff name. It also attaches an
 * info text object from BattleEffectManager, whose children named "Value1" and "Value2" get values
 * formatted per ability type. GimmickInfoManager works from each boss's burst-0 abilities.
 * GimmickFocus creates temporary panels, waits a frame, converts their widths to world x extents,
 * destroys them, and passes the span to the camera. ShowGimmickInfoBattleStart starts each boss's
 * info effect and waits a time scaled by gimmick count. GimmickInfoMove keeps a UI element above a
 * target, or moves it away when inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


namespace Battle
{
	public class GimmickInfoController : MonoBehaviour
	{
		public RawImage IconImg = null;
		public RawImage frameImg = null;

		public Text CategoryNameText = null;
		public Text LvText = null;
		public Text DebuffText = null;

		public Transform ContentObj = null;
		public Transform InfoTextObj = null;

		public void SetGimickData(MonsterAbility ability)
		{
			SetIcon(ability);

			SetInfoText(ability);
		}

		public void SetIcon(MonsterAbility ability)
		{
			IconImg.texture = Singleton<BattleEffectManager>.Instance.GetGimmickTexture(ability);

			// The frame texture changes only when a texture exists for this level; otherwise the
			// previous texture stays.
			if (Singleton<BattleEffectManager>.Instance.GimmickLevelTextures.ContainsKey(ability.AbilityLevel))
			{
				frameImg.texture = Singleton<BattleEffectManager>.Instance.GimmickLevelTextures[ability.AbilityLevel];
			}

			CategoryNameText.text = ability.categoryName;
			LvText.text = ability.AbilityLevel.ToString();

			// The debuff text is only switched on here, never off, so a reused panel can keep an
			// earlier debuff label.
			if (ability.AbilityType == MonsterGimmickAbility.GradeUpDebuff)
			{
				DebuffText.gameObject.SetActive(true);
				DebuffText.text = EnchantExtensions.GetDebuffName(ability.Kind);
				DebuffText.color = GetDebuffColor((StatusAilment)ability.Kind);
			}
		}

		private void SetInfoText(MonsterAbility ability)
		{
			// Overwrites the field. If no info object is returned, the panel gets no info text.
			InfoTextObj = Singleton<BattleEffectManager>.Instance.GetGimmickInfo(ability);

			if (InfoTextObj == null)
			{
				return;
			}

			InfoTextObj.SetParent(ContentObj.transform);
			// Scale is reset after reparenting so the object shows at unit scale under the
			// content.
			InfoTextObj.localScale = Vector3.one;

			switch (ability.AbilityType)
			{
				case MonsterGimmickAbility.GradeUpDebuff:
					SetText(InfoTextObj, "Value1", EnchantExtensions.GetDebuffName(ability.Kind), (StatusAilment)ability.Kind);
					break;
				case MonsterGimmickAbility.PushDisabled:
					// Shown as 100 minus the stored value. For example, Value1 30 is displayed as
					// "70".
					SetText(InfoTextObj, "Value1", (100 - ability.Value1).ToString());
					SetText(InfoTextObj, "Value2", (100 - ability.Value2).ToString());
					break;
				case MonsterGimmickAbility.BreakBarrier:
					//none;
					break;
				case MonsterGimmickAbility.RandomHate:
					//none;
					break;
				case MonsterGimmickAbility.HitCorrectionDisabled:
					// Zero shows a fixed label. Any other value shows a ratio, for example 4
					// becomes "1/4".
					SetText(InfoTextObj, "Value1", (ability.Value1 == 0) ? "無効" : "1/" + ability.Value1.ToString());
					break;
				case MonsterGimmickAbility.MinionAffordBreak:
					//none;
					break;
				case MonsterGimmickAbility.GravityUP:
					// Integer division. For example, 250 shows "2" and 99 shows "0".
					SetText(InfoTextObj, "Value1", (ability.Value1 / 100).ToString());
					break;
				case MonsterGimmickAbility.DamageBarrier:
					SetText(InfoTextObj, "Value1", ability.Value1.ToString());
					break;
				case MonsterGimmickAbility.Reborn:
					//none;
					break;
				case MonsterGimmickAbility.Duplicate:
					//none;
					break;
				case MonsterGimmickAbility.Reflection:
					//none;
					break;
				case MonsterGimmickAbility.Prison:
					//none;
					break;
			}
		}

		private void SetText(Transform parent, string childName, string value, StatusAilment debuffType = 0)
		{
			Transform childObj = null;

			// The search covers the parent itself and its active descendants, and the first name
			// match wins.
			Transform[] children = parent.GetComponentsInChildren<Transform>();
			for (int i = 0; i < children.Length; i++)
			{
				if (children[i].name == childName)
				{
					childObj = children[i];
					break;
				}
			}

			if (childObj == null)
			{
				return;
			}

			Text text = childObj.GetComponent<Text>();
			if (text == null)
			{
				return;
			}

			text.text = value;
			text.font = Singleton<BattleEffectManager>.Instance.UltFont;

			// The default of 0 means no color override. Only the GradeUpDebuff case passes a type.
			if (debuffType != 0)
			{
				text.color = GetDebuffColor(debuffType);
			}
		}

		private Color GetDebuffColor(StatusAilment debuffID)
		{
			switch (debuffID)
			{
				case StatusAilment.Poison:        //ユニットイジイジ
					return new Color32(200, 95, 255, 255);
				case StatusAilment.Paralysis:       //麻痺
					return new Color32(220, 220, 220, 255);
				case StatusAilment.Freeze:      //凍結
					return new Color32(0, 180, 255, 255);
				case StatusAilment.Burn:        //火傷
					return new Color32(255, 100, 0, 255);
				case StatusAilment.Feather:          //バリア無効
					return new Color32(0, 255, 255, 255);
				case StatusAilment.Curse:          //呪い
					return new Color32(160, 100, 255, 255);
				case StatusAilment.Silence:          //スキル封印
					return new Color32(50, 200, 200, 255);
				case StatusAilment.Blind:         //目眩まし
					return new Color32(160, 160, 160, 255);
				case StatusAilment.Death:     //死の宣告
					return new Color32(255, 60, 60, 255);
				case StatusAilment.Confusion:      //混乱
					return new Color32(255, 255, 0, 255);
				case StatusAilment.Charm:        //魅了
					return new Color32(255, 160, 255, 255);
				// Ailments not listed fall back to the shared default color.
				default:
					return Colors.DefaultColor;
			}
		}
	}

	public class GimmickInfoAnima : WaitActionBase<ActorEffects>
	{
		public bool IsLast(ActorEffects actor)
		{
			// True when the entry in wait stored for this actor has a Count of zero.
			return wait[actor].Count == 0;
		}
	}

	public class GimmickInfoManager : MonoBehaviour
	{
		public GimmickInfoAnima GimmickInfoAnimaQueue = null;

		public int GetMaxGimmickCount(List<Actor> bosses)
		{
			int Count = 0;

			for (int i = 0; i < bosses.Count; i++)
			{
				// Only burst-0 abilities are counted, so the result is the largest burst-0 ability
				// count among the bosses.
				if (Count < bosses[i].BossMonsterAbilityClass.GetAbility(0).Count)
				{
					Count = bosses[i].BossMonsterAbilityClass.GetAbility(0).Count;
				}
			}

			return Count;
		}

		public IEnumerator GimmickFocus(List<Actor> bosses)
		{
			int gimmickCount = GetMaxGimmickCount(bosses);

			List<GimmickInfoController> gimmickObjlist = new List<GimmickInfoController>();

			float max = 0;
			float min = 0;

			for (int b = 0; b < bosses.Count; b++)
			{
				List<MonsterAbility> list = bosses[b].BossMonsterAbilityClass.GetAbility(0);
				for (int i = 0; i < list.Count; i++)
				{
					// Controllers are added in ability order, so index i here matches list[i] in
					// the measuring loop below.
					gimmickObjlist.Add(Singleton<BattleUIController>.Instance.GetGimmickWidth(bosses[b].gameObject, list[i]));
				}

				// Waits one frame after creating the panels so their sizes are read afterwards.
				yield return new WaitForEndOfFrame();

				Vector2 size = Singleton<BattleUIController>.Instance.GetCanvasSize();

				for (int i = 0; i < list.Count; i++)
				{
					// Converts half the panel width from canvas units to world units, which
					// simplifies to (width / 2) * orthographicSize / canvas height. For example,
					// width 400 on a 1080-high canvas with orthographicSize 5 gives 200 * 5 / 1080
					// ≈ 0.93.
					float Xsize = ((RectTransform)gimmickObjlist[i].ContentObj).sizeDelta.x / 2 / size.x * Camera.main.orthographicSize * size.x / size.y;

					// The first panel of the first boss seeds max and min. Later panels only widen
					// the span.
					if (b == 0 && i == 0)
					{
						max = bosses[b].transform.position.x + Xsize;
						min = bosses[b].transform.position.x - Xsize;
					}
					if (max < bosses[b].transform.position.x + Xsize)
					{
						max = bosses[b].transform.position.x + Xsize;
					}
					if (min > bosses[b].transform.position.x - Xsize)
					{
						min = bosses[b].transform.position.x - Xsize;
					}
					// Destroyed at once because these panels exist only to be measured.
					DestroyImmediate(gimmickObjlist[i].gameObject);
				}

				gimmickObjlist.Clear();
			}

			// Without any gimmicks, the camera simply centers on the first boss.
			if (gimmickCount == 0)
			{
				PhotonSingleton<CameraManager>.Instance.Focus(bosses[0].gameObject.transform.position.x);
			}
			else
			{
				PhotonSingleton<CameraManager>.Instance.Gimmickfocus(bosses[0].gameObject.transform.position.x, true, bosses, max, min, gimmickCount);
			}
		}

		public IEnumerator ShowGimmickInfoBattleStart(List<Actor> bosses)
		{
			for (int i = 0; i < bosses.Count; i++)
			{
				bosses[i].Effects.AddGimmickInfo(0);
			}

			int gimmickCount = GetMaxGimmickCount(bosses);
			// The wait is the larger of 1.8 × count + 1 and 3 seconds. For example, 0 or 1
			// gimmicks give 3 seconds, and 2 give 4.6 seconds.
			float wait = ((1.8f * gimmickCount) + 1) > 3f ? (1.8f * gimmickCount) + 1 : 3f;

			yield return new WaitForSeconds(wait);
		}
	}

	public class GimmickInfoMove : MonoBehaviour
	{
		private Vector3 calcVec3 = Vector3.zero;
		private GameObject target;
		private bool IsInit = false;
		private bool noActive = false;
		private Vector2 size;
		private Vector3 pos;

		private void Update()
		{
			if (!IsInit)
			{
				return;
			}

			if (target != null)
			{
				updatePosition();
			}
		}

		private void updatePosition()
		{
			if (!noActive)
			{
				// Aims 2 world units above the target.
				calcVec3.Set(target.transform.position.x, target.transform.position.y + 2.0f, target.transform.position.z);

				pos = Camera.main.WorldToViewportPoint(calcVec3);

				// Viewport coordinates run from 0 to 1, so they are scaled by the given size; z is
				// fixed at -9.
				pos.Set(pos.x * size.x, pos.y * size.y, -9f);
			}
			else
			{
				// While hidden, the element is placed at x 3000 rather than deactivated.
				pos.Set(3000, 0, -9f);
			}
			transform.localPosition = pos;
		}

		public void Init(GameObject target, Vector2 size)
		{
			this.size = size;
			this.target = target;

			// Positions once at once so the element does not show at a stale spot before Update
			// takes over.
			updatePosition();
			IsInit = true;
		}

		public void SetActive(bool flag)
		{
			// Stored inverted, so SetActive(false) makes updatePosition park the element.
			noActive = !flag;
		}
	}
}
