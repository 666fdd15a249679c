/*
 * Turns a horizontal drag on the result screen into one slide of the mission item controller's
 * drop list. OnBeginDrag and OnDrag track the active pointer and store its first touch point in
 * world space. BannerMove compares the current position with that point and starts SlideDropItem
 * once per gesture. OnEndDrag clears the tracking so the next drag starts fresh. tapCount counts
 * the pointers that are currently dragging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

namespace Battle{
public class DropItemSwip : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler {

    public int tapCount;

    // マウスホールド中に差分座標を保持
    private Dictionary<int, Vector3> OnMousePosition = new Dictionary<int, Vector3>();
    // クリック座標からのオフセットを保持
    private Dictionary<int, Vector3> OffsetPosition = new Dictionary<int, Vector3>();
    public float slipAmount = 1.15f;

    private int CurrentPointerId;
    private bool isSwipe;
    private Vector3 Offset;
    private RectTransform rt;

    public BattleResultMissionItemController ctrlMissionItem;

    void Start()
    {
        isSwipe = false;
    }

    /// <summary>
    /// Clears the swipe lock for a new gesture, saves the touch point in world space as Offset, and
    /// stops any SlipMap coroutine started by name.
    /// </summary>
    private void initDrag(PointerEventData ped) {
        isSwipe = false;
        rt = this.GetComponent<RectTransform>();
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out Offset);
        StopCoroutine("SlipMap");
    }

    public void OnBeginDrag(PointerEventData ped) {
        tapCount += 1;
        // Only the first finger starts tracking. A second finger raises tapCount to 2, and
        // BannerMove refuses to slide at that count.
        if(tapCount == 1){
            if( !OnMousePosition.ContainsKey(ped.pointerId) ) {
                initDrag(ped);

                OnMousePosition.Add(ped.pointerId, rt.position);
                OffsetPosition.Add(ped.pointerId, Offset);

                CurrentPointerId = ped.pointerId;
            }
        }
    }

    public void OnDrag(PointerEventData ped){
        if (CurrentPointerId != ped.pointerId){
            // With two fingers down, an untracked pointer that moves takes over tracking, but
            // BannerMove still ignores it while tapCount is 2.
            if(tapCount == 2 && !OnMousePosition.ContainsKey(ped.pointerId)){
                initDrag(ped);

                OnMousePosition.Add(ped.pointerId, rt.position);
                OffsetPosition.Add(ped.pointerId, Offset);

                CurrentPointerId = ped.pointerId;
            } else {
                return;
            }
        }
        BannerMove(ped);
    }


    private void BannerMove(PointerEventData ped){
        if (ctrlMissionItem == null){
            return;
        }
        //ダメージ階層用の処理
        if((Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 4)
            || (Singleton<BattleResultDataManager>.Instance.GetQuestType() == GameDataManager.QuestType.EVENTMULTIQUEST && Singleton<BattleResultDataManager>.Instance.QuestData.eventType == 1000)){
            // For event multi quests with eventType 4 or 1000, sliding also waits for the raid
            // production to end.
            if(!ctrlMissionItem.IsRaidProductionEnd){
                return;
            }
        }
        // No slide happens after the result has ended, before production has ended, or when there
        // are fewer than two drops.
        if(ctrlMissionItem.IsEnd || !ctrlMissionItem.IsProductionEnd || ctrlMissionItem.DropItemList.Count < 2){
            return;
        }
        Vector3 pos;
        // ドラッグアイテム座標をスクリーン→ワールドへと変換してpos変数へ代入
        if ( tapCount < 2 && RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, ped.position, ped.pressEventCamera, out pos) && OnMousePosition.ContainsKey(CurrentPointerId) ){
            // Zero horizontal movement does nothing. Otherwise the sign sets the direction: with
            // an offset x of 2.0, a pos x of 2.5 gives l = true and 1.5 gives false.
            if (pos.x-OffsetPosition[CurrentPointerId].x == 0){
                return;
            }
            // isSwipe allows only one slide per drag until initDrag clears it.
            if (isSwipe){
                return;
            }
            if (Singleton<GameUIManager>.Instance.IsButtonPushOk()){
                bool l = (pos.x-OffsetPosition[CurrentPointerId].x > 0) ? true : false;
                StartCoroutine(ctrlMissionItem.SlideDropItem(() => {}, l));
                isSwipe = true;
            }
        }
    }

    public void OnEndDrag(PointerEventData ped) {
        // When a tracked pointer ends, both dictionaries are emptied completely. A finger still
        // held then loses its tracking and must begin a new drag.
        tapCount -= 1;
        if( OnMousePosition.ContainsKey(ped.pointerId) ){
            OnMousePosition.Remove(ped.pointerId);
            OffsetPosition.Remove(ped.pointerId);
            OnMousePosition.Clear();
            OffsetPosition.Clear();
        }
    }



}
}
