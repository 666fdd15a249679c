/*
 * Detail popup for one awakening item. SetData loads the item's icon and reads its name and
 * description from the cached master data, keyed by the id as a string. It also wires the close
 * button and the back-button handler so that each plays the close animation and then destroys the
 * popup. SetDetailText breaks long descriptions into lines.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AwakeItemPopup : PopupObjects
{
    public void SetData(int id)
    {
        Singleton<GameManager>.Instance.IconLoader.DownLoadRawImage(rawImage, (int)AssetIconLoader.ASSET_TYPE.AWAKENING_ITEM, id, false);
        SetDetailText(CacheManager.AwakeningItemMasterData[id.ToString()].comment );

		titleText.text = CacheManager.AwakeningItemMasterData[id.ToString()].name.Replace("\n", string.Empty);

		 //CancelButton
		negativeBtn.OnClickAsObservable().
			Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).
			Subscribe(_ => {
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy(this.gameObject);
				});
			}
			).AddTo(this);

		Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Destroy(this.gameObject);
			});
		});
    }

    void SetDetailText(string text)
    {
        // Text that already contains line breaks, or contains no spaces, is shown unchanged.
        if (text.Contains("\n") || !text.Contains(" "))
        {
            detailText.text = text;
        }
        else
        {
            int remaining = text.Length;
            if (remaining < 24)
            {
                detailText.text = text;
                return;
            }
            string s = text;
            int i = 0;
            // Checks consecutive 24-character blocks and inserts a newline at the end of each
            // block that holds a space. For 60 characters with spaces, a break goes at 24 (length
            // 61, 37 left). The next block starts with that newline, and a break goes at 48
            // (length 62, 14 left), after which the loop stops.
            while (remaining > 24)
            {
                i++;
                string str = s.Substring(24 * (i - 1), 24);
                if (str.Contains(" "))
                {
                    s = s.Insert(24 * i, "\n");
                }
                remaining = s.Length - (24  * i);
            }
            detailText.text = s;
         }
    }
}
