/*
 * Holds inspector-assigned references for the bonus grade explanation popup: animators, a text and
 * raw image, and parent objects for the fever-time and multi-rank-up displays.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Battle
{
	// ------------------------------------------------------------------------
	/// <summary>
	/// ボーナスグレードの説明出現演出時に使用するオブジェクト
	/// </summary>
	public class BonusPopupObject : MonoBehaviour
	{
		public Animator animator;
		public OnEventWaitAnimator waitAnim;
		public GameObject BonusTextObj;
		public Text Text;
		public RawImage RawImage;
		public GameObject FeverTimeParent;
		public Animator FeverTimePreAnimator;
		public GameObject MultiRankUpParent;
	}
}
