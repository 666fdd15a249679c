/*
 * On destroy, unloads every texture in HintTexture and clears the list; HintMaterial entries are
 * left as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class HintObject : SingletonMonoBehaviour<HintObject>
{
	public List<Material> HintMaterial = new List<Material>();
	public List<Texture> HintTexture = new List<Texture>();

	void OnDestroy () {
		for (int i = 0; i < HintTexture.Count; i++)
		{
			Resources.UnloadAsset(HintTexture[i]);
		}
		HintTexture.Clear();
	}
}
