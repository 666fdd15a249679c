/*
 * Fills one read-only facility row from a GuildFacilityData: level, name, comment and an image
 * fetched by facility id. The max-level badge appears once level reaches max_level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Guild
{
    public class GuildLaboDetailListBaseController : MonoBehaviourCustom
    {
        public Text LaboNameText;
        public Text LaboDetailText;
        public Text LaboLvText;
        public GameObject LaboLvMaxObj;
        public RawImage LaboImage;
        public GameObject UnlockCover;
        public Text UnlockText;

        public void Init(GuildFacilityData data) {
            LaboLvText.text = "Lv" + data.level.ToString ();
            LaboNameText.text = data.name;
            LaboDetailText.text = data.comment;
            if (data.level >= data.max_level) {
                LaboLvMaxObj.SetActive (true);
            }
            // Only an open_flag of 0 shows the lock cover with unlock_comment. Any other value
            // leaves the cover as the prefab has it.
            if (data.open_flag == 0) {
				UnlockCover.gameObject.SetActive (true);
                UnlockText.text = data.unlock_comment;
			}
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadLaboImage (LaboImage, data.id);
        }
    }
}
