/*
 * Scene-wide holder of gacha UI objects assigned in the editor, plus SceneObj, the scene instance
 * that GachaManager.MakeUI stores.
 */
using UnityEngine;
using System.Collections;

public class GachaObject : SingletonMonoBehaviour<GachaObject>
{
    public GameObject uiCanvas;
    public GameObject ScenePref;
    public GameObject popup01;
    public GameObject popup01small;
    public GameObject popup02;
    public GameObject ticketPopup;
    public GameObject ticketBase;
    public GameObject tearPopup;
    public GameObject providesPercentage;
    public GameObject unitNameBase;
    public GameObject drawCheckPopupPre;
    public Font FontObj;
    public Camera uicamera;
    public GameObject UnitDetail;
    public GameObject TutorialManagerPre;
    public GameObject TutorialCollider;
    public GameObject TutorialCursol;

    public GameObject SceneObj
    {
        get;
        set;
    }

    /// <summary>
    /// Needs SceneObj set before it runs; it waits one frame and ends.
    /// </summary>
    public IEnumerator DestroyMovieObj()
    {
        var ctrlArea = SceneObj.GetComponent<GachaAreaController>();
        yield return 0;
    }
}
