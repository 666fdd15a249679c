/*
 * Animates one unit focus icon: Set shows the shadow only for a nonzero unit id, SetIconActive
 * toggles the focus and cursor objects, and PositionChange slides the rect to a new x. The
 * controller assigns recttransform before any slide, and move acts as a key so that a repeated
 * offset does not restart the slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitFocusIcon : MonoBehaviourCustom {

    public GameObject Cursor;
    public GameObject Unitbase;
    public GameObject UnitFocus;
    public GameObject Shadow;

	public RectTransform recttransform;
	public float move;
    long ID;
    long leder_id;

	public float SetPosition;


    public void Set(long id)
    {
        if (id == 0)
        {
            Shadow.SetActive(false);
        }
        else
        {
            Shadow.SetActive(true);
        }
        ID = id;
    }

	// Use this for initialization
	void Start () {
	}

    public void SetIconActive(long id, bool flag)
    {
        if (flag)
        {
            leder_id = id;
        }
        if (ID > 0 && leder_id != ID)
        {
            UnitFocus.SetActive(flag);
            Cursor.SetActive(flag);
        }
    }

	public void PositionChange(Vector2 posi, float move){
        SetPosition = posi.x;
        if (move != this.move)
        {
            StartCoroutine(PositionChangeCoroutine(posi, recttransform));
            this.move = move;
        }
    }

	IEnumerator PositionChangeCoroutine(Vector2 posi, RectTransform rect){
	    // Moves a quarter of the distance on each fixed update, then snaps: going from x 0 to 100
	    // the icon passes 25, 50, 75, then 100.
	    float LenghX = posi.x - rect.anchoredPosition.x;
	    Vector2 vec = rect.anchoredPosition;
	    for (var i = 1; i < 4; i++)
	    {
	        rect.anchoredPosition = new Vector2(vec.x + LenghX / 4 * i, vec.y);
            yield return new WaitForFixedUpdate();
	    }
        rect.anchoredPosition = posi;
	    yield break;
	}

	// Update is called once per frame
	void Update () {
	}
}
