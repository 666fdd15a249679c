/*
 * Places the child effects of a cast effect in response to string-argument calls. Awake hides the
 * direct children. SetCaster has to run before Tsuiju or Setti, because both read the caster's
 * side, focus ids and facing. Each call activates the named child and mirrors it to the caster's
 * facing. It then picks a target: "1" is the focused enemy, "2" is the focused ally (both relative
 * to the caster's side), and anything else falls back to the caster. Tsuiju starts a coroutine
 * that follows the target each wait; Setti's coroutine pins the effect to the target's position at
 * call time. The running dictionary keeps one coroutine per effect.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Battle
{
    public class CastEffectEventController : MonoBehaviour
    {
        private Actor caster;

        private bool isAllyUnit = false;

        private readonly Dictionary<Transform, Coroutine> running = new Dictionary<Transform, Coroutine>();

        private void Run(Transform effectTrans, IEnumerator routine)
        {
            Coroutine old;
            // Restarting an effect stops its previous loop first, so two loops never write the
            // same effect's position.
            if (running.TryGetValue(effectTrans, out old) && old != null)
                StopCoroutine(old);
            running[effectTrans] = StartCoroutine(routine);
        }

        private void Awake()
        {
            // Every direct child effect starts disabled.
            Transform[] t = GetComponentsInChildren<Transform>(true);
            if (t == null)
                return;
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i].parent != transform)
                    continue;
                t[i].gameObject.SetActive(false);
            }
        }

        public void SetCaster(Actor caster)
        {
            this.caster = caster;
            if (caster.Status.ActorType == ActorType.Ally)
                isAllyUnit = true;
            else
                isAllyUnit = false;
        }

        public void Tsuiju(string args)
        {
            // arr[0] is the child's name and arr[1] selects the target.
            string[] arr = args.GetArgs();
            GameObject effect = GetEffect(arr[0]);

            SetEffectRotation(effect);

            Actor traget = null;
            // FocusingEnemyViewID is read from the caster's side. An ally caster looks it up among
            // enemies, and an enemy caster looks it up among allies.
            if (arr[1] == "1")
            {
                if (isAllyUnit)
                    traget = BattleSyncDataManager.Instance.GetEnemyActor(caster.FocusingEnemyViewID);
                else
                    traget = BattleSyncDataManager.Instance.GetAllyActor(caster.FocusingEnemyViewID);
            }
            else if (arr[1] == "2")
            {
                if (isAllyUnit)
                    traget = BattleSyncDataManager.Instance.GetAllyActor(caster.FocusingAllyViewID);
                else
                    traget = BattleSyncDataManager.Instance.GetEnemyActor(caster.FocusingAllyViewID);
            }
            if (traget == null)
            {
                //現在のフォーカス先なしは、自分に追従とする
                traget = caster;
            }

            Run(effect.transform, Tracking(effect.transform, traget));
        }

        private IEnumerator Tracking(Transform effectTrans, Actor target)
        {
            // Following ends once either the effect or the target is destroyed, because Unity
            // objects compare equal to null then.
            while (effectTrans != null && target != null)
            {
                effectTrans.position = target.transform.position;
                yield return Waits.Wait;
            }
        }

        public void Setti(string args)
        {
            string[] arr = args.GetArgs();
            GameObject effect = GetEffect(arr[0]);

            SetEffectRotation(effect);

            Actor target = null;
            if (arr[1] == "1")
            {
                if (isAllyUnit)
                    target = BattleSyncDataManager.Instance.GetEnemyActor(caster.FocusingEnemyViewID);
                else
                    target = BattleSyncDataManager.Instance.GetAllyActor(caster.FocusingEnemyViewID);
            }
            else if (arr[1] == "2")
            {
                if (isAllyUnit)
                    target = BattleSyncDataManager.Instance.GetAllyActor(caster.FocusingAllyViewID);
                else
                    target = BattleSyncDataManager.Instance.GetEnemyActor(caster.FocusingAllyViewID);
            }
            if (target == null)
            {
                //現在のフォーカス先なしは、自分の位置とする
                target = caster;
            }

            // The target's position is copied once. Later movement of the target or of this parent
            // does not move the effect.
            Run(effect.transform, Point(effect.transform, target.transform.position));
        }

        private IEnumerator Point(Transform effectTrans, Vector3 destination)
        {
            while (effectTrans != null)
            {
                // The position is written again on every wait, so the world point stays fixed even
                // while the parent moves.
                effectTrans.position = destination;
                yield return Waits.Wait;
            }
        }

        private GameObject GetEffect(string effectID)
        {
            // Transform.Find searches by name from this transform. A match is activated before it
            // is returned, and a miss returns null.
            Transform t = transform.Find(effectID);
            if (t == null)
                return null;
            t.gameObject.SetActive(true);
            return t.gameObject;
        }

        private void SetEffectRotation(GameObject effect)
        {
            Vector3 angle = effect.transform.localRotation.eulerAngles;
            Vector3 scale;

            // Facing left turns the effect 180° about y, negates its local x in place (2 becomes
            // -2) and flips z scale. Facing right resets y to 0 and scale to one.
            if (caster.IsFacingLeft())
            {
                angle.y = -180F;
                scale = Vector3.one;
                Vector3 pos = effect.transform.localPosition;
                pos.x *= -1;
                effect.transform.localPosition = pos;
                scale = new Vector3(1f, 1f, -1f);
            }
            else
            {
                angle.y = 0F;
                scale = Vector3.one;
            }

            effect.transform.localRotation = Quaternion.Euler(angle);
            effect.transform.localScale = scale;
        }
    }
}
