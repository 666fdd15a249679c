/*
 * Holds public references to two scene objects and one UI button, with no behaviour of its own.
 */
using UnityEngine;

public class AdventureContentObject : MonoBehaviourCustom
{
    public GameObject CharaImageContent;
    public GameObject ConversationContent;
    public UnityEngine.UI.Button SkipButton;
}
