/*
 * Produces a trailing ghost effect for a character by cloning its own object into two tinted
 * copies, then repeatedly posing those copies at the character's current position and animation
 * frame. Start builds the pool and launches the AfterImage coroutine. That coroutine shows each
 * copy in turn, frozen on the live animation time, and schedules SetActiveFalse to hide it shortly
 * after. OnDestroy removes the copies and their materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    public class AfterImageUnit : MonoBehaviourCustom
    {
        const int maxAfterImageCount = 2;
        public bool AfterImageEnabled;

        ActorAnimation actorAnimation;

        public IList<GameObject> afterImages = new List<GameObject>();

        void Start()
        {
            AfterImageEnabled = true;
            // A parent carrying ActorAnimation is required; its CurrentAnimName picks which clip
            // the copies replay.
            actorAnimation = transform.parent.GetComponent<ActorAnimation>();
            for (int i = 0; i < maxAfterImageCount; i++)
            {
                var afterImage = Object.Instantiate(gameObject);
                // The copies must not carry this component, or each would spawn copies of its own;
                // animation events are stripped so the frozen copies trigger nothing.
                Object.Destroy(afterImage.GetComponent<AfterImageUnit>());
                Object.Destroy(afterImage.GetComponent<AnimationEventController>());
                afterImage.transform.localScale = transform.localScale;

                Renderer[] afterImageRenderer = afterImage.transform.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer renderer in afterImageRenderer)
                {
                    // Reading renderer.material gives each renderer its own material instance, so
                    // the blue half-transparent tint leaves the character untouched; OnDestroy
                    // frees these instances.
                    renderer.material.color = new Color(0.3f, 0.3f, 1.0f, 0.5f);
                }

                afterImage.SetActive(false);
                afterImages.Add(afterImage);
            }

            StartCoroutine("AfterImage");
        }

        IEnumerator AfterImage()
        {
            // The flag is only checked after both copies have been placed, so clearing it ends the
            // loop at the end of a pass.
            while (AfterImageEnabled)
            {
                foreach (GameObject afterImage in afterImages)
                {
                    { // 残像の表示
                        afterImage.SetActive(true);

                        Vector3 pos = transform.position;
                        ++pos.z; // 少し手前に出す
                        afterImage.transform.position = pos;

                        afterImage.transform.rotation = transform.rotation;
                        afterImage.transform.localScale = transform.localScale;
                    }

                    { // 残像の再生とポーズ
                        string animName = actorAnimation.CurrentAnimName.ToString();
                        afterImage.GetComponent<Animation>().Play(animName);
                        // Copying the playback time and then setting speed to zero freezes the
                        // copy on the character's exact pose at this moment.
                        afterImage.GetComponent<Animation>()[animName].time = GetComponent<Animation>()[animName].time;
                        afterImage.GetComponent<Animation>()[animName].speed = 0;
                    }

                    StartCoroutine(SetActiveFalse(afterImage, 0.3f));

                    // With two copies spaced 0.075 seconds apart and each shown for 0.3 seconds,
                    // the same copy is repositioned every 0.15 seconds.
                    yield return new WaitForSeconds(0.075f);
                }
            }
        }

        IEnumerator SetActiveFalse(GameObject obj, float time)
        {
            yield return new WaitForSeconds(time);
            obj.SetActive(false);
        }

        void OnDestroy()
        {
            foreach (GameObject afterImage in afterImages)
            {
                if (afterImage == null) continue;
                foreach (Renderer renderer in afterImage.GetComponentsInChildren<Renderer>(true))
                {
                    Object.Destroy(renderer.sharedMaterial);
                }
                Object.Destroy(afterImage);
            }
        }
    }
}
