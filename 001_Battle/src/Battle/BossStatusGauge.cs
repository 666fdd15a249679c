/*
 * Shows one boss's gauges on top of the StatusGauge base. Init fills the HP, red HP and break
 * sliders. SetName and SetBuffDebuff pass text and the view ID on to child components. SetHPText
 * builds a red numeric HP label on its first call and reuses it after that.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BossStatusGauge : StatusGauge
    {
        /// <summary>
        /// Stays null until the first SetHPText call creates the label object under this gauge.
        /// </summary>
        private Text BossHPtext;
        public Text BossName;
        public BuffDebuffUIController BuffDebuffUI;
        public CanvasGroup Group;

        /// <summary>
        /// Resets all three sliders to full, so the gauge can be reused for a new boss.
        /// </summary>
        public void Init()
        {
            HPSlider.value = 1;
            HPRedSlider.value = 1;
            BreakSlider.value = 1;
        }

        public void SetHPText(int hp = 0)
        {
            // The label is built in code the first time only, parented to this gauge at a fixed
            // offset.
            if (BossHPtext == null)
            {
                GameObject obj = new GameObject("HPtext");
                RectTransform RectTransform = obj.AddComponent<RectTransform>();
                RectTransform.SetParent(this.transform);
                RectTransform.sizeDelta = new Vector2(160, 50);
                RectTransform.anchoredPosition = new Vector2(-317, 22);
                RectTransform.localRotation = Quaternion.identity;
                RectTransform.localScale = Vector3.one;
                BossHPtext = obj.AddComponent<Text>();
                BossHPtext.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                BossHPtext.fontSize = 40;
                BossHPtext.color = Color.red;
            }
            BossHPtext.text = hp.ToString();
        }

        public void SetName(string name)
        {
            BossName.text = name;
        }

        /// <summary>
        /// True selects the enemy path, so the icon row reads this boss from the enemy actor list.
        /// </summary>
        public void SetBuffDebuff(int viewid)
        {
            BuffDebuffUI.Init(viewid, true);
        }

        // Use this for initialization
        private void Start()
        {

        }

        // Update is called once per frame
        private void Update()
        {

        }
    }
}
