using UnityEngine;
using UnityEngine.UI;

namespace BattleLobby
{
    /// <summary>
    /// One record per computer-controlled unit placed in the lobby.
    /// </summary>
    public class NPCUnit
    {
        /// <summary> ユニークId </summary>
        public long uniqueId;
        /// <summary> ユニットのId </summary>
        public long unitId;
        /// <summary> スキンのID </summary>
        public int skinID;
        /// <summary> ユニットモデル </summary>
        public GameObject unitModel;
        /// <summary> 現在のマス位置　</summary>
        public int nowPosition;
        /// <summary> User or 仲間 </summary>
        public PartyType type;
        /// <summary> Unit photonView</summary>
        public PhotonView photonView;
    }

    /// <summary>
    /// Links a player's Photon id to that player's on-screen marker.
    /// </summary>
    public class UserUnitUI
    {
        /// <summary> userのPhtonID </summary>
        public int playerID;
        /// <summary> ユニットモデル </summary>
        public GameObject uiModel;
        /// <summary> Unit photonView</summary>
        public PhotonView photonView;
    }

    public class BattleLobbyEventAdvController : MonoBehaviour
    {
        public Text AdvNameText;
        public Button ThisBtn;

        /// <summary>
        /// Only name is used; id, eventId, type and controller are accepted but not read.
        /// </summary>
        public void Init(int id, string name, int eventId, GameDataManager.EventType type, BattleLobbySelectQuestController controller)
        {
            AdvNameText.text = name;
            // The button is always locked here; nothing in this method enables it, so it stays
            // non-interactable until other code sets it.
            ThisBtn.interactable = false;
        }
    }
}
