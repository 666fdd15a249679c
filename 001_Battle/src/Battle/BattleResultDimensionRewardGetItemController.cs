/*
 * Fills a list with one icon for each entry in BattleResultDataController's totalDropItemList,
 * then registers a back-button action that destroys this object.
 */
using UnityEngine;

namespace Battle
{
    public class BattleResultDimensionRewardGetItemController : MonoBehaviourCustom
    {
        public GameObject GetItemBase;
        public GameObject Content;
        public UnityEngine.UI.Button OKBtn;

        void Init(DimensionGetItemData data)
        {
            // An empty drop list leaves Content with no icons, but the back event is still
            // registered.
            for (int i = 0; i < Singleton<BattleResultDataController>.Instance.totalDropItemList.Count; i++)
            {
                GameObject obj = Instantiate(GetItemBase);
                obj.transform.SetParent(Content.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
                obj.GetComponent<BattleResultGetItemIconController>().Init(Singleton<BattleResultDataController>.Instance.totalDropItemList[i]);
            }

            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Destroy(this.gameObject);
            });
        }
    }
}
