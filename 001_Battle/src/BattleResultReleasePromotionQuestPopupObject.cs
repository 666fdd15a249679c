/*
 * The controller writes one character of the quest name into each Text slot and activates the
 * matching TextObjects entry.
 */
using UnityEngine;

public class BattleResultReleasePromotionQuestPopupObject : MonoBehaviour
{
    public OnEventWaitAnimator WaitAnim;

    public UnityEngine.UI.Button NextTap;
    public Animator Anim;
    public GameObject[] TextObjects = new GameObject[15];
    public UnityEngine.UI.Text[] Text = new UnityEngine.UI.Text[15];
}
