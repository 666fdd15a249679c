/*
 * Holds one heart slot's references: heart, hole object and animator.
 */
using UnityEngine;

namespace BattleLobby {
    public class BattleLobbyHeartObject : MonoBehaviour {
        public GameObject Heart;
        public GameObject HeartHole;
        public Animator anim;
    }
}
