/*
 * Image effect: draws the source through pass 0 of postMaterial into a cleared temporary texture,
 * then uses that texture as _MaskTex for pass 1 into destination.
 */
using UnityEngine;
public class StencilPosOnRenderImage : MonoBehaviourCustom {
	public Material postMaterial;
	void Start () {
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination){
		RenderTexture rt1 = RenderTexture.GetTemporary( source.width, source.height, source.depth );
		RenderTexture rt2 = RenderTexture.GetTemporary( source.width, source.height, source.depth );
			
		//再描画
		Graphics.SetRenderTarget(rt2);
		// Clears colour only, so the mask starts fully transparent.
		GL.Clear(false, true, Color.clear);
		Graphics.Blit(source, rt2, postMaterial, 0 );
		postMaterial.SetTexture("_MaskTex", rt2);
		Graphics.Blit(source, destination, postMaterial, 1);
			
		RenderTexture.ReleaseTemporary( rt2 );
		RenderTexture.ReleaseTemporary( rt1 );
	}
}
