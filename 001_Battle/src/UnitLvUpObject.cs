/*
 * Holds the sprites, textures and materials for the unit level-up presentation, reachable through
 * the Singleton base.
 */
using UnityEngine;

/// <summary>
/// ユニット強化演出Object
/// </summary>
public class UnitLvUpObject : Singleton<UnitLvUpObject>
{
    [SerializeField] public Sprite UnitBgSP;
    [SerializeField] public Texture UnitBgA;
    [SerializeField] public Texture UnitBgC;
    [SerializeField] public Texture UnitTriming;
    [SerializeField] public Texture UnitTrimingAlpha;
    [SerializeField] public Material UnitBgMat;
    [SerializeField] public Material UnitLvUpBgMat;

    /// <summary>
    /// Drops every asset reference when the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        UnitBgSP = null;
        UnitBgA = null;
        UnitBgC = null;
        UnitTriming = null;
        UnitTrimingAlpha = null;
        UnitBgMat = null;
        UnitLvUpBgMat = null;
    }
}
