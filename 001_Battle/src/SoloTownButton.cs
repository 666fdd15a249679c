/*
 * On start, registers its id and click component with the shared button controller as an event,
 * experience or town button, in that order of precedence.
 */
using UnityEngine;
using UnityEngine.UI;
using Solo;

public class SoloTownButton : MonoBehaviourCustom
{
    public int                      id;
    public  Text                    text;
    public  LimitingDistanceClick   ldc;
    public bool                     isSoloEvent;
    public bool                     isSoloExp;

    // Use this for initialization
    void Start()
    {
        if (isSoloEvent)
        {
            Singleton<SoloData>.Instance.ctrlButton.CtrlEventButton(id, ldc);
        }
        else if (isSoloExp)
        {
            Singleton<SoloData>.Instance.ctrlButton.CtrlExpButton(id, ldc);
        }
        else
        {
            // Only town buttons set a label, looked up in facility data by current area id and
            // then by this id.
            text.text = CacheManager.FacilityMasterData[Singleton<SoloData>.Instance.CurrentAreaId.ToString()][id.ToString()].name;
            Singleton<SoloData>.Instance.ctrlButton.CtrlTownButton(id, ldc);
        }
    }
}
