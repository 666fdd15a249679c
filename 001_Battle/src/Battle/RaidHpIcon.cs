/*
 * Plays a break effect on an HP icon: DestroyEffect spawns the effect as a child centred on the
 * icon and hides the icon image. When the effect's animation ends, the icon is destroyed, and the
 * child effect goes with it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// HPアイコン破壊エフェクト
    /// </summary>
    public class RaidHpIcon : MonoBehaviour
    {
        public Image Image;

        /// <summary>
        /// アイコン破壊時
        /// </summary>
        public void DestroyEffect(GameObject effect)
        {
            //エフェクト生成
            var testEffect = GameObject.Instantiate(effect);
            testEffect.transform.SetParent(this.transform);
            testEffect.transform.localPosition = Vector3.zero;
            testEffect.transform.localScale = Vector3.one;
            Image.color = Color.clear;

            //エフェクト終了時処理登録
            testEffect.GetComponent<RaidBreakEffect>().Action = () =>
            {
                //破壊
                Destroy(this.gameObject);
            };
        }
    }
}
