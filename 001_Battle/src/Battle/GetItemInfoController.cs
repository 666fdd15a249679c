/*
 * Maintains the battle item-count board: three engram counters and a soul crystal counter. Awake
 * zeroes the counters unless the battle manager reports a gacha-item scene. The setters write the
 * counts as text, and ReturnGetItemInfoPosition2 returns the board object that matches a drop
 * type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class GetItemInfoController : MonoBehaviour
    {
        //エングラムのテキスト３つ
        public Text[] Engram_Count;
        //ソウルクリスタルのテキストが１つ
        public Text SoulCrystal_Count;
        //取得したら出る画像が4つ
        public GameObject[] GetImage;
        //オウグ
        public GameObject OugButton;

        void Awake()
        {
            if (PhotonSingleton<BattleManager>.Instance.IsGachaItemScene) return;
            Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        void Init()
        {
            // Index 0 is green, 1 is blue and 2 is gold, matching SetGetEngrumCount; the array
            // needs at least three entries.
            Engram_Count[0].text = "0";
            Engram_Count[1].text = "0";
            Engram_Count[2].text = "0";

            SoulCrystal_Count.text = "0";
        }

        /// <summary>
        /// エングラム取得数をセットする
        /// </summary>
        public void SetGetEngrumCount(int GreenEngramNum,int BlueEngramNum ,int GoldEngramNum)
        {
            Engram_Count[0].text = GreenEngramNum.ToString();
            Engram_Count[1].text = BlueEngramNum.ToString();
            Engram_Count[2].text = GoldEngramNum.ToString();
        }

        /// <summary>
        /// ソウルクリスタル取得数をセットする
        /// </summary>
        public void SetGetSoulCrystal()
        {
            // MyActor is cast to AllyActor, so the local actor must be an ally.
            var data = (AllyActor)PhotonSingleton<BattleManager>.Instance.MyActor;
            SoulCrystal_Count.text = data.GetSoulCrystalNum.ToString();
        }

        /// <summary>
        /// 各画面のカウントボードのオブジェクトを返す
        /// </summary>
        /// <param name="">DropItemType type</param>
        public GameObject ReturnGetItemInfoPosition2(DropItemType type)
        {
            // Any drop type not listed below returns null. GetImage[0] is not used here; indices 1
            // to 3 are the engrams.
            GameObject position = null;

            switch (type)
            {
                case DropItemType.SmallSoulCrystal:
                case DropItemType.MediumSoulCrystal:
                case DropItemType.LargeSoulCrystal:
                case DropItemType.ExtraLargeSoulCrystal:
                    position = SoulCrystal_Count.gameObject;
                    break;
                case DropItemType.Orb:
                    position = OugButton;
                    break;
                case DropItemType.GreenEngram:
                    position = GetImage[1];
                    break;
                case DropItemType.BlueEngram:
                    position = GetImage[2];
                    break;
                case DropItemType.GoldEngram:
                    position = GetImage[3];
                    break;
            }

            return position;
        }
    }
}
