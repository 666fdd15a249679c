/*
 * Plays the animation that shows contribution points being added to a guild facility, using a
 * server response that holds the points before and after, the facility's earlier state, a level-up
 * code and popup text. Init reads that response, creates a camera for the canvas and starts
 * WaitEnd. WaitEnd downloads the effect prefab and then the facility texture before Production
 * runs UpProduction, which fills the gauge frame by frame. The skip button, the back button and an
 * optional level-up popup all finish in EndCoroutine. IsProduction, IsProductionEnd and IsEnd are
 * shared flags that decide what a press of the skip button does at each stage.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using LitJson;

namespace Guild
{
	public class GuildLaboProductionUIController : MonoBehaviourCustom
	{
		public Slider						slider;
		public Text							NextPointText;
		public Text							AddPointText;
		public Animator						animator;
		public Button						SkipBtn;
		public Font							FontStyle;
		public GameObject					UIParent;
		public Animator						PointGaugeAnimator;
		public GameObject					ThisCamera;
		public GameObject					Root;
		public GameObject					SkipLabel;
		public GameObject					EndLabel;

		/// <summary>
		/// Copy of the ThisCamera prefab made in Init. It is used as the canvas world camera and is
		/// destroyed along with this object in EndCoroutine.
		/// </summary>
		private GameObject					thisCamera;
		private GuildFacilityData			FacilityData;
		private bool						IsProduction;
		private bool						IsProductionEnd;
		private bool						IsEnd;

		private RawImage					LaboImage;
		private Text						LaboNameText;
		private GameObject					LvUpEff;
		private GameObject					LvMaxEff;
		/// <summary>
		/// Facility state before the contribution. The gauge starts from its point values, and its
		/// id is the key into the live facility table.
		/// </summary>
		private GuildFacilityData			before_data;
		private Animator					ProducitonAnim;
		private int							before_point;
		private int							after_point;
		private GameObject					EndPop;
		private JsonData					jsonData;
		private CriAtomExPlayback			gagePlayBack;
		private CriAtomExPlayback			upgradePlayBack;
		/// <summary>
		/// Kept so that Skip can stop the exact UpProduction instance that Production started.
		/// </summary>
		private IEnumerator					proCoroutine;
		/// <summary>
		/// Set when the gauge coroutine begins. Until then the skip button does nothing, so the
		/// download phase can't be skipped.
		/// </summary>
		private bool						isUpStart;

		private bool						isSetBackButton;

		public GuildLaboProductionUIController()
		{
		}

		/// <summary>
		/// The response must hold data.before_point, after_point, facility_before, level_up, title
		/// and message. For example, 350 and 500 show "+150".
		/// </summary>
		public void Init(JsonData json, Action action)
		{
			before_point = json["data"]["before_point"].ToInt32();
			after_point = json["data"]["after_point"].ToInt32();

			GuildFacilityData facility_before = new GuildFacilityData();
			facility_before.Set(json["data"]["facility_before"]);
			before_data = facility_before;

			jsonData = json;

			AddPointText.text = "+" + (after_point - before_point);

			UpdateUI(before_data.contribute_point, before_data.next_contribute_point);

			thisCamera = Instantiate(ThisCamera);
			this.GetComponent<Canvas>().worldCamera = thisCamera.GetComponent<Camera>();

			FacilityData = facility_before;
			StartCoroutine(WaitEnd(action));

			// Clicks are ignored during multi-touch, while Escape is held, or after EndCoroutine
			// has set IsEnd.
			SkipBtn.OnClickAsObservable().Where(_ => 
				Input.touchCount < 2 &&
				!Input.GetKey(KeyCode.Escape) &&
				(!IsEnd)
				).Subscribe(_ =>
				{

					if (!isUpStart)
					{
						return;
					}

					gagePlayBack.Stop();
					upgradePlayBack.Stop();

					// Before the gauge finishes, a press skips to the result. Once IsProduction is
					// set, a press closes the view. In between (IsProductionEnd set but not
					// IsProduction, such as during the one-second wait before the popup) the
					// sounds stop and nothing else happens.
					if (!IsProduction)
					{
						if (!IsProductionEnd)
						{
							IsProductionEnd = true;
							Skip(action);
						}
					}
					else
					{
						// Removes the back-button event that SetBackButton registered, so the back
						// button can't end the view a second time.
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						StartCoroutine(EndCoroutine(action));
					}
				})
				.AddTo(this);
		}

		IEnumerator EndCoroutine(Action action)
		{
			// Set first so the skip filter rejects further clicks while the one-second exit
			// animation runs.
			IsEnd = true;
			upgradePlayBack.Stop();
			Singleton<BackButtonManager>.Instance.SetPrevData();
			action();
			ProducitonAnim.SetBool("GaugeUpFlag", false);
			PointGaugeAnimator.SetBool("GaugeUpFlag", false);
			animator.SetBool("SceneAnimFlag", false);
			// Gives the SceneAnimFlag exit animation time to play before the object and its camera
			// are destroyed.
			yield return new WaitForSeconds(1f);
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Destroy(gameObject);
			Destroy(thisCamera);
		}

		IEnumerator WaitEnd(Action action)
		{
			// The UI download must finish first, because DownLoadProductionTex writes into
			// LaboImage, which is found inside that prefab.
			yield return (StartCoroutine(DownLoadProductionUI()));
			yield return (StartCoroutine(DownLoadProductionTex(FacilityData.id)));

			animator.SetBool("SceneAnimFlag", true);
			// Started by name so that Skip's StopCoroutine("Production") can stop it.
			StartCoroutine("Production", action);
		}

		IEnumerator Production(Action action)
		{
			ProducitonAnim.SetBool("GaugeUpFlag", true);
			PointGaugeAnimator.SetBool("GaugeUpFlag", true);

			proCoroutine = UpProduction();
			yield return (StartCoroutine(proCoroutine));
			gagePlayBack.Stop();

			yield return new WaitForSeconds(0.5f);

			ProducitonAnim.SetBool("GaugeUpFlag", false);
			PointGaugeAnimator.SetBool("GaugeUpFlag", false);
			IsProductionEnd = true;

			// A non-zero level_up hides this view and shows a one-button popup after one second.
			// Closing the popup ends the view. Otherwise the back button becomes the way to close.
			if (EndPop == null && jsonData["data"]["level_up"].ToInt32() != 0)
			{
				yield return new WaitForSeconds(1f);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Root.SetActive(false);
				thisCamera.GetComponent<Camera>().enabled = false;
				
				EndPop = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(jsonData["data"]["title"].ToString(), jsonData["data"]["message"].ToString(), () =>
					{
						StartCoroutine(EndCoroutine(action));
						IsProduction = true;
					}, true);
			}
			else
			{
				SetBackButton(action);
				IsProduction = true;
			}

			// Shows the facility values now held in GameDataManager in place of the animated
			// values.
			UpdateUI(Singleton<GameDataManager>.Instance.userGuildData.Data.facility[before_data.id].contribute_point, Singleton<GameDataManager>.Instance.userGuildData.Data.facility[before_data.id].next_contribute_point);

			SkipLabel.SetActive(false);
			EndLabel.SetActive(true);
		}

		void SetBackButton(Action action)
		{
			if (isSetBackButton) { return; }

			isSetBackButton = true;

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					StartCoroutine(EndCoroutine(action));
				});
		}

		/// <summary>
		/// Each frame, nowPoint grows by upValue, and upValue itself grows by UpValueRate of the
		/// points still left, so the gauge speeds up. The level-up effect fires once, on the first
		/// frame the gauge reaches maxPoint, and only when level_up is non-zero. The loop stops
		/// once nowPoint reaches after_point, clamping it there.
		/// </summary>
		IEnumerator UpProduction()
		{
			isUpStart = true;
			yield return new WaitForSeconds(0.5f);

			int nowLv = before_data.level;
			float nowPoint = before_data.contribute_point;
			float maxPoint = before_data.next_contribute_point;
			bool isLvUpShown = false;
			float addPoint = 0;

			addPoint = after_point - before_point;

			float calAddPoint = addPoint;
			float upValue = UpValueRate(calAddPoint);

			gagePlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildLaboGageUp);

			yield return 0;

			while (true)
			{
				nowPoint += upValue;
				calAddPoint -= upValue;
				UpdateUI(nowPoint, maxPoint);
				upValue += UpValueRate(calAddPoint);

				if (!isLvUpShown && nowPoint >= maxPoint && jsonData["data"]["level_up"].ToInt32() != 0)
				{
					isLvUpShown = true;
					nowLv++;
					// nowLv has already been raised, so this chooses the normal level-up effect
					// unless the new level reaches max_level.
					if (nowLv < Singleton<GameDataManager>.Instance.userGuildData.Data.facility[before_data.id].max_level)
					{
						LvUpEff.SetActive(true);
						upgradePlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildLaboGradeUp);
					}
					else
					{
						LvMaxEff.SetActive(true);
						upgradePlayBack = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.GuildLaboGradeUp);
					}
					UpdateUI(nowPoint, maxPoint);
				}

				if (nowPoint >= after_point)
				{
					nowPoint = after_point;
					UpdateUI(nowPoint, maxPoint);
					break;
				}

				addPoint -= upValue;

				yield return 0;
			}
		}

		/// <summary>
		/// Shows the points still needed and the fill ratio. For example, point 120 and max 200
		/// show "80" and set the slider to 0.6.
		/// </summary>
		void UpdateUI(float point, float max_point)
		{
			NextPointText.text = ((int)(max_point - point)).ToString();

			slider.value = point / max_point;
		}

		/// <summary>
		/// Spreads the remaining points over about 30 seconds' worth of frames, with a minimum of
		/// 1, floored, and capped at 14% of the remainder. For example, 6000 points at 60 fps give
		/// 6000/30/60 = 3.33, which floors to 3. For 5 points the step starts at 1 and is then
		/// capped to 0.7.
		/// </summary>
		private float UpValueRate(float addExp)
		{
			float value = 0;

			value = addExp / 30 / Application.targetFrameRate;

			value = value < 1 ? 1 : Mathf.Floor(value);

			if (value > addExp * 0.14f)
			{
				value = addExp * 0.14f;
			}

			return value;
		}

		/// <summary>
		/// Stops the gauge and its sounds and jumps to the final state. A level_up of 1 shows the
		/// level-up effect and 2 shows the max-level effect. Unlike Production, the popup branch
		/// does not set IsProduction, so ending is left to the popup's button.
		/// </summary>
		private void Skip(Action action)
		{
			if (proCoroutine != null)
			{
				StopCoroutine(proCoroutine);
			}

			StopCoroutine("Production");
			gagePlayBack.Stop();
			upgradePlayBack.Stop();
			StopCoroutine("UpProduction");

			ProducitonAnim.SetBool("GaugeUpFlag", false);
			PointGaugeAnimator.SetBool("GaugeUpFlag", false);

			if (EndPop == null && jsonData["data"]["level_up"].ToInt32() != 0)
			{
				if (jsonData["data"]["level_up"].ToInt32() == 1)
				{
					LvUpEff.SetActive(true);
				}
				else if (jsonData["data"]["level_up"].ToInt32() == 2)
				{
					LvMaxEff.SetActive(true);
				}

				Root.SetActive(false);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				thisCamera.GetComponent<Camera>().enabled = false;
				
				EndPop = Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup(jsonData["data"]["title"].ToString(), jsonData["data"]["message"].ToString(), () =>
					{
						StartCoroutine(EndCoroutine(action));
					}, true);
			}
			else
			{
				IsProduction = true;
				SetBackButton(action);
			}

			UpdateUI(Singleton<GameDataManager>.Instance.userGuildData.Data.facility[before_data.id].contribute_point, Singleton<GameDataManager>.Instance.userGuildData.Data.facility[before_data.id].next_contribute_point);
			SkipLabel.SetActive(false);
			EndLabel.SetActive(true);
		}

		IEnumerator DownLoadProductionUI()
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Production/UI/pu0009_pre", true, false, 0, string.Empty))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				GameObject pre = (GameObject)Instantiate(nr.AssetBundle);
				pre.transform.SetParent(UIParent.transform);
				// Passing true includes inactive children, so effects that start hidden are also
				// found and moved to layer 9.
				Transform[] child = pre.GetComponentsInChildren<Transform>(true);
				foreach (Transform c in child)
				{
					c.gameObject.layer = 9;

					if (c.name == "FacilityImage")
					{
						LaboImage = c.GetComponent<RawImage>();
					}

					if (c.name == "FacilityNameText")
					{
						LaboNameText = c.GetComponent<Text>();
						LaboNameText.font = FontStyle;
						LaboNameText.text = before_data.name;
					}

					if (c.name == "LvUpEffect")
					{
						LvUpEff = c.gameObject;
					}
					if (c.name == "LvUpMaxEffect")
					{
						LvMaxEff = c.gameObject;
					}

					if (c.name == "BaseEffect")
					{
						ProducitonAnim = c.GetComponent<Animator>();
					}
				}

				Singleton<GameUIManager>.Instance.InitRectTransform(pre, Vector3.one);
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		IEnumerator DownLoadProductionTex(int id)
		{
			Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);
			// The texture path is built from the facility id formatted with Complete(4).
			using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/Tex/bo" + id.Complete(4) + "_big_tex", true, false, 0, string.Empty))
			{
				while (!nr.IsDone)
				{
					yield return 0;
				}
				LaboImage.texture = (Texture)nr.AssetBundle;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
			}
		}

		/// <summary>
		/// Builds a popup from Popup01Medium under this object. Both the positive button and the
		/// back button wait for the PopupFlag close animation, then destroy the popup and re-enable
		/// the back button.
		/// </summary>
		private void MakeEndPopup(string titleText, string detaileText)
		{
			GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
			pop.transform.SetParent(gameObject.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);

			PopupObjects com = pop.GetComponent<PopupObjects>();
			com.titleText.text = titleText;
			com.detailText.text = detaileText;

			com.positiveBtn.OnClickAsObservable().Where(_ =>
				Input.touchCount < 2 &&
				!Input.GetKey(KeyCode.Escape)
				).Subscribe(_ =>
					{
						// The back button stays disabled until the close animation ends, and the
						// back event registered below is removed so it can't close the popup a
						// second time.
						Singleton<BackButtonManager>.Instance.SetEneble(false);
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
						{
							Destroy(pop);
							Singleton<BackButtonManager>.Instance.SetEneble(true);
						});
					}).AddTo(this);

			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					com.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
					{
						Destroy(pop);
						Singleton<BackButtonManager>.Instance.SetEneble(true);
					});
				});
		}
	}
}
