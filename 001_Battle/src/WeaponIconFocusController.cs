/*
 * Keeps a weapon icon's focus highlight in step with a WeaponExchangeController's selection,
 * checking every frame whether this icon's data model is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using System;

public class WeaponIconFocusController : MonoBehaviour{


	public void CheckFocus (WeaponExchangeController controller){
		
		this.UpdateAsObservable()
			.Subscribe(_ =>{

				// With no controller or no data model yet, the frame is skipped and the highlight
				// keeps its last state.
				if(controller == null || this.gameObject.GetComponent<WeaponIconController>().my_data_model == null){
					return;
				}
			
				if(controller.IsSelect(this.gameObject.GetComponent<WeaponIconController>().my_data_model)){
					this.gameObject.GetComponent<WeaponIconController>().FocusImage.SetActive(true);
				}
				else{
					this.gameObject.GetComponent<WeaponIconController>().FocusImage.SetActive(false);
				}

			})
			.AddTo(this);
	}
}
