/*
 * Holds inspector references for one quest release text item: a quest name label, its button and
 * an animator.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// クエスト解放のテキストオブジェクト
    /// </summary>
    public class BattleResultReleaseRankQuestObject : MonoBehaviour
    {
        public Text QuestNameText;
        public UnityEngine.UI.Button thisBtn;
        public Animator animator;
    }
}
