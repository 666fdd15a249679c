/*
 * Shows the daily mission list popup. It gathers the special daily mission and the regular daily
 * missions from GameDataManager, sorts them into display groups and builds one row per mission
 * under rewardContent. Init wires the close button and the back button to the same close path,
 * records the special mission's end time and starts the first build with the back button disabled.
 * Each row's callback and the expiry check in Update rebuild the whole list through
 * SetRewardCoroutine, which first destroys the previous rows. Once the end time passes, Update
 * reconnects through MypageManager before refreshing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using System.Collections.Generic;

public class LoginDailyMissionController : MonoBehaviourCustom
{   
    private bool isSetUpEnd;
    public GameObject rewardContent;
    public Button closeButton;
    public Animator anim;
    private bool isSetRewarded;
    private Dictionary<long, GameObject> baseObjDic = new Dictionary<long, GameObject>();
    private List<MissionUIData> rewardDataList = new List<MissionUIData>();

    public void Init(Action endAction)
    {
        // Clicks are ignored during a scene change, with two or more touches, or while Escape is
        // held. Closing plays the delete animation, then calls endAction and destroys this object.
        this.closeButton.OnClickAsObservable().Where((Unit _) => !Singleton<GameSceneManager>.Instance.isChanging && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate(Unit _)
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(this.anim, delegate()
            {
                endAction();
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }).AddTo(this);
        Singleton<BackButtonManager>.Instance.SetEvent(this, delegate()
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(this.anim, delegate()
            {
                endAction();
                UnityEngine.Object.Destroy(base.gameObject);
            });
        }, null);
        this.SetEndTime();
        base.StartCoroutine(this.SetupCoroutine());
    }

    private IEnumerator SetupCoroutine()
    {
        // The back button stays disabled until the first build finishes, so it cannot close the
        // popup partway through.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        yield return new WaitForSeconds(0.2f);
        yield return base.StartCoroutine(this.SetRewardCoroutine());
        this.isSetUpEnd = true;
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }

    private void CheckIconImage(MissionUIData data)
    {
        // Throws KeyNotFoundException if no row was recorded for data.id.
        this.baseObjDic[(long)data.id].GetComponent<MissionBaseUIController>().SetIcon(data);
    }

    private void SetMissionList()
    {
        base.StartCoroutine(this.SetRewardCoroutine());
    }

    /// <summary>
    /// Rebuilds from scratch: old rows are destroyed and both collections cleared before the data
    /// is read again. Rows are spread over frames, with a yield after rows at i = 0, 5, 10 and so
    /// on. It stops early once rewardContent has been destroyed. At the end it clears isOverTime so
    /// Update can detect the next expiry.
    /// </summary>
    public IEnumerator SetRewardCoroutine()
    {
        this.isSetRewarded = false;
        foreach (GameObject o in this.baseObjDic.Values)
        {
            UnityEngine.Object.Destroy(o);
        }
        this.baseObjDic.Clear();
        this.rewardDataList.Clear();
        if (Singleton<GameDataManager>.Instance.missionData.DailySpData != null)
        {
            this.rewardDataList.Add(this.GetMissionInstanceData(Singleton<GameDataManager>.Instance.missionData.DailySpData));
        }
        Dictionary<string, MissionData> dailyDic = Singleton<GameDataManager>.Instance.missionData.DailyData;
        foreach (MissionData data in dailyDic.Values)
        {
            this.rewardDataList.Add(this.GetMissionInstanceData(data));
        }
        List<MissionUIData> drawList = this.SortList(this.rewardDataList);
        List<MissionUIData> allList = drawList;
        List<MissionUIData> resList = allList;
        for (int i = 0; i < resList.Count; i++)
        {
            if (this.rewardContent == null)
            {
                yield break;
            }
            GameObject obj = UnityEngine.Object.Instantiate<GameObject>(SingletonMonoBehaviour<MypageObject>.Instance.MissionBasePopup);
            obj.name = this.baseObjDic.Count.ToString();
            obj.transform.SetParent(this.rewardContent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            // Only the first row for each id is recorded; the name uses the count before adding,
            // so distinct ids give names 0, 1, 2 and so on.
            if (!this.baseObjDic.ContainsKey((long)resList[i].id))
            {
                this.baseObjDic.Add((long)resList[i].id, obj);
            }
            LoginMissionBaseUIController ctrlBase = obj.GetComponent<LoginMissionBaseUIController>();
            // The row callback rebuilds the entire list rather than updating one row.
            ctrlBase.Setup(resList[i], delegate()
            {
                this.SetMissionList();
            }, false);
            if (i % 5 == 0)
            {
                yield return 0;
            }
        }
        yield return 0;
        this.isSetRewarded = true;
        this.isOverTime = false;
    }

    /// <summary>
    /// Drops null entries (missions with negative status) and id 0, then orders by id. A stable
    /// descending sort on a progress key follows, so ties keep id order. The key is num itself when
    /// maxNum is empty or "0" or for the three listed achievement types; otherwise it is -1 for
    /// status 2 and num / maxNum for the rest, e.g. 3 of 5 gives 0.6. Convert.ToSingle throws
    /// FormatException on non-numeric text.
    /// </summary>
    private List<MissionUIData> SortList(List<MissionUIData> list)
    {
        List<MissionUIData> byId = (from d in list
                                     where d != null && d.id != 0
                                     orderby d.id
                                     select d).ToList<MissionUIData>();
        List<MissionUIData> byProgress = byId.OrderByDescending(delegate (MissionUIData d)
        {
            if (!string.IsNullOrEmpty(d.maxNum))
            {
                return d.maxNum == "0" || d.AchievementType == (int)ACHIEVEMENT_TYPE.TWITTER || d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL2BTN || d.AchievementType == (int)ACHIEVEMENT_TYPE.TUTORIAL ? Convert.ToSingle(d.num) : (d.status != 2 ? ((d.maxNum != "0") ? (Convert.ToSingle(d.num) / Convert.ToSingle(d.maxNum)) : 1f) : -1f);
            }
            return Convert.ToSingle(d.num);
        }).ToList<MissionUIData>();
        List<MissionUIData> achievedList = new List<MissionUIData>();
        List<MissionUIData> notPerformedList = new List<MissionUIData>();
        List<MissionUIData> performedList = new List<MissionUIData>();
        List<MissionUIData> minusOrderList = new List<MissionUIData>();
        List<MissionUIData> rewardedList = new List<MissionUIData>();
        // Each mission goes into the first group it matches: status 1, status 2, displayOrder -1,
        // non-zero num, the one named achievement type, else not performed. Each group keeps the
        // byProgress order.
        foreach (MissionUIData data in byProgress)
        {
            if (data.status == 1)
            {
                rewardedList.Add(data);
            }
            else if (data.status == 2)
            {
                achievedList.Add(data);
            }
            else if (data.displayOrder == -1)
            {
                minusOrderList.Add(data);
            }
            else if (!string.IsNullOrEmpty(data.num) && !(data.num == "0"))
            {
                performedList.Add(data);
            }
            else if (data.AchievementType == (int)ACHIEVEMENT_TYPE.SUZUKI_TALK)
            {
                performedList.Add(data);
            }
            else
            {
                notPerformedList.Add(data);
            }
        }
        List<MissionUIData> performedListDefaultOrder = new List<MissionUIData>();
        List<MissionUIData> performedListCustomOrder = new List<MissionUIData>();
        foreach (MissionUIData data in performedList)
        {
            if (data.displayOrder == 0)
            {
                performedListDefaultOrder.Add(data);
            }
            else
            {
                performedListCustomOrder.Add(data);
            }
        }
        List<MissionUIData> notPerformedListDefaultOrder = new List<MissionUIData>();
        List<MissionUIData> notPerformedListCustomOrder = new List<MissionUIData>();
        foreach (MissionUIData data in notPerformedList)
        {
            if (data.displayOrder == 0)
            {
                notPerformedListDefaultOrder.Add(data);
            }
            else
            {
                notPerformedListCustomOrder.Add(data);
            }
        }
        // Final order: status 1, displayOrder -1, performed with a custom order, performed with
        // displayOrder 0, not performed custom, not performed default, and status 2 last.
        List<MissionUIData> sortedList = new List<MissionUIData>();
        int n;
        for (n = 0; n < rewardedList.Count; n++)
        {
            sortedList.Add(rewardedList[n]);
        }
        for (n = 0; n < minusOrderList.Count; n++)
        {
            sortedList.Add(minusOrderList[n]);
        }
        for (n = 0; n < performedListCustomOrder.Count; n++)
        {
            sortedList.Add(performedListCustomOrder[n]);
        }
        for (n = 0; n < performedListDefaultOrder.Count; n++)
        {
            sortedList.Add(performedListDefaultOrder[n]);
        }
        for (n = 0; n < notPerformedListCustomOrder.Count; n++)
        {
            sortedList.Add(notPerformedListCustomOrder[n]);
        }
        for (n = 0; n < notPerformedListDefaultOrder.Count; n++)
        {
            sortedList.Add(notPerformedListDefaultOrder[n]);
        }
        for (n = 0; n < achievedList.Count; n++)
        {
            sortedList.Add(achievedList[n]);
        }
        return sortedList;
    }

    /// <summary>
    /// A negative status yields null, which SortList filters out. num and maxNum become strings,
    /// which SortList compares with "0" and parses back to numbers.
    /// </summary>
    private MissionUIData GetMissionInstanceData(MissionData data)
    {
        return data.status < 0 ? null : new MissionUIData
        {
            id = data.id,
            MissionType = data.type,
            missionName = data.missionName,
            missionDescription = data.missionComment,
            dairyRate = data.dairyRate,
            status = data.status,
            AchievementType = data.AchievementType,
            num = data.num.ToString(),
            maxNum = data.maxNum.ToString()
        };
    }

    /// <summary>
    /// The end time is tracked only when a special daily mission exists; otherwise Update returns
    /// at once.
    /// </summary>
    public void SetEndTime()
    {
        this.isTimeSetEnd = false;
        if (Singleton<GameDataManager>.Instance.missionData.DailySpData != null)
        {
            this.endTime = DateTimeConvert.FromString(Singleton<GameDataManager>.Instance.missionData.DailySpData.endTime);
            this.isTimeSetEnd = true;
        }
    }

    private DateTime endTime;

    private bool isTimeSetEnd;

    /// <summary>
    /// Set once the end time passes so Update starts only one reconnect; SetRewardCoroutine clears
    /// it when a rebuild completes.
    /// </summary>
    private bool isOverTime;

    /// <summary>
    /// Each frame compares endTime with GameDataManager's current time. After expiry it asks
    /// MypageManager to reconnect, and the callback rereads the end time and rebuilds the list.
    /// </summary>
    private void Update()
    {
        if (!this.isTimeSetEnd || this.isOverTime)
        {
            return;
        }
        TimeSpan timeSpan = this.endTime.Subtract(Singleton<GameDataManager>.Instance.GetCurrentDateTime());
        if (timeSpan.TotalSeconds < 0.0)
        {
            MypageManager mypageManager = SingletonMonoBehaviour<MypageObject>.Instance.gameObject.GetComponent<MypageManager>();
            mypageManager.StartConnect(delegate
            {
                this.SetEndTime();
                this.SetMissionList();
            }, false);
            this.isOverTime = true;
        }
    }
}
