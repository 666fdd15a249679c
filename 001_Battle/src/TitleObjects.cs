/*
 * Holds the title screen's prefabs, audio and logo assets so other scripts can reach them through
 * the singleton. On destroy it clears the logo material's main texture and drops the logo material
 * and sprite references.
 */
using UnityEngine;

public class TitleObjects : SingletonMonoBehaviour<TitleObjects> {
	
	public GameObject Title;

	public GameObject TakeOverPref;
	public GameObject CacheClearPref;
	public GameObject UserPolicyPref;

	public GameObject BlackFade;

	public AudioClip[] titleBgm;
	public AudioClip titleSe;

	public GameObject TrialTitle;

	public Animator TitleBGAnim;	//!< アニメーションをするオブジェクト

	public Material TitleLogoMat;
	public Material HalfTexMat;
	public Sprite TitleLogoSP1;
	public Sprite TitleLogoSP2;

	void OnDestroy () {
		TitleLogoMat.SetTexture("_MainTex", null);
		TitleLogoMat = null;
		HalfTexMat = null;
		TitleLogoSP1 = null;
		TitleLogoSP2 = null;
	}
}
