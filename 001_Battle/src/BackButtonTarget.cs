using UnityEngine;

/// <summary>
/// Has no members, so it can serve only as a marker component.
/// </summary>
public class BackButtonTarget : MonoBehaviour
{
}
