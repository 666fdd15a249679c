/*
 * Toggles one event-level search option on and off by tapping, keeping MyAttribute and the off
 * overlay in step. Init with isOff true starts it switched off; otherwise the serialized state is
 * kept. Each tap plays a confirm sound and flips the flag, showing OffImageObj only while the flag
 * is false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SearchRoomEventLevelListObjectController : MonoBehaviour
{
    public Text MyText;
    public int MyLevel;
    public bool MyAttribute = true;
    public GameObject OffImageObj;
    public LimitingDistanceClick MyBtn;

    public void Init(bool isOff)
    {
        if (isOff)
        {
            MyAttribute = false;
            OffImageObj.SetActive(true);
        }

        MyBtn.OnClick.AsObservable().Subscribe(_ =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                if (MyAttribute)
                {
                    MyAttribute = false;
                    OffImageObj.SetActive(true);
                }
                else
                {
                    MyAttribute = true;
                    OffImageObj.SetActive(false);
                }
            }).AddTo(this);
    }
}
