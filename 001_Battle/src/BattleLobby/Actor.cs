/*
 * Represents one networked lobby character. It wires its status, movement, animation and
 * synchronizer components together and gates movement, steps and actions on the current animation
 * state. It replicates model changes, facing and rotation to other clients through Photon RPCs. It
 * also swaps weapon models under the character's model transform and adds or removes an
 * element-tinted aura on them. Subclasses fill in the empty virtual RPC handlers; the state they
 * share lives in the public flags and in ModelTransform, which most model operations require to be
 * non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BattleLobby
{
    
    /// <summary>
    /// The PhotonView is required because every replicated change below goes through
    /// photonView.RPC.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class Actor : Photon.MonoBehaviour
    {
        /// <summary>
        /// Filled in Awake from the same GameObject; the other component references must also be
        /// present there, since Awake calls SetActor on each without a null check.
        /// </summary>
        public ActorStatus Status;

        protected ActorMovement actorMovement;
        protected ActorAnimation actorAnimation;
        protected ActorSynchronizer actorSynchronizer;

        /// <summary>
        /// Scale factor for the model: ModelRotationRPC writes it into the x and y of the model's
        /// localScale, and UpdateWeapon divides weapon part scales by it.
        /// </summary>
        public float UnitSize = 1f;

        protected IList<int> hitColliderIDs = new List<int>();

        public IList<int> GroundBoundAttackerIDs = new List<int>();
        public IList<int> SpinAttackerIDs = new List<int>();
        public IList<int> CrucifyAttackerIDs = new List<int>();
        public IList<int> SwordmanSkillAttackerIDs = new List<int>();

        public BattleLobbyUnitShadowController shadowController;
        public UIAssetLoadController assetLoader;
        public BattleLobbyUserCircleController userCircleController;

        /// <summary>
        /// Holds the ID of the weapon currently installed by UpdateWeapon, with 0 meaning the
        /// default weapons are active.
        /// </summary>
        public int nowWeapon = 1;
        public bool IsOperation;
        private bool isInvincible;
        public bool IsInit = false;
        public LobbyString lobbyStr = new LobbyString();

        public bool IsBuilding = false;

        public UnitBundle MyUnitBundle { get; protected set; }

        public WeaponBundle MyWeaponBundle { get; private set; }

        public bool IsGrounded { get; protected set; }

        public bool IsWalled { get; protected set; }

        public bool IsHitstopping { get; protected set; }

        public bool IsCrucifying { get; protected set; }

        // ボタンホールド中か
        public bool IsHoldingButton { get; protected set; }

        public bool IsHolding { get; protected set; }
        // サークル完成してるか
        public bool IsCompleteHold { get; protected set; }

        /// <summary>
        /// Set by ReserveCommand and cleared back to Command.None about five physics steps later.
        /// </summary>
        private Command reservedCommand;

        public List<Transform> sub_weapons = new List<Transform>();//オーラを適用させるサブ武器
        public List<Transform> main_weapons = new List<Transform>();//オーラを適用させるメイン武器
        public GameObject DefMainWeapon;
        public GameObject DefSubWeapon;
        /// <summary>
        /// Aura thresholds used by UpdateWeapon: both the awakening level and the weapon's
        /// master-data rarity must reach these values.
        /// </summary>
        public int awakeningMax = 4;
        public int weaponRarityLimit = 4;
        /// <summary>
        /// Cleared on every exit path of UpdateWeapon, including the early exits.
        /// </summary>
        public bool isChangeWeapon;

        public int GravityStack { get; protected set; }
        /// <summary>
        /// Root of the instantiated character model; weapons and auras are found and attached by
        /// child name beneath it.
        /// </summary>
        public Transform ModelTransform { get; protected set; }

        public bool updateFlag = true;

        public int instance_owner_id;

        /// <summary>
        /// Set true as soon as SetWeaponAura starts, before its asset has loaded, and false by
        /// removeWeaponAura or when the model is gone after loading.
        /// </summary>
        public bool isAura; 

        public bool isChangeSkin;

        /// <summary>
        /// Source of facing state; IsFacingLeft reads it directly, so it must be assigned before
        /// movement commands run.
        /// </summary>
        public AnimationEventController AnimationEventController { get; protected set; }

        /// <summary>
        /// Each component receives this actor before anything else touches it, and the z position
        /// is then taken from the lobby's slot table. The slot index comes from GetMyPosZ, given
        /// the current y.
        /// </summary>
        protected virtual void Awake()
        {
            Status = GetComponent<ActorStatus>();
            actorMovement = GetComponent<ActorMovement>();
            actorAnimation = GetComponent<ActorAnimation>();
            actorSynchronizer = GetComponent<ActorSynchronizer>();
            assetLoader = GetComponent<UIAssetLoadController>();

            Status.SetActor(this);
            actorAnimation.SetActor(this);
            actorMovement.SetActor(this);
            actorSynchronizer.SetActor(this);

            //Vector3.zが初期値とかぶっているので修正
            int index = Singleton<BattleLobbyDataManager>.Instance.GetMyPosZ(this.transform.position.y, this);
            // Only z is replaced; x and y keep their spawned values.
            this.transform.position = new Vector3(this.transform.position.x,this.transform.position.y, PhotonSingleton<BattleLobbyManager>.Instance.unitPosition[index].z);

        }

        #region Change Model

        /// <summary>
        /// AllViaServer makes every client, the sender included, run InstanceModelRPC in the order
        /// the server relays it.
        /// </summary>
        public void BuildUnit(int unitID, int num, int userUnit, int skinID=0)
        {
            this.photonView.RPC("InstanceModelRPC", PhotonTargets.AllViaServer, unitID, num, userUnit, skinID);
        }

        public void SetInit(int unitID, int num)
        {
            Status.SetParams(unitID,num);
        }

        public void SetAnimationInit()
        {
            actorAnimation.SetAnimation();
            // Forced, so the idle pose is applied even if the animation state still reads Action.
            Idle(true);
        }


        public void UpdateParams(int num)
        {
            Status.UpdateParams(num);
        }
        #endregion

        #region Synchronization

        // ModelのRPCが全部実行されるタイミングを受けて実行
        [PunRPC]
        protected virtual void InstanceModelRPC(int unitID, int num, int userUnit, int skinID, PhotonMessageInfo mi) { }

        [PunRPC]
        protected virtual void InstanceEndRPC() { }

        public void DeleteUI()
        {
            // PhotonTargets.All runs the handler locally at once and on the other clients when the
            // message arrives.
            photonView.RPC("DeleteUIRPC", PhotonTargets.All);
        }

        public void UpdateUI(int userUnit)
        {
            photonView.RPC("UpdateUIRPC", PhotonTargets.All, userUnit);
        }

        public void UpdateUnitModel(int unitID, int userUnit, int skinID=0)
        {
            this.photonView.RPC("UpdateUnitModelRPC", PhotonTargets.All,unitID, userUnit, skinID);
        }

        [PunRPC]
        protected virtual void DeleteUIRPC() { }

        [PunRPC]
        protected virtual void UpdateUIRPC(int userUnit, PhotonMessageInfo mi) { }

        [PunRPC]
        protected virtual void UpdateUnitModelRPC(int unitID, int userUnit, int skinID, PhotonMessageInfo mi) { }

        #endregion

        #region Abstract method
        protected virtual void StartUpAI() { }
        #endregion

        #region Movement

        /// <summary>
        /// Without forceMode, an ongoing Action animation is left alone; callers that must
        /// interrupt an action pass true.
        /// </summary>
        public void Idle(bool forceMode = false)
        {
            if (!forceMode && this.GetAnimType() == UnitAnimName.Action)
            {
                return;
            }

            actorMovement.Idle();
            actorAnimation.Idle();
        }

        public void Run(Command command)
        {
            // Only the eight direction commands are accepted; anything else is ignored without
            // changing state.
            if (command != Command.Left && command != Command.Right && command != Command.Up && command != Command.Down && command != Command.UpLeft  && command != Command.UpRight && command != Command.DownLeft && command != Command.DownRight)
            {
                return;
            }

            if (!CanMove())
            {
                return;
            }

            // Example: UpLeft gives isLeft, isLateral and isUp all true; Right gives all three
            // false; Down gives only isLateral true. isLateral is true for any command with a
            // vertical component.
            bool isLeft = command == Command.Left || command == Command.UpLeft || command == Command.DownLeft;
            bool isLateral = command == Command.Up || command == Command.Down || command == Command.UpLeft || command == Command.UpRight || command == Command.DownLeft || command == Command.DownRight;
            bool isUp = command == Command.Up || command == Command.UpLeft || command == Command.UpRight;

            // The facing flip is sent before movement begins, so the run starts in the new
            // direction.
            if (this.IsFacingLeft() != isLeft)
            {
                Flip();
            }

            actorMovement.RunBegin(isLeft, isUp, isLateral);
            actorAnimation.Run();

            if (ModelTransform != null)
            {
                // Broadcasts the owner's current rotation and z scale so that remote copies of the
                // model match it.
                ModelRotation(ModelTransform.localRotation.y, ModelTransform.localScale.z);
            }
        }

        public void Step(Command command)
        {
            // A backstep in progress is never interrupted by a new step.
            if (this.GetAnimType() == UnitAnimName.Backstep)
            {
                return;
            }

            if (!CanStep(command))
            {
                // Not forced, so a failed step during an Action animation keeps that action
                // running.
                Idle();
                return;
            }

            bool isStepLeft = command == Command.Left || command == Command.UpLeft || command == Command.DownLeft;
            // A step against the facing direction while an Action is playing becomes a backstep
            // without turning around; otherwise the character flips first and then steps.
            if (isStepLeft != this.IsFacingLeft())
            {
                if (this.GetAnimType() == UnitAnimName.Action)
                {
                    actorMovement.Backstep();
                    actorAnimation.Backstep();
                    return;
                }

                Flip();
            }
            
            actorMovement.Step();
            actorAnimation.Step();
            if (ModelTransform != null)
            {
                ModelRotation(ModelTransform.localRotation.y, ModelTransform.localScale.z);
            }
        }

        public Command GetReservedCommand()
        {
            return reservedCommand;
        }

        /// <summary>
        /// Remembers a command for five WaitForFixedUpdate yields, then resets it to Command.None,
        /// so GetReservedCommand reports it only within that short window.
        /// </summary>
        private IEnumerator ReserveCommand(Command reserveCommand)
        {
            reservedCommand = reserveCommand;

            for (int i = 0; i < 5; i++)
			{
				yield return new WaitForFixedUpdate();
            }

            reservedCommand = Command.None;
        }

        #endregion

        public virtual void Action(Command command) { }

        /// <summary>
        /// Only clears the completed-hold flag; the skill ID is not used here.
        /// </summary>
        [PunRPC]
        protected void ActionRPC(int skillID)
        {
            this.IsCompleteHold = false;
        }

        public bool IsFacingLeft()
        {
            return this.AnimationEventController.IsFacingLeft();
        }

        public void ModelRotation(float rotY, float scaleZ)
        {
            // Sent to All, but the handler ignores it on the owner, so only remote copies apply
            // the values.
            photonView.RPC("ModelRotationRPC", PhotonTargets.All, rotY,scaleZ);
        }

        [PunRPC]
        protected void ModelRotationRPC(float rotY, float scaleZ)
        {
            if(ModelTransform == null){return;}

            // The owner already holds these values in its own transform.
            if (photonView.isMine)
            {
                return;
            }

            // The rotation is built from the y component sent from ModelTransform.localRotation.y,
            // with x and z zero and w rebuilt so the quaternion stays a unit rotation about y.
            ModelTransform.localRotation = new Quaternion(0, rotY,0,Mathf.Sqrt(Mathf.Max(0f, 1f - rotY * rotY)));
            // The x and y scale are set from UnitSize, and only z comes from the sender.
            ModelTransform.localScale = new Vector3(UnitSize,UnitSize,scaleZ);
        }

        public void Flip()
        {
            // Every client, the caller included, toggles facing through the RPC, so each flip
            // request toggles once on every client.
            this.photonView.RPC("FlipRPC", PhotonTargets.All);
        }

        [PunRPC]
        protected void FlipRPC()
        {
            if (this.AnimationEventController == null)
            {
                return;
            }
            this.AnimationEventController.Flip();
        }

        public void FaceLeft()
        {
            // Only the owner may request a facing change; calls on remote copies do nothing.
            if (!photonView.isMine)
            {
                return;
            }

            this.photonView.RPC("FaceLeftRPC", PhotonTargets.All);
        }

        [PunRPC]
        protected void FaceLeftRPC()
        {
            // Receivers ignore the request until the actor is initialized and its animation
            // controller exists.
            if (!this.IsInit||this.AnimationEventController == null)
            {
                return;
            }
            this.AnimationEventController.FaceLeft();
        }

        public void FaceRight()
        {
            if (!photonView.isMine)
            {
                return;
            }

            this.photonView.RPC("FaceRightRPC", PhotonTargets.All);
        }

        [PunRPC]
        protected void FaceRightRPC()
        {
            if (!this.IsInit||this.AnimationEventController == null)
            {
                return;
            }
            this.AnimationEventController.FaceRight();
        }

        /// <summary>
        /// A stack of 0 is treated as 1, and the result is the stack times 0.1, truncated. For
        /// example, 25 gives 2, 1 gives 0, and any stack below 10 gives 0.
        /// </summary>
        private int GetGravity(int gravityStack)
        {
            if (gravityStack == 0)
            {
                gravityStack = 1;
            }

            return (int)(10 * (gravityStack * 0.01f));
        }

        /// <summary>
        /// Requires the lobby to be in a room. Movement is allowed only from idle, run or one of
        /// the listed emote animations, never during Step, Backstep or Action.
        /// </summary>
        public bool CanMove()
        {
            if (!PhotonSingleton<BattleLobbyManager>.Instance.InRoom)
            {
                return false;
            }

            if (this.GetAnimType() == UnitAnimName.Step || this.GetAnimType() == UnitAnimName.Backstep)
            {
                return false;
            }

            return this.GetAnimType() == UnitAnimName.Idle ||
                this.GetAnimType() == UnitAnimName.Run ||
                this.GetAnimType() == UnitAnimName.Appeal ||
                this.GetAnimType() == UnitAnimName.DieOnce ||
                this.GetAnimType() == UnitAnimName.Rejoice ||
                this.GetAnimType() == UnitAnimName.GutsPose ||
                this.GetAnimType() == UnitAnimName.JidandaAngry ||
                this.GetAnimType() == UnitAnimName.StretchAngry ||
                this.GetAnimType() == UnitAnimName.HandOnHipAngry ||
                this.GetAnimType() == UnitAnimName.Orz ||
                this.GetAnimType() == UnitAnimName.Surprised ||
                this.GetAnimType() == UnitAnimName.Smile ||
                this.GetAnimType() == UnitAnimName.ExcitingLaugh ||
                this.GetAnimType() == UnitAnimName.ModestLaugh ||
                this.GetAnimType() == UnitAnimName.ShakeTheHand ||
                this.GetAnimType() == UnitAnimName.ArmsFolded ||
                this.GetAnimType() == UnitAnimName.ShakeTheNeck ||
                this.GetAnimType() == UnitAnimName.Sit ||
                this.GetAnimType() == UnitAnimName.Bow ||
                this.GetAnimType() == UnitAnimName.Cly ||
                this.GetAnimType() == UnitAnimName.FightingPose ||
                this.GetAnimType() == UnitAnimName.Whine ||
                this.GetAnimType() == UnitAnimName.Humility ||
                this.GetAnimType() == UnitAnimName.Question ||
                this.GetAnimType() == UnitAnimName.Stagger ||
                this.GetAnimType() == UnitAnimName.Flash ||
                this.GetAnimType() == UnitAnimName.FeelSad ||
                this.GetAnimType() == UnitAnimName.Heart ||
                this.GetAnimType() == UnitAnimName.Silence ||
                this.GetAnimType() == UnitAnimName.Gakuburu;
        }

        /// <summary>
        /// Uses the same state list as CanMove, plus Action, so an action can chain from another
        /// action.
        /// </summary>
        public bool CanAction()
        {
            if (!PhotonSingleton<BattleLobbyManager>.Instance.InRoom)
            {
                return false;
            }

            if (this.GetAnimType() == UnitAnimName.Action)
            {
                return true;
            }

            return this.GetAnimType() == UnitAnimName.Idle ||
                this.GetAnimType() == UnitAnimName.Run ||
                this.GetAnimType() == UnitAnimName.Appeal ||
                this.GetAnimType() == UnitAnimName.DieOnce ||
                this.GetAnimType() == UnitAnimName.Rejoice ||
                this.GetAnimType() == UnitAnimName.GutsPose ||
                this.GetAnimType() == UnitAnimName.JidandaAngry ||
                this.GetAnimType() == UnitAnimName.StretchAngry ||
                this.GetAnimType() == UnitAnimName.HandOnHipAngry ||
                this.GetAnimType() == UnitAnimName.Orz ||
                this.GetAnimType() == UnitAnimName.Surprised ||
                this.GetAnimType() == UnitAnimName.Smile ||
                this.GetAnimType() == UnitAnimName.ExcitingLaugh ||
                this.GetAnimType() == UnitAnimName.ModestLaugh ||
                this.GetAnimType() == UnitAnimName.ShakeTheHand ||
                this.GetAnimType() == UnitAnimName.ArmsFolded ||
                this.GetAnimType() == UnitAnimName.ShakeTheNeck ||
                this.GetAnimType() == UnitAnimName.Sit ||
                this.GetAnimType() == UnitAnimName.Bow ||
                this.GetAnimType() == UnitAnimName.Cly ||
                this.GetAnimType() == UnitAnimName.FightingPose ||
                this.GetAnimType() == UnitAnimName.Whine ||
                this.GetAnimType() == UnitAnimName.Humility ||
                this.GetAnimType() == UnitAnimName.Question ||
                this.GetAnimType() == UnitAnimName.Stagger ||
                this.GetAnimType() == UnitAnimName.Flash ||
                this.GetAnimType() == UnitAnimName.FeelSad ||
                this.GetAnimType() == UnitAnimName.Heart ||
                this.GetAnimType() == UnitAnimName.Silence ||
                this.GetAnimType() == UnitAnimName.Gakuburu;
        }

        public bool CanStep(Command command)
        {
            // Only plain Left or Right can step; diagonal and vertical commands return false.
            if (command != Command.Left && command != Command.Right)
            {
                return false;
            }

            if (this.GetAnimType() == UnitAnimName.Step || this.GetAnimType() == UnitAnimName.Backstep)
            {
                return false;
            }

            return CanAction();
        }

        public UnitAnimName GetAnimType()
        {
            return actorAnimation.CurrentAnimName;
        }

        /// <summary>
        /// Layer 8 sets IsGrounded and layers 9 and 15 set IsWalled. Each flag reflects the latest
        /// enter or exit on those layers, not a count of touching colliders.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.layer == 8)
            {
                IsGrounded = true;
            }

            if (col.gameObject.layer == 9)
            {
                IsWalled = true;
            }
            
            if (col.gameObject.layer == 15)
            {
                IsWalled = true;
            }
        }

        /// <summary>
        /// Mirrors OnCollisionEnter2D: leaving any collider on the matching layer clears the flag.
        /// </summary>
        private void OnCollisionExit2D(Collision2D col)
        {
            if (col.gameObject.layer == 8)
            {
                IsGrounded = false;
            }

            if (col.gameObject.layer == 9)
            {
                IsWalled = false;
            }
            
            if (col.gameObject.layer == 15)
            {
                IsWalled = false;
            }
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
        }

        //武器を変更したらOwnerが操作している場合のみ武器を持ち直す
        protected IEnumerator UpdateWeapon(int weaponID, int Level, int awakening, int jobID)
        {
            // With no model or no owning player there is nothing to re-equip, so the coroutine
            // exits after clearing the busy flag.
            if (this.ModelTransform == null || this.photonView.owner == null)
            {
                isChangeWeapon = false;
                yield break;
            }
            //武器0はデフォルト武器なのでRPCの必要がない
            //デフォをサブとメインのスケールに戻してからアクティブを入れる
            if (weaponID == 0)
            {
                // Every weapon part named "sub_weapon" or "weapon" other than the defaults is
                // destroyed. The defaults then get their canonical names back, because installing
                // a custom weapon renames them with a "_def" suffix.
                Transform[] children = ModelTransform.transform.GetComponentsInChildren<Transform>();

                foreach (Transform t in children)
                {
                    if ((DefSubWeapon != t.gameObject && t.name == "sub_weapon") || DefMainWeapon != t.gameObject && t.name == "weapon")
                    {
                        Destroy(t.gameObject);
                    }
                }
                nowWeapon = weaponID;
                DefMainWeapon.name = "weapon";
                DefSubWeapon.name = "sub_weapon";
                DefMainWeapon.SetActive(true);
                DefSubWeapon.SetActive(true);
                if (this.photonView.isMine)
                {
                    // Only the owner forces idle; remote copies receive its animation through
                    // synchronization.
                    Idle(true);
                }
                isChangeWeapon = false;
                yield break;
            }

            //武器情報を読み込み
            WeaponBundle weapon = Singleton<UnitLoader>.Instance.LoadWeapon(weaponID);
            // Polls once per frame until the bundle load finishes.
            while (!weapon.IsDone)
            {
                yield return 0;
            }

            // Checked again because the model or the owner can disappear while the bundle loads.
            if (this.ModelTransform == null || this.photonView.owner == null)
            {
                isChangeWeapon = false;
                yield break;
            }

            GameObject weaponModel = (GameObject)Instantiate(weapon.WeaponAsset);
            // The previously installed non-default weapon parts are cleared before the new ones
            // are attached.
            Transform[] children2 = ModelTransform.transform.GetComponentsInChildren<Transform>();

            foreach (Transform t in children2)
            {
                if ((DefSubWeapon != t.gameObject && t.name == "sub_weapon") || DefMainWeapon != t.gameObject && t.name == "weapon")
                {
                    Destroy(t.gameObject);
                }
            }
            weaponModel.transform.SetParent(this.ModelTransform);
            weaponModel.transform.localPosition = new Vector3(0,0,0);

            // If the asset holds more than one part with the same name, the last one found in
            // hierarchy order is used.
            Transform[] childrensub = weaponModel.transform.GetComponentsInChildren<Transform>();

            Transform sub_weapon = null;
            Transform main_Weapon = null;
            foreach (Transform t in childrensub)
            {
                if (t.name == "sub_weapon")
                {
                    sub_weapon = t;
                }
                if (t.name == "weapon")
                {
                    main_Weapon = t;
                }
            }

            // Renaming to "_def" keeps the defaults out of the later name searches for "weapon"
            // and "sub_weapon", including the aura slot lookup in SetWeaponAura. The defaults are
            // then deactivated, cloned and the originals destroyed; the clones are re-parented
            // under the model as the new inactive defaults.
            DefSubWeapon.name = "sub_weapon_def";
            DefMainWeapon.name = "weapon_def";
            DefMainWeapon.SetActive(false);
            DefSubWeapon.SetActive(false);
            DefMainWeapon.transform.SetParent(this.ModelTransform.parent);
            DefSubWeapon.transform.SetParent(this.ModelTransform.parent);
            GameObject def_main_weapon_clone = Instantiate(DefMainWeapon) as GameObject;
            GameObject def_sub_weapon_clone = Instantiate(DefSubWeapon) as GameObject;
            Destroy(DefMainWeapon);
            Destroy(DefSubWeapon);
            DefMainWeapon = def_main_weapon_clone;
            DefSubWeapon = def_sub_weapon_clone;
            DefMainWeapon.transform.SetParent(this.ModelTransform);
            DefSubWeapon.transform.SetParent(this.ModelTransform);
            // The parts are moved out of the temporary instance before it is destroyed, since
            // Destroy would otherwise remove them along with it.
            sub_weapon.SetParent(ModelTransform.transform);
            main_Weapon.SetParent(ModelTransform.transform);
            foreach (Transform weapon_trans in main_Weapon)
            {
                foreach (Transform weapon_trans_child in weapon_trans)
                {
                    // Each grandchild's x and y are divided by UnitSize; for UnitSize 2, a scale
                    // of (1, 1) becomes (0.5, 0.5). The Vector2 converts with z set to 0.
                    weapon_trans_child.localScale = new Vector2(weapon_trans_child.localScale.x / UnitSize, weapon_trans_child.localScale.y / UnitSize);
                }
            }
            foreach (Transform weapon_trans in sub_weapon)
            {
                foreach (Transform weapon_trans_child in weapon_trans)
                {
                    weapon_trans_child.localScale = new Vector2(weapon_trans_child.localScale.x / UnitSize, weapon_trans_child.localScale.y / UnitSize);
                }
            }
            Destroy(weaponModel);
            nowWeapon = weaponID;
            // A weapon missing from the master data counts as rarity 0 and so never gets an aura.
            // For example, awakening 4 with rarity 5 adds the aura under the default limits, while
            // awakening 3 removes it.
            int rarity = CacheManager.WeaponMasterData.ContainsKey(weaponID.ToString()) ? CacheManager.WeaponMasterData[weaponID.ToString()].rarity : 0;
            if (awakening >= awakeningMax && rarity >= weaponRarityLimit)
            {
                // Started as a separate coroutine, so isChangeWeapon is cleared below before the
                // aura has finished loading.
                StartCoroutine(SetWeaponAura(weaponID, Level, awakening, jobID, ModelTransform));
            }
            else
            {
                removeWeaponAura(ModelTransform);
            }
            if (this.photonView.isMine)
            {
                Idle(true);
            }
            isChangeWeapon = false;
        }
        //オーラ貼り付け
        public IEnumerator SetWeaponAura(int weaponID, int Level, int Awakeing, int jobID, Transform model)
        {
            isAura = true;
            WeaponAuraBundle aura = Singleton<UnitLoader>.Instance.LoadWeaponAura(jobID);

            while (!aura.IsDone)
            {
                yield return 0;
            }
            if (model == null)
            {
                isAura = false;
                yield break;
            }
            GameObject auraModel = (GameObject)Instantiate(aura.WeaponAuraAsset);
            // Inactive objects are included, and the slot lists are rebuilt from scratch on each
            // call.
            Transform[] children = model.transform.GetComponentsInChildren<Transform>(true);
            sub_weapons.Clear();
            main_weapons.Clear();
            foreach (Transform t in children)
            {
                // The "subweapon_slash02" slot is used only for job 10. A slot counts only when
                // its parent is still named "sub_weapon" or "weapon", which excludes the renamed
                // default parts.
                if (t.name == "subweapon02" || (t.name == "subweapon_slash02" && jobID == 10))
                {
                    for (int i = 0; i < t.childCount; i++)
                    {
                        if (t.parent.name == "sub_weapon")
                        {
                            sub_weapons.Add(t.GetChild(i));
                        }
                    }
                }
                if (t.name == "weapon02")
                {
                    for (int i = 0; i < t.childCount; i++)
                    {
                        if (t.parent.name == "weapon")
                        {
                            main_weapons.Add(t.GetChild(i));
                        }
                    }
                }
            }
            Transform[] Aurachildren = auraModel.transform.GetComponentsInChildren<Transform>();
            // FindChild looks only at direct children of the aura instance; the two effect
            // templates are cloned from there.
            GameObject WE_SW = auraModel.transform.FindChild("WE_SW").gameObject;
            GameObject WE_MW = auraModel.transform.FindChild("WE_MW").gameObject;
            var setColor = Color.white;
            var allData = ComboExtensions.GetWeaponAllData(weaponID, Level, Awakeing);
            Element element_type = allData.ElementType;
            //武器属性にあった色を文字コードで入れます
            switch (element_type)
            {
                case Element.None:
                    setColor = new Color32(0x64, 0xbc, 0xc8, 0x7f);
                    break;
                case Element.Fire:
                    setColor = new Color32(0xff, 0x46, 0x00, 0x7f);
                    break;
                case Element.Water:
                    setColor = new Color32(0x00, 0x96, 0xff, 0x7f);
                    break;
                case Element.Earth:
                    setColor = new Color32(0x00, 0xff, 0x0a, 0x7f);
                    break;
                case Element.Light:
                    setColor = new Color32(0xff, 0xfA, 0x78, 0x7f);
                    break;
                case Element.Dark:
                    setColor = new Color32(0x5a, 0x26, 0xff, 0x7f);
                    break;
                default:
                    setColor = new Color32(0xff, 0xff, 0xff, 0x00);
                    break;
            }

            foreach (Transform t in sub_weapons)
            {
                GameObject obj = Instantiate(WE_SW);
                if (t.childCount != 0)
                {
                    // Removes the first existing child of the slot, the previous aura effect,
                    // before attaching the new one.
                    Destroy(t.GetChild(0).gameObject);
                }
                obj.transform.SetParent(t);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                // The template is reset to the slot's origin with identity rotation; the Vector2
                // gives a scale of (1, 1, 0).
                obj.transform.localScale = Vector2.one;
                foreach (Transform child in obj.transform)
                {
                    Renderer ren = child.GetComponentInChildren<Renderer>();
                    if (ren != null)
                    {
                        // Reading Renderer.material gives this renderer its own material instance,
                        // so the tint does not change the shared asset.
                        ren.material.SetColor("_TintColor", setColor);
                    }
                }
            }
            foreach (Transform t in main_weapons)
            {
                GameObject obj = Instantiate(WE_MW);
                if (t.childCount != 0)
                {
                    Destroy(t.GetChild(0).gameObject);
                }
                obj.transform.SetParent(t);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector2.one;

                foreach (Transform child in obj.transform)
                {
                    Renderer ren = child.GetComponentInChildren<Renderer>();
                    if (ren != null)
                    {
                        ren.material.SetColor("_TintColor", setColor);
                    }
                }
            }
            // The template instance is destroyed only after every slot has received its clone.
            Destroy(auraModel);
        }

        //オーラ削除
        public void removeWeaponAura(Transform model)
        {
            // A null model returns early and leaves isAura unchanged.
            if (model == null)
            {
                return;
            }
            isAura = false;
            sub_weapons.Clear();
            main_weapons.Clear();

            Transform[] children = model.transform.GetComponentsInChildren<Transform>(true);

            foreach (Transform t in children)
            {
                // Unlike SetWeaponAura, this matches every slot name regardless of job or parent,
                // so aura effects on the default parts are removed too. In each slot, only the
                // first child of each child is destroyed.
                if (t.name == "subweapon02" || t.name == "subweapon_slash02" || t.name == "weapon02")
                {
                    for (int i = 0; i < t.childCount; i++)
                    {
                        if (t.GetChild(i).childCount != 0)
                        {
                            Destroy(t.GetChild(i).GetChild(0).gameObject);
                        }
                    }
                }
            }
        }

    }

}
