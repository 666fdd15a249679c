/*
 * Exposes one inspector-assigned GameObject reference, LineRootObj, and has no behaviour of its
 * own.
 */
using UnityEngine;

public class BoardRootController : MonoBehaviourCustom
{
    public GameObject LineRootObj;
}
