/*
 * Chooses how to show an asset on a UI image from an asset type number and an id. Some types get a
 * fixed texture from the inspector fields; others get a path that is handed to a
 * UIAssetLoadController found on or added to the image. DownLoadRawImage does the display work,
 * WaitDownLoadRawImage defers it until the image's parent is active, and GetLoadRawImagePath
 * returns the same paths as strings for callers that load them themselves. The unit path getters
 * share one rule, adding an _s segment only when the skin id is non-zero, and the unit and skin
 * icon cases reach them through GameManager's IconLoader. GetItemName, IsDetailPop and
 * SetElementIcon answer name, detail and element-sprite questions from the same type and id
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

/// <summary>
/// mst_asset_typeのtypeに基づいて表示アイテム（アセット）の種類を判別し
/// URL取得、Load処理などを行うクラス
/// </summary>
public partial class AssetIconLoader : MonoBehaviourCustom {
	
	/// <summary>
	/// Fixed textures assigned directly, with no load, for the gacha ticket, EXP and break-limit
	/// types in DownLoadRawImage and GetLoadRawImagePath.
	/// </summary>
	public Texture2D PURCHASE_ITEM;
	public Texture2D EXP_ITEM;
	public Texture2D BREAK_LIMIT_ITEM;

	/// <summary>
	/// ジョブ用アイコンリスト
	/// </summary>
    public List<Texture2D> JP = new List<Texture2D>();
    /// <summary>
    /// 属性用Spriteリスト
    /// 0:対象なし,1:火属性,2:氷属性,3:風属性,4:土属性,5:光属性,6:闇属性
    /// </summary>
    public List<Sprite> Element = new List<Sprite>();

	/// <summary>
	/// アイテム画像をロードして指定IMGのテクスチャにする
	/// </summary>
    public IEnumerator WaitDownLoadRawImage(RawImage image,int type,int id,bool notAlfaZero = false)
	{
		//中止判定　画像がもういないよ
		if(image.gameObject.transform.parent == null)yield break;
		
		// Polls once per frame while the parent stays inactive, so the load only starts once the
		// parent is active; an image destroyed during the wait ends the coroutine without loading.
		while(!image.gameObject.transform.parent.gameObject.activeSelf)
		{
			//中止判定　画像がもういないよ
			if(image == null)yield break;
			
			yield return 0;
		}
		
		// Called directly rather than yielded, so the coroutine ends as soon as the load has been
		// requested.
		DownLoadRawImage(image,type,id,notAlfaZero);
	}

	/// <summary>
	/// アイテム画像をロードして指定IMGのテクスチャにする
	/// </summary>
	public void DownLoadRawImage(RawImage image,int type,int id,bool notAlfaZero = false)
	{
		// A missing image is ignored; type and id are not checked before the switch below.
		if(image == null)return;
		
		//白Texterはアルファする為にマテリアルが必要
		image.material = new Material(GameUIManager.Instance.IconMaterial);
		
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		// At most one controller is kept per image: an existing one is reused and one is added
		// only when absent, so repeated calls drive the same loader.
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}


		// Each type either assigns a ready texture, or calls DestroyAssetLoadParentObj on the
		// controller and then Load with a path built from the id. The material set above stays in
		// place unless a case replaces or clears it.
		switch(type)
		{
			//ガチャアイテム
			case (int)AssetIconLoader.ASSET_TYPE.GACHA_TICKET_ITEM:
				// Fixed-texture types never call the controller, so whatever it loaded earlier for
				// this image is not cleared here.
				image.texture = PURCHASE_ITEM;

				break;

			//魔晶石
			case (int)AssetIconLoader.ASSET_TYPE.CRYSTAL_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                // The item list is indexed by the id itself, while the master data below is looked
                // up by id.ToString(). The path uses the id stored in the found record, formatted
                // with Complete(4).
                loaderComponent.Load("/Image/icon/Item/ci" + GameDataManager.Instance.itemData.itemData[id].id.Complete(4) + "_tex", notAlfaZero);
				break;

			//ルーン
			case (int)AssetIconLoader.ASSET_TYPE.RUNE_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                loaderComponent.Load("/Image/icon/Rune/ru" + CacheManager.RuneMasterData[id.ToString()].id.Complete(4) + "_tex", notAlfaZero);
				break;

			//装備
			case (int)AssetIconLoader.ASSET_TYPE.EQUIP_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                // The equip, awakening, guild, shop and sp paths use the given id directly, with
                // no master data lookup.
                loaderComponent.Load("/Image/icon/Equip/eq" + id.Complete(4) + "_tex", notAlfaZero);
                break;

			//経験値アイテム
			case (int)AssetIconLoader.ASSET_TYPE.EXP_ITEM:
				image.texture = EXP_ITEM;
				break;

			//CL用アイテム
			case (int)AssetIconLoader.ASSET_TYPE.BREAK_LIMIT_ITEM:
				image.texture = BREAK_LIMIT_ITEM;
				break;

			//ユニットアイコン
		case (int)AssetIconLoader.ASSET_TYPE.UNIT_ICON:

			// The shared UnitIconMaterial has its _MainTex cleared, and that change stays on the
			// shared material. A copy is then made so that setting _AlphaTex affects only this
			// image, and the _AlphaTex read first is written back onto the copy.
			Texture maintex = GameUIManager.Instance.UnitIconMaterial.GetTexture("_AlphaTex");

			GameUIManager.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
			image.material = GameUIManager.Instance.UnitIconMaterial;
			image.material = new Material(image.material);
			image.material.SetTexture("_AlphaTex", maintex);

				loaderComponent.DestroyAssetLoadParentObj();
				// Skin 0 makes GetUnitIconPath take its plain unit branch.
				UnitAssetPath unit = new UnitAssetPath(CacheManager.UnitMasterData[id.ToString()].id, 0);
				loaderComponent.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unit), notAlfaZero);

				break;
			//JobIcon
			case (int)AssetIconLoader.ASSET_TYPE.JOB_ICON:
				// The id is shifted by one, so id 3 reads JP[2] when the list holds at least three
				// textures; otherwise the image is left unchanged. Clearing the material shows the
				// texture without the icon material.
				if (JP.Count > id - 1)
				{
					image.texture = JP[id - 1];
					image.material = null;
				}

				break;

			//EventItem
			case (int)AssetIconLoader.ASSET_TYPE.EVENT_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                loaderComponent.Load("/Image/icon/EventItem/ei" + CacheManager.EventItemMasterData[id.ToString()].id.Complete(4) + "_tex", notAlfaZero);
				break;

			//EventProfileIcon
			case (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
				loaderComponent.DestroyAssetLoadParentObj();

				string eventProfileURL = "/Image/icon/User2/pe" + (CacheManager.IconsMasterData[id.ToString()].id).Complete(4) + "_tex";
                // This case and the guild, shop and sp cases call Load without notAlfaZero, so the
                // caller's flag is not passed on for them.
                loaderComponent.Load(eventProfileURL);

				break;

			//討伐ポイント
			case (int)AssetIconLoader.ASSET_TYPE.HUNTING_POINT:
				loaderComponent.DestroyAssetLoadParentObj();
				// Uses the shared halfTexMaterial itself, not a copy, together with the shared
				// raid texture.
				image.material = GameUIManager.Instance.halfTexMaterial;
				image.texture = GameUIManager.Instance.RaidIconTex;
				break;

			//コネクトライブ武器
			case (int)AssetIconLoader.ASSET_TYPE.CLIVE_WEAPON_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                loaderComponent.Load("/Image/icon/Weapon/wi" + CacheManager.WeaponMasterData[id.ToString()].id.Complete(4) + "_tex", notAlfaZero);
				break;

			//[NGUI]クランアイコン
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_PROFILE_ICON:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
				loaderComponent.DestroyAssetLoadParentObj();
				loaderComponent.Load("/Image/icon/GuildIcon/ig" + id.Complete(4) + "_tex");
				break;
			//ユニオンポイント
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_FACILITY_POINT:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
				loaderComponent.DestroyAssetLoadParentObj();
				// The facility point path is fixed and ignores id.
				loaderComponent.Load("/Image/icon/GuildFacilityPoint/pg_facility_tex");
				break;
			//ユニオンレイドポイント
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_RAID_POINT:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
				loaderComponent.DestroyAssetLoadParentObj();
				loaderComponent.Load("/Image/icon/GuildRaidPoint/pg" + id.Complete(4) + "_raid_tex");
				break;
			//覚醒アイテム
			case (int)AssetIconLoader.ASSET_TYPE.AWAKENING_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
                loaderComponent.Load("/Image/icon/Awakening/ia" + id.Complete(4) + "_tex", notAlfaZero);
				break;
			//スキンアイコン
			case (int)AssetIconLoader.ASSET_TYPE.SKIN_ICON:

			Texture stmaintex = GameUIManager.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
			GameUIManager.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
			image.material = GameUIManager.Instance.UnitIconMaterial;
			image.material = new Material(image.material);
			image.material.SetTexture("_AlphaTex", stmaintex);

			loaderComponent.DestroyAssetLoadParentObj();
			// The skin record gives a chara_id, which selects the unit record whose id becomes
			// unit_id. The skin id is kept as skin_id, so GetUnitIconPath takes its _s branch
			// whenever id is non-zero.
			UnitAssetPath skin = new UnitAssetPath(CacheManager.UnitMasterData[CacheManager.SkinMasterData[id.ToString()].chara_id.ToString()].id, id);
			loaderComponent.Load(GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(skin), notAlfaZero);
				break;
			//ショップアイテム
			case (int)AssetIconLoader.ASSET_TYPE.SHOP_ITEM:
				loaderComponent.DestroyAssetLoadParentObj();
				loaderComponent.Load("/Image/icon/ShopItem/cs" + id.Complete(4) + "_tex");
				break;
			//スピリットアイテム
			case (int)AssetIconLoader.ASSET_TYPE.SP_ITEM:
				image.material = null;
				loaderComponent.DestroyAssetLoadParentObj();
                loaderComponent.Load("/Image/icon/SpItem/si" + id.Complete(4) + "_tex");
                break;
			// Unknown types deactivate the image's GameObject, and nothing here reactivates it.
			default:
				//アクティブが外れているオブジェクトに関しては非表示
				image.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Skin 0 gives the base unit path; any other skin inserts _s plus the skin id before the
	/// suffix. Every path getter below uses the same split.
	/// </summary>
	public string GetUnitUpperBodyAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/UpperBody_1024/un" + unitAsset.unit_id.Complete(4) + "_up_c_tex";
		}
		else
		{
			return  "/Image/illust/UpperBody_1024/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_up_c_tex";
		}
	}

	/// <summary>
	/// Same as GetUnitUpperBodyAssetPath except for the _up_a_tex suffix.
	/// </summary>
	public string GetAlfaUnitUpperBodyAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/UpperBody_1024/un" + unitAsset.unit_id.Complete(4) + "_up_a_tex";
		}
		else
		{
			return  "/Image/illust/UpperBody_1024/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_up_a_tex";
		}
	}

	/// <summary>
	/// Full_2048 folder; the Alfa variant below differs only in _a_ versus _c_.
	/// </summary>
	public string GetUnitFullAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/Full_2048/un" + unitAsset.unit_id.Complete(4) + "_full_c_tex";
		}
		else
		{
			return  "/Image/illust/Full_2048/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_full_c_tex";
		}
	}

	public string GetAlfaUnitFullAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/Full_2048/un" + unitAsset.unit_id.Complete(4) + "_full_a_tex";
		}
		else
		{
			return  "/Image/illust/Full_2048/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_full_a_tex";
		}
	}

	/// <summary>
	/// Used by the unit and skin icon cases of DownLoadRawImage and GetLoadRawImagePath through
	/// GameManager's IconLoader.
	/// </summary>
	public string GetUnitIconPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/Icon_128/un" + unitAsset.unit_id.Complete(4) + "_mini_tex";
		}
		else
		{
			return  "/Image/illust/Icon_128/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_mini_tex";
		}
	}

	/// <summary>
	/// The small and big tanzaku paths differ in folder and in the 01 or 02 suffix.
	/// </summary>
	public string GetUnitTanzakuSmallAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/tanzaku_256/un" + unitAsset.unit_id.Complete(4) + "_tanzaku01_tex";
		}
		else
		{
			return  "/Image/illust/tanzaku_256/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_tanzaku01_tex";
		}
	}

	public string GetUnitTanzakuBigAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Image/illust/tanzaku_512/un" + unitAsset.unit_id.Complete(4) + "_tanzaku02_tex";
		}
		else
		{
			return  "/Image/illust/tanzaku_512/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_tanzaku02_tex";
		}
	}

	/// <summary>
	/// Unlike the image paths, this one has no _tex suffix.
	/// </summary>
	public string GetUnitMaterialAssetPath(UnitAssetPath unitAsset)
	{
		if(unitAsset.skin_id == 0)
		{
			return  "/Adventure/illust_material/un" + unitAsset.unit_id.Complete(4) + "_m";
		}
		else
		{
			return  "/Adventure/illust_material/un" + unitAsset.unit_id.Complete(4) + "_s" + unitAsset.skin_id.Complete(4) + "_m";
		}

	}

	/// <summary>
	/// Takes plain ints instead of a UnitAssetPath; the emotion id segment comes after the optional
	/// skin segment.
	/// </summary>
	public string GetUnitEmotionAssetPath(int unit_id,int skin_id,int emo_id)
	{
		if(skin_id == 0)
		{
			return  "/Adventure/illust_emotion/un" + unit_id.Complete(4) + "_em" + emo_id.Complete(4) + "_c_tex";
		}
		else
		{
			return  "/Adventure/illust_emotion/un" + unit_id.Complete(4) + "_s" + skin_id.Complete(4) + "_em" + emo_id.Complete(4) + "_c_tex";
		}

	}

	/// <summary>
	/// Same as GetUnitEmotionAssetPath except for the _a_tex suffix.
	/// </summary>
	public string GetUnitEmotionAlphaAssetPath(int unit_id,int skin_id,int emo_id)
	{
		if(skin_id == 0)
		{
			return  "/Adventure/illust_emotion/un" + unit_id.Complete(4) + "_em" + emo_id.Complete(4) + "_a_tex";
		}
		else
		{
			return  "/Adventure/illust_emotion/un" + unit_id.Complete(4) + "_s" + skin_id.Complete(4) + "_em" + emo_id.Complete(4) + "_a_tex";
		}
	}

	/// <summary>
	/// Returns false for exactly the seven types listed. Every other value returns true, including
	/// numbers that match no type.
	/// </summary>
	public bool IsDetailPop(int asset_type_id)
	{
		switch(asset_type_id)
		{
		//ガチャポートは対象外
		case (int)AssetIconLoader.ASSET_TYPE.GACHA_TICKET_ITEM:
			//EXPアイテムは対象外
		case (int)AssetIconLoader.ASSET_TYPE.EXP_ITEM:
			//LCアイテムは対象外
		case (int)AssetIconLoader.ASSET_TYPE.BREAK_LIMIT_ITEM:
			//ジョブは対象外
		case (int)AssetIconLoader.ASSET_TYPE.JOB_ICON:
			//討伐ポイントは対象外
		case (int)AssetIconLoader.ASSET_TYPE.HUNTING_POINT:
			//クランイベント討伐ポイントは対象外
		case (int)AssetIconLoader.ASSET_TYPE.GUILD_FACILITY_POINT:
			//クランレイド討伐ポイントは対象外
		case (int)AssetIconLoader.ASSET_TYPE.GUILD_RAID_POINT:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// ジョブアイコンのダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadJobIcon(RawImage image,int id)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		// This and the labo, gimmick, stack and frame methods below share the find-or-add step of
		// DownLoadRawImage but have no null guard, so image must be non-null. None of them changes
		// the material or passes notAlfaZero.
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		// The path is built from id alone, with no master data lookup.
		loaderComponent.Load("/Image/icon/job_mini/jo" + id.Complete(4) + "_mini_tex");
	}

	/// <summary>
	/// ラボ画像のダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadLaboImage(RawImage image,int id)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		// The labo image and labo icon share the Ui_bg/Tex folder and differ only by the _icon
		// segment.
		loaderComponent.Load("/Image/Ui_bg/Tex/bo" + id.Complete(4) + "_tex");
	}

	/// <summary>
	/// ラボアイコンのダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadLaboIcon(RawImage image,int id)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		loaderComponent.Load("/Image/Ui_bg/Tex/bo" + id.Complete(4) + "_icon_tex");
	}

	/// <summary>
	/// ギミック画像のダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadGimmickImage(RawImage image,int id)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		// The path takes the gimmick's category id and gimmick_value1 from the same master record,
		// looked up twice by id.ToString(); id itself does not appear in the path.
		loaderComponent.Load("/Image/icon/Gimmick/gm" + CacheManager.GimmickMasterData[id.ToString()].gimmick_category_id.Complete(4) + "_" + CacheManager.GimmickMasterData[id.ToString()].gimmick_value1.Complete(4) + "_tex");
	}

	/// <summary>
	/// ギミックのレベル枠の代入
	/// </summary>
	/// <param name="image">Image</param>
	/// <param name="lv">Lv</param>
	public void DownLoadGimmickFrameImage(RawImage image,int lv)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		// Frame images are chosen by level, not by gimmick id.
		loaderComponent.Load("/Image/icon/Gimmick/Frame/gm" + lv.Complete(4) + "_lv_tex");
	}

	/// <summary>
	/// 重ねがけギミック画像のダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadStackImage(RawImage image,int id)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		// The stack image and its level frame below use the Stack folder and its Frame subfolder,
		// keyed by id and by level.
		loaderComponent.Load("/Image/icon/Stack/gs" + id.Complete(4) + "_tex");
	}

	/// <summary>
	/// 重ねがけギミックのLv枠画像のダウンロード
	/// </summary>
	/// <param name="image">Image.</param>
	public void DownLoadStackFrameImage(RawImage image,int lv)
	{
		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}

		loaderComponent.DestroyAssetLoadParentObj();
		loaderComponent.Load("/Image/icon/Stack/Frame/gs" + lv.Complete(4) + "_lv_tex");
	}


	/// <summary>
	/// 属性アイコンを代入する
	/// </summary>
	/// <param name="image">Image.</param>
	/// <param name="id">Identifier.</param>
	public void SetElementIcon(Image image,int id)
	{
		// Ids 0 to 5 select Element[id], so the list needs at least six sprites; any other id
		// clears the sprite to null.
		switch(id)
		{
		//対象なし
		case 0:
			image.sprite = Element[0];
			break;
		//大属性 火
		case 1:
			image.sprite = Element[1];
			break;
		//大属性 氷
		case 2:
			image.sprite = Element[2];
			break;
		//大属性 風
		case 3:
			image.sprite = Element[3];
			break;
		//大属性 土
		case 4:
			image.sprite = Element[4];
			break;
		//大属性 光
		case 5:
			image.sprite = Element[5];
			break;
		default:
			image.sprite = null;
			break;
		}
	}

	/// <summary>
	/// デバフアイコンをダウンロード
	/// </summary>
	/// <param name="image">アイコンを下ロードするRawImage</param>
	/// <param name="id">アセットのマスタデータのId</param>
	public void LoadDebuffIcon(RawImage image, int id)
	{
		// A null image is ignored, as in DownLoadRawImage; otherwise this follows the same
		// clear-then-Load steps with a Status folder path.
		if (image == null)
		{
			return;
		}

		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if (loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}


		loaderComponent.DestroyAssetLoadParentObj();
		loaderComponent.Load("/Image/icon/Status/id" + id.Complete(4) + "_tex");
	}

	/// <summary>
	/// 各アイテムのDBのIDからassetbundleのpath名を返す
	/// </summary>
	/// <returns>The load raw image path.</returns>
	/// <param name="image">Image.</param>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	public string GetLoadRawImagePath(RawImage image,int type,int id)
	{
		// A null image yields string.Empty.
		if(image == null)return string.Empty;

		//デフォルトがtexture2dの場合、gameobjectの非アクティブ時（assetbundle読み込みコルーチンが中断する為に）
		//読み込みが完了しないので、重複するがアイコンローダーを操作
		UIAssetLoadController loaderComponent = image.GetComponent<UIAssetLoadController>();
		if(loaderComponent == null)
		{
			loaderComponent = image.gameObject.AddComponent<UIAssetLoadController>();
		}


		// The path cases mirror DownLoadRawImage. Cases with a fixed texture or no path set the
		// image directly, break, and end with string.Empty, so callers must treat an empty result
		// as nothing to load. Some cases still change the image's material or texture as a side
		// effect.
		switch(type)
		{
			//ガチャアイテム
			case (int)AssetIconLoader.ASSET_TYPE.GACHA_TICKET_ITEM:
				image.texture = PURCHASE_ITEM;
				break;

			//魔晶石
			case (int)AssetIconLoader.ASSET_TYPE.CRYSTAL_ITEM:
                return "/Image/icon/Item/ci" + GameDataManager.Instance.itemData.itemData[id].id.Complete(4) + "_tex";

			//ルーン
			case (int)AssetIconLoader.ASSET_TYPE.RUNE_ITEM:
                return "/Image/icon/Rune/ru" + CacheManager.RuneMasterData[id.ToString()].id.Complete(4) + "_tex";

			//装備
			case (int)AssetIconLoader.ASSET_TYPE.EQUIP_ITEM:
                return "/Image/icon/Equip/eq" + id.Complete(4) + "_tex";

			//経験値アイテム
			case (int)AssetIconLoader.ASSET_TYPE.EXP_ITEM:
				image.texture = EXP_ITEM;
				break;

			//CL用アイテム
			case (int)AssetIconLoader.ASSET_TYPE.BREAK_LIMIT_ITEM:
				image.texture = BREAK_LIMIT_ITEM;
				break;

			//ユニットアイコン
		case (int)AssetIconLoader.ASSET_TYPE.UNIT_ICON:
			UnitAssetPath unit = new UnitAssetPath(CacheManager.UnitMasterData[id.ToString()].id, 0);
			return GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unit);

			//JobIcon
			case (int)AssetIconLoader.ASSET_TYPE.JOB_ICON:
				// Job icons produce no path and leave the image unchanged.
				break;

			//EventItem
			case (int)AssetIconLoader.ASSET_TYPE.EVENT_ITEM:
                return "/Image/icon/EventItem/ei" + CacheManager.EventItemMasterData[id.ToString()].id.Complete(4) + "_tex";

				//EventProfileIcon
			case (int)AssetIconLoader.ASSET_TYPE.EVENT_PROFILE_ICON:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
                return "/Image/icon/User2/pe" + (CacheManager.IconsMasterData[id.ToString()].id).Complete(4) + "_tex";

				//討伐ポイント
			case (int)AssetIconLoader.ASSET_TYPE.HUNTING_POINT:
				// Here the type gets UserIconMaterial, while DownLoadRawImage uses halfTexMaterial
				// for it.
				image.material = GameUIManager.Instance.UserIconMaterial;
				image.texture = GameUIManager.Instance.RaidIconTex;
				break;

			//コネクトライブ武器
			case (int)AssetIconLoader.ASSET_TYPE.CLIVE_WEAPON_ITEM:
                return "/Image/icon/Weapon/wi" + CacheManager.WeaponMasterData[id.ToString()].id.Complete(4) + "_tex";

			//[NGUI]クランアイコン
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_PROFILE_ICON:
				return "/Image/icon/GuildIcon/ig" + id.Complete(4) + "_tex";
			//ユニオンポイント
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_FACILITY_POINT:
				return "/Image/icon/GuildFacilityPoint/pg_facility_tex";
			//ユニオンレイドポイント
			case (int)AssetIconLoader.ASSET_TYPE.GUILD_RAID_POINT:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
				return "/Image/icon/GuildRaidPoint/pg" + id.Complete(4) + "_raid_tex";
			//覚醒アイテム
			case (int)AssetIconLoader.ASSET_TYPE.AWAKENING_ITEM:
                return "/Image/icon/Awakening/ia" + id.Complete(4) + "_tex";
			//スキンアイコン
			case (int)AssetIconLoader.ASSET_TYPE.SKIN_ICON:
			// Here chara_id goes straight into UnitAssetPath, without the UnitMasterData lookup
			// that DownLoadRawImage performs.
			UnitAssetPath skin = new UnitAssetPath(CacheManager.SkinMasterData[id.ToString()].chara_id, id);
			return GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(skin);
			//ショップアイテム
			case (int)AssetIconLoader.ASSET_TYPE.SHOP_ITEM:
                return "/Image/icon/ShopItem/cs" + id.Complete(4) + "_tex";
			//スピリットアイテムアイテム
			case (int)AssetIconLoader.ASSET_TYPE.SP_ITEM:
				//白Texterはアルファする為にマテリアルが必要
				image.material = null;
                return "/Image/icon/SpItem/si" + id.Complete(4) + "_tex";

			// Unknown types hide the image and fall through to the empty result.
			default:
				//アクティブが外れているオブジェクトに関しては非表示
				image.gameObject.SetActive(false);
				break;
		}

		return string.Empty;
	}

    /// <summary>
    /// アイテムの名前を取得する
    /// </summary>
    /// <returns>アイテムの名前</returns>
    /// <param name="type">アイテムの種類</param>
    /// <param name="id">アイテムのマスタデータのID</param>
    public string GetItemName(int type, int id)
    {
        // Types are matched by literal numbers rather than ASSET_TYPE members. Cases 1, 5, 6, 11
        // and 15 return fixed text; the others read a name from master data by id.
        switch (type)
        {
          	//魔晶石
			case 1:
                return "ジェム";

			//アイテム
			case 2:
                // Indexed by id itself, like the crystal item path.
                return GameDataManager.Instance.itemData.itemData[id].name;

			//ルーン
			case 3:
				return CacheManager.RuneMasterData[id.ToString()].name;

			case 4:
				string equipmentName = string.Empty;
                // Scans every entry of every group without stopping, so if several entries share
                // the id, the last one visited wins; no match returns string.Empty.
                foreach (var data in CacheManager.AccessoryUpgradeMasterData)
				{
                    foreach (var item in data.Value)
					{
						if (id == item.Value.id)
						{
                            equipmentName = item.Value.name;
						}
					}
				}
                return equipmentName;

            //ソウルクリスタル
			case 5:
                return "ソウルクリスタル";
            
            //経験値アイテム
			case 6:
                return "妖精の涙";
            
            //ユニット
			case 7:
				return CacheManager.UnitMasterData[id.ToString()].name;
            
            //ジョブアイコン
			case 8:
				return CacheManager.JobCategoryMasterData[id.ToString()].name;

			//EventItem
			case 9:
				return CacheManager.EventItemMasterData[id.ToString()].name;
            
            //プロフィールアイコン
			case 10:
				return CacheManager.IconsMasterData[id.ToString()].name;
            
            //討伐ポイント
			case 11:
                return "討伐ポイント";

			//コネクトライブ武器
			case 12:
                return CacheManager.WeaponMasterData[id.ToString()].name;
            
            //[NGUI]クランアイコン
			case 13:
                return CacheManager.GuildIconsMasterData[id.ToString()].name;
            
            //ユニオンポイント
			case 15:
                return "ユニオンメダル";

			//ユニオンレイドポイント
			case 14:
                return CacheManager.DimensionKeyMasterData[id.ToString()].name;
            
            //覚醒アイテム
			case 16:
				return CacheManager.AwakeningItemMasterData[id.ToString()].name;
            
            //スキンアイコン
			case 17:
				return CacheManager.SkinMasterData[id.ToString()].skin_name;
            
            //ショップアイテム
			case 50:
                // Shop items have no name here and get the same empty result as unknown types.
                return string.Empty;
            
			default:
                return string.Empty;
        }
    }
}
