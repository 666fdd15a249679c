/*
 * On pointer down, plays the selected tap sound effect through the sound manager, then passes the
 * event on to the linked InputField so it still gets the press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ExitGames.Client.Photon;

public class CriInputFieldSoundPlayer : MonoBehaviour, IPointerDownHandler {
    public InputField inputField;

    public SE_NAME SeName = SE_NAME.OK_SMALL;

    void IPointerDownHandler.OnPointerDown (PointerEventData eventData){
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SeName]); 
        inputField.OnPointerDown(eventData);
    }

    void Start () {
    }

    void Update () {
    }
}
