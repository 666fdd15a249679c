/*
 * Shows a new take-over ID and password fetched from the server once OK is pressed, or destroys
 * its own object on Cancel. Init wires the two buttons so that only the first click on either one
 * acts: each stream takes one click and stops when the other button is clicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

public class MakePassManager : MonoBehaviourCustom
{
    const string baseUrl = "api/user/makepass";

    /// <summary>
    /// ID欄
    /// </summary>
    public Text IdText;

    /// <summary>
    /// パスワード欄
    /// </summary>
    public Text PassText;
    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public Button CancelBtn;
    /// <summary>
    /// はいボタン
    /// </summary>
    public Button OKBtn;

    /// <summary>
    /// Holds both button subscriptions; Cancel and MakePass dispose it so that no further clicks
    /// are handled.
    /// </summary>
    private CompositeDisposable eventResource = new CompositeDisposable();

    private GameManager GM
    {
        get;
        set;
    }

    void Awake()
    {
        GM = GMSingleton<GameManager>.Instance;
        Init();
    }
    public void Init()
    {
        CancelBtn.OnClickAsObservable().First().TakeUntil(OKBtn.OnClickAsObservable()).Subscribe(e =>
        {
            Cancel();
        }).AddTo(eventResource);
        OKBtn.OnClickAsObservable().First().TakeUntil(CancelBtn.OnClickAsObservable()).SelectMany(MakePass).Subscribe().AddTo(eventResource);

    }

    void Cancel()
    {
        eventResource.Dispose();
        MonoBehaviourCustom.Destroy(gameObject);
    }

    IEnumerator MakePass()
    {
        eventResource.Dispose();
        // Waits each frame until the request completes, then fills the two text fields from the
        // response data.
        using (var nr = GM.Network.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl, null, true, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // ToString gives the plain value, so a string value is shown without quotes.
            IdText.text = nr.JsonData["data"]["take_over_id"].ToString();
            PassText.text = nr.JsonData["data"]["password"].ToString();
        }
    }
}
