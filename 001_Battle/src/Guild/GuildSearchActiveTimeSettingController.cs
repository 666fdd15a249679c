/*
 * A popup for picking one guild activity time from the entries in
 * CacheManager.GuildActivityMasterData. Init keeps the given id, rebuilds one toggle row per
 * entry, and wires OK, cancel and the back button. Each of these turns the back-button manager
 * off, waits for the close animation, reports an id, destroys the popup and turns the manager back
 * on. OK reports now_id, or -1 if no toggle is on. Cancel reports -1, and back reports now_id
 * without that check.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
	public class GuildSearchActiveTimeSettingController : MonoBehaviourCustom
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
			Singleton<BackButtonManager>.Instance.SetEvent(this,()=> {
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
			// If every toggle has been switched off, the id picked last is dropped and -1 is
			// reported instead.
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
				// Transforms named Grid are skipped. Every other transform found is destroyed, so
				// rows from an earlier build don't pile up.
				if (l.name == "Grid")
					continue;
				Destroy(l.gameObject);
			}
			foreach (var pa in CacheManager.GuildActivityMasterData)
			{
				var obj = Instantiate(ListBase);
				obj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().Init2(pa.Value.id, (int id) =>
			   {
				   now_id = id;
				   // Picking a row makes it current, and CheckToggle then switches off every row
				   // with a different id.
				   CheckToggle();
			   });
				if (obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().my_id == now_id)
				{
					// This preselects the row whose id matches the one given to Init.
					// IsWaitForOneFrame is set on the sound player before each isOn change made in
					// code, here and in CheckToggle.
					obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
					obj.GetComponent<GuildCreateActiveTimeSettingListBaseController>().thisToggle.isOn = true;
				}
			}
		}

		void CheckToggle()
		{
			var c = Content.transform.GetComponentsInChildren<GuildCreateActiveTimeSettingListBaseController>();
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
