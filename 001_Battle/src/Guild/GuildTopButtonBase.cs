/*
 * Holds inspector references for a button's parts (Button, name text, balloons, held-point image
 * and text, base image, lock object) and has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Guild {
    public class GuildTopButtonBase : MonoBehaviourCustom
    {
        public Button thisBtn;
        public Text NameText;
        public GameObject BalloonObj;
        public GameObject ValueBalloonObj;
        public Text BalloonText;
        public GameObject HavePointObj;
        public RawImage HavePointImage;
        public Text HavePointText;
        public Image BaseImage;
        public GameObject DimensionLockObj;
    }
}
