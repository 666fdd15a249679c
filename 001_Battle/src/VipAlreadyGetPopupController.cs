/*
 * Closes a VIP popup for a reward that is already owned. The OK and exchange buttons each drop the
 * last back-button event and destroy the popup at once. The back action instead waits for the
 * close animation's PopupFlag to turn false before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using UniRx;

public class VipAlreadyGetPopupController : MonoBehaviour
{

    [SerializeField]
    private Button okBtn;

    [SerializeField]
    private Button exchangeBtn;

    [SerializeField]
    private PopupObjects popUpObjects;

    [SerializeField]
	private GameObject item1;

	[SerializeField]
	private GameObject item2;

    [SerializeField]
    private GameObject item3;

    [SerializeField]
    private GameObject exchangeBanner;

    void Start()
    {
        Init();
    }

    void Update()
    {

    }

    private void Init()
    {
		// Clicks are ignored during multi-touch or while Escape is held, so a tap cannot fire
		// alongside the back-button path.
		okBtn.OnClickAsObservable ().Where (x => (UnityEngine.Input.touchCount < 2) && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe (_ => 
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			GameObject.Destroy(gameObject);

        }).AddTo(this);

		exchangeBtn.OnClickAsObservable ().Where (x => (UnityEngine.Input.touchCount < 2) && !UnityEngine.Input.GetKey(KeyCode.Escape)).Subscribe (_ => 
        {
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            GameObject.Destroy(gameObject);
        
        }).AddTo(this);
        
        // The back handler is registered last, after both button subscriptions; the buttons'
        // DeleteLastEvent calls pop this registration before the object is destroyed.
        Singleton<BackButtonManager>.Instance.SetEvent(this, ()=>
        {
           popUpObjects.closeAnim.WaitBooleanEndEvent("PopupFlag", false ,()=>
           {
                GameObject.Destroy(gameObject);
           });

        }, null);
    }
}
