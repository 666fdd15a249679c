/*
 * Binds a room row's button so that a click calls ConnectPhoton on the GuildSearchRoomController
 * given to Init. The subscription is tied to this object's lifetime through AddTo.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Guild
{
    public class GuildRoomListController : MonoBehaviourCustom
    {
        public GameObject multiClearIcon;
        public GameObject multiCompleteIcon;
        public GameObject eventClearIcon;
        public GameObject eventCompleteIcon;

        public RoomInfo roomInfo;

        public Button thisBtn;

        LobbyString lobbyStr;


        #region 初期化

        public void Init(GuildSearchRoomController ctrlSearchRoom)
        {
            lobbyStr = new LobbyString();

            // Clicks are dropped while two or more touches are down or while Escape is held.
            thisBtn.OnClickAsObservable()
                .Where((x) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe((_) =>
                {
                    ctrlSearchRoom.ConnectPhoton();
                })
                .AddTo(this);
        }
        
        #endregion
    }
}
