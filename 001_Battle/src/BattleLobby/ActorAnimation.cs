/*
 * Plays unit animations on every copy of an actor over Photon. On the owning client, Idle, Run,
 * Step, Backstep, Emotion and NowAnimation call Play, which sends PlayRPC to all clients. Each
 * receiving copy then destroys the previous effect, reveals the model, may spawn an emotion effect
 * from the actor's bundle, plays the clip named after the enum value and starts a matching emotion
 * sound. PlayRPC does nothing beyond clearing the effect until SetAnimationRPC has cached the
 * model's Animation in myAnimation. Some animations also start a local coroutine that waits for
 * the clip to end and then calls the actor's Idle.
 */
using UnityEngine;

namespace BattleLobby
{
    public class ActorAnimation : Photon.MonoBehaviour
    {
        /// <summary>
        /// Set through SetActor; SetAnimationRPC and PlayRPC dereference it, so it must be assigned
        /// before either RPC arrives.
        /// </summary>
        private Actor actor;
        private Animation myAnimation;
        /// <summary>
        /// Effect spawned by the latest PlayRPC; the next PlayRPC destroys it first, so this path
        /// keeps at most one effect alive per actor.
        /// </summary>
        private GameObject nowEffect;
        [SerializeField]
        private UnitAnimName currentAnimName;

        public UnitAnimName CurrentAnimName
        {
            get { return this.currentAnimName; }
        }

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        /// <summary>
        /// アニメーションをセット
        /// </summary>
        public void SetAnimation()
        {
            // Unlike Play, there is no ownership check here, so any client calling this makes
            // every copy, the caller included, refresh its cached Animation.
            photonView.RPC("SetAnimationRPC", PhotonTargets.All);
        }
        [PunRPC]
        public void SetAnimationRPC()
        {
            // The lookup only happens while the actor is not IsInit and its model exists;
            // otherwise myAnimation keeps its old value, which may be null, and PlayRPC then
            // returns early.
            if (this.actor.IsInit || this.actor.ModelTransform == null)
            {
                return;
            }

            myAnimation = this.actor.ModelTransform.GetComponent<Animation>();
        }

