/*
 * Keeps a running hit count on screen and replays a short hit animation each time hits are added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GachaItemHitsController : MonoBehaviour
{
	private enum AnimType
	{
		FadeOut,
		None,
		Hit
	}

	public Text HitsText;

	public int CurrentHits;

	public Animator myAnimator;

	public void SetHits(int hits)
	{
		if (base.gameObject.GetActive())
		{
			CurrentHits += hits;
			HitsText.text = CurrentHits.ToString();
			StopCoroutine("HitCoroutine");
			StartCoroutine("HitCoroutine");
		}
	}

	public void ResetHits()
	{
		CurrentHits = 0;
		myAnimator.SetInteger("BattleParam", 0);
	}

	/// <summary>
	/// Sets BattleParam to 1, then to 2 after the frame ends, then back to 1 after 0.3 seconds;
	/// SetHits restarts this sequence on each call.
	/// </summary>
	private IEnumerator HitCoroutine()
	{
		myAnimator.SetInteger("BattleParam", 1);
		yield return new WaitForEndOfFrame();
		myAnimator.SetInteger("BattleParam", 2);
		yield return new WaitForSeconds(0.3f);
		myAnimator.SetInteger("BattleParam", 1);
	}
}
