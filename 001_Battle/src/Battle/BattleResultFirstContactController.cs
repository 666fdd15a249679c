/*
 * Fills one first-contact row from the matchingList entry at a given index. It loads the item icon
 * and the unit icon and writes the user name, the count, the multi rank and the item count as
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleResultFirstContactController : MonoBehaviour
    {
        public UIAssetLoadController CharaIcon;
        public Text UserNameText;
        public Text FirstContactValueText;
        public RawImage ItemIcon;
        public Text ItemGetValue;
        public Text MRText;

        public void Init(int i)
        {
            // The item icon is loaded by the asset type id and asset id from the entry's assets.
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(ItemIcon, Singleton<BattleResultDataController>.Instance.matchingList[i].assets.asset_type_id, Singleton<BattleResultDataController>.Instance.matchingList[i].assets.asset_id, false);
            // The unit icon path combines the entry user's unit id and skin id, so the icon shows
            // that player's skin.
            UnitAssetPath path = new UnitAssetPath(Singleton<BattleResultDataController>.Instance.matchingList[i].user.unit_id, Singleton<BattleResultDataController>.Instance.matchingList[i].user.skin_id);
            CharaIcon.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(path), false, true);
            UserNameText.text = Singleton<BattleResultDataController>.Instance.matchingList[i].user.name;
            FirstContactValueText.text = Singleton<BattleResultDataController>.Instance.matchingList[i].num.ToString();
            MRText.text = Singleton<BattleResultDataController>.Instance.matchingList[i].user.multi_rank.ToString();
            ItemGetValue.text = Singleton<BattleResultDataController>.Instance.matchingList[i].assets.asset_count.ToString();
        }
    }
}
