using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// AdventureTextContent.
/// </summary>
public class AdventureTextContent : MonoBehaviourCustom
{
    /// <summary>
    /// Plate, image and text for the clerk character's name.
    /// </summary>
    public GameObject NamePlate;        //  店員キャラ名のプレート.
    public GameObject NameImage;        //  店員キャラ名の画像.
    public Text NameText;               //  店員キャラ名のテキスト.
}
