/*
 * Exposes the Text that shows the MR value in the first-clear bonus popup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class BattleResultFirstClearMRBonusPopupController : MonoBehaviour 
    {
        [SerializeField]
        public Text MRValueText;
    }
}
