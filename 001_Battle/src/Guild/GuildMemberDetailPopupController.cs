/*
 * Fills a guild member popup with a "members/maximum" count and one list row per member, then sets
 * up two ways to close it: the cancel button and the back-button manager. The two Init overloads
 * do the same work for two data types. Both close paths switch back handling off, play the close
 * animation by waiting for "PopupFlag" to become false, destroy the popup, and only then switch
 * back handling on again.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

namespace Guild
{
	public class GuildMemberDetailPopupController : MonoBehaviourCustom
	{
		public Button CancelBtn;
		public Text GuildMemberNumText;

		public GameObject ListBase;

		public GameObject Content;

		public OnEventWaitAnimator closeAnim;


		/// <summary>
		/// Call once after the popup is created. A second call would subscribe the button again and
		/// register another back event.
		/// </summary>
		public void Init( GuildData data )
		{
			GuildMemberNumText.text = data.user_num.ToString() + "/" + data.user_max.ToString();
			MakeList( data.member );
			CancelBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					// Removes the most recent back event, which is the one registered below,
					// unless another was registered after it.
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
						Destroy( this.gameObject );
						
						// Back handling stays off until the popup is gone, so no back press is
						// handled while the animation runs.
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				})
				.AddTo( this );
			
			Singleton<BackButtonManager>.Instance.SetEvent (this, delegate {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
					Destroy( this.gameObject );
					
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}, null);
		}
		
		public void Init( UserGuildData data )
		{
			GuildMemberNumText.text = data.user_num.ToString() + "/" + data.user_max.ToString();
			MakeList( data.member );
			CancelBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
						Destroy( this.gameObject );
						
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				})
				.AddTo( this );
			
			Singleton<BackButtonManager>.Instance.SetEvent (this, delegate {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
					Destroy( this.gameObject );
					
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}, null);
		}
		
		private void MakeList( List<GuildMemberData> member_list )
		{
			// GetComponentsInChildren also returns Content's own transform, so the name check
			// keeps the container. Grandchildren are destroyed along with their parents.
			Transform[] child_list = Content.GetComponentsInChildren<Transform>();
			foreach (Transform child in child_list) {
				if (child.name != "Content")
					Destroy (child.gameObject);
			}
			
			for (int i = 0;i < member_list.Count; ++i) {
				GameObject obj 		= GameObject.Instantiate (ListBase) as GameObject;
				obj.transform.SetParent (Content.transform);
				// Applied after reparenting, so the row's RectTransform is set relative to
				// Content.
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				obj.GetComponent<GuildMemberDetailListBaseController> ().Init (member_list [i]);
			}
		}
		
		private int sort()
		{
			return 0;
		}
	}
}
