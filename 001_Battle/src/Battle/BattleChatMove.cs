/*
 * Keeps a chat label over its target every frame. It projects a world point through the main
 * camera and scales the viewport result by size into local coordinates, or parks the label aside
 * when it is disabled.
 */
using UnityEngine;

namespace Battle
{
	public class BattleChatMove : ChatMove
	{
        private bool noActive = false;
        private void Update()
        {
            if (target != null)
            {
                updatePosition();
            }
        }
        protected override void updatePosition()
        {
            if (noActive == false)
            {
                // During an ult, a target with a head object uses a point 0.5 units above the
                // head. Otherwise it uses a point 2 units above the target's own position.
                if (PhotonSingleton<BattleManager>.Instance.InUlt && targetHead != null)
                {
                    calcVec3.Set(targetHead.transform.position.x, targetHead.transform.position.y + 0.5f, targetHead.transform.position.z);
                    pos = Camera.main.WorldToViewportPoint(calcVec3);
                }
                else
                {
                    calcVec3.Set(target.transform.position.x, target.transform.position.y + 2.0f, target.transform.position.z);
                    pos = Camera.main.WorldToViewportPoint(calcVec3);
                }

                // Viewport coordinates run from 0 to 1, so (0.5, 0.5) with size (1920, 1080) gives
                // a local position of (960, 540).
                pos.Set(pos.x*size.x,pos.y*size.y,0);
            }
            else
            {
                // A disabled label is moved to local (3000, 0, 0) and its GameObject stays active,
                // so Update keeps running.
                pos.Set(3000, 0, 0);
            }
            transform.localPosition = pos;
        }
        /// <summary>
        /// Only flips noActive; the position changes on the next updatePosition call.
        /// </summary>
        public void SetActive(bool flag)
        {
            noActive = !flag;
        }

    }
}
