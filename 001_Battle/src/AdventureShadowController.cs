/*
 * Each LateUpdate, scales this shadow on X and Y by how far MyUnit's local Y sits above a baseline
 * made from two offsets on CtrlMini. The shadow shrinks as the unit rises and never goes below
 * minScl.
 */
using UnityEngine;

/// <summary>
/// AdventureShadowController.
/// </summary>
public class AdventureShadowController : MonoBehaviourCustom
{
    public AdventureMiniCharaController CtrlMini;
    public GameObject MyUnit;
    public float defaultScaleX = 1.0f;
    public float defaultScaleY = 1.0f;

    /// <summary>
    /// The scaling change value.
    /// </summary>
    private float sclChangeValue = 0.1f;

    /// <summary>
    /// The minimum scale.
    /// </summary>
    private float minScl = 0.05f;

    /// <summary>
    /// LateUpdate.
    /// </summary>
    private void LateUpdate()
    {
        // Scale（X-axis）.
        float ResolutionX = MyUnit.transform.localPosition.y - CtrlMini.StasicPosY - CtrlMini.ShadowPosY;
        // Example: with defaultScaleX 1, a height of 3 gives 1 - 3 * 0.1 = 0.7. A height of 10
        // gives 0, which is clamped to 0.05. A negative height makes the scale larger than the
        // default.
        ResolutionX = (defaultScaleX - ResolutionX * sclChangeValue) < minScl ? minScl : (defaultScaleX - ResolutionX * sclChangeValue);

        // Scale（Y-axis）.
        float ResolutionY = MyUnit.transform.localPosition.y - CtrlMini.StasicPosY - CtrlMini.ShadowPosY;
        ResolutionY = (defaultScaleY - ResolutionY * sclChangeValue) < minScl ? minScl : (defaultScaleY - ResolutionY * sclChangeValue);

        // Change Scale.
        this.gameObject.transform.localScale = new Vector3(ResolutionX, ResolutionY, 1);
    }
}
