/*
 * Holds inspector references for a multi quest release popup: a title label, a wait animator, the
 * next-tap button and an animator.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マルチクエストを会得の処理
/// </summary>
public class BattleResultReleaseMultiQuestPopupObject : MonoBehaviour
{
    public Text TitleText;

    public OnEventWaitAnimator WaitAnim;

    public UnityEngine.UI.Button NextTap;
    public Animator Anim;
}
