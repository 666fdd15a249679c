/*
 * On start, registers its click component and treasure id with the shared button controller.
 */
using UnityEngine;
using Solo;

public class SoloTresureButton : MonoBehaviourCustom
{
    public int              id;    // 宝箱ID
    public LimitingDistanceClick   ldc;

    // Use this for initialization
    void Start()
    {
        Singleton<SoloData>.Instance.ctrlButton.CtrlTreasureButton(ldc, id); 
    }
}
