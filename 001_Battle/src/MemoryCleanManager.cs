/*
 * Holds shared textures, sprites and materials and lets them go when the component is destroyed.
 * Only entries of UnloadTextureList and UnloadSpriteList are passed to Resources.UnloadAsset. The
 * other sprite lists and the single fields only lose their references. SkillMat alone has its
 * "_MainTex" and "_AlphaTex" textures unloaded and is then destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// メモリクリア管理
/// </summary>
public class MemoryCleanManager : SingletonMonoBehaviour<MemoryCleanManager>
{
	public Sprite UnitBgSP = null;
	public Texture UnitBgA = null;
	public Texture UnitBgC = null;
	public Texture UnitTriming = null;
	public Texture UnitTrimingAlpha = null;
	public Material UnitBgMat = null;
	public Material UnitLvUpBgMat = null;
	public Texture SkillOpenTex = null;
	public Texture SkillGiftTexA = null;
	public Texture SkillGiftTexC = null;
	public Material SkillOpenMat = null;
	public Material SkillGiftMat = null;
	public Material SkillMat = null;
	public Material PipiMat = null;
	public Texture PipiTex = null;
	public Texture PipiTexA = null;
	public Texture GiftTexAll = null;
	public Texture GiftTexAlpha = null;
	public Sprite GiftSprite = null;
	public Material JCGiftMat = null;

	/// <summary>
	/// Items in these two lists are unloaded in OnDestroy; items in the four sprite lists below are
	/// only dereferenced.
	/// </summary>
	public List<Texture> UnloadTextureList = new List<Texture>();
	public List<Sprite> UnloadSpriteList = new List<Sprite>();
	public List<Sprite> SkillGiftSpriteList = new List<Sprite>();
	public List<Sprite> SkillOpenSpriteList = new List<Sprite>();
	public List<Sprite> SkillLineSpriteList = new List<Sprite>();
	public List<Sprite> PipiPartsSpriteList = new List<Sprite>();

	private void OnDestroy()
	{
		// Each entry is unloaded, then its slot nulled, before the list is cleared.
		for (int i = 0; i < UnloadTextureList.Count; i++)
		{
			Resources.UnloadAsset(UnloadTextureList[i]);
			UnloadTextureList[i] = null;
		}
		UnloadTextureList.Clear();

		for (int i = 0; i < UnloadSpriteList.Count; i++) 
		{
			Resources.UnloadAsset(UnloadSpriteList[i]);
			UnloadSpriteList[i] = null;
		}
		UnloadSpriteList.Clear();

		// Only the references are dropped here; these sprites are not unloaded.
		for (int i = 0; i < SkillGiftSpriteList.Count; i++) 
		{
			SkillGiftSpriteList[i] = null;
		}
		SkillGiftSpriteList.Clear();

		for (int i = 0; i < SkillOpenSpriteList.Count; i++) 
		{
			SkillOpenSpriteList[i] = null;
		}
		SkillOpenSpriteList.Clear();

		for (int i = 0; i < SkillLineSpriteList.Count; i++) 
		{
			SkillLineSpriteList[i] = null;
		}
		SkillLineSpriteList.Clear();

		for (int i = 0; i < PipiPartsSpriteList.Count; i++) 
		{
			PipiPartsSpriteList[i] = null;
		}
		PipiPartsSpriteList.Clear();

		UnitBgSP = null;
		UnitBgA = null;
		UnitBgC = null;
		UnitTriming = null;
		UnitTrimingAlpha = null;
		UnitBgMat = null;
		UnitLvUpBgMat = null;
		SkillOpenTex = null;
		SkillGiftTexA = null;
		SkillGiftTexC = null;
		SkillOpenMat = null;
		SkillGiftMat = null;
		PipiMat = null;
		PipiTex = null;
		PipiTexA = null;
		GiftTexAll = null;
		GiftTexAlpha = null;
		GiftSprite = null;
		JCGiftMat = null;

		// SkillMat is left out of the nulling above so it can still be reached here: its two
		// textures are unloaded, their slots cleared, and the material destroyed.
		if (SkillMat != null)
		{
			Resources.UnloadAsset(SkillMat.GetTexture("_MainTex"));
			Resources.UnloadAsset(SkillMat.GetTexture("_AlphaTex"));
			SkillMat.SetTexture("_MainTex", null);
			SkillMat.SetTexture("_AlphaTex", null);
			Destroy(SkillMat);
			SkillMat = null;
		}
	}
}
