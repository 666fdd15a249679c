/*
 * Places and sizes an actor's ground shadow once per frame, after movement. The shadow follows the
 * parent actor at a fixed height and depth, shrinks as the actor rises, and turns fully
 * transparent while BattleManager reports an ultimate in progress. SetSize supplies the base size,
 * and the final scale is that base size times a height factor.
 */
using UnityEngine;

namespace Battle
{
    public class UnitShadowController : MonoBehaviour
    {
        private const float defaultEnemyPositionZ = 1161;
        private const float defaultPositionY = 0.015f;
        private const float defaultPositionZ = 1;
        private const float reachMinHeight = 6;
        private const float maxScl = 1f;
        private const float minScl = 0.4f;

        public bool IsEnemyShadow;

        /// <summary>
        /// Starts at one, so the z scale, which SetScale never writes, stays 1.
        /// </summary>
        private Vector3 nextScale = Vector3.one;
        private Transform actorTransform;
        private Transform myTransform;

        private Vector3 nextPosition;
        private float nextScl;
        /// <summary>
        /// Stays zero until SetSize runs, so until then the shadow has zero width and height.
        /// </summary>
        private Vector3 baseScale;

        private SpriteRenderer shadowRenderer;
        /// <summary>
        /// Records that the clear colour is applied, so the colour is written only when the ult
        /// state flips rather than every frame.
        /// </summary>
        private bool setClearColor;

        private void Awake()
        { 
        }


        public void SetSize(Vector3 size)
        {
            baseScale = size;
        }

        private void Start()
        {
            myTransform = transform;
            actorTransform = transform.parent;

            shadowRenderer = GetComponent<SpriteRenderer>();
        }

        private void LateUpdate()
        {
            if (shadowRenderer != null)
            {
                if (BattleManager.Instance.InUlt && !setClearColor)
                {
                    shadowRenderer.color = Color.clear;
                    setClearColor = true;
                }
                else if (!BattleManager.Instance.InUlt && setClearColor)
                {
                    shadowRenderer.color = Color.white;
                    setClearColor = false;
                }
            }

            nextPosition = actorTransform.position;
            nextPosition.y = defaultPositionY;

            if (IsEnemyShadow)
            {
                nextPosition.z = defaultEnemyPositionZ;
            }
            else
            {
                nextPosition.z++;
            }

            myTransform.position = nextPosition;

            SetScale();
        }

        private void SetScale()
        {
            // At or below ground height the shadow keeps its full size.
            if (actorTransform.position.y < defaultPositionY)
            {
                nextScl = maxScl;
            }
            else
            {
                // Shrinks by 0.1 per unit of height, clamped to 0.4..1. At height 3 this gives
                // 0.7; at height 8 it would give 0.2 and is raised to 0.4.
                nextScl = maxScl - 0.1f * actorTransform.position.y;

                if (nextScl < minScl)
                {
                    nextScl = minScl;
                }
                else if (maxScl < nextScl)
                {
                    nextScl = maxScl;
                }
            }

            nextScale.x = nextScl * baseScale.x;
            nextScale.y = nextScl * baseScale.y;

            myTransform.localScale = nextScale;
        }

    }
}
