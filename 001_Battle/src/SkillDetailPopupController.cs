/*
 * Wires the popup's close and upgrade buttons to caller-supplied actions and enables the upgrade
 * button only while the rank is below the maximum.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class SkillDetailPopupController : MonoBehaviourCustom
{
    public GameObject SkillDetailArea;
    public Button UpGradeButton;
    public Button CloseButton;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update () {

	}

    /// <summary>
    /// ボタンのイベント
    /// </summary>
    public void SetButtonEvent(UnityAction closeAction = null , UnityAction upGradeAction = null)
    {
        // A null action leaves that button without a handler. Each call adds a further
        // subscription that is never disposed, so calling twice runs the action twice per click.
        if(closeAction != null)
        {
            CloseButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    closeAction();
                });
        }

        if(upGradeAction != null)
        {
            UpGradeButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    upGradeAction();
                });
        }
    }

    /// <summary>
    /// ランクアップボタンの状態の変化
    /// </summary>
    public void SetButtonState(int skillRank , int maxRank)
    {
        // For example, rank 5 with max 5 disables the button, and rank 4 with max 5 enables it.
        UpGradeButton.interactable = skillRank < maxRank ? true : false;
    }


}
