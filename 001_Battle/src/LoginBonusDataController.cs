/*
 * Turns a login-bonus JSON response into the in-memory BonusData tree and keeps presentation
 * records in Storage, one for the regular login bonus and one for the comeback bonus.
 * SetLoginBonusDatas passes each section that is present to a private parser. The regular and
 * comeback parsers end by saving a record with isProducted false, which the public flag methods
 * later load, change and read back. The beginner section only updates memory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UniRx;

public class LoginBonusDataController : MonoBehaviourCustom {
	// ログインボーナスデータ
	public BonusData bonusData;

	// Use this for initialization
	void Awake () {

	}

	// ログインボーナスデータ取得
	public void SetLoginBonusDatas(JsonData json){
		// bonusData and its sub-objects are created on first need and reused across calls, so a
		// section missing from a later response leaves the earlier values in place until
		// ResetBonus runs.
		if (bonusData == null) {
			bonusData = new BonusData ();
		}
		if (json.KeyExists ("beginners_login_bonus")) {
			SetBeginnerData (json ["beginners_login_bonus"]);
		}
		if (json.KeyExists ("login_bonus")) {
			SetLoginData (json ["login_bonus"]);
		}
		if (json.KeyExists ("comeback_bonus")) {
			SetComeBackData (json ["comeback_bonus"]);
		}
	}

	// 初心者用ログインボーナスデータ
	private void SetBeginnerData(JsonData json){
		if (json == null) {
			return;
		}
		if (bonusData.beginnerBonusData == null) {
			bonusData.beginnerBonusData = new BeginnerLoginBonusData ();
		}
		if (json.KeyExists ("login_count")) {
			bonusData.beginnerBonusData.loginCount = json ["login_count"].ToInt32 ();
		}
	}

	// ログインボーナスデータ
	private void SetLoginData(JsonData json){
		if (json == null) {
			return;
		}
		if (bonusData.loginBonusData == null) {
			bonusData.loginBonusData = new LoginBonusData ();
		}
		if (json.KeyExists("login_count")){
			bonusData.loginBonusData.loginCount = json ["login_count"].ToInt32 ();
		}
		if (json.KeyExists("combo")){
			bonusData.loginBonusData.combo = json ["combo"].ToInt32 ();
		}

		// ログインボーナスデータ表示用日数保存
		SetProductData(bonusData.loginBonusData.loginCount, bonusData.loginBonusData.combo);
	}

	// ログインボーナスデータ表示用日数保存
	private void SetProductData(int loginCount, int combo){
		// Builds a fresh record instead of loading the old one, so every login-bonus section
		// writes isProducted false; the counts come from bonusData, so a response without combo
		// saves the combo from an earlier call.
		var productData = new LoginBonusProductData ();
		productData.loginCount = loginCount;
		productData.combo = combo;
		productData.isProducted = false;
		Storage.Save (productData, "LoginBonusProductData");
	}
	// 演出用ログインボーナスデータフラグセット
	public void SetProductFlg(bool flg){
		// Loads before saving so the stored counts and strings survive and only the flag changes,
		// unlike SetCBProductFlg.
		var productData = new LoginBonusProductData ();
		Storage.Load (productData, "LoginBonusProductData");
		productData.isProducted = flg;
		Storage.Save (productData, "LoginBonusProductData");
	}
	// 演出用ログインボーナスデータ取得
	public LoginBonusProductData GetProductData(){
		var productData = new LoginBonusProductData ();
		Storage.Load (productData, "LoginBonusProductData");
		return productData;
	}
	// 演出用ログインボーナスフラグ取得
	public bool GetProductFlg(){
		var productData = new LoginBonusProductData ();
		Storage.Load (productData, "LoginBonusProductData");
		return productData.isProducted;
	}
	// 演出用ログインボーナスデータ削除
	public void DeleteProductFlg(){
		Storage.delete ("LoginBonusProductData");
	}

	// コムバックボーナスデータ
	private void SetComeBackData(JsonData json){
		if (json == null) {
			return;
		}

		if (bonusData.comeBackBonusData == null) {
			bonusData.comeBackBonusData = new ComeBackBonusData ();
		}
		if (json.KeyExists("past_day")){
			bonusData.comeBackBonusData.pastDay = json ["past_day"].ToInt32 ();
		}
		if (json.KeyExists("message")){
			bonusData.comeBackBonusData.message = json ["message"].ToString ();
		}
		if (json.KeyExists("assets")){
			// A present assets key replaces the list, while an absent key keeps the previous list
			// or null. Unlike the outer fields, each element's asset_type_id, asset_id,
			// asset_count and message are read without KeyExists checks.
			bonusData.comeBackBonusData.bonusAssets = new List<BonusAssets> ();
			for(int i = 0; i < json["assets"].Count; i++){
				var assets = new BonusAssets ();
				assets.assetsTypeId = json ["assets"] [i] ["asset_type_id"].ToInt32 ();
				assets.assetsId = json ["assets"] [i] ["asset_id"].ToInt32 ();
				assets.assetsCount = json ["assets"] [i] ["asset_count"].ToInt32 ();
				assets.message = json ["assets"] [i] ["message"].ToString ();
				bonusData.comeBackBonusData.bonusAssets.Add (assets);
			}
		}
		// コムバックボーナス表示用データ保存
		SetCBProductData(bonusData.comeBackBonusData);
	}
		
	// コムバックボーナスデータ演出用保存
	public void SetCBProductData(ComeBackBonusData data){
		// Deletes the old record, then saves a rebuilt one; pastDay is stored in loginCount and
		// combo is fixed at 0.
		DeleteCBProductFlg ();

		var productData = new LoginBonusProductData ();
		productData.loginCount = data.pastDay;
		productData.combo = 0;
		productData.isProducted = false;
		// Joins the asset fields into three parallel comma-separated strings with no trailing
		// comma. Each string starts null, and C# treats null + "1" as "1". Example: type ids 1, 5,
		// 2 give "1,5,2", while a null or empty list leaves all three null, which save writes as
		// empty strings.
		for (int i = 0; data.bonusAssets != null && i < data.bonusAssets.Count; i++) {
			var comma = (i == data.bonusAssets.Count -1 ? string.Empty : ",");
			productData.assetsTypeIds += data.bonusAssets [i].assetsTypeId.ToString() + comma;
			productData.assetsIds += data.bonusAssets [i].assetsId.ToString () + comma;
			productData.assetsCounts += data.bonusAssets [i].assetsCount.ToString () + comma;
		}
		productData.message = data.message;
		Storage.Save (productData, "ComebackBonusProductData");

		// デバッグ用
		GetCBProductData ();
	}
	// コムバックボーナスフラグセット
	public void SetCBProductFlg(bool flg){
		// Saves a new record holding only the flag, so the stored pastDay, asset strings and
		// message become 0 or empty.
		Storage.Save (new LoginBonusProductData () {
			isProducted = flg
		}, "ComebackBonusProductData");
	}
	// コムバックボーナスデータ取得
	public LoginBonusProductData GetCBProductData(){
		var productData = new LoginBonusProductData ();
		Storage.Load (productData, "ComebackBonusProductData");
		return productData;
	}
	// コムバックボーナスフラグ取得
	public bool GetCBProductFlg(){
		var productData = new LoginBonusProductData ();
		Storage.Load (productData, "ComebackBonusProductData");
		return productData.isProducted;
	}
	// コムバックボーナスデータ削除
	public void DeleteCBProductFlg(){
		Storage.delete ("ComebackBonusProductData");
	}
				
	// データリセット
	public void ResetBonus(){
		// Clears only the in-memory tree; both Storage records stay until their Delete methods are
		// called.
		if (bonusData == null)
			return;

		bonusData.beginnerBonusData =null;
		bonusData.loginBonusData = null;
		bonusData.comeBackBonusData = null;
		bonusData = null;
	}
}

// ログインボーナス演出用データ
public sealed class LoginBonusProductData : IStorageBaseClass{
	public int loginCount;
	public int combo;
	public bool isProducted;

	public string assetsTypeIds;
	public string assetsIds;
	public string assetsCounts;

	public string message;
		
	/// <summary>
	/// Writes two ints, a bool and four strings in the order load reads them back, so a field
	/// change must be made in both methods; null strings are written as empty, so a loaded record
	/// never holds null strings.
	/// </summary>
	public void save( System.IO.BinaryWriter writer ) {
		writer.Write (loginCount);
		writer.Write (combo);
		writer.Write (isProducted);

		writer.Write (assetsTypeIds ?? string.Empty);
		writer.Write (assetsIds ?? string.Empty);
		writer.Write (assetsCounts ?? string.Empty);

		writer.Write (message ?? string.Empty);
	}
	public void load( System.IO.BinaryReader reader ) {
		loginCount = reader.ReadInt32 ();
		combo = reader.ReadInt32 ();
		isProducted = reader.ReadBoolean ();

		assetsTypeIds = reader.ReadString ();
		assetsIds = reader.ReadString ();
		assetsCounts = reader.ReadString ();

		message = reader.ReadString ();
	}
}

// ボーナスデータ
public sealed class BonusData{
	//初心者ボーナスデータ
	public BeginnerLoginBonusData beginnerBonusData;
	//ログインボーナスデータ
	public LoginBonusData loginBonusData;
	//ボーナスデータ
	public ComeBackBonusData comeBackBonusData;
}

// 初心者ログインボーナスデータ
public sealed class BeginnerLoginBonusData
{
	//楽しんでるログイン回数
	public int loginCount;
}

// ログインボーナスデータ
public sealed class LoginBonusData
{
	//楽しんでるログイン回数
	public int loginCount;
	//連続ログイン回数
	public int combo;
}

// コムバックボーナスデータ
public sealed class ComeBackBonusData
{
	//最終ログインからの経過日数
	public int pastDay;
	//メッセージ
	public string message;
	//プレゼントデータ
	public List<BonusAssets> bonusAssets;
}

// プレゼントデータ
public sealed class BonusAssets{
	//送るアセットタイプID
	public int assetsTypeId;
	//送るアセットID
	public int assetsId;
	//個数
	public int assetsCount;
	//個別メッセージ
	public string message;
}
