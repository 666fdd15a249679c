/*
 * Highlights one UI target by showing a single object from objs and hiding the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialFocusController : MonoBehaviourCustom
{
    public enum TYPE
    {
        Sortie=0,
        FooterHome,
        FooterGacha,
        Jobcraft,
        FooterMulti,
        RoomCreate,
        MultiBtn,
        EventBtn,
        RoomSerch,
        OnlineLoby,
        PlayerChange,
        UnitStatus,
        UnitAcce,
        ChatTimeline,
        ChatInvite,
        ChatFriend,
        FooterGuild,
        END,
    }

    public List<GameObject> objs;

    public void SetFocusObj(TYPE type)
    {
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].SetActive(false);
        }

        if (type != TYPE.END)
        {
            // The enum's int value is the list index, so objs must follow TYPE order. END hides
            // everything.
            objs[(int)type].SetActive(true);

        }

    }
}
