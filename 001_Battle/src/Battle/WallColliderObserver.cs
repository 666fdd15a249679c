/*
 * Links an actor to its wall collider. Trigger contacts are forwarded to the actor's Slider. On
 * the Box layer, the collider turns solid while the actor has SuperArmor and stays a trigger
 * otherwise. SetActor must run first, because both paths use actor without a null check.
 */
using UnityEngine;

namespace Battle
{
    public class WallColliderObserver : MonoBehaviour
    {
        private Actor actor;

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public Actor GetActor()
        {
            return this.actor;
        }

        void OnTriggerStay2D(Collider2D col)
        {
            actor.Slider.OnTriggerStay2D(col);
        }

        void Update()
        {
            if (this.gameObject.layer != (int)LayerType.Box)
            {
                return;
            }

            if (actor.Status.Condition == Condition.SuperArmor)
            {
                GetComponent<Collider2D>().isTrigger = false;
            }
            else
            {
                GetComponent<Collider2D>().isTrigger = true;
            }
        }
    }
}
