/*
 * One frame after start, stops any inertia on this object's ScrollRect and snaps its content to
 * anchored position zero; without a ScrollRect it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollVelocityStop : MonoBehaviour
{
    ScrollRect scroll;
    //キャラメイク、カードメイク、サポートメイクのScrollを終了
    System.Collections.IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        scroll = this.gameObject.GetComponent<ScrollRect>();

        if(scroll == null)
        {
            yield break;
        }
        scroll.velocity = Vector2.zero;
        scroll.content.anchoredPosition = Vector2.zero;
    }
}
