/*
 * Fills a group's detail fields from a key/value dictionary. A missing key leaves that field as it
 * was, except power and tags, which this method always sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class GroupDetailInfoData{
	
	public string id; // グループ番号
	public string groupName;	//グループ名
	public string introduction; //グループ紹介
	public string masterUserId;	//管理者ID
	public string masterName;	//管理者名
	public int userNum;	//グループ参加人数（現在）
	public int userMax;	//グループ参加人数上限
	public int power;	//戦力
	public bool IsOfficial;  //公式フラグ
	public bool IsReleaseRoom;  //解放間近フラグ
	public bool IsApprove; 	//参加認証が必要か否かフラグ

	public List<int> tags;

	public void Set(Dictionary<string,object> dic){
		if(dic.ContainsKey("id")){
			id = dic["id"].ToString();
		}
		if(dic.ContainsKey("name")){
			groupName = dic["name"].ToString();
		}
		if(dic.ContainsKey("introduction")){
			introduction = dic["introduction"].ToString();
		}
		if(dic.ContainsKey("master_user")){
			masterUserId = dic["master_user"].ToString();
		}
		if(dic.ContainsKey("master_name")){
			masterName = dic["master_name"].ToString();
		}
		if(dic.ContainsKey("user_num")){
			userNum = dic["user_num"].ToString().ToInt32();
		}
		if(dic.ContainsKey("user_max")){
			userMax = dic["user_max"].ToString().ToInt32();
		}
		if(dic.ContainsKey("power")){
			power = dic["power"].ToString().ToInt32();
		}

		// Power is raised to at least 1 even when the key is missing. For example, 0 or -5 becomes
		// 1.
		if(power < 1){
			power = 1;
		}

		if(dic.ContainsKey("official")){
			// Only the text "0" gives false; any other text, such as "1" or "2", gives true.
			IsOfficial = dic["official"].ToString() == "0" ? false : true;
		}

		if(dic.ContainsKey("release_room")){
			IsReleaseRoom = dic["release_room"].ToString() == "0" ? false : true;
		}
		if(dic.ContainsKey("approve")){
			IsApprove = dic["approve"].ToString() == "0" ? false : true;
		}

		// Tags are rebuilt from empty on every call instead of kept like the other fields.
		tags = new List<int>();
		// "tags" must hold a list of dictionaries. Only entries whose group_id equals this id, as
		// set earlier in this call or by a previous one, add tags. "tag" is comma-separated, so
		// "3,7" adds 3 and 7.
		if(dic.ContainsKey("tags")){
			List<object> datas = dic["tags"] as List<object>;
			for(int i = 0; i < datas.Count; i++){
				Dictionary<string,object> fData = datas[i] as Dictionary<string,object>;
				if(fData.ContainsKey("group_id") && fData["group_id"].ToString() == id){
					if(fData.ContainsKey("tag")){
						string tagIdListStr = fData["tag"].ToString();
						string[] tagIdList = tagIdListStr.Split(',');
						foreach(string tagId in tagIdList){
							tags.Add(tagId.ToInt32());
						}
					}
				}
			}
		}

	}
}
