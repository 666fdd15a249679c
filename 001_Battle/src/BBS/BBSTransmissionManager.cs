/*
 * Sends bulletin-board requests of six kinds to the server and routes each reply into BBSManager's
 * data and views. Transmission records whether back-button state should be saved, and in the
 * second overload also the entry to send, then starts TransmissionCoroutine. The coroutine shows a
 * loading window, posts the form built by CreatePostData to the address from GetURL, waits for
 * completion, and hands successful responses to TransmissionResult. Form fields come from
 * BBSManager's current quest, sort, offset, limit and search state. The kinds that read selectData
 * use the value from the most recent two-argument call.
 */
using System.Collections;
using System.Collections.Generic;

namespace BBS {

	public class BBSTransmissionManager : Singleton<BBSTransmissionManager> {
		/// <summary>
		/// Entry sent by the entry-based request kinds; it persists between calls.
		/// </summary>
		BBSBaseData selectData;
		/// <summary>
		/// Whether back-button state is cloned before a request and restored after it. It is false
		/// only for a GetList started from a link.
		/// </summary>
		bool isSaveCloneEvent = true;

		public void Transmission(TransmissionType type) {
			// For example, IsFromLink with GetList gives false; every other combination gives
			// true.
			isSaveCloneEvent = ! (Singleton<BBSManager>.Instance.IsFromLink && type == TransmissionType.GetList);
			StartCoroutine ("TransmissionCoroutine", type);
		}

		public void Transmission(TransmissionType type, BBSBaseData bbsData) {
			this.selectData = bbsData;
			isSaveCloneEvent = ! (Singleton<BBSManager>.Instance.IsFromLink && type == TransmissionType.GetList);
			StartCoroutine ("TransmissionCoroutine", type);
		}

		IEnumerator TransmissionCoroutine(TransmissionType type) {
			// Kinds other than GetList and Select are dropped whenever CheckPlayerReady(null)
			// returns true. In that case neither the loading window nor the connect flag is
			// touched.
			if (type != TransmissionType.GetList &&
				type != TransmissionType.Select) {
				if (Singleton<BBSManager>.Instance.LobbyStr.CheckPlayerReady (null)) {
					yield break;
				}
			}

			// isConnect stays true for the whole request and is cleared only at the end.
			GameDataManager.Instance.isConnect = true;

			string url = GetURL (type);
			GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			BackButtonManager.Instance.SetEneble(false);

			if (isSaveCloneEvent) {
				BackButtonManager.Instance.SetCloneDate ();
			}
			using (var response = NetworkManager.Instance.Download (url, CreatePostData (type))) {
				// Polls once per frame until the download reports it is done.
				while (!response.IsDone) {
					yield return 0;
				}

				GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow ();
				// The back button stays disabled while results are processed. It is re-enabled
				// only after one further frame.
				BackButtonManager.Instance.SetEneble(false);

				if (response.Error == null) {
					TransmissionResult (type, response);
				}else{
					// On error only Favorite reacts, by resetting the reply balloon button; other
					// kinds leave all state unchanged.
					if (type == TransmissionType.Favorite) {
						Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
					}
				}
				yield return 0;
				BackButtonManager.Instance.SetEneble(true);

				if (isSaveCloneEvent) {
					BackButtonManager.Instance.SetPrevData ();
				}
				// Resets the flag so the next request saves back-button state unless told
				// otherwise.
				isSaveCloneEvent = true;

				GameDataManager.Instance.isConnect = false;
			}
		}

		/// <summary>
		/// Maps the kind to an API path, appends it to the server program path and passes the
		/// result through NetworkManager.GetUrl. A kind with no case yields only the program path.
		/// </summary>
		string GetURL(TransmissionType type) {
			string path = string.Empty;
			switch (type) {
			case TransmissionType.GetList:
				path = "api/bbs/list";
				break;
			case TransmissionType.NewContribution:
				path = "api/bbs/post";
				break;
			case TransmissionType.Reply:
				path = "api/bbs/reply";
				break;
			case TransmissionType.Report:
				path = "api/bbs/report";
				break;
			case TransmissionType.Favorite:
				path = "api/bbs/favorite";
				break;
			case TransmissionType.Select:
				path = "api/bbs/select";
				break;
			}
			var url = NetworkManager.Instance.GetUrl(GameDataManager.Instance.GetServerProgramPath() + path);
			return url;
		}

