/*
 * A popup with two toggles that map to an id: approval on gives 1, auto-subscription on gives 0,
 * and neither gives -1. Init presets the toggles from the given id. It then recomputes now_id on
 * each value change and turns the other toggle off when one is turned on. OK and back report
 * now_id, and cancel reports -1. Unlike the list popups, the callback runs before the close
 * animation, and the popup is destroyed once the animation ends.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
	public class GuildSearchApprovalSettingController : MonoBehaviourCustom
	{
		public Toggle ApprovalSystemToggle;
		public Toggle AutoSubscriptionToggle;
		public Button OKBtn;
		public Button NonBtn;
        public PopupObjects popObjs;

		public int now_id;
		bool isOn;

		public void Init(int id, Action<int> action)
		{
			ApprovalSystemToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
			AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
			// Any id other than 1 or 0, such as 5, takes the last branch, which leaves both
			// toggles off.
			if (id == 1)
			{
				ApprovalSystemToggle.isOn = true;
				AutoSubscriptionToggle.isOn = false;
				AutoSubscriptionToggle.interactable = true;
			}
			else if (id == 0)
			{
				ApprovalSystemToggle.isOn = false;
				AutoSubscriptionToggle.isOn = true;
				ApprovalSystemToggle.interactable = true;
            }
			else
			{
				ApprovalSystemToggle.isOn = false;
				AutoSubscriptionToggle.isOn = false;
				ApprovalSystemToggle.interactable = true;
				AutoSubscriptionToggle.interactable = true;
			}

			// UniRx's OnValueChangedAsObservable sends the current isOn when subscribed, so this
			// handler runs at once and sets now_id from the preset toggles.
			ApprovalSystemToggle.OnValueChangedAsObservable().Subscribe(_ =>
			{
				if (ApprovalSystemToggle.isOn)
				{
					AutoSubscriptionToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
					// Switching the other toggle off runs its handler first. Example: with
					// auto-subscription on, tapping approval turns auto off, that handler sets
					// now_id to 1, and this one then sets 1 again.
					AutoSubscriptionToggle.isOn = false;
				}
				else
				{
					ApprovalSystemToggle.interactable = true;
				}

				if (ApprovalSystemToggle.isOn)
				{
					now_id = 1;
				}
				else if (AutoSubscriptionToggle.isOn)
				{
					now_id = 0;
				}
				else
				{
					now_id = -1;
				}
			}).AddTo(this);

			AutoSubscriptionToggle.OnValueChangedAsObservable().Subscribe(_ =>
			{
				if (AutoSubscriptionToggle.isOn)
				{
					ApprovalSystemToggle.GetComponent<CriButtonSoundPlayer>().IsWaitForOneFrame = true;
					ApprovalSystemToggle.isOn = false;
				}
				else
				{
					// Unchecking auto-subscription leaves it interactable, so both toggles can end
					// up off and the id falls to -1.
					AutoSubscriptionToggle.interactable = true;
				}

				if (ApprovalSystemToggle.isOn)
				{
					now_id = 1;
				}
				else if (AutoSubscriptionToggle.isOn)
				{
					now_id = 0;
				}
				else
				{
					now_id = -1;
				}
			}).AddTo(this);

			OKBtn.OnClickAsObservable()
						.Where((x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
						.Subscribe(_ =>
						{
							Singleton<BackButtonManager>.Instance.SetEneble(false);
							Singleton<BackButtonManager>.Instance.DeleteLastEvent();
							action(now_id);
							popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
							{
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
									action(-1);
                                    popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
									{
										Destroy(gameObject);
										Singleton<BackButtonManager>.Instance.SetEneble(true);
									});
								}).AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				action(now_id);
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}
	}
}
