/*
 * Drives the guild creation form: it keeps the choices in a CreateData object, opens sub-popups
 * for icon, policy, activity time and approval, and sends the request to the create endpoint. Init
 * must run first, since it creates createData, sets every choice to 1, paints labels and colors to
 * match, and wires every button and the back-button handler. Each sub-popup writes its result back
 * into createData through a callback and repaints the matching label. The create button checks the
 * name and forbidden words before starting the CreateGuild coroutine, which closes the form
 * through the request popup only on success.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

namespace Guild
{
	public class GuildCreatePopupController : MonoBehaviour
	{
		/// <summary>
		/// Path appended to the server program path when the create request is sent.
		/// </summary>
		private const string GuildCreateUrl = "api/guild/create";

		public Button CancelBtn;
		public RawImage IconImage;
		public UnityEngine.UI.InputField_Fix GuildNameInput;
		public UnityEngine.UI.InputField_Fix GuildIntroductionInput;
		public Text GuildIntroductionText;
		public Text GuildPolicyText;
		public Text ActiveTimeText;
		public Text RequestSettingText;
		public Button IconChangeBtn;
		public Button GuildPolicyBtn;
		public Button ActiveTimeBtn;
		public Button RequestSettingBtn;
		public GameObject GuildPolicySettingPre;
		public GameObject ActiveTimeSettingPre;
		public GameObject RequestSettingPre;
		public Button GuildCreateBtn;
		/// <summary>
		/// Current form choices; null until Init runs, and read by CreateGuild and by every
		/// sub-popup callback.
		/// </summary>
		private CreateData createData;
		public Image GuildPolicyBaseImage;
		public Image ActiveTimeBaseImage;
		public Image RequestSettingBaseImage;
		/// <summary>
		/// Popup passed to Init; CreateGuild asks it to close this form after a successful create.
		/// </summary>
		private GuildRequestPopupController CtrlPopup;

		/// <summary>
		/// Holds the ids that CreateGuild sends as the policy, active_time, approve and icon
		/// parameters.
		/// </summary>
		public class CreateData
		{
			public int icon_id;
			public int policy;
			public int activity_time;
			public int approve;
		}


		public void Init(GuildRequestPopupController ctrlPopup)
		{
			CtrlPopup = ctrlPopup;
			// Every choice starts at 1, so the master lookups below read the entries keyed "1".
			createData = new CreateData();
			createData.approve = 1;
			createData.activity_time = 1;
			createData.policy = 1;
			createData.icon_id = 1;

			ActiveTimeText.text = CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].name;
			GuildPolicyText.text = CacheManager.GuildPolicyMasterData[createData.policy.ToString()].name;

			Color32 c;
			c = new Color32();
			c.r = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].r;
			c.g = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].g;
			c.b = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].b;
			c.a = 255;
			GuildPolicyBaseImage.color = c;

			Color32 g;
			g = new Color32();
			g.r = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].r;
			g.g = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].g;
			g.b = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].b;
			g.a = 255;
			ActiveTimeBaseImage.color = g;

			// Same color as the non-zero branch of MakeRequestSettingPopup, matching the default
			// approve of 1.
			Color32 t;
			t = new Color32();
			t.r = 236;
			t.g = 171;
			t.b = 0;
			t.a = 255;
			RequestSettingBaseImage.color = t;

			//set icon
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, 13, createData.icon_id, false);

			// Input filter used on every button here: clicks are ignored with two or more touches
			// or while Escape is held.
			IconChangeBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				//Load iconlist
				GameObject pop = (GameObject)Instantiate(Singleton<GuildObjects>.Instance.GuildIconListPre);
				pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

				GuildIconListController thisctrl = pop.GetComponent<GuildIconListController>();
				// Only icons whose master entry has unlock equal to 1 are offered, keyed by id; a
				// repeated id would make Dictionary.Add throw.
				Dictionary<int, GuildIconData> icons = new Dictionary<int, GuildIconData>();
				foreach(var data in CacheManager.GuildIconsMasterData)
				{
					if(data.Value.unlock == 1)
					{
						icons.Add(data.Value.id, new GuildIconData ());
					}
				}

				GuildIconListController.Data popdata = new GuildIconListController.Data (icons, createData.icon_id, true);
				// Closing the list only destroys it; the chosen icon arrives separately through
				// IconChangeCallback.
				popdata.closeCallback = () =>
				{
					Destroy(pop);
				};

				thisctrl.Create(popdata);

				thisctrl.Observe ();

				// Assigned after Create and Observe; each change stores the new id and reloads the
				// preview image with it.
				thisctrl.IconChangeCallback = (int id) =>{
					createData.icon_id = id;
					GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, 13, createData.icon_id, false);
				};
			}).AddTo(this);

			GuildPolicyBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				MakeGuildPolicyPopup();
			}).AddTo(this);

			ActiveTimeBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				MakeActiveTimePopup();
			}).AddTo(this);

			RequestSettingBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				MakeRequestSettingPopup();
			}).AddTo(this);

			GuildCreateBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ =>{
				// A name of only whitespace counts as empty, but CreateGuild sends the untrimmed
				// text.
				if(!string.IsNullOrEmpty(GuildNameInput.text.Trim()))
				{
					// The || stops early, so the introduction is checked only when the name
					// passes.
					if(GuildNameInput.SetNgWord(false) || GuildIntroductionInput.SetNgWord(false))
					{
						MakeNGWordPopup();
					}
					else
					{
						// Runs on this component, so destroying this object also stops the
						// coroutine.
						StartCoroutine(CreateGuild(ctrlPopup.gameObject));
					}
				}
				else
				{
					MakeNonGuildNamePopup();
				}
			}).AddTo(this);

			// Cancel also deletes the last registered back event; the back handler below only
			// destroys the form.
			CancelBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Destroy(this.gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			}).AddTo(this);

			// Back-button handler for the form itself; sub-popups opened later register their own
			// handlers through the same call.
			Singleton<BackButtonManager>.Instance.SetEvent(this,() => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Destroy(this.gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});

			// Wired at the end of Init so the introduction preview follows the input from the
			// first edit.
			SetGuildIntroductionMeesage();
		}

		/// <summary>
		/// Sends the create request and, once it succeeds, refreshes the guild top screen, if one is
		/// open, before closing the request popup.
		/// </summary>
		private IEnumerator CreateGuild(GameObject pop)
		{
			Dictionary<string, string> QueryParams = new Dictionary<string, string>();
			QueryParams.Add("name", GuildNameInput.text);
			// The introduction comes from the preview text built by SetGuildIntroductionMeesage,
			// not from the raw input field.
			QueryParams.Add("introduction", GuildIntroductionText.text);
			QueryParams.Add("policy", createData.policy.ToString());
			QueryParams.Add("active_time", createData.activity_time.ToString());
			QueryParams.Add("approve", createData.approve.ToString());
			QueryParams.Add("icon", createData.icon_id.ToString());

			// The loading window is removed after the response on both the success path and the
			// error path.
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + GuildCreateUrl, QueryParams))
			{
				// Checks once per frame until the download finishes; the UI refreshes and the form
				// closes only when the request succeeded.
				while (!nr.IsDone)
				{
					yield return 0;
				}

				// On error the form stays open with its entries intact, so the user can submit
				// again.
				if(nr.Error == null)
				{
					// The guild top screen is re-initialised only if it currently exists.
					if(Singleton<GuildObjects>.Instance.GuildTopObj != null)
					{
						Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController> ().Init ();
					}

					StartCoroutine(CtrlPopup.WaitDestroy(this.gameObject));
				}
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow(); 
			}
		}

		/// <summary>
		/// The caller ignores the returned object; the choice comes back through the Init callback,
		/// which updates policy, the base color and the label together.
		/// </summary>
		private GameObject MakeGuildPolicyPopup()
		{
			GameObject pop = (GameObject)Instantiate(GuildPolicySettingPre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			// The picker starts on the current policy, so reopening it shows the last choice
			// ticked.
			pop.GetComponent<GuildCreatePolicySettingController>().Init (createData.policy, (int id) =>{
				createData.policy = id;

				//色付け
				Color32 c;
				c = new Color32();
				c.r = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].r;
				c.g = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].g;
				c.b = (byte)CacheManager.GuildPolicyMasterData[createData.policy.ToString()].b;
				c.a = 255;
				GuildPolicyBaseImage.color = c;

				GuildPolicyText.text = CacheManager.GuildPolicyMasterData[id.ToString()].name;
			});

			return pop;
		}

		/// <summary>
		/// Mirrors MakeGuildPolicyPopup but reads the activity master data and updates
		/// activity_time.
		/// </summary>
		private GameObject MakeActiveTimePopup()
		{
			GameObject pop = (GameObject)Instantiate(ActiveTimeSettingPre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			pop.GetComponent<GuildCreateActiveTimeSettingController>().Init (createData.activity_time, (int id) =>{
				createData.activity_time = id;

				//色付け
				Color32 c;
				c = new Color32();
				c.r = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].r;
				c.g = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].g;
				c.b = (byte)CacheManager.GuildActivityMasterData[createData.activity_time.ToString()].b;
				c.a = 255;
				ActiveTimeBaseImage.color = c;

				ActiveTimeText.text = CacheManager.GuildActivityMasterData[id.ToString()].name;
			});

			return pop;
		}

		private GameObject MakeRequestSettingPopup()
		{
			GameObject pop = (GameObject)Instantiate(RequestSettingPre);
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			// approve 0 gets one label and color, and any other id gets the label and color that
			// Init sets by default; choosing 0 and then 1 returns the form to its first look.
			pop.GetComponent<GuildCreateApprovalSettingController>().Init (createData.approve, (int id) =>{
				createData.approve = id;

				//色付け
				if(id == 0)
				{
					Color32 c;
					c = new Color32();
					c.r = 0;
					c.g = 193;
					c.b = 73;
					c.a = 255;
					RequestSettingBaseImage.color = c;

					RequestSettingText.text = "自動加入";
				}
				else
				{
					Color32 c;
					c = new Color32();
					c.r = 236;
					c.g = 171;
					c.b = 0;
					c.a = 255;
					RequestSettingBaseImage.color = c;

					RequestSettingText.text = "承認制";
				}
			});

			return pop;
		}


		/// <summary>
		/// Shown when the trimmed name is empty; the message begins with guild_exchange_name from
		/// the server config.
		/// </summary>
		private GameObject MakeNonGuildNamePopup()
		{	
			GameObject pop = (GameObject) Instantiate(Resources.Load ("Popup01Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			PopupObjects popObjs = pop.GetComponent<PopupObjects> ();	
			popObjs.titleText.text = "確認";
			popObjs.detailText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"名が未入力です。";
			// OK deletes the last back event before the close animation, while the back path goes
			// straight to the animation. Both re-enable the back button only after the popup is
			// destroyed.
			popObjs.positiveBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}).AddTo(this);
			Singleton<BackButtonManager>.Instance.SetEvent(this,() => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
			return pop;
		}

		/// <summary>
		/// Shown when either input fails the SetNgWord(false) check; both close paths call
		/// SetNgWord(true) on both inputs before the close animation runs.
		/// </summary>
		private GameObject MakeNGWordPopup()
		{
			GameObject pop = (GameObject) Instantiate(Resources.Load ("Popup01Medium"));
			pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			PopupObjects popObjs = pop.GetComponent<PopupObjects> ();	
			popObjs.titleText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"作成";
			popObjs.detailText.text = GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name+"名または紹介文に\n禁止ワードが含まれています。";
			popObjs.positiveBtn.OnClickAsObservable ().Where (_ => Input.touchCount < 2 && !Input.GetKey (KeyCode.Escape)).Subscribe (_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				GuildNameInput.SetNgWord(true);
				GuildIntroductionInput.SetNgWord(true);
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			}).AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this,() => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				GuildNameInput.SetNgWord(true);
				GuildIntroductionInput.SetNgWord(true);
				popObjs.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>{
					Destroy(pop);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
			return pop;
		}

		/// <summary>
		/// Keeps the introduction preview text in step with the introduction input field.
		/// </summary>
		private void SetGuildIntroductionMeesage()
		{
			// These locals live on in the closure, so each callback sees the previous result and
			// the previous raw text.
			string prevStr = string.Empty;
			string prevInputStr = string.Empty;
			GuildIntroductionInput.onValueChange.AsObservable().Subscribe(_ => {
				// Skips the work when the raw text has not changed since the last callback.
				if(prevInputStr != GuildIntroductionInput.text) {
					// The previous preview is passed back in along with the fixed arguments 20 and
					// 2. The result becomes the new preview and is also the value sent to the
					// server.
					prevStr = GuildIntroductionInput.GetTextConfig(
						20,
						2,
						prevStr);
					prevInputStr = GuildIntroductionInput.text;
					GuildIntroductionText.text = prevStr;
				}
			});
		}

	}
}
