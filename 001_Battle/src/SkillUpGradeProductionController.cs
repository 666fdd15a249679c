using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スキル強化演出: a tap before ProductionTime skips the animation, a later tap closes the strength
/// canvas and runs UnitStrengthController.EndAction.
/// </summary>
public class SkillUpGradeProductionController : MonoBehaviour
{
	[SerializeField]
	private float ProductionTime = 3.0f;    // 演出のアニメーション時間[s]
	[SerializeField]
	private float WaitCloseTime = 0.2f;     // 終了アニメーションが伝わるまでの時間
	public Button TapArea;
	public Animator Anim;

	private bool tapFlag = false;
	private float nowTime = 0.0f;
	private CriAtomExPlayback? SkillStrProduction;

	public void Init()
	{
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		tapFlag = false;
		nowTime = 0.0f;
		SkillStrProduction = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.SkillStrProduction);

		// Ignores multi-touch and taps made while Escape is held. First().Repeat() resubscribes
		// after every tap.
		TapArea.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
		{
			// Blocks further taps once closing has begun.
			if (tapFlag) return;
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
			if (nowTime >= ProductionTime)
			{
				tapFlag = true;
				Anim.SetTrigger("EndFlag");
				StartCoroutine(WaitTriggerAnim());
			}
			else
			{
				Anim.SetTrigger("TapSkipFlag");
				// Jumping the timer to ProductionTime makes the next tap close.
				nowTime = ProductionTime;
				if (SkillStrProduction != null) SkillStrProduction.Value.Stop();
			}
		}).AddTo(gameObject);
	}

	void Update()
	{
		// Time stops counting after the closing tap.
		if (!tapFlag) nowTime += Time.deltaTime;
	}

	private IEnumerator WaitTriggerAnim()
	{
		yield return new WaitForSeconds(WaitCloseTime);
		UnitStrengthController strength = Singleton<UnitStrengthController>.Instance;
		Action endAction = strength.EndAction;
		// Cleared before the destroy, so EndAction runs only once and only after the canvas is
		// gone.
		strength.EndAction = null;
		Destroy(strength.gameObject);
		if (endAction != null) endAction();
	}
}
