/*
 * Fills an Image or RawImage on the same GameObject with an icon chosen by assetType and id, then
 * removes itself. Start waits until type is set, then runs GetSprite or GetTexture. Unit,
 * accessory and rune icons are loaded as asset bundles from the path GetUrl picks. Other icon
 * types use fixed textures from MypageObject for a RawImage and leave an Image untouched.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIAssetLateLoader : MonoBehaviour
{
	/// <summary>
	/// NONE keeps Start waiting; SPRITE targets an Image component, TEXTURE a RawImage.
	/// </summary>
	public enum TYPE
	{
		NONE,
		SPRITE,
		TEXTURE,
	}

    /// <summary>
    /// Values compared against the integer assetType field.
    /// </summary>
    private enum ICON_TYPE
    {
        PURCHASE_ITEM = 1, // 購入アイテム
        STAMINA_ITEM = 2,  // スタミナアイテム
        RUNE = 3,  // ルーン
        ARTIFACT = 4,  // 神器
        EXP_ITEM = 5, // 経験値アイテム
        BREAK_LIMIT_ITEM = 6, // 限界突破アイテム
        UNIT = 7, // ユニット
        ACCESSORY = 8, // アクセサリ
        SKILL_BOOK = 9, // スキルブック
        JOB_POINT = 10, // ジョブポイント
    }

	public  TYPE type;
	/// <summary>
	/// Read only for UNIT, where it is cast to int to build the unit icon path.
	/// </summary>
	public  long id;
	public  int assetType;

	/// <summary>
	/// Yields each frame while type is NONE, so type can be assigned after the component has
	/// started and loading begins on the first frame it differs.
	/// </summary>
	private IEnumerator Start()
	{
		while (type == TYPE.NONE)
			yield return 0;

		switch (type)
		{
			case TYPE.SPRITE: StartCoroutine(this.GetSprite()); break;
			case TYPE.TEXTURE: StartCoroutine(this.GetTexture()); break;
		}
	}

	/// <summary>
	/// Maps assetType to a load path, and unknown values fall to the default path. For assetType 7
	/// the path comes from IconLoader using id with a second argument of 0. For 3 it is the rune
	/// path.
	/// </summary>
	private string GetUrl()
	{
		string url = string.Empty;

		switch(assetType)
		{
			case (int)ICON_TYPE.UNIT:
                UnitAssetPath unitAssetPath = new UnitAssetPath((int)id, 0);
                url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitAssetPath);
				break;
			case (int)ICON_TYPE.PURCHASE_ITEM:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			case (int)ICON_TYPE.STAMINA_ITEM:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			case (int)ICON_TYPE.ACCESSORY:
				url = "/Image/icon/Equip/eq0001_tex";
				break;

			case (int)ICON_TYPE.SKILL_BOOK:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			case (int)ICON_TYPE.BREAK_LIMIT_ITEM:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			case (int)ICON_TYPE.EXP_ITEM:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			case (int)ICON_TYPE.JOB_POINT:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;

			case (int)ICON_TYPE.ARTIFACT:
                url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
			
            case (int)ICON_TYPE.RUNE:
				url = "/Image/icon/Rune/ru0001_tex";
				break;
			default:
				url = "/Image/illust/Icon_128/ico_dummy01_128";
				break;
		}

		return url;
	}

	/// <summary>
	/// Only UNIT, ACCESSORY and RUNE go through the network; every other type skips the download.
	/// </summary>
	private bool IsAsset()
	{
		switch (assetType)
		{
			case (int)ICON_TYPE.UNIT:
			case (int)ICON_TYPE.ACCESSORY:
            case (int)ICON_TYPE.RUNE:
				return true;
			default:
				return false;
		}
	}

	private IEnumerator GetSprite()
	{
		Image img = this.gameObject.GetComponent<Image>();

		if (IsAsset())
		{
			var url = GetUrl();
			// Polls IsDone once per frame; the using block disposes the request after the texture
			// has been taken.
			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
			{
				while(nr.IsDone == false)
				{
					yield return 0;
				}
			
				if (nr.AssetBundle != null)
				{
					// The result is cast to Texture2D and wrapped in a sprite covering the whole
					// texture with a centered pivot; a null result leaves the current sprite
					// unchanged.
					var texture = (Texture2D)nr.AssetBundle;
					var rect = new Rect(0, 0, texture.width, texture.height);
					var sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
					img.sprite = sp;
				}
			}
		}

		// Removes only this component, not the GameObject, whether the load ran or was skipped.
		Destroy(this);
	}

	private IEnumerator GetTexture()
	{
		RawImage img = this.gameObject.GetComponent<RawImage>();
		// Without a RawImage the coroutine ends here and the component is not destroyed.
		if (img == null)
			yield break;

		var url = GetUrl();
		if (IsAsset())
		{
			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url))
			{
				while(nr.IsDone == false)
				{
					yield return 0;
				}
			
				if (nr.AssetBundle != null)
				{
					var texture = (Texture2D)nr.AssetBundle;
					img.texture = texture;
				}
			}
		}
		else 
		{
			// Non-downloaded types use shared textures: EXP_ITEM and BREAK_LIMIT_ITEM have their
			// own, every other type gets rapisTex.
			switch (assetType)
			{
				case (int)ICON_TYPE.EXP_ITEM: img.texture = SingletonMonoBehaviour<MypageObject>.Instance.expItemTex; break;
				case (int)ICON_TYPE.BREAK_LIMIT_ITEM:    img.texture = SingletonMonoBehaviour<MypageObject>.Instance.limitBreakTex; break;
				default: img.texture = SingletonMonoBehaviour<MypageObject>.Instance.rapisTex;    break;
			}
		}

		Destroy(this);
	}
}
