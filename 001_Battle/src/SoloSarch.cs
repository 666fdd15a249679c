/*
 * Runs the solo quest search popup, where players filter quests by type, clear state and
 * recommended level range. Start copies the current filters from the shared Solo.SoloData
 * singleton and wires every button. Type and clear buttons write into SoloData at once and restyle
 * their group. The level button builds a scrolling roll whose entries, through SoloSarchLvButton,
 * write the chosen range into SoloData. OK rebuilds the quest list if a filter changed and saves
 * the filters to PlayerPrefs, while back restores the copied values; both destroy the popup after
 * its close animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solo;
using UniRx;
using UnityEngine.UI;

public class SoloSarchController : MonoBehaviourCustom
{
    public UnityEngine.UI.Button TypeAll,Story,Free,ClearAll,NotClear,NotComplete,OkButton,DialButton;
    public UnityEngine.UI.Text TypeAllText, StoryText, FreeText, ClearAllText, NotClearText, NotCompleteText,LevelText;

    /// <summary>
    /// Index 0 is the unselected button sprite and index 1 the selected one, so the array needs at
    /// least two entries.
    /// </summary>
    public UnityEngine.Sprite[] ButtonSprites = new UnityEngine.Sprite[2];

    /// <summary>
    /// Filter values as they stood when the popup opened: Sarch compares SoloData against them, and
    /// SarchBackButton writes them back to undo the buttons' immediate edits.
    /// </summary>
    private Solo.SoloData.SARCH_CLEAR CurrentClear;
    private Solo.SoloData.SARCH_STORY CurrentStory;
    private int CurrentLv;
    private string CurrentSarchText;

    public List<KeyValuePair<int, Solo.SoloData.QuestListData>> SortList;

    /// <summary>
    /// Holds the roll instance so DeleteDramRoll can destroy it, and ctrlDram its scroll
    /// controller.
    /// </summary>
    private GameObject DramRoll;
    private ScrollDramRollController ctrlDram;

    private void Start()
    {
        // The back-button manager receives SarchBackButton along with whatever CurrentAction was
        // set before, then SarchBackButton becomes the current action.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => SarchBackButton(), Singleton<Solo.SoloData>.Instance.CurrentAction);
        Singleton<Solo.SoloData>.Instance.CurrentAction = () => SarchBackButton();

        // Taken before any button is wired, so the values are the pre-edit ones.
        CurrentStory = Singleton<Solo.SoloData>.Instance.SarchStory;
        CurrentClear = Singleton<Solo.SoloData>.Instance.SarchClear;
        CurrentLv = Singleton<Solo.SoloData>.Instance.SarchLv;
        CurrentSarchText = Singleton<Solo.SoloData>.Instance.SarchText;

        SetStory();
        SetClear();

        // Each subscription tells its button apart by reference, so each field must point to a
        // distinct button.
        SarchType(TypeAll);
        SarchType(Story);
        SarchType(Free);

        SarchClear(ClearAll);
        SarchClear(NotClear);
        SarchClear(NotComplete);

        SarchRecommendLevel(DialButton);
        SarchButton(OkButton);
    }

    /// <summary>
    /// Greys all three type labels, then paints the selected one gold and gives its button the
    /// selected sprite; an unlisted value leaves every label grey and the sprites untouched.
    /// </summary>
    private void SetStory()
    {
        SetStoryColor();
        switch(Singleton<Solo.SoloData>.Instance.SarchStory)
        {
            case Solo.SoloData.SARCH_STORY.ALL:
                TypeAllText.color = new Color32(255, 210, 0, 255);
                Story.GetComponent<Image>().sprite = ButtonSprites[0];
                Free.GetComponent<Image>().sprite = ButtonSprites[0];
                TypeAll.GetComponent<Image>().sprite = ButtonSprites[1];
                break;
            case Solo.SoloData.SARCH_STORY.STORY:
                StoryText.color = new Color32(255, 210, 0, 255);
                TypeAll.GetComponent<Image>().sprite = ButtonSprites[0];
                Free.GetComponent<Image>().sprite = ButtonSprites[0];
                Story.GetComponent<Image>().sprite = ButtonSprites[1];
                break;
            case Solo.SoloData.SARCH_STORY.FREE:
                FreeText.color = new Color32(255, 210, 0, 255);
                TypeAll.GetComponent<Image>().sprite = ButtonSprites[0];
                Story.GetComponent<Image>().sprite = ButtonSprites[0];
                Free.GetComponent<Image>().sprite = ButtonSprites[1];
                break;
            default:
                break;
        }
    }

    private void SetStoryColor()
    {
        TypeAllText.color = new Color32(150, 150, 150, 255);
        StoryText.color = new Color32(150, 150, 150, 255);
        FreeText.color = new Color32(150, 150, 150, 255);
    }

    private void SarchType(UnityEngine.UI.Button button)
    {
        // First().Repeat() resubscribes after each click, so the handler runs once per click for
        // the component's lifetime.
        button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            if(button == TypeAll)
            {
                Singleton<Solo.SoloData>.Instance.SarchStory = Solo.SoloData.SARCH_STORY.ALL;
            }
            else if(button == Story)
            {
                Singleton<Solo.SoloData>.Instance.SarchStory = Solo.SoloData.SARCH_STORY.STORY;
            }
            else
            {
                Singleton<Solo.SoloData>.Instance.SarchStory = Solo.SoloData.SARCH_STORY.FREE;
            }
            SetStory();
        });
    }

    /// <summary>
    /// Same scheme as SetStory, applied to the clear-state group.
    /// </summary>
    private void SetClear()
    {
        SetClearColor();
        switch (Singleton<Solo.SoloData>.Instance.SarchClear)
        {
            case Solo.SoloData.SARCH_CLEAR.ALL:
                ClearAllText.color = new Color32(255, 210, 0, 255);
                ClearAll.GetComponent<Image>().sprite = ButtonSprites[1];
                NotClear.GetComponent<Image>().sprite = ButtonSprites[0];
                NotComplete.GetComponent<Image>().sprite = ButtonSprites[0];
                break;
            case Solo.SoloData.SARCH_CLEAR.NOT_CLEAR:
                NotClearText.color = new Color32(255, 210, 0, 255);
                ClearAll.GetComponent<Image>().sprite = ButtonSprites[0];
                NotClear.GetComponent<Image>().sprite = ButtonSprites[1];
                NotComplete.GetComponent<Image>().sprite = ButtonSprites[0];
                break;
            case Solo.SoloData.SARCH_CLEAR.NOT_COMPLETE:
                NotCompleteText.color = new Color32(255, 210, 0, 255);
                ClearAll.GetComponent<Image>().sprite = ButtonSprites[0];
                NotClear.GetComponent<Image>().sprite = ButtonSprites[0];
                NotComplete.GetComponent<Image>().sprite = ButtonSprites[1];
                break;
            default:
                break;
        }
    }

    private void SetClearColor()
    {
        ClearAllText.color = new Color32(150, 150, 150, 255);
        NotClearText.color = new Color32(150, 150, 150, 255);
        NotCompleteText.color = new Color32(150, 150, 150, 255);
    }

    private void SarchClear(UnityEngine.UI.Button button)
    {
        button.OnClickAsObservable().First().Repeat().Subscribe(_ =>
        {
            if (button == ClearAll)
            {
                Singleton<Solo.SoloData>.Instance.SarchClear = Solo.SoloData.SARCH_CLEAR.ALL;
            }
            else if (button == NotClear)
            {
                Singleton<Solo.SoloData>.Instance.SarchClear = Solo.SoloData.SARCH_CLEAR.NOT_CLEAR;
            }
            else
            {
                Singleton<Solo.SoloData>.Instance.SarchClear = Solo.SoloData.SARCH_CLEAR.NOT_COMPLETE;
            }
            SetClear();
        });
    }

    private void SarchRecommendLevel(UnityEngine.UI.Button button)
    {
        // The label starts with the stored range text, which is also what CreateDramRoll matches
        // to pick the focused entry.
        LevelText.text = Singleton<Solo.SoloData>.Instance.SarchText;
        button.
        OnClickAsObservable().
        Where(__ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
        First().Repeat().Subscribe(_ =>
        {
            StartCoroutine(CreateDramRoll());
        });
    }

    /// <summary>
    /// Disables back handling and creates a collider while the roll is built, then undoes both one
    /// frame later. Entry 0 is a "----" entry named "0"; entry i is labelled GetLv(i-1) and named
    /// QuestLvList[i-1]+1. For example, a list value of 2 gives "Lv21～Lv30" named "3", and that
    /// name becomes SarchLv when picked.
    /// </summary>
    private IEnumerator CreateDramRoll()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<SoloManager>.Instance.CreateCollider();
        GameObject FocusObj = null;
        GameObject NotFoundObj = null;
        var dramRoll = Instantiate(Singleton<SoloObject>.Instance.RecommendLvDramRollPre);
        DramRoll = dramRoll;
        dramRoll.transform.SetParent(gameObject.transform.FindChild("Root/Window"));
        Singleton<GameUIManager>.Instance.InitRectTransform(dramRoll, UnityEngine.Vector3.one);

        ctrlDram = dramRoll.GetComponent<ScrollDramRollController>();
        ctrlDram.Init(20f, 0.175f);

        // Count+1 because the "----" entry sits in front of the list entries.
        for (int i = 0; i < Singleton<Solo.SoloData>.Instance.QuestLvList.Count+1; i++)
        {
            var obj = Instantiate(Singleton<SoloObject>.Instance.DramRollBasePre);
            obj.transform.SetParent(ctrlDram.Content.transform);
            var rt = obj.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            var text = obj.transform.GetChild(0).GetComponent<Text>();
            text.text = (i == 0) ? "----" : GetLv(i-1);
            obj.name = (i == 0) ? "0" : (Singleton<Solo.SoloData>.Instance.QuestLvList[i-1] + 1).ToString();
            ctrlDram.ContentsList.Add(obj);

            // When several entries share the stored text, the last one wins.
            if(text.text == Singleton<Solo.SoloData>.Instance.SarchText)
            {
                FocusObj = obj;
            }

            if(i == 0)
            {
                NotFoundObj = obj;
            }

            var com = obj.AddComponent<SoloSarchLvButton>();
            com.ctrlDram = ctrlDram;
            com.LevelText = LevelText;
            com.EndAction = DeleteDramRoll;
            com.Init();

        }

        // Waits one frame before re-enabling back handling and reading the focused entry's
        // position.
        yield return 0;
        Singleton<BackButtonManager>.Instance.SetEneble(true);
        Singleton<SoloManager>.Instance.DestroyCollider();

        // If no entry text matches SarchText, the roll focuses the "----" entry.
        if(FocusObj == null)
        {
            FocusObj = NotFoundObj;
        }

        // Moves the content by the negative of the focused entry's local y, so that entry lands at
        // the content's origin; x and z are kept.
        ctrlDram.Content.GetComponent<RectTransform>().localPosition = new Vector3(ctrlDram.Content.GetComponent<RectTransform>().localPosition.x, -FocusObj.GetComponent<RectTransform>().localPosition.y, ctrlDram.Content.GetComponent<RectTransform>().localPosition.z);
    }

    /// <summary>
    /// Turns a bucket value n from QuestLvList into a ten-level range: 0 to 9 give
    /// Lv(10n+1)～Lv(10n+10), so 4 gives "Lv41～Lv50". Every other value, negatives included, gives
    /// "Lv101～".
    /// </summary>
    private string GetLv(int idx)
    {
        int lv = Singleton<Solo.SoloData>.Instance.QuestLvList[idx];

        if(lv == 0)
        {
            return "Lv1～Lv10";
        }
        else if(lv == 1)
        {
            return "Lv11～Lv20";
        }
        else if (lv == 2)
        {
            return "Lv21～Lv30";
        }
        else if (lv == 3)
        {
            return "Lv31～Lv40";
        }
        else if (lv == 4)
        {
            return "Lv41～Lv50";
        }
        else if (lv == 5)
        {
            return "Lv51～Lv60";
        }
        else if (lv == 6)
        {
            return "Lv61～Lv70";
        }
        else if (lv == 7)
        {
            return "Lv71～Lv80";
        }
        else if (lv == 8)
        {
            return "Lv81～Lv90";
        }
        else if (lv == 9)
        {
            return "Lv91～Lv100";
        }
        else
        {
            return "Lv101～";
        }
    }

    /// <summary>
    /// Passed to each roll entry as EndAction; the null guard makes repeat calls do nothing.
    /// </summary>
    private void DeleteDramRoll()
    {
        if (DramRoll == null) return;

        Destroy(DramRoll);
        DramRoll = null;
    }

    private void SarchButton(UnityEngine.UI.Button button)
    {
        button.
        OnClickAsObservable().
        Where(__ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
        First().Repeat().Subscribe(_ =>
        {
            Sarch();
        });
    }

    /// <summary>
    /// Story, clear state and level are compared with the opening values, and the quest list
    /// rebuild starts at once if any differ. SarchText is not compared. Back handling stays
    /// disabled until the close animation reports PopupFlag false.
    /// </summary>
    private void Sarch()
    {
        var ctrlPopup = Singleton<SoloObject>.Instance.CurrentPopUp.GetComponent<PopupObjects>();
        ctrlPopup.closeAnim.time = 0.5f;

        bool isQuestSarch = CurrentClear != Singleton<Solo.SoloData>.Instance.SarchClear || CurrentStory != Singleton<Solo.SoloData>.Instance.SarchStory || Singleton<Solo.SoloData>.Instance.SarchLv != CurrentLv;

        if(isQuestSarch)
        {
            // Runs before the close animation finishes, so the rebuild and the popup closing
            // overlap.
            StartCoroutine(Singleton<SoloQuestListController>.Instance.CreateQuestList(false,true));
        }

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        ctrlPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            // Keys are prefixed with the user id so each account keeps its own filters; Difficulty
            // is saved here too although this popup never changes it.
            PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "SoloSarchDifficulty", (int)Singleton<Solo.SoloData>.Instance.Difficulty);
            PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "SoloSarchStory", (int)Singleton<Solo.SoloData>.Instance.SarchStory);
            PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "SoloSarchClear", (int)Singleton<Solo.SoloData>.Instance.SarchClear);
            PlayerPrefs.SetInt(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "SoloSarchLv", Singleton<Solo.SoloData>.Instance.SarchLv);
            PlayerPrefs.SetString(Singleton<GameDataManager>.Instance.userData.Id.ToString() + "SoloSarchText", Singleton<Solo.SoloData>.Instance.SarchText);

            Singleton<BackButtonManager>.Instance.SetEneble(true);
            // Restores the list screen's own back-button handling before the popup object is
            // destroyed.
            Singleton<Solo.SoloData>.Instance.ctrlButton.isPopup = false;
            Singleton<Solo.SoloData>.Instance.ctrlButton.SetBackButtonEvent();
            Destroy(Singleton<SoloObject>.Instance.CurrentPopUp);
            Singleton<SoloObject>.Instance.CurrentPopUp = null;
        });
    }

    /// <summary>
    /// Cancels the search: after the same close animation, all four SoloData filter values get
    /// their opening values back, which discards the choices the buttons wrote straight into
    /// SoloData.
    /// </summary>
    private void SarchBackButton()
    {
        var ctrlPopup = Singleton<SoloObject>.Instance.CurrentPopUp.GetComponent<PopupObjects>();
        ctrlPopup.closeAnim.time = 0.5f;
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        ctrlPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<Solo.SoloData>.Instance.SarchClear = CurrentClear;
            Singleton<Solo.SoloData>.Instance.SarchStory = CurrentStory;
            Singleton<Solo.SoloData>.Instance.SarchLv = CurrentLv;
            Singleton<Solo.SoloData>.Instance.SarchText = CurrentSarchText;
            Singleton<Solo.SoloData>.Instance.ctrlButton.isPopup = false;
            Singleton<Solo.SoloData>.Instance.ctrlButton.SetBackButtonEvent();
            Destroy(Singleton<SoloObject>.Instance.CurrentPopUp);
            Singleton<SoloObject>.Instance.CurrentPopUp = null;
        });
    }
}

/// <summary>
/// Attached by CreateDramRoll to each roll entry. It needs a LimitingDistanceClick on the same
/// object, and ctrlDram, LevelText and EndAction must be set before Init is called.
/// </summary>
public class SoloSarchLvButton : MonoBehaviourCustom
{
    public ScrollDramRollController ctrlDram;
    public UnityEngine.UI.Text LevelText;
    public System.Action EndAction;

    public void Init()
    {
        var ldc = this.GetComponent<LimitingDistanceClick>();
        // Creates the click event when the component has none, so the subscription below always
        // has a source.
        if (ldc.OnClick == null)
        {
            ldc.OnClick = new LimitingDistanceClick.LimitClick();
        }

        // Clicks are ignored while a scene change is in progress or while the roll reports it
        // cannot take clicks.
        ldc.OnClick.
        AsObservable().
        Where(_ => !Singleton<GameSceneManager>.Instance.isChanging && ctrlDram.IsCanClick()).
        First().Repeat().Subscribe(_ =>
        {

            // Tapping the entry nearest the roll's centre confirms it; tapping any other entry
            // only scrolls it into place.
            if (ctrlDram.GetNearObject() == this.gameObject)
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                // The label text and SoloData.SarchText are both taken from the entry's first
                // child, so CreateDramRoll can match that text on the next open.
                LevelText.text = ctrlDram.GetNearObject().transform.GetChild(0).GetComponent<Text>().text;
                Singleton<Solo.SoloData>.Instance.SarchText = LevelText.text;
                // The entry name is parsed as the level value: "0" for the "----" entry, otherwise
                // the list value plus one.
                Singleton<Solo.SoloData>.Instance.SarchLv = ctrlDram.GetNearObject().name.ToInt32();
                ctrlDram.SetNearPosition();
                // EndAction is DeleteDramRoll, which destroys the roll along with this entry.
                EndAction();
            }
            else
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                ctrlDram.MoveTargetObject(this.gameObject);
            }
        });
    }
}
