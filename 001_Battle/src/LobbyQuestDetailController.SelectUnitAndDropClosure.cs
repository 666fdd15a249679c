/*
 * Handles two lobby quest-detail interactions: choosing a unit to create a multiplayer room, and
 * tapping one of three drop icons to open a matching info popup. OnSelectUnit records the unit and
 * shows a loading window. It copies the room form (rank limit, name, password) into the
 * controller's roomSetting, saves the rank limit per login, then starts the Photon connection.
 * DropItemClosure holds three arrays whose first entry picks the popup kind and whose second entry
 * gives the item id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public partial class LobbyQuestDetailController : MonoBehaviourCustom
{
    private sealed partial class DetailButtonHandlers
    {
        /// <summary>
        /// controller only aliases owner, so every write below lands on the owning
        /// LobbyQuestDetailController.
        /// </summary>
        private LobbyQuestDetailController controller { get { return this.owner; } }

        /// <summary>
        /// Before any room data is gathered, this flags room creation, plays the transition sound,
        /// switches off the back button and opens a small loading window.
        /// </summary>
        internal void OnSelectUnit(long id)
        {
            controller.select_unit_id = id;
            Singleton<LobbyManager>.Instance.IsRoomCreate = true;
            Singleton<LobbyObject>.Instance.Playback = Singleton<CriSoundManager>
                .Instance.PlaySystemSE(CriSoundModel.SystemSE.MultiTransition);
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            Singleton<GameUIManager>.Instance.ctrlLoading
                .MakeSmallLoadingWindow(LoadingController.LoadType.Load);

            // Builds the rank limit by appending the text of the first three ColNum values in
            // order; with values 0, 4 and 5 the string is "045".
            var limitRank = string.Empty;
            for (int i = 0; i < 3; i++)
                limitRank += controller.roomSettingController.ColNum[i].Value.ToString();

            // Convert.ToInt32 drops leading zeros, so "045" becomes 45; it throws a
            // FormatException if the joined text is not a number, and then Connect is never
            // reached.
            controller.roomSetting.limitRank = Convert.ToInt32(limitRank);
            // The key is prefixed with the login id, so each login keeps its own default; D3 pads
            // the value back to three digits, turning 45 into "045".
            PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.GetLoginId() + "LimitRankDef",
                string.Format("{0:D3}", controller.roomSetting.limitRank));

            controller.roomSetting.roomName = controller.roomSettingController.roomNameInputField_Fix.text;
            controller.roomSetting.passward = controller.roomSettingController.passwardInputField_Fix.text;
            // Connect is called last, after limitRank, roomName and passward have been copied from
            // the form.
            PhotonSingleton<PhotonManager>.Instance.Connect();
        }

    }

    private enum OrbKind
    {
        Large,
        Middle,
        Small,
    }

    /// <summary>
    /// Each dropArray is read as [kind, id]; the three handlers differ only in which array they
    /// read, so an icon's array must be set before its click fires.
    /// </summary>
    private sealed class DropItemClosure
    {
        internal int[] dropArray1;
        internal int[] dropArray2;
        internal int[] dropArray3;
        public DropItemClosure()
        {
        }

        internal void OnDrop1Click(UniRx.Unit a)
        {
            // Kind 3 opens the rune popup and kind 4 the accessory popup, both passing element 1
            // as the id; kind 9 opens the event item popup, which takes no id; any other kind does
            // nothing.
            switch (this.dropArray1[0])
            {
                case 3:
                    // ルーン
                    RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray1[1]);
                    break;
                case 4:
                    // 厳選珠
                    AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray1[1]);
                    break;

                case 9:
                    // ドロップ
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup,
                    Singleton<GameUIManager>.Instance.Canvas.transform);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same dispatch as OnDrop1Click, reading dropArray2 instead.
        /// </summary>
        internal void OnDrop2Click(UniRx.Unit a)
        {
            switch (this.dropArray2[0])
            {
                case 3:
                    // ルーン
                    RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray2[1]);
                    break;
                case 4:
                    // 厳選珠
                    AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray2[1]);
                    break;
                case 9:
                    // ドロップ
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup,
                    Singleton<GameUIManager>.Instance.Canvas.transform);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same dispatch again, reading dropArray3; element 1 is read only for kinds 3 and 4.
        /// </summary>
        internal void OnDrop3Click(UniRx.Unit a)
        {
            switch (this.dropArray3[0])
            {
                case 3:
                    // ルーン
                    RuneExtension.OpenRunePopup(Singleton<LobbyObject>.Instance.RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray3[1]);
                    break;
                case 4:
                    // 厳選珠
                    AccessoryExtension.OpenAccePop(Singleton<LobbyObject>.Instance.AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform,
                    this.dropArray3[1]);
                    break;
                case 9:
                    // ドロップ
                    Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<LobbyObject>.Instance.EventItemPopup,
                    Singleton<GameUIManager>.Instance.Canvas.transform);
                    break;
                default:
                    break;
            }
        }

    }

}
