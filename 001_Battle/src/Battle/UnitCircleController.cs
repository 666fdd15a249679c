/*
 * Keeps a marker under its parent actor. After movement each frame, it copies the parent's
 * position, pins the height to a fixed ground level, and sets depth to a fixed value for enemies
 * or to the parent's depth plus 2 otherwise.
 */
using UnityEngine;

namespace Battle
{
    public class UnitCircleController : MonoBehaviour
    {
        private const float defaultEnemyPositionZ = 1160;
        private const float defaultPositionY = 0.015f;
        private const float defaultPositionZ = 2;

        public bool IsEnemyCircle;

        private Transform actorTransform;
        private Transform myTransform;

        private Vector3 nextPosition;


        private void Start()
        {
            myTransform = transform;
            // The parent is the actor being followed, so this component must sit on a child of
            // that actor.
            actorTransform = transform.parent;
        }

        private void LateUpdate()
        {
            nextPosition = actorTransform.position;
            nextPosition.y = defaultPositionY;

            if (IsEnemyCircle)
            {
                nextPosition.z = defaultEnemyPositionZ;
            }
            else
            {
                nextPosition.z += defaultPositionZ;
            }

            myTransform.position = nextPosition;
        }
    }
}
