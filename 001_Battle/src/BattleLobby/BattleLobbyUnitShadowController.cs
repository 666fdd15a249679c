/*
 * Makes a shadow object follow its parent actor every frame and shrink as the actor rises. Start
 * caches the parent, then LateUpdate copies the actor's x and y, adjusts z, and rescales the
 * shadow's x and y from the actor's height times the size passed to SetSize.
 */
using UnityEngine;

namespace BattleLobby
{
    public class BattleLobbyUnitShadowController : MonoBehaviour
    {

        public bool IsEnemyShadow;

        private const float defaultEnemyPositionZ = 1161;
        private const float defaultPositionY = 0.015f;
        private const float defaultPositionZ = 1;
        private const float reachMinHeight = 6;
        private const float maxScl = 1f;
        private const float minScl = 0.4f;

        private Transform actorTransform;
        private Transform myTransform;

        private Vector3 nextPosition;
        private float nextScl;
        private Vector3 nextScale = Vector3.one;
        private float baseScale;

        public void SetSize(float size)
        {
            // A size of 0 falls back to 1. Until SetSize is called, baseScale stays 0, so the
            // shadow's x and y scale are 0.
            baseScale = size;
            if (baseScale == 0)
            {
                baseScale = 1;
            }
        }

        void Start()
        {
            myTransform = transform;
            actorTransform = transform.parent;
        }

        void LateUpdate()
        {
            nextPosition = actorTransform.position;
            // Enemy shadows are pinned to a fixed z. Other shadows keep a +1 offset on z from the
            // actor.
            if (IsEnemyShadow)
            {
                nextPosition.z = defaultEnemyPositionZ;
            }
            else
            {
                nextPosition.z += 1;
            }
            myTransform.position = nextPosition;
            SetScale();
        }

        private void SetScale()
        {
            if (actorTransform.position.y < defaultPositionY)
            {
                nextScl = maxScl;
            }
            else
            {
                // Scale drops by 0.1 per unit of height and is clamped to [0.4, 1]. For example, y
                // = 3 gives 0.7, and y = 10 gives 0, which is raised to 0.4. Only x and y are
                // written, so the z scale keeps its initial 1.
                nextScl = maxScl - (0.1f * actorTransform.position.y);

                if (nextScl < minScl)
                {
                    nextScl = minScl;
                }
                else if (maxScl < nextScl)
                {
                    nextScl = maxScl;
                }
            }

            nextScale.x = nextScl * baseScale;
            nextScale.y = nextScl * baseScale;
            myTransform.localScale = nextScale;
        }
    }
}
