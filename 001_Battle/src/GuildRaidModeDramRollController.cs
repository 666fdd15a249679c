/*
 * Drives a drum-roll selector for guild raid mode. Init can hide entries whose index matches no
 * hard_flag in the given dimension's quests. It starts a coroutine that snaps the scroll to
 * current_mode and wires the first three click targets. Tapping the entry already nearest the
 * centre confirms it through EndAction and destroys the selector; tapping any other entry scrolls
 * to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
/// <summary>
/// ギルドレイド　モード切り替えUI
/// </summary>
public class GuildRaidModeDramRollController : MonoBehaviour
{
    public ScrollDramRollController CtrlDramRoll;
    public List<LimitingDistanceClick> ClickList = new List<LimitingDistanceClick>();
    /// <summary>
    /// Receives the confirmed ContentsList index, 0, 1 or 2. It may be null.
    /// </summary>
    public System.Action<int> EndAction;

    /// <summary>
    /// dimension_id 0 skips filtering, so every entry keeps its prefab active state. current_mode
    /// indexes ContentsList and must be in range.
    /// </summary>
    public void Init(int current_mode = 0, int dimension_id = 0)
    {
        CtrlDramRoll.Init();
        if(dimension_id != 0) {
            // Holds the distinct hard_flag values, which are matched to entries by index. Example:
            // if the quests only have flags 0 and 1, ContentsList[2] is deactivated.
            var bool_dic = new Dictionary<int, bool>();
            foreach (var quest in CacheManager.DimensionQuestMasterData[dimension_id.ToString()]) {
                if (bool_dic.ContainsKey(quest.Value.hard_flag))continue;
                bool_dic.Add(quest.Value.hard_flag, true);
            }
            for(int a = 0; a < CtrlDramRoll.ContentsList.Count ; a ++) {
                if (bool_dic.ContainsKey(a))
                    CtrlDramRoll.ContentsList[a].SetActive(true);
                else
                    CtrlDramRoll.ContentsList[a].SetActive(false);
            }
        }
        StartCoroutine(SetInitPos(current_mode));//動的にクリックオブジェクトの座標を取得しないと正しい座標が出ない
        // Creates the click event when the prefab left it null, so the subscription has a source.
        // ClickList index i pairs with ContentsList index i and EndAction(i); at least three of
        // each are needed.
        ClickList[0].OnClick = ClickList[0].OnClick ?? new LimitingDistanceClick.LimitClick();
        // Where drops clicks while the UI or the scroll refuses input. First().Repeat() takes one
        // passing click, completes, and subscribes again, so each accepted tap is handled once.
        ClickList[0].OnClick.AsObservable().Where(_ => 
        Singleton<GameUIManager>.Instance.IsButtonPushOk() &&
        CtrlDramRoll.IsCanClick()).First().Repeat().Subscribe(_ =>
        {
            if (CtrlDramRoll.GetNearObject() == CtrlDramRoll.ContentsList[0])
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                if (EndAction != null)EndAction(0);
                Destroy(gameObject);//現在のものを確定で閉じる
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                CtrlDramRoll.MoveTargetObject(CtrlDramRoll.ContentsList[0]);
            }
        });

        // Same flow for entry 1.
        ClickList[1].OnClick = ClickList[1].OnClick ?? new LimitingDistanceClick.LimitClick();
        ClickList[1].OnClick.AsObservable().Where(_ => 
        Singleton<GameUIManager>.Instance.IsButtonPushOk() &&
        CtrlDramRoll.IsCanClick()).First().Repeat().Subscribe(_ =>
        {
            if (CtrlDramRoll.GetNearObject() == CtrlDramRoll.ContentsList[1])
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                if (EndAction != null) EndAction(1);
                Destroy(gameObject);//現在のものを確定で閉じる
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                CtrlDramRoll.MoveTargetObject(CtrlDramRoll.ContentsList[1]);
            }
        });

        // Same flow for entry 2.
        ClickList[2].OnClick = ClickList[2].OnClick ?? new LimitingDistanceClick.LimitClick();
        ClickList[2].OnClick.AsObservable().Where(_ => 
        Singleton<GameUIManager>.Instance.IsButtonPushOk() &&
        CtrlDramRoll.IsCanClick()).First().Repeat().Subscribe(_ =>
        {
            if (CtrlDramRoll.GetNearObject() == CtrlDramRoll.ContentsList[2])
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                if (EndAction != null) EndAction(2);
                Destroy(gameObject);//現在のものを確定で閉じる
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundManager.Cue.TapSoundSE, CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                CtrlDramRoll.MoveTargetObject(CtrlDramRoll.ContentsList[2]);
            }
        });

    }

    
    /// <summary>
    /// A Unity coroutine: yield return 0 resumes on the next frame, and only then are the entry
    /// positions read.
    /// </summary>
    IEnumerator SetInitPos(int current_mode)
    {
        //ScrollContentから離れた位置に移動させておかないと位置を動かしたときにおかしな挙動をする
        CtrlDramRoll.SetContentXPosition(1000);//現在のcurrent_modeの位置が異なるため最初は大きな差分を持って位置を取得し
        yield return 0;                       //初期化時の演出を消す
        // Aligns the content to the chosen entry's anchoredPosition; SetContentXPosition(0) then
        // runs last and overrides whatever X that call set.
        CtrlDramRoll.SetContentPosition(CtrlDramRoll.ContentsList[current_mode].GetComponent<RectTransform>().anchoredPosition);
        CtrlDramRoll.SetContentXPosition(0);
    }
}
