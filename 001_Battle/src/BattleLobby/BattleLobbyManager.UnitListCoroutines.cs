/*
 * Opens a unit-selection list over the multiplayer lobby and applies the player's choice. The
 * choice can remove a unit, swap it or change its skin, and the result goes to the Photon player
 * properties and the lobby models. UnitListCoroutine builds the list canvas, camera and
 * background, turns off the four lobby cameras, and connects the list's remove, change and skin
 * callbacks to RemoveCoroutine, ChangeCoroutine and ChangeSkinCoroutine. The remove and change
 * coroutines turn the cameras back on, wait 0.30 seconds, and send a property hashtable built from
 * the leader slot and every companion slot with a non-zero unique ID. They then destroy the list
 * objects. ChangeCoroutine passes the swap to PartyUnitChange, which updates properties, the
 * player's model and NPCDic records keyed by a slot's enum value minus one.
 */
namespace BattleLobby
{
    using System.Collections;
    using System.Collections.Generic;
    using ExitGames.Client.Photon;
    using UnityEngine;
    using UnityEngine.UI;
    using Hashtable = ExitGames.Client.Photon.Hashtable;

    public partial class BattleLobbyManager
        : PhotonSingleton<BattleLobbyManager>
    {
        /// <summary>
        /// Builds and shows the list for one party slot. When addNPC is false the list opens on the
        /// unit in that slot. When it is true the list gets the leader plus the companion units in
        /// order. The list's callbacks are the only path back, through the coroutines below.
        /// </summary>
        IEnumerator UnitListCoroutine(PartyType type, bool addNPC)
        {
            // Set before anything is built. RemoveCoroutine and ChangeCoroutine clear it only
            // after they destroy the three objects created here.
            this.isUnitListInstance = true;

            // UnitListCanvas, UnitListCamera and UnitListBgCanvas belong to this manager until the
            // remove or change coroutine destroys them.
            this.UnitListCanvas = GameObject.Instantiate(this.UnitListCanvasPre);
            this.UnitListCamera = GameObject.Instantiate(this.UnitListCameraPre);
            // Waits one frame after instantiating, before the canvas is bound to the new camera
            // and the list is built.
            yield return 0;

            // The list canvas and the background canvas below both render through the list camera,
            // not through any lobby camera.
            this.UnitListCanvas.GetComponent<Canvas>().worldCamera
                = this.UnitListCamera.GetComponent<Camera>();

            //リストのprefabを実体化
            GameObject list = GameObject.Instantiate(this.UnitListV2) as GameObject;
            // The list prefab is parented under the canvas's first child. Scale is reset to one,
            // and size delta and local position to zero, so its placement comes from its anchors
            // under that parent.
            list.SetActive(true);
            RectTransform rt = list.GetComponent<RectTransform>();
            rt.SetParent(this.UnitListCanvas.transform.GetChild(0));
            rt.localScale = Vector3.one;
            rt.sizeDelta = Vector2.zero;
            rt.localPosition = Vector3.zero;

            //ソート名を設定
            UnitListControllerV2.Instance.SetSortName();
            // Detail requests from the list are routed to this manager's UnitDataUpdateAction.
            UnitListControllerV2.Instance.UnitDetailAction = this.UnitDataUpdateAction;

            //背景を設定
            this.UnitListBgCanvas = GameObject.Instantiate(
                BattleLobbyObject.Instance.ListBackGround);
            // The background's first child must carry an Image, because its sprite is replaced
            // with UnitListTex.
            this.UnitListBgCanvas.GetComponent<Canvas>().worldCamera
                = this.UnitListCamera.GetComponent<Camera>();
            this.UnitListBgCanvas.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite = BattleLobbyObject.Instance.UnitListTex;

            // The four lobby cameras stay off while the list is open. RemoveCoroutine and
            // ChangeCoroutine turn all four back on.
            BattleLobbyObject.Instance.UnitCamera.enabled
                = false;
            BattleLobbyObject.Instance.UnitUICamera.enabled
                = false;
            BattleLobbyObject.Instance.HeaderCamera.enabled
                = false;
            BattleLobbyObject.Instance.OtherCamera.enabled
                = false;

            UnitListControllerV2 unitListControllerV2
                = list.GetComponent<UnitListControllerV2>();

            // The unit currently in the edited slot. If its unique ID is not among the owned
            // units, a placeholder from SetNoUnit is used instead.
            UserUnitData targetUnit
                = GameDataManager.Instance.userUnitData.Data
                    .ContainsKey(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(type)) ?
                    GameDataManager.Instance.userUnitData.Data[
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(type)]
                : new UserUnitData().SetNoUnit();

            // Loads the current party, then refills it with the leader and the NPC_A, NPC_B and
            // NPC_C unique IDs read from the local player's Photon properties. The list therefore
            // reflects what the room sees, not only the saved party.
            PartyData party = GameDataManager.Instance.partyData.GetData(GameDataManager.Instance.userData.CurrentPartyId);
            party = party.SetPhotonPartyData(
                party.id,
                party.partyName,
                1,
                this.lobbyStr.GetPlayerUnitUniqueID(PhotonNetwork.player.customProperties),
                this.lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_A),
                this.lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_B),
                this.lobbyStr.GetPlayerNPCUnitUniqueID(PhotonNetwork.player.customProperties, PartyType.NPC_C));
            // The request carries every owned unit plus that party. CurrentEditUnitIndex is the
            // numeric value of the slot type.
            UnitListControllerV2.Request request
                = new UnitListControllerV2.Request(
                    GameDataManager.Instance.userUnitData.Data,
                    party);

