/*
 * Exposes a close button and a scrollbar as public references only.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Guild
{
    public class GuildMissionPopupController : MonoBehaviour
    {
        public Button CloseBtn;
        public Scrollbar scroll_bar;
    }
}