		/// <summary>
		/// Postパラメーターを作ります
		/// </summary>
		/// <returns>The post data.</returns>
		Dictionary<string, string> CreatePostData(TransmissionType type) {
			Dictionary<string, string> postData = new Dictionary<string, string>();

			// qtype is the quest type as an int, overridden to 1000 for Raid and 2000 for
			// GuildRaid events.
			int temp = (int)Singleton<BBSManager>.Instance.QuestType;
			if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.Raid) {
				temp = 1000;
			} else if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.GuildRaid) {
				temp = 2000;
			}

			// NewContribution sends PostSortType and every other kind sends CurrentSortType.
			int unsortedFlg = type == TransmissionType.NewContribution ? (int)Singleton<BBSManager>.Instance.PostSortType + 1 : (int)Singleton<BBSManager>.Instance.CurrentSortType + 1;
			switch (type) {
			case TransmissionType.GetList:
				postData.Add ("qid", GetTransmissionQuestID ());
				postData.Add ("qtype", temp.ToString ());
				postData.Add ("sort", unsortedFlg.ToString ()); // サーバー上のマスター的には＋1のほうがラクっぽい
				postData.Add ("offset", Singleton<BBSManager>.Instance.CurrentOffset.ToString ());
				postData.Add ("limit", Singleton<BBSManager>.Instance.CurrentLimit.ToString ());
				postData.Add ("search", Singleton<BBSManager>.Instance.currentSearchWard);
				break;
			case TransmissionType.NewContribution:
				postData.Add ("qid", GetTransmissionQuestID ());
				postData.Add ("qtype", temp.ToString ());
				postData.Add ("sort", unsortedFlg.ToString ()); // サーバー上のマスター的には＋1のほうがラクっぽい
				postData.Add ("offset", Singleton<BBSManager>.Instance.CurrentOffset.ToString ());
				postData.Add ("limit", Singleton<BBSManager>.Instance.CurrentLimit.ToString ());
				postData.Add ("title", selectData.title);
				postData.Add ("content", selectData.content);
				postData.Add ("category", selectData.content_category.ToString ());
				postData.Add ("murl", selectData.movie_url);
				postData.Add ("search", Singleton<BBSManager>.Instance.currentSearchWard);
				break;
			case TransmissionType.Reply:
				postData.Add ("bid", selectData.id.ToString ());
				postData.Add ("sort", unsortedFlg.ToString ()); // サーバー上のマスター的には＋1のほうがラクっぽい
				postData.Add ("offset", Singleton<BBSManager>.Instance.CurrentOffset.ToString ());
				postData.Add ("limit", Singleton<BBSManager>.Instance.CurrentLimit.ToString ());
				postData.Add ("title", selectData.title);
				postData.Add ("content", selectData.content);
				postData.Add ("category", selectData.content_category.ToString ());
				postData.Add ("content_id", selectData.content_id.ToString ());
				postData.Add ("murl", selectData.movie_url);
				postData.Add ("search", Singleton<BBSManager>.Instance.currentSearchWard);
				break;
			case TransmissionType.Report:
				postData.Add ("bid", selectData.id.ToString ());
				// reply_type is "1" when reply_index is positive and "0" otherwise.
				postData.Add ("reply_type", selectData.reply_index > 0 ? "1" : "0");
				postData.Add ("rtype", selectData.content_category.ToString ());
				postData.Add ("content", selectData.content);
				break;
			case TransmissionType.Favorite:
				postData.Add ("bid", selectData.id.ToString ());
				postData.Add ("reply_type", selectData.reply_index > 0 ? "1" : "0");
				postData.Add ("sort", unsortedFlg.ToString ()); // サーバー上のマスター的には＋1のほうがラクっぽい
				postData.Add ("offset", Singleton<BBSManager>.Instance.CurrentOffset.ToString ());
				postData.Add ("limit", Singleton<BBSManager>.Instance.CurrentLimit.ToString ());
				postData.Add ("content_id", selectData.content_id.ToString ());
				postData.Add ("search", Singleton<BBSManager>.Instance.currentSearchWard);
				break;
			case TransmissionType.Select:
				// Select sends only the entry id.
				postData.Add ("bid", selectData.id.ToString ());
				break;
			}
			return postData;
		}

		void TransmissionResult (TransmissionType type, NetworkManager.NetworkResponse response) {
			// Only a first page (CurrentOffset 0) of GetList or NewContribution replaces the board
			// data; every other response is appended. Event data is set from every successful
			// response.
			if (Singleton<BBSManager>.Instance.CurrentOffset == 0){
				if (type == TransmissionType.GetList || 
					type == TransmissionType.NewContribution) {
					Singleton<BBSManager>.Instance.BBSData.SetData (response.JsonData);
				}else{
					Singleton<BBSManager>.Instance.BBSData.AddData (response.JsonData);
				}
			} else{
				Singleton<BBSManager>.Instance.BBSData.AddData (response.JsonData);
			}
			Singleton<BBSManager>.Instance.BBSEventData.SetData (response.JsonData);

			switch (type) {
			case TransmissionType.GetList:
				// A first page rebuilds the quest info and the main list, while later offsets
				// append rows to the list.
				if (Singleton<BBSManager>.Instance.CurrentOffset == 0) {
					Singleton<BBSQuestInfoController>.Instance.Init ();
					Singleton<BBSManager>.Instance.MakeMainList ();
				} else {
					Singleton<BBSManager>.Instance.AddDownListData ();
				}
				break;
			case TransmissionType.NewContribution:
				Singleton<BBSManager>.Instance.UpdatePost ();
				break;
			case TransmissionType.Reply:
				Singleton<BBSManager>.Instance.UpdateReply ();
				break;
			case TransmissionType.Report:
				// Report only updates stored data and refreshes no view.
				break;
			case TransmissionType.Favorite:
				Singleton<BBSManager>.Instance.UpdateFavorite ();
				break;
			case TransmissionType.Select:
				Singleton<BBSQuestInfoController>.Instance.Init ();
				Singleton<BBSManager>.Instance.UpdateReplyFromLink ();
				break;
			}
		}

		/// <summary>
		/// QUEST, BATTLESTEP and GuildRaid look up their cached tables by difficulty then quest,
		/// while Raid and other event multi quests look up by quest then difficulty. Any other
		/// quest type returns QuestID unchanged.
		/// </summary>
		public string GetTransmissionQuestID() {
			if (Singleton<BBSManager>.Instance.QuestType == GameDataManager.QuestType.QUEST) {
				return CacheManager.ZoneMasterData [Singleton<BBSManager>.Instance.DifficultyID.ToString ()] [Singleton<BBSManager>.Instance.QuestID.ToString ()].id.ToString ();
			} else if (Singleton<BBSManager>.Instance.QuestType == GameDataManager.QuestType.BATTLESTEP) {
				return CacheManager.BattleStepDifficultyMasterData [Singleton<BBSManager>.Instance.DifficultyID.ToString ()] [Singleton<BBSManager>.Instance.QuestID.ToString ()].id.ToString ();
			} else if (Singleton<BBSManager>.Instance.QuestType == GameDataManager.QuestType.EVENTMULTIQUEST) {
				if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.Raid) {
					return CacheManager.RaidQuestMasterData [Singleton<BBSManager>.Instance.QuestID.ToString()] [Singleton<BBSManager>.Instance.DifficultyID.ToString()].id.ToString();
				} else if (Singleton<BBSManager>.Instance.EventType == GameDataManager.EventType.GuildRaid) {
					return CacheManager.DimensionQuestMasterData [Singleton<BBSManager>.Instance.DifficultyID.ToString()] [Singleton<BBSManager>.Instance.QuestID.ToString()].id.ToString();
				} else {
					return CacheManager.EventMultiQuestMasterData [Singleton<BBSManager>.Instance.QuestID.ToString()] [Singleton<BBSManager>.Instance.DifficultyID.ToString()].id.ToString();
				}
			}
			return Singleton<BBSManager>.Instance.QuestID.ToString();
		}
	}
}
