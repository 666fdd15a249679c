/*
 * Sets up lobby button clicks that all share one isDown flag held on this singleton. Once any such
 * button fires, further clicks from every button set up here are dropped until isDown is cleared.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BattleLobby
{
    public class LobbyButtonManager : Singleton<LobbyButtonManager>
    {
        /// <summary>
        /// ボタン処理の制御で使用
        /// </summary>
        public bool isDown;

        /// <summary>
        /// 通常ボタン設定
        /// </summary>
        /// <param name="mono"></param>
        /// <param name="button"></param>
        /// <param name="action"></param>
        public void SetButton(MonoBehaviour mono, Button button, UnityAction action)
        {
            // First().Repeat() resubscribes after each accepted click, and TakeUntilDestroy stops
            // the subscription when the given MonoBehaviour is destroyed.
            button.OnClickAsObservable().Where(x => isDown == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(mono).Subscribe(_ =>
            {
                isDown = true;
                action();
            });
        }

        public void SetLimitDistanceClick(MonoBehaviour mono, LimitingDistanceClick click, UnityAction action)
        {
            click.OnClick.AsObservable().Where(x => isDown == false && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().TakeUntilDestroy(mono).Subscribe(_ =>
            {
                isDown = true;
                action();
            });
        }
    }
}
