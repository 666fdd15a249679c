using UnityEngine;
using System.Collections;
using UniRx;
using System;

public class YearDramRollController : MonoBehaviourCustom {

    private const int FirstYear = 1900;

    [SerializeField]
    private GameObject parent;
    [SerializeField]
    private GameObject dramRollBase;

    private ScrollDramRollController ctrlYearDramRoll;

    public void Setup(int year, Action<int> setAction)
    {
        ctrlYearDramRoll = gameObject.GetComponent<ScrollDramRollController>();
        ctrlYearDramRoll.Init(20f, 0.175f);
        // One entry per year from FirstYear to this year, named by the year.
        for (int y = FirstYear; y <= DateTime.Now.Year; y++)
        {
            GameObject obj = GameObject.Instantiate(dramRollBase);
            obj.name = y.ToString();
            obj.transform.SetParent(parent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
            ctrlYearDramRoll.ContentsList.Add(obj);

            foreach (var tran in obj.GetComponentsInChildren<Transform>(true))
            {
                if (tran.name == "DramRollValueText")
                {
                    tran.GetComponent<UnityEngine.UI.Text>().text = y.ToString() + "年";
                    break;
                }
            }

            LimitingDistanceClick btn = obj.GetComponent<LimitingDistanceClick>();
            // Presses during multi-touch or while Escape is held are ignored; First().Repeat()
            // subscribes again after each accepted click.
            btn.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Repeat().Subscribe(_ =>
            {
                // Tapping the centred entry commits its year and destroys the picker; tapping any
                // other entry only scrolls it to the centre.
                if (ctrlYearDramRoll.GetNearObject() == obj)
                {
                    // The year is parsed back from the name set above, so the name must stay the
                    // bare number.
                    setAction(Convert.ToInt32(obj.name));
                    Destroy(this.gameObject);
                }
                else
                {
                    ctrlYearDramRoll.MoveTargetObject(obj);
                }
            });
        }

        // The index is clamped, so a year before 1900 or after this year lands on the first or
        // last entry; e.g. 1850 gives index 0.
        StartCoroutine(WaitOneFrame(Mathf.Clamp(year - FirstYear, 0, ctrlYearDramRoll.ContentsList.Count - 1)));
    }

    private IEnumerator WaitOneFrame(int index)
    {
        yield return new WaitForFixedUpdate();

        ctrlYearDramRoll.SetContentPosition(ctrlYearDramRoll.ContentsList[index].GetComponent<RectTransform>().anchoredPosition);
    }
}
