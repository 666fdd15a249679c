/*
 * Colors a filter Toggle by its on/off state and reports each change to the Controller. Init and
 * InitElement both switch the toggle on, copy the ON and OFF colors from the Controller, paint the
 * button ON, and register a value-change listener. The Init path reports a job flag. The
 * InitElement path reports an element flag and toggles an element black panel. Controller must be
 * assigned before either Init runs, because both read its colors.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;
using UniRx;

/// <summary>
/// ユニットリスト用職業ボタンスクリプト
/// </summary>
public class UnitJobButtonV2 : MonoBehaviourCustom
{

    public int JobId;                       // 職業ID
    public int ElementId;                   // 属性ID
    public Color ONcolor;                   // ON カラー
    public Color OFFcolor;                  // OFF カラー

    public UnitSortControllerV2 Controller;	// ユニットリスト用職業ボタンコントローラ
    public Toggle button;                   //　トグル

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Init()
    {
        button = GetComponent<Toggle>();
        button.isOn = true;
        // The colors come from the shared Controller, so every button painted by that Controller
        // uses the same pair.
        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;
        On();
        // The listener only fires on later value changes, which is why On() is called directly
        // above to paint the starting ON state.
        button.onValueChanged.AddListener((_) =>
        {
            SetButtonColor(); // ボタンの色を変える
        });
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void InitElement()
    {
        button = GetComponent<Toggle>();
        button.isOn = true;
        ONcolor = Controller.ONcolor;
        OFFcolor = Controller.OFFcolor;
        On();
        button.onValueChanged.AddListener((_) =>
        {
            SetButtonColorElement(); // ボタンの色を変える
        });
    }
    /// <summary>
    /// ボタンの色を変える
    /// </summary>
    public void SetButtonColor()
    {
        if (button.isOn == false)
        {
            Off();
        }
        else
        {
            On();
        }
        // The controller receives this GameObject's name along with JobId.
        Controller.SetPriortyJobFlag(JobId, name);
    }

    /// <summary>
    /// ボタンの色を変える
    /// </summary>
    public void SetButtonColorElement()
    {
        if (button.isOn == false)
        {
            Off();
        }
        else
        {
            On();
        }
        // The black panel is requested when the toggle is off, the inverse of isOn.
        Controller.SetElementBlackPanel(!button.isOn, ElementId);
        Controller.SetPriortyElementFlag(ElementId);
    }

    private void On()
    {
        // ColorBlock is a struct, so this edits a copy; without the assignment back to
        // button.colors the new colors would never reach the Toggle.
        ColorBlock block = this.button.colors;
        block.normalColor = ONcolor;
        block.highlightedColor = ONcolor;
        block.pressedColor = ONcolor;
        block.disabledColor = ONcolor;
        this.button.colors = block;
    }

    /// <summary>
    /// Mirrors On(). All four states get one color so the button does not change tint when
    /// highlighted, pressed or disabled.
    /// </summary>
    private void Off()
    {
        ColorBlock block = this.button.colors;
        block.normalColor = OFFcolor;
        block.highlightedColor = OFFcolor;
        block.pressedColor = OFFcolor;
        block.disabledColor = OFFcolor;
        this.button.colors = block;

        
    }

}
