/*
 * Fills an item detail popup from an asset type and id. The name and icon come from the game
 * manager's icon loader, and the title and comment are chosen by type from fixed text or cached
 * master data. Closing by the cancel button or by the back button plays the close animation, then
 * destroys the popup and switches back handling on again. Each Set call adds another cancel-button
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class IconDetailPopup : MonoBehaviour {

	public Text TitleText;
	public Text NameText;
	public Text CommentText;
	public RawImage IconImage;
	public RawImage JobIconImage;
	public Button CancelBtn;
	public OnEventWaitAnimator CloseAnim;

	public void Set(int type,int id){
		NameText.text = GMSingleton<GameManager>.Instance.IconLoader.GetItemName (type, id);
		GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage (IconImage, type, id);

		//ボタンのイベント
		CancelBtn
			.OnClickAsObservable()
			.Where(x => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
			.Subscribe(_ => {
				//閉じるボタンに　戻るボタンのイベントを削除させる
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				// Only the cancel path calls DeleteLastEvent; the back-button handler below does
				// not.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();

				CloseAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
					GameObject.Destroy(gameObject);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
				});
			})
			.AddTo (this);

		//戻るボタンに渡す
		Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			CloseAnim.WaitBooleanEndEvent("PopupFlag",false,delegate {
				GameObject.Destroy(gameObject);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});


		// Only gem, stamina, rune, exp and limit-break items set TitleText, so every other type
		// keeps the title text the popup already holds. Types with no case here leave CommentText
		// unchanged as well.
		switch ((ASSET_TYPE)type) {
		//無料ジェム
		case ASSET_TYPE.PURCHASE_ITEM:
			TitleText.text = "ジェム詳細";
			CommentText.text = "無料のジェムです。アイテム購入やガチャなどに使用できます。";
			break;
		//スタミナ回復アイテム
		case ASSET_TYPE.STAMINA_ITEM:
			TitleText.text = "アイテム詳細";
			// itemData is indexed directly by id, so the id must exist in it.
			CommentText.text = Singleton<GameDataManager>.Instance.itemData.itemData [id].comment;
			break;
		//マギア
		case ASSET_TYPE.RUNE:
			TitleText.text = "マギア詳細";
			// Master data caches are keyed by the id converted to a string, for example 12 becomes
			// "12".
			CommentText.text = CacheManager.RuneMasterData[id.ToString()].tips;
			break;
		//アーティファクト
		case ASSET_TYPE.ARTIFACT:
			//フレーバーテキスト
			string flavor = string.Empty;

            //全部のアーティファクトを見る
            foreach (var slot in CacheManager.AccessoryUpgradeMasterData)
            {
                // Every entry is scanned without stopping, so if several upgrades share the id,
                // the last one visited supplies the flavor. If none matches, the comment is empty.
                foreach (var upgrade in slot.Value)
                {
                    if (id == upgrade.Value.id)
                    {
                        flavor = upgrade.Value.flavor;
                    }
                }
            }

			CommentText.text = flavor; 
			break;
		//ユニット経験値アイテム
		case ASSET_TYPE.EXP_ITEM:
			TitleText.text = "ソウルクリスタル詳細";
			CommentText.text =  "ユニット経験値アイテムです。集めてユニットをLvUPしよう";
			break;
		//限界突破アイテム
		case ASSET_TYPE.BREAK_LIMIT_ITEM:
			TitleText.text = "妖精の涙詳細";
			CommentText.text = "ユニットの限界突破やアイテムとの交換に使うことができるアイテム";
			break;
		//ユニットアイコン
		case ASSET_TYPE.UNIT:
			// An empty comment clears any text the popup held before.
			CommentText.text = "";
			break;
		case ASSET_TYPE.JOB_POINT:
			CommentText.text = "";
			break;
		//スキルブック
		case ASSET_TYPE.SKILL_BOOK:
            CommentText.text = "イベント限定ドロップアイテムです！\n沢山集めてみよう！";
			break;
		case ASSET_TYPE.USER_ICON:
			CommentText.text = "";
			break;
		case ASSET_TYPE.RAID_POINT:
			CommentText.text = "イベント限定ドロップアイテムです！\n沢山集めてみよう！";
			break;
		case ASSET_TYPE.WEAPON:
			CommentText.text = "";
			break;
        case ASSET_TYPE.GUILD_ICON:
            CommentText.text = "";
            break;
        case ASSET_TYPE.DELIVERY_ICON:
            CommentText.text = "次元の門開放アイテム。沢山集めて次元の門に挑戦しよう";
            break;
        case ASSET_TYPE.CONTRIBUTON_ICON:
            CommentText.text = "ユニオン施設強化アイテム。沢山集めてユニオンに貢献しよう";
            break;
		//覚醒アイテム
		case ASSET_TYPE.AWAKE_ITEM:
			CommentText.text = CacheManager.AwakeningItemMasterData[id.ToString()].comment;      
			break;
		//衣装
		case ASSET_TYPE.UNIT_SKIN:
			CommentText.text = CacheManager.SkinMasterData [id.ToString ()].skin_txt;
			break;
		}

	}
}
