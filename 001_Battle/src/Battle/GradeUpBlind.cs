/*
 * Runs a blind ailment lasting 900 ticks, with separate visuals for the local player's actor and
 * for every other actor. The countdown pauses while InBattle is false or InUlt is true, hiding its
 * effects. While it runs, the base effect shows only on the local actor and a face-tracking blind
 * effect shows only on other actors. Each tick also points the local player's target back at their
 * own actor. Reflect runs every 30 ticks.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    public class GradeUpBlind : BaseStatusAilment
    {
        private Transform facePosition;

        private GameObject blindEffect;

        private Vector3 blindEffectPosition = Vector3.zero;

        protected override void Awake()
        {
            statusAilmentType = StatusAilment.GradeUpBlind;
        }

        /// <summary>
        /// Makes sure the blind effect does not outlive this component.
        /// </summary>
        private void OnDestroy()
        {
            if (blindEffect != null)
            {
                Destroy(blindEffect);
            }
        }

        /// <summary>
        /// 15 * 60 gives 900 ticks.
        /// </summary>
        protected override int GetStatusAilmentTime()
        {
            return 15 * 60;
        }

        protected override IEnumerator BeginStatusAilmentCoroutine(int time)
        {
            SetFacePosition();
            remainDebuffTime = time;
            // Without a head01 transform no blind effect is created, and every later blindEffect
            // step is skipped.
            if (facePosition != null)
            {
                blindEffect = Singleton<BattleEffectManager>.Instance.PlayGradUpBlindCommonEffect();
                if (blindEffect != null)
                {
                    // Parented to the actor with a reset local transform; the loop below then
                    // moves it to the face position each tick.
                    blindEffect.transform.SetParent(actor.transform);
                    blindEffect.transform.localPosition = Vector3.zero;
                    blindEffect.transform.localRotation = Quaternion.identity;
                    blindEffect.transform.localScale = Vector3.one;
                }
            }
            // Sound plays only for the local player's own actor.
            if (actor == PhotonSingleton<BattleManager>.Instance.MyActor)
            {
                Singleton<CriSoundManager>.Instance.PlayDebuffSE(statusAilmentType, base.gameObject);
            }
            int i = 0;
            while (remainDebuffTime > 0)
            {
                while (!PhotonSingleton<BattleManager>.Instance.InBattle || PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    if (effect != null && effect.GetActive())
                    {
                        effect.SetActive(false);
                    }
                    if (blindEffect != null)
                    {
                        blindEffect.SetActive(false);
                    }
                    yield return Waits.Wait;
                }
                // While blinded, the local player's unit target is forced back to their own view
                // ID whenever it focuses anything else.
                if (actor == PhotonSingleton<BattleManager>.Instance.MyActor && actor.FocusingAllyViewID != actor.photonView.viewID)
                {
                    Singleton<BattleUIController>.Instance.SetUnitTargetID(actor.photonView.viewID);
                }
                // The local player sees the base effect but not the blind effect; other actors
                // show the blind effect instead.
                if (effect != null && !effect.GetActive() && actor == PhotonSingleton<BattleManager>.Instance.MyActor)
                {
                    effect.SetActive(true);
                }
                if (effect != null && effect.GetActive() && actor != PhotonSingleton<BattleManager>.Instance.MyActor)
                {
                    effect.SetActive(false);
                }
                if (actor == PhotonSingleton<BattleManager>.Instance.MyActor && blindEffect != null)
                {
                    blindEffect.SetActive(false);
                }
                if (actor != PhotonSingleton<BattleManager>.Instance.MyActor && blindEffect != null)
                {
                    blindEffect.SetActive(true);
                }
                if (facePosition != null && blindEffect != null)
                {
                    blindEffect.transform.position = facePosition.transform.position;
                }
                yield return Waits.Wait;
                // Fires when i is 0, 30, 60 and so on, which gives 30 calls over 900 ticks.
                if (i % 30 == 0)
                {
                    Reflect();
                }
                remainDebuffTime--;
                i++;
            }
            Clear(true);
        }

        /// <summary>
        /// Searches only direct children: a "face" child of ModelTransform, then that child's
        /// "head01" child. If nothing matches, facePosition stays as it was.
        /// </summary>
        public void SetFacePosition()
        {
            foreach (Transform actorTransform in actor.ModelTransform)
            {
                if (actorTransform.gameObject.name == "face")
                {
                    foreach (Transform actorFaceTransform in actorTransform)
                    {
                        if (actorFaceTransform.gameObject.name == "head01")
                        {
                            facePosition = actorFaceTransform;
                            return;
                        }
                    }
                }
            }
        }
    }
}
