/*
 * One sort toggle for a UnitSortController. Init must run before On or Off; it copies the
 * controller's colours and calls On on every value change. On paints every state with the ON
 * colour, disables the toggle and passes this button's sort type to the controller, while Off
 * paints the OFF colour and enables it again.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class UnitSortButton : MonoBehaviourCustom {

    public UnitSort.SortType type;
    public UnitSortController Controller;
    public Color ONcolor;
    public Color OFFcolor;
    Toggle button;

    void Start() {

    }

    public void Init() {
        button = GetComponent<Toggle>();
        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;
        button.onValueChanged.AddListener(_ => { On();  });
    }
    public void Off() {
        ColorBlock c = button.colors;
        c.normalColor = OFFcolor;
        c.highlightedColor = OFFcolor;
        c.pressedColor = OFFcolor;
        c.disabledColor = OFFcolor;
        button.colors = c;
        button.interactable = true;
    }

    public void On() {
        ColorBlock c = button.colors;
        c.normalColor = ONcolor;
        c.highlightedColor = ONcolor;
        c.pressedColor = ONcolor;
        c.disabledColor = ONcolor;
        button.colors = c;
        // Disabling the toggle stops the selected sort from being chosen again until Off
        // re-enables it.
        button.interactable = false;
        Controller.SetSortType(type);
    }

    // Update is called once per frame
    void Update() {

    }
}