        private void Play(UnitAnimName animName)
        {
            // Only the owner broadcasts, so on remote copies these calls are ignored and animation
            // follows whatever the owner sends.
            if (!(photonView.isMine))
            {
                return;
            }

            // The enum travels as a short and PlayRPC casts it back, so enum values must fit in a
            // short.
            photonView.RPC("PlayRPC", PhotonTargets.All, (short)animName);
        }
        /// <summary>
        /// アニメーションを再生
        /// </summary>
        /// <param name="sAnimName"></param>
        [PunRPC]
        private void PlayRPC(short sAnimName)
        {

            // Clearing the effect comes before the early return, so a None request or a missing
            // Animation still removes the last effect.
            if (nowEffect != null)
            {
                Destroy(nowEffect);
            }

            if (myAnimation == null || sAnimName == (short)UnitAnimName.None)
            {
                return;
            }

            if (actor.ModelTransform != null)
            {
                // The loader's placeholder parent is removed and the real model is shown before
                // the clip plays, so the first played animation also reveals the model.
                actor.assetLoader.DestroyAssetLoadParentObj();
                actor.ModelTransform.gameObject.SetActive(true);
            }


            // The clip is looked up by the enum member's name, so each played value needs a clip
            // with exactly that name on the model.
            string animName = ((UnitAnimName)sAnimName).ToString();

            currentAnimName = (UnitAnimName)sAnimName;
            // An effect is spawned only when the bundle exists, has an entry for this animation
            // and that entry is not null.
            if (actor.MyUnitBundle != null && actor.MyUnitBundle.EmotionEffectDictionary.ContainsKey((UnitAnimName)sAnimName) && actor.MyUnitBundle.EmotionEffectDictionary[(UnitAnimName)sAnimName] != null)
            {
                nowEffect = (GameObject)Instantiate(actor.MyUnitBundle.EmotionEffectDictionary[((UnitAnimName)sAnimName)]);
                nowEffect.transform.parent = this.gameObject.transform;
                // The effect's local z is the negation of this object's local z; for example, a
                // local z of 5 puts the effect at local z -5.
                Vector3 vector = new Vector3(0, 0 , this.transform.localPosition.z * -1);
                nowEffect.transform.localPosition = vector;

                // Facing left mirrors the effect on X; with UnitSize 2 the scale becomes (-2, 2,
                // 2) instead of (2, 2, 2).
                if (actor.AnimationEventController.IsFacingLeft())
                {
                    nowEffect.transform.localScale = new Vector3(-actor.UnitSize, actor.UnitSize, actor.UnitSize);
                }
                else
                {
                    nowEffect.transform.localScale = new Vector3(actor.UnitSize, actor.UnitSize, actor.UnitSize);
                }
            }

            myAnimation[animName].speed = 1.0f;
            myAnimation.Play(animName);
            // Any sound already playing on this object's CriAtomSource stops before a new emotion
            // sound can start.
            CriAtomSource atomSource = this.gameObject.GetComponent<CriAtomSource>();
            if (atomSource != null)
            {
                atomSource.StopSound();
            }
            // Enum members from Appeal onward map by position to EmotionSEName. For example, with
            // three names, Appeal, Appeal+1 and Appeal+2 get sounds, while values below Appeal or
            // past the end play none.
            if (CriSoundModel.EmotionSEName.Length > sAnimName - (int)UnitAnimName.Appeal && sAnimName - (int)UnitAnimName.Appeal >= 0)
            {
                Singleton<CriSoundManager>.Instance.PlayEmotionSE(CriSoundModel.EmotionSEName[sAnimName - (int)UnitAnimName.Appeal], this.gameObject);
            }
        }

        /// <summary>
        /// 待機アニメーションを再生
        /// </summary>
        public void Idle()
        {
            Play(UnitAnimName.Idle);
        }

        public void Run()
        {
            Play(UnitAnimName.Run);
        }

        public void Step()
        {
            Play(UnitAnimName.Step);
            // After Step, the actor returns to Idle on its own once the clip stops playing.
            StartCoroutine(PlayIdleAfterAnimationFinished());
        }

        public void Backstep()
        {
            Play(UnitAnimName.Backstep);
        }

