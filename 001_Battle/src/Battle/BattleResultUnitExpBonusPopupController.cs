/*
 * Turns on per-player effect slots in bonus popups and loads a monster icon. Slot i of Effect
 * matches entry i of ubDataList.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleResultUnitExpBonusPopupController : MonoBehaviour
    {
        public RawImage MonsterIcon;

        /// <summary>
        /// Four slots by default; slot i belongs to entry i of ubDataList.
        /// </summary>
        public GameObject[] Effect = new GameObject[4];

        /// <summary>
        /// ボーナスの人数分演出表示
        /// </summary>
        public void UnitExpBonusInit()
        {
            // Only slots whose entry is the local user are turned on, and entries past
            // Effect.Length are not checked. Example: with three entries and the user at index 1,
            // only Effect[1] is enabled.
            for (int i = 0; i < Effect.Length; i++)
            {
                if (i + 1 > Singleton<BattleResultDataController>.Instance.ubDataList.Count)
                {
                    break;
                }

                if (Singleton<BattleResultDataController>.Instance.ubDataList[i].user_id ==
                    Singleton<UserDataController>.Instance.Id)
                {
                    Effect[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// レアモンスター捕獲ボーナスの演出
        /// </summary>
        public void RareMonsterBonusInit()
        {
            // Enables one slot for each entry, whichever user it belongs to.
            for (int i = 0; i < Singleton<BattleResultDataController>.Instance.ubDataList.Count; i++)
            {
                Effect[i].SetActive(true);

            }
        }

        public void SetMonsterIcon(int id)
        {
            // An id of 0 means no monster, and the icon is left as it is.
            if (id == 0)
            {
                return;
            }

            var loadCom = MonsterIcon.GetComponent<UIAssetLoadController>();
            // The path is built from the base monster id, looked up through MonsterMasterData and
            // then MonsterBaseMasterData.
            loadCom.Load("/Image/icon/Monster/mm" + CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[id.ToString()].base_id.ToString()].id.Complete(4) + "_tex",
                    false,
                    true);
        }
    }
}
