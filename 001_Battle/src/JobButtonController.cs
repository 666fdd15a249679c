/*
 * Drives one job-category button on the job-craft board. It shows the player's level, job points
 * and experience bar for its category. A click either selects that category or cancels the current
 * selection. Init must run first: it caches the board maker and board controller from the shared
 * JobcraftObject controller, fills the labels, wires the click, and lights the button if its
 * category is already selected. The selection lives in JobcraftDataManager.selectJobType, which
 * this button reads to choose between selecting and cancelling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using System;
using System.Linq;

public class JobButtonController : MonoBehaviourCustom
{
    /// <summary>
    /// Cast to int, this is the key for the player's job data and for the shared selectJobType.
    /// Minus one, it indexes the effect colour table.
    /// </summary>
    public JOB_CATEGORY JobCategory;    
    public GameObject LvMaxObj;
    public Text LvText;    
    public Text JpText;     
    public Slider expSlider;
    public Button button;    
    public Animator anim;

    JCButtonController ctrlJCButton;
    JobcraftBoardMaker boardMaker;
    BoardController ctrlBoard;    

    public void Init(JCButtonController ctrlJC)
    {
        ctrlJCButton = ctrlJC;

        boardMaker = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<JobcraftBoardMaker>();
        // The board controller is looked up only while unset, so repeated Init calls keep the
        // first one. The board maker is fetched again on every call.
        if (ctrlBoard == null)
        {
            ctrlBoard = SingletonMonoBehaviour<JobcraftObject>.Instance.Controller.GetComponent<BoardController>();
        }

        //ジョブパラメーター反映
        UpdateParam();
        //ボタンの挙動
        CtrlButton();

        // Lights the button when its category is already the selected one, so opening the board
        // shows the current choice.
        if ((int)JobCategory == SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType)
        {            
            SetAnimFlag(JOB_BUTTON_FLAG.CAN_SELECT);
        }

    }

    void CtrlButton()
    {
        // In the tutorial the button is disabled and no click handler is attached at all.
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.tutoData.isTutorial)
        {
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
            // Clicks are ignored during multi-touch or while Escape is held. AddTo ends the
            // subscription together with this component.
            button.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    // Clicking the category that is already selected acts as cancel; any other
                    // category becomes the new selection.
                    if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType != (int)JobCategory)
                    {
                        PressButtonAction();                        
                    }
                    else
                    {
                        ctrlJCButton.CancelAction();
                    }
                })
                .AddTo(this);
        }
    }

    /// <summary>
    /// Selects this category. It tints the allocation material from effectColor, indexed from zero,
    /// so category 1 takes effectColor[0]. It then updates the button animations and cancel button,
    /// slides the board to the category and records the selection.
    /// </summary>
    void PressButtonAction()
    {        
        //ジョブボタン連打防止
        SingletonMonoBehaviour<JobcraftDataManager>.Instance.isSelectJobType = true;   
        //ジュウリのアロケーションの色
        SingletonMonoBehaviour<JobcraftObject>.Instance.allocationMaterial.SetColor("_Color", JobCraftColors.effectColor[(int)JobCategory - 1]);

        ctrlJCButton.ResetButtonAnim();
        SetAnimFlag(JOB_BUTTON_FLAG.CAN_SELECT);
        ctrlJCButton.SetCancelButtonActive(true);
        ctrlJCButton.CheckJobPointTelop((int)JobCategory);

        //ズーム
        StopCoroutine("FocusTarget");
        // StopCoroutine with a string stops only coroutines started with that same string, which
        // is why both calls use the name form. The category is passed as the coroutine's argument.
        StartCoroutine("FocusTarget", (int)JobCategory);

        //ボード
        SingletonMonoBehaviour<JobcraftDataManager>.Instance.SetSelectJobType((int)JobCategory);
        // AllocationLineSelectOn reads selectJobType back, so it must come after SetSelectJobType
        // to see the new category.
        SingletonMonoBehaviour<JobcraftObject>.Instance.AllocationLineSelectOn(SingletonMonoBehaviour<JobcraftDataManager>.Instance.selectJobType);
        boardMaker.GiftButtonOnOff(true, false);
    }

    public void UpdateParam()
    {
        UserJobCategoryData Data = Singleton<GameDataManager>.Instance.jobCategoryData.GetData((int)JobCategory);

        LvMaxObj.SetActive(false);
        // With no stored data for the category the button shows level 1, 0 JP and an empty bar.
        LvText.text = Data == null ? "1" : Data.level.ToString();
        JpText.text = Data == null ? "0" : Data.point.ToString();
        if (Data == null)
            expSlider.value = 0;
        else
        {
            // The level master is keyed by the level as a string. For example, level 3 with 45 exp
            // against a master exp of 150 gives a bar of 0.3.
            int nextExp = CacheManager.JobLvMasterData[Data.level.ToString()].exp;
            expSlider.value = Data.exp / (float)nextExp;
            //MAX
            if (Data.level == Singleton<Config>.Instance.serverConfig.jobLevelMax)
            {
                // At the configured max level the bar is forced full and the max marker shown,
                // whatever the exp ratio. The marker was hidden above, so each refresh starts from
                // hidden.
                expSlider.value = 1;
                LvMaxObj.SetActive(true);
            }
        }
    }

    IEnumerator FocusTarget(int type)
    {
        // Finishes only after the board's slide to the given category completes.
        yield return StartCoroutine(ctrlBoard.TargetSlide(type));
    }

    public void SetAnimFlag(JOB_BUTTON_FLAG flagNum)
    {
        // The Animator integer "ActiveFlag" selects the button state; JOB_BUTTON_FLAG values are
        // passed as ints.
        anim.SetInteger("ActiveFlag", (int)flagNum);
    }
}
