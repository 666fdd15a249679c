/*
 * When destroyed, resets the linked web view and removes the linked object.
 */
using UnityEngine;

public class WebViewDestroyReflesh : MonoBehaviourCustom
{
	//破壊でリフレッシュ
	public	WebViewManager	manager;
	//破壊でゲームオブジェクト削除
	public	GameObject	WebObj;

	void OnDestroy(){
		if( manager != null ){
			manager.Reflesh();
		}
		if( WebObj != null ){
			Destroy( WebObj );
		}
	}
}
