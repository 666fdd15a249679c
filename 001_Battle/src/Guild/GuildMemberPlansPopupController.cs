using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

namespace Guild
{
	/// <summary>
	/// Lists who answered a guild event notice as join, pending or not-join, and sends the player's
	/// own answer. It is opened from either the announcement popup or the notice, and only the
	/// matching Ctrl field is set.
	/// </summary>
	public class GuildMemberPlansPopupController : MonoBehaviourCustom
	{
		public Button CancelBtn;
		public Button JoinBtn;
		public Button PendingBtn;
		public Button NotJoinBtn;
		public GameObject JoinBlackPanel;
		public GameObject PendingBlackPanel;
		public GameObject NotGoingBlackPanel;
		public GameObject JoinContent;
		public GameObject PendingContent;
		public GameObject NotJoinContent;
		public Scrollbar JoinScrollBar;
		public Scrollbar PendingScrollBar;
		public Scrollbar NotJoinScrollBar;
		public GameObject JoinEmptyObj;
		public GameObject PendingEnmptyObj;
		public GameObject NotJoinEmptyObj;

		public OnEventWaitAnimator closeAnim;

		public GameObject ListBase;

		GuildMessageAnnouncementPopupController CtrlPopup;
		GuildMessageNoticeController CtrlNotice;

