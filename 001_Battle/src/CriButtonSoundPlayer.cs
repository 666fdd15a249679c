using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

/// <summary>
/// ボタンを押下した際にCri MWを使用したSE再生を行うComponent
/// </summary>
[RequireComponent(typeof(Selectable))]
public class CriButtonSoundPlayer : MonoBehaviourCustom {
    [Tooltip("鳴らすボタンSE名")]
    public SE_NAME seName = SE_NAME.OK_SMALL;
    private bool isWaitForOneFrame = true;

    public bool IsWaitForOneFrame { set { this.isWaitForOneFrame = value; } }

    void  Start () {
		var buttonInstance = GetComponent<Button> ();
		var toggleInstance = GetComponent<Toggle> ();
		var limitingDistanceClickInstance = GetComponent<LimitingDistanceClick> ();
        if(buttonInstance != null) {
            buttonInstance.OnClickAsObservable().Where(x=>!isWaitForOneFrame).Subscribe(x => playButtonSE());
        } else if(limitingDistanceClickInstance != null) {
			if(limitingDistanceClickInstance.OnClick == null) {
				limitingDistanceClickInstance.OnClick = new LimitingDistanceClick.LimitClick();
			}
			limitingDistanceClickInstance.OnClick.AsObservable().Where(x=>!isWaitForOneFrame).Subscribe(x => playButtonSE()).AddTo(this);
		}
        if(toggleInstance != null) {
            toggleInstance.OnValueChangedAsObservable().Where(x=>!isWaitForOneFrame).Subscribe(x => playButtonSE());
        }
	}

    // 初回はActiveだと呼ばれないので、1フレーム待つ
    void Update () {
        if(isWaitForOneFrame) {
            isWaitForOneFrame = false;
        }
    }

    /// <summary>
    /// ボタンSE再生
    /// </summary>
    private void playButtonSE() {
#if SOUND_LOG
        UnityEngine.Debug.Log("@ボタンそうてんん : " + (UnityEngine.EventSystems.EventSystem.current != null ? UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject : null));
#endif
        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[seName]); 

        //// ボタン押下時にフォーカスされるのを防ぐ
        if (UnityEngine.EventSystems.EventSystem.current != null) {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }
}
