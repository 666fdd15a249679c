/*
 * Keeps, for each unit id key, the list of episode numbers the server reports. Each SetData call
 * on a JSON object replaces the whole map; null or non-object input leaves it unchanged, and
 * non-array values are skipped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserUnitVoiceController : SuperDataController 
{
	public Dictionary<string, List<int>> Data{ get; private set; }

	void Awake()
	{
		this.Data = new Dictionary<string, List<int>>();
	}

	public override void SetData(LitJson.JsonData json)
	{
		if( json == null )
		{
			return;
		}

		lock( this.Data )
		{
			if( !json.IsObject )
			{
				return;
			}

			this.Data.Clear();
			
			// unit_idごとで囲む
			foreach(KeyValuePair<string, LitJson.JsonData> obj in json.GetDictionary())
			{
				// unit_idの中にはepisode_noのリストが入っています。

				if(!obj.Value.IsArray)
				{
					continue;
				}
				
				// unit_idをキーで保持できるようにする
				this.Data.Add(obj.Key, new List<int>());

				// episode_noのリストをなめる
				foreach(object temp in obj.Value)
				{
					int episodeNo = Convert.ToInt32(temp.ToString());
					this.Data[obj.Key].Add(episodeNo);
				}
			}
		}
	}
}
