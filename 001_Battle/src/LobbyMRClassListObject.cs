/*
 * One row of the rank list holds its min/max labels, a "new" marker and the MyRank id; BtnInit
 * wires its button.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class LobbyMRClassListObject : MonoBehaviourCustom {
    /// <summary>
    /// ランクの表記用テキスト
    /// </summary>
    public Text MinText;
    public Text MaxText;
    /// <summary>
    /// 新規解放時に表示するオブジェクト
    /// </summary>
    public GameObject NewObject;
    //自分のボタン
    public Button thisBtn;

    //どのクラスか
    public int MyRank = 1;

    /// <summary>
    /// 初期化関数
    /// </summary>
    public void BtnInit(Text minText, Text maxText, UnityEngine.Events.UnityAction<int> action) {
        // First() handles only one click, copying this row's labels into the caller's texts before
        // calling the action; AddTo ends the subscription with this component.
        thisBtn.OnClickAsObservable()
            .First()
            .Subscribe(_ => {
                minText.text = MinText.text;
                maxText.text = MaxText.text;
                action.Invoke(MyRank);
            }
            ).AddTo(this);
    }
}
