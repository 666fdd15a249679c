/*
 * Holds the widget references for one layout of a unit status panel, which UnitStatusUI writes to
 * and switches between.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
	public class UnitUI : MonoBehaviour
	{
		public Slider HP;

		public Text HPText;

		public Slider HPRed;

		public Slider Ougi;

		public Image NameImage;

		public Text UserName;

		public Text UnitName;

		public RawImage JobIcon;

		public RawImage UnitFaceIcon;

		public Image ChatObj;

		public Text ChatText;

		public GameObject UltArrow;

		public GameObject UltStandby;

		public GameObject SelectIcon;

		public GameObject ConnectionState;

		public GameObject NormalEffect;

		public GameObject ULTEffect;

		public GameObject UlTGaugeEffect;

		/// <summary>
		/// ChengeUnitType shows this layout only when its type matches.
		/// </summary>
		public UnitStatusUI.UIType type;
	}
}
