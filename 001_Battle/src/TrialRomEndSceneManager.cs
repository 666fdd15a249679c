/*
 * Runs the trial end screen once the scene change finishes. The skip button works from 2 s to 5 s,
 * and 2 s after that the scene returns to the logo. A skip plays the tap animation, stops Init and
 * returns after 1 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;

public class TrialRomEndSceneManager : MonoBehaviourCustom
{

    public Button SkipBtn;
		public Animator anim;

    private bool IsEnd = false;

	private IEnumerator Start () {
		while (Singleton<GameSceneManager>.Instance.isChanging) {
			yield return 0;
		}
        StartCoroutine("Init");
	}

    private IEnumerator Init()
    {
        yield return new WaitForSeconds(2.0f);
        SkipBtn.OnClickAsObservable()
			.Where(_ => IsEnd == false)
			.First()
			.Subscribe(_ =>
		{
				StartCoroutine(this.Skip());
		}).AddTo(this);

        yield return new WaitForSeconds(3.0f);
        IsEnd = true;

        yield return new WaitForSeconds(2.0f);
        // タイトルへ戻る
		StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ());
    }

	private IEnumerator Skip()
	{
				anim.SetBool("ClearTapFlag", true);
				// Stopping by name works because Init was started with the string form of
				// StartCoroutine.
				StopCoroutine("Init");
				IsEnd = true;

				yield return new WaitForSeconds(1.0f);
				// タイトルへ戻る
				StartCoroutine (Singleton<GameSceneManager>.Instance.GoBackLogo ());
	}
}
