/*
 * Shows queued telop messages one at a time. SetTelopText enqueues a string, and Update starts
 * TelopCoroutine when a battle is on, no ultimate is playing and nothing is showing. Each message
 * is shown with its image for four seconds and then hidden; clearing infoCoroutine lets the next
 * one start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Battle {
    public class TelopInfoController : MonoBehaviour
    {
        private IEnumerator infoCoroutine;
        private Queue<string> telopInfo = new Queue<string>();
        public Text Telop;
        public Image TelopImage;

        private void Awake(){
            this.infoCoroutine = null;
        }

        public void SetTelopText(string info)
        {
            telopInfo.Enqueue(info);
        }

        private void Update()
        {
            // During the ultimate a running telop keeps its timer, but no new one starts.
            if (PhotonSingleton<BattleManager>.Instance.InBattle && !PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                if (telopInfo.Count > 0 && infoCoroutine == null)
                {
                    infoCoroutine = TelopCoroutine();
                    StartCoroutine(infoCoroutine);
                }
            }
            else if (!PhotonSingleton<BattleManager>.Instance.InBattle)
            {
                // Leaving battle stops and hides a running telop; queued messages stay in the
                // queue.
                if (infoCoroutine != null)
                {
                    StopCoroutine(infoCoroutine);
                    infoCoroutine = null;
                    Telop.gameObject.SetActive(false);
                    TelopImage.gameObject.SetActive(false);
                }
            }
        }

        private IEnumerator TelopCoroutine()
        {
            Telop.gameObject.SetActive(true);
            TelopImage.gameObject.SetActive(true);

            Telop.text = telopInfo.Dequeue();

            yield return new WaitForSeconds(4f);

            Telop.gameObject.SetActive(false);
            TelopImage.gameObject.SetActive(false);
            infoCoroutine = null;
        }
    }
}
