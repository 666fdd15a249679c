/*
 * One row of the released quest list; BattleResultReleaseMultiEventObjects sets NameText and turns
 * on either MultiIconObj or EventIconObj.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// クエスト情報の表示
    /// </summary>
    public class BattleResultReleaseQuestBaseObjects : MonoBehaviour
    {
        public Text NameText;
        public GameObject MultiIconObj;
        public GameObject EventIconObj;
    }
}
