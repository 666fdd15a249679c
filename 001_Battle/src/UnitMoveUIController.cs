/*
 * Holds UnitMove references in a single array that is assigned from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitMoveUIController : MonoBehaviourCustom
{
    public UnitMove[] unitmove;
}
