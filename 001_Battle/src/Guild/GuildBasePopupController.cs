/*
 * Runs the guild settings popup: it unlocks buttons by the player's guild role, opens an edit or
 * confirm popup for each button, and sends the chosen change to a guild endpoint on the server.
 * Init must run first, because it sets the button states and subscribes every button. Each request
 * coroutine follows the same order: disable the back button, show a loading window, send the guild
 * id and value, poll until done, refresh the guild top screen and the button states, then
 * re-enable the back button and remove the loading window. Guild and user state is read from the
 * GameDataManager singleton at the moment of use, not cached in fields. Withdrawal and dissolution
 * share one coroutine, which picks its message from the role and then returns to the Mypage scene.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System.Collections;
using UniRx;

namespace Guild
{
	/// <summary>
	/// Every popup built here is parented to the GameUIManager canvas and reset with
	/// InitRectTransform(pop, Vector3.one) before it is filled in, so it fills the shared UI root
	/// rather than staying where the prefab was placed.
	/// </summary>
	public class GuildBasePopupController : MonoBehaviourCustom
    {
	    /// <summary>
	    /// These paths are relative and are joined to GetServerProgramPath() at request time, so
	    /// the server base path is never stored here.
	    /// </summary>
	    private const string guildIconChangeUrl = "api/guild/set/icon";
	    private const string guildNameChangeUrl = "api/guild/set/name";
	    private const string introductionChangeUrl = "api/guild/set/introduction";
	    private const string policyChangeUrl = "api/guild/set/policy";
	    private const string activeTimeChangeUrl = "api/guild/set/active_time";
	    private const string approveChangeUrl = "api/guild/set/approve";

	    /// <summary>
	    /// ChangeIcon builds its request from this constant, and sends the icon id under the "icon"
	    /// key with the guild id.
	    /// </summary>
	    private const string iconChangeUrl = "api/guild/set/icon";
	    /// <summary>
	    /// GuildWithdrawal posts here both for a member leaving and for a master dissolving a
	    /// guild; the call passes no query parameters, unlike the other endpoints here.
	    /// </summary>
	    private const string guildWithdrawalUrl = "api/guild/request/leave";
	    private const string guildDissolutionUrl = "";

		/// <summary>
		/// GetApplicantData sends only the guild id here and reads the pending join requests from
		/// data.request in the response.
		/// </summary>
		private const string GetApplicantUrl = "api/guild/request/list/guild";


		/// <summary>
		/// The buttons are subscribed once in Init; SetButtonInteractable decides which of them can
		/// be pressed for the current role.
		/// </summary>
		public Button IconChangeBtn;
        public Button GuildNameChangeBtn;
        public Button IntroductionChangeBtn;
        public Button GuildPolicyBtn;
        public Button ActiveTimeBtn;
        public Button RequestSettingBtn;
        public Button RequestConfirmBtn;

        /// <summary>
        /// Edit prefabs, each instantiated fresh on every button press and destroyed when its flow
        /// ends.
        /// </summary>
        public GameObject GuildNameChangePre;
        public GameObject GuildIntroductionChangePre;
        public GameObject ActiveTimeChangePre;
        public GameObject PolicyChangePre;
        public GameObject ApproveChangePre;

        /// <summary>
        /// Shown by MakeJemEmptyPopup when the player's free plus paid jems are below the rename
        /// cost.
        /// </summary>
        public GameObject JemEmptyPopupPre;


        public Button GuildDissolutionBtn;
        public Button GuildWithdrawalBtn;

        /// <summary>
        /// WaitBack sets its "SceneFlag" bool to false to play the closing animation before this
        /// object is destroyed.
        /// </summary>
        public Animator SceneAnim;

        /// <summary>
        /// Badge that SetButtonInteractable shows while user_guild_join_request_count is above
        /// zero, e.g. 3 pending requests shows it and 0 hides it.
        /// </summary>
        public GameObject RequestBalloon;


        /// <summary>
        /// Prefab that WaitBack instantiates on the canvas for the duration of the close animation
        /// and destroys together with this popup.
        /// </summary>
        public GameObject Collider;


        public GuildBasePopupController()
        {
	        
        }



		/// <summary>
		/// Re-run after every server change so the badge and button states follow any change of
		/// role or request count. Only three GuildRole values are handled; any other role value
		/// leaves every button as it was. IconChangeBtn and GuildWithdrawalBtn are never made
		/// non-interactable here.
		/// </summary>
		public void SetButtonInteractable()
		{
	        // The count comes from shared game data, so it reflects the last value the server
	        // stored there, not a fresh fetch.
	        if (Singleton<GameDataManager>.Instance.user_guild_join_request_count > 0)
		        RequestBalloon.SetActive(true);
	        else
		        RequestBalloon.SetActive(false);

			switch((GuildRole) Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role)
			{
				// A master gets every edit button enabled and a different label on the icon button
				// than the other roles.
				case GuildRole.Master:  //マスター
				{
					IconChangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "称号変更";
					GuildNameChangeBtn.interactable			= true;
					IntroductionChangeBtn.interactable		= true;
					GuildPolicyBtn.interactable				= true;
					ActiveTimeBtn.interactable				= true;
					RequestSettingBtn.interactable			= true;
					RequestConfirmBtn.interactable			= true;
					GuildDissolutionBtn.interactable		= true;
					break;
				}
				// A sub-master case turns off only the name, introduction and dissolution buttons;
				// the policy, active time and request buttons keep whatever state they already
				// had.
				case GuildRole.SubMaster:  //サブマスター
				{
					IconChangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "称号一覧";
					GuildNameChangeBtn.interactable			= false;
					GuildDissolutionBtn.interactable		= false;
					IntroductionChangeBtn.interactable		= false;
					break;
				}
				// A plain member has every edit and dissolution button disabled; only the icon
				// list and withdrawal buttons remain as they were.
				case GuildRole.Member:  //一般メンバー
				{
					IconChangeBtn.transform.FindChild("Text").GetComponent<Text>().text = "称号一覧";
					GuildNameChangeBtn.interactable			= false;
					IntroductionChangeBtn.interactable		= false;
					GuildPolicyBtn.interactable				= false;
					ActiveTimeBtn.interactable				= false;
					RequestSettingBtn.interactable			= false;
					RequestConfirmBtn.interactable			= false;
					GuildDissolutionBtn.interactable		= false;
					break;
				}
			}
		}

        public void Init()
        {
	        // Button states are set before subscribing so the first frame already shows the right
	        // role. Each subscription below ignores clicks made with two or more fingers or while
	        // Escape is held, and AddTo(this) disposes it with this component; calling Init a
	        // second time would add a second handler to each button.
	        SetButtonInteractable();
	        
			
			
			//アイコン変更
			IconChangeBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The icon list popup is created for every role; whether it can change the
					// icon is decided by the master flag passed in its Data.
					var pop = Instantiate(Singleton<GuildObjects>.Instance.GuildIconListPre);
					pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
					var com  = pop.GetComponent<GuildIconListController>();

					var _role = (GuildRole)Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role;
					var userGuildData = Singleton<GameDataManager>.Instance.userGuildData.Data;
					// Data carries the owned icons, the current icon id and true only for a
					// master, which the list controller uses for editing.
					var data = new GuildIconListController.Data(userGuildData.icons, userGuildData.icon_id, _role == GuildRole.Master);
					// The close callback only destroys the list popup; it does not refresh this
					// controller.
					data.closeCallback = () =>
					{
						Destroy(pop);
					};

					// Create fills the list from the data before Observe starts listening for
					// input on it.
					com.Create(data);
					com.Observe();
					// Non-masters leave without setting IconChangeCallback, so picking an icon
					// never sends a request for them.
					if (_role != GuildRole.Master)
						return;

					// The callback is attached after Create and Observe; a chosen id starts
					// ChangeIcon on this component, so the request stops if this popup is
					// destroyed.
					com.IconChangeCallback = (int id) =>
					{
						StartCoroutine(ChangeIcon(id));
					};
				}).AddTo(this);

			//グループ名

	        

	        
			GuildNameChangeBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// Name editing goes through MakeChangeGuildNamePopup, which adds the NG word,
					// empty name and jem checks before sending.
					MakeChangeGuildNamePopup();
				}).AddTo(this);


			//グループ紹介
			IntroductionChangeBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// Opens the introduction editor, which checks NG words before sending
					// anything.
					MakeChangeIntroductionPopup();
				}).AddTo(this);


			//加入条件設定
			GuildPolicyBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The policy prefab reports the chosen option as an int, which ChangePolicy
					// sends unchanged as the "policy" value.
					var pop = Instantiate(PolicyChangePre);
					pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
					pop.GetComponent<GuildChangePolicyController>().Init((int id) =>
					{
						StartCoroutine(ChangePolicy(id));
					});
				}).AddTo(this);


			//活動時間
			ActiveTimeBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The chosen option id is passed to ChangeActiveTime and sent as
					// "active_time".
					var pop = Instantiate(ActiveTimeChangePre);
					pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
					pop.GetComponent<GuildChangeActiveTimeController>().Init((int id) =>
					{
						StartCoroutine(ChangeActiveTime(id));
					});
				}).AddTo(this);


			//申請設定
			RequestSettingBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The chosen option id is passed to ChangeApprove and sent as "approve".
					var pop = Instantiate(ApproveChangePre);
					pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
					pop.GetComponent<GuildChangeApproveController>().Init((int id) =>
					{
						StartCoroutine(ChangeApprove(id));
					});
				}).AddTo(this);


			
			//申請確認
			RequestConfirmBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The applicant list is fetched first; its popup opens only after the request
					// completes.
					StartCoroutine(GetApplicantData());
				}).AddTo(this);

			//グループ解散
			GuildDissolutionBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// Dissolution is refused while the member list holds more than one entry; with
					// only the player left (Count 1) the confirmation opens.
					if (Singleton<GameDataManager>.Instance.userGuildData.Data.member.Count > 1)
					{
						MakeCannotGuildDissolutionPopup();
					}
					else
					{
						MakeGuildDissolutionPopup();
					}
				}).AddTo(this);


			//グループ脱退
			GuildWithdrawalBtn
				.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// A master is sent to the refusal popup; sub-masters and members get the
					// withdrawal confirmation.
					if ((GuildRole)Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role == GuildRole.Master)
					{
						MakeCannotGuildWithdrawalPopup();
					}
					else
					{
						MakeGuildWithdrawalPopup();
					}
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				// The back button closes this whole settings popup through WaitBack instead of
				// destroying it at once.
				StartCoroutine(WaitBack());
			});
        }


        /// <summary>
        /// Closes the settings popup with its animation. The back button is disabled for the 0.3
        /// second wait so it cannot start a second close.
        /// </summary>
        private IEnumerator WaitBack()
        {
			// The collider object is placed on the canvas first and destroyed last, so it spans
			// the whole close animation.
			var col = Instantiate(Collider);
			col.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(col, Vector3.one);
			Singleton<BackButtonManager>.Instance.SetEneble(false);
            SceneAnim.SetBool("SceneFlag", false);
            // The wait length is tied to the closing animation started by SceneFlag; a shorter
            // wait would destroy the object mid-animation.
            yield return new WaitForSeconds(0.3f);
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            // Unity's Destroy takes effect at the end of the frame, so the coroutine still reaches
            // Destroy(col) after scheduling its own object's removal.
            Destroy(gameObject);
	        Destroy(col);
        }



		/// <summary>
		/// Sends the new policy id with the guild id. The success popup appears only when nr.Error
		/// is null, but the refresh and back-button re-enable run on both success and failure.
		/// </summary>
		private IEnumerator ChangePolicy(int id)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			var QueryParams = new Dictionary<string, string>();
			QueryParams.Add("policy",		id.ToString());
			QueryParams.Add("guild_id",		Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			// The using block disposes the request once the result has been handled.
			using(var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + policyChangeUrl, QueryParams))
			{
				// Yields one frame at a time until the download reports done.
				while(!nr.IsDone)
				{
					yield return 0;
				}
				if(nr.Error == null)
				{
					// The title prefix comes from guild_exchange_name in the server config, so the
					// wording follows the server's name for a guild.
					Make01MidPopup("変更完了", GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "方針を変更しました。", null);
				}
				// The refresh reads back the shared guild data, so the button states and top
				// screen show whatever that data holds after the request.
				SetButtonInteractable();
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// Same request and refresh sequence as ChangePolicy, sending the chosen id as
		/// "active_time".
		/// </summary>
		private IEnumerator ChangeActiveTime(int id)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			var QueryParams = new Dictionary<string, string>();
			QueryParams.Add("active_time",	id.ToString());
			QueryParams.Add("guild_id",		Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			using(var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + activeTimeChangeUrl, QueryParams))
			{
				while(!nr.IsDone)
				{
					yield return 0;
				}
				if(nr.Error == null)
				{
					Make01MidPopup("変更完了", "活動時間を変更しました。", null);
				}
				SetButtonInteractable();
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// Same request and refresh sequence as ChangePolicy, sending the chosen id as "approve".
		/// </summary>
		private IEnumerator ChangeApprove(int id)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			var QueryParams = new Dictionary<string, string>();
			QueryParams.Add("approve",	id.ToString());
			QueryParams.Add("guild_id",		Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			using(var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + approveChangeUrl, QueryParams))
			{
				while(!nr.IsDone)
				{
					yield return 0;
				}
				if(nr.Error == null)
				{
					Make01MidPopup("変更完了", "承認設定を変更しました。", null);
				}
				SetButtonInteractable();
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}


		/// <summary>
		/// Sends the chosen icon id. There is no success popup here; after the request finishes the
		/// chat guild info, the top screen and the buttons are refreshed whatever nr.Error holds.
		/// </summary>
		private IEnumerator ChangeIcon(int id)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			
			var QueryParams = new Dictionary<string, string>();
			QueryParams.Add("icon", id.ToString());
			QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + iconChangeUrl, QueryParams))
			{
				while(!nr.IsDone)
				{
					yield return 0;
				}

				// The chat side is told to reload its guild info by guild id so the change also
				// appears there.
				Singleton<GameChatManager>.Instance.ctrlGuild.ChangeGuildInfo(Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				SetButtonInteractable();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// Loads pending join requests and opens the applicant list with them. The back button
		/// stays disabled from the start of the request until the list popup exists.
		/// </summary>
		private IEnumerator GetApplicantData()
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            var QueryParams                     = new Dictionary<string, string>();
            QueryParams.Add("guild_id",         Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());

            using(var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + GetApplicantUrl, QueryParams))
            {
                while(!nr.IsDone) {
                    yield return 0;
				}

				// The top screen and button states are refreshed before the list is built, so the
				// badge reflects the current request count.
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				SetButtonInteractable();
				
				List<GuildRequestData> GuildRequestDataList = new List<GuildRequestData>();
				// The request list is read only when data.request exists, is non-null and is an
				// array; otherwise the popup opens with an empty list.
				if (nr.JsonData["data"].KeyExists("request") && nr.JsonData["data"]["request"] != null && nr.JsonData["data"]["request"].IsArray)
				{
					// Each array element becomes one GuildRequestData in array order, e.g. a
					// response with 3 requests gives a list of 3 entries.
					for (int i = 0; i < nr.JsonData["data"]["request"].Count; ++i)
					{
						GuildRequestData data = new GuildRequestData();
						data.Set(nr.JsonData["data"]["request"][i]);
						GuildRequestDataList.Add(data);
					}
				}

	            GameObject pop = Instantiate(Singleton<GuildObjects>.Instance.ApplicantPre) as GameObject;
                pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
				GuildApplicantListController com = pop.GetComponent<GuildApplicantListController>();
				// The list controller receives this controller as well as the list, so it can call
				// back into it.
				com.Init(this, GuildRequestDataList);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
		        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	        }
		}


		/// <summary>
		/// Leaves or dissolves the guild, depending on the role passed by the confirmation popup.
		/// DeleteLastEvent drops the confirmation popup's back-button event, because that popup is
		/// destroyed here without its close animation.
		/// </summary>
		private IEnumerator GuildWithdrawal(int role, GameObject pop)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
	        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
	        // The guild name is read before the request so the completion message uses the name as
	        // it stood when the request was sent.
	        string name = Singleton<GameDataManager>.Instance.userGuildData.Data.name;
	        long id = Singleton<GameDataManager>.Instance.userGuildData.Data.id;
            
            using(var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildWithdrawalUrl))
            {
                while(!nr.IsDone) {
                    yield return 0;
				}
				// On failure no message is shown; the screen and buttons are only refreshed and
				// the player stays in the guild UI.
				if(nr.Error != null)
				{
					Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
					SetButtonInteractable();
				}
				else
				{
					// Only the completion text depends on the role: a master's request reports
					// dissolution, any other role reports withdrawal. In both cases pressing OK
					// changes the scene to Mypage. A role outside these three cases shows nothing.
					switch(role)
					{
						case (int)GuildRole.Master:  //マスター
						{
							Make01MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "解散完了", name + "を解散しました。", () =>
							{
								Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
							});
							break;
						}
						case (int)GuildRole.Member:  //一般メンバー
						case (int)GuildRole.SubMaster:  //サブマスター
						{
							Make01MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "脱退完了", name + "を脱退しました。", () =>
							{
								Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
							});
							break;
						}
					}
				}
				// The confirmation popup is removed directly, with no close animation, whether the
				// request failed or succeeded.
				if(pop != null)
					Destroy(pop);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
		        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	        }
		}

		/// <summary>
		/// Sends the edited introduction. The editor popup is closed with its animation only after
		/// the request has finished.
		/// </summary>
		private IEnumerator ChangeIntroduction(string introduction, GameObject pop)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // The editor's back-button event is removed before the request so back cannot close it
            // while the request is in flight.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

            var QueryParams                     = new Dictionary<string, string>();
            QueryParams.Add("guild_id",         Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("introduction",     introduction);
            using(var nr=
		        Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + introductionChangeUrl, QueryParams))
            {
                while(!nr.IsDone) {
                    yield return 0;
				}

				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				if (nr.Error == null)
				{
					Make01MidPopup("変更完了", "紹介文を変更しました。", null);
				}
				if(pop != null)
				{
                    // The back button is disabled for the close animation, but the line after this
                    // block re-enables it right away; the animation callback enables it again when
                    // the popup is destroyed.
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    pop.GetComponent<PopupObjects>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(pop);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
				}
                Singleton<BackButtonManager>.Instance.SetEneble(true);
		        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	        }
		}


		/// <summary>
		/// Sends the new guild name. A successful change also tells the chat side to reload guild
		/// info, and the editor popup is then destroyed without animation.
		/// </summary>
		private IEnumerator ChangeGuildName(string name, GameObject pop)
		{
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

	        var QueryParams = new Dictionary<string, string>();
            QueryParams.Add("guild_id",         Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
            QueryParams.Add("name",     name);
            using(var nr=
		        Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + guildNameChangeUrl, QueryParams))
            {
                while(!nr.IsDone) {
                    yield return 0;
				}

				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				if (nr.Error == null)
				{
					// The message joins the configured guild name, the literal text and the new
					// name over three lines.
					Make01MidPopup("変更完了", GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "名を\n" + name + "に\n変更しました。", null);
					Singleton<GameChatManager>.Instance.ctrlGuild.ChangeGuildInfo(Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
				}
				if(pop != null)
				{
					Destroy(pop);
				}
                Singleton<BackButtonManager>.Instance.SetEneble(true);
		        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
	        }
		}






		/// <summary>
		/// Shows a one-button message popup. The optional action runs only after the close
		/// animation has finished, just before the popup is destroyed. Both the OK button and the
		/// back button take this path, and only the OK path also calls DeleteLastEvent.
		/// </summary>
		public void Make01MidPopup(string titleText, string detailText, Action action)
		{
			var pop = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text = titleText;
			com.detailText.text = detailText;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// Back is disabled while the popup animates out, so a second close cannot
					// start on a popup being destroyed.
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						// action may be null; callers pass null for a message with no follow-up.
						if(action != null)
							action();
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					if(action != null)
						action();
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}



		// ジェム不足ポップアップ
		private void MakeJemEmptyPopup()
		{
			// Tells the player they lack jems and offers the shop. The count shown is PurchasePaid
			// plus PurchaseFree, the same total the rename check compares against.
			var pop = Instantiate(JemEmptyPopupPre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text				= "ジェム不足";
			com.detailText.text				= "ジェムが不足しています。\nジェムを購入しますか？";
			com.numText.text					= (Singleton<GameDataManager>.Instance.userData.PurchasePaid + Singleton<GameDataManager>.Instance.userData.PurchaseFree).ToString();


			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						// The shop UI opens only after the close animation, so the two popups do
						// not overlap.
						Singleton<GameUIManager>.Instance.ctrlShop.MakeShopUI();
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Shows a two-button confirm popup. Unlike Make01MidPopup, the action runs at once on OK,
		/// before the close animation starts. The OK label defaults to "OK" when positiveText is
		/// omitted.
		/// </summary>
		private void Make02MidPopup(string titleText, string detailText, Action action, string positiveText = "OK")
		{
			var pop = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text = titleText;
			com.detailText.text = detailText;
			com.positiveText.text = positiveText;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					// Any request started by the action runs while this popup is still animating
					// out.
					if(action != null)
						action();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Opens the introduction editor, filled with the current introduction both in the input
		/// field and in the preview text.
		/// </summary>
		private void MakeChangeIntroductionPopup()
		{
			var pop = Instantiate(GuildIntroductionChangePre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.inputFieldFix.text = Singleton<GameDataManager>.Instance.userGuildData.Data.introduction;
			com.detailText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.introduction;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					//禁止ワード入力チェック
					if (com.inputFieldFix.SetNgWord() || com.inputFieldFix.SetNgWord())
					{
						// When the NG word check on the input reports a hit, an error popup opens
						// and nothing is sent.
						MakeNGWordPopup("変更エラー", "紹介文に禁止ワードが含まれています。", com.inputFieldFix);
						return;
					}

					// The text sent is the preview text, which holds the last value accepted by
					// GetTextConfig rather than the raw input.
					StartCoroutine(ChangeIntroduction(com.detailText.text, pop));
				}).AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});

			// prevStr holds the last accepted text; each edit passes it to GetTextConfig with 20
			// and 2, and the result becomes the new accepted text and the preview.
			string prevStr = string.Empty;
			com.inputFieldFix.onValueChange.AsObservable().Subscribe(_ =>
			{
				prevStr = com.inputFieldFix.GetTextConfig(20, 2, prevStr);
				com.detailText.text = prevStr;
			});
		}

		/// <summary>
		/// Opens the rename editor. OK stays disabled until the input changes at least once, so
		/// resubmitting the unchanged name takes an edit first.
		/// </summary>
		private void MakeChangeGuildNamePopup()
		{
			var pop = Instantiate(GuildNameChangePre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.inputFieldFix.text = Singleton<GameDataManager>.Instance.userGuildData.Data.name;
			com.positiveBtn.interactable = false;

			// A cost below 1 hides both cost text objects and uses a plain save label; otherwise
			// the label names the jem cost.
			if (Singleton<GuildManager>.Instance.ChangeNameUseJem < 1)
			{
				pop.GetComponent<GuildChangeNameController>().TextObj_1.SetActive(false);
				pop.GetComponent<GuildChangeNameController>().TextObj_2.SetActive(false);
				com.positiveText.text = "変更を保存";
			}
			else
			{
				com.positiveText.text = Singleton<GuildManager>.Instance.ChangeNameUseJem + "ジェムで\n変更を保存";
			}

			com.inputFieldFix.onValueChange.AsObservable().Subscribe(_ =>
			{
				com.positiveBtn.interactable = true;
			});

			// The cost number is written into detailText for the popup to show.
			com.detailText.text = Singleton<GuildManager>.Instance.ChangeNameUseJem.ToString();

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// A name that is empty or only whitespace opens MakeNonGuildNamePopup instead.
					// The check trims the text, but the untrimmed input is what gets sent.
					if (!string.IsNullOrEmpty(com.inputFieldFix.text.Trim()))
					{
						//禁止ワード入力チェック
						if (com.inputFieldFix.SetNgWord())
						{
							MakeNGWordPopup("変更エラー", GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "名に禁止ワードが含まれています。", com.inputFieldFix);
							return;
						}

						// The check adds free and paid jems against the cost: with a cost of 100,
						// 30 free plus 80 paid gives 110 and the confirmation opens, while 30 plus
						// 60 gives 90 and the shortage popup opens. A cost of 0 always passes.
						if (Singleton<GameDataManager>.Instance.userData.PurchaseFree + Singleton<GameDataManager>.Instance.userData.PurchasePaid >= Singleton<GuildManager>.Instance.ChangeNameUseJem)
						{
							if (Singleton<GuildManager>.Instance.ChangeNameUseJem < 1)
							{
								Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "名変更確認", "名前を変更しますか？", () =>
								{
									// The name is read from the input when the confirmation is
									// accepted, not when this button was pressed.
									StartCoroutine(ChangeGuildName(com.inputFieldFix.text, pop));
								});
							}
							else
							{
								Make02MidPopup(GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "名変更確認", Singleton<GuildManager>.Instance.ChangeNameUseJem + "ジェムを消費して名前を変更しますか？", () =>
								{
									StartCoroutine(ChangeGuildName(com.inputFieldFix.text, pop));
								});
							}
						}
						else
						{
							MakeJemEmptyPopup();
						}
					}
					else
					{
						MakeNonGuildNamePopup();
					}
				}).AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});

		}

		/// <summary>
		/// Asks for withdrawal confirmation. OK passes the current role and this popup to
		/// GuildWithdrawal, which destroys the popup when the request ends.
		/// </summary>
		private void MakeGuildWithdrawalPopup()
		{
			var pop = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text		= GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "脱退確認";
			com.detailText.text		= Singleton<GameDataManager>.Instance.userGuildData.Data.name + "を脱退しますか？";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					// The role is read at press time, so a role change made since the popup opened
					// is used.
					StartCoroutine(GuildWithdrawal(Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role, pop));
				}).AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}


		/// <summary>
		/// Refusal shown to a master who tries to withdraw; it only closes itself and sends
		/// nothing.
		/// </summary>
		private void MakeCannotGuildWithdrawalPopup()
		{
			var pop = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text		= "脱退確認";
			com.detailText.text		= GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "マスターは脱退できません。\nサブマスター、メンバーのみ脱退できます。";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Asks for dissolution confirmation and runs the same GuildWithdrawal coroutine, which
		/// reports dissolution when the role passed in is master.
		/// </summary>
		private void MakeGuildDissolutionPopup()
		{
			var pop = Instantiate(Resources.Load("Popup02Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "解散確認";
			com.detailText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.name + "を解散しますか？";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					StartCoroutine(GuildWithdrawal(Singleton<GameDataManager>.Instance.userGuildData.GetMyMemberData().role, pop));
				}).AddTo(this);

			com.negativeBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Shows a dissolution completed message for the given name; both closing paths change the
		/// scene to Mypage before destroying the popup.
		/// </summary>
		private void MakeDoneGuildDissolutionPopup(string name)
		{
			var pop = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "解散完了";
			com.detailText.text = name + "を解散しました。";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<GameSceneManager>.Instance.ChangeScene(SCENE_NAME.Mypage);
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Refusal shown when other members remain in the guild; it only closes itself.
		/// </summary>
		private void MakeCannotGuildDissolutionPopup()
		{
			var pop = Instantiate(Resources.Load("Popup01Medium")) as GameObject;
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
			PopupObjects com = pop.GetComponent<PopupObjects>();

			com.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "解散";
			com.detailText.text = "自分以外のメンバーが" + GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "内にいる場合、\n" + GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "の解散を行うことはできません。";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}


		/// <summary>
		/// Reports an NG word in the given input field. On both closing paths SetNgWord(true) is
		/// called on that field before the close animation starts. Returns the popup object.
		/// </summary>
		GameObject MakeNGWordPopup(string title, string detail, InputField_Fix input)
		{
			var obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

			var com  = obj.GetComponent<PopupObjects>();

			com.titleText.text = title;
			com.detailText.text = detail;

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					
					input.SetNgWord(true);
					
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(obj);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				
				input.SetNgWord(true);
				
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
			return obj;
		}

		/// <summary>
		/// Reports that the guild name is empty; it only closes itself and returns the popup
		/// object.
		/// </summary>
		GameObject MakeNonGuildNamePopup()
		{
			var obj = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);

			var com  = obj.GetComponent<PopupObjects>();

			com.titleText.text = "確認";
			com.detailText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name + "名が未入力です。";

			com.positiveBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2)
				.Where(_ => !Input.GetKey(KeyCode.Escape))
				.Subscribe( _ =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(obj);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);
			
			// BackButtonの処理
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Destroy(obj);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
			return obj;
		}
    }
}
