/*
 * Fills up to three Text fields on a popup. Any field left unassigned is skipped, and the effect
 * text defaults to an empty string when the argument is omitted.
 */
using UnityEngine;
using UnityEngine.UI;


public class UpGradePop : MonoBehaviourCustom
{
    public Text Label;
    public Text Name;
    public Text Effect;

    public void SetText(string label, string nama, string effect = "")
    {
        if(Label != null)
        {
            Label.text = label;
        }
        if (Name != null)
        {
            Name.text = nama;
        }
        if (Effect != null)
        {
            Effect.text = effect;
        }
    }
}
