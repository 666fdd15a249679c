/*
 * Builds a popup list of selectable multiplayer rank rows in one of two modes: Init makes one row
 * per rank category that has at least one quest passing CheckMultiQuestActive, and
 * SearchRoomOptionInit makes one row per filter range the user's rank reaches. Each row calls
 * Delete, which plays the close animation, passes the row's id to the stored EndAction and
 * destroys the popup. The close button and the back button use the same "PopupFlag" close
 * animation. Only the close-button and row paths also call DeleteLastEvent and reset
 * LobbyButtonManager.isDown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

/// <summary>
/// マルチで使う編成リストのコントロール
/// </summary>
public class LobbyMRClassListController : MonoBehaviourCustom {
    /// <summary>
    /// ボタン
    /// </summary>
    public GameObject MRClassListObject;
    //コンテンツオブジェクト
    public GameObject Content;
    //閉じるボタン
    public Button CloseBtn;
    //閉じるアニメーター
    public OnEventWaitAnimator CloseAnim;

    /// <summary>
    /// タップ時実行関数
    /// </summary>
    UnityEngine.Events.UnityAction<int> EndAction = null;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(Text minText, Text maxText, UnityEngine.Events.UnityAction<int> action) {
        EndAction = action;
        // rankMin is the lower bound shown on the next row; for category limits 10 and 20 the rows
        // read 1–10 and 11–20.
        int rankMin = 1;
        foreach (var m in CacheManager.MultiRankCateoryMasterData) {
            // Quests are keyed by the category id as a string; the break at the end of the body
            // means at most one row is made per category, at the first active quest.
            foreach (var item in CacheManager.MultiQuestMasterData[m.Value.id + ""]) {
                if (!CheckMultiQuestActive(item)) {
                    continue;
                }
                var ins = Instantiate(MRClassListObject);
                var rect = ins.GetComponent<RectTransform>();
                rect.SetParent(Content.transform);
                rect.localScale = Vector3.one;
                rect.localPosition = Vector3.zero;
                // The row is reset after SetParent so it takes Content's scale and its
                // anchor-defined size.
                rect.sizeDelta = Vector3.zero;
                var controller = ins.GetComponent<LobbyMRClassListObject>();
                controller.MyRank = m.Value.id;
                controller.MinText.text = rankMin + "";
                controller.MaxText.text = m.Value.limit_lv + "";
                // The row reports MyRank, the category id, to Delete when chosen.
                controller.BtnInit(minText, maxText, Delete);
                // The NewObject marker is shown only when the user has no record for any quest in
                // this category.
                var new1 = CheckMRClass(m.Value.id, controller);
                if (new1 != null)
                    new1.SetActive(true);
                break;
            }
            // Runs even when no row was made, so a later row's minimum still starts after this
            // category's limit.
            rankMin = m.Value.limit_lv + 1;
        }
        Singleton<LobbyButtonManager>.Instance.SetButton(this, CloseBtn, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            CloseAnim.WaitBooleanEndEvent(
                "PopupFlag",
                false,
                () => {
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                }
            );
        });
        // The back-button handler also disables the back button during the animation and
        // re-enables it afterwards.
        Singleton<BackButtonManager>.Instance.SetEvent
            (this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                CloseAnim.WaitBooleanEndEvent(
                    "PopupFlag",
                    false,
                    () => {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    }
                );
            },
            null
        );
    }


    /// <summary>
    /// Delete receives the chosen row's id; EndAction runs only after the "PopupFlag" animation
    /// reaches false, and only if it is not null.
    /// </summary>
    void Delete(int rank) {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent(
            "PopupFlag",
            false,
            () => {
                if(EndAction != null)
                    EndAction.Invoke(rank);
                // Unity defers Destroy until the end of the frame, so the singleton calls after it
                // still run in this callback.
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            }
        );
    }

    /// <summary>
    /// Returns null as soon as the user's quest data has an entry for any quest id in the category;
    /// otherwise, including a category with no quests, it returns the row's NewObject.
    /// </summary>
    GameObject CheckMRClass(int rank, LobbyMRClassListObject controller) {
        foreach (var q in CacheManager.MultiQuestMasterData[rank + ""]) {
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(q.Value.id + "")) {
                return null;
            }
        }
        return controller.NewObject;
    }

    #region 検索条件の任意で選ぶクエストの表示

    /// <summary>
    /// Shows each filter whose min is at most the user's MultiRankId; at rank 5, filters with min 1
    /// and 5 appear but min 6 does not.
    /// </summary>
    public void SearchRoomOptionInit(Text minText, Text maxText, UnityEngine.Events.UnityAction<int> action) {
        EndAction = action;
        foreach (var m in CacheManager.MultiFilterMasterData) {
            if (Singleton<UserDataController>.Instance.MultiRankId >= m.Value.min) {
                var ins = Instantiate(MRClassListObject);
                var rect = ins.GetComponent<RectTransform>();
                rect.SetParent(Content.transform);
                rect.localScale = Vector3.one;
                rect.localPosition = Vector3.zero;
                rect.sizeDelta = Vector3.zero;
                var controller = ins.GetComponent<LobbyMRClassListObject>();
                controller.MyRank = m.Value.id;
                // Filter rows show the filter's own min and max, unlike Init's running minimum.
                controller.MinText.text = m.Value.min + "";
                controller.MaxText.text = m.Value.max + "";
                // These rows also use Delete, so EndAction receives the filter id.
                controller.BtnInit(minText, maxText, Delete);
            }
        }
        Singleton<LobbyButtonManager>.Instance.SetButton(this, CloseBtn, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            CloseAnim.WaitBooleanEndEvent(
                "PopupFlag",
                false,
                () => {
                    Destroy(gameObject);
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<LobbyButtonManager>.Instance.isDown = false;
                }
            );
        });
        Singleton<BackButtonManager>.Instance.SetEvent
            (this,
            () => {
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                CloseAnim.WaitBooleanEndEvent(
                    "PopupFlag",
                    false,
                    () => {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    }
                );
            },
            null
        );
    }


    /// <summary>
    /// Follows the same close-then-report sequence as Delete.
    /// </summary>
    void SearchRoomOptionDelete(int id) {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        CloseAnim.WaitBooleanEndEvent(
            "PopupFlag",
            false,
            () => {
                if (EndAction != null)
                    EndAction.Invoke(id);
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            }
        );
    }
    #endregion

    #region クエストリリース関係の処理

    /// <summary>
    /// True when the quest's required_lv is at most the user's MultiRankId, or when unlock_quest is
    /// -1.
    /// </summary>
    bool CheckQuestRelease(KeyValuePair<string, MultiQuestDataModel> i) {
        if (i.Value.required_lv <= Singleton<UserDataController>.Instance.MultiRankId || i.Value.unlock_quest == -1) {
            //ランクの確認
            return true;
        }
        return false;
    }

    /// <summary>
    /// 対戦クエストの生存フラグをクエストリリースなどで確認し、
    /// アクティブ化するか判定させる関数
    /// true ならアクティブに false なら無効化
    /// </summary>
    bool CheckMultiQuestActive(KeyValuePair<string,MultiQuestDataModel> i) {
        //解放クエストがない、クエストリリース条件が0の時は true
        if (i.Value.unlock_quest == 0) {
            // unlock_quest 0 means no unlock condition. The value -1 only passes this way when
            // CheckPromotion holds; otherwise it falls through to the record checks below.
            return true;
        }else if (i.Value.unlock_quest == -1 && CheckPromotion(i.Value.id)) {
            //基本条件クエストの場合はランクのソレを確認
            return true;
        } else {
            // A quest the user already has a record for stays active whatever its unlock
            // condition.
            if (Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.id + "")) {
                //解放済みのクエストの場合は　true
                return true;
            }
            // The prerequisite's entry is checked for presence before its status is read; a status
            // of 1 or more counts as cleared.
            if(Singleton<GameDataManager>.Instance.userMultiQuestData.Data.ContainsKey(i.Value.unlock_quest + "") &&
                Singleton<GameDataManager>.Instance.userMultiQuestData.Data[i.Value.unlock_quest+""].status >= 1) {
                //解放条件クエストがクリアされている場合 true
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the user's MultiRankId equals some category's limit_lv and Multi_rank_point equals
    /// the point stored for that level in MultiRankMasterData; the result does not depend on
    /// questId.
    /// </summary>
    bool CheckPromotion(int questId) {
        foreach (var rank in CacheManager.MultiRankCateoryMasterData) {
            if(Singleton<UserDataController>.Instance.MultiRankId == rank.Value.limit_lv &&
                Singleton<UserDataController>.Instance.Multi_rank_point == CacheManager.MultiRankMasterData[rank.Value.limit_lv + ""].point) {
                //現状昇格している場合は trueと判定させる
                return true;
            }
        }
        return false;
    }
    #endregion
}