        /// <summary>
        /// A pending return-to-idle that was started by name is stopped, Idle is sent, and then the
        /// requested emotion is sent. Appeal, DieOnce, Rejoice, GutsPose and Bow return to Idle
        /// when their clip ends. The other listed emotions keep playing until another animation is
        /// requested.
        /// </summary>
        public void Emotion(UnitAnimName anim)
        {
            StopCoroutine("PlayIdleAfterAnimationFinished");
            // Because Idle is sent first, a value that matches no case leaves the actor idling.
            Play(UnitAnimName.Idle);
            switch (anim)
            {
                case UnitAnimName.Appeal:
                    Play(UnitAnimName.Appeal);
                    StartCoroutine("PlayIdleAfterAnimationFinished");
                    break;
                case UnitAnimName.DieOnce:
                    Play(UnitAnimName.DieOnce);
                    StartCoroutine("PlayIdleAfterAnimationFinished");
                    break;
                case UnitAnimName.Rejoice:
                    Play(UnitAnimName.Rejoice);
                    StartCoroutine("PlayIdleAfterAnimationFinished");
                    break;
                case UnitAnimName.GutsPose:
                    Play(UnitAnimName.GutsPose);
                    StartCoroutine("PlayIdleAfterAnimationFinished");
                    break;
                case UnitAnimName.JidandaAngry:
                    Play(UnitAnimName.JidandaAngry);
                    break;
                case UnitAnimName.StretchAngry:
                    Play(UnitAnimName.StretchAngry);
                    break;
                case UnitAnimName.HandOnHipAngry:
                    Play(UnitAnimName.HandOnHipAngry);
                    break;
                case UnitAnimName.Orz:
                    Play(UnitAnimName.Orz);
                    break;
                case UnitAnimName.Surprised:
                    Play(UnitAnimName.Surprised);
                    break;
                case UnitAnimName.Smile:
                    Play(UnitAnimName.Smile);
                    break;
                case UnitAnimName.ExcitingLaugh:
                    Play(UnitAnimName.ExcitingLaugh);
                    break;
                case UnitAnimName.ModestLaugh:
                    Play(UnitAnimName.ModestLaugh);
                    break;
                case UnitAnimName.ShakeTheHand:
                    Play(UnitAnimName.ShakeTheHand);
                    break;
                case UnitAnimName.ArmsFolded:
                    Play(UnitAnimName.ArmsFolded);
                    break;
                case UnitAnimName.ShakeTheNeck:
                    Play(UnitAnimName.ShakeTheNeck);
                    break;
                case UnitAnimName.Sit:
                    Play(UnitAnimName.Sit);
                    break;
                case UnitAnimName.Bow:
                    Play(UnitAnimName.Bow);
                    StartCoroutine("PlayIdleAfterAnimationFinished");
                    break;
                case UnitAnimName.Cly:
                    Play(UnitAnimName.Cly);
                    break;
                case UnitAnimName.FightingPose:
                    Play(UnitAnimName.FightingPose);
                    break;
                case UnitAnimName.Whine:
                    Play(UnitAnimName.Whine);
                    break;
                case UnitAnimName.Humility:
                    Play(UnitAnimName.Humility);
                    break;
                case UnitAnimName.Question:
                    Play(UnitAnimName.Question);
                    break;
                case UnitAnimName.Stagger:
                    Play(UnitAnimName.Stagger);
                    break;
                case UnitAnimName.Flash:
                    Play(UnitAnimName.Flash);
                    break;
                case UnitAnimName.FeelSad:
                    Play(UnitAnimName.FeelSad);
                    break;
                case UnitAnimName.Heart:
                    Play(UnitAnimName.Heart);
                    break;
                case UnitAnimName.Silence:
                    Play(UnitAnimName.Silence);
                    break;
                case UnitAnimName.Gakuburu:
                    Play(UnitAnimName.Gakuburu);
                    break;
                case UnitAnimName.Applause:
                    Play(UnitAnimName.Applause);
                    break;
                case UnitAnimName.Peal:
                    Play(UnitAnimName.Peal);
                    break;
                case UnitAnimName.Dance_One:
                    Play(UnitAnimName.Dance_One);
                    break;
                case UnitAnimName.Dance_Second:
                    Play(UnitAnimName.Dance_Second);
                    break;
                case UnitAnimName.KneelingDownOnTheGround:
                    Play(UnitAnimName.KneelingDownOnTheGround);
                    break;
            }
        }

        /// <summary>
        /// Resends the last animation this client applied; if that is None, receivers only clear
        /// the effect.
        /// </summary>
        public void NowAnimation()
        {
            Play(currentAnimName);
        }


        /// <summary>
        /// Finishes at once without an Animation; otherwise it checks every fixed step until the
        /// clip named after CurrentAnimName stops or the Animation is destroyed.
        /// </summary>
        private System.Collections.IEnumerator WaitAnimEnd()
        {
            if (myAnimation == null)
            {
                yield break;
            }
            string animName = CurrentAnimName.ToString();
            while (myAnimation != null && myAnimation.IsPlaying(animName))
            {
                yield return new WaitForFixedUpdate();
            }
        }

        private System.Collections.IEnumerator PlayIdleAfterAnimationFinished()
        {
            yield return StartCoroutine(WaitAnimEnd());

            // Idle is called on the actor, not directly on this component, so the actor's other
            // parts can also switch to idle.
            this.actor.Idle(true);
        }


    }
}
