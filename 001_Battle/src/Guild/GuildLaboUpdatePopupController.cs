/*
 * Lets the player pick how many contribution points to donate to a guild facility, send that
 * amount to the server, and then show a production screen. Four pairs of up/down buttons step the
 * amount by 1, 10, 100 and 1000. Init must run first: it sets the ceiling, wires every button and
 * registers a back-button close handler. SetValue keeps the chosen amount between 0 and that
 * ceiling and refreshes the digit texts. UpdateLabo sends the request, and on success loads two
 * asset bundles in turn, waiting on a flag for each, before instantiating ProductionCanvas. Both
 * success and error end by closing the popup through closeAnim and destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Guild {
	public class GuildLaboUpdatePopupController : MonoBehaviourCustom {
		public UnityEngine.GameObject UpdateLaboProduction;

		/// <summary>
		/// Init binds slot 0 to ±1, slot 1 to ±10, slot 2 to ±100 and slot 3 to ±1000.
		/// </summary>
		public UnityEngine.UI.Button[] ColNumUpBtn = new UnityEngine.UI.Button[4];
		public UnityEngine.UI.Button[] ColNumDownBtn = new UnityEngine.UI.Button[4];
		/// <summary>
		/// UpdateNumText fills these in the opposite order to the buttons: slot 0 shows the
		/// thousands digit and slot 3 the units digit.
		/// </summary>
		public UnityEngine.UI.Text[] ColNumText = new UnityEngine.UI.Text[4];

		public UnityEngine.UI.RawImage LaboIcon;
		public Text LaboNameText;
		public Text LaboLvText;
		public Text HaveContributionPointText;
		public Text RemainContributionPointText;
		public UnityEngine.UI.Button CancelBtn;

		public UnityEngine.UI.Button ServicesBtn;

		public OnEventWaitAnimator closeAnim;

		public UnityEngine.GameObject ProductionCanvas;

		/// <summary>
		/// SetValue keeps this amount within 0..maxValue. It is the "point" value sent to the
		/// server.
		/// </summary>
		private long totalNum = 0;
		/// <summary>
		/// The 9999 here is only a starting value; Init replaces it before any button can be
		/// clicked.
		/// </summary>
		private long maxValue = 9999;
		private long minValue = 0;

		private string updateURL = "api/guild/facility/upgrade";

		private GuildFacilityData FacilityData;

		/// <summary>
		/// Each download coroutine sets its flag only when its load finishes without a timeout.
		/// UpdateLabo polls these flags to run the two loads one after the other.
		/// </summary>
		private bool isLoadProductionUI = false;
		private bool isLoadProduction = false;

		public void Init(GuildFacilityData data, GuildLaboUIController ctrlUI) {
			FacilityData = data;
			// The ceiling is the smaller of the points the facility still needs and the points the
			// player holds. For example, next 500 and current 320 give 180, and a player holding
			// 50 brings it down to 50.
			maxValue = data.next_contribute_point - data.contribute_point;
			if(Singleton<GameDataManager>.Instance.userData.ContributePoint < maxValue) {
				maxValue = Singleton<GameDataManager>.Instance.userData.ContributePoint;
			}

			GameManager.Instance.IconLoader.DownLoadLaboIcon(LaboIcon, data.id);

			LaboNameText.text = data.name;
			LaboLvText.text = data.level.ToString();
			HaveContributionPointText.text = Singleton < GameDataManager > .Instance.userData.ContributePoint.ToString();
			RemainContributionPointText.text = (data.next_contribute_point - data.contribute_point).ToString();

			// This check runs every frame, so the send button is clickable only while at least one
			// point is chosen.
			this.UpdateAsObservable().Subscribe(_ => {
				if (totalNum < 1) {
					ServicesBtn.interactable = false;
				} else {
					ServicesBtn.interactable = true;
				}
			}).AddTo(this);
		
			// The up buttons are enabled only when at least one point can be given.
			if(maxValue >= 1) {
				ColNumUpBtn[0].interactable = true;
				ColNumDownBtn[0].interactable = true;
				ColNumUpBtn[1].interactable = true;
				ColNumDownBtn[1].interactable = true;
				ColNumUpBtn[2].interactable = true;
				ColNumDownBtn[2].interactable = true;
				ColNumUpBtn[3].interactable = true;
				ColNumDownBtn[3].interactable = true;
			} else {
				ColNumUpBtn[0].interactable = false;
				ColNumDownBtn[0].interactable = false;
				ColNumUpBtn[1].interactable = false;
				ColNumDownBtn[1].interactable = false;
				ColNumUpBtn[2].interactable = false;
				ColNumDownBtn[2].interactable = false;
				ColNumUpBtn[3].interactable = false;
				ColNumDownBtn[3].interactable = false;
			}
			// The down buttons are always disabled at the start, because totalNum begins at 0 and
			// cannot go lower.
			ColNumDownBtn[0].interactable = false;
			ColNumDownBtn[1].interactable = false;
			ColNumDownBtn[2].interactable = false;
			ColNumDownBtn[3].interactable = false;

			// The Where filter ignores clicks made during a multi-touch or while Escape is held.
			ColNumUpBtn[0].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(1)).AddTo(this);
			ColNumDownBtn[0].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(-1)).AddTo(this);
			
			ColNumUpBtn[1].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(10)).AddTo(this);
			ColNumDownBtn[1].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(-10)).AddTo(this);
			
			ColNumUpBtn[2].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(100)).AddTo(this);
			ColNumDownBtn[2].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(-100)).AddTo(this);
			
			ColNumUpBtn[3].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(1000)).AddTo(this);
			ColNumDownBtn[3].OnClickAsObservable()
				.Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => SetValue(-1000)).AddTo(this);

			ServicesBtn.OnClickAsObservable()
				.Where(_=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => StartCoroutine(UpdateLabo(ctrlUI))).AddTo(this);
			// Cancel first removes the back-button event registered below. The back button stays
			// disabled while the close animation plays and is re-enabled only after the popup is
			// destroyed.
			CancelBtn.OnClickAsObservable()
				.Where(_=> Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					Singleton<BackButtonManager>.Instance.SetEneble(false);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
						GameObject.Destroy(this.gameObject);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}).AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, ()=> {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
					GameObject.Destroy(this.gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			});
		}

		/// <summary>
		/// Repeats Init's ceiling, text and button setup without adding subscriptions. The
		/// held-points text here comes from the player's guild member data, not from userData.
		/// </summary>
		private void UpdateUI(GuildFacilityData data) {
			FacilityData = data;
			maxValue = data.next_contribute_point - data.contribute_point;
			if(Singleton<GameDataManager>.Instance.userData.ContributePoint < maxValue) {
				maxValue = Singleton<GameDataManager>.Instance.userData.ContributePoint;
			}

			GameManager.Instance.IconLoader.DownLoadLaboIcon(LaboIcon, data.id);

			LaboNameText.text = data.name;
			LaboLvText.text = data.level.ToString();
			HaveContributionPointText.text = Singleton < GameDataManager > .Instance.userGuildData.GetMyMemberData().contribute_point.ToString();
			RemainContributionPointText.text = (data.next_contribute_point - data.contribute_point).ToString();

			if(maxValue >= 1) {
				ColNumUpBtn[0].interactable = true;
				ColNumDownBtn[0].interactable = true;
				ColNumUpBtn[1].interactable = true;
				ColNumDownBtn[1].interactable = true;
				ColNumUpBtn[2].interactable = true;
				ColNumDownBtn[2].interactable = true;
				ColNumUpBtn[3].interactable = true;
				ColNumDownBtn[3].interactable = true;
			} else {
				ColNumUpBtn[0].interactable = false;
				ColNumDownBtn[0].interactable = false;
				ColNumUpBtn[1].interactable = false;
				ColNumDownBtn[1].interactable = false;
				ColNumUpBtn[2].interactable = false;
				ColNumDownBtn[2].interactable = false;
				ColNumUpBtn[3].interactable = false;
				ColNumDownBtn[3].interactable = false;
			}
			ColNumDownBtn[0].interactable = false;
			ColNumDownBtn[1].interactable = false;
			ColNumDownBtn[2].interactable = false;
			ColNumDownBtn[3].interactable = false;
		}

		/// <summary>
		/// The request carries the guild, the facility, the chosen amount, and the facility's point
		/// total and level as this popup knows them. The back button stays disabled throughout, and
		/// isSkipGuildChatSe stays true until the request has been fully handled.
		/// </summary>
		private IEnumerator UpdateLabo(GuildLaboUIController ctrlUI) {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.SetCloneDate();

			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
			Dictionary<string,string> QueryParams = new Dictionary<string,string>();
			QueryParams.Add("guild_id", Singleton<GameDataManager>.Instance.userGuildData.Data.id.ToString());
			QueryParams.Add("facility_id", FacilityData.id.ToString());
			QueryParams.Add("point", totalNum.ToString());
			QueryParams.Add("facility_point", FacilityData.contribute_point.ToString());
			QueryParams.Add("facility_level", FacilityData.level.ToString());
			Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = true;
			using (var nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + updateURL, QueryParams,
				true, true)) {
				// Yields one frame at a time until the request completes.
				while (!nr.IsDone) {
					yield return 0;
				}
				// The guild top screen is refreshed whether or not the request failed.
				Singleton<GuildObjects>.Instance.GuildTopObj.GetComponent<GuildTopController>().Set();
				if(nr.Error == null) {
					int levelUp = nr.JsonData["data"].KeyExists("level_up") ? nr.JsonData["data"]["level_up"].ToInt32() : -1;

					// The UI bundle must finish before the texture bundle starts. After a timeout
					// a flag stays false, the retry popup restarts that download, and this loop
					// keeps waiting until a retry succeeds.
					StartCoroutine(DownLoadProductionUI());
					while(!isLoadProductionUI) {
						yield return 0;
					}
					StartCoroutine(DownLoadProductionTex(FacilityData.id));
					while(!isLoadProduction) {
						yield return 0;
					}

					GameObject production = Instantiate(ProductionCanvas) as GameObject;
					// This callback runs when the production screen completes. It refreshes the
					// parent list and then closes this popup the same way Cancel does.
					production.GetComponent<GuildLaboProductionUIController>().Init(nr.JsonData, delegate {
						ctrlUI.UpdateUI();
						ctrlUI.MakeList();

						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
							GameObject.Destroy(this.gameObject);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
					});
				} else {
					// On an error the parent is still refreshed. The close callback calls
					// SetPrevData, the counterpart of the SetCloneDate call made at the start.
					ctrlUI.UpdateUI();
					ctrlUI.MakeList();

					Singleton<BackButtonManager>.Instance.SetEneble(false);
					closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate {
						Singleton<BackButtonManager>.Instance.SetPrevData();
						GameObject.Destroy(this.gameObject);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				}
				// On success this line runs only after both bundles have loaded and the production
				// canvas exists.
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();

				Singleton<ChatDataBase>.Instance.isSkipGuildChatSe = false;
			}
		}

		private IEnumerator DownLoadProductionUI() {
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			using(
				var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
					"/Production/UI/pu0009_pre")) {
				while (!nr.IsDone) {
					yield return 0;
				}
				if(!nr.isTimeout) {
					isLoadProductionUI = true;
				} else {
					// The retry action restarts this same coroutine; the other choice returns to
					// the logo scene. The loading window is still destroyed below in either case.
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () => {
						StartCoroutine(DownLoadProductionUI());
					}, GoBackLogo);
				}
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		private IEnumerator DownLoadProductionTex(int id) {
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			// The bundle path includes the facility id, formatted by Complete(4).
			using(
				var nr =
				Singleton<NetworkManager>.Instance.LoadAssetBundle(
					"/Image/Ui_bg/Tex/bo" + id.Complete(4) + "_big_tex")) {
				while (!nr.IsDone) {
					yield return 0;
				}
				if(!nr.isTimeout) {
					isLoadProduction = true;
				} else {
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeTimeoutPopup("タイトルへ", () => {
						StartCoroutine(DownLoadProductionTex(id));
					}, GoBackLogo);
				}
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		private void GoBackLogo() {
			StartCoroutine(Singleton<GameSceneManager>.Instance.GoBackLogo());
		}

		/// <summary>
		/// Both button groups are re-enabled first, so moving away from a bound unlocks the other
		/// direction, and then the bound that was reached is disabled. For example, with maxValue
		/// 50, going from 45 by +10 gives 55, which is clamped to 50 and disables the up buttons.
		/// Going from 5 by -10 gives -5, which becomes 0 and disables the down buttons.
		/// </summary>
		private long SetValue(int num) {
			totalNum += num;
			UpButtonActive(true);
			DownButtonActive(true);
			if(totalNum >= maxValue) {
				totalNum = maxValue;
				UpButtonActive(false);
			} else if (totalNum < 1) {
				totalNum = 0;
				DownButtonActive(false);
			}
			UpdateNumText();
			UpdateTotalText();

			return totalNum;
		}

		private void UpButtonActive(bool isActive) {
			foreach(UnityEngine.UI.Button Btn in ColNumUpBtn) {
				Btn.interactable = isActive;
			}
		}

		private void DownButtonActive(bool isActive) {
			foreach(UnityEngine.UI.Button Btn in ColNumDownBtn) {
				Btn.interactable = isActive;
			}
		}

		private void ResetValue() {
			totalNum = 0;
		}

		/// <summary>
		/// Splits the amount into four decimal digits; 1234 gives "1", "2", "3" and "4" in slots 0
		/// to 3.
		/// </summary>
		private void UpdateNumText() {
			long a = totalNum/1000;
			ColNumText[0].text = a.ToString();
			a = totalNum/100 % 10;
			ColNumText[1].text = a.ToString();
			a = totalNum/10 % 10;
			ColNumText[2].text = a.ToString();
			a = totalNum % 10;
			ColNumText[3].text = a.ToString();
		}

		private void UpdateTotalText() {
		}
	}
}
