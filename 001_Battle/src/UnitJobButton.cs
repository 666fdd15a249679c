/*
 * Colors a job filter toggle and reports each change to the sort controller. Init must run first:
 * it turns the toggle on, copies the controller's colors, and adds the listener only after setting
 * isOn, so the starting state is not reported.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UnitJobButton : MonoBehaviourCustom
{
    public int JobId;
    public Color ONcolor;
    public Color OFFcolor;
    public UnitSortController Controller;

    Toggle button;

    // Use this for initialization
    void Start () {
	}

    public void Init()
    {
        button = GetComponent<Toggle>();
        button.isOn = true;
        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;
        On();
        button.onValueChanged.AddListener((_) =>
        {
            SetButtonColor();
        });
    }

    public void SetButtonColor()
    {
        if (!button.isOn)
        {
            Off();
        }
        else
        {
            On();
        }
        Controller.SetPriortyJobFlag(JobId, name);
    }

    void On()
    {
        // ColorBlock is a struct, so it is copied, edited and assigned back; giving all four
        // states the same color keeps it fixed on hover and press.
        var colors = button.colors;
        colors.normalColor = ONcolor;
        colors.highlightedColor = ONcolor;
        colors.pressedColor = ONcolor;
        colors.disabledColor = ONcolor;
        button.colors = colors;
    }

    void Off()
    {
        var colors = button.colors;
        colors.normalColor = OFFcolor;
        colors.highlightedColor = OFFcolor;
        colors.pressedColor = OFFcolor;
        colors.disabledColor = OFFcolor;
        button.colors = colors;
    }
}
