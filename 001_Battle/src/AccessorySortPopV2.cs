/*
 * Runs the filter popup for the accessory list, where job, class and category toggles decide what
 * a sort keeps. Awake restores the toggles from saved comma strings, or turns all of them on when
 * nothing is saved, loads the job icons and wires the buttons. The Sort button closes the popup.
 * In the close callback it copies the toggles into the request's dictionaries, saves them, sorts
 * with the saved default type and hands the response to the request's callback. Cancel and the
 * back button close the popup without sorting. Set must supply a request before Sort is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class AccessorySortPopV2 : MonoBehaviourCustom
{
    /// <summary>
    /// リクエスト
    /// </summary>
    public class Request
    {
        /// <summary>
        /// The two dictionaries belong to the caller and executeSort updates them in place, so the
        /// caller also sees the new toggle states.
        /// </summary>
        public List<UserAccessoryData> userAccessory;
        public Dictionary<AccessoryJob, bool> JobCategory;
        public Dictionary<AccessoryCategory, bool> Category;
        public UnityEngine.Events.UnityAction<Response> sortCallback;

        public Request(
            List<UserAccessoryData> userAccessory,
            Dictionary<AccessoryJob, bool> jobCategory,
            Dictionary<AccessoryCategory, bool> category,
            UnityEngine.Events.UnityAction<Response> sortCallback)
        {
            this.userAccessory = userAccessory;
            JobCategory = jobCategory;
            Category = category;

            this.sortCallback = sortCallback;
        }
    }

    /// <summary>
    /// レスポンス
    /// </summary>
    public class Response
    {
        public List<AccessorySortV2.Result> result;
        public Request request;

        public Response(Request request)
        {
            // Holds one result per user accessory, in the same order; executeSort replaces this
            // list with the sorted one.
            result = new List<AccessorySortV2.Result>();
            this.request = request;

            // リザルトの用意
            foreach (var item in request.userAccessory)
            {
                result.Add(new AccessorySortV2.Result(item));
            }
        }
    }

    private Request request;

    public OnEventWaitAnimator closeAnim;
    public List<JobObject> ClassObjects;
    public List<JobObject> JobObjects;
    public List<CategoryObject> CategoryObjects;
    public Button SortButton;
    public Button CancelButton;

    [Serializable]
    public class JobObject
    {
        public AccessoryJob JobType;
        public Toggle Toggle;

        public bool isOn
        {
            get
            {
                // A slot without a Toggle counts as off, so executeSort saves false for it.
                if (Toggle != null)
                    return Toggle.isOn;
                else
                    return false;
            }
        }
    }

    [Serializable]
    public class CategoryObject
    {
        public AccessoryCategory AcceCategory;
        public Toggle Toggle;

        public bool isOn
        {
            get
            {
                if (Toggle != null)
                    return Toggle.isOn;
                else return false;
            }
        }
    }

    public void Set(Request request)
    {
        this.request = request;
    }

    void Awake()
    {
        string jobSortSave = AccessorySortV2.LoadJobSort();
        // An empty saved string means no filter was ever saved, so every toggle starts on.
        if(jobSortSave == string.Empty)
        { 
            //初めて開くとき
            //クラスはすべてオンにする
            foreach (var classes in ClassObjects)
            {
                classes.Toggle.isOn = true;
            }
            //職業はすべてオンにする
            foreach (var job in JobObjects)
            {
                // The loader component is added on first use and reused after that; only job
                // toggles load icons here, class toggles do not.
                var jobLoader = job.Toggle.gameObject.GetComponent<UIAssetLoadController>();
                if (jobLoader == null)
                {
                    jobLoader = job.Toggle.gameObject.AddComponent<UIAssetLoadController>();
                }
                jobLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
                // 画像Load
                var path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)AccessorySortV2.GetJob(job.JobType));
                // The icon number is the GetJob value padded to four digits, so 7 gives
                // jo0007_mini_tex.
                jobLoader.Load(path, false, true);

                job.Toggle.isOn = true;
            }
        }
        else
        {
            // ,区切りの文字列を分解する
            string[] jobSort = jobSortSave.Split(',');
            List<bool> jobToggles = new List<bool>();

            foreach (string sort in jobSort)
            {
                // The saved string is a comma list of booleans indexed by the AccessoryJob value,
                // such as "True,False,True". A malformed entry throws here; a value past the end of
                // the list is turned on.
                jobToggles.Add(Convert.ToBoolean(sort));
            }

            foreach (var classes in ClassObjects)
            {
                classes.Toggle.isOn = (int)classes.JobType < jobToggles.Count ? jobToggles[(int)classes.JobType] : true;
            }
            foreach (var job in JobObjects)
            {
                var jobLoader = job.Toggle.gameObject.GetComponent<UIAssetLoadController>();
                if (jobLoader == null)
                {
                    jobLoader = job.Toggle.gameObject.AddComponent<UIAssetLoadController>();
                }
                jobLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
                // 画像Load
                var path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", (int)AccessorySortV2.GetJob(job.JobType));
                jobLoader.Load(path, false, true);

                job.Toggle.isOn = (int)job.JobType < jobToggles.Count ? jobToggles[(int)job.JobType] : true;
            }
        }

        string categorySortSave = AccessorySortV2.LoadAcceCategorySort();
        if (categorySortSave == string.Empty)
        {
            //はじめて開くときは全てオンにする
            foreach (var category in CategoryObjects)
            {
                category.Toggle.isOn = true;
            }
        }
        else
        {
            // ,区切りの文字列を分解する
            string[] categorySort = categorySortSave.Split(',');
            List<bool> categoryToggles = new List<bool>();

            foreach (string sort in categorySort)
            {
                categoryToggles.Add(Convert.ToBoolean(sort));
            }
            foreach (var category in CategoryObjects)
            {
                // Category values start at 1, so category 1 reads entry 0 and category 3 reads
                // entry 2. No default is used here, so the saved string needs an entry for every
                // category shown.
                category.Toggle.isOn = categoryToggles[(int)category.AcceCategory-1];
            }
        }

        // Both subscriptions are made once in Awake: Cancel closes without sorting, and Sort sorts
        // on close.
        CancelButton.OnClickAsObservable().Subscribe(_ =>
        {
            Close();
        });
        SortButton.OnClickAsObservable().Subscribe(_ =>
        {
            SortClose();
        });
    }

    private void OnEnable()
    {
        // The back button closes the popup like Cancel, but it keeps the event system off during
        // the animation and does not call DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(
            this,
            () =>
            {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
                Singleton<BackButtonManager>.Instance.SetEneble(false);
                closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
                    Destroy(gameObject);
                });
            });
    }

    public void SortClose()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            // The sort runs only after the closing animation ends. Until then the event system and
            // the back button stay off, so no other input reaches the closing popup.
            var response = executeSort(request);
            if (request != null)
            { 
                request.sortCallback.Invoke(response);
            }

            // Here DeleteLastEvent runs after the animation, while Close calls it at once.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            Destroy(gameObject);
        });
    }

    public void Close()
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(true);
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            Destroy(gameObject);
        });
        // Unlike SortClose, this runs right away, before the animation's callback.
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
    }

    private Response executeSort(Request request)
    {
        Response response = new Response(request);
        // ユーザーデータの読み込みを行う
        foreach (var item in ClassObjects.Concat(JobObjects))
        {
            // Class and job toggles write into the same dictionary by job type. If a type appears
            // in both lists, the job entry is written last and wins.
            if (request.JobCategory.ContainsKey(item.JobType))
            {
                request.JobCategory[item.JobType] = item.isOn;
            }
            else
            {
                request.JobCategory.Add(item.JobType, item.isOn);
            }
        }

        foreach (var item in CategoryObjects)
        {
            if (request.Category.ContainsKey(item.AcceCategory))
            {
                request.Category[item.AcceCategory] = item.isOn;
            }
            else
            {
                request.Category.Add(item.AcceCategory, item.isOn);
            }
        }
        // The sort type is the saved default and is not chosen in this popup. The toggle states
        // are saved before sorting, so the next popup opens with them. Sort takes the unsorted
        // results by ref, and its return value replaces them.
        AccessorySortType defaultSort = (AccessorySortType)AccessorySortV2.LoadSortDefaultType();

        // ソート情報保存
        AccessorySortV2.SaveJobSort(request.JobCategory);
        AccessorySortV2.SaveAcceCategorySort(request.Category);

        // ソートする
        response.result = AccessorySortV2.Sort((int)defaultSort, request.JobCategory, request.Category, ref response.result);

        return response;
    }
}