            request.CurrentEditUnitIndex = (int)type;
            request.sceneType = UnitListControllerV2.SceneType.Multi;
            // Each callback starts a coroutine on this manager. The remove and change callbacks
            // capture the slot type being edited.
            request.RemoveCallback = (response) => {
                this.StartCoroutine(this.RemoveCoroutine(type));
            };
            request.ChangeCallback = (response) => {
                IEnumerator change = this.ChangeCoroutine(type, response);
                this.StartCoroutine(change);
            };
            // The response here is a long unique ID, which ChangeSkinCoroutine resolves back to a
            // slot.
            request.ChangeSkinCallback = (response) =>{
                IEnumerator change = this.ChangeSkinCoroutine(response);
                this.StartCoroutine(change);
            };
            // Gimmick data comes from the room's quest type and event type, with a fixed third
            // argument of 0.
            UnitListDataV2.Instance.QuestGimmickList
                = BattleLobbyDataManager.Instance.GetGimmickData(
                lobbyStr.GetRoomQuestType(PhotonNetwork.room.customProperties),
                lobbyStr.GetRoomEventType(PhotonNetwork.room.customProperties),0);
             UnitListDataV2.Instance.QuestComprehensionData
                = BattleLobbyDataManager.Instance.GetSynthesisData();

            UnitListDataV2.Instance.isSelectUnitLobby = true;

            // The quest comprehension class is cleared before the request is applied to the list.
            UnitSortV2.DeleteQuestComprehensionClass();
            unitListControllerV2.SetUserUnitData(request);

