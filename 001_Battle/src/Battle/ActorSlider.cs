/*
 * Pushes a battle actor sideways when it overlaps actors of the opposing layer, and keeps it
 * inside the stage walls. SetActor must be called first: it binds the actor, assigns the layers
 * and builds the trigger colliders, and both OnTriggerStay2D and LateUpdate return early until it
 * has run. OnTriggerStay2D gathers the overlapping colliders into a dictionary. Each time
 * Time.time moves past lastTime, it runs Slide on what was gathered since the last step and then
 * clears the dictionary. Slide moves the actor away from the nearest collider on the more crowded
 * side. LateUpdate uses static flags shared by every instance to pin actors near walled ones and
 * then clamps x to the background's wall position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle
{
    public class ActorSlider : MonoBehaviourCustom
    {
        /// <summary>
        /// Set only by SetActor; every other method reads the actor's state and transform through
        /// this reference.
        /// </summary>
        Actor actor;
        /// <summary>
        /// Actor found by the most recent trigger callback, either as the parent of the collider or
        /// through its WallColliderObserver.
        /// </summary>
        Actor overlapping;
        bool right;
        /// <summary>
        /// Read-and-clear: returns whether a Foreground-layer collider was seen on the right, then
        /// resets the flag so each overlap is reported once.
        /// </summary>
        public bool GetRight()
        {
            bool right = this.right;
            this.right = false;
            return right;
        }
        bool left;
        /// <summary>
        /// Same read-and-clear rule as GetRight, for a Foreground-layer collider seen on the left.
        /// </summary>
        public bool GetLeft()
        {
            bool left = this.left;
            this.left = false;
            return left;
        }

        Transform myTransform;
        /// <summary>
        /// 重なっているオブジェクトがとまらないように見かけのずらし量
        /// </summary>
        public float xDiff = 1.2f;
        /// <summary>
        /// Step that WallEnemied pushes away from a Foreground target; with its 0.5 lerp the actor
        /// moves half of it, 0.5 units, per call.
        /// </summary>
        public float xDiff2 = 1f;
        /// <summary>
        /// Becomes true only when WalledFriend or WalledEnemy moves this actor onto the walled
        /// limit, and false only when they find no walled actor.
        /// </summary>
        public bool IsWalledOverlappingActor;
        /// <summary>
        /// Time of the last slide step, so Slide runs at most once per time step however many
        /// trigger callbacks arrive in it.
        /// </summary>
        float lastTime;
        float leftNearestDistance;
        float rightNearestDistance;
        float tempXPos;
        float tempDistance;
        int leftCount;
        int rightCount;

        Transform slideRightTarget;
        Transform slideLeftTarget;
        Transform mainTarget;
        /// <summary>
        /// Overlapping collider transform mapped to its owning actor; filled by OnTriggerStay2D,
        /// read by Slide, cleared after each step.
        /// </summary>
        Dictionary<Transform, Actor> overlapColTransDict = new Dictionary<Transform, Actor>();
        /// <summary>
        /// Layer of the opposing side, the one that SetActor did not put this object on.
        /// </summary>
        int slideTargetLayer;

        Vector3 walledPosition;
        Vector3 resetPosition;

        //壁があと何ユニット分あるか。
        const float baseWalledPoint = 13.8f;
        /// <summary>
        /// Half-width around x = 0 inside which walled movement is limited; Start sets it to 13.8,
        /// or 27.6 in a raid battle.
        /// </summary>
        float walledPoint;
        bool isAllyActor;
        /// <summary>
        /// Static, so shared by every ActorSlider; non-ally instances write isAllyWalled and ally
        /// instances write isEnemyWalled in LateUpdate.
        /// </summary>
        static bool isAllyWalled;
        static bool isEnemyWalled;
        static float walledUnitSize;

        /// <summary>
        /// Assigns walledPoint outright, so the reduction SetActor applies for large enemies only
        /// holds if SetActor runs after Start.
        /// </summary>
        void Start()
        {
            walledPoint = baseWalledPoint;
            if (BattleManager.Instance.IsRaidBattle)
            {
                walledPoint *= 2;
            }
        }

        /// <summary>
        /// Allies and everything else get opposite layer numbers, each targeting the other's layer.
        /// An enemy with UnitSize above 1 has its wall limit pulled toward the centre by its size,
        /// e.g. 13.8 - 3 = 10.8.
        /// </summary>
        public void SetActor(Actor actor)
        {
            this.actor = actor;
            this.myTransform = this.actor.transform;

            if (actor.Status.ActorType == ActorType.Ally)
            {
                gameObject.layer = 16;
                slideTargetLayer = 17;
                isAllyActor = true;
            }
            else
            {
                gameObject.layer = 17;
                slideTargetLayer = 16;

                if (1 < actor.UnitSize)
                {
                    walledPoint -= actor.UnitSize;
                }
            }

            // Must come after this.actor is set, because SetCollider writes ExistsWallCollider and
            // adds observers bound to it.
            SetCollider();
        }
        
		void SetCollider()
		{
            // GetComponentsInChildren also returns colliders on this object itself, and all of
            // them are made triggers before the name checks.
            BoxCollider2D[] colliders = GetComponentsInChildren<BoxCollider2D>();
            if(null != colliders)
            {
                for(int cnt = 0;cnt < colliders.Length;++cnt)
                {
                    colliders[cnt].isTrigger = true;
                    // A collider whose name is matched as "WallCollider" becomes solid on the
                    // ForeGroundLimit layer, and its observer lets trigger callbacks map it back
                    // to this actor.
                    if (colliders[cnt].gameObject.name.HasString("WallCollider"))
                    {
                        this.actor.ExistsWallCollider = true;
                        colliders[cnt].gameObject.layer = (int)LayerType.ForeGroundLimit;
                        colliders[cnt].isTrigger = false;
                        WallColliderObserver observer = colliders[cnt].gameObject.AddComponent<WallColliderObserver>();
                        observer.SetActor(this.actor);
                    }
                    else if (colliders[cnt].gameObject.name.HasString("PartsCollider") )
                    {
                        this.actor.ExistsWallCollider = true;
                        colliders[cnt].gameObject.layer = (int)LayerType.Actor;
                        WallColliderObserver observer = colliders[cnt].gameObject.AddComponent<WallColliderObserver>();
                        observer.SetActor(this.actor);
                    }
                }
            }

            // An actor with any named collider uses those colliders alone, and no extra trigger
            // box is added.
            if (this.actor.ExistsWallCollider)
            {
                return;
            }

            var boxCol = gameObject.AddComponent<BoxCollider2D>();
            boxCol.isTrigger = true;

            BoxCollider2D actorCol = this.actor.GetComponent<BoxCollider2D>();
            // A multi-size ally has its own collider rebuilt with height twice its width, both
            // derived from 1 / UnitSize. Its offset is set to half the height so the box's bottom
            // edge sits at the local origin.
            if (this.actor.Status.ActorType == ActorType.Ally && this.actor.UnitSize != 1)
            {
                var v = actorCol.size;
                float y = ((1 / this.actor.UnitSize) * 2f);
                float x = ((1 / this.actor.UnitSize) * 1f);
                v.y = y;
                v.x = x;
                actorCol.size = v;

                var offset = actorCol.offset;
                offset.y = y * 0.5f;
                actorCol.offset = offset;
            }

            // The added trigger copies the actor's collider, after any resize above, so overlap
            // detection matches the actor's body.
            boxCol.offset = actorCol.offset;
            boxCol.size = actorCol.size;
        }

        public void OnTriggerStay2D(Collider2D col)
        {
            if (this.actor == null)
            {
                return;
            }

            // Outside battle, during an Ult, on a non-local ally, or while this actor leaps or
            // warps, attraction is stopped and no sliding happens.
            if (!BattleManager.Instance.InBattle ||
                BattleManager.Instance.InUlt ||
                (this.isAllyActor && !this.actor.photonView.isMine) ||
                this.actor.AnimationEventController.IsEnemyLeaping ||
                this.actor.AnimationEventController.IsWarping())
            {
                actor.StopAttract();
                return;
            }

            // A thief in its JobAction animation returns without StopAttract, so its attraction
            // keeps running.
            if (this.actor.Status.Job == Job.Thief &&
                this.actor.GetCurrentAnimName() == UnitAnimName.JobAction)
            {
                //. 盗賊は常にこっちにくると考えるとめんどうなので盗賊は常時吸着すると考える。
                return;
            }

            if (BattleTutorialManager.Instance.IsTutorialBattle3() &&
                BattleTutorialManager.Instance.Battle3State == BattleTutorialManager.TutorialBattle3State.DodgeEnemyAttack)
            {
                actor.StopAttract();
                return;
            }

            if (col.gameObject.layer == slideTargetLayer)
            {
                // The colliders are expected to sit under an Actor parent. Colliders that do not,
                // such as the named parts colliders, are resolved through their
                // WallColliderObserver.
                overlapping = col.transform.parent.GetComponent<Actor>();
                if (overlapping == null &&
                    col.GetComponent<WallColliderObserver>() != null)
                {
                    overlapping = col.GetComponent<WallColliderObserver>().GetActor();
                }

                if (overlapping != null &&
                    overlapping.gameObject.layer != (int)LayerType.Ignore &&
                    !overlapping.AnimationEventController.IsEnemyLeaping &&
                    !overlapping.AnimationEventController.IsWarping())
                {
                    if (overlapping.Status.Job == Job.Thief &&
                        overlapping.GetCurrentAnimName() == UnitAnimName.JobAction)
                    {
                        return;
                    }

                    // An attracting target is ignored if this actor is an ally or the target is a
                    // Minion.
                    if (overlapping.IsAttracting && (this.isAllyActor || overlapping.Status.ActorType == ActorType.Minion))
                    {
                        return;
                    }
        
                    // A damaged non-ally that is not a pushed unit is skipped, so this actor does
                    // not slide off it.
                    if (overlapping.Status.ActorType != ActorType.Ally &&
                        overlapping.IsDamaging() &&
                        !overlapping.Status.IsPushedUnit)
                    {
                        return;
                    }

                    // The first callback after time advances acts on the previous step's
                    // collection, then clears it and the left/right flags before adding this
                    // collider.
                    if (lastTime < Time.time)
                    {
                        lastTime = Time.time;

                        // While on the Ignore layer, the actor still slides if it is taking
                        // damage.
                        if (this.actor.IsDamaging() ||
                            this.actor.gameObject.layer != (int)LayerType.Ignore)
                        {
                            Slide();
                        }

                        overlapColTransDict.Clear();
                        left = false;
                        right = false;
                    }

                    if (!overlapColTransDict.ContainsKey(col.transform))
                    {
                        overlapColTransDict.Add(col.transform, overlapping);
                    }

                    // Only allies record the side of a Foreground-layer overlap, for the
                    // GetLeft/GetRight callers.
                    if (overlapping.gameObject.layer == (int)LayerType.Foreground && 
                        this.actor.Status.ActorType == ActorType.Ally)
                    {
                        if (transform.position.x >= col.transform.position.x)
                        {
                            left = true;
                        }
                        else
                        {
                            right = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts overlaps on each side of this actor and picks the side with more. A tie,
        /// including zero on both sides, picks nothing and nothing moves.
        /// </summary>
        void Slide()
        {
            leftNearestDistance = float.MaxValue;
            rightNearestDistance = float.MaxValue;
            leftCount = 0;
            rightCount = 0;
            slideRightTarget = null;
            slideLeftTarget = null;
            mainTarget = null;
            lock (overlapColTransDict)
            {
                foreach (var p in overlapColTransDict)
                {
                    // Unity reports destroyed transforms as null, so stale dictionary entries are
                    // skipped.
                    if (p.Key == null)
                    {
                        continue;
                    }

                    // Against an actor without wall colliders, or one that is damaged, this actor
                    // ignores the overlap while running (unless the target's parent is Foreground
                    // and this actor is below it), stepping, backstepping or in GroundPassive.
                    if (!p.Value.ExistsWallCollider || p.Value.IsDamaging())
                    {
                        //. めり込むことはあるけど、ほぼくっついて動いているとき。横に移動した高さによっては強化Ultが飛んでしまうので。
                        if (((this.actor.GetCurrentAnimName() == UnitAnimName.Run &&
                            (p.Key.parent.gameObject.layer != (int)LayerType.Foreground ||
                                myTransform.position.y >= p.Value.transform.position.y)) ||
                            this.actor.GetCurrentAnimName() == UnitAnimName.Step ||
                            this.actor.GetCurrentAnimName() == UnitAnimName.Backstep)
                            || this.actor.GetCurrentAnimName() == UnitAnimName.GroundPassive)
                        {
                            continue;
                        }
                    }

                    // Only targets that are not running, stepping or backstepping count, so two
                    // actors moving together are not pushed apart.
                    if (p.Value.GetCurrentAnimName() != UnitAnimName.Run &&
                        p.Value.GetCurrentAnimName() != UnitAnimName.Step &&
                        p.Value.GetCurrentAnimName() != UnitAnimName.Backstep)
                    {
                        // A damaged target is measured from its actor root; otherwise from the
                        // overlapping collider itself.
                        if (p.Value.IsDamaging())
                        {
                            tempXPos = p.Value.transform.position.x;
                        }
                        else
                        {
                            tempXPos = p.Key.position.x;
                        }

                        tempDistance = Mathf.Abs(myTransform.position.x - tempXPos);
                        // The side is decided by the collider's x, with equal x counting as right,
                        // even when the distance came from the actor root.
                        if (myTransform.position.x <= p.Key.position.x)
                        {
                            rightCount++;
                            if (tempDistance < rightNearestDistance)
                            {
                                rightNearestDistance = tempDistance;
                                slideRightTarget = p.Key;
                            }
                        }
                        else
                        {
                            leftCount++;
                            if (tempDistance < leftNearestDistance)
                            {
                                leftNearestDistance = tempDistance;
                                slideLeftTarget = p.Key;
                            }
                        }
                    }
                }
            }

            // Example: two colliders on the right and one on the left give mainTarget = the
            // nearest right collider.
            if (leftCount < rightCount)
            {
                mainTarget = slideRightTarget;
            }
            else if (rightCount < leftCount)
            {
                mainTarget = slideLeftTarget;
            }

            if (mainTarget != null)
            {
                // A non-ally with wall colliders or on the Foreground layer does not slide while
                // the target is within walledPoint of the centre.
                if (!isAllyActor)
                {
                    if (this.actor.ExistsWallCollider ||
                        this.actor.gameObject.layer == (int)LayerType.Foreground)
                    {
                        if (Mathf.Abs(mainTarget.position.x) < walledPoint)
                        {
                            return;
                        }
                    }
                }

                if (mainTarget.parent.gameObject.layer == (int)LayerType.Foreground)
                {
                    WallEnemied(mainTarget);
                }
                else
                {
                    Vector3 targetPos = myTransform.position;
                    var diff = Mathf.Abs(myTransform.position.x - mainTarget.position.x);
                    // Sliding happens only when closer than xDiff * UnitSize. Example for an
                    // enemy: UnitSize 2 at x 0 against a target at 1.5 gives 1.5 < 2.4, so the
                    // goal is 1.5 - 2.4 = -0.9 and the 0.25 lerp moves x to -0.225.
                    if (diff < (xDiff * actor.UnitSize))
                    {
                        targetPos = myTransform.position;
                        if (myTransform.position.x < mainTarget.position.x)
                        {
                            // Allies keep a fixed xDiff gap regardless of UnitSize, while other
                            // actors scale the gap by their size.
                            if (isAllyActor)
                            {
                                targetPos.x = mainTarget.position.x - xDiff;
                            }
                            else
                            {
                                targetPos.x = mainTarget.position.x - (xDiff*actor.UnitSize);
                            }
                        }
                        else
                        {
                            if (isAllyActor)
                            {
                                targetPos.x = mainTarget.position.x + xDiff;
                            }
                            else
                            {
                                targetPos.x = mainTarget.position.x + (xDiff*actor.UnitSize);
                            }
                        }

                        // No horizontal correction while grounded with upward velocity.
                        if (actor.IsGrounded)
                        {
                            if (0 < actor.MyRigidBody2D.velocity.y)
                            {
                                return;
                            }
                        }

                        // Skips the write when the actor is already at the goal.
                        if (myTransform.position == targetPos)
                        {
                            return;
                        }

                        myTransform.position = Vector3.Lerp(myTransform.position, targetPos, 0.25f);
                    }
                }
            }
        }

        void WallEnemied( Transform mainTarget )
        {
            //現在、壁にめり込むのは敵だけ
            Vector3 targetPos = myTransform.position;
            targetPos = myTransform.position;
            // Equal x counts as target-on-right, so the actor moves left.
            if (myTransform.position.x <= mainTarget.position.x)
            {
                targetPos.x -= xDiff2;
            }
            else
            {
                targetPos.x += xDiff2;
            }

            // Lerping halfway toward a point xDiff2 away moves exactly xDiff2 / 2 per call.
            myTransform.position = Vector3.Lerp(myTransform.position, targetPos, 0.5f);
        }

        void LateUpdate()
        {
            if (!BattleManager.Instance.InBattle ||
                BattleManager.Instance.InUlt ||
                this.actor == null)
            {
                return;
            }

            // Non-ally instances check ally actors and store the result in isAllyWalled, and ally
            // instances do the reverse. The check is skipped while the other side's flag is set.
            if (this.actor.Status.ActorType != ActorType.Ally)
            {
                if (!isEnemyWalled)
                {
                    isAllyWalled = WalledFriend();
                }
            }
            else
            {
                if (!isAllyWalled)
                {
                    isEnemyWalled = WalledEnemy();
                }
            }

            //. 無いと思うが、トランスフォームを介して、壁の外にいかないように
            if (!BattleManager.Instance.InUlt &&
                BattleManager.Instance.InBattle)
            {
                // Hard clamp to ±GetxWallPosition() on x, keeping y and z. Example: with a wall at
                // 20, x = 21 becomes 20 and x = -25 becomes -20.
                if (myTransform.position.x > BattleManager.Instance.BackgroundGenerator.GetxWallPosition())
                {
                    resetPosition.x = BattleManager.Instance.BackgroundGenerator.GetxWallPosition();
                    resetPosition.y = myTransform.position.y;
                    resetPosition.z = myTransform.position.z;
                    myTransform.position = resetPosition;
                }
                else if (myTransform.position.x < (BattleManager.Instance.BackgroundGenerator.GetxWallPosition() * -1))
                {
                    resetPosition.x = (BattleManager.Instance.BackgroundGenerator.GetxWallPosition() * -1);
                    resetPosition.y = myTransform.position.y;
                    resetPosition.z = myTransform.position.z;
                    myTransform.position = resetPosition;
                }
            }
        }

        /// <summary>
        /// 強制スライドを考慮した壁判定
        /// </summary>
        /// <returns></returns>
        bool WalledFriend()
        {
                    // Starts from the current position so only x changes when a limit applies.
                    walledPosition = myTransform.position;
                    foreach (Actor a in PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActors())
                    {
                        if (a == null)
                        {
                            continue;
                        }

                        // The first walled ally decides: its sign of x picks the wall side, and
                        // this actor is pinned to ±walledPoint only if it is already past it.
                        // Example: walledPoint 13.8 with this actor at 15 and the walled ally at x
                        // 10 gives x 13.8.
                        if (a.IsWalled)
                        {
                            if (0 < a.transform.position.x)
                            {
                                if (walledPoint < myTransform.position.x)
                                {
                                    IsWalledOverlappingActor = true;
                                    walledPosition.x = walledPoint;
                                }
                            }
                            else
                            {
                                if (myTransform.position.x < walledPoint * -1)
                                {
                                    IsWalledOverlappingActor = true;
                                    walledPosition.x = walledPoint * -1;
                                }
                            }

                            // The position is written back and true returned even when no limit
                            // applied, in which case x is unchanged and IsWalledOverlappingActor
                            // keeps its earlier value.
                            myTransform.position = walledPosition;
                            return true;
                        }
                    }

                    // Reached only when no ally reports IsWalled.
                    IsWalledOverlappingActor = false;

            return false;
        }

        /// <summary>
        /// Same rules as WalledFriend, applied to the enemy actor list.
        /// </summary>
        bool WalledEnemy()
        {
                    walledPosition = myTransform.position;
                    foreach (Actor a in PhotonSingleton<BattleSyncDataManager>.Instance.GetEnemyActors())
                    {
                        if (a == null)
                        {
                            continue;
                        }

                        if (a.IsWalled)
                        {
                            if (0 < a.transform.position.x)
                            {
                                if (walledPoint < myTransform.position.x)
                                {
                                    IsWalledOverlappingActor = true;
                                    walledPosition.x = walledPoint;
                                }
                            }
                            else
                            {
                                if (myTransform.position.x < walledPoint * -1)
                                {
                                    IsWalledOverlappingActor = true;
                                    walledPosition.x = walledPoint * -1;
                                }
                            }

                            // As in WalledFriend, true is returned for any walled enemy found,
                            // whether or not this actor's x was moved.
                            myTransform.position = walledPosition;
                            return true;
                        }
                    }

                    IsWalledOverlappingActor = false;

            return false;
        }
    }
}
