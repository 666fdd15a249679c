/*
 * Binds one action at a time to the result screen's skip button. Each stage of the result calls
 * SetSkip to change what the next tap does, and IsSkip can block taps.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    /// <summary>
    /// リザルトのスキップボタン用
    /// </summary>
    public class BattleResultSkipManager : Singleton<BattleResultSkipManager>
    {
        public UnityEngine.UI.Button Skip;
        /// <summary>
        /// While true, skip taps are filtered out; it is set through IsSkip.
        /// </summary>
        private bool isSkip = false;

        /// <summary>
        /// Turning the button off and on ends the previous subscription through TakeUntilDisable,
        /// so only the newest action fires. First() makes each registration fire once, and another
        /// tap needs a new SetSkip.
        /// </summary>
        public void SetSkip(UnityEngine.Events.UnityAction action)
        {
            Skip.gameObject.SetActive(false);
            Skip.gameObject.SetActive(true);
            Skip.OnClickAsObservable()
                .Where(x => !isSkip && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .TakeUntilDisable(Skip)
                .Subscribe(_ =>
                {
                    action?.Invoke();
                })
                .AddTo(Skip);
        }

        /// <summary>
        /// スキップするかどうかのフラグ入れ
        /// </summary>
        /// <param name="on"></param>
        public void IsSkip(bool on)
        {
            isSkip = on;
        }

        public bool GetIsSkip()
        {
            return isSkip;
        }
    }
}
