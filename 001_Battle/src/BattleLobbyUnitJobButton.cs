/*
 * A job filter toggle for the battle lobby unit list. Init takes the ON/OFF colours from
 * Controller, turns the toggle on, paints it and registers a listener. After that, each value
 * change repaints the toggle and reports JobId and the object's name to
 * Controller.SetPriortyJobFlag. Init must run first, because it is what assigns button.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BattleLobbyUnitJobButton:MonoBehaviourCustom
{
    public int JobId;

    public Color ONcolor;
    public Color OFFcolor;
    
    public BattleLobbyUnitSortController Controller;

    protected Toggle button;

    void Start()
    {
    
    }

    public void Init()
    {
        button = GetComponent<Toggle>();

        // The listener is added only after this line, so turning the toggle on here does not
        // notify Controller during Init.
        button.isOn = true;

        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;

        this.On();

        button.onValueChanged.AddListener((bool _v) =>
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

        Controller.SetPriortyJobFlag(JobId,name);
    }

    /// <summary>
    /// Every colour state gets the same colour, so hovering, pressing or disabling the toggle never
    /// changes its look.
    /// </summary>
    void On()
    {
        ColorBlock colors = button.colors;
        colors.normalColor = ONcolor;
        colors.highlightedColor = ONcolor;
        colors.pressedColor = ONcolor;
        colors.disabledColor = ONcolor;
        button.colors = colors;
    }

    void Off()
    {
        ColorBlock colors = button.colors;
        colors.normalColor = OFFcolor;
        colors.highlightedColor = OFFcolor;
        colors.pressedColor = OFFcolor;
        colors.disabledColor = OFFcolor;
        button.colors = colors;
    }

}
