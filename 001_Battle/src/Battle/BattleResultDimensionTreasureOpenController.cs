/*
 * Plays the dimension result treasure-opening effect. Init starts its sound and spawns the
 * treasure prefab under TreasureParent. The effect then ends on the first qualifying skip-button
 * click or after a three-second fallback timer, whichever comes first. Either way the stored
 * callback runs and the whole GameObject is destroyed, and IsSkip keeps the timer from running the
 * callback a second time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
	/// <summary>
	/// 次元迷宮結果画面での宝箱開くときの演出コントローラ.
	/// </summary>
	public class BattleResultDimensionTreasureOpenController : MonoBehaviourCustom
	{
		/// <summary>The skip button.</summary>
		public Button SkipBtn;

		/// <summary>The Treasure parent.</summary>
		public GameObject TreasureParent;

		/// <summary>宝箱のアニメーターコンポーネント.</summary>
		private Animator TreasureAnimator;

		/// <summary>The end action.</summary>
		private UnityEngine.Events.UnityAction EndAction;

		/// <summary>If true skip.</summary>
		private bool IsSkip = false;

		/// <summary>The play back.</summary>
		private CriAtomExPlayback PlayBack;

		/// <summary>初期化.</summary>
		/// <param name="action">閉じた時のアクション.</param>
		public void Init(UnityEngine.Events.UnityAction action)
		{
			PlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.DimensionResultTreasureOpen);

			// コールバック設定
			EndAction = action;

			// オブジェクトの生成
			GameObject TreasureObj = Instantiate(Singleton<BattleResultDataManager>.Instance.DimensionTreasureOpenPre) as GameObject;
			TreasureObj.transform.SetParent(TreasureParent.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(TreasureObj, Vector3.one);

			// アニメーターコンポーネントの取れない可能性もあるので保持
			TreasureAnimator = TreasureObj.GetComponent<Animator>();

			// レイヤー変更
			var trans = TreasureObj.GetComponentsInChildren<Transform>(true);
			foreach (var t in trans)
			{
				// Moves the prefab and every descendant, inactive ones included, to layer 30.
				t.gameObject.layer = 30;
			}

			// スキップボタンを押した or タップしたら、演出終了処理を走らせる
			SkipBtn.OnClickAsObservable().Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
			{
				// Only the first click counts, and only while fewer than two touches are down and
				// Escape is not held.
				IsSkip = true;
				StopCoroutine("WaitEnd");
				action();
				Destroy(this.gameObject);
            }).AddTo(this);

			// 外部から何の情報も無いと、いつまでもこのオブジェクトが残ってしまうので、このタイミングで完全に消えたと判断して演出終了させる
			StartCoroutine("WaitEnd");
		}

		/// <summary>終了待ち.</summary>
		/// <returns>The end.</returns>
		private IEnumerator WaitEnd()
		{
			// 保険タイマー
			yield return new WaitForSeconds(3.0f);

			// 保険タイマー発動時点でスキップしていたら何もしない
			if (IsSkip)
			{
				// A skip has already run the callback, so the timer must not run it again.
				yield break;
			}

			// SE停止
			PlayBack.Stop();

			// スキップしてなかったら、演出終了処理を走らせる
			EndAction();
			Destroy(this.gameObject);
		}
	}
}
