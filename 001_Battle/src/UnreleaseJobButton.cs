/*
 * Drives one job-type button beside a locked board icon. It shows the player's job points for its
 * type, decides whether that type can unlock the icon, and writes the chosen type to
 * JobcraftDataManager.selectJobType. Outside the tutorial a type qualifies only when the player
 * has data for it, its points are above zero and at least the gift's unlock_jp, and the icon's
 * canOpenJobTypeList contains it. In the tutorial only LIGHT is enabled. Init wires the click and
 * may pre-select this type, and CheckActiveFlg sets the animator state from the shared selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class UnreleaseJobButton : MonoBehaviourCustom
{    
    public JOB_CATEGORY type;    
    public Button button;                               //ボタンのボタン
    public Text pointText;                              //ジョブポイントの値　
    public Animator anim;                               //UnselAnim

    /// <summary>
    /// Set when SelectJobType accepts this type outside the tutorial. CheckActiveFlg then keeps the
    /// button lit even after the shared selection drops back to 0.
    /// </summary>
    bool isLeft = false;                                //左側の選択ジョブをとっておくフラグ trueで選択中

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="data"></param>
    /// <param name="CheckAllActiveFlgAction"></param>
    public void Init(CraftJobData data, Action<CraftJobData> CheckAllActiveFlgAction)
    {
        // Cleared before CtrlButton, so the auto-select step runs on every Init.
        isLeft = false;

        CtrlButton(data, CheckAllActiveFlgAction);        
        SetText();        
    }

    void SelectJobType(CraftJobData iconData)
    {
        UserJobCategoryData movedata = Singleton<GameDataManager>.Instance.jobCategoryData.GetData((int)type);        
        // The gift lookup happens before the null check. The icon's board type and index must
        // therefore exist in GiftMasterData even when the player has no data for this type.
        GiftDataModel targetData = CacheManager.GiftMasterData[iconData.boardType.ToString()][iconData.index.ToString()];

        // With no data the shared selection is cleared to 0 rather than left on a previous type.
        if (movedata == null)
        {
            SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType(0);
            return;
        }
        
        if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
        {
            // For example, 30 JP against an unlock_jp of 50 clears the selection to 0 even when
            // the type is in the list.
            if (movedata.point == 0 || movedata.point < targetData.unlock_jp || !iconData.canOpenJobTypeList.Contains((int)type))
            {
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType(0);
                return;
            }
            else
            {
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType((int)type);
                isLeft = true;
            }
        }
        else
        {
            // In the tutorial the type is selected without checks, and isLeft stays false.
            SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType((int)type);
        }
    }

    void CtrlButton(CraftJobData data, Action<CraftJobData> CheckAllActiveFlgAction)
    {
        if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
        {
            UserJobCategoryData movedata = Singleton<GameDataManager>.Instance.jobCategoryData.GetData((int)type);
            GiftDataModel targetData = CacheManager.GiftMasterData[data.boardType.ToString()][data.index.ToString()];

            // An ineligible button is disabled and returns before any click handler is attached,
            // so it never reacts.
            if (movedata == null)
            {
                button.interactable = false;
                return;
            }

            if (movedata.point == 0 || movedata.point < targetData.unlock_jp || !data.canOpenJobTypeList.Contains((int)type))
            {
                button.interactable = false;
                return;
            }
        }
        else
        {
            // In the tutorial every type except LIGHT is disabled and gets no handler.
            if (type != JOB_CATEGORY.LIGHT)
            {
                button.interactable = false;
                return;
            }
        }

        //左側のボタンの選択スロット
        if (!isLeft)
        {            
            // Auto-select runs when nothing is selected or when the icon cannot accept the current
            // selection; for example, selection 3 with a list of {1, 2} tries this type. Outside
            // the tutorial an accepted selection is always in that list, so buttons initialised
            // later for the same icon skip this step.
            if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType == 0)
            {                
                SelectJobType(data);
            }
            else if (!data.canOpenJobTypeList.Contains(SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType))
            {
                SelectJobType(data);
            }
        }

        // Clicks are ignored during multi-touch or while Escape is held. The icon data goes to the
        // owner's callback after the selection changes.
        button.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .Subscribe(_ =>
            {
                SelectJobType(data);
                //点灯開放アニメ除外処理
                CheckAllActiveFlgAction(data);
            });
    }
        
    public void CheckActiveFlg(CraftJobData iconData)
    {
        if (!SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
        {
            UserJobCategoryData movedata = Singleton<GameDataManager>.Instance.jobCategoryData.GetData((int)type);
            GiftDataModel targetData = CacheManager.GiftMasterData[iconData.boardType.ToString()][iconData.index.ToString()];

            // Without data the animator state is left as it was.
            if (movedata == null)
            {
                return;
            }

            // The ineligible check comes first, so a type that cannot open the icon shows state 2
            // even if it matches selectJobType.
            if (movedata.point == 0 || movedata.point < targetData.unlock_jp || !iconData.canOpenJobTypeList.Contains((int)type))
            {
                //選択不可
                anim.SetInteger("ActiveFlag", 2);
            }
            else if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType == (int)type)
            {
                //自分が選択中
                anim.SetInteger("ActiveFlag", (int)JOB_BUTTON_FLAG.CAN_SELECT);
            }
            else if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType == 0 && isLeft)
            {
                //右側で選択しているジョブタイプを持っていない場合に
                //左側で登録した選択中のアイコンが持っている場合に処理通す
                anim.SetInteger("ActiveFlag", (int)JOB_BUTTON_FLAG.CAN_SELECT);
            }
            else
            {
                // Eligible but neither selected nor held from a left-side pick, so the button
                // shows NONE.
                anim.SetInteger("ActiveFlag", (int)JOB_BUTTON_FLAG.NONE);
            }
        }
        else
        {
            // In the tutorial only LIGHT is lit; every other type shows state 2.
            if(type == JOB_CATEGORY.LIGHT)
            {
                anim.SetInteger("ActiveFlag", (int)JOB_BUTTON_FLAG.CAN_SELECT);
            }
            else
            {
                anim.SetInteger("ActiveFlag", 2);
            }
        }
    }

    /// <summary>
    /// ジョブポイントテキスト反映
    /// </summary>
    void SetText()
    {
        UserJobCategoryData movedata = Singleton<GameDataManager>.Instance.jobCategoryData.GetData((int)type);

        if (movedata == null)
        {
            // No data for this type is shown as 0 points.
            pointText.text = "0";
            return;
        }

        pointText.text = movedata.point.ToString();
    }        
}
