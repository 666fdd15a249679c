/*
 * Wraps an Image so callers can swap its sprite and show or hide the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaBox : MonoBehaviour
{
    public Image image;

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
    }

    public void SetActive(bool isActive)
    {
        this.gameObject.SetActive(isActive);
    }

}
