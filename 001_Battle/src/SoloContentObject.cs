/*
 * Holds references to the solo screen's quest list, search, difficulty, paging and banner UI, set
 * in the Inspector, so that other code can reach them through one component; it has no logic of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Solo;

/// <summary>
/// ソロコンテンツ配下のコンポーネント
/// </summary>
public class SoloContentObject : MonoBehaviourCustom {

	#region public変数

	public GameObject QuestListContent;
	public GameObject QuestListTabBackBtn;
	public GameObject SarchErrorObject;
	public GameObject SoloEventBannerList;
	public GameObject EventPage;
	public GameObject DegreeNormal;
	public GameObject DegreeHard;
	public GameObject HardReleaseObject;
	public GameObject StoryReleaseEff;
	public Button QuickScenarioButton;

	public Button QuestListTabBtn;
	public Button DegreeButton;
	public Button RightButton;
	public Button LeftButton;
	public Button SarchButton;

	/// <summary>
	/// Keeps the quest list's paging and difficulty buttons separate from the world view's
	/// RightButton, LeftButton and DegreeButton.
	/// </summary>
	public Button QuestListRightButton;
	public Button QuestListLeftButton;
	public Button QuestListDegreeButton;

	public Text WorldName;
	public Text Page;
	public Text DegreeText;

	public Animator QuestList;

	public SoloBannerController CtrlBanner;

	#endregion
}
