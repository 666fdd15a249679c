/*
 * Plays one gimmick effect and keeps it attached to a model. Awake takes the first direct child
 * with an Animation, sets the noRoll and ground flags from that child's name, and records its clip
 * names in enumeration order. PlayAnima stops the other play coroutines and starts the requested
 * one, by clip index. In and Hit fall back to clip 1 when they finish, while Break and Invalid
 * stop on their last frame. Update copies the anchor's position each frame, flattens z (and y for
 * ground effects), and sets rotation and scale from the roll object and the stored size.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GimmickEffectController : MonoBehaviour
{
	public enum GimmickAnima
	{
		IN		=	0,
		LOOP	=	1,
		HIT		=	2,
		BREAK	=	3,
		INVALID	=	4,
	}

	private Animation myAnimation;
	private Transform positionObj;
	private Transform rollObj;

	private Vector3 positionVec;
	private Vector3 rollVec;
	private Vector3 size;

	private bool noRoll = false;
	private bool ground = false;

	/// <summary>
	/// Clip order decides meaning: In uses index 0, the loop index 1, Hit 2, Break 3 and Invalid 4.
	/// </summary>
	private List<string> animationName = new List<string>();

	private void Awake()
	{
		myAnimation = null;
		foreach (Transform child in transform)
		{
			myAnimation = child.GetComponent<Animation>();

			if (myAnimation != null)
			{
				// The two flags come from HasString checks on the animated child's name with "r"
				// and "g".
				noRoll = myAnimation.gameObject.name.HasString("r");
				ground = myAnimation.gameObject.name.HasString("g");
				break;
			}
		}

		if (myAnimation != null)
		{
			SetUpAnimation();
		}
	}

	private void OnDestroy()
	{
		animationName.Clear();
		myAnimation = null;
	}

	public void SetEffectTransform(Transform positionObj, Transform rollObj, Vector3 size)
	{
		this.positionObj = positionObj;
		this.rollObj = rollObj;
		this.size = size;
	}

	private void SetUpAnimation()
	{
		foreach (AnimationState anima in myAnimation)
		{
			animationName.Add(anima.name);
		}
	}

	public void PlayAnima(GimmickAnima animatype)
	{
		switch (animatype)
		{
			case GimmickAnima.IN:
				PlayInAnimation();
				break;
			case GimmickAnima.LOOP:
				// LOOP starts nothing here; clip 1 plays only after In or Hit ends.
				break;
			case GimmickAnima.HIT:
				PlayHitAnimation();
				break;
			case GimmickAnima.BREAK:
				PlayBreakAnimation();
				break;
			case GimmickAnima.INVALID:
				PlayInvalidAnimation();
				break;
		}
	}

	protected virtual void PlayInAnimation()
	{
		// A coroutine cannot start on an inactive object, so the request is dropped.
		if(!gameObject.GetActive())
		{
			return;
		}

		// Stopping by name matches coroutines started by name, which is how every animation here
		// is started.
		StopCoroutine("HitAnimation");
		StopCoroutine("BreakAnimation");
		StopCoroutine("InvalidAnimation");
		StartCoroutine("InAnimation");
	}

	protected virtual void PlayHitAnimation()
	{
		if (!gameObject.GetActive())
		{
			return;
		}

		StopCoroutine("InAnimation");
		StopCoroutine("BreakAnimation");
		StopCoroutine("InvalidAnimation");
		StartCoroutine("HitAnimation");
	}

	protected virtual void PlayBreakAnimation()
	{
		if (!gameObject.GetActive())
		{
			return;
		}

		StopCoroutine("InAnimation");
		StopCoroutine("HitAnimation");
		StopCoroutine("InvalidAnimation");
		StartCoroutine("BreakAnimation");
	}

	protected virtual void PlayInvalidAnimation()
	{
		if (!gameObject.GetActive())
		{
			return;
		}

		StopCoroutine("InAnimation");
		StopCoroutine("HitAnimation");
		StopCoroutine("BreakAnimation");
		StartCoroutine("InvalidAnimation");
	}

	private IEnumerator InAnimation()
	{
		// The clip is rewound so a repeated request replays from its start.
		myAnimation[animationName[0]].time = 0f;
		myAnimation.Play(animationName[0]);

		while (myAnimation.IsPlaying(animationName[0]))
		{
			yield return Waits.Wait;
		}

		myAnimation.Play(animationName[1]);
	}

	private IEnumerator HitAnimation()
	{
		myAnimation[animationName[2]].time = 0f;
		myAnimation.Play(animationName[2]);

		while (myAnimation.IsPlaying(animationName[2]))
		{
			yield return Waits.Wait;
		}

		myAnimation.Play(animationName[1]);
	}

	private IEnumerator BreakAnimation()
	{
		myAnimation[animationName[3]].time = 0f;
		myAnimation.Play(animationName[3]);

		while (myAnimation.IsPlaying(animationName[3]))
		{
			yield return Waits.Wait;
		}
	}

	private IEnumerator InvalidAnimation()
	{
		myAnimation[animationName[4]].time = 0f;
		myAnimation.Play(animationName[4]);

		while (myAnimation.IsPlaying(animationName[4]))
		{
			yield return Waits.Wait;
		}
	}

	private void Update()
	{
		// Needs SetEffectTransform to have run first, because positionObj is read every frame.
		transform.position = positionObj.transform.position;

		// Takes the world position, then zeroes z in local space, and y too for ground effects.
		positionVec = transform.localPosition;
		positionVec.z = 0f;
		if (ground)
		{
			positionVec.y = 0f;
		}

		transform.localPosition = positionVec;

		if (noRoll)
		{
			transform.localRotation = Quaternion.identity;

			rollVec = rollObj.localScale;

			rollVec.x = size.x;
			rollVec.y = size.y;
			// The no-roll branch forces z scale to 1, while the other branch keeps the roll
			// object's z scale.
			rollVec.z = 1f;

			transform.localScale = rollVec;
		}
		else
		{
			rollVec = rollObj.localRotation.eulerAngles;
			// eulerAngles gives y in the range 0 to 360, so y below 90 becomes 180 and anything
			// else becomes 0. For example, a y of 0 becomes 180, and 180 becomes 0.
			rollVec.y = (rollVec.y < 90f && rollVec.y > -90f) ? 180 : 0;
			transform.localRotation = Quaternion.Euler(rollVec);

			rollVec = rollObj.localScale;
			rollVec.x = size.x;
			rollVec.y = size.y;

			transform.localScale = rollVec;
		}
	}
}
