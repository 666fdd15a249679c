/*
 * Builds the drop-item popup: Start clones one icon cell under Content for each entry of the
 * result data's total drop list, then wires closing. Both the OK button and the back-button event
 * destroy the popup. The OK path also removes the back event registered here, so the back-button
 * stack stays balanced.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

namespace Battle
{
	public class BattleResultGetItemPopupController : MonoBehaviour {
		public GameObject GetItemBase;
		public GameObject Content;
		public Button OKBtn;
		
		void Start () {
			for (int i = 0; i < Singleton<BattleResultDataController>.Instance.totalDropItemList.Count; i++) {
				GameObject itemBase = Instantiate(GetItemBase);
				itemBase.transform.SetParent(Content.transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(itemBase, Vector3.one);
				itemBase.GetComponent<BattleResultGetItemIconController>().Init(Singleton<BattleResultDataController>.Instance.totalDropItemList[i]);
			}
			
			OKBtn.OnClickAsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.Subscribe(_ => {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Destroy(gameObject);
				})
				.AddTo(this);
			Singleton<BackButtonManager>.Instance.SetEvent(this,
			                                     () => {
				Destroy(gameObject);
			}
			, null);

		}
	}
}
