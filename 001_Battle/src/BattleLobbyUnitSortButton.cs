/*
 * A Toggle acting as one sort-mode button, whose colors and interactable state are driven together
 * with BattleLobbyUnitSortController. Init must run before On or Off because it fetches the Toggle
 * and copies the controller's colors. After Init, any toggle change calls On, which locks the
 * button and tells the controller, and the controller turns the other buttons Off.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class BattleLobbyUnitSortButton : MonoBehaviourCustom
{
    public BattleLobbyUnitSortController.SortType type;
    public BattleLobbyUnitSortController Controller;
    public Color ONcolor;
    public Color OFFcolor;

    Toggle button;

    void Start()
    {
    }
    
    public void Init()
    {
        button = this.GetComponent<Toggle>();
        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;

        button.onValueChanged.AddListener(_ =>
        {
            On();
        });
    }

    public void Off()
    {
        var clr = button.colors;
        clr.normalColor = OFFcolor;
        clr.highlightedColor = OFFcolor;
        clr.pressedColor = OFFcolor;
        clr.disabledColor = OFFcolor;
        button.colors = clr;
        button.interactable = true;
    }

    public void On()
    {
        var clr = button.colors;
        clr.normalColor = ONcolor;
        clr.highlightedColor = ONcolor;
        clr.pressedColor = ONcolor;
        clr.disabledColor = ONcolor;
        button.colors = clr;
        // Non-interactable so the selected mode can't be pressed again until another button's
        // selection calls Off on it.
        button.interactable = false;

        Controller.SetSortType(type);
    }

    void Update()
    {
    }
}
