/*
 * Holds inspector references for an event quest release popup: three text labels, a wait animator,
 * the next-tap button and an animator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// クエスト解放表示の処理
/// </summary>
public class BattleResultReleaseEventQuestPopupObject : MonoBehaviour
{
    public Text DesignationMRText;
    public Text DetailText;
    public Text RepletionText;

    public OnEventWaitAnimator WaitAnim;

    public UnityEngine.UI.Button NextTap;
    public Animator Anim;

}
