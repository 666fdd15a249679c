/*
 * Drives a placed turret through its life as a small state machine. Init starts the spawn
 * animation and sets Idle. Action switches to Action and runs the trigger animation, Damage and
 * DeathAndDamageAnimation play hit or death clips, and FixedUpdate counts lifespan down and starts
 * the vanish animation when it runs out. Clips are looked up by index in a list filled from the
 * Animation component, and coroutines are started by name so they can be stopped by name.
 * Destroying the object calls the destroy callback unless EventInvalidation has cleared it.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Battle
{
    public class TurretObjController : MonoBehaviour
    {
        /// <summary>
        /// 自身にアタッチされているAnimation
        /// </summary>
        private Animation myAnimation;
        /// <summary>
        /// 発動する際に参照するkey.iniの最大値
        /// </summary>
        private int Hp;

        private float DetectionRange;
        /// <summary>
        /// Counted in fixed steps: FixedUpdate subtracts 1 each step once Init has run, as long as
        /// the turret is enabled.
        /// </summary>
        public int lifespan;
        /// <summary>
        /// 発動する際に参照するkey.iniのデフォルト値の上書き用
        /// </summary>
        private int Overwritelifespan;
        
        private bool init = false;
        private bool isEnabled = false;

        private int turretID;
        private int tottleTurretID;
        private float initTime;

        /// <summary>
        /// 行動変化する際に呼ぶ予定
        /// </summary>
        private Action action;
        /// <summary>
        /// ポータルの生成が破棄したと同時位に呼ぶ予定
        /// </summary>
        private Action destroyAction;
        
        /// <summary>
        /// 行動変化タイプ
        /// </summary>
        private TurretActionType actionType;
        /// <summary>
        /// ポータルタイプ
        /// </summary>
        private TurretType type;
        /// <summary>
        /// ポータルの生成の状態
        /// </summary>
        private TurretStatus status;

        /// <summary>
        /// ポータルのアニメーションの名前のリスト
        /// 0 Awake
        /// 1 Idol
        /// 2 PreConcealment
        /// 3 Action
        /// 4 AfterAction
        /// 5 Damage
        /// 6 Death
        /// 7 AfterDeath
        /// </summary>
        private List<string> animaName = new List<string>();

        /// <summary>
        /// ポータルタイプ
        /// </summary>
        public TurretType Type
        {
            get { return type; }
            protected set { type = value; }
        }

        /// <summary>
        /// ポータルの生成の状態
        /// </summary>
		public TurretStatus Status
		{
			get { return status; }
			protected set { status = value; }
		}

		public void SetTurretID(int id, int tottaleID)
		{
			turretID = id;
			tottleTurretID = tottaleID;
		}

		public int GetTurretID()
		{
			return turretID;
		}

		public int GetTottleTurretID()
		{
			return tottleTurretID;
		}

		void OnDestroy()
        {
            // The callback runs before the fields are cleared, so it fires once on destruction.
            if(destroyAction != null)
            {
                destroyAction();
            }
            action = null;
            destroyAction = null;
        }

        /// <summary>
        /// ポータルの初期化
        /// </summary>
        /// <param name="viewID"></param>
        /// <param name="actortype"></param>
        /// <param name="actionType"></param>
        /// <param name="type"></param>
        /// <param name="action"></param>
        /// <param name="destroyAction"></param>
        public void Init(int viewID, ActorType actortype,TurretActionType actionType, TurretType type, Action action = null, Action destroyAction = null)
        {
            // The Animation component must be read before SetUpAnimation enumerates its states.
            myAnimation = GetComponent<Animation>();
            SetUpAnimation();
            // StartCoroutine runs AwakeAnimation up to its first wait before the status, callbacks
            // and flags below are set.
            StartCoroutine("AwakeAnimation");
            this.action = action;
            this.destroyAction = destroyAction;
            this.actionType = actionType;
            this.type = type;
            Status = TurretStatus.Idle;
            init = true;
            isEnabled = true;
            initTime = Time.time;
        }

        public void SetHP(int hp)
        {
            Hp = hp;
        }

        /// <summary>
        /// ポータルのアニメーションタイプのセットアップ
        /// </summary>
        void SetUpAnimation()
        {
            // Names are appended in the order the Animation component enumerates its states, and
            // the indices 0 to 7 used below rely on that order matching the list documented above.
            // Calling Init again appends another copy after the first entries, leaving those
            // indices unchanged.
            foreach (AnimationState s in myAnimation)
            {
                animaName.Add(s.name);
            }
        }

        /// <summary>
        /// ポータル生成時のアニメーションの再生
        /// </summary>
        /// <returns></returns>
        IEnumerator AwakeAnimation()
        {
            myAnimation.Play(animaName[0]);
            while (myAnimation.IsPlaying(animaName[0]))
            {
                // Stops if Action began during the spawn clip, so the Idol clip never replaces the
                // action clip.
                if (status == TurretStatus.Action)
                {
                    yield break;
                }
                yield return Waits.Wait;
            }
            //ポータル生成時のアニメーションの再生中に発動したら中断する
            if (status == TurretStatus.Action)
            {
                yield break;
            }
            myAnimation.Play(animaName[1]);
        }

        /// <summary>
        /// ポータル発動時のアニメーションの再生
        /// </summary>
        /// <returns></returns>
        IEnumerator ActionAnimation()
        {
            myAnimation.Play(animaName[3]);
            while (myAnimation.IsPlaying(animaName[3]))
            {
                yield return Waits.Wait;
            }
            // A Decoy moves on to its AfterAction clip and stays. Every other type destroys itself
            // when the action clip ends.
            if (Type == TurretType.Decoy)
            {
                myAnimation.Play(animaName[4]);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// ポータルのダメージアニメーションの設定及び実行
        /// </summary>
        /// <returns></returns>
        public void Damage()
        {
            if (Status != TurretStatus.Action) { return; }
            // Example: a turret given 3 HP plays the damage clip on the first two calls and the
            // death clip on the third. Calls before Action, or after death, return early.
            Hp -= 1;
            if (Hp <= 0)
            {
                // Stopping by name works because these coroutines were started by name. Cutting
                // the damage coroutine keeps its closing AfterAction clip from replacing the death
                // clip.
                StopCoroutine("DamageAnimation");
                StopCoroutine("DeathAnimation");
                StartCoroutine("DeathAnimation");
            }
            else
            {
                StopCoroutine("DamageAnimation");
                StartCoroutine("DamageAnimation", TurretAnimation.DecoyDamage);
            }
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public void DeathAndDamageAnimation(TurretAnimation anima)
        {
            if (Status != TurretStatus.Action) { return; }
            // For any value other than DecoyDeath, its integer value indexes the animation list in
            // DamageAnimation.
            if (anima == TurretAnimation.DecoyDeath)
            {
                StopCoroutine("DamageAnimation");
                StopCoroutine("DeathAnimation");
                StartCoroutine("DeathAnimation");
            }
            else
            {
                StopCoroutine("DamageAnimation");
                StartCoroutine("DamageAnimation", anima);
            }
        }

        /// <summary>
        /// ポータルのダメージアニメーションの再生
        /// </summary>
        /// <returns></returns>
        IEnumerator DamageAnimation(TurretAnimation anima = TurretAnimation.DecoyDamage)
        {
            myAnimation.Play(animaName[(int)anima]);
            while (myAnimation.IsPlaying(animaName[(int)anima]))
            {
                yield return Waits.Wait;
            }
            // After a hit clip, the turret returns to the AfterAction clip.
            myAnimation.Play(animaName[4]);
        }

        /// <summary>
        /// ポータルの死亡アニメーションの再生
        /// </summary>
        /// <returns></returns>
        IEnumerator DeathAnimation()
        {
			// Set first so that further Damage calls return early and FixedUpdate's lifespan check
			// skips this turret.
			Status = TurretStatus.AfterInvocationDestruction;
			myAnimation.Play(animaName[6]);
            while (myAnimation.IsPlaying(animaName[6]))
            {
                yield return Waits.Wait;
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// ポータルの消滅アニメーションの再生
        /// </summary>
        /// <returns></returns>
        IEnumerator VanishAnimation()
        {
            // A Decoy already past its action plays AfterDeath. Every other case plays
            // PreConcealment. Either way the object is then destroyed.
            if (Type == TurretType.Decoy && Status == TurretStatus.AfterInvocationDestruction)
            {
                myAnimation.Play(animaName[7]);
                while (myAnimation.IsPlaying(animaName[7]))
                {
                    yield return Waits.Wait;
                }
            }
            else
            {
                myAnimation.Play(animaName[2]);
                while (myAnimation.IsPlaying(animaName[2]))
                {
                    yield return Waits.Wait;
                }
            }
            Destroy(gameObject);
        }

		/// <summary>
		/// ポータルによる発動
		/// </summary>
		public void Action()
		{
			// Only an idle turret triggers; repeats and triggers after death or vanish are ignored.
			if (Status != TurretStatus.Idle) { return; }
			status = TurretStatus.Action;
			if (Type == TurretType.Decoy)
			{
				// Only Decoy turrets restart their countdown from the overwritten value. Other
				// types keep counting from the current value, and ActionAnimation destroys them.
				lifespan = Overwritelifespan;
			}
			StartCoroutine("ActionAnimation");
			if (action != null)
			{
				action();
			}
		}

        /// <summary>
        /// ポータルの移動
        /// </summary>
        /// <param name="position"></param>
        public void Move(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// ポータルの持続時間を上書き
        /// </summary>
        /// <param name="time"></param>
        public void SetOverwritelifespan(string time)
        {
            // The parsed value is held until Action copies it into lifespan for a Decoy.
            Overwritelifespan = time.ToInt32();
        }

        /// <summary>
        /// Clears both callbacks, so neither a later Action nor destruction calls back.
        /// </summary>
        public void EventInvalidation()
        {
            action = null;
            destroyAction = null;
        }

        public void SetEnable(bool enabled)
        {
            // While this is false, FixedUpdate returns early, which pauses the lifespan countdown.
            isEnabled = enabled;
        }

        void FixedUpdate()
        {
            if (!init || !isEnabled)
            {
                return;
            }
            //持続時間の減少
            if (lifespan < 0
                && Status != TurretStatus.Destruction
                && Status != TurretStatus.AfterInvocationDestruction)
            {
                // Trace with lifespan 3: successive steps leave it at 2, 1, 0, then -1, and the
                // fifth step starts the vanish. A non-Decoy in Action is skipped because
                // ActionAnimation destroys it. A Decoy in Action goes to
                // AfterInvocationDestruction and anything else to Destruction, and either status
                // stops this branch from starting the vanish again.
                if(Status != TurretStatus.Action 
                    || Type == TurretType.Decoy)
                {
                    if (Type == TurretType.Decoy && Status == TurretStatus.Action)
                    {
                        Status = TurretStatus.AfterInvocationDestruction;
                    }
                    else
                    {
                        Status = TurretStatus.Destruction;
                    }
                    StartCoroutine("VanishAnimation");
                }
            }
            // Keeps decreasing after the vanish starts; the status check above prevents a second
            // start.
            lifespan--;
        }

    }
}
