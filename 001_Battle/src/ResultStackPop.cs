using UnityEngine;
using UnityEngine.UI;

public class ResultStackPop : MonoBehaviour
{
    public GameObject StackImgBase;
    public GameObject StackIconPre;
    public Text NameText;
    public Text StackText;
    public GameObject StackIconObj;

    public void SetText(string name, string value, GameObject Image)
    {
        // Old icons are cleared first so repeated calls show only one icon.
        if (StackImgBase.transform.childCount != 0)
        {
            foreach (Transform n in StackImgBase.transform)
            {
                Destroy(n.gameObject);
            }
        }
        NameText.text = name;
        StackText.text = "+" + value;
        StackIconObj = GameObject.Instantiate(Image) as GameObject;
        StackIconObj.transform.SetParent(StackImgBase.transform);
        // The icon sits at the base's own origin, so it moves with wherever the base sits in
        // its parent.
        StackIconObj.transform.localPosition = new Vector3(0f,0f,0f);
        StackIconObj.transform.localScale = new Vector3(1.5f,1.5f,1f);
    }
}
