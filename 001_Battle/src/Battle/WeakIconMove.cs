/*
 * Keeps a UI icon over a tracked world object. Init stores the candidate transforms and an offset.
 * Each Update picks the last active candidate and hides the icon if none is active or the battle
 * state calls for it. It then projects a point above the candidate into canvas coordinates and
 * scales the icon against the camera's zoom. The icon destroys itself once its list or any entry
 * in it is gone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class WeakIconMove : MonoBehaviourCustom
    {
        private Vector2 offset;
        private List<Transform> target;
        private Transform activeObj;
        public CanvasGroup Group;

        // Use this for initialization
        void Start()
        {

        }

        public void Init(List<Transform> target, Vector2 size)
        {
            this.target = target;
            offset = size;
        }

        public void DeleteObj()
        {
            Destroy(this.gameObject);
        }

        // Update is called once per frame
        void Update()
        {
            if (target == null)
            {
                DeleteObj();
                return;
            }

            activeObj = null;
            for (int i = 0; i < target.Count; i++)
            {
                if (target[i] == null)
                {
                    // A single destroyed entry removes the icon, even if other entries remain.
                    DeleteObj();
                    return;
                }

                if (target[i].gameObject.GetActive())
                {
                    // The loop does not break, so with several active targets the last one in the
                    // list wins.
                    activeObj = target[i];
                }
            }

            if (activeObj == null)
            {
                Group.alpha = 0f;
                return;
            }

            //Battle in?
            if (BattleManager.Instance.InBattle)
            {
                Group.alpha = 1f;
            }
            else
            {
                Group.alpha = 0f;
            }

            Group.alpha = BattleManager.Instance.InUlt ? 0f : Group.alpha;
            Group.alpha = BattleManager.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) ? 0f : Group.alpha;

            Vector3 moveVec = activeObj.rotation * Vector3.up;

            // The offset runs along the target's own up axis, so it follows rotation. Its length
            // is offset.y times both the parent's and the target's y scale.
            moveVec = moveVec * offset.y * activeObj.parent.localScale.y * activeObj.localScale.y;

            Vector2 pos = new Vector2(activeObj.position.x + moveVec.x, activeObj.position.y + moveVec.y);

            pos = Camera.main.WorldToViewportPoint(pos);

            this.gameObject.transform.localPosition =  new Vector2(pos.x * BattleUIController.Instance.GetCanvasSize().x, pos.y * BattleUIController.Instance.GetCanvasSize().y);

            // Example: an orthographic size of 5 gives a scale of 0.5; zooming in to 2.5 gives 1.
            float newScale = 2.5f / Camera.main.orthographicSize;
            this.gameObject.transform.localScale = new Vector3(newScale, newScale, newScale);
        }
    }
}
