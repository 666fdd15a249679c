/*
 * Pins LvUpEffect to the position passed to SetEffectPosition. Start yields Waits.Wait until that
 * position is set and then applies it, and Update reapplies it every frame afterwards, overriding
 * any other movement of the effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Battle
{
    public class BattleResultLvUpEffObject : MonoBehaviour {

		public RectTransform LvUpEffect;
		
		public Text UpAtkText;
		public Text UpHpText;
		
		private bool set;
		private Vector3 vec = Vector3.zero;
		
		public void SetEffectPosition(Vector3 vec) {
			set = true;
			this.vec = vec;
		}
		
		private IEnumerator Start () {
			while (!set) yield return Waits.Wait;
			LvUpEffect.localPosition = vec;
		}

        private void Update()
        {
            while (!set)
            {
                return;
            }

            LvUpEffect.localPosition = vec;
        }

    }
}
