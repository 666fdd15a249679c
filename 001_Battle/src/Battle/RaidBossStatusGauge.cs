/*
 * Raid boss gauge with a GC counter. After its first call, SetGCCount queues an effect whenever
 * the count falls below the lowest value seen so far, and a single runner coroutine plays the
 * queued effects one at a time. The SetHP override snaps the red bar to full when the value
 * exceeds prevValue with BossBreak set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CriWare;

namespace Battle
{
    /// <summary>
    /// レイドボス用ゲージスクリプト
    /// </summary>
    public class RaidBossStatusGauge : BossStatusGauge
    {
        /// <summary>
        /// GCカウンター表示用テキスト
        /// </summary>
        public Text GCCountText;

        public GameObject EffectObj;

        private bool init = false;

        private long prevGCCount = 0;

        private IEnumerator effectCoroutine;

        private Queue<IEnumerator> effect = new Queue<IEnumerator>();

        private float prevValue = 100f;

        public override void SetHP(float Value, bool BossBreak = true)
        {
            base.SetHP(Value, BossBreak);
            //HP増えた時用
            if(prevValue < Value)
            {
                if (BossBreak)
                {
                    HPRedSlider.value = 1;
                }
            }
        }

        /// <summary>
        /// GCカウント表示用テキストをセットするメソッド
        /// </summary>
        /// <param name="GC"></param>
        public void SetGCCount(int GC)
        {
            // Effects are queued only while the object is active, but the text and prevGCCount are
            // updated either way.
            if (gameObject.GetActive())
            {
                if(prevGCCount > GC)
                {
                    if (init)
                    {
                        effect.Enqueue(GCEffect());
                        // A runner that is already draining the queue also picks up the new
                        // effect, so only one runner is started.
                        if (effectCoroutine == null)
                        {
                            effectCoroutine = GCEffectController();
                            StartCoroutine(effectCoroutine);
                        }

                    }
                }
            }
            //GCCountのセット
            GCCountText.text = string.Format("{0:#,0}", GC);

            if (!init)
            {
                init = true;
                prevGCCount = GC;
            }

            // Keeps the lowest count seen: starting at 5, a call with 3 queues an effect and
            // stores 3, and a later 4 queues nothing and keeps 3.
            prevGCCount = (GC < prevGCCount) ? GC : prevGCCount;

        }

        private IEnumerator GCEffectController()
        {
            while (effect.Count > 0)
            {
                yield return StartCoroutine(effect.Dequeue());
            }
            // Clearing the handle lets the next drop start a fresh runner.
            effectCoroutine = null;
        }

        private IEnumerator GCEffect()
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.RaidGCDecrease);
            EffectObj.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            EffectObj.SetActive(false);
            yield return Waits.Wait;
        }
    }
}
