/*
 * Shows a picker that lists every guild policy master entry as a toggle row, keeps one row
 * selected, and reports the chosen id through the callback given to Init when the popup closes.
 * Init stores the starting id and builds the rows. Each row reports a tick through a callback that
 * updates now_id and unticks the others. The OK button and the back button both wait for the close
 * animation, then pass now_id to the callback and destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
	public class GuildCreatePolicySettingController : MonoBehaviourCustom
	{
		public GameObject ListBase;
		public GameObject Content;
		public Button OKBtn;
		public PopupObjects popObjs;
		/// <summary>
		/// Selected policy id; starts as the id given to Init and then follows each ticked row.
		/// </summary>
		public int now_id;

		public void Init(int id,System.Action<int> action)
		{
			now_id = id;

			MakeList ();

			// Taps are ignored with two or more touches or while Escape is held. Unlike the back
			// handler below, this path also deletes the last registered back event before closing.
			OKBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ =>{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					action(now_id);
					Destroy (gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}).AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this,() => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					action(now_id);
					Destroy (gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		void MakeList()
		{
			//子供を削除
			var delchilds = Content.transform.GetComponentsInChildren<Transform>();
			// Every child except one named Grid is destroyed, so rebuilding does not stack old
			// rows.
			foreach (var delchild in delchilds)
			{
				if(delchild.gameObject.name == "Grid"){continue;}
				Destroy(delchild.gameObject);
			}

			foreach(var data in CacheManager.GuildPolicyMasterData)
			{
				GameObject pop = (GameObject)Instantiate(ListBase);
				pop.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

				pop.GetComponent<GuildCreatePolicySettingListBaseController>().Init(data.Value.id, (int id) => {
					now_id = id;
					CheckToggle();
				});

				// Ticking the matching row fires the row's value-changed subscription from its
				// Init, which routes back through now_id and CheckToggle.
				if(pop.GetComponent<GuildCreatePolicySettingListBaseController>().my_id == now_id)
				{
					pop.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
					pop.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.isOn = true;
				}
			}

		}

		void CheckToggle()
		{
			var children = Content.transform.GetComponentsInChildren<GuildCreatePolicySettingListBaseController>();
			foreach(var child in children)
			{
				// Unticking every other row also makes it interactable again through the row's own
				// subscription, so the rows behave as a single-choice group.
				if(child.my_id == now_id){continue;}
				child.thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
				child.thisToggle.isOn = false;
			}
		}

	}
}
