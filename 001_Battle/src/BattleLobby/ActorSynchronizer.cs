/*
 * Keeps an actor's position in step across clients and pins its UI to it. The owner writes x, y
 * and z in OnPhotonSerializeView. Remote copies store those values, and each FixedUpdate lerps
 * toward them when any axis differs by more than 0.3; NPC party actors always lerp. FixedUpdate
 * also projects the position onto the UI canvas when this view has a UI entry, and skips
 * everything while the scene is changing.
 */
using UnityEngine;

namespace BattleLobby
{
    public class ActorSynchronizer : Photon.MonoBehaviour
    {
        private Actor actor;
        /// <summary>
        /// Allowed gap per axis before correction; for example, diffs of 0.2 on x and 0.5 on y
        /// still trigger a lerp because y exceeds 0.3.
        /// </summary>
        private const float syncPositionAccuracy = 0.3f;
        private float correctPlayerPosX;
        private float correctPlayerPosY;
        private float correctPlayerPosZ;
        private Vector3 nowPosition;
        private Vector3 correctPosition;
        private float distanceX;
        private float distanceY;
        private float distanceZ;


        public void SetActor(Actor actor)
        {
            this.actor = actor;
        }

        /// <summary>
        /// The Vector2 converts to a Vector3 with z 0. On remote copies, the next SyncPosition
        /// moves back toward the last received position if it is more than 0.3 away.
        /// </summary>
        public void Teleport(Vector2 position)
        {
            transform.position = position;
        }

        private void FixedUpdate()
        {
            if (Singleton<GameSceneManager>.Instance.isChanging)
            {
                return;
            }
            //キャラ位置にあわせてUIも移動させる
            if (Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary.ContainsKey(photonView.viewID))
            {
                RectTransform myCanvasRTransform = Singleton<BattleLobbyObject>.Instance.UICanvas.GetComponent<RectTransform>();
                float canvasWidth = myCanvasRTransform.sizeDelta.x;
                float canvasHight = myCanvasRTransform.sizeDelta.y;
                Vector3 viewPortPoint = Singleton<BattleLobbyObject>.Instance.UnitCamera.WorldToViewportPoint(transform.position);

                // Viewport 0..1 is scaled to canvas units, centred and raised 60. For example, on
                // a 1280×720 canvas, viewport (0.5, 0.5) becomes x = 640 - 640 = 0 and y = 360 -
                // (360 - 60) = 60.
                viewPortPoint.x *= canvasWidth;
                viewPortPoint.y *= canvasHight;
                viewPortPoint.x -= canvasWidth / 2;
                viewPortPoint.y -= (canvasHight / 2 - 60);
                viewPortPoint.z = 0;
                Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary[photonView.viewID].uiModel.transform.localPosition = viewPortPoint;
                //UI情報がセットされた為trueに
                Singleton<BattleLobbyDataManager>.Instance.UserUnitUIDictionary[photonView.viewID].uiModel.GetComponent<BattleLobbyUserUnitUIController>().IsSet = true;
            }

            // Only copies owned by other clients follow received data; the owner's copy moves
            // under its own physics.
            if (!photonView.isMine)
            {
                SyncPosition();
            }
        }

        private void SyncPosition()
        {
            nowPosition = transform.position;

            correctPosition.x = correctPlayerPosX;
            correctPosition.y = correctPlayerPosY;
            correctPosition.z = correctPlayerPosZ;

            distanceX = Mathf.Abs(correctPlayerPosX - nowPosition.x);
            distanceY = Mathf.Abs(correctPlayerPosY - nowPosition.y);
            distanceZ = Mathf.Abs(correctPlayerPosZ - nowPosition.z);

            // The three branches make the same move, so any single axis beyond the threshold
            // corrects all three; within 0.3 on every axis the position is left alone. Before the
            // first update arrives, the target is the origin.
            if (syncPositionAccuracy < distanceX)
            {
                // Each step covers deltaTime × 5 of the remaining gap; with a 0.02 s physics step,
                // that is 10 percent.
                transform.position = Vector3.Lerp(nowPosition, correctPosition, Time.deltaTime * 5);
            }
            else if (syncPositionAccuracy < distanceY)
            {
                transform.position = Vector3.Lerp(nowPosition, correctPosition, Time.deltaTime * 5);
            }
            else if (syncPositionAccuracy < distanceZ)
            {
                transform.position = Vector3.Lerp(nowPosition, correctPosition, Time.deltaTime * 5);
            }

            if (actor != null)
            {
                // NPC parties lerp every step even inside the 0.3 band; the lerp uses the same
                // saved nowPosition, so it can only repeat a branch's result.
                if (actor.Status.PartyType == PartyType.NPC_A || actor.Status.PartyType == PartyType.NPC_B || actor.Status.PartyType == PartyType.NPC_C)
                {
                    transform.position = Vector3.Lerp(nowPosition, correctPosition, Time.deltaTime * 5);
                }
            }

        }

        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // The read side takes values in the same x, y, z order, and each must be read back as
            // float.
            if (stream.isWriting)
            {
                stream.SendNext(transform.position.x);
                stream.SendNext(transform.position.y);
                stream.SendNext(transform.position.z);
            }
            else
            {
                correctPlayerPosX = (float)stream.ReceiveNext();
                correctPlayerPosY = (float)stream.ReceiveNext();
                correctPlayerPosZ = (float)stream.ReceiveNext();
            }
        }
    }
}
