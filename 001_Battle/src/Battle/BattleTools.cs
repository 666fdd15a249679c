/*
 * Converts world positions to flat screen positions, and packs two integers into one int and back,
 * either as decimal digit fields or as two 8-bit fields.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Battle
{
    public class BattleTools
    {
        /// <summary>
        /// 3D座標値を2D座標値に変換する
        /// </summary>
        public static Vector3 Coorinate3dTo2D(Vector3 position)
        {
            position = Camera.main.WorldToScreenPoint(position);
            // Depth from the camera is dropped so the result is a pure 2D point.
            position.z = 0;
            return position;
        }

        public static int MergeParams(int param1, int param2)
        {
            int number = param1 + 10000;
            // Example: 5 and 3 give 10005 + 300000 + 1000000000 = 1000310005.
            number += param2 * 100000 + 1000000000;
            return number;
        }

        public static int[] SeparateParams(int param)
        {
            string number = param.ToString();
            // For 1000310005, the last five digits 10005 give 5 and the first five 10003 give 3.
            int param1 = number.Right(5).ToInt32() - 10000;
            int param2 = number.Left(5).ToInt32() - 10000;
            int[] result = {param1, param2};
            return result;
        }

        public static int MergeShortParams(short param1, short param2)
        {
            int integer = param1 << 8;
            // Example: 2 and 7 give 2 * 256 + 7 = 519.
            integer += param2;
            return integer;
        }

        public static int[] SeparateShortParams(int param)
        {
            // 基数2で2進数の1の桁数を8桁とする
            int fiter = 0xff;
            int param2 = param & fiter; // 右シフトしなくても1の桁数は変わらない
            // For 519 this gives 2, with 7 from the mask, so the result lists the high byte first.
            int param1 = (param >> 8) & fiter;
            int[] result = {param1, param2};
            return result;
        }
    }
}
