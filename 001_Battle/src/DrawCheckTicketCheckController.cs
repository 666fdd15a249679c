/*
 * Fills the ticket confirmation panel: the ticket's name from the item master, a fixed use count
 * of 1, the question text, and a 48x48 icon loaded asynchronously. The effect line is cleared and
 * hidden. The helpers turn an item's value1 or value2 into guarantee text, mapping value2 either
 * to a job category or to a job id.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawCheckTicketCheckController  : MonoBehaviourCustom {

	[SerializeField] private Text effectText = null;
	[SerializeField] private Text ticketNameText = null;
	[SerializeField] private Text ticketNumText = null;
	[SerializeField] private GameObject iconObj = null;
	[SerializeField] private Text useCheckText = null;

	public void Init(GachaDetailModel data, UserItemData ticket) {
		// Requires the ticket's item id to be in the item master, because the indexer throws on a
		// missing key.
		var ticketData = Singleton<GameDataManager>.Instance.itemData.itemData [ticket.itemId];

		effectText.text = string.Empty;
		effectText.gameObject.SetActive(false);

		ticketNameText.text = ticketData.name;
		ticketNumText.text = "1";
		useCheckText.text = "使って１回" + data.GetGachaTypeText () + "しますか？";

		// The padding comes from PadLeft, because the D4 format is applied to a string; item 35
		// gives "/Image/icon/Item/ci0035_tex".
		string assetName = string.Format ("/Image/icon/Item/ci{0:D4}_tex", ticket.itemId.ToString ().PadLeft (4, '0'));

		// アセットを非同期で読み込み
		UIAssetLoadController ctrlUIAsset = iconObj.GetComponent <UIAssetLoadController> ();
		if (ctrlUIAsset == null) ctrlUIAsset = iconObj.AddComponent <UIAssetLoadController> ();
		ctrlUIAsset.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
		// Clears any previously loaded icon before the new load starts.
		ctrlUIAsset.DestroyAssetLoadParentObj ();
		ctrlUIAsset.Load (assetName, false, true);
	}

	private string GetEffectString(ItemsDataModel dataModel) {
		if (dataModel.value1 != 0) {
			// value1 takes priority over value2; 5 gives the ☆3以上 text, and any other non-zero
			// value gives ☆ followed by the number.
			return (dataModel.value1 == 5) ? "☆3以上確定" : "☆" + dataModel.value1 + "確定";
		} else if (dataModel.value2 != 0) {
			// Category values map to category key value2 / 3 + 1, so 1, 4, 7, 10 and 13 give 1 to
			// 5; other values look up a job through GetJobId.
			return IsJobCategory (dataModel.value2) ? CacheManager.JobCategoryMasterData [((dataModel.value2 / 3) + 1).ToString ()].name + "確定" : CacheManager.JobMasterData [GetJobId (dataModel.value2).ToString ()].name + "確定";
		} else {
			return string.Empty;
		}
	}

	private bool IsJobCategory(int value) {
		switch(value) {
		case 1:
		case 4:
		case 7:
		case 10:
		case 13:
			return true;
		default:
			return false;	
		}
	}

	/// <summary>
	/// After each category value, the next two values map to consecutive job ids, for example 5 to
	/// 3 and 6 to 4; values not listed give 0.
	/// </summary>
	private int GetJobId(int value) {
		int jobId = 0;
		switch(value) {
		case 2:
			jobId = 1;
			break;
		case 3:
			jobId = 2;
			break;
		case 5:
			jobId = 3;
			break;
		case 6:
			jobId = 4;
			break;
		case 8:
			jobId = 5;
			break;
		case 9:
			jobId = 6;
			break;
		case 11:
			jobId = 7;
			break;
		case 12:
			jobId = 8;
			break;
		case 14:
			jobId = 9;
			break;
		case 15:
			jobId = 10;
			break;
		default:
			jobId = 0;	
			break;
		}
		return jobId;
	}

}
