/*
 * Plain holder of a unit GameObject with IsDone and IsTimeout flags.
 */
using UnityEngine;

/// <summary>
/// ユニットと武器データを詰め合わせた構造体
/// </summary>
public class UnitAndWeapon
{
    public bool IsDone;
    public bool IsTimeout;
    public GameObject UnitObj;
}
