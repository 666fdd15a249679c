/*
 * Fills one facility row that has a contribution button. Tapping the button opens a
 * GuildLaboUpdatePopup for this facility under the canvas, passing the facility data and the UI
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Guild
{
    public class GuildLaboListBaseController : MonoBehaviourCustom
    {
        public Text LaboNameText;
        public Text LaboLvText;
        public Text LaboDetailText;
        public GameObject LaboLvMaxObj;
        public LimitingDistanceClick ContributionBtn;
        public GameObject ContributionMaxLvObj;
        public GameObject ListCover;
        public Text ListCoverNameText;
        public RawImage LaboImage;

        public void Init(GuildFacilityData data, GuildLaboUIController ctrlUI) {

            GMSingleton<GameManager>.Instance.IconLoader.DownLoadLaboImage (LaboImage, data.id);
            LaboLvText.text = "Lv" + data.level.ToString ();
            LaboNameText.text = data.name;
            LaboDetailText.text = data.comment;
			// Example with open_flag 1 and max_level 5. At level 5 the max badge shows and the
			// button is disabled. At level 3 with unlock_level 3, the cover and unlock_comment
			// show and the button is disabled. At level 2 the button stays usable. Any open_flag
			// other than 1 shows the cover and disables the button.
			if (data.open_flag == 1) {
				if (data.level >= data.max_level) {
					ContributionMaxLvObj.SetActive (true);
					ContributionBtn.Interactible = false;
					} else if (data.level >= data.unlock_level) {
                    ListCover.SetActive (true);
                    ListCoverNameText.text = data.unlock_comment;
					ContributionBtn.Interactible = false;
				}
			} else {
				ListCover.SetActive (true);
                ListCoverNameText.text = data.unlock_comment;
				ContributionBtn.Interactible = false;
			}
			// The subscription is made in every case, whatever Interactible was set to above.
			ContributionBtn.OnClick.AsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe (_ => {
				var editor = Instantiate(Singleton<GuildObjects>.Instance.GuildLaboUpdatePre);
				editor.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(editor, Vector3.one);
				editor.GetComponent<GuildLaboUpdatePopupController>().Init(data, ctrlUI);
					})
					.AddTo (this);
        }
    }
}
