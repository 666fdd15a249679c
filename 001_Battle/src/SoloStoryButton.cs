/*
 * One row of the story list: init fills it from the current facility's story master, EventInit
 * fills it from the event master, and Start hands the click handler, id and row to the shared
 * control button.
 */
using UnityEngine;
using UnityEngine.UI;
using Solo;

public class SoloStoryButton : MonoBehaviourCustom {

    public int id;
    public Text NameText;
    public Text RateNumText;
    public GameObject StoryObject;
    public GameObject FreeObject;

    public GameObject Complete;
    public GameObject Clear;
    public GameObject New;

    public GameObject RareMonsterInfo;

    /// <summary>
    /// Click handler passed to the control button in Start and switched off when the row is
    /// disabled.
    /// </summary>
    public LimitingDistanceClick ldc;

    // Use this for initialization
    void Start ()
    {
        // Start runs after init, which the story list calls right after Instantiate, so id is
        // already set here.
        Singleton<SoloData>.Instance.ctrlButton.CtrlStoryButton(ldc, id, this);
    }

    public void init(int ID)
    {
        id = ID;

        if (CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()][id.ToString()].type == 1)
        {
            StoryObject.SetActive(true);
            FreeObject.SetActive(false);
        }
        else
        {
            StoryObject.SetActive(false);
            FreeObject.SetActive(true);
        }
        NameText.text = CacheManager.StoryMasterData[Singleton<SoloData>.Instance.CurrentFacilityId.ToString()][id.ToString()].name;


		if(Singleton<SoloManager>.Instance.IsTutorial())
		{
			// In the tutorial only story 1 stays usable and gets a pointer cursor to its right;
			// every other row is greyed out.
			if(id == 1)
			{
                GameObject go = Singleton<SoloInstance>.Instance.InstanceTutorialCursol(2);
                go.transform.SetParent(this.transform);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.localPosition = new Vector3(300, 0, 0);
                rt.localEulerAngles = new Vector3(0, 0, 270);
                rt.localScale = Vector3.one;
			}
			else
			{
				DisableStoryButton(this.gameObject);
			}
		}
    }

    public void EventInit(int ID)
    {
        id = ID;
        StoryObject.SetActive(true);
        FreeObject.SetActive(false);
        NameText.text = CacheManager.EventMasterData[id.ToString()].name;
    }

    /// <summary>
    /// Greys every child, inactive ones included, to opaque mid grey, except an Image on an object
    /// named StoryName. Because of the else-if chain, a child's LimitingDistanceClick is switched
    /// off only when that child has neither an Image nor a Text.
    /// </summary>
    void DisableStoryButton(GameObject obj)
    {
        ldc.Interactible = false;
        Transform[] objArray = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform data in objArray)
        {
            if (data.GetComponent<Image>() != null)
            {
            	if(data.name == "StoryName") continue;
                data.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else if (data.GetComponent<Text>() != null)
            {
                data.GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f);
            }
            else if(data.GetComponent<LimitingDistanceClick>() != null)
            {
                data.GetComponent<LimitingDistanceClick>().Interactible = false;
            }
        }
    }
}
