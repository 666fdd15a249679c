/*
 * On pointer down, plays the chosen tap sound effect through the sound manager, then forwards the
 * event to the linked InputField_Fix so it still handles the press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ExitGames.Client.Photon;

public class CriInputFieldFixSoundPlayer : MonoBehaviour, IPointerDownHandler {
    public InputField_Fix inputFieldFix;

    public SE_NAME SeName = SE_NAME.OK_SMALL;

    void IPointerDownHandler.OnPointerDown (PointerEventData eventData){
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SeName]); 
        inputFieldFix.OnPointerDown(eventData);
    }

    void Start () {
    }

    void Update () {
    }
}
