/*
 * Shows a guild's base facility as a header and every other facility as a scrolling list of rows.
 * The parameterless Init reads the player's guild from GameDataManager.userGuildData, while the
 * other Init reads a GuildData passed in. The two MakeList overloads split the same way. Each Init
 * fills the header from facility[guild_base_id], rebuilds the list, and then wires Cancel and the
 * back key. Both of these play the close animation before destroying the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Guild
{
    public class GuildLaboDetailPopupController : MonoBehaviourCustom
    {
        public Text GuildBaseLvText;
        public Text GuildBaseDetailText;
        public Text GuildBaseNameText;
        public GameObject GuildBaseLvMaxObj;
        public RawImage GuildBaseImage;
        public GameObject ListBase;
        public Button CancelBtn;
        public Scrollbar scroll_bar;
        public GameObject Content;
        public OnEventWaitAnimator closeAnim;

        public void Init() {
            // The header reads the entry keyed by guild_base_id, while MakeList skips the entry
            // whose id equals it. The two agree only when each facility's key is its id.
            GuildBaseNameText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].name;
            GuildBaseLvText.text = "Lv" + Singleton<GameDataManager>.Instance.userGuildData.Data.facility [Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level.ToString ();
            GuildBaseDetailText.text = Singleton<GameDataManager>.Instance.userGuildData.Data.facility[Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].comment;
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadLaboImage (GuildBaseImage, Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id);
			// The max badge is only ever switched on, never off.
			if (Singleton<GameDataManager>.Instance.userGuildData.Data.facility [Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].level >= Singleton<GameDataManager>.Instance.userGuildData.Data.facility [Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id].max_level)
				GuildBaseLvMaxObj.SetActive (true);
			// The list is rebuilt before the close handlers are wired.
			MakeList ();
			CancelBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe (_ => {
				// The back event registered below is removed here. The back button stays disabled
				// until closeAnim reports PopupFlag false, then the popup is destroyed and the
				// button re-enabled.
				BackButtonManager.Instance.SetEneble(false);
				BackButtonManager.Instance.DeleteLastEvent();
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy(this.gameObject);
					BackButtonManager.Instance.SetEneble(true);
					});
					})
					.AddTo (this);
			// The back-key path runs the same animated close.
			BackButtonManager.Instance.SetEvent (this, () => {
				BackButtonManager.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy(this.gameObject);
					BackButtonManager.Instance.SetEneble(true);
					});
			});
        }

        public void Init(GuildData data) {
            GuildBaseNameText.text = data.facility [data.guild_base_id].name;
            GuildBaseDetailText.text = data.facility [data.guild_base_id].comment;
            GuildBaseLvText.text = "Lv" + data.facility [data.guild_base_id].level.ToString ();
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadLaboImage (GuildBaseImage, data.guild_base_id);
			if (data.facility [data.guild_base_id].level >= data.facility [data.guild_base_id].max_level)
				GuildBaseLvMaxObj.SetActive (true);
			MakeList (data);
			CancelBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe (_ => {
				BackButtonManager.Instance.SetEneble(false);
				BackButtonManager.Instance.DeleteLastEvent();
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy(this.gameObject);
					BackButtonManager.Instance.SetEneble(true);
					});
					})
					.AddTo (this);
			BackButtonManager.Instance.SetEvent (this, () => {
				BackButtonManager.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent ("PopupFlag", false, () => {
					Destroy(this.gameObject);
					BackButtonManager.Instance.SetEneble(true);
					});
			});
        }

        private void MakeList() {
            // GetComponentsInChildren includes Content's own Transform, which the name check keeps
            // alive. Any descendant also named Content survives too. Because Destroy is deferred,
            // destroying both parents and their children in one pass is harmless.
            foreach (var transform in Content.GetComponentsInChildren<Transform>()) {
                if (transform.name == "Content")
                    continue;
				Destroy (transform.gameObject);
			}
			// Moves the scrollbar to its 1 end, which for Unity's default bottom-to-top direction
			// is the top of the list.
			scroll_bar.value = 1;
            // Each non-base facility gets a fresh copy of the ListBase template under Content. The
            // copy has its RectTransform reset at scale one before the row fills itself.
            foreach (var facility in Singleton<GameDataManager>.Instance.userGuildData.Data.facility) {
                if (facility.Value.id == Singleton<GameDataManager>.Instance.userGuildData.Data.guild_base_id)
                    continue;
                var targetObj = Instantiate(ListBase);
                targetObj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(targetObj, Vector3.one);
                targetObj.GetComponent<GuildLaboDetailListBaseController>().Init(facility.Value);
            }
        }

        //MakeListをOverload
        private void MakeList(GuildData data) {
            // Same clearing and rebuild as above, but driven by the facilities of the given
            // GuildData.
            foreach (var transform in Content.GetComponentsInChildren<Transform>()) {
                if (transform.name == "Content")
                    continue;
				Destroy (transform.gameObject);
			}
			scroll_bar.value = 1;
            foreach (var facility in data.facility) {
                if (facility.Value.id == data.guild_base_id)
                    continue;
                var targetObj = Instantiate(ListBase);
                targetObj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(targetObj, Vector3.one);
                targetObj.GetComponent<GuildLaboDetailListBaseController>().Init(facility.Value);
            }
        }
    }
}
