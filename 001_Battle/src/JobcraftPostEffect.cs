/*
 * Image effect that fills a material with a background-colour texture, the asset loader's
 * background and a GetRenderTexture camera's output, then blits the camera image through that
 * material.
 */
using UnityEngine;

public class JobcraftPostEffect : MonoBehaviourCustom
{
    public Texture2D BackgroundTex;
    public GetRenderTexture getRenderTex;
    public Shader shader;
    public Material material;

    void Awake()
    {
        // A material is built from the shader only when none has been assigned.
        if (material == null)
        {
            material = new Material(shader);
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The null check is on the loader's BackgroundTex, not on this component's field with the
        // same name.
        if (JobcraftAssetLoader.Instance.BackgroundTex == null)
		{
			return;
		}

        //배경 색 텍스쳐
        material.SetTexture("_BackColorTex", BackgroundTex );

        //배경 텍스쳐
        material.SetTexture("_BackTex", JobcraftAssetLoader.Instance.BackgroundTex);

        material.SetTexture("_StencilTex", getRenderTex.renderTex );

        Graphics.Blit( source, destination, material);
    }
}
