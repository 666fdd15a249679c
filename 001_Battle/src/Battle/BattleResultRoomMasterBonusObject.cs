/*
 * Holds inspector references for the room master bonus popup: a bonus text object, its animator
 * and an effect object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// 部屋の長ボーナスポップアップに必要な情報
    /// </summary>
    public class BattleResultRoomMasterBonusObject : MonoBehaviour
    {
        public GameObject RaidPointBonusText;
        public Animator anim;
        public GameObject BonusEff02;
    }
}
