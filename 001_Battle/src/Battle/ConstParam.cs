/*
 * Holds skill modifiers for damage, break, hate and damage reduction, each as a flat amount plus a
 * percentage, and applies them to a base value. SpecificData owns one Specific per stat and routes
 * each Get method through GetValue.
 */
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// Holds a flat bonus in Integer and a percentage bonus in percent, both zero until set; Init
    /// clears them so an instance can be reused.
    /// </summary>
    public class Specific
    {
        public int Integer;
        public int percent;
        public Specific()
        {
            Integer = 0;
            percent = 0;
        }
        ~Specific()
        {
            Integer = 0;
            percent = 0;
        }

        public void Init()
        {
            Integer = 0;
            percent = 0;
        }
    }
    public class SpecificData
    {
        // ダメージのパラメータ
        public Specific Damage;
        // ブレイクのパラメータ
        public Specific Break;
        // ヘイトのパラメータ
        public Specific Hate;
        // ダメージ軽減のパラメータ
        public Specific DamageCut;

        public SpecificData()
        {
            Damage = new Specific();
            Break = new Specific();
            Hate = new Specific();
            DamageCut = new Specific();
        }
        ~SpecificData()
        {
            Damage = null;
            Break = null;
            Hate = null;
            DamageCut = null;
        }

        public void Init()
        {
            Damage.Init();
            Break.Init();
            Hate.Init();
            DamageCut.Init();
        }

        /// <summary>
        /// ダメージのスキル補正
        /// </summary>
        public int GetDamage(int BaseValue)
        {
            return GetValue(Damage, BaseValue);
        }

        /// <summary>
        /// ブレイクのスキル補正
        /// </summary>
        public int GetBreak(int BaseValue)
        {
            return GetValue(Break, BaseValue);
        }

        /// <summary>
        /// ヘイトのスキル補正
        /// </summary>
        public int GetHate(int BaseValue)
        {
            return GetValue(Hate, BaseValue);
        }

        /// <summary>
        /// ダメージ軽減のスキル補正
        /// </summary>
        public int GetDamageCut(int BaseValue)
        {
            return GetValue(DamageCut, BaseValue);
        }

        /// <summary>
        /// ステータス・ダメージ・ブレイクなどの基礎的部分から計算
        /// </summary>
        public int GetValue(Specific data, int BaseValue)
        {
            // Multiplying before dividing keeps small percentages from being lost; integer
            // division truncates toward zero, so base 50 with percent -7 gives -3.
            int per = BaseValue * data.percent / 100;
            // For example, base 200, percent 15 and Integer 10 give per 30 and a result of 240.
            return data.Integer + per + BaseValue;
        }
    }
}
