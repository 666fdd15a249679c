/*
 * Keeps a networked actor's 2D position in step across Photon clients. The owning client writes
 * its transform x and y, plus a decoy point for non-Ally actors, in OnPhotonSerializeView. Remote
 * copies store these values as target fields. FixedUpdate then eases the transform toward the
 * target, except when the battle has ended or an ult is running. HiddenSyncPosition snaps straight
 * to the target. Call SetInitPosition first, or the targets start at the origin.
 */
namespace Battle
{
    using UnityEngine;

    public class ActorSynchronizer : Photon.MonoBehaviour
    {
        /// <summary>
        /// World-unit gap below which a remote copy is left where it is.
        /// </summary>
        private const float syncPositionAccuracy = 0.3f;

        protected Actor actor;

        protected float correctPlayerPosX;

        private float correctPlayerPosY;

        private float decoyPosition_X;

        private float decoyPosition_Y;

        /// <summary>
        /// Scratch vectors and distance are reused on every sync.
        /// </summary>
        private Vector3 nowPosition;

        private Vector3 correctPosition;

        private float distance;

        private Vector3 decoyPosition;

        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        public void SetDecoyPosition(Vector3 position)
        {
            this.decoyPosition_X = position.x;
            this.decoyPosition_Y = position.y;
        }

        public void Teleport(Vector3 position)
        {
            this.transform.position = position;
        }

        /// <summary>
        /// Unlike SyncPosition, this snaps to the target with no distance threshold and no
        /// animation check.
        /// </summary>
        public void HiddenSyncPosition()
        {
            if (this.photonView.isMine || PhotonSingleton<BattleManager>.Instance.InUlt == true)
            {
                return;
            }
            this.nowPosition = this.transform.position;
            this.correctPosition.x = this.correctPlayerPosX;
            this.correctPosition.y = this.correctPlayerPosY;
            this.correctPosition.z = this.nowPosition.z;
            this.transform.position = this.correctPosition;
        }

        /// <summary>
        /// Seeds the targets from the current position so the first sync does not pull the actor
        /// toward (0,0).
        /// </summary>
        public void SetInitPosition()
        {
            this.correctPlayerPosX = this.transform.position.x;
            this.correctPlayerPosY = this.transform.position.y;
        }

        protected virtual void FixedUpdate()
        {
            if (this.photonView.isMine == false &&
                PhotonSingleton<BattleManager>.Instance.IsBattleEnd == false &&
                PhotonSingleton<BattleManager>.Instance.InUlt == false)
            {
                this.Synchronize();
            }
        }

        protected virtual void Synchronize()
        {
            this.SyncPosition();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so outside reconnecting the sync is skipped for a
        /// non-Ally playing Action, or for any actor playing Ult.
        /// </summary>
        private void SyncPosition()
        {
            if (PhotonSingleton<BattleManager>.Instance.IsReconnecting == false &&
                (this.actor.Status.ActorType != ActorType.Ally &&
                this.actor.GetCurrentAnimName() == UnitAnimName.Action ||
                this.actor.GetCurrentAnimName() == UnitAnimName.Ult))
            {
                return;
            }

            this.nowPosition = this.transform.position;
            this.correctPosition.z = this.nowPosition.z;
            this.correctPosition.x = this.correctPlayerPosX;
            this.correctPosition.y = this.correctPlayerPosY;

            // Converting to Vector2 drops z, so only the x/y gap counts.
            this.distance = Vector2.Distance(this.correctPosition, this.nowPosition);
            if (PhotonSingleton<BattleManager>.Instance.IsReconnecting == true)
            {
                this.transform.position = this.correctPosition;
            }
            else if (ActorSynchronizer.syncPositionAccuracy < this.distance)
            {
                this.transform.position = Vector3.Lerp(this.nowPosition, this.correctPosition, Time.deltaTime * 5);
            }
            // Ally actors never receive decoy values, so their DecoyTarget comes from
            // SetDecoyPosition on this client.
            this.decoyPosition.x = this.decoyPosition_X;
            this.decoyPosition.y = this.decoyPosition_Y;
            this.decoyPosition.z = 0.0f;
            this.actor.DecoyTarget = this.decoyPosition;
        }

        protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // The read branch must take values in the same order and count as this write. Both
            // sides decide from ActorType, so they must agree on it.
            if (stream.isWriting == true)
            {
                stream.SendNext(this.transform.position.x);
                stream.SendNext(this.transform.position.y);

                if (this.actor.Status.ActorType != ActorType.Ally)
                {
                    stream.SendNext(this.decoyPosition_X);
                    stream.SendNext(this.decoyPosition_Y);
                }
            }
            else
            {
                this.correctPlayerPosX = (float)stream.ReceiveNext();
                this.correctPlayerPosY = (float)stream.ReceiveNext();

                if (this.actor.Status.ActorType != ActorType.Ally)
                {
                    this.decoyPosition_X = (float)stream.ReceiveNext();
                    this.decoyPosition_Y = (float)stream.ReceiveNext();
                }
            }
        }
    }
}
