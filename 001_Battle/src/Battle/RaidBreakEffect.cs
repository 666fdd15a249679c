/*
 * Every frame after its clip has stopped playing, invokes Action; RaidHpIcon uses this to destroy
 * the icon.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// レイドボス用ブレイクエフェクトクラス
    /// </summary>
    public class RaidBreakEffect : MonoBehaviour
    {
        public Animation anima;

        public System.Action Action;

        string nama;

        private void Awake()
        {
            // Keeps the name of the last state enumerated.
            foreach (AnimationState state in anima)
            {
                nama = state.name;
            }
        }
        void Update()
        {
            if (!anima.IsPlaying(nama))
            {
                this.Action();
            }
        }
    }
}
