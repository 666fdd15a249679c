/*
 * Shows one owned item in a list row: its icon comes from the icon loader, its count is shown with
 * a × prefix, and its name and comment are looked up by item id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemListObjectController : MonoBehaviour
{
	public RawImage ItemIcon;

	public Text NumText;

	public Text NameText;

	public Text DetailText;

	public void Init(UserItemData uiData)
	{
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.ItemIcon, 2, uiData.itemId, false);
		this.NumText.text = "×" + uiData.num.ToString();
		// Indexing by itemId needs a master entry for every owned item.
		this.NameText.text = Singleton<GameDataManager>.Instance.itemData.itemData[uiData.itemId].name;
		this.DetailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[uiData.itemId].comment;
	}
}
