/*
 * Collects group search filters in a popup: an approval setting and an atmosphere level picked
 * from drum-roll prefabs, plus a three-digit member count. Init sets the count to 001 and
 * subscribes every button, and each handler is gated by GameUIManager.IsButtonPushOk. The search,
 * close and back buttons all play the popup's close animation and then destroy it. Search results
 * reach the caller only through makeListAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class DetailSerchPopup : MonoBehaviourCustom
{
    //承認設定
    [SerializeField]
    private Text approvalText = null;
    [SerializeField]
    private Button approvalButton = null;
    //参加型ドラムロール
    [SerializeField]
    private GameObject approvalDramroll = null;
    /// <summary>
    /// Approval filter sent to the search: -1 for picker index 0 (either), 1 for index 1, and 0 for
    /// index 2.
    /// </summary>
    private int approve;

    //気氛設定
    [SerializeField]
    private Text statusText = null;
    [SerializeField]
    private Button statusButton = null;
    private string[] statusStr = new string[] {
        "なんでも", "まったり", "ゆったり", "にぎやか", "活発", "超活発"
    };
    //気氛ドラムロール
    [SerializeField]
    private GameObject statusDramroll = null;
    /// <summary>
    /// Atmosphere filter: the picker index from 1 to 5, or -1 when index 0, no preference, is
    /// chosen.
    /// </summary>
    private int power;

    private string[] approvalStr = new string[] {
        "どちらも", "あり", "なし"
    };

    //人数
    [SerializeField]
    private Button hundredPlusButton = null;
    [SerializeField]
    private Button tenPlusButton =  null;
    [SerializeField]
    private Button onePlusButton =  null;
    [SerializeField]
    private Button hundredMinusButton = null;
    [SerializeField]
    private Button tenMinusButton = null;
    [SerializeField]
    private Button oneMinusButton = null;
    [SerializeField]
    private Text hundredText = null;
    [SerializeField]
    private Text tenText = null;
    [SerializeField]
    private Text oneText = null;
    /// <summary>
    /// The three digits of the member count, each kept in 0 to 9. Whenever hundreds and tens are
    /// both 0, the ones digit is held at 1 or more, so the count runs from 1 to 999.
    /// </summary>
    private int hundredNum;
    private int tenNum;
    private int oneNum;

    [SerializeField]
    private Button serchButton = null;
    [SerializeField]
    private Button closeButton = null;

    [SerializeField]
    private Animator anim = null;

    /// <summary>
    /// Starts the count at 001 before any button can change it.
    /// </summary>
    public void Init(System.Action<object[]> makeListAction) {
        hundredNum = 0;
        tenNum = 0;
        oneNum = 1;
        hundredText.text = hundredNum.ToString();
        tenText.text = tenNum.ToString();
        oneText.text = oneNum.ToString();
        CtrlButton(makeListAction);

        CtrlApproval();
        CtrlStatus();
        CtrlNumberOfParticipants();
    }

    private void CtrlApproval() {
        // Both filters start at -1, meaning no filter, until a picker reports a choice.
        approve = -1;
        approvalButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // Each click instantiates a fresh picker on the canvas. Its callback writes the
                // label and maps the index to approve.
                GameObject apro = (GameObject)Instantiate(approvalDramroll);
                apro.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(apro, Vector3.one);
                ApprovalLimitDramRoll drpop = apro.GetComponent<ApprovalLimitDramRoll>();
                drpop.Init((index) => {
                    approvalText.text = approvalStr[index];

                    if (index == 0) {
                        approve = -1;
                    }
                    if(index == 1) {
                        approve = 1;
                    }
                    if(index == 2) {
                        approve = 0;
                    }
                });
            }).AddTo(this);
    }
    private void CtrlStatus() {
        power = -1;
        statusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                GameObject apro = (GameObject)Instantiate(statusDramroll);
                apro.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(apro, Vector3.one);
                GroupStatusDramRoll drpop = apro.GetComponent<GroupStatusDramRoll>();
                drpop.Init((index) => {
                    statusText.text = statusStr[index];
                    power = index;
                    if(power == 0) {
                        //指定無し
                        power = -1;
                    }
                });
            }).AddTo(this);
    }

    private void CtrlNumberOfParticipants() {
        hundredPlusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // Digits wrap, so 9 plus one becomes 0. If that leaves hundreds and tens both 0,
                // the ones digit is raised to at least 1 and redrawn, so 900 plus a hundred
                // becomes 001.
                hundredNum = (hundredNum + 1) % 10;
                if(tenNum == 0 && hundredNum == 0) {
                    if(oneNum < 1) {
                        oneNum = 1;
                    }
                    oneText.text = oneNum.ToString();
                }
                hundredText.text = hundredNum.ToString();

            }).AddTo(this);
        tenPlusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                tenNum = (tenNum + 1) % 10;
                if (tenNum == 0 && hundredNum == 0) {
                    if (oneNum < 1) {
                        oneNum = 1;
                    }
                    oneText.text = oneNum.ToString();
                }
                tenText.text = tenNum.ToString();
            }).AddTo(this);
        onePlusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // While hundreds and tens are both 0, 9 wraps to 0 and is raised to 1, so the ones
                // digit cycles 1 to 9. Otherwise it cycles 0 to 9.
                oneNum = (oneNum + 1) % 10;
                if (tenNum == 0 && hundredNum == 0) {
                    if (oneNum < 1) {
                        oneNum = 1;
                    }
                }
                oneText.text = oneNum.ToString();
            }).AddTo(this);
        hundredMinusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // Going below 0 adds 10, so 0 becomes 9. The lower bound on the ones digit is then
                // reapplied.
                hundredNum = hundredNum - 1;
                if (hundredNum < 0) {
                    hundredNum += 10;
                }
                if (tenNum == 0 && hundredNum == 0) {
                    if (oneNum < 1) {
                        oneNum = 1;
                    }
                    oneText.text = oneNum.ToString();
                }
                hundredText.text = hundredNum.ToString();
            }).AddTo(this);
        tenMinusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                tenNum = tenNum - 1;
                if (tenNum < 0) {
                    tenNum += 10;
                }
                if (tenNum == 0 && hundredNum == 0) {
                    if (oneNum < 1) {
                        oneNum = 1;
                    }
                    oneText.text = oneNum.ToString();
                }
                tenText.text = tenNum.ToString();
            }).AddTo(this);
        oneMinusButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                // While hundreds and tens are both 0, dropping below 1 adds 9, so 1 wraps to 9 and
                // 0 never appears. Otherwise -1 adds 10 and becomes 9.
                oneNum = oneNum - 1;
                if (tenNum == 0 && hundredNum == 0) {
                    if (oneNum < 1) {
                        oneNum += 9;
                    }
                } else if (oneNum < 0) {
                    oneNum += 10;
                }
                oneText.text = oneNum.ToString();
            }).AddTo(this);
    }

    private void CtrlButton(System.Action<object[]> makeListAction) {
        serchButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                //検索
                int num = hundredNum * 100 + tenNum * 10 + oneNum;
                // The popup starts closing as soon as the request is made, without waiting for the
                // result. makeListAction receives the callback's arguments unchanged.
                Singleton<GameChatManager>.Instance.ctrlGroup.GetDetailSerchGroup(approve, power, num, (args) => {
                    makeListAction(args);
                });
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(this.gameObject); });
            }).AddTo(this);

        closeButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ => {
                //キャンセル
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(this.gameObject); });
            }).AddTo(this);
        // The back button closes the popup the same way the close button does, without searching.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => { Destroy(this.gameObject); });
        });
    }
}
