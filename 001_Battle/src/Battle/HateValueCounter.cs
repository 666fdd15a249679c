/*
 * Draws two hate numbers above an enemy actor with digit sprites. The lower row is the hate this
 * actor holds for the local player's actor. The upper row, in yellow and 0.4 units higher, is the
 * hate toward whoever tops this actor's list. Start builds the sprite layout by cloning a fourth
 * digit and then the whole row, and LateUpdate redraws both numbers every frame. SetActor must be
 * called before Start runs, because Start already reads the actor's hate value.
 */
using System;
using UnityEngine;

namespace Battle
{
	public class HateValueCounter : MonoBehaviourCustom
	{
		/// <summary>
		/// Scale applied to the root and to every digit; each digit pass applies it to the digits
		/// again.
		/// </summary>
		private Vector3 scl = new Vector3(0.7f, 0.7f, 1f);
		/// <summary>
		/// Enemy whose hate is displayed; set through SetActor.
		/// </summary>
		private Actor actor;
		private Animation myAnim;
		private GameObject master;
		/// <summary>
		/// Scratch values shared by both digit passes; each pass overwrites them before use.
		/// </summary>
		private int hateValue;
		private string hateValueStr;
		private SpriteRenderer digit1Renderer;
		private SpriteRenderer digit2Renderer;
		private SpriteRenderer digit3Renderer;
		private SpriteRenderer digit4Renderer;
		private SpriteRenderer topDigit1Renderer;
		private SpriteRenderer topDigit2Renderer;
		private SpriteRenderer topDigit3Renderer;
		private SpriteRenderer topDigit4Renderer;
		/// <summary>
		/// Actor at the top of this enemy's hate list, or null; refreshed every frame by
		/// SetDigits2.
		/// </summary>
		private Actor hateTop;

		private void Start()
		{
			this.myAnim = base.GetComponent<Animation>();
			// The prefab supplies only three digits under master; the fourth digit and the whole
			// upper row are built here.
			this.master = base.transform.Find("master").gameObject;
			Transform digit1 = base.transform.Find("master/digit_01");
			this.digit1Renderer = digit1.GetComponent<SpriteRenderer>();
			// Each digit's material takes the shared digit colour and alpha textures from
			// BattleEffectManager.
			digit1.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
			digit1.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
			Transform digit2 = base.transform.Find("master/digit_02");
			this.digit2Renderer = digit2.GetComponent<SpriteRenderer>();
			digit2.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
			digit2.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
			Transform digit3 = base.transform.Find("master/digit_03");
			this.digit3Renderer = digit3.GetComponent<SpriteRenderer>();
			digit3.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
			digit3.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
			// The fourth digit is a clone of the third, so it carries the same renderer setup; it
			// is then placed at x = -1.2 in master's space.
			GameObject digit4 = UnityEngine.Object.Instantiate<GameObject>(digit3.gameObject);
			digit4.transform.parent = this.master.transform;
			digit4.name = "digit_04";
			Vector3 localPosition = digit3.localPosition;
			localPosition.x = -1.2f;
			digit4.transform.localPosition = localPosition;
			this.digit4Renderer = digit4.GetComponent<SpriteRenderer>();
			// master is cloned only after digit_04 has been parented to it, so topMaster also has
			// four digits and the topMaster/digit_04 lookup below succeeds.
			GameObject topMaster = UnityEngine.Object.Instantiate<GameObject>(this.master);
			topMaster.transform.parent = this.master.transform.parent;
			topMaster.name = "topMaster";
			localPosition = this.master.transform.localPosition;
			localPosition.y += 0.4f;
			// topMaster keeps master's position raised by 0.4, with unit local scale, before the
			// root itself is scaled by scl.
			topMaster.transform.localPosition = localPosition;
			topMaster.transform.localScale = Vector3.one;
			this.topDigit1Renderer = base.transform.Find("topMaster/digit_01").GetComponent<SpriteRenderer>();
			this.topDigit2Renderer = base.transform.Find("topMaster/digit_02").GetComponent<SpriteRenderer>();
			this.topDigit3Renderer = base.transform.Find("topMaster/digit_03").GetComponent<SpriteRenderer>();
			this.topDigit4Renderer = base.transform.Find("topMaster/digit_04").GetComponent<SpriteRenderer>();
			this.topDigit1Renderer.color = Color.yellow;
			this.topDigit2Renderer.color = Color.yellow;
			this.topDigit3Renderer.color = Color.yellow;
			this.topDigit4Renderer.color = Color.yellow;
			base.transform.localScale = this.scl;
			// Draws the first value at once so the row is right before the first LateUpdate.
			this.SetDigits();
		}

		public void SetActor(Actor actor)
		{
			this.actor = actor;
		}

		private void LateUpdate()
		{
			// Nothing is drawn until both this actor and the local player's actor exist.
			if (this.actor == null || PhotonSingleton<BattleManager>.Instance.MyActor == null)
			{
				return;
			}
			// Only the lower row is hidden outside battle; topMaster is a separate object and
			// stays visible.
			if (!PhotonSingleton<BattleManager>.Instance.InBattle)
			{
				this.master.SetActive(false);
			}
			else
			{
				this.master.SetActive(true);
			}
			// SetDigits2 runs after SetDigits, so any root position it sets replaces the one
			// SetDigits chose.
			this.SetDigits();
			this.SetDigits2();
		}

