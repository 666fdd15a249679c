/*
 * Shows the guild's base facility (name, level, comment, image), the player's contribution points
 * and a list of the other facilities. The contribution button opens the update popup for the base
 * facility and passes this controller to it. UpdateUI refreshes the header from GameDataManager,
 * and MakeList rebuilds the rows. The back button plays the SceneFlag exit animation and destroys
 * the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
	public class GuildLaboUIController : MonoBehaviourCustom
	{
		public GameObject		ListBase;
		public GameObject		Content;

		public GameObject		LvMaxObj;

		public Text				GuildBaseNameText;
		public Text				GuildBaseLvText;
		public Text				GuildBaseDetailText;
		public Text				HaveContributionPoint;
		public RawImage			ContributePointIcon;

		public Button			ContributionBtn;
		public GameObject		ContributionBtnMaxObj;

		public Scrollbar		scroll_bar;
		public RawImage			GuildBaseImage;
		public Animator			SceneAnim;
		public GameObject		Collider;

		/// <summary>
		/// Reads everything from GameDataManager, so the entry for guild_base_id must already be in
		/// the facility table.
		/// </summary>
		public void Init()
		{
			HaveContributionPoint.text = "×" + Singleton<GameDataManager>.Instance.userData.ContributePoint.ToString();
			GuildBaseNameText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].name;
			GuildBaseLvText.text = "Lv" + Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level.ToString();
			GuildBaseDetailText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].comment;
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ContributePointIcon, 15, 1, false);
			GMSingleton<GameManager>.Instance.IconLoader.DownLoadLaboImage(GuildBaseImage, Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id);

			// At or above max_level the button is disabled and its max marker is shown. Nothing
			// here turns it back on.
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level >= Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].max_level)
			{
				ContributionBtnMaxObj.SetActive(true);
				ContributionBtn.interactable = false;
			}

			MakeList();

			ContributionBtn.OnClickAsObservable().Where(_ =>
				Input.touchCount < 2 &&
				!Input.GetKey(KeyCode.Escape)
				).Subscribe(_ =>
				{
					GameObject pre = Instantiate(Singleton<GuildObjects>.Instance.GuildLaboUpdatePre);
					pre.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
					Singleton<GameUIManager>.Instance.InitRectTransform(pre, Vector3.one);
					pre.GetComponent<GuildLaboUpdatePopupController>().Init(Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id], this);
				}).AddTo(this);

			// Registers the close behaviour with the back button when the view opens.
			Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
				{
					StartCoroutine(WaitBack());
				});
		}

		/// <summary>
		/// An instance of the Collider prefab sits on the canvas for the 0.3-second exit animation
		/// while the back button is disabled. Both are cleaned up afterwards.
		/// </summary>
		IEnumerator WaitBack()
		{
			GameObject col = Instantiate(Collider);
			col.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			Singleton<GameUIManager>.Instance.InitRectTransform(col, Vector3.one);

			SceneAnim.SetBool("SceneFlag", false);
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			yield return new WaitForSeconds(0.3f);

			Singleton<BackButtonManager>.Instance.SetEneble(true);

			Destroy(gameObject);
			Destroy(col);
		}

		/// <summary>
		/// Refreshes the header without reloading the icons, and without rebuilding the list, which
		/// is MakeList's job.
		/// </summary>
		public void UpdateUI()
		{
			HaveContributionPoint.text = "×" + Singleton<GameDataManager>.Instance.userData.ContributePoint.ToString();
			GuildBaseNameText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].name;
			GuildBaseLvText.text = "Lv" + Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level.ToString();
			GuildBaseDetailText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].comment;

			// Only disables the button, so a facility that reaches max_level is locked from then
			// on.
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level >= Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].max_level)
			{
				ContributionBtnMaxObj.SetActive(true);
				ContributionBtn.interactable = false;
			}
		}

		public void MakeList()
		{
			// GetComponentsInChildren also returns Content itself, which is why the object named
			// Content is skipped. Destroy takes effect at the end of the frame, so the old rows
			// are still present while the new ones are added.
			Transform[] child = Content.GetComponentsInChildren<Transform>();
			foreach (Transform c in child)
			{
				if (c.name == "Content")
				{
					continue;
				}
				Destroy(c.gameObject);
			}

			// Resets the scrollbar to 1 before the list is filled.
			scroll_bar.value = 1;

			// Adds one row per facility in dictionary order, skipping the base facility that the
			// header already shows. Each row is given its data and this controller.
			foreach (KeyValuePair<int, GuildFacilityData> it in Singleton<GameDataManager>.Instance.userGuildData.Data.facility)
			{
				if (it.Value.id == Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id)
				{
					continue;
				}

				GameObject obj = Instantiate(ListBase);
				obj.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
				obj.GetComponent<GuildLaboListBaseController>().Init(it.Value, this);
			}
		}
	}
}