		/// <summary>
		/// Relative path appended to the server program path in Reply.
		/// </summary>
		string ReplyURL = "api/guild/message/response";
		/// <summary>
		/// MakeList runs before CtrlPopup is set. Reply relies on only one of CtrlPopup or
		/// CtrlNotice being non-null.
		/// </summary>
		public void Init(GuildMessageAnnouncementPopupController ctrlPop, GuildMessageData data)
		{
			MakeList(data);
			CtrlPopup = ctrlPop;
			JoinBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.Join));} )
				.AddTo( this );
			
			PendingBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.Pending));} )
				.AddTo( this );

			NotJoinBtn
				.OnClickAsObservable()
				.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
				.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.NotJoin));} )
				.AddTo( this );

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

		public void Init(GuildMessageNoticeController ctrlNotice, GuildMessageData data)
		{
			CtrlNotice = ctrlNotice;
			MakeList(data);
			JoinBtn
				.OnClickAsObservable()
					.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
					.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.Join));} )
					.AddTo( this );
			
			PendingBtn
				.OnClickAsObservable()
					.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
					.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.Pending));} )
					.AddTo( this );
			
			NotJoinBtn
				.OnClickAsObservable()
					.Where( _ => ( Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) ) )
					.Subscribe( _ => {StartCoroutine(Reply(data,ReplyMessage.NotJoin));} )
					.AddTo( this );
			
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
		
		private void MakeList( GuildMessageData data )
		{
			// my_response 1, 2 and 3 match join, pending and not-join and mark the player's
			// current choice. Any other value leaves the panels as they were.
			switch (data.my_response) {
			case 1:
				JoinBlackPanel.SetActive(true);
				PendingBlackPanel.SetActive(false);
				NotGoingBlackPanel.SetActive(false);
				break;
			case 2:
				JoinBlackPanel.SetActive(false);
				PendingBlackPanel.SetActive(true);
				NotGoingBlackPanel.SetActive(false);
				break;
			case 3:
				JoinBlackPanel.SetActive(false);
				PendingBlackPanel.SetActive(false);
				NotGoingBlackPanel.SetActive(true);
				break;
			}

			// Keeps the root only if its name is "Content". Every other Transform under the list
			// is destroyed before rebuilding.
			Transform[] child_list = JoinContent.GetComponentsInChildren<Transform>();
			foreach (Transform child in child_list) {
				if (child.name != "Content")
					Destroy (child.gameObject);
			}

			child_list = PendingContent.GetComponentsInChildren<Transform>();
			foreach (Transform child in child_list) {
				if (child.name != "Content")
					Destroy (child.gameObject);
			}

			child_list = NotJoinContent.GetComponentsInChildren<Transform>();
			foreach (Transform child in child_list) {
				if (child.name != "Content")
					Destroy (child.gameObject);
			}

			// Placeholders are reset first so a list that became non-empty after a reply hides its
			// "empty" marker.
			JoinEmptyObj.SetActive(false);
			PendingEnmptyObj.SetActive(false);
			NotJoinEmptyObj.SetActive(false);

			if(data.Joins.Count < 1)
				JoinEmptyObj.SetActive(true);
			if(data.Pendings.Count < 1)
				PendingEnmptyObj.SetActive(true);
			if(data.NotJoins.Count < 1)
				NotJoinEmptyObj.SetActive(true);

			for (int i = 0;i < data.Joins.Count; ++i) {
				GameObject obj 		= GameObject.Instantiate (ListBase) as GameObject;
				obj.transform.SetParent (JoinContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				obj.GetComponent<GuildMemberPlansListBaseController> ().Init (data.Joins [i]);
			}

			for (int i = 0;i < data.Pendings.Count; ++i) {
				GameObject obj 		= GameObject.Instantiate (ListBase) as GameObject;
				obj.transform.SetParent (PendingContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				obj.GetComponent<GuildMemberPlansListBaseController> ().Init (data.Pendings[i]);
			}

			for (int i = 0;i < data.NotJoins.Count; ++i) {
				GameObject obj 		= GameObject.Instantiate (ListBase) as GameObject;
				obj.transform.SetParent (NotJoinContent.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform (obj, Vector3.one);
				obj.GetComponent<GuildMemberPlansListBaseController> ().Init (data.NotJoins[i]);
			}
		}

		/// <summary>
		/// Sends the answer, then refreshes the guild top, the calling popup or notice, and this
		/// popup. On failure it refreshes the caller and closes this popup.
		/// </summary>
		private IEnumerator Reply(GuildMessageData data, ReplyMessage type)
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			Dictionary<string,string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add("guild_id",Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			QueryParams.Add("message_id",data.id.ToString());
			// The enum's integer value is the response code sent to the server.
			QueryParams.Add("response",((int)type).ToString());
			using(NetworkManager.NetworkResponse nr=Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath()+ReplyURL, QueryParams, true, true))
			{
				// Polls once per frame until the download finishes. The using block disposes the
				// response afterwards.
				while (!nr.IsDone)
				{
					yield return 0;
				}

				// Runs whether or not the request failed.
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();

				if(nr.Error==null)
				{
					switch(type) {
					case ReplyMessage.Join:
						if (CtrlPopup != null) {
							// The argument is the label of the chosen answer, shown in the
							// confirmation popup.
							CtrlPopup.MakeEndPopup ("参加");
						}
						if (CtrlNotice != null) {
							CtrlNotice.MakeEndPopup ("参加");
						}
						break;
					case ReplyMessage.Pending:
						if (CtrlPopup != null) {
							CtrlPopup.MakeEndPopup ("未定");
						}
						if (CtrlNotice != null) {
							CtrlNotice.MakeEndPopup ("未定");
						}
						break;
					case ReplyMessage.NotJoin:
						if (CtrlPopup != null) {
							CtrlPopup.MakeEndPopup ("不参加");
						}
						if (CtrlNotice != null) {
							CtrlNotice.MakeEndPopup ("不参加");
						}
						break;
					}

					if(CtrlPopup != null) {
						CtrlPopup.UpdateMessage(nr.JsonData);
						CtrlPopup.MakeList();
					}
					GuildMessageData newData = new GuildMessageData();
					// Picks this message out of the returned list by id. If it is absent or not an
					// array, newData stays empty and the lists are rebuilt from that.
					if(nr.JsonData["data"]["guild_message"]!=null&&nr.JsonData["data"]["guild_message"].IsArray)
					{
						for(int i = 0; i < nr.JsonData["data"]["guild_message"].Count;++i) {
							GuildMessageData dummy = new GuildMessageData();
							dummy.Set(nr.JsonData["data"]["guild_message"][i]);
							// A later entry with the same id overwrites an earlier one.
							if(data.id == dummy.id) {
								newData.Set(nr.JsonData["data"]["guild_message"][i]);
							}
						}
					}

					if (CtrlNotice != null) {
						CtrlNotice.UpdateUI(newData);
					}

					// Reuses this popup instead of closing it, so the player sees the updated
					// lists.
					MakeList(newData);
				}
				else
				{
					if (CtrlPopup != null) {
						// The error path still reads nr.JsonData, so it expects a parsable body
						// even on failure.
						CtrlPopup.UpdateMessage (nr.JsonData);
						CtrlPopup.MakeList ();
					}

					GuildMessageData newData = new GuildMessageData();
					if(nr.JsonData["data"]["guild_message"]!=null&&nr.JsonData["data"]["guild_message"].IsArray)
					{
						for(int i = 0; i < nr.JsonData["data"]["guild_message"].Count;++i) {
							GuildMessageData dummy = new GuildMessageData();
							dummy.Set(nr.JsonData["data"]["guild_message"][i]);
							if(data.id == dummy.id) {
								newData.Set(nr.JsonData["data"]["guild_message"][i]);
							}
						}
					}

					if (CtrlNotice != null) {
						CtrlNotice.UpdateUI(newData);
					}
					
					// Closes immediately without the close animation and leaves the registered
					// back-key event in place.
					Destroy(this.gameObject);
				}
				
				// Reached on both paths, re-enabling the back button and removing the loading
				// window opened at the start.
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}
	}
}