            // Single-unit mode focuses the list on targetUnit. Companion mode passes an ordered
            // list of party units instead.
            if (!addNPC)
            {
                unitListControllerV2.SetUnitList(targetUnit);
            }
            else
            {
                // isBreak stops collection at the first companion slot that is missing from the
                // owned units or holds unique ID 0. Later slots are then skipped even if filled.
                List<UserUnitData> unitDataList = new List<UserUnitData>();
                bool isBreak = false;
                // The leader is added only if its unique ID is an owned unit. A missing leader
                // does not set isBreak.
                if (!isBreak
                    && GameDataManager.Instance.userUnitData.Data.ContainsKey(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit)))
                {
                    unitDataList.Add(GameDataManager.Instance.userUnitData.Data[BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit)]);
                }
                // NPC_A: if it is absent or zero, the list stops at the leader. For example, with
                // leader present, NPC_A present and NPC_B zero, the list is [leader, NPC_A] and
                // NPC_C is never checked.
                if (!isBreak
                    && GameDataManager.Instance.userUnitData.Data.ContainsKey(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A)))
                {
                    if (BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A) == 0L)
                    {
                        isBreak = true;
                    }
                    else
                    {
                        unitDataList.Add(GameDataManager.Instance.userUnitData.Data[BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A)]);
                    }
                }
                else
                {
                    isBreak = true;
                }

                // NPC_B follows the same rule as NPC_A and is only reached when NPC_A was added.
                if (!isBreak
                    && GameDataManager.Instance.userUnitData.Data.ContainsKey(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B)))
                {
                    if (BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B) == 0L)
                    {
                        isBreak = true;
                    }
                    else
                    {
                        unitDataList.Add(GameDataManager.Instance.userUnitData.Data[BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B)]);
                    }
                }
                else
                {
                    isBreak = true;
                }

                // NPC_C is the last slot, so it only needs to be present and non-zero. No break
                // flag is set after it.
                if (!isBreak
                    && GameDataManager.Instance.userUnitData.Data.ContainsKey(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C))
                    && BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0L)
                {
                    unitDataList.Add(GameDataManager.Instance.userUnitData.Data[BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C)]);
                }
                unitListControllerV2.SetUnitListNpc(unitDataList);
            }

            // The current party and unit are stored after the list has its data, and SetPrivUnit
            // runs after CurrentUnitData is set.
            UnitListDataV2.Instance.CurrentPartyData = party;
            UnitListDataV2.Instance.CurrentUnitData = targetUnit;

            unitListControllerV2.SetPrivUnit();

            // Leaving the list without choosing runs UnitListBackEvent, not the remove or change
            // coroutines.
            UnitListControllerV2.Instance.EndAction = this.UnitListBackEvent;
            // The header image is switched only when a GlobalMenuController instance exists. The
            // same guard is used when it is switched back off.
            if (SingletonMonoBehaviour<GlobalMenuController>
                .Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>
                    .Instance.HeaderBaseImageOnOff(true);
            }
            // The back button is shown for the list, and the lobby button's isDown state is
            // cleared.
            BackButtonManager.Instance.UIBackButtonOnOff(true);
            LobbyButtonManager.Instance.isDown = false;
        }
        /// <summary>
        /// Handles removal from the list. It restores the lobby view, resends the party properties,
        /// and removes the companion for the given slot using the room's current player count.
        /// </summary>
        IEnumerator RemoveCoroutine(PartyType type)
        {
            UnitListInstanceV2.Instance.InstanceUnitCollider();
            // The list objects stay alive for 0.30 seconds after SceneAnimFlag is cleared and the
            // lobby cameras return. They are destroyed at the end.
            UnitListControllerV2.Instance.gameObject.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
            BattleLobbyObject.Instance.UnitCamera.enabled = true;
            BattleLobbyObject.Instance.UnitUICamera.enabled = true;
            BattleLobbyObject.Instance.HeaderCamera.enabled = true;
            BattleLobbyObject.Instance.OtherCamera.enabled = true;
            yield return new WaitForSeconds(0.30f);

            // The leader entry is always rebuilt. Each companion slot is rebuilt only when its
            // unique ID is non-zero, so an empty slot is skipped. Every call starts from
            // PhotonNetwork.player.customProperties, and hash keeps what the last call that ran
            // returned.
            Hashtable hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                PartyType.LeaderUnit,
                BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit));

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_A,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A));
            }

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_B,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B));
            }
            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_C,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C));
            }

            // All slot updates go out in one SetCustomProperties call.
            PhotonNetwork.player.SetCustomProperties(hash);

            if (SingletonMonoBehaviour<GlobalMenuController>
                .Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>
                    .Instance.HeaderBaseImageOnOff(false);
            }
            BackButtonManager.Instance
                .UIBackButtonOnOff(false);

            // Removes the companion tied to this slot. It passes the room's current player count
            // and false for both flags.
            BattleLobbyManager.Instance.RemoveDesignationNPCUnit(type, PhotonNetwork.room.playerCount, false, false);

            GameSceneManager.Instance.ChangeHeaderName(
                HEADER_NAME.MultiLobby_InRoom);

            // Teardown order: unit colliders first, then the three objects built by
            // UnitListCoroutine, then the flag that marks the list as open.
            UnitListInstanceV2.Instance.DestroyUnitCollider();
            Destroy(this.UnitListCanvas);
            Destroy(this.UnitListCamera);
            Destroy(this.UnitListBgCanvas);
            this.isUnitListInstance = false;
        }

        /// <summary>
        /// Handles a unit change from the list. The response holds the previously shown unit (priv)
        /// and the chosen one (change), and PartyUnitChange receives their IDs.
        /// </summary>
        IEnumerator ChangeCoroutine(
            PartyType type,
            UnitListControllerV2.Response response)
        {
            // The lobby cameras come back before the colliders and the animator flag.
            // RemoveCoroutine does the same steps in the opposite order.
            BattleLobbyObject.Instance.UnitCamera.enabled = true;
            BattleLobbyObject.Instance.UnitUICamera.enabled = true;
            BattleLobbyObject.Instance.HeaderCamera.enabled = true;
            BattleLobbyObject.Instance.OtherCamera.enabled = true;
            UnitListInstanceV2.Instance.InstanceUnitCollider();
            UnitListControllerV2.Instance.gameObject.GetComponent<Animator>().SetBool("SceneAnimFlag", false);
            yield return new WaitForSeconds(0.30f);

            // Resends the current slots exactly as RemoveCoroutine does, before PartyUnitChange
            // writes the new assignment.
            Hashtable hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                PartyType.LeaderUnit,
                BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit));

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_A,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A));
            }

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_B,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B));
            }
            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_C,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C));
            }

            PhotonNetwork.player.SetCustomProperties(hash);

            // Runs after the resend, so any property change made by PartyUnitChange comes from a
            // later SetCustomProperties call.
            this.PartyUnitChange(type, response.priv.id, response.change.id);

            if (SingletonMonoBehaviour<GlobalMenuController>
                .Instance != null)
            {
                SingletonMonoBehaviour<GlobalMenuController>
                    .Instance.HeaderBaseImageOnOff(false);
            }
            BackButtonManager.Instance
                .UIBackButtonOnOff(false);
            // waitStart is set only on the change path, not on removal or skin change.
            PhotonSingleton<BattleLobbyManager>
                .Instance.waitStart = true;

            GameSceneManager.Instance.ChangeHeaderName(
                HEADER_NAME.MultiLobby_InRoom);

            // Same teardown as RemoveCoroutine. The list closes after the change has been applied.
            UnitListInstanceV2.Instance.DestroyUnitCollider();
            Destroy(this.UnitListCanvas);
            Destroy(this.UnitListCamera);
            Destroy(this.UnitListBgCanvas);
            this.isUnitListInstance = false;
        }

        /// <summary>
        /// Applies a skin change to the unit with this unique ID. It waits 0.30 seconds, finds
        /// which slot holds the unit, resends the party properties and redraws that slot's model.
        /// The list and the lobby cameras are left as they are.
        /// </summary>
        IEnumerator ChangeSkinCoroutine(long id){

            yield return new WaitForSeconds(0.30f);

            PartyType type = BattleLobbyDataManager.Instance.GetSetPartyType(id);

            // A unit that is in none of the party slots has no model in the lobby, so nothing is
            // sent or redrawn.
            if(type == PartyType.None){
                yield break;
            }

            // Same property rebuild as the other coroutines: leader always, companions only when
            // non-zero.
            Hashtable hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                PartyType.LeaderUnit,
                BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.LeaderUnit));

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_A,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_A));
            }

            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_B,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_B));
            }
            if(BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C) != 0L){
                hash = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                    PartyType.NPC_C,
                    BattleLobbyDataManager.Instance.GetUserPartyUniqueID(PartyType.NPC_C));
            }

            PhotonNetwork.player.SetCustomProperties(hash);

            // The leader's model is the player's own MyUnit and is drawn at position 0. Companions
            // are drawn at the nowPosition stored in their NPCDic record.
            if(type == PartyType.LeaderUnit){
                PhotonSingleton<BattleLobbyManager>.Instance.MyUnit
                    .GetComponent<Actor>()
                    .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(type), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(type));
            }else{
                // NPCDic is keyed by the slot's enum value minus one. A companion slot with no
                // record has no model to redraw and is skipped.
                if(BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)type - 1)){
                    BattleLobbyDataManager.Instance.NPCDic[(int)type - 1].unitModel
                        .GetComponent<Actor>()
                        .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(type),BattleLobbyDataManager.Instance.NPCDic[(int)type - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(type));
                    // The record is refreshed with the slot's current unit ID, unique ID and skin
                    // ID so that it matches the redrawn model.
                    PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)type - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(type), (int)BattleLobbyDataManager.Instance.GetUserPartyUniqueID(type), BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(type));
                }

            }
        }

        /// <summary>
        /// Moves unit Unit_id into slot partyType, where priv_id was shown before. If Unit_id is
        /// not in the party it is written straight in. If it already sits in another slot,
        /// ChangeUnitHash rewrites both slots. The models and NPCDic records are then updated for
        /// every slot affected. All reads from BattleLobbyDataManager after a SetCustomProperties
        /// call expect the new assignment.
        /// </summary>
        public void PartyUnitChange(PartyType partyType, long priv_id, long Unit_id)
        {

            // Choosing the unit that was already shown changes nothing and sets no change info.
            if (priv_id == Unit_id)
                return;

            // Records ChangeUnit as the info type, along with the unique ID held by the slot
            // before any property is rewritten below.
            PhotonSingleton<BattleLobbyManager>.Instance.nowInfometionType
                = SendInfomationType.ChangeUnit;
            PhotonSingleton<BattleLobbyManager>.Instance.changeUnitUniqueId
                = BattleLobbyDataManager.Instance.GetUserPartyUniqueID(partyType);

            // 現在変更したいユニットの設定者
            if (BattleLobbyDataManager.Instance.GetSetPartyType(Unit_id) == PartyType.None)
            {
                //該当パーティのユニット情報更新
                Hashtable hash
                    = MultiPropertyManager.Instance.UpdateUnitHash(PhotonNetwork.player.customProperties,
                        partyType, Unit_id);

                // Unit_id is in no slot, so only partyType's entry is rewritten with it.
                PhotonNetwork.player.SetCustomProperties(hash);

                //ユニット画像を変更
                if (partyType == PartyType.LeaderUnit)
                {
                    // The leader's model is MyUnit at position 0.
                    PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>()
                        .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                }
                else
                {
                    // A companion slot that already has a model is redrawn at its nowPosition, and
                    // its record gets the new unit, unique ID and skin.
                    if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)partyType - 1))
                    {
                        BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].unitModel
                            .GetComponent<Actor>()
                            .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType),BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                        PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)partyType - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), (int)BattleLobbyDataManager.Instance.GetUserPartyUniqueID(partyType), BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                    }
                    else
                    {
                        // A companion slot with no model gets one only while players plus existing
                        // companions stay below the room limit. For example, 2 players and 1
                        // companion in a room of 4 gives 3 < 4, so a companion is added.
                        if (PhotonNetwork.room.playerCount + BattleLobbyDataManager.Instance.NPCDic.Count < PhotonNetwork.room.maxPlayers)
                        {
                            // とれない位置にある場合は、NPCをださないといけない
                            PhotonSingleton<BattleLobbyManager>.Instance.AddNPCUnit(PhotonNetwork.room.playerCount, partyType);
                        }
                    }
                }

            }

            else
            {
                // Unit_id already sits in another slot. Here that slot is the leader, so
                // changeType is always LeaderUnit in this branch.
                if (BattleLobbyDataManager.Instance.GetSetPartyType(Unit_id) == PartyType.LeaderUnit)
                {
                    PartyType changeType = BattleLobbyDataManager.Instance.GetSetPartyType(Unit_id);

                    //該当パーティのユニット情報更新
                    Hashtable hash
                        = MultiPropertyManager.Instance.ChangeUnitHash(PhotonNetwork.player.customProperties, partyType, changeType);

                    // ChangeUnitHash rewrites partyType and changeType together. Both are sent in
                    // this one property call.
                    PhotonNetwork.player.SetCustomProperties(hash);

                    // MyUnit takes the leader slot's new unit in both cases. The companion model
                    // in partyType is redrawn only if it exists.
                    if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)partyType - 1))
                    {
                        PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>()
                            .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));

                        BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].unitModel
                        .GetComponent<Actor>()
                        .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType),BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                        // Keeps the companion record in line with its redrawn model.
                        PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)partyType - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), (int)BattleLobbyDataManager.Instance.GetUserPartyUniqueID(partyType), BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                    }
                    else
                    {
                        PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>()
                            .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                    }
                }
                else
                {
                    // ユニットを変更したい子のパーティタイプ
                    PartyType changeType = BattleLobbyDataManager.Instance.GetSetPartyType(Unit_id);

                    //該当パーティのユニット情報更新
                    Hashtable hash
                        = MultiPropertyManager.Instance.ChangeUnitHash(PhotonNetwork.player.customProperties, partyType, changeType);

                    PhotonNetwork.player.SetCustomProperties(hash);

                    // Unit_id is held by a companion slot. When the edited slot is the leader,
                    // MyUnit always gets the leader's new unit, and the companion model is redrawn
                    // only if changeType has one.
                    if (partyType == PartyType.LeaderUnit)
                    {
                        if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)changeType - 1))
                        {
                            PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                            BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].unitModel
                                .GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType),BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                            // The other slot's record is refreshed from the slot's values after
                            // the property change.
                            PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)changeType - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType), (int)BattleLobbyDataManager.Instance.GetUserPartyUniqueID(changeType), BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                        }
                        else
                        {
                            PhotonSingleton<BattleLobbyManager>.Instance.MyUnit.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), 0, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                        }
                    }
                    else
                    {
                        //最初のNpcユニットかどうか
                        if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)partyType - 1))
                        {
                            //変更したいユニットもNPCユニット
                            if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)changeType - 1))
                            {
                                // Both companion slots have models. Each model is redrawn from its
                                // own slot's new unit, and then the two records exchange their
                                // contents.
                                BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType),BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                                BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].unitModel.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType),BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                                // The changeType record's values are saved first, because the next
                                // UpdateNPCDic overwrites that record before partyType's record
                                // receives them.
                                long nid = BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].uniqueId;
                                int npcUnitId = (int)BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].unitId;
                                int skid = BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].skinID;
                                PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic(
                                    (int)changeType - 1,
                                (int)BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].unitId,
                                BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].uniqueId,
                                BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].skinID);
                                // Completes the exchange using the saved values. Without them,
                                // both records would end up with partyType's old contents.
                                PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)partyType - 1, npcUnitId, nid ,skid);
                            }
                            else
                            {
                                // Only partyType has a model. It is redrawn, and its record takes
                                // Unit_id as its unique ID.
                                BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].unitModel.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType),BattleLobbyDataManager.Instance.NPCDic[(int)partyType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                                PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)partyType - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(partyType), Unit_id, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(partyType));
                            }
                        }
                        else
                        {
                            if (BattleLobbyDataManager.Instance.NPCDic.ContainsKey((int)changeType - 1))
                            {
                                // Only the other slot has a companion model, so only that model
                                // and its record change. Its record takes the unique ID now held
                                // by that slot.
                                BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].unitModel.GetComponent<Actor>()
                                .UpdateUnitModel((int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType),BattleLobbyDataManager.Instance.NPCDic[(int)changeType - 1].nowPosition, BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                                PhotonSingleton<BattleLobbyManager>.Instance.UpdateNPCDic((int)changeType - 1, (int)BattleLobbyDataManager.Instance.GetUserPartyUnitID(changeType), BattleLobbyDataManager.Instance.GetUserPartyUniqueID(changeType), BattleLobbyDataManager.Instance.GetUserPartyUnitSkinID(changeType));
                            }
                            else
                            {
                                // Neither slot has a model. A companion for partyType is added
                                // only under the same room-capacity check as above.
                                if (PhotonNetwork.room.playerCount + BattleLobbyDataManager.Instance.NPCDic.Count < PhotonNetwork.room.maxPlayers)
                                {
                                    // とれない位置にある場合は、NPCをださないといけない
                                    PhotonSingleton<BattleLobbyManager>.Instance.AddNPCUnit(PhotonNetwork.room.playerCount, partyType);
                                }
                            }
                        }

                    }
                }
            }
        }


    }

}
