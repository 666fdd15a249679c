/*
 * Sets the two integer parameters of an Animator. SetStartFlg zeroes both, and SetComboFlg also
 * sets PhaseFlag to 1 before setting ComboFlag.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

public class LoginBonusRoranController : MonoBehaviourCustom {

	[SerializeField] private Animator anim;

	public void SetStartFlg(){
		anim.SetInteger("PhaseFlag", 0);
		anim.SetInteger("ComboFlag", 0);
	}
	public void SetPhaseFlg(int num){
		anim.SetInteger("PhaseFlag", num);
	}
	public void SetComboFlg(int num){
		anim.SetInteger("PhaseFlag", 1);
		anim.SetInteger("ComboFlag", num);
	}
}
