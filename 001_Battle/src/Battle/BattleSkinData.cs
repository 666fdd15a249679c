/*
 * Keeps a map from a user-unit ID to the skin that unit wears, and uses it to rewrite asset paths.
 * Entries come either from a JSON array or from one unit's saved data. In both loaders the first
 * entry for an ID wins, and rows with a skin ID of 0 are dropped. The path getters append "_s"
 * plus the skin ID padded to four digits. Skill and ult paths are further gated by the per-skin
 * flags that BattleSkin reads from CacheManager.SkinMasterData.
 */
using System.Collections.Generic;

using LitJson;

namespace Battle
{
/// <summary>
/// バトルスキンのデータ管理
/// </summary>
public class BattleSkinData
{


	//ユニットデータのキー、スキンデータ
	private Dictionary<long, BattleSkin> Data = new Dictionary<long, BattleSkin>();


	/// <summary>
	/// バトルスキンデータの設定
	/// </summary>
	public BattleSkinData()
	{

	}

	/// <summary>
	/// バトルスキンデータの設定
	/// </summary>
	/// <param name="json">Json.</param>
	public void SetBattleSkinData(JsonData json)
	{
		// Elements that are not objects are skipped. A missing key leaves its value at 0, and the
		// zero check below then skips the row. For example, {"id":5,"unit_id":101} has no skin_id
		// and adds nothing.
		for (int i= 0; i < json.Count; i++)
		{
			//オブジェクトでなければニューで入ってきてるので無視するように
			if (json[i].IsObject == false)
			{
				continue;
			}

			long id				= 0;
			int unit_id			= 0;
			int skin_id			= 0;

			if (json[i].KeyExists("id"))
			{
				id				= json[i]["id"].ToInt64();				
			}

			if (json[i].KeyExists("unit_id"))
			{
				unit_id			= json[i]["unit_id"].ToInt32();				
			}

			if (json[i].KeyExists("skin_id"))
			{
				skin_id			= json[i]["skin_id"].ToInt32();				
			}

			if (id == 0 || unit_id == 0 || skin_id == 0)
			{
				continue;
			}

			// An ID that is already present keeps its first skin. Later duplicates, in the same
			// array or from later calls, are ignored.
			if (Data.ContainsKey(id))
			{
				continue;
			}

			Data.Add(id, new BattleSkin(unit_id, skin_id));
		}
	}
	/// <summary>
	/// バトルスキンデータの設定
	/// </summary>
	/// <param name="unit_ID">Unit ID.</param>
	public void SetBattleSkinData(int unit_ID)
	{
		// The key stored is the user-unit data's own id. unitDM.id is only passed on to
		// BattleSkin, and the existing-entry check runs before the skin check.
		UserUnitData data = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(unit_ID);
		if (Data.ContainsKey(data.id))
		{
			return;
		}

		if (data.skin_id == 0) 
		{
			return;
		}
		Data.Add(data.id, new BattleSkin(data.unitDM.id,data.skin_id));
	}


	/// <summary>
	/// ユニットデータに設定（スキンがあれば使うパスを変更）
	/// </summary>
	public string GetSkinPass(string pass, long userunitID)
	{
		if (Data.ContainsKey(userunitID) == false)
		{
			return pass;
		}
		// Example: pass "base" with SkinID 23 gives "base_s0023". D4 pads to at least four digits,
		// so SkinID 12345 gives "base_s12345".
		return pass + "_s" + string.Format("{0:D4}",Data[userunitID].SkinID);
	}
	/// <summary>
	/// ユニットデータに設定（スキンがあれば使うパスを変更）
	/// </summary>
	public string GetSkillPass(string pass, long userunitID,int index)
	{
		if (Data.ContainsKey(userunitID) == false)
		{
			return pass;
		}
		// Only skill indexes 0 to 6 whose change_fx_flag_com column was 1 are rewritten. Any other
		// index, including a negative one or one above 6, returns pass untouched.
		if(Data[userunitID].ChackChangeSkill(index) == false)
		{
			return pass;
		}
		return pass + "_s" + string.Format("{0:D4}",Data[userunitID].SkinID);
	}
	/// <summary>
	/// アルティメットパスの変換
	/// </summary>
	/// <returns>The ult pass user unitI.</returns>
	/// <param name="pass">Pass.</param>
	/// <param name="userunitID">Userunit I.</param>
	public string GetUltPassUserunitID(string pass, long userunitID)
	{
		// GetUltSkinID returns 0 both when there is no entry and when the skin lacks the ult flag.
		// Both loaders reject a skin ID of 0, so a non-zero result also means the Data lookup
		// below finds the key.
		if(GetUltSkinID(userunitID) == 0)
		{
			return pass;
		}
		return pass + "_s" + string.Format("{0:D4}",Data[userunitID].SkinID);
	}

