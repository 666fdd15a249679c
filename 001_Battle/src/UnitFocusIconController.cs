/*
 * Keeps a row of focus icons in step with a party and a dragged panel. The first Set runs Init,
 * which stores each icon's starting anchored position as its home slot and the gap between the
 * first two slots as Lenge. PanelMove offsets icons from home by Lenge times a per-icon factor.
 * Stop sorts the list by recorded x and gives each icon the home slot of its new index.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitFocusIconController : MonoBehaviourCustom {
    public GameObject[] Icon;

    float Lenge;
    List<UnitFocusIcon> UnitFocus = new List<UnitFocusIcon>();
    List<Vector2> position = new List<Vector2>();

    // Use this for initialization
    void Start () {
    }

    void Init()
    {
        foreach (GameObject a in Icon)
        {
            var focus = a.GetComponent<UnitFocusIcon>();
            UnitFocus.Add(focus);
            var rect = a.GetComponent<RectTransform>();
            position.Add(rect.anchoredPosition);
 
            focus.recttransform = rect;
            focus.SetPosition = rect.anchoredPosition.x;
        }
        Lenge = Vector2.Distance(position[0], position[1]);
    }

    public void Set(PartyData data)
    {
        if (UnitFocus.Count == 0)
        {
            Init();
        }
        long[] unit = {data.unit01_id, data.unit02_id, data.unit03_id, data.unit04_id};
        for (int i = 0; i < UnitFocus.Count; i++)
        {
            UnitFocus[i].Set(unit[i]);
        }
    }

	public void PanelMove(float[] lenge, int num, float targetlenge){
        for (int i = 0; i < UnitFocus.Count; i++)
	    {
            if (i != num)
            {
				// Example: with Lenge 200, home x 0 and lenge[i] 1, the icon slides to x 200.
				UnitFocus[i].PositionChange(new Vector2(position[i].x + Lenge * lenge[i], position[i].y), lenge[i]);
            }
            else
            {
                // The dragged icon follows targetlenge at once, while its recorded x uses its slot
                // factor for the later sort in Stop.
                UnitFocus[i].recttransform.anchoredPosition = new Vector2(position[i].x + Lenge * targetlenge, position[i].y);
                UnitFocus[i].SetPosition = position[i].x + Lenge * lenge[i];
            }
	    }
	}

	public void Stop(int targetindex, float targetlenge){
        UnitFocus[targetindex].recttransform.anchoredPosition = new Vector2(position[targetindex].x + Lenge * targetlenge, position[targetindex].y);
        // Largest SetPosition comes first; differences under 1 truncate to 0 and compare as equal.
        UnitFocus.Sort(delegate(UnitFocusIcon a, UnitFocusIcon b)
        {
            return PanelSort(a.SetPosition, b.SetPosition);
        });

        for (int i = 0; i < UnitFocus.Count; i++)
        {
            UnitFocus[i].move = 0;
            UnitFocus[i].SetPosition = position[i].x;
        }
    }

    int PanelSort(float a, float b)
    {
        return (int)(b - a);
    }

    public void ActiveFocusIcon(long id, bool flag)
    {
        foreach (var a in UnitFocus)
        {
            a.SetIconActive(id, flag);
        }
    }

	// Update is called once per frame
	void Update () {
	}
}