		/// <summary>
		/// Reads the hate between this actor and the local player's actor, then picks a branch by
		/// digit count. digit1 holds the ones place, as the two-digit branch shows with % 10, and
		/// unused higher digits are hidden. The root moves right as digits are added: x is 0, 0.15,
		/// 0.3 or 0.4 for one to four digits.
		/// </summary>
		private void SetDigits()
		{
			this.hateValue = PhotonSingleton<BattleSyncDataManager>.Instance.GetHateValue(this.actor.photonView.viewID, PhotonSingleton<BattleManager>.Instance.MyActor.photonView.viewID);
			this.hateValueStr = this.hateValue.ToString();
			// All four digits are re-enabled first, because an earlier frame with a smaller value
			// may have hidden some.
			this.digit1Renderer.gameObject.SetActive(true);
			this.digit2Renderer.gameObject.SetActive(true);
			this.digit3Renderer.gameObject.SetActive(true);
			this.digit4Renderer.gameObject.SetActive(true);
			if (1000 <= this.hateValue)
			{
				// CE28Digits is indexed by digit value, so any value above 9999 is drawn as 9999.
				if (9999 < this.hateValue)
				{
					this.digit4Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.digit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
				}
				else
				{
					// For 1000 to 9999, the sprites come from characters of hateValueStr read
					// through the First, Left and End helpers, with End going to digit1.
					this.digit4Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.First().ToInt32()];
					this.digit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(2).End().ToInt32()];
					this.digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(3).End().ToInt32()];
					this.digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.End().ToInt32()];
				}
				base.transform.localPosition = new Vector3(0.4f, -0.5f, 0f);
			}
			else if (100 <= this.hateValue)
			{
				this.digit4Renderer.gameObject.SetActive(false);
				this.digit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.First().ToInt32()];
				this.digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(2).End().ToInt32()];
				this.digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.End().ToInt32()];
				base.transform.localPosition = new Vector3(0.3f, -0.5f, 0f);
			}
			else if (10 <= this.hateValue)
			{
				this.digit4Renderer.gameObject.SetActive(false);
				this.digit3Renderer.gameObject.SetActive(false);
				// Two digits come straight from arithmetic: 47 gives sprite indices 4 and 7.
				this.digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue / 10];
				this.digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue % 10];
				base.transform.localPosition = new Vector3(0.15f, -0.5f, 0f);
			}
			else
			{
				this.digit4Renderer.gameObject.SetActive(false);
				this.digit3Renderer.gameObject.SetActive(false);
				this.digit2Renderer.gameObject.SetActive(false);
				// A single digit indexes the sprite table with the value itself.
				this.digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue];
				base.transform.localPosition = new Vector3(0f, -0.5f, 0f);
			}
			this.digit4Renderer.transform.localScale = this.scl;
			this.digit3Renderer.transform.localScale = this.scl;
			this.digit2Renderer.transform.localScale = this.scl;
			this.digit1Renderer.transform.localScale = this.scl;
		}

		/// <summary>
		/// Uses the same digit layout as SetDigits for the yellow row, but reads the hate toward
		/// the top actor.
		/// </summary>
		private void SetDigits2()
		{
			this.hateTop = PhotonSingleton<BattleSyncDataManager>.Instance.GetHateTop(this.actor.photonView.viewID);
			if (this.hateTop != null)
			{
				this.hateValue = PhotonSingleton<BattleSyncDataManager>.Instance.GetHateValue(this.actor.photonView.viewID, this.hateTop.photonView.viewID);
			}
			else
			{
				// With no top actor the row shows a single 0.
				this.hateValue = 0;
			}
			this.hateValueStr = this.hateValue.ToString();
			this.topDigit1Renderer.gameObject.SetActive(true);
			this.topDigit2Renderer.gameObject.SetActive(true);
			this.topDigit3Renderer.gameObject.SetActive(true);
			this.topDigit4Renderer.gameObject.SetActive(true);
			if (1000 <= this.hateValue)
			{
				if (9999 < this.hateValue)
				{
					this.topDigit4Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.topDigit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.topDigit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
					this.topDigit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[9];
				}
				else
				{
					this.topDigit4Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.First().ToInt32()];
					this.topDigit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(2).End().ToInt32()];
					this.topDigit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(3).End().ToInt32()];
					this.topDigit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.End().ToInt32()];
				}
			}
			else if (100 <= this.hateValue)
			{
				this.topDigit4Renderer.gameObject.SetActive(false);
				this.topDigit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.First().ToInt32()];
				this.topDigit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.Left(2).End().ToInt32()];
				this.topDigit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValueStr.End().ToInt32()];
			}
			else if (10 <= this.hateValue)
			{
				this.topDigit4Renderer.gameObject.SetActive(false);
				this.topDigit3Renderer.gameObject.SetActive(false);
				this.topDigit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue / 10];
				this.topDigit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue % 10];
			}
			else
			{
				this.topDigit4Renderer.gameObject.SetActive(false);
				this.topDigit3Renderer.gameObject.SetActive(false);
				this.topDigit2Renderer.gameObject.SetActive(false);
				this.topDigit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[this.hateValue];
				base.transform.localPosition = Vector3.zero;
			}
			this.topDigit4Renderer.transform.localScale = this.scl;
			this.topDigit3Renderer.transform.localScale = this.scl;
			this.topDigit2Renderer.transform.localScale = this.scl;
			this.topDigit1Renderer.transform.localScale = this.scl;
		}
	}
}
