/*
 * Creates and removes the unit list screen's popups and overlays from prefabs held by
 * UnitListObjectV2. Most Instance methods first call the matching Destroy method, then instantiate
 * the prefab, parent it under the GameUIManager canvas and reset it through InitRectTransform.
 * They then store it in a UnitListObjectV2 slot, so each kind has at most one copy made through
 * these methods. Each Destroy method checks its slot, destroys the object and nulls the slot.
 * Thumbnails and gimmick icons are not tracked, so the caller picks their parent and owns them.
 */
using UnityEngine;

public class UnitListInstanceV2 : Singleton<UnitListInstanceV2>
{
    //ユニットサムネイルの作成
    public GameObject InstanceTanzaku(Transform Parent)
    {
        // SetParent keeps the world position by default, so local position and scale are reset
        // afterwards. This puts the thumbnail at the parent's origin at normal size.
        var BasePre = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitTanzakuBaseV2Pre);
        BasePre.transform.SetParent(Parent);
        BasePre.transform.localPosition = Vector3.zero;
        BasePre.transform.localScale = Vector3.one;

        return BasePre;
    }
    //ユニットの変更する
    public GameObject InstanceUnitChangePopup()
    {
        // Removing the previous popup first keeps one change popup in the slot. Otherwise the old
        // one would stay on screen with no reference left to destroy it.
        DestroyUnitChange();
        var Pop = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitChangePopupV2Pre);
        Pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pop, Vector3.one);

        Singleton<UnitListObjectV2>.Instance.UnitChange = Pop;

        return Pop;
    }
    //ユニットリストのソートポップアップを作る
    public GameObject InstanceUnitSortPopup()
    {
        DestroyUnitSort();
        var Pop = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitListSortPopupV2Pre);
        Pop.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pop, Vector3.one);

        Singleton<UnitListObjectV2>.Instance.UnitSort = Pop;

        return Pop;
    }

    //ユニットチェンジのポップアップを消す時の処理
    public void DestroyUnitChange()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitChange == null) { return; }
        // The slot is nulled at once because Unity removes the object only at the end of the
        // frame. An empty slot lets the next Instance call or null check treat the popup as gone.
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitChange);
        Singleton<UnitListObjectV2>.Instance.UnitChange = null;
    }

    //ユニットソートのポップアップを消す時の処理
    public void DestroyUnitSort()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitSort == null) { return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitSort);
        Singleton<UnitListObjectV2>.Instance.UnitSort = null;
    }

    //ユニットの詳細を作る
    public GameObject CreateUnitDetail()
    {
        DestroyUnitDetail();
        // Unlike the other popups, the detail object is neither parented to the canvas nor passed
        // to InitRectTransform. It stays at the scene root unless the caller moves it.
        GameObject Pop = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitDetailV2Pre);
        Singleton<UnitListObjectV2>.Instance.UnitDetail = Pop;

        return Pop;
    }
    //ユニットの詳細を消す
    public void DestroyUnitDetail()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitDetail == null) { return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitDetail);
        Singleton<UnitListObjectV2>.Instance.UnitDetail = null;
    }
    //ユニットソート、サポートソートのプレハブを作る
    public GameObject InstanceSortDramRoll()
    {
        DestroySortDramRoll();
        var Pre = Instantiate(Singleton<UnitListObjectV2>.Instance.SortDramrRollPre);
        Pre.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pre, Vector3.one);

        Singleton<UnitListObjectV2>.Instance.SortDramrRoll = Pre;

        return Pre;
    }
    //ユニットソート、サポートソートのプレハブを削除
    public void DestroySortDramRoll()
    {
        if(Singleton<UnitListObjectV2>.Instance.SortDramrRoll == null) {  return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.SortDramrRoll);
        Singleton<UnitListObjectV2>.Instance.SortDramrRoll = null;
    }

    //全体を取る用のコライダー
    public GameObject InstanceUnitCollider()
    {
        DestroyUnitCollider();
        var Pre = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitColliderPre);
        Pre.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pre, Vector3.one);

        Singleton<UnitListObjectV2>.Instance.UnitCollider = Pre;

        return Pre;
    }
    //全体を取る用のコライダーを消す
    public void DestroyUnitCollider()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitCollider == null) { return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitCollider);
        Singleton<UnitListObjectV2>.Instance.UnitCollider = null;
    }

    //(UnitListInfo用の全体を取る用のコライダー)
    public GameObject InstanceUnitListCollider()
    {
        DestroyUnitListCollider();
        // Uses the same prefab as InstanceUnitCollider, but with a separate slot and this
        // singleton's own transform as parent. The two colliders can therefore exist together and
        // are destroyed independently.
        var Pre = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitColliderPre);
        Pre.transform.SetParent(this.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(Pre, Vector3.one);

        Singleton<UnitListObjectV2>.Instance.UnitListCollider = Pre;

        return Pre;
    }
    //UnitList用のコライダーを消す
    public void DestroyUnitListCollider()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitListCollider == null) { return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitListCollider);
        Singleton<UnitListObjectV2>.Instance.UnitListCollider = null;
    }

    //LimitBreakオブジェクトを表示
    public GameObject InstanceLimitBreak()
    {
        DestroyLimitBreak();
        var obj = Instantiate(Singleton<UnitListObjectV2>.Instance.UnitLimitBreakPre);
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        Singleton<UnitListObjectV2>.Instance.UnitLimitBreak = obj;
        return obj;
    }

    //LimitBreakオブジェクトを削除
    public void DestroyLimitBreak()
    {
        if (Singleton<UnitListObjectV2>.Instance.UnitLimitBreak == null) { return; }
        MonoBehaviourCustom.Destroy(Singleton<UnitListObjectV2>.Instance.UnitLimitBreak);
        Singleton<UnitListObjectV2>.Instance.UnitLimitBreak = null;
    }

    public GameObject InstanceGimmickIcon(Transform parent)
    {
        // Not stored in any slot and has no matching Destroy method, so several icons can exist at
        // once and the caller must remove them.
        var gimmicIconkObj = Instantiate(Singleton<UnitListObjectV2>.Instance.GimmickIconPre);
        gimmicIconkObj.transform.SetParent(parent);
        Singleton<GameUIManager>.Instance.InitRectTransform(gimmicIconkObj, Vector3.one);

        return gimmicIconkObj;
    }
}
