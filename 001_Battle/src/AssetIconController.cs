/*
 * Makes an icon tappable so that a tap opens a detail view. The first Init call adds a Button and
 * a click-sound component if they are missing and subscribes one tap handler. Later calls only
 * replace the stored data, which the handler reads at tap time. Taps made with two or more
 * touches, or while Escape is held, are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AssetIconController : MonoBehaviour {

	public bool IsInit = false;
	public int MyType;
	public int MyId;
	public ItemShopGoods MyItemShopGoodsData;

	public void Init(int type, int id){
		// IsInit is shared by both overloads. Once either overload has run, the other one only
		// stores its argument, and its own tap handler is never added.
		if (!IsInit) {
			IsInit = true;
			MyType = type;
			MyId = id;

			//Buttonコンポーネントを追加（OnClickButtonManagerを使うとエラーが出るので直接追加）
			if(!GetComponent<Button>())gameObject.AddComponent<Button>();
			//Button音
			if(!GetComponent<CriButtonSoundPlayer>())gameObject.AddComponent<CriButtonSoundPlayer>().seName = SE_NAME.OK_SMALL;
			//タッチ処理
			GetComponent<Button>()
				.OnClickAsObservable()
				.Where(x => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					if(MyType == 0){
						//経験値はダイアログを開かない
						return;
					}

					Singleton<GameUIManager>.Instance.InstanceIconDetail(MyType, MyId);
				})
				.AddTo(this);
		} else {
			//初期化すみなら、ただ情報を置き換えるだけ
			MyType = type;
			MyId = id;
		}
	}

	//アイテム用
	public void Init(ItemShopGoods data){
		// Like the type and id overload, the handler reads the field when tapped, so a later call
		// updates what a tap shows.
		if (!IsInit) {
			IsInit = true;
			MyItemShopGoodsData = data;

			//Buttonコンポーネントを追加（OnClickButtonManagerを使うとエラーが出るので直接追加）
			if(!GetComponent<Button>())gameObject.AddComponent<Button>();
			//Button音
			if(!GetComponent<CriButtonSoundPlayer>())gameObject.AddComponent<CriButtonSoundPlayer>().seName = SE_NAME.OK_SMALL;
			//タッチ処理
			GetComponent<Button>()
				.OnClickAsObservable()
				.Where(x => (Input.touchCount < 2) && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					if(MyItemShopGoodsData == null){
						return;
					}

					Singleton<GameUIManager>.Instance.InstanceIconDetail(MyItemShopGoodsData);
				})
				.AddTo(this);
		}else{
			//情報を置き換えるだけ
			MyItemShopGoodsData = data;
		}
	}
}
