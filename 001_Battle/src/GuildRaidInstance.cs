/*
 * Creates and removes the guild raid screen's UI pieces by instantiating prefabs held on the
 * shared GuildRaidController.CtrlObj. Each piece is parented under the game canvas, a caller-given
 * transform, or the CtrlObj UIRoot or BGRoot objects. Pieces kept to at most one are tracked in a
 * CtrlObj slot: each Instance method first calls its Destroy partner and then stores the new
 * object, and each Destroy method null-checks, destroys and clears that slot. Other pieces are
 * returned untracked, so the caller owns them. InstanceEventEndPopup builds a popup that closes
 * itself through the same path from either its OK button or the back button.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class GuildRaidInstance : MonoBehaviour
{
    /// <summary>
    /// Calling DestroyCollider first keeps a single collider: if the slot holds an earlier
    /// instance, that one is destroyed and replaced; if the slot is empty, the call does nothing.
    /// </summary>
    public GameObject InstanceCollider()
    {
        DestroyCollider();
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.ColliderPre);
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.Collider = go;
        return go;
    }

    /// <summary>
    /// Clearing the slot after Destroy matters because Unity only destroys the object at the end of
    /// the frame. A second call in the same frame therefore returns early instead of destroying it
    /// again, and the next Instance call starts from an empty slot.
    /// </summary>
    public void DestroyCollider()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.Collider == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.Collider);
        Singleton<GuildRaidController>.Instance.CtrlObj.Collider = null;
    }

    /// <summary>
    /// Clears CtrlObj.QuestDetail through DestroyQuestDetail but does not store the new object
    /// there. The returned popup is therefore owned by the caller, and a later DestroyQuestDetail
    /// or InstanceGuildQuestDetail will not remove it.
    /// </summary>
    public GameObject InstanceQuestDetail()
    {
        DestroyQuestDetail();
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.MultiQuestDetailPre);
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        return go;
    }

    public void DestroyQuestDetail()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail);
        Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail = null;
    }

    /// <summary>
    /// No InitRectTransform call follows here, and SetParent keeps world position by default, so
    /// the icon keeps the world placement it was instantiated with. Each call adds another
    /// untracked icon.
    /// </summary>
    public GameObject InstancePointGaugeIcon(Transform parent)
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.PointGaugeIconPre);
        go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// The popup goes under the canvas UIController's contentLayer rather than the canvas root. It
    /// is filled from CacheManager.WeaponMasterData, keyed by the id's decimal text; for example,
    /// id 1203 looks up "1203".
    /// </summary>
    public GameObject InstanceWeaponDetail(int id)
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.WeaponDetailPre);
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        go.GetComponent<WeaponDetailPopupController>().InitNoUserWeapon(CacheManager.WeaponMasterData[id.ToString()]);

        return go;
    }

    public GameObject InstanceGuildRaidPointRewardPopup()
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaidPointRewardPopupPre);
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        return go;
    }
    
    /// <summary>
    /// Parented to the caller's transform but tracked in CtrlObj.NextLevel, so building it under a
    /// new parent still removes the previous one wherever it sits.
    /// </summary>
    public GameObject InstanceNextLevel(Transform parent)
    {
        DestroyNextLevel();
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.NextLevelPre);
        go.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.NextLevel = go;
        return go;
    }

    public void DestroyNextLevel()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.NextLevel == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.NextLevel);
        Singleton<GuildRaidController>.Instance.CtrlObj.NextLevel = null;
    }

    /// <summary>
    /// The balloon, lock icon and level-release popup builders keep no reference, so repeated calls
    /// stack copies under the parent.
    /// </summary>
    public GameObject InstanceGuildRaidInfoBalloon(Transform parent)
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaidInfoBalloonPre);
        go.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        return go;
    }

    public GameObject InstanceGuildRaidLockIcon(Transform parent)
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaidLockIconPre);
        go.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        return go;
    }

    public GameObject InstanceLevelReleaseConditionsPopup()
    {
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.LevelReleaseConditionsPopupPre);
        go.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        return go;
    }

    /// <summary>
    /// Uses the same prefab as InstanceQuestDetail, but places it under the given parent and
    /// records it in CtrlObj.QuestDetail, replacing any detail already tracked there.
    /// </summary>
    public GameObject InstanceGuildQuestDetail(Transform parent)
    {
        DestroyMultiQuestDetail();
        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.MultiQuestDetailPre);
        go.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail = go;
        return go;
    }

    /// <summary>
    /// Acts on the same QuestDetail slot as DestroyQuestDetail, so either method removes a detail
    /// created by InstanceGuildQuestDetail.
    /// </summary>
    public void DestroyMultiQuestDetail()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail);
        Singleton<GuildRaidController>.Instance.CtrlObj.QuestDetail = null;
    }

    public GameObject InstanceRoomSelect(Transform parent)
    {
        DestroyRoomSelect();

        var go = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelectPre);
        go.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(go, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect = go;
        return go;
    }

    public void DestroyRoomSelect()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect);
        Singleton<GuildRaidController>.Instance.CtrlObj.RoomSelect = null;
    }

    /// <summary>
    /// Parents the list to CtrlObj.UIRoot, which must already be assigned. It then calls
    /// SetSortName on the UnitListControllerV2 singleton before recording the list in
    /// CtrlObj.UnitList.
    /// </summary>
    public GameObject InstanceUnitList()
    {
        DestroyUnitList();
        GameObject unitList = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.UnitListPre);
        unitList.transform.SetParent(Singleton<GuildRaidController>.Instance.CtrlObj.UIRoot.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(unitList, Vector3.one);
        Singleton<UnitListControllerV2>.Instance.SetSortName();
        Singleton<GuildRaidController>.Instance.CtrlObj.UnitList = unitList;
        return unitList;
    }

    public void DestroyUnitList()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.UnitList == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.UnitList);
        Singleton<GuildRaidController>.Instance.CtrlObj.UnitList = null;
    }

    //イベント終了ポップアップ
    public void InstanceEventEndPopup(Action action)
    {
        // The popup prefab is loaded by name from a Resources folder on every call, not taken from
        // CtrlObj.
        GameObject pop = (GameObject)Instantiate(Resources.Load("Popup01Medium"));
        RectTransform rt = pop.GetComponent<RectTransform>();
        rt.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(pop, Vector3.one);
        PopupObjects p = pop.GetComponent<PopupObjects>();
        p.titleText.text = "確認";
        p.detailText.text = "イベントが終了しました。";
        // First limits the OK handler to one click, TakeUntilDestroy ends it if this component
        // goes away, and AddTo disposes it when the popup is destroyed.
        p.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this).Subscribe(_ =>
        {
            // Removing the last back-button registration drops the handler added at the end of
            // this method, provided nothing registered after it. Back input is then disabled until
            // the close animation finishes.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            // The callback given to WaitBooleanEndEvent on closeAnim with "PopupFlag" and false
            // re-enables back input, runs the optional action, and only then destroys the popup,
            // so action runs while the popup still exists.
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }).AddTo(pop);
        // The back button gets the same close sequence, registered with this component as owner
        // and the OK_SMALL sound, but this path does not call DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    if (action != null)
                    {
                        action();
                    }
                    Destroy(pop);
                });
        }, SE_NAME.OK_SMALL, null);
    }

    /// <summary>
    /// The raid view sits under CtrlObj.BGRoot, separate from the UIRoot that holds the unit list.
    /// </summary>
    public GameObject InstanceGuildRaid()
    {
        DestroyGuildRaid();
        GameObject guildRaid = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaidPre);
        guildRaid.transform.SetParent(Singleton<GuildRaidController>.Instance.CtrlObj.BGRoot.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(guildRaid, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaid = guildRaid;
        return guildRaid;
    }

    public void DestroyGuildRaid()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaid == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaid);
        Singleton<GuildRaidController>.Instance.CtrlObj.GuildRaid = null;
    }

    public GameObject InstanceHardProduct()
    {
        DestroyHardProduct();
        GameObject resultPopup = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.ResultPopupPre);
        resultPopup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(resultPopup, Vector3.one);
        Singleton<GuildRaidController>.Instance.CtrlObj.ResultPopup = resultPopup;
        return resultPopup;
    }

    public void DestroyHardProduct()
    {
        if (Singleton<GuildRaidController>.Instance.CtrlObj.ResultPopup == null)
            return;
        Destroy(Singleton<GuildRaidController>.Instance.CtrlObj.ResultPopup);
        Singleton<GuildRaidController>.Instance.CtrlObj.ResultPopup = null;
    }
}
