/*
 * Hearts past BattleManager's HeartMax are hidden from the end of Anima, lost hearts (DeathCount)
 * have their "HeartFlag" bool cleared from the end, and Recovery sets that flag again on every
 * heart.
 */
using UnityEngine;
using Battle;

namespace Battle
{
    public class CalleNixController : MonoBehaviour
    {
        /** ハートマーク */
        public Animator[] Anima;

        public void SetActiveHeart()
        {
            // Example: 5 animators and HeartMax 3 give 2, so Anima[3] and Anima[4] are hidden; 0
            // or less returns before anything is shown.
            int HeartCut = Anima.Length - PhotonSingleton<BattleManager>.Instance.HeartMax;
            if (HeartCut <= 0)
            {
                return;
            }
            for (int i = 0; i < Anima.Length; i++)
            {
                Anima[i].gameObject.SetActive(true);
            }

            for (int i = HeartCut; i > 0; i--)
            {
                if (i > Anima.Length)
                {
                    continue;
                }
                Anima[Anima.Length - i].gameObject.SetActive(false);
            }
            UpdateHearts();
        }

        public void UpdateHearts()
        {
            // Counts hidden hearts plus deaths: 5 animators, HeartMax 3 and DeathCount 1 clear the
            // flag on Anima[2] to Anima[4]; counts above the array length are skipped.
            int HeartCut = PhotonSingleton<BattleManager>.Instance.DeathCount + (Anima.Length - PhotonSingleton<BattleManager>.Instance.HeartMax);
            if (HeartCut <= 0)
            {
                return;
            }

            for (int i = HeartCut; i > 0; i--)
            {
                if (i > Anima.Length)
                {
                    continue;
                }
                Anima[Anima.Length - i].SetBool("HeartFlag", false);
            }
        }

        public void Recovery()
        {
            for (int i = 0; i < Anima.Length; i++)
            {
                Anima[i].SetBool("HeartFlag", true);
            }

        }
        void Update()
        {

        }
    }
}
