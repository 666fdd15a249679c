/*
 * Fills one mission row from a MissionUIData. Setup writes the title, reward name and count,
 * progress text and slider, requests the icon and configures the reward button from the mission
 * status. Both Setup overloads run the same steps, and the first also stores the mission UI
 * controller that GetReward later hands to the receive popup. For REWARD status, each allowed
 * click calls the reward API through MypageConnectController and then opens a popup with the
 * returned message. Null data clears the texts instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class TotalMissionBaseUI : MonoBehaviourCustom {
    public Text titleText;
    public Text valueText;
    public Slider valueSlider;
    public Button getRewardButton;
    public Animator rewardButtonAnim;
    public GameObject BlackRewardButton;
    public Text itemName;
    public Text numText;
    public GameObject iconImage;
    public GameObject ComplateObj;
    private MissionUIController ctrlMissionUI;

    /// <summary>
    /// Holds the current reward-click subscription; it is disposed before a new one is made, so a
    /// reused row handles each click once.
    /// </summary>
    System.IDisposable rewardDis;

    public void Init(MissionUIData data)
    {
    }

    string GetNumString ( int num )
    {
        // Counts of 100000 or more show as 99999+, so 123456 gives 99999+ while 99999 prints as
        // is.
        if (num >= 100000 )
        {
            return "99999+";
        }
        else
        {
            return num.ToString();
        }
    }

    public void Setup(MissionUIController ctrlUI, MissionUIData data, bool isNew = false)
    {
        if (null == data)
        {
            // Null data only blanks the texts and slider; the button, icon and complete mark keep
            // their previous state.
            NullSetup();
            return;
        }

        int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);

        // Asset type 10 hides the count text; other types turn it back on for a reused row.
        if (SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data) != (int)ASSET_TYPE.USER_ICON)
        {
            numText.gameObject.SetActive(true);
            numText.text = GetNumString( assetNum );
        }
        else
        {
            numText.gameObject.SetActive(false);
        }

        // Every row starts with the disabled button look, and only REWARD status turns it back on
        // in SetupRewardButton.
        rewardButtonAnim.SetTrigger("Disabled");
        rewardButtonAnim.Play("Disabled");
        getRewardButton.interactable = false;
        // Read when the reward is claimed and passed to the receive popup; the overload without a
        // controller leaves any earlier value.
        ctrlMissionUI = ctrlUI;

        SetupValue(data);
        SetIcon( data );

        // Hidden first so that only ACHIEVEMENT_END rows show it.
        ComplateObj.SetActive(false);
        SetupRewardButton(data);
    }

    public void Setup(MissionUIData data, bool isNew = false){
        if (null == data){
            NullSetup();
            return;
        }

        int assetNum = SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetNum(data);

        if (SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data) != (int)ASSET_TYPE.USER_ICON)
        {
            numText.gameObject.SetActive(true);
            numText.text = GetNumString(assetNum);
        }
        else
        {
            numText.gameObject.SetActive(false);
        }

        rewardButtonAnim.SetTrigger("Disabled");
        rewardButtonAnim.Play("Disabled");
        getRewardButton.interactable = false;
        SetupValue(data);
        SetIcon(data);

        ComplateObj.SetActive(false);
        SetupRewardButton(data);
    }

    /*
     * 初期化
     */
    void NullSetup(){
        titleText.text = string.Empty;
        itemName.text = string.Empty;
        numText.text = "0";
        valueText.text = "0%";
        valueSlider.value = 0f;
    }

    /*
     * アイコン取得
     */
    public void SetIcon( MissionUIData data )
    {
        // Inactive rows request no icon and keep their current texture.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        RawImage rawImg = iconImage.GetComponent<RawImage>();
        // A reused row drops its old texture before the loader is asked for the new one.
        rawImg.texture = null;

        iconImage.GetComponent<AssetIconLoader>().DownLoadRawImage(iconImage.GetComponent<RawImage>(), SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data),  SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data), false);
    }

    /*
     * 値設定
     */
    void SetupValue(MissionUIData data)
    {
        titleText.text = data.missionName;
        itemName.text = AssetString.GetAssetName((ASSET_TYPE)SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetType(data), SingletonMonoBehaviour<MypageData>.Instance.GetMissionAssetID(data), 1, false);
        if (!string.IsNullOrEmpty(data.maxNum) 
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.TWITTER 
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN 
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.TUTORIAL
            && data.AchievementType != (int)ACHIEVEMENT_TYPE.SUZUKI_TALK )
        {
            valueText.gameObject.SetActive(true);
            valueSlider.gameObject.SetActive(true);
            if ( data.maxNum.ToInt32() != 0)
            {
                // For example, num "1" and maxNum "3" give 0.333, shown as 33% with the slider at
                // about a third; a zero target shows 0%.
                float valueFloat = data.num.ToInt32() / (float)data.maxNum.ToInt32();
                valueText.text = Mathf.RoundToInt(valueFloat * 100).ToString() + "%";
                valueSlider.value = valueFloat;
            }
            else
            {
                valueText.text = "0%";
                valueSlider.value = 0f;
            }
        }
        else
        {
            valueText.gameObject.SetActive(false);
            valueSlider.gameObject.SetActive(false);
        }
    }

    /*
     * 報酬を受け取るボタン
     */
    void SetupRewardButton(MissionUIData data)
    {
        // Statuses other than these three keep the disabled button and hidden complete mark set by
        // Setup.
        if (data.status == (int)MISSION_STATUS.NOT_ACHIEVEMENT)
        {
            getRewardButton.interactable = false;
        }
        else if (data.status == (int)MISSION_STATUS.REWARD)
        {
            RewardButton(getRewardButton,data);
        }
        else if (data.status == (int)MISSION_STATUS.ACHIEVEMENT_END)
        {
            ComplateObj.SetActive(true);
        }
    }

    /*
     * 報酬ボタン
     */
    void RewardButton(Button button, MissionUIData data)
    {
        if (rewardDis != null)
        {
            rewardDis.Dispose();
        }
        rewardDis = null;

        if (null == button)
        {
            return;
        }

        rewardButtonAnim.SetTrigger("Normal");
        rewardButtonAnim.Play("Normal");
        getRewardButton.interactable = true;
        button.gameObject.SetActive(true);
        // First().Repeat() takes one allowed click and resubscribes, so every allowed click
        // reaches the handler; AddTo ends the subscription with the row.
        rewardDis = button.onClick.AsObservable().Where( _ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe (_ => {
            // A later Setup with a non-REWARD status does not dispose this subscription but sets
            // interactable to false, and this check then blocks the request.
            if (getRewardButton.interactable == false)
            {
                return;
            }

            GetReward(data);
        }).AddTo(this);
    }

    /*
     * 報酬を受け取る
     */
    void GetReward(MissionUIData data)
    {
        // The loading window stays until GetRewardConnect invokes the callback below.
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        // ご褒美を受け取るAPI
        MypageConnectController connect = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageConnectController>();

        StartCoroutine( connect.GetRewardConnect(data.id, data.MissionType, (bonusFlg, isOver, message) =>
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
            MypagePopupController popup = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypagePopupController>();
            // The popup text is the mission name plus の達成報酬, a line break and the server message.
            string bonusMessage = data.missionName + "の達成報酬\n";
            bonusMessage += message;
            popup.MakeReceiveMissionReward((MISSION_TYPE)data.MissionType, bonusMessage, ctrlMissionUI, data);
        }));
    }
}
