/*
 * Shows a scrolling background. StartScroll shows Target, moves this object to the given point and
 * starts the Scroll coroutine. Scroll rewrites Target's texture offset and colours after each wait
 * until StopScroll stops it and hides Target.
 */
using UnityEngine;
using System.Collections;

namespace Battle
{
    public class UltBGScroller : Singleton<UltBGScroller>
    {
        public GameObject Target;
        private float offset;
        public float ScrollSpeed = 1.3f;
        public Color BGColor = new Color(0.7f, 0.4f, 1.1f);

        public void StartScroll(Vector3 position)
        {
            Target.SetActive(true);
            // Keeps this object's own depth, so only x and y come from the caller.
            position.z = this.transform.position.z;
            this.transform.position = position;
            // Started by name so that the string form of StopCoroutine in StopScroll can stop it.
            StartCoroutine("Scroll");
        }

        IEnumerator Scroll()
        {
            while (true)
            {
                // Uses absolute game time, not time since StartScroll, so the scroll does not
                // restart from zero: at 10 s and speed 1.3 the offset is 13.
                offset = Time.time * ScrollSpeed;
                Target.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offset, 0f);
                Target.GetComponent<Renderer>().material.color = Color.blue;
                Target.GetComponent<Renderer>().material.SetColor("_TintColor", BGColor);
                yield return Waits.Wait;
            }
        }

        public void StopScroll()
        {
            StopCoroutine("Scroll");
            Target.SetActive(false);
        }
    }
}
