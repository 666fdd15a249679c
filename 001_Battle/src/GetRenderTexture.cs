/*
 * On Awake, creates a screen-sized render texture with no depth buffer and makes the attached
 * camera draw into it, exposing it as renderTex.
 */
using UnityEngine;

public class GetRenderTexture : MonoBehaviourCustom
{
    public RenderTexture renderTex;

    void Awake()
    {
        renderTex = new RenderTexture (Screen.width, Screen.height, 0);
        renderTex.enableRandomWrite = false;
        GetComponent<Camera> ().targetTexture = renderTex;
    }
}
