/*
 * Toggles one event in a room search on and off, keeping MyAttribute and the off overlay in step.
 * Init with isOff true starts it switched off and shows OffImageObj; with false the serialized
 * state is kept. Each tap plays a confirm sound and flips the flag, showing the overlay only while
 * the flag is false. Each call to Init adds another click subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SearchRoomEventListObjectController : MonoBehaviour
{
    public Image BannerImage;
    public Image LogoImage;
    public int MyEventID;
    public GameDataManager.EventType MyEventType = GameDataManager.EventType.None;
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
