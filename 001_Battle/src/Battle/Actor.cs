/*
 * Networked battle unit that ties together its sibling status, skill, movement, animation,
 * effects, traits, synchronizer and AI components, then routes commands, hits, charges, bursts and
 * deaths through them. Most state changes are broadcast as Photon RPCs so every client applies
 * them. Skill colliders reach HitCheck through the trigger callbacks and then go to Hit, which
 * splits status, attract and damage hits; damage runs in HitCoroutine, where only the owning side
 * (the ally's own view, or the attacker's view for enemies) computes results. Burst numbers make
 * stale damage RPCs drop, and per-attacker hit-history lists limit repeated bound, spin and
 * haritsuke reactions until Raise or Burst clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
    /// <summary>
    /// Unity adds each listed component along with Actor, so the GetComponent calls in Awake find
    /// them; ActorAI is not in this list, so AI is null unless the object carries one.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    [RequireComponent(typeof(ActorStatus))]
    [RequireComponent(typeof(ActorTraits))]
    [RequireComponent(typeof(ActorMovement))]
    [RequireComponent(typeof(ActorAnimation))]
    [RequireComponent(typeof(ActorEffects))]
    [RequireComponent(typeof(ActorSynchronizer))]
    [RequireComponent(typeof(ActorSkill))]
    public class Actor : Photon.MonoBehaviour
    {
        /// <summary>
        /// Public component references filled in Awake, where each also receives this Actor through
        /// SetActor; Slider is not assigned in this class, and AI receives its actor later in
        /// SetupAI.
        /// </summary>
        public ActorStatus Status;
        public ActorEffects Effects;
        public ActorAI AI;
        public ActorTraits Traits;
        public ActorSkill Skill;
        public ActorSlider Slider;
        public ActorSynchronizer Synchronizer;
        protected ActorMovement actorMovement;
        protected ActorAnimation actorAnimation;

        /// <summary>
        /// shadowController is set by SetShadow from the model's shadow child; circleController is
        /// only read in FixedUpdate, which hides it while an ult is running.
        /// </summary>
        protected UnitShadowController shadowController;
        protected UnitCircleController circleController;

        public long UserID { get; protected set; }
        /// <summary>
        /// IsGrounded and IsWalled are driven by the collision callbacks for the Ground and Wall
        /// layers.
        /// </summary>
        public bool IsGrounded { get; protected set; }
        public bool IsWalled { get; protected set; }
        /// <summary>
        /// True only while a HitstopRPC coroutine is counting down.
        /// </summary>
        public bool IsHitstopping { get; protected set; }
        private bool _isHaritsuke;
        /// <summary>
        /// Every assignment also makes the animation component recompute its speed, so pin start
        /// and end show up in playback at once.
        /// </summary>
        public bool IsHaritsuke
        {
            get { return _isHaritsuke; }
            protected set
            {
                _isHaritsuke = value;
                actorAnimation.SetAnimSpeed();
            }
        }
        /// <summary>
        /// IsChargingButton mirrors the held input; IsCharging is set by ChargeRPC or NpcChargeRPC
        /// and cleared by StopChargeRPC; IsChargeComplete is set by StopChargeRPC and cleared again
        /// by the next ActionRPC.
        /// </summary>
        public bool IsChargingButton { get; protected set; }
        public bool IsCharging { get; protected set; }
        public bool IsChargeComplete { get; protected set; }
        /// <summary>
        /// Accumulated by SyncOnDamage through GetGravity and reset to zero by RaiseRPC and
        /// BurstRPC.
        /// </summary>
        public float GravityStack { get; protected set; }
        /// <summary>
        /// Aiming state lives in ActorAnimation; this property only forwards to it.
        /// </summary>
        public bool IsAiming
        {
            get { return actorAnimation.IsAiming; }
            set { actorAnimation.SetIsAiming(value); }
        }
        public bool IsSwitchingAiming
        {
            get { return actorAnimation.IsSwitchingAiming; }
        }
        public bool IsSpecialAerial { get { return actorMovement.IsSpecialAerial; } }
        public bool IsAttracting { get { return actorMovement.IsAttracting; } }
        public bool IsSkillCanCancel { get { return Skill.CanAction; } }
        public int CurrentSkillID { get { return actorAnimation.CurrentSkillID; } }
        /// <summary>
        /// One of several sources combined by IsInvincible(); RaiseRPC, BurstRPC and Lose set it,
        /// and UltInvincible stores the value it is given.
        /// </summary>
        protected bool isInvincible;
        public bool InHugeAttack;
        public bool IsDefensing;
        public bool IsNPC;
        public bool IsUsingThiefJobSkill;
        public bool ExistsColliderParts;
        public bool ExistsWallCollider;
        public Transform ModelTransform { get; protected set; }
        public AnimationEventController AnimationEventController { get; protected set; }
        public bool IsSummonEnemy;//敵モンスター召喚かどうか
        public int UltHitCount;
        /// <summary>
        /// Cursor into the BattleSyncDataManager target list used by ChangeEnemyTarget;
        /// InitChangeTarget resets it to zero.
        /// </summary>
        private int targetIndex;
        /// <summary>
        /// Incremented by CreateTurret on the calling client and overwritten on every client by
        /// CreateTurretRPC.
        /// </summary>
        public int turretCreateCount;
        protected IList<int> eyy = new List<int>();
        /// <summary>
        /// bufferCommand holds one input for five wait ticks through BufferingCommandCoroutine;
        /// paralysis, feather and knockback hits clear both fields.
        /// </summary>
        protected bool canBufferingCommand;
        protected Command bufferCommand;
        /// <summary>
        /// View IDs of attackers recorded by SetHitHistory. While an attacker's ID is in the
        /// matching list, its bound, spin or haritsuke hits on a special-aerial target skip the
        /// flip and hit animation in HitCoroutine, and Haritsuke returns false for it. The Weapon
        /// lists are used for skill IDs above BattleModulus.WeaponSkillIndex. RaiseRPC and BurstRPC
        /// clear all six.
        /// </summary>
        public IList<int> GroundBoundAttackerIDs = new List<int>();
        public IList<int> SpinAttackerIDs = new List<int>();
        public IList<int> HaritsukeAttackerIDs = new List<int>();
        public IList<int> WeaponGroundBoundAttackerIDs = new List<int>();
        public IList<int> WeaponSpinAttackerIDs = new List<int>();
        public IList<int> WeaponHaritsukeAttackerIDs = new List<int>();
        public Vector2 AimingPosition = Vector2.zero;
        public Command InputtingDirection { get; protected set; }
        public int FocusingAllyViewID;
        private int focusingEnemyViewID;
        /// <summary>
        /// Temporary target picked by NotifyHit while IsChangeTargetPriority is on; it overrides
        /// what the FocusingEnemyViewID getter returns.
        /// </summary>
        private Actor tempFocusingActor;
        /// <summary>
        /// While priority mode is on and a temporary target exists, the getter reports that
        /// target's view ID; otherwise it reports the stored ID. The setter always writes the
        /// stored ID, never the temporary one.
        /// </summary>
        public int FocusingEnemyViewID
        {
            get
            {
                if (IsChangeTargetPriority && tempFocusingActor != null)
                {
                    return tempFocusingActor.photonView.viewID;
                }
                return focusingEnemyViewID;
            }
            set { focusingEnemyViewID = value; }
        }
        /// <summary>
        /// Bypasses the temporary override; NotifyHit and ChangeEnemyTarget compare against this
        /// stored value.
        /// </summary>
        public int GetFocusingEnemyViewID()
        {
            return focusingEnemyViewID;
        }
        public bool IsChangeTargetPriority { get; private set; }
        public Vector3 UltBasePosition = Vector3.zero;
        public int UltRecastTime;
        public int CurrentUltCharge;
        public int CurrentCastTime { get; protected set; }
        /// <summary>
        /// Set once in Awake to half the box collider's vertical offset, e.g. offset.y 1.2 gives
        /// 0.6.
        /// </summary>
        public float AdditionalHitEffectHeight { get; private set; }
        /// <summary>
        /// Set to 1 in Awake; TrainingResetUnitStatus uses it to restore the x and y scale.
        /// </summary>
        public float UnitSize { get; protected set; }
        /// <summary>
        /// Latest HitParams given to Hit, stored before the CanHit check, so rejected hits also
        /// replace it; HitCoroutine and DestroySkillColliderRPC compare against it.
        /// </summary>
        private HitParams currentHitParams;
        private GameObject chargeEffect;
        public float MyPosZ;
        public int SpawnSummonEffectID;
        public int SpawnSummonAnimID;

        private Rigidbody2D _rigidbody2D;
        /// <summary>
        /// Caches GetComponent&lt;Rigidbody2D&gt; on first read; the cache refills on a later read
        /// whenever it compares equal to null, which in Unity includes a destroyed component.
        /// </summary>
        public Rigidbody2D MyRigidBody2D
        {
            get
            {
                if (_rigidbody2D == null) _rigidbody2D = GetComponent<Rigidbody2D>();
                return _rigidbody2D;
            }
            set
            {
                _rigidbody2D = value;
            }
        }
        /// <summary>
        /// Clamps to 0..100 on every set: assigning 130 stores 100, assigning -5 stores 0.
        /// </summary>
        public int HitCountInDefence
        {
            get { return hitCountInDefence; }
            set 
            { 
                hitCountInDefence = value;
                if (hitCountInDefence > 100)
                {
                    hitCountInDefence = 100;
                }
                else if (hitCountInDefence < 0)
                {
                    hitCountInDefence = 0;
                }
            }
        }
        private int hitCountInDefence;

        public bool isRevive;
        public GameObject ShieldEffect;

        protected Vector3 shadowSize = Vector3.zero;

        /// <summary>
        /// Cleared by RaiseRPC and TrainingResetUnitStatus.
        /// </summary>
        protected IEnumerator hitCheck;
        /// <summary>
        /// When IsDecoyTarget is true, TrackEffectCoroutine follows DecoyTarget instead of the
        /// tracked actor.
        /// </summary>
        public bool IsDecoyTarget;
        public Vector3 DecoyTarget;
        /// <summary>
        /// Filled through SetBrancFireballObj, driven by PlayBranchFireball, and cleared by
        /// ResetBrancFireballObj on raise and on damage.
        /// </summary>
        public List<FireballMovement> BranchFireballList = new List<FireballMovement>();

        public MonsterAbilityData MonsterAbilityClass;
        public BossMonsterAbilityData BossMonsterAbilityClass;
        public GimmickController GimmickControllerClass;
        public BossBurstController BossBurstClass;
        /// <summary>
        /// Reset to 0 by RaiseRPC and SyncOnDamage.
        /// </summary>
        public short BranchID;
        private GameObject rageEffect;
        /// <summary>
        /// Scratch vector used by FixedUpdate when snapping the unit to y 0.
        /// </summary>
        private Vector3 groundPosition;

        //連撃, burstタワー用に, 自身の外部でEffectオブジェクトの管理を行うQueue
        protected Queue<GameObject> randomEffects = new Queue<GameObject>();
        /// <summary>
        /// Works like randomEffects: TrackEffect enqueues on each client and each
        /// TrackEffectCoroutine dequeues one, so effects pair with RPCs in arrival order.
        /// </summary>
        protected Queue<GameObject> trackEffects = new Queue<GameObject>();

        /// <summary>
        /// Only one tutorial beam effect is kept; the coroutines call DestroyTutorialEffect before
        /// creating the next one.
        /// </summary>
        private GameObject tutorialBeamEffect;

        /// <summary>
        /// Runs before any BuildUnit call: caches sibling components, adds GimmickController and
        /// BossBurstController only when none is assigned, and hands this Actor to each helper. The
        /// first Collider2D must be a BoxCollider2D for the cast to succeed.
        /// </summary>
        private void Awake()
        {
            Status = GetComponent<ActorStatus>();
            actorMovement = GetComponent<ActorMovement>();
            actorAnimation = GetComponent<ActorAnimation>();
            Skill = GetComponent<ActorSkill>();
            Synchronizer = GetComponent<ActorSynchronizer>();
            Effects = GetComponent<ActorEffects>();
            AI = GetComponent<ActorAI>();
            Traits = GetComponent<ActorTraits>();
            if (GimmickControllerClass == null)
            {
                GimmickControllerClass = gameObject.AddComponent<GimmickController>();
            }
            if (BossBurstClass == null)
            {
                BossBurstClass = gameObject.AddComponent<BossBurstController>();
            }
            Status.SetActor(this);
            actorAnimation.SetActor(this);
            actorMovement.SetActor(this);
            Skill.SetActor(this);
            Synchronizer.SetActor(this);
            Effects.SetActor(this);
            Traits.SetActor(this);
            MonsterAbilityClass = new MonsterAbilityData(this);
            BossMonsterAbilityClass = new BossMonsterAbilityData(this);

            AdditionalHitEffectHeight = ((BoxCollider2D)GetComponent<Collider2D>()).offset.y * 0.5f;
            UnitSize = 1.0f;
        }

        #region Build

        /// <summary>
        /// 初期化時メソッド
        /// </summary>
        public void BuildUnit(int unitID, int bossIndex = 0)
        {
            // First-stage setup on the creating client: status parameters load first so Job is
            // known below. The model RPC is sent AllBuffered, so clients that join later also run
            // InstanceModelRPC.
            Status.SetParams(unitID, bossIndex);
            // モデルのインスタンス化
            photonView.RPC("InstanceModelRPC", PhotonTargets.AllBuffered, unitID);
            // Only player-controlled archers get a target icon; NPC archers do not.
            if (!IsNPC && Status.Job == Job.Archer)
            {
                Singleton<BattleUIController>.Instance.CreateTargetIcon(this);
            }
            // forceMode skips Idle's alive, ult and current-animation checks.
            Idle(true);
        }

        /// <summary>
        /// InstanceModel後に呼ばれる
        /// </summary>
        public void BuildUnit()
        {
            // Second stage, after the model exists: animation, mass and effect parts are set
            // first. A unit that is not alive goes back into its down pose. An initial enemy
            // target is picked, and allies then equip their weapon through the derived SetWeapon.
            actorAnimation.SetAnimation();

            actorMovement.SetMass();
            Effects.SetParts();

            if (!Status.IsAlive) actorAnimation.ReconnectDown();
            InitChangeTarget();

            if (Status.ActorType == ActorType.Ally)
            {
                SetWeapon();
            }
        }

        #endregion
        #region Monster

        /// <summary>
        /// Minionモンスターの呼び出し処理
        /// </summary>
        public void SpawnSummonEnemy()
        {
            // The summon is broadcast to every client; the summoned animation below plays only on
            // this client and only when an animation ID is configured.
            photonView.RPC("SpawnSummonEnemyRPC", PhotonTargets.All);
            if (SpawnSummonAnimID > 0)
            {
                actorAnimation.PlaySummonedAnim();
            }
        }

        /// <summary>
        /// Runs on every client: re-enables the abilities of all current bosses (null entries
        /// skipped), marks this actor as a summon, and plays the spawn effect when
        /// SpawnSummonEffectID is positive.
        /// </summary>
        [PunRPC]
        protected void SpawnSummonEnemyRPC()
        {
            List<Actor> actors = PhotonSingleton<BattleSyncDataManager>.Instance.GetBosses();
            if (actors.Count > 0)
            {
                for (int i = 0; i < actors.Count; i++)
                {
                    if (actors[i] != null)
                    {
                        actors[i].BossMonsterAbilityClass.SetActiveAbility(true);
                    }
                }
            }
            IsSummonEnemy = true;
            if (SpawnSummonEffectID > 0)
            {
                Singleton<BattleEffectManager>.Instance.PlaySummonSpawnEffect(SpawnSummonEffectID, transform);
            }
        }
        #endregion
        #region Instantiate
        /// <summary>
        /// 初期パラメータをセットする
        /// </summary>
        protected virtual void SetupAI(int unitID)
        {
            // Called from InstanceModelRPC on every client; AI must be non-null by then.
            AI.SetActor(this);
            AI.Setup(unitID);
            AI.StartAI();
        }

        /// <summary>
        /// ActorAIをセットするために使う
        /// </summary>
        protected virtual ActorAI GetActorAI()
        {
            // Base returns null; derived classes override it.
            return null;
        }

        /// <summary>
        /// Actorのインスタンシエイトを行う
        /// </summary>
        [PunRPC]
        protected virtual void InstanceModelRPC(int unitID)
        {
            // Runs on every client, including later joiners, because BuildUnit buffers it: records
            // the spawn z, loads skills, starts the AI and sets initial gravity. Derived overrides
            // extend it.
            this.MyPosZ = transform.position.z;
            Skill.SetSkills(unitID);
            SetupAI(unitID);
            actorMovement.SetInitialGravity();
        }

        /// <summary>
        /// Needs ModelTransform to be set. Returns early when the model has no shadow child.
        /// Otherwise it reuses or adds the UnitShadowController and SpriteRenderer on that child,
        /// sizes the shadow from the child's original scale, flags non-ally shadows as enemy
        /// shadows, and assigns the shared default shadow sprite with Unity's built-in default
        /// sprite material.
        /// </summary>
        protected void SetShadow()
        {
            if (ModelTransform.Find("shadow") == null) return;
            GameObject shadow = ModelTransform.Find("shadow").gameObject;

            if (shadow == null) return;

            shadowSize = shadow.transform.localScale;
            shadowController = shadow.GetComponent<UnitShadowController>();
            if (shadowController == null)
            {
                shadowController = shadow.AddComponent<UnitShadowController>();
            }
            shadowController.SetSize(shadowSize);
            if (Status.ActorType != ActorType.Ally)
            {
                shadowController.IsEnemyShadow = true;
            }

            if (shadow.GetComponent<SpriteRenderer>() == null)
            {
                shadow.AddComponent<SpriteRenderer>();
            }
            SpriteRenderer spriteRenderer = shadow.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = PhotonSingleton<BattleManager>.Instance.DefaultShadow;
            spriteRenderer.material = Resources.GetBuiltinResource(typeof(Material), "Sprites-Default.mat") as Material;
        }

        /// <summary>
        /// Empty in the base class; BuildUnit calls it for allies only.
        /// </summary>
        protected virtual void SetWeapon()
        {
        }

        //ボスや上級モンスターのみ派生先で
        public virtual void SetUnitCircle()
        {
        }

        /// <summary>
        /// Destroys the model's UnitCircle child if there is one; nothing happens otherwise.
        /// </summary>
        public void RemoveUnitCircle()
        {
            Transform circleObject = ModelTransform.Find("UnitCircle");
            if (circleObject != null)
            {
                Destroy(circleObject.gameObject);
            }
        }

        #endregion

        #region State(Idle, Run, etc...)

        /// <summary>
        /// 待機状態になる
        /// </summary>
        public void Idle(bool forceMode = false)
        {
            // Without forceMode the call is ignored unless the unit is alive, no ult is running,
            // aiming is not switching, and the current animation is Idle or Run, so it never cuts
            // into an action or damage animation.
            if (!forceMode)
            {
                if (!Status.IsAlive ||
                    PhotonSingleton<BattleManager>.Instance.InUlt ||
                    actorAnimation.IsSwitchingAiming ||
                    (GetCurrentAnimName() != UnitAnimName.Idle && GetCurrentAnimName() != UnitAnimName.Run))
                {
                    return;
                }
            }

            // Any temporary priority target is dropped before idling.
            tempFocusingActor = null;
            IsChangeTargetPriority = false;
            actorMovement.Idle();
            Skill.ResetCommandHistory();
            Skill.Idle();
            if (PhotonSingleton<BattleManager>.Instance.InLose && Status.ActorType == ActorType.Ally)
            {
                // During a loss, allies play the lose pose instead of idle; Lose(true) skips
                // Lose's own gating checks.
                Lose(true);
            }
            else
            {
                actorAnimation.Idle();
            }
        }

        /// <summary>
        /// ウルトの演出が終了した後に呼ばれる
        /// </summary>
        public void UltIdle()
        {
            // 死んでたらウルトの範囲補正で対象になって実行されても何もしないでreturn;
            if (Status.ActorType == ActorType.Ally && !Status.IsAlive) return;

            // Clears damage state locally with zero gravity and the current burst number, which
            // always passes SyncOnDamage's burst check, then idles movement, animation and skills.
            SyncOnDamage(0, Status.BurstNum);
            actorMovement.Idle();
            actorAnimation.UltIdle();
            Skill.ResetCommandHistory();
            Skill.Idle();
        }

        /// <summary>
        /// The AI restarts before the forced idle, so the unit keeps acting without its player.
        /// </summary>
        public void IdleWhenDisconnect()
        {
            AI.StartAI();
            Idle(true);
        }
        #endregion

        /// <summary>
        /// Ignores anything but Left or Right, or when CanMove is false. The facing is flipped over
        /// the network only when it differs from the run direction, then movement and the run
        /// animation start locally.
        /// </summary>
        public virtual void Run(Command command)
        {
            if (command != Command.Left && command != Command.Right) return;
            if (!CanMove()) return;
            bool isRunLeft = (command == Command.Left);

            if (isRunLeft && !IsFacingLeft())
            {
                FaceLeft(true);
            }
            else if (!isRunLeft && IsFacingLeft())
            {
                FaceRight(true);
            }

            actorMovement.RunBegin(isRunLeft);
            actorAnimation.Run();
        }
        /// <summary>
        /// Keeps running in the current facing direction.
        /// </summary>
        public void Run()
        {
            if (IsFacingLeft())
            {
                Run(Command.Left);
            }
            else
            {
                Run(Command.Right);
            }
        }
        /// <summary>
        /// Empty in the base class; derived classes supply steps.
        /// </summary>
        public virtual void Step(Command command) { }

        public void SetInputtingDirection(Command command)
        {
            InputtingDirection = command;
        }

        /// <summary>
        /// Stopping by name before starting means a new command replaces any earlier one and
        /// restarts its five-tick window; the string form is what lets StopCoroutine find it.
        /// </summary>
        protected void BufferingCommand(Command command)
        {
            StopCoroutine("BufferingCommandCoroutine");
            StartCoroutine("BufferingCommandCoroutine", command);
        }

        /// <summary>
        /// Holds the command for five Waits.Wait yields, then clears it, so GetBufferCommand
        /// returns None afterwards.
        /// </summary>
        private IEnumerator BufferingCommandCoroutine(Command command)
        {
            bufferCommand = command;
            for (int i = 0; i < 5; i++)
            {
                yield return Waits.Wait;
            }
            bufferCommand = Command.None;
        }

        public Command GetBufferCommand()
        {
            return bufferCommand;
        }

        /// <summary>
        /// Called by HitCoroutine when this actor damages a non-ally target, and only has an effect
        /// while priority mode is on.
        /// </summary>
        protected void NotifyHit(Actor hitActor)
        {
            if (!IsChangeTargetPriority)
            {
                return;
            }

            // If the temporary target already is the stored focus, it is kept whatever else gets
            // hit.
            if (GetFocusingEnemyViewID() != 0 &&
                tempFocusingActor != null &&
                tempFocusingActor.photonView.viewID == GetFocusingEnemyViewID())
            {
                return;
            }

            // The first hit target is taken, and a hit on the stored focus always wins.
            if (tempFocusingActor == null)
            {
                tempFocusingActor = hitActor;
            }
            else if (GetFocusingEnemyViewID() == hitActor.photonView.viewID)
            {
                tempFocusingActor = hitActor;
            }
            else
            {
                // Rank order is Boss over MidBoss over Minion, with the lower view ID winning
                // within a rank; other types always replace. Example: current Minion 1005, hit
                // MidBoss 1010, MidBoss taken; current Boss 1003, hit Boss 1001, 1001 taken;
                // current Boss, hit Minion, kept.
                switch (hitActor.Status.ActorType)
                {
                    case ActorType.Boss:
                        if (tempFocusingActor.Status.ActorType != ActorType.Boss)
                        {
                            tempFocusingActor = hitActor;
                        }
                        else if (hitActor.photonView.viewID < tempFocusingActor.photonView.viewID)
                        {
                            tempFocusingActor = hitActor;
                        }
                        break;
                    case ActorType.MidBoss:
                        if (tempFocusingActor.Status.ActorType == ActorType.Minion)
                        {
                            tempFocusingActor = hitActor;
                        }
                        else if (tempFocusingActor.Status.ActorType == ActorType.MidBoss &&
                            hitActor.photonView.viewID < tempFocusingActor.photonView.viewID)
                        {
                            tempFocusingActor = hitActor;
                        }
                        break;
                    case ActorType.Minion:
                        if (tempFocusingActor.Status.ActorType == ActorType.Minion &&
                            hitActor.photonView.viewID < tempFocusingActor.photonView.viewID)
                        {
                            tempFocusingActor = hitActor;
                        }
                        break;
                    default:
                        tempFocusingActor = hitActor;
                        break;
                }
            }
        }

        /// <summary>
        /// time counts wait ticks; zero or less means the window lasts until the current skill
        /// stops. Restarting by name resets any running window.
        /// </summary>
        public void ChangeTargetPriority(int time)
        {
            StopCoroutine("ChangeTargetPriorityCoroutine");
            StartCoroutine("ChangeTargetPriorityCoroutine", time);
        }

        /// <summary>
        /// Only acts when priority mode is on: stops the window and clears the temporary target, so
        /// the stored focus applies again.
        /// </summary>
        protected void ChangeTargetPriorityEnd()
        {
            if (IsChangeTargetPriority)
            {
                StopCoroutine("ChangeTargetPriorityCoroutine");
                tempFocusingActor = null;
                IsChangeTargetPriority = false;
            }
        }

        /// <summary>
        /// With time 30 it waits 30 ticks. With time 0 it records the current skill ID and waits
        /// while that same skill is still acting, so starting another skill or leaving the action
        /// animations ends it.
        /// </summary>
        private IEnumerator ChangeTargetPriorityCoroutine(int time)
        {
            IsChangeTargetPriority = true;

            if (time > 0)
            {
                for (int i = 0; i < time; ++i)
                {
                    yield return Waits.Wait;
                }
            }
            else
            {
                int currentSkillID = CurrentSkillID;

                while (currentSkillID == CurrentSkillID && IsActing())
                {
                    yield return Waits.Wait;
                }
            }

            ChangeTargetPriorityEnd();
        }

        #region Action, Ult

        /// <summary>
        /// コマンドに対応したアクションを行う
        /// 派生先クラスで記述
        /// </summary>
        public virtual void Action(Command command)
        {
        }

        /// <summary>
        /// スキルに対応したアクションを行うIF
        /// </summary>
        /// <param name="skill">Skill.</param>
        public void Action(Skill skill)
        {
            // Priority mode ends first so the RPC below sends the stored focus rather than a
            // temporary target; recast, hidden position sync, movement and animation then run
            // locally before ActionRPC reaches all clients with the skill's root ID.
            ChangeTargetPriorityEnd();
            Skill.Recast(skill);
            this.Synchronizer.HiddenSyncPosition();
            this.actorMovement.Action();
            actorAnimation.Action(skill);
            photonView.RPC("ActionRPC", PhotonTargets.All, skill.Root.ID, this.FocusingAllyViewID, this.FocusingEnemyViewID);
        }

        /// <summary>
        /// ウルトに対応したアクションを行うIF
        /// </summary>
        /// <param name="skill">Skill.</param>
        public void UltAction(Skill skill)
        {
            // Movement stops and y is snapped to 0 so the ult starts on the ground plane; the
            // skill, animation and sound start locally, and no RPC is sent here.
            this.actorMovement.Action();
            transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            Skill.Ult(skill);
            actorAnimation.Ult();
            Singleton<CriSoundManager>.Instance.PlayUltSE(skill.SkillID, this.gameObject);
        }

        public void UltEnd()
        {
            Skill.UltEnd();
        }

        public void UltInvincible(bool isInvincible)
        {
            // ウルト演出とウルト攻撃のタイミングのずれ対策
            // 連撃, BurstでウルトWaitEndが呼ばれてしまい, ロジックの不整合が発生した場合,
            // こちらの処理で, 再度ウルトWaitEndが呼ばれない様にするための処理
            if (!isInvincible && !Status.IsAlive && gameObject.layer == (int)LayerType.DeadBody)
            {
                return;
            }

            this.isInvincible = isInvincible;
        }

        /// <summary>
        /// Runs on every client: clears the previous charge result, shows the skill name for allies
        /// only, adopts the sender's focus IDs (writing the stored enemy ID), then plays the skill
        /// effect and loads its parameters.
        /// </summary>
        [PunRPC]
        protected virtual void ActionRPC(int skillID, int focusingAllyViewID, int focusingEnemyViewID)
        {
            IsChargeComplete = false;
            // とりあえずまだ他人のスキル発生時は使わないためRPC時のみで分ける
            if (Status.ActorType == ActorType.Ally)
            {
                Singleton<BattleUIController>.Instance.SetSkillNameEffect(
                    UserID, Status.UnitID, skillID, photonView.viewID);
            }

            FocusingAllyViewID = focusingAllyViewID;
            FocusingEnemyViewID = focusingEnemyViewID;
            Skill.PlaySkillEffect(skillID);
            Skill.SetSkillParams(skillID);
        }

        /// <summary>
        /// If an action animation was running, damage state is cleared locally with zero gravity
        /// before the cast is cancelled; buffered input and command history are dropped so nothing
        /// fires after the stun.
        /// </summary>
        public void Paralysis()
        {
            StopAction();
            if (IsActing())
            {
                SyncOnDamage(0, Status.BurstNum);
            }
            actorAnimation.CancelCast();
            actorAnimation.Paralysis();

            canBufferingCommand = false;
            bufferCommand = Command.None;
            Skill.ResetCommandHistory();
        }

        /// <summary>
        /// Processed only by the owning client and only when not invincible. The status upgrade
        /// always applies, while the knock reaction is skipped when haritsuke has pinned the unit:
        /// damage reset broadcast with gravity stack 20 and the current burst number, damage flash
        /// on parts 0, feather animation and movement.
        /// </summary>
        public void GradeUpFeather()
        {
            if (isInvincible || !photonView.isMine) return;
            tempFocusingActor = null;
            IsChangeTargetPriority = false;
            Status.GradeUpFeather();
            if (!IsHaritsuke)
            {
                StopAction();
                photonView.RPC("SyncOnDamage", PhotonTargets.All, 20, Status.BurstNum);
                Effects.Damage(0);
                actorAnimation.GradeUpFeather();

                canBufferingCommand = false;
                bufferCommand = Command.None;
                Skill.ResetCommandHistory();
                actorMovement.GradeUpFeather();
            }
        }

        #endregion

        #region Damage

        /// <summary>
        /// Entry for collider hits and UltHit; currentHitParams is stored before CanHit, so
        /// rejected hits also replace it.
        /// </summary>
        protected void Hit(HitParams hitParams)
        {
            currentHitParams = hitParams;
            if (!CanHit(hitParams)) return;
            // For projectiles, the projectile's hit animation plays at the hit part. Non-ally
            // targets are then handled only on the attacker's own client unless the skill is
            // Attract, so one client processes projectile hits on enemies.
            if (hitParams.IsFireball)
            {
                if (hitParams.sc != null &&
                    hitParams.sc.gameObject != null)
                {
                    var fireball = hitParams.sc.gameObject.GetComponent<FireballMovement>();
                    if (fireball != null)
                    {
                        fireball.HitAnim(transform, Effects.GetPartsTrans(hitParams.PartsID), this);
                    }
                }
                if (this.Status.ActorType != ActorType.Ally &&
                    !hitParams.SkillParams.Attacker.photonView.isMine && hitParams.Detail.SkillType !=
                    (int) SkillType.Attract)
                {
                    return;
                }
            }

            // The attacker's traits see every hit that passed the filters above, before the skill
            // type picks a branch.
            hitParams.SkillParams.Attacker.Traits.Hit(hitParams.SkillParams.Skill.SkillID, this, hitParams.SkillParams.Skill.Index);
            // Status skills go straight to Status.Hit; a completed charge first applies the
            // detail's three hold type and value pairs to a new BattleSkillDetail built from it.
            if (hitParams.Detail.SkillType == (int)SkillType.Status)
            {
                if (hitParams.SkillParams.IsChargeComplete)
                {
                    BattleSkillDetail detail = new BattleSkillDetail(hitParams.Detail);
                    detail = GetChargedDetail(detail, detail.HoldType1, detail.HoldValue1);
                    detail = GetChargedDetail(detail, detail.HoldType2, detail.HoldValue2);
                    detail = GetChargedDetail(detail, detail.HoldType3, detail.HoldValue3);
                    hitParams.Detail = detail;
                }

                Status.Hit(hitParams);
            }
            else if (hitParams.Detail.SkillType == (int)SkillType.Attract)
            {
                // A super-armored target under Bind cannot be pulled.
                if (Status.Condition == Condition.SuperArmor && Status.HasStatusAilment(StatusAilment.Bind))
                {
                    return;
                }

                actorMovement.Attract(hitParams);
            }
            else
            {
                #region Show HitEffect

                // 本物のプレイヤー or NPCのデータでないなら、以下の処理は行わない
                if ((this.Status.ActorType == ActorType.Ally && photonView.isMine) ||
                    (this.Status.ActorType != ActorType.Ally &&
                     hitParams.SkillParams.Attacker.photonView.isMine &&
                     !PhotonSingleton<BattleManager>.Instance.IsGachaItemScene)) //GachaItemの自動キャラクター処理は含まれてはならない
                {
                    // 派生命中(連撃等)を呼ぶ
                    hitParams.SkillParams.Attacker.SetDerive(hitParams.Detail.HitIndex, hitParams.PartsID,
                        hitParams.SkillParams.Skill.SkillID, hitParams.SkillParams.Skill.ActionType,
                        this.photonView.viewID,hitParams.SkillParams.IsChargeComplete);
                }

                // Reached on every client that got this far; inside the coroutine only the owning
                // side computes Status.Hit.
                StartCoroutine(HitCoroutine(hitParams));

                #endregion
            }
        }

        /// <summary>
        /// Packs hit index and parts ID into one value with MergeShortParams and sends it as a
        /// short; SetDeriveRPC unpacks it with SeparateShortParams, so both values must survive
        /// that round trip.
        /// </summary>
        public void SetDerive(int hitIndex, int partsID, int skillID, UnitAnimName anima, int hitViewID,bool IsChargeComplete)
        {
            int packedParams = BattleTools.MergeShortParams((short)hitIndex, (short)partsID);
            this.photonView.RPC("SetDeriveRPC", PhotonTargets.All, (short)packedParams, (short)anima, skillID, hitViewID, IsChargeComplete);
        }

        /// <summary>
        /// Runs on every client for the attacker. It forwards the hit index to the animation event
        /// controller, then looks up the skill by animation type: ally tables keyed by user and
        /// unit, the job table, weapon tables, the ult table by skin, or the enemy table. For
        /// Hit-type details it applies hitstop to this attacker.
        /// </summary>
        [PunRPC]
        protected void SetDeriveRPC(short Index, short anima, int skillID,int hitViewID,bool IsChargeComplete)
        {
            Skill skill = null;
            int[] irisu = BattleTools.SeparateShortParams(Index);
            AnimationEventController.Hit(irisu[0], hitViewID, skillID);
            if (Status.ActorType == ActorType.Ally)
            {
                switch ((UnitAnimName)anima)
                {
                    case UnitAnimName.Action:
                    case UnitAnimName.SpecialAction:
                        if (Singleton<BattleMasterDataManager>.Instance.
                            AllySkillDictionary[UserID][Status.UnitID].ContainsKey(skillID))
                        {
                            skill = Singleton<BattleMasterDataManager>.Instance.
                                AllySkillDictionary[UserID][Status.UnitID][skillID];
                        }
                        break;
                    case UnitAnimName.JobAction:
                        if (Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary.ContainsKey(skillID))
                        {
                            skill = Singleton<BattleMasterDataManager>.Instance.JobSkillDictionary[skillID];
                        }
                        break;
                    case UnitAnimName.WeaponSkill:
                        if (Singleton<BattleMasterDataManager>.Instance.
                            WeaponSkillDictionary[UserID][Status.UnitID].ContainsKey(skillID))
                        {
                            skill = Singleton<BattleMasterDataManager>.Instance.
                                WeaponSkillDictionary[UserID][Status.UnitID][skillID];
                        }
                        break;
                    case UnitAnimName.Ult:
                        if (Singleton<BattleMasterDataManager>.Instance.UltDictionary.ContainsKey(skillID))
                        {
                            skill = Singleton<BattleMasterDataManager>.Instance.
                                UltDictionary[skillID][Singleton<BattleMasterDataManager>.Instance.Skindata.GetUltSkinID((long)Status.UserunitID)];
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (Singleton<BattleMasterDataManager>.Instance.EnemySkillDictionary.ContainsKey(skillID))
                {
                    skill = Singleton<BattleMasterDataManager>.Instance.
                        EnemySkillDictionary[skillID];
                }
            }

            if (skill != null && skill.Details.Count >= ((int)irisu[0] - 1))
            {
                // Hit indices are 1-based: index 1 reads Details[0].
                BattleSkillDetail detail = skill.Details[irisu[0] - 1];
                if (IsChargeComplete)
                {
                    BattleSkillDetail chargedDetail = new BattleSkillDetail(detail);
                    chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType1, chargedDetail.HoldValue1);
                    chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType2, chargedDetail.HoldValue2);
                    chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType3, chargedDetail.HoldValue3);
                    detail = chargedDetail;
                }
                if (detail.SkillType == (int)SkillType.Hit)
                {
                    //-----------------------------------------------------------------
                    int HitstopTime = (int)(detail.HitstopTime * 1.5f);
                    Actor atk_actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(hitViewID);
                    if ((atk_actor != null) && (Status.ActorType != ActorType.Ally) && atk_actor.Status.IsWeakpoint(irisu[1]))
                    {
                        HitstopTime = (int)(HitstopTime * 1.5f);
                        // Hitstop only starts if this actor is still in an action animation.
                        Hitstop(HitstopTime);
                    }
                    else
                    {
                        Hitstop(HitstopTime);
                    }
                    //-----------------------------------------------------------------
                }
            }
        }

        protected IEnumerator HitCoroutine(HitParams hitParams)
        {
            // Applies one hit, repeated HitNum times. Each pass: the owner computes knockback.
            // Damage hits notify targeting, react and knock back. Gacha-scene hitstop, projectile
            // destruction, hit history and tutorial progress follow.
            BattleSkillDetail detail = hitParams.Detail;
            Actor attacker = hitParams.SkillParams.Attacker;

            bool isKnockback = false;
            //発動ウェイト解放ヒット時かの確認
            if (hitParams.SkillParams.IsChargeComplete)
            {
                BattleSkillDetail chargedDetail = new BattleSkillDetail(detail);
                chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType1, chargedDetail.HoldValue1);
                chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType2, chargedDetail.HoldValue2);
                chargedDetail = GetChargedDetail(chargedDetail, chargedDetail.HoldType3, chargedDetail.HoldValue3);
                hitParams.Detail = chargedDetail;
                detail = hitParams.Detail;
            }

            //同時ヒットを除く, ヒット数考慮のHit処理（HitNum=1の時が通常のヒットで、Swordman_A3スキルの様な利用法を想定している）
            if (hitParams.HitNum == 0)
            {
                // HitNum 0 is treated as a single hit.
                hitParams.HitNum = 1;
            }
            // HitNum 3 gives three passes, each calling Status.Hit on the owning side, with one
            // wait after each pass.
            for (int hitNum = 1; hitNum <= hitParams.HitNum; hitNum++)
            {
                if (Status.ActorType == ActorType.Ally)
                {
                    if (photonView.isMine) //自分のヒット計算のみ自分で行う
                    {
                        // On clients that don't compute the hit, isKnockback stays false, so only
                        // the owner runs the knockback block, which broadcasts SyncOnDamage to
                        // everyone.
                        isKnockback = Status.Hit(hitParams);
                    }
                }
                else
                {
                    if (attacker.photonView.isMine) //自分のヒット計算のみ自分で行う
                    {
                        isKnockback = Status.Hit(hitParams);
                    }
                }

                // Damage counts for a Hit-type detail with positive DamageValue or from an ult, or
                // whenever IsHitHealDamage is set; && binds tighter than ||.
                if (detail.SkillType == (int)SkillType.Hit && (detail.DamageValue > 0 || hitParams.IsUltSkill) ||
                    hitParams.IsHitHealDamage) //ダメージ判定
                {
                    // Only hits on non-allies feed the attacker's priority targeting.
                    if (Status.ActorType != ActorType.Ally) attacker.NotifyHit(this);

                    if (isKnockback) //2018.02.08 回復前でも回復前提データだとHPが更新されて、ダメージ状態に入ってしまうので、タイミング変更
                    {
                        if (hitParams.IsUltSkill)
                        {
                            // Ult knockback first ends any special aerial state.
                            actorMovement.StopSpecialAerial();
                        }

                        StopAction();
                        // Gravity for the broadcast comes from MonsterAbilityClass.GetGravityUP
                        // using the detail's stack and the attacker's unit ID, sent with the
                        // current burst number.
                        photonView.RPC("SyncOnDamage", PhotonTargets.All,
                            MonsterAbilityClass.GetGravityUP(detail.GravityStack, (long)hitParams.SkillParams.Attacker.Status.UserunitID), Status.BurstNum); //エリス・ティナ（と派生先の公開クラスの)SELF重力設定
                        //ここから被ダメージ時のアニメーション処理
                        if (!IsSpecialAerial ||
                            (detail.IsBoundAtk &&
                             ((hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex)
                                 ? !this.WeaponGroundBoundAttackerIDs.Contains(attacker.photonView.viewID)
                                 : !this.GroundBoundAttackerIDs.Contains(attacker.photonView.viewID))) ||
                            (detail.IsKirimomiAtk &&
                             ((hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex)
                                 ? !this.WeaponSpinAttackerIDs.Contains(attacker.photonView.viewID)
                                 : !this.SpinAttackerIDs.Contains(attacker.photonView.viewID))) ||
                            (detail.IsDaisharinAtk &&
                             ((hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex)
                                 ? !this.WeaponSpinAttackerIDs.Contains(attacker.photonView.viewID)
                                 : !this.SpinAttackerIDs.Contains(attacker.photonView.viewID))) ||
                            (detail.IsHaritsukeAtk &&
                             ((hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex)
                                 ? !this.WeaponHaritsukeAttackerIDs.Contains(attacker.photonView.viewID)
                                 : !this.HaritsukeAttackerIDs.Contains(attacker.photonView.viewID))))
                        {
                            // The flip and hit animation play if the target is not in a special
                            // aerial state, or if the hit carries a bound, Kirimomi, Daisharin or
                            // haritsuke flag whose attacker is not yet in the matching history
                            // list; each attacker thus gets one such reaction per type until the
                            // lists are cleared.
                            DamageFlip(hitParams);
                            actorAnimation.Hit(hitParams);
                        }
                        // Knockback drops buffered input and command history so queued actions
                        // don't fire after the hit.
                        canBufferingCommand = false;
                        bufferCommand = Command.None;
                        Skill.ResetCommandHistory();
                    }
                    // The damage flash plays on every client for every damage hit, knockback or
                    // not.
                    Effects.Damage(hitParams.PartsID);

                    // Allies move only when their owner computed knockback. Non-allies move when
                    // their type compares below Minion, when in Break, or when not bound, on every
                    // client.
                    if (Status.ActorType == ActorType.Ally)
                    {
                        if (isKnockback)
                        {
                            actorMovement.Hit(hitParams);
                        }
                    }
                    // 敵ボス、上級敵の場合 バインド状態になっている場合はknockbackがインストールされていたとしても、
                    // コントロール不能状態なのでknockbackをかけない
                    else if ((Status.ActorType < ActorType.Minion) || (Status.Condition == Condition.Break) ||
                             (!Status.HasStatusAilment(StatusAilment.Bind)))
                    {
                        actorMovement.Hit(hitParams);
                    }
                }

                //GachaItem用の自動キャラクター処理の場合にのみ処理する
                if (attacker.photonView.isMine && PhotonSingleton<BattleManager>.Instance.IsGachaItemScene &&
                    detail.SkillType == (int) SkillType.Hit)
                {
                    // In gacha scenes the attacker's own client applies the hitstop: 1.5 times, or
                    // 2.25 times (truncated) when this non-ally target's hit part is a weak point.
                    int HitstopTime = (int) (detail.HitstopTime * 1.5f);
                    if (Status.ActorType != ActorType.Ally && Status.IsWeakpoint(hitParams.PartsID))
                    {
                        HitstopTime = (int) (HitstopTime * 1.5f);
                        attacker.Hitstop(HitstopTime);
                    }
                    else
                    {
                        attacker.Hitstop(HitstopTime);
                    }
                }

                //すり抜けではない飛び道具の場合、ヒットしたらチェック無しで破棄する
                //現状複数ヒットとすり抜けは独立しているためこの並びでどうこうという場合が無いが念のため
                if (hitParams.IsFireball && hitParams.ColliderID == currentHitParams.ColliderID &&
                    currentHitParams.Collider2D != null && !detail.IsPenetrative) //すり抜けではないフラグ
                {
                    // A non-penetrating projectile is destroyed on all clients, but only while
                    // this coroutine's hit is still the latest one stored in currentHitParams.
                    photonView.RPC("DestroySkillColliderRPC", PhotonTargets.All);
                }

                // やられじゃなかったら、ヒットしたユーザーを記録しておく
                if (Status.Condition != Condition.SuperArmor)
                {
                    // History is recorded unless the target has super armor; Kirimomi and
                    // Daisharin both map to the spin flag.
                    photonView.RPC("SetHitHistory", PhotonTargets.All, hitParams.SkillParams.Attacker.photonView.viewID,
                        detail.IsBoundAtk, (detail.IsKirimomiAtk) ? true : ((detail.IsDaisharinAtk) ? true : false),
                        detail.IsHaritsukeAtk, hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex);
                }

                // Gacha scenes play hit effects here for Hit and Steal skills, except for ult hits
                // with zero damage.
                if (PhotonSingleton<BattleManager>.Instance.IsGachaItemScene)
                {
                    if (detail.SkillType == (int) SkillType.Hit || detail.SkillType == (int) SkillType.Steal)
                    {
                        if (detail.DamageValue > 0 || !hitParams.IsUltSkill)
                        {
                            PlayHitEffect((short) Singleton<BattleEffectManager>.Instance.GetHitEffectID(this, hitParams),
                                (short) hitParams.PartsID);
                        }
                    }
                }

                //-----------------------------------------------------------------
                if (Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
                {
                    // A Swordman hit during this tutorial step waits 0.1 s and checks the step
                    // again, so the tutorial advances only if no other hit has already moved it
                    // on.
                    if (Singleton<BattleTutorialManager>.Instance.Battle3State ==
                        BattleTutorialManager.TutorialBattle3State.RolanAttack &&
                        hitParams.SkillParams.Attacker.Status.Job == Job.Swordman)
                    {
                        yield return new WaitForSeconds(0.1f);
                        if (Singleton<BattleTutorialManager>.Instance.Battle3State ==
                            BattleTutorialManager.TutorialBattle3State.RolanAttack)
                        {
                            Singleton<BattleTutorialManager>.Instance.ProgressTutorialBattle3();
                        }
                    }
                }

                //-----------------------------------------------------------------

                if (hitParams.HitNum > 1) //2撃目以降は少し間をおく
                {
                    // Multi-hit attacks wait one tick after each pass.
                    yield return Waits.Wait;
                }
                
            }
        }

        /// <summary>
        /// Each client destroys the collider of its own latest HitParams, if that collider still
        /// exists.
        /// </summary>
        [PunRPC]
        protected void DestroySkillColliderRPC()
        {
            if (currentHitParams != null && currentHitParams.Collider2D != null)
            {
                Destroy(currentHitParams.Collider2D.gameObject);
            }
        }

        /// <summary>
        /// Each call adds the attacker to at most one list, checked in the order bound, spin,
        /// haritsuke, and duplicates are skipped. Example: a bound-and-haritsuke hit from a new
        /// attacker records bound; the next such hit finds bound already present and records
        /// haritsuke.
        /// </summary>
        [PunRPC]
        protected void SetHitHistory(int attackerViewID, bool isBoundAtk, bool isSpinAtk, bool isHaritsukeAtk, bool isWeaponSkill)
        {
            if (Status.Condition != Condition.SuperArmor)
            {
                if(!isWeaponSkill) {
                    if (isBoundAtk && !GroundBoundAttackerIDs.Contains(attackerViewID))
                    {
                        GroundBoundAttackerIDs.Add(attackerViewID);
                    }
                    else if (isSpinAtk && !SpinAttackerIDs.Contains(attackerViewID))
                    {
                        SpinAttackerIDs.Add(attackerViewID);
                    }
                    else if (isHaritsukeAtk && !HaritsukeAttackerIDs.Contains(attackerViewID))
                    {
                        HaritsukeAttackerIDs.Add(attackerViewID);
                    }
                } else {
                    if (isBoundAtk && !WeaponGroundBoundAttackerIDs.Contains(attackerViewID))
                    {
                        WeaponGroundBoundAttackerIDs.Add(attackerViewID);
                    }
                    else if (isSpinAtk && !WeaponSpinAttackerIDs.Contains(attackerViewID))
                    {
                        WeaponSpinAttackerIDs.Add(attackerViewID);
                    }
                    else if (isHaritsukeAtk && !WeaponHaritsukeAttackerIDs.Contains(attackerViewID))
                    {
                        WeaponHaritsukeAttackerIDs.Add(attackerViewID);
                    }
                }
            }
        }

        /// <summary>
        /// Receives the effect ID as a short and plays it on this actor at the given part.
        /// </summary>
        [PunRPC]
        protected void PlayHitEffect(short hitEffectID, short partsID)
        {
            Singleton<BattleEffectManager>.Instance.PlayHitEffect((HitEffectID) hitEffectID, this, partsID);
        }

        /// <summary>
        /// ウルト攻撃命中した時に呼ぶ（Colliderではなく、BattleUIController.csから呼ぶ）
        /// </summary>
        public void UltHit(Skill skill, Actor attacker)
        {
            // Builds HitParams from the skill's last detail with parts ID 1 and zero total damage,
            // so the skill needs at least one detail. If the target has super armor after the hit,
            // all its skill recasts are reset.
            var hitParams = new HitParams
            {
                SkillParams = new SkillParams
                {
                    Skill = skill,
                    Attacker = attacker,
                    TotalDmg = 0
                },
                Detail = skill.Details[skill.Details.Count - 1],
                IsUltSkill = true,
                PartsID = 1
            };

            Hit(hitParams);
            if (this.Status.Condition == Condition.SuperArmor)
            {
                Skill.RecastAll();
            }
        }

        public void UltRaise()
        {
            actorAnimation.UltRaise();
        }

        /// <summary>
        /// Revival always goes through the RPC so every client resets the same state.
        /// </summary>
        public void Raise()
        {
            photonView.RPC("RaiseRPC", PhotonTargets.All);
        }

        /// <summary>
        /// Stays invincible for the whole revival while resetting gravity, ult hits, status,
        /// movement, hit histories, branch state and gimmick abilities. The IEnumerator return lets
        /// it wait for Effects.Raise to finish before restarting the AI and dropping invincibility.
        /// </summary>
        [PunRPC]
        protected virtual IEnumerator RaiseRPC()
        {
            isInvincible = true;
            hitCheck = null;
            GravityStack = 0.0f;
            this.UltHitCount = 0;
            Status.Raise();
            Skill.ResetRangerJobStatus(true);
            actorMovement.Raise();
            eyy.Clear();
            GroundBoundAttackerIDs.Clear();
            SpinAttackerIDs.Clear();
            HaritsukeAttackerIDs.Clear();
            WeaponGroundBoundAttackerIDs.Clear();
            WeaponSpinAttackerIDs.Clear();
            WeaponHaritsukeAttackerIDs.Clear();
            Skill.Idle();
            BranchID = 0;
            ResetBrancFireballObj();
            AnimationEventController.InitArbitraryBranchAnimation(0);
            //ゲージ減少ギミック系のリセット 変身ボスが復活した時・バーストが復活した時
            MonsterAbilityClass.AllActiveGimmickAbility();
            MonsterAbilityClass.AllInvalidGimmickAbility();
            yield return StartCoroutine(Effects.Raise());
            AI.StartAI();
            isInvincible = false;
        }

        /// <summary>
        /// Restarting by name means a second Rage call starts the effect sequence over instead of
        /// stacking it.
        /// </summary>
        public void Rage()
        {
            StopCoroutine("PlayRageEffect");
            StartCoroutine("PlayRageEffect");
            Effects.RageColor();
        }

        /// <summary>
        /// Plays the buff-in effect for one second, destroys it, then keeps a looping effect in
        /// rageEffect until ResetRage.
        /// </summary>
        private IEnumerator PlayRageEffect()
        {
            rageEffect = Singleton<BattleEffectManager>.Instance.PlayBuffInEffect(StatusChanges.Rage, this);
            yield return new WaitForSeconds(1.0f);
            if (rageEffect != null)
            {
                Destroy(rageEffect);
            }
            rageEffect = Singleton<BattleEffectManager>.Instance.PlayBuffLoopEffect(StatusChanges.Rage, this);
        }

        /// <summary>
        /// Stopping partway through the sequence still destroys whichever effect rageEffect holds,
        /// then restores the color.
        /// </summary>
        public void ResetRage()
        {
            StopCoroutine("PlayRageEffect");
            if (rageEffect != null)
            {
                Destroy(rageEffect);
            }
            Effects.ResetColor();
        }

        /// <summary>
        /// Local-only death with no RPC: clears damage state with the current burst number, then
        /// runs status and animation death and resets the color.
        /// </summary>
        public void DieForce()
        {
            SyncOnDamage(0, Status.BurstNum);
            Status.Die();
            actorAnimation.Die();
            Effects.ResetColor();
        }

        /// <summary>
        /// The base DieRPC only stops this actor's buff-in animation queue; derived classes extend
        /// it.
        /// </summary>
        public void Die()
        {
            photonView.RPC("DieRPC", PhotonTargets.All);
        }

        [PunRPC]
        protected virtual void DieRPC()
        {
            Singleton<BattleEffectManager>.Instance.BuffInAnimaQueue.Stop(this);
        }

        /// <summary>
        /// The base EscapeRPC is empty; derived classes fill it.
        /// </summary>
        public void Escape()
        {
            photonView.RPC("EscapeRPC", PhotonTargets.All);
        }

        [PunRPC]
        protected virtual void EscapeRPC()
        {
        }

        public virtual void DropOrb(short orbNum = 0)
        {
        }

        public virtual void Revive(bool isContinue = false)
        {
        }

        /// <summary>
        /// Same gating as Idle, but it also requires an active loss. Once it proceeds the unit
        /// becomes invincible and plays the lose animation.
        /// </summary>
        public void Lose(bool forceMode = false)
        {
            if (!forceMode)
            {
                if (!Status.IsAlive ||
                    PhotonSingleton<BattleManager>.Instance.InLose == false ||
                    PhotonSingleton<BattleManager>.Instance.InUlt ||
                    actorAnimation.IsSwitchingAiming ||
                    (GetCurrentAnimName() != UnitAnimName.Idle && GetCurrentAnimName() != UnitAnimName.Run))
                {
                    return;
                }
            }

            isInvincible = true;
            actorAnimation.Lose();
        }

        /// <summary>
        /// Facing state lives in the animation event controller; Actor only reads it.
        /// </summary>
        public bool IsFacingLeft()
        {
            return AnimationEventController.IsFacingLeft();
        }

        /// <summary>
        /// Flips to the opposite facing, over the network unless isRPC is false.
        /// </summary>
        public void Flip(bool isRPC = true)
        {
            if (IsFacingLeft())
            {
                FaceRight(isRPC);
            }
            else
            {
                FaceLeft(isRPC);
            }
        }

        /// <summary>
        /// With isRPC false only this client turns; otherwise every client runs FaceLeftRPC.
        /// </summary>
        public void FaceLeft(bool isRPC = true)
        {
            if (isRPC)
            {
                photonView.RPC("FaceLeftRPC", PhotonTargets.All);
            }
            else
            {
                FaceLeftRPC();
            }
        }

        [PunRPC]
        protected void FaceLeftRPC()
        {
            AnimationEventController.FaceLeft();
        }

        public void FaceRight(bool isRPC = true)
        {
            if (isRPC)
            {
                photonView.RPC("FaceRightRPC", PhotonTargets.All);
            }
            else
            {
                FaceRightRPC();
            }
        }

        [PunRPC]
        protected void FaceRightRPC()
        {
            AnimationEventController.FaceRight();
        }

        /// <summary>
        /// With IsFaceAttacker, the target flips when it faces the same way as the attacker, so it
        /// ends up facing back. Otherwise it turns toward the skill centre: at x 2 with the centre
        /// at x 5 while facing left, it flips to face right.
        /// </summary>
        protected void DamageFlip(HitParams hitParams)
        {
            if (hitParams.Detail.IsFaceAttacker)
            {
                if (hitParams.SkillParams.Attacker.IsFacingLeft() == IsFacingLeft())
                {
                    Flip();
                }
            }
            else
            {
                float centerPosition = hitParams.SkillCenterPosition;
                if ((transform.position.x < centerPosition && IsFacingLeft()) ||
                    (centerPosition < transform.position.x && !IsFacingLeft()))
                {
                    Flip();
                }
            }
        }

        #endregion

        #region Charge

        /// <summary>
        /// Only records the button state; Charge and ChargeCoroutine read it.
        /// </summary>
        public void OnCharge()
        {
            IsChargingButton = true;
        }

        public void OnStopCharge()
        {
            IsChargingButton = false;
        }

        /// <summary>
        /// The passed value is replaced by CurrentCastTime, and nothing happens when that is zero
        /// or below.
        /// </summary>
        public void Charge(int maxChargeTime)
        {
            maxChargeTime = CurrentCastTime;
            if (maxChargeTime <= 0) return;
            // NPCs and auto-mode players charge on a 30% roll (Random.value at most 0.3) and
            // always run the full time. Manual players charge only while the button is held, and
            // the local ChargeCoroutine decides completion.
            if (IsNPC || (!IsNPC && PhotonSingleton<BattleManager>.Instance.IsAutoMode))
            {
                if (UnityEngine.Random.value <= 0.3f)
                {
                    photonView.RPC("NpcChargeRPC", PhotonTargets.All, (short)maxChargeTime);
                }
            }
            else
            {
                if (IsChargingButton)
                {
                    photonView.RPC("ChargeRPC", PhotonTargets.All, (short)maxChargeTime);
                    StartCoroutine("ChargeCoroutine", (short)maxChargeTime);
                }
            }
        }

        /// <summary>
        /// Runs on every client: sets the charging flag, triggers the charge animation event and
        /// animation, and keeps the charge effect for StopChargeRPC to destroy.
        /// </summary>
        [PunRPC]
        protected void ChargeRPC(short maxChargeTime)
        {
            IsCharging = true;
            AnimationEventController.Charge();
            actorAnimation.Charge();
            chargeEffect = Singleton<BattleEffectManager>.Instance.PlayChargeInEffect(transform, maxChargeTime);
            Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.ChargeIn, this.gameObject);
        }

        /// <summary>
        /// Stops the action and any charge without completion, then cancels the cast animation.
        /// </summary>
        public void CancelChargeOrCast()
        {
            StopAction();
            StopCharge();
            actorAnimation.CancelCast();
        }

        public void CancelChargeOrCastEffect()
        {
            actorAnimation.CancelCast();
        }

        public bool ActiveCastEffect()
        {
            return actorAnimation.ActiveCastEffect();
        }

        /// <summary>
        /// Waits maxChargeTime ticks, and releasing the button on any tick ends it as incomplete:
        /// with 30 ticks and a release on tick 12, StopCharge(false) runs.
        /// </summary>
        protected IEnumerator ChargeCoroutine(short maxChargeTime)
        {
            bool isChargeComplete = true;
            for (int i = 0; i < maxChargeTime; ++i)
            {
                yield return Waits.Wait;

                if (!IsChargingButton)
                {
                    isChargeComplete = false;
                    break;
                }
            }

            StopCharge(isChargeComplete);
        }

        /// <summary>
        /// Runs on every client, and each client runs its own NpcChargeCoroutine, which then calls
        /// StopCharge and broadcasts the result.
        /// </summary>
        [PunRPC]
        protected void NpcChargeRPC(short maxChargeTime)
        {
            IsCharging = true;
            AnimationEventController.Charge();
            StartCoroutine("NpcChargeCoroutine", maxChargeTime);
            Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.ChargeIn, this.gameObject);
        }

        /// <summary>
        /// The effect is created inside the coroutine, and the charge always completes after
        /// maxChargeTime ticks unless a stop comes first.
        /// </summary>
        protected IEnumerator NpcChargeCoroutine(short maxChargeTime)
        {
            chargeEffect = Singleton<BattleEffectManager>.Instance.PlayChargeInEffect(transform, maxChargeTime);

            for (int i = 0; i < maxChargeTime; ++i)
            {
                yield return Waits.Wait;
            }

            StopCharge(true);
        }

        /// <summary>
        /// Does nothing unless charging. Both charge coroutines are stopped by name before the
        /// result is broadcast.
        /// </summary>
        protected void StopCharge(bool isChargeComplete = false)
        {
            if (!IsCharging) return;
            StopCoroutine("ChargeCoroutine");
            StopCoroutine("NpcChargeCoroutine");
            photonView.RPC("StopChargeRPC", PhotonTargets.All, isChargeComplete);
        }

        /// <summary>
        /// Also called directly by SyncOnDamage with false. It destroys the charge effect, and on
        /// completion notifies the skill and plays the out effect and sound before storing the
        /// result.
        /// </summary>
        [PunRPC]
        protected void StopChargeRPC(bool isChargeComplete)
        {
            IsCharging = false;
            if (chargeEffect != null)
            {
                Destroy(chargeEffect);
            }
            if (isChargeComplete)
            {
                Skill.ChargeComplete();
                Singleton<BattleEffectManager>.Instance.PlayChargeOutEffect(transform);
                Singleton<CriSoundManager>.Instance.PlayBattleOtherSE(CriSoundModel.BattleOtherSE.ChargeOut, this.gameObject);
            }
            IsChargeComplete = isChargeComplete;
        }

        #endregion SChage

        public void StopTornado()
        {
            actorAnimation.StopTornado();
        }

        public virtual void PlayUniqueCastEffect(int uniqueCastEffectID)
        {
        }

        /// <summary>
        /// Empty in the base class; knockback, paralysis, feather and cancel call it before
        /// changing state.
        /// </summary>
        protected virtual void StopAction()
        {
        }

        public void StopAttract()
        {
            actorMovement.StopAttract();
        }

        public virtual void SyncAimingPosition()
        {
        }

        /// <summary>
        /// Only the owning client starts branch animations.
        /// </summary>
        public void BranchAnimation(int branchID)
        {
            if (photonView.isMine)
            {
                actorAnimation.PlayBranchAnimation(branchID);
            }
        }

        /// <summary>
        /// Resets the cursor, has the sync manager build its target list from this x and facing,
        /// and focuses the nearest enemy. With no enemy it returns before touching focus IDs or UI;
        /// otherwise the focused ally defaults to this actor.
        /// </summary>
        public void InitChangeTarget()
        {
            targetIndex = 0;
            Vector3 tmp = transform.position;
            PhotonSingleton<BattleSyncDataManager>.Instance.SetTargetEnemy(tmp.x, IsFacingLeft() ? BattleSyncDataManager.PlayerDir.Left : BattleSyncDataManager.PlayerDir.Right);
            Actor actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActorNearest(transform.position.x);
            if (actor == null) return;
            FocusingEnemyViewID = actor.photonView.viewID;
            Singleton<BattleUIController>.Instance.SetEnemyTargetIcon(actor);
            FocusingAllyViewID = photonView.viewID;
            Singleton<BattleUIController>.Instance.SetUnitTargetID(0);
        }

        /// <summary>
        /// Cycles to the next enemy. A vanished stored target or the manager's reset flag restarts
        /// the cursor. An entry equal to the old target is skipped once. An exhausted list restarts
        /// once more, and if still empty the focus becomes 0. Example: list [A, B], old A, cursor
        /// 0: A matches, so B is taken and the cursor ends at 2.
        /// </summary>
        public void ChangeEnemyTarget()
        {
            Actor old_actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActor(this.GetFocusingEnemyViewID());
            Actor new_actor;
            if (old_actor == null)
            {
                targetIndex = 0;
                PhotonSingleton<BattleSyncDataManager>.Instance.ResetEnemyTaget();
            }
            else if (PhotonSingleton<BattleSyncDataManager>.Instance.GetResetFlag())
            {
                targetIndex = 0;
            }

            PhotonSingleton<BattleSyncDataManager>.Instance.SetTargetEnemy(transform.position.x, IsFacingLeft() ? BattleSyncDataManager.PlayerDir.Left : BattleSyncDataManager.PlayerDir.Right);
            Singleton<BattleUIController>.Instance.RemoveEnemyTargetIcon();
            new_actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyTargetActor(targetIndex++);
            if (old_actor == new_actor)
            {
                new_actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyTargetActor(targetIndex++);
            }
            if (new_actor == null)
            {
                targetIndex = 0;
                PhotonSingleton<BattleSyncDataManager>.Instance.ResetEnemyTaget();
                PhotonSingleton<BattleSyncDataManager>.Instance.SetTargetEnemy(transform.position.x, IsFacingLeft() ? BattleSyncDataManager.PlayerDir.Left : BattleSyncDataManager.PlayerDir.Right);
                new_actor = PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyTargetActor(targetIndex++);
            }

            if (new_actor == null)
            {
                FocusingEnemyViewID = 0;
                return;
            }
            FocusingEnemyViewID = new_actor.photonView.viewID;
            Singleton<BattleUIController>.Instance.SetEnemyTargetIcon(new_actor);
        }

        /// <summary>
        /// Hateの付いている敵にアイコン表示
        /// </summary>
        public void SetHateIcon(int viewID)
        {
            // Forwards to the UI, which marks the enemy with the given view ID for this actor.
            Singleton<BattleUIController>.Instance.SetHateIcon(this, viewID);
        }

        /// <summary>
        /// Damage reset applied on every client. A call carrying a burst number lower than the
        /// current one is dropped, so damage sent before a burst cannot interrupt the new phase. It
        /// ends priority targeting, stops the AI and the coroutines that damage interrupts, adds
        /// gravity, cancels any charge without completion, and clears background, leap and branch
        /// state.
        /// </summary>
        [PunRPC]
        protected void SyncOnDamage(int gravityStack, int BurstNum)
        {
            if (BurstNum < Status.BurstNum) return;
            if (Status.Job == Job.Archer && PhotonSingleton<BattleManager>.Instance.MyActor == this)
            {
                Singleton<BattleUIController>.Instance.ResetTargetIconRotation();
            }

            ChangeTargetPriorityEnd();
            AI.StopAI();
            actorMovement.StopAllCoroutinesOnDamage();
            actorAnimation.StopAllCoroutinesOnDamage();
            Skill.Damage();
            this.GravityStack += GetGravity(gravityStack);
            StopChargeRPC(false);
            AnimationEventController.IgnoreBackgroundEnd();
            AnimationEventController.LeapEnd();
            AnimationEventController.Damage();
            BranchID = 0;
            ResetBrancFireballObj();
            AnimationEventController.InitArbitraryBranchAnimation(0);
        }

        /// <summary>
        /// Scales the stack by GravityStackModulus percent and clamps negatives to 0; with a
        /// modulus of 50, a stack of 20 gives 20 × 50 × 0.01 = 10.
        /// </summary>
        private float GetGravity(int gravityStack)
        {
            float gravity = (gravityStack * BattleModulus.GravityStackModulus) * 0.01f;
            return gravity < 0 ? 0 : gravity;
        }

        /// <summary>
        /// Starts only while acting, and only on this client because it is started by name here.
        /// </summary>
        public void Hitstop(int time)
        {
            if (IsActing())
            {
                StartCoroutine("HitstopRPC", (short)time);
            }
        }

        /// <summary>
        /// Counts down the given ticks but leaves early once the unit stops acting.
        /// </summary>
        [PunRPC]
        protected IEnumerator HitstopRPC(short time)
        {
            IsHitstopping = true;

            int hitstopTime = time;
            for (int i = 0; i < hitstopTime; ++i)
            {
                yield return Waits.Wait;

                // LoseとUlt時にハマるので、自身が行動できない状態になったら、即座にhitstopを抜ける
                if (!IsActing())
                {
                    break;
                }
            }

            IsHitstopping = false;
        }

        /// <summary>
        /// Broadcasts HaritsukeRPC and returns true only for a haritsuke-flagged hit whose attacker
        /// is not yet in the matching history list; returns false otherwise.
        /// </summary>
        public bool Haritsuke(HitParams hitParams)
        {
            if (hitParams.Detail.IsHaritsukeAtk)
            {
                if ((hitParams.SkillParams.Skill.SkillID > BattleModulus.WeaponSkillIndex) ? !this.WeaponHaritsukeAttackerIDs.Contains(hitParams.SkillParams.Attacker.photonView.viewID) :
                        !this.HaritsukeAttackerIDs.Contains(hitParams.SkillParams.Attacker.photonView.viewID))
                {
                    photonView.RPC("HaritsukeRPC", PhotonTargets.All, Status.BurstNum);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stale burst numbers are dropped; restarting by name means a new pin resets the timer
        /// instead of stacking.
        /// </summary>
        [PunRPC]
        protected void HaritsukeRPC(int BurstNum)
        {
            if (BurstNum < Status.BurstNum) return;
            StopCoroutine("HaritsukeCoroutine");
            StartCoroutine("HaritsukeCoroutine");
        }

        /// <summary>
        /// Pins for BattleModulus.HaritsukeTime ticks. For allies, ticks do not count while an ult
        /// is running, so the remaining pin time continues afterwards.
        /// </summary>
        protected IEnumerator HaritsukeCoroutine()
        {
            IsHaritsuke = true;
            for (int i = 0; i < BattleModulus.HaritsukeTime; ++i)
            {
                // 張り付け中にウルトに入ったら、ウルト演出中は経過時間を見ない
                while (PhotonSingleton<BattleManager>.Instance.InUlt && Status.ActorType == ActorType.Ally)
                {
                    yield return Waits.Wait;
                }
                yield return Waits.Wait;
            }
            IsHaritsuke = false;
        }


        /// <summary>
        /// Ends a pin early; does nothing when not pinned.
        /// </summary>
        public void ResetHaritsuke()
        {
            if (!IsHaritsuke) return;
            StopCoroutine("HaritsukeCoroutine");
            IsHaritsuke = false;
        }

        #region CanAction

        /// <summary>
        /// Base allows movement; derived classes add conditions.
        /// </summary>
        public virtual bool CanMove()
        {
            return true;
        }

        public virtual bool CanAction()
        {
            return true;
        }

        /// <summary>
        /// Only Left or Right can step, and never while aiming, casting or charging.
        /// </summary>
        public bool CanStep(Command command)
        {
            if (command != Command.Left &&
                command != Command.Right)
            {
                return false;
            }

            if (actorAnimation.IsAiming || actorAnimation.IsCasting() || IsCharging) return false;
            return CanMove();
        }

        /// <summary>
        /// Invincible when any source applies: the local flag, the animation event window, the
        /// Invincible status change, or the Ult, GroundPassive or Summoned animation.
        /// </summary>
        public bool IsInvincible()
        {
            return isInvincible ||
                AnimationEventController.IsInvincible() ||
                Status.HasStatusChange(StatusChanges.Invincible) ||
                GetCurrentAnimName() == UnitAnimName.Ult ||
                GetCurrentAnimName() == UnitAnimName.GroundPassive ||
                GetCurrentAnimName() == UnitAnimName.Summoned;
        }

        public UnitAnimName GetCurrentAnimName()
        {
            return actorAnimation.CurrentAnimName;
        }

        /// <summary>
        /// 何もする事が無いボス等のアニメーションを取得するために使う
        /// </summary>
        /// <returns>The current anim name.</returns>
        public UnitAnimName GetOldCurrentAnimName()
        {
            return actorAnimation.OldCurrentAnimName;
        }

        public string GetCurrentSkillAnimName()
        {
            return actorAnimation.CurrentSkillAnimName;
        }

        /// <summary>
        /// The action animations are Action, SpecialAction, JobAction, WeaponSkill and Ult; hitstop
        /// and priority windows depend on this list.
        /// </summary>
        public bool IsActing()
        {
            if (GetCurrentAnimName() == UnitAnimName.Action ||
                GetCurrentAnimName() == UnitAnimName.SpecialAction ||
                GetCurrentAnimName() == UnitAnimName.JobAction ||
                GetCurrentAnimName() == UnitAnimName.WeaponSkill ||
                GetCurrentAnimName() == UnitAnimName.Ult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True for any of the ground, air, down, bound, Daisharin or Kirimomi damage animations.
        /// </summary>
        public bool IsDamaging()
        {
            if (actorAnimation.CurrentAnimName == UnitAnimName.GroundDamageIn ||
                actorAnimation.CurrentAnimName == UnitAnimName.AirDamageIn ||
                actorAnimation.CurrentAnimName == UnitAnimName.AirDamageJoint ||
                actorAnimation.CurrentAnimName == UnitAnimName.AirDamageOut ||
                actorAnimation.CurrentAnimName == UnitAnimName.Down ||
                actorAnimation.CurrentAnimName == UnitAnimName.Bound ||
                actorAnimation.CurrentAnimName == UnitAnimName.Daisharin ||
                actorAnimation.CurrentAnimName == UnitAnimName.Kirimomi)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hits count only during battle and never after the loss state begins; derived classes add
        /// checks.
        /// </summary>
        protected virtual bool CanHit(HitParams hitParams)
        {
            return PhotonSingleton<BattleManager>.Instance.InBattle &&
                   !PhotonSingleton<BattleManager>.Instance.InLose;
        }

        #endregion

        #region GetData(Skill, Proc, etc...)

        /// <summary>
        /// Base returns null; derived classes resolve details.
        /// </summary>
        protected virtual BattleSkillDetail GetDetail(int mergedParams, int attackerViewID)
        {
            return null;
        }

        /// <summary>
        /// Enter and Stay set the ground and wall flags and Exit clears them. When two ground
        /// colliders touch and one leaves, IsGrounded is false until the next Stay callback sets it
        /// again.
        /// </summary>
        protected virtual void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.layer == (int)LayerType.Ground)
            {
                IsGrounded = true;
            }
            if (col.gameObject.layer == (int)LayerType.Wall)
            {
                IsWalled = true;
            }
        }

        private void OnCollisionStay2D(Collision2D col)
        {
            if (col.gameObject.layer == (int)LayerType.Ground)
            {
                IsGrounded = true;
            }
            if (col.gameObject.layer == (int)LayerType.Wall)
            {
                IsWalled = true;
            }
        }

        protected virtual void OnCollisionExit2D(Collision2D col)
        {
            if (col.gameObject.layer == (int)LayerType.Ground)
            {
                IsGrounded = false;
            }
            if (col.gameObject.layer == (int)LayerType.Wall)
            {
                IsWalled = false;
            }
        }

        /// <summary>
        /// Units with separate collider parts skip these whole-body triggers; otherwise every Enter
        /// and each Stay step from a skill collider calls HitCheck with parts ID 1, so the same
        /// collider arrives repeatedly.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (ExistsColliderParts) return;

            if (col.gameObject.layer == (int)LayerType.SkillCollider)
            {
                HitCheck(col, 1);
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (ExistsColliderParts) return;

            if (col.gameObject.layer == (int)LayerType.SkillCollider)
            {
                HitCheck(col, 1);
            }
        }

        #endregion

        /// <summary>
        /// Empty in the base class.
        /// </summary>
        protected virtual void Update()
        {
        }

        /// <summary>
        /// Outside ults, an idle unit above y 1 (above 1000 for floating units) is snapped to y 0.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (!PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                if ((!Status.IsFloatingUnit && 1.0f < transform.position.y) ||
                    (Status.IsFloatingUnit && 1000.0f < transform.position.y))
                {
                    if (GetCurrentAnimName() == UnitAnimName.Idle)
                    {
                        groundPosition = transform.position;
                        groundPosition.y = 0.0f;
                        transform.position = groundPosition;
                    }
                }
            }

            // Control passes to the NPC path once the owning player is inactive; nothing here sets
            // it back.
            if (!IsNPC && !photonView.isOwnerActive)
            {
                IsNPC = true;
            }

            // The unit circle is hidden during ults and shown otherwise, every physics step.
            if (circleController != null)
            {
                if (PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    circleController.gameObject.SetActive(false);
                }
                else
                {
                    circleController.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Empty in the base class; the trigger callbacks call it.
        /// </summary>
        public virtual void HitCheck(Collider2D col, int partsID)
        {
        }

        /// <summary>
        /// Applies one hold modifier to the detail passed in and returns it. Numeric types scale by
        /// holdValue percent with truncation: DamageValue 200 with holdValue 150 gives 300. Flag
        /// types become true only when holdValue is 1, and unknown types leave the detail
        /// unchanged.
        /// </summary>
        private BattleSkillDetail GetChargedDetail(BattleSkillDetail detail, int holdType, int holdValue)
        {
            switch (holdType)
            {
                case (int) SkillConstants.SkillChargeType.DamageValue:
                    detail.DamageValue = (int)(detail.DamageValue * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.BuffValue:
                    detail.BuffValue = (int)(detail.BuffValue * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.BuffTime:
                    detail.BuffTime = (int)(detail.BuffTime * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.DebuffStack:
                    detail.DebuffStack = (int)(detail.DebuffStack * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.DebuffTime:
                    detail.DebuffTime = (int)(detail.DebuffTime * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.GravityStack:
                    detail.GravityStack = (int)(detail.GravityStack * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.HateValue:
                    detail.HateValue = (int)(detail.HateValue * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.BreakValue:
                    detail.BreakValue = (int)(detail.BreakValue * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.Hitstop:
                    detail.HitstopTime = (int)(detail.HitstopTime * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.PowerX:
                    detail.PowerX = (int)(detail.PowerX * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.PowerY:
                    detail.PowerY = (int)(detail.PowerY * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.AirAtk:
                    detail.IsAirAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.DownAtk:
                    detail.IsDownAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.BoundAtk:
                    detail.IsBoundAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.KirimomiAtk:
                    detail.IsKirimomiAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.DaisharinAtk:
                    detail.IsDaisharinAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.HaritsukeAtk:
                    detail.IsHaritsukeAtk = (holdValue == 1 ? true : false);
                    break;
                case (int) SkillConstants.SkillChargeType.KnockbackPower:
                    detail.KnockbackPower = (int)(detail.KnockbackPower * (holdValue * 0.01f));
                    break;
                case (int) SkillConstants.SkillChargeType.ForceKnockbackPower:
                    detail.ForceKnockbackPower = (int)(detail.ForceKnockbackPower * (holdValue * 0.01f));
                    break;
            }
            return detail;
        }

        /// <summary>
        /// Empty in the base class.
        /// </summary>
        public virtual void ReflectTrainingSettings()
        {
        }

        /// <summary>
        /// Clears the state flags (pin clearing also resets animation speed) and restores x and y
        /// scale from UnitSize while keeping z. It also stops animation coroutines, resets the
        /// ranger status to Throw, raises movement, rechecks combo traits and clears physics
        /// velocity.
        /// </summary>
        public void TrainingResetUnitStatus()
        {
            IsGrounded = false;
            IsWalled = false;
            IsHitstopping = false;
            IsHaritsuke = false;
            IsChargingButton = false;
            IsCharging = false;
            IsChargeComplete = false;
            gameObject.transform.localScale = new Vector3(UnitSize, UnitSize, gameObject.transform.localScale.z);
            actorAnimation.StopAllCoroutines();
            hitCheck = null;
            Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Throw);
            actorMovement.Raise();
            Traits.CheckComboTraits();
            MyRigidBody2D.velocity = Vector3.zero;
            MyRigidBody2D.isKinematic = false;
        }

        /// <summary>
        /// Position is sent in hundredths packed with MergeParams; the receiver divides back, so
        /// 3.456 becomes 345 and then 3.45.
        /// </summary>
        public void SetUltBasePosition()
        {
            int posi = BattleTools.MergeParams((int) (transform.position.x*100.0f), (int) (transform.position.y*100.0f));
            photonView.RPC("SetUltBasePositionRPC", PhotonTargets.All, posi);
        }

        /// <summary>
        /// z comes from each receiver's own local position, not from the sender.
        /// </summary>
        [PunRPC]
        public void SetUltBasePositionRPC(int posi)
        {
            int[] irisu = BattleTools.SeparateParams(posi);
            UltBasePosition = new Vector3(irisu[0]/100.0f, irisu[1]/100.0f, transform.localPosition.z);
        }

        //-----------------------------------------------------------------
        public void PlayChargeBeam()
        {
            // Only runs in the third tutorial battle.
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
            {
                return;
            }
            StartCoroutine(PlayChargeBeamCoroutine());
        }

        /// <summary>
        /// Faces the player if the player is to the right, then shows the start asset and animation
        /// for 18 ticks before swapping to the loop asset and animation. Facing left, the effect is
        /// turned 180 degrees around y with z scale -1.
        /// </summary>
        private IEnumerator PlayChargeBeamCoroutine()
        {
            if (transform.position.x < PhotonSingleton<BattleManager>.Instance.MyActor.transform.position.x)
            {
                FaceRight();
            }
            tutorialBeamEffect = (GameObject)Instantiate(
                Singleton<BattleMasterDataManager>.Instance.TutorialBattle3Assets[5000]);
            tutorialBeamEffect.transform.parent = transform;
            tutorialBeamEffect.transform.localPosition = Vector3.zero;
            if (IsFacingLeft())
            {
                tutorialBeamEffect.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                tutorialBeamEffect.transform.localScale = new Vector3(1.0f, 1.0f, -1.0f);
            }
            else
            {
                tutorialBeamEffect.transform.localScale = Vector3.one;
            }

            ModelTransform.GetComponent<Animation>().Play(UnitAnimName.ChargeBeamStart.ToString());
            for (int i = 0; i < 18; ++i)
            {
                yield return Waits.Wait;
            }
            DestroyTutorialEffect();

            tutorialBeamEffect = (GameObject)Instantiate(
                Singleton<BattleMasterDataManager>.Instance.TutorialBattle3Assets[5001]);
            tutorialBeamEffect.transform.parent = transform;
            tutorialBeamEffect.transform.localPosition = Vector3.zero;
            if (IsFacingLeft())
            {
                tutorialBeamEffect.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                tutorialBeamEffect.transform.localScale = new Vector3(1.0f, 1.0f, -1.0f);
            }
            else
            {
                tutorialBeamEffect.transform.localScale = Vector3.one;
            }

            ModelTransform.GetComponent<Animation>().Play(UnitAnimName.ChargeBeamLoop.ToString());
        }

        /// <summary>
        /// Only runs in the third tutorial battle.
        /// </summary>
        public void PlayFireBeam()
        {
            if (!Singleton<BattleTutorialManager>.Instance.IsTutorialBattle3())
            {
                return;
            }
            StartCoroutine(PlayFireBeamCoroutine());
        }

        /// <summary>
        /// Facing left, it waits until the player's x is at least 1.5 greater than this unit's;
        /// facing right, at least 1.5 smaller. It then locks the controls, forces the player idle,
        /// plays the fire beam for 29 ticks, returns to Idle and shows the next tutorial message.
        /// </summary>
        private IEnumerator PlayFireBeamCoroutine()
        {
            Transform target = PhotonSingleton<BattleManager>.Instance.MyActor.transform;
            if (IsFacingLeft())
            {
                while (target.transform.position.x < transform.position.x + 1.5f)
                {
                    yield return Waits.Wait;
                }
            }
            else
            {
                while (transform.position.x - 1.5f < target.transform.position.x)
                {
                    yield return Waits.Wait;
                }
            }
            Singleton<BattleTutorialManager>.Instance.DisableAnyControlls();
            PhotonSingleton<BattleManager>.Instance.MyActor.Idle(true);
            DestroyTutorialEffect();

            tutorialBeamEffect = (GameObject)Instantiate(
                Singleton<BattleMasterDataManager>.Instance.TutorialBattle3Assets[5002]);
            tutorialBeamEffect.transform.parent = transform;
            tutorialBeamEffect.transform.localPosition = Vector3.zero;
            if (IsFacingLeft())
            {
                tutorialBeamEffect.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                tutorialBeamEffect.transform.localScale = new Vector3(1.0f, 1.0f, -1.0f);
            }
            else
            {
                tutorialBeamEffect.transform.localScale = Vector3.one;
            }

            ModelTransform.GetComponent<Animation>().Play(UnitAnimName.FireBeam.ToString());
            for (int i = 0; i < 29; ++i)
            {
                yield return Waits.Wait;
            }

            ModelTransform.GetComponent<Animation>().Play(UnitAnimName.Idle.ToString());
            Singleton<BattleTutorialManager>.Instance.Battle3SystemMessage5();
        }

        /// <summary>
        /// Safe to call with no effect present; it only destroys an existing one.
        /// </summary>
        public void DestroyTutorialEffect()
        {
            if (tutorialBeamEffect != null)
            {
                Destroy(tutorialBeamEffect);
            }
        }

        //-----------------------------------------------------------------
        public void SetRandomEffectPosition(GameObject effect, float x, float y)
        {
            // Every client enqueues its own effect instance, but only the owner broadcasts the
            // offset, via the server to all. Each received RPC dequeues one effect, pairing them
            // first in, first out.
            randomEffects.Enqueue(effect);

            // ac-effectをinstantiateした後、何かしらのDestroyが走るようなロジックが挟まると, effectを停止, 再生しながら動作している時, バグ発生リスク有
            // instance生成は自身がmasterclientであるかどうかでは判定しない様にする
            if (photonView.isMine)
            {
                // Offsets travel as hundredths in shorts, so 1.234 becomes 123 and is applied as
                // 1.23.
                photonView.RPC("SetRandomEffectPositionRPC", PhotonTargets.AllViaServer, (short)(x * 100.0f), (short)(y * 100.0f));
            }
        }

        [PunRPC]
        protected void SetRandomEffectPositionRPC(short x, short y)
        {
            StartCoroutine(SetRandomEffectPositionCoroutine(x, y));
        }

        /// <summary>
        /// Waits about ninety ticks for an effect to be queued, then skips destroyed entries; if
        /// none remain, nothing is moved.
        /// </summary>
        protected IEnumerator SetRandomEffectPositionCoroutine(short x, short y)
        {
            int time = 0;
            while (randomEffects.Count <= 0)
            {
                yield return Waits.Wait;
                if (90 < time++)
                {
                    yield break;
                }
            }

            GameObject effect = null;
            while (randomEffects.Count > 0 && effect == null)
            {
                effect = randomEffects.Dequeue();
            }

            if (effect == null)
            {
                yield break;
            }

            Vector3 position = effect.transform.localPosition;
            position.x = x * 0.01f;
            position.y = y * 0.01f;
            effect.transform.localPosition = position;
        }

        /// <summary>
        /// Same pairing as SetRandomEffectPosition, with a z-angle added.
        /// </summary>
        public void SetRandomEffectShot(GameObject effect, float x, float y, int angle)
        {
            randomEffects.Enqueue(effect);
            if (photonView.isMine)
            {
                photonView.RPC("SetRandomEffectShotRPC", PhotonTargets.AllViaServer, (short)(x * 100.0f), (short)(y * 100.0f), (short)angle);
            }
        }

        [PunRPC]
        protected void SetRandomEffectShotRPC(short x, short y, short angle)
        {
            StartCoroutine(SetRandomEffectShotCoroutine(x, y, angle));
        }

        /// <summary>
        /// Same wait and dequeue as the position coroutine.
        /// </summary>
        protected IEnumerator SetRandomEffectShotCoroutine(short x, short y, short angle)
        {
            int time = 0;
            while (randomEffects.Count <= 0)
            {
                yield return Waits.Wait;
                if (90 < time++)
                {
                    yield break;
                }
            }

            GameObject effect = null;
            while (randomEffects.Count > 0 && effect == null)
            {
                effect = randomEffects.Dequeue();
            }

            if (effect == null)
            {
                yield break;
            }

            Vector3 position = effect.transform.localPosition;
            position.x = x * 0.01f;
            position.y = y * 0.01f;
            effect.transform.localPosition = position;
            // The angle is applied on top of the effect's current rotation.
            effect.transform.localRotation = effect.transform.localRotation * Quaternion.Euler(0, 0, angle);

        }

        /// <summary>
        /// Enqueues the effect and sets its z from origin on each client; only the master client
        /// broadcasts the offset, in hundredths.
        /// </summary>
        public void TrackEffect(GameObject effect, int viewID, Vector3 origin, bool isSyncX)
        {
            trackEffects.Enqueue(effect);
            effect.transform.position = new Vector3(effect.transform.position.x,
                effect.transform.position.y, origin.z);
            short x = (short)(origin.x * 100.0f);
            short y = (short)(origin.y * 100.0f);
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("TrackEffectRPC", PhotonTargets.AllViaServer, viewID, x, y, isSyncX);
            }
        }

        [PunRPC]
        protected void TrackEffectRPC(int viewID, short x, short y, bool isSyncX)
        {
            StartCoroutine(TrackEffectCoroutine(viewID, x, y, isSyncX));
        }

        /// <summary>
        /// Waits about ninety fixed updates for a queued effect and ends if the dequeued one is
        /// destroyed. It then follows the target, or DecoyTarget, plus the offset every tick until
        /// the effect or target is gone. isSyncX pins y to 0.
        /// </summary>
        protected IEnumerator TrackEffectCoroutine(int viewID, short x, short y, bool isSyncX)
        {
            int time = 0;
            while (trackEffects.Count <= 0)
            {
                yield return new WaitForFixedUpdate();
                if (90 < time++)
                {
                    yield break;
                }
            }

            GameObject effect = trackEffects.Dequeue();
            if (effect == null)
            {
                yield break;
            }
            Actor target = PhotonSingleton<BattleSyncDataManager>.Instance.GetActor(viewID);
            // The offset keeps the effect's local z rather than the sent one.
            Vector3 origin = new Vector3(x / 100.0f, y / 100.0f, effect.transform.localPosition.z);

            while (effect != null && target != null)
            {
                Vector3 nextPosition;
                if (IsDecoyTarget)
                {
                    nextPosition = DecoyTarget + origin;
                }
                else
                {
                    nextPosition = target.transform.position + origin;
                }
                if (isSyncX)
                {
                    nextPosition.y = 0;
                }
                effect.transform.position = nextPosition;

                // ウルト中はトラッキング表示が見えないよう、画面外に強制移動させておく
                if (PhotonSingleton<BattleManager>.Instance.InUlt)
                {
                    effect.transform.position = new Vector3(9999, 9999, nextPosition.z);
                }
                yield return Waits.Wait;
            }
        }

        /// <summary>
        /// Exposes the movement component to other classes.
        /// </summary>
        public ActorMovement GetMoveClass()
        {
            return actorMovement;
        }

        /// <summary>
        /// Only units that are not alive need their animation restored for the reconnecting player.
        /// </summary>
        public void ReconnenctAnimation(PhotonPlayer player)
        {
            if (!Status.IsAlive)
            {
                actorAnimation.ReconnenctAnimation(player);
            }
        }

        /// <summary>
        /// Every caller increments its count, but only the owner broadcasts, buffered, so later
        /// joiners also receive it and adopt the owner's count.
        /// </summary>
        public void CreateTurret()
        {
            turretCreateCount++;
            if (photonView.isMine)
            {
                photonView.RPC("CreateTurretRPC", PhotonTargets.AllBuffered, turretCreateCount);
            }
        }

        /// <summary>
        /// While reconnecting only the count is adopted and no turret ID is assigned.
        /// </summary>
        [PunRPC]
        public void CreateTurretRPC(int turretCreateCount)
        {
            this.turretCreateCount = turretCreateCount;
            if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting)
            {
                StartCoroutine(SetTurretID(this.turretCreateCount));
            }
        }

        /// <summary>
        /// Polls the effect manager each tick for this actor's turret at index 0, then bumps the
        /// global turret total and gives the turret both numbers.
        /// </summary>
        private IEnumerator SetTurretID(int id)
        {
            TurretObjController turret = null;
            int time = 0;
            while (time < 30)
            {
                turret = Singleton<BattleEffectManager>.Instance.GetTurret(photonView.viewID, 0);
                if (turret == null)
                {
                    yield return Waits.Wait;
                }
                else
                {
                    break;
                }
            }

            PhotonSingleton<BattleManager>.Instance.TottaleTurretCount++;

            turret.SetTurretID(id, PhotonSingleton<BattleManager>.Instance.TottaleTurretCount);
        }

        /// <summary>
        /// Only the master client broadcasts turret damage, so each hit is applied once on every
        /// client.
        /// </summary>
        public void DamagaTurret(int id, short attackElement)
        {
            if (PhotonNetwork.isMasterClient)
            {
                photonView.RPC("DamageTurretRPC", PhotonTargets.All, id, attackElement);
            }
        }

        /// <summary>
        /// A missing turret is ignored; otherwise it takes damage and plays a hit effect chosen
        /// from the attack element.
        /// </summary>
        [PunRPC]
        public void DamageTurretRPC(int id, short attackElement)
        {
            TurretObjController turret = Singleton<BattleEffectManager>.Instance.GetTurret(photonView.viewID, id);
            if (turret != null)
            {
                turret.Damage();

                Element e = Status.GetElement(attackElement);
                AtkElement ae = Status.GetAtkElement(attackElement);
                Singleton<BattleEffectManager>.Instance.PlayTurretHitEffect(
                    Singleton<BattleEffectManager>.Instance.GetTurretHitEffectID(e, ae), turret.gameObject);
            }
        }

        /// <summary>
        /// True when the other actor is behind: facing left with the other at greater x, or facing
        /// right with it at smaller x. Equal x and null both give false.
        /// </summary>
        public bool GetisBackAttack(Actor actor)
        {
            if (actor == null)
            {
                return false;
            }

            if (this.IsFacingLeft())
            {
                if (this.gameObject.transform.position.x < actor.gameObject.transform.position.x)
                {
                    return true;
                }
            }
            else
            {
                if (this.gameObject.transform.position.x > actor.gameObject.transform.position.x)
                {
                    return true;
                }
            }

            return false;
        }

        #region Burst

        /// <summary>
        /// Buffered so later joiners replay the burst.
        /// </summary>
        public void Burst()
        {
            photonView.RPC("BurstRPC", PhotonTargets.AllBuffered);
        }

        /// <summary>
        /// Normal path: invincible throughout, burst number raised, one tick of waiting, then a
        /// Raise-like reset with burst status and cleared forces, after which the master starts the
        /// burst skill. Non-masters start the AI at once, while the master waits for CanAction
        /// first.
        /// </summary>
        [PunRPC]
        public IEnumerator BurstRPC()
        {
            if (!PhotonSingleton<BattleManager>.Instance.IsReconnecting)
            {
                isInvincible = true;

                //バーストナンバー更新
                Status.BurstNum++;
                // BurstNum was raised before this wait, so damage RPCs carrying the old number are
                // dropped from here on.
                yield return Waits.Wait; //他鯖通信で、あおいのウルトにBurstが割り込んで停止したため受信のwaitを入れた

                if(PhotonNetwork.isMasterClient)
                {
                    // Only the master sends the reset, with the new burst number.
                    photonView.RPC("SyncOnDamage", PhotonTargets.All, 0, Status.BurstNum);
                }
                GravityStack = 0.0f;
                UltHitCount = 0;
                Status.Raise();
                Status.Burst();
                AI.StopAI();
                ResetHaritsuke();
                Skill.ResetRangerJobStatus(true);
                actorMovement.Raise(true);
                eyy.Clear();
                GroundBoundAttackerIDs.Clear();
                SpinAttackerIDs.Clear();
                HaritsukeAttackerIDs.Clear();
                WeaponGroundBoundAttackerIDs.Clear();
                WeaponSpinAttackerIDs.Clear();
                WeaponHaritsukeAttackerIDs.Clear();
                Skill.Idle();
                actorMovement.ClearForces();
                MyRigidBody2D.velocity = Vector3.zero;
                //ゲージ減少ギミック系のリセット 変身ボスが復活した時・バーストが復活した時
                MonsterAbilityClass.AllActiveGimmickAbility();
                MonsterAbilityClass.AllInvalidGimmickAbility();

                // ボスの全員バーストならSyncDataManagerのコンボポイント減少箇所が呼び出されないので此処でリセット
                if (Status.ActorType == ActorType.Boss && PhotonSingleton<BattleSyncDataManager>.Instance.IsAllEnemiesStanding(this))
                {
                    // A boss burst while all enemies are standing resets the combo counter here.
                    PhotonSingleton<HitsCounter>.Instance.Reset();
                }

                if (PhotonNetwork.isMasterClient)
                {
                    // Action broadcasts ActionRPC, so only the master starts the burst skill.
                    Action(Skill.GetBurstSkill());
                }
                
                this.BossBurstClass.BuffCall(PhotonNetwork.isMasterClient);

                BossMonsterAbilityClass.SetGimmickAbility(Status.BurstNum, false);
                Effects.AddGimmickInfo(Status.BurstNum);
                Effects.SetBurst(Status.BurstNum);

                if (!PhotonNetwork.isMasterClient)
                {
                    AI.StartAI();
                }

                // 行動可能な状態になるまでwait
                while (!CanAction())
                {
                    yield return Waits.Wait;
                }

                // The master's AI starts only after the unit can act again.
                if (PhotonNetwork.isMasterClient)
                {
                    AI.StartAI();
                }

                // 地上BOSSの場合は次のBURST中に空中にいる状態を消す
                if (!Status.IsFloatingUnit)
                {
                    AnimationEventController.StopAir();
                }

                isInvincible = false;
            }
            else
            {
                //バーストナンバー更新
                Status.BurstNum++;
                // 地上BOSSの場合は次のBURST中に空中にいる状態を消す
                if (!Status.IsFloatingUnit)
                {
                    // Reconnecting path: only the burst number, air state, gimmick info and burst
                    // visuals are brought up to date before the AI restarts.
                    AnimationEventController.StopAir();
                }

                Effects.AddGimmickInfo(Status.BurstNum);
                Effects.SetBurst(Status.BurstNum);
                AI.StartAI();
            }
        }

        #endregion

        /// <summary>
        /// Sends the inactive gimmicks as a comma-separated string to the given player only; an
        /// empty result sends nothing.
        /// </summary>
        public void SetReconnectGimmick(PhotonPlayer player)
        {
            string gimmickdata = MonsterAbilityClass.GetNoActiveGimmick();
            if (gimmickdata != string.Empty)
            {
                photonView.RPC("SetReconnectGimmickRPC", player, gimmickdata);
            }
        }

        /// <summary>
        /// Splits on commas and hands the list to the ability data.
        /// </summary>
        [PunRPC]
        public void SetReconnectGimmickRPC(string gimmickdata)
        {
            string[] gimmickList = gimmickdata.Split(',');
            MonsterAbilityClass.SetReconnectGimmick(gimmickList);
        }

        public void ResetBrancFireballObj()
        {
            this.BranchFireballList.Clear();
        }

        public void SetBrancFireballObj(FireballMovement fireball)
        {
            this.BranchFireballList.Add(fireball);
        }

        /// <summary>
        /// Destroyed entries are skipped; every remaining fireball receives the branch ID.
        /// </summary>
        public void PlayBranchFireball(int branchID)
        {
            for (int i = 0; i < this.BranchFireballList.Count; i++)
            {
                if (this.BranchFireballList[i] == null)
                    continue;
                else
                    this.BranchFireballList[i].BranchAnimation(branchID);

            }
        }
    }
}
