/*
 * Keeps a damage number pinned to a world point. Every frame it projects mWorldPos through the
 * main camera into viewport space, scales by CanvasScale and adds a random offset chosen once in
 * Awake. SetInitColor resets the gradient to plain white. SetNoAnima hides the label 0.66 seconds
 * after the last call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class DamageLabelScroll : MonoBehaviour
    {
        public Text Target = null;
        public Vector3 mWorldPos;

        private Vector2 scatterPosition = new Vector2();

        public Vector2 CanvasScale;

        public Animation Anima = null;
        public GradientColor gradientColor = null;
        private Vector2 calcVec2 = Vector2.zero;

        private void Awake()
        {
            scatterPosition = GetScatterPosition();
        }

        void Update()
        {
            if (Target == null)
                return;

            Vector2 localPos = Camera.main.WorldToViewportPoint(mWorldPos);
            // Viewport values run from 0 to 1. Example: (0.5, 0.25) with CanvasScale (1080, 1920)
            // gives (540, 480) before the offset.
            calcVec2.Set(localPos.x * CanvasScale.x, localPos.y * CanvasScale.y);
            calcVec2 += scatterPosition;

            Target.transform.localPosition = calcVec2;
        }

        public void SetInitColor()
        {
            gradientColor.enabled = false;
            gradientColor.colorTop = Color.white;
            gradientColor.colorBottom = Color.white;
            gradientColor.colorLeft = Color.white;
            gradientColor.colorRight = Color.white;

        }

        private Vector2 GetScatterPosition()
        {
            // Each axis is between 0 and 30. The z of the Vector3 is dropped when it converts to
            // Vector2.
            return new Vector3(Random.value * 30F, Random.value * 30F);
        }

        public void SetNoAnima()
        {
            // Coroutines cannot start on an inactive object, so an inactive label just stays
            // hidden.
            if (!gameObject.GetActive())
            {
                if (gameObject != null)
                    gameObject.SetActive(false);
                return;
            }
            // Stopping first restarts the timer, so repeated calls keep the label up until 0.66
            // seconds after the latest one.
            StopCoroutine("NoAnimaDamageLabel");
            StartCoroutine("NoAnimaDamageLabel");
        }

        private IEnumerator NoAnimaDamageLabel()
        {
            // WaitForSeconds uses scaled time, so a time scale of 0 holds the label on screen.
            yield return new WaitForSeconds(0.66f);
                
                if (gameObject != null)
                    gameObject.SetActive(false);

        }
    }
}
