/*
 * Holds one enchantment's display texts, value and flags, and tests its grant triggers as a bit
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitEnchantDetail
{
    public int EnchantTypeID;                   // エンチャントタイプ
    public int GrantTriggerFlags;               // エンチャント付与発証フラグ. 
    public string FrontText;                    // 表示テキスト　接頭詞
    public string BackText;                     // 表示テキスト　接尾詞
    public bool IsAlways = false;               // エンチャントは常時起動で良いか。
    public bool IsPositive= false;              // 正負判定, true:正, false:負
    public bool IsMatchElement = false;         // 属性一致かどうか
    public int NotMatchElement = 0;             // 属性一致した場合のみ
    public int TotalEnchantValue = 0;				   // エンチャントの数値詳細です。リストを含んでいますがパーセンテージしかサポートしない！
    public float EnchantStrValue = 0;           // エンチャントの数値、文字列系限定。
    public string ValueText;                    // ％表示の場合の文字列化したもの。
    public bool IsDisableView = false;          // 表示させない場合はここがたってよう
    public List<EnchantMasterDataModel> EnchantData = new List<EnchantMasterDataModel> ();  // 付与元の情報。エンチャントの箇所は使わない。
    // 強化発証タイプ指定用フラグ
    public enum  GrantTriggerType
    {
        /// <summary>
        /// Each value is its own power of two, so triggers combine with bitwise OR into
        /// GrantTriggerFlags.
        /// </summary>
        Ability = 1,        // アビリティボード
        Accessory = 2,      // アクセサリー
        Weapon = 4,         // 武器
        Stack = 8,          // 上記以外のスタック効果
    }

    // エンチャント付与発証タイプがどうかチェックします
    public bool CheckGrantFlag(GrantTriggerType type)
    {
        // Any shared bit counts. With GrantTriggerFlags 5 (Ability and Weapon), Weapon gives 5 & 4
        // = 4, which is true, while Accessory gives 5 & 2 = 0, which is false.
        return ((GrantTriggerFlags & (int)type) > 0) ;
    }
}
