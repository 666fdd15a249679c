/*
 * Drives a player-side battle unit: it picks and checks movement, step and skill commands, runs
 * cast timing, filters incoming hits, handles death and revival, and keeps ult gauge, drop counts
 * and debuff lists in step across Photon clients. Input reaches Run, Step or Action. Each one
 * checks a Can… gate and either buffers the command or starts the matching movement, animation and
 * skill work. Skill casts go through ActionCoroutine, which waits out the cast time and then
 * broadcasts ActionRPC. State that every client must see is changed only inside [PunRPC] methods.
 * Buffered RPCs are used where late joiners must replay it. Model setup in InstanceModelRPC must
 * finish before weapons, effects or the slider are touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Specialises Actor for allies. It adds job-based AI, ult handling, the Thief dodge window,
    /// ally hit filtering, revive timing, and tutorial hooks that steer the unit directly.
    /// </summary>
    public class AllyActor : Actor
    {
        /// <summary>
        /// Per-actor drop counts. Depending on quest type they are raised only on this actor and
        /// synced by RPC, or raised on every ally locally.
        /// </summary>
        public int GreenEngramNum;

        public int BlueEngramNum;

        public int GoldEngramNum;
        
        /// <summary>
        /// Set once a Thief dodge has fired during the current job skill, so a second hit in the
        /// same window cannot trigger another dodge. It is cleared each time Action gets past the
        /// skill checks.
        /// </summary>
        private bool isDodgeRecasted;
        
        /// <summary>
        /// Keeps the gauge-full voice to one play per fill. Update sets it when the charge reaches
        /// UltRecastTime, and RecastUlt clears it.
        /// </summary>
        public bool isVoicedUltGaugeMax;

        // 孵化獲得魔石
        public ObscuredInt GetSoulCrystalNum = 0;

        //敵を何体倒したか{ ウェーブ数 ・ < ボスの名前 ・ 部位ID > }
        public Dictionary<short, Dictionary<string, List<int>>> partsBreakData = new Dictionary<short, Dictionary<string, List<int>>>();
        
        // ユニットが自分が付与したDebuffを持っているリスト
        public List<StatusAilment> MyDebuffs = new List<StatusAilment>();
        
        // ユニットが他人が付与したDebuffを持っているリスト
        public List<StatusAilment> BossDebuffs = new List<StatusAilment>();

        /// <summary>
        /// Starts the anti-cheat detector for obscured values when the component starts. A
        /// detection only raises the shared flag on BattleManager.
        /// </summary>
        private void Start()
        {
            ObscuredCheatingDetector.StartDetection(OnCheaterDetected);
        }

        private void OnCheaterDetected()
        {
            // Only sets the flag. Whatever reacts to CheaterDetected lives on BattleManager.
            BattleManager.Instance.CheaterDetected = true;
        }

        /// <summary>
        /// Replaces any existing AI component before the base setup runs. Without the Destroy, a
        /// second setup would leave two AI components on the same GameObject.
        /// </summary>
        protected override void SetupAI(int unitID)
        {
            Destroy(AI);
            AI = GetActorAI();
            base.SetupAI(unitID);
        }
        
        /// <summary>
        /// Maps the unit's Job to its AI component and adds it to this GameObject. Any job not
        /// listed falls back to the Swordman AI, so a new Job value still gets a working AI, just
        /// not a tailored one.
        /// </summary>
        protected override ActorAI GetActorAI()
        {
            switch (Status.Job)
            {
                case Job.Swordman:
                    return gameObject.AddComponent<SwordmanActorAI>();
                case Job.Thief:
                    return gameObject.AddComponent<ThiefActorAI>();
                case Job.Warrior:
                    return gameObject.AddComponent<WarriorActorAI>();
                case Job.Berserker:
                    return gameObject.AddComponent<BerserkerActorAI>();
                case Job.Tanker:
                    return gameObject.AddComponent<TankerActorAI>();
                case Job.Shielder:
                    return gameObject.AddComponent<ShielderActorAI>();
                case Job.Archer:
                    return gameObject.AddComponent<ArcherActorAI>();
                case Job.Ranger:
                    return gameObject.AddComponent<RangerActorAI>();
                case Job.Magician:
                    return gameObject.AddComponent<MagicianActorAI>();
                case Job.Healer:
                    return gameObject.AddComponent<HealerActorAI>();
                default:
                    return gameObject.AddComponent<SwordmanActorAI>();
            }
        }

        /// <summary>
        /// Runs on every client when the model is created. The order matters: ModelTransform must
        /// exist before the animation, AnimationEventController, slider, effects and weapon steps,
        /// because each of them reads it. SetWeapon comes last because it replaces children of the
        /// finished model.
        /// </summary>
        [PunRPC]
        protected override void InstanceModelRPC(int unitID)
        {
            base.InstanceModelRPC(unitID);
            
            // Size comes from unit master data keyed by the unit ID as a string. A size of 0 is
            // treated as 1, so an unset size never collapses the actor to zero scale.
            UnitSize = (float)CacheManager.UnitMasterData[unitID.ToString()].size;
            if (UnitSize == 0)
            {
                UnitSize = 1;
            }

            // Only x and y are scaled, so z stays 1 and the 2D sorting depth is left alone.
            transform.localScale = new Vector3(UnitSize, UnitSize, 1);

            // Builds the model from the owning user's model table for this unit, using the base
            // animation set indexed by the job number.
            var model = BattleMasterDataManager.Instance.AllyModels[UserID][unitID].InstantiateAllyModelInBattle(BattleMasterDataManager.Instance.AllyBaseAnimations[(int) Status.Job]);
            model.transform.parent = transform;
            model.transform.localPosition = Vector3.zero;
            
            // SE用スピーカーセット
            CriSoundManager.Instance.SetSpeaker(photonView.viewID, model);
            
            ModelTransform = model.transform;
            actorAnimation.SetAnimation();
            
            AnimationEventController = ModelTransform.gameObject.AddComponent<AnimationEventController>();

            Slider = ModelTransform.gameObject.AddComponent<ActorSlider>();
            Slider.SetActor(this);

            // On a fresh start the unit is turned to face right. On reconnect it keeps its facing
            // and only the model's x scale is reset to 1, which avoids snapping a unit that was
            // already in play.
            if (!BattleManager.Instance.IsReconnecting)
            {
                FaceRight(true);
            }
            else
            {
                ModelTransform.localScale = new Vector3(1f, 1f, ModelTransform.localScale.z);
            }

            // Effects.SetParts and SetShadow need the model children in place, so they run after
            // the model is parented.
            Effects.SetParts();
            SetShadow();
            actorAnimation.SetAnimation();
            // Parents the actor under the shared Friends root. The name's number is the child
            // count after adding, so the first ally becomes "Friend1".
            transform.parent = BattleManager.Instance.Friends;
            gameObject.name = "Friend" + BattleManager.Instance.Friends.childCount;
            
            // Registers with the sync manager and the UI so both can find this actor by its view.
            // This must happen before any RPC that looks the actor up.
            BattleSyncDataManager.Instance.RegisterAllyActor(this);
            BattleUIController.Instance.SetUserData(this);

            // Outside tutorial battles the ult is put on recast at spawn. Tutorial battles skip
            // this so the tutorial can control when the ult is ready.
            if (!BattleTutorialManager.Instance.IsTutorialBattle())
            {
                RecastUlt();
            }

            // ソロバトルから戻ると、HP入れ替え
            if (BattleManager.Instance.IsReturnSoloBattle)
            {
                ((AllyActorStatus) Status).SetParamsReturnSoloBattle();
            }
            
            // Interval traits are set up after status and skills exist, including after the HP
            // swap for a return from solo battle.
            Traits.InitializeIntervalTraits();

            SetWeapon();
        }

        /// <summary>
        /// Swaps in the equipped main weapon. If the user, the unit or the weapon prefab is missing
        /// from the master tables, it returns and the model keeps its default weapon.
        /// </summary>
        protected override void SetWeapon()
        {
            var weaponID = 0;
            if (!BattleMasterDataManager.Instance.UnitWeaponDictionary.ContainsKey(UserID))
            {
                return;
            }

            if (!BattleMasterDataManager.Instance.UnitWeaponDictionary[UserID].ContainsKey(Status.UnitID))
            {
                return;
            }

            weaponID = BattleMasterDataManager.Instance.UnitWeaponDictionary[UserID][Status.UnitID].MainWeaponID;
            if (!BattleMasterDataManager.Instance.Weapons.ContainsKey(weaponID))
            {
                return;
            }
            
            // The model must have children named "sub_weapon" and "weapon" to pass this step. The
            // new pieces are then reparented under the same names.
            Destroy(ModelTransform.Find("sub_weapon").gameObject);
            Destroy(ModelTransform.Find("weapon").gameObject);
                
            // The prefab is used only as a carrier. Its two named children are moved onto the
            // model and the leftover shell object is destroyed.
            var weaponObj = (GameObject) Instantiate(BattleMasterDataManager.Instance.Weapons[weaponID]);
            var subWeaponTrans = weaponObj.transform.Find("sub_weapon");
            subWeaponTrans.SetParent(ModelTransform);
            Effects.SetWeaponMaterial(subWeaponTrans);

            var weaponTrans =  weaponObj.transform.Find("weapon");
            weaponTrans.SetParent(ModelTransform);
            Effects.SetWeaponMaterial(weaponTrans);
            Destroy(weaponObj);
        }

        /// <summary>
        /// Adds the selection circle under the model, not the root, so it follows the model's
        /// transform.
        /// </summary>
        public override void SetUnitCircle()
        {
            var unitCircle = Instantiate(BattleEffectManager.Instance.UnitCirclePrefab);
            unitCircle.transform.parent = ModelTransform;
            circleController = unitCircle.AddComponent<UnitCircleController>();
            unitCircle.name = "UnitCircle";
        }

        /// <summary>
        /// Resets the ult recast through the ally skill component and re-arms the gauge-full voice
        /// for the next fill.
        /// </summary>
        public void RecastUlt()
        {
            ((AllyActorSkill) Skill).RecastUlt();
            isVoicedUltGaugeMax = false;
        }

        /// <summary>
        /// Buffered to all clients so that players who join later also receive the user ID, unit ID
        /// and NPC flag for this actor.
        /// </summary>
        public void RegisterActorObj(long userID, int unitID, bool isNPC)
        {
            photonView.RPC("RegisterActorObjRPC", PhotonTargets.AllBuffered, userID, unitID, isNPC);
        }
        
        [PunRPC] 
        protected void RegisterActorObjRPC(long userID, int unitID, bool isNPC)
        {
            // Sets UserID and IsNPC before registering, because the sync manager and later lookups
            // such as SetWeapon key on UserID.
            UserID = userID;
            IsNPC = isNPC;
            BattleSyncDataManager.Instance.RegisterActorObj(this, userID, unitID, isNPC);
        }

        /// <summary>
        /// Handles only Left and Right. Other commands, the job-skill tutorial, or failing both the
        /// normal and trait move checks end the call. The actor turns to face the input before
        /// movement and the run animation start.
        /// </summary>
        public override void Run(Command command)
        {
            command = GetConfusionCommand(command);

            if (command != Command.Left && command != Command.Right)
            {
                return;
            }
            if (BattleTutorialManager.Instance.IsBattle3JobSkillTutorial)
            {
                return;
            }
            
            if (!CanMove() && !CanMoveTraits())
            {
                return;
            }

            var isLeft = command == Command.Left;

            if (isLeft && !IsFacingLeft())
            {
                FaceLeft();
            }
            else if (!isLeft && IsFacingLeft())
            {
                FaceRight();
            }

            actorMovement.RunBegin(isLeft);

            actorAnimation.Run();
        }

        /// <summary>
        /// Chooses between a forward step and a backstep. Input against the current facing means a
        /// backstep. A Thief can backstep out of a cancelable Action, SpecialAction or JobAction.
        /// Other cases ask traits with false, and input along the facing asks traits with true. If
        /// neither the normal check nor a trait allows it, the command is buffered.
        /// </summary>
        public override void Step(Command command)
        {             
            command = GetConfusionCommand(command);

            // In C# the && binds before the ||. So a running Step always blocks, while a Backstep
            // blocks only when Skill.CanAction is false.
            if (GetCurrentAnimName() == UnitAnimName.Step || GetCurrentAnimName() == UnitAnimName.Backstep && !Skill.CanAction)
            {
                return;
            }

            var isLeft = command == Command.Left;

            var isStep = false;
            var isBackstep = false;

            if (isLeft != IsFacingLeft())
            {
                if (Status.Job == Job.Thief && IsSkillCanCancel &&
                    (GetCurrentAnimName() == UnitAnimName.Action ||
                     GetCurrentAnimName() == UnitAnimName.SpecialAction ||
                     GetCurrentAnimName() == UnitAnimName.JobAction))
                {
                    isBackstep = true;
                }
                else
                {
                    isBackstep = CanStepTraits(false);
                }
            }
            else
            {
                isStep = CanStepTraits(true);
            }

            if (!CanStep(command) && !isStep && !isBackstep)
            {
                // Two buffering paths. While the buffer window is open the command is just stored
                // for later; otherwise it goes to BufferingCommand to be handled once movement
                // ends.
                if (canBufferingCommand)
                {
                    bufferCommand = command;
                }
                else
                {
                    BufferingCommand(command);
                }

                return;
            }

            // Clears any buffered command, stops air motion and running animation coroutines, and
            // resets the combo history. A step therefore always breaks the current combo.
            bufferCommand = Command.None;
            AnimationEventController.StopAir();
            actorAnimation.StopAllCoroutines();
            Skill.ResetCommandHistory();

            // A backstep calls Skill.Action first, then moves and animates backwards without
            // flipping the facing.
            if (isBackstep)
            {
                Skill.Action();
                actorMovement.Backstep();
                actorAnimation.Backstep();
                return;
            }

            // A forward step in the other direction flips first, so the step moves toward the
            // input.
            if (isLeft != IsFacingLeft())
            {
                Flip();
            }

            actorMovement.Step();
            actorAnimation.Step();
        }

        /// <summary>
        /// Passes the command through unchanged. Run, Step and Action all route input through here.
        /// </summary>
        private Command GetConfusionCommand(Command command)
        {
            return command;
        }

        /// <summary>
        /// Main skill input. In order: the ult shortcut; the gate that can buffer or divert a
        /// blocked command; the weapon-skill use count; skill lookup and CanCast; tutorial
        /// progress; the Archer aim toggle and Ranger trap states; and finally the cast coroutine
        /// plus command-history and buffer-window upkeep.
        /// </summary>
        public override void Action(Command command)
        {
            // A SpecialAttack during an active arbitrary branch plays the branch animation first.
            // The command still goes through the rest of the method.
            if (command == Command.SpecialAttack
                && AnimationEventController.ArbitraryBranchAnimaData.BranchID != 0)
            {
                // Atk Branch Test
                actorAnimation.PlayBranchAnimation(AnimationEventController.ArbitraryBranchAnimaData.BranchID);
            }
            
            command = GetConfusionCommand(command);
            
            // An ult that passes both the actor check and the skill's CanCastUlt is handed to
            // UltManager and nothing else runs. The Battle 3 ult tutorial is closed at the same
            // moment.
            if (command == Command.Ult && CanCastUlt() && ((AllyActorSkill) Skill).CanCastUlt)
            {
                UltManager.Instance.RegisterUltCaster(this);
                if (BattleTutorialManager.Instance.IsBattle3UltTutorial)
                {
                    BattleTutorialManager.Instance.IsBattle3UltTutorial = false;
                    Destroy(BattleManager.Instance.UltButtonClone);
                    TutorialController.Instance.DestroyBackWindow();
                    BattleTutorialManager.Instance.Battle3UltChain();
                }
                
                return;
            }

            // Traits can allow an action that the normal CanAction refuses. When that happens, any
            // charge or cast is cancelled further down before the new skill starts.
            var actionTraits = CanActionTraits(command);
            
            // Blocked when neither check allows it, or when a SpecialAttack fails the status
            // check. A Thief job action with CanDodge true leaves through the empty branch and is
            // still cast, so the dodge works even while the actor is otherwise busy.
            if (!CanAction() && !actionTraits || command == Command.SpecialAttack && !Status.CanSpecialAttack())
            {
                if (command == Command.JobAction && Status.Job == Job.Thief && CanDodge())
                {
                    // ジョブアクションで回避キャスト
                }
                else
                {
                    // During a running ult, a ready ult command joins the chain instead of being
                    // buffered.
                    if (BattleManager.Instance.InUlt && command == Command.Ult && ((AllyActorSkill) Skill).CanCastUlt)
                    {
                        UltManager.Instance.RegisterUltCaster(this);
                        return;
                    }

                    // 射出中、切り替えキャンセル中は、先行入力バッファして動き終わったらカット
                    if (canBufferingCommand)
                    {
                        bufferCommand = command;
                    }
                    else
                    {
                        BufferingCommand(command);
                    }
                    return;
                }
            }

            // Weapon skills stop silently once no uses remain. This check comes before the buffer
            // is cleared, so an existing buffered command survives.
            if (command == Command.WeaponSkill && Status.CanWeaponSkillNum <= 0)
            {
                return;
            }

            bufferCommand = Command.None;

            var skill = GetSkill(command);

            if (skill == null || !Skill.CanCast(skill))
            {
                return;
            }
            
            // Every accepted cast re-arms the Thief dodge, so a fresh job skill can dodge again.
            isDodgeRecasted = false;

            // Ends any temporary target priority before the new skill chooses targets.
            ChangeTargetPriorityEnd();

            // A Thief still in the job-action animation turns to face the held direction before
            // the follow-up, so the next hit goes the way the player is pressing.
            if (Status.Job == Job.Thief && GetCurrentAnimName() == UnitAnimName.JobAction)
            {
                if (IsFacingLeft() && InputtingDirection == Command.Right ||
                    !IsFacingLeft() && InputtingDirection == Command.Left)
                {
                    Flip();
                }
            }

            // Battle 1 tutorial checks. Each state compares the command and the combo history
            // taken before this command is added. A matching sequence calls SuccessCommand, a
            // valid prefix advances the tutorial, and other input clears the arrow and, in
            // SpecialAttack2, resets the state.
            if (BattleTutorialManager.Instance.IsTutorialBattle1())
            {
                switch (BattleTutorialManager.Instance.Battle1State)
                {
                    case BattleTutorialManager.TutorialBattle1State.Attack:
                        // In the Attack state, an Attack with one prior Attack in the history
                        // completes the step. The first Attack with an empty history only advances
                        // it.
                        if (command == Command.Attack && Skill.GetCommandHistoryCount() == 1 && Skill.GetCommandHistory()[0] == Command.Attack)
                        {
                            BattleTutorialManager.Instance.SuccessCommand();
                        }
                        else if (command == Command.Attack && Skill.GetCommandHistoryCount() == 0)
                        {
                            BattleTutorialManager.Instance.ProgressBattle1Command();
                        }
                        break;
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack1:
                        if (command == Command.SpecialAttack && Skill.GetCommandHistoryCount() == 0)
                        {
                            BattleTutorialManager.Instance.SuccessCommand();
                        }
                        break;
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack2:
                        if (command == Command.SpecialAttack && Skill.GetCommandHistoryCount() == 1 && Skill.GetCommandHistory()[0] == Command.Attack)
                        {
                            BattleTutorialManager.Instance.SuccessCommand();
                        }
                        else if (command == Command.Attack && Skill.GetCommandHistoryCount() == 0)
                        {
                            BattleTutorialManager.Instance.ProgressBattle1Command();
                            // 必殺ボタン
                            BattleTutorialManager.Instance.SetArrow(BattleManager.Instance.SpecialAttackButtonTrans);
                        }
                        else
                        {
                            BattleTutorialManager.Instance.DestroyArrow();
                            BattleTutorialManager.Instance.ResetBattle1Command();
                        }
                        break;
                    case BattleTutorialManager.TutorialBattle1State.SpecialAttack3:
                        // In SpecialAttack3 the full sequence is Attack, Attack, SpecialAttack.
                        // The second Attack moves the arrow to the special button.
                        if (command == Command.SpecialAttack && Skill.GetCommandHistoryCount() == 2 && Skill.GetCommandHistory()[0] == Command.Attack && Skill.GetCommandHistory()[1] == Command.Attack)
                        {
                            BattleTutorialManager.Instance.SuccessCommand();
                        }
                        else if (command == Command.Attack && Skill.GetCommandHistoryCount() == 0)
                        {
                            BattleTutorialManager.Instance.ProgressBattle1Command();
                        }
                        else if (command == Command.Attack && Skill.GetCommandHistoryCount() == 1 && Skill.GetCommandHistory()[0] == Command.Attack)
                        {
                            BattleTutorialManager.Instance.ProgressBattle1Command();
                            // 必殺ボタン
                            BattleTutorialManager.Instance.SetArrow(BattleManager.Instance.SpecialAttackButtonTrans);
                        }
                        else
                        {
                            BattleTutorialManager.Instance.DestroyArrow();
                        }
                        break;
                }
            }

            // The first job action in the Battle 3 job-skill tutorial closes that tutorial. This
            // also lifts the block on Run and Step.
            if (BattleTutorialManager.Instance.IsBattle3JobSkillTutorial && command == Command.JobAction)
            {
                BattleTutorialManager.Instance.IsBattle3JobSkillTutorial = false;
                Destroy(BattleManager.Instance.JobSkillButtonClone);
                TutorialController.Instance.DestroyBackWindow();
            }

            if (actionTraits)
            {
                CancelChargeOrCast();
            }

            // Traits are told about the cast before any job-specific branch, so trait effects fire
            // even for the Archer and Ranger paths that return early.
            Traits.Cast(skill.SkillID);

            // Archer job action is a toggle. While aiming it cancels the snipe and the aim;
            // otherwise it starts aiming and clears the combo. It never reaches ActionCoroutine.
            if (command == Command.JobAction && Status.Job == Job.Archer)
            {
                // Only the local player's own actor resets the on-screen target icon.
                if (BattleManager.Instance.MyActor == this)
                {
                    BattleUIController.Instance.ResetTargetIconRotation();
                }

                if (actorAnimation.IsAiming)
                {
                    Traits.CancelSnipe();
                    actorAnimation.CancelAiming();
                }
                else
                {
                    Traits.CastSnipe();
                    actorAnimation.StopAllCoroutines();
                    actorAnimation.StartAiming();
                    Skill.ResetCommandHistory();
                }

                return;
            }
            else if (command == Command.JobAction && Status.Job == Job.Ranger)
            {
                // Ranger job action depends on the trap state. PutBefore ignores the input, and
                // Put fires the placed trap on all clients. Any other state falls through and
                // casts the job skill normally.
                if (Skill.RangerStatus == ActorSkill.RangerJobStatus.PutBefore)
                {
                    return;
                }
                else if (Skill.RangerStatus == ActorSkill.RangerJobStatus.Put)
                {
                    Skill.SetRangerStatus(ActorSkill.RangerJobStatus.Action);
                    actorAnimation.StopAllCoroutines();
                    actorAnimation.PlayRanger();
                    photonView.RPC("RangerTrapActionRPC", PhotonTargets.All);
                    return;
                }
            }

            // The command is added to the history before the coroutine starts, so combo-based
            // lookups in later inputs see it.
            Skill.AddCommandHistory(command);

            // A Thief job action outside the Action animation starts a fresh combo. Inside Action
            // the combo chain is kept.
            if (command == Command.JobAction && Status.Job == Job.Thief && GetCurrentAnimName() != UnitAnimName.Action)
            {
                Skill.ResetCommandHistory();
            }
            
            // Started by name so that StopAction can halt it with StopCoroutine by name. Unity
            // only stops string-started coroutines that way.
            StartCoroutine("ActionCoroutine", skill);
            
            // Job actions of other jobs and weapon skills clear the combo after starting. For a
            // Thief job action, the current skill effect is cleared instead.
            if (command == Command.JobAction && Status.Job != Job.Thief)
            {
                Skill.ResetCommandHistory();
            }
            else if (command == Command.JobAction && Status.Job == Job.Thief)
            {
                AnimationEventController.ClearEffect(Skill.CurrentSkillEffect);
            }

            if (command == Command.WeaponSkill)
            {
                Skill.ResetCommandHistory();
            }

            // Closes the buffer window and restarts its timer. Only an Attack reopens it, after
            // WaitForAttackBuffering finishes. Any other command leaves the window closed.
            canBufferingCommand = false;
            StopCoroutine("WaitForAttackBuffering");
            if (command == Command.Attack)
            {
                    StartCoroutine("WaitForAttackBuffering");
            }
        }

        [PunRPC] 
        protected void RangerTrapActionRPC()
        {
            // Plays the turret action for this actor's trap on each client, keyed by its view ID.
            BattleEffectManager.Instance.RangerJobTurretAction(photonView.viewID);
        }

        [PunRPC]
        protected override void ActionRPC(int skillID, int focusingAllyViewID, int focusingEnemyViewID)
        {
            base.ActionRPC(skillID, focusingAllyViewID, focusingEnemyViewID);
        }

        /// <summary>
        /// Normal movement gate. Global battle state and the tutorial come first, then the actor's
        /// own state. A Backstep with Skill.CanAction allows movement at once, and a Step blocks
        /// it. Otherwise the actor must be charging or in a cancelable skill, and its animation
        /// must be Idle or Run.
        /// </summary>
        public override bool CanMove()
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose ||
                !BattleTutorialManager.Instance.CanMoveAllies())
            {
                return false;
            }

            if (!IsGrounded || actorAnimation.IsCasting() || actorAnimation.IsSwitchingAiming ||
                actorAnimation.IsAiming || !Status.CanMove() || IsHaritsuke)
            {
                return false;
            }

            if (GetCurrentAnimName() == UnitAnimName.Backstep && Skill.CanAction)
            {
                return true;
            }

            if (GetCurrentAnimName() == UnitAnimName.Step)
            {
                return false;
            }

            // ダメ目に、キャスト中じゃない場合は、ダメ
            if (!actorAnimation.IsCasting() && !IsCharging && !IsSkillCanCancel)
            {
                return false;
            }

            return GetCurrentAnimName() == UnitAnimName.Idle || GetCurrentAnimName() == UnitAnimName.Run;
        }

        /// <summary>
        /// Trait movement gate. It skips the tutorial check and the IsCasting block of CanMove, and
        /// always refuses during Step or Backstep. The final answer comes from Traits.CanMove.
        /// </summary>
        protected bool CanMoveTraits()
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose)
            {
                return false;
            }
            
            if (!IsGrounded || actorAnimation.IsSwitchingAiming ||
                actorAnimation.IsAiming || !Status.CanMove() || IsHaritsuke)
            {
                return false;
            }
            
            if (GetCurrentAnimName() == UnitAnimName.Step ||
                GetCurrentAnimName() == UnitAnimName.Backstep)
            {
                return false;
            }
            
            // ダメ目に、キャスト中じゃない場合は、ダメ
            if (!actorAnimation.IsCasting() && !IsCharging && !IsSkillCanCancel)
            {
                return false;
            }

            return Traits.CanMove();
        }
        
        /// <summary>
        /// Action gate. A cancelable Action allows a new skill. A cancelable JobAction allows it
        /// for a Thief, or for an Archer not switching aim. Otherwise only Idle, Run, Step, or a
        /// Backstep with Skill.CanAction allow it.
        /// </summary>
        public override bool CanAction()
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose ||
                !BattleTutorialManager.Instance.CanActionAllies())
            {
                return false;
            }

            // Grounding is refreshed from the position: y below 0.1 counts as grounded. An actor
            // whose flag was left false after landing can still act.
            if (!IsGrounded)
            {
                IsGrounded = transform.position.y < 0.1f;
            }

            if (!IsGrounded || actorAnimation.IsSwitchingAiming || actorAnimation.IsCasting() || !Status.CanAttack() || IsHaritsuke)
            {
                return false;
            }

            if (GetCurrentAnimName() == UnitAnimName.Action && IsSkillCanCancel)
            {
                return true;
            }
            
            if (GetCurrentAnimName() == UnitAnimName.JobAction && IsSkillCanCancel)
            {
                if (Status.Job == Job.Archer && !IsSwitchingAiming || Status.Job == Job.Thief)
                {
                    return true;
                }
            }

            return GetCurrentAnimName() == UnitAnimName.Idle || GetCurrentAnimName() == UnitAnimName.Run
                                                             || GetCurrentAnimName() == UnitAnimName.Step
                                                             || GetCurrentAnimName() == UnitAnimName.Backstep && Skill.CanAction;
        }

        /// <summary>
        /// Ult check. InUlt is not tested, so an ult can be added while another is running. The
        /// actor must not be in a damage reaction.
        /// </summary>
        public bool CanCastUlt()
        {
            // 死亡モーション中は、Die()が呼ばれるまでキャスト不可
            if (!BattleManager.Instance.InBattle || BattleManager.Instance.InLose ||
                !BattleTutorialManager.Instance.CanActionAllies())
            {
                return false;
            }

            if (!Status.CanAttack() || IsHaritsuke)
            {
                return false;
            }
            
            return !IsDamaging();
        }

        /// <summary>
        /// Thief dodge check. The skill must not be marked uncancelable in either the normal or
        /// branch sense, and the actor must be grounded, able to attack and not in a damage
        /// reaction.
        /// </summary>
        private bool CanDodge()
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose ||
                !BattleTutorialManager.Instance.CanActionAllies())
            {
                return false;
            }
            
            if (Skill.CancelImpossible || Skill.BranchCancelImpossible)
            {
                return false;
            }

            if (!IsGrounded || !Status.CanAttack() || IsHaritsuke)
            {
                return false;
            }

            return !IsDamaging();
        }

        /// <summary>
        /// Trait action gate. It has no grounding or tutorial check, and needs casting, charging or
        /// a cancelable skill before asking Traits.CanAction for the command.
        /// </summary>
        protected bool CanActionTraits(Command command)
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose)
            {
                return false;
            }
            
            if (actorAnimation.IsSwitchingAiming || !Status.CanAttack() || IsHaritsuke)
            {
                return false;
            }

            // ダメ目に、キャスト中じゃない場合は、ダメ
            if (!actorAnimation.IsCasting() && !IsCharging && !IsSkillCanCancel)
            {
                return false;
            }
            
            return Traits.CanAction(command);
        }

        /// <summary>
        /// Trait step gate. The flag tells Traits whether a forward step (true) or a backstep
        /// (false) is being asked for.
        /// </summary>
        protected bool CanStepTraits(bool isStep)
        {
            if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle || BattleManager.Instance.InLose)
            {
                return false;
            }

            if (!IsGrounded || actorAnimation.IsSwitchingAiming || actorAnimation.IsAiming ||
                !Status.CanAttack() || IsHaritsuke)
            {
                return false;
            }
            
            // ダメ目に、キャスト中じゃない場合は、ダメ
            if (!actorAnimation.IsCasting() && !IsCharging && !IsSkillCanCancel)
            {
                return false;
            }

            return Traits.CanStep(isStep);
        }

        /// <summary>
        /// Clears the buffer and waits seven Waits.Wait yields before reopening the buffer window.
        /// Action stops and restarts it after each Attack, so rapid attacks keep pushing the
        /// reopening back.
        /// </summary>
        protected IEnumerator WaitForAttackBuffering()
        {
            bufferCommand = Command.None;
            for (var i = 0; i < 7; i++)
            {
                yield return Waits.Wait;
            }

            canBufferingCommand = true;
        }

        // 必殺技発動
        protected IEnumerator ActionCoroutine(Skill skill)
        {
            // Unless aiming, starts the short window in which the first attack may turn toward the
            // held input. Thief job actions are left out.
            if (!IsAiming)
            {
                // チュートリアルのジョブ回避では、スキルチェンジない場合があるから、アライメント補正かけられてすれ違っても、フリップ動作入らない用にする
                if ((skill.ActionType != UnitAnimName.JobAction || skill.Job != Job.Thief))
                {
                    StartCoroutine(CheckFlipOnFirstAction());
                }
            }

            // Cast time starts from the root skill's value. Traits then reduce it, with the flag
            // saying whether the skill has both a cast animation and effect. CastBoost scales it
            // by its buff percent minus 100. Example: cast 60, trait reduction 10 gives 50; a
            // CastBoost of 50 adds about -30 after CeilToInt, giving about 20.
            CurrentCastTime = skill.Root.CastTime;

            // 詠唱があるとき
            if (0 < CurrentCastTime)
            {
                if (0 < skill.Root.CastAnimID && 0 < skill.Root.CastEffectID)
                {
                    CurrentCastTime -= Traits.GetCastTime(skill.Index, skill.Root.CastTime, true);
                }
                else
                {
                    CurrentCastTime -= Traits.GetCastTime(skill.Index, skill.Root.CastTime, false);
                }

                if (Status.HasStatusChange(StatusChanges.CastBoost) && 0 < skill.Root.CastAnimID && 0 < skill.Root.CastEffectID)
                {
                    CurrentCastTime += Mathf.CeilToInt(skill.Root.CastTime * (Status.GetBuffValue(StatusChanges.CastBoost) * 0.01f - 1));
                }

                // A positive result below 5 is raised to 5 and a negative one becomes 0. Example:
                // 3 becomes 5, -4 becomes 0. Short casts therefore always last at least five
                // waits.
                if (CurrentCastTime > 0 && CurrentCastTime < 5)
                {
                    CurrentCastTime = 5;
                }

                if (CurrentCastTime < 0)
                {
                    CurrentCastTime = 0;
                }
            }

            // Concentrate removes the cast only for skills with both a cast animation and a cast
            // effect. It applies even when the root cast time was zero.
            if (Status.HasStatusChange(StatusChanges.Concentrate) && 0 < skill.Root.CastAnimID && 0 < skill.Root.CastEffectID)
            {
                CurrentCastTime = 0;
            }
            
            // Skill and movement state switch to the action before the cast wait, so the actor is
            // already committed while casting.
            AnimationEventController.Action();
            
            Skill.Action();
            
            actorMovement.Action();

            if (0 < CurrentCastTime && 0 < skill.Root.CastAnimID && 0 < skill.Root.CastEffectID)
            {
                actorAnimation.Cast(skill.Root.CastAnimID, skill.Root.CastEffectID, skill.Root.UniqueCastEffectID);

                // Waits one Waits.Wait per unit of cast time. If an ult starts or the battle ends
                // during the wait, the cast is dropped and the buffer cleared, and ActionRPC is
                // never sent.
                for (var i = 0; i < CurrentCastTime; i++)
                {
                    yield return Waits.Wait;
                    if (BattleManager.Instance.InUlt || !BattleManager.Instance.InBattle)
                    {
                        bufferCommand = Command.None;
                        yield break;
                    }
                }
            }

            // Dying during the cast cancels the skill before its animation or RPC.
            if (!Status.IsAlive)
            {
                yield break;
            }
            
            actorAnimation.Action(skill);
            // Broadcasts the root skill ID together with the current ally and enemy focus view
            // IDs, so every client runs the same skill against the same targets.
            photonView.RPC("ActionRPC", PhotonTargets.All, skill.Root.ID, FocusingAllyViewID, FocusingEnemyViewID);
        }

        /// <summary>
        /// Only positive IDs are broadcast. Both the ID and the current cast time are sent as
        /// shorts, so they must fit in 16 bits.
        /// </summary>
        public override void PlayUniqueCastEffect(int uniqueCastEffectID)
        {
            if (0 < uniqueCastEffectID)
            {
                photonView.RPC("PlayUniqueCastEffectRPC", PhotonTargets.All, (short)uniqueCastEffectID, (short)CurrentCastTime);
            }
        }

        /// <summary>
        /// Replaces any unique cast effect already showing, registers the new one as alive, keeps
        /// it for castTime waits plus one, then removes it. If the effect manager returns null,
        /// nothing is tracked.
        /// </summary>
        [PunRPC]
        private IEnumerator PlayUniqueCastEffectRPC(short sCastEffectID, short castTime)
        {
            int uniqueCastEffectID = sCastEffectID;
            if (actorAnimation.UniqueCastEffect != null)
            {
                BattleEffectManager.Instance.RemoveAliveEffect(actorAnimation.UniqueCastEffect);
                Destroy(actorAnimation.UniqueCastEffect);
            }
            
            actorAnimation.UniqueCastEffect = BattleEffectManager.Instance.PlayUniqueCastEffect(uniqueCastEffectID, this);

            if (actorAnimation.UniqueCastEffect == null)
            {
                yield break;
            }
            
            BattleEffectManager.Instance.AddAliveEffect(actorAnimation.UniqueCastEffect);
            
            for (var i = 0; i < castTime; i++)
            {
                yield return Waits.Wait;
            }

            yield return Waits.Wait;
            if (actorAnimation.UniqueCastEffect != null)
            {
                BattleEffectManager.Instance.RemoveAliveEffect(actorAnimation.UniqueCastEffect);
                Destroy(actorAnimation.UniqueCastEffect);
            }
        }

        /// <summary>
        /// For FlipOnFirstAttackFrame iterations, a player-controlled actor on its first attack
        /// flips toward the held direction if it faces the other way. The check repeats each
        /// iteration, so the RPC can be sent on more than one pass.
        /// </summary>
        protected IEnumerator CheckFlipOnFirstAction()
        {
            for (var i = 0; i < BattleConfig.Instance.FlipOnFirstAttackFrame; i++)
            {
                if (!IsNPC && Skill.IsFirstAttack())
                {
                    if (IsFacingLeft() && InputtingDirection == Command.Right ||
                        !IsFacingLeft() && InputtingDirection == Command.Left)
                    {
                        photonView.RPC("FlipOnFirstAction", PhotonTargets.All);
                    }
                }
                yield return Waits.Wait;
            }
        }

        [PunRPC] 
        protected void FlipOnFirstAction()
        {
            AnimationEventController.FlipOnFirstAction();
        }
        
        /// <summary>
        /// Stops the string-started cast coroutine. Any cast wait in progress ends without
        /// ActionRPC.
        /// </summary>
        protected override void StopAction()
        {
            StopCoroutine("ActionCoroutine");
        }

        /// <summary>
        /// Only a player-controlled Archer sends its aim point, taken from the local target icon
        /// position.
        /// </summary>
        public override void SyncAimingPosition()
        {
            if (!IsNPC && Status.Job == Job.Archer)
            {
                photonView.RPC("SyncAimingPositionRPC", PhotonTargets.All, BattleUIController.Instance.GetTargetIconPos());
            }
        }

        [PunRPC] 
        private void SyncAimingPositionRPC(Vector2 position)
        {
            AimingPosition = position;
        }
        
        /// <summary>
        /// Returns the skill for a command, or null when it is unavailable. Attack and
        /// SpecialAttack use the combo-based ID from Skill.GetSkillID, and Silence blocks
        /// SpecialAttack. JobAction uses the job number plus JobSkillID, or the trap table for a
        /// Ranger. Only the innermost key is checked, so UserID and UnitID must already be in the
        /// outer tables.
        /// </summary>
        protected Skill GetSkill(Command command)
        {
            switch (command)
            {
                case Command.Attack:
                    var skillId = Skill.GetSkillID(command);
                    if (!BattleMasterDataManager.Instance.AllySkillDictionary[UserID][Status.UnitID].ContainsKey(skillId))
                    {
                        return null;
                    }

                    return BattleMasterDataManager.Instance.AllySkillDictionary[UserID][Status.UnitID][skillId];
                case Command.SpecialAttack:
                    if (Status.HasStatusAilment(StatusAilment.Silence))
                    {
                        return null;
                    }

                    skillId = Skill.GetSkillID(command);
                    if (!BattleMasterDataManager.Instance.AllySkillDictionary[UserID][Status.UnitID].ContainsKey(skillId))
                    {
                        return null;
                    }

                    return BattleMasterDataManager.Instance.AllySkillDictionary[UserID][Status.UnitID][skillId];
                case Command.JobAction:
                    // Example: if JobSkillID were 1000, a job with enum value 3 would look up
                    // skill 1003.
                    skillId = (int)Status.Job + BattleModulus.JobSkillID;
                    if (Status.Job == Job.Ranger)
                    {
                        if (!BattleMasterDataManager.Instance.RangerJobSkillDictionary.ContainsKey(Status.TrapID))
                        {
                            return null;
                        }

                        return BattleMasterDataManager.Instance.RangerJobSkillDictionary[Status.TrapID];
                    }
                    if (!BattleMasterDataManager.Instance.JobSkillDictionary.ContainsKey(skillId))
                    {
                        return null;
                    }

                    return BattleMasterDataManager.Instance.JobSkillDictionary[skillId];
                case Command.WeaponSkill:
                    skillId = (int) Status.WeaponSkillID;
                    if (!BattleMasterDataManager.Instance.WeaponSkillDictionary[UserID][Status.UnitID].ContainsKey(skillId))
                    {
                        return null;
                    }

                    return BattleMasterDataManager.Instance.WeaponSkillDictionary[UserID][Status.UnitID][skillId];
                default:
                    return null;
            }
        }

        /// <summary>
        /// Decides whether a hit lands on this ally and records the collider so it lands only once.
        /// SkillType selects the branch, and HitType, shared by all branches, picks who can be hit:
        /// 0 rejects ally attackers, 1 needs an ally attacker, 2 allows anyone, 3 needs this view
        /// to be the focused enemy, 4 the focused ally or the attacker itself when none is focused,
        /// 5 the attacker itself. HitType 6 exists only under SkillType 0.
        /// </summary>
        protected override bool CanHit(HitParams hitParams)
        {
            if (!base.CanHit(hitParams))
            {
                return false;
            }
            
            // On clients that do not own this actor, only SkillType 3 is evaluated. Every other
            // type is decided on the owner alone.
            if (!photonView.isMine && hitParams.Detail.SkillType != 3)
            {
                return false;
            }
            
            // A non-zero SkillType coming from an ult is forced to HitType 1 before the switch, so
            // it can only come from an ally attacker.
            if (hitParams.Detail.SkillType != 0 && hitParams.IsUltSkill)
            {
                hitParams.Detail.HitType = 1;
            }

            switch (hitParams.Detail.SkillType)
            {
                case 0:
                    // SkillType 0 while invincible, or while down against a hit that cannot hit
                    // downed units, never lands. For a Thief in its job skill, a hit that would
                    // otherwise pass the HitType filter becomes a dodge.
                    if (IsInvincible() || GetCurrentAnimName() == UnitAnimName.Down && !hitParams.Detail.IsDownAtk)
                    {
                        if (IsUsingThiefJobSkill && !isDodgeRecasted && Status.Job == Job.Thief)
                        {
                            // A collider already in eyy does not trigger a dodge again. It is also
                            // not added here, so only landed hits are recorded.
                            if (eyy.Contains(hitParams.ColliderID))
                            {
                                return false;
                            }
                            
                            switch (hitParams.Detail.HitType)
                            {
                                case 0:
                                    if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                                    {
                                        return false;
                                    }
                                    break;
                                case 1:
                                    if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                                    {
                                        return false;
                                    }
                                    break;
                                case 2:
                                    break;
                                case 3:
                                    if (photonView.viewID != hitParams.sc.FocusingEnemyViewID)
                                    {
                                        return false;
                                    }
                                    break;
                                case 4:
                                    if (hitParams.sc.FocusingAllyViewID == 0)
                                    {
                                        if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                        {
                                            return false;
                                        }
                                    }
                                    else if (hitParams.sc.FocusingAllyViewID != photonView.viewID)
                                    {
                                        return false;
                                    }
                                    break;
                                case 5:
                                    if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                    {
                                        return false;
                                    }
                                    break;
                                case 6:
                                    if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                                    {
                                        if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                        {
                                            return false;
                                        }
                                    }
                                    break;
                                default:
                                    return false;
                            }
                            
                            // A successful dodge plays the effect on all clients, blocks further
                            // dodges in this cast, applies HiddenRecast with 20 and 2, and
                            // notifies traits. The hit itself is still rejected.
                            photonView.RPC("PlaySuccessDodgeEffectRPC", PhotonTargets.All);
                            isDodgeRecasted = true;
                            Skill.HiddenRecast(20, 2);
                            Traits.SuccessDodge();
                        }

                        return false;
                    }

                    switch (hitParams.Detail.HitType)
                    {
                        case 0:
                            if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 1:
                            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 2:
                            break;
                        case 3:
                            if (photonView.viewID != hitParams.sc.FocusingEnemyViewID)
                            {
                                return false;
                            }
                            break;
                        case 4:
                            if (hitParams.sc.FocusingAllyViewID == 0)
                            {
                                if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                {
                                    return false;
                                }
                            }
                            else if (hitParams.sc.FocusingAllyViewID != photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        case 5:
                            if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        // HitType 6 allows enemy attackers freely, but from an ally attacker it
                        // hits only the attacker itself.
                        case 6:
                            if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                            {
                                if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                {
                                    return false;
                                }
                            }
                            break;
                        default:
                            return false;
                    }
                    break;
                case 1:
                case 3:
                    // SkillTypes 1 and 3 skip dead actors. They have no invincibility or down
                    // check, so they apply even during invincibility.
                    if (!Status.IsAlive)
                    {
                        return false;
                    }

                    switch (hitParams.Detail.HitType)
                    {
                        case 0:
                            if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 1:
                            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 2:
                            break;
                        case 3:
                            if (photonView.viewID != hitParams.sc.FocusingEnemyViewID)
                            {
                                return false;
                            }
                            break;
                        case 4:
                            if (hitParams.sc.FocusingAllyViewID == 0)
                            {
                                if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                {
                                    return false;
                                }
                            }
                            else if (hitParams.sc.FocusingAllyViewID != photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        case 5:
                            if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        default:
                            return false;
                    }
                    break;
                case 2:
                    if (!Status.IsAlive)
                    {
                        return false;
                    }
                    switch (hitParams.Detail.HitType)
                    {
                        case 0:
                            if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 1:
                            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 2:
                            break;
                        case 3:
                            if (photonView.viewID != hitParams.sc.FocusingEnemyViewID)
                            {
                                return false;
                            }
                            break;
                        case 4:
                            if (hitParams.sc.FocusingAllyViewID == 0)
                            {
                                if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                {
                                    return false;
                                }
                            }
                            else if (hitParams.sc.FocusingAllyViewID != photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        case 5:
                            if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        default:
                            return false;
                    }
                    break;
                case 4:
                    // SkillType 4 is evaluated only on the owner and is refused while the
                    // animation controller reports a warp.
                    if (!photonView.isMine || AnimationEventController.IsWarping())
                    {
                        return false;
                    }
                    switch (hitParams.Detail.HitType)
                    {
                        case 0:
                            if (hitParams.SkillParams.Attacker.Status.ActorType == ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 1:
                            if (hitParams.SkillParams.Attacker.Status.ActorType != ActorType.Ally)
                            {
                                return false;
                            }
                            break;
                        case 2:
                            break;
                        case 3:
                            if (photonView.viewID != hitParams.sc.FocusingEnemyViewID)
                            {
                                return false;
                            }
                            break;
                        case 4:
                            if (hitParams.sc.FocusingAllyViewID == 0)
                            {
                                if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                                {
                                    return false;
                                }
                            }
                            else if (hitParams.sc.FocusingAllyViewID != photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        case 5:
                            if (photonView.viewID != hitParams.SkillParams.Attacker.photonView.viewID)
                            {
                                return false;
                            }
                            break;
                        default:
                            return false;
                    }
                    break;
                default:
                    return false;
            }          

            // SkillType 3 is never checked against eyy, and SkillType 4 is never added to it. Type
            // 3 can therefore hit the same collider repeatedly, and type 4 never blocks later hits
            // from that collider.
            if (hitParams.Detail.SkillType != 3 && eyy.Contains(hitParams.ColliderID))
            {
                return false;
            }            

            if (hitParams.Detail.SkillType != 4)
            {
                eyy.Add(hitParams.ColliderID);
            }

            return true;
        }

        /// <summary>
        /// The merged int is split into a skill ID and a detail index, which select one detail of
        /// an enemy skill. Only enemy skills are looked up.
        /// </summary>
        protected override BattleSkillDetail GetDetail(int mergedParams, int attackerViewID)
        {
            var p = BattleTools.SeparateParams(mergedParams);
            var skillId = p[0];
            var detailIndex = p[1];
            return BattleMasterDataManager.Instance.EnemySkillDictionary[skillId].Details[detailIndex];
        }

        /// <summary>
        /// Runs on every client at death. The owner adds hate to all targets, branch state is
        /// reset, and the actor is moved to layer 13 behind the disappear effect. The death counter
        /// and PlayerDead run only once per view ID, guarded by the manager's death-view record.
        /// </summary>
        [PunRPC]
        protected override void DieRPC()
        {
            base.DieRPC();

            if (photonView.isMine)
            {
                BattleSyncDataManager.Instance.AddHateAll();
            }

            BranchID = 0;
            ResetBrancFireballObj();
            AnimationEventController.InitArbitraryBranchAnimation(0);
            
            gameObject.layer = 13;
            BattleEffectManager.Instance.PlayDisappearAllyEffect(ModelTransform.position);

            if (!BattleManager.Instance.GetUnitDeathViewid(photonView.viewID))
            {
                // Increments the death count of this actor's player number: a count of 2 becomes
                // 3.
                BattleManager.Instance.SetUnitDeathCount(BattleSyncDataManager.Instance.PlayerNumbers[photonView.viewID],
                    BattleManager.Instance.GetUnitDeathCount(BattleSyncDataManager.Instance.PlayerNumbers[photonView.viewID]) + 1);

                BattleManager.Instance.AllyDeath();

                if (!BattleManager.Instance.IsReconnecting)
                {
                    // PlayerDead is raised by the local player's own actor. The master client also
                    // raises it for a disconnected user whose player name is not "NPC". The name
                    // index is the player number minus one.
                    if (BattleManager.Instance.MyActor == this ||
                        PhotonNetwork.isMasterClient && BattleManager.Instance.DisconnectUser.Contains(UserID) &&
                        BattleSyncDataManager.Instance.GetPlayerName(BattleSyncDataManager.Instance
                                .PlayerNumbers[photonView.viewID] - 1) != "NPC")
                    {
                        BattleManager.Instance.PlayerDead(photonView.viewID);
                    }
                }
                BattleManager.Instance.SetUnitDeathViewid(photonView.viewID);
            }

            // Stays invincible until ReviveRPC and Status.Revive restore it.
            isInvincible = true;
        }

        public void ChangePlayerRecastAll()
        {
            Skill.RecastAll();
        }

        /// <summary>
        /// A normal revive plays the life-decrease sound and a continue does not. Restarting
        /// WaitRevive by name means only one revive timer runs at a time.
        /// </summary>
        public override void Revive(bool isContinue = false)
        {
            if (!isContinue)
            {
                CriSoundManager.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.LifeDecrease);
            }
            StopCoroutine("WaitRevive");
            StartCoroutine("WaitRevive", isContinue);
        }

        /// <summary>
        /// Puts the actor into the dead state and keeps it invincible. The owner, or the master
        /// client for a disconnected non-NPC user, broadcasts the matching revive effect. After 90
        /// waits for a continue or 450 otherwise, with ult time not counted, the same client
        /// broadcasts ReviveRPC and resets recasts.
        /// </summary>
        private IEnumerator WaitRevive(bool isContinue)
        {
            isInvincible = true;
            isRevive = true;

            Status.Die();
            if (photonView.isMine ||
                PhotonNetwork.isMasterClient && BattleManager.Instance.DisconnectUser.Contains(UserID) &&
                BattleSyncDataManager.Instance.GetPlayerName(BattleSyncDataManager.Instance
                        .PlayerNumbers[photonView.viewID] - 1) != "NPC")
            {
                if (!isContinue)
                {
                    photonView.RPC("PlayReviveEffectRPC", PhotonTargets.All);
                }
                else
                {
                    photonView.RPC("PlayReviveContinueEffectRPC", PhotonTargets.All);
                }
            }

            // 戦闘終了時でも戦闘終了したかどうかで無敵演出が終了するか決まっているため残しておく
            float continueTime = isContinue ? 90 : 450;
            // The inner loop pauses the countdown for the whole length of any ult, so revive
            // timing is measured only in normal play.
            for (var i = 0; i < continueTime; i++)
            {
                yield return Waits.Wait;
                while (BattleManager.Instance.InUlt)
                {
                    yield return Waits.Wait;
                }
            }

            if (photonView.isMine ||
                PhotonNetwork.isMasterClient && BattleManager.Instance.DisconnectUser.Contains(UserID) &&
                BattleSyncDataManager.Instance.GetPlayerName(BattleSyncDataManager.Instance
                        .PlayerNumbers[photonView.viewID] - 1) != "NPC")
            {
                photonView.RPC("ReviveRPC", PhotonTargets.All);
                actorAnimation.Revive();
                Skill.RecastAll();
            }

            // isRevive is cleared on every client that ran the timer, even those that sent no
            // ReviveRPC.
            isRevive = false;
        }

        [PunRPC]
        protected void PlayReviveEffectRPC()
        {
            BattleEffectManager.Instance.PlayReviveEffect(this);
        }

        [PunRPC]
        protected void PlayReviveContinueEffectRPC()
        {
            BattleEffectManager.Instance.PlayReviveContinueEffect(this);
        }
        
        [PunRPC]
        protected void ReviveRPC()
        {
            // Status is revived and the colour reset on every client, so the actor looks the same
            // everywhere.
            Status.Revive();
            Effects.ResetColor();
        }

        protected override void OnCollisionEnter2D(Collision2D col)
        {
            base.OnCollisionEnter2D(col);
        }

        protected override void OnCollisionExit2D(Collision2D col)
        {
            base.OnCollisionExit2D(col);
        }

        /// <summary>
        /// Turns a collider contact into HitParams and passes it to Hit. It returns early when the
        /// collider's root has no SkillColliderParams, lacks SkillParams or an attacker, or has no
        /// detail for this collider.
        /// </summary>
        public override void HitCheck(Collider2D col, int partsID)
        {
            var sc = col.transform.root.GetComponent<SkillColliderParams>();
            if (sc == null || sc.SkillParams == null || sc.SkillParams.Attacker == null)
            {
                return;
            }

            var detail = sc.SkillParams.GetSkillDetail(col);
            if (detail == null)
            {
                return;
            }
            
            // ColliderID is the collider's instance ID, which CanHit uses to reject repeat hits.
            // IsFireball is true when the root carries a FireballMovement.
            var hitParams = new HitParams
            {
                sc = sc,
                SkillParams = sc.SkillParams,
                Detail = detail, 
                ColliderID = col.GetInstanceID(), 
                Collider2D = col, 
                PartsID = partsID,
                SkillCenterPosition = col.transform.position.x,
                IsFireball = sc.gameObject.GetComponent<FireballMovement>() != null,
                IsUltSkill = sc.IsUltSkill,
                HitNum = sc.HitNum
            };
            Hit(hitParams);
        }
        
        /// <summary>
        /// Living actors gain the fixed orb charge and broadcast the new total. During an ult,
        /// actors already listed in UltManager gain nothing.
        /// </summary>
        public void GetOrb()
        {
            if (Status.IsAlive)
            {
                if (BattleManager.Instance.InUlt)
                {
                    if (!UltManager.Instance.GetInlistViewID(photonView.viewID))
                    {
                        CurrentUltCharge += BattleModulus.OrbUltChargeAmount;
                        photonView.RPC("GetOrbRPC", PhotonTargets.All, CurrentUltCharge);
                    }
                }
                else
                {
                    CurrentUltCharge += BattleModulus.OrbUltChargeAmount;
                    photonView.RPC("GetOrbRPC", PhotonTargets.All, CurrentUltCharge);
                }
            }
        }

        public void ReduceUlt()
        {
        }
        
        /// <summary>
        /// The slider shows charge as a percent of UltRecastTime: 30 of 60 shows 50. The clamp to
        /// UltRecastTime comes after the slider update, so the slider can read above 100 once.
        /// </summary>
        [PunRPC]
        private void GetOrbRPC(int currentUltCharge)
        {
            CurrentUltCharge = currentUltCharge;
            BattleUIController.Instance.SetUltSliderValue(photonView.viewID, (int) ((float) CurrentUltCharge / UltRecastTime * 100));
            if (CurrentUltCharge >= UltRecastTime)
            {
                CurrentUltCharge = UltRecastTime;
            }
        }

        /// <summary>
        /// The charge is sent as a short, so it must fit in 16 bits. Each client adds it to its own
        /// current value.
        /// </summary>
        public void ChargeUlt(int ultCharge)
        {
            photonView.RPC("ChargeUltRPC", PhotonTargets.All, (short)ultCharge);
        }

        [PunRPC]
        private void ChargeUltRPC(short ultCharge)
        {
            CurrentUltCharge += ultCharge;
            BattleUIController.Instance.SetUltSliderValue(photonView.viewID, (int) ((float) CurrentUltCharge / UltRecastTime * 100));
        }

        /// <summary>
        /// Sends an absolute charge to one player only, for example to bring a single client back
        /// in line. It does nothing once the battle has ended.
        /// </summary>
        public void SetChargeUlt(int ultCharge, PhotonPlayer player)
        {
            if (!BattleManager.Instance.IsBattleEnd)
            {
                photonView.RPC("SetChargeUltRPC", player, ultCharge);
            }
        }
        
        [PunRPC]
        private void SetChargeUltRPC(int ultCharge)
        {
            CurrentUltCharge = ultCharge;
            BattleUIController.Instance.SetUltSliderValue(photonView.viewID, (int) ((float) CurrentUltCharge / UltRecastTime * 100));
        }

        /// <summary>
        /// Records a broken part by wave and boss name. Missing wave or boss entries are created on
        /// first use, and a part ID already listed is ignored, so each list holds distinct IDs.
        /// </summary>
        public void SetPartsBreakData(short wave, string bossName, int partsId)
        {
            if (!partsBreakData.ContainsKey(wave))
            {
                var dic = new Dictionary<string, List<int>>();
                var list = new List<int>();
                list.Add(partsId);
                dic.Add(bossName, list);
                partsBreakData.Add(wave, dic);
            }
            else
            {
                if (!partsBreakData[wave].ContainsKey(bossName))
                {
                    var list = new List<int>();
                    list.Add(partsId);
                    partsBreakData[wave].Add(bossName, list);
                }
                else
                {
                    if (!partsBreakData[wave][bossName].Contains(partsId))
                    {
                        partsBreakData[wave][bossName].Add(partsId);
                    }
                }
            }
        }

        /// <summary>
        /// For quest type 3 and above, the count is added to this actor only and the new total is
        /// sent buffered to everyone. For lower types, num is added locally to every non-null ally
        /// actor with no RPC.
        /// </summary>
        public void GetGreenEngram(int num)
        {
            if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType >= 3)
            {
                GreenEngramNum += num;
                photonView.RPC("GetGreenEngramRPC", PhotonTargets.AllBuffered, GreenEngramNum);
            }
            else
            {
                var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (var actor in actorList)
                {
                    if (actor == null)
                    {
                        continue;
                    }

                    ((AllyActor)actor).GreenEngramNum += num;
                }
            }
        }
        public void GetBlueEngram(int num)
        {
            if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType >= 3)
            {
                BlueEngramNum += num;
                photonView.RPC("GetBlueEngramRPC", PhotonTargets.AllBuffered, BlueEngramNum);
            }
            else
            {
                var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (var actor in actorList)
                {
                    if (actor == null)
                    {
                        continue;
                    }

                    ((AllyActor)actor).BlueEngramNum += num;
                }
            }
        }
        public void GetGoldEngram(int num)
        {
            if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType >= 3)
            {
                GoldEngramNum += num;
                photonView.RPC("GetGoldEngramRPC", PhotonTargets.AllBuffered, GoldEngramNum);
            }
            else
            {
                var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (var actor in actorList)
                {
                    if (actor == null)
                    {
                        continue;
                    }

                    ((AllyActor)actor).GoldEngramNum += num;
                }
            }
        }
        
        /// <summary>
        /// Unlike the engram methods, quest type 3 and above sends the increment itself through a
        /// buffered RPC, and each client adds it in GetSoulCrystalRPC.
        /// </summary>
        public void GetSoulCrystal(int num)
        {
            if (PhotonSingleton<BattleManager>.Instance.CurrentQuestData.questType >= 3)
            {
                photonView.RPC("GetSoulCrystalRPC", PhotonTargets.AllBuffered, num);
            }
            else
            {
                var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
                foreach (var actor in actorList)
                {
                    if (actor == null)
                    {
                        continue;
                    }

                    ((AllyActor)actor).GetSoulCrystalNum += num;
                }
            }
        }

        /// <summary>
        /// Sets the count to the received value, then raises it to the largest count held by any
        /// ally actor. Example: receiving 4 while another ally holds 6 leaves 6.
        /// </summary>
        [PunRPC]
        public void GetGreenEngramRPC(int num)
        {
            GreenEngramNum = num;
            var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (var actor in actorList)
            {
                if (actor == null)
                {
                    continue;
                }
                
                if (GreenEngramNum < ((AllyActor)actor).GreenEngramNum)
                {
                    GreenEngramNum = ((AllyActor)actor).GreenEngramNum;
                }
            }
        }
        [PunRPC]
        public void GetBlueEngramRPC(int num)
        {
            BlueEngramNum = num;
            var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (var actor in actorList)
            {
                if (actor == null)
                {
                    continue;
                }
                
                if (BlueEngramNum < ((AllyActor)actor).BlueEngramNum)
                {
                    BlueEngramNum = ((AllyActor)actor).BlueEngramNum;
                }
            }
        }
        [PunRPC]
        public void GetGoldEngramRPC(int num)
        {
            GoldEngramNum = num;
            var actorList = PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors();
            foreach (var actor in actorList)
            {
                if (actor == null)
                {
                    continue;
                }
                
                if (GoldEngramNum < ((AllyActor)actor).GoldEngramNum)
                {
                    GoldEngramNum = ((AllyActor)actor).GoldEngramNum;
                }
            }
        }
        
        // 自分以外の各プレイヤーが獲得したエングラム数を集計して、自分のエングラム数を書き換える
        public void MatchOtherPlayerEngramNum()
        {
            // Called locally, not as an RPC. Starting each count from 0 leaves it at the largest
            // count found among the ally actors.
            GetGreenEngramRPC(0);
            GetBlueEngramRPC(0);
            GetGoldEngramRPC(0);
        }

        [PunRPC]
        public void GetSoulCrystalRPC(int num)
        {
            // Adds rather than sets, so each buffered RPC counts once per client, including on
            // replay for late joiners.
            GetSoulCrystalNum += num;
        }
        
        
        /// <summary>
        /// Does nothing after a loss. It plays the gauge-full voice once per fill outside an ult
        /// when UltRecastTime is positive. In the Battle 1 Move step it hands control to the
        /// tutorial once the nearest enemy is closer than 2 units.
        /// </summary>
        protected override void Update()
        {
            if (BattleManager.Instance.InLose)
            {
                return;
            }
            
            if (BattleManager.Instance.InBattle && !BattleManager.Instance.InUlt && 0 < UltRecastTime &&
                UltRecastTime <= CurrentUltCharge && !isVoicedUltGaugeMax)
            {
                isVoicedUltGaugeMax = true;
                // 奥義ゲージマックスボイス
                CriSoundManager.Instance.PlayBattleVoice(photonView.viewID, Status.UnitID,  CriSoundModel.BattleVoice.UltGaugeMax);
            }

            if (BattleTutorialManager.Instance.IsTutorialBattle1() &&
                BattleTutorialManager.Instance.Battle1State == BattleTutorialManager.TutorialBattle1State.Move)
            {
                var actor = BattleSyncDataManager.Instance.GetEnemyActorNearest(transform.position.x);
                if (actor == null)
                {
                    return;
                }

                var distance = Mathf.Abs(actor.transform.position.x - transform.position.x);
                if (distance < 2f)
                {
                    // Input is disabled and the tutorial progress call is queued on the adventure
                    // controller before Idle. The actor stops and waits for the tutorial to
                    // continue.
                    BattleTutorialManager.Instance.DisableAnyControlls();
                    AdventureController.Instance.ctrlData.isTutoWait = false;
                    AdventureController.Instance.ctrlData.PlayAction =
                        BattleTutorialManager.Instance.ProgressTutorialBattle1;
                    Idle();
                    return;
                }
                
            }
        }

        /// <summary>
        /// Works only in tutorial battle 3. It starts an automatic run toward the nearest enemy.
        /// </summary>
        public void ApproachJobSkillRange()
        {
            if (!BattleTutorialManager.Instance.IsTutorialBattle3())
            {
                return;
            }
            
            StartCoroutine(ApproachJobSkillRangeCoroutine());
        }
        
        /// <summary>
        /// Faces and runs toward the nearest enemy until it is within 2.5 units on x. It then idles
        /// for 0.1 seconds before starting the job-skill tutorial. The target must exist, because
        /// it is read without a null check.
        /// </summary>
        private IEnumerator ApproachJobSkillRangeCoroutine()
        {
            var target = BattleSyncDataManager.Instance.GetEnemyActorNearest(transform.position.x);
            var distance = Mathf.Abs(target.transform.position.x - transform.position.x);
            var isRunLeft = target.transform.position.x < transform.position.x;
            if (isRunLeft)
            {
                FaceLeft();
            }
            else
            {
                FaceRight();
            }

            while (2.5f < distance)
            {
                actorMovement.RunBegin(isRunLeft);
                actorAnimation.Run();
                yield return Waits.Wait;
                distance = Mathf.Abs(target.transform.position.x - transform.position.x);
            }

            Idle();
            yield return new WaitForSeconds(0.1f);
            
            BattleTutorialManager.Instance.Battle3JobSkill();
        }

        public void TutorialBattle3Retreat()
        {
            if (!BattleTutorialManager.Instance.IsTutorialBattle3())
            {
                return;
            }
            
            StartCoroutine(TutorialBattle3RetreatCoroutine());
        }
        
        private IEnumerator TutorialBattle3RetreatCoroutine()
        {
            var target = BattleSyncDataManager.Instance.GetEnemyActorNearest(transform.position.x);
            // The goal is 11 units on this actor's side of the target. Example: target at 5, actor
            // at 2 gives destination 11 and goal -6, a distance of 8, so the actor runs left.
            var destination = transform.position.x <= target.transform.position.x ? 11 : -11;
            var distance = Mathf.Abs(target.transform.position.x - destination - transform.position.x);
            var isRunLeft = target.transform.position.x - destination < transform.position.x;
            if (isRunLeft)
            {
                FaceLeft();
            }
            else
            {
                FaceRight();
            }

            // Runs until within 1 unit of the goal or until hitting a wall, then idles and turns
            // to face the target.
            while (1f < distance)
            {
                actorMovement.RunBeginTutorial(isRunLeft);
                actorAnimation.Run();
                yield return Waits.Wait;
                distance = Mathf.Abs(target.transform.position.x - destination - transform.position.x);

                if (IsWalled)
                {
                    break;
                }
            }

            Idle();
            
            if (transform.position.x <= target.transform.position.x)
            {
                FaceRight();
            }
            else
            {
                FaceLeft();
            }
        }

        /// <summary>
        /// In training mode with the full-gauge option, the charge is held at UltRecastTime and the
        /// slider at 100 each fixed step. Actors already listed in UltManager are skipped.
        /// </summary>
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!BattleManager.Instance.IsTrainingMode)
            {
                return;
            }

            if (TrainingManager.Instance.FullUltGauge)
            {
                if (UltManager.Instance.GetInlistViewID(photonView.viewID))
                {
                    return;
                }
                
                CurrentUltCharge = UltRecastTime;
                BattleUIController.Instance.SetUltSliderValue(photonView.viewID, 100);
            }
        }

        /// <summary>
        /// Training mode only. It applies the training status settings and drops invincibility.
        /// When EnableRecast is false, it also clears all recasts and weapon-skill uses and
        /// refreshes the local player's weapon counter if a weapon skill is equipped.
        /// </summary>
        public override void ReflectTrainingSettings()
        {
            if (!BattleManager.Instance.IsTrainingMode)
            {
                return;
            }
            
            Status.ReflectTrainingSettings();
            isInvincible = false;

            if (!TrainingManager.Instance.EnableRecast)
            {
                Skill.RecastAll();
                Status.ResetUsedWeaponSkillNum();
                if (this == BattleManager.Instance.MyActor && Status.WeaponSkillID != 0)
                {
                    BattleUIController.Instance.SetWeaponCount(Status.CanWeaponSkillNum);
                }
            }
        }

        [PunRPC]
        private void PlaySuccessDodgeEffectRPC()
        {
            // Plays the dodge effect with argument 3 on this actor.
            BattleEffectManager.Instance.PlayDodgeEffect(this, 3);
        }

        // 自分が付与したデバフを管理、同時にすでに付与されているか確認　AIF417
        public void AddMyDebuff(StatusAilment statusAilment)
        {
            // The local check avoids sending a duplicate. The buffered RPC checks again on each
            // client so the list never holds the same ailment twice.
            if (!MyDebuffs.Contains(statusAilment))
            {
                photonView.RPC("AddMyDebuffRPC", PhotonTargets.AllBuffered, (short)statusAilment);
            }
        }

        [PunRPC] 
        private void AddMyDebuffRPC(short sa)
        {
            StatusAilment statusAilment = (StatusAilment)sa;
            if (!MyDebuffs.Contains(statusAilment))
            {
                MyDebuffs.Add(statusAilment);
            }
        }

        // 他人が付与したデバフを管理、同時にすでに付与されているか確認　AIF418
        public void AddBossDebuff(StatusAilment statusAilment)
        {
            // Same pattern as AddMyDebuff, but for ailments applied by others, kept in
            // BossDebuffs.
            if (!BossDebuffs.Contains(statusAilment))
            {
                photonView.RPC("AddBossDebuffRPC", PhotonTargets.AllBuffered,(short)statusAilment);
            }
        }
        
        [PunRPC] 
        private void AddBossDebuffRPC(short sa)
        {
            StatusAilment statusAilment = (StatusAilment)sa;
            if (!BossDebuffs.Contains(statusAilment))
            {
                BossDebuffs.Add(statusAilment);
            }
        }
    }
}
