using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエスト情報説明用パネル
/// </summary>
public class EventQuestDifficultyObject : MonoBehaviourCustom
{

	/// <summary> クエストの画像 </summary>
	public GameObject QuestArea;


	/// <summary> テキスト </summary>
	public Text DifficultyText;
}
