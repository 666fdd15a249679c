/*
 * Declares LobbyTopController, a component with no members or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyTopController : MonoBehaviourCustom {}
