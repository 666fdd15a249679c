/*
 * Fills a BBS link button from a chat message: the extracted link data sets the quest label, and
 * the button opens that board only when button events are allowed and the quest is known.
 * Otherwise the button is left non-interactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace BBS
{
	public class BBSLinkButtonController : MonoBehaviour
	{
		[SerializeField]
		private LimitingDistanceClick LinkButton;
		[SerializeField]
		private Text QuestName;

		private string linkData = string.Empty;

		public void SetData(string bbsUrl, bool canButtonEvent)
		{
			// An empty result means the message held no usable link, so the not-found label is
			// shown and the button is disabled.
			this.linkData = ChatString.GetBBSUrl(bbsUrl);
			if (string.IsNullOrEmpty(this.linkData))
			{
				this.SetNull();
				return;
			}

			this.QuestName.text = BBSLinkCreater.GetBBSUrlName(this.linkData);
			if (!canButtonEvent || this.QuestName.text == BBSLinkQuestInfo.NotFoundName)
			{
				this.LinkButton.Interactible = false;
				return;
			}

			this.LinkButton.enabled = true;
			// First().Repeat() ends the stream and resubscribes after each accepted click; clicks
			// made with two or more touches or while Escape is held are dropped.
			this.LinkButton.OnClick
				.AsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => 
					{
						// Removes the two newest back-button entries before opening the linked
						// board.
						BackButtonManager.Instance.DeleteLastEvent();
						BackButtonManager.Instance.DeleteLastEvent();
						BBSInstance.Instance.CreateBBSMainFromLink(this.linkData);
					});
		}

		private void SetNull()
		{
			this.QuestName.text = BBSLinkQuestInfo.NotFoundName;
			this.LinkButton.Interactible = false;
		}
	}
}
