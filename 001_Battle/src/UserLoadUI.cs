/*
 * Shows one player's loading row. UpdateSlider makes the row visible and copies progress, name and
 * colour from the player data. When that player has disconnected, it switches to the disconnect
 * colour and message.
 */
using UnityEngine;
using UnityEngine.UI;
using Battle;

public class UserLoadUI : MonoBehaviour
{
    public Slider Load;
    public Text UserName;
    public Text Parcent;
    public Image SliderImage;
    public Image UserNameImage;
    private Color Max = new Color32(0xFF, 0xFF, 0x00, 0xFF);
    private Color NoMax = new Color32(0xAA, 0xFF, 0x78, 0xFF);
    private Color Disconnect = new Color32(0xF0, 0x00, 0x00, 0xFF);
    
    public void UpdateSlider(LoadingMediumController.BattlePlayerLoad playerData)
    {
        if (!this.gameObject.GetActive())
        {
            this.gameObject.SetActive(true);
        }

        Load.value = playerData.Loading;
        // Truncates, so 0.999 shows 99% and only a full 1.0 shows 100%.
        int persent = (int)(playerData.Loading * 100);
        Parcent.text = persent.ToString() + "%";
        UserName.text = playerData.UserName;
        UserNameImage.color = playerData.PlayerColor;

        if (playerData.isDisconnect)
        {
            SliderImage.color = Disconnect;
            Parcent.text = "通信が切断されました";
        }
        else
        {
            // The fill takes the Max colour once loading reaches 1.0.
            SliderImage.color = playerData.Loading >= 1.0f ? Max : NoMax;
        }
    }
}
