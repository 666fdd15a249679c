/*
 * Orders a player's unit list in place by one of several keys, or puts the current party members
 * first. Sort and SortToResult pick a comparison from SortType: PARTY goes to PartySort, and the
 * rest use an array that starts with RANK at index 0. SortToResult also wraps each unit in a
 * Result. The stat comparisons sort in descending order and fall back to RarityUpper on ties, and
 * the chosen default type is kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//ユニットソートクラス
public class UnitSort {
	
	//ソートタイプ
	public enum SortType :int{PARTY = 0, RANK, LEVEL, HP, ATK, AGL, GET}
	
	//検査データ
	public class Result : UserUnitData
	{
		//ジョブ範囲外かどうかのフラグ
		public bool isOutJob;
		
		//コンストラクタ
		public Result(UserUnitData userUnit)
		{
			//値をコピー
			Copy(userUnit);
		}
		
	}
	#region use & test methodes
	//ソートメソッド,defaultSort:デフォルトのソートタイプ,party:編成ユニット群,userUnitlist:ユニットリスト（注意：この変数の順番は変わる、参照渡し）
	public static void Sort(SortType type, List<UserUnitData> userUnit, PartyData party){
		
		//普通ソート
		if(type == SortType.PARTY)
		{
			//編成=リジェネ
			PartySort(ref userUnit,party);
		}
		else
		{
			// The array must follow the enum order after PARTY, so RANK (1) maps to index 0 and
			// GET (6) maps to index 5.
			Comparison<UserUnitData>[] Sorts = new Comparison<UserUnitData>[]
			{
				/*RANK*/RarityUpper,/*LEVEL*/LevelUpper,/*HP*/HpUpper,/*ATK*/ATKUpper,/*AGL*/AGLUpper,/*GET*/GetUpper		
			};
			
			userUnit.Sort(Sorts[(int)type - 1]);
		}
	}
	

	
	//ソートメソッド,defaultSort:デフォルトのソートタイプ,party:編成ユニット群,userUnitlist:ユニットリスト（注意：この変数の順番は変わる、参照渡し）
	public static List<Result> SortToResult(SortType type, List<UserUnitData> userUnit, PartyData party){
		
		//普通ソート
		if(type == SortType.PARTY)
		{
			//編成=リジェネ
			PartySort(ref userUnit,party);
		}
		else
		{
			Comparison<UserUnitData>[] Sorts = new Comparison<UserUnitData>[]
			{
				/*RANK*/RarityUpper,/*LEVEL*/LevelUpper,/*HP*/HpUpper,/*ATK*/ATKUpper,/*AGL*/AGLUpper,/*GET*/GetUpper		
			};
			
			userUnit.Sort(Sorts[(int)type - 1]);
		}
		
		// Wraps each sorted unit in a new Result and keeps the sorted order.
		return userUnit.ConvertAll(x=>new Result(x));
	}
	
	//パーティユニット固定ソート
	public static void PartySort(ref List<UserUnitData> userUnit, PartyData party)
	{
		//編成リスト
		List<UserUnitData> partyUnitData = new List<UserUnitData>();
		
		//ユニットリストから編成だけ持ってくる
		UserUnitData tmpUnitData;
		if( (tmpUnitData = userUnit.Find(a => a.id == party.unit01_id)) != null)
		{
			partyUnitData.Add(tmpUnitData);
			userUnit.Remove(tmpUnitData);
		}
		if( (tmpUnitData = userUnit.Find(a => a.id == party.unit02_id)) != null)
		{
			partyUnitData.Add(tmpUnitData);
			userUnit.Remove(tmpUnitData);
		}
		if( (tmpUnitData = userUnit.Find(a => a.id == party.unit03_id)) != null)
		{
			partyUnitData.Add(tmpUnitData);
			userUnit.Remove(tmpUnitData);
		}
		if( (tmpUnitData = userUnit.Find(a => a.id == party.unit04_id)) != null)
		{
			partyUnitData.Add(tmpUnitData);
			userUnit.Remove(tmpUnitData);
		}
		partyUnitData.Sort(delegate(UserUnitData a, UserUnitData b){ return RarityUpper(a,b);});
		userUnit.Sort(delegate(UserUnitData a, UserUnitData b){ return RarityUpper(a,b);});
		
		//戻り値のリスト
		userUnit.InsertRange(0,partyUnitData);	
	}
	#endregion
	
	
	
	#region soertmethodes
	//レア度優先
	public static int RarityUpper(UserUnitData a, UserUnitData b)
	{
		// Higher rarity comes first, then higher level, then lower job id, then lower unit id. For
		// example, rarity 5 at level 10 sorts before rarity 5 at level 8, which sorts before
		// rarity 4 at level 50.
		if(a.unitDM.rarity == b.unitDM.rarity)
		{
			if(a.level == b.level)
				return JobUpper(a,b);
			else
				return  b.level - a.level;
		}
		else
			return b.unitDM.rarity - a.unitDM.rarity;
	}
	
	#region RarityUpperで使う
	//職業優先、ID優先,RarityUpperからしか呼ばせない
	private static int JobUpper(UserUnitData a, UserUnitData b)
	{
		
		if(a.unitDM.job_id == b.unitDM.job_id)
			return a.unitDM.id - b.unitDM.id;
		else
			return a.unitDM.job_id - b.unitDM.job_id ;
	}
	#endregion
	
	//レア度を参照にしたユニットレベルソート
	public static int LevelUpper(UserUnitData a, UserUnitData b)
	{
		
		if(a.level == b.level)
			return RarityUpper(a,b);
		else
			return b.level - a.level;
	}
	
	//レア度を参照にしたユニットHPソート
	public static int HpUpper(UserUnitData a, UserUnitData b)
	{
		if(a.hp == b.hp)
			return RarityUpper(a,b);
		else
			return b.hp - a.hp;
	}
	
	
	//レア度を参照にしたユニットAtkソート
	public static int ATKUpper(UserUnitData a, UserUnitData b)
	{
		if(a.atk == b.atk)
			return RarityUpper(a,b);
		else
			return b.atk - a.atk;
	}
	
	//レア度を参照にしたユニットAgaソート
	public static int AGLUpper(UserUnitData a, UserUnitData b)
	{
		if(a.agi == b.agi)
			return RarityUpper(a,b);
		else
			return b.agi - a.agi;
	}
	
	//取得日時ソート
	public static int GetUpper(UserUnitData a, UserUnitData b)
	{
		// created_time is parsed on every comparison, so an unparsable string throws; older units
		// sort first, compared to the whole second.
		System.DateTime aD = System.DateTime.Parse(a.created_time);
		System.DateTime bD = System.DateTime.Parse(b.created_time);
		
		return (int)(aD - bD).TotalSeconds;
	}
	#endregion
	
	
	#region UserData Save / Load
	
	// ユーザーデータのセーブ・データ
	public static int LoadSortDefaultType()
	{
		// Falls back to 0, which is PARTY, when nothing has been saved.
		return PlayerPrefs.GetInt("UnitSortDefault", 0);
	}
	
	public static void SaveSortDefaultType(SortType sortType)
	{
		PlayerPrefs.SetInt("UnitSortDefault", (int)sortType);
	}
	
	public static void DeleteSortDefaultType()
	{
		PlayerPrefs.DeleteKey("UnitSortDefault");
	}

	#endregion
}
