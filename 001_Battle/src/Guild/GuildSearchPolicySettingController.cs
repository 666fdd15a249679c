/*
 * A popup for picking one guild policy from the entries in CacheManager.GuildPolicyMasterData.
 * Init keeps the given id, rebuilds one toggle row per policy, and wires OK, cancel and the back
 * button. Each of these turns the back-button manager off, plays the close animation, reports an
 * id through the callback once it ends, then destroys the popup and turns the manager back on. OK
 * checks whether any toggle is on, cancel always reports -1, and back reports now_id as it stands.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
	public class GuildSearchPolicySettingController : MonoBehaviourCustom
	{
		public GameObject ListBase;
		public Button OKBtn;
		public Button NonBtn;
		public GameObject Content;
		public OnEventWaitAnimator closeAnim;
		int now_id;

		public void Init(int id, Action<int> action)
		{
			now_id = id;

			MakeList();

			OKBtn.OnClickAsObservable()
				.Where((x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Check();
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						action(now_id);
						Destroy(gameObject);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			NonBtn.OnClickAsObservable()
				.Where((x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						action(-1);
						Destroy(gameObject);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					action(now_id);
					Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		void Check()
		{
			var t = Content.transform.GetComponentsInChildren<Toggle>();
			int count = 0;
			foreach (var pa in t)
			{
				if (pa.isOn)
				{
					++count;
				}
			}
			// If no toggle is on, for example when the chosen row was tapped off again, -1
			// replaces the stale now_id.
			if (count == 0)
			{
				now_id = -1;
			}
		}

		void MakeList()
		{
			var c = Content.transform.GetComponentsInChildren<Transform>();
			foreach (var l in c)
			{
				// Transforms named Grid survive. All others found under Content are destroyed
				// before the rows are rebuilt.
				if (l.name == "Grid")
					continue;
				Destroy(l.gameObject);
			}
			foreach (var pa in CacheManager.GuildPolicyMasterData)
			{
				var obj = Instantiate(ListBase);
				obj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<GuildCreatePolicySettingListBaseController>().Init2(pa.Value.id, (int id) =>
				{
					now_id = id;
					// This row's id becomes current, and CheckToggle then switches off each row
					// whose my_id differs.
					CheckToggle();
				});
				if (obj.GetComponent<GuildCreatePolicySettingListBaseController>().my_id == now_id)
				{
					// This preselects the row whose id matches the one given to Init. The sound
					// player's IsWaitForOneFrame is set before isOn is changed from code.
					obj.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
					obj.GetComponent<GuildCreatePolicySettingListBaseController>().thisToggle.isOn = true;
				}
			}
		}

		void CheckToggle()
		{
			var c = Content.transform.GetComponentsInChildren<GuildCreatePolicySettingListBaseController>();
			foreach (var l in c)
			{
				if (l.my_id == now_id)
					continue;
				l.thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
				l.thisToggle.isOn = false;
			}
		}
	}
}
