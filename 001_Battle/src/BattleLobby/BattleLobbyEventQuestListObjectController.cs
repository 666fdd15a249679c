/*
 * Inspector references for one event quest list entry: button, time text, image and cover.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleLobby {
	public class BattleLobbyEventQuestListObjectController : MonoBehaviour {

		public Button thisBtn;
        public Text timeText;
		public Image eventImage;
		public GameObject Cover;
	}
}
