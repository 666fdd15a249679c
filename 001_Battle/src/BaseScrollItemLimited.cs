/*
 * Limits an InfiniteScroll to MaxContains visible items. Awake caches the scroll component.
 * OnPostSetupItems then subscribes OnUpdateItem, clamps the parent ScrollRect and sizes this
 * RectTransform to fit exactly MaxContains items. On each item refresh, slots whose index falls
 * outside 0..MaxContains-1 are hidden, and in-range slots are passed to OnUpdateAction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(InfiniteScroll))]
public class BaseScrollItemLimited : UIBehaviour, IInfiniteScrollSetup
{
    /// <summary>
    /// 最大表示数
    /// </summary>
    public int MaxContains;

    public UnityAction<int, GameObject> OnUpdateAction;
    public UnityAction OnPostSetupAction;

    protected InfiniteScroll scroll;

    protected override void Awake()
    {
        scroll = GetComponent<InfiniteScroll>();
    }

    protected void ScrollSetup()
    {
        scroll.Setup();
    }

    public virtual void OnPostSetupItems()
    {
        // コンポーネントの取得
        InfiniteScroll iscr = GetComponent<InfiniteScroll>();

        // コールバックの登録
        iscr.onUpdateItem.AddListener(OnUpdateItem);

        // スクロールの移動タイプをクランプに設定
        GetComponentInParent<ScrollRect>().movementType = ScrollRect.MovementType.Clamped;

        // 配置サイズの設定
        RectTransform rtr = GetComponent<RectTransform>();
        Vector2 size = rtr.sizeDelta;
        // Height is item size times count. For example, ItemScale 100 and MaxContains 5 give 500,
        // so the clamped scroll area stops at the last allowed item.
        size.y = iscr.ItemScale * MaxContains;
        rtr.sizeDelta = size;

        if (OnPostSetupAction != null) OnPostSetupAction();
    }

    public virtual void OnUpdateItem(int itemCount, GameObject obj)
    {
        if (itemCount < 0 || itemCount >= MaxContains)
        {
            obj.SetActive(false);

        }
        else
        {
            obj.SetActive(true);

            if (OnUpdateAction != null) OnUpdateAction(itemCount, obj);
        }
    }
}
