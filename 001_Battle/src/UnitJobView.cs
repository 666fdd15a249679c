/*
 * Shows a unit's job category name, job name and up to three job icons, all taken from master data
 * by the unit's job id. Active shows or hides those icons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitJobView : MonoBehaviourCustom
{
    public Text ClassText;
    public Text JobText;
    public UIAssetLoadController JobIconImage;
    public UIAssetLoadController JobBigIconImage;
    public UIAssetLoadController JobTextImage;

    // Use this for initialization
    void Start()
    {
    }

    public void Set(UserUnitData data)
    {


        if (ClassText != null)
        {
            // The category name is found in two steps: job id to job record, then its
            // job_category_id to the category record.
            ClassText.text = CacheManager.JobCategoryMasterData[CacheManager.JobMasterData[data.unitDM.job_id.ToString()].job_category_id.ToString()].name;
        }
        if (JobText != null)
        {
            JobText.text = CacheManager.JobMasterData[data.unitDM.job_id.ToString()].name;
        }


        // A four-digit id, e.g. job id 7 becomes "0007", which gives
        // "/Image/icon/job_mini/jo0007_mini_tex" for the mini icon.
        string id = UnitStatusView.ConvertID(data.unitDM.job_id);

        if (JobIconImage != null)
        {
            JobIconImage.DestroyAssetLoadParentObj();
            JobIconImage.Load("/Image/icon/job_mini/jo" + id + "_mini_tex");
        }

        if (JobBigIconImage != null)
        {
            JobBigIconImage.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
            JobBigIconImage.DestroyAssetLoadParentObj();
            JobBigIconImage.Load("/Image/icon/job_medium/jo" + id + "_medium_tex");
        }

        if (JobTextImage != null)
        {
            JobTextImage.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
            JobTextImage.DestroyAssetLoadParentObj();
            JobTextImage.Load("/Image/icon/job_logo/jo" + id + "_logo_tex");
        }


    }

    /// <summary>
    /// Only controllers whose GameObject has a RawImage are toggled; one without it keeps its
    /// current state.
    /// </summary>
    public void Active(bool flag)
    {
        if ((JobIconImage != null) && (JobIconImage.gameObject.GetComponent<RawImage>())) 
        { 
            JobIconImage.gameObject.SetActive(flag); 
        }
        if ((JobBigIconImage != null) && (JobBigIconImage.gameObject.GetComponent<RawImage>()))
        {
            JobBigIconImage.gameObject.SetActive(flag);
        }
        if ((JobTextImage != null) && (JobTextImage.gameObject.GetComponent<RawImage>()))
        {
            JobTextImage.gameObject.SetActive(flag);
        }
    }
}