	/// <summary>
	/// アルティメットパスの変換
	/// </summary>
	/// <returns>The ult pass.</returns>
	/// <param name="pass">Pass.</param>
	/// <param name="skinID">Skin I.</param>
	public string GetUltPass(string pass, int skinID)
	{
		// Works from the skin ID alone, with no Data entry needed; 0 leaves the path unchanged.
		if(skinID == 0)
		{
			return pass;
		}
		return pass + "_s" + string.Format("{0:D4}", skinID);
	}

	/// <summary>
	/// アルティメットスキンの取得
	/// </summary>
	/// <returns>The ult skin I.</returns>
	/// <param name="userunitID">Userunit I.</param>
	public int GetUltSkinID(long userunitID)
	{
		if (Data.ContainsKey(userunitID) == false)
		{
			return 0;
		}
		if(Data[userunitID].ult == false)
		{
			return 0;
		}
		return Data[userunitID].SkinID;
	}

	/// <summary>
	/// のスキンIDの取得
	/// </summary>
	/// <returns>The skin I.</returns>
	/// <param name="userunitID">U ID.</param>
	public int GetSkinID(long userunitID)
	{
		if (Data.ContainsKey(userunitID) == false)
		{
			return 0;
		}
		return Data[userunitID].SkinID;
	}
	/// <summary>
	/// バトルスキンクラス
	/// </summary>
	public class BattleSkin 
	{
		//スキンID
		public int SkinID;

		//変更するスキルID
		private List<int> changeSkillIndex = new List<int>();

		public bool ult = false;

		//コンストラクターid
		public BattleSkin(int unitID, int skinID)
		{
			changeSkillIndex.Clear();
			this.SkinID = skinID;
			// If the skin has no row in SkinMasterData, it keeps its SkinID but has no changed
			// indexes and ult stays false. GetSkinPass still adds the suffix, while GetSkillPass
			// and the ult getters return paths unchanged.
			if(CacheManager.SkinMasterData.ContainsKey(this.SkinID.ToString())==false)
			{
				return;
			}
			// Each com column maps to one zero-based skill index, from com01 to 0 through com07 to
			// 6. A column counts only if it is exactly 1.
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com01==1)
			{
				changeSkillIndex.Add(0);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com02==1)
			{
				changeSkillIndex.Add(1);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com03==1)
			{
				changeSkillIndex.Add(2);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com04==1)
			{
				changeSkillIndex.Add(3);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com05==1)
			{
				changeSkillIndex.Add(4);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com06==1)
			{
				changeSkillIndex.Add(5);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_com07==1)
			{
				changeSkillIndex.Add(6);
			}
			if(CacheManager.SkinMasterData[this.SkinID.ToString()].change_fx_flag_ougi==1)
			{
				ult = true;
			}
		}
		
		/// <summary>
		/// チェンジインデックスのチェック
		/// </summary>
		/// <returns><c>true</c>, if changeSkill was chacked, <c>false</c> otherwise.</returns>
		/// <param name="index">Index.</param>
		public bool ChackChangeSkill(int index)
		{
			return changeSkillIndex.Contains(index);
		}
	}
}
}
