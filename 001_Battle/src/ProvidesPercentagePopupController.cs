/*
 * Builds the gacha rate popup. Init starts a coroutine that waits one frame, then wires the close
 * button, fills the placeholders in the caution text, lays out the single-draw rates, lays out the
 * ten-draw or step rates, and toggles the pickup list for each rarity. Each rate row is
 * instantiated from a prefab. Single-draw and step rows go under rarityObj, and ten-draw rows go
 * under rarityObj2. The single-draw pass stores its percentages in fields that the ten-draw pass
 * compares against, so the call order inside the coroutine matters. Close plays the exit animation
 * through the popup manager and then destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ProvidesPercentagePopupController : MonoBehaviour
{
	//レアリティがnない時に作成
	[SerializeField]
	private GameObject rarityObj;

	[SerializeField]
	private Text rarityObjTitle;

	//10連レアリティがあると作る
	[SerializeField]
	private GameObject rarityObj2;

	//星のテキスト入れる
	[SerializeField]
	private GameObject stepStrPre;

	//排出確率のテキスト
	[SerializeField]
	private GameObject emissionRatePre;

	//レアリティ単体
	[SerializeField]
	private GameObject rarityBasePre;

	//10連1枠の内容
	[SerializeField]
	private GameObject rarity1Content;
	[SerializeField]
	private GameObject rarity2Content;
	[SerializeField]
	private GameObject rarity3Content;
	[SerializeField]
	private GameObject rarity4Content;

	//1枠内、空の時に出すテキスト
	[SerializeField]
	private GameObject rarity1EmptyText;
	[SerializeField]
	private GameObject rarity2EmptyText;
	[SerializeField]
	private GameObject rarity3EmptyText;
	[SerializeField]
	private GameObject rarity4EmptyText;

	//キャプションテキスト
	[SerializeField]
	private Text cautionText;

	//中身の長さでスクロールバー
	[SerializeField]
	private Scrollbar scrollbar;

	//ずっと追従するとこ、被らせないようとりあえず
	[SerializeField]
	private GameObject content;

	[SerializeField]
	private Button closeButton;

	[SerializeField]
	private Animator anim;


	//単発でレアリティの数値が被ってる時のやつ
	private int OneRarityPar1;
	private int OneRarityPar2;
	private int OneRarityPar3;
	private int OneRarityPar4;

	//単発ステップアップ後の初ステ中のデフォルト値
	private int defOneRarityPar1;
	private int defOneRarityPar2;
	private int defOneRarityPar3;
	private int defOneRarityPar4;

	public void Init( GachaDataModel data )
	{
		// The coroutine runs up to its first yield before Init returns, so all layout work happens
		// on the next frame.
		StartCoroutine( InitCoroutine( data ) );
	}
	
	private IEnumerator InitCoroutine( GachaDataModel data )
	{
		// Yields one frame, so nothing below runs until after Init and its caller have returned.
		yield return 0;

		CtrlCloseButton();
		SetCautionText();
		// SetText must run before SetTenText. The ten-draw branch decides whether to hide its
		// panel by comparing against the single-draw percentages that this call stores.
		SetText( data);
		SetTenText( data);
		// Runs last and depends only on data.pickups, so it is independent of the rate layout
		// above.
		SetUnitName( data);
	}

	//キャプションのテキスト作る
	private void SetCautionText()
	{
		// The caution text is a template containing {rare2}, {rare3} and {rare4}. Each is replaced
		// with the tears value stored under the keys "2", "3" and "4" in the master data. When
		// that data is null or empty, fixed fallback values are used instead.
		string text = cautionText.text;
		//石の数確保できてなかったら固定値代入
		if(CacheManager.GetTearsMasterData == null || CacheManager.GetTearsMasterData.Count == 0)
		{
			text = text.Replace( "{rare2}", "2" );
			text = text.Replace( "{rare3}", "5" );
			text = text.Replace( "{rare4}", "100" );
		}else
		{
			text = text.Replace( "{rare2}", CacheManager.GetTearsMasterData["2"].tears.ToString() );
			text = text.Replace( "{rare3}", CacheManager.GetTearsMasterData["3"].tears.ToString() );
			text = text.Replace( "{rare4}", CacheManager.GetTearsMasterData["4"].tears.ToString() );
		}

		cautionText.text = text;
	}

	//単発と10連のガチャ提供割合
	private void SetGachaPercent(string typeString, GachaDataModel data)
	{
		// detailModel is the rate being shown now, and defDetailModel is the baseline it is
		// compared with. Without a campaign, the "1" entry becomes detailModel only while stepFlg
		// is false. With a campaign, the campaign entry for this type is used. In both cases the
		// baseline is details[typeString]["default"].
		GachaDetailModel defDetailModel = null;
		GachaDetailModel detailModel = null;

		if(data.campaign.Count == 0)
		{
			//通常
			if(data.details.ContainsKey(typeString))
			{
				//ステップ中
				if(data.details[ typeString ].ContainsKey( "1" ) && !data.stepFlg )
				{
					detailModel = data.details[ typeString ][ "1" ];
				}

				//デフォルト
				if(data.details[ typeString ].ContainsKey( "default" ))
				{
					defDetailModel = data.details[ typeString ][ "default" ];
				}
			}
		}else
		{
			//キャンペーン中
			if(data.campaign.ContainsKey( typeString ))
			{
				detailModel = data.campaign[ typeString ];
			}

			//デフォルト
			if(data.details[ typeString ].ContainsKey( "default" ))
			{
				defDetailModel = data.details[ typeString ][ "default" ];
			}
		}
		

		//各レアリティのカラムを作る単発と10連で処理が違うが
		if(detailModel == null )
		{
			//キャンペーン中でない場合
			if(typeString == "1" )
			{
				//単発
				SetRarityText(defDetailModel.rarityList[ 0 ], null);
			}else
			{
				//10連
				SetTenRarityText(defDetailModel.rarityList, null);
			}
		}else
		{
			// With an override, the default model is passed as the baseline. For example, a
			// default of 3 and a campaign value of 6 for a rarity is rendered as "3% → 6%".
			if(typeString == "1" )
			{
				//単発
				SetRarityText(detailModel.rarityList[ 0 ], defDetailModel.rarityList[ 0 ]);
			}else
			{
				//10連
				SetTenRarityText(detailModel.rarityList, defDetailModel.rarityList);
			}
		}
	}

	/// <summary>
	/// Lists every step of step-up type "2". Keys other than "default" are numbered STEP1, STEP2
	/// and so on in the dictionary's key enumeration order. Each step gets a header and its rate
	/// rows under rarityObj. When the data has no type "2" entry, the ten-draw panel is hidden.
	/// </summary>
	private void SetStepRarityText( GachaDataModel data )
	{
		int typeInt = 2; //今後3とかで追加されるかも？

		if(data.details.ContainsKey( typeInt.ToString() ))
		{
			int stepNum = 1;
			foreach(string id in data.details[ typeInt.ToString() ].Keys)
			{
				if(id == "default")
				{
					continue;
				}
				SetStepRarityText( stepNum++, data.details[ typeInt.ToString() ][ id ].rarityList );
			}
		}else
		{
			rarityObj2.SetActive( false );
		}
	}

	//提供割合のセレクター
	private void SetText( GachaDataModel data )
	{
		// During step-up the single-draw section is not drawn here; the step rows come from
		// SetTenText instead.
		if(!IsStep( data ))
		{
			SetGachaPercent( "1", data );
		}
	}
	private void SetTenText( GachaDataModel data )
	{
		// Chooses between the normal ten-draw layout for type "2" and the per-step listing, using
		// the same IsStep test as SetText.
		if(!IsStep( data ))
		{
			SetGachaPercent( "2", data );
		}else
		{
			SetStepRarityText( data );
		}
	}

	/// <summary>
	/// Returns true while stepFlg is set, unless endFlg is nonzero and the user's challengeCount
	/// for this gacha's step draw type has reached 3. Missing user data counts as 0. For example,
	/// with endFlg 1 and challengeCount 3 the method returns false, so the popup falls back to the
	/// normal single-draw and ten-draw layout.
	/// </summary>
	private bool IsStep(GachaDataModel data)
	{
		//ステップ中かどうか判定
		if(!data.stepFlg)
		{
			return false;
		}

		//初ステかどうか判定
		if(data.endFlg != 0)
		{
			int stepType =  data.GetStepupDrawType();
			UserGachaData ugData = GameDataManager.Instance.userGachaData.GetGachaData( data.id, stepType );
			int challengeCount = (ugData == null) ? 0 : ugData.challengeCount;
			if(challengeCount >= 3)
			{
				return false;
			}
		}
		return true;
	}

	//単発用
	private void SetRarityText(GachaRarityModel rarity, GachaRarityModel defRarity)
	{
		// These are kept for IsSameRarity, which SetTenRarityText calls later in the same layout
		// pass.
		OneRarityPar1 = rarity.rarity01Per;
		OneRarityPar2 = rarity.rarity02Per;
		OneRarityPar3 = rarity.rarity03Per;
		OneRarityPar4 = rarity.rarity04Per;

		if(defRarity != null)
		{
			defOneRarityPar1 = defRarity.rarity01Per;
			defOneRarityPar2 = defRarity.rarity02Per;
			defOneRarityPar3 = defRarity.rarity03Per;
			defOneRarityPar4 = defRarity.rarity04Per;
		}

		string par1Str = string.Empty;
		string par2Str = string.Empty;
		string par3Str = string.Empty;
		string par4Str = string.Empty;

		// A "default% → " prefix is added only when the default is nonzero and differs from the
		// current value. For example, default 5 and current 10 give "5% → 10%", while default 10
		// and current 10 give just "10%".
		if(defRarity != null)
		{
			//通常starのデフォルト表記
			if(defRarity.rarity01Per != 0 && defRarity.rarity01Per != rarity.rarity01Per)
			{
				par1Str = defRarity.rarity01Per.ToString() + "% → ";
			}
			if(defRarity.rarity02Per != 0 && defRarity.rarity02Per != rarity.rarity02Per)
			{
				par2Str = defRarity.rarity02Per.ToString() + "% → ";
			}
			if(defRarity.rarity03Per != 0 && defRarity.rarity03Per != rarity.rarity03Per)
			{
				par3Str = defRarity.rarity03Per.ToString() + "% → ";
			}
			if(defRarity.rarity04Per != 0 && defRarity.rarity04Per != rarity.rarity04Per)
			{
				par4Str = defRarity.rarity04Per.ToString() + "% → ";
			}
		}

		//現ガチャ
		par1Str += rarity.rarity01Per.ToString()+ "%";
		par2Str += rarity.rarity02Per.ToString() + "%";
		par3Str += rarity.rarity03Per.ToString() + "%";
		par4Str += rarity.rarity04Per.ToString() + "%";

		// Rows are added from rarity 4 down to 1, so the highest rarity appears first. A rarity
		// whose current value is 0 gets no row, even if its default was nonzero.
		if(rarity.rarity04Per != 0) MakeRarityBase( 4, par4Str, rarityObj );
		if(rarity.rarity03Per != 0) MakeRarityBase( 3, par3Str, rarityObj );
		if(rarity.rarity02Per != 0) MakeRarityBase( 2, par2Str, rarityObj );
		if(rarity.rarity01Per != 0) MakeRarityBase( 1, par1Str, rarityObj );
	}

	//単発と10連の被り注意
	private bool IsSameRarity( List<GachaRarityModel> rarity)
	{
		// Returns true only if every slot matches all four stored single-draw percentages. An
		// empty list returns true.
		for(int i = 0; i < rarity.Count; i++)
		{
			if(OneRarityPar1 != rarity[ i ].rarity01Per)
			{
				return false;
			}
			if(OneRarityPar2 != rarity[ i ].rarity02Per)
			{
				return false;
			}
			if(OneRarityPar3 != rarity[ i ].rarity03Per)
			{
				return false;
			}
			if(OneRarityPar4 != rarity[ i ].rarity04Per)
			{
				return false;
			}
		}

		return true;
	}
	private bool IsSameDefRarity( List<GachaRarityModel> defRarity)
	{
		// Works like IsSameRarity but compares against the stored default single-draw percentages.
		// An empty list returns true.
		for(int i = 0; i < defRarity.Count; i++)
		{
			if(defOneRarityPar1 != defRarity[ i ].rarity01Per)
			{
				return false;
			}
			if(defOneRarityPar2 != defRarity[ i ].rarity02Per)
			{
				return false;
			}
			if(defOneRarityPar3 != defRarity[ i ].rarity03Per)
			{
				return false;
			}
			if(defOneRarityPar4 != defRarity[ i ].rarity04Per)
			{
				return false;
			}
		}

		return true;
	}

	//10連用の提供割合作成
	private void SetTenRarityText(List<GachaRarityModel> rarity, List<GachaRarityModel> defRarity)
	{
		//単発と提供割合が被っていて、スペシャルが含まれていなかれば空白にする
		if(IsSpecial( rarity ) || !IsSameRarity( rarity ))
		{
			// Reached when any slot is special or any slot differs from the single draw. The full
			// ten-draw breakdown is then drawn in its own panel.
			rarityObj2.SetActive( true );
			MakeTenRarity( rarity, rarityObj2 );
		}else
		{
			// At this point every slot equals the single draw. If default rates were supplied, the
			// panel stays only when they differ from the single draw's defaults, and it then shows
			// "default → current" rows. Otherwise the panel is hidden and the single-draw title is
			// replaced by a fixed title that covers both draws.
			if(defRarity != null && defRarity.Count > 0)
			{
				//キャンペーン
				if(IsSameDefRarity( defRarity ))
				{
					//元と被ってたら空白
					rarityObjTitle.text = "レアスカウト提供割合";
					rarityObj2.SetActive( false );
				}else
				{
					MakeCampaneTenRarity( rarity, defRarity, rarityObj2 );
				}
			}else
			{
				//単発と完全に被ったら空白
				rarityObjTitle.text = "レアスカウト提供割合";
				rarityObj2.SetActive( false );
			}
		}
	}

	//ステップ用
	private void SetStepRarityText(int stepNum, List<GachaRarityModel> rarity)
	{
		// This runs once per step. Setting the title and hiding rarityObj2 again on each call has
		// no further effect, and each step's header and rows are appended to rarityObj after the
		// previous step's.
		rarityObjTitle.text = "レアスカウト提供割合";
		rarityObj2.SetActive( false );
		MakeStepBase( "STEP" + stepNum, rarityObj );
		MakeTenRarity( rarity, rarityObj );
	}

	/// <summary>
	/// 10連キャンペーン中の提供割合
	/// </summary>

	private void MakeCampaneTenRarity( List<GachaRarityModel> list, List<GachaRarityModel> defList, GameObject parent )
	{
		// Only the first non-special slot is rendered; isChanged makes the loop skip every later
		// non-special slot, and special slots are ignored here. defList is indexed with the same i
		// as list, so it needs an entry at that index. For example, default 3 and current 6 give
		// "3% → 6%".
		string par1Str = string.Empty;
		string par2Str = string.Empty;
		string par3Str = string.Empty;
		string par4Str = string.Empty;
		bool isChanged = false;

		for(int i = 0; i < list.Count; i++)
		{
			if(!list[ i ].isSpecial)
			{
				if(isChanged)
				{
					continue;
				}

				if(defList != null)
				{
					if(defList[ i ].rarity01Per != 0 && defList[ i ].rarity01Per != list[ i ].rarity01Per)
					{
						par1Str = defList[ i ].rarity01Per.ToString() + "% → ";
					}
					if(defList[ i ].rarity02Per != 0 && defList[ i ].rarity02Per != list[ i ].rarity02Per)
					{
						par2Str = defList[ i ].rarity02Per.ToString() + "% → ";
					}
					if(defList[ i ].rarity03Per != 0 && defList[ i ].rarity03Per != list[ i ].rarity03Per)
					{
						par3Str = defList[ i ].rarity03Per.ToString() + "% → ";
					}
					if(defList[ i ].rarity04Per != 0 && defList[ i ].rarity04Per != list[ i ].rarity04Per)
					{
						par4Str = defList[ i ].rarity04Per.ToString() + "% → ";
					}
				}

				if(list[ i ].rarity01Per != 0)
				{
					par1Str += list[ i ].rarity01Per + "%";
				}
				if(list[ i ].rarity02Per != 0)
				{
					par2Str += list[ i ].rarity02Per + "%";
				}
				if(list[ i ].rarity03Per != 0)
				{
					par3Str += list[ i ].rarity03Per + "%";
				}
				if(list[ i ].rarity04Per != 0)
				{
					par4Str += list[ i ].rarity04Per + "%";
				}

				isChanged = true;
			}
		}

		// No rows are made when the list has no non-special slot.
		if(isChanged)
		{
			MakeRarityBase( 4, par4Str, parent );
			MakeRarityBase( 3, par3Str, parent );
			MakeRarityBase( 2, par2Str, parent );
			MakeRarityBase( 1, par1Str, parent );
		}
	}

	/// <summary>
	/// 10連の提供割合
	/// </summary>
	private void MakeTenRarity( List<GachaRarityModel> list, GameObject parent )
	{
		// The first non-special slot supplies the normal rows, and later non-special slots are
		// skipped. Special slots are collected into spList with duplicates removed, where slots
		// count as duplicates when all four percentages match.
		string par1Str = string.Empty;
		string par2Str = string.Empty;
		string par3Str = string.Empty;
		string par4Str = string.Empty;

		string spPar1Str = string.Empty;
		string spPar2Str = string.Empty;
		string spPar3Str = string.Empty;
		string spPar4Str = string.Empty;
		List<GachaRarityModel> spList = new List<GachaRarityModel>();

		//特別ガチャの被りを省きつつ特別ガチャ以外の提供割合を作成
		bool isChanged = false;
		for(int i = 0; i < list.Count; i++)
		{
			if(!list[ i ].isSpecial)
			{
				if(isChanged)
				{
					continue;
				}
				if(list[ i ].rarity01Per != 0)
				{
					par1Str += list[ i ].rarity01Per + "%";
				}
				if(list[ i ].rarity02Per != 0)
				{
					par2Str += list[ i ].rarity02Per + "%";
				}
				if(list[ i ].rarity03Per != 0)
				{
					par3Str += list[ i ].rarity03Per + "%";
				}
				if(list[ i ].rarity04Per != 0)
				{
					par4Str += list[ i ].rarity04Per + "%";
				}

				isChanged = true;
			}else
			{
				if(!IsHaveSameRarity( list[ i ], spList ))
				{
					spList.Add( list[ i ] );
				}
			}
		}

		//提供割合(通常)以外の提供割合が含まれていたら排出確率を作成
		if(spList.Count > 0 && isChanged)
		{
			// The normal-rate heading is added only when special patterns follow, so that the two
			// groups can be told apart.
			MakeEmissionRateBase( "通常排出確率", parent );
		}

		//Normalが含まれていたら作成
		if(isChanged)
		{
			// MakeRarityBase drops empty strings, so rarities at 0 produce no row.
			MakeRarityBase( 4, par4Str, parent );
			MakeRarityBase( 3, par3Str, parent );
			MakeRarityBase( 2, par2Str, parent );
			MakeRarityBase( 1, par1Str, parent );
		}

		//SPの作成
		for(int i = 0; i < spList.Count; i++)
		{
			// Each special pattern is rendered from fresh strings. A value of 100 shows fixed text
			// instead of "100%".
			spPar1Str = string.Empty;
			spPar2Str = string.Empty;
			spPar3Str = string.Empty;
			spPar4Str = string.Empty;

			if(spList[ i ].rarity01Per != 0)
			{
				spPar1Str += (spList[ i ].rarity01Per == 100) ? "確定" : spList[ i ].rarity01Per + "%";
			}
			if(spList[ i ].rarity02Per != 0)
			{
				spPar2Str += (spList[ i ].rarity02Per == 100) ? "確定" : spList[ i ].rarity02Per + "%";
			}
			if(spList[ i ].rarity03Per != 0)
			{
				spPar3Str += (spList[ i ].rarity03Per == 100) ? "確定" : spList[ i ].rarity03Per + "%";
			}
			if(spList[ i ].rarity04Per != 0)
			{
				spPar4Str += (spList[ i ].rarity04Per == 100) ? "確定" : spList[ i ].rarity04Per + "%";
			}

			// This count always includes the pattern's own slot, so it is at least 1. For example,
			// nine normal slots plus one special slot give the heading "1体のみ".
			int sameSpecialRarityCount = CountSameSpecialRarity( spList[ i ], list );
			// A single special pattern with no normal slot gets a generic heading instead of a
			// count.
			if(spList.Count == 1 && !isChanged)
			{
				MakeEmissionRateBase( "排出確率", parent );
			}
			else
			{
				MakeEmissionRateBase( sameSpecialRarityCount + "体のみ", parent );
			}
			MakeRarityBase( 4, spPar4Str, parent );
			MakeRarityBase( 3, spPar3Str, parent );
			MakeRarityBase( 2, spPar2Str, parent );
			MakeRarityBase( 1, spPar1Str, parent );
		}
	}

	/// <summary>
	/// specialGachaに含まれる同じ提供割合を数える
	/// </summary>
	private int CountSameSpecialRarity( GachaRarityModel special, List<GachaRarityModel> list )
	{
		// Counts only special slots whose four percentages all equal those of special.
		int count = 0;
		for(int i = 0; i < list.Count; i++)
		{
			if(!list[ i ].isSpecial)
			{
				continue;
			}
			if(special.rarity01Per == list[ i ].rarity01Per &&
				special.rarity02Per == list[ i ].rarity02Per &&
				special.rarity03Per == list[ i ].rarity03Per &&
				special.rarity04Per == list[ i ].rarity04Per)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// 各要素を渡すと、指定したリストと被って含まれているか戻り値で返す
	/// </summary>
	private bool IsHaveSameRarity( GachaRarityModel rarity, List<GachaRarityModel> specialList )
	{
		// Compares only the four percentages and ignores isSpecial. It returns true on the first
		// match and false for an empty list.
		for(int i = 0; i < specialList.Count; i++)
		{
			if(rarity.rarity01Per == specialList[ i ].rarity01Per &&
				rarity.rarity02Per == specialList[ i ].rarity02Per &&
				rarity.rarity03Per == specialList[ i ].rarity03Per &&
				rarity.rarity04Per == specialList[ i ].rarity04Per)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsSpecial( List<GachaRarityModel> list )
	{
		// Returns true if any slot is flagged special. An empty list returns false.
		for(int i = 0; i < list.Count; i++)
		{
			if(list[ i ].isSpecial)
			{
				return true;
			}
		}
		return false;
	}

	//ステップのテキスト作成
	private void MakeStepBase(string emissionStr, GameObject parent )
	{
		// Uses the same steps as MakeEmissionRateBase with the step header prefab. Both prefabs
		// must carry a GachaEmissionController.
		GameObject obj = Instantiate( stepStrPre );
		obj.transform.SetParent( parent.transform );
		GameUIManager.Instance.InitRectTransform( obj, Vector3.one );

		GachaEmissionController ctrl = obj.GetComponent<GachaEmissionController>();
		ctrl.Init( emissionStr );
	}

	//排出確率のテキスト作成
	private void MakeEmissionRateBase(string emissionStr, GameObject parent)
	{
		GameObject obj = Instantiate( emissionRatePre );
		obj.transform.SetParent( parent.transform );
		GameUIManager.Instance.InitRectTransform( obj, Vector3.one );

		GachaEmissionController ctrl = obj.GetComponent<GachaEmissionController>();
		ctrl.Init( emissionStr );
	}

	//レアリティベースを作成
	private void MakeRarityBase(int rarity, string parcent, GameObject parent)
	{
		// Callers leave the string empty for a rarity at 0, and this early return is what turns
		// that into no row at all.
		if(string.IsNullOrEmpty( parcent ))
		{
			return;
		}
		GameObject obj = Instantiate( rarityBasePre );
		obj.transform.SetParent( parent.transform );
		GameUIManager.Instance.InitRectTransform( obj, Vector3.one );

		GachaRarityBaseController ctrl = obj.GetComponent<GachaRarityBaseController>();
		ctrl.Init( rarity, parcent );

	}

	/// <summary>
	/// Any rarity that has no pickup swaps its content list for the empty text. Rarities with a
	/// pickup keep their content object as it is.
	/// </summary>
	private void SetUnitName( GachaDataModel data)
	{
		// All empty texts are hidden first, and only rarities missing from pickups turn theirs on.
		rarity1EmptyText.SetActive( false );
		rarity2EmptyText.SetActive( false );
		rarity3EmptyText.SetActive( false );
		rarity4EmptyText.SetActive( false );

		// Each rarity from 1 to 4 is checked on its own. List.Find returns null when no pickup has
		// that rarity.
		if(data.pickups.Find( x => x.rarity == 1 ) == null)
		{
			rarity1EmptyText.SetActive( true );
			rarity1Content.SetActive( false );
		}
		if(data.pickups.Find( x => x.rarity == 2 ) == null)
		{
			rarity2EmptyText.SetActive( true );
			rarity2Content.SetActive( false );
		}
		if(data.pickups.Find( x => x.rarity == 3 ) == null)
		{
			rarity3EmptyText.SetActive( true );
			rarity3Content.SetActive( false );
		}
		if(data.pickups.Find( x => x.rarity == 4 ) == null)
		{
			rarity4EmptyText.SetActive( true );
			rarity4Content.SetActive( false );
		}
	}

	/// <summary>
	/// Maps key "1" to "4" to its content container; any other key leaves parent null. Each string
	/// is converted with Convert.ToInt32, which throws FormatException for non-numeric text.
	/// </summary>
	private void MakeUnitNameList( string key, List<string> list )
	{
		GameObject parent = null;
		if(key == "1")
		{
			parent = rarity1Content;
		}else if(key == "2")
		{
			parent = rarity2Content;
		}else if(key == "3")
		{
			parent = rarity3Content;
		}else if(key == "4")
		{
			parent = rarity4Content;
		}

		for(int i = 0; i < list.Count; i++)
		{
			MakeUnitNameBase( Convert.ToInt32( list[ i ] ), parent );
		}
	}

	private void MakeUnitNameBase( int id, GameObject parent)
	{
		// The label is the unit's nickname followed directly by its name, both read from the unit
		// master using the id as a string key.
		GameObject unitObj = Instantiate( SingletonMonoBehaviour<GachaObject>.Instance.unitNameBase );
		unitObj.transform.SetParent( parent.transform );
		GameUIManager.Instance.InitRectTransform( unitObj, Vector3.one );
		string name = CacheManager.UnitMasterData[ id.ToString() ].nickname + CacheManager.UnitMasterData[ id.ToString() ].name;
		unitObj.GetComponent<Text>().text = name;
	}
	
	private void CtrlCloseButton()
	{
		// First() makes only the first click call Close, and AddTo ends the subscription when this
		// component is destroyed.
		closeButton.OnClickAsObservable()
			.First()
			.Subscribe( _ => Close() )
			.AddTo( this );
	}
	
	public void Close()
	{
		// Hands the animator and a callback that destroys this popup's GameObject to the popup
		// manager.
		Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim( anim, () => Destroy( gameObject ) );
	}
}
