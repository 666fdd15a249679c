/*
 * Keeps one class-level toggle in step with two job toggles, and shows a black panel over each
 * toggle that is off. Start hides any job whose master-data entry has active 0 behind its empty
 * object and forces that job off. Init restores saved states instead. Both then call SetEvent,
 * which makes the class toggle mean "either job on", rebuilds the UniRx subscriptions, and uses
 * changeFlag so that a job switching the class on does not also switch on the other job.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SortToggleController : MonoBehaviourCustom
{
    public Toggle classToggle;
    public GameObject classBlackPanel;
    public Toggle jobToggle1;
    public GameObject jobBlackPanel1;
    public GameObject EmptyObject1;
    public Job Job1;
    public Toggle jobToggle2;
    public GameObject jobBlackPanel2;
    public GameObject EmptyObject2;
    public Job Job2;

    private bool changeFlag;
    private CompositeDisposable eventDisposables = new CompositeDisposable();



    void Start()
    {
        int job1 = (int)Job1;
        int job2 = (int)Job2;
        // A job with no entry in JobMasterData leaves its empty object in whatever state the scene
        // gave it.
        if (CacheManager.JobMasterData.ContainsKey(job1.ToString()))
        {
            EmptyObject1.SetActive(CacheManager.JobMasterData[job1.ToString()].active == 0);
        }
        if (CacheManager.JobMasterData.ContainsKey(job2.ToString()))
        {
            EmptyObject2.SetActive(CacheManager.JobMasterData[job2.ToString()].active == 0);
        }

        if (EmptyObject1.GetActive())
        {
            jobToggle1.isOn = false;
        }
        if (EmptyObject2.GetActive())
        {
            jobToggle2.isOn = false;
        }
        SetEvent();
    }

    public void Init(bool clsasToggleFlag, bool jobToggleFlag1, bool jobToggleFlag2)
    {
        classToggle.isOn = clsasToggleFlag;
        jobToggle1.isOn = jobToggleFlag1;
        jobToggle2.isOn = jobToggleFlag2;
        SetEvent();
    }

    public void SetEvent()
    {
        // Dropping the previous subscriptions first lets both Start and Init call this without
        // handlers piling up.
        eventDisposables.Clear();
        if (jobToggle1.isOn == false && jobToggle2.isOn == false)
        {
            classToggle.isOn = false;
        }
        else
        {
            classToggle.isOn = true;
        }
        classBlackPanel.SetActive(!classToggle.isOn);
        jobBlackPanel1.SetActive(!jobToggle1.isOn);
        jobBlackPanel2.SetActive(!jobToggle2.isOn);
        // UniRx's OnValueChangedAsObservable emits the current value on subscribe. Raising the
        // flag here makes that first emission from an already-on class toggle take the early
        // return, instead of turning both jobs on.
        changeFlag = true;
        classToggle.OnValueChangedAsObservable().Subscribe(a =>
        {
            classBlackPanel.SetActive(!a);
            // Turning the class off switches off each job that is not hidden behind its empty
            // object.
            if (a == false)
            {
                if (!EmptyObject1.GetActive())
                {
                    jobToggle1.isOn = a;
                }
                if (!EmptyObject2.GetActive())
                {
                    jobToggle2.isOn = a;
                }
                changeFlag = false;
                return;
            }
            // A job handler raises this flag just before it turns the class on, and it is consumed
            // here so only that job stays on. With the flag clear, the user switched the class on
            // directly, so every selectable job follows.
            if (changeFlag)
            {
                changeFlag = false;
                return;
            }
            if (!EmptyObject1.GetActive())
            {
                jobToggle1.isOn = a;
            }
            if (!EmptyObject2.GetActive())
            {
                jobToggle2.isOn = a;
            }
        }).AddTo(eventDisposables);

        jobToggle1.OnValueChangedAsObservable().Subscribe(a =>
        {
            jobBlackPanel1.SetActive(!a);
            if (a == false && jobToggle2.isOn == false)
            {
                classToggle.isOn = false;
            }
            else if (a == true && jobToggle2.isOn == true)
            {
                classToggle.isOn = true;
            }
            else if (a == true)
            {
                // Example: both jobs are off and job1 is turned on. The flag is raised and the
                // class turns on; its handler sees the flag and returns, so job2 stays off.
                changeFlag = true;
                classToggle.isOn = true;
            }
        }).AddTo(eventDisposables);

        jobToggle2.OnValueChangedAsObservable().Subscribe(a =>
        {
            jobBlackPanel2.SetActive(!a);
            if (a == false && jobToggle1.isOn == false)
            {
                classToggle.isOn = false;
            }
            else if (a == true && jobToggle1.isOn == true)
            {
                classToggle.isOn = true;
            }
            else if (a == true)
            {
                changeFlag = true;
                classToggle.isOn = true;
            }
        }).AddTo(eventDisposables);
    }
}
