/*
 * Holds the plain data types behind the job craft board. They cover the saved board choice, the
 * nodes of the job graph, gift button state, allocation areas, and display strings and colours.
 * CraftBoardData writes and reads two ints in a fixed order. CraftJobData carries each node's
 * status, links and position. The line maker and the gift button controller read these fields.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class CraftBoardData: IStorageBaseClass
{
	public int lastBoardType;
	public int lastSelectJob;

	/// <summary>
	/// Writes lastBoardType, then lastSelectJob; load reads them back in that same order, so both
	/// methods must change together.
	/// </summary>
	public void save(BinaryWriter writer){
		writer.Write(lastBoardType);
		writer.Write(lastSelectJob);
	}

	public void load(BinaryReader reader){
		lastBoardType = reader.ReadInt32();
		lastSelectJob = reader.ReadInt32();
	}
}

public class CraftJobData
{
    public int boardType;
    public int startType;
    public int index;
    public int division; //区分
    public int keyGift; // 重要ギフトフラグ
    /// <summary>
    /// The line maker and the button controller branch on status values 0, 1, 2 and 3.
    /// </summary>
    public int status; // 0:開放済 1:配置のみ 2:未配置
    public List<int> connectIdList = new List<int>();
    public Vector3 parentLocalPos;
    public List<int> canOpenJobTypeList = new List<int>(); // 開放可能なジョブ
    public GameObject iconObj;

    public static class ICON_STATUS
    {
        public const int UNDER_START = 0, UNDER_PRISENT = 1, UNDER_STATUS = 2, UNDER_BLANK = 4;
    }

    /// <summary>
    /// Copies the values and both lists element by element, so changes to the clone's lists leave
    /// this object unchanged. iconObj is left null so the copy does not share this node's icon.
    /// </summary>
    public CraftJobData Clone()
    {
        CraftJobData data = new CraftJobData();
        data.boardType = boardType;
        data.startType = startType;
        data.index = index;
        data.division = division;
        data.keyGift = keyGift;
        data.status = status;
        data.parentLocalPos = new Vector3(parentLocalPos.x, parentLocalPos.y, parentLocalPos.z);

        for(int i = 0; i < connectIdList.Count; i++)
        {
            data.connectIdList.Add(connectIdList[i]);
        }

        for(int i = 0; i < canOpenJobTypeList.Count; i++)
        {
            data.canOpenJobTypeList.Add(canOpenJobTypeList[i]);
        }
        data.iconObj = null;
        return data;
    }

    
}

public class GiftButtonData
{
    public int status; // 0:未開放 1：開放可能 2：開放済み
    public List<int> canOpenJob;

    public LimitingDistanceClick button;

    public GameObject effectObj;

    /// <summary>
    /// Does nothing when no effect object is assigned.
    /// </summary>
    public void EffectOnOff(bool isOn)
    {
        if(effectObj == null)
            return;
        
        effectObj.SetActive(isOn);
    }
}
public class RimitRingData
{
     public bool IsBreak;
     public GameObject obj;
     public Animator anim;
}

public class AllocationLineData{
    public GameObject obj;
     /// <summary>
     /// MakeAllocationArea replaces this list with a reference to a job's list.
     /// </summary>
     public List<int> jobTypeList = new List<int>();
}


public class GiftDataString
{
    string[] type1StrArray = {
        "ユーザー",
        "軽戦士属",
        "重戦士属",
        "盾属",
        "遠距離属",
        "魔術師属",
        "全職業",
        };
        
        
    string[] type2StrArray  = {
        "なし",
        "スタミナ",
        "体力",
        "攻撃力",
        "素早さ",
        "BREAK値",
        "クールダウン",
        };

        /// <summary>
        /// Indexes outside the array return an empty string. Indexes 1 to 5 are looked up in
        /// CacheManager.JobCategoryMasterData by their decimal text, so 3 uses key "3". Indexes 0
        /// and 6 come from the local array.
        /// </summary>
        public string GetTargetStr(int type)
        {
            if( 0 > type || type >= type1StrArray.Length ){
                return string.Empty;
            }
            else if(1 <= type && type <= 5){
                return (CacheManager.JobCategoryMasterData[type.ToString()].name);
            }
            return type1StrArray[type];
        }
        public string GetEffectStr(int type)
        {
            if( 0 > type || type >= type2StrArray.Length ){
                return string.Empty;
            }
            return type2StrArray[type];
        }

        // Valueの数値が上がるか下がるか
        public int IsUp(int type)
        {
            if(type == 0)
                return 0;
            if(type != 6){
                return 1;
            }
            else{
                return -1;
            }
        }
}


public class JobCraftColors{
        
        /// <summary>
        /// Five entries; callers index them directly.
        /// </summary>
        public static Color32[] effectColor = 
        {
            new Color32(0, 190, 255, 255), //水色
            new Color32(255, 40, 0, 255),
            new Color32(0, 30, 255, 255), //青
            new Color32(40, 255, 0, 255), //緑
            new Color32(250, 60, 255, 255), //紫

        };

        public static Color32 NormalColor = Color.white;
        public static Color32 PressColor = new Color32(200, 200, 200, 255);
        public static Color32 NoSelectNormalColor = new Color32(64, 64, 64, 255);
        public static Color32 NoSelectPressColor = new Color32(50, 50, 50, 255);
}
