/*
 * Shows one telop that lives for ten seconds, fades out and destroys itself. While it lives, a
 * per-frame check destroys it early whenever the shared TelopList reaches the limit. Either way it
 * removes entry 0 from that list, so the list is treated as oldest first.
 */
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace BattleLobby
{
    public class TelopBaseController : MonoBehaviour
    {
        /// <summary>
        /// Alpha lost per frame, so a full fade takes about 100 frames.
        /// </summary>
        private const float speed = 0.01f;
        private const int limit = 5;

        public Image TelopBack;
        public Text TelopText;

        private bool isDestroy;

        public PhotonPlayer player;

        public IEnumerator Init()
        {
            //表示数がlimitを超えた際に強制で破棄
            this.UpdateAsObservable().Where(x => !this.isDestroy)
                .TakeUntilDestroy(this)
                .Subscribe(_ =>
                {
                    // When five or more telops are listed, this one is destroyed at once, and its
                    // fade coroutine is stopped first.
                    if (Singleton<BattleLobbyDataManager>.Instance.TelopList.Count >= limit)
                    {
                        isDestroy = true;
                        StopCoroutine("WaitDestroy");
                        Destroy(gameObject);
                        Singleton<BattleLobbyDataManager>.Instance.TelopList.RemoveAt(0);
                    }
                }).AddTo(gameObject);

            // Reached only when the fade completes without an early removal.
            yield return StartCoroutine("WaitDestroy");
            
            isDestroy = true;
            Destroy(gameObject);
            Singleton<BattleLobbyDataManager>.Instance.TelopList.RemoveAt(0);
        }

        private IEnumerator WaitDestroy()
        {
            yield return new WaitForSeconds(10.0f);

            float color = 1.0f;

            // Loops until both the background and the text alpha reach zero.
            while (TelopBack.color.a > 0 || TelopText.color.a > 0)
            {
                color -= speed;
                TelopBack.color = new Color(TelopBack.color.r, TelopBack.color.g, TelopBack.color.b, color);
                TelopText.color = new Color(TelopText.color.r, TelopText.color.g, TelopText.color.b, color);
                yield return 0;
            }
        }

    }
}
