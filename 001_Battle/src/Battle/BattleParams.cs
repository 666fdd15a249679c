/*
 * Drives the battle combo display. Hit stores the combo values, writes the hit and bonus texts,
 * and restarts a coroutine that steps the Animator's BattleParam integer. Reset stops that
 * coroutine, and in or after battle it plays the combo-damage animation while counting up the
 * damage text. The layer-2 state hash captured on the first reset guards each step: any later step
 * that finds another state there sets BattleParam to 0 and stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class BattleParams : MonoBehaviour
	{
		public Animator myAnimator;
		public Text HitText;
		public Text DmgText;
		public Text DmgText2;
		public Text AtkText;

		public GameObject MultiHitObj;

		class ComboParams
		{
			public int HitCount;
			public int TotalDamage;
			public int ComboBonus;

			public ComboParams()
			{
				Initialize();
			}

			public void Initialize()
			{
				HitCount = 0;
				TotalDamage = 0;
				ComboBonus = 100;
			}
		}
		ComboParams comboParams = new ComboParams();
		/// <summary>
		/// Zero means not captured yet. ResetCoroutine stores layer 2's state hash here once, and
		/// HitCoroutine compares against it.
		/// </summary>
		private int alldmgStateID; 

		private enum AnimType
		{
			FadeOut = 0,
			None,
			Hit
		}

		const string atkPrefix = "a";
		const string dmgSuffix = "d";

		private Vector3 basePosition;

		// Use this for initialization
		void Start()
		{
			myAnimator.SetInteger("BattleParam", 0);
			alldmgStateID = 0;
			basePosition = this.transform.localPosition;
		}

		private void FixedUpdate()
		{
			BattleParamsReset();
			if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) && !PhotonSingleton<BattleManager>.Instance.InUlt)
			{
				// Under GradeUpBlind outside ult, the display is moved far off-screen instead of
				// being deactivated, so its coroutines keep running.
				this.transform.localPosition = new Vector3(9999f, 9999f, 0f);
			}
			else
			{
				this.transform.localPosition = basePosition;
			}
			// The multi-hit object shows only while the stage disables hit correction and
			// BattleParam is not 0.
			if (PhotonSingleton<BattleManager>.Instance.stageGimmickManager.GetHitCorrectionDisabled() && myAnimator.GetInteger("BattleParam") != 0)
			{
				if (!MultiHitObj.GetActive())
				{
					MultiHitObj.SetActive(true);
				}
			}
			else
			{
				if (MultiHitObj.GetActive())
				{
					MultiHitObj.SetActive(false);
				}
			}
		}

		private void BattleParamsReset()
		{
		}

		public void Hit(int hit, int damage, int Bonus)
		{
			comboParams.HitCount = hit;
			comboParams.TotalDamage = damage;
			comboParams.ComboBonus = Bonus;
			UpdateParams();

			// Stopping by name first makes a new hit restart the sequence from its beginning
			// instead of running two copies at once.
			StopCoroutine("HitCoroutine");

			StartCoroutine("HitCoroutine");
		}

		/// <summary>
		/// Steps through None, one frame, Hit, 0.3 s, None, 0.3 s. It ends back at 0 only outside
		/// training and ult while all enemies stand; otherwise it stays in None.
		/// </summary>
		private IEnumerator HitCoroutine()
		{
			var status = myAnimator.GetCurrentAnimatorStateInfo(2);
			if (alldmgStateID != 0 && status.fullPathHash != alldmgStateID)
			{
				myAnimator.SetInteger("BattleParam", 0);
				yield break;
			}
			myAnimator.SetInteger("BattleParam", (int)AnimType.None);
			yield return new WaitForEndOfFrame();
			status = myAnimator.GetCurrentAnimatorStateInfo(2);
			if (alldmgStateID != 0 && status.fullPathHash != alldmgStateID)
			{
				myAnimator.SetInteger("BattleParam", 0);
				yield break;
			}
			myAnimator.SetInteger("BattleParam", (int)AnimType.Hit);
			yield return new WaitForSeconds(0.30f);
			status = myAnimator.GetCurrentAnimatorStateInfo(2);
			if (alldmgStateID != 0 && status.fullPathHash != alldmgStateID)
			{
				myAnimator.SetInteger("BattleParam", 0);
				yield break;
			}
			myAnimator.SetInteger("BattleParam", (int)AnimType.None);

			yield return new WaitForSeconds(0.30f);
			if (!PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !PhotonSingleton<BattleManager>.Instance.InUlt && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding())
			{
				myAnimator.SetInteger("BattleParam", 0);
			}
		}

		public void Reset()
		{
			StopCoroutine("HitCoroutine");
			myAnimator.SetInteger("BattleParam", 0);
			if (PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.IsBattleEnd)
			{
				StartCoroutine("ResetCoroutine");
			}
			// Clearing runs after ResetCoroutine has started MoveDamegeText, which has already
			// received the total, so the tally still shows the old damage.
			comboParams.Initialize();
		}

		public void TrainingReset()
		{
			StopCoroutine("HitCoroutine");
			myAnimator.SetInteger("BattleParam", 0);
		}

		public IEnumerator ResetCoroutine()
		{
			var status = myAnimator.GetCurrentAnimatorStateInfo(2);
			if (alldmgStateID == 0)
			{
				alldmgStateID = status.fullPathHash;
			}

			StartCoroutine("MoveDamegeText", comboParams.TotalDamage);
			myAnimator.SetBool("BattleComboDamage", true);
			yield return new WaitForEndOfFrame();
			// BattleComboDamage is held true for one frame only.
			myAnimator.SetBool("BattleComboDamage", false);
		}

		public IEnumerator MoveDamegeText(int totaldamege)
		{
			int time = 0;
			// Integer division drives the count. The text shows 0 for the first 11 steps, then
			// gains a tenth per step for 7 steps, and then the exact total is written; e.g. 1234
			// shows 123, 246 … 861, then 1,234.
			int dama = totaldamege / 10;
			int value = 0;
			while (time < 18)
			{
				if (time > 10)
				{
					value += dama;
				}
				DmgText.text = value.ToString("#,0");
				time++;
				yield return Waits.Wait; 
			}
			DmgText.text = totaldamege.ToString("#,0");
			DmgText2.text = totaldamege.ToString("#,0");
		}

		public float GetComboBonus()
		{
			return comboParams.ComboBonus;
		}

		private void UpdateParams()
		{
			HitText.text = comboParams.HitCount.ToString();
			AtkText.text = comboParams.ComboBonus.ToString();
		}
	}
}
