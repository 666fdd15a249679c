/*
 * Drives the room-search options popup. Init restores the Event and Multi toggles and the rank
 * category from per-login PlayerPrefs, wires the buttons, and keeps Search enabled only while at
 * least one toggle is on. The class button opens a class list popup that reports the chosen
 * category back through NowRankCategorySet. Search saves all three settings and asks the lobby
 * controller to reconnect with a list refresh, while Cancel and the back button close without
 * saving. Each close waits for the PopupFlag animation to finish before the popup is destroyed and
 * the back button is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;

public class SearchRoomOptionController : MonoBehaviour
{
    public Toggle MultiToggle;
    public Toggle EventToggle;
    public Animator MultiToggleAnim;
    public Animator EventToggleAnim;
    public Button ClassBtn;
    public Button SearchBtn;
    public Button CancelBtn;
    public Text MinClassText;
    public Text MaxClassText;
    public GameObject ClassListPopup;
    public OnEventWaitAnimator CloseAnim;
    /// <summary>
    /// Each is set by the first value its toggle stream delivers, so that notification plays no
    /// sound and leaves the animator as Init set it.
    /// </summary>
    bool isMultiToggleInit;
    bool isEventToggleInit;

    /// <summary>
    /// Key into MultiFilterMasterData. It falls back to 1 whenever the saved ID is missing or no
    /// longer in that table.
    /// </summary>
    public int MyRankCategoryID = 1;

    /// <summary>
    /// Preferences are keyed by the login ID plus a suffix, so each account keeps its own settings.
    /// Only this method subscribes the toggles and registers the buttons and the back event.
    /// </summary>
    public void Init(LobbySearchRoomController controller, SearchRoomFunction function)
    {
        //イベントとマルチをもってくる
        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsEvent"))
        {
            // A saved 1 means on and any other value means off, and a missing key defaults to on.
            // The animator flag is set together with isOn so the visual state matches.
            if (PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsEvent") == 1)
            {
                EventToggle.isOn = true;
                EventToggleAnim.SetBool("IsOnFlag", true);
            }
            else
            {
                EventToggle.isOn = false;
                EventToggleAnim.SetBool("IsOnFlag", false);
            }
        }
        else
        {
            EventToggle.isOn = true;
            EventToggleAnim.SetBool("IsOnFlag", true);
        }

        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsMulti"))
        {
            if (PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsMulti") == 1)
            {
                MultiToggle.isOn = true;
                MultiToggleAnim.SetBool("IsOnFlag", true);
            }
            else
            {
                MultiToggle.isOn = false;
                MultiToggleAnim.SetBool("IsOnFlag", false);
            }
        }
        else
        {
            MultiToggle.isOn = true;
            MultiToggleAnim.SetBool("IsOnFlag", true);
        }

        if (PlayerPrefs.HasKey(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionClassID"))
        {
            // A saved category that is no longer in MultiFilterMasterData falls back to category
            // 1, as does a missing key. The min and max labels are filled from the chosen entry.
            if (CacheManager.MultiFilterMasterData.ContainsKey(PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionClassID").ToString()))
            {
                MyRankCategoryID = PlayerPrefs.GetInt(Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionClassID");
                MinClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].min.ToString();
                MaxClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].max.ToString();
            }
            else
            {
                MyRankCategoryID = 1;
                MinClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].min.ToString();
                MaxClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].max.ToString();
            }

            
        }
        else
        {
            MyRankCategoryID = 1;
            MinClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].min.ToString();
            MaxClassText.text = CacheManager.MultiFilterMasterData[MyRankCategoryID.ToString()].max.ToString();
        }

        // Plays the switch sound and updates the animator on user changes. The first value skipped
        // here is the one that marks the toggle as initialised.
        MultiToggle.OnValueChangedAsObservable().Subscribe(_ =>
        {
            if (!isMultiToggleInit)
            {
                isMultiToggleInit = true;
                return;
            }

            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE",
                                                         CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);

            MultiToggleAnim.SetBool("IsOnFlag", MultiToggle.isOn);

        }).AddTo(this);

        EventToggle.OnValueChangedAsObservable().Subscribe(_ =>
        {
            if (!isEventToggleInit)
            {
                isEventToggleInit = true;
                return;
            }
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE",
                                                         CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);

            EventToggleAnim.SetBool("IsOnFlag", EventToggle.isOn);

        }).AddTo(this);

        // Saves the current toggles and category under the login-keyed names, then starts the list
        // refresh. The back button stays disabled until the close animation finishes.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, SearchBtn, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            if (EventToggle.isOn)
            {
                PlayerPrefs.SetInt((Singleton<GameDataManager>.Instance.GetLoginId() +"SearchRoomOptionIsEvent"), 1);
            }
            else
            {
                PlayerPrefs.SetInt((Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsEvent"), 0);
            }
            if (MultiToggle.isOn)
            {
                PlayerPrefs.SetInt((Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsMulti"), 1);
            }
            else
            {
                PlayerPrefs.SetInt((Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionIsMulti"), 0);
            }

            PlayerPrefs.SetInt((Singleton<GameDataManager>.Instance.GetLoginId() + "SearchRoomOptionClassID"), MyRankCategoryID);
            
      
            //ロビーのSearchRoomのとこをこれにして色々セットして接続
            function.Init();
            controller.IsUpdateList = true;
            controller.isPassward = false;
            controller.ConnectPhoton("", null, "", true, true);

            // The popup is destroyed only after PopupFlag turns false in the close animator. This
            // popup's back event is removed and isDown is cleared at that point.
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });
        }); 

        // Opens the class list popup under the UI canvas with position, scale and size delta
        // reset. It hands over the min and max labels and NowRankCategorySet as the selection
        // callback. isDown is cleared immediately, whereas Search and Cancel clear it after their
        // close animation.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, ClassBtn, () =>
        {
            var popup = Instantiate(ClassListPopup);
            var popupTransform = popup.GetComponent<RectTransform>();
            popupTransform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
            popupTransform.localPosition = Vector3.zero;
            popupTransform.localScale = Vector3.one;
            popupTransform.sizeDelta = Vector2.zero;

            LobbyMRClassListController listController = popup.GetComponent<LobbyMRClassListController>();
            listController.SearchRoomOptionInit(MinClassText, MaxClassText, NowRankCategorySet);
            Singleton<LobbyButtonManager>.Instance.isDown = false;
        });

        // Closes without writing anything to PlayerPrefs, so the saved settings stay as they were.
        Singleton<LobbyButtonManager>.Instance.SetButton(this, CancelBtn, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Singleton<LobbyButtonManager>.Instance.isDown = false;
            });
        });

        // Back-button path that closes like Cancel but does not call DeleteLastEvent or clear
        // isDown.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });

        //常にSearchRoomOptionのイベント押せるようにするため
        this.UpdateAsObservable().Subscribe(_ =>
        {
            // Checked every frame, so Search is disabled whenever both toggles are off.
            if (!MultiToggle.isOn && !EventToggle.isOn)
            {
                SearchBtn.interactable = false;
            }
            else
            {
                SearchBtn.interactable = true;
            }
        }).AddTo(this);
    }

    /// <summary>
    /// Receives the category picked in the class list popup; it is written to PlayerPrefs only when
    /// Search is pressed.
    /// </summary>
    void NowRankCategorySet(int id)
    {
        MyRankCategoryID = id;
    }

}
