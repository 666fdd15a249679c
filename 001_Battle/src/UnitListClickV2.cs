/*
 * Drives one card in the scrolling unit list. Set stores the item data, loads the unit into View
 * and calls Observe to show the item's state markers. The scroll code calls SetCenterFlag to show
 * only the panel that suits the list type, and only on the centered card. Click and
 * SetUserUnitDetail use isClick so that one press fires at most one callback; OnPointerDown clears
 * it for the next press. Tapping a card that is not centered scrolls it to the center instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ユニットの詳細表示 + ユニット交換クリック
/// </summary>
public class UnitListClickV2 : MonoBehaviour, IPointerDownHandler
{

    /// <summary>
    /// Per-card state passed in through Set. num and posX locate the card for the scroll move in
    /// Click.
    /// </summary>
    [System.Serializable]
    public class ItemObjData
    {
        public int num;                     // 番号
        public float posX;                  // 最後の場所に移動するため使用
        public bool isOutUnit;              // 2週目のユニットかどうか
        public long userUnitId;             // ユニットID
        public bool isSelectUnit;           // 選択しているユニットかどうか
        public bool isLeader;               // リーダーかどうか
        public bool isParty;                // パーティに選択しているかどうか
        public bool isUnitChange;           // ユニット交換のモードか
    }

    protected ItemObjData item;
    public UnitStatusController View;           //ユニットビュー
    public ScrollCenterController scroll;
    public UnitListControllerV2 unit;

    /// <summary>
    /// True only while this card is the centered one. Click and SetUserUnitDetail act only when it
    /// is set.
    /// </summary>
    bool Centerflag;
    public GameObject Selected;                 // 選択済みObj
    public GameObject TapInfoActive;            // ユニット詳細押下のためのオブジェクトを選択中に表示する
    public GameObject LimitOverInfo;            // 限界突破するオーブがある場合に表示する
    public GameObject LvMax;                    // ユニットのレベルが最大状態の場合に表示する
    public GameObject LvUpInfo;                 // レベルアップボタン
    public GameObject SkillListInfo;            // スキルアップグレード用一覧ボタン
    public GameObject SkillMaxInfo;             // スキルマックス時に表示するもの
    public GameObject TapSelect;                // 選択時に表示する
    public UnitListControllerV2.ListType ListType;     // ユニットリスト種別

    
    public Image TapInfo;                       // 切り替わるボタンのイメージ
    public Sprite TapUnitDetail;                // ユニット詳細
    public Sprite TapUnitChange;                // ユニット交換
    public GameObject Player;                   // 先頭に表示するオブジェクト
    public GameObject Party;                    // パーティ参加中に表示するオブジェクト

    public RawImage DisableMask;
    public CanvasGroup HideCenterGroup;

    public UnityAction<long> ClickCallback;
    public UnityAction<UserUnitData> ClickSkillCallback;
    public UnityAction<long> LongTapCallback;

    private void Awake()
    {
        Centerflag = false;
    }

    /// <summary>
    /// クリックしたかどうかのフラグ
    /// </summary>
    private bool isClick = false;
    
    public LimitingDistanceClick click;

    /// <summary>
    /// 押下時にクリックフラグをリセットする
    /// </summary>
    /// <param name="ped"></param>
    public void OnPointerDown(PointerEventData ped)
    {
        // ここでリセットする
        isClick = false;
    }

    /// <summary>
    /// ユニット詳細へ移動
    /// </summary>
    public void SetUserUnitDetail()
    {
        // センターでなく
        // クリックしていれば同時にボタン処理があるため移動しない
        if (Centerflag == false || isClick == true ||
            Singleton<GameDataManager>.Instance.userData.Tutorial == 26 ||
            Singleton<UnitListControllerV2>.Instance.isSkillUpGradeTuto == true) return;

        isClick = true;
        // isClick is already set, so the press counts as used even when no LongTapCallback is
        // assigned.
        if (LongTapCallback != null)
        {
            // サウンド再生
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            LongTapCallback.Invoke(item.userUnitId);
        }
    }


    /// <summary>
    /// センターフラグのセット
    /// </summary>
    public void SetCenterFlag(bool flag)
    {
        // アクティブでない場合は実行しない
        if (gameObject.GetActive() == false || flag == Centerflag) return;

        // センターのユニットのみ表示
        View.unitProxy.gameObject.SetActive(flag);

        // In the level-up list, a unit below max level gets the level-up button. A unit at max
        // level whose limit_over_num differs from its rarity's limit_break_value gets the
        // limit-over marker; otherwise it gets LvMax. None of these is shown on the selected unit.
        if (ListType == UnitListControllerV2.ListType.LV_UP) // レベルアップ時
        {
            if (View.GetData().max_lv != View.GetData().level)
            {
                LvUpInfo.SetActive(flag && item.isSelectUnit == false);
                LimitOverInfo.SetActive(false);

            }
            else if (View.GetData().limit_over_num != CacheManager.RarityMasterData[View.GetData().unitDM.rarity.ToString()].limit_break_value)
            {
                LimitOverInfo.SetActive(flag && item.isSelectUnit == false);
                LvUpInfo.SetActive(false);
            }
            else
            {
                LvMax.SetActive(flag && item.isSelectUnit == false);
                LimitOverInfo.SetActive(false);
                LvUpInfo.SetActive(false);
            }
        }
        else if (ListType == UnitListControllerV2.ListType.SKILL_UP_GRADE) // スキルアップグレード時
        {
            // SkillMaxData is indexed by the unit id. When it is true, the max marker replaces the
            // skill list button.
            if (Singleton<UnitListDataV2>.Instance.SkillMaxData[View.GetData().id])
            {
                SkillListInfo.SetActive(false);
                SkillMaxInfo.SetActive(flag && item.isSelectUnit == false);
            }
            else
            {
                SkillListInfo.SetActive(flag && item.isSelectUnit == false);
            }
        }
        else if (ListType == UnitListControllerV2.ListType.SORTIE) // 出撃時の一覧
        {
            TapSelect.SetActive(flag);
        }
        else  // 通常時
        {
            // アクティブに従う
            TapInfoActive.SetActive(flag && item.isSelectUnit == false);
        }


    

        // The flag is stored after the panels are updated, so the equality check above compares
        // against the last applied state.
        Centerflag = flag;
    }

    /// <summary>
    /// クリック＝＞処理へ
    /// </summary>
    public void Click()
    {
        // センター
        if (Centerflag)
        {
            if (isClick) return;
            isClick = true;

            // ClickCallback takes priority. ClickSkillCallback is used only when ClickCallback is
            // null, and it gets the full unit data looked up by userUnitId.
            if (ClickCallback != null)
            {
                // サウンド再生
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                ClickCallback.Invoke(item.userUnitId);
            }
            else if (ClickSkillCallback != null)
            {
                // サウンド再生
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

                ClickSkillCallback.Invoke(Singleton<GameDataManager>.Instance.userUnitData.Data[item.userUnitId]);
            }


        }
        else  // 通常
        {
            // ユニットのインスタンスをクリックしたときに移動するようにする
            // 移動 + 計算して近いものとして処理してくれる
            scroll.MoveButton(item.num, -item.posX);
            unit.ChangeCenterObj();
        }
    }

    private void OnDisable()
    {
        // Restores full opacity so a card reused after being hidden at center starts visible.
        HideCenterGroup.alpha = 1.0f;
    }

    /// <summary>
    /// ユニットリストにて
    /// データのセット
    /// </summary>
    public void Set(ItemObjData item, PartyData party, long selectUnit, QuestComprehensionClass comprehension, List<QuestGimmickClass> questGimmick)
    {
        // item must be stored before Observe, which reads its flags.
        this.item = item;
        View.SetData(Singleton<GameDataManager>.Instance.userUnitData.Data[item.userUnitId]);
        View.QuestComprehensionData = comprehension;
        View.QuestGimmickList = questGimmick;
        Observe();
    }


    public void Observe()
    {
        View.UpdateUnitStatus();

        // The disable mask covers units that are isOutUnit. The party marker is hidden for the
        // leader, so a leader shows only the Player marker.
        DisableMask.gameObject.SetActive(item.isOutUnit);
        Selected.SetActive(item.isSelectUnit);
        TapInfo.sprite = item.isUnitChange ? TapUnitChange : TapUnitDetail;
        Player.SetActive(item.isLeader);
        Party.SetActive(item.isParty && !item.isLeader);
    }
}
