/*
 * Shows one row per matchingList entry. On the first click of CloseBtn, it runs the given callback
 * and destroys its own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    public class BattleResultFirstContactManager : MonoBehaviour
    {
        public Button CloseBtn;
        public Animator CloseAnim;
        /// <summary>
        /// Holds three rows, so matchingList should have at most three entries when Init runs.
        /// </summary>
        public BattleResultFirstContactController[] FirstContact = new BattleResultFirstContactController[3];

        public void Init(Action action)
        {
            for (int i = 0; i < Singleton<BattleResultDataController>.Instance.matchingList.Count; i++)
            {
                FirstContact[i].gameObject.SetActive(true);
                FirstContact[i].Init(i);
            }
            // First makes the handler fire only once. TakeUntilDestroy and AddTo end the
            // subscription together with this object, and the callback runs before Destroy.
            CloseBtn
            .OnClickAsObservable()
            .First()
            .TakeUntilDestroy(this)
            .Subscribe(_ =>
            {
                CloseAnim.SetBool("TapSkipFlag", true);
                action();
                Destroy(gameObject);
            })
            .AddTo(this);
        }
    }
}
