/*
 * A component with no logic that only exposes a Text field.
 */
using UnityEngine;
using UnityEngine.UI;

//行けない見た目のクエストに乗せるやつ
public class BattleLobbyNotGoQuestObj : MonoBehaviourCustom
{
	public Text Text;
}
