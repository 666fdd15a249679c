/*
 * A MonoBehaviour with no methods that only exposes Unity UI references for a quest detail panel,
 * set in the inspector or by other scripts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BattleLobby
{
    public class BattleLobbyQuestDetailObject : MonoBehaviour
    {
        public GameObject CategoryMulti;
        public GameObject CategoryEvent;
        public Text QuestNameText;
        public Text StaminaText;
        public Text WaveText;
        public Text[] TargetName;
        public GameObject EventLimitTimeObj;
        public Text EventLimitTimeText;
        public RawImage[] TargetIcon;
    }
}
