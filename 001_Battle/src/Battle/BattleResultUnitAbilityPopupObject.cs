/*
 * Holds inspector references for the unit ability release popup: the ability name label, its
 * button, a unit image and the unit material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// ユニットアビリティを解放の表示の処理
    /// </summary>
    public class BattleResultUnitAbilityPopupObject : MonoBehaviour
    {
        public Text AbilityNameText;
        public UnityEngine.UI.Button thisBtn;
        public UnityEngine.UI.RawImage UnitImage;
        public Material UnitMat;
    }
}
