/*
 * Passes 2D trigger contacts with PartyMain-layer colliders to the actor's HitCheck, tagged with a
 * part ID parsed from the GameObject name, or 1 if the name is not a number.
 */
using UnityEngine;

namespace Battle
{
	public class PartsColliderObserver : MonoBehaviour
	{
		private Actor actor;

		public int PartsID;

		private void Awake ()
		{
			bool tryCheck = int.TryParse (gameObject.name, out PartsID);
			if (!tryCheck) {
				PartsID = 1;
			}
		}

		/// <summary>
		/// Must run before any trigger fires, since both handlers use actor; part IDs above 1 mark
		/// the actor as having separate part colliders.
		/// </summary>
		public void SetActor (Actor actor)
		{
			this.actor = actor;
			if (1 < PartsID) {
				actor.ExistsColliderParts = true;
			}
			gameObject.layer = (int)LayerType.HateTarget;
		}

		private void OnTriggerEnter2D (Collider2D col)
		{
			if (col.gameObject.layer == (int)LayerType.PartyMain) {
				actor.HitCheck (col, PartsID);
			}
		}

		private void OnTriggerStay2D (Collider2D col)
		{
			if (col.gameObject.layer == (int)LayerType.PartyMain) {
				actor.HitCheck (col, PartsID);
			}
		}
	}
}
